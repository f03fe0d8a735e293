/*
 * A singleton tracks lives with timed regeneration: one life every 600 seconds, up to a maximum of
 * 5. Start loads the lives from the first non-null player progress entry, and that load starts a
 * coroutine that each second restores any lives that are due and updates the countdown. Most
 * changes go through InvokeOnLivesCountChanged, which writes the values back into progress and
 * raises the change event. When lives reach zero, an extra amulet refills them to the maximum, and
 * infinity lives make Lives read as full and losing a life do nothing. A PlayerPrefs flag marks a
 * running combat, so a combat that never ended costs a life on the next load, and pausing or
 * quitting schedules a notification for when lives are full again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LiveController : MonoBehaviour
{
    private int _lives;
    private bool _isCheckingLiveStarted;

    public event Action OnLivesCountChanged = () => { };
    public static event Action OnLiveControllerInited = () => { };

    public static LiveController Instance { get; private set; }
    public int Lives
    {
        // With infinity lives, the getter reports the maximum while the stored _lives stays
        // unchanged.
        get { return HasInfinityLives ? MaxLivesCount : _lives; }
        private set { _lives = value; }
    }
    public int ExtraAmulets { get; private set; }
    public bool HasInfinityLives { get; private set; }
    public int ExtraLives { get; private set; }
    public float TimeToIncreaseLive { get; private set; }
    public DateTime LastLiveUpdateTime { get; private set; }

    public int ExtraLivesCount { get { return _extraLivesPresenters.Count; } }
    public int MaxLivesCount { get { return 5; } }
    private static float RestoreLiveDuration { get { return 10 * 60; } }

    /// <summary>
    /// Each node is one pending life. UseExtraLives moves them into Lives until it is full; for
    /// example, Lives 3 with 4 nodes ends at 5 with 2 nodes left.
    /// </summary>
    private readonly LinkedList<int> _extraLivesPresenters = new LinkedList<int>();


    
    /// <summary>
    /// The -1 differs from any real count, so the first CheckLives always raises the change event.
    /// </summary>
    private int _oldLives = -1;

    public static void Init(GameObject parent)
    {
        // Unity's bool conversion also treats a destroyed instance as missing; an existing
        // component on the parent is reused before a new one is added.
        if (!Instance)
        {
            Instance = parent.GetComponent<LiveController>();
            if (Instance == null) Instance = parent.AddComponent<LiveController>();
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void Start()
    {
        CheckLivesData();
        
        if (OnLiveControllerInited != null)
        {
            OnLiveControllerInited();
            // Raised once; nulling it stops a later Start from raising it again.
            OnLiveControllerInited = null;
        }
    }

    private IEnumerator UpdateLiveTime()
    {
        while (true)
        {
            CheckLives();

            if (Lives >= MaxLivesCount)
                TimeToIncreaseLive = 0;
            else TimeToIncreaseLive = (float)((LastLiveUpdateTime.AddSeconds(RestoreLiveDuration) - UnbiasedTime.UtcNow).TotalSeconds);

            yield return new WaitForSeconds(1);
        }
    }

    public void AddExtraLives(int lives)
    {
        if (lives <= 0)
            return;

        // A negative count is raised to 0 before the lives are added. Example: 4 + 3 is capped at
        // 5.
        if (Lives < 0)
            Lives = 0;

        Lives = Math.Min(Lives + lives, MaxLivesCount);
        InvokeOnLivesCountChanged();
    }

    public void AddExtraAmulets(int amuletsCount, bool infinity = false)
    {
        // When there are no lives left, one amulet is used at once to refill and restart the
        // timer. Example: 0 lives with 3 amulets gives 5 lives and 2 more stored amulets.
        if (Lives <= 0 && amuletsCount > 0)
        {
            Lives = MaxLivesCount;
            amuletsCount--;
            LastLiveUpdateTime = UnbiasedTime.UtcNow;
        }

        if (amuletsCount > 0)
            ExtraAmulets += amuletsCount;

        // Using |= means a false argument never clears infinity lives that were already granted.
        HasInfinityLives |= infinity;

        InvokeOnLivesCountChanged();
    }

    public void OnLiveLost()
    {
        if (GameTuturialController.Instance != null)
            return;

        // At full lives CheckLives never moves LastLiveUpdateTime forward, so the stale time is
        // reset here; otherwise the lost life would come back at once.
        if (Lives >= MaxLivesCount)
            LastLiveUpdateTime = UnbiasedTime.UtcNow;

        DecreaseLive();

        InvokeOnLivesCountChanged();
    }

    public void CheckLivesData()
    {
        if (InGameData.Instance == null || !InGameData.Instance.Progress.PlayersProgress.Any())
            return;

        // Lives live on the first non-null key in the dictionary's order, and SaveLevesProgress
        // writes to the same key.
        var key = InGameData.Instance.Progress.PlayersProgress.Keys.FirstOrDefault(x => x != null);
        if (key == null)
            return;

        var playerProgress = InGameData.Instance.Progress.PlayersProgress[key];
        SetLivesData(playerProgress.LivesCount, playerProgress.LastLiveUpdateTime, playerProgress.ExtraAmulets, playerProgress.InfinityLives);
    }

    private void UseExtraLives()
    {
        if (Lives >= MaxLivesCount || !_extraLivesPresenters.Any())
            return;

        while (Lives < MaxLivesCount && _extraLivesPresenters.Any())
        {
            Lives++;
            _extraLivesPresenters.RemoveFirst();
        }
    }

    public void SetLivesData(int lives, DateTime lastLiveUpdateTime, int extraAmulets, bool inifinityLives)
    {
        Lives = lives;
        LastLiveUpdateTime = lastLiveUpdateTime;
        ExtraAmulets = extraAmulets;
        HasInfinityLives = inifinityLives;

        // Runs after the stored values are set, so any penalty for an unfinished combat applies to
        // them.
        CheckNonEndedCombat();

        if (!_isCheckingLiveStarted)
        {
            StartCoroutine(UpdateLiveTime());
            _isCheckingLiveStarted = true;
        }
    }

    private void UpdateAmuletRestoringNotification()
    {
        if (LocalNotificationController.Instance == null)
            return;

        LocalNotificationController.Instance.CancelNotification(LocalNotificationController.NotificationType.AmuletRestored);

        if (HasInfinityLives)
            return;

        var amuletsRestoringCount = MaxLivesCount - Lives;
        if (amuletsRestoringCount <= 0)
            return;

        // Seconds until lives are full again. Example: 2 lives with 240 seconds left on the
        // current one gives 240 + 3 * 600 = 2040 seconds; an overdue timer counts as 0.
        var delayToRestoringFirstAmulet = (int)(LastLiveUpdateTime.AddSeconds(RestoreLiveDuration) - UnbiasedTime.UtcNow).TotalSeconds;
        delayToRestoringFirstAmulet = Mathf.Max(0, delayToRestoringFirstAmulet);
        if (amuletsRestoringCount > 1)
            delayToRestoringFirstAmulet += (amuletsRestoringCount - 1) * (int)RestoreLiveDuration;

        LocalNotificationController.Instance.RewindNotification(LocalNotificationController.NotificationType.AmuletRestored, delayToRestoringFirstAmulet);
    }

    private void CheckLives()
    {
        if (Lives >= MaxLivesCount)
            return;

        if (RestoreLiveDuration <= 0)
        {
            var oldLivesCount = Lives;
            Lives = MaxLivesCount; //full
            if (oldLivesCount != Lives)
                InvokeOnLivesCountChanged();

            return;
        }

        var now = UnbiasedTime.UtcNow;
        var diff = now - LastLiveUpdateTime;        
        // Whole periods elapsed are counted. Example: 2 lives after 1500 seconds gives 2 periods
        // and 4 lives, and the timer moves forward 1200 seconds, so the remaining 300 seconds of
        // progress are kept.
        var liveCount = (int)(diff.TotalSeconds / RestoreLiveDuration);
        if (liveCount != 0)
        {
            Lives += liveCount;
            if (Lives >= MaxLivesCount)
            {
                // When lives reach the cap, the timer restarts from now, because any leftover time
                // is useless at full lives.
                Lives = MaxLivesCount;
                LastLiveUpdateTime = now;
            }
            else
            {
                var secondsToAdd = liveCount * RestoreLiveDuration;
                LastLiveUpdateTime = LastLiveUpdateTime.AddSeconds(secondsToAdd);
            }

            InvokeOnLivesCountChanged();
        }

        // Raises the event for changes made without InvokeOnLivesCountChanged, such as the values
        // loaded by SetLivesData.
        if (_oldLives != Lives)
        {
            _oldLives = Lives;
            InvokeOnLivesCountChanged();
        }
    }

    private void InvokeOnLivesCountChanged()
    {
        _oldLives = Lives;
        SaveLevesProgress();
        // Each change writes the values back into player progress before listeners run.
        if (OnLivesCountChanged != null)
            OnLivesCountChanged();
    }

    private void SaveLevesProgress()
    {
        if (InGameData.Instance == null || !InGameData.Instance.Progress.PlayersProgress.Any())
            return;

        var key = InGameData.Instance.Progress.PlayersProgress.Keys.FirstOrDefault(x => x != null);
        if (key == null)
            return;

        var playerProgress = InGameData.Instance.Progress.PlayersProgress[key];
        playerProgress.LivesCount = Lives;
        playerProgress.LastLiveUpdateTime = LastLiveUpdateTime;
        playerProgress.ExtraAmulets = ExtraAmulets;
        playerProgress.InfinityLives = HasInfinityLives;

        InGameData.Instance.Progress.SaveProgress();
    }

    #region EmergencyExit processing
    public static void OnCombatStarted()
    {
        if (GameTuturialController.Instance != null)
            return;

        // Save flushes the flag right away, so it survives if the app is killed in the middle of a
        // combat.
        PlayerPrefs.SetInt("OnCombatStarted", 1);
        var startTime = UnbiasedTime.UtcNow.ToString();
        PlayerPrefs.SetString("CombatStartTime", startTime);
        PlayerPrefs.Save();
    }

    public static void OnCombatEnded()
    {
        PlayerPrefs.SetInt("OnCombatStarted", 0);
        PlayerPrefs.Save();
    }

    private void CheckNonEndedCombat()
    {
        // A set flag means the last combat started but never reached OnCombatEnded.
        var isCombatStarted = PlayerPrefs.GetInt("OnCombatStarted", 0);
        if (isCombatStarted == 0)
            return;

        OnCombatEnded();

        if (Lives >= MaxLivesCount)
            LastLiveUpdateTime = UnbiasedTime.UtcNow;
        
        // After the penalty, CheckLives applies any regeneration since the last update and raises
        // the event if the count changed.
        DecreaseLive();
        
        CheckLives();

        if (InGameData.Instance != null && InGameData.Instance.Progress != null)
            InGameData.Instance.Progress.SaveProgress();
    }

    private void DecreaseLive()
    {
        if (HasInfinityLives)
            return;

        Lives--;

        // Dropping to zero uses one stored amulet as a full refill. Example: 1 life with 2 amulets
        // ends at 5 lives and 1 amulet.
        if (Lives > 0)
            return;

        Lives = 0;

        if (ExtraAmulets <= 0)
            return;

        Lives = MaxLivesCount;
        ExtraAmulets--;
    }
    #endregion

    /// <summary>
    /// Only the fields are reset; nothing is saved and no event is raised.
    /// </summary>
    public void ResetInternalData()
    {
        Lives = MaxLivesCount;
        LastLiveUpdateTime = UnbiasedTime.UtcNow;
        ExtraAmulets = 0;
        HasInfinityLives = false;
    }

    private void OnApplicationPause(bool pause)
    {
        // Going to the background schedules the notification for full lives, and returning cancels
        // it.
        if (pause)
        {
            UpdateAmuletRestoringNotification();
        }
        else
        {
            LocalNotificationController.Instance.CancelNotification(LocalNotificationController.NotificationType.AmuletRestored);
        }
    }

    private void OnApplicationQuit()
    {
        UpdateAmuletRestoringNotification();
    }
}
