/*
 * Configures weapon mode with a weapon profile, start and end speed factors (both 1 by default), a
 * speed increase time and a blood color. Skills and combos are off, and slides are on.
 */
using System;
using UnityEngine;

public class WeaponModeProfile : GameModeProfileBase {
    public WeaponProfile WeaponType;
    public float StartSpeedFactor = 1f;
    public float EndSpeedFactor = 1f;
    public float IncreaseSpeedTime = 100f;
    public Color BloodColor = Color.black;

    public override Type GameModeType {
        get { return typeof (WeaponMode); }
    }

    public override LevelObjectives.GameMode ObjectivesType {
        get
        {
            return LevelObjectives.GameMode.WeaponMode;
        }
    }

    public override string IconName {
        get { return "Weapon"; }
    }
    public override bool IsSkillsAllowed {
        get { return false; }
    }
    public override bool IsCombosAllowed {
        get { return false; }
    }
    public override bool IsSlideAllowed {
        get { return true; }
    }
}
