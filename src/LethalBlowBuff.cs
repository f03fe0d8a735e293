/*
 * Turns the character's next few hits into instant kills. Execute loads the hit count and
 * registers the buff as an interactive-object listener. Each kill or hurt event on an enemy goes
 * through UseBuff, which kills the enemy, spends one hit and ends the buff at zero. The time warp
 * and FOV change start only on the first kill. The listener is removed in OnDestroy, not in Stop.
 */
using System.Collections.Generic;

public class LethalBlowBuff : BuffBase<LethalBlowBuffProfile>, IInteractiveObjectListener
{
	private int _hitCount;
	private Enemy _lastEnemy;
	private List<FxController.ParticleSystemContainer> _characterEffect;
	private bool _isMaterialschanged = false;

	public override bool IsReadyToExecute { get { return true; } }

	public override bool IsCanKillFlippers { get { return true; } }

	public override bool KilledEnemiesDropWeapons { get { return false; } }

	public override bool CanStartBossFight { get { return false; } }

	public override bool DestroyOnMissOrHurt { get { return true; } }

	public override bool CalculateKilledUnits { get { return false; } }

	public override bool IsReadyToTimeWarp { get { return false; } }

	public override bool IsReadyToFovChange { get { return false; } }

	public override void Execute()
	{
		base.Execute();
		
		_hitCount = Profile.HitCount;
		InteractiveObjectListener.AddInteractiveObjectListener(this);
		_characterEffect = Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.LethalBlowCharacter);
		ChangeMaterial();

		// A profile HitCount of zero or less ends the buff at once, after the effects above have
		// started. Stop then removes them.
		if (_hitCount <= 0)
		{
			Stop();
			CallDestoy();
		}

		SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 9);
	}

	protected override void OnDestroy()
	{
		// Unregistering here stops listener callbacks from reaching a destroyed component.
		InteractiveObjectListener.RemoveInteractiveObjectListener(this);
		base.OnDestroy();
	}

	void ChangeMaterial()
	{
		// The flag makes sure the LethalBlow material event starts only once per instance.
		if (_isMaterialschanged)
			return;
		MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.LethalBlow, this);
		_isMaterialschanged = true;
	}

	public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
	{
		UseBuff(interactiveObject);
	}

	public void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject)
	{
	}

	public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
	{
		UseBuff(interactiveObject);
	}

	private void UseBuff(IInteractiveObject interactiveObject)
	{
		// Events that arrive before execution or during a boss fight do not spend a hit.
		if (Global.Instance.IsBossFight || !IsExecuted)
			return;

		var enemy = interactiveObject as Enemy;
		// Skipping _lastEnemy means a hurt event and a kill event for the same enemy spend only
		// one hit. Enemies last hurt by a projectile are ignored.
		if (enemy == null || enemy == _lastEnemy || enemy.LastHurtedProjectile != null)
			return;

		_lastEnemy = enemy;
		enemy.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.LethalBlowExplosion);
		enemy.LockAnimationChange = true;
		enemy.RemoveAllWeapons();
		enemy.InstantKill(Scoring.HitType.SkillHit);
		Destroy(enemy.gameObject);

		// The count still equals HitCount only before the first decrement, so the warp and FOV
		// change start once. Example: with HitCount 3, the kills leave 2, 1, then 0, and the buff
		// stops.
		if (_hitCount == Profile.HitCount)
		{
			StartTimeWarp();
			StartFovChange();
		}

		_hitCount--;
		SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 24);
		if (_hitCount == 0)
		{
			Stop();
			CallDestoy();
		}
	}
	
	void DelayedStop()
	{
	}

	public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
	{
	}

	public override void Stop()
	{
		MaterialController2.Instance.StopEvent(this);
		// _characterEffect is null when Stop runs before Execute, so it is checked.
		if (_characterEffect != null)
		{
			foreach (var effect in _characterEffect)
			{
				FxController.Instance.RemoveFx(effect, true);
			}
		}
		base.Stop();
	}
}
