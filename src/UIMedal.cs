/*
 * Shows a lives medal built from part sprites and driven by an Animator. It reads the count from
 * LiveController, picks an animator trigger for each change, and hands over to a gold medal object
 * while infinite lives are active. Awake sets the starting count without animating, and Start
 * waits one frame before Init subscribes to OnLivesCountChanged; later changes flow through
 * OnLivesChanged into SetPartsCount. The static flags InstatLiveInitialization and JustBoughtMedal
 * are shared by every medal. Increasing (true when there is no Global instance) picks fill-up
 * triggers; otherwise drain triggers play and the counter label updates after a delay.
 */
using System.Collections;
using UnityEngine;

public class UIMedal : MonoBehaviour
{
    public enum MedalType
    {
        Map,
        Death,
        Restart,
    }
    /// <summary>
    /// Seconds before SwitchCounter writes the lowered count in drain mode; at 0.0001 or below the
    /// label updates without waiting.
    /// </summary>
    public float DecreaseLiveCounterDelay = 1.0f;
    public bool Increasing;
    public UILabel PartsText;
    public UILabel ExtraLivesText;
    public UIBasicSprite[] PartMedals;
    public UIBasicSprite FullMedal;
    public UISprite AddLivesStrite;
    public UIButton AddHealthButton;
    public float AnimatorEnableDelay;
    public GameObject SealBreakEffectPrefab;
    public GameObject PartRemoveEffectPrefab;
    public GameObject MedalBoughtEffect;
    public UIWidget ExtraAmuletContainer;
    public UILabel ExtraAmuletLabel;
    public UIMedal GoldMedal;
    
    /// <summary>
    /// When set, each SetPartsCount restarts DisableAnimator, which freezes the animator of a Map
    /// medal 1.5 s later.
    /// </summary>
    public bool TweenLastPart;

    public MedalType Type;

    private Animator _animator;
    private bool _allowDisableAnimator = true;
    private Coroutine _disableAnimatorRoutine;
    private int _currentLivesCount;
    /// <summary>
    /// Shared by all medals. Awake sets it true (false for Death medals) and Init clears it; while
    /// true, SetPartsCount uses static state triggers instead of transitions.
    /// </summary>
    public static bool InstatLiveInitialization;
    /// <summary>
    /// Shared by all medals. Awake starts from 0 when it is set and lives are infinite, and
    /// SetPartsCount then runs DelayedRestoreMedal, which clears it at the end.
    /// </summary>
    public static bool JustBoughtMedal;
    
    void Awake()
    {
        // If the gold medal takes over, this object is already deactivated, so the rest of setup
        // is skipped.
        if(InitGoldMedal())
            return;

        InstatLiveInitialization = true;

        // Death medals keep the flag false, so Start pauses their animator for AnimatorEnableDelay
        // before they animate in.
        if(Type == MedalType.Death)
            InstatLiveInitialization= false;
        
        _animator = GetComponent<Animator>();
        if (LiveController.Instance != null)
        {
            // forceUpdate is needed because _currentLivesCount was just set to the same value,
            // which would otherwise make SetPartsCount return early.
            _currentLivesCount = JustBoughtMedal && LiveController.Instance.HasInfinityLives ? 0 : LiveController.Instance.Lives;
            SetPartsCount(_currentLivesCount, false, true);
        }

        // CheckAddLivesButton returns early without a LiveController, so this call is what hides
        // the amulet container (count 0) in that case.
        if (Global.Instance == null)
        {
            ShowExtraAmulets();
        }
        
        CheckAddLivesButton();
    }

    /// <summary>
    /// Returns true only when GoldMedal is assigned and LiveController reports infinite lives. It
    /// then hides this medal and each assigned label or sprite and shows GoldMedal; callers stop
    /// their own update on true.
    /// </summary>
    bool InitGoldMedal()
    {
        if(GoldMedal == null || LiveController.Instance == null || LiveController.Instance.HasInfinityLives == false)
            return false;
        
        NGUITools.SetActive(gameObject, false);
        if (PartsText != null)
            NGUITools.SetActive(PartsText.gameObject, false);
        if (ExtraLivesText != null)
            NGUITools.SetActive(ExtraLivesText.gameObject, false);
        if (ExtraLivesText != null)
            NGUITools.SetActive(ExtraLivesText.gameObject, false);
        if (AddLivesStrite != null)
            NGUITools.SetActive(AddLivesStrite.gameObject, false);
        if (ExtraAmuletContainer != null)
            NGUITools.SetActive(ExtraAmuletContainer.gameObject, false);
        if (ExtraAmuletLabel != null)
            NGUITools.SetActive(ExtraAmuletLabel.gameObject, false);
        
        NGUITools.SetActive(GoldMedal.gameObject, true);
       
        return true;
    }

