/*
 * Feeds player actions into a ComboTree and applies the buffs of completed combos. Awake loads the
 * combo profiles that have a buff into the tree, and Update advances the tracer timers. Iterate
 * passes each action in and schedules a coroutine that adds each matched combo's buff to the
 * character and reports the combo to scoring.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ComboController : MonoBehaviour, IBuffStarter
{
	// ==========================================================================
	
	public static ComboController Instance { get; private set; }
	
	// ==========================================================================

	private ComboTree _comboTree = new ComboTree();
	
	// ==========================================================================
	
	private void Awake()
	{
        Instance = this;
		LoadCombos();
	}

	// ==========================================================================

	private void OnDestroy()
	{
        // Instance is cleared only while it still points here, so another controller's
        // registration survives this one's destruction.
        if (Instance == this)
        {
		    Instance = null;
        }
	}
	
	// ==========================================================================

	private void Update()
	{
		// Tracer timers use the character's time-warped delta, so combo time limits scale with
		// that factor.
		var deltaTime = Time.deltaTime * TimeWarpContoller.Instance.CharacterTimeWarpFactor;
        _comboTree.Update(deltaTime);
	}
	
	// ==========================================================================\
    
	public void Iterate(ComboProfile.ComboAction.ActionType actionType)
    {
	    // Actions are ignored during a tutorial, when the mode forbids combos, when
	    // AbstractBuff.CalculateKilledUnitsAll is false, or when there is no character; existing
	    // tracers are left as they are.
	    if (GameTuturialController.Instance != null) return;

	    var mode = Global.Instance.CurrentGameMode;
		if (mode != null && !mode.BaseProfile.IsCombosAllowed) return;
		
		if (!AbstractBuff.CalculateKilledUnitsAll) return;

		if (Global.Instance.Character == null) return;

		var combos = _comboTree.IterateAction(actionType);
		if (combos != null)
		{
		    StartCoroutine(DelayExecuteCombos(combos));
		}
    }

    private IEnumerator DelayExecuteCombos(ICollection<ComboProfile> combos)
    {
        // Buffs are applied 0.1 seconds of scaled time after the action that completed them.
        yield return new WaitForSeconds(0.1f);
        foreach (var combo in combos)
        {
            ExecuteCombo(combo);
        }
    }

	// ==========================================================================
	
	public void ResetComboSequence()
	{
		_comboTree.ResetTracers();
	}

	// ==========================================================================
	
	private void ExecuteCombo(ComboProfile combo)
	{
		var character = Global.Instance.Character;
		character.AddReadyBuff(combo.Buff, this);

		character.CurrentScoring.OnComboComplete(combo);
	}

	// ==========================================================================
	
	private void LoadCombos()
	{
		_comboTree = new ComboTree();
		var combos = Resources.LoadAll<ComboProfile>("DesignData/Combos");
		if (combos == null  || !combos.Any()) return;
		
		foreach (var combo in combos.Where(x => x.Buff != null))
		{
			_comboTree.AddComboProfile(combo);
		}
	}

    // ==========================================================================

    public void OnBuffComplete()
    {
    }
	
	// ==========================================================================
}
