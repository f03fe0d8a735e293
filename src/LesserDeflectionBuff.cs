/*
 * Gives the character a shield that reflects a limited number of hits and breaks on the first hit
 * it may not reflect. Init loads the hit count from the profile. Execute starts the shield's
 * material event, sound and character effects, and AllowReflectHit decides each incoming hit and
 * spends the count. Every path that ends the shield calls Stop and then CallDestoy, and Stop
 * removes the effects that Execute stored.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LesserDeflectionBuff : BuffBase<LesserDeflectionBuffProfile>
{
	private int _hitCount;
	private List<FxController.ParticleSystemContainer> _effects;

	public override bool IsReadyToExecute
	{
		get { return true; }
	}

	public override bool CanBeParallellyExecuted
	{
		get { return true; }
	}

	public override void Execute()
	{
		base.Execute();

		// GetComponents counts every instance on this object, including this one, so a second copy
		// destroys itself here. It returns before _effects is filled.
		if (GetComponents<LesserDeflectionBuff>().Count() != 1)
		{
			CallDestoy();
			return;
		}

		MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.LesserDeflection, this);

		SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 8);

		_effects = Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.LesserDeflection);
		foreach (var effect in _effects)
		{
			effect.Unlimited = true;
			// The effects are marked unlimited and given an identity rotation, so they last until
			// Stop removes them.
			effect.Effect.transform.rotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Returns true when the hit is reflected. A spent shield, or a dealer that is neither an Enemy
	/// nor a Projectile, breaks the shield.
	/// </summary>
	public bool AllowReflectHit(ISceneObject damageDealer, int damage)
	{
		if (_hitCount <= 0)
		{
			Stop();
			CallDestoy();
			Character.OnFxEvent(FxEventMapProfile.FxEvent.LesserDeflectionBadHit, true);
			return false;
		}

		var enemy = damageDealer as Enemy;
		var projectile = damageDealer as Projectile;
		if (enemy == null && projectile == null)
		{
			Stop();
			CallDestoy();
			Character.OnFxEvent(FxEventMapProfile.FxEvent.LesserDeflectionBadHit, true);
			return false;
		}
		// && binds tighter than ||. A projectile is reflected only under ReflectFromAll. An enemy
		// is also reflected when it is a boss and ReflectHitOnlyFromBoss is set, or when its
		// profile is listed.
		if (Profile.ReflectFromAll
		    || (enemy != null &&
		        (Profile.ReflectHitOnlyFromBoss && enemy.IsBoss || Profile.EnemyProfiles.Contains(enemy.Profile))))
		{
			// Example: with ReflectedHitCount 2, the first reflected hit leaves 1. The second
			// leaves 0, ends the shield and still returns true.
			_hitCount--;
			if (_hitCount <= 0)
			{
				Stop();
				CallDestoy();
			}
			Character.OnFxEvent(FxEventMapProfile.FxEvent.LesserDeflectionDefendedHit, true);
			if (enemy != null)
				{
					// The coroutine runs on the enemy, so destroying this buff on the last hit
					// does not cut off the enemy's material reset.
					enemy.StartCoroutine(EnemyMaterialCoroutine(enemy));
				}
			SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 19);
			return true;
		}
		else
		{
			Stop();
			CallDestoy();
			Character.OnFxEvent(FxEventMapProfile.FxEvent.LesserDeflectionBadHit, true);
			SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 20);
			CombatCamera.Instance.OnShakeEvent(CameraShakerMap.ShakeEvent.LesserDeflectionDestroy);
			return false;
		}
	}

	private IEnumerator EnemyMaterialCoroutine(Enemy enemy)
	{
		var matHandler = new[] {enemy.GetComponent<MaterialHandler2>()};
		MaterialController2.Instance.StopEvent(enemy);
		MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.LesserDeflectionEnemy, enemy, matHandler);
		// The wait length is read from Profile before yielding. The null check afterwards covers
		// an enemy destroyed during the wait.
		yield return new WaitForSeconds(Profile.EnemyMaterialChangeTimer);
		if(enemy != null)
		MaterialController2.Instance.StopEvent(enemy);
	}

	public override bool Init(BuffProfile buffProfile)
	{
		if (!base.Init(buffProfile))
			return false;

		// Unlike the other buffs here, Timer gets 1e20 rather than a profile duration, and the
		// shield ends through the hit count instead.
		_hitCount = Profile.ReflectedHitCount;
		Timer = 1e20f;

		return true;
	}

	public override void Stop()
	{
		MaterialController2.Instance.StopEvent(this);
		// This assumes Execute has filled _effects.
		foreach (var effect in _effects)
		{
			FxController.Instance.RemoveFx(effect, true);
		}
		base.Stop();
	}
}
