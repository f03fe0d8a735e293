/*
 * Defines the game mode profile contract and its abstract base. Subclasses name a mode component
 * type and return fixed flags, and CreateAndAttachMode adds that component to a GameObject and
 * initializes it with the profile.
 */
using UnityEngine;
using System;

public interface IGameModeProfile {
    IMode CreateAndAttachMode(GameObject gameObject);
    LevelObjectives.GameMode ObjectivesType { get; }
    string IconName { get; }
    bool IsAvaliable { get; }

    bool IsSkillsAllowed { get; }
    bool IsCombosAllowed { get; }
    bool IsSlideAllowed  { get; }
}

public abstract class GameModeProfileBase : ScriptableObject, IGameModeProfile {
    public CriticalDeathMapProfile CriticalDeathMap;
    public Material MedalMaterial;

    public abstract Type GameModeType { get; }
    public abstract LevelObjectives.GameMode ObjectivesType { get; }
    public abstract string IconName { get; }

    public abstract bool IsSkillsAllowed { get; }
    public abstract bool IsCombosAllowed { get; }
    public abstract bool IsSlideAllowed { get; }

    /// <summary>
    /// Defaults to available; DefenderModeProfile overrides this check.
    /// </summary>
    public virtual bool IsAvaliable {
        get {
            return true;
        }
    }

    /// <summary>
    /// Returns null for a null object. Otherwise it adds a component of type GameModeType; if that
    /// component is not an IMode or Init(this) returns false, it destroys the component and returns
    /// null, so a failed mode is not left attached.
    /// </summary>
    public virtual IMode CreateAndAttachMode(GameObject gameObject) {
        if (gameObject == null) {
            return null;
        }

        var newComp = gameObject.AddComponent(GameModeType);
        var mode = newComp as IMode;
        if (mode == null || !mode.Init(this)) {
            Destroy(newComp);
            return null;
        }
        return mode;
    }
}
