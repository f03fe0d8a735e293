/*
 * Warming settings: a GUI prefab, an overall duration, a hit-range increase duration, and
 * animation durations per warming type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WarmingProfile : ScriptableObject
{
    [Serializable]
    public class AnimationDuration
    {
        public Unit.WarmingType WarmingType;
        public float Duration = 2.0f;
    }
    
    public GameObject WarmingGUIPrefab;
    public float Duration = 3.0f;
    public float IncreaseHitRangeDuration = 2.0f;
    
    /// <summary>
    /// A list of type and duration pairs. Each entry defaults to 2.0, while the overall Duration
    /// defaults to 3.0. Nothing prevents two entries for the same type.
    /// </summary>
    public List<AnimationDuration> DurationMap = new List<AnimationDuration>();
}
