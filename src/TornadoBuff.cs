/*
 * Pulls every living interactive object into the character and kills it there, in two stages.
 * Execute only arms the skill: it turns off game-mode material changes, starts the character
 * material, effects and activation sound, and registers for input. The first left or right touch
 * calls StartSkill, which snapshots the targets, sets the timers and the pull speed, and sets
 * _isStarted. From then on, Update pulls the targets, hands each close one to the DelayedKill
 * coroutine, and hides the character after the disappear timer. Stop undoes the visuals, sound and
 * input listener.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TornadoBuff : BuffBase<TornadoBuffProfile>, IInputListener
{
	private float _moveDelayTimer;
	private List<IInteractiveObject> _targets;
	private float _moveSpeed;
	private FxController.ParticleSystemContainer _tornadoEffect;
	private FxController.ParticleSystemContainer _meatEffect;
	private Dictionary<IInteractiveObject, FxController.ParticleSystemContainer> _targetEffects;
	private float _disappearTimer;
	private bool _isDisappeared;
	private bool _dustStarted;
	private float _killDistance = 0.6f;
	private float _instantKillDistance = 0.05f;
	private bool _isStarted;
	private List<FxController.ParticleSystemContainer> _characterEffects;
	private FMOD.Studio.EventInstance _activationSound;

	public override bool LockInput { get { return true; } }

	public override bool CalculateKilledUnits { get { return false; } }

	/// <summary>
	/// Several base flags depend on _isStarted, so they change only once the touch starts the
	/// skill.
	/// </summary>
	public override bool HasSpecialAnimation { get { return _isStarted; } }

	public override bool LockEnemies { get { return _isStarted; } }

	public override bool KilledEnemiesDropWeapons { get { return !_isStarted; } }

	public override bool IsStarted { get { return _isStarted; } }

	public override void Execute()
	{
		base.Execute();
		var currentMode = Global.Instance.CurrentGameMode;
		if (currentMode != null)
			currentMode.IsMaterialChangeEnabled = false;
		// Before the touch, the material event is limited to the character's own MaterialHandler2.
		// StartSkill restarts it without that limit.
		var chMat = new[] {Character.GetComponent<MaterialHandler2>()};
		MaterialController2.Instance.StopEvent(this);
		MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.Tornado, this, chMat);
		_characterEffects = Character.OnFxEvent(FxEventMapProfile.FxEvent.TornadoCharacter, true);
		_activationSound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 11);
		Global.Instance.AddInputListener(this);
	}

	private void StartSkill()
	{
		// Later touches do nothing, so the target list and speed are computed only once.
		if (_isStarted)
			return;

		Timer = Profile.Timer;
		_moveDelayTimer = Profile.EnemyMoveDelay;
		_disappearTimer = Profile.CharacterDisappearTimer;
		_targets = Global.Instance.AllInteractiveObjects.Where(e => !e.IsDead).ToList();
		// The speed lets the farthest target cover its x distance in the time left after the move
		// delay. Example: farthest 6 units, AllEnemyDeadTime 2, EnemyMoveDelay 0.5 gives 6 / 1.5 =
		// 4 units per second. With no targets the speed is 0.
		_moveSpeed = _targets.Count == 0
			? 0f
			: _targets.Max(enemy => Mathf.Abs(enemy.Pos.x - Character.Pos.x)) / (Profile.AllEnemyDeadTime - Profile.EnemyMoveDelay);
		foreach (var enemy in _targets.OfType<Enemy>())
		{
			// Enemies are frozen in the hurt animation with animation changes locked, so their own
			// logic cannot override the pull pose.
			enemy.SetAnimation(Unit.MainAnimationState.Hurt, 2, false);
			enemy.LockAnimationChange = true;
		}
		Character.CurrentState = Unit.UnitState.Buff;
		Character.SetAnimation(Unit.MainAnimationState.Buff, 6, false);
		_tornadoEffect = FxController.Instance.StartEffect(Profile.TornadoEffectPrefab, Character, Character.Pos, Quaternion.identity);
		_tornadoEffect.Unlimited = true;
		_tornadoEffect.SoftRemoveTimer = Profile.EffectSoftRemoveTimer;
		MaterialController2.Instance.StopEvent(this);
		MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.Tornado, this);
		// The pre-activation character effects and sound end here. The list is nulled so they are
		// not removed twice.
		foreach (var effect in _characterEffects)
		{
			FxController.Instance.RemoveFx(effect, true);
		}
		_characterEffects = null;
		if (_activationSound != null)
			_activationSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

		SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 25);
		_isStarted = true;
	}

	public override void Update()
	{
		base.Update();
		if (!_isStarted)
			return;
		_moveDelayTimer -= Character.DeltaTime;
		if (_moveDelayTimer <= 0)
		{
			MoveAndKillEnemies();
			// Target effects start on the first frame after the delay, after this frame's close
			// targets have been removed.
			if (!_dustStarted)
			{
				_dustStarted = true;
				StartEnemyEffects();
			}
		}

		_disappearTimer -= Character.DeltaTime;
		if (_disappearTimer <= 0 && !_isDisappeared)
		{
			_isDisappeared = true;
			Character.SetVisible(false);
		}
	}

	private void MoveAndKillEnemies()
	{
		// The loop runs backwards so RemoveAt does not shift entries that have not been visited
		// yet.
		for (var i = _targets.Count - 1; i >= 0; i--)
		{
			var target = _targets[i];
			// Dead, destroyed or null targets, and targets within 0.6 units on x, leave the list.
			// They are finished by DelayedKill.
			if (target == null || target.IsDestroyed || target.IsDead || Mathf.Abs(target.Pos.x - Character.Pos.x) < _killDistance)
			{
				StartCoroutine(DelayedKill(target));
				_targets.RemoveAt(i);
				continue;
			}

			MoveTarget(target);
		}
	}

	private void MoveTarget(IInteractiveObject target)
	{
		// Only x moves. MoveTowards never passes the character's x, so a target cannot overshoot.
		var distance = _moveSpeed*Character.DeltaTime;
		var newPos = target.Pos;
		newPos.x = Mathf.MoveTowards(newPos.x, Character.Pos.x, distance);
		target.Pos = newPos;
	}

	private IEnumerator DelayedKill(IInteractiveObject target)
	{
		if (target == null || target.IsDestroyed)
		{
			StopEffect(target);
			yield break;
		}
		// The countdown runs for up to 0.2 s of enemy delta time, or until the target is within
		// 0.05 units. Movement still uses the character's delta time.
		var timer = 0.2f;
		while (timer > 0 && Mathf.Abs(target.Pos.x - Character.Pos.x) > _instantKillDistance)
		{
			timer -= TimeWarpContoller.Instance.EnemyDeltaTime;
			MoveTarget(target);
			yield return null;
			// The target can be destroyed by other code while this coroutine waits a frame. Its
			// effect is still cleaned up.
			if (target.IsDestroyed)
			{
				StopEffect(target);
				yield break;
			}
		}
		StopEffect(target);
		var enemy = target as Enemy;
		var proj = target as Projectile;
		if (enemy != null)
		{
			// StartMeatEffect ignores calls after the first, so one meat effect plays however many
			// enemies die.
			StartMeatEffect();
			if (!enemy.IsDead)
			{
				enemy.InstantKill(Scoring.HitType.SkillCast);
			}
			enemy.CallDestroy();
		}
		if (proj != null)
		{
			proj.CallDestroy();
		}
	}

	private void StopEffect(IInteractiveObject target)
	{
		// ReferenceEquals rejects a true null before ContainsKey, which would throw on a null key.
		// The dictionary is null until StartEnemyEffects runs.
		if (_targetEffects != null && !ReferenceEquals(target, null) && _targetEffects.ContainsKey(target))
		{
			var eff = _targetEffects[target];
			_targetEffects.Remove(target);
			FxController.Instance.RemoveFx(eff, true);
		}
	}

	private void StartEnemyEffects()
	{
		_targetEffects = new Dictionary<IInteractiveObject, FxController.ParticleSystemContainer>();
		foreach (var target in _targets)
		{
			var enemy = target as Enemy;
			var proj = target as Projectile;
			var effect = new FxMap.EffectAndTransformInfo
			{
				EffectPrefab = Profile.EnemyEffectPrefab,
				EffectTransform = enemy != null ? enemy.transform : proj != null ? proj.transform : null,
				InheritPosition = true,
				InheritionDuration = 5,
				SoftRemoveTimer = Profile.EffectSoftRemoveTimer
			};
			FxController.ParticleSystemContainer container = FxController.Instance.StartEffect(effect, target);
			container.Unlimited = true;
			_targetEffects.Add(target, container);
		}
	}

	private void StartMeatEffect()
	{
		if (_meatEffect != null)
			return;
		_meatEffect = FxController.Instance.StartEffect(Profile.MeatEffectPrefab, Character, Character.Pos, Quaternion.identity);
		_meatEffect.Unlimited = true;
		_meatEffect.SoftRemoveTimer = Profile.EffectSoftRemoveTimer;
	}

	public override void Stop()
	{
		// Stop is also the cleanup path when the skill never started. It resets visibility, state
		// and input either way.
		base.Stop();
		if (_activationSound != null)
			_activationSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

		Character.SetVisible(true);
		Character.CurrentState = Unit.UnitState.Idle;
		if (_tornadoEffect != null)
		{
			FxController.Instance.RemoveFx(_tornadoEffect, true);
		}
		if (_meatEffect != null)
		{
			FxController.Instance.RemoveFx(_meatEffect, true);
		}
		MaterialController2.Instance.StopEvent(this);
		Global.Instance.RemoveInputListener(this);
	}

	public void OnLeftTouch()
	{
		StartSkill();
	}

	public void OnRightTouch()
	{
		StartSkill();
	}
}
