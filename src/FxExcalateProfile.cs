/*
 * Holds an escalation time and three hit counts for trail, impact and ripple, each defaulting to
 * 1.
 */
using UnityEngine;

public class FxExcalateProfile : ScriptableObject {
    public float TimeToExcalate = 1f;
    public int HitsToExclalateTrail = 1;
    public int HitsToExcalateImpact = 1;
    public int HitsToExcalateRipple = 1;
}
