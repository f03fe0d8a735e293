/*
 * Tracks the combat score and its multiplier and pushes both to the combat GUI. Combat code
 * reports events to the static Instance. OnStartHit records whether the target stands in an active
 * flawless zone, and OnHitSuccess then scores the hit, counting flawless hits toward the next
 * multiplier step. Misses and hurts reset the count and the multiplier. Every multiplier change
 * goes through the ScoreMultiplier setter, which LockState, a missing GUI or a missing profile
 * silently blocks.
 */
using UnityEngine;
using System;
using System.Linq;

public class Scoring : MonoBehaviour
{
    public enum HitType
    {
        Unarmed,
        MeleeWeapon,
        Projectile,
        SkillCast,
        SkillHit
    }

    public static Scoring Instance;

    private bool _useFlawlessHit;
    private int _scoreMultiplier = 1;
    private int _flawlessHitCount;
    private Enemy _lastBossEnemy;
    private bool _subBossFlawless;
    private MainCharacter _character;

    public bool LockState = false;

    public ScoringProfile Profile { get; private set; }
    public int Score          { get; private set; }

    public int ScoreMultiplier
    {
        get
        {
            return _scoreMultiplier;
        }

        set
        {
            if (LockState)
                return;

            if (CombatSceneGuiMap.Instance == null || Profile == null)
                return;

            _scoreMultiplier = value;
            CombatSceneGuiMap.Instance.SetScoreMultiplier(value, Profile.Comment);
        }
    }

    void Awake()
    {
        Instance = this;
        Profile  = Resources.Load<ScoringProfile>("DesignData/Scoring/ScoringProfile");

        if (Profile == null)
        {
            Debug.LogError("Scoring is broken");
        }
    }

    void Start()
    {
        _character = Global.Instance.Character;
    }

    public void Reset()
    {
        _character = Global.Instance.Character;
        // LockState is cleared before ScoreMultiplier is set, because the setter ignores writes
        // while locked.
        LockState = false;
        ScoreMultiplier = 1;
        _subBossFlawless = false;
        _useFlawlessHit = false;
        _flawlessHitCount = 0;
        Score = 0;
        LockState = false;
        CombatSceneGuiMap.Instance.SetFlawlessCounterFillPercent(0f);
        CombatSceneGuiMap.Instance.SetScore(0);
    }

    public void OnStartHit(ISceneObject sceneObject)
    {
        _useFlawlessHit = IsObjectInFlawlessZone(sceneObject);
    }

    public bool IsObjectInFlawlessZone(ISceneObject sceneObject)
    {
        // A sub-boss fight reuses the flawless state latched on its first hit instead of checking
        // the current zone.
        if (_lastBossEnemy == sceneObject)
            return _subBossFlawless;

        return _character.GetOrientationTo(sceneObject) == UnitBase.Side.Left ? CombatSceneGuiMap.Instance.IsLeftFlawlessActive
        : CombatSceneGuiMap.Instance.IsRightFlawlessActive;
    }

