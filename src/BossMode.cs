/*
 * Runs a boss fight in which a shuffled list of boss profiles is spawned one after another in
 * place of the previous boss. It listens for interactive-object events. The first Started event
 * swaps in the first boss, and later Killed or Destroyed events, chosen by _waitEventType, call
 * RespawnBoss for the next boss. After each spawn enemies idle for a while, and hurting a boss
 * ends that idle early. A respawn request that arrives after every boss type has been used
 * completes the level.
 */
using System.Linq;
using UnityEngine;

public class BossMode : GameModeBase<BossModeProfile>, IInteractiveObjectListener
{
    /// <summary>
    /// Index into the shuffled Profile.BossTypes of the next boss to spawn; once it reaches the
    /// list's count, every boss has appeared.
    /// </summary>
    private int _usedBossCount;
    /// <summary>
    /// Counts down the rounds left in a cycle of ThrowBossRoundsCount. When it reaches zero the
    /// next respawn waits for a Destroyed event instead of a Killed one, and the counter refills.
    /// </summary>
    private int _throwBossCounter;
    private WaitEventType _waitEventType;
    private enum WaitEventType
    {
        WaitKill,
        WaitDestroy
    }

    private int _hitCount;
    private bool _firstSpawn = true;

    private int _fullHitsCount;

    /// <summary>
    /// Seconds of enemy idle left after a spawn; zero or below means no idle is running.
    /// </summary>
    private float _idleTimer;

    /// <summary>
    /// Set while RespawnBoss broadcasts the old boss's Destroyed event, so this listener's own
    /// handler does not spawn a second boss in response.
    /// </summary>
    private bool _broadcastingDestroy;

    public BossMode()
    {
    }

    public override string ModeName
    {
        get
        {
            return "boss";
        }
    }

    public override bool IsLevelObjectivesComplete
    {
        get
        {
            var enemies = FindObjectsOfType<Enemy>();

            var isEnemyDead = enemies.All(x => x.IsDead);

            // All() is true on an empty array, so with no Enemy objects left this depends only on
            // whether every boss type has been spawned.
            return isEnemyDead && !(_usedBossCount < Profile.BossTypes.Count);
        }
    }

    public override void Reset()
    {
        base.Reset();
        _usedBossCount = 0;
        _throwBossCounter = Profile.ThrowBossRoundsCount;
        _firstSpawn = true;
        _waitEventType = _throwBossCounter <= 0 ? WaitEventType.WaitDestroy : WaitEventType.WaitKill;
        _hitCount = 0;

        // Shuffles Profile.BossTypes in place by repeatedly moving a random remaining entry into
        // the cleared list. The profile's own list is reordered, and later code indexes this
        // shuffled order.
        var bossTypes = new System.Collections.Generic.List<EnemyProfile>(Profile.BossTypes);
        Profile.BossTypes.Clear();
        while (bossTypes.Count != 0)
        {
            var randomIndex = Random.Range(0, bossTypes.Count);
            Profile.BossTypes.Add(bossTypes[randomIndex]);
            bossTypes.RemoveAt(randomIndex);
        }

        // The hit budget counts every action of every boss type except Flip. For two bosses with
        // three and two non-Flip actions it starts at 5 and drops by one per Hurt event.
        foreach (var profile in Profile.BossTypes)
        {
            _hitCount += profile.EnemyActionTypes.Count(x => x.CurrentAction != EnemyActionType.ActionType.Flip);
        }

        _fullHitsCount = _hitCount;
        CombatCamera.Instance.CurrentMode = CombatCamera.CameraMode.BossMode;
        CombatCamera.Instance.SetFovInstant();
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        if (_waitEventType == WaitEventType.WaitKill)
        {
            this.RespawnBoss(interactiveObject);
        }
    }

