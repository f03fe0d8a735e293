/*
 * Bow settings: the drawn-arrow prefab and where arrows sit once stuck in an enemy.
 */
using UnityEngine;

public class BowProfile : WeaponProfile
{
    public GameObject ArrowPullPrefab;
    public Vector3 AttachedArrowPosition;
    public Vector3 AttachedArrowRotation;
    public string AttachPointName = "rig_chest";

    public float ArrowY = 0.85f;
}
