/*
 * Runs a level scenario's spawn timeline. Each frame it advances a scaled level clock and works
 * through the scenario's ordered timeline events, which spawn enemies, change time-warp settings
 * or queue shooters. Non-shooter enemies are created at once, SpawnRange to the left or right of
 * the player, and given weapons. Shooter spawns go into a queue keyed by character time, and
 * UpdateShooterQueue releases them when that time is reached. As an interactive object listener,
 * it lowers the on-scene count when units leave, clears last-spawned references and checks whether
 * the level is complete. The clock stays still until SetLevel has run, and Reset needs a level to
 * be set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemySpawner : MonoBehaviour, IInteractiveObjectListener
{
    /// <summary>
    /// A queued shooter spawn: the event and the character time at which it should appear.
    /// IsSpawned marks entries fired during the foreach, so they can be removed after it ends
    /// rather than while the list is being enumerated.
    /// </summary>
    private class SpawnEventPair
    {
        public SpawnEvent SpawnEvent;
        public float SpawnTime;

        public bool IsSpawned;
    }

    /// <summary>
    /// How much _spawnCompensationFactor grows per scaled second while the clock catches up on
    /// banked time.
    /// </summary>
    public const float CompensationSpeedPerSecond = 2f;

    public bool Pause;
    public float SpawnRange = 5f;
    public float AdditionalRange = 0.5f;
    /// <summary>
    /// Has one slot per UnitBase.Side value, indexed by the side cast to int.
    /// OnInteractiveObjectStarted fills it, and a slot is cleared when its unit leaves.
    /// </summary>
    private readonly Unit[] _lastSpawnedUnit = new Unit[Enum.GetValues(typeof (UnitBase.Side)).Length];
    public int MaxEnemiesOnTheScene = 10;

    private int _spawnedItemsCount;
    private int _spawnedEnemiesCount;
    public float CurrentTime;
    /// <summary>
    /// Matches CurrentTime after every tick. Spawns are only tried when the two are approximately
    /// equal, so if something outside changes CurrentTime between frames, spawning is skipped for
    /// that tick.
    /// </summary>
    private float _OldCurrentTime;
    /// <summary>
    /// UpdateTimer clears this after reading it, so it must be set again each frame to keep the
    /// clock stalled.
    /// </summary>
    public bool IsAnyEnemyBehindTheSpawnRange;
    private float _spawnCompensationFactor = 1f;
    /// <summary>
    /// Scaled time banked while the clock was stalled, which is paid back by running the clock
    /// faster.
    /// </summary>
    private float _timerCompensator;
    private readonly List<SpawnEventPair> _shooterQueue = new List<SpawnEventPair>();

    public int DefaultPlayerHealth
    {
        get
        {
            // If no scenario is set yet, the default is 10.
            return CurrentLevelScenario != null
                ? CurrentLevelScenario.CharacterHealth
                : 10;
        }
    }

    public LevelScenario CurrentLevelScenario { get; private set; }

    public static EnemySpawner Instance { get; private set; }

    public bool IsAllItemsSpawned
    {
        get
        {
            // Both counts need CurrentLevelScenario to be set; before that, reading them throws.
            return _spawnedItemsCount >= CurrentLevelScenario.SpawnEvents.Count;
        }
    }

    public bool IsAllEnemiesSpawned
    {
        get
        {
            return _spawnedEnemiesCount >= CurrentLevelScenario.SpawnEvents.Count;
        }
    }

    public int EnemiesFullCount { get; private set; }

    public string LevelName { get; private set; }

    public Unit[] LastSpawnedUnit
    {
        get { return _lastSpawnedUnit; }
    }

    public int EnemiesOnTheScene { get; private set; }

    public float DefaultTimeFactor
    {
        get { return CurrentLevelScenario == null ? 1f : CurrentLevelScenario.DefaultWarpFactor; }
    }

    public float ChainingFactor
    {
        get { return CurrentLevelScenario == null ? 1f : CurrentLevelScenario.ChainingFactor; }
    }

    public bool HasUnspawnerShooters
    {
        get { return _shooterQueue.Any(); }
    }

    private void Awake()
    {
        // The most recent Awake becomes the instance. OnDestroy only clears it if it still points
        // here.
        Instance = this;
    }

    private void Start()
    {
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        _OldCurrentTime = CurrentTime;
    }

    private void OnDestroy()
    {
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        if (Instance == this)
            Instance = null;
    }

    private void Update()
    {
        // The timer runs first, so a shooter it queues this frame with a time already due is
        // released in the same frame.
        UpdateTimer();
        UpdateShooterQueue();
    }

    public void SetLevel(LevelScenario levelScenario)
    {
        CurrentLevelScenario = levelScenario;
        GameTuturialController.Init(gameObject, levelScenario.Tutorial);

        EnemiesFullCount = levelScenario.SpawnEvents.Count;
        LevelName = levelScenario.name;
        if (levelScenario.GameMode is BossModeProfile)
        {
            CombatSceneGuiMap.Instance.ShowBossGui();
        }

        if (levelScenario.GameMode is WeaponModeProfile || levelScenario.GameMode is DefenderModeProfile)
        {
            CombatSceneGuiMap.Instance.HideSkills();
        }

        // Timed-mode GUI is set up for every level, on or off.
        CombatSceneGuiMap.Instance.InitTimedModeGui(levelScenario.GameMode is TimedModeProfile);

        // The warp controller gets the scenario's chaining factor here, and again in Reset.
        TimeWarpContoller.Instance.ChainingFactor = ChainingFactor;

        AchievementController.Instance.CurrentLevelName = levelScenario.name;
    }

    public void Reset()
    {
        CurrentTime = _OldCurrentTime = 0f;

        // Only the references are cleared; the array keeps one slot per side.
        for (int i = 0; i < LastSpawnedUnit.Count(); i++)
            LastSpawnedUnit[i] = null;

        EnemiesOnTheScene = 0;
        _spawnedItemsCount = 0;
        _spawnedEnemiesCount = 0;

        RecalcSpawnedCount();
        Pause = false;

        TimeWarpContoller.Instance.ChainingFactor = ChainingFactor;
        // Needs a scenario, since this reads CurrentLevelScenario without a null check.
        TimeWarpContoller.Instance.EnemySpeedFactor = CurrentLevelScenario.EnemySpeedFactor;
        TimeWarpContoller.Instance.WarpFactor = 1f;

        // Shooters still waiting from a previous run are dropped.
        _shooterQueue.Clear();
    }

    private void UpdateTimer()
    {
        var global = Global.Instance;
        var player = global.Character;

        // While any of these hold, the clock does not move and nothing is spawned or banked.
        if (global.GamePause || Pause || CurrentLevelScenario == null || global.CurrentBoss != null || AbstractBuff.HasSpecialAnimationAny)
        {
            return;
        }

        if (GameTuturialController.Instance != null && GameTuturialController.Instance.IsEnemiesLocked)
        {
            return;
        }

        if (WarmingController.Instance.IsWarmingPlaying)
        {
            return;
        }

        if (player.IsHurting)
        {
            return;
        }

        float timeFactor = TimeWarpContoller.Instance.EnemyFullTimeFactor;

        // Scaled time for this tick, in level-clock units.
        float deltaTime = timeFactor*Time.deltaTime;

        // While stalled, time is banked instead of spent. Example: 1 s is banked, then deltaTime
        // is 0.1 per tick. Tick 1 uses factor 1, advancing 0.1; the factor becomes 1.2 and the
        // bank 0.9. Tick 2 advances 0.12; the factor becomes 1.4 and the bank 0.78. The factor is
        // set back to 1 only when an enemy spawns.
        if (IsAnyEnemyBehindTheSpawnRange)
        {
            _timerCompensator += deltaTime;
            IsAnyEnemyBehindTheSpawnRange = false;
            return;
        }
        else
        {
            if (_timerCompensator > 0f)
            {
                float lastDeltaT = deltaTime;

                deltaTime *= _spawnCompensationFactor;
                _spawnCompensationFactor += CompensationSpeedPerSecond*lastDeltaT;

                _timerCompensator -= deltaTime;
            }
        }

        bool spawned = false;

        // At the cap, the clock also stops until an enemy leaves.
        if (EnemiesOnTheScene >= MaxEnemiesOnTheScene)
        {
            return;
        }

        // Events are used strictly in list order. The first one not yet due ends the scan, so a
        // later entry waits even if its time is earlier.
        while (_spawnedItemsCount < CurrentLevelScenario.AllEvents.Count)
        {
            if (EnemiesOnTheScene >= MaxEnemiesOnTheScene)
                break;

            TimelineEvent spawnEvent = CurrentLevelScenario.AllEvents[_spawnedItemsCount];
            // Looks ahead: an event is taken if it falls due by the end of this tick.
            if (spawnEvent.SpawnTime <= CurrentTime + deltaTime)
            {
                var enemySpawnEvent = spawnEvent as SpawnEvent;
                if (enemySpawnEvent != null)
                {
                    // The result is combined into one value for the whole tick. A failed Spawn
                    // still advances _spawnedItemsCount below, so that event is never tried again.
                    spawned |= Mathf.Approximately(_OldCurrentTime, CurrentTime) && Spawn(enemySpawnEvent);
                    if (spawned)
                    {
                        _spawnedEnemiesCount++;
                        _spawnCompensationFactor = 1f;
                        // Outside defender mode, only enemies without a projectile weapon count
                        // toward the on-scene cap; queued shooters are not counted.
                        if (DefenderMode.Instance == null)
                        {
                            if (enemySpawnEvent.WeaponType == null || enemySpawnEvent.WeaponType.Projectile == null)
                            {
                                EnemiesOnTheScene++;
                            }
                        }
                    }
                }
                else
                    if (spawnEvent is AccelerationEvent)
                    {
                        var acceler = (spawnEvent as AccelerationEvent);
                        SetAccel(acceler.SpeedFactor, acceler.WarpFactor);
                    }
                    else
                        if (spawnEvent is LoopingEvent)
                        {
                            var looping = (spawnEvent as LoopingEvent);
                            SetLooping(looping.TrackName);
                        }


                // Every event that is handled is consumed, whatever its type.
                _spawnedItemsCount++;
            }
            else
            {
                break;
            }
        }

        if (spawned)
        {
            RecalcSpawnedCount();
        }

        CurrentTime += deltaTime;
        // Keeps the old time in step, so the next tick's Approximately check passes unless
        // CurrentTime is changed from outside.
        _OldCurrentTime = CurrentTime;
    }

    private void UpdateShooterQueue()
    {
        // Queued shooters are held while the character is dead.
        if (Global.Instance != null && Global.Instance.Character != null && Global.Instance.Character.IsDead)
        {
            return;
        }

        bool needRemove = false;
        foreach (var spawnEvent in _shooterQueue)
        {
            // SpawnTime is compared with character time, not the level clock.
            if (spawnEvent.SpawnTime > TimeWarpContoller.Instance.CharacterTime)
                continue;
            spawnEvent.IsSpawned = true;
            needRemove = true;
            SpawnShooter(spawnEvent.SpawnEvent.EnemyType, spawnEvent.SpawnEvent.SpawnSide, spawnEvent.SpawnEvent.WeaponType);
        }
        if (needRemove)
            _shooterQueue.RemoveAll(x => x.IsSpawned);
    }

    private bool Spawn(SpawnEvent spawnEvent)
    {
        // && binds tighter than ||, so this is true when the event has a projectile weapon, or in
        // defender mode.
        bool b_ShooterOrDefender = spawnEvent.WeaponType != null && spawnEvent.WeaponType.Projectile != null || DefenderMode.Instance != null;
        // While WeaknessBuff is active, shooters are also spawned directly, using its gray
        // profile.
        if (WeaknessBuff.Instance != null || !b_ShooterOrDefender)
        {
            EnemyProfile spawnedEnemyProfile = WeaknessBuff.Instance == null ? spawnEvent.EnemyType : WeaknessBuff.Instance.GrayEnemyProfile;
            var unit = SpawnEnemy(spawnedEnemyProfile, spawnEvent.SpawnSide);
            if (unit == null)
                return false;
            // Front weapon: the defender weapon in defender mode, otherwise none for shooters,
            // otherwise the event's weapon. Back weapon: the event's weapon for shooters or
            // defenders, otherwise BackWeaponType.
            if (DefenderMode.Instance != null)
                Weapon.SpawnWeapon(DefenderMode.Instance.Profile.EnemyWeaponType, unit, true);
            else
            Weapon.SpawnWeapon(b_ShooterOrDefender ? null : spawnEvent.WeaponType, unit, true);
            Weapon.SpawnWeapon(b_ShooterOrDefender ? spawnEvent.WeaponType : spawnEvent.BackWeaponType, unit, false);
            unit.ApplySpawnEvent(spawnEvent);
        }
        else
        {
            // Shooter path: a spawn time is worked out so the projectile reaches its throw
            // distance in time.
            var projectileSpeed = DefenderMode.Instance != null ? DefenderMode.Instance.Profile.EnemyWeaponType.Projectile.EnemyFlightVelocity : spawnEvent.WeaponType.Projectile.EnemyFlightVelocity;
            var enemyProfile = spawnEvent.EnemyType.CommonProfile;
            // Example: SpawnRange 5 and a random throw distance of 1 give a distance of 4.
            float distanceToAttacker = SpawnRange - UnityEngine.Random.Range(enemyProfile.MinThrowProjectileDistance, enemyProfile.MaxThrowProjectileDistance);
            // The clamp keeps the division below from ever being by zero or a negative speed.
            float projectileGlobalSpeed = Mathf.Clamp(projectileSpeed * TimeWarpContoller.Instance.EnemySpeedFactor, 0.01f, 9999f);
            var lastSpawnEvent = _shooterQueue.LastOrDefault(p => p.SpawnEvent.SpawnSide == spawnEvent.SpawnSide);
            // With a distance of 4, a speed of 2 and a jump time of 0.5, the shooter appears 4/2 -
            // 0.5 = 1.5 s after the current character time.
            var spawnTime = distanceToAttacker / projectileGlobalSpeed - enemyProfile.ShooterJumpTime + TimeWarpContoller.Instance.CharacterTime;
            if (lastSpawnEvent != null)
            {
                // On the same side, shooters are spaced by at least DistanceBetweenProjectiles at
                // projectile speed after the last queued one.
                spawnTime = Mathf.Max(lastSpawnEvent.SpawnTime + enemyProfile.DistanceBetweenProjectiles / projectileGlobalSpeed, spawnTime);
            }
            _shooterQueue.Add(new SpawnEventPair() { SpawnEvent = spawnEvent, SpawnTime = spawnTime });
        }
        // Returns true for a queued shooter too, even though nothing has been created yet.
        return true;
    }

    public Shooter SpawnShooter(EnemyProfile profile, UnitBase.Side side, WeaponProfile weapon)
    {
        MainCharacter player = Global.Instance.Character;

        if (player == null || Global.Instance.IsGameOver)
        {
            return null;
        }

        if (profile == null || profile.CommonProfile == null)
        {
            return null;
        }

        GameObject prefab = profile.CommonProfile.ShooterPrefab;
        if (prefab == null)
        {
            return null;
        }

        // Shooters always use the standard side position; unlike SpawnEnemy, there is no override.
        var spawnPosition = FindBestSpawnPosition(side);

        GameObject go = (GameObject)Instantiate(prefab,
            spawnPosition,
            Quaternion.identity);

        var shooter = go.GetComponent<Shooter>();
        // The shooter gets the event's weapon through Init, not through Weapon.SpawnWeapon.
        shooter.Init(profile, weapon);

        return shooter;
    }

    public Unit SpawnEnemy(EnemyProfile profile, UnitBase.Side side, Vector3? startPosition = null)
    {
        MainCharacter player = Global.Instance.Character;

        if (player == null || Global.Instance.IsGameOver)
        {
            return null;
        }

        if (profile == null || profile.CommonProfile == null)
        {
            return null;
        }

        var prefab = profile.EnemyPrefab;

        if (prefab == null)
        {
            return null;
        }

        // If startPosition is given, the side is used only for orientation.
        var spawnPosition = (startPosition == null) ? FindBestSpawnPosition(side) : startPosition.Value;

        var instance = Instantiate(prefab,
            spawnPosition,
            Quaternion.identity) as GameObject;

        if (instance == null)
        {
            return null;
        }

        GameObjectUtility.SetRendererLayerRecursive(instance, LayerMask.NameToLayer("Dynamics"));
        var enemy = instance.AddComponent<Enemy>();

        if (enemy == null)
        {
            return null;
        }
        enemy.InitProfile(profile);
        enemy.SpawTime = CurrentTime;
        // The enemy faces away from its spawn side, toward the player.
        enemy.MainOrientation = Unit.InvertSide(side);

        return enemy;
    }

    private void SetAccel(float speedFactor, float warpFactor)
    {
        TimeWarpContoller.Instance.EnemySpeedFactor = speedFactor;
        TimeWarpContoller.Instance.WarpFactor = warpFactor;
    }

    private void SetLooping(String trackName)
    {
    }

    public Vector3 FindBestSpawnPosition(UnitBase.Side side)
    {
        Global global = Global.Instance;
        MainCharacter player = global.Character;
        // x is offset from the player by SpawnRange, y comes from the character's start position,
        // and z is the player's.
        var spawnPlace = new Vector3(player.Pos.x + (side == UnitBase.Side.Right ? SpawnRange : -SpawnRange), Global.Instance.StartCharacterPosition.y, player.Pos.z);

        return spawnPlace;
    }

    public void RecalcSpawnedCount()
    {
    }

    /// <summary>
    /// The level completes only when all enemy events have spawned, game-mode objectives are met,
    /// every thrower has thrown, no shooter is queued, no enemy is alive and no enemy projectile
    /// remains.
    /// </summary>
    public void OnObjectKilled()
    {
        RecalcSpawnedCount();
        if (_spawnedEnemiesCount < CurrentLevelScenario.SpawnEvents.Count)
        {
            return;
        }

        Global global = Global.Instance;

        if (global.CurrentGameMode != null && !global.CurrentGameMode.IsLevelObjectivesComplete)
        {
            return;
        }

        var enemies = global.AllInteractiveObjects.OfType<Enemy>();
        // An enemy counts as gone once it is dead or in the Disappear state.
        var isEveryEnemyDead = !enemies.Any() || !(enemies.Any(x => !x.IsDead && x.CurrentState != Unit.UnitState.Disappear));
        if (!global.ProjectileThrowers.All(x => x.IsProjectileThrown) || _shooterQueue.Any())
        {
            return;
        }

        var projectiles = global.AllInteractiveObjects.OfType<Projectile>();
        var areProjectilesAlive = projectiles.Any(x => x.Team == Unit.Team.Enemy);

        if (isEveryEnemyDead && !areProjectilesAlive)
        {
            // Checks global objectives too, separately from the game-mode check above.
            if (global.Character.IsDead || !global.IsLevelObjectivesComplete)
                return;
            global.CompleteLevel();
        }
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        // A kill is handled the same way as the object leaving.
        OnObjectLeft(interactiveObject);
    }

    public void OnObjectLeft(IInteractiveObject interactiveObject)
    {
        if (interactiveObject is Unit)
        {
            for (int i = 0; i < LastSpawnedUnit.Count(); i++)
            {
                if (LastSpawnedUnit[i] == interactiveObject)
                    LastSpawnedUnit[i] = null;
            }

            // Every Unit that leaves lowers the count, which never goes below zero.
            EnemiesOnTheScene = Mathf.Max(0, EnemiesOnTheScene - 1);
        }

        OnObjectKilled();
    }

    public void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
        Global global = Global.Instance;

        var enemy = interactiveObject as Enemy;
        if (enemy != null && global != null)
        {
            // The slot is the opposite of the enemy's orientation toward the character, which is
            // the side it came from.
            var side = Unit.InvertSide(enemy.GetOrientationTo(global.Character));
            LastSpawnedUnit[(int) side] = enemy;
        }
    }
}
