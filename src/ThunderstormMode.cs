/*
 * Thunderstorm mode that plays a looping background sound, creates rain and lightning effects, and
 * switches the scene between dark and light materials. Each profile timer drives a
 * ThunderModeTimer, which waits a random time, then plays a random number of flashes, each lit for
 * a random duration and dark for a random pause, then rerolls. Update advances all timers and
 * lights the scene while any timer is lit, unless a critical-death buff is running. A timer
 * turning lit calls EmitThunder, which bursts every lightning particle system and plays a sound.
 */
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using UnityEngine;

public class ThunderstormMode : GameModeBase<ThunderstormModeProfile>
{
    public EventInstance _backgroundSound;

    /// <summary>
    /// Set in Awake; ThunderModeTimer reaches EmitThunder through it.
    /// </summary>
    public static ThunderstormMode Instance;

    private class ThunderModeTimer
    {
        private readonly ThunderstormModeProfile.ThunderTimer _timerProfile;

        private float[] _thunderPauses;
        private float[] _thunderDurations;
        private float[] _thunderBrightness;

        private float _waitDuration;

        private int _currentThunder;
        private int _lastThunder;

        private bool _isThunderEnabled;

        public bool IsThunderEnabled
        {
            get
            {
                return _isThunderEnabled;
            }
            private set
            {
                // EmitThunder runs only when the timer goes from unlit to lit, not on every frame
                // a flash stays on.
                if (value && !_isThunderEnabled)
                {
                    ThunderstormMode.Instance.EmitThunder();
                }

                _isThunderEnabled = value;
            }
        }

        public ThunderModeTimer(ThunderstormModeProfile.ThunderTimer thunderTimer)
        {
            this._timerProfile = thunderTimer;
            this.Reset();
        }

        private void Reset()
        {
            if (_timerProfile == null)
            {
                return;
            }

            _currentThunder = 0;
            // Random.Range with ints excludes the upper bound, so the +1 makes MaxNumberFlash
            // reachable. A min of 2 and a max of 4 give 2, 3 or 4 flashes.
            int thunders = UnityEngine.Random.Range(_timerProfile.MinNumberFlash, _timerProfile.MaxNumberFlash + 1);
            _thunderPauses = new float[thunders];
            _thunderDurations = new float[thunders];
            _waitDuration = UnityEngine.Random.Range(_timerProfile.MinWaitDuration, _timerProfile.MaxWaitDuration);
            _thunderBrightness = new float[thunders];
            for (var index = 0; index < thunders; index++)
            {
                _thunderPauses[index] = UnityEngine.Random.Range(_timerProfile.MinPauseFlash, _timerProfile.MaxPauseFlash);
                _thunderDurations[index] = UnityEngine.Random.Range(_timerProfile.MinThunderDuration, _timerProfile.MaxThunderDuration);
                _thunderBrightness[index] = UnityEngine.Random.Range(_timerProfile.MinFlashBrightness, _timerProfile.MaxFlashBrightness);
            }
        }

        public void Update(float deltaTime)
        {
            // No flash runs during the wait; the frame the wait expires turns the first flash on
            // and returns.
            if (_waitDuration > 0)
            {
                _waitDuration -= deltaTime;
                if (_waitDuration <= 0)
                {
                    this.IsThunderEnabled = true;
                }
                return;
            }

            // Each flash burns its duration while lit, then its pause while dark. Once the
            // duration runs out, the same frame can already start the pause and end dark.
            if (_thunderDurations[_currentThunder] > 0)
            {
                _thunderDurations[_currentThunder] -= deltaTime;
                this.IsThunderEnabled = true;
            }

            if (_thunderDurations[_currentThunder] <= 0 && _thunderPauses[_currentThunder] > 0)
            {
                _thunderPauses[_currentThunder] -= deltaTime;
                this.IsThunderEnabled = false;
            }

            if (_thunderPauses[_currentThunder] <= 0)
            {
                _currentThunder++;
            }

            // After the last flash the timer rerolls the wait, the flash count and all per-flash
            // values for the next burst.
            if (_currentThunder == _thunderDurations.Length)
            {
                this.Reset();
            }
        }
    }

    private List<ThunderModeTimer> _timers = new List<ThunderModeTimer>();
    private bool _isThunderEnabled;
    private bool IsThunderEnabled
    {
        get
        {
            return _isThunderEnabled;
        }
        set
        {
            // Materials switch only when the combined lit state actually changes.
            if (value == _isThunderEnabled)
            {
                return;
            }

            _isThunderEnabled = value;
            MaterialController2.Instance.CurrentSceneMode = IsThunderEnabled
                ? CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.ThunderstormLight
                : CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.ThunderstormDark;
        }
    }

    private List<ParticleSystem> _lightningEffects = new List<ParticleSystem>();

	public override string ModeName
	{
		get
		{
			return "thunder";
		}
	}

	public override void Reset()
	{
		base.Reset();
		this.InitTimers();
	    CombatCamera.Instance.CreateBackgroundEffect(FxEventMapProfile.FxEvent.ThunderstormRain, null);
	    CombatCamera.Instance.CreateBackgroundEffect(FxEventMapProfile.FxEvent.ThunderstormLightning, effects =>
	    {
	        // The lightning list is filled in this callback when the background effect is created;
	        // until then EmitThunder emits no particles.
	        this._lightningEffects = effects.SelectMany(c => c.Effect.GetComponentsInChildren<ParticleSystem>()).ToList();
	    });
	}

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        SoundController.Instance.OnEffectsVolumeChanged -= OnEffectsVolumeChanged;
    }

	protected override void Start()
	{
		base.Start();
		this.InitTimers();
	    SoundController.Instance.OnEffectsVolumeChanged += OnEffectsVolumeChanged;
	    // The looping background sound is kept so the volume handler and Erase can reach it.
	    _backgroundSound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Background, 1);
	    MaterialController2.Instance.CurrentSceneMode = CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.ThunderstormDark;
	}

    private void OnEffectsVolumeChanged(bool value)
    {
        // If no background sound exists, one is started only when effects are turned on. An
        // existing instance is never stopped here, only set to volume 0 or 1.
        if (_backgroundSound == null)
        {
            if (value == false)
                return;
            _backgroundSound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Background, 1);
        }

        _backgroundSound.setVolume(value ? 1f : 0f);
    }

    protected override void Update()
	{
        base.Update();
        float deltaTime = Global.Instance.Character.DeltaTime;

        // A near-zero character delta time skips timer updates, so flashes freeze while the
        // character's time is stopped.
        if (deltaTime > 0.00001f)
        {
            foreach (var timer in this._timers)
            {
                timer.Update(deltaTime);
            }
        }

        // While a critical-death buff runs, the scene mode is left as it is.
        var isCriticalDeath = AbstractBuff.ExecutedBuffs.Any(b => b is CriticalDeathBuff);
        if (!isCriticalDeath)
        {
            this.IsThunderEnabled = _timers.Any(x => x.IsThunderEnabled);
        }		
	}

    private void InitTimers()
    {
        this._timers = Profile.TunderTimers.Select(x => new ThunderModeTimer(x)).ToList();
    }

    public void EmitThunder()
    {
        foreach (var item in _lightningEffects)
        {
            item.Emit(1);
        }

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Background, 2);
    }

    public override void Erase()
    {
        if (_backgroundSound != null)
        {
            // The background sound is stopped immediately, before the component is destroyed.
            _backgroundSound.stop(STOP_MODE.IMMEDIATE);
        }
        base.Erase();
    }
}
