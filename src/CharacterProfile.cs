/*
 * Holds the character's tuning as data only, with no methods of its own. It references the prefab,
 * the animation, trail and effect escalation profiles, and keeps float settings for collider size,
 * hit range and timing, hurt, miss and weapon slides, flips, reaction distance and special idle
 * timing.
 */
using UnityEngine;
using System;

[Serializable]
public class CharacterProfile : ScriptableObject, IObjectProfile {
    public GameObject Prefab;
    public AnimationMapProfile AnimationMap;
    public TrailProfile TrailMap;
    public FxExcalateProfile FxExcalateConfig;

    /// <summary>
    /// The default matches EnemyCommonProfile.ColliderRadius, 0.2, but the two are edited
    /// independently.
    /// </summary>
    public float ColliderRadius = 0.2f;
    public float HitRange = 1.5f;
    public float PostActionWaitDuration = 1.0f;
    public float AttackSlideDuration = 0.2f;
    public float HurtSlideDuration = 0.1f;
    public float HurtSlideDistance = 0.3f;
    public float IgnoreInputOnHurtDuration = 0.2f;
    public float IgnoreInputOnMiss = 0.2f;
    public float BossFightField = 4.0f;
    public float HurtStateDuration = 0.5f;
    public float HitTimeoutDuration = 0.5f;
    public float MissSlideDuration = 0.1f;
    public float MissSlideDistance = 0.1f;
    public float FlipDuration = 0.2f;
    public float FlawlessTime = 0.3f;
    public float MinReactionDistance = 3.0f;
    public float HitRangeDicreaseVelocity = 0.5f;
    public float WeaponSlideDistance = 0.2f;
    public float FarEnemyDistanceForShortMiss = 3f;
    public float ShortMissSlideDistance = 0.2f;
    public float HitDistance = 0.5f;
    public float SpecialIdleDuration = 1f;
    public float MinSpecialIdleInterval = 0.5f;
    public float MinSpecialIdleFreeTime = 1f;
}
