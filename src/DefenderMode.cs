/*
 * Defence mode in which the character gets a weapon with unlimited hits, and the level is won once
 * all enemy fire is spent and cleared. Each Killed event rechecks IsLevelObjectivesComplete. That
 * check needs a living character, every projectile thrower and shooter to have fired, every enemy
 * spawned with no shooter pending, and no enemy-team projectile left. Only projectile kills count
 * toward the kill counter.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class DefenderMode : GameModeBase<DefenderModeProfile>, IInteractiveObjectListener
{
    /// <summary>
    /// Set in Awake; OnDestroy clears it only if it still points at this instance.
    /// </summary>
    public static DefenderMode Instance { get; private set; }

    public override string ModeName
    {
        get
        {
            return "defender";
        }
    }

    public override bool IsLevelObjectivesComplete
    {
        get
        {
            var global = Global.Instance;
            if (global.Character.IsDead)
            {
                return false;
            }

            var enemyShooters = global.ProjectileThrowers;
            if (!enemyShooters.All(x => x.IsProjectileThrown))
            {
                return false;
            }

            var shooters = global.Shooters;
            if (!shooters.All(x => x.IsProjectileThrown))
            {
                return false;
            }

            var spawner = EnemySpawner.Instance;
            // Even with all enemies spawned, a pending shooter keeps the level open.
            if (!spawner.IsAllEnemiesSpawned || spawner.HasUnspawnerShooters)
            {
                return false;
            }

            var usedProjectiles = Global.Instance.AllInteractiveObjects.OfType<Projectile>();
            var isProjectilesCleaned = !usedProjectiles.Any() || usedProjectiles.All(x => x.Team != Unit.Team.Enemy);
            return isProjectilesCleaned;
        }
    }

    private void Awake()
    {
        Instance = this;
    }

	protected override void Start()
    {
        base.Start();
        InteractiveObjectListener.AddInteractiveObjectListener(this);
	}

    protected void OnDestroy()
    {
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void CreateWeapon()
    {
        if (Profile.CharacterWeaponType == null)
        {
            return;
        }

        // Scoring state is locked only around the spawn call and is unlocked again before the null
        // check.
        Scoring.Instance.LockState = true;
        var weapon = Weapon.SpawnWeapon(Profile.CharacterWeaponType, Global.Instance.Character, true);
        Scoring.Instance.LockState = false;
        if (weapon == null)
        {
            return;
        }

        weapon.InfinityHits = true;
        weapon.CustomCharacterExchangeProfile = Profile.WeaponAnimationExchangeMap;
    }

    public override void Reset()
    {
        base.Reset();

        // The weapon is created one frame after Reset, through the coroutine, rather than
        // directly.
        StartCoroutine(CreateWeaponDelayed());
    }

    private IEnumerator CreateWeaponDelayed()
    {
        yield return null;

        CreateWeapon();
    }

    public override bool CheckKillForCounter(IInteractiveObject interactiveObject)
    {
        // Only projectiles count toward the kill counter; every other interactive object returns
        // false.
        return interactiveObject is Projectile;
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        // Every kill rechecks all objectives and completes the level as soon as they all hold.
        if (IsLevelObjectivesComplete)
        {
            Global.Instance.CompleteLevel();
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
