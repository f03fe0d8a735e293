/*
 * Configures the boss game mode. The base factory attaches a BossMode component, objectives report
 * BossMode, skills and combos are off, and slides are on. Its public fields hold the round count,
 * idle, death and respawn tuning, the enemy profiles listed in BossTypes, and the permitted death
 * types.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BossModeProfile : GameModeProfileBase {
    public int ThrowBossRoundsCount = 3;
    public float IdleDuration = 1f;
    public float DeathDuration = 1f;
    public float RespawnDistance = 2f;
    public float InoreInputOnMissFactor = 1f;
    public List<EnemyProfile> BossTypes = new List<EnemyProfile>();
    /// <summary>
    /// Defaults to the two fly death types; values stored in the asset replace this list when it
    /// loads.
    /// </summary>
    public List<Unit.DeathType> AllowedDeathTypes = new List<Unit.DeathType>
        {
            Unit.DeathType.death_top_fly,
            Unit.DeathType.death_middle_fly
        };

    public override Type GameModeType {
        get { return typeof(BossMode); }
    }
    public override LevelObjectives.GameMode ObjectivesType {
        get { return LevelObjectives.GameMode.BossMode; }
    }
    public override string IconName {
        get { return "Boss"; }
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
