/*
 * Configures thunderstorm mode with a material profile and a list of ThunderTimer entries. Each
 * entry is a set of min/max ranges for wait time, thunder length, flash count, flash pause and
 * flash brightness. The profile attaches ThunderstormMode and allows skills, combos and slides.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ThunderstormModeProfile : GameModeProfileBase {

    [System.Serializable]
    public class ThunderTimer {
        /// <summary>
        /// The defaults keep each minimum below its maximum, for example waits between 3 and 5 and
        /// one to three flashes.
        /// </summary>
        public float MinWaitDuration       = 3f;
        public float MaxWaitDuration       = 5f;
        public float MinThunderDuration    = 0.1f;
        public float MaxThunderDuration    = 0.3f;
        public int   MinNumberFlash        = 1;
        public int   MaxNumberFlash        = 3;
        public float MinPauseFlash         = .15f;
        public float MaxPauseFlash         = .35f;
        public float MinFlashBrightness    = 0.5f;
        public float MaxFlashBrightness    = 1.0f;

        /// <summary>
        /// Copies all ten fields from the source; a null source leaves every field at its default.
        /// </summary>
        public ThunderTimer(ThunderTimer thunderTimer) {
            if (thunderTimer == null) {
                return;
            }

            MinWaitDuration = thunderTimer.MinWaitDuration;
            MaxWaitDuration = thunderTimer.MaxWaitDuration;
            MinThunderDuration = thunderTimer.MinThunderDuration;
            MaxThunderDuration = thunderTimer.MaxThunderDuration;
            MinNumberFlash = thunderTimer.MinNumberFlash;
            MaxNumberFlash = thunderTimer.MaxNumberFlash;
            MinPauseFlash = thunderTimer.MinPauseFlash;
            MaxPauseFlash = thunderTimer.MaxPauseFlash;
            MinFlashBrightness = thunderTimer.MinFlashBrightness;
            MaxFlashBrightness = thunderTimer.MaxFlashBrightness;
        }

        /// <summary>
        /// Declaring the copy constructor removes the implicit parameterless one, so this restores
        /// it for callers and serializers that construct without arguments.
        /// </summary>
        public ThunderTimer() {
        }
    }

    public MaterialProfile MaterialParam = null;
    public List<ThunderTimer> TunderTimers = new List<ThunderTimer>();

    public override Type GameModeType {
        get { return typeof(ThunderstormMode); }
    }
    public override LevelObjectives.GameMode ObjectivesType {
        get { return LevelObjectives.GameMode.ThunderstormMode; }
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
    public override string IconName {
        get { return "ThunderMod"; }
    }
}
