/*
 * A serializable profile for a projectile. It holds prefabs for each side and for hit effects,
 * start rotations, flight velocities, sound events, throw heights and a weapon profile to drop. As
 * a WeaponBaseProfile it also carries ColliderRadius and implements IObjectProfile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ProjectileProfile : WeaponBaseProfile
{
    public GameObject LeftSideProjectilePrefab;
    public GameObject RightSideProjectilePrefab;
    public GameObject HitEffectPrefab;
    public GameObject FightOffEffectPrefab;

    public bool HitEffectAtEnemyPos = false;
    public bool RotateHitEffect = true;
    
    public bool RotateFightOffEffect = false;
    
    public Vector3 LeftStartRotation = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Defaults to 180 degrees around Z, while the left side defaults to no rotation.
    /// </summary>
    public Vector3 RightStartRotation = new Vector3(0f, 0f, 180f);
    
    public float OffScreenDestroyDistance = 1.0f;
    public bool DestroyAfterCollision = true;

    /// <summary>
    /// Every sound event here defaults to None, which is -1 in the SoundControllerProfile enums and
    /// falls outside their real members, which start at 0.
    /// </summary>
    public SoundControllerProfile.BlockSounds BeatSoundEvent = SoundControllerProfile.BlockSounds.None;
    
    public SoundControllerProfile.AtackSounds FlyFromEnemySoundEvent = SoundControllerProfile.AtackSounds.None;
    public SoundControllerProfile.AtackSounds FlyFromCharacterSoundEvent = SoundControllerProfile.AtackSounds.None;
    public SoundControllerProfile.AtackSounds SpawnSoundEvent = SoundControllerProfile.AtackSounds.None;

    public SoundControllerProfile.AtackSounds HitSoundEvent = SoundControllerProfile.AtackSounds.None;
    
    /// <summary>
    /// Points to a WeaponProfile, whose Projectile field points back to a ProjectileProfile, so the
    /// two asset types can reference each other.
    /// </summary>
    public WeaponProfile DropWeaponProfile;   
    public List<Unit.SpecialDeathType> DeathTypes = new List<Unit.SpecialDeathType>();
    
     public GameObject HighlightPrefab;

    public float CharacterFlightVelocity;
    public float EnemyFlightVelocity;
    public Vector3 AngularVelocity;

    public bool UseScale;

    public Unit.MainAnimationState ThrowEvent;
    /// <summary>
    /// All three throw heights default to 0.
    /// </summary>
    public float TopThrowHeight = 0;
    public float MiddleThrowHeight = 0;
    public float BottomThrowHeight = 0;

    public bool Reflect;
}
