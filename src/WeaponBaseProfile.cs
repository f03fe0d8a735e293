/*
 * An abstract ScriptableObject base for WeaponProfile and ProjectileProfile that implements
 * IObjectProfile and holds a collider radius.
 */
using UnityEngine;

public abstract class WeaponBaseProfile : ScriptableObject, IObjectProfile 
{
    public float ColliderRadius;
}
