/*
 * Holds the earthquake buff timers, effect prefab and killing wave speed. CreateBuff passes its
 * arguments to the base generic helper with EarthQuakeBuff as the type.
 */
using UnityEngine;


public class EarthQuakeBuffProfile : BuffProfile {
    public float KillTimer = 1.0f;
    public float EffectTimer = 0.8f;
    public float Timer = 1.5f;
    public GameObject EffectPrefab;
    public float KillingWaveSpeed = 2f;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter) {
        return CreateBuff<EarthQuakeBuff>(gameObject, buffStarter);
    }
}
