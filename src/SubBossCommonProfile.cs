/*
 * Tuning values for sub-bosses: two time quanta, a pull capacity and a speed multiplier.
 */
using UnityEngine;

public class SubBossCommonProfile : ScriptableObject
{
    public float FlipTimeQuantum = 0.1f;
    public float ActionTimeQuantum = 0.5f;
    public float QuantumPullCapacity = 1.0f;
    
    [Tooltip("Ускоряет движение плашек, которые выше верхней линии")]
    public float FarSpeedMultiplier = 50.0f;
}
