using UnityEngine;

/// <summary>
/// Same as the angular shaker, but rocking around the Y axis.
/// </summary>
public class CameraHorisontalShaker : CameraShakerBase<CameraHorisontalShakerProfile>
{
    private float _timer;
    private float _currentAngle;
    private float _targetAngle;
    private float _angularVelocity;
    private float _delayTimer;

    private void Start()
    {
        this._delayTimer = this.Profile.Delay;
        // Total time is DurationForOneSide times SideSwitchCount.
        this._timer = this.Profile.DurationForOneSide * (float)this.Profile.SideSwitchCount;
        this._currentAngle = 0.0f;
        // The sign of the starting direction is chosen at random by parity.
        this._targetAngle = (float)((int)Random.Range(byte.MinValue, 100) % 2 == 0 ? -(double)this.Profile.Angle : (double)this.Profile.Angle);
        this._angularVelocity = (float)((double)this._targetAngle * (double)this.Profile.SideSwitchCount / (double)this.Profile.DurationForOneSide);
    }

    public override void Stop()
    {
        ((Component)this).transform.rotation = Quaternion.identity;
        Object.Destroy((Object)this);
    }

    private void Update()
    {
        this._delayTimer -= Time.deltaTime;
        if ((double)this._delayTimer > 0.0)
        {
            return;
        }
        if ((double)this._timer <= 0.0)
        {
            return;
        }
        // The per-frame rotation is the change in the ping-ponged angle, so the swing stays within
        // plus or minus Angle.
        float num1 = MathUtil.PingPong(this._currentAngle, -this.Profile.Angle, this.Profile.Angle);
        this._currentAngle += Time.deltaTime * this._angularVelocity;
        float num2 = MathUtil.PingPong(this._currentAngle, -this.Profile.Angle, this.Profile.Angle);
        float num3 = num2 - num1;
        ((Component)this).transform.rotation *= Quaternion.Euler(0.0f, num3, 0.0f);
        this._timer -= Time.deltaTime;
        if ((double)this._timer > 0.0)
        {
            return;
        }
        this.Stop();
    }
}
