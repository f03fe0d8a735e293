using System.Linq;
using UnityEngine;

/// <summary>
/// Turns every living enemy into the profile's gray variant for SkillTimer. While active, each
/// enemy kill raises the score multiplier by one. Execute stores itself in the static Instance,
/// swaps the prefabs and registers as an interactive-object listener. Stop ends the material event
/// and unregisters.
/// </summary>
public class WeaknessBuff : BuffBase<WeaknessBuffProfile>, IInteractiveObjectListener
{
	public EnemyProfile GrayEnemyProfile;
	public static WeaknessBuff Instance;

	public override bool IsReadyToExecute { get { return true; } }

	public override void Execute()
	{
		base.Execute();
		Instance = this;
		GrayEnemyProfile = Profile.GrayEnemyProfile;
		// ToArray takes a snapshot, because ReplacePrefab may change AllInteractiveObjects during
		// the loop.
		var enemies = Global.Instance.AllInteractiveObjects.OfType<Enemy>().ToArray();
		foreach (var e in enemies)
		{
			if(!e.IsDead)
			e.ReplacePrefab(Profile.GrayEnemyProfile);
		}

		Timer = Profile.SkillTimer;
		MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.Weakness, this);
		InteractiveObjectListener.AddInteractiveObjectListener(this);
		SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, 12);
	}

	public override void Stop()
	{
		base.Stop();
		MaterialController2.Instance.StopEvent(this);
		InteractiveObjectListener.RemoveInteractiveObjectListener(this);
	}

	public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
	{
		if (interactiveObject is Enemy)
		{
			// The score lock is lifted only around the increment and then put back to its previous
			// value. The multiplier rises even while scoring is locked, and the lock state is left
			// as it was.
			var old = Scoring.Instance.LockState;
			Scoring.Instance.LockState = false;
			Scoring.Instance.ScoreMultiplier++;
			Scoring.Instance.LockState = old;
		}
	}

	public void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject)
	{
	}

	public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
	{
	}

	public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
	{
	}
}