    IEnumerator Start()
    {
        // Read before the one-frame wait because Init clears the flag; the saved value decides
        // whether the animator is paused.
        bool instantInit = InstatLiveInitialization;
        yield return null;
        Init();
        
        if (!instantInit && _animator != null)
        {
            _animator.enabled = false;
            yield return new WaitForSeconds(AnimatorEnableDelay);
            _animator.enabled = true;
        }
        
        // With infinite lives, 4 is passed, which selects the seal-break prefab.
        if(Type == MedalType.Death && LiveController.Instance != null)
            PlayMedalEffect(LiveController.Instance.HasInfinityLives ? 4 : LiveController.Instance.Lives);
    }

    void PlayMedalEffect(int count)
    {
        if (LiveController.Instance == null)
            return;

        // Seal-break prefab for a count of 4 or infinite lives, otherwise part-remove; for example
        // 2 lives with a finite count gives part-remove.
        GameObject prefab = (count == 4 || LiveController.Instance.HasInfinityLives) ? SealBreakEffectPrefab : PartRemoveEffectPrefab;
        if (prefab == null)
            return;

        // The effect is parented to the medal at unit scale, moved to the NGUI layer, and each
        // child renderer gets render queue 4000.
        GameObject e = (GameObject)Instantiate(prefab, transform.position, transform.rotation);
        e.transform.parent = transform;
        e.transform.localScale = Vector3.one;
        
        e.layer = LayerMask.NameToLayer("NGUI");
        foreach (var renderer in e.GetComponentsInChildren<Renderer>(true))
        {
            renderer.material.renderQueue = 4000;
        }
    }

    private void Init()
    {
        if (LiveController.Instance == null)
        {
            // Init runs again once LiveController raises OnLiveControllerInited.
            LiveController.OnLiveControllerInited += Init;
            return;
        }
        
        if(InitGoldMedal())
            return;

        Increasing = Global.Instance == null;
        
        LiveController.Instance.OnLivesCountChanged += OnLivesChanged;
        CheckAddLivesButton();
        
        // A Death medal with infinite lives only triggers the gold break and returns.
        if (Type == MedalType.Death && LiveController.Instance != null && LiveController.Instance.HasInfinityLives)
        {
            PlayInfinityBreak();
            return;
        }else
        { 
            // During instant initialisation, part alphas snap to Lives before the trigger is
            // chosen.
            if (InstatLiveInitialization)
                SetInstant(LiveController.Instance.Lives);
            
            SetPartsCount(LiveController.Instance.Lives);
        }
        
        InstatLiveInitialization = false;
    }

    private void CheckAddLivesButton()
    {
        if(LiveController.Instance == null)
            return;
        
        if (AddLivesStrite != null)
        {
            // The add-lives sprite is shown only when Lives is 0 or below.
            NGUITools.SetActive(AddLivesStrite.gameObject, LiveController.Instance.Lives <= 0);
        }
        
        ShowExtraAmulets();
    }

    private void OnDestroy()
    {
        if (LiveController.Instance != null)
        {
            LiveController.Instance.OnLivesCountChanged -= OnLivesChanged;
        }
    }

    private void OnLivesChanged()
    {
        // Unity's overloaded == is true for a destroyed component, so a handler that is still
        // subscribed exits here.
        if(this == null)
            return;
        
        if(InitGoldMedal())
            return;
        
        if(LiveController.Instance.HasInfinityLives)
        {
            // With infinite lives only Restart medals react: if lives fell below the last shown
            // count, the seal-break effect plays before the gold break.
            if (Type == MedalType.Restart)
            {
                if (LiveController.Instance.Lives < _currentLivesCount)
                {
                    PlayMedalEffect(4);
                }
                
                PlayInfinityBreak();
            }
        }else
        {
            // A drop in lives plays an effect for Restart medals; a new count of 4 selects the
            // seal-break prefab.
            if (Type == MedalType.Restart && LiveController.Instance.Lives < _currentLivesCount)
            {
                PlayMedalEffect(LiveController.Instance.Lives);
            }
            
            SetPartsCount(LiveController.Instance.Lives, false, true);
        }
        CheckAddLivesButton();
    }

    public void PlayInfinityBreak()
    {
        if (_animator != null)
        {
            _animator.SetTrigger("GoldBreak");
        }
    }

    void ShowExtraAmulets()
    {
        SetExtraAmulets(LiveController.Instance == null ? 0 : LiveController.Instance.ExtraAmulets);
    }

