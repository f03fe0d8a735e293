/*
 * Maps sound enum values to Name strings, one array per category. Each category has its own enum,
 * in which None = -1 means no sound and real members count up from 0. Each category also has a
 * matching element class that pairs one value with a Name. GenericSoundElement exposes any
 * element's value as an int through GenericType, so elements of every category can be handled
 * alike. All maps start as empty arrays.
 */
using System;
using UnityEngine;

public class SoundControllerProfile : ScriptableObject
{
    #region enums

    /// <summary>
    /// Lists eight categories, matching the eight enums below. It has no None member, so its first
    /// value, Atack, is 0.
    /// </summary>
    public enum SoundType
    {
        Atack,
        Block,
        Damage,
        Music,
        Props,
        Buffs,
        Gui,
        Background
    }

    /// <summary>
    /// None = -1 makes ArrowFly 0. Unity stores enum fields by number, so inserting a member shifts
    /// the meaning of every stored later value, here and in the other enums.
    /// </summary>
    public enum AtackSounds
    {
        None = -1,
        ArrowFly,
        BowShot,
        Punch,
        Slash,
        Stab,
        Tetsubo,
        ShurikenThrow,
        Miss,
        KunaiExplosion,
        WeaponThrow,
        WeaponFlyFromEnemy,
        WeaponFlyFromHero,
        PunchProjectile, 
        SlashProjectile, 
        StabProjectile, 
        TetsuboProjectile
    }

    public enum BlockSounds
    {
        None = -1,
        BladeToBlade,
        BladeToShaft,
        HandToHand,
        ShaftToShaft,
        SmokeCandle,
        HandToBlade,
        HandToShaft,
        TopFlip,
        ShurikenBeat,
        WeaponBeat,
        BottomFlip
    }
    
    public enum DamageSounds
    {
        None = -1,

        Death,
        DeathBodyFallHeavy,
        DeathSubboss,
        BodyFall
    }

    public enum MusicSounds
    {
        None = -1,

        Epic,
        Fight,
        Boss,
        Fight2
    }

    /// <summary>
    /// Activation entries come first and the follow-up hit, loop and action entries after them. New
    /// members are safest appended at the end.
    /// </summary>
    public enum BuffSounds
    {
        None = -1,
        AstralProjection,
        CorpseThrowAction,
        EarthQuakeActivation,
        FlamingStrikeActivation,
        FrostRayBeam,
        HeavenlySword,
        InternalReserves,
        KiStrikesActivation,
        LesserDeflectionActivation,
        LethalBlowActivation,
        RangedMastery,
        TornadoActivation,
        Weakness,
        WeaponMastery,
        WhirlWind,
        WingsOfThePhoenix,
        WinterChill,
        
        FrostRayFreeze,
        FrostRayBreak,
        LesserDeflectionDeflect,
        LesserDeflectionNonDeflect,
        EarthQuakeAction,
        EarthQuakeIntermediateLoop,
        FlamingStrikeHit,
        LethalBlowHit,
        TornadoAction,
        WingsOfThePhoenixActivation,
        CorpseThrowActivation
    }

    public enum PropsSounds
    {
        None = -1,
        
        NewFall,
        CartBreak,
        GlassBreak,
        SpiritBreak,
        StoneBreak,
        BambooBreak,
        WoodBreak
    }

    public enum GuiSounds
    {
        None = -1,
        
        ButtonClick,
        
        WindowOpen,
        WindowClose,
        
        WonLevel,
        LostLevel,
        
        WinScoreCounter,
        WinStarAppear,
        MedalDecrease,
        LevelStart
    }

    public enum BackgroundSounds
    {
        None = -1,
        WeaponMode,
        ThunderstormMode,
        ThunderLightning
    }
    
    #endregion

    #region SoundElements

    /// <summary>
    /// The abstract base of every element class. GenericType returns the subclass's Type cast to
    /// int, which is -1 for None.
    /// </summary>
    [Serializable]
    public abstract class GenericSoundElement
    {
        public abstract int GenericType { get; }
        public String Name;
    }

    /// <summary>
    /// Type has no initializer, so a new element starts at Atack (0) rather than at a None value.
    /// </summary>
    [Serializable]
    public class SoundTypeElement : GenericSoundElement
    {
        public SoundType Type;
        
        public override int GenericType { get { return (int)Type; }}
    }

    [Serializable]
    public class AtackSoundsElement : GenericSoundElement
    {
        /// <summary>
        /// Defaults to None, so a freshly constructed element reports -1 from GenericType.
        /// </summary>
        public AtackSounds Type = AtackSounds.None;

        public override int GenericType { get { return (int)Type; } }
    }

    [Serializable]
    public class BlockSoundsElement : GenericSoundElement
    {
        public BlockSounds Type = BlockSounds.None;

        public override int GenericType { get { return (int)Type; } }
    }

    [Serializable]
    public class DamageSoundsElement : GenericSoundElement
    {
        public DamageSounds Type = DamageSounds.None;

        public override int GenericType { get { return (int)Type; } }
    }

    [Serializable]
    public class MusicSoundsElement : GenericSoundElement
    {
        public MusicSounds Type = MusicSounds.None;

        public override int GenericType { get { return (int)Type; } }
    }

    [Serializable]
    public class PropsSoundsElement : GenericSoundElement
    {
        public PropsSounds Type = PropsSounds.None;

        public override int GenericType { get { return (int)Type; } }
    }

    /// <summary>
    /// Pairs a Name with a BuffSounds value and is stored in SkillsSoundsMap.
    /// </summary>
    [Serializable]
    public class SkillsSoundsElement : GenericSoundElement
    {
        public BuffSounds Type = BuffSounds.None;

        public override int GenericType { get { return (int)Type; } }
    }

    [Serializable]
    public class GuiSoundsElement : GenericSoundElement
    {
        public GuiSounds Type = GuiSounds.None;

        public override int GenericType { get { return (int)Type; } }
    }
    
    [Serializable]
    public class BackgroundSoundsElement : GenericSoundElement
    {
        public BackgroundSounds Type = BackgroundSounds.None;

        public override int GenericType { get { return (int)Type; } }
    }
    
    #endregion

    /// <summary>
    /// Starting as empty arrays means a new instance has no null maps to guard against.
    /// </summary>
    public SoundTypeElement[] SoundTypesMap = new SoundTypeElement[0];
    
    /// <summary>
    /// Nothing here stops two elements sharing a Type, or stops an enum value from having no
    /// element.
    /// </summary>
    public AtackSoundsElement[] AtackSoundsMap = new AtackSoundsElement[0];
    public BlockSoundsElement[] BlockSoundsMap = new BlockSoundsElement[0];
    public DamageSoundsElement[] DamageSoundsMap = new DamageSoundsElement[0];
    public MusicSoundsElement[] MusicSoundsMap = new MusicSoundsElement[0];
    public PropsSoundsElement[] PropsSoundsMap = new PropsSoundsElement[0];
    public SkillsSoundsElement[] SkillsSoundsMap = new SkillsSoundsElement[0];
    public GuiSoundsElement[] GuiSoundsMap = new GuiSoundsElement[0];
    public BackgroundSoundsElement[] BackgroundSoundsMap = new BackgroundSoundsElement[0];
}
