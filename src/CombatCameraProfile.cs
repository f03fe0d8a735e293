/*
 * Stores combat camera tuning: the shake map asset, field-of-view values for combat, boss fight,
 * boss mode and death animations, limits on FOV change duration and speed, and position offsets.
 */
using UnityEngine;


public class CombatCameraProfile : ScriptableObject {
    public CameraShakerMap ShakerMap;
    public float CombatFov = 60.0f;
    public float BossFightFov = 40f;
    public float CriticalDeathFov = 40f;
    public float BossModeFov = 50f;
    public float IntermediateDeathAnimationFov = 40f;
    public float FovChangeDuration = 1.0f;
    public float MaxFovChangeSpeed = 10.0f;
    public float ZShift = 2.5f;
    public float Height = 0.555f;
    public float MoveSpeedMultiplier = 1.0f;
}
