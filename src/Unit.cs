/*
 * Base behaviour for fighting units in a Unity scene. A UnitState machine sets velocity, position
 * and timers each frame, and SetAnimation sends MainAnimationState and type pairs to the Animator,
 * lets the held weapon swap them, and spawns hit trails. An attack runs from Attack or Hit through
 * SlideAndAttack and RandomHitAnimation to OnHitEvent, which calls the opponent's Hurt; that
 * either blocks, lowers Health, or calls Kill, which picks a death animation and sheds weapons.
 * Update runs animator speed sync, velocity, movement, slide timers and the event timer in that
 * order on every unpaused frame. A unit holds at most one hand weapon and one back weapon, moved
 * between hand and spine attach points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The EventTimer getter looks this component up with GetComponent, and Update calls it every
/// frame, so it has to be on the same object.
/// </summary>
[RequireComponent(typeof(AnimationEventTimer))]
public abstract class Unit : UnitBase, ISceneObject
{
	public enum UnitType
	{
		Ninja,
		SubBoss,
		Boss,
		Character
	}

	public enum Team
	{
		Character,
		Enemy
	}

	/// <summary>
	/// Death is terminal: the CurrentState setter ignores every assignment once Death is set. Atack
	/// is the attacking state used by StartHit, SlideAndAttack and OnHitEvent.
	/// </summary>
	public enum UnitState
	{
		WaitForWalk,
		WalkToCharacter,
		StepBack,
		Atack,
		PostAction,
		Block,
		Idle,
		Death,
		Stun,
		Flip,
		Hurt,
		ThrowProjectile,
		Disappear,
		Jump,
		SpecialBuff,
		Buff,
		Warming
	}

	public enum VelocityType
	{
		Walk,
		Slide,
		Flip
	}

	/// <summary>
	/// These values 0–2 are sent as the Hurt animation's state type. Random fallbacks pick one with
	/// roll % 3.
	/// </summary>
	public enum HurtType
	{
		damage_bottom,
		damage_middle,
		damage_top
	}

	public enum BlockType
	{
		pose01_block_middle_bottom,
		pose01_block_top_middle
	}

	/// <summary>
	/// There are seven values (0–6). Random fallbacks use modulo this count. SetAnimation plays an
	/// extra sound for Death with type 6 (death_top_roll). GetDeathType rerolls death_bottom_fly
	/// for the main character.
	/// </summary>
	public enum DeathType
	{
		death_bottom,
		death_bottom_fly,
		death_top,
		death_top_fly,
		death_middle,
		death_middle_fly,
		death_top_roll
	}

	/// <summary>
	/// The numbering continues after death_top_roll (6), so as state types these do not overlap
	/// DeathType values.
	/// </summary>
	public enum SpecialDeathType
	{
		death_shuriken = 7,
		death_arrow_shot = 8
	}

	public enum IntermediateDeathAnimationType
	{
		damage_slow_top,
		damage_slow_middle,
		damage_slow_bottom
	}


	public enum IdleType
	{
		idle,
		idle_with_spin = 11
	}

	/// <summary>
	/// Flip sends slide (0) for bottom flips and flip_jump_01 or flip_jump_02 (5 or 6) for top
	/// flips.
	/// </summary>
	public enum FlipType
	{
		slide,
		pose01_hit_fly_01,
		pose02_hit_fly_01,
		pose03_hit_fly_01,
		pose04_hit_fly_01,
		flip_jump_01,
		flip_jump_02
	}

	public enum JumpType
	{
		jump_down,
		jump_up,
		jump_down_reverse
	}

	/// <summary>
	/// A flipping opponent's FlipState decides which hit types RandomHitAnimation may choose.
	/// </summary>
	public enum FlipState
	{
		Bottom,
		Top,
		Middle
	}

	public enum WarmingType
	{
		pose01_intro_01,
		pose01_intro_02,
		pose01_intro_03
	}

	public enum BuffState
	{
		WhirlWind,
		WingsOfThePhoenix,
		WinterChill,
		FrostRay,
        Weakness,
        EarthQuake,
		Tornado,
		CorpseThrow,
        SmokeBomb
	}

	/// <summary>
	/// These ints are written to the Animator's MainState parameter. Null (-1) is the starting
	/// CurAnimationState, so the first real request never matches it and is never skipped. Hit is
	/// 1, the only state GetHitTrailPrefab builds trails for.
	/// </summary>
	public enum MainAnimationState
	{
		Null = -1,
		Idle,
		Hit,
		Flip,
		Block,
		Jump,
		Death,
		Walk,
		Hurt,
		StepBack,
		ThrowProjectile,
		Buff,
		Run,
		Warming,
		GroundHit,
		CriticalDeath,
		CriticalHit,
		UseBow,
		IntermediateAnimation
	}

	/// <summary>
	/// The main states a weapon exchanges animations for, by their MainAnimationState values.
	/// </summary>
	public enum MotionState
	{
		/// <summary>
		/// Each member casts to the same int as its MainAnimationState, so converting between the
		/// two through int keeps the meaning.
		/// </summary>
		Idle = (int)MainAnimationState.Idle,
		Hit = (int)MainAnimationState.Hit,
		ReadyForBlock = (int)MainAnimationState.Block,
		RunForward = (int)MainAnimationState.Walk,
		Hurted = (int)MainAnimationState.Hurt,
		RunBack = (int)MainAnimationState.StepBack
	}

	/// <summary>
	/// Values below 100 are the generic hits 0–10. The weapon groups start at 103, 203 and 303.
	/// GetTrailInfo compares value % 100 with the state type, so katana_hit_middle_01 (105) matches
	/// type 5.
	/// </summary>
	public enum HitType
	{
		pose01_hit_top_01,			//  0
		pose01_hit_middle_01,		//  1
		pose01_hit_top_02,			//  2
		pose01_hit_middle_02,		//  3
		pose01_hit_top_03,			//  4

		pose01_hit_bottom_01,		//  5
		pose01_hit_bottom_02,		//  6
		pose01_hit_top_04,			//  7
		pose01_hit_middle_03,		//  8
		pose01_hit_middle_04,		//  9
		pose01_hit_top_05,			//  10

		katana_hit_top_01 = 103,
		katana_hit_top_02,
		katana_hit_middle_01,
		katana_hit_middle_02,
		katana_hit_bottom_02,
		katana_hit_bottom_01,

		naginata_hit_top_01 = 203,
		naginata_hit_top_02,
		naginata_hit_middle_01,
		naginata_hit_middle_02,
		naginata_hit_bottom_01 = 208,
		naginata_hit_bottom_02 = 207,

		tetsubo_hit_bottom_01 = 308,
		tetsubo_hit_top_01 = 303,
		tetsubo_hit_middle_01 = 305,
	}

	/// <summary>
	/// Counts only the values below 100, giving 11 (0–10). Random hit picks draw from 0 to
	/// HitTypeCount - 1.
	/// </summary>
	public static readonly int HitTypeCount = Enum.GetValues(typeof(HitType)).Cast<int>().Count(a => a < 100);

	/// <summary>
	/// Animator parameter hashes are computed once per instance. SetAnimation writes MainState and
	/// StateType, then fires Trigger.
	/// </summary>
	public readonly int MainAnimationStateNameHash = Animator.StringToHash("MainState");
	public readonly int StateTypeNameHash = Animator.StringToHash("StateType");
	public readonly int WalkSpeedNameHash = Animator.StringToHash("WalkSpeed");
	public readonly int TriggerNameHash = Animator.StringToHash("Trigger");

	/// <summary>
	/// The default reach returned by HitRange and used by FindUnitsInRange.
	/// </summary>
	protected float UnitHitRagne = 0.5f;

	/// <summary>
	/// The unit this one is flipping past. Flip sets it, ApplyState uses it to detect crossing, and
	/// PostAction handling after a flip clears it.
	/// </summary>
	protected Unit FlipOpponent;

	private Weapon _currentWeapon;

	private AnimationEventTimer _eventTimer;

	/// <summary>
	/// Built on first use from TrailMap.CollorExchanges, keyed by buff profile. ToDictionary throws
	/// if two entries share a Buff.
	/// </summary>
	private Dictionary<BuffProfile, TrailProfile.ColorExchange> _trailColorExchanges;

	/// <summary>
	/// Rewritten by every GetTrailInfo call. OnFxEvent reads it to replace effect events for the
	/// main character.
	/// </summary>
	private TrailProfile.TrailInfo _lastTrailInfo;

	/// <summary>
	/// The one active trail effect. ShowTrail always hides the previous trail before starting
	/// another.
	/// </summary>
	private FxController.ParticleSystemContainer _trail;

	private float _walkAnimationSpeed = 1f;
	/// <summary>
	/// Set in Start when the game mode is a WeaponMode. SetWalkAnimation then plays Run instead of
	/// Walk.
	/// </summary>
	private bool _runInsteadOfWalk;

	/// <summary>
	/// While positive, UpdateState holds ActionTimer still and UpdateVelocity keeps flip velocity
	/// at zero.
	/// </summary>
	protected float FlipBlendTimer;
	private UnitState _currentState;
	private UnitState _prevState;

	private int _health;

	private bool _isVisible = true;

	/// <summary>
	/// Replaces the walk-speed step back in UpdateVelocity when UseFastStepBackVelocity is true.
	/// </summary>
	protected Vector3 FastStepBackVelocity;
	public bool UseFastStepBackVelocity;

	private ISceneObject _opponent;

	/// <summary>
	/// These hold the last requested pair before the weapon exchange. SetAnimation skips a request
	/// for the same pair unless instantUpdate is set.
	/// </summary>
	public MainAnimationState CurAnimationState = MainAnimationState.Null;
	public int CurStateType = -1;

	protected Vector3 FlipVelocity;

	/// <summary>
	/// Counts down flip and stun durations in UpdateState.
	/// </summary>
	protected float ActionTimer;

	protected Animator UnitAnimator;

	/// <summary>
	/// A set, so adding the same effect twice stores it once.
	/// </summary>
	private readonly HashSet<HitPointFx> _hitPointEffects = new HashSet<HitPointFx>();

	/// <summary>
	/// Set by Flip for top flips, together with FlipJumpVerticalSpeed.
	/// </summary>
	private float _flipJumpAcceleration;

	public float FlipJumpVerticalSpeed;

	/// <summary>
	/// Counted down in UpdateState's PostAction case. When it reaches zero the unit returns to
	/// Idle.
	/// </summary>
	public float PostActionTimer { get; set; }

	/// <summary>
	/// When true, SetAnimation returns at once, so the animator, trail, event timer and weapon
	/// visibility all stay unchanged.
	/// </summary>
	public bool LockAnimationChange { get; set; }

	public float SpawTime { get; set; }

	public IEnumerable<WeaponAttachPoint> WeaponAttachPoints { get; protected set; }

	/// <summary>
	/// Set by BlockNextHit. The next non-projectile Hurt from this unit is blocked, and Hurt clears
	/// the field after any hit.
	/// </summary>
	public Unit OpponentForBlock { get; protected set; }

	public bool LeaveBloodPool = true;

	/// <summary>
	/// The previous AssTransform position, used by CrashObjects to measure how far the body moved
	/// in a frame.
	/// </summary>
	private Vector3 _oldPos;

	/// <summary>
	/// Set when the body lands. After that CrashObjects stops checking for destructibles.
	/// </summary>
	private bool _isLyingOnGround;

	private Vector3 _pos;

	public bool PlayDustOnDeath = true;

	public AnimationEventTimer EventTimer
	{
		get
		{
			// Cached on first access so GetComponent runs only once.
			return (this._eventTimer) ?? (this._eventTimer = base.GetComponent<AnimationEventTimer>());
		}
	}

	public virtual Weapon CurrentWeapon
	{
		get
		{
			return this._currentWeapon;
		}
		// A weapon change first removes the trail of the old weapon.
		protected set
		{
			if (this.CurrentWeapon != value)
			{
				this.HideTrail();
			}
			bool weaponChanged = this._currentWeapon != value;
			this._currentWeapon = value;
			// The current animation is reissued with instantUpdate so the new weapon's exchange
			// applies. A running Hit animation is left as it is.
			if (weaponChanged && this.CurAnimationState != Unit.MainAnimationState.Hit)
			{
				this.SetAnimation(this.CurAnimationState, this.CurStateType, true);
			}
		}
	}

	public Weapon BackWeapon { get; protected set; }

	public bool DisableBoss { get; set; }

	public virtual bool IsBoss
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Used by SlideAndAttack when there is no opponent. With the default 0 a miss does not slide,
	/// and the duration is clamped to 1e-5.
	/// </summary>
	public virtual float MissSlideDistance
	{
		get
		{
			return 0f;
		}
	}

	public virtual float MissSlideDuration
	{
		get
		{
			return 0f;
		}
	}

	public abstract float PostActionWaitDuration { get; }

	public abstract float HurtStateDuration { get; }

	public abstract float AttackSlideDuration { get; }

	public abstract float HurtSlideDuration { get; }

	public abstract float HurtSlideDistance { get; }

	public abstract float FlipDistance { get; }

	public abstract UnitType Type { get; }

	public abstract TrailProfile TrailMap { get; }

	public abstract float ThrowProjectileDistance { get; }

	public abstract float WalkVelocity { get; }

	public abstract AnimationMapProfile AnimationMap { get; }

	public abstract int MaxHealth { get; protected set; }

	public abstract float TimeFactor { get; }

	public HitReactionMapProfileDictionary HitReactionMap { get; set; }

	public HitType LastHitType { get; private set; }

	public FlipState CurrentFlipState { get; private set; }

	public abstract float ColliderRadius { get; }

	public abstract bool IsBeenVisibleOnTheScene { get; }

	public abstract bool InitProfile(IObjectProfile profile);

	public abstract float TimeToFlip { get; }

	public abstract IEnumerable<Unit> FindEnemiesInHitRange();

	public abstract float LeftHitRange { get; }

	public abstract float RightHitRange { get; }

	public IEnumerable<HitPointFx> HitPointEffects
	{
		get { return _hitPointEffects; }
	}

	/// <summary>
	/// Returns true outside a flip. During a flip with an opponent it returns true only after
	/// ApplyState has set IsFlipTargetCrossed. During a flip with no opponent it returns false.
	/// </summary>
	public bool IsCanInteractOnFlip
	{
		get
		{
			if (this.CurrentState != Unit.UnitState.Flip)
			{
				return true;
			}
			if (this.FlipOpponent == null)
			{
				return this.CurrentState != Unit.UnitState.Flip;
			}
			return this.IsFlipTargetCrossed;
		}
	}

	public UnitState PrevState
	{
		get
		{
			return this._prevState;
		}
		// This runs only on a real change. Leaving Flip or Atack clears the main character's
		// CurrentFlipper if it points at this unit, and stops motion effects on this object.
		private set
		{
			if (this._prevState != value)
			{
				if (this._prevState == Unit.UnitState.Flip || this._prevState == Unit.UnitState.Atack)
				{
					if (Global.Instance.Character.CurrentFlipper == this)
					{
						Global.Instance.Character.CurrentFlipper = null;
					}
					MotionEffectController.Instance.StopMotionEffect(base.gameObject);
				}
			}
			this._prevState = value;
		}
	}

	public virtual UnitState CurrentState
	{
		get
		{
			return this._currentState;
		}
		set
		{
			if (this._currentState == Unit.UnitState.Death)
			{
				return;
			}
			// Y is snapped back to the starting character height when a flip ends in anything but
			// PostAction, or when the PostAction that followed a flip ends in anything but another
			// Flip. This removes any vertical offset left by the flip.
			if ((this.CurrentState == Unit.UnitState.Flip && value != Unit.UnitState.PostAction) ||
				(this.CurrentState == Unit.UnitState.PostAction && this.PrevState == Unit.UnitState.Flip && value != Unit.UnitState.Flip))
			{
				base.transform.position = new Vector3(base.transform.position.x, Global.Instance.StartCharacterPosition.y, base.transform.position.z);
			}
			// PrevState is assigned before _currentState so its setter sees the state being left.
			PrevState = _currentState;
			_currentState = value;
		}
	}

	public Vector3 HurtSlideVelocity { get; protected set; }

	public Vector3 AttackSlideVelocity { get; protected set; }

	public float AttackSlideTimer { get; private set; }

	public float HurtSlideTimer { get; private set; }

	public float RotateSpeed { get; private set; }

	public int Health
	{
		get
		{
			return this._health;
		}
		// Every write, including DecreaseHealth and Kill's reset to zero, refreshes the health
		// GUI.
		protected set
		{
			this._health = value;
			CombatSceneGuiMap.Instance.UpdateHealth();
		}
	}

	public bool IsDead
	{
		get
		{
			return this.CurrentState == Unit.UnitState.Death;
		}
	}

	/// <summary>
	/// Returns 0 without an event timer. Flip computes jump physics only when this is above zero.
	/// </summary>
	public float FlipJumpHeight
	{
		get
		{
			return (this.EventTimer == null) ? 0f : this.EventTimer.FlipJumpHeight;
		}
	}

	public float FlipJumpGravity
	{
		get
		{
			return (this.EventTimer == null) ? 0f : this.EventTimer.Gravitation;
		}
	}

	public virtual Vector3 Velocity { get; protected set; }

	/// <summary>
	/// Scaled per unit: with TimeFactor 0.5 at 60 fps, a frame is about 0.0083 s.
	/// </summary>
	public float DeltaTime
	{
		get
		{
			return this.TimeFactor * Time.deltaTime;
		}
	}

	public FxMap FxEventMap { get; set; }

	public bool IsStun
	{
		get
		{
			return this.CurrentState == Unit.UnitState.Stun;
		}
	}

	public ISceneObject Opponent
	{
		get
		{
			return this._opponent;
		}
		// Clearing the opponent also zeroes AttackSlideVelocity, so UpdateVelocity stops adding
		// the slide.
		protected set
		{
			this._opponent = value;
			if (this._opponent == null)
			{
				this.AttackSlideVelocity = default(Vector3);
			}
		}
	}

	public virtual float HitRange
	{
		get
		{
			return this.UnitHitRagne;
		}
	}

	public virtual bool IsFlipTargetCrossed { get; protected set; }

	public Vector3 FlipPoint { get; private set; }

	public Side StartFlipSide { get; private set; }

	public Transform AssTransform { get; private set; }

	public bool IsVisible
	{
		get { return _isVisible && (!IsDestroyed); }
	}

	/// <summary>
	/// Compares the horizontal distance to the main character with half the screen width plus this
	/// unit's radius. With a half width of 5 and a radius of 0.5, the unit counts as on screen
	/// within 5.5 units.
	/// </summary>
	public bool IsOnScreen
	{
		get
		{
			return
				Mathf.Abs(this.Pos.x - Global.Instance.Character.Pos.x) <
				(CombatCamera.Instance.ScreenHalfDistance + this.ColliderRadius);
		}
	}

	public Projectile LastHurtedProjectile { get; protected set; }

	/// <summary>
	/// Uses UnityEngine.Object's overloaded equality, which reports a destroyed object as null.
	/// </summary>
	public bool IsDestroyed
	{
		get
		{
			return (this) == null;
		}
	}

	/// <summary>
	/// Besides the Animator parameter, this value multiplies walk and step-back velocity in
	/// UpdateVelocity, so movement follows the animation speed.
	/// </summary>
	public float WalkAnimationSpeed
	{
		get { return _walkAnimationSpeed; }
		set
		{
			_walkAnimationSpeed = value;
			if (UnitAnimator != null)
			{
				UnitAnimator.SetFloat(this.WalkSpeedNameHash, _walkAnimationSpeed);
			}
		}
	}

	/// <summary>
	/// Falls back to Pos when the prefab has no Ass fx point.
	/// </summary>
	public Vector3 AssPos
	{
		get
		{
			return (AssTransform != null) ? AssTransform.position : Pos;
		}
	}

	/// <summary>
	/// The order matters. The Animator must be found before SetAnimation, which returns early
	/// without it. FxEventMap must exist before PrefabChanged reads its FxPointMap.
	/// </summary>
	protected virtual void Start()
	{
		// True only when the current game mode is a WeaponMode.
		_runInsteadOfWalk = (Global.Instance.CurrentGameMode as WeaponMode);
		this.HitReactionMap = Global.Instance.HitReactionMap;
		MaterialHandler2 materialHandler2 = base.gameObject.GetComponent<MaterialHandler2>();
		// A MaterialHandler2 is added only if none exists. An existing handler keeps its own
		// ObjectType.
		if (materialHandler2 == null)
		{
			materialHandler2 = base.gameObject.AddComponent<MaterialHandler2>();
			materialHandler2.ObjectType = ((this is MainCharacter) ? CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.Character : CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.Enemy);
		}
		this.UnitAnimator = base.GetComponent<Animator>();
		this.FindWeaponAttachPoints();
		// Every unit faces a fixed 90° yaw. RotateToSide mirrors with local z scale instead of
		// rotating.
		base.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		this.FxEventMap = FxController.Instance.SetFxMap(base.gameObject);
		// Calls to SetAnimation before Start did nothing because there was no Animator yet, so a
		// weapon given earlier has its animation applied here.
		if (this.CurrentWeapon != null)
		{
			this.SetAnimation(this.CurAnimationState, this.CurStateType, true);
		}
		PrefabChanged();
	}

	/// <summary>
	/// Takes the first Ass point, or null. With null, AssPos falls back to Pos and CrashObjects
	/// returns early. The shadow is registered again for the new prefab.
	/// </summary>
	protected void PrefabChanged()
	{
		AssTransform = FxEventMap.FxPointMap.ContainsKey(FxEventMapProfile.FxPoint.Ass)
					  ? FxEventMap.FxPointMap[FxEventMapProfile.FxPoint.Ass].FirstOrDefault()
					  : null;
		ShadowMap.Instance.SetShadow(this);
	}

	public void ResetHurtSlide()
	{
		this.HurtSlideTimer = 0f;
	}

	/// <summary>
	/// Velocity is computed before the move, and the slide timers tick after it, so a slide's last
	/// frame still moves the unit. Dead units only run the destructible check.
	/// </summary>
	protected virtual void Update()
	{
		if (!Global.Instance.GamePause)
		{
			this.UpdateAnimationTimeFactor();
			this.UpdateVelocity();
			this.UpdatePosition();
			this.UpdateHurtSlide();
			this.UpdateAttackSlide();
			this.EventTimer.CustomUpdate();
			if (IsDead)
			{
				CrashObjects();
			}
		}
	}

	/// <summary>
	/// Speed is squared displacement divided by enemy delta time. Moving 0.1 units in a 0.02 s
	/// frame gives 0.01 / 0.02 = 0.5, above the 0.04 threshold. The sign of the x movement picks
	/// the side the object breaks toward.
	/// </summary>
	private void CrashObjects()
	{
		if (AssTransform == null)
		{
			return;
		}
		Vector3 newPos = AssTransform.position;
		Vector3 delta = newPos - _oldPos;
		float speed = delta.sqrMagnitude / TimeWarpContoller.Instance.EnemyDeltaTime;
		_oldPos = newPos;
		if (speed < 0.040000003f || _isLyingOnGround)
		{
			return;
		}
		DestructibleObjectBase obj = DestructibleObjectBase.CheckPoint(AssTransform.position);
		if (obj != null && obj.IsOnScreen)
		{
			obj.Crash(delta.x > 0f ? Side.Right : Side.Left);
		}
	}

	protected virtual void UpdateVelocity()
	{
		switch (this.CurrentState)
		{
			case UnitState.WaitForWalk:			{
				Velocity = Vector3.zero;
				break;
			}

			case UnitState.WalkToCharacter:			{
				// Walks toward the side the unit faces, scaled by WalkAnimationSpeed.
				Velocity = new Vector3((Orientation == Side.Left) ? (-WalkVelocity) : WalkVelocity, 0f, 0f);
                Velocity *= WalkAnimationSpeed;
				break;
			}

			case UnitState.Flip:			{
				// Flip velocity applies only while the flip timer runs and the blend period is
				// over.
				Velocity = (this.ActionTimer > 0f && this.FlipBlendTimer <= 0f) ? this.FlipVelocity : Vector3.zero;
				break;
			}

			case UnitState.StepBack:			{
				// Stepping back moves away from the facing side.
				Velocity = this.UseFastStepBackVelocity ? this.FastStepBackVelocity : new Vector3((Orientation == Side.Left) ? WalkVelocity : (-WalkVelocity), 0f, 0f);
                Velocity *= WalkAnimationSpeed;
				break;
			}

			default:			{
				Velocity = Vector3.zero;
				break;
			}
		}

		// The attack slide is added while an opponent is set or the slide timer is positive.
		// Because clearing Opponent zeroes the velocity, a slide without an opponent lasts only
		// for its timer. A hurt slide can be added on top of it.
		if (this.Opponent != null || this.AttackSlideTimer > 0f)
		{
			Velocity += this.AttackSlideVelocity;
		}
		if (this.HurtSlideTimer > 0f)
		{
			Velocity += this.HurtSlideVelocity;
		}
	}

	/// <summary>
	/// Mirrors the model with a negative local z scale, on top of the fixed yaw set in Start.
	/// </summary>
	public virtual void RotateToSide(Side orientation)
	{
		this.Orientation = orientation;
		base.transform.localScale = new Vector3(1f, 1f, (orientation == Side.Left) ? -1f : 1f);
	}

	public virtual void OrientTo(ISceneObject sceneObject)
	{
		this.RotateToSide(this.GetOrientationTo(sceneObject));
	}

	protected virtual void ResetAnimator()
	{
		this.SetAnimation(MainAnimationState.Idle, 0, false);
	}

    /// <summary>
    /// Range(0, 100 * count) % count gives an even draw over 0–10. A roll is rejected if it repeats
    /// prevHitType, or, when anyHit is false, if its IsUpperHit differs from upperHit. Only 2 and 4
    /// are upper, so upperHit with anyHit false yields whichever of them is not prevHitType. After
    /// 1000 tries the last roll is returned even if it breaks the rule.
    /// </summary>
    public static Unit.HitType GetAnyHitType(bool upperHit, bool anyHit, int prevHitType)
	{
		int hitType = prevHitType;
		int attempts = 0;
		do
		{
            hitType = UnityEngine.Random.Range(0, 100 * Unit.HitTypeCount) % Unit.HitTypeCount;
			attempts++;
		}
        while (attempts < 1000 && (hitType == prevHitType || (!anyHit && Unit.IsUpperHit((Unit.HitType)hitType) != upperHit)));
		return (Unit.HitType)hitType;
	}

	public bool IsOpponentFlipping
	{
		get
		{
			Unit unit = this.Opponent as Unit;
			return unit != null && unit.CurrentState == Unit.UnitState.Flip;
		}
	}

	/// <summary>
	/// Picks a hit animation, starts the attack and plays the matching swing or clash sound.
	/// Against a flipping opponent it skips the weapon, the teleport and the sounds.
	/// </summary>
	protected virtual void RandomHitAnimation()
	{
		int hitType = this.CurStateType;
		bool useWeapon = true;
		Unit unit = this.Opponent as Unit;
		Projectile proj = this.Opponent as Projectile;
        Unit.MainAnimationState mainAnimationState = Unit.MainAnimationState.Hit;
		bool opponentFlipping = false;
		if (this.IsOpponentFlipping)
		{
			opponentFlipping = true;
			useWeapon = false;
			switch (unit.CurrentFlipState)
			{
                // A bottom flip gets an upper hit, a middle flip any different hit, and a top flip
                // a non-upper hit.
                case Unit.FlipState.Bottom:
                {
                    hitType = (int)Unit.GetAnyHitType(true, false, hitType);
						break;
					}
                case Unit.FlipState.Middle:
                {
                    hitType = (int)Unit.GetAnyHitType(true, true, hitType);
						break;
					}
                case Unit.FlipState.Top:
                {
                    hitType = (int)Unit.GetAnyHitType(false, false, hitType);
						break;
					}
			}
		}
		if (!opponentFlipping)
		{
			// Up to 15 random rolls look for a pick whose weapon-exchanged pair differs from the
			// last exchanged pair, or, when unarmed, a pick that differs from the current or last
			// hit. Otherwise the 15th roll is kept.
			for (int i = 0; i < 15; i++)
			{
				hitType = UnityEngine.Random.Range(0, Unit.HitTypeCount);
				if (this.CurrentWeapon != null)
				{
					// 1 is MainAnimationState.Hit.
					int exchangedMainState = 1;
					int exchangedStateType = hitType;
					this.CurrentWeapon.GetAnimationExchange(ref exchangedMainState, ref exchangedStateType);
					if (exchangedMainState != this._lastExchangedMainState || exchangedStateType != this._lastExchangedStateType)
					{
						break;
					}
				}
				else if (hitType != this.CurStateType || hitType != (int)this.LastHitType)
				{
					break;
				}
			}
			// This affects only the main character, placing it at the player profile's hit
			// distance from the opponent.
			this.TeleportToOpponent(unit, Global.Instance.Character.Profile.HitDistance);
		}
        this.LastHitType = (Unit.HitType)hitType;
		this.SetAnimation(mainAnimationState, hitType, false);
		this.StartHit(useWeapon);
		if (opponentFlipping)
		{
			return;
		}
		Weapon.WeaponType weaponType = (this.CurrentWeapon == null) ? Weapon.WeaponType.Unarmed : this.CurrentWeapon.CurrentType;
		if (proj == null)
		{
			// This runs unless this is the main character with no unit opponent. A missing unit
			// opponent then defaults to the main character.
			if (Global.Instance.Character != this || unit != null)
			{
				if (unit == null)
				{
					unit = Global.Instance.Character;
				}
				Enemy enemy = unit as Enemy;
				bool clashSoundPlayed = false;
				// A clash sound plays only against a unit other than the main character that is
				// alive or a boss. If it is an Enemy, its current action must not be the last one
				// in Actions. The Block sound index comes from the two weapon classes.
				if (unit != Global.Instance.Character && (!unit.IsDead || unit.IsBoss) && (enemy == null || enemy.Actions.Count != enemy.CurrentActionIdx + 1))
				{
					Weapon.WeaponType opponentWeaponType = (unit.CurrentWeapon == null) ? Weapon.WeaponType.Unarmed : unit.CurrentWeapon.CurrentType;
					if ((weaponType == Weapon.WeaponType.MeleeCutting || weaponType == Weapon.WeaponType.MeleePiercing) && (opponentWeaponType == Weapon.WeaponType.MeleeCutting || opponentWeaponType == Weapon.WeaponType.MeleePiercing))
					{
						SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, 0);
						clashSoundPlayed = true;
					}
					else if ((weaponType == Weapon.WeaponType.MeleeCutting || weaponType == Weapon.WeaponType.MeleePiercing) && opponentWeaponType == Weapon.WeaponType.MeleeBlunt || (opponentWeaponType == Weapon.WeaponType.MeleeCutting || opponentWeaponType == Weapon.WeaponType.MeleePiercing) && weaponType == Weapon.WeaponType.MeleeBlunt)
					{
						SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, 1);
						clashSoundPlayed = true;
					}
					else if (weaponType == Weapon.WeaponType.Unarmed && opponentWeaponType == Weapon.WeaponType.Unarmed)
					{
						SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, 2);
						clashSoundPlayed = true;
					}
					else if (weaponType == Weapon.WeaponType.MeleeBlunt && opponentWeaponType == Weapon.WeaponType.MeleeBlunt)
					{
						SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, 3);
						clashSoundPlayed = true;
					}
					else if ((weaponType == Weapon.WeaponType.Unarmed && (opponentWeaponType == Weapon.WeaponType.MeleeCutting || opponentWeaponType == Weapon.WeaponType.MeleePiercing)) || (opponentWeaponType == Weapon.WeaponType.Unarmed && (weaponType == Weapon.WeaponType.MeleeCutting || weaponType == Weapon.WeaponType.MeleePiercing)))
					{
						SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, 5);
						clashSoundPlayed = true;
					}
					else if ((weaponType == Weapon.WeaponType.Unarmed && opponentWeaponType == Weapon.WeaponType.MeleeBlunt) || (opponentWeaponType == Weapon.WeaponType.Unarmed && weaponType == Weapon.WeaponType.MeleeBlunt))
					{
						SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, 6);
						clashSoundPlayed = true;
					}
				}
				// Without a clash, the swing sound depends on this unit's weapon. Cutting and
				// piercing weapons choose by the piercing flag set by the last SetAnimation.
				if (!clashSoundPlayed)
				{
					if (this.CurrentWeapon == null)
					{
						SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, 2);
					}
					else if (this.CurrentWeapon.CurrentType == Weapon.WeaponType.MeleeBlunt)
					{
						SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, 5);
					}
					else if (this.CurrentWeapon.CurrentType == Weapon.WeaponType.MeleeCutting || this.CurrentWeapon.CurrentType == Weapon.WeaponType.MeleePiercing)
					{
						if (this._isLastHitPiercing)
						{
							SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, 4);
						}
						else
						{
							SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, 3);
						}
					}
				}
				return;
			}
		}
		// Projectile opponents play their profile's beat sound plus a weapon-specific swing sound.
		if (proj != null && proj.Profile.BeatSoundEvent != SoundControllerProfile.BlockSounds.None)
		{
			SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, (int)proj.Profile.BeatSoundEvent);
			if (weaponType == Weapon.WeaponType.Unarmed)
			{
				SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, 12);
			}
			else if (weaponType == Weapon.WeaponType.MeleeBlunt)
			{
				SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, 15);
			}
			else if (weaponType == Weapon.WeaponType.MeleeCutting || weaponType == Weapon.WeaponType.MeleePiercing)
			{
				SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, this._isLastHitPiercing ? 14 : 13);
			}
		}
	}

	/// <summary>
	/// Only the main character moves, and only when it has no projectile weapon. It is placed at
	/// distance past the opponent on the side the opponent faces: an opponent at x = 10 facing
	/// Right with distance 1.2 puts it at 11.2. Movement is zeroed.
	/// </summary>
	public void TeleportToOpponent(Unit unitOpponent, float distance)
	{
		if (this == Global.Instance.Character && unitOpponent != null)
		{
			if (this.CurrentWeapon == null || !this.CurrentWeapon.IsShotsProjectiles)
			{
				this.Pos = MathUtil.WithX(this.Pos, unitOpponent.Pos.x + distance * ((unitOpponent.Orientation == Side.Right) ? 1 : -1));
				this.Velocity = Vector3.zero;
				this.AttackSlideVelocity = Vector3.zero;
			}
		}
	}

	protected virtual void StartHit(bool useWeaponIfExist = true)
	{
		this.CurrentState = UnitState.Atack;
		if (useWeaponIfExist)
		{
			UseWeapon(true);
		}
	}

	protected virtual bool UseWeapon(bool startHit)
	{
		Projectile projectile;
		return UseWeapon(startHit, out projectile);
	}

	/// <summary>
	/// Returns false only when there is no weapon. When Use returns false, the weapon object is
	/// destroyed and CurrentWeapon cleared, which reissues the animation unarmed, and the result is
	/// still true.
	/// </summary>
	protected virtual bool UseWeapon(bool startHit, out Projectile projectile)
	{
		projectile = null;
		if (CurrentWeapon == null) return false;

		if (CurrentWeapon.Use(startHit, out projectile)) return true;
		Destroy(CurrentWeapon.gameObject);
		CurrentWeapon = null;
		return true;
	}

	protected virtual void OnHit()
	{
	}

	/// <summary>
	/// Acts only in the Atack state. An armed unit other than the main character deals 2 damage,
	/// others deal 1, and a projectile opponent is destroyed. Opponent is always cleared, so each
	/// attack lands at most once. Returns whether Hurt reported an unblocked hit or kill.
	/// </summary>
	protected virtual bool OnHitEvent()
	{
		if (this.CurrentState != Unit.UnitState.Atack)
		{
			return false;
		}
		bool result = false;
		if (this.Opponent != null)
		{
			UseWeapon(false);
			Unit unit = this.Opponent as Unit;
			Projectile projectile = this.Opponent as Projectile;
			if (unit != null)
			{
				int damage = (!(this is MainCharacter) && !(this.CurrentWeapon == null)) ? 2 : 1;
				result = unit.Hurt(this, damage, null);
			}
			else if (projectile != null)
			{
				projectile.CallDestroy();
			}
		}
		this.Opponent = null;
		return result;
	}

	/// <summary>
	/// Attack, block, throw and jump endings enter PostAction for PostActionWaitDuration, and a
	/// hurt ending for HurtStateDuration. Flip endings are ignored because UpdateState ends flips
	/// by timer. PostAction that did not follow a flip returns to idle.
	/// </summary>
	protected virtual void OnAnimationCompleteEvent()
	{
		switch (this.CurrentState)
		{
			case Unit.UnitState.PostAction:			{
				if (this.PrevState != Unit.UnitState.Flip)
				{
					this.ResetAnimator();
				}
				break;
			}

			case Unit.UnitState.Flip:			{
				break;
			}

			case Unit.UnitState.Atack:			case Unit.UnitState.Block:			case Unit.UnitState.ThrowProjectile:			case Unit.UnitState.Jump:			{
				this.CurrentState = Unit.UnitState.PostAction;
				this.PostActionTimer = this.PostActionWaitDuration;
				break;
			}

			case Unit.UnitState.Hurt:			{
				this.CurrentState = Unit.UnitState.PostAction;
				this.PostActionTimer = this.HurtStateDuration;
				break;
			}

			default:			{
				this.ResetAnimator();
				break;
			}
		}
	}

	protected virtual void OnAnimationComplete()
	{
	}

	public virtual void OnDeathComplete()
	{
	}

	/// <summary>
	/// delta is the distance measured toward the facing side. Facing Right at x = 0, a unit at 0.4
	/// gives delta 0.4, in range for HitRange 0.5. Units at the same x (delta 0) count, and units
	/// behind do not.
	/// </summary>
	public virtual IEnumerable<T> FindUnitsInRange<T>() where T : Unit
	{
		return
			from x in UnityEngine.Object.FindObjectsOfType<T>()
			let delta = (this.transform.position.x - x.transform.position.x) * (float)((Orientation == Side.Right) ? -1 : 1)
			where delta >= 0f && delta <= this.HitRange
			select x;
	}

	public virtual void Hit(ISceneObject opponent)
	{
		this.Opponent = opponent;
		this.RandomHitAnimation();
	}

	/// <summary>
	/// The block pose comes from the reaction map for the opponent's last hit. Without an opponent
	/// it is random: roll % 2.
	/// </summary>
	public virtual void Block(Unit opponent)
	{
		this.CurrentState = UnitState.Block;
		int type = (int)((opponent != null) ? this.GetBlockType(opponent.LastHitType) : (BlockType)(UnityEngine.Random.Range(0, 1000) % Enum.GetValues(typeof(BlockType)).Length));
        this.SetAnimation(MainAnimationState.Block, type, false);
	}

	public virtual void Jump(Unit opponent)
	{
	}

	/// <summary>
	/// A unit that is already dead is left alone.
	/// </summary>
	public virtual void Kill(Unit opponent, Projectile projectile = null)
	{
		if (this.CurrentState == Unit.UnitState.Death)
		{
			return;
		}
		// The dying unit turns to face the projectile or killer. The main character in a boss
		// fight does not turn.
		if (Global.Instance.Character != this || !Global.Instance.IsBossFight)
		{
			if (projectile != null)
			{
				RotateToSide(GetOrientationTo(projectile));
			}
			else if (opponent != null)
			{
				RotateToSide(GetOrientationTo(opponent));
			}
		}
		SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Damage, (IsBoss || (Global.Instance.CurrentGameMode is BossMode)) ? 2 : 0);
		LastHurtedProjectile = projectile;
		// Death is set before the animation calls, so later CurrentState writes during this method
		// are ignored.
		this.CurrentState = Unit.UnitState.Death;
		this.HurtSlideTimer = 0f;
		this.Health = 0;
		// Priority order: boss-mode enemies draw from the mode's allowed list, then the
		// projectile's own list if not empty, then a reaction-map death for the killer's last hit,
		// then any random type.
		Unit.DeathType deathType;
		BossMode bossMode = Global.Instance.CurrentGameMode as BossMode;
		if (this is Enemy && bossMode != null)
		{
			deathType = bossMode.Profile.AllowedDeathTypes[UnityEngine.Random.Range(0, bossMode.Profile.AllowedDeathTypes.Count)];
		}
		else if (projectile != null && projectile.Profile.DeathTypes.Count != 0)
		{
			deathType = (Unit.DeathType)projectile.Profile.DeathTypes[UnityEngine.Random.Range(0, projectile.Profile.DeathTypes.Count)];
		}
		else if (opponent != null)
		{
			deathType = this.GetDeathType(opponent.LastHitType);
		}
		else
		{
			deathType = (Unit.DeathType)(UnityEngine.Random.Range(0, 1000) % Enum.GetValues(typeof(Unit.DeathType)).Length);
		}

		HurtType hurtType;
        // The hurt effect height follows the death height. Top, top_fly and top_roll all use
        // damage_top.
        switch (deathType)
		{
            case Unit.DeathType.death_bottom:
            case Unit.DeathType.death_bottom_fly:
            {
				hurtType = Unit.HurtType.damage_bottom;
				break;
			}
            case Unit.DeathType.death_middle:
            case Unit.DeathType.death_middle_fly:
            {
				hurtType = Unit.HurtType.damage_middle;
				break;
			}
            default:
            {
				hurtType = Unit.HurtType.damage_top;
				break;
			}
		}

		this.OnHurtAnimtion(hurtType);
		this.SetAnimation(MainAnimationState.Death, (int)deathType, false);

		// Projectile kills, and killers carrying a buff with KilledEnemiesDropWeapons false,
		// destroy both weapons. Otherwise both are dropped.
		if (projectile != null || (opponent != null && opponent.GetComponents<MonoBehaviour>().OfType<AbstractBuff>().Any(b => !b.KilledEnemiesDropWeapons)))
		{
			RemoveAllWeapons();
		}
		else
		{
			DropWeapon();
		}
	}

	/// <summary>
	/// Starts a flip past the opponent. It sets the landing point, a constant horizontal speed over
	/// TimeToFlip and the animation, and registers this unit as the main character's flipper.
	/// </summary>
	public virtual void Flip(Unit opponent, FlipState flipState)
	{
		this.OrientTo(opponent);
		this.ResetHitTimers();
		this.FlipOpponent = opponent;
		// A flip that starts right after the previous one first snaps to the previous FlipPoint
		// and resets to idle.
		if (this.CurrentState == Unit.UnitState.Idle && this.PrevState == Unit.UnitState.Flip)
		{
			this.SetAnimation(Unit.MainAnimationState.Idle, 0, true);
			base.transform.position = this.FlipPoint;
		}
		this.IsFlipTargetCrossed = false;
		this.CurrentFlipState = flipState;
		MainCharacter mainCharacter = opponent as MainCharacter;
		if (mainCharacter != null)
		{
			mainCharacter.CurrentFlipper = this;
		}
		if (flipState == FlipState.Top && this.FlipJumpHeight > 0f)
		{
			// a = 8h / T² and v0 = sqrt(2ha) = 4h / T, so the jump peaks at height h after T / 2.
			// For h = 1 and T = 0.5: a = 32, v0 = 8, peak at 0.25 s.
			this._flipJumpAcceleration = 8f * this.FlipJumpHeight / (this.TimeToFlip * this.TimeToFlip);
			this.FlipJumpVerticalSpeed = Mathf.Sqrt(2f * this.FlipJumpHeight * this._flipJumpAcceleration);
		}
		this.StartFlipSide = GetOrientationTo(opponent);
		// The landing point is FlipDistance past the current x toward the opponent, at the
		// opponent's y and z.
		this.FlipPoint = new Vector3(this.Pos.x + ((this.StartFlipSide == Side.Left) ? (-this.FlipDistance) : this.FlipDistance), opponent.Pos.y, opponent.Pos.z);
		this.ActionTimer = this.TimeToFlip;
		// For example, 3 units over 0.6 s gives 5 units per second.
		this.FlipVelocity = new Vector3(((this.StartFlipSide == Side.Left) ? (-this.FlipDistance) : this.FlipDistance) / this.TimeToFlip, 0f, 0f);
		this.CurrentState = Unit.UnitState.Flip;
		switch (this.CurrentFlipState)
		{
			case Unit.FlipState.Top:
			{
                int type = UnityEngine.Random.Range(0, 1000) % 2 == 0 ? (int)Unit.FlipType.flip_jump_01 : (int)Unit.FlipType.flip_jump_02;
                this.SetAnimation(Unit.MainAnimationState.Flip, type, true);
				break;
			}

			case Unit.FlipState.Bottom:			{
				SetAnimation(Unit.MainAnimationState.Flip, 0, true);
				break;
			}

			// Middle flips use the walk animation.
			default:			{
                this.SetAnimation(Unit.MainAnimationState.Walk, 0, true);
				break;
			}
		}
	}

	protected virtual void DecreaseHealth(int damage)
	{
		Health -= damage;
	}

	/// <summary>
	/// Returns true for an unblocked hit or a kill, and false for a block or for a unit in the
	/// middle of a flip, which cannot be hurt.
	/// </summary>
	public virtual bool Hurt(Unit damageDealer, int damage, Projectile projectile = null)
	{
		if (this.CurrentState == Unit.UnitState.Flip)
		{
			return false;
		}
		Opponent = null;
		LastHurtedProjectile = projectile;
		// A melee hit from the unit armed by BlockNextHit is blocked, and the block effect plays
		// on the attacker.
		if (projectile == null && damageDealer != null && damageDealer == this.OpponentForBlock)
		{
			this.Block(damageDealer);
			damageDealer.OnFxEvent(FxEventMapProfile.FxEvent.Block, true);
		}
		else
		{
			this.OnHitFx(damageDealer, projectile);
		}
		this.SlideOnHurt(damageDealer);
		// Blocked hits do not reduce Health, but the target still slides back.
		if (this.CurrentState != Unit.UnitState.Block)
		{
			this.DecreaseHealth(damage);
		}
		// A prepared block covers only one hit.
		this.OpponentForBlock = null;
		if (this.Health <= 0)
		{
			this.Kill(damageDealer, projectile);
			this.OnKilledFx();
			return true;
		}
		bool notBlocked = (this.CurrentState != Unit.UnitState.Block);
		if (notBlocked)
		{
			// The hurt height comes from the reaction map for the dealer's last hit, or is random
			// without a dealer.
			int hurtType = (int)((damageDealer != null) ? this.GetHurtType(damageDealer.LastHitType) : (Unit.HurtType)(UnityEngine.Random.Range(0, 1000) % Enum.GetValues(typeof(Unit.HurtType)).Length));
			this.SetAnimation(Unit.MainAnimationState.Hurt, hurtType, true);
			this.OnHurtAnimtion((Unit.HurtType)hurtType);
		}
		if (Global.Instance.Character == this)
		{
			SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Damage, 0);
		}
		return notBlocked;
	}

	private void OnKilledFx()
	{
        this.OnFxEvent(FxEventMapProfile.FxEvent.Killed, true);
	}

	/// <summary>
	/// The hit effect plays on the damage dealer's fx map, and only for melee hits.
	/// </summary>
	private void OnHitFx(Unit damageDealer, Projectile projectile = null)
	{
		if (projectile == null)
		{
			damageDealer.OnFxEvent(FxEventMapProfile.FxEvent.CommonHit, true);
		}
	}

	/// <summary>
	/// Sends a state and type to the Animator after the weapon's exchange, shows the matching hit
	/// trail, restarts the event timer and sets weapon visibility.
	/// </summary>
	public virtual void SetAnimation(MainAnimationState mainState, int type = 0, bool instantUpdate = false)
	{
		if (this.LockAnimationChange || this.UnitAnimator == null)
		{
			return;
		}
		// Hurt is always reissued, so repeated hurts restart the animation.
		instantUpdate |= (mainState == MainAnimationState.Hurt);
		if (!instantUpdate && this.CurAnimationState == mainState && this.CurStateType == type)
		{
			return;
		}
		this.CurAnimationState = mainState;
		this.CurStateType = type;
		int animatorState = (int)mainState;
		int requestedState = animatorState;
		if (this.CurrentWeapon != null)
		{
			int exchangedMainState = animatorState;
			int exchangedStateType = type;
			// The exchange is repeated up to ten times until it gives a pair different from the
			// last exchanged one. Otherwise the tenth result is kept.
			for (int i = 0; i < 10; i++)
			{
				exchangedMainState = animatorState;
				exchangedStateType = type;
				this.CurrentWeapon.GetAnimationExchange(ref exchangedMainState, ref exchangedStateType);
				if (exchangedMainState != this._lastExchangedMainState || exchangedStateType != this._lastExchangedStateType)
				{
					break;
				}
			}
			animatorState = exchangedMainState;
			type = exchangedStateType;
			// Idle results are not remembered, so idles do not affect repeat avoidance.
			if (mainState != Unit.MainAnimationState.Idle)
			{
				this._lastExchangedMainState = animatorState;
				this._lastExchangedStateType = type;
			}
		}
		// requestedState holds the unexchanged main state, so the trail lookup uses the requested state, not
		// the weapon's replacement.
		GameObject hitTrailPrefab = this.GetHitTrailPrefab(requestedState, type);
		this.ShowTrail(hitTrailPrefab);
		// The flag counts as piercing when there is no trail or the trail is not tagged
		// CuttingTrail. RandomHitAnimation uses it to pick sounds.
		this._isLastHitPiercing = (hitTrailPrefab == null || hitTrailPrefab.tag != "CuttingTrail");
		this.ExchangedAnimationState = animatorState;
		// The public value adds the exchanger's offset, but the Animator receives the type without
		// it.
		this.ExchangedAnimationType = type + ((this.CurrentWeapon == null) ? 0 : this.CurrentWeapon.Exchanger.AnimationTypeAdd);
		this.UnitAnimator.SetInteger(this.MainAnimationStateNameHash, animatorState);
		this.UnitAnimator.SetInteger(this.StateTypeNameHash, type);
		this.UnitAnimator.SetTrigger(this.TriggerNameHash);
		// Type 6 with Death is death_top_roll.
		if (mainState == Unit.MainAnimationState.Death && type == 6)
		{
			SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Damage, 1);
		}
		// The event timer follows the flip while it runs, the projectile throw event for ranged
		// hits, and otherwise the requested state. Requesting Idle here also sets the Idle unit
		// state.
		if (this.CurrentState == Unit.UnitState.Flip && this.ActionTimer > 0f)
		{
			this.EventTimer.StartTimer(Unit.MainAnimationState.Flip);
		}
		else if (this.CurrentWeapon != null && mainState == Unit.MainAnimationState.Hit && this.CurrentWeapon.IsShotsProjectiles)
		{
			this.EventTimer.StartTimer(this.CurrentWeapon.Profile.Projectile.ThrowEvent);
		}
		else
		{
			if (mainState == Unit.MainAnimationState.Idle)
			{
				this.CurrentState = Unit.UnitState.Idle;
			}
			this.EventTimer.StartTimer(mainState);
		}
		if (this.CurrentWeapon != null)
		{
			// The weapon is hidden during flip and hurt animations and shown for all others.
			if (mainState == Unit.MainAnimationState.Flip || mainState == Unit.MainAnimationState.Hurt)
			{
				CurrentWeapon.SetVisible(false);
			}
			else
			{
				CurrentWeapon.SetVisible(true);
			}
		}
	}

	/// <summary>
	/// Trails exist only for state 1 (Hit). One is chosen evenly from the matching entry's list.
	/// </summary>
	private GameObject GetHitTrailPrefab(int state, int type)
	{
		if (state != 1)
		{
			return null;
		}
		TrailProfile.TrailInfo trailInfo = this.GetTrailInfo(type);
		if (trailInfo == null || trailInfo.Trails.Count == 0)
		{
			return null;
		}
		int count = trailInfo.Trails.Count;
		int index = UnityEngine.Random.Range(0, 100 * count) % count;
		return trailInfo.Trails[index];
	}

	/// <summary>
	/// Walks through every trail entry. An entry counts if it lists this weapon, or is generic (no
	/// weapon types) while no buff-bound entry has been chosen. After a buff-bound pick, later
	/// entries must need the same buff. The entry must list a hit type whose value % 100 equals
	/// type, and its buff, if any, must be active. Later matches replace earlier ones, and a
	/// weapon-specific buff match ends the scan.
	/// </summary>
	private TrailProfile.TrailInfo GetTrailInfo(int type)
	{
		TrailProfile trailMap = this.TrailMap;
		if (trailMap == null)
		{
			this._lastTrailInfo = null;
			return null;
		}
		WeaponProfile weaponProfile = (this.CurrentWeapon == null) ? null : this.CurrentWeapon.Profile;
		TrailProfile.TrailInfo trailInfo = null;
		foreach (TrailProfile.TrailInfo newTrail in trailMap.Trails)
		{
			// matchesWeapon is true when the entry is for this exact weapon, or when both the unit is
			// unarmed and the entry lists no weapons.
			bool matchesWeapon = (weaponProfile == null && newTrail.WeaponTypes.Count == 0) || newTrail.WeaponTypes.Contains(weaponProfile);
			if (matchesWeapon || ((trailInfo == null || trailInfo.RequiredBuff == null) && newTrail.WeaponTypes.Count == 0))
			{
				if (trailInfo == null || trailInfo.RequiredBuff == null || trailInfo.RequiredBuff == newTrail.RequiredBuff)
				{
					if (newTrail.HitTypes.Any(t => (int)t % 100 == type))
					{
						if (newTrail.RequiredBuff == null || AbstractBuff.AllBuffs.Any(b => b.BaseProfile == newTrail.RequiredBuff))
						{
							trailInfo = newTrail;
							if (newTrail.RequiredBuff != null && matchesWeapon)
							{
								break;
							}
						}
					}
				}
			}
		}
		this._lastTrailInfo = trailInfo;
		return trailInfo;
	}

	/// <summary>
	/// ActionTimer counts down every frame. The switch then ends flips, stuns, post-actions and
	/// timed-out blocks.
	/// </summary>
	protected virtual void UpdateState()
	{
		if (this.ActionTimer > 0f)
		{
			this.ActionTimer -= this.DeltaTime;
		}
		switch (this.CurrentState)
		{
			case Unit.UnitState.Flip:			{
				// During the blend, the timer decrease is undone, so the flip's duration starts
				// after the blend.
				if (this.FlipBlendTimer > 0f)
				{
					this.ActionTimer += this.DeltaTime;
					this.FlipBlendTimer -= this.DeltaTime;
				}
				// When the flip ends, the unit goes idle, waits in PostAction and turns back
				// toward the unit it flipped past.
				if (this.ActionTimer <= 0f)
				{
					this.SetAnimation(Unit.MainAnimationState.Idle, 0, false);
					this.CurrentState = Unit.UnitState.PostAction;
					this.PostActionTimer = this.PostActionWaitDuration;
					this.OrientTo(this.FlipOpponent);
				}
				break;
			}

			case Unit.UnitState.Stun:			{
				if (this.ActionTimer <= 0f)
				{
					this.CurrentState = Unit.UnitState.WalkToCharacter;
				}
				break;
			}

			case Unit.UnitState.PostAction:			{
				this.PostActionTimer -= this.DeltaTime;
				if (this.PostActionTimer <= 0f)
				{
					this.CurrentState = Unit.UnitState.Idle;
					this.ResetAnimator();
				}
				// After a flip, a mutual opponent link with the flipped unit is broken on both
				// sides.
				if (this.PrevState == Unit.UnitState.Flip)
				{
					if (this.FlipOpponent != null && this.FlipOpponent.Opponent == this)
					{
						this.FlipOpponent.ResetOpponent();
						this.Opponent = null;
					}
					this.FlipOpponent = null;
				}
				break;
			}

			// Blocks end here only when a timed mode's timer has expired.
			case Unit.UnitState.Block:			{
				if (TimedMode.Instance != null && TimedMode.Instance.IsTimerExpired)
				{
					this.CurrentState = Unit.UnitState.Idle;
					this.ResetAnimator();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Only values 2 and 4 count as upper hits.
	/// </summary>
	public static bool IsUpperHit(HitType hitType)
	{
		switch (hitType)
		{
			case Unit.HitType.pose01_hit_top_02:			case Unit.HitType.pose01_hit_top_03:			{
				return true;
			}
		}
		return false;
	}

	protected virtual void ApplyState()
	{
		switch (this.CurrentState)
		{
			// The crossing is marked once, when the unit's facing no longer points toward the flip
			// opponent.
			case Unit.UnitState.Flip:			{
				if (this.FlipOpponent != null && !this.IsFlipTargetCrossed && Orientation != GetOrientationTo(this.FlipOpponent))
				{
					this.IsFlipTargetCrossed = true;
				}
				break;
			}

			// SetAnimation skips repeated pairs, so setting these animations every frame does not
			// restart them.
			case Unit.UnitState.StepBack:			{
				SetAnimation(Unit.MainAnimationState.StepBack, 0, false);
				break;
			}

			case Unit.UnitState.WalkToCharacter:			{
				SetWalkAnimation();
				break;
			}

			case Unit.UnitState.Stun:			case Unit.UnitState.Disappear:			{
				this.SetAnimation(Unit.MainAnimationState.Idle, 0, false);
				break;
			}

			case Unit.UnitState.Idle:			{
				if (this.CurAnimationState != Unit.MainAnimationState.Idle)
				{
					this.SetAnimation(Unit.MainAnimationState.Idle, 0, false);
				}
				break;
			}
		}
	}

	public virtual void Stun()
	{
	}

	/// <summary>
	/// A timer at or below zero means no slide, and -1 is used for "no slide". When the timer runs
	/// out, Opponent is cleared, which also zeroes the slide velocity.
	/// </summary>
	private void UpdateAttackSlide()
	{
		if (this.AttackSlideTimer <= 0f)
		{
			return;
		}
		this.AttackSlideTimer -= this.DeltaTime;
		if (this.AttackSlideTimer <= 0f)
		{
			this.Opponent = null;
		}
	}

	/// <summary>
	/// The timer keeps falling until it drops below zero, then stops. UpdateVelocity applies the
	/// slide only while it is above zero.
	/// </summary>
	private void UpdateHurtSlide()
	{
		if (this.HurtSlideTimer < 0f)
		{
			return;
		}
		float deltaTime = this.DeltaTime;
		this.HurtSlideTimer -= deltaTime;
	}

	/// <summary>
	/// Returns false when the opponent is already in contact: the hit is then resolved at once with
	/// no slide. The gap is measured between collider edges, or between centres when the opponent
	/// is flipping. For example, at x = 0 and 3 with radii 0.5 the gap is 2, and over 0.2 s the
	/// velocity is 10.
	/// </summary>
	public virtual bool SlideAndAttack(ISceneObject opponent, bool doSlide = true, float? customSlideDistance = null)
	{
		this.CurrentState = Unit.UnitState.Atack;
		this.AttackSlideTimer = (doSlide) ? this.AttackSlideDuration : -1f;
		float slideDuration = ((opponent != null) ? this.AttackSlideDuration : this.MissSlideDuration);
		slideDuration = Mathf.Max(slideDuration, 1E-05f);
		float slideDistance = 0f;
		this.AttackSlideVelocity = default(Vector3);
		if (opponent != null)
		{
			float distanceToOpponent = Mathf.Abs(Pos.x - opponent.Pos.x);
			Unit unit = opponent as Unit;
			if (unit == null || unit.CurrentState != Unit.UnitState.Flip)
			{
				distanceToOpponent -= ColliderRadius + opponent.ColliderRadius;
			}
			if (distanceToOpponent <= 0f)
			{
				Hit(opponent);
				OnHitEvent();
				Opponent = null;
				return false;
			}
			slideDistance = ((Pos.x - opponent.Pos.x > 0f) ? (-distanceToOpponent) : distanceToOpponent);
		}
		else
		{
			slideDistance = ((this.Orientation == Side.Left) ? (-this.MissSlideDistance) : this.MissSlideDistance);
		}
		// The slide velocity is set after this call, so any zeroing done by TeleportToOpponent
		// inside it is overwritten.
		this.RandomHitAnimation();
		if (customSlideDistance.HasValue)
		{
			// The custom distance keeps the direction but replaces the size.
			slideDistance = Mathf.Sign(slideDistance) * customSlideDistance.Value;
		}
		this.AttackSlideVelocity = ((!doSlide) ? default(Vector3) : new Vector3(slideDistance / slideDuration, 0f, 0f));
		return true;
	}

	/// <summary>
	/// Slides to stopDistance short of the target over AttackSlideDuration. At x = 0 with the
	/// target at 5 and stop 1, MoveTowards gives 4, a slide of 4. If already closer than
	/// stopDistance it returns early unless allowSlideBack is set, in which case the computed slide
	/// is zero.
	/// </summary>
	public virtual void Slide(ISceneObject target, float stopDistance, bool allowSlideBack = false)
	{
		if (target == null || target.IsDestroyed)
		{
			return;
		}
		float pos_x = this.Pos.x;
		float target_x = target.Pos.x;
		if (!allowSlideBack && Mathf.Abs(target_x - pos_x) < stopDistance)
		{
			return;
		}
		this.CurrentState = UnitState.Atack;
		this.AttackSlideTimer = this.AttackSlideDuration;
		float slideDuration = Mathf.Max(this.AttackSlideDuration, 1E-05f);
		float slideDistance = Mathf.MoveTowards(target_x, pos_x, stopDistance) - pos_x;
		this.AttackSlideVelocity = new Vector3(slideDistance / slideDuration, 0f, 0f);
	}

	/// <summary>
	/// Pushes this unit away from the dealer, on the side the dealer sees it, by HurtSlideDistance
	/// over HurtSlideDuration.
	/// </summary>
	public void SlideOnHurt(Unit opponent)
	{
		if (opponent == null || opponent.IsDestroyed || IsDestroyed)
		{
			return;
		}
		this.HurtSlideTimer = this.HurtSlideDuration;
		Side orientationTo = opponent.GetOrientationTo(this);
		float slideDistance = (orientationTo == Side.Left) ? (-this.HurtSlideDistance) : this.HurtSlideDistance;
		this.HurtSlideVelocity = new Vector3(slideDistance / this.HurtSlideTimer, 0f, 0f);
	}

	public virtual void OnAnimationDoneEvent()
	{
		this.OnAnimationCompleteEvent();
	}

	/// <summary>
	/// After the hit is applied, the slide and the event timer are stopped so a hit fires once.
	/// </summary>
	public virtual void OnAnimationHitEvent()
	{
		this.OnHitEvent();
		this.ResetHitTimers();
	}

	public virtual void ResetHitTimers()
	{
		this.AttackSlideTimer = -1f;
		this.EventTimer.ResetTimer();
	}

	/// <summary>
	/// The Animator speed is written only when it differs from TimeFactor by more than 1e-4. While
	/// the game is paused, Update skips this, so SetPause's zero speed holds.
	/// </summary>
	private void UpdateAnimationTimeFactor()
	{
		if (Mathf.Abs(this.UnitAnimator.speed - this.TimeFactor) <= 1E-4f)
		{
			return;
		}
		this.UnitAnimator.speed = this.TimeFactor;
	}

	/// <summary>
	/// True when the two offsets have opposite signs or one is zero. Self at 0 with objects at -2
	/// and 3 gives -6, which is true.
	/// </summary>
	public bool IsBetweenOf(ISceneObject obj1, ISceneObject obj2)
	{
		float pos_x = this.Pos.x;
		float offset1 = obj1.Pos.x - pos_x;
		float offset2 = obj2.Pos.x - pos_x;
		return offset1 * offset2 <= 0f;
	}

	public virtual void Attack(ISceneObject opponent, bool doSlide = true)
	{
		this.Opponent = opponent;
		this.SlideAndAttack(opponent, doSlide, null);
	}

	public virtual void BlockNextHit(Unit opponent)
	{
		this.OpponentForBlock = opponent;
	}

	/// <summary>
	/// The attach point is chosen in this order: one listing this weapon's profile, then a Default
	/// point, then a generic point. For hands, a melee weapon is stowed on the back when the new
	/// weapon shoots projectiles, and otherwise destroyed. For the spine, the old back weapon is
	/// destroyed. The weapon is then reparented with its local transform reset.
	/// </summary>
	public virtual bool AggregateWeapon(Weapon weapon, bool putInHands = false)
	{
		if (this.WeaponAttachPoints == null)
		{
			this.FindWeaponAttachPoints();
		}
		if (this.WeaponAttachPoints == null)
		{
			Debug.LogError("WeaponAttachPoints == null");
			return false;
		}

		WeaponAttachPoint.PointTypeEnum attachType = (putInHands) ? WeaponAttachPoint.PointTypeEnum.Hand : WeaponAttachPoint.PointTypeEnum.Spine;
		IEnumerable<WeaponAttachPoint> attachPoints = from x in this.WeaponAttachPoints
													  where x.PointType == attachType
													  select x;
		if (!attachPoints.Any())
		{
			Debug.LogError("!attachPoints.Any()");
			return false;
		}
		WeaponAttachPoint attachPoint = attachPoints.FirstOrDefault((WeaponAttachPoint x) => x.WeaponTypes.Contains(weapon.Profile)) ?? (attachPoints.FirstOrDefault((WeaponAttachPoint x) => x.Default) ?? attachPoints.FirstOrDefault((WeaponAttachPoint x) => !x.WeaponTypes.Any<WeaponProfile>()));
		if (attachPoint == null)
		{
			Debug.LogError("attachPoint == null");
			return false;
		}
		if (putInHands)
		{
			if (this.CurrentWeapon != null)
			{
				if (!CurrentWeapon.IsShotsProjectiles && weapon.IsShotsProjectiles)
				{
					MoveCurrentWeaponToBack();
				}
				else
				{
					CurrentWeapon.CallDestroy();
				}
			}
			this.CurrentWeapon = weapon;
		}
		else
		{
			if (BackWeapon != null)
			{
				Destroy(BackWeapon.gameObject);
			}
			this.BackWeapon = weapon;
		}
		weapon.transform.parent = attachPoint.transform;
		weapon.transform.localScale = new Vector3(1f, 1f, 1f);
		weapon.transform.localPosition = default(Vector3);
		weapon.transform.localRotation = Quaternion.identity;
		return true;
	}

	/// <summary>
	/// A back weapon already in place is destroyed. With no fitting spine point, the hand weapon is
	/// destroyed instead. Clearing CurrentWeapon reissues the animation unarmed.
	/// </summary>
	public virtual void MoveCurrentWeaponToBack()
	{
		if (CurrentWeapon == null)
		{
			return;
		}
		if (this.BackWeapon != null)
		{
			this.BackWeapon.CallDestroy();
		}
		IEnumerable<WeaponAttachPoint> attachPoints = from x in this.WeaponAttachPoints
													  where x.PointType == WeaponAttachPoint.PointTypeEnum.Spine
													  select x;
		WeaponAttachPoint attachPoint = attachPoints.FirstOrDefault((WeaponAttachPoint x) => x.WeaponTypes.Contains(CurrentWeapon.Profile)) ?? (attachPoints.FirstOrDefault((WeaponAttachPoint x) => x.Default) ?? attachPoints.FirstOrDefault((WeaponAttachPoint x) => !x.WeaponTypes.Any<WeaponProfile>()));
		if (attachPoint == null)
		{
			this.CurrentWeapon.CallDestroy();
			this.CurrentWeapon = null;
			return;
		}
		this.CurrentWeapon.transform.parent = attachPoint.transform;
		this.CurrentWeapon.transform.localScale = new Vector3(1f, 1f, 1f);
		this.CurrentWeapon.transform.localPosition = Vector3.zero;
		this.CurrentWeapon.transform.localRotation = Quaternion.identity;
		Weapon currentWeapon = this.CurrentWeapon;
		this.CurrentWeapon = null;
		this.BackWeapon = currentWeapon;
	}

	/// <summary>
	/// The reverse of MoveCurrentWeaponToBack: any hand weapon is destroyed, and with no fitting
	/// hand point the back weapon is destroyed.
	/// </summary>
	public virtual void MoveBackWeaponToCurrent()
	{
		if (this.BackWeapon == null)
		{
			return;
		}
		if (this.CurrentWeapon != null)
		{
			this.CurrentWeapon.CallDestroy();
		}
		IEnumerable<WeaponAttachPoint> attachPoints = from x in this.WeaponAttachPoints
													  where x.PointType == WeaponAttachPoint.PointTypeEnum.Hand
													  select x;
		WeaponAttachPoint attachPoint = attachPoints.FirstOrDefault((WeaponAttachPoint x) => x.WeaponTypes.Contains(this.BackWeapon.Profile)) ?? (attachPoints.FirstOrDefault((WeaponAttachPoint x) => x.Default) ?? attachPoints.FirstOrDefault((WeaponAttachPoint x) => !x.WeaponTypes.Any<WeaponProfile>()));
		if (attachPoint == null)
		{
			this.BackWeapon.CallDestroy();
			this.BackWeapon = null;
			return;
		}
		this.BackWeapon.transform.parent = attachPoint.transform;
		this.BackWeapon.transform.localScale = new Vector3(1f, 1f, 1f);
		this.BackWeapon.transform.localPosition = Vector3.zero;
		this.BackWeapon.transform.localRotation = Quaternion.identity;
		this.CurrentWeapon = this.BackWeapon;
		this.BackWeapon = null;
	}

	/// <summary>
	/// This is the gap between collider edges, negative when they overlap. At x = 0 and 1.5 with
	/// radii 0.5 each it is 0.5.
	/// </summary>
	public float DistanceBetweenColliders(ISceneObject sceneObject)
	{
		if (sceneObject == null || this == null)
		{
			return 0f;
		}
		return Mathf.Abs(Pos.x - sceneObject.Pos.x) - ColliderRadius - sceneObject.ColliderRadius;
	}

	/// <summary>
	/// Left maps to the Side with value 1, and any other side to value 0.
	/// </summary>
	public static UnitBase.Side InvertSide(Side side)
	{
		int sideValue;
		if (side == Side.Left)
		{
			sideValue = 1;
		}
		else
		{
			sideValue = 0;
		}
		return (Side)sideValue;
	}

	protected void FindWeaponAttachPoints()
	{
		// Inactive children are included, so hidden attach points are still found.
		this.WeaponAttachPoints = base.GetComponentsInChildren<WeaponAttachPoint>(true);
	}

	public virtual void RemoveAllWeapons()
	{
		if (this.BackWeapon != null)
		{
			this.BackWeapon.CallDestroy();
			this.BackWeapon = null;
		}
		if (this.CurrentWeapon != null)
		{
			this.CurrentWeapon.CallDestroy();
			this.CurrentWeapon = null;
		}
	}

	/// <summary>
	/// A null weapon drops both slots. Otherwise only the slot holding that weapon is dropped. With
	/// destroy set, a dropped weapon is also destroyed.
	/// </summary>
	public virtual void DropWeapon(Weapon weapon = null, bool destroy = false)
	{
		if (this.CurrentWeapon != null && (weapon == null || this.CurrentWeapon == weapon))
		{
			Weapon currentWeapon = this.CurrentWeapon;
			this.CurrentWeapon.Drop();
			if (destroy && currentWeapon != null)
			{
				currentWeapon.CallDestroy();
			}
			this.CurrentWeapon = null;
		}
		if (this.BackWeapon != null && (weapon == null || this.BackWeapon == weapon))
		{
			Weapon backWeapon = this.BackWeapon;
			this.BackWeapon.Drop();
			if (destroy && backWeapon != null)
			{
				backWeapon.CallDestroy();
			}
			this.BackWeapon = null;
		}
	}

	/// <summary>
	/// Returns true when the unit moved or snapped. Dead units and velocities within 1e-3 do not
	/// move.
	/// </summary>
	public virtual bool UpdatePosition()
	{
		_pos = this.Pos;
		if (this.CurrentState == Unit.UnitState.Death)
		{
			return false;
		}
		Vector3 velocity = this.Velocity;
		if (Mathf.Abs(velocity.x) <= 1E-3f)
		{
			return false;
		}
		float ownDeltaTime = this.DeltaTime;
		if (this.Opponent != null && !this.Opponent.IsDestroyed)
		{
			Unit unit = this.Opponent as Unit;
			// When neither unit is flipping, both positions are predicted one frame ahead. If the
			// units touch within 0.1, would touch, or would swap sides, this unit snaps to the
			// opponent's predicted x minus or plus the radii sum, stops its slides, and resolves
			// the hit.
			if (unit == null || (unit.CurrentState != Unit.UnitState.Flip && this.CurrentState != Unit.UnitState.Flip))
			{
				float pos_x = this.Opponent.Pos.x;
				float ownPos_x = this.Pos.x;
				Vector3 opponentVelocity = this.Opponent.Velocity;
				float gap = pos_x - ownPos_x;
				float deltaTime = this.Opponent.DeltaTime;
				float radiiSum = this.ColliderRadius + this.Opponent.ColliderRadius;
				float colliderDistance = this.DistanceBetweenColliders(this.Opponent);
				float predictedOpponentX = pos_x + deltaTime * opponentVelocity.x;
				float predictedOwnX = ownPos_x + velocity.x * ownDeltaTime;
				float predictedGap = predictedOpponentX - predictedOwnX;
				float predictedColliderDistance = Mathf.Abs(predictedGap) - radiiSum;
				// gap * predictedGap <= 0 means the current gap and the predicted gap have opposite signs
				// or one is zero, so the units would swap sides.
				if (colliderDistance <= 0.1f || predictedColliderDistance <= 0.1f || gap * predictedGap <= 0f)
				{
					this.AttackSlideTimer = 0f;
					this.HurtSlideTimer = 0f;
					// For example, at x = 0 moving +10 with dt 0.02 toward a still opponent at
					// 1.2, with radii sum 1: the predicted gap is 1.0, the collider distance 0, so
					// the unit snaps to 0.2.
					float snapX = predictedOpponentX;
					snapX += ((velocity.x < 0f) ? radiiSum : (-radiiSum));
					base.transform.position = new Vector3(snapX, base.transform.position.y, base.transform.position.z);
					this.AttackSlideVelocity = Vector3.zero;
					this.OnHitEvent();
					return true;
				}
			}
		}
		base.transform.position += velocity * ownDeltaTime;
		return true;
	}

	protected void SnapCollidersIfIntersect(ISceneObject sceneObject)
	{
		float distance = this.DistanceBetweenColliders(sceneObject);
		if (distance >= 0f)
		{
			return;
		}
		this.SnapColliders(sceneObject);
	}

	/// <summary>
	/// The side comes from this unit's facing. Facing Left places it radiiSum to the right of the
	/// object.
	/// </summary>
	protected void SnapColliders(ISceneObject sceneObject)
	{
		float pos_x = this.Pos.x;
		float radiiSum = this.ColliderRadius + sceneObject.ColliderRadius;
		pos_x = sceneObject.Pos.x + ((this.Orientation == Side.Left) ? radiiSum : (-radiiSum));
		base.transform.position = new Vector3(pos_x, base.transform.position.y, base.transform.position.z);
	}

	public void SetPause(bool pause)
	{
		if (this.UnitAnimator == null)
		{
			return;
		}
		// Unpausing restores TimeFactor, not 1.
		this.UnitAnimator.speed = (pause ? 0f : this.TimeFactor);
	}

	public virtual void SetEnemyHitHints(EnemyHitHint enemyHitHint)
	{
	}

	public virtual void DestroyEnemyHitHints()
	{
	}

	/// <summary>
	/// Returns null without an fx map. For the main character, the last trail's FxExchanges may
	/// replace the event with another one.
	/// </summary>
	public List<FxController.ParticleSystemContainer> OnFxEvent(FxEventMapProfile.FxEvent fxEvent, bool allowEventExchange = true)
	{
		if (this.FxEventMap == null)
		{
			return null;
		}
		if (allowEventExchange && this is MainCharacter && this._lastTrailInfo != null)
		{
			TrailProfile.HitEffectExchange hitEffectExchange = this._lastTrailInfo.FxExchanges.Find((TrailProfile.HitEffectExchange e) => e.NormalEvent == fxEvent);
			if (hitEffectExchange != null)
			{
				fxEvent = hitEffectExchange.ExchangedEvent;
			}
		}
		return this.FxEventMap.OnEvent(fxEvent);
	}

	/// <summary>
	/// The pick is roll % count: with three hurts listed, a roll of 734 gives 734 % 3 = 2, the
	/// third entry. Hit types missing from the map fall back to an even random HurtType.
	/// </summary>
	protected Unit.HurtType GetHurtType(Unit.HitType hitType)
	{
		int roll = UnityEngine.Random.Range(0, 1000);
		bool noReactionConfig = this.HitReactionMap == null || !this.HitReactionMap.ReactionMap.ContainsKey(hitType);
		if (noReactionConfig)
		{
			int length = Enum.GetValues(typeof(Unit.HurtType)).Length;
			return (Unit.HurtType)(roll % length);
		}
		HitReactionMapProfile.HitActionConfig hitActionConfig = this.HitReactionMap.ReactionMap[hitType];
		return hitActionConfig.Hurts[roll % hitActionConfig.Hurts.Count];
	}

	/// <summary>
	/// Same selection as GetHurtType, over block poses.
	/// </summary>
	protected Unit.BlockType GetBlockType(Unit.HitType hitType)
	{
		int roll = UnityEngine.Random.Range(0, 1000);
		bool noReactionConfig = this.HitReactionMap == null || !this.HitReactionMap.ReactionMap.ContainsKey(hitType);
		if (noReactionConfig)
		{
			int length = Enum.GetValues(typeof(Unit.BlockType)).Length;
			return (Unit.BlockType)(roll % length);
		}
		HitReactionMapProfile.HitActionConfig hitActionConfig = this.HitReactionMap.ReactionMap[hitType];
		return hitActionConfig.Blocks[roll % hitActionConfig.Blocks.Count];
	}

	/// <summary>
	/// The main character rerolls death_bottom_fly unless it is the only option. After 1000 failed
	/// tries an error is logged and death_middle is returned.
	/// </summary>
	protected Unit.DeathType GetDeathType(Unit.HitType hitType)
	{
		bool noReactionConfig = this.HitReactionMap == null || !this.HitReactionMap.ReactionMap.ContainsKey(hitType);
		int attempts = 0;
		if (noReactionConfig)
		{
			int length = Enum.GetValues(typeof(Unit.DeathType)).Length;
			do
			{
				Unit.DeathType result = (Unit.DeathType)UnityEngine.Random.Range(0, length);
				if (!(this is MainCharacter) || result != Unit.DeathType.death_bottom_fly || length <= 1)
				{
					return result;
				}
				attempts++;
			}
			while (attempts < 1000);
		}
		else
		{
			do
			{
				HitReactionMapProfile.HitActionConfig hitActionConfig = this.HitReactionMap.ReactionMap[hitType];
				Unit.DeathType deathType = hitActionConfig.Deaths[UnityEngine.Random.Range(0, hitActionConfig.Deaths.Count) ];
				if (!(this is MainCharacter) || deathType != Unit.DeathType.death_bottom_fly || hitActionConfig.Deaths.Count <= 1)
				{
					return deathType;
				}
				attempts++;
			}
			while (attempts < 1000);
		}
		Debug.LogError("GetDeathType error");
		return Unit.DeathType.death_middle;
	}

	public virtual void ApplySpawnEvent(SpawnEvent spawnEvent)
	{
	}

	public void AddHitPoint(HitPointFx hitPoint)
	{
		_hitPointEffects.Add(hitPoint);
	}

	/// <summary>
	/// Plays the hurt effect for the given height. In weapon mode, every particle system in effects
	/// whose name contains BLOOD, in any case, is recoloured to the mode's blood colour.
	/// </summary>
	public void OnHurtAnimtion(Unit.HurtType hurtType)
	{
		List<FxController.ParticleSystemContainer> containers = null;
		switch (hurtType)
		{
			case Unit.HurtType.damage_bottom:			{
				containers = this.OnFxEvent(FxEventMapProfile.FxEvent.HurtBottom, true);
				break;
			}

			case Unit.HurtType.damage_middle:			{
				containers = this.OnFxEvent(FxEventMapProfile.FxEvent.HurtMiddle, true);
				break;
			}

			case Unit.HurtType.damage_top:			{
				containers = this.OnFxEvent(FxEventMapProfile.FxEvent.HurtTop, true);
				break;
			}
		}
		if (containers != null && WeaponMode.Instance != null)
		{
			Color bloodColor = WeaponMode.Instance.Profile.BloodColor;
			foreach (FxController.ParticleSystemContainer particleSystemContainer in containers)
			{
				if (!particleSystemContainer.Effect.name.ToUpper().Contains("BLOOD"))
				{
					continue;
				}
				ParticleSystem[] componentsInChildren = particleSystemContainer.Effect.GetComponentsInChildren<ParticleSystem>(true);
				foreach (ParticleSystem particleSystem in componentsInChildren)
				{
					particleSystem.startColor = bloodColor;
				}
			}
		}
	}

	public void ResetOpponent()
	{
		this.Opponent = null;
	}

	/// <summary>
	/// A killer that is not a Unit passes a null opponent, so Kill uses the boss-mode or random
	/// death type.
	/// </summary>
	public virtual void InstantKill(ISceneObject killer)
	{
		this.Kill(killer as Unit, null);
	}

	public virtual void HideTrail()
	{
		if (_trail != null)
		{
			FxController.Instance.RemoveFx(_trail, true);
			_trail = null;
		}
	}

	/// <summary>
	/// Hides the old trail, then attaches the new one to the weapon geometry point, scaled and
	/// tinted.
	/// </summary>
	private void ShowTrail(GameObject trailPrefab)
	{
		this.HideTrail();
		if (trailPrefab == null || this.FxEventMap == null)
		{
			return;
		}
		Transform transformByType = this.FxEventMap.GetTransformByType(FxEventMapProfile.FxPoint.WeaponGeometry);
		if (transformByType == null)
		{
			return;
		}
		float trailScale = 1f;
		FxExcalateComponent component = Global.Instance.Character.FxExcalate;
		if (component != null)
		{
			// Scale grows with the main character's trail escalation and is capped. Index 2 with
			// an add of 0.25 gives 1.5, limited to MaxExcalationScale.
			trailScale += component.GetExclalationIndex(FxExcalateComponent.ExcalationType.Trail) * this.TrailMap.ExcalationScaleAdd;
			trailScale = Mathf.Min(trailScale, this.TrailMap.MaxExcalationScale);
		}
		FxMap.EffectAndTransformInfo effectInfo = new FxMap.EffectAndTransformInfo
		{
			EffectPrefab = trailPrefab,
			EffectTransform = transformByType,
			InheritRotation = true,
			InheritPosition = true,
			InheritionDuration = 0.1f
		};
		FxController.ParticleSystemContainer particleSystemContainer = this._trail = FxController.Instance.StartEffect(effectInfo, this);
		// An effect without a ParticleSystem is treated as a mesh trail: its rotation is reset, it
		// goes on the Dynamics layer and it gets a 3 s timer.
		bool isMeshTrail = particleSystemContainer.Effect.GetComponentInChildren<ParticleSystem>() == null;
		if (isMeshTrail)
		{
			particleSystemContainer.Effect.transform.localRotation = Quaternion.identity;
			GameObjectUtility.SetRendererLayerRecursive(particleSystemContainer.Effect, LayerMask.NameToLayer("Dynamics"));
			particleSystemContainer.Timer = 3f;
		}
		particleSystemContainer.Effect.transform.localScale = Vector3.one * trailScale;
		if (this.TrailMap != null)
		{
			if (this._trailColorExchanges == null)
			{
				this._trailColorExchanges = this.TrailMap.CollorExchanges.ToDictionary((TrailProfile.ColorExchange ce) => ce.Buff);
			}
			TrailProfile.ColorExchange colorExchange = null;
			// The first running buff that has a colour exchange sets the colours. Otherwise the
			// defaults apply.
			foreach (AbstractBuff abstractBuff in AbstractBuff.ExecutedBuffs)
			{
				if (this._trailColorExchanges.ContainsKey(abstractBuff.BaseProfile))
				{
					colorExchange = this._trailColorExchanges[abstractBuff.BaseProfile];
					break;
				}
			}
			Color tintColor = (colorExchange == null) ? this.TrailMap.DefaultTintColor : colorExchange.TintColor;
			Color coreColor = (colorExchange == null) ? this.TrailMap.DefaultCoreColor : colorExchange.CoreColor;
			Transform tintTransform = particleSystemContainer.Effect.transform.FindChild("tint") ?? particleSystemContainer.Effect.transform;
			Transform coreTransform = particleSystemContainer.Effect.transform.FindChild("core");
			MeshRenderer tintRenderer = (tintTransform == null) ? null : tintTransform.GetComponent<MeshRenderer>();
			MeshRenderer coreRenderer = (coreTransform == null) ? null : coreTransform.GetComponent<MeshRenderer>();
			if (tintRenderer != null)
			{
				// This changes the shared material, so every renderer using it takes the colour.
				tintRenderer.sharedMaterial.SetColor("_StaticColor", tintColor);
			}
			if (coreRenderer != null)
			{
				coreRenderer.sharedMaterial.SetColor("_StaticColor", coreColor);
			}
		}
	}

	public void SetMaterial(Material material)
	{
		GameObjectUtility.SetMaterial(gameObject, material);
	}

	/// <summary>
	/// A Run animation stows the hand weapon on the back.
	/// </summary>
	public void SetWalkAnimation()
	{
		MainAnimationState a = (_runInsteadOfWalk ? MainAnimationState.Run : MainAnimationState.Walk);
		SetAnimation(a);
		if (CurAnimationState == MainAnimationState.Run && CurrentWeapon != null)
		{
			MoveCurrentWeaponToBack();
		}
	}

	public virtual void SetMaterial(UnitMaterialUtility.MaterialType materialType)
	{
	}

	/// <summary>
	/// Finds the nearest active Enemy or Projectile other than this unit by horizontal distance.
	/// Ties keep the earlier one, and it returns null when there are none.
	/// </summary>
	public IInteractiveObject FindFirstNearEnemyObject()
	{
		Enemy thisInteractiveObject = this as Enemy;
		IEnumerable<IInteractiveObject> source = from x in Global.Instance.AllInteractiveObjects
													where (x is Enemy || x is Projectile) && x.IsActive && x != thisInteractiveObject
													select x;
		IInteractiveObject result = null;
		float b = -1f;
		float pos_x = Pos.x;
		foreach (IInteractiveObject interactiveObject in source)
		{
			float distance = Mathf.Abs(interactiveObject.Pos.x - pos_x);
			if (result == null || ((distance >= b && b >= 0f) ? false : true))
			{
				result = interactiveObject;
				b = distance;
			}
		}
		return result;
	}

	/// <summary>
	/// The flag feeds IsVisible, and every child renderer, inactive ones included, is switched.
	/// </summary>
	public void SetVisible(bool visible)
	{
		_isVisible = visible;
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.enabled = visible;
		}
	}

	/// <summary>
	/// Landing ends CrashObjects checks and leaves a blood pool.
	/// </summary>
	private void AnimationFallOnGround()
	{
		_isLyingOnGround = true;
		CreateBloodPool();
	}

	private void AnimationDust()
	{
		if (PlayDustOnDeath)
		{
			FxEventMap.OnEvent(FxEventMapProfile.FxEvent.EnemyFallDust);
			SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Damage, 3);
		}
	}

	/// <summary>
	/// Shared by all units and loaded from Resources at most once.
	/// </summary>
	private static GameObject _bloodPoolPrefab;

	private void CreateBloodPool()
	{
		if (!LeaveBloodPool)
		{
			return;
		}
		if (_bloodPoolPrefab == null)
		{
			_bloodPoolPrefab = Resources.Load<GameObject>("FX/BloodPool");
		}
		if (_bloodPoolPrefab == null)
		{
			Debug.LogError("Blood pool prefab not found");
			return;
		}
		GameObject bloodPool = (GameObject)Instantiate(_bloodPoolPrefab);
		// The pool takes the body's x and z and the unit's own y.
		bloodPool.transform.position = MathUtil.WithY(AssPos, Pos.y);
		BloodPool bp = bloodPool.GetComponent<BloodPool>();
		bp.Init(this);
	}

	Vector3 ISceneObject.Pos
	{
		get { return Pos; }
		set { Pos = value; }
	}

	/// <summary>
	/// The last state and type sent to the Animator after the weapon exchange. The public type
	/// includes the exchanger's offset.
	/// </summary>
	public int ExchangedAnimationState;
	/// <summary>
	/// The last non-idle exchanged pair, used by SetAnimation and RandomHitAnimation to avoid
	/// repeating the same animation.
	/// </summary>
	private int _lastExchangedMainState;

	public int ExchangedAnimationType;
	private int _lastExchangedStateType;

    /// <summary>
    /// Set by each SetAnimation from the chosen trail. It picks between the piercing and cutting
    /// swing sounds.
    /// </summary>
    private bool _isLastHitPiercing = false;
}
