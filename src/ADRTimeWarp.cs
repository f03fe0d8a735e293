/*
 * Settings asset with flags for enemies, character and particles, a warp timer, and bottom and top
 * limits.
 */
using System;
using UnityEngine;

[Serializable]
public class ADRTimeWarp : ScriptableObject
{
    public bool AffectToEnemies;

    public bool AffectToCharacter;
    

    public bool AffectToParticles;

    public float WarpTimer = 1.0f;

    public float BottomLimitTimer = 0.5f;

    public float BottomLimit = 0.5f;

    public float TopLimit = 1f;
}
