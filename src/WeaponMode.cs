/*
 * Game mode that gives the character a weapon of the profile's type with infinite hits and ramps a
 * static speed factor from StartSpeedFactor to EndSpeedFactor over IncreaseSpeedTime. Start plays
 * the background sound and follows effects-volume changes. Reset restarts the ramp and spawns the
 * weapon one frame later. Erase stops the sound and restores the factor to 1 when this is the
 * current instance.
 */
using JetBrains.Annotations;

using UnityEngine;

public class WeaponMode : GameModeBase<WeaponModeProfile>
{
	/// <summary>
	/// Static so the factor can be read without an instance; it keeps its last value until Reset or
	/// Erase sets it to 1.
	/// </summary>
	private static float _weaponModeTimeFactor = 1f;
	private float _timer;

    public FMOD.Studio.EventInstance _backgroundSound;

    public override string ModeName
	{
		get
		{
			return "weapon";
		}
	}

	public static WeaponMode Instance
	{
		get;
		[UsedImplicitly] private set;
	}

	public static float WeaponModeTimeFactor
	{
		get
		{
			return _weaponModeTimeFactor;
		}
		private set
		{
			_weaponModeTimeFactor = value;
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	protected override void Start()
	{
		base.Start();
        SoundController.Instance.OnEffectsVolumeChanged += OnEffectsVolumeChanged;
        _backgroundSound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Background);
        MaterialController2.Instance.CurrentSceneMode = CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.WeaponMode;
    }

    private void OnDestroy()
    {
        SoundController.Instance.OnEffectsVolumeChanged -= OnEffectsVolumeChanged;
    }

    private void OnEffectsVolumeChanged(bool value)
    {
        // With no sound playing, turning effects on starts it, and turning them off does nothing.
        if (_backgroundSound == null)
        {
            if (value == false)
            {
                return;
            }
            _backgroundSound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Background);
        }

        // The sound is muted or restored by volume rather than stopped.
        _backgroundSound.setVolume(value ? 1.0f : 0.0f);
    }

    private void CreateWeapon()
	{
		if (Profile.WeaponType == null)
		{
			return;
		}
		Scoring.Instance.LockState = true;
		// Scoring's LockState is set around the spawn and released right after.
		Weapon weapon = Weapon.SpawnWeapon(Profile.WeaponType, Global.Instance.Character, true);
		Scoring.Instance.LockState = false;
		if (weapon != null)
		{
			weapon.InfinityHits = true;
		}
	}

	public override void Erase()
	{
		if (Instance == this)
		{
            if (_backgroundSound != null)
            {
                _backgroundSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
            Instance = null;
			WeaponModeTimeFactor = 1f;
		}
		base.Erase();
	}

	protected override void Update()
	{
		base.Update();
		UpdateWeaponTimeFactor();
	}

	private void UpdateWeaponTimeFactor()
	{
		// A ramp time under 0.0001 skips the update, keeping the division below off zero and
		// leaving the factor unchanged.
		if (Instance != this || Profile.IncreaseSpeedTime < 0.0001f)
		{
			return;
		}
		_timer += Time.deltaTime;
		// The clamp keeps the ratio within 0 to 1, e.g. from 1 to 2 over 10 seconds, 5 seconds in
		// gives 1.5.
		_timer = Mathf.Clamp(_timer, 0f, Profile.IncreaseSpeedTime);
		WeaponModeTimeFactor = Mathf.Lerp(Profile.StartSpeedFactor, Profile.EndSpeedFactor, _timer / Profile.IncreaseSpeedTime);
	}

	public override void Reset()
	{
		base.Reset();
		WeaponModeTimeFactor = 1f;
		_timer = 0f;
		// The coroutine yields null once, so the weapon appears on the next frame.
		StartCoroutine(CreateWeaponDelayed());
	}

	private System.Collections.IEnumerator CreateWeaponDelayed()
	{
		yield return null;
		CreateWeapon();
	}

}
