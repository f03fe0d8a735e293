/*
 * Holds the blood particle prefab and two props spawn timing values.
 */
using UnityEngine;

public class CommonCombatSceneProfile : ScriptableObject {
    public GameObject BloodParticle;
    public float ProspFirstSpawnDelay = 1f;
    public float PropsFirstSpawnInterval = 0.5f;
}
