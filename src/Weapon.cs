/*
 * Runs a weapon that either lies on the ground as a pickup or is held by a unit or a Shooter.
 * SpawnWeapon instantiates the profile's prefab, adds this component and initialises the profile.
 * It then hands the weapon to an owner through AggregateTo or, when it is unowned and not astral,
 * registers it as an interactive object. While the weapon is unowned, IsActive is true and
 * SetLyingEffect keeps it at ground height with its lying effect; Interact and AggregateTo take
 * ownership, and Drop releases it and re-registers it after a delay. A hit count and a using
 * timer, both scaled by mastery buffs, limit how long an owner keeps it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Weapon : WeaponBase<WeaponProfile>
{
    public enum WeaponType
    {
        MeleePiercing,
        MeleeBlunt,
        MeleeCutting,
        Bow,
        ThrowingSmall,
        Unarmed,
        ThrowingBig
    }

    /// <summary>
    /// When true, UpdateUsingTime leaves UsingTime unchanged, which freezes the timer without
    /// resetting it.
    /// </summary>
    public bool PauseWeaponTimer;
    /// <summary>
    /// Set by AggregateTo when the game mode is WeaponMode; while it is true, Use never spends a
    /// hit and UpdateUsingTime never counts down.
    /// </summary>
    public bool InfinityHits;

    /// <summary>
    /// Effect shown while the weapon lies unowned; SetLyingEffect creates and removes it, and
    /// CallDestroy removes it too.
    /// </summary>
    public FxController.ParticleSystemContainer ActiveLyingEffect;
    private List<Renderer> _renderers;
    /// <summary>
    /// Y of the character's start position, read in Start; used to snap lying weapons down and by
    /// IsOnTheGround.
    /// </summary>
    private float _groundHeight;
    /// <summary>
    /// Grabbing-hand object created by AddToInteractiveObjects; it is destroyed when the weapon is
    /// picked up, gains an owner or is destroyed.
    /// </summary>
    private GameObject _hand;

    /// <summary>
    /// Static caches shared by all weapons, so each exchange profile builds only one
    /// WeaponAnimationExchanger; CharacterExchangeMap serves character-team weapons, and nothing
    /// here removes entries.
    /// </summary>
    public static readonly Dictionary<WeaponAnimationExchangeProfile, WeaponAnimationExchanger> AnimationExchangeMap = new Dictionary<WeaponAnimationExchangeProfile, WeaponAnimationExchanger>();
    public static readonly Dictionary<WeaponAnimationExchangeProfile, WeaponAnimationExchanger> CharacterExchangeMap = new Dictionary<WeaponAnimationExchangeProfile, WeaponAnimationExchanger>();
    /// <summary>
    /// When set, this replaces Profile.CharacterAnimationExchanger in GetExchanger.
    /// </summary>
    public WeaponAnimationExchangeProfile CustomCharacterExchangeProfile;
    private WeaponAnimationExchanger _exchanger;

    public WeaponType CurrentType
    {
        get
        {
            return Profile.WeaponType;
        }
    }

    /// <summary>
    /// True only while no one owns the weapon, which is the state in which it lies on the ground
    /// and can be picked up.
    /// </summary>
    public override bool IsActive
    {
        get
        {
            return Owner == null;
        }
    }

    public int HitCount
    {
        get; private set;
    }

    public float UsingTime
    {
        get; private set;
    }

    public bool UseTimer
    {
        get; private set;
    }

    /// <summary>
    /// Set by UpdateUsingTime when UsingTime reaches zero; DropWeaponByExpirition clears it after
    /// dropping the weapon.
    /// </summary>
    public bool IsTimerExpired
    {
        get; private set;
    }

    public bool IsShotsProjectiles
    {
        get
        {
            return Profile != null && Profile.Projectile != null;
        }
    }

    public float HitRange
    {
        get
        {
            return Profile.HitDistance;
        }
    }

    public bool IsOnTheGround
    {
        get
        {
            return transform.position.y <= _groundHeight;
        }
    }

    public bool IsAstralWeapon
    {
        get
        {
            return Profile.IsAstralWeapon;
        }
    }

    public WeaponAnimationExchanger Exchanger
    {
        get
        {
            // Built on first access if Start has not filled it yet.
            return _exchanger ?? (_exchanger = GetExchanger());
        }
    }

    private Vector3 _velocity = new Vector3(0, -1, 0);

    public override Vector3 Velocity
    {
        get
        {
            // Zero while the weapon is owned or at or below ground height, so the base
            // UpdatePosition only moves a free weapon above the ground, by default downward at one
            // unit per scaled second.
            return Owner != null || IsOnTheGround ? Vector3.zero : _velocity;
        }
        set
        {
            _velocity = value;
        }
    }

    protected override void Start()
    {
        base.Start();

        _groundHeight = Global.Instance.StartCharacterPosition.y;

        SetLyingEffect(IsActive);

        // Rebuilt here so the choice of cache reflects the Team that SpawnWeapon may already have
        // set through AggregateTo before Start ran.
        _exchanger = GetExchanger();
    }

    /// <summary>
    /// Caches child renderers. For non-astral weapons that have renderers, it snaps an unowned
    /// weapon to ground height, starts an unlimited lying effect once when on, and removes the
    /// effect when off.
    /// </summary>
    private void SetLyingEffect(bool on)
    {
        if (_renderers == null)
        {
            _renderers = GetComponentsInChildren<Renderer>(true).ToList();
        }

        if (IsAstralWeapon || _renderers.Count == 0)
        {
            return;
        }

        if (IsActive)
        {
            var pos = transform.position;
            pos.y = _groundHeight;
            transform.position = pos;
        }

        if (on && ActiveLyingEffect == null && Profile.LyingEffectPrefab != null)
        {
            ActiveLyingEffect = FxController.Instance.StartEffect(Profile.LyingEffectPrefab, this, transform.position, Quaternion.identity, FxController.EffectPriority.Normal);
            ActiveLyingEffect.Unlimited = true;
        }

        if (!on && ActiveLyingEffect != null)
        {
            FxController.Instance.RemoveFx(ActiveLyingEffect);
            ActiveLyingEffect = null;
        }

        if (ActiveLyingEffect != null)
        {
            ActiveLyingEffect.Effect.transform.position = transform.position;
        }

        // Renderers are hidden only while the lying effect plays: on with an effect hides them,
        // while on without an effect prefab, or off, shows them.
        SetVisible(ActiveLyingEffect == null || !on);
    }

    /// <summary>
    /// Passing true to GetComponentsInChildren includes inactive children, and the null check skips
    /// renderers destroyed after caching.
    /// </summary>
    public void SetVisible(bool on)
    {
        if (_renderers == null)
        {
            _renderers = GetComponentsInChildren<Renderer>(true).ToList();
        }

        foreach (var render in _renderers)
        {
            if (render != null)
            {
                render.enabled = on;
            }
        }
    }

    /// <summary>
    /// Picks up an unowned weapon. The character slides to it, the weapon leaves the interactive
    /// list, and any pending re-registration from Drop is cancelled so the grabbing hand cannot
    /// reappear; if aggregation fails, the weapon is destroyed and false is returned.
    /// </summary>
    public override bool Interact(MainCharacter character)
    {
        if (!IsActive)
        {
            return false;
        }

        character.Slide(this, character.Profile.WeaponSlideDistance);

        RemoveFromInteractiveObjects();
        CancelInvoke("AddToInteractiveObjects");
        if (!AggregateTo(character, true))
        {
            Destroy(gameObject);
            return false;
        }
        // Reapplies the character's current animation state now that it holds this weapon.
        character.SetAnimation(character.CurAnimationState, character.CurStateType, true);

        HitCount = Profile.HitCount;

        return true;
    }

    /// <summary>
    /// coef is the product of the multipliers of every WeaponMasteryBuff that lists this weapon
    /// type; astral weapons stay at 1. Example: buffs of 1.5 and 2 give coef 3, so a profile
    /// HitCount of 4 becomes 12 hits.
    /// </summary>
    public bool AggregateTo(Unit unit, bool putInHands = false, bool updateTimer = true)
    {
        var coef = 1f;
        if (!IsAstralWeapon)
        {
            foreach (var masteryBuff in AbstractBuff.AllBuffs
                .OfType<WeaponMasteryBuff>())
            {
                if (masteryBuff.WeaponTypes.Contains(CurrentType))
                {
                    coef *= masteryBuff.WeaponMasteryMultiplier;
                }
            }
        }
        Owner = unit;
        HitCount = Mathf.RoundToInt(Profile.HitCount * coef);

        if (updateTimer)
        {
            // Time left on the unit's current timed weapon carries over: a profile time of 10 with
            // coef 1 and 4 seconds left gives 14. Passing updateTimer false keeps the previous
            // UsingTime.
            UsingTime = Profile.UsingTime * coef + (unit.CurrentWeapon != null && unit.CurrentWeapon.UseTimer ? unit.CurrentWeapon.UsingTime : 0f);
        }

        // Only main-character weapons that fire no projectiles are timed; the others rely on
        // HitCount.
        UseTimer = Owner is MainCharacter && !IsShotsProjectiles;
        InfinityHits = Global.Instance.CurrentGameMode is WeaponMode;
        // The Team setter also updates the material handler's object type.
        Team = unit == Global.Instance.Character ? Unit.Team.Character : Unit.Team.Enemy;
        if (unit == Global.Instance.Character)
        {
            CombatSceneGuiMap.Instance.SetFlawlessTimer();
        }

        // The unit performs the actual attach; the transform linker is added only when that
        // succeeds and the weapon goes into the hands.
        var res = unit.AggregateWeapon(this, putInHands);
        if (res && putInHands && Profile.TransformMapProfile != null)
        {
            var transformLinker = gameObject.AddComponent<WeaponTransformLinker>();
            transformLinker.TransformMapProfile = Profile.TransformMapProfile;
        }

        // With Owner now set, IsActive is false, so non-astral weapons with renderers lose their
        // lying effect and become visible, and any leftover grabbing hand is destroyed.
        SetLyingEffect(IsActive);
        if (!IsActive && _hand != null)
        {
            Destroy(_hand);
        }
        return res;
    }

    /// <summary>
    /// Shooter ownership skips mastery scaling: one hit, no timer, no infinite hits and always the
    /// enemy team.
    /// </summary>
    public bool AggregateTo(Shooter owner)
    {
        Owner = owner;
        HitCount = 1;
        UseTimer = false;
        InfinityHits = false;
        Team = Unit.Team.Enemy;
        var res = owner.AggregateWeapon(this);

        return res;
    }

    public static Weapon SpawnWeapon(WeaponProfile weaponProfile, Vector3 startPos)
    {
        return SpawnWeapon(weaponProfile, null, startPos, Quaternion.identity, false);
    }

    public static Weapon SpawnWeapon(WeaponProfile weaponProfile, Unit owner, bool putInHand)
    {
        // owner must be non-null here because its position is read.
        return SpawnWeapon(weaponProfile, owner, owner.transform.position, Quaternion.identity, putInHand);
    }

    /// <summary>
    /// Any failure destroys the spawned object and returns null; an unowned non-astral weapon is
    /// registered at once, which also creates its grabbing hand.
    /// </summary>
    public static Weapon SpawnWeapon(WeaponProfile weaponProfile, Unit owner, Vector3 startPos, Quaternion rotation, bool putInHand = false)
    {
        if (weaponProfile == null)
        {
            return null;
        }

        // The as cast gives null if the instance is not a GameObject, and the check below catches
        // that.
        var weaponObject = Instantiate(weaponProfile.WeaponPrefab, startPos, rotation) as GameObject;

        if (weaponObject == null)
        {
            return null;
        }

        GameObjectUtility.SetRendererLayerRecursive(weaponObject, LayerMask.NameToLayer("Dynamics"));

        var weapon = weaponObject.AddComponent<Weapon>();
        if (!weapon.InitProfile(weaponProfile))
        {
            Destroy(weaponObject);
            return null;
        }

        if (owner != null && !weapon.AggregateTo(owner, putInHand))
        {
            Destroy(weaponObject);
            return null;
        }

        if (owner == null && !weapon.IsAstralWeapon)
        {
            weapon.AddToInteractiveObjects();
        }

        return weapon;
    }

    /// <summary>
    /// Needs an owner or a start transform; without a transform, the weapon appears at the origin
    /// with no rotation.
    /// </summary>
    public static Weapon SpawnWeapon(WeaponProfile weaponProfile, Unit owner, Transform startTransform, bool putInHands)
    {
        if (weaponProfile == null || (owner == null && startTransform == null))
        {
            return null;
        }

        var startPos = startTransform == null ? default(Vector3) : startTransform.position;
        var rotation = startTransform == null ? Quaternion.identity : startTransform.rotation;

        return SpawnWeapon(weaponProfile, owner, startPos, rotation, putInHands);
    }

    /// <summary>
    /// Spawns at a fixed point above the origin and never registers the weapon as interactive.
    /// </summary>
    public static Weapon SpawnWeapon(WeaponProfile weaponProfile, Shooter owner)
    {
        if (weaponProfile == null)
        {
            return null;
        }
        var weaponObject = (GameObject)Instantiate(weaponProfile.WeaponPrefab, new Vector3(0, 10, 0), Quaternion.identity);

        GameObjectUtility.SetRendererLayerRecursive(weaponObject, LayerMask.NameToLayer("Dynamics"));

        var weapon = weaponObject.AddComponent<Weapon>();
        if (!weapon.InitProfile(weaponProfile))
        {
            Destroy(weaponObject);
            return null;
        }

        if (owner != null && !weapon.AggregateTo(owner))
        {
            Destroy(weaponObject);
            return null;
        }

        return weapon;
    }

    public bool Use(bool startHit)
    {
        Projectile projectile;
        return Use(startHit, out projectile);
    }

    /// <summary>
    /// Fires the profile's projectile from the weapon, or from the character's transform for astral
    /// weapons, at ArrowY height for bows. A hit is spent only for main-character, non-infinite,
    /// untimed weapons when startHit is false and a projectile spawned. Returns whether hits
    /// remain: spending HitCount 1 down to 0 returns false.
    /// </summary>
    public bool Use(bool startHit, out Projectile projectile)
    {
        var curTransfom = IsAstralWeapon && Global.Instance.Character != null ? Global.Instance.Character.transform : transform;
        var pos = curTransfom.position;

        var bowProfile = Profile as BowProfile;
        if (bowProfile != null)
        {
            pos.y = bowProfile.ArrowY;
        }

        projectile = Projectile.SpawnAndThrowProjectile(Profile.Projectile, Owner as Unit, pos, Profile);

        if (!InfinityHits && !UseTimer && !startHit && projectile != null && ((Owner as MainCharacter))
            )
        {
            HitCount--;
        }
        return HitCount > 0;
    }

    /// <summary>
    /// Releases the weapon to the ground near the character, with a fixed rotation and unit scale;
    /// pickup becomes possible again only after Profile.NoAggregateTimer.
    /// </summary>
    public void Drop()
    {
        Owner = null;

        transform.parent = null;
        transform.rotation = Quaternion.Euler(-90, 0, 0);
        transform.localScale = new Vector3(1, 1, 1);

        var character = Global.Instance.Character;

        float xPos = Pos.x;
        // An overlap with the character on x pushes the weapon out on its own side: a character at
        // x 0 with radius 0.5 and a weapon at 0.2 with radius 0.3 give distance -0.6, so the
        // weapon moves to x 0.8.
        if (DistanceBetweenColliders(character) < 0)
        {
            float dirX = Pos.x - character.Pos.x;
            dirX /= Mathf.Abs(dirX);
            dirX *= character.ColliderRadius + ColliderRadius;
            xPos = character.Pos.x + dirX;
        }

        transform.position = new Vector3(xPos, _groundHeight, character.Pos.z);
        SetLyingEffect(IsActive);

        // Invoke and CancelInvoke refer to AddToInteractiveObjects by its name string, so renaming
        // that method breaks both calls.
        CancelInvoke("AddToInteractiveObjects");
        Invoke("AddToInteractiveObjects", Profile.NoAggregateTimer);
    }

    /// <summary>
    /// Skipped if the weapon was picked up during the delay; otherwise it spawns the hand prefab
    /// bound to this weapon and adds the weapon to the global interactive list.
    /// </summary>
    void AddToInteractiveObjects()
    {
        if (!IsActive)
        {
            return;
        }
        _hand = (GameObject)Instantiate(Profile.HandPrefab, Pos, Quaternion.identity);
        _hand.GetComponent<GrabbingHand>().Init(this);
        Global.Instance.AllInteractiveObjects.Add(this);

    }

    void RemoveFromInteractiveObjects()
    {
        if (_hand != null)
        {
            Destroy(_hand);
        }
        Global.Instance.AllInteractiveObjects.Remove(this);
    }

    /// <summary>
    /// Returns null unless the profile has an AnimationExchanger. Character-team weapons with a
    /// character exchange profile use CharacterExchangeMap; all others use AnimationExchangeMap
    /// keyed by Profile.AnimationExchanger, so instances are shared between weapons.
    /// </summary>
    public WeaponAnimationExchanger GetExchanger()
    {
        if (Profile == null || Profile.AnimationExchanger == null)
        {
            return null;
        }

        var animationExchanger = CustomCharacterExchangeProfile ?? Profile.CharacterAnimationExchanger;

        if (Team == Unit.Team.Character && animationExchanger != null)
        {
            if (!CharacterExchangeMap.ContainsKey(animationExchanger))
            {
                CharacterExchangeMap.Add(animationExchanger, new WeaponAnimationExchanger(animationExchanger));
            }
            return CharacterExchangeMap[animationExchanger];
        }

        if (!AnimationExchangeMap.ContainsKey(Profile.AnimationExchanger))
        {
            AnimationExchangeMap.Add(Profile.AnimationExchanger, new WeaponAnimationExchanger(Profile.AnimationExchanger));
        }
        return AnimationExchangeMap[Profile.AnimationExchanger];
    }

    /// <summary>
    /// Returns false and leaves both states untouched when no exchanger applies; otherwise the
    /// exchanger may rewrite them.
    /// </summary>
    public bool GetAnimationExchange(ref int mainState, ref int subState)
    {
        if (Profile == null ||
            Profile.AnimationExchanger == null ||
            Exchanger == null)
        {
            return false;
        }

        return Exchanger.GetAnimationExchange(ref mainState, ref subState);
    }

    /// <summary>
    /// The base class handles particles and movement first; the expiry check below runs even while
    /// the game is paused.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        DropWeaponByExpirition();
    }

    /// <summary>
    /// Counts the timer down by the owner's DeltaTime and flags expiry at zero; for example, 2
    /// seconds left at 0.5 per call expires on the fourth call. Skipped while paused, infinite,
    /// untimed, unowned or already expired, or while the tutorial locks enemies.
    /// </summary>
    public void UpdateUsingTime()
    {
        var unit = Owner as Unit;
        if (PauseWeaponTimer || InfinityHits || !UseTimer || unit == null || UsingTime <= 0)
        {
            return;
        }

        if (GameTuturialController.Instance != null && GameTuturialController.Instance.IsEnemiesLocked)
        {
            return;
        }

        UsingTime -= unit.DeltaTime;
        if (UsingTime <= 0)
        {
            IsTimerExpired = true;
        }
    }

    /// <summary>
    /// Waits until the owner is Idle before dropping an expired weapon, then destroys it.
    /// </summary>
    void DropWeaponByExpirition()
    {
        var unit = Owner as Unit;
        if (!IsTimerExpired || unit == null || unit.CurrentState != Unit.UnitState.Idle)
        {
            return;
        }

        unit.DropWeapon(this, false);
        CallDestroy();
        // Destroy takes effect at the end of the frame, so this reset still runs.
        IsTimerExpired = false;
    }

    /// <summary>
    /// Removes the weapon from the interactive list and drops its lying effect before destroying
    /// the object.
    /// </summary>
    public void CallDestroy()
    {
        Global.Instance.AllInteractiveObjects.Remove(this);
        if (ActiveLyingEffect != null)
        {
            FxController.Instance.RemoveFx(ActiveLyingEffect);
            ActiveLyingEffect = null;
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Keeps the grabbing hand from outliving the weapon.
    /// </summary>
    void OnDestroy()
    {
        if (_hand != null)
        {
            Destroy(_hand);
        }
    }
}
