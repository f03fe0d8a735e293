/*
 * Maps effect events to prefabs. PointMap ties point names to FxPoint values. Each FxReaction
 * binds one FxEvent to an FxPoint, a list of effect prefabs and an escalation type, plus flags for
 * inheriting position and rotation and timings for inheritance and soft removal.
 * MaxParticleSystems is a plain integer with no initializer.
 */
using UnityEngine;
using System.Collections.Generic;

public class FxEventMapProfile : ScriptableObject {
    /// <summary>
    /// Members take implicit values by position, and Unity stores enum fields as integers, so
    /// inserting or reordering members changes what saved assets refer to.
    /// </summary>
    public enum FxPoint {
        UnitBottom,
        UnitMiddle,
        UnitTop,
        UnitSmoke,
        Weapon,
        PheonixWing,
        PheonixHead,
        Flame,
        WinterChill,
        FlamingFist,
        FlamingWeapon,
        Ass,
        Pivot,
        WeaponGeometry,
        Chest,
        BowString, //тетива
        BowRoot,   //кадило(ручка лука)
        RightHandFingers,
        Katana,
        Naginata,
    }

    /// <summary>
    /// None is not first: it has value 16, so a field left at its default reads as HurtBottom,
    /// value 0.
    /// </summary>
    public enum FxEvent {
        HurtBottom,
        HurtMiddle,
        HurtTop,
        Smoke,
        HitBottom,
        HitMiddle,
        HitTop,
        WeaponHit,
        Pheonix,
        FlamingPhoenix,
        Smoking,
        WinterChill,
        RangedThrow,
        FlamingFlame,
        FlameHit,
        RangedHit,
        None,
        CommonHit,
        CommonFlameHit,
        Block,
        FrostRay,
        Killed,
        MountBackgroundSnow,
        FlamingStrikeTrailLeft,
        FlamingStrikeTrailRight,
        LesserDeflection,
        LethalBlowHit,
        Frozen,
        CorpseThrow,
        CorpseExplosion,
        WeaponReflect,
        WinterChillCurse,
        ThunderstormRain,
        ThunderstormLightning,
        LethalBlowExplosion,
        LesserDeflectionBadHit,
        LesserDeflectionDefendedHit,
        LethalBlowCharacter,
        EnemyFallDust,
        WingsOfThePhoenixCharacterFlame,
        FrostRayCharacter,
        CorpseThrowHit,
        TornadoCharacter,
        MotionBlur,
        EarthQuakeCharacter,
        KiStrikesCharacter,
        CorpseThrowCharacter,
        KatanaSpecialIdle,
        NaginataSpecialIdle,
        TetsuboSpecialIdle,
    }

    [System.Serializable]
    public class PointNamePair {
        /// <summary>
        /// Pairs a point name string with the FxPoint it stands for.
        /// </summary>
        public string PointName;
        public FxPoint PointType;
    }

    [System.Serializable]
    public class FxReaction {
        public string Name;
        public FxEvent EventType;
        public FxPoint PointType;
        public List<GameObject> Effects = new List<GameObject>();
        public FxExcalateComponent.ExcalationType ExcalationType;
        /// <summary>
        /// All four flags start false, so by default both inherit flags are off.
        /// </summary>
        public bool InheritPosition = false;
        public bool InheritRotation = false;
        public bool KeepPrefabRotation = false;
        public bool OnlyMirrorRotation = false;
        public float InheritionDuration;
        public float SoftRemoveTimer;
    }

    public int MaxParticleSystems;
    public List<PointNamePair> PointMap = new List<PointNamePair>();
    public List<FxReaction> Reactions = new List<FxReaction>();
}
