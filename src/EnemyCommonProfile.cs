/*
 * Shared enemy tuning as plain data: collider size and hit range, walk, step-back and slide
 * speeds, wait and flip timings, projectile throw distances and spacing, and removal and lock
 * timers. It also references the animation map, trail map, weapon icon prefab and shooter prefab.
 */
using UnityEngine;

public class EnemyCommonProfile : ScriptableObject {
    public float ColliderRadius = 0.2f;
    public float StepBackVelocity = 3.0f;
    public float HitRange = 0.7f;
    public float WalkVelocity = 1.5f;
    public float PostActionWaitDuration = 0.1f;
    public float HurtSlideDuration = 0.1f;
    public float HurtSlideDistance = 0.3f;
    public float BossFightSlideBackVelocity = 1.0f;
    public float StepBackFactor = 0.1f;
    /// <summary>
    /// The throw distances form a range, 2.5 to 3.5 by default, with the minimum below the maximum.
    /// </summary>
    public float MinThrowProjectileDistance = 2.5f;
    public float MaxThrowProjectileDistance = 3.5f;
    public AnimationMapProfile AnimationMap;
    public TrailProfile TrailMap;
    public float DisappearDuration = .5f;
    public float FlipDuration = 0.2f;
    public float FlipDistance = 0.6f;
    public float FlipBlendDuration = 0.1f;
    public float CharacterPostHitWaitDelay = 0.3f;
    public float PreattackWaitDuration = 0.3f;
    public GameObject WeaponIconPrefab;
    public float DestructibleObjPosZ    = 3.25f;
    public float InstantHitLockDuration = 0.5f;

    public float DeathRemoveTimer = 1.5f;
    public float DistanceBetweenProjectiles = 0.2f;
    public float ShooterJumpTime = .5f;
    public float ThrowProjectilePivotShift = .2f;
    public float MaxLockTime = 1.5f;

    public GameObject ShooterPrefab;

    /// <summary>
    /// This field has no initializer, so it starts at 0 unless the asset sets it.
    /// </summary>
    public float OldShooterDistanceBetweenProjectiles;
}
