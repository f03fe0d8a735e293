/*
 * Configures tutorial mode with no settings of its own: it attaches TutorialMode, reports Tutorial
 * objectives, uses the Tutorial icon, and allows skills, combos and slides.
 */
using System;

public class TutorialModeProfile : GameModeProfileBase {
   
    public override Type GameModeType {
        get { return typeof(TutorialMode); }
    }
    public override string IconName {
        get { return "Tutorial"; }
    }
    public override LevelObjectives.GameMode ObjectivesType {
        get { return LevelObjectives.GameMode.Tutorial; }
    }
    public override bool IsSkillsAllowed {
        get { return true; }
    }
    public override bool IsCombosAllowed {
        get { return true; }
    }
    public override bool IsSlideAllowed {
        get { return true; }
    }
}
