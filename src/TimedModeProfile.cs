/*
 * Configures timed mode with a time limit, a hurt fine and a run velocity. Skills and combos are
 * off, and slides are on.
 */
using UnityEngine;
using System;

public class TimedModeProfile : GameModeProfileBase {
    public float TimeLimit = 0.0f;
    /// <summary>
    /// HurtFine and RunVelocity have no initializers, so they start at 0, as TimeLimit does.
    /// </summary>
    public float HurtFine;
    public float RunVelocity;

    public override Type GameModeType {
        get { return typeof(TimedMode); }
    }
    public override LevelObjectives.GameMode ObjectivesType {
        get { return LevelObjectives.GameMode.TimedMode; }
    }
    public override string IconName {
        get { return "Timed"; }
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
