/*
 * Sends the character sweeping back and forth along x from its start point, instantly killing
 * whatever its collider touches. Execute picks the first direction, loads the ping-pong count and
 * scans for targets. Update moves the transform, kills touching targets, reverses at
 * Profile.AttackDistance from the start and stops once the count is spent and the start point is
 * crossed again. Stop restores the weapon and idle state, then destroys the component.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WhirlWindBuff : BuffBase<WhirlWindBuffProfile>
{
	private float _velocity;
	private Vector3 _startPos;
	private UnitBase.Side _moveSide;
	private int _pingPongCounter;
	private List<ISceneObject> _targets = new List<ISceneObject>();
	private float _attackDistance;
	private FxController.ParticleSystemContainer _effect;

	public override bool LockInput { get { return true; } }

	public override bool LockCamera { get { return true; } }

	public override bool IsReadyToExecute { get { return true; } }

	public override bool HasSpecialAnimation { get { return true; } }

	public override bool LockEnemies { get { return true; } }

	public override bool KilledEnemiesDropWeapons { get { return false; } }

	public override bool CalculateKilledUnits { get { return false; } }

	private void CalcAttackDistance()
	{
		// Without a CombatCamera, the profile's AttackDistance is used directly.
		var cam = FindObjectOfType<CombatCamera>();
		if (cam == null)
		{
			_attackDistance = Profile.AttackDistance;
			return;
		}
		var scrCenter = new Vector3(Screen.width/2f, Screen.height/2f);
		var scrMid = new Vector3(0f, Screen.height/2f);
		// Rays through the screen centre and the middle of the left edge are intersected with the
		// plane z = Character.Pos.z. The x difference is half the visible width at the character's
		// depth, and the collider radius is added to it.
		var ray = cam.camera.ScreenPointToRay(scrCenter);
		var ray2 = cam.camera.ScreenPointToRay(scrMid);
		var ta = (Character.Pos.z - ray.origin.z)/ray.direction.z;
		float x = ray.origin.x + ray.direction.x*ta;

		var tb = (Character.Pos.z - ray2.origin.z)/ray2.direction.z;
		float x2 = ray2.origin.x + ray2.direction.x*tb;
		_attackDistance = Mathf.Abs(x - x2) + Character.ColliderRadius;
	}

	public override void Execute()
	{
		CalcAttackDistance();
		if (Character.Opponent != null)
		{
			_moveSide = Character.GetOrientationTo(Character.Opponent);
		}
		else
		{
			// With no opponent, the first direction is a coin flip on the parity of a random
			// number.
			_moveSide = Random.Range(0, 1000)%2 == 0 ? UnitBase.Side.Left : UnitBase.Side.Right;
		}
		_velocity = _moveSide == UnitBase.Side.Left ? -Profile.MoveVelocity : Profile.MoveVelocity;
		_startPos = Character.Pos;
		Character.ResetOpponent();
		_pingPongCounter = Profile.PingPongCount;

		// The direction, start position and count are set before base.Execute.
		base.Execute();
		Character.CurrentState = Unit.UnitState.Buff;
		Character.SetAnimation(Unit.MainAnimationState.Buff);
		if (Character.CurrentWeapon != null)
			Character.CurrentWeapon.gameObject.SetActive(false);
		ScanTargets();
		StratFx();
		MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.WhirlWind, this);
	}

	public override bool AcceptAnimation(Unit.MainAnimationState animation)
	{
		return animation == Unit.MainAnimationState.Buff;
	}

	public override void Update()
	{
		base.Update();

		// Colliders touching or overlapping give a distance of 0 or less. The query is deferred,
		// so Any below evaluates it again against _targets after the kills.
		var targets = _targets.Where(x => Character.DistanceBetweenColliders(x) <= 0);
		foreach (var target in targets)
		{
			Unit unit = target as Unit;
			if (unit != null)
				unit.RemoveAllWeapons();
			target.InstantKill(Character);
		}
		if (targets.Any())
			ScanTargets();

		transform.position = new Vector3(transform.position.x + _velocity*Character.DeltaTime, transform.position.y, transform.position.z);
		var deltaX = transform.position.x - _startPos.x;
		if(_pingPongCounter <= 0)
		{
			// Once the count is spent, the buff stops as soon as deltaX is on the start side for
			// the current direction. Example: with PingPongCount 0, moving right, deltaX is
			// already positive after the first move, so it stops immediately.
			var stopTornado = deltaX <= 0 && _moveSide == UnitBase.Side.Left || deltaX >= 0 && _moveSide == UnitBase.Side.Right;
			if (stopTornado)
			{
				Stop();
				return;
			}
		}
		// The turn uses Profile.AttackDistance. Target scanning uses the camera-derived
		// _attackDistance.
		if ((deltaX >= Profile.AttackDistance && _moveSide == UnitBase.Side.Right) || (deltaX <= -Profile.AttackDistance && _moveSide == UnitBase.Side.Left))
		{
			_pingPongCounter--;
			_moveSide = deltaX < 0 ? UnitBase.Side.Right : UnitBase.Side.Left;
			_velocity = _moveSide == UnitBase.Side.Left ? -Profile.MoveVelocity : Profile.MoveVelocity;
			ScanTargets();
			if (!_targets.Any())
			{
				// With nothing left to hit, the count is zeroed, so the next crossing of the start
				// point ends the sweep.
				_pingPongCounter = 0;
			}
		}
	}

	private void ScanTargets()
	{
		_targets = Global.Instance.AllInteractiveObjects.OfType<ISceneObject>()
			.Where(x =>
			{
				// Candidates must lie within the attack range of the start x, widened by both
				// collider radii. The character, dead units and weapons are excluded.
				if(Mathf.Abs(x.Pos.x - _startPos.x) > _attackDistance + Character.ColliderRadius + x.ColliderRadius)
					return false;
				var unit = x as Unit;
				return x != Character && (unit == null || !unit.IsDead) && !(x is Weapon);
			})
			.ToList();
	}

	private void StratFx()
	{
		if (Profile.CharacterEffectPrefab == null)
			return;
		var effectInfo = new FxMap.EffectAndTransformInfo()
		{
			EffectTransform = Character.transform,
			EffectPrefab = Profile.CharacterEffectPrefab,
			InheritPosition = true,
			InheritionDuration = 999f
		};
		// The effect follows the character's transform and is marked unlimited. StopFx removes it
		// and nulls the reference, so a second call does nothing.
		_effect = FxController.Instance.StartEffect(effectInfo, Character);
		_effect.Unlimited = true;
	}

	private void StopFx()
	{
		if (_effect == null)
			return;
		FxController.Instance.RemoveFx(_effect, true);
		_effect = null;
	}

	public override void Stop()
	{
		base.Stop();
		StopFx();
		if (Character.CurrentWeapon != null)
			Character.CurrentWeapon.gameObject.SetActive(true);
		Character.CurrentState = Unit.UnitState.Idle;
		Character.ResetOpponent();
		MaterialController2.Instance.StopEvent(this);
		// The component destroys itself, so every activation starts from a fresh instance.
		Destroy(this);
	}
}
