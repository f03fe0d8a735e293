/*
 * A serializable asset for one weapon: prefabs, a projectile profile, animation exchangers for the
 * weapon and for the character, a transform map, hit values and a charges sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponProfile : WeaponBaseProfile
{
    public GameObject WeaponPrefab;
    public GameObject LyingEffectPrefab;
    
    public ProjectileProfile Projectile;
    public WeaponAnimationExchangeProfile AnimationExchanger;
    /// <summary>
    /// A second exchanger, separate from AnimationExchanger, that can point to a different
    /// WeaponAnimationExchangeProfile asset.
    /// </summary>
    public WeaponAnimationExchangeProfile CharacterAnimationExchanger;
    public WeaponTransformMapProfile TransformMapProfile;
    
    public Weapon.WeaponType WeaponType;
    public float HitDistance;
    public int HitCount;
    public float UsingTime;

    public bool IsAstralWeapon;
    
    public GameObject HandPrefab;
    
    public Sprite WeaponChargesSprite;

    public float NoAggregateTimer = 1.0F;
}
