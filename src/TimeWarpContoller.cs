/*
 * Singleton that turns each frame's real time into separate character, enemy and particle delta
 * times. Awake loads TimeWarpProfile assets keyed by WarpType and stores each type's predict time.
 * StartTimeWarp adds TimeWarp instances to CurrentTimeWarps. Every Update advances all warps,
 * averages their factors, drops finished ones, scales Time.deltaTime by the averages and
 * accumulates per-target clocks. While paused, deltas and factors are zero; with no warps,
 * everything runs at real time. Reset clears warps, clocks and wasted time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TimeWarpContoller : MonoBehaviour
{
    /// <summary>
    /// Grows by (1 − enemy factor) × frame time × ChainingFactor while warps run. Example: factor
    /// 0.25, frame 0.02 s and chaining 1 add 0.015.
    /// </summary>
    public float WastedTime;
    
    private Dictionary<TimeWarp.WarpType, TimeWarpProfile> _warpMap = new Dictionary<TimeWarp.WarpType, TimeWarpProfile>();

    public readonly List<TimeWarp> CurrentTimeWarps = new List<TimeWarp>();

    public static TimeWarpContoller Instance { get; private set; }

    public float CharacterTimeWarpFactor { get; private set; }
    public float EnemyTimeWarpFactor { get; private set; }
    public float ParticleSystemTimeWarpFactor { get; private set; }

    

    public float WarpFactor = 1.0f;

    public float ParticleEffectTime { get; private set; }
    public float CharacterTime { get; private set; }
    public float EnemyTime { get; private set; }
    
    public float EnemyFullTime { get; private set; }

    /// <summary>
    /// One slot per WarpType value, indexed by the enum cast to int; types without a loaded profile
    /// stay 0.
    /// </summary>
    private readonly float[] _predictTime = new float[Enum.GetValues(typeof (TimeWarp.WarpType)).Length];

    public float[] PredictTime
    {
        get
        {
            // Returns the array itself, so writes through it change the stored predict times.
            return _predictTime ;
        }

    }

    public bool LockInput { get; private set; }

    /// <summary>
    /// An auto-property that starts at 0 unless assigned; at 0 it zeroes EnemyFullDeltaTime and
    /// EnemyFullTime.
    /// </summary>
    public float EnemySpeedFactor { get; set; } 

    public float ChainingFactor = 1.0f;

    public float EnemyFullTimeFactor
    {
        // Example: speed 2 and warp 0.5 give 1.
        get { return EnemySpeedFactor*EnemyTimeWarpFactor; }
    }

    public float EnemyFullDeltaTime
    {
        // EnemyDeltaTime already includes the warp, so this is the fully scaled enemy step.
        get{return EnemyDeltaTime*EnemySpeedFactor;}
    }

    public float CharacterDeltaTime { get; private set; }
    public float EnemyDeltaTime { get; private set; }
    public float ParticleEffectDeltaTime { get; private set; }

    void Awake()
    {
        CharacterTimeWarpFactor = EnemyTimeWarpFactor = ParticleSystemTimeWarpFactor = 1f;
        Instance = this;
        LoadTimeWarps();
    }

    private void LoadTimeWarps()
    {
        _warpMap.Clear();
        TimeWarpProfile[] timeWarpProfiles = Resources.LoadAll<TimeWarpProfile>("DesignData/TimeWarps");

        if (timeWarpProfiles == null || !timeWarpProfiles.Any())
            return;

        // ToDictionary throws if two profiles share a WarpType.
        _warpMap = timeWarpProfiles.ToDictionary(x => x.WarpType, x => x);
        foreach (var keyValuePair in _warpMap)
        {
            _predictTime[(int)keyValuePair.Key] = keyValuePair.Value.PredictTime;
        }

    }

    void Update()
    {
        // Pausing zeroes deltas and factors but leaves clocks, warps and LockInput as they were;
        // warps do not advance.
        if(Global.Instance.GamePause)
        {
            CharacterDeltaTime = 0f;
            EnemyDeltaTime = 0f;
            ParticleEffectDeltaTime = 0f;
            CharacterTimeWarpFactor = 0f;
            EnemyTimeWarpFactor = 0f;
            ParticleSystemTimeWarpFactor = 0f;

            return;
        }

        if (!CurrentTimeWarps.Any())
        {
            CharacterDeltaTime = Time.deltaTime;
            EnemyDeltaTime = Time.deltaTime;
            ParticleEffectDeltaTime = Time.deltaTime;

            CharacterTimeWarpFactor = 1f;
            EnemyTimeWarpFactor = 1f;
            ParticleSystemTimeWarpFactor = 1f;
            LockInput = false;

            CharacterTime  += CharacterDeltaTime;
            EnemyTime      += EnemyDeltaTime;
            ParticleEffectTime += ParticleEffectDeltaTime;
            // Computed from the EnemyDeltaTime just set above, so it follows real time scaled by
            // EnemySpeedFactor.
            EnemyFullTime += EnemyFullDeltaTime;

            return;
        }

        float deltaTime = Time.deltaTime;
        // Factors are summed and divided by count, giving the mean. Two warps at 0.5 and 1 give
        // 0.75.
        CharacterTimeWarpFactor = 0f;
        EnemyTimeWarpFactor = 0f;
        ParticleSystemTimeWarpFactor = 0f;

        bool anyIsDone = false;
        bool lockInput = false;
        foreach (TimeWarp timeWarp in CurrentTimeWarps)
        {
            timeWarp.Update(deltaTime);
            CharacterTimeWarpFactor += timeWarp.CharacterWarpFactor;
            EnemyTimeWarpFactor += timeWarp.EnemyWarpFactor;
            ParticleSystemTimeWarpFactor += timeWarp.ParticleSystemWarpfactor;

            // Warps that finish this frame still count toward this frame's average before they are
            // removed.
            anyIsDone |= timeWarp.IsDone;
            lockInput |= timeWarp.LockInput;
        }
        int count = CurrentTimeWarps.Count;
        CharacterTimeWarpFactor /= count;
        EnemyTimeWarpFactor /= count;
        ParticleSystemTimeWarpFactor /= count;

        LockInput = lockInput;

        if (anyIsDone)
        {
            CurrentTimeWarps.RemoveAll(x => x.IsDone);
        }

        if (CurrentTimeWarps.Any())
        {
            // Uses the averaged enemy factor, and only while some warp survives removal.
            WastedTime += (1 - EnemyTimeWarpFactor)*Time.deltaTime*ChainingFactor;
        }

        // Averages taken before removal still scale this frame.
        CharacterDeltaTime = Time.deltaTime * CharacterTimeWarpFactor;
        EnemyDeltaTime = Time.deltaTime * EnemyTimeWarpFactor;
        ParticleEffectDeltaTime = Time.deltaTime * ParticleSystemTimeWarpFactor;

        CharacterTime  += CharacterDeltaTime;
        EnemyTime      += EnemyDeltaTime;
        ParticleEffectTime += ParticleEffectDeltaTime;
        EnemyFullTime += EnemyFullDeltaTime;
    }

    /// <summary>
    /// Released warps stay in the list and are removed by the next Update.
    /// </summary>
    public void ReleaseAllTimeWarps()
    {
        foreach (TimeWarp timeWarp in CurrentTimeWarps)
        {
            timeWarp.Release();
        }
    }

    /// <summary>
    /// Restores neutral factors and drops warps without releasing them.
    /// </summary>
    private void KillAllTimeWarps()
    {
        CharacterTimeWarpFactor = EnemyTimeWarpFactor = ParticleSystemTimeWarpFactor = 1f;

        CurrentTimeWarps.Clear();
    }

    /// <summary>
    /// The checks run in order: boss gating, existing-warp gating, release of existing warps, then
    /// the chance roll. A failed roll has therefore already released the old warps. Chance is a
    /// percentage, so 30 lets about 30% of calls proceed.
    /// </summary>
    public TimeWarp StartTimeWarp(TimeWarpProfile warpProfile, bool replaceExisting = false, bool workOnBossFight = false)
    {
        if (!workOnBossFight && Global.Instance.CurrentBoss != null)
            return null;

        if (CurrentTimeWarps.Count != 0 && !replaceExisting)
            return null;

        ReleaseAllTimeWarps();

        if (UnityEngine.Random.Range(0f, 100f) > warpProfile.Chance)
            return null;

        TimeWarp timeWarp = new TimeWarp(warpProfile);
        // Released warps are still in the list, so they are averaged with this one for one more
        // Update.
        CurrentTimeWarps.Add(timeWarp);
        
        return timeWarp;
    }

    public TimeWarp StartTimeWarp(TimeWarp.WarpType warpType, bool replaceExisting = false, bool workOnBossFight = false)
    {
        
        if (!workOnBossFight && Global.Instance.CurrentBoss != null)
            return null;

        if (CurrentTimeWarps.Count != 0 && !replaceExisting)
            return null;

        ReleaseAllTimeWarps();

        // An unknown type returns null after existing warps have already been released.
        if (!_warpMap.ContainsKey(warpType))
            return null;

        TimeWarpProfile profile = _warpMap[warpType];

        // The inner call repeats the gating; released warps still count toward its existing-warp
        // check.
        TimeWarp result = StartTimeWarp(profile, replaceExisting, workOnBossFight);

        return result;
    }

    public void Reset()
    {
        KillAllTimeWarps();
        // WarpFactor goes back to the spawner's default.
        WarpFactor = EnemySpawner.Instance.DefaultTimeFactor;

        WastedTime = 0f;
        CharacterTime = 0f;
        EnemyTime = 0f;
        ParticleEffectTime = 0f;

        EnemyFullTime = 0f;
    }

    /// <summary>
    /// idx is a WarpType cast to int. For example, a stored 0.4 with WarpFactor 1.5 returns 0.6.
    /// </summary>
    public float GetWarpedPredictTime(int idx)
    {
        float result = PredictTime[idx] * WarpFactor;
        return result;
    }

    public void OnTouch()
    {
        // Iterating backward keeps RemoveAt from shifting entries not yet visited. Removed warps
        // then report IsDone through the list check.
        for (int timeWarpIndex = CurrentTimeWarps.Count - 1; timeWarpIndex >= 0 ; --timeWarpIndex)
        {
            if(CurrentTimeWarps[timeWarpIndex].Profile.StopOnTouch)
                CurrentTimeWarps.RemoveAt(timeWarpIndex);
        }
    }
}
