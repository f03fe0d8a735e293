/*
 * Describes a game mode's type, objectives type, availability and icon, and creates the IMode
 * attached to a GameObject.
 */
using UnityEngine;
using System;

public interface IGameModeProfile
{
    Type GameModeType { get; }
    LevelObjectives.GameMode ObjectivesType { get;}
    bool IsAvaliable { get; }
    string IconName { get;}
    IMode CreateAndAttachMode(GameObject gameObject);
}