    void SetExtraAmmuletsWithAdditionalLive()
    {
        // When lives are 0 or below and amulets remain, the label shows one extra; for example 0
        // lives and 2 amulets shows 3. SwitchCounter later restores the plain count.
        if (LiveController.Instance == null || LiveController.Instance.Lives > 0 || LiveController.Instance.ExtraAmulets == 0)
        {
            ShowExtraAmulets();
            return;
        }
        SetExtraAmulets(LiveController.Instance.ExtraAmulets + 1);
    }

    /// <summary>
    /// Returns early without an animator, or when count is unchanged and forceUpdate is false.
    /// forceInstant is OR'ed with the shared flag, so the instant flag alone is enough to select
    /// static triggers.
    /// </summary>
    private void SetPartsCount(int count, bool forceInstant = false, bool forceUpdate = false)
    {
        if(_animator == null || (count == _currentLivesCount && !forceUpdate))
            return;
        
        forceInstant |= InstatLiveInitialization;

        if (TweenLastPart)
        {
            // Stopping the earlier routine leaves a single pending freeze, timed from the latest
            // change.
            if (_disableAnimatorRoutine != null)
                StopCoroutine(_disableAnimatorRoutine);
            _disableAnimatorRoutine = StartCoroutine(DisableAnimator(count, false));
        }
        
        _animator.enabled = true;
        
        if (Increasing)
        {
            if (PartsText != null)
                PartsText.text = count + "/" + PartMedals.Length;
            // Parts below count-1 become opaque and part count-1 is left for the trigger to fade
            // in; for example count 3 shows parts 0 and 1 and fires "2to3". Counts outside 0..5
            // fire no trigger.
            SetInstant(count - 1);
            switch (count)
            {
                    case 0: SetAnimation("0"); break;
                    case 1: SetAnimation(forceInstant ? "1" : "0to1"); break;
                    case 2: SetAnimation(forceInstant ? "2" : "1to2"); break;
                    case 3: SetAnimation(forceInstant ? "3" : "2to3"); break;
                    case 4: SetAnimation(forceInstant ? "4" : "3to4"); break;
                    case 5: SetAnimation(forceInstant ? "5" : "4to5"); break;
            }
        }else
        {
            SetExtraAmmuletsWithAdditionalLive();
            if (PartsText != null)
                PartsText.text = (count + (InstatLiveInitialization || count >= _currentLivesCount ? 0 : 1)) + "/" + PartMedals.Length;
            SetInstant(count + 1);
            
            if (count < _currentLivesCount && !InstatLiveInitialization)
            {
                StartCoroutine(SwitchCounter(DecreaseLiveCounterDelay, count));
            }

            // The sound plays only when the animator runs at normal speed.
            if (Mathf.Approximately(_animator.speed, 1))
            {
                SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, 7);
            }

            switch (count)
            {
                case 5: SetAnimation("5"); break;
                case 4: SetAnimation(forceInstant ? "4" : "5to4"); break;
                case 3: SetAnimation(forceInstant ? "3" : "4to3"); break;
                case 2: SetAnimation(forceInstant ? "2" : "3to2"); break;
                case 1: SetAnimation(forceInstant ? "1" : "2to1"); break;
                case 0: SetAnimation(forceInstant ? "0" : "1to0"); break;
            }
        }

        if (JustBoughtMedal && LiveController.Instance != null)
        {
            // The restore routine is stopped and started by name, so only one copy runs.
            StopCoroutine("DelayedRestoreMedal");
            StartCoroutine("DelayedRestoreMedal");
        }
                


        if (ExtraLivesText != null && GiftController.Instance != null)
        {
            ExtraLivesText.text = "+" + GiftController.Instance.ExtraLives + " extra lives";
        }

        // Only the part at index count keeps its tweeners running; for example count 2 animates
        // PartMedals[2].
        for (int i = 0; i < PartMedals.Length; i++)
        { 
            var part = PartMedals[i];
            foreach (var t in part.GetComponents<UITweener>())
            {
                t.enabled = i == count;
            }
        }

