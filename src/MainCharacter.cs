/*
 * Drives the player's fighter: it turns left and right touches into an attack on the nearest
 * interactive object on the faced side, or into a miss that locks input for a while. On each touch
 * it resolves a target: weapons lying between the character and the boss, enemies standing close
 * to a loose weapon, and the boss alone during a boss fight, then hands the choice to the base
 * attack, slide and hit methods. Reach is the profile hit range plus a weapon range and an
 * additional range, and it can be stretched further by the chaining sets, which hold objects the
 * character may hit even when they lie outside normal reach. Update advances the timers every
 * unpaused frame in a fixed order. It also reads and writes state shared with buffs, the time-warp
 * controller, scoring and the combat GUI. Kill and hurt notifications from the interactive-object
 * listener, registered in Start and removed in OnDestroy, keep the opponent, flipper and chain
 * references free of dead objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using UnityEngine;

public partial class MainCharacter : Unit, IInputListener, IInteractiveObjectListener
{
    /// <summary>
    /// Almost every duration, range and timing below reads this profile, so InitProfile must have
    /// assigned a CharacterProfile before those members are used.
    /// </summary>
    public CharacterProfile Profile;

    /// <summary>
    /// Cleared when this enemy hurts the character, or is killed, destroyed or hurt itself, so it
    /// never keeps pointing at an enemy that has already acted or gone.
    /// </summary>
    public Enemy CurrentAttackingEnemy;

    /// <summary>
    /// While positive, UpdateRotationToEnemies does not turn the character. InteractWithEnviroment
    /// zeroes it whenever a target accepts the interaction.
    /// </summary>
    private float _stayInPosTimer;

    public IInteractiveObject CurrentInteractiveObject;

    /// <summary>
    /// Added to both full hit ranges. UpdateHitRange shrinks it back toward zero whenever no
    /// KiStrikesBuff is executing.
    /// </summary>
    public float AdditionalHitRange;

    /// <summary>
    /// Set on a miss and on being hurt. While positive, IsMissed is true and OnTouch drops input.
    /// When it runs out, UpdateIgnoreInputOnHurtTimer releases LockAnimationChange.
    /// </summary>
    private float _ignoreInputTimer;

    /// <summary>
    /// Set by Hit when there is an opponent and by UseWeapon, then counted down in Update.
    /// IsInHitTimeout reports whether it is still positive.
    /// </summary>
    private float _hitTimeoutTimer;

    private Scoring _scoring;

    public event Action<Enemy> PreHitEnemyEvent;

    public event Action MissEvent;

    public event Action HurtEvent;

    public event Action OnSetAnimation;

    /// <summary>
    /// Both sides use the same profile HitRange, so any difference in reach between left and right
    /// comes from the chaining ranges.
    /// </summary>
    public override float LeftHitRange
    {
        get
        {
            return HitRange;
        }
    }

    public override float RightHitRange
    {
        get
        {
            return HitRange;
        }
    }

    /// <summary>
    /// Taken from the weapon's HitRange on pickup and when a back weapon is drawn. It drops to zero
    /// at once when a projectile weapon is removed; after a melee weapon is gone, it decays in
    /// UpdateHitRange.
    /// </summary>
    public float WeaponHitRange { get; private set; }

    public bool HasWeapon
    {
        get
        {
            return CurrentWeapon != null;
        }
    }

    /// <summary>
    /// Used until SetMaxHealth assigns a profile-specific value. InitProfile fills Health from
    /// whatever value is here at that moment.
    /// </summary>
    private int _maxHealth = 10;

    /// <summary>
    /// Also true after being hurt, because Hurt sets the same ignore-input timer, not only after a
    /// miss.
    /// </summary>
    public bool IsMissed
    {
        get
        {
            return _ignoreInputTimer > 0f;
        }
    }

    /// <summary>
    /// Set when a touch finds no target or when Attack gets a null opponent; cleared only when
    /// ResetAnimator actually resets.
    /// </summary>
    public bool IsGuiMissed { get; private set; }

    /// <summary>
    /// Chaining can only lengthen reach. For example, with HitRange 1.5, weapon range 0.5 and no
    /// additional range the sum is 2.0, but a chained target giving RightChainingRange 3.2 makes
    /// the result 3.2.
    /// </summary>
    public float FullRightHitRange
    {
        get
        {
            return Math.Max(RightHitRange + WeaponHitRange + AdditionalHitRange, RightChainingRange);
        }
    }

    public float FullLeftHitRange
    {
        get
        {
            return Math.Max(LeftHitRange + WeaponHitRange + AdditionalHitRange, LeftChainingRange);
        }
    }

    /// <summary>
    /// Set from the damage dealer's own facing on each Hurt that comes with a unit dealer.
    /// </summary>
    public UnitBase.Side DamageDeallerOrientation { get; private set; }

    public UnitBase.Side LastHitOrientation { get; private set; }

    public override int MaxHealth
    {
        get
        {
            return _maxHealth;
        }
        // Each assignment also rebuilds the GUI health bar, so CombatSceneGuiMap.Instance must
        // exist when SetMaxHealth runs.
        protected set
        {
            _maxHealth = value;
            CombatSceneGuiMap.Instance.InitHealthBar();
        }
    }

    public override bool IsBeenVisibleOnTheScene
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Zero while the game is paused; otherwise the character-specific factor from
    /// TimeWarpContoller rather than a scene-wide one.
    /// </summary>
    public override float TimeFactor
    {
        get
        {
            float timeFactor;
            if (Global.Instance.GamePause)
            {
                timeFactor = 0f;
            }
            else
            {
                timeFactor = TimeWarpContoller.Instance.CharacterTimeWarpFactor;
            }

            return timeFactor;
        }
    }

    public float LeftChainingRange { get; private set; }

    public float RightChainingRange { get; private set; }

    public override float WalkVelocity
    {
        get
        {
            return 0f;
        }
    }

    public override float PostActionWaitDuration
    {
        get
        {
            return Profile.PostActionWaitDuration;
        }
    }

    public override float HurtStateDuration
    {
        get
        {
            return Profile.HurtStateDuration;
        }
    }

    public override float AttackSlideDuration
    {
        get
        {
            return Profile.AttackSlideDuration;
        }
    }

    public override float HurtSlideDuration
    {
        get
        {
            return Profile.HurtSlideDuration;
        }
    }

    public override float HurtSlideDistance
    {
        get
        {
            return Profile.HurtSlideDistance;
        }
    }

    public Unit LastDamageDealler { get; private set; }

    /// <summary>
    /// Horizontal distance to the unit currently flipping against the character, or zero when there
    /// is none.
    /// </summary>
    public override float FlipDistance
    {
        get
        {
            return (!(FlipOpponent == null)) ? Mathf.Abs(base.FlipOpponent.Pos.x - base.Pos.x) : 0f;
        }
    }

    public override AnimationMapProfile AnimationMap
    {
        get
        {
            return this.Profile.AnimationMap;
        }
    }

    /// <summary>
    /// Also counts the post-action state that directly follows Hurt, so the recovery phase still
    /// reads as hurting.
    /// </summary>
    public bool IsHurting
    {
        get
        {
            return base.CurrentState == Unit.UnitState.Hurt || base.PrevState == Unit.UnitState.Hurt && base.CurrentState == Unit.UnitState.PostAction;
        }
    }

    public override Unit.UnitType Type
    {
        get
        {
            return Unit.UnitType.Character;
        }
    }

    public override float TimeToFlip
    {
        get
        {
            return Profile.FlipDuration;
        }
    }

    public float HitTimeoutDuration
    {
        get
        {
            return Profile.HitTimeoutDuration;
        }
    }

    public bool IsInHitTimeout
    {
        get
        {
            return _hitTimeoutTimer > 0f;
        }
    }

    public override float ThrowProjectileDistance
    {
        get
        {
            return 0f;
        }
    }

    public float BossFightField
    {
        get
        {
            return Profile.BossFightField;
        }
    }

    public override float HitRange
    {
        get
        {
            return Profile.HitRange;
        }
    }

    public override float ColliderRadius
    {
        get
        {
            return Profile.ColliderRadius;
        }
    }

    public bool HitComplete { get; private set; }

    public override float MissSlideDuration
    {
        get
        {
            return Profile.MissSlideDuration;
        }
    }

    public override float MissSlideDistance
    {
        get
        {
            return Profile.MissSlideDistance;
        }
    }

    /// <summary>
    /// Fetches the Scoring component on first use and caches it in _scoring.
    /// </summary>
    public Scoring CurrentScoring
    {
        get
        {
            return this._scoring ?? (this._scoring = base.GetComponent<Scoring>());
        }
    }

    public bool HasBeenHurted { get; private set; }

    /// <summary>
    /// True while either chaining set holds at least one object, which means one of the chaining
    /// ranges may be stretching reach.
    /// </summary>
    public bool IsSomebodyInChain
    {
        get
        {
            return LeftChainingTargets.Any<IInteractiveObject>() || RightChainingTargets.Any<IInteractiveObject>();
        }
    }

    /// <summary>
    /// Objects that have been chained on each side. Sets ignore duplicate adds. UpdateChainingRange
    /// turns the farthest member of each set into that side's chaining range.
    /// </summary>
    private readonly HashSet<IInteractiveObject> _leftChainingTargets = new HashSet<IInteractiveObject>();

    private readonly HashSet<IInteractiveObject> _rightChainingTargets = new HashSet<IInteractiveObject>();

    public HashSet<IInteractiveObject> LeftChainingTargets
    {
        get
        {
            return this._leftChainingTargets;
        }
    }

    public HashSet<IInteractiveObject> RightChainingTargets
    {
        get
        {
            return this._rightChainingTargets;
        }
    }

    public float LastHitTime { get; private set; }

    public float LastHitTimeDistance { get; private set; }

    /// <summary>
    /// Only the first mastery buff covering the held weapon's type applies. For example, a base
    /// FlawlessTime of 0.3 with a FlawlessFactor of 1.5 gives 0.45; with no weapon or no matching
    /// buff the factor is 1.
    /// </summary>
    public float FlawlessTime
    {
        get
        {
            Weapon weapon = CurrentWeapon;
            WeaponMasteryBuff weaponMasteryBuff = (weapon == null) ? null : AbstractBuff.AllBuffs.OfType<WeaponMasteryBuff>().FirstOrDefault((WeaponMasteryBuff b) => b.WeaponTypes.Contains(weapon.CurrentType));
            float factor = (weaponMasteryBuff == null) ? 1f : weaponMasteryBuff.FlawlessFactor;
            return Profile.FlawlessTime * factor;
        }
    }

    public override TrailProfile TrailMap
    {
        get
        {
            return Profile.TrailMap;
        }
    }

    /// <summary>
    /// The character's own clock: it grows by DeltaTime each unpaused frame. LastHitTime and
    /// LastHitTimeDistance are measured on it, so they stop advancing during pause.
    /// </summary>
    private float _internalTimer;

    private Unit _currentFlipper;

    public FxExcalateComponent FxExcalate { get; private set; }

    public Unit CurrentFlipper
    {
        get
        {
            return this._currentFlipper;
        }
        set
        {
            this._currentFlipper = value;
        }
    }

    /// <summary>
    /// Set to a thrown projectile by the side it flies toward. While set, OnTouch ignores touches
    /// on that side. RandomHitAnimation clears both locks when the opponent is flipping.
    /// </summary>
    private Projectile _leftHitLockProjectile;

    private Projectile _rightHitLockProjectile;

    /// <summary>
    /// Counts down while idle. When it reaches zero, UpdateSpecialIdle decides whether to start or
    /// end a special idle.
    /// </summary>
    private float _specialIdleRefreshTimer;

    public bool _specialIdleSet;

    private List<FxController.ParticleSystemContainer> _specialIdleParticles;

    /// <summary>
    /// Records a touch made during an attack slide toward the flipping opponent, aimed at the side
    /// opposite that flipper. OnEnemyFlipped consumes it to strike the flipper after it turns.
    /// </summary>
    private bool _hitCurrentFlipper;

    private bool _isWeaponHidden;

    public Weapon AstralWeapon;

    /// <summary>
    /// The setter does nothing when the value is unchanged. Hiding stows the weapon on the back if
    /// that slot is free, or else only makes the held weapon invisible. Showing makes the held
    /// weapon visible, or draws the back weapon when nothing is held.
    /// </summary>
    public bool IsWeaponHidden
    {
        get
        {
            return this._isWeaponHidden;
        }
        set
        {
            if (this._isWeaponHidden == value)
            {
                return;
            }
            this._isWeaponHidden = value;
            if (this._isWeaponHidden)
            {
                if (BackWeapon == null)
                {
                    this.MoveCurrentWeaponToBack();
                }
                else if (CurrentWeapon != null)
                {
                    GameObjectUtility.SetObjectVisible(CurrentWeapon.gameObject, false);
                }
            }
            else if (CurrentWeapon != null)
            {
                GameObjectUtility.SetObjectVisible(CurrentWeapon.gameObject, true);
            }
            else
            {
                this.MoveBackWeaponToCurrent();
            }
        }
    }

    public override Weapon CurrentWeapon
    {
        get
        {
            // While an astral weapon is held it takes priority over the ordinary weapon, which
            // stays assigned underneath.
            return this.AstralWeapon ?? base.CurrentWeapon;
        }
        protected set
        {
            this.ResetSpecialIdleParticle();
            // Removing a projectile-shooting weapon zeroes its extra range at once, with no decay.
            // It also empties the chaining set on the side of the last hit. For example, after a
            // last hit to the left, only _leftChainingTargets is cleared.
            if (CurrentWeapon != null && value == null && CurrentWeapon.IsShotsProjectiles)
            {
                this.WeaponHitRange = 0f;
                switch (this.LastHitOrientation)
                {
                    case UnitBase.Side.Left:
                        this._leftChainingTargets.Clear();
                        break;
                    case UnitBase.Side.Right:
                        this._rightChainingTargets.Clear();
                        break;
                }
            }
            base.CurrentWeapon = value;
        }
    }

    private void ResetFxExcalation()
    {
        if (FxExcalate != null)
        {
            FxExcalate.Reset();
        }
    }

    /// <summary>
    /// Counts down only while positive, and releases the animation lock on the frame the timer
    /// crosses zero. A timer that is already at or below zero is left untouched.
    /// </summary>
    private void UpdateIgnoreInputOnHurtTimer()
    {
        if (_ignoreInputTimer <= 0f)
        {
            return;
        }
        _ignoreInputTimer -= DeltaTime;
        if (_ignoreInputTimer > 0f)
        {
            return;
        }
        LockAnimationChange = false;
    }

    /// <summary>
    /// A tutorial can lock each side on its own; a locked side is ignored before any other check.
    /// </summary>
    public void OnLeftTouch()
    {
        if (GameTuturialController.Instance != null && GameTuturialController.Instance.IsLeftTouchLocked)
        {
            return;
        }
        OnTouch(UnitBase.Side.Left);
    }

    public void OnRightTouch()
    {
        if (GameTuturialController.Instance != null && GameTuturialController.Instance.IsRightTouchLocked)
        {
            return;
        }
        OnTouch(UnitBase.Side.Right);
    }

    /// <summary>
    /// Each early exit here drops the touch completely. TimeWarpContoller.OnTouch is called before
    /// the miss and timed-mode checks, so the controller hears about touches that then do nothing.
    /// </summary>
    public void OnTouch(UnitBase.Side side)
    {
        if (IsDead)
        {
            return;
        }
        if (AbstractBuff.LockInputAny)
        {
            return;
        }
        if (TimeWarpContoller.Instance.LockInput)
        {
            return;
        }
        if (Global.Instance.LockInput)
        {
            return;
        }
        if ((side == UnitBase.Side.Left && _leftHitLockProjectile != null) || (side == UnitBase.Side.Right && _rightHitLockProjectile != null))
        {
            return;
        }
        TimeWarpContoller.Instance.OnTouch();
        if (IsMissed)
        {
            return;
        }
        TimedMode instance = TimedMode.Instance;
        if (instance != null && instance.IsTimerExpired)
        {
            return;
        }
        // During an attack slide a touch never starts a new attack. It is stored as a flipper hit
        // only when the slide's opponent is the current flipper and the touch points away from it.
        // Tutorials can turn off this prediction.
        if (Mathf.Abs(AttackSlideVelocity.x) > 0.01f && Opponent != null && (GameTuturialController.Instance == null || !GameTuturialController.Instance.DisableFlipperHitPrediction))
        {
            if (Opponent == CurrentFlipper && CurrentFlipper != null && GetOrientationTo(CurrentFlipper) != side)
            {
                _hitCurrentFlipper = true;
            }
            return;
        }
        // The character turns to the touched side first, so the target search below looks in that
        // direction.
        this.RotateToSide(side);
        this.InteractWithEnviroment();
    }

    /// <summary>
    /// A null object is a miss and resets the combo sequence. Objects that are neither unit nor
    /// projectile, and bosses, leave the combo untouched. Anything else advances the combo with a
    /// left or right hit, depending on the side it lies on.
    /// </summary>
    public void UseComboController(ISceneObject sceneObject)
    {
        if (sceneObject == null)
        {
            ComboController.Instance.ResetComboSequence();
            return;
        }
        Unit item = sceneObject as Unit;
        Projectile projectile = sceneObject as Projectile;
        if ((item == null && projectile == null) || (item != null && item.IsBoss))
        {
            return;
        }
        UnitBase.Side orientationTo = GetOrientationTo(sceneObject);
        ComboController.Instance.Iterate((orientationTo == UnitBase.Side.Left) ? ComboProfile.ComboAction.ActionType.LeftHit : ComboProfile.ComboAction.ActionType.RightHit);
    }

    /// <summary>
    /// Runs every frame with null, and with the killed enemy after a kill. Nothing starts when no
    /// buff is queued, when the game mode forbids skills, or when the object is a boss.
    /// </summary>
    private void CheckNextBuff(ISceneObject sceneObject)
    {
        if (!_readyBuffList.Any())
        {
            return;
        }
        if (Global.Instance.CurrentGameMode != null && !Global.Instance.CurrentGameMode.BaseProfile.IsSkillsAllowed)
        {
            return;
        }
        Unit item = sceneObject as Unit;
        if (item != null && item.IsBoss)
        {
            return;
        }
        // With no sequential buff running, the oldest queued buff starts first. For example, with
        // a queue of [A, B parallel, C] this starts A, the loop then starts B, and C waits for a
        // later call.
        if (AbstractBuff.AnySequentalBuff == null)
        {
            BuffStarterPair buffStarterPair = _readyBuffList[0];
            buffStarterPair.BuffProfile.CreateBuff(base.gameObject, buffStarterPair.BuffStarter);
            _readyBuffList.RemoveAt(0);
        }
        // The loop walks backwards so that RemoveAt never shifts an entry that has not been
        // visited yet.
        for (int i = _readyBuffList.Count - 1; i >= 0; i--)
        {
            BuffStarterPair readyPair = _readyBuffList[i];
            if (readyPair.BuffProfile.CanBeParallellyExecuted)
            {
                readyPair.BuffProfile.CreateBuff(base.gameObject, readyPair.BuffStarter);
                this._readyBuffList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Resolves one touch into a pickup, an attack or a miss. Hurt sliding is cancelled before
    /// anything else.
    /// </summary>
    private void InteractWithEnviroment()
    {
        ResetHurtSlide();
        // In a boss fight the first active weapon lying between the character and the boss is
        // picked up, and the loop stops after it. For example, with the character at x 2 and the
        // boss at x 8, weapons from x 2 to x 8 qualify. The attack search below still runs
        // afterwards.
        if (Global.Instance.IsBossFight)
        {
            IEnumerable<IInteractiveObject> allInteractiveObjects = Global.Instance.AllInteractiveObjects;
            foreach (IInteractiveObject interactiveObject in allInteractiveObjects)
            {
                Weapon weapon = interactiveObject as Weapon;
                if (weapon == null || !weapon.IsActive)
                {
                    continue;
                }
                float leftBound = Mathf.Min(base.Pos.x, Global.Instance.CurrentBoss.Pos.x);
                float rightBound = Mathf.Max(base.Pos.x, Global.Instance.CurrentBoss.Pos.x);
                if (weapon.Pos.x < leftBound || weapon.Pos.x > rightBound)
                {
                    continue;
                }
                weapon.Interact(this);
                break;
            }
        }
        // A projectile weapon only plays the hit animation here; UseWeapon fires later from the
        // animation's hit event, with no target search.
        if (CurrentWeapon != null && CurrentWeapon.IsShotsProjectiles)
        {
            RandomHitAnimation();
            return;
        }
        IInteractiveObject target = NearInteractiveObject;
        // A weapon as nearest target can still lose to an enemy, so that the character does not
        // pick up a weapon while an enemy stands at it or in front of it.
        if (target is Weapon)
        {
            Enemy enemy = null;
            if (Global.Instance.IsBossFight)
            {
                Enemy currentBoss = Global.Instance.CurrentBoss;
                enemy = ((GetOrientationTo(currentBoss) != Orientation) ? null : currentBoss);
            }
            if (enemy == null)
            {
                // The search is limited to the faced side and to full reach, and measures to each
                // enemy's collider edge. Because only larger distances are skipped, a later enemy
                // at an equal distance replaces an earlier one.
                float nearestDistance = GetFullHitRange(Orientation);
                IEnumerable<Enemy> source = NearAllInteractiveObjectsInSide.OfType<Enemy>();
                foreach (Enemy item in source)
                {
                    float distance = Mathf.Abs(item.Pos.x - Pos.x) - item.ColliderRadius;
                    if (distance > nearestDistance)
                    {
                        continue;
                    }
                    nearestDistance = distance;
                    enemy = item;
                }
            }
            if (enemy != null)
            {
                float enemyOffset = enemy.Pos.x - Pos.x;
                float weaponOffset = target.Pos.x - Pos.x;
                // The enemy wins if it is nearer, or if it overlaps the weapon. For example,
                // offsets 3.5 and 3.2 differ by 0.3, which is less than a radius of 0.5, so the
                // enemy is attacked.
                if (Mathf.Abs(enemyOffset) < Mathf.Abs(weaponOffset) || Mathf.Abs(enemyOffset - weaponOffset) < enemy.ColliderRadius)
                {
                    target = enemy;
                }
            }
        }
        // Nothing selectable lies on the faced side within reach, so the touch becomes a miss.
        IsGuiMissed = (target == null);
        if (IsGuiMissed)
        {
            ResetFxExcalation();
            CurrentScoring.OnMiss();
            TweenerStateManager.Instance.OnMiss();
            BossMode bossMode = Global.Instance.CurrentGameMode as BossMode;
            // The lockout is scaled by the boss mode's factor when one is active. For example,
            // IgnoreInputOnMiss 0.5 with a factor of 0.6 gives 0.3.
            _ignoreInputTimer = Profile.IgnoreInputOnMiss * ((bossMode != null) ? bossMode.Profile.InoreInputOnMissFactor : 1f);
            this.UseComboController(null);
            if (Global.Instance.CurrentBoss == null)
            {
                // The miss slide happens only when there is no current boss. It uses the profile's
                // short distance when no active object lies within FarEnemyDistanceForShortMiss on
                // the faced side; otherwise null keeps the base default distance.
                float? missSlideDistance = this.IsAnyInteractiveObjectInLongMissDistance ? null : new float?(this.Profile.ShortMissSlideDistance);
                this.SlideAndAttack(null, true, missSlideDistance);
            }
            // The lock is set after the slide has started its animation and holds that pose until
            // the ignore-input timer runs out.
            LockAnimationChange = true;
            if (this.MissEvent != null)
            {
                this.MissEvent();
            }
            AchievementController.Instance.OnCharacterMissed();
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, 7);
            return;
        }
        Enemy targetEnemy = target as Enemy;
        if (targetEnemy != null)
        {
            if (this.PreHitEnemyEvent != null)
            {
                this.PreHitEnemyEvent(targetEnemy);
            }
        }
        // Interact reports whether the target accepted the character. Only then is the stay timer
        // cleared and the flawless check made.
        if (target.Interact(this))
        {
            this._stayInPosTimer = 0f;
            if (this.IsObjectInFlawlessZone(target))
            {
                CombatSceneGuiMap.Instance.SetFlawlessTimer();
            }
        }
    }

    /// <summary>
    /// Overridden so that a flipping opponent releases both projectile side locks. An astral weapon
    /// always plays hit type 7 and starts the hit directly, instead of a random base animation.
    /// </summary>
    protected override void RandomHitAnimation()
    {
        if (IsOpponentFlipping)
        {
            _rightHitLockProjectile = (_leftHitLockProjectile = null);
        }
        if (AstralWeapon != null)
        {
            SetAnimation(MainAnimationState.Hit, 7, false);
            StartHit(true);
        }
        else
        {
            base.RandomHitAnimation();
        }
    }

    /// <summary>
    /// Goes through the FindUnitsInRange override, so the result follows IsInRange, which is
    /// limited to the boss during a boss fight.
    /// </summary>
    public override IEnumerable<Unit> FindEnemiesInHitRange()
    {
        return this.FindUnitsInRange<Enemy>().Cast<Unit>();
    }

    /// <summary>
    /// Registering before base.Start means kill and hurt notifications are received from the very
    /// first frame. FxExcalate does not exist until this runs.
    /// </summary>
    protected override void Start()
    {
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        base.Start();
        CombatSceneGuiMap.Instance.ExpandHitRange = false;
        WarmingController.Instance.IsWarmingPlaying = true;
        FxExcalate = base.gameObject.AddComponent<FxExcalateComponent>();
        FxPlane fxPlane = UnityEngine.Object.FindObjectOfType<FxPlane>();
        // The effect plane is detached, moved and re-parented, and ends up at the character's
        // local origin so that it moves with the character.
        if (fxPlane != null)
        {
            fxPlane.transform.parent = null;
            fxPlane.transform.position = new Vector3(base.transform.position.x, fxPlane.transform.position.y, base.transform.position.z);
            fxPlane.transform.parent = base.transform;
            fxPlane.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// During a boss fight this returns only the boss, and only when the character faces it.
    /// Otherwise it returns the faced object with the smallest collider-edge distance within full
    /// reach. For example, with reach 2, an object at 1.8 with radius 0.3 scores 1.5, and one at
    /// 1.2 with radius 0 scores 1.2 and wins.
    /// </summary>
    public IInteractiveObject NearInteractiveObject
    {
        get
        {
            if (Global.Instance.IsBossFight)
            {
                Enemy currentBoss = Global.Instance.CurrentBoss;
                return (GetOrientationTo(currentBoss) != Orientation) ? null : currentBoss;
            }
            float nearestDistance = GetFullHitRange(Orientation);
            IInteractiveObject interactiveObject = null;
            IEnumerable<IInteractiveObject> candidates = NearAllInteractiveObjectsInSide;
            foreach (IInteractiveObject candidate in candidates)
            {
                float distance = Mathf.Abs(candidate.Pos.x - base.Pos.x) - candidate.ColliderRadius;
                if (distance > nearestDistance)
                {
                    continue;
                }
                nearestDistance = distance;
                interactiveObject = candidate;
            }
            return interactiveObject;
        }
    }

    /// <summary>
    /// True when any active object on the faced side has its collider edge within
    /// FarEnemyDistanceForShortMiss. InteractWithEnviroment then keeps the default miss slide.
    /// </summary>
    public bool IsAnyInteractiveObjectInLongMissDistance
    {
        get
        {
            IEnumerable<IInteractiveObject> nearAllInteractiveObjectsInSide = NearAllInteractiveObjectsInSide;
            if (nearAllInteractiveObjectsInSide == null)
            {
                return false;
            }
            return nearAllInteractiveObjectsInSide.Any((IInteractiveObject x) => x.IsActive && Mathf.Abs(x.Pos.x - Pos.x) - x.ColliderRadius <= this.Profile.FarEnemyDistanceForShortMiss);
        }
    }

    /// <summary>
    /// Units that cannot be interacted with while flipping are left out. An object at exactly the
    /// same x passes the test for either facing.
    /// </summary>
    public IEnumerable<IInteractiveObject> NearAllInteractiveObjectsInSide
    {
        get
        {
            return from x in AllActiveInteractiveObjects
                                                         where (x as Unit) == null || (x as Unit).IsCanInteractOnFlip
                                                         let deltaX = x.Pos.x - Pos.x
                                                         where Orientation == UnitBase.Side.Left ? deltaX <= 0f : deltaX >= 0f
                                                         select x;
        }
    }

    public IEnumerable<IInteractiveObject> AllInteractiveObjects
    {
        get
        {
            return Global.Instance.AllInteractiveObjects;
        }
    }

    /// <summary>
    /// Whenever a boss exists, it is the only candidate, without checking IsActive. Otherwise every
    /// object reporting IsActive is a candidate.
    /// </summary>
    public IEnumerable<IInteractiveObject> AllActiveInteractiveObjects
    {
        get
        {
            Enemy currentBoss = Global.Instance.CurrentBoss;
            IEnumerable<IInteractiveObject> candidates;
            if (currentBoss == null)
            {
                IEnumerable<IInteractiveObject> activeObjects = Global.Instance.AllInteractiveObjects.Where((IInteractiveObject x) => x.IsActive);
                candidates = activeObjects;
            }
            else
            {
                candidates = new IInteractiveObject[]
                {
                    currentBoss
                };
            }
            return candidates;
        }
    }

    /// <summary>
    /// Each object is tested against the reach of its own side, using centre distance with no
    /// collider radius. This is looser than IsInRange, which subtracts the radius and uses a strict
    /// comparison.
    /// </summary>
    public IEnumerable<IInteractiveObject> AllInteractiveObjectsInHitFullRange
    {
        get
        {
            return
                 from x in AllActiveInteractiveObjects
                 let side = GetOrientationTo(x)
                 let hitRange = GetFullHitRange(side)
                 let deltaX = Mathf.Abs(x.Pos.x - Pos.x)
                 where deltaX <= hitRange
                 select x;
        }
    }

    /// <summary>
    /// Same centre-distance test as above, but only for the faced side and that side's full reach.
    /// </summary>
    public IEnumerable<IInteractiveObject> AllInteractiveObjectsInSideAndHitRange
    {
        get
        {
            float hitRange = GetFullHitRange(Orientation);
            return from x in NearAllInteractiveObjectsInSide
                                                         where Mathf.Abs(x.Pos.x - Pos.x) <= hitRange
                                                         select x;
        }
    }

    /// <summary>
    /// During a boss fight nothing but the boss is ever in range. The test is strict, which is why
    /// UpdateChainingRange adds 0.01 to every chained distance.
    /// </summary>
    public bool IsInRange(ISceneObject obj)
    {
        if (Global.Instance.IsBossFight && Global.Instance.CurrentBoss != obj)
        {
            return false;
        }
        float hitRange = GetFullHitRange(GetOrientationTo(obj));
        float distance = Mathf.Abs(obj.Pos.x - Pos.x) - obj.ColliderRadius;
        return distance < hitRange;
    }

    /// <summary>
    /// The lower clamp bound is the current Health, so negative amounts never lower health. For
    /// example, Health 7 and MaxHealth 10: adding 5 gives 10, and adding -3 leaves 7.
    /// </summary>
    public void AddHealth(int health)
    {
        Health = Mathf.Clamp(Health + health, Health, MaxHealth);
    }

    /// <summary>
    /// Base.Update runs even while paused; everything below is skipped during pause. The state is
    /// updated before it is applied, and timers and ranges are refreshed after that.
    /// CheckNextBuff(null) starts queued buffs once the sequence is free.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (Global.Instance.GamePause)
        {
            return;
        }
        float deltaTime = this.DeltaTime;
        _internalTimer += deltaTime;
        LastHitTimeDistance = _internalTimer - LastHitTime;
        UpdateState();
        ApplyState();
        UpdateStayInPosTimer();
        UpdateRotationToEnemies();
        UpdateIgnoreInputOnHurtTimer();
        UpdateChainingRange();
        UpdateHitRange();
        UpdateSpecialIdle();
        this.CheckNextBuff(null);
        // Usage time runs only for melee weapons, and only while no buff or time warp is locking
        // input.
        if (!AbstractBuff.LockInputAny && !TimeWarpContoller.Instance.LockInput && CurrentWeapon != null && !CurrentWeapon.IsShotsProjectiles)
        {
            CurrentWeapon.UpdateUsingTime();
        }
        // Stops once the timer has gone slightly below zero, so it does not keep decreasing
        // without end.
        if (_hitTimeoutTimer >= 0f)
        {
            _hitTimeoutTimer -= deltaTime;
        }
    }

    /// <summary>
    /// Leaving the idle state clears the particles, the timer and the flag at once. The next idle
    /// therefore re-evaluates on its first frame.
    /// </summary>
    private void UpdateSpecialIdle()
    {
        if (CurAnimationState != MainAnimationState.Idle)
        {
            ResetSpecialIdleParticle();
            _specialIdleRefreshTimer = 0f;
            _specialIdleSet = false;
            return;
        }
        this._specialIdleRefreshTimer -= DeltaTime;
        if (this._specialIdleRefreshTimer <= 0f)
        {
            // The nearest living projectile or enemy decides whether there is free time: either
            // nothing is near, or its recalculated time to attack is longer than
            // MinSpecialIdleFreeTime.
            List<IInteractiveObject> list = AllInteractiveObjects.Where((IInteractiveObject iobj) => iobj != null && !iobj.IsDead && (iobj is Projectile || iobj is Enemy)).ToList<IInteractiveObject>();
            IInteractiveObject interactiveObject = (list.Count != 0) ? list.MinBy((IInteractiveObject iobj) => Mathf.Abs(iobj.Pos.x - Pos.x)) : null;
            bool hasFreeTime = interactiveObject == null || interactiveObject.RecalcTimeToAttack() > Profile.MinSpecialIdleFreeTime;
            int mainState = (!(CurrentWeapon != null)) ? 0 : CurrentWeapon.Exchanger.MainState;
            // A special idle starts only after a plain phase and only when there is free time. It
            // lasts SpecialIdleDuration. Without a weapon it uses main state 0 and no effect
            // event.
            if (!this._specialIdleSet && hasFreeTime)
            {
                this._specialIdleRefreshTimer = Profile.SpecialIdleDuration;
                WeaponAnimationExchangeProfile.SpecialIdle specialIdle = (!(CurrentWeapon != null)) ? new WeaponAnimationExchangeProfile.SpecialIdle
                {
                    Event = FxEventMapProfile.FxEvent.None
                } : CurrentWeapon.Exchanger.GetRandomSpecialIdle();
                UnitAnimator.SetInteger(MainAnimationStateNameHash, mainState);
                UnitAnimator.SetInteger(StateTypeNameHash, (int)specialIdle.Type);
                this._specialIdleParticles = this.OnFxEvent(specialIdle.Event, true);
                this._specialIdleSet = true;
            }
            else
            {
                UnitAnimator.SetInteger(MainAnimationStateNameHash, mainState);
                UnitAnimator.SetInteger(StateTypeNameHash, 0);
                // After a finished special idle, with time still free, the next one waits
                // MinSpecialIdleInterval. Otherwise the check is repeated after 0.1.
                this._specialIdleRefreshTimer = (((!hasFreeTime || !this._specialIdleSet) ? 0.1f : this.Profile.MinSpecialIdleInterval));
                this._specialIdleSet = false;
            }
        }
    }

    /// <summary>
    /// Removes every particle container spawned for the special idle and drops the list, so a
    /// second call does nothing.
    /// </summary>
    private void ResetSpecialIdleParticle()
    {
        if (_specialIdleParticles != null)
        {
            foreach (FxController.ParticleSystemContainer entity in _specialIdleParticles)
            {
                FxController.Instance.RemoveFx(entity, true);
            }
            _specialIdleParticles = null;
        }
    }

    /// <summary>
    /// Both ranges shrink at HitRangeDicreaseVelocity per character delta time and never go below
    /// zero. For example, a velocity of 2 at a delta of 0.016 removes 0.032 each frame.
    /// </summary>
    private void UpdateHitRange()
    {
        if (CurrentWeapon == null && WeaponHitRange > 0f)
        {
            this.WeaponHitRange -= this.Profile.HitRangeDicreaseVelocity * TimeWarpContoller.Instance.CharacterDeltaTime;
            this.WeaponHitRange = Mathf.Max(this.WeaponHitRange, 0f);
        }
        if (this.AdditionalHitRange > 0f && !AbstractBuff.ExecutedBuffs.Any((AbstractBuff b) => b is KiStrikesBuff))
        {
            this.AdditionalHitRange -= this.Profile.HitRangeDicreaseVelocity * TimeWarpContoller.Instance.CharacterDeltaTime;
            this.AdditionalHitRange = Mathf.Max(this.AdditionalHitRange, 0f);
        }
    }

    /// <summary>
    /// The death-state guard makes repeated kills do nothing. Both weapons are destroyed and
    /// released before the base kill.
    /// </summary>
    public override void Kill(Unit opponent, Projectile projectile = null)
    {
        if (base.CurrentState == Unit.UnitState.Death)
        {
            return;
        }
        if (BackWeapon != null)
        {
            this.BackWeapon.CallDestroy();
            this.BackWeapon = null;
        }
        if (CurrentWeapon != null)
        {
            this.CurrentWeapon.CallDestroy();
            this.CurrentWeapon = null;
        }
        LockAnimationChange = false;
        base.Kill(opponent, projectile);
        IEnumerable<AbstractBuff> allBuffs = AbstractBuff.AllBuffs;
        // The loop works on a copied array, so stopping buffs cannot disturb it. Buffs that are
        // already stopped are not touched again.
        foreach (AbstractBuff abstractBuff in allBuffs.ToArray())
        {
            if (!abstractBuff.IsStopped)
            {
                abstractBuff.Stop();
                abstractBuff.CallDestoy();
            }
        }
        TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.CharacterDeath, true, true);
        Global.Instance.OnCharacterKilled();
        CombatSceneGuiMap.Instance.ExpandHitRange = false;
    }

    /// <summary>
    /// While stunned, the base state handling is skipped entirely.
    /// </summary>
    protected override void ApplyState()
    {
        if (CurrentState != UnitState.Stun)
        {
            base.ApplyState();
        }
    }

    /// <summary>
    /// Damage the character deals to itself is never reflected. Reflection needs a
    /// LesserDeflectionBuff component that allows this dealer and amount. A unit dealer then takes
    /// the same damage back; for a projectile an error is only logged. Either way the method
    /// returns true once the buff has allowed it.
    /// </summary>
    private bool ReflectHit(ISceneObject damageDealer, int damage)
    {
        if (damageDealer == this)
        {
            return false;
        }
        LesserDeflectionBuff component = base.GetComponent<LesserDeflectionBuff>();
        bool canReflect = component != null && component.AllowReflectHit(damageDealer, damage);
        if (!canReflect)
        {
            return false;
        }
        Unit unit = damageDealer as Unit;
        Projectile projectile = damageDealer as Projectile;
        if (unit != null)
        {
            unit.Hurt(this, damage, null);
        }
        if (projectile != null)
        {
            Debug.LogError("hit reflection for projectile is not implemented");
        }
        return true;
    }

    /// <summary>
    /// Runs before the base damage logic. The animation lock is released, the dealer's facing is
    /// recorded, and an opponent other than the dealer has its action reverted and is dropped.
    /// </summary>
    public override bool Hurt(Unit damageDealer, int damage, Projectile projectile = null)
    {
        LockAnimationChange = false;
        if (damageDealer != null)
        {
            DamageDeallerOrientation = damageDealer.Orientation;
        }
        if (damageDealer == CurrentAttackingEnemy)
        {
            CurrentAttackingEnemy = null;
        }
        Enemy nextEnemy = Opponent as Enemy;
        if (nextEnemy != null && !ReferenceEquals(nextEnemy, damageDealer))
        {
            nextEnemy.RevertAction();
            Opponent = null;
        }
        bool hit = false;
        bool reflected = false;
        if (damageDealer != null || projectile != null)
        {
            // The projectile, when there is one, is checked for reflection instead of the unit
            // that fired it.
            ISceneObject sceneObject = projectile;
            if (ReferenceEquals(projectile, null))
            {
                sceneObject = damageDealer;
            }
            reflected = ReflectHit(sceneObject, damage);
        }
        if (!reflected)
        {
            ResetFxExcalation();
            TimedMode instance = TimedMode.Instance;
            if (instance != null)
            {
                // In timed mode the incoming damage is converted before the base applies it.
                damage = instance.ConvertIncomeDamageToCharacter(damage);
            }
            hit = base.Hurt(damageDealer, damage, projectile);
            // On death the method returns right after the shake and HurtEvent, so the turn toward
            // the source and the ignore-input timer below are skipped.
            if (Health <= 0)
            {
                CombatCamera.Instance.OnShakeEvent(CameraShakerMap.ShakeEvent.CharacterDeath);
                if (HurtEvent != null)
                {
                    HurtEvent();
                }
                return hit;
            }
            CombatCamera.Instance.OnShakeEvent(CameraShakerMap.ShakeEvent.CharacterHurt);
            TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.CharacterHurt, false, false);
        }
        // The character turns toward a projectile that still exists, otherwise toward the dealer.
        // During a boss fight it never turns.
        ISceneObject hitSource = (!(projectile != null) || projectile.IsDestroyed) ? (ISceneObject)damageDealer : projectile;
        if (!hitSource.IsDestroyed && !Global.Instance.IsBossFight)
        {
            UnitBase.Side orientationTo = GetOrientationTo(hitSource);
            RotateToSide(orientationTo);
        }
        // Input is locked after any non-fatal hurt, even when the damage was reflected or hit is
        // false.
        _ignoreInputTimer = Profile.IgnoreInputOnHurtDuration;
        if (hit)
        {
            LastDamageDealler = damageDealer;
            CurrentState = Unit.UnitState.Hurt;
            ResetFxExcalation();
            HasBeenHurted = true;
            CurrentScoring.OnHurt();
            TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.EnemyCounter, false, false, null);
            if (damageDealer != null && !damageDealer.IsDestroyed)
            {
                // The tween group follows where the dealer stands. If the character's x minus the
                // dealer's x is zero or more, the dealer is on the left or at the same spot, and
                // PlayerHurtLeft plays.
                TweenerStateManager.Instance.StartTweeners((Pos.x - damageDealer.Pos.x >= 0f) ? TweenerStateManager.TweenGroup.PlayerHurtLeft : TweenerStateManager.TweenGroup.PlayerHurtRight, false, false, null);
            }
            if (HurtEvent != null)
            {
                HurtEvent();
            }
        }
        return hit;
    }

    /// <summary>
    /// Only counts down while positive. When it runs out, it returns to Idle only from attack or
    /// block, and resets the animator.
    /// </summary>
    private void UpdateStayInPosTimer()
    {
        if (this._stayInPosTimer <= 0f)
        {
            return;
        }
        this._stayInPosTimer -= DeltaTime;
        if (this._stayInPosTimer > 0f)
        {
            this._stayInPosTimer -= DeltaTime;
            return;
        }
        if (CurrentState != UnitState.Atack && CurrentState != Unit.UnitState.Block)
        {
            return;
        }
        CurrentState = UnitState.Idle;
        base.ResetAnimator();
    }

    /// <summary>
    /// Health is filled from MaxHealth, which is the current _maxHealth and not a profile value.
    /// The result is false when the profile is not a CharacterProfile.
    /// </summary>
    public override bool InitProfile(IObjectProfile profile)
    {
        Profile = (profile as CharacterProfile);
        Health = MaxHealth;
        return Profile != null;
    }

    /// <summary>
    /// Any side other than left or right has no reach.
    /// </summary>
    public float GetFullHitRange(UnitBase.Side side)
    {
        switch (side)
        {
            case UnitBase.Side.Left:
                return FullLeftHitRange;
            case UnitBase.Side.Right:
                return FullRightHitRange;
            default:
                return 0f;
        }
    }

    /// <summary>
    /// A null object is never in the flawless zone; otherwise Scoring decides.
    /// </summary>
    public bool IsObjectInFlawlessZone(ISceneObject sceneObject)
    {
        if (sceneObject == null)
        {
            return false;
        }
        return CurrentScoring.IsObjectInFlawlessZone(sceneObject);
    }

    /// <summary>
    /// The character turns toward an arriving enemy only when no other active object is already
    /// within full reach on either side.
    /// </summary>
    public void OnEnemyIncome(Unit enemy)
    {
        if (AllInteractiveObjectsInHitFullRange.Any((IInteractiveObject x) => x != enemy))
        {
            return;
        }
        UnitBase.Side orientation = GetOrientationTo(enemy);
        this.RotateToSide(orientation);
    }

    /// <summary>
    /// Any buff that locks orientation blocks every turn, including turns requested by touches,
    /// hits and flippers.
    /// </summary>
    public override void RotateToSide(UnitBase.Side orientation)
    {
        if (AbstractBuff.LockOrientationAny)
        {
            return;
        }
        base.RotateToSide(orientation);
    }

    /// <summary>
    /// Runs only while idle, not stunned, and with the stay timer at zero. Only objects closer than
    /// MinReactionDistance are considered.
    /// </summary>
    private void UpdateRotationToEnemies()
    {
        if (_stayInPosTimer > 0f || IsStun || CurAnimationState != MainAnimationState.Idle)
        {
            return;
        }
        IEnumerable<IInteractiveObject> allActiveInteractiveObjects = AllActiveInteractiveObjects;
        if (allActiveInteractiveObjects == null || !allActiveInteractiveObjects.Any<IInteractiveObject>())
        {
            return;
        }
        IEnumerable<IInteractiveObject> leftEnemies = from x in allActiveInteractiveObjects
                                                     where GetOrientationTo(x) == UnitBase.Side.Left && Mathf.Abs(x.Pos.x - this.Pos.x) < Profile.MinReactionDistance
                                                     select x;
        IEnumerable<IInteractiveObject> rightEnemies = from x in allActiveInteractiveObjects
                                                      where GetOrientationTo(x) == UnitBase.Side.Right && Mathf.Abs(x.Pos.x - this.Pos.x) < Profile.MinReactionDistance
                                                      select x;
        bool hasLeftEnemies = leftEnemies.Any<IInteractiveObject>();
        bool hasRightEnemies = rightEnemies.Any<IInteractiveObject>();
        // If only one side has nearby objects, the character faces that side.
        if (hasLeftEnemies != hasRightEnemies)
        {
            this.RotateToSide((!hasLeftEnemies) ? UnitBase.Side.Right : UnitBase.Side.Left);
            return;
        }
        float fullLeftHitRange = this.FullLeftHitRange;
        float fullRightHitRange = this.FullRightHitRange;
        IEnumerable<IInteractiveObject> leftEnemiesInReach = from x in leftEnemies
                                                      where Mathf.Abs(x.Pos.x - this.Pos.x) <= fullLeftHitRange
                                                      select x;
        IEnumerable<IInteractiveObject> rightEnemiesInReach = from x in rightEnemies
                                                      where Mathf.Abs(x.Pos.x - this.Pos.x) <= fullRightHitRange
                                                      select x;
        bool hasLeftEnemiesInReach = leftEnemiesInReach.Any<IInteractiveObject>();
        bool hasRightEnemiesInReach = rightEnemiesInReach.Any<IInteractiveObject>();
        // If both sides have an object within full reach, the current facing is kept. If exactly
        // one side does, the character faces it.
        if (hasLeftEnemiesInReach && hasRightEnemiesInReach)
        {
            return;
        }
        if (hasLeftEnemiesInReach != hasRightEnemiesInReach)
        {
            this.RotateToSide((!hasLeftEnemiesInReach) ? UnitBase.Side.Right : UnitBase.Side.Left);
            return;
        }
        // Here either both sides are empty, and 99999 on each side means no turn, or both have
        // objects but none in reach. For example, left at 3, right at 4, reach 2 and
        // MinReactionDistance 5: neither is in reach, so the character turns left.
        float leftDistance = (!hasLeftEnemies) ? 99999f : leftEnemies.Min((IInteractiveObject x) => Math.Abs(x.Pos.x - this.Pos.x));
        float rightDistance = (!hasRightEnemies) ? 99999f : rightEnemies.Min((IInteractiveObject x) => Math.Abs(x.Pos.x - this.Pos.x));
        if (Mathf.Min(leftDistance, rightDistance) < Profile.MinReactionDistance)
        {
            UnitBase.Side orientation = (leftDistance < rightDistance) ? UnitBase.Side.Left : UnitBase.Side.Right;
            this.RotateToSide(orientation);
        }
    }

    /// <summary>
    /// The side is recorded first, so that removing a projectile weapon later clears the chaining
    /// set for this side. A null opponent sets no hit timeout but still marks the hit complete.
    /// </summary>
    public override void Hit(ISceneObject opponent)
    {
        LastHitOrientation = Orientation;
        if (opponent != null)
        {
            _hitTimeoutTimer = HitTimeoutDuration;
        }
        HitComplete = true;
        StartHitTheEnemyTimeWarp(opponent);
        base.Hit(opponent);
    }

    public void SetLastHitTimer()
    {
        LastHitTime = _internalTimer;
    }

    /// <summary>
    /// Scoring hears about every attack start. A real opponent stamps the hit time and leaves
    /// HitComplete false until Hit runs; a null opponent marks a GUI miss. The combo advances after
    /// the base attack.
    /// </summary>
    public override void Attack(ISceneObject opponent, bool doSlide = true)
    {
        this.CurrentScoring.OnStartHit(opponent);
        if (opponent != null)
        {
            this.SetLastHitTimer();
            this.HitComplete = false;
        }
        else
        {
            this.IsGuiMissed = true;
        }
        base.Attack(opponent, doSlide);
        this.UseComboController(opponent);
    }

    /// <summary>
    /// The long-attack check runs only for real slides toward an opponent, before the base starts
    /// the slide.
    /// </summary>
    public override bool SlideAndAttack(ISceneObject opponent, bool doSlide = true, float? customSlideDistance = null)
    {
        if (doSlide && opponent != null)
        {
            this.CheckForLongAttack(opponent);
        }
        return base.SlideAndAttack(opponent, doSlide, customSlideDistance);
    }

    /// <summary>
    /// Chaining range is left out of this reach. A motion effect starts when the gap plus the
    /// character's own radius reaches it. For example, reach 2, gap 1.6 and radius 0.5 give 2.1, so
    /// the effect plays.
    /// </summary>
    private void CheckForLongAttack(ISceneObject opponent)
    {
        UnitBase.Side orientationTo = this.GetOrientationTo(opponent);
        float strikeReach = (orientationTo != UnitBase.Side.Left) ? (this.RightHitRange + this.WeaponHitRange + this.AdditionalHitRange) : (this.LeftHitRange + this.WeaponHitRange + this.AdditionalHitRange);
        if (this.DistanceBetweenColliders(opponent) + this.ColliderRadius >= strikeReach)
        {
            MotionEffectController.Instance.StartMotionEffect(base.gameObject, null);
        }
    }

    /// <summary>
    /// While a living boss exists, every time warp is released instead. With no opponent nothing
    /// happens. An enemy that is blocking gets the block warp; any other opponent, including a
    /// non-enemy, gets the enemy-death warp.
    /// </summary>
    private void StartHitTheEnemyTimeWarp(ISceneObject opponent)
    {
        Global instance = Global.Instance;
        Enemy currentBoss = instance.CurrentBoss;
        if (currentBoss != null && !currentBoss.IsDead)
        {
            TimeWarpContoller.Instance.ReleaseAllTimeWarps();
            return;
        }
        if (opponent == null)
        {
            return;
        }
        Enemy enemy = opponent as Enemy;
        if (enemy != null && enemy.OpponentForBlock != null)
        {
            TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemyBlock, false, false);
        }
        else
        {
            TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemyDeath, false, false);
        }
    }

    /// <summary>
    /// Values of zero or less are ignored. Otherwise health is refilled to the new maximum.
    /// </summary>
    public void SetMaxHealth(int health)
    {
        if (health <= 0)
        {
            return;
        }
        this.MaxHealth = health;
        Health = this.MaxHealth;
    }

    /// <summary>
    /// A buff with a special animation keeps the animator untouched and also keeps IsGuiMissed set.
    /// </summary>
    protected override void ResetAnimator()
    {
        if (AbstractBuff.HasSpecialAnimationAny)
        {
            return;
        }
        base.ResetAnimator();
        IsGuiMissed = false;
    }

    /// <summary>
    /// An astral weapon is only stored and widens the GUI hit range. It returns true without base
    /// aggregation, scoring, buff notifications or the range change below.
    /// </summary>
    public override bool AggregateWeapon(Weapon weapon, bool putInHands = false)
    {
        if (weapon.IsAstralWeapon)
        {
            AstralWeapon = weapon;
            CombatSceneGuiMap.Instance.ExpandHitRange = true;
            return true;
        }
        // While the warm-up is playing, a weapon is never put straight into the hands.
        if (WarmingController.Instance.IsWarmingPlaying)
        {
            putInHands = false;
        }
        if (!base.AggregateWeapon(weapon, putInHands))
        {
            return false;
        }
        SetLastHitTimer();
        CurrentScoring.OnGetWeapon(weapon);
        foreach (AbstractBuff abstractBuff in AbstractBuff.ExecutedBuffs)
        {
            abstractBuff.OnWeaponAggregated(weapon);
        }
        if (weapon.IsShotsProjectiles)
        {
            CombatSceneGuiMap.Instance.ExpandHitRange = true;
        }
        EventTimer.ResetTimer();
        IInteractiveObject interactiveObject = FindFirstNearEnemyObject();
        // A grab-weapon time warp starts only when the nearest enemy will attack within the
        // controller's warped prediction time for GetWarpedPredictTime(5).
        if (interactiveObject != null && interactiveObject.RecalcTimeToAttack() <= TimeWarpContoller.Instance.GetWarpedPredictTime(5))
        {
            TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.GrabWeapon, false, false);
        }
        // The range is taken from the new weapon even when it went to the back slot.
        WeaponHitRange = weapon.HitRange;
        CombatSceneGuiMap.Instance.ShowWeaponCharges();
        return true;
    }

    /// <summary>
    /// Executed buffs are told about the drop before the base removes the weapon.
    /// </summary>
    public override void DropWeapon(Weapon weapon = null, bool destroy = false)
    {
        foreach (AbstractBuff abstractBuff in AbstractBuff.ExecutedBuffs)
        {
            abstractBuff.OnWeaponDropped(weapon);
        }
        base.DropWeapon(weapon, destroy);
    }

    /// <summary>
    /// The weapon and opponent are read before the base call, and scoring uses those values. The
    /// hit is credited whenever there was an opponent, unarmed or melee depending on the weapon
    /// held before the call.
    /// </summary>
    protected override bool OnHitEvent()
    {
        Weapon currentWeapon = CurrentWeapon;
        ISceneObject opponent = Opponent;
        bool hitLanded = base.OnHitEvent();
        if (opponent == null)
        {
            return hitLanded;
        }
        CurrentScoring.OnHitSuccess((currentWeapon == null) ? Scoring.HitType.Unarmed : Scoring.HitType.MeleeWeapon, null, null);
        return hitLanded;
    }

    /// <summary>
    /// The GUI hit range is redrawn after real horizontal movement of at least 0.0001, and on every
    /// call while the warm-up plays.
    /// </summary>
    public override bool UpdatePosition()
    {
        Vector3 pos = Pos;
        bool result = base.UpdatePosition();
        Vector3 newPos = Pos;
        if (Mathf.Abs(pos.x - newPos.x) >= 0.0001f || WarmingController.Instance.IsWarmingPlaying)
        {
            CombatSceneGuiMap.Instance.UpdateHitRange();
        }
        return result;
    }

    /// <summary>
    /// Nothing changes while the animation lock is set or no animator exists, or when any executing
    /// buff with special animations rejects this state.
    /// </summary>
    public override void SetAnimation(MainAnimationState mainState, int type = 0, bool instantUpdate = false)
    {
        if (LockAnimationChange || UnitAnimator == null)
        {
            return;
        }
        if (AbstractBuff.HasSpecialAnimationAny && AbstractBuff.ExecutedBuffs.Any((AbstractBuff b) => !b.AcceptAnimation(mainState)))
        {
            return;
        }
        // Any animation draws a stowed weapon back into the hands, unless the weapon is
        // deliberately hidden.
        if (CurrentWeapon == null && BackWeapon != null && !IsWeaponHidden)
        {
            MoveBackWeaponToCurrent();
        }
        // In defender mode, a hit on a projectile uses that projectile's defend hit type instead
        // of the requested type.
        if (mainState == MainAnimationState.Hit && DefenderMode.Instance != null)
        {
            Projectile projectile = Opponent as Projectile;
            if (projectile != null)
            {
                type = (int)projectile.DefendHitType;
            }
        }
        base.SetAnimation(mainState, type, instantUpdate);
        if (OnSetAnimation != null)
        {
            OnSetAnimation();
        }
    }

    /// <summary>
    /// The buff starts at once when no sequential buff is running; otherwise it waits in
    /// _readyBuffList for CheckNextBuff.
    /// </summary>
    public void AddReadyBuff(BuffProfile buff, IBuffStarter buffStarter)
    {
        if (AbstractBuff.AnySequentalBuff == null)
        {
            buff.CreateBuff(base.gameObject, buffStarter);
            return;
        }
        BuffStarterPair buffStarterPair = new BuffStarterPair
        {
            BuffProfile = buff,
            BuffStarter = buffStarter
        };
        _readyBuffList.Add(buffStarterPair);
    }

    /// <summary>
    /// The weapon is used on every hit event. The base hit is skipped while the character is still
    /// sliding, unless a CriticalDeathBuff exists.
    /// </summary>
    public override void OnAnimationHitEvent()
    {
        UseWeapon(false);
        if (!AbstractBuff.AllBuffs.Any((AbstractBuff b) => b is CriticalDeathBuff) && Mathf.Abs(AttackSlideVelocity.x) > 0.01f)
        {
            return;
        }
        base.OnAnimationHitEvent();
    }

    /// <summary>
    /// Every reference to the killed object is dropped. The chain is then refilled from the time
    /// the warp controller has recorded as wasted. Outside boss fights, killing an enemy can start
    /// the next queued buff.
    /// </summary>
    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        if (CurrentAttackingEnemy == interactiveObject)
        {
            CurrentAttackingEnemy = null;
        }
        if (CurrentFlipper == interactiveObject)
        {
            CurrentFlipper = null;
        }
        if (Opponent == interactiveObject)
        {
            Opponent = null;
        }
        this.RemoveChainedObject(interactiveObject);
        FxExcalate.OnInteractiveObjectHurt(interactiveObject);
        this.RemoveChainedObject(interactiveObject);
        this.ScanChainTargets();
        if (Global.Instance.IsBossFight)
        {
            return;
        }
        Enemy enemy = interactiveObject as Enemy;
        if (enemy != null)
        {
            this.CheckNextBuff(enemy);
        }
    }

    /// <summary>
    /// Clears references the same way as a kill, but does not rescan the chain or start buffs.
    /// </summary>
    public void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject)
    {
        if (CurrentAttackingEnemy == interactiveObject)
        {
            CurrentAttackingEnemy = null;
        }
        if (CurrentFlipper == interactiveObject)
        {
            CurrentFlipper = null;
        }
        this.RemoveChainedObject(interactiveObject);
    }

    /// <summary>
    /// Only the attack and flip references are dropped; chains are kept, and the effect escalation
    /// is told about the hurt object.
    /// </summary>
    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
        if (CurrentAttackingEnemy == interactiveObject)
        {
            CurrentAttackingEnemy = null;
        }
        if (CurrentFlipper == interactiveObject)
        {
            CurrentFlipper = null;
        }
        FxExcalate.OnInteractiveObjectHurt(interactiveObject);
    }

    /// <summary>
    /// Starting objects need no reaction from the character; the listener interface still requires
    /// the method.
    /// </summary>
    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
    }

    /// <summary>
    /// Pairs with the registration in Start, so a destroyed character receives no more
    /// notifications.
    /// </summary>
    private void OnDestroy()
    {
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
    }

    /// <summary>
    /// Does nothing for the start of a hit. An astral weapon is used once and destroyed at once.
    /// </summary>
    protected override bool UseWeapon(bool startHit)
    {
        if (startHit)
        {
            return false;
        }
        if (AstralWeapon != null)
        {
            AstralWeapon.Use(startHit);
            AstralWeapon.CallDestroy();
            AstralWeapon = null;
            return true;
        }
        Projectile projectile;
        if (!base.UseWeapon(false, out projectile))
        {
            return false;
        }
        // A thrown projectile makes every enemy start its instant hit locker. It also locks
        // touches on its flight side and breaks that side's chain.
        if (projectile != null)
        {
            foreach (IInteractiveObject interactiveObject in AllInteractiveObjects)
            {
                Enemy enemy = interactiveObject as Enemy;
                if (enemy != null)
                {
                    enemy.StartInstantHitLocker();
                }
            }
            if (projectile.FlightSide == UnitBase.Side.Left)
            {
                _leftHitLockProjectile = projectile;
                BreakLeftChain();
            }
            else
            {
                _rightHitLockProjectile = projectile;
                BreakRightChain();
            }
        }
        _hitTimeoutTimer = HitTimeoutDuration;
        if (CurrentWeapon == null)
        {
            CombatSceneGuiMap.Instance.ExpandHitRange = false;
        }
        return true;
    }

    public void RemoveAllBuffs()
    {
        // Queued buffs are discarded first, so CheckNextBuff cannot start one of them later.
        _readyBuffList.Clear();
        // Stop takes each buff off the live list, so the list is walked from its end.
        for (int i = AbstractBuff.ExecutedBuffs.Count - 1; i >= 0; i--)
        {
            AbstractBuff abstractBuff = AbstractBuff.ExecutedBuffs[i];
            abstractBuff.Stop();
            abstractBuff.CallDestoy();
        }
    }

    /// <summary>
    /// Searches every loaded object of type T and keeps those that pass IsInRange.
    /// </summary>
    public override IEnumerable<T> FindUnitsInRange<T>()
    {
        return from x in UnityEngine.Object.FindObjectsOfType<T>()
                                    where IsInRange(x)
                                    select x;
    }

    /// <summary>
    /// Non-interactive flippers are ignored. A living flipper is moved into the chaining set for
    /// the side it is now on.
    /// </summary>
    public void OnEnemyFlipped(Unit flipper)
    {
        IInteractiveObject interactiveObject = flipper as IInteractiveObject;
        if (interactiveObject == null)
        {
            return;
        }
        RemoveChainedObject(interactiveObject);
        UnitBase.Side orientationTo = GetOrientationTo(interactiveObject);
        if (!flipper.IsDead)
        {
            switch (orientationTo)
            {
                case UnitBase.Side.Left:
                    LeftChainingTargets.Add(interactiveObject);
                    break;
                case UnitBase.Side.Right:
                    RightChainingTargets.Add(interactiveObject);
                    break;
            }
        }
        UpdateChainingRange();
        // A stored cross-side touch is carried out once the flip ends: both the character and the
        // flipper turn around, and the character interacts with it. The flag is cleared first, so
        // it fires only once.
        if (CurrentFlipper == flipper)
        {
            CurrentFlipper = null;
            if (_hitCurrentFlipper)
            {
                _hitCurrentFlipper = false;
                RotateToSide(InvertSide(Orientation));
                flipper.RotateToSide(InvertSide(flipper.Orientation));
                interactiveObject.Interact(this);
            }
        }
    }

    /// <summary>
    /// Removal from both sets works wherever the object was; the ranges are recomputed afterwards.
    /// </summary>
    public void RemoveChainedObject(IInteractiveObject interactiveObject)
    {
        LeftChainingTargets.Remove(interactiveObject);
        RightChainingTargets.Remove(interactiveObject);
        UpdateChainingRange();
    }

    /// <summary>
    /// Nothing happens when the wasted time is negative. Candidates must lie within 0.4 of the
    /// scene width, measured between colliders.
    /// </summary>
    public void ScanChainTargets()
    {
        float wastedTime = TimeWarpContoller.Instance.WastedTime;
        if (wastedTime < 0f)
        {
            return;
        }
        float chainDistance = CombatCamera.Instance.SceneWidth / 2f * 0.8f;
        IEnumerable<Enemy> candidates = from x in Global.Instance.AllInteractiveObjects.OfType<Enemy>()
                                        where !x.IsDead && x.IsActive && x.NextEnemy == null && DistanceBetweenColliders(x) <= chainDistance && !x.IsInCharactersChain
                                        select x;
        // Enemies are added while their normal time to attack fits the remaining budget, and the
        // controller's total is reduced with each one. For example, a budget of 1.0 with enemies
        // needing 0.4, 0.7 and 0.5 adds the first and third, leaving 0.1.
        foreach (Enemy enemy in candidates)
        {
            float normalTimeToAttack = enemy.NormalTimeToAttack;
            if (normalTimeToAttack > wastedTime)
            {
                continue;
            }
            this.AddObjectToChain(enemy);
            wastedTime -= normalTimeToAttack;
            TimeWarpContoller.Instance.WastedTime -= normalTimeToAttack;
        }
    }

    /// <summary>
    /// The object is removed first, so it ends up only in the set for its current side.
    /// </summary>
    public void AddObjectToChain(IInteractiveObject interactiveObject)
    {
        this.RemoveChainedObject(interactiveObject);
        UnitBase.Side orientationTo = GetOrientationTo(interactiveObject);
        switch (orientationTo)
        {
            case UnitBase.Side.Left:
                LeftChainingTargets.Add(interactiveObject);
                break;
            case UnitBase.Side.Right:
                RightChainingTargets.Add(interactiveObject);
                break;
        }
    }

    public void BreakChain()
    {
        BreakLeftChain();
        BreakRightChain();
    }

    public void BreakLeftChain()
    {
        LeftChainingTargets.Clear();
    }

    public void BreakRightChain()
    {
        RightChainingTargets.Clear();
    }

    /// <summary>
    /// Both ranges are rebuilt from scratch. Targets that are null or farther than the camera's
    /// half-screen distance are dropped first.
    /// </summary>
    public void UpdateChainingRange()
    {
        this.LeftChainingRange = 0f;
        this.RightChainingRange = 0f;
        float x = Pos.x;
        this.LeftChainingTargets.RemoveWhere((IInteractiveObject iobj) => iobj == null || Mathf.Abs(iobj.Pos.x - Pos.x) > CombatCamera.Instance.ScreenHalfDistance);
        this.RightChainingTargets.RemoveWhere((IInteractiveObject iobj) => iobj == null || Mathf.Abs(iobj.Pos.x - Pos.x) > CombatCamera.Instance.ScreenHalfDistance);
        foreach (IInteractiveObject interactiveObject in this.LeftChainingTargets)
        {
            // The 0.01 margin keeps the farthest target inside IsInRange's strict comparison. For
            // example, a target at 3 with radius 0.5 gives 2.51, while its own distance is 2.5.
            float leftReach = Mathf.Abs(x - interactiveObject.Pos.x) - interactiveObject.ColliderRadius + 0.01f;
            if (leftReach <= this.LeftChainingRange)
            {
                continue;
            }
            this.LeftChainingRange = leftReach;
        }
        foreach (IInteractiveObject rightTarget in this.RightChainingTargets)
        {
            float rightReach = Mathf.Abs(x - rightTarget.Pos.x) - rightTarget.ColliderRadius + 0.01f;
            if (rightReach <= this.RightChainingRange)
            {
                continue;
            }
            this.RightChainingRange = rightReach;
        }
    }

    /// <summary>
    /// The range and the GUI expansion are resynchronised with whatever weapon ends up in the
    /// hands, or zeroed and turned off when there is none.
    /// </summary>
    public override void MoveBackWeaponToCurrent()
    {
        base.MoveBackWeaponToCurrent();
        WeaponHitRange = ((CurrentWeapon != null) ? CurrentWeapon.HitRange : 0f);
        CombatSceneGuiMap.Instance.ExpandHitRange = (CurrentWeapon != null && CurrentWeapon.IsShotsProjectiles);
    }

    /// <summary>
    /// A first-in, first-out queue of buffs waiting for the running sequential buff to finish.
    /// AddReadyBuff appends to it, and CheckNextBuff and RemoveAllBuffs empty it.
    /// </summary>
    private readonly List<BuffStarterPair> _readyBuffList = new List<BuffStarterPair>();

    /// <summary>
    /// Keeps a buff profile together with the starter that requested it, so that the buff can be
    /// created later with the same starter.
    /// </summary>
    private class BuffStarterPair
    {
        public BuffProfile BuffProfile;

        public IBuffStarter BuffStarter;
    }
}
