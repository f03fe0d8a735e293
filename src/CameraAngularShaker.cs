/*
 * Rolls the transform back and forth around its Z axis for a set time after an optional delay,
 * then resets rotation to identity and removes the component. Start derives both timers and a
 * signed angular speed from the profile, and Update turns that speed into per-frame rotation
 * steps.
 */
using UnityEngine;

public class CameraAngularShaker : CameraShakerBase<CameraAngularShakerProfile>
{
    private float _timer;
    private float _currentAngle;
    private float _targetAngle;
    private float _angularVelocity;
    private float _delayTimer;

    private void Start()
    {
        this._delayTimer = this.Profile.Delay;
        this._timer = this.Profile.DurationForOneSide * this.Profile.SideSwitchCount;
        this._currentAngle = 0.0f;
        // The int overload of Random.Range returns 0 to 99, so the first swing goes negative or
        // positive with equal odds.
        this._targetAngle = Random.Range(0, 100) % 2 == 0 ? -this.Profile.Angle : this.Profile.Angle;
        // Example: Angle 2, SideSwitchCount 4 and DurationForOneSide 0.5 give ±16 degrees per
        // second over a 2 second timer.
        this._angularVelocity = (float)((double)this._targetAngle * (double)this.Profile.SideSwitchCount / (double)this.Profile.DurationForOneSide);
    }

    public override void Stop()
    {
        this.transform.rotation = Quaternion.identity;
        Object.Destroy(this);
    }

    private void Update()
    {
        this._delayTimer -= Time.deltaTime;
        if (this._delayTimer > 0f)
        {
            return;
        }
        if (this._timer <= 0f)
        {
            return;
        }
        float oldAngle = MathUtil.PingPong(this._currentAngle, -this.Profile.Angle, this.Profile.Angle);
        this._currentAngle += Time.deltaTime * this._angularVelocity;
        float newAngle = MathUtil.PingPong(this._currentAngle, -this.Profile.Angle, this.Profile.Angle);
        // Only the change in the PingPong value is applied, so the shake is added on top of the
        // transform's existing rotation.
        float angleStep = newAngle - oldAngle;
        this.transform.rotation *= Quaternion.Euler(0.0f, 0.0f, angleStep);
        this._timer -= Time.deltaTime;
        if (this._timer > 0f)
        {
            return;
        }
        this.Stop();
    }
}
