/*
 * Shared base for weapon components, typed by the profile class they accept; InitProfile stores
 * the profile only if it is of type T. Each frame, particle playback speed follows the enemy time
 * factor. Unless the game is paused or an executing buff locks enemies, the object also moves by
 * Velocity times its team's scaled delta time. The Team setter keeps a MaterialHandler2 object
 * type in step with the team, and Start adds that handler. Distances and positions are compared
 * only along x.
 */
using System;
using System.Linq;
using UnityEngine;

public abstract class WeaponBase<T> : MonoBehaviour, IInteractiveObject, ISceneObject where T : WeaponBaseProfile
{
    private Unit.Team _team;
    public Guid ObjectId
    {
        get; private set;
    }
    public Unit.Team Team
    {
        get
        {
            return _team;
        }
        // Before Start adds the handler, GetComponent finds none and Start applies the object type
        // itself.
        protected set
        {
            _team = value;
            var matHandler = gameObject.GetComponent<MaterialHandler2>();
            if (matHandler != null)
            {
                matHandler.ObjectType = Team == Unit.Team.Character ? CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.CharacterWeapon : CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.Weapon;
            }
        }
    }
    public UnitBase Owner
    {
        get; protected set;
    }
    public Vector3 Pos
    {
        get
        {
            return transform.position;
        }
        set
        {
            transform.position = value;
        }
    }
    public float TimeFactor
    {
        get
        {
            // Every weapon, whatever its team, uses the enemy time factor.
            return TimeWarpContoller.Instance.EnemyFullTimeFactor;
        }
    }
    public float DeltaTime
    {
        get
        {
            // Example: a time factor of 0.5 and an enemy delta of 0.02 give 0.01 for an enemy
            // weapon.
            return TimeFactor * (Team == Unit.Team.Enemy ? TimeWarpContoller.Instance.EnemyDeltaTime : TimeWarpContoller.Instance.CharacterDeltaTime);
        }
    }
    public float ColliderRadius
    {
        get
        {
            return Profile.ColliderRadius;
        }
    }
    public FxMap FxEventMap
    {
        get; private set;
    }
    public bool IsBeenVisibleOnTheScene
    {
        get
        {
            // True when within half the screen width plus the collider diameter of the character
            // on x; _screenHalfDist is zero until Start.
            return Mathf.Abs(transform.position.x - Global.Instance.Character.Pos.x) < _screenHalfDist + ColliderRadius * 2;
        }
    }

    public virtual bool IsActive
    {
        get
        {
            return true;
        }
    }

    public int AvaliableActionsCount
    {
        get
        {
            return 1;
        }
    }

    private EnemyHitHint _enemyHitHint;
    private float _screenHalfDist;
    /// <summary>
    /// Starts empty so UpdateParticleTime works before Start fills it.
    /// </summary>
    private ParticleSystem[] _particles = new ParticleSystem[0];

    public T Profile
    {
        get; private set;
    }

    public bool IsDead
    {
        get { return IsDestroyed; }
    }
    public bool IsDestroyed
    {
        // Relies on Unity's overloaded equality, under which a destroyed component compares equal
        // to null.
        get { return this == null; }
    }

    public virtual float RecalcTimeToAttack()
    {
        return -1;
    }

    protected virtual void Start()
    {
        ObjectId = Guid.NewGuid();
        var matHandler = gameObject.AddComponent<MaterialHandler2>();
        matHandler.ObjectType = Team == Unit.Team.Character ? CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.CharacterWeapon : CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.Weapon;

        // Screen width at the weapon's depth, computed once.
        _screenHalfDist = CombatCamera.Instance.GetScreenWidth(transform.position.z) / 2;

        _particles = GetComponentsInChildren<ParticleSystem>();
    }

    protected virtual void Update()
    {
        // Runs before the pause check so particle speed tracks the time factor even while paused.
        UpdateParticleTime();

        if (Global.Instance.GamePause)
        {
            return;
        }
        UpdatePosition();
    }

    void UpdateParticleTime()
    {
        foreach (var particle in _particles)
        {
            if (particle != null)
            {
                particle.playbackSpeed = TimeFactor;
            }
        }
    }

    protected virtual void UpdatePosition()
    {
        // Any executing buff with LockEnemies freezes weapons of both teams.
        if (AbstractBuff.ExecutedBuffs.Any(b => b.LockEnemies))
        {
            return;
        }
        transform.position += Velocity * DeltaTime;
    }

    /// <summary>
    /// Returns false when the profile is not a T; SpawnWeapon destroys the object in that case.
    /// </summary>
    public virtual bool InitProfile(IObjectProfile profile)
    {
        Profile = profile as T;
        return (Profile != null);
    }

    /// <summary>
    /// Strictly between on x when the signed distances have opposite signs: with objects at 0 and
    /// 10 and this at 4, the product is 4 times -6, below zero; sitting exactly on either object
    /// gives 0 and false.
    /// </summary>
    public bool IsBetweenOf(ISceneObject obj1, ISceneObject obj2)
    {
        var distToObj1 = Pos.x - obj1.Pos.x;
        var distToObj2 = Pos.x - obj2.Pos.x;

        return distToObj1 * distToObj2 < 0;
    }

    /// <summary>
    /// Gap between collider edges along x, negative when they overlap: positions 0 and 3 with radii
    /// 1 and 1.5 give 0.5.
    /// </summary>
    public float DistanceBetweenColliders(ISceneObject sceneObject)
    {
        float dist = Mathf.Abs(Pos.x - sceneObject.Pos.x);
        dist -= ColliderRadius + sceneObject.ColliderRadius;
        return dist;
    }

    public void SetPause(bool pause)
    {
    }

    public virtual void SetEnemyHitHints(EnemyHitHint enemyHitHint)
    {
        _enemyHitHint = enemyHitHint;
    }

    public void DestroyEnemyHitHints()
    {
        if (_enemyHitHint == null)
        {
            return;
        }
        _enemyHitHint.CallDestroy();
        _enemyHitHint = null;
    }

    public System.Collections.Generic.List<FxController.ParticleSystemContainer> OnFxEvent(FxEventMapProfile.FxEvent fxEvent, bool allowFxExchange = true)
    {
        return null;
    }

    /// <summary>
    /// The null check covers destruction after Global is gone.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (Global.Instance != null)
            Global.Instance.AllInteractiveObjects.Remove(this);
    }

    public abstract Vector3 Velocity { get; set; }
    public abstract bool Interact(MainCharacter character);

    public virtual void InstantKill(ISceneObject killer)
    {
        // Skips destroying when this component has already been destroyed.
        if (this != null)
        {
            Destroy(gameObject);
        }
    }


    public void SetMaterial(UnitMaterialUtility.MaterialType materialType)
    {
    }
}
