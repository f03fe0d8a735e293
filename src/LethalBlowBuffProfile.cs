/*
 * Holds a hit count, default 3, and builds a LethalBlowBuff through the base generic CreateBuff.
 */
using UnityEngine;


public class LethalBlowBuffProfile : BuffProfile {
    public int HitCount = 3;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter) {
        return CreateBuff<LethalBlowBuff>(gameObject, buffStarter);
    }
}
