/*
 * Runs a timed warming phase. Starting it puts the character into the Warming state with a random
 * animation from the profile, shows the warming GUI and moves the weapon to the back. Update
 * counts the phase, animation and hit-range timers down until the phase ends, which restores the
 * weapon and stops the GUI. StartWarming and StopWarming run only through the IsWarmingPlaying
 * setter, and only when the value changes.
 */
using System.Linq;
using UnityEngine;

public class WarmingController : MonoBehaviour
{
	// ==========================================================================
	
	public static WarmingController Instance { get; private set; }
	
	// ==========================================================================
	
	public WarmingProfile Profile;

	// ==========================================================================
	
	public GameObject WarmingGuiPrefab { get { return Profile != null ? Profile.WarmingGUIPrefab : null; } }

	// ==========================================================================
	
	public float HitRangeScale { get { return 1 - _hitRangeTimer / Profile.IncreaseHitRangeDuration; } }
	
	// ==========================================================================
	
	private float _timer;
	/// <summary>
	/// Time left of the chosen warming animation; when it reaches zero the character is set back to
	/// Idle.
	/// </summary>
	private float _animationTimer;
	
	/// <summary>
	/// Counts down from IncreaseHitRangeDuration. HitRangeScale is 1 minus the share left, so with
	/// 2 seconds and 1.5 left it is 0.25, rising to 1 at zero.
	/// </summary>
	private float _hitRangeTimer;
	
	private bool _isWarmingPlaying;
	
	// ==========================================================================

	public bool IsWarmingPlaying
	{
		get { return _isWarmingPlaying; }
		set
		{
            if (value == _isWarmingPlaying) return;

			if (value)
			{
				// The flag stays false if StartWarming finds no character, profile, GUI prefab or
				// duration entries.
				_isWarmingPlaying = StartWarming();
			}
			else
			{
				_isWarmingPlaying = value;
				StopWarming();
			}
		}
	}
	
	// ==========================================================================

	public void Init(WarmingProfile warmingProfile)
	{
		Profile = warmingProfile;
	}

	// ==========================================================================
	
	private void Awake()
	{
		Instance = this;
	}

	// ==========================================================================
	
	private void Update()
	{
		UpdateWarming();
	}

	// ==========================================================================
	
	private void UpdateWarming()
	{
		// The timers advance only while warming plays or its timer is above zero.
		if (_timer <= 0 && !IsWarmingPlaying) return;
		
		_hitRangeTimer -= Time.deltaTime;
		_hitRangeTimer = Mathf.Max(_hitRangeTimer, 0);
		
		_timer -= Time.deltaTime;
		_animationTimer -= Time.deltaTime;

		if (_timer <= 0)
			IsWarmingPlaying = false;
		
		if (_animationTimer <= 0) SetIdleAnimation();
	}
	
	// ==========================================================================

	private bool StartWarming()
	{
		var character = Global.Instance.Character;
		
		if (character == null) return false;
		
		if (Profile == null || Profile.WarmingGUIPrefab == null || !Profile.DurationMap.Any()) return false;
		
		_timer = Profile.Duration;
		CombatSceneGuiMap.Instance.StartWarmingGui(
            GameTuturialController.Instance == null
			? WarmingGUI.ShownParts.All : WarmingGUI.ShownParts.ModeNameOnly, true);

		// Random.Range with int arguments excludes 1000, so the index is 0 to 999 modulo the
		// number of entries.
		var animationDuration = Profile.DurationMap[Random.Range(0, 1000) % Profile.DurationMap.Count];
		_animationTimer = animationDuration.Duration;
		var animationType = animationDuration.WarmingType;
		
		character.CurrentState = Unit.UnitState.Warming;
		character.SetAnimation(Unit.MainAnimationState.Warming, (int)animationType, true);
		character.MoveCurrentWeaponToBack();

		_hitRangeTimer = Profile.IncreaseHitRangeDuration;

	    if (GameTuturialController.Instance != null)
	    {
	        GameTuturialController.Instance.StartTutorial();
	    }

	    return true;
	}
	
	// ==========================================================================

	private void StopWarming()
	{
		// If the animation already ran out, UpdateWarming has already set the character to Idle.
		if (_animationTimer > 0)
			SetIdleAnimation();

        if (Global.Instance.Character.CurrentWeapon == null)
            Global.Instance.Character.MoveBackWeaponToCurrent();
		
		CombatSceneGuiMap.Instance.StopWarmingGui();
	}
	
	// ==========================================================================
	
	private static void SetIdleAnimation()
	{
		var character = Global.Instance.Character;
		character.CurrentState = Unit.UnitState.Idle;
	}
	
	// ==========================================================================
}
