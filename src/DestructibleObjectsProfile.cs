/*
 * Holds two prefab references: an ice explosion and a shadow.
 */
using UnityEngine;

public class DestructibleObjectsProfile : ScriptableObject {
    public GameObject IceExplosionPrefab;
    public GameObject ShadowPrefab;
}
