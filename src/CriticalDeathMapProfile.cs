/*
 * Configures special death presentations. CriticalDeath entries tie an enemy unit type to a death
 * effect prefab, time-warp and FOV curves, and character hit animations. IntermediateAnimation
 * entries tie a special animation to lists of death and character animations. The profile also
 * keeps chance values per enemy category, warp factors for character, enemies and particles, and a
 * simple death chance.
 */
using UnityEngine;
using System.Collections.Generic;


public class CriticalDeathMapProfile : ScriptableObject {

    [System.Serializable]
    public class CriticalDeath {
        public string Name;
        public GameObject DeathEffectPrefab;
        public bool Enabled = true;
        public Unit.UnitType EnemyType;
        public bool StopOnTouch = true;
        /// <summary>
        /// The default curve is 1 at time 0, drops to 0.3 by 0.3, holds there until 0.8, and
        /// returns to 1 at 1.2.
        /// </summary>
        public AnimationCurve TimeWarpCurve = new AnimationCurve(
            new Keyframe(0, 1),
            new Keyframe(0.3f, 0.3f),
            new Keyframe(0.8f, 0.3f),
            new Keyframe(1.2f, 1));

        /// <summary>
        /// This curve uses the same key times as TimeWarpCurve, but its middle plateau is 0.7
        /// instead of 0.3.
        /// </summary>
        public AnimationCurve CameraFovCurve = new AnimationCurve(
            new Keyframe(0, 1),
            new Keyframe(0.3f, 0.7f),
            new Keyframe(0.8f, 0.7f),
            new Keyframe(1.2f, 1));
        public List<Unit.HitType> CharacterAnimations = new List<Unit.HitType>();

        public float HitDistance = 0.5f;
    }

    [System.Serializable]
    public class IntermediateAnimation {
        public string Name;
        public bool Enabled = true;
        public bool StopOnTouch = true;
        public Unit.IntermediateDeathAnimationType SpecialAnimation;
        /// <summary>
        /// Both curves here repeat the CriticalDeath defaults exactly; changing one class's
        /// defaults does not change the other's.
        /// </summary>
        public AnimationCurve TimeWarpCurve = new AnimationCurve(
            new Keyframe(0, 1),
            new Keyframe(0.3f, 0.3f),
            new Keyframe(0.8f, 0.3f),
            new Keyframe(1.2f, 1));

        public AnimationCurve CameraFovCurve = new AnimationCurve(
            new Keyframe(0, 1),
            new Keyframe(0.3f, 0.7f),
            new Keyframe(0.8f, 0.7f),
            new Keyframe(1.2f, 1));
        public List<Unit.DeathType> DeathAnimations = new List<Unit.DeathType>();
        public List<Unit.HitType> CharacterAnimations = new List<Unit.HitType>();

        public float HitDistance = 0.5f;
    }

    /// <summary>
    /// All chance defaults lie between 0.1 and 1, and BossCritChance starts at the top of that
    /// range.
    /// </summary>
    public float BossCritChance = 1f;
    public float SubbossCritChance = 0.5f;
    public float LastEnemyCritChance = 0.5f;
    public float RandomCritChance = 0.1f;
    public float RandomIntermediateAnimChance = 0.2f;
    public List<CriticalDeath> CriticalDeaths = new List<CriticalDeath>();
    public List<IntermediateAnimation> IntermediateAnimatioins = new List<IntermediateAnimation>();


    public float CharacterWarpFactor = 0.3f;
    public float EnemiesWarpFactor = 0.3f;
    public float ParticlesWarpFactor = 0.3f;

    public float SimpleDeathChance = 0.5f;
}
