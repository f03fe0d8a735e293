/*
 * Awards the achievement when the character misses at least the profile's MissCount times within
 * one level played outside any game mode.
 */
using System;

using UnityEngine;

public class BlindFuryAchievementHandler :
    AchievementHandlerBase<BlindFuryAchievement>
{
    private int _missCount;

    public BlindFuryAchievementHandler() { }

    public override void OnLevelStarted()
    {
        base.OnLevelStarted();
        _missCount = 0;
    }

    public override String ServerProgress { get { return string.Empty; } }

    public override bool HasContent { get { return false; } }

    public override void OnLevelComplete()
    {
        base.OnLevelComplete();
        if (Global.Instance.CurrentGameMode != null)
        {
            return;
        }
        // Judged on this level's count alone, because OnLevelStarted resets it to zero.
        IsArrived = _missCount >= Profile.MissCount;
    }

    public override void OnCharacterMissed()
    {
        _missCount++;
    }

    public override void MergeServerProgress(string progress) {
    }
}
