/*
 * Plays NGUI tweeners, grouped by their tweenGroup number, to switch the combat HUD between
 * states. Awake indexes every tweener under the UIRoot by group, inactive ones included.
 * StartTweeners plays a group forward or in reverse and adds side effects for some groups, such as
 * splashes or a floating miss marker. SetState first runs any undo action left by the previous
 * state, then plays the groups for the new one; only Pause leaves an undo action behind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TweenerStateManager : MonoBehaviour
{
    public enum GUIState
    {
        Warming,
        Combat,
        Pause,
        SubbossFight,
    }

    public enum TweenGroup
    {
        NotUsed1 = -1,

        Hud = 0,
        SubbBossFight = 1,
        EnemyCounter = 2,
        Score = 3,
        FlawlessCounterIncrease = 4,
        RightHit = 5,
        HealthBlink = 6,
        LeftHit = 7,
        Skill = 8,
        PlayerHurt = 9,
        PlayerHurtLeft = 10,
        PlayerHurtRight = 11,
        Miss = 12,
        ShowHideHUD = 13,
        FlawlessHit = 14,
        WinterChillOn = 15,
        WinterChillOff = 16,
        PauseScreen = 50
    }

    public enum Splash
    {
        LeftBlue,
        RightBlue,
        BottomYellow,
        Red
    }

    public GameObject HealthBar;
    public GameObject MissPrefab;
    public UISplash LeftBlueSplash;
    public UISplash RightBlueSplash;
    public UISplash BottomYellowSplash;
    public UISplash RedSplash;

    /// <summary>
    /// Found in the scene on first access and cached after that.
    /// </summary>
    private static TweenerStateManager _instance;

    public static TweenerStateManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TweenerStateManager>();
            }
            return _instance;
        }
    }

    private UIRoot _uiRoot;
    /// <summary>
    /// Undo action set by the Pause state; the next SetState call runs it and then clears it.
    /// </summary>
    private Action _prevStateFinishAction;

    private GUIState _currentState;

    /// <summary>
    /// Tweeners indexed by tweenGroup at Awake; tweeners created later are missing unless looked up
    /// with findNewTweeners or a container.
    /// </summary>
    private readonly Dictionary<int, List<UITweener>> _tweeners = new Dictionary<int, List<UITweener>>();

    /// <summary>
    /// Reused list returned by GetTweeners; each call clears it, so a returned sequence is valid
    /// only until the next call.
    /// </summary>
    private List<UITweener> _tweenerCache = new List<UITweener>();

    void Awake()
    {
        _uiRoot = FindObjectOfType<UIRoot>();
        InitTweeners();
    }

    private void InitTweeners()
    {
        _tweeners.Clear();
        var nearTweeners = _uiRoot.GetComponentsInChildren<UITweener>(true);
        foreach (var tweener in nearTweeners)
        {
            if (_tweeners.ContainsKey(tweener.tweenGroup))
            {
                _tweeners[tweener.tweenGroup].Add(tweener);
            }
            else
            {
                _tweeners.Add(tweener.tweenGroup, new List<UITweener>() {tweener});
            }
        }
    }

    public void SetState(GUIState action)
    {
        // The state is set before the undo runs, so the Pause undo sees the new state and skips
        // showing the HUD when switching to SubbossFight.
        _currentState = action;
        if (_prevStateFinishAction != null)
        {
            _prevStateFinishAction();
            _prevStateFinishAction = null;
        }
        switch (action)
        {
            case GUIState.Combat:
                StartTweeners(TweenGroup.Hud);
                StartTweeners(TweenGroup.SubbBossFight, true);
                break;
            case GUIState.Pause:
                StartTweeners(TweenGroup.PauseScreen, false, true);
                StartTweeners(TweenGroup.ShowHideHUD, true);
                // Leaving Pause reverses the pause screen tweens and, unless the new state is
                // SubbossFight, plays ShowHideHUD forward to bring the HUD back.
                _prevStateFinishAction = () =>
                {
                    StartTweeners(TweenGroup.PauseScreen, true, true);
                    if (_currentState != GUIState.SubbossFight)
                    {
                        StartTweeners(TweenGroup.ShowHideHUD);
                    }
                };
                break;
            case GUIState.SubbossFight:
                // Plays the Hud group in reverse and shows the sub-boss group from a fresh scene
                // search. It then plays the Hud group forward again, but only for tweeners under
                // HealthBar.
                StartTweeners(TweenGroup.Hud, true);
                StartTweeners(TweenGroup.SubbBossFight, false, true);
                var hud = HealthBar;
                
                StartTweeners(TweenGroup.Hud, false, false, hud);

                // In timed mode, the timer widget's own tweener is also played forward.
                if (Global.Instance.CurrentGameMode is TimedMode)
                    TimeModeWidget.Instance.GetComponent<UITweener>().PlayForward();

                break;
        }
    }

    public void StopTweenersAndResetToBeginning(TweenGroup group)
    {
        if (_tweeners.ContainsKey((int)group))
        {
            var tweeners = _tweeners[(int)group];
            foreach (var tweener in tweeners)
            {
                // Resets each tweener to its start and disables it so it stops updating.
                tweener.ResetToBeginning();
                tweener.enabled = false;
            }
        }
    }

    public void StartTweeners(TweenGroup group, bool reverse = false, bool findNewTweeners = false, GameObject tweenerContainer = null)
    {
        var tween = GetTweeners(group, findNewTweeners, tweenerContainer);
        foreach (var t in tween)
        {
            // Play(true) runs forward, so reverse inverts it.
            t.Play(!reverse);
        }
        switch (group)
        {
            case TweenGroup.LeftHit:
                ShowSplash(Splash.LeftBlue);
                break;
            case TweenGroup.RightHit:
                ShowSplash(Splash.RightBlue);
                break;
            case TweenGroup.PlayerHurt:
                ShowSplash(Splash.Red);
                break;
            case TweenGroup.Skill:
                ShowSplash(Splash.BottomYellow);
                break;
            // Both side-hurt groups also start the general PlayerHurt group, which plays its
            // tweeners and the red splash.
            case TweenGroup.PlayerHurtLeft:
                StartTweeners(TweenGroup.PlayerHurt);
                break;
            case TweenGroup.PlayerHurtRight:
                StartTweeners(TweenGroup.PlayerHurt);
                break;
            case TweenGroup.Miss:
                PlayMiss();
                break;
        }
    }

    public IEnumerable<UITweener> GetTweeners(TweenGroup group,
        bool findNewTweeners = false, GameObject tweenerContainer = null)
    {
        _tweenerCache.Clear();

        // Lookup order: a container wins and is searched alone. Without one, findNewTweeners
        // searches both the near and far GUI roots. Otherwise the index built at Awake is used,
        // and an unknown group yields an empty list.
        if (tweenerContainer == null && findNewTweeners)
        {
            var niarTweeners = CombatSceneGuiMap.Instance.NearRoot.GetComponentsInChildren<UITweener>(true);
            foreach (var tweener in niarTweeners)
            {
                if (tweener.tweenGroup == (int)group)
                {
                    _tweenerCache.Add(tweener);
                }
            }
            var farTweeners = CombatSceneGuiMap.Instance.FarRoot.GetComponentsInChildren<UITweener>(true);
            foreach (var tweener in farTweeners)
            {
                if (tweener.tweenGroup == (int)group)
                {
                    _tweenerCache.Add(tweener);
                }
            }
        }
        else if (tweenerContainer != null)
        {
            var niarTweeners = tweenerContainer.GetComponentsInChildren<UITweener>(true);
            foreach (var tweener in niarTweeners)
            {
                if (tweener.tweenGroup == (int)group)
                {
                    _tweenerCache.Add(tweener);
                }
            }
        }
        else if (_tweeners.ContainsKey((int)group))
        {
            var gameGroup = _tweeners[(int)group];
            _tweenerCache.AddRange(gameGroup);
        }
        return _tweenerCache;
    }

    private void ShowSplash(Splash splashType)
    {
        UISplash splash = null;
        switch (splashType)
        {
            case Splash.LeftBlue:
                splash = LeftBlueSplash;
                break;
            case Splash.RightBlue:
                splash = RightBlueSplash;
                break;
            case Splash.BottomYellow:
                splash = BottomYellowSplash;
                break;
            case Splash.Red:
                splash = RedSplash;
                break;
            // Unknown splash types play nothing.
            default:
                return;
        }
        splash.Play();
    }

    private void PlayMiss()
    {
        var missItem = NGUITools.AddChild(CombatSceneGuiMap.Instance.DynamicPanel.gameObject, MissPrefab);
        var pos = missItem.transform.localPosition;
        // The marker keeps its prefab x, and its y is set to the left hit zone's height plus
        // MissOffestY; it is destroyed after one second.
        pos.y = CombatSceneGuiMap.Instance.LeftHitZone.transform.localPosition.y + CombatSceneGuiMap.Instance.MissOffestY;
        missItem.transform.localPosition = pos;
        Destroy(missItem, 1);
    }

    /// <summary>
    /// Starts the Miss group, which spawns the marker, then notifies the current boss's sub-boss
    /// controller if a boss exists.
    /// </summary>
    public void OnMiss()
    {
        StartTweeners(TweenGroup.Miss);
        if (Global.Instance.CurrentBoss != null)
        {
            Global.Instance.CurrentBoss.SubBossContoller.OnMiss();
        }
    }
}
