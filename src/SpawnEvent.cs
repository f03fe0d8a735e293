/*
 * Timeline entry that spawns an enemy with the given profiles and weapons on one side at
 * SpawnTime. Copying and cloning go through the copy constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class SpawnEvent : TimelineEvent
{
    public UnitBase.Side SpawnSide;
    public EnemyProfile EnemyType;
    public WeaponProfile WeaponType;
    
    public WeaponProfile BackWeaponType;

    public float SubbossFastMoveMultiplier = 1;

    public SpawnEvent() { }

    public SpawnEvent(SpawnEvent src) : base(src)
    {
        SpawnTime = src.SpawnTime;
        SpawnSide = src.SpawnSide;
        EnemyType = src.EnemyType;
        WeaponType = src.WeaponType;
        BackWeaponType = src.BackWeaponType;
        SubbossFastMoveMultiplier = src.SubbossFastMoveMultiplier;
    }

    public override TimelineEvent Clone()
    {
        // The copy gets a new Id, because Id is set when each instance is created.
        return new SpawnEvent(this);
    }
}