        // The stored count sets the direction and the early return on the next call.
        _currentLivesCount = count;
    }

    void SetAnimation(string trigger)
    {
        if (_animator != null)
        {
            // Every trigger is cleared first, so a trigger queued by an earlier call cannot fire
            // after the new one.
            _animator.ResetTrigger("0");
            _animator.ResetTrigger("1");
            _animator.ResetTrigger("2");
            _animator.ResetTrigger("3");
            _animator.ResetTrigger("4");
            _animator.ResetTrigger("5");
            _animator.ResetTrigger("0to1");
            _animator.ResetTrigger("1to2");
            _animator.ResetTrigger("2to3");
            _animator.ResetTrigger("3to4");
            _animator.ResetTrigger("4to5");
            _animator.ResetTrigger("5to4");
            _animator.ResetTrigger("4to3");
            _animator.ResetTrigger("3to2");
            _animator.ResetTrigger("2to1");
            _animator.ResetTrigger("1to0");
            _animator.ResetTrigger("0to5");
            _animator.SetTrigger(trigger);
        }
    }

    /// <summary>
    /// Shows the empty medal and freezes it while an ItemRecievedDialog exists, then plays "0to5"
    /// and spawns the bought effect on FullMedal for 5 s. _allowDisableAnimator stays false
    /// meanwhile, so only the forced DisableAnimator started here can freeze it.
    /// </summary>
    private IEnumerator DelayedRestoreMedal()
    {
        _allowDisableAnimator = false;

        if (_animator != null)
        {
            _animator.enabled = true;
        }

        SetAnimation("0");
            
        // One frame with the animator on lets state "0" apply before it is frozen.
        yield return null;
        if (_animator != null)
        {
            _animator.enabled = false;
        }

        while (ItemRecievedDialog.Instance != null)
        {
            yield return null;
        }
        
        if (_animator != null)
        {
            _animator.enabled = true;
        }
        
        StartCoroutine(DisableAnimator(_currentLivesCount, true));
        SetAnimation("0to5");

        if (MedalBoughtEffect != null)
        {
            GameObject effect = NGUITools.AddChild(FullMedal.gameObject, MedalBoughtEffect);
            Destroy(effect, 5);
        }
        JustBoughtMedal = false;
    }

    /// <summary>
    /// After 1.5 s, a Map medal's animator is frozen and only the part at count keeps tweening. A
    /// non-forced call does nothing while a restore is in progress.
    /// </summary>
    private IEnumerator DisableAnimator(int count, bool force = false)
    {
        yield return new WaitForSeconds(1.5f);
        if (!_allowDisableAnimator && !force)
            yield break;
        _allowDisableAnimator = true;
        
        if (Type == MedalType.Map)
        {
            if (_animator != null)
            {
                _animator.enabled = false;
            }
            for (var i = 0; i < PartMedals.Length; i++)
            {
                var part = PartMedals[i];
                bool on = i == count;
                foreach (var t in part.GetComponents<UITweener>())
                {
                    t.enabled = on;
                }
            }
        }
    }

    private IEnumerator SwitchCounter(float delay, int newCount)
    {
        // In drain mode the label catches up to the new count after the delay, and the amulet
        // count drops back from the extra one.
        if (delay > 0.0001f)
        {
            yield return new WaitForSeconds(delay);
        }
        
        if (PartsText != null)
            PartsText.text = newCount + "/" + PartMedals.Length;
        
        ShowExtraAmulets();
    }

    /// <summary>
    /// Parts with an index below count become opaque and the rest transparent; FullMedal is opaque
    /// only when count reaches the number of parts, for example count 5 with 5 parts. A count of 0
    /// or less hides every part, and null parts are skipped.
    /// </summary>
    private void SetInstant(int count)
    {
        FullMedal.color = MathUtil.WithA(FullMedal.color, count >= PartMedals.Length ? 1 : 0);
        for (var i = 0; i < PartMedals.Length; i++)
        {
            var part = PartMedals[i];
            if(part == null)
                continue;
            
            part.color = MathUtil.WithA(part.color, i < count ? 1 : 0);
            
            foreach (var t in part.GetComponents<UITweener>())
            {
                t.enabled = i == count;
            }
        }
    }

    /// <summary>
    /// Both widgets are required; the container is shown only for a positive count.
    /// </summary>
    private void SetExtraAmulets(int count)
    {
        if (ExtraAmuletContainer != null && ExtraAmuletLabel != null)
        {
            NGUITools.SetActive(ExtraAmuletContainer.gameObject, count > 0);
            ExtraAmuletLabel.text = count.ToString();
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// These editor menu items call SetPartsCount without forceUpdate, so picking the current count
    /// does nothing.
    /// </summary>
    [ContextMenu("Set 0")]
    void Set0()
    {
        SetPartsCount(0);
    }

    [ContextMenu("Set 1")]
    void Set1()
    {
        SetPartsCount(1);
    }

    [ContextMenu("Set 2")]
    void Set2()
    {
        SetPartsCount(2);
    }

    [ContextMenu("Set 3")]
    void Set3()
    {
        SetPartsCount(3);
    }

    [ContextMenu("Set 4")]
    void Set4()
    {
        SetPartsCount(4);
    }

    [ContextMenu("Set 5")]
    void Set5()
    {
        SetPartsCount(5);
    }
    [ContextMenu("Break Inf")]
    void BreakInf()
    {
        PlayInfinityBreak();
        PlayMedalEffect(4);
    }
}
