/*
 * Implements a hostile unit with one hit point that walks toward the main character, keeps its
 * place in a line with other enemies on the same side, attacks, throws projectiles, flips over the
 * character and disappears or is destroyed on timers. Each frame, Update runs UpdateState
 * (choosing the state), then ApplyState, then the distance, disappear, destroy and hit-lock
 * timers. The character advances the enemy's scripted Actions through Interact, and Hurt or
 * IterateAction move CurrentActionIdx forward. Enemies share state through Global.Instance
 * (AllInteractiveObjects, ProjectileThrowers, CurrentBoss) and through the static attacking-enemy
 * slot. Profile must be assigned by InitProfile before the members that read it are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class Enemy : Unit, IInteractiveObject
{
	/// <summary>
	/// Shared by all enemies. UpdateState lets an enemy start a melee attack only while this slot
	/// is null, and ResetAttackingEnemy clears it when it points at the calling enemy.
	/// </summary>
	private static Enemy _currentAttackingEnemy;

	/// <summary>
	/// Stays -1 until ApplyState picks a random hit variant for a projectile throw in DefenderMode.
	/// </summary>
	public int ThrowProjectileType = -1;

	private MainCharacter _character;

	/// <summary>
	/// Scripted steps built from the profile by InitProfile and consumed in order through
	/// CurrentActionIdx.
	/// </summary>
	public List<IEnemyAction> Actions;

	public EnemyProfile Profile;

	private float _distanceToCharacter;

	/// <summary>
	/// The nearest enemy behind this one on the same side of the character, whose NextEnemy is this
	/// enemy; ScanForNextEnemy sets it.
	/// </summary>
	private Enemy _prevEnemy;

	private float _distanceToNextEnemy;

	public float InstantHitLockTimer;

	/// <summary>
	/// Offset from the character recorded while sliding out of a sub-boss fight; it is used to pin
	/// the enemy once it is outside the field.
	/// </summary>
	private Vector3 _distanceToCharacterInSubBossFight;

	/// <summary>
	/// A positive value counts down in UpdateDissapearTimer; zero or less means no disappear is
	/// pending.
	/// </summary>
	private float _disappearTimer;
	private EnemyHitHint _enemyHitHint;

	private float _collideToNextDistance;

	public UnitBase.Side MainOrientation;

	public bool AllowCreateHitHints = true;

	/// <summary>
	/// Set when a flip ends while the post-action wait is too long for an immediate warp;
	/// UpdatePosition starts the warp later and clears this flag.
	/// </summary>
	private bool _useWarpAfterFlip;

	private FxController.ParticleSystemContainer _weaponIcon;

	/// <summary>
	/// Seconds spent in one busy state. UpdateState uses it to detect a state that never ends, and
	/// every real state change resets it.
	/// </summary>
	private float _lockTime;

	/// <summary>
	/// True while a throw must wait because the projectile would overlap another one.
	/// </summary>
	private bool _awaitingForThrowProjectile;

	private bool _isActive;

	/// <summary>
	/// True while the current action advances only after this enemy is hurt, not right after it
	/// runs.
	/// </summary>
	private bool _awaitHurtIteration;

	private bool _isBeenVisibleOnTheScene;

	public event Action OnFlipComplete = delegate
	{
	};

	/// <summary>
	/// Number of actions not yet performed, floored at 0 because the index can reach or pass Count.
	/// For example, 5 actions with index 3 gives 2.
	/// </summary>
	public int AvaliableActionsCount
	{
		get
		{
			return Mathf.Max(this.Actions.Count - this.CurrentActionIdx, 0);
		}
	}

	/// <summary>
	/// Enemies die from a single hit; assigning this property has no effect.
	/// </summary>
	public override int MaxHealth
	{
		get
		{
			return 1;
		}
		protected set
		{
		}
	}

	/// <summary>
	/// Looked up lazily from Global on first read and cached afterwards.
	/// </summary>
	protected MainCharacter Character
	{
		get
		{
			return this._character ?? (this._character = Global.Instance.Character);
		}
		set
		{
			this._character = value;
		}
	}

	public int CurrentActionIdx { get; private set; }

	/// <summary>
	/// Melee hits from an enemy only ever target the main character, and this method does not check
	/// distance.
	/// </summary>
	public override IEnumerable<Unit> FindEnemiesInHitRange()
	{
		IEnumerable<Unit> targets = Enumerable.Repeat<Unit>(Global.Instance.Character, 1);
		return targets;
	}

	/// <summary>
	/// Equipping a projectile weapon makes the enemy inactive, which moves it into
	/// ProjectileThrowers through the IsActive setter. A melee weapon, or no weapon, makes it
	/// active again. Dead enemies and enemies that have already thrown are left as they are.
	/// Clearing the weapon also removes the icon above the enemy.
	/// </summary>
	public override Weapon CurrentWeapon
	{
		get
		{
			return base.CurrentWeapon;
		}
		protected set
		{
			base.CurrentWeapon = value;
			if (!this.IsDead && !this.IsProjectileThrown)
			{
				this.IsActive = (this.CurrentWeapon == null || !this.CurrentWeapon.IsShotsProjectiles);
			}
			if (this.CurrentWeapon == null)
			{
				this.DestroyWeaponIcon();
			}
		}
	}

	/// <summary>
	/// The checks run in order. A paused game gives 0. While another enemy is the boss, this enemy
	/// nearly freezes at 0.001 unless it is flipping or disappearing. A dying enemy uses only the
	/// warp factor. Otherwise the warp factor is multiplied by the freeze factor for this profile
	/// name (or the global default) and by the weapon-mode factor. For example, 1 × 0.5 × 1 gives
	/// 0.5.
	/// </summary>
	public override float TimeFactor
	{
		get
		{
			Global global = Global.Instance;
			if (global.GamePause)
			{
				return 0f;
			}
			Enemy boss = global.CurrentBoss;
			if (boss != null && boss != this && this.CurrentState != Unit.UnitState.Flip && this.CurrentState != Unit.UnitState.Disappear)
			{
				return 0.001f;
			}
			float freezeFactor = global.EnemyFreezeTimeFactorDictionary.ContainsKey(this.Profile.name) ? global.EnemyFreezeTimeFactorDictionary[this.Profile.name] : global.AllEnemyFreezeTimeFactor;
			if (this.CurrentState == Unit.UnitState.Death)
			{
				float warpFactor = TimeWarpContoller.Instance.EnemyTimeWarpFactor;
				return warpFactor;
			}
			float timeFactor = TimeWarpContoller.Instance.EnemyFullTimeFactor * freezeFactor * WeaponMode.WeaponModeTimeFactor;
			return timeFactor;
		}
	}

	public override float LeftHitRange
	{
		get
		{
			return this.HitRange;
		}
	}

	public override float RightHitRange
	{
		get
		{
			return this.HitRange;
		}
	}

	public override float WalkVelocity
	{
		get
		{
			return this.Profile.CommonProfile.WalkVelocity;
		}
	}

	public override float PostActionWaitDuration
	{
		get
		{
			return this.Profile.CommonProfile.PostActionWaitDuration;
		}
	}

	public override float HurtStateDuration
	{
		get
		{
			return this.Profile.CommonProfile.PostActionWaitDuration;
		}
	}

	public override float AttackSlideDuration
	{
		get
		{
			return 0.2f;
		}
	}

	public override float HurtSlideDuration
	{
		get
		{
			return this.Profile.CommonProfile.HurtSlideDuration;
		}
	}

	public override float HurtSlideDistance
	{
		get
		{
			return this.Profile.CommonProfile.HurtSlideDistance;
		}
	}

	public override float ThrowProjectileDistance
	{
		get
		{
			return this.Profile.CommonProfile.MinThrowProjectileDistance;
		}
	}

	public override float FlipDistance
	{
		get
		{
			return this.Profile.CommonProfile.FlipDistance;
		}
	}

	public override AnimationMapProfile AnimationMap
	{
		get
		{
			return this.Profile.CommonProfile.AnimationMap;
		}
	}

	public override Unit.UnitType Type
	{
		get
		{
			return this.Profile.EnemyType;
		}
	}

	public override bool IsBoss
	{
		get
		{
			return !this.DisableBoss && this.Profile.IsBoss;
		}
	}

	public override TrailProfile TrailMap
	{
		get
		{
			return this.Profile.CommonProfile.TrailMap;
		}
	}

	public Enemy NextEnemy { get; private set; }

	/// <summary>
	/// When the flip target becomes crossed, the enemy finds its new neighbours and tells the
	/// character about the flip; resetting the flag to false does nothing more.
	/// </summary>
	public override bool IsFlipTargetCrossed
	{
		get
		{
			return base.IsFlipTargetCrossed;
		}
		protected set
		{
			base.IsFlipTargetCrossed = value;
			if (!value)
			{
				return;
			}
			this.ScanForNextEnemy(null);
			this.Character.OnEnemyFlipped(this);
		}
	}

	public override float ColliderRadius
	{
		get
		{
			return this.Profile.CommonProfile.ColliderRadius;
		}
	}

	public bool DisappearAfterThrowProjectile { get; private set; }

	public bool ReadyForThrowProjectile { get; private set; }

	public bool IsProjectileThrown { get; private set; }

	public override float TimeToFlip
	{
		get
		{
			return this.Profile.CommonProfile.FlipDuration;
		}
	}

	public bool IsAwaitingForDestoy { get; private set; }

	public float DestroyTimer { get; private set; }

	public SubBoss SubBossContoller { get; protected set; }

	/// <summary>
	/// True when the character already counts this enemy among its chaining targets on either side.
	/// </summary>
	public bool IsInCharactersChain
	{
		get
		{
			return this.Character.LeftChainingTargets.Contains(this) || this.Character.RightChainingTargets.Contains(this);
		}
	}

	public float SubbossFastMoveMultiplier { get; protected set; }

	/// <summary>
	/// Once the state is Disappear, every later assignment is ignored, and entering Disappear makes
	/// the enemy inactive. Leaving Flip turns MainOrientation around and fires OnFlipComplete. It
	/// then starts the after-flip warp at once if the post-action wait fits inside the predict
	/// window; otherwise it defers the warp to UpdatePosition through _useWarpAfterFlip.
	/// </summary>
	public override Unit.UnitState CurrentState
	{
		get
		{
			return base.CurrentState;
		}
		set
		{
			if (this.CurrentState == Unit.UnitState.Disappear)
			{
				return;
			}
			if (this.CurrentState == Unit.UnitState.Flip && value != Unit.UnitState.Flip)
			{
				this.MainOrientation = Unit.InvertSide(this.MainOrientation);
				this.RotateToSide(this.MainOrientation);
				this.OnFlipComplete.Invoke();
				if (this.PostActionWaitDuration <= TimeWarpContoller.Instance.GetWarpedPredictTime(2))
				{
					TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemeyHitAfterFlip, false, false);
				}
				else
				{
					this._useWarpAfterFlip = true;
				}
			}
			if (this.CurrentState != value)
			{
				this._lockTime = 0f;
			}
			base.CurrentState = value;
			if (this.CurrentState == Unit.UnitState.Disappear)
			{
				this.IsActive = false;
			}
		}
	}

	/// <summary>
	/// The kill releases the boss slot first. Weapons are removed when a projectile did the kill,
	/// or when the killer carries any buff with KilledEnemiesDropWeapons false. A projectile weapon
	/// on the back passes to the character instead. After the base kill, the enemy ends any
	/// sub-boss fight, may start a warp for the next attacker, and lets the enemy behind it relink.
	/// </summary>
	public override void Kill(Unit opponent, Projectile projectile = null)
	{
		if (this.IsDead)
		{
			return;
		}
		Global global = Global.Instance;
		if (global.CurrentBoss == this)
		{
			global.CurrentBoss = null;
		}
		if (projectile != null || (opponent != null && opponent.GetComponents<MonoBehaviour>().OfType<AbstractBuff>().Any((AbstractBuff b) => !b.KilledEnemiesDropWeapons)))
		{
			this.RemoveAllWeapons();
		}
		if (projectile == null && this.BackWeapon != null && this.BackWeapon.IsShotsProjectiles)
		{
			// The coroutine runs on Global rather than on this enemy, so it keeps running after
			// this enemy's object is destroyed.
			Global.Instance.StartCoroutine(this.GiveWeaponToCharacterCoroutine(this.BackWeapon));
			this.BackWeapon = null;
		}
		base.Kill(opponent, projectile);
		this.IsActive = false;
		if (this.SubBossContoller != null)
		{
			this.SubBossContoller.StopBossFight();
			this.SubBossContoller = null;
		}
		// The nearest object is found from the killer if there is one, otherwise from the
		// projectile, and stays null when neither is given.
		IInteractiveObject nearObject = (opponent == null) ? ((projectile == null) ? null : projectile.FindFirstNearEnemyObject()) : opponent.FindFirstNearEnemyObject();
		if (nearObject != null && !nearObject.IsDead)
		{
			float timeToAttack = nearObject.RecalcTimeToAttack();
			// A negative time means the object is not heading in to attack, so no warp is started.
			if (timeToAttack >= 0f && timeToAttack <= TimeWarpContoller.Instance.GetWarpedPredictTime(3))
			{
				TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemyDeath, false, false);
			}
		}
		InteractiveObjectListener.OnInteractiveObjectKilled(this);
		AchievementController.Instance.OnEnemyKilled(opponent, this, projectile);
		if (this._prevEnemy != null)
		{
			// The enemy behind this one gets a short hit lock and rescans with this enemy passed
			// as the caller, so it does not call back into the dying enemy.
			this._prevEnemy.StartInstantHitLocker();
			this._prevEnemy.ScanForNextEnemy(this);
			this._prevEnemy = null;
		}
		this.DestroyWeaponIcon();
	}

	/// <summary>
	/// Hands the weapon over only after every CriticalDeathBuff has finished, checking once per
	/// frame. The animation state is set to Hit around the handover and then set back to Idle.
	/// </summary>
	private IEnumerator GiveWeaponToCharacterCoroutine(Weapon weapon)
	{
		while (AbstractBuff.AllBuffs.Any((AbstractBuff b) => b is CriticalDeathBuff))
		{
			yield return null;
		}
		this.Character.CurAnimationState = Unit.MainAnimationState.Hit;
		weapon.AggregateTo(this.Character, true, true);
		this.Character.SetAnimation(Unit.MainAnimationState.Idle, 0, false);
		yield break;
	}

	/// <summary>
	/// Removes the corpse from the shared lists straight away, but destroys the object only after a
	/// delay: the boss-mode death duration in BossMode, otherwise the profile's removal timer.
	/// </summary>
	public override void OnDeathComplete()
	{
		base.OnDeathComplete();
		this.RemoveFromInteractiveObjects();
		if (Global.Instance.CurrentGameMode is BossMode)
		{
			this.CallDestroy(((BossMode)Global.Instance.CurrentGameMode).Profile.DeathDuration);
		}
		else
		{
			this.CallDestroy(this.Profile.CommonProfile.DeathRemoveTimer);
		}
	}

	protected override void Start()
	{
		// Health is set before base.Start runs, so the base setup sees a living unit.
		this.Health = 1;
		base.Start();
		// Setting IsActive registers the enemy in AllInteractiveObjects, or in ProjectileThrowers
		// if it already holds a projectile weapon.
		this.IsActive = true;
		this.Character = Global.Instance.Character;
		this.OrientToCharacter();
		this.SetWalkAnimation();
		// Without a character the enemy stays idle and never creates hit hints or reports that it
		// has started.
		if (this.Character == null)
		{
			return;
		}
		UnitBase.Side side = (base.transform.position.x - this.Character.transform.position.x >= 0f) ? UnitBase.Side.Left : UnitBase.Side.Right;
		this.RotateToSide(side);
		this.CurrentState = Unit.UnitState.WalkToCharacter;
		this.ScanForNextEnemy(null);
		if (this.AllowCreateHitHints)
		{
			CombatSceneGuiMap.Instance.CreateHitHints(this);
		}
		InteractiveObjectListener.OnInteractiveObjectStarted(this);
	}

	/// <summary>
	/// Relinks the line of enemies on this side. It considers other living, active enemies on the
	/// same side of the character, skipping those mid-flip unless they have crossed. Among those
	/// IsBetweenOf reports between this enemy and the character, the nearest in x becomes
	/// NextEnemy. Among the rest, the nearest becomes _prevEnemy. The new links are written back,
	/// and the enemy behind is asked to rescan so the whole line stays consistent.
	/// </summary>
	private void ScanForNextEnemy(Enemy caller = null)
	{
		this.NextEnemy = null;
		this._prevEnemy = null;
		if (this.IsDead)
		{
			if (this._prevEnemy != null)
			{
				this._prevEnemy.ScanForNextEnemy(null);
			}
			return;
		}
		if (this.Character == null)
		{
			return;
		}
		UnitBase.Side orientation = this.GetOrientationTo(this.Character);
		IEnumerable<Enemy> candidates = from x in Global.Instance.AllInteractiveObjects.OfType<Enemy>()
		where x != this && !x.IsDead && x.IsActive && (x.CurrentState != Unit.UnitState.Flip || x.IsFlipTargetCrossed) && orientation == x.GetOrientationTo(this.Character)
		select x;
		// -1 marks that no next enemy has been found yet, so the first candidate always wins the
		// distance test.
		this._distanceToNextEnemy = -1f;
		foreach (Enemy enemy in candidates)
		{
			if (!(enemy == this) && !enemy.IsDead)
			{
				if (!enemy.IsBetweenOf(this, this.Character))
				{
					// Keeps the candidate with the smallest x gap. For example, gaps of 3 then 1.5
					// leave the second candidate.
					if (this._prevEnemy == null || (this._prevEnemy != null && Mathf.Abs(this.Pos.x - this._prevEnemy.Pos.x) > Mathf.Abs(this.Pos.x - enemy.Pos.x)))
					{
						this._prevEnemy = enemy;
					}
				}
				else
				{
					float distance = Mathf.Abs(this.Pos.x - enemy.Pos.x);
					if (this._distanceToNextEnemy < 0f || this._distanceToNextEnemy > distance)
					{
						this._distanceToNextEnemy = distance;
						this.NextEnemy = enemy;
					}
				}
			}
		}
		if (this.NextEnemy != null)
		{
			// Back link, so the enemy in front knows who is queued behind it.
			this.NextEnemy._prevEnemy = this;
		}
		// Passing this enemy as the caller stops two enemies from rescanning each other without
		// end.
		if (this._prevEnemy != null && this._prevEnemy != caller)
		{
			this._prevEnemy.ScanForNextEnemy(this);
		}
	}

	/// <summary>
	/// While InstantHitLockTimer is positive, UpdateState will not start a melee attack;
	/// UpdateInstanceHitLocker counts it down.
	/// </summary>
	public void StartInstantHitLocker()
	{
		this.StartInstantHitLocker(this.Profile.CommonProfile.InstantHitLockDuration);
	}

	public void StartInstantHitLocker(float lockTime)
	{
		this.InstantHitLockTimer = lockTime;
	}

	/// <summary>
	/// Starts from the profile hit range and shortens it to the x gap to the unit spawned last on
	/// the side opposite this enemy's orientation toward the character. For example, a hit range of
	/// 2 and a gap of 1.5 give 1.5. The side value is cast to an index into LastSpawnedUnit.
	/// </summary>
	private void CalcCollideToNextEnemyDistance()
	{
		UnitBase.Side side = Unit.InvertSide(this.GetOrientationTo(this.Character));
		Unit lastSpawned = EnemySpawner.Instance.LastSpawnedUnit[(int)side];
		this._collideToNextDistance = this.Profile.CommonProfile.HitRange;
		if (lastSpawned == null)
		{
			return;
		}
		this._collideToNextDistance = Mathf.Min(Mathf.Abs(this.Pos.x - lastSpawned.Pos.x), this._collideToNextDistance);
	}

	public void OrientToCharacter()
	{
		this.RotateToSide(this.MainOrientation);
	}

	/// <summary>
	/// The requested side is ignored: every turn goes to MainOrientation, which this class changes
	/// only when a flip ends in the CurrentState setter.
	/// </summary>
	public override void RotateToSide(UnitBase.Side orientation)
	{
		base.RotateToSide(this.MainOrientation);
	}

	/// <summary>
	/// Does nothing until a character exists. During another enemy's boss fight the slide-back
	/// replaces the whole frame. base.Update runs even while paused, but the state machine and
	/// timers do not.
	/// </summary>
	protected override void Update()
	{
		if (this.Character == null)
		{
			return;
		}
		bool gamePause = Global.Instance.GamePause;
		if (!gamePause && this.SlideBackOnBossFight())
		{
			return;
		}
		base.Update();
		if (!gamePause)
		{
			// Two enemies pointing at each other as NextEnemy would block each other, so the link
			// is rebuilt.
			if (this.NextEnemy != null && this.NextEnemy.NextEnemy == this)
			{
				this.ScanForNextEnemy(null);
			}
			this.UpdateState();
			this.ApplyState();
			this.UpdateDistanceToCharacter();
			this.UpdateDissapearTimer();
			this.UpdateDestroyTimer();
			this.UpdateInstanceHitLocker();
			if (this.SubBossContoller != null)
			{
				this.SubBossContoller.UpdateHits(this.DeltaTime);
			}
		}
	}

	/// <summary>
	/// Counts down with Time.deltaTime, unlike the disappear and destroy timers, which use the
	/// unit's own DeltaTime.
	/// </summary>
	private void UpdateInstanceHitLocker()
	{
		if (this.InstantHitLockTimer <= 0f)
		{
			return;
		}
		this.InstantHitLockTimer -= Time.deltaTime;
	}

	/// <summary>
	/// When the countdown crosses zero, the enemy is reported as destroyed, taken out of the shared
	/// lists, reported to the spawner as having left, and its GameObject is destroyed. For example,
	/// 0.5 with 0.2-second frames goes 0.3, 0.1, -0.1 and is removed on the third frame.
	/// </summary>
	private void UpdateDissapearTimer()
	{
		if (this._disappearTimer <= 0f)
		{
			return;
		}
		this._disappearTimer -= this.DeltaTime;
		if (this._disappearTimer > 0f)
		{
			return;
		}
		InteractiveObjectListener.OnInteractiveObjectDestoyed(this);
		this.RemoveFromInteractiveObjects();
		EnemySpawner.Instance.OnObjectLeft(this);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Records the x distance every frame. A turn toward the character is considered only when that
	/// distance has grown, and never while flipping, dying or waiting right after a flip.
	/// </summary>
	private void UpdateDistanceToCharacter()
	{
		MainCharacter character = Global.Instance.Character;
		float prevDistance = this._distanceToCharacter;
		this._distanceToCharacter = Mathf.Abs(this.Pos.x - character.Pos.x);
		if (this.CurrentState == Unit.UnitState.Flip || this.CurrentState == Unit.UnitState.Death || (this.CurrentState == Unit.UnitState.PostAction && this.PrevState == Unit.UnitState.Flip))
		{
			return;
		}
		if (this._distanceToCharacter <= prevDistance)
		{
			return;
		}
		UnitBase.Side side = this.GetOrientationTo(character);
		if (side != this.Orientation)
		{
			this.RotateToSide(side);
		}
	}

	/// <summary>
	/// Decides whether a throw must wait. It predicts where this enemy's projectile would be by the
	/// throw event's hit time and compares that with the predicted projectiles of other throwers
	/// facing the same way, and with non-enemy projectiles flying the same way. A gap minus both
	/// radii minus the profile spacing at or below zero means overlap. For example, positions 4 and
	/// 5, radii 0.3 each and spacing 0.5 give -0.1, so the throw waits.
	/// </summary>
	private void CheckProjectilesIntersection()
	{
		// Cleared first, so a missing weapon or a throw event absent from the animation map lets
		// the throw go ahead.
		this._awaitingForThrowProjectile = false;
		if (this.CurrentWeapon == null || !this.CurrentWeapon.IsShotsProjectiles || !this.EventTimer.AnimationMap.ContainsKey(this.CurrentWeapon.Profile.Projectile.ThrowEvent))
		{
			return;
		}
		float hitTime = this.EventTimer.AnimationMap[this.CurrentWeapon.Profile.Projectile.ThrowEvent].HitTime;
		float flightVelocity = (this.Orientation != UnitBase.Side.Left) ? this.CurrentWeapon.Profile.Projectile.EnemyFlightVelocity : (-this.CurrentWeapon.Profile.Projectile.EnemyFlightVelocity);
		float imaginaryProjectilePos = this.Pos.x - hitTime * flightVelocity * TimeWarpContoller.Instance.EnemySpeedFactor;
		float projectileColliderRadius = this.CurrentWeapon.Profile.Projectile.ColliderRadius;
		IEnumerable<Enemy> throwers = from x in Global.Instance.ProjectileThrowers
		where x != this && x.CurrentWeapon != null && x.CurrentWeapon.IsShotsProjectiles && x.Orientation == this.Orientation && (x.EventTimer.CurrentState == x.CurrentWeapon.Profile.Projectile.ThrowEvent || x.CurrentState == Unit.UnitState.ThrowProjectile || x.ReadyForThrowProjectile) && x.EventTimer.CurrentState == x.CurrentWeapon.Profile.Projectile.ThrowEvent
		select x;
		float direction = (this.Orientation != UnitBase.Side.Left) ? 1f : -1f;
		foreach (Enemy thrower in (from x in throwers
		where x.CurrentWeapon != null && x.CurrentWeapon.IsShotsProjectiles
		select x))
		{
			// A thrower waiting on a hurt iteration uses the time still left to its hit instead of
			// the full hit time.
			float throwerHitTime = (!thrower._awaitHurtIteration) ? thrower.EventTimer.AnimationMap[thrower.CurrentWeapon.Profile.Projectile.ThrowEvent].HitTime : thrower.EventTimer.TimeToHit;
			float throwerVelocity = direction * thrower.CurrentWeapon.Profile.Projectile.EnemyFlightVelocity * TimeWarpContoller.Instance.EnemySpeedFactor;
			float throwerProjectilePos = thrower.Pos.x - throwerHitTime * throwerVelocity;
			if (Mathf.Abs(imaginaryProjectilePos - throwerProjectilePos) - projectileColliderRadius - thrower.CurrentWeapon.Profile.Projectile.ColliderRadius - this.Profile.CommonProfile.OldShooterDistanceBetweenProjectiles <= 0f)
			{
				this._awaitingForThrowProjectile = true;
				return;
			}
		}
		IEnumerable<Projectile> projectiles = from x in Global.Instance.AllInteractiveObjects.OfType<Projectile>()
		where x.Team != Unit.Team.Enemy && x.FlightSide == this.Orientation
		select x;
		if (projectiles.Any((Projectile x) => Mathf.Abs(imaginaryProjectilePos - x.Pos.x) - projectileColliderRadius - x.ColliderRadius - this.Profile.CommonProfile.OldShooterDistanceBetweenProjectiles <= 0f))
		{
			this._awaitingForThrowProjectile = true;
		}
	}

	/// <summary>
	/// A ready thrower in ThrowProjectile re-checks for overlap every frame and starts the hit
	/// animation on the first free frame. Clearing ReadyForThrowProjectile keeps the throw from
	/// starting twice.
	/// </summary>
	protected override void ApplyState()
	{
		if (this.CurrentState == Unit.UnitState.ThrowProjectile && this.ReadyForThrowProjectile)
		{
			this.CheckProjectilesIntersection();
			if (!this._awaitingForThrowProjectile)
			{
				this.ReadyForThrowProjectile = false;
				if (DefenderMode.Instance == null)
				{
					this.SetAnimation(Unit.MainAnimationState.Hit, 0, false);
				}
				else
				{
					// Yields a variant from 0 to HitTypeCount - 1. For example, with 3 types a
					// roll of 157 gives 157 % 3 = 1.
					this.ThrowProjectileType = Random.Range(0, Unit.HitTypeCount * 100) % Unit.HitTypeCount;
					this.SetAnimation(Unit.MainAnimationState.Hit, this.ThrowProjectileType, false);
				}
			}
		}
		base.ApplyState();
	}

	/// <summary>
	/// Applies only in the Atack state, and resets the event timer before checking whether the
	/// character is alive. Damage is 2 with a weapon and 1 without. The non-short-circuit OR lets
	/// every target receive Hurt and returns true if any hurt succeeded.
	/// </summary>
	protected override bool OnHitEvent()
	{
		if (this.CurrentState != Unit.UnitState.Atack)
		{
			return false;
		}
		this.EventTimer.ResetTimer();
		if (this.Character.IsDead)
		{
			return false;
		}
		IEnumerable<Unit> targets = this.FindEnemiesInHitRange();
		int damage = (this.CurrentWeapon == null) ? 1 : 2;
		bool result = Enumerable.Aggregate<Unit, bool>(targets, false, (bool current, Unit unit) => current | unit.Hurt(this, damage, null));
		return result;
	}

	/// <summary>
	/// A sub-boss ignores damage until it reaches its last action. For example, with 4 actions,
	/// damage applies only once the index is 3 or more.
	/// </summary>
	protected override void DecreaseHealth(int damage)
	{
		if (this.SubBossContoller != null && this.CurrentActionIdx < this.Actions.Count - 1)
		{
			return;
		}
		base.DecreaseHealth(damage);
	}

	/// <summary>
	/// The enemy first turns away from the hit's direction, taken from the projectile's flight side
	/// or the dealer's orientation. A melee hit on a boss outside a boss fight is blocked, and it
	/// starts the fight if every buff on the character allows it. After the base hurt, an action
	/// that waits for a hurt is completed here by advancing the index.
	/// </summary>
	public override bool Hurt(Unit damageDealer, int damage, Projectile projectile = null)
	{
		this.RotateToSide((((projectile == null) ? damageDealer.Orientation : projectile.FlightSide) == UnitBase.Side.Left) ? UnitBase.Side.Right : UnitBase.Side.Left);
		this.ResetAttackingEnemy();
		if (projectile == null && this.IsBoss && !Global.Instance.IsBossFight)
		{
			this.Block(damageDealer);
			if (this.CurrentWeapon == null && this.BackWeapon != null && !this.BackWeapon.IsShotsProjectiles)
			{
				this.MoveBackWeaponToCurrent();
			}
			if (this.Character.GetComponents<AbstractBuff>().All((AbstractBuff b) => b.CanStartBossFight))
			{
				Global.Instance.CurrentBoss = this;
				this.SubBossContoller = base.gameObject.AddComponent<SubBoss>();
			}
		}
		bool result = base.Hurt(damageDealer, damage, projectile);
		if (this.CurrentState != Unit.UnitState.Flip && !this.IsDead)
		{
			InteractiveObjectListener.OnInteractiveObjectHurt(this);
		}
		if (result)
		{
			this.Character.CurrentScoring.OnProjectileUsed(projectile);
			TweenerStateManager.Instance.StartTweeners((damageDealer.Orientation != UnitBase.Side.Left) ? TweenerStateManager.TweenGroup.RightHit : TweenerStateManager.TweenGroup.LeftHit, false, false, null);
		}
		if (this._awaitHurtIteration)
		{
			// Clamped because the index may already sit at or past the end of the list.
			this.CurrentActionIdx = Mathf.Clamp(this.CurrentActionIdx, 0, this.Actions.Count - 1);
			IEnemyAction action = this.Actions[this.CurrentActionIdx];
			if (action.IterateAfterHurt)
			{
				this.CurrentActionIdx++;
				if (this.SubBossContoller != null)
				{
					this.SubBossContoller.Interact();
				}
				if (this._enemyHitHint != null)
				{
					this._enemyHitHint.OnEnemyInteract();
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Besides the base block, this plays the hit tweeners and starts a block warp if the next
	/// object near the opponent will attack within one predict step.
	/// </summary>
	public override void Block(Unit opponent)
	{
		base.Block(opponent);
		TweenerStateManager.Instance.StartTweeners((opponent.Orientation != UnitBase.Side.Left) ? TweenerStateManager.TweenGroup.RightHit : TweenerStateManager.TweenGroup.LeftHit, false, false, null);
		IInteractiveObject nearObject = opponent.FindFirstNearEnemyObject();
		if (nearObject != null)
		{
			float timeToAttack = nearObject.RecalcTimeToAttack();
			if (timeToAttack >= 0f && timeToAttack <= TimeWarpContoller.Instance.GetWarpedPredictTime(1))
			{
				TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemyBlock, false, false);
			}
		}
	}

	private void ResetAttackingEnemy()
	{
		if (Enemy._currentAttackingEnemy == this)
		{
			Enemy._currentAttackingEnemy = null;
		}
	}

	/// <summary>
	/// Ending any animation frees the attacking slot. The enemy faces its main side again unless a
	/// flip is still running.
	/// </summary>
	protected override void OnAnimationCompleteEvent()
	{
		this.ResetAttackingEnemy();
		if (this.CurrentState != Unit.UnitState.Flip)
		{
			this.OrientToCharacter();
		}
		base.OnAnimationCompleteEvent();
	}

	/// <summary>
	/// A holder of a projectile weapon is forced inactive and added to ProjectileThrowers whatever
	/// value is assigned. Otherwise the value is stored. Active enemies are then added to
	/// AllInteractiveObjects and inactive ones removed.
	/// </summary>
	public bool IsActive
	{
		get
		{
			return this._isActive;
		}
		private set
		{
			if (this.CurrentWeapon != null && this.CurrentWeapon.IsShotsProjectiles)
			{
				Global.Instance.ProjectileThrowers.Add(this);
				this._isActive = false;
			}
			else
			{
				this._isActive = value;
			}
			if (this.IsActive)
			{
				Global.Instance.AllInteractiveObjects.Add(this);
			}
			else
			{
				Global.Instance.AllInteractiveObjects.Remove(this);
			}
		}
	}

	public void RemoveFromInteractiveObjects()
	{
		Global.Instance.ProjectileThrowers.Remove(this);
		Global.Instance.AllInteractiveObjects.Remove(this);
	}

	/// <summary>
	/// An enemy with no actions reports success without doing anything.
	/// </summary>
	public bool Interact(MainCharacter character)
	{
		return (this.Actions == null || !Enumerable.Any<IEnemyAction>(this.Actions)) || this.IterateAction(character);
	}

	/// <summary>
	/// Unless the enemy is dying, it drops back to Idle. When the actions are used up, or it is a
	/// boss whose fight has not started, the character attacks it directly. Otherwise the current
	/// action runs. The index advances at once unless the action waits for a hurt, in which case
	/// Hurt advances it. Every path returns true.
	/// </summary>
	private bool IterateAction(MainCharacter character)
	{
		if (this.CurrentState != Unit.UnitState.Death)
		{
			this.ResetAttackingEnemy();
			this.CurrentState = Unit.UnitState.Idle;
		}
		if (this.CurrentActionIdx >= this.Actions.Count || (this.IsBoss && Global.Instance.CurrentBoss == null))
		{
			character.Attack(this, true);
			return true;
		}
		IEnemyAction action = this.Actions[this.CurrentActionIdx];
		this._awaitHurtIteration = action.IterateAfterHurt;
		action.DoAction(character, this);
		if (!this._awaitHurtIteration)
		{
			this.CurrentActionIdx++;
			if (this.SubBossContoller != null)
			{
				this.SubBossContoller.Interact();
			}
			if (this._enemyHitHint != null)
			{
				this._enemyHitHint.OnEnemyInteract();
			}
		}
		return true;
	}

	/// <summary>
	/// Steps back one action unless none has been performed or the previous one was a flip, and
	/// resets the hit hints to match.
	/// </summary>
	public bool RevertAction()
	{
		if (this.CurrentActionIdx < 1)
		{
			return false;
		}
		if (this.Actions[this.CurrentActionIdx - 1] is EnemyActionFlip)
		{
			return false;
		}
		this.CurrentActionIdx--;
		if (this._enemyHitHint != null)
		{
			this._enemyHitHint.ResetHitHints();
		}
		return true;
	}

	public override bool IsBeenVisibleOnTheScene
	{
		get
		{
			return this._isBeenVisibleOnTheScene;
		}
	}

	/// <summary>
	/// A profile of another type is rejected with false and leaves the enemy unchanged. Otherwise
	/// the index restarts at 0 and a fresh action list is built.
	/// </summary>
	public override bool InitProfile(IObjectProfile profile)
	{
		EnemyProfile enemyProfile = profile as EnemyProfile;
		if (enemyProfile == null)
		{
			return false;
		}
		this.CurrentActionIdx = 0;
		this.Profile = enemyProfile;
		this.UnitHitRagne = enemyProfile.CommonProfile.HitRange;
		this.Actions = enemyProfile.CreateSequence().ToList<IEnemyAction>();
		this.ChangeColor(enemyProfile.EnemyColor);
		return true;
	}

	/// <summary>
	/// Only direct children are tinted. Reading Renderer.material gives each renderer its own
	/// material instance.
	/// </summary>
	private void ChangeColor(Color color)
	{
		foreach (Transform transform in base.transform)
		{
			Renderer unitRenderer = transform.GetComponent<Renderer>();
			if (unitRenderer != null)
			{
				unitRenderer.material.color = color;
			}
		}
	}

	/// <summary>
	/// Estimates the seconds until this enemy reaches the character. When walking it is the
	/// collider gap over the current speed, or -1 when nearly stopped. When flipping it is the
	/// remaining action time, plus the distance from the flip point to the character minus both
	/// radii over walk speed, plus the post-action wait. For example, 0.2 + 3/6 + 0.3 = 1.0.
	/// Otherwise it uses walk velocity times animation speed, floored at 0.01.
	/// </summary>
	public float RecalcTimeToAttack()
	{
		Unit.UnitState currentState = this.CurrentState;
		if (currentState == Unit.UnitState.WalkToCharacter)
		{
			float speed = Mathf.Abs(this.Velocity.x);
			if (speed < 0.01f)
			{
				return -1f;
			}
			float time = this.Character.DistanceBetweenColliders(this) / speed;
			return time;
		}
		else
		{
			if (currentState == Unit.UnitState.Flip)
			{
				float distance = Mathf.Max(Mathf.Abs(this.FlipPoint.x - this.Character.Pos.x) - this.Profile.CommonProfile.ColliderRadius - this.Character.ColliderRadius, 0f);
				float velocity = this.Profile.CommonProfile.WalkVelocity * TimeWarpContoller.Instance.EnemySpeedFactor;
				float flipTime = Mathf.Max(this.ActionTimer, 0f) + distance / velocity + this.Profile.CommonProfile.PostActionWaitDuration;
				return flipTime;
			}
			float walkSpeed = this.WalkVelocity * Mathf.Max(this.WalkAnimationSpeed, 0.01f);
			float walkTime = this.Character.DistanceBetweenColliders(this) / walkSpeed;
			return walkTime;
		}
	}

	public float NormalTimeToAttack
	{
		get
		{
			float velocity = this.Profile.CommonProfile.WalkVelocity * TimeWarpContoller.Instance.EnemySpeedFactor;
			if (velocity <= 0f)
			{
				return -1f;
			}
			float time = this.Character.DistanceBetweenColliders(this) / velocity;
			return time;
		}
	}

	/// <summary>
	/// While the tutorial locks enemies, anything other than Hurt, Block or Flip is forced to Idle.
	/// Busy states are left to the base logic. Otherwise the checks run in priority order: game
	/// over, locking buffs, a hurting character, sub-boss contact, stepping back from the line,
	/// throwing, attacking, stopping behind the next enemy, and finally walking.
	/// </summary>
	protected override void UpdateState()
	{
		if (GameTuturialController.Instance != null && GameTuturialController.Instance.IsEnemiesLocked)
		{
			if (this.CurrentState != Unit.UnitState.Hurt && this.CurrentState != Unit.UnitState.Block && this.CurrentState != Unit.UnitState.Flip)
			{
				this.CurrentState = Unit.UnitState.Idle;
			}
			base.UpdateState();
			return;
		}
		// Watchdog: a busy state lasting longer than MaxLockTime is logged as an error and forced
		// back to Idle.
		if (this.CurrentState == Unit.UnitState.Atack || this.CurrentState == Unit.UnitState.ThrowProjectile || this.CurrentState == Unit.UnitState.Flip || this.CurrentState == Unit.UnitState.Stun || this.CurrentState == Unit.UnitState.Block || this.CurrentState == Unit.UnitState.Jump || this.CurrentState == Unit.UnitState.PostAction)
		{
			this._lockTime += this.DeltaTime;
			if (this._lockTime > this.Profile.CommonProfile.MaxLockTime)
			{
				this._lockTime = 0f;
				Debug.LogError("State lock found " + base.name + " " + this.CurrentState, this);
				this.CurrentState = Unit.UnitState.Idle;
			}
		}
		// Disappear and Death are not watched by the watchdog, but like the other busy states they
		// skip the decisions below.
		if (this.CurrentState == Unit.UnitState.Atack || this.CurrentState == Unit.UnitState.ThrowProjectile || this.CurrentState == Unit.UnitState.Disappear || this.CurrentState == Unit.UnitState.Flip || this.CurrentState == Unit.UnitState.Death || this.CurrentState == Unit.UnitState.Stun || this.CurrentState == Unit.UnitState.Block || this.CurrentState == Unit.UnitState.Jump || (this.CurrentState == Unit.UnitState.PostAction && this.PostActionTimer > 0f))
		{
			base.UpdateState();
			return;
		}
		this._lockTime = 0f;
		Global global = Global.Instance;
		this.UseFastStepBackVelocity = false;
		if (global.IsGameOver || this.Character.IsDead)
		{
			this.ResetAttackingEnemy();
			this.CurrentState = Unit.UnitState.Idle;
			return;
		}
		if (AbstractBuff.ExecutedBuffs.Any((AbstractBuff b) => b.LockEnemies) || global.IdleEnemies)
		{
			this.CurrentState = Unit.UnitState.Idle;
			return;
		}
		if (this.Character.IsHurting && this.CurrentState != Unit.UnitState.Flip)
		{
			this.CurrentState = Unit.UnitState.Idle;
			return;
		}
		if (this.SubBossContoller != null && this.DistanceBetweenColliders(this.Character) <= 0f)
		{
			this.CurrentState = Unit.UnitState.Idle;
			return;
		}
		bool hasNextEnemy = this.NextEnemy != null && !this.NextEnemy.IsDead && this.SubBossContoller == null;
		float nextEnemyDistance = (!hasNextEnemy) ? 0f : this.DistanceBetweenColliders(this.NextEnemy);
		// Standing between the character and its own next enemy means the line order is broken, so
		// this enemy backs off.
		if (hasNextEnemy && this.IsBetweenOf(this.Character, this.NextEnemy))
		{
			this.CurrentState = Unit.UnitState.StepBack;
			return;
		}
		// A negative collider distance means overlap with the enemy in front, so the enemy backs
		// off at walk speed, away from the direction it faces.
		if (hasNextEnemy && this.DistanceBetweenColliders(this.NextEnemy) < 0f)
		{
			this.UseFastStepBackVelocity = true;
			this.FastStepBackVelocity = new Vector3((this.Orientation != UnitBase.Side.Left) ? (-this.WalkVelocity) : this.WalkVelocity, 0f, 0f);
			this.CurrentState = Unit.UnitState.StepBack;
			return;
		}
		// The front enemy also backs off when it overlaps the character while the character is
		// fighting another enemy.
		if (!hasNextEnemy && this.Character.Opponent != null && this.Character.Opponent != this && this.DistanceBetweenColliders(this.Character) < 0f)
		{
			this.UseFastStepBackVelocity = true;
			this.FastStepBackVelocity = new Vector3((this.Orientation != UnitBase.Side.Left) ? (-this.WalkVelocity) : this.WalkVelocity, 0f, 0f);
			this.CurrentState = Unit.UnitState.StepBack;
			return;
		}
		float characterDistance = this.DistanceBetweenColliders(this.Character);
		bool canThrowProjectile = this.ReadyForThrowProjectile && !this.IsProjectileThrown;
		float absDistance = Mathf.Abs(this.Pos.x - this.Character.Pos.x);
		bool enemiesCanHit = AbstractBuff.ExecutedBuffs.All((AbstractBuff b) => b.EnemiesCanHit);
		// Throws only from within the minimum throw distance and only when every executing buff
		// lets enemies hit.
		if (canThrowProjectile && absDistance <= this.Profile.CommonProfile.MinThrowProjectileDistance && enemiesCanHit)
		{
			this._awaitingForThrowProjectile = true;
			this.CurrentState = Unit.UnitState.ThrowProjectile;
			return;
		}
		// Only touching enemies with no enemy in front, no sub-boss role, no other attacker and no
		// hit lock may attack.
		if (characterDistance <= 0f && Enemy._currentAttackingEnemy == null)
		{
			if (hasNextEnemy || this.SubBossContoller != null || !enemiesCanHit || ((this.Character.CurrentAttackingEnemy != null && this.Character.CurrentAttackingEnemy != this) || this.InstantHitLockTimer > 0f))
			{
				this.CurrentState = Unit.UnitState.Idle;
			}
			else
			{
				this.Character.CurrentAttackingEnemy = this;
				this.CurrentState = Unit.UnitState.Atack;
				this.RandomHitAnimation();
			}
		}
		else if (hasNextEnemy && nextEnemyDistance > 0f && nextEnemyDistance - this.WalkVelocity * this.DeltaTime <= 0f)
		{
			this.CurrentState = Unit.UnitState.Idle;
		}
		else
		{
			this.CurrentState = Unit.UnitState.WalkToCharacter;
		}
	}

	/// <summary>
	/// Returns true when the normal Update must be skipped. Without another boss the stored offset
	/// is cleared. Dead enemies freeze, and flipping or disappearing ones behave normally. While
	/// enemies remain in the fight field, this one slides away and records its offset. Afterwards
	/// it is pinned at that offset once it is at least half the field width away, for example at 6
	/// with a field of 10.
	/// </summary>
	private bool SlideBackOnBossFight()
	{
		Global global = Global.Instance;
		Enemy boss = global.CurrentBoss;
		if (boss == null || boss == this)
		{
			this._distanceToCharacterInSubBossFight = Vector3.zero;
			return false;
		}
		if (this.IsDead)
		{
			return true;
		}
		if (this.CurrentState == Unit.UnitState.Flip || this.CurrentState == Unit.UnitState.Disappear)
		{
			return false;
		}
		if (!global.IsEnemiesInBossFightField)
		{
			if (Mathf.Abs(this._distanceToCharacterInSubBossFight.x) >= this.Character.Profile.BossFightField / 2f)
			{
				base.transform.position = this.Character.Pos + this._distanceToCharacterInSubBossFight;
			}
			return true;
		}
		float velocityX = (this.Orientation != UnitBase.Side.Left) ? (-this.Profile.CommonProfile.BossFightSlideBackVelocity) : this.Profile.CommonProfile.BossFightSlideBackVelocity;
		Vector3 slide = new Vector3(velocityX, 0f, 0f);
		base.transform.position += slide * Time.deltaTime;
		this._distanceToCharacterInSubBossFight = base.transform.position - this.Character.Pos;
		return true;
	}

	/// <summary>
	/// Gives one side per profile action, starting from the character's side toward this enemy and
	/// switching sides after every Flip action. For example, Hit, Flip, Hit gives L, L, R.
	/// </summary>
	public List<UnitBase.Side> CreateHitHintsSequence()
	{
		EnemyActionType[] enemyActionTypes = this.Profile.EnemyActionTypes;
		List<UnitBase.Side> list = new List<UnitBase.Side>();
		UnitBase.Side orientationTo = Global.Instance.Character.GetOrientationTo(this);
		foreach (EnemyActionType enemyActionType in enemyActionTypes)
		{
			list.Add(orientationTo);
			if (enemyActionType.CurrentAction == EnemyActionType.ActionType.Flip)
			{
				orientationTo = Unit.InvertSide(orientationTo);
			}
		}
		return list;
	}

	/// <summary>
	/// An enemy spawned by an event disappears after its throw, and it is ready to throw only if it
	/// holds a projectile weapon.
	/// </summary>
	public override void ApplySpawnEvent(SpawnEvent spawnEvent)
	{
		base.ApplySpawnEvent(spawnEvent);
		if (spawnEvent == null)
		{
			return;
		}
		this.DisappearAfterThrowProjectile = true;
		this.ReadyForThrowProjectile = (this.CurrentWeapon != null && this.CurrentWeapon.IsShotsProjectiles);
		this.SubbossFastMoveMultiplier = spawnEvent.SubbossFastMoveMultiplier;
	}

	/// <summary>
	/// During a throw, the animation's hit event releases the projectile instead of dealing a melee
	/// hit.
	/// </summary>
	public override void OnAnimationHitEvent()
	{
		if (this.CurrentState != Unit.UnitState.ThrowProjectile)
		{
			base.OnAnimationHitEvent();
			return;
		}
		this.IsProjectileThrown = true;
		this.UseWeapon(true);
	}

	/// <summary>
	/// Plays the smoke effect upright and locks the animation so no other state replaces it.
	/// Disappear cannot be left through the CurrentState setter, so the timer then removes the
	/// enemy.
	/// </summary>
	private void Disappear()
	{
		List<FxController.ParticleSystemContainer> list = FxEventMap.OnEvent(FxEventMapProfile.FxEvent.Smoke);
		foreach (FxController.ParticleSystemContainer particleSystemContainer in list)
		{
			particleSystemContainer.Effect.transform.rotation = Quaternion.identity;
		}
		this.SetAnimation(Unit.MainAnimationState.Buff, 8, false);
		this.LockAnimationChange = true;
		this.CurrentState = Unit.UnitState.Disappear;
		this._disappearTimer = this.Profile.CommonProfile.DisappearDuration;
		this.DestroyWeaponIcon();
		SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, 4);
	}

	/// <summary>
	/// After a throw, an enemy spawned to disappear does so; any other enemy goes back to walking
	/// and is no longer ready to throw.
	/// </summary>
	protected override void ResetAnimator()
	{
		base.ResetAnimator();
		if (this.IsProjectileThrown && this.DisappearAfterThrowProjectile)
		{
			this.Disappear();
		}
		else
		{
			this.CurrentState = Unit.UnitState.WalkToCharacter;
			this.ReadyForThrowProjectile = false;
		}
	}

	/// <summary>
	/// A projectile weapon is used once: it is destroyed and cleared, and clearing it through the
	/// setter also removes the weapon icon.
	/// </summary>
	protected override bool UseWeapon(bool startHit)
	{
		Projectile projectile;
		bool used = base.UseWeapon(startHit, out projectile);
		if (!used)
		{
			return false;
		}
		if (this.CurrentWeapon != null && this.CurrentWeapon.IsShotsProjectiles)
		{
			UnityEngine.Object.Destroy(this.CurrentWeapon.gameObject);
			this.CurrentWeapon = null;
			this.IsProjectileThrown = true;
		}
		return true;
	}

	public override void DestroyEnemyHitHints()
	{
		if (this._enemyHitHint != null)
		{
			this._enemyHitHint.CallDestroy();
		}
	}

	/// <summary>
	/// Any hints already attached are destroyed before the new ones are stored.
	/// </summary>
	public override void SetEnemyHitHints(EnemyHitHint enemyHitHint)
	{
		this.DestroyEnemyHitHints();
		this._enemyHitHint = enemyHitHint;
	}

	/// <summary>
	/// Leaves the shared lists before the base kill. A character killer is scored one hit per
	/// remaining action, for example 3 hits when the index is 1 of 4, typed by whether a weapon is
	/// held.
	/// </summary>
	public override void InstantKill(ISceneObject killer)
	{
		AchievementController.Instance.OnInstantKill(this);
		this.RemoveFromInteractiveObjects();
		base.InstantKill(killer);
		this.DestroyWeaponIcon();
		MainCharacter mainCharacter = killer as MainCharacter;
		if (mainCharacter == null)
		{
			return;
		}
		for (int i = this.CurrentActionIdx; i < this.Actions.Count; i++)
		{
			mainCharacter.CurrentScoring.OnHitSuccess(new Scoring.HitType?((this.CurrentWeapon != null) ? Scoring.HitType.MeleeWeapon : Scoring.HitType.Unarmed), default(bool?), default(Weapon.WeaponType?));
		}
	}

	/// <summary>
	/// Scores the remaining actions with the given type first, and sets Scoring's LockState around
	/// the kill before clearing it again.
	/// </summary>
	public void InstantKill(Scoring.HitType? hitType, bool flawless = true)
	{
		for (int i = this.CurrentActionIdx; i < this.Actions.Count; i++)
		{
			Scoring.Instance.OnHitSuccess(hitType, new bool?(flawless), default(Weapon.WeaponType?));
		}
		Scoring.Instance.LockState = true;
		this.InstantKill(this.Character);
		Scoring.Instance.LockState = false;
	}

	public void CallDestroy()
	{
		this.CallDestroy(0f);
	}

	/// <summary>
	/// The delay is counted in the unit's DeltaTime, so 0 destroys the enemy on its next unpaused
	/// Update.
	/// </summary>
	public void CallDestroy(float delay)
	{
		this.DestroyWeaponIcon();
		this.IsAwaitingForDestoy = true;
		this.DestroyTimer = delay;
	}

	private void UpdateDestroyTimer()
	{
		// A negative timer is never counted down, so a negative delay leaves the enemy waiting
		// without being destroyed.
		if (!this.IsAwaitingForDestoy || this.DestroyTimer < 0f)
		{
			return;
		}
		this.DestroyTimer -= this.DeltaTime;
		if (this.DestroyTimer > 0f)
		{
			return;
		}
		InteractiveObjectListener.OnInteractiveObjectDestoyed(this);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void InstantHitCharacter()
	{
		this.Attack(this.Character, true);
	}

	public override void SetMaterial(UnitMaterialUtility.MaterialType materialType)
	{
		base.SetMaterial(materialType);
		this.ChangeColor(this.Profile.EnemyColor);
	}

	/// <summary>
	/// After the base flip, the enemy that was behind gets a warp if it will attack within the
	/// predict window, then a hit lock and a rescan, because the flipper has left the line.
	/// </summary>
	public override void Flip(Unit opponent, Unit.FlipState flipState)
	{
		// The blend time is used only for bottom and top flips.
		this.FlipBlendTimer = ((flipState != Unit.FlipState.Bottom && flipState != Unit.FlipState.Top) ? 0f : this.Profile.CommonProfile.FlipBlendDuration);
		TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemyFlip, false, false);
		base.Flip(opponent, flipState);
		if (this._prevEnemy != null)
		{
			float timeToAttack = this._prevEnemy.RecalcTimeToAttack();
			float predictTime = TimeWarpContoller.Instance.GetWarpedPredictTime(8);
			if (timeToAttack <= predictTime)
			{
				TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.NextEnemyAfterFlipper, false, false);
			}
			this._prevEnemy.StartInstantHitLocker();
			this._prevEnemy.ScanForNextEnemy(null);
		}
		this._prevEnemy = null;
	}

	/// <summary>
	/// An active enemy joins the character's chain once its near edge is inside the character's
	/// full hit range. For example, a gap of 3.4 minus radius 0.5 gives 2.9, which is within a
	/// range of 3. A deferred after-flip warp starts when no enemy is in front and the attack is
	/// near. The spawner is told if this enemy is beyond spawn range.
	/// </summary>
	public override bool UpdatePosition()
	{
		bool result = base.UpdatePosition();
		if (this.IsDead)
		{
			return result;
		}
		if (!this.IsInCharactersChain && this.IsActive)
		{
			UnitBase.Side orientationTo = this.Character.GetOrientationTo(this);
			float fullHitRange = this.Character.GetFullHitRange(orientationTo);
			float distance = Mathf.Abs(this.Character.Pos.x - this.Pos.x) - this.ColliderRadius;
			if (distance <= fullHitRange)
			{
				this.Character.AddObjectToChain(this);
			}
		}
		if (this._useWarpAfterFlip && (this.NextEnemy == null || this.NextEnemy.IsDead))
		{
			float timeToAttack = this.RecalcTimeToAttack();
			if (timeToAttack >= 0f && timeToAttack <= TimeWarpContoller.Instance.GetWarpedPredictTime(2))
			{
				this._useWarpAfterFlip = false;
				TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemeyHitAfterFlip, false, false);
			}
		}
		EnemySpawner instance = EnemySpawner.Instance;
		if (Mathf.Abs(this.Pos.x - this.Character.Pos.x) >= instance.SpawnRange)
		{
			instance.IsAnyEnemyBehindTheSpawnRange = true;
		}
		return result;
	}

	/// <summary>
	/// Swaps the model in place: weapons are remembered by profile and destroyed, children come
	/// from a fresh prefab instance, and the Animator is rebuilt from the prefab's one. The
	/// profile, effects, hit hints, attach points and material are then re-initialised, which
	/// resets the action index to 0, and the weapons are respawned with the current one in hand.
	/// </summary>
	public void ReplacePrefab(EnemyProfile newProfile)
	{
		Weapon currentWeapon = this.CurrentWeapon;
		Weapon backWeapon = this.BackWeapon;
		WeaponProfile currentWeaponProfile = (!(this.CurrentWeapon == null)) ? this.CurrentWeapon.Profile : null;
		WeaponProfile backWeaponProfile = (!(this.BackWeapon == null)) ? this.BackWeapon.Profile : null;
		if (currentWeapon != null)
		{
			currentWeapon.CallDestroy();
		}
		if (backWeapon != null)
		{
			backWeapon.CallDestroy();
		}
		this.CurrentWeapon = (this.BackWeapon = null);
		GameObject newPrefab = (GameObject)UnityEngine.Object.Instantiate(newProfile.EnemyPrefab, base.transform.position, base.transform.rotation);
		foreach (Transform oldChild in (from Transform t in base.transform
		select t).ToArray<Transform>())
		{
			// Detached first because Destroy takes effect only at the end of the frame, so the
			// later attach-point lookup finds only the new children.
			oldChild.parent = null;
			UnityEngine.Object.Destroy(oldChild.gameObject);
		}
		foreach (Transform newChild in (from Transform t in newPrefab.transform
		select t).ToArray<Transform>())
		{
			newChild.parent = base.transform;
		}
		Animator prefabAnimator = newPrefab.GetComponent<Animator>();
		// Removed at once rather than at the end of the frame, so the new Animator is the only one
		// on the object.
		UnityEngine.Object.DestroyImmediate(this.UnitAnimator);
		this.UnitAnimator = base.gameObject.AddComponent<Animator>();
		this.UnitAnimator.avatar = prefabAnimator.avatar;
		this.UnitAnimator.runtimeAnimatorController = prefabAnimator.runtimeAnimatorController;
		UnityEngine.Object.Destroy(newPrefab);
		this.InitProfile(newProfile);
		UnityEngine.Object.Destroy(this.FxEventMap);
		this.FxEventMap = FxController.Instance.SetFxMap(base.gameObject);
		this.SetAnimation(Unit.MainAnimationState.Idle, 0, true);
		this.CurrentState = Unit.UnitState.Idle;
		this.DestroyEnemyHitHints();
		CombatSceneGuiMap.Instance.CreateHitHints(this);
		this.FindWeaponAttachPoints();
		this.SetMaterial(UnitMaterialUtility.MaterialType.Origin);
		this.PrefabChanged();
		if (currentWeaponProfile != null)
		{
			Weapon.SpawnWeapon(currentWeaponProfile, this, true);
		}
		if (backWeaponProfile != null)
		{
			Weapon.SpawnWeapon(backWeaponProfile, this, false);
		}
		MaterialHandler2 materialHandler = base.GetComponent<MaterialHandler2>();
		if (materialHandler != null)
		{
			materialHandler.CollectAllRenderers();
		}
	}

	private void OnDestroy()
	{
		// Global may already be gone while the scene is unloading.
		if (Global.Instance == null)
		{
			return;
		}
		this.DestroyWeaponIcon();
		this.RemoveFromInteractiveObjects();
	}

	/// <summary>
	/// In TimedMode, an active enemy facing the character with an empty chain on its side runs at
	/// RunVelocity until it reaches hit range, unless the character holds a projectile weapon. An
	/// active enemy on the wrong side of its main orientation, or closer than its collider radius,
	/// is also pushed back, by walk speed while flipping or by slide-back speed otherwise, scaled
	/// by animation speed.
	/// </summary>
	protected override void UpdateVelocity()
	{
		base.UpdateVelocity();
		if (this.CurrentState == Unit.UnitState.StepBack)
		{
			return;
		}
		TimedMode instance = TimedMode.Instance;
		if (instance != null && ((this.Character.CurrentWeapon == null || !this.Character.CurrentWeapon.IsShotsProjectiles) && (!((this.Orientation == UnitBase.Side.Right) ? this.Character.LeftChainingTargets.Any<IInteractiveObject>() : this.Character.RightChainingTargets.Any<IInteractiveObject>()) && this.GetOrientationTo(this.Character) == this.Orientation)) && this.IsActive)
		{
			float fullHitRange = this.Character.GetFullHitRange(Unit.InvertSide(this.Orientation));
			if (Math.Abs(this.Pos.x - this.Character.Pos.x) - this.ColliderRadius - fullHitRange > 0f)
			{
				this.Velocity = new Vector3((this.Orientation != UnitBase.Side.Left) ? instance.RunVelocity : (-instance.RunVelocity), 0f, 0f);
			}
		}
		if (!this.IsActive || (this.GetOrientationTo(this.Character) == this.MainOrientation && Mathf.Abs(this.Pos.x - this.Character.Pos.x) >= this.ColliderRadius))
		{
			return;
		}
		Vector3 extraVelocity = (this.CurrentState != Unit.UnitState.Flip) ? new Vector3((this.Orientation != UnitBase.Side.Left) ? (-this.Profile.CommonProfile.BossFightSlideBackVelocity) : this.Profile.CommonProfile.BossFightSlideBackVelocity, 0f, 0f) : new Vector3((this.Orientation != UnitBase.Side.Left) ? (-this.WalkVelocity) : this.WalkVelocity, 0f, 0f);
		extraVelocity *= this.WalkAnimationSpeed;
		this.Velocity += extraVelocity;
	}

	public override void BlockNextHit(Unit opponent)
	{
		base.BlockNextHit(opponent);
		this.CurrentState = Unit.UnitState.Block;
	}

	public override bool AggregateWeapon(Weapon weapon, bool putInHands = false)
	{
		bool result = base.AggregateWeapon(weapon, putInHands);
		// The icon is built by a coroutine because the attach transform may not exist yet.
		base.StartCoroutine(this.CreateWeaponIcon());
		return result;
	}

	/// <summary>
	/// Removes the old icon, then waits each frame until the attach transform exists. It stops if
	/// another run has created an icon meanwhile. The icon shows a melee weapon in hand, or else a
	/// back weapon while the hands do not hold a projectile weapon. The long duration and Unlimited
	/// keep it until it is removed.
	/// </summary>
	private IEnumerator CreateWeaponIcon()
	{
		this.DestroyWeaponIcon();
		while (this.AssTransform == null)
		{
			yield return null;
		}
		if (this._weaponIcon != null)
		{
			yield break;
		}
		if (!this.IsDead)
		{
			if ((this.CurrentWeapon != null && !this.CurrentWeapon.IsShotsProjectiles) || (this.BackWeapon != null && (this.CurrentWeapon == null || !this.CurrentWeapon.IsShotsProjectiles)))
			{
				Weapon weapon = (this.CurrentWeapon != null && !this.CurrentWeapon.IsShotsProjectiles) ? this.CurrentWeapon : this.BackWeapon;
				this._weaponIcon = FxController.Instance.StartEffect(new FxMap.EffectAndTransformInfo
				{
					EffectPrefab = this.Profile.CommonProfile.WeaponIconPrefab,
					EffectTransform = this.AssTransform,
					InheritionDuration = 1E+09f,
					InheritPosition = true
				}, this);
				this._weaponIcon.Unlimited = true;
				this._weaponIcon.Effect.transform.rotation = Quaternion.identity;
				this._weaponIcon.Effect.GetComponent<EnemyWeaponIcon>().Icon.sprite = weapon.Profile.WeaponChargesSprite;
			}
		}
		yield break;
	}

	private void DestroyWeaponIcon()
	{
		if (this._weaponIcon != null)
		{
			FxController.Instance.RemoveFx(this._weaponIcon, true);
			this._weaponIcon = null;
		}
	}

	/// <summary>
	/// A sub-boss is never shown running; a Run request plays Walk instead.
	/// </summary>
	public override void SetAnimation(Unit.MainAnimationState mainState, int type = 0, bool instantUpdate = false)
	{
		if (this.SubBossContoller != null && mainState == Unit.MainAnimationState.Run)
		{
			mainState = Unit.MainAnimationState.Walk;
		}
		base.SetAnimation(mainState, type, instantUpdate);
	}
}
