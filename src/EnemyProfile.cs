/*
 * Describes one enemy type and builds it. CreateEnemy spawns the prefab with a configured Enemy
 * component, and CreateSequence converts EnemyActionTypes into actions in array order.
 */
using System.Linq;

using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class EnemyProfile : ScriptableObject, IObjectProfile {
    public GameObject EnemyPrefab;
    public Unit.UnitType EnemyType;
    public Color EnemyColor;
    public EnemyCommonProfile CommonProfile;
    
    public bool IsBoss;

    public SubBossCommonProfile SubBossProfile;

    public EnemyActionType[] EnemyActionTypes = null;

    /// <summary>
    /// Returns null, not an empty list, for a null or empty array. It also returns null if any
    /// element yields no action, dropping the actions already built; for types A, B, C where B
    /// fails, the result is null.
    /// </summary>
    public IEnumerable<IEnemyAction> CreateSequence() {
        var count = EnemyActionTypes == null ? 0 : EnemyActionTypes.Count();
        if (count == 0) {
            return null;
        }

        var outSequence = new List<IEnemyAction>();

        foreach (EnemyActionType actionType in EnemyActionTypes) {
            var action = EnemyActionType.CreateEnemyAction(actionType);
            if (action == null) {
                return null;
            }

            outSequence.Add(action);
        }

        return outSequence;
    }

    /// <summary>
    /// Returns null if the prefab is unset or Instantiate gives no GameObject. Otherwise it adds
    /// Enemy when that component is absent and calls InitProfile before returning the object.
    /// </summary>
    public GameObject CreateEnemy(Vector3 pos, Quaternion rotation) {
        if (EnemyPrefab == null) {
            return null;
        }

        var go = Instantiate(EnemyPrefab, pos, rotation) as GameObject;
        if (go == null)
        {
            return null;
        }


        Enemy newEnemy = go.GetComponent<Enemy>();
        if (newEnemy == null) {
            newEnemy = go.AddComponent<Enemy>();
        }
        newEnemy.InitProfile(this);
        return go;
    }
}
