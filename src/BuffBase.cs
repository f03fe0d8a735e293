/*
 * Provides the lifecycle every concrete buff inherits: registration on Awake and execution as soon
 * as the buff is ready. Each frame it retries camera FOV, time warp and background fade until each
 * one has started, and it runs an optional countdown that stops and destroys the buff. The
 * component sits on the character's GameObject, and Init must have set the typed profile before
 * Start, because Execute reads it. Stop reverts shared effects and leaves ExecutedBuffs.
 * CallDestoy removes the component, and OnDestroy then clears the rest of the registration, the
 * event subscriptions and the starter callback.
 */
using System.Collections;
using FMOD.Studio;
using UnityEngine;

public abstract class BuffBase<T> : AbstractBuff where T : BuffProfile
{
    protected T Profile;
    protected float Timer;
    protected MainCharacter Character;

    /// <summary>
    /// Each Can* property pairs a one-shot flag with the subclass's readiness, so each action runs
    /// once and can wait until the subclass is ready.
    /// </summary>
    public bool CanBeExecuted
    {
        get { return !IsExecuted && IsReadyToExecute; }
    }

    public bool CanStartTimeWarp
    {
        get { return !IsTimeWarpStarted && IsReadyToTimeWarp; }
    }

    public bool CanStartFovChange
    {
        get { return !IsCameraFovChanged && IsReadyToFovChange; }
    }

    public bool CanFadeInBacground
    {
        get { return !IsBackgroundFaded && IsReadyToFadeBackground; }
    }

    public override bool CanBeParallellyExecuted
    {
        get { return Profile.CanBeParallellyExecuted; }
    }

    public override BuffProfile BaseProfile
    {
        get { return Profile; }
    }

    private void Awake()
    {
        AllBuffs.Add(this);
    }

    private void Start()
    {
        // Expects a MainCharacter on the same GameObject; OnDestroy undoes the miss and hurt
        // subscriptions.
        Character = gameObject.GetComponent<MainCharacter>();
        if (CanBeExecuted)
        {
            Execute();
        }
        Character.MissEvent += OnMissOrHurt;
        Character.HurtEvent += OnMissOrHurt;
    }

    protected virtual void OnMissOrHurt()
    {
        // Only buffs that declare DestroyOnMissOrHurt react, and only once, because Stop sets
        // IsStopped.
        if (!DestroyOnMissOrHurt || IsStopped)
        {
            return;
        }
        Stop();
        CallDestoy();
    }

    public override void Execute()
    {
        IsExecuted = true;
        ExecutedBuffs.Add(this);

        AchievementController.Instance.OnBuffStarted(this);

        // A missing localization key is logged with a stack trace and the notification is skipped.
        if (!string.IsNullOrEmpty(Profile.NameKey))
        {
            if (Localization.Exists(Profile.NameKey))
            {
                CombatSceneGuiMap.Instance.ShowNotification(Localization.Get(Profile.NameKey), Profile.NotificationColor);
            }
            else
            {
                UnityEngine.Debug.LogError("notification key not found: " + Profile.NameKey + "\n" + new System.Diagnostics.StackTrace());
            }
        }

        var skill = BuffStarter as Skill;
        if (skill != null)
        {
            skill.MakeSplash();
        }
        if (BuffStarter is Skill)
        {
            TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.Skill);
        }

        Scoring.Instance.ScoreMultiplier += Profile.ScoreMultiplierIncrease;

        if (CanStartFovChange)
        {
            StartFovChange();
        }

        if (CanStartTimeWarp)
        {
            StartTimeWarp();
        }

        if (CanFadeInBacground)
        {
            FadeInBackground();
        }

