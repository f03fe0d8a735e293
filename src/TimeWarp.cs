/*
 * One running time-scaling effect. It advances its own clock, samples the profile's WarpCurve, and
 * blends that value away from 1 separately for the character, enemies and particles, using the
 * profile's weights. It counts as done once its clock reaches the last curve key or once the
 * controller's list no longer holds it. Release jumps the clock to that end.
 */
using UnityEngine;
using System.Linq;

public class TimeWarp
{
    private float _timer;

    public enum WarpTarget
    {
        Effects,
        Character,
        Enemy
    }

    public enum WarpType
    {
        CharacterHurt,
        EnemyBlock,
        EnemeyHitAfterFlip,
        EnemyDeath,
        Unused1,
        GrabWeapon,
        EnemyFlip,
        Unused2,
        NextEnemyAfterFlipper,
        None,
        CharacterDeath
    }

    /// <summary>
    /// Factors start at 1, so the instance reads as neutral before its first Update.
    /// </summary>
    public TimeWarp(TimeWarpProfile timeWarpProfile)
    {
        Profile = timeWarpProfile;
        CharacterWarpFactor = 1f;
        EnemyWarpFactor = 1f;
        ParticleSystemWarpfactor = 1f;
        InitProfile();
    }

    public TimeWarpProfile Profile { get; private set; }
    public float CharacterWarpFactor { get; private set; }
    public float EnemyWarpFactor { get; private set; }
    public float ParticleSystemWarpfactor { get; private set; }
    public float FullTime { get; private set; }

    public bool IsDone
    {
        get
        {
            // Removal from the controller's list, as OnTouch does, also ends the warp.
            return _timer >= FullTime || !TimeWarpContoller.Instance.CurrentTimeWarps.Contains(this);
        }
    }

    public bool LockInput
    {
        get
        {
            // Input is locked while the character factor is below the profile threshold, unless
            // the warp is one that a touch cancels.
            return Profile.MaxFactorToLockInput > CharacterWarpFactor && !Profile.StopOnTouch;
        }
    }

    private void InitProfile()
    {
        if (Profile == null)
            return;

        // The warp lasts until the latest key's time; Max throws if the curve has no keys.
        FullTime = Profile.WarpCurve.keys.Max(k => k.time);
    }

    public void Update(float deltaTime)
    {
        if (Profile == null || _timer > FullTime)
            return;

        float warpFactor = Profile.WarpCurve.Evaluate(_timer);
        // Lerp weight 0 keeps 1, while weight 1 takes the curve value. For example, curve value
        // 0.2 with weight 0.5 gives 0.6.
        CharacterWarpFactor = Mathf.Lerp(1f, warpFactor, Profile.CharacterWarpFactor);
        EnemyWarpFactor = Mathf.Lerp(1f, warpFactor, Profile.EnemiesWarpFactor);
        ParticleSystemWarpfactor = Mathf.Lerp(1f, warpFactor, Profile.ParticlesWarpFactor);

        // The curve is sampled before the clock advances, so the first frame uses time 0.
        _timer += deltaTime;
    }

    public void Release()
    {
        // Max ensures Release never rewinds a clock that is already past the end.
        _timer = Mathf.Max(_timer, FullTime);
    }
}
