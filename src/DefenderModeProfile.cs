/*
 * Configures defender mode with separate character and enemy weapon profiles and a weapon
 * animation exchange map. Skills, combos and slides are all disabled.
 */
using UnityEngine;
using System;

public class DefenderModeProfile : GameModeProfileBase {
    public WeaponProfile CharacterWeaponType;
    public WeaponProfile EnemyWeaponType;
    public WeaponAnimationExchangeProfile WeaponAnimationExchangeMap;

    public override Type GameModeType {
        get { return typeof(DefenderMode); }
    }
    /// <summary>
    /// Overrides the base default of true: this is true only when EnemyWeaponType is assigned and
    /// has a Projectile, so an enemy weapon without one makes it false.
    /// </summary>
    public override bool IsAvaliable {
        get { return EnemyWeaponType != null && EnemyWeaponType.Projectile != null; }
    }
    public override string IconName {
        get { return "Defender"; }
    }
    public override LevelObjectives.GameMode ObjectivesType {
        get { return LevelObjectives.GameMode.DefenderMode; }
    }
    public override bool IsSkillsAllowed {
        get { return false; }
    }
    public override bool IsCombosAllowed {
        get { return false; }
    }
    public override bool IsSlideAllowed {
        get { return false; }
    }
}