        if (Profile.CombatPopupIcon != null)
        {
            CombatSceneGuiMap.Instance.ShowWeaponCharges();
        }
    }

    public override bool Init(BuffProfile buffProfile)
    {
        Profile = buffProfile as T;
        // Returns false when the profile is null or not of type T, and Profile is then null.
        return Profile != null;
    }

    public virtual void Update()
    {
        if (Character != null)
        {
            // A buff that was not ready at Start is retried here every frame until
            // IsReadyToExecute turns true.
            if (CanBeExecuted)
            {
                Execute();
            }

            if (IsExecuted)
            {
                if (CanStartFovChange)
                {
                    StartFovChange();
                }

                if (CanStartTimeWarp)
                {
                    StartTimeWarp();
                }

                if (CanFadeInBacground)
                {
                    FadeInBackground();
                }
            }
        }

        // A Timer of zero or less means no time limit. A positive Timer counts down by the
        // character's DeltaTime: 2 at 0.5 per frame lasts four frames before Stop and CallDestoy.
        if (Timer <= 0 || Character == null)
        {
            return;
        }
        Timer -= Character.DeltaTime;
        if (Timer <= 0)
        {
            Stop();
            CallDestoy();
        }
    }

    protected virtual void FadeInBackground()
    {
        if (IsBackgroundFaded || !Profile.BacgroindFadeEnabled)
        {
            return;
        }
        // Clearing every buff's flag leaves this buff as the only fade owner, so only it fades the
        // background out on Stop.
        foreach (var buff in AllBuffs)
        {
            buff.IsBackgroundFaded = false;
        }
        IsBackgroundFaded = true;
        // Started on Global rather than on this component, so the delayed fade still runs after
        // this buff is destroyed.
        Global.Instance.StartCoroutine(FadeInDelayed());
    }

    protected virtual void FadeOutBackground()
    {
        if (!IsBackgroundFaded || !Profile.BacgroindFadeEnabled)
        {
            return;
        }
        IsBackgroundFaded = false;
        Global.Instance.StartCoroutine(FadeOutDelayed());
    }

    private IEnumerator FadeInDelayed()
    {
        if (Profile.BackgroundInDelay > 0)
        {
            yield return new WaitForSeconds(Profile.BackgroundInDelay);
        }
        CombatCamera.Instance.FadeIn(0, Profile.BackgroundFadeInAlpha, Profile.BackgroundFadeInTime, Profile.BackgroundFadeLayer);
    }

    private IEnumerator FadeOutDelayed()
    {
        if (Profile.BackgroundOutDelay > 0)
        {
            yield return new WaitForSeconds(Profile.BackgroundOutDelay);
        }
        CombatCamera.Instance.FadeOut(Profile.BackgroundFadeOutTime, Profile.BackgroundFadeLayer);
    }

    protected virtual void StartFovChange()
    {
        // The flag is set even when FOV is disabled, so Update stops retrying every frame;
        // StartTimeWarp does the same.
        IsCameraFovChanged = true;
        if (!Profile.FovEnabled)
        {
            return;
        }
        CombatCamera.Instance.SetCustomSettings(Profile.CameraFovCurve);
    }

    protected virtual void StartTimeWarp()
    {
        IsTimeWarpStarted = true;
        if (!Profile.TimeWarpEnabled)
        {
            return;
        }

        // Builds a runtime TimeWarpProfile from the buff profile's fields for this one warp.
        var warp = ScriptableObject.CreateInstance<TimeWarpProfile>();
        warp.Chance = Profile.TimeWarpChance;
        warp.WarpCurve = Profile.TimeWarpCurve;
        warp.CharacterWarpFactor = Profile.TimeWarpCharacterFactor;
        warp.EnemiesWarpFactor = Profile.TimeWarpEnemiesFactor;
        warp.ParticlesWarpFactor = Profile.TimeWarpParticlesFactor;
        warp.StopOnTouch = Profile.TimeWarpStopOnTouch;
        warp.MaxFactorToLockInput = Profile.MaxFactorToLockInput;
        TimeWarpContoller.Instance.StartTimeWarp(warp, true, true);
    }

    protected virtual void OnDestroy()
    {
        ExecutedBuffs.Remove(this);
        AllBuffs.Remove(this);
        if (BuffStarter != null)
        {
            BuffStarter.OnBuffComplete();
        }

        Character.MissEvent -= OnMissOrHurt;
        Character.HurtEvent -= OnMissOrHurt;
        if (AchievementController.Instance != null)
        {
            AchievementController.Instance.OnBuffStopped(this);
        }
    }

    public override bool AcceptAnimation(Unit.MainAnimationState animation)
    {
        return true;
    }

    public override void OnWeaponAggregated(Weapon weapon)
    {
    }

    public override void OnWeaponDropped(Weapon weapon)
    {
    }

    public override void Stop()
    {
        Character.IsWeaponHidden = false;
        IsStopped = true;
        // Leaving ExecutedBuffs here drops the buff from the lock and permission aggregates at
        // once. It stays in AllBuffs until it is destroyed.
        ExecutedBuffs.Remove(this);
        if (IsBackgroundFaded)
        {
            FadeOutBackground();
        }

        // Uses the subclass's current LockEnemies value; enemies get StartInstantHitLocker only if
        // it is still true.
        if (LockEnemies)
        {
            foreach (var io in Global.Instance.AllInteractiveObjects)
            {
                var enemy = io as Enemy;
                if (enemy != null)
                {
                    enemy.StartInstantHitLocker();
                }
            }
        }

        AchievementController.Instance.OnBuffStopped(this);
    }

    public override void CallDestoy()
    {
        // Destroys only this component, not the character's GameObject; OnDestroy then runs.
        Destroy(this);
    }
}