    public void OnHitSuccess(HitType? hitType = null, bool? flawlessHit = null, Weapon.WeaponType? weaponType = null)
    {
        if (GameTuturialController.Instance != null)
            return;

        if (LockState)
            return;

        Enemy currentBosMainhEnemy = Global.Instance.CurrentBoss;
        SubBoss currentBossSubhEnemy = currentBosMainhEnemy != null ? currentBosMainhEnemy.SubBossContoller : null;

        // Forget the latched boss once the current boss changes. Then latch the new boss if it has
        // a sub-boss controller, taking the zone result of the hit being scored.
        if (_lastBossEnemy != null && _lastBossEnemy != currentBosMainhEnemy)
        {
            _lastBossEnemy = null;
            _subBossFlawless = false;
        }

        if (_lastBossEnemy == null && currentBossSubhEnemy != null)
        {
            _lastBossEnemy = currentBosMainhEnemy;
            _subBossFlawless = _useFlawlessHit;
        }

        // Skill casts and skill hits, like unspecified hits, score as melee when a weapon is held
        // and as unarmed otherwise.
        if (hitType == null || (hitType == HitType.SkillCast && hitType != null) || (hitType == HitType.SkillHit && hitType != null))
        {
            hitType = _character.CurrentWeapon != null ? HitType.MeleeWeapon : HitType.Unarmed;
        }

        bool weaponMasteryBuffFlawless = false;

        // A KiStrikesBuff, or a weapon mastery buff covering the reported weapon type, makes the
        // hit flawless when the caller passes no explicit flag.
        foreach (AbstractBuff buff in AbstractBuff.AllBuffs)
        {
            WeaponMasteryBuff mastery = buff as WeaponMasteryBuff;

            if (buff is KiStrikesBuff || (weaponType != null && mastery != null && mastery.WeaponTypes.Contains(weaponType.Value)))
            {
                weaponMasteryBuffFlawless = true;
                break;
            }
        }

        // Even an explicit false flag is overridden when a non-projectile hit lands in the
        // flawless zone, or in a latched sub-boss fight that began flawless.
        bool flawless = (flawlessHit != null ? flawlessHit.Value : weaponMasteryBuffFlawless)
        || ((hitType != HitType.Projectile || hitType == null) && (_lastBossEnemy != null ? _subBossFlawless : _useFlawlessHit));

        Score += GetHitScore(flawless, hitType == HitType.MeleeWeapon && hitType != null);

        if (flawless)
        {
            _flawlessHitCount++;

            // For example, with FlawlessHitsToNextLevel of 4, the fourth flawless hit raises the
            // multiplier and resets the count, so the fill bar drops to 0. The third hit leaves it
            // at 0.75.
            if (_flawlessHitCount >= Profile.FlawlessHitsToNextLevel)
            {
                ++ScoreMultiplier;
                _flawlessHitCount = 0;
            }

            float percent = (float)_flawlessHitCount / (float)Profile.FlawlessHitsToNextLevel;
            CombatSceneGuiMap.Instance.SetFlawlessCounterFillPercent(percent);

            TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.FlawlessHit);
        }

        CombatSceneGuiMap.Instance.SetScore(Score);
    }

    private int GetHitScore(bool flawless, bool meleeWeapon)
    {
        // Picks one of four profile values by flawless and melee, then scales it by the
        // multiplier. For example, a normal weapon score of 10 at multiplier 3 gives 30.
        int score = flawless ? meleeWeapon ? Profile.FlawlessWeaponScoreCount : Profile.FlawlessUnarmedScoreCount
                                             : meleeWeapon ? Profile.NormalWeaponScoreCount   : Profile.NormalUnarmedScoreCount;

        score *= ScoreMultiplier;

        return score;
    }

    public void OnGetWeapon(Weapon weapon)
    {
        ++ScoreMultiplier;
    }

    public void OnProjectileUsed(Projectile projectile)
    {
    }

    public void OnMiss()
    {
        _flawlessHitCount = 0;
        CombatSceneGuiMap.Instance.SetFlawlessCounterFillPercent(0f);
        ScoreMultiplier = 1;
    }

    public void OnHurt()
    {
        // Being hurt while a LesserDeflectionBuff is active keeps the flawless count and the
        // multiplier.
        if (AbstractBuff.AllBuffs.Any(b => b is LesserDeflectionBuff))
            return;

        _flawlessHitCount = 0;
        CombatSceneGuiMap.Instance.SetFlawlessCounterFillPercent(0f);
        ScoreMultiplier = 1;
    }

    public void OnComboComplete(ComboProfile combo)
    {
    }
	
	public void OnSkillCompete (SkillProfile skill)
	{
    }

    public void OnLevelFlawlessComplete(LevelScenario level)
    {
        if (GameTuturialController.Instance != null)
            return;

        if (level == null)
            return;

        // Adds the level bonus directly, without applying the multiplier.
        Score += level.FlawlessCompleteScore;
    }
}
