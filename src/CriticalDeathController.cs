/*
 * Decides, each time the main character enters its hit animation against the enemy on its last
 * action, whether to start a critical-death or intermediate-animation buff. OnCharacterAboutToHit
 * remembers the enemy that PreHitEnemyEvent reports, outside boss mode. OnSetAnimation later reads
 * that enemy and rolls chances from the map profile. It picks a matching entry and passes it
 * through one reused buff profile to CreateBuff on the character. Start needs Global.Instance to
 * already hold the profile and character. NextHitCritical forces the next critical roll and is
 * cleared after each check.
 */
using System;
using System.Linq;

using Extensions;

using UnityEngine;

public class CriticalDeathController : MonoBehaviour
{
    /// <summary>
    /// SetProfile replaces this only with a non-null profile.
    /// </summary>
    public CriticalDeathMapProfile Profile;
    private MainCharacter _character;
    /// <summary>
    /// One runtime instance serves every buff; its fields are overwritten before each CreateBuff.
    /// </summary>
    private CriticalDeathBuffProfile _buffProfile;
    /// <summary>
    /// Stays set after the hit, so later hit animations use this enemy until another one is
    /// reported.
    /// </summary>
    private Enemy _enemy;
    /// <summary>
    /// Makes the next IsCriticalDeath return true once.
    /// </summary>
    public bool NextHitCritical;
    public static CriticalDeathController Instance;

    private void Awake()
    {
        Instance = this;
    }
    
    private void Start()
    {
        Profile = Global.Instance.CriticalDeathMapProfile;
        _buffProfile = ScriptableObject.CreateInstance<CriticalDeathBuffProfile>();
        OnCharacterCreated();
    }

    public void OnCharacterCreated()
    {
        _character = Global.Instance.Character;
        // Removing before adding keeps a repeated call for the same character from subscribing
        // twice; removing a handler that is not attached does nothing.
        _character.PreHitEnemyEvent -= OnCharacterAboutToHit;
        _character.OnSetAnimation -= OnSetAnimation;
        _character.PreHitEnemyEvent += OnCharacterAboutToHit;
        _character.OnSetAnimation += OnSetAnimation;
    }

    public void SetProfile(CriticalDeathMapProfile criticalDeathMapProfile)
    {
        if (criticalDeathMapProfile == null)
        {
            return;
        }

        Profile = criticalDeathMapProfile;
    }

    private void OnSetAnimation()
    {
        // Only hit animations outside boss mode with a remembered enemy qualify.
        if (_character.CurAnimationState != Unit.MainAnimationState.Hit ||
            Global.Instance.CurrentGameMode is BossMode ||
            ReferenceEquals(_enemy, null))
        {
            return;
        }

        // The enemy must be on its final action, e.g. with 3 actions, index 2.
        var lastAction = _enemy.CurrentActionIdx == _enemy.Actions.Count - 1;
        // Any active buff that cannot run in parallel blocks both kinds of buff.
        var hasUnstoppableBuff = AbstractBuff.AllBuffs.Any(b => !b.CanBeParallellyExecuted);
        if (!lastAction || hasUnstoppableBuff)
        {
            return;
        }

        // Both rolls are made on every qualifying hit, so NextHitCritical is consumed here even if
        // no critical entry matches.
        var isCriticalDeath = IsCriticalDeath();
        var isIntermediateAnimation = IsIntermediateAnimation();
        if (!isCriticalDeath && !isIntermediateAnimation)
        {
            return;
        }

        var weaponType = _character.CurrentWeapon != null ? _character.CurrentWeapon.CurrentType : Weapon.WeaponType.Unarmed;

        // Both slots are cleared so the buff carries only the entry chosen below.
        _buffProfile.CriticalDeath = null;
        _buffProfile.InermediateAnimation = null;
        if (isCriticalDeath)
        {
            // Entries must match the enemy type and the character's ExchangedAnimationType
            // compared as an int.
            var criticalDeath = Profile.CriticalDeaths
                .Where(cd => cd.Enabled &&
                             cd.EnemyType == _enemy.Type &&
                             cd.CharacterAnimations.Any(ha => (int)ha == _character.ExchangedAnimationType))
                .SelectRandomOrDefault();

            if (criticalDeath != null)
            {
                _buffProfile.CriticalDeath = criticalDeath;
                _buffProfile.Enemy = _enemy;
                _buffProfile.CreateBuff(_character.gameObject);
                // Returning keeps it to one buff per hit; when no critical entry matched, control
                // falls through to the intermediate check.
                return;
            }
        }

        if (isIntermediateAnimation)
        {
            var intermediateAnimation = Profile.IntermediateAnimatioins
                .Where(cd => cd.Enabled && cd.CharacterAnimations.Any(ha => (int)ha == _character.CurStateType))
                .SelectRandomOrDefault();

            if (intermediateAnimation != null)
            {
                _buffProfile.InermediateAnimation = intermediateAnimation;
                _buffProfile.Enemy = _enemy;
                _buffProfile.CreateBuff(_character.gameObject);
            }
        }
    }

    private bool IsCriticalDeath()
    {
        // Counts living on-screen enemies; exactly one means the hit target is the last.
        var isLastEnemy = Global.Instance.AllInteractiveObjects.OfType<Enemy>().Count(e => e.IsOnScreen && !e.IsDead) == 1;
        var lastEnemyCrit = isLastEnemy && UnityEngine.Random.value < Profile.LastEnemyCritChance;
        // With every enemy spawned and one left, the death is critical without any roll.
        var allEnemiesSpawned = EnemySpawner.Instance.IsAllEnemiesSpawned && isLastEnemy;
        var randomCrit = UnityEngine.Random.value < Profile.RandomCritChance;
        var subbossCrit = _enemy.Type == Unit.UnitType.SubBoss && UnityEngine.Random.value < Profile.SubbossCritChance;
        var bossCrit = _enemy.Type == Unit.UnitType.Boss && UnityEngine.Random.value < Profile.BossCritChance;
        // Any one cause is enough, e.g. a regular enemy that is not the last gets a crit only from
        // RandomCritChance, such as 0.1 giving 10%.
        var isCriticalDeath = allEnemiesSpawned || lastEnemyCrit || randomCrit || subbossCrit || bossCrit || NextHitCritical;
        NextHitCritical = false;
        return isCriticalDeath;
    }

    private bool IsIntermediateAnimation()
    {
        var isIntermediateAnimation = UnityEngine.Random.value < Profile.RandomIntermediateAnimChance;
        return isIntermediateAnimation;
    }

    private void OnCharacterAboutToHit(Enemy enemy)
    {
        // In boss mode the remembered enemy is left unchanged.
        if (Global.Instance.CurrentGameMode is BossMode)
        {
            return;
        }

        _enemy = enemy;
    }

    private void OnDestroy()
    {
        // Start may never have run, leaving no character to unsubscribe from.
        if (_character == null)
        {
            return;
        }
        _character.PreHitEnemyEvent -= OnCharacterAboutToHit;
    }
}
