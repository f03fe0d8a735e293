/*
 * Timed mode in which a countdown from TimeLimit runs while enemies remain, and hits cost time
 * instead of health. UpdateTimer decrements by the character's delta time and pushes the value to
 * TimeModeWidget. At zero it sets the enemy speed factor to 1 and, if the character lives, resets
 * its event timer and sets it idle. Objectives need every enemy spawned and dead, and every
 * projectile on the character's team.
 */
using System.Linq;
using UnityEngine;

public class TimedMode : GameModeBase<TimedModeProfile>
{
    private float _timer;

    private readonly GUIStyle _timeLabelStyle = new GUIStyle()
	{
		fontSize = 30
	};

	public static TimedMode Instance { get; private set; }

	public float RunVelocity
    {
        get
        {
            return Profile.RunVelocity;
        }
    }

    public bool IsTimerExpired
    {
        get
        {
            return _timer <= 0f;
        }
    }

	public override string ModeName
	{
		get
		{
			return "timed";
		}
	}
	
    public override bool IsLevelObjectivesComplete
    {
        get
        {
	        var enemies = FindObjectsOfType<Enemy>();
	        var isEnemyDead = enemies.All(x => x.IsDead);

	        var isEnemiesSpawned = EnemySpawner.Instance.IsAllEnemiesSpawned;

	        var projectiles = FindObjectsOfType<Projectile>();
	        var isProjectilesCleaned = projectiles.All(x => x.Team == Unit.Team.Character);

	        var result = isEnemyDead && isEnemiesSpawned && isProjectilesCleaned;
            return result;
        }
    }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

    protected override void Update()
	{
	    base.Update();
		this.UpdateTimer();
	}

	private void UpdateTimerView()
	{
		TimeModeWidget.TimeLeft = this._timer;
	}

	private void UpdateTimer()
	{
        if (WarmingController.Instance != null && WarmingController.Instance.IsWarmingPlaying)
        {
            return;
        }

		var currentGlobal = Global.Instance;
		// The countdown pauses once it has expired, during game pause, or once all enemies are
		// spawned and none remain.
		if (this._timer <= 0 || currentGlobal.GamePause || EnemySpawner.Instance.IsAllEnemiesSpawned && !Global.Instance.AllInteractiveObjects.OfType<Enemy>().Any())
		{
			return;
		}

	    this._timer -= currentGlobal.Character.DeltaTime;
		this.UpdateTimerView();
		if (this._timer > 0)
		{
			return;
		}

	    // Clamped so the view and IsTimerExpired see exactly zero.
	    this._timer = 0;

		TimeWarpContoller.Instance.EnemySpeedFactor = 1f;

		MainCharacter mainCharacter = Global.Instance.Character;
		if (mainCharacter.IsDead)
		{
			return;
		}

		mainCharacter.EventTimer.ResetTimer();
		mainCharacter.CurrentState = global::Unit.UnitState.Idle;
	}

	public override void Reset()
	{
        base.Reset();
		this._timer = Profile.TimeLimit;
		TimeModeWidget.FullTime = Profile.TimeLimit;
		TimeModeWidget.TimeLeft = Profile.TimeLimit;
	}

	public override void OnGameGui()
	{
		base.OnGameGui();
		// The cast truncates, so 4.9 seconds shows as 4.
		int seconds = (int)this._timer;
		UnityEngine.Rect rect = new UnityEngine.Rect(20f, 20f, 100f, 30f);
		UnityEngine.GUI.Label(rect, seconds.ToString(), this._timeLabelStyle);
	}

	public int ConvertIncomeDamageToCharacter(int damage)
	{
		if (TimeModeWidget.Instance != null)
		{
			TimeModeWidget.Instance.Hurt();
		}
		// Each hit removes HurtFine seconds. With 5 seconds left and HurtFine 2 the timer drops to
		// 3 and the hit deals 0 damage. A hit at 1 second clamps the timer to 0 and returns the
		// character's full health.
		this._timer -= Profile.HurtFine;
		this._timer = Mathf.Max(0f, this._timer);
		if (this._timer <= 0f)
		{
			return Global.Instance.Character.Health;
		}
		this.UpdateTimerView();
		return 0;
	}
}
