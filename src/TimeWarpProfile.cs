/*
 * Settings for one time-warp effect: a type, a chance, a prediction time, a warp curve and
 * separate factors for the character, enemies and particles.
 */
using UnityEngine;

public class TimeWarpProfile : ScriptableObject
{
    public TimeWarp.WarpType WarpType;
    public bool StopOnTouch;
    
    public float PredictTime = 0.2f;
    
    public float Chance = 100.0f;
    
    /// <summary>
    /// The default curve starts at 1 at time 0, holds at 0.3 from 0.3 to 0.8, and returns to 1 at
    /// 1.2.
    /// </summary>
    public AnimationCurve WarpCurve = new AnimationCurve(new Keyframe(0,1), new Keyframe(0.3f, 0.3f), 
        new Keyframe(0.8f, 0.3f), new Keyframe(1.2f, 1));

    public float CharacterWarpFactor = 1;
    public float EnemiesWarpFactor = 1;
    public float ParticlesWarpFactor = 1;

    /// <summary>
    /// Defaults to -1, which is below the default warp factors of 1.
    /// </summary>
    public float MaxFactorToLockInput = -1.0f;

}