    public void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject)
    {
        if (_waitEventType == WaitEventType.WaitDestroy && !_broadcastingDestroy)
        {
            this.RespawnBoss(interactiveObject, false);
        }
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
        _hitCount--;
        if(_idleTimer > 0)
            StopIdle();
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
        // Only the first Started object is replaced by a boss; later Started events, including
        // those for spawned bosses, just leave the flag cleared.
        if (_firstSpawn)
        {
            this.RespawnBoss(interactiveObject);
        }

        _firstSpawn = false;
    }

    protected override void Start()
    {
        base.Start();
        InteractiveObjectListener.AddInteractiveObjectListener(this);
    }

    protected void OnDestroy()
    {
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
    }

    private void RespawnBoss(IInteractiveObject interactiveObject, bool destroy = true)
    {
        var old = interactiveObject as Enemy;
        // Events from objects that are not an Enemy are ignored.
        if (old == null)
        {
            return;
        }

        // Every boss type is already used, so this respawn request ends the level instead.
        if (_usedBossCount >= Profile.BossTypes.Count)
        {
            Global.Instance.CompleteLevel();
            return;
        }

        var oldFxMap = interactiveObject.FxEventMap;

        var destroyPosition = interactiveObject.Pos;
        if (oldFxMap != null)
        {
            var middlePoint = oldFxMap.GetTransformByType(FxEventMapProfile.FxPoint.UnitMiddle);
            if (middlePoint != null)
            {
                destroyPosition = middlePoint.position;
            }
        }

        var respawnPosition = interactiveObject.Pos;
        var oldSide = Global.Instance.Character.GetOrientationTo(interactiveObject);
        // Offsets the new boss by RespawnDistance along x. The offset is negative when the
        // character's orientation to the old boss has underlying value 0, and positive otherwise.
        respawnPosition += new Vector3((int)oldSide == 0 ? -Profile.RespawnDistance : Profile.RespawnDistance, 0f, 0f);

        // On the first round of each cycle the counter still equals ThrowBossRoundsCount, so the
        // new boss keeps the old boss's middle-point x instead of the offset x.
        if (_throwBossCounter == Profile.ThrowBossRoundsCount && oldFxMap != null)
        {
            var middlePoint = oldFxMap.GetTransformByType(FxEventMapProfile.FxPoint.UnitMiddle);
            if (middlePoint != null)
            {
                respawnPosition = new Vector3(middlePoint.position.x, respawnPosition.y, respawnPosition.z);
            }
        }

        // A Killed-triggered respawn tells all listeners the old boss was destroyed, then removes
        // and destroys it. A Destroyed-triggered respawn passes destroy false and leaves the old
        // object alone. The finally block clears the guard even if a listener throws.
        if (destroy)
        {
            _broadcastingDestroy = true;
            try
            {
                InteractiveObjectListener.OnInteractiveObjectDestoyed(interactiveObject);
            }
            finally
            {
                _broadcastingDestroy = false;
            }
            Global.Instance.AllInteractiveObjects.Remove(interactiveObject);
            Destroy(old.gameObject);
        }

        var enemy = EnemySpawner.Instance.SpawnEnemy(Profile.BossTypes[_usedBossCount], UnitBase.Side.Left, respawnPosition);
        var newBoss = enemy as Enemy;

        if (newBoss != null)
        {
            newBoss.MainOrientation = enemy.GetOrientationTo(Global.Instance.Character);
            newBoss.OrientToCharacter();
            if (destroy)
            {
                // The motion effect starts at the old boss's middle point, so the new boss appears
                // to come from where the old one stood.
                var motionEffect = MotionEffectController.Instance.StartMotionEffect(newBoss.gameObject, destroyPosition);
                if (motionEffect != null)
                {
                    motionEffect.RunOnce = true;
                }
            }
        }

        StartIdle();
        enemy.DisableBoss = true;
        // Example with ThrowBossRoundsCount 2: the first spawn takes the counter from 2 to 1 and
        // waits for a kill. The next spawn takes it to 0, switches to waiting for a destroy and
        // refills it to 2.
        _throwBossCounter--;
        _usedBossCount++;
        _waitEventType = _throwBossCounter <= 0 ? WaitEventType.WaitDestroy : WaitEventType.WaitKill;
        if (_throwBossCounter <= 0)
        {
            _throwBossCounter = Profile.ThrowBossRoundsCount;
        }

        // With 3 boss types the health bar shows (3-1+1)/3 = 1 after the first spawn and 2/3 after
        // the second. It shows 0 once the last boss is spawned.
        CombatSceneGuiMap.Instance.SetBossHealth((_usedBossCount == Profile.BossTypes.Count)
            ? 0
            : (float)(Profile.BossTypes.Count - _usedBossCount + 1) / (float)Profile.BossTypes.Count);
    }

    private void StartIdle()
    {
        _idleTimer = Profile.IdleDuration;
        // IdleEnemies is only raised when IdleDuration is positive.
        Global.Instance.IdleEnemies = _idleTimer > 0f;
    }

    private void StopIdle()
    {
        _idleTimer = -1f;
        Global.Instance.IdleEnemies = false;
    }

    protected override void Update()
    {
        base.Update();

        if (_idleTimer <= 0f)
        {
            return;
        }

        var global = Global.Instance;

        // The countdown follows enemy time warp, so slowed enemy time lengthens the idle. Once it
        // passes zero IdleEnemies is cleared, and later frames return early.
        _idleTimer -= Time.deltaTime * TimeWarpContoller.Instance.EnemyTimeWarpFactor;

        if (_idleTimer > 0f)
        {
            return;
        }

        global.IdleEnemies = false;
    }
}
