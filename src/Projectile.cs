/*
 * Drives a thrown weapon that flies sideways across the combat scene, owned by either the
 * character's team or the enemies. A static spawn path instantiates a side-specific prefab and
 * attaches this component. It then sets team, speed and facing, and registers the projectile in
 * the global interactive-object list. Each Update spins and moves it, tests collisions against the
 * character or against units and other projectiles, and removes it once it leaves the screen. A
 * hit hurts the target, scores, plays effects and may stick a bow's arrow into the enemy;
 * CallDestroy unregisters the projectile and stops its sounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Projectile : WeaponBase<ProjectileProfile>
{
    /// <summary>
    /// When set, a collision calls this with the hit object instead of the built-in hurt, score and
    /// hit-effect handling.
    /// </summary>
    public Action<ISceneObject> CollidingAction;

    /// <summary>
    /// Set only on copies spawned by Reflect; it keeps those copies alive after a collision.
    /// </summary>
    private bool _isReflected;

    /// <summary>
    /// On-screen marker for enemy projectiles, created in StartHighlight and kept at the
    /// character's height by UpdateHighlight.
    /// </summary>
    private FxController.ParticleSystemContainer _highlight;
    /// <summary>
    /// Offset from the character, recorded while enemies are in the boss-fight field and later used
    /// to pin the projectile to the character.
    /// </summary>
    private Vector3 _distanceToCharacterInSubBossFight;
    /// <summary>
    /// Flight sound, stopped and cleared when the projectile stops being visible or is destroyed.
    /// </summary>
    private FMOD.Studio.EventInstance _flySoundEvent;

    public enum HeightType {Top, Middle, Bottom}

    public UnitBase.Side FlightSide
    {
        get;
        private set;
    }

    public override Vector3 Velocity
    {
        get;
        set;
    }

    /// <summary>
    /// Only projectiles not on the character's team count as active, which FindFirstNearEnemyObject
    /// filters on.
    /// </summary>
    public override bool IsActive
    {
        get { return Team != Unit.Team.Character; }
    }

    public WeaponProfile ParentWeaponProfile
    {
        get;
        private set;
    }

    /// <summary>
    /// A reflected copy survives its hits; otherwise the profile decides.
    /// </summary>
    private bool DestroyAfterCollision
    {
        get
        {
            return !_isReflected && Profile.DestroyAfterCollision;
        }
    }

    public HeightType CurrentHeightType
    {
        get;
        private set;
    }

    /// <summary>
    /// Picks a random hit animation from the band in CurrentHeightType, which
    /// SpawnAndThrowProjectile sets.
    /// </summary>
    public Unit.HitType DefendHitType 
	{
		get
		{
            var hitTypes = new Unit.HitType[0];
			switch(CurrentHeightType)
			{
				case HeightType.Top:
				hitTypes = new [] {Unit.HitType.pose01_hit_top_01, Unit.HitType.pose01_hit_top_02, Unit.HitType.pose01_hit_top_03,  Unit.HitType.pose01_hit_top_04, Unit.HitType.pose01_hit_top_05};
				break;
				case HeightType.Middle:
				hitTypes= new [] {Unit.HitType.pose01_hit_middle_01, Unit.HitType.pose01_hit_middle_02, Unit.HitType.pose01_hit_middle_03, Unit.HitType.pose01_hit_middle_04};
				break;
				case HeightType.Bottom:
				hitTypes= new [] {Unit.HitType.pose01_hit_bottom_01, Unit.HitType.pose01_hit_bottom_02};
				break;
				default:
				return Unit.HitType.pose01_hit_top_01;
			}
			// A range of length×100 taken modulo length gives each index an equal chance: for
			// Top's 5 entries, a roll of 237 gives 237 % 5 = 2, pose01_hit_top_03.
			var randomizer = UnityEngine.Random.Range(0, hitTypes.Length * 100);
			return hitTypes[randomizer % hitTypes.Length];
        }
    }

    /// <summary>
    /// Runs when the character fights off this projectile; it returns false and does nothing for
    /// the character's own projectiles.
    /// </summary>
    public override bool Interact(MainCharacter character)
    {
        if (Team == Unit.Team.Character)
        {
            return false;
        }

		var reflectContainer = character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.WeaponReflect);

		// The reflect effects are detached from the character, placed at the projectile and turned
		// to face along its flight side.
		foreach(var rc in reflectContainer)
		{
			rc.InheritRotation = rc.InheritPosition = false;
			rc.Effect.transform.rotation = Quaternion.Euler(0f, FlightSide == UnitBase.Side.Left ? -90 : 90, 0f);
			rc.Effect.transform.position = Pos;
		}

		// Reflection sends a new character-owned copy back; the character's attack below runs
		// whether or not reflection happens.
		if (Profile.Reflect)
        {
            Reflect();
        }

        if (Profile.DropWeaponProfile != null)
        {
            DropWeapon();
        }

        character.Attack(this, true);

        if (Profile.FightOffEffectPrefab != null)
        {
            var pos = Pos;
            // Turns the effect to face sideways along the flight side when the profile asks for
            // it; otherwise the prefab's own rotation is kept.
            var rot = Profile.RotateFightOffEffect
                ? Quaternion.Euler(-90f, FlightSide == UnitBase.Side.Left ? -90 : 90, 0f)
                : Profile.FightOffEffectPrefab.transform.rotation;
            var fxContainer = FxController.Instance.StartEffect(Profile.FightOffEffectPrefab, this, pos, rot);
        }
        return true;
    }

    /// <summary>
    /// Team must be set here before Start, which reads it to choose hit hints, highlight and
    /// sounds.
    /// </summary>
    public void ThrowIt(UnitBase.Side side, Unit.Team team)
    {
        FlightSide = side;
        Team = team;

        // Enemy speed is scaled by the time-warp factor: EnemyFlightVelocity 10 with factor 0.5,
        // thrown Left, gives Velocity (-5, 0, 0).
        var absVelocity = team == Unit.Team.Character
            ? Profile.CharacterFlightVelocity
            : Profile.EnemyFlightVelocity * TimeWarpContoller.Instance.EnemySpeedFactor;

        float velocity = side == UnitBase.Side.Left ? -absVelocity : absVelocity;
        Velocity = new Vector3(velocity, 0f, 0f);

        // Facing comes either from a per-side profile rotation or from a mirror on x: scale x is 1
        // for Left and -1 for Right.
        if (!Profile.UseScale)
        {
            var initRotation = Quaternion.Euler(side == UnitBase.Side.Left
                ? Profile.LeftStartRotation
                : Profile.RightStartRotation);
            transform.rotation = initRotation;

        }
        else{
            var initRotation = new Vector3(side == UnitBase.Side.Left
                ? 1
                : -1, 1, 1);
            transform.localScale = initRotation;
        }

        // Clears any marker left from an earlier throw of this object.
        RemoveHighlight();
        Global.Instance.AllInteractiveObjects.Add(this);
    }

    private void Reflect()
    {
        // The copy shares this projectile's profile and parent weapon, starts at its current
        // position and is owned by the character, so ThrowAsProjectile gives it the character's
        // team.
        var enemyProjectile = Projectile.SpawnAndThrowProjectile(Profile, Global.Instance.Character, transform.position, ParentWeaponProfile);
        enemyProjectile._isReflected = true;
        Scoring.Instance.OnHitSuccess();
    }

    protected override void Update()
    {
        // Destroys the object once it lies further past the screen edge than
        // OffScreenDestroyDistance: camera x 0, half-width 8 and projectile x 12 give 4, past a
        // limit of 3. Destroy is deferred, so the rest of this Update still runs.
        if (Mathf.Abs(CombatCamera.Instance.transform.position.x - Pos.x) - CombatCamera.Instance.ScreenHalfDistance >=
            Profile.OffScreenDestroyDistance)
        {
            DestroyEnemyHitHints();
            Destroy(gameObject);
        }
        if(!Global.Instance.GamePause){
            // Spins by AngularVelocity scaled by DeltaTime as Euler degrees; the spin freezes
            // while the game is paused.
            transform.rotation *= Quaternion.Euler(Profile.AngularVelocity*DeltaTime);
        }

        base.Update();
        UpdateCollision();
        UpdateHighlight();

        // An enemy projectile more than half the scene width plus 0.1 from the character is
        // removed only when moving away: xDist 10 and Velocity.x 5 give a positive product, while
        // an incoming one has opposite signs and is kept.
        if (Team != Unit.Team.Character)
        {
            var xDist = Pos.x - Global.Instance.Character.Pos.x;
            if(Mathf.Abs(xDist) >= CombatCamera.Instance.SceneWidth / 2f + 0.1f)
            {
                if(xDist * Velocity.x > 0f)
                {
                    CallDestroy();
                }
            }
        }

        if (!IsBeenVisibleOnTheScene && _flySoundEvent != null) {
            _flySoundEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            _flySoundEvent = null;
        }
    }

    /// <summary>
    /// Enemy projectiles freeze while an enemy-locking buff or the tutorial lock is active.
    /// </summary>
    protected override void UpdatePosition()
    {
        if (Team != Unit.Team.Character && AbstractBuff.LockEnemiesAny) {
            return;
        }
        if(GameTuturialController.Instance != null && GameTuturialController.Instance.IsEnemiesLocked) {
            return;
        }

        // During a boss fight, enemy projectiles skip the normal motion. Inside the boss field
        // they drift back at twice their speed and record their offset to the character. Outside
        // it, once that offset reaches half the field width, they follow the character at that
        // offset.
        if(Team != Unit.Team.Character && Global.Instance.CurrentBoss != null) {
            MainCharacter character = Global.Instance.Character;
            if(Global.Instance.IsEnemiesInBossFightField) {
                transform.position += -2f * Velocity * DeltaTime;
                _distanceToCharacterInSubBossFight = transform.position - Global.Instance.Character.Pos;
            } else if (Mathf.Abs(_distanceToCharacterInSubBossFight.x) >= character.Profile.BossFightField / 2f) {
                transform.position = character.Pos + _distanceToCharacterInSubBossFight;
            }
            return;
        }

        base.UpdatePosition();
    }
    
    private void UpdateHighlight()
    {
        if (_highlight == null)
        {
            return;
        }

        var highlightPos = transform.position;
        // The marker keeps the projectile's x and z but sits at the character's height.
        highlightPos.y = Global.Instance.Character.Pos.y;
        _highlight.Effect.transform.position = highlightPos;
    }

    private void StartHighlight()
    {
        // Created once, only for projectiles not on the character's team and only if the profile
        // has a highlight prefab.
        if (_highlight == null && Profile.HighlightPrefab != null && Team != Unit.Team.Character)
        {
            _highlight = FxController.Instance.StartEffect(Profile.HighlightPrefab, Owner as ISceneObject,
                transform.position, Quaternion.identity);
        }
    }

    private void RemoveHighlight()
    {
        if (_highlight == null)
        {
            return;
        }
        FxController.Instance.RemoveFx(_highlight, true);
        // Cleared after removal, so repeated calls from ThrowIt, CallDestroy and OnDestroy do
        // nothing.
        _highlight = null;
    }

    /// <summary>
    /// Picks at most one target per frame and applies the hit only when the colliders touch or
    /// overlap, meaning a distance at or below zero.
    /// </summary>
    private void UpdateCollision()
    {
        if (AbstractBuff.ExecutedBuffs.Any(b => b.LockEnemies))
        {
            return;
        }

        ISceneObject minObject = null;

        // Enemy projectiles test only the living character.
        if (Team == Unit.Team.Enemy)
        {
            var character = Global.Instance.Character;
            if (!character.IsDead && DistanceBetweenColliders(character) <= 0f)
            {
                minObject = character;
            }
        }
        else
        {
            // Other projectiles scan every registered unit and every other projectile for the
            // closest collider inside the visible strip.
            var allInteractiveObjects = Global.Instance.AllInteractiveObjects;
            var minimum = 1f;
            foreach (var obj in allInteractiveObjects)
            {
                var unit = obj as Unit;
                var projectile = obj as Projectile;
                if (unit == null && (projectile == null || projectile == this))
                {
                    continue;
                }
                // The strip is the camera half-width widened by the target's radius: camera x 0,
                // half-width 8 and radius 0.5 accept only -8.5 < x < 8.5.
                var screenHalfWidth = obj.ColliderRadius + CombatCamera.Instance.ScreenHalfDistance;
                var screenCenter = CombatCamera.Instance.transform.position.x;
                var screenBorderMin = screenCenter - screenHalfWidth;
                var screenBorderMax = screenCenter + screenHalfWidth;
                var distanceBetweenColliders = DistanceBetweenColliders(obj);
                // The first on-screen candidate is always taken, whatever its distance; later ones
                // replace it only if strictly closer.
                if ((minObject != null && distanceBetweenColliders >= minimum) ||
                    (obj.Pos.x <= screenBorderMin || obj.Pos.x >= screenBorderMax))
                {
                    continue;
                }
                minimum = distanceBetweenColliders;
                minObject = obj;
            }
        }

        // Nothing happens unless the chosen target is alive, not destroyed and actually touching.
        if (minObject == null || minObject.IsDead || minObject.IsDestroyed || DistanceBetweenColliders(minObject) > 0f)
        {
            return;
        }

        if (Profile.HitSoundEvent != SoundControllerProfile.AtackSounds.None) {
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, (int)Profile.HitSoundEvent);
        }

        var ownerUnit = minObject as Enemy;
        var ownerMainCharacter = minObject as MainCharacter;
        var ownerProjectile = minObject as Projectile;

        if (ownerUnit != null)
        {
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Damage, (int)(ownerUnit.IsBoss ? SoundControllerProfile.DamageSounds.DeathSubboss : SoundControllerProfile.DamageSounds.Death));
        }

        bool destroyWeapon = true;
        // A CollidingAction replaces all the default handling below, including the hit effect;
        // only the final destroy still applies.
        if (CollidingAction == null)
        {
            if (ownerMainCharacter != null)
            {
                ownerMainCharacter.Hurt(Owner as Unit, 1, this);
            }
            else
            {
                if (ownerUnit != null)
                {
                    // Scoring is locked around Hurt, and the hits are scored here instead.
                    Scoring.Instance.LockState = true;
                    var result = ownerUnit.Hurt(Owner as Unit, 1, this);
                    Scoring.Instance.LockState = false;
                    if (result)
                    {
                        // One hit is scored per remaining enemy action: with 3 actions and
                        // CurrentActionIdx 1, OnHitSuccess runs twice. Astral weapons pass a null
                        // hit type and true; others pass Projectile and null.
                        for (int actionPos = ownerUnit.CurrentActionIdx;
                            actionPos < ownerUnit.Actions.Count; actionPos++)
                        {
                            Scoring.Instance.OnHitSuccess(ParentWeaponProfile.IsAstralWeapon ? default(Scoring.HitType?) : Scoring.HitType.Projectile, ParentWeaponProfile.IsAstralWeapon ? (bool?)true : default(bool?), ParentWeaponProfile.WeaponType);
                        }
                        // A bow's arrow sticks in the enemy: it is reparented to the first Chest
                        // point with the bow's offset and rotation. CallDestroy(false) then
                        // removes only this component and leaves the arrow object in place.
                        if (ParentWeaponProfile is BowProfile)
                        {
                            var bow = ParentWeaponProfile as BowProfile;
                            List<Transform> timeBowAttachNodes;
                            if (ownerUnit.FxEventMap.FxPointMap.TryGetValue(FxEventMapProfile.FxPoint.Chest,
                                    out timeBowAttachNodes) &&
                                timeBowAttachNodes.Any())
                            {
                                var tbNode = timeBowAttachNodes[0];
                                transform.parent = tbNode;
                                transform.localPosition = bow.AttachedArrowPosition;
                                transform.localRotation = Quaternion.Euler(bow.AttachedArrowRotation);
                                transform.localScale = Vector3.one;
                                destroyWeapon = false;
                                CallDestroy(false);
                            }
                            else
                            {
                                Debug.LogError("arrow attach point not found", gameObject);
                            }
                        }
                    }
                }
                else if (ownerProjectile != null)
                {
                    // Hitting another projectile destroys it only if that one would be destroyed
                    // after collision; a hit is scored either way.
                    if (ownerProjectile.DestroyAfterCollision)
                    {
                        Scoring.Instance.LockState = true;
                        ownerProjectile.CallDestroy();
                        Scoring.Instance.LockState = false;
                    }
                    Scoring.Instance.OnHitSuccess(ParentWeaponProfile.IsAstralWeapon ? default(Scoring.HitType?) : Scoring.HitType.Projectile, ParentWeaponProfile.IsAstralWeapon ? (bool?)true : default(bool?), ParentWeaponProfile.WeaponType);
                }
            }
            if (Profile.HitEffectPrefab != null)
            {
                // The effect appears at the target or at this projectile, as the profile chooses.
                var pos = Profile.HitEffectAtEnemyPos ? minObject.Pos : Pos;
                var rot = Profile.RotateHitEffect ? Quaternion.Euler(-90f, FlightSide == UnitBase.Side.Left ? -90 : 90, 0f) : Profile.HitEffectPrefab.transform.rotation;
                var fxContainer = FxController.Instance.StartEffect(Profile.HitEffectPrefab, this, pos, rot);
            }
        }
        else
        {
            CollidingAction(minObject);
        }
        // Arrows left stuck in an enemy skip this, because their component is already removed.
        if (DestroyAfterCollision && destroyWeapon)
        {
            CallDestroy();
        }
    }

    protected override void Start()
    {
        // Runs after ThrowAsProjectile has set the team, which decides hit hints, highlight and
        // which flight sound plays here.
        if (Team != Unit.Team.Character)
        {
            CombatSceneGuiMap.Instance.CreateHitHints(this);
        }
        base.Start();
        Global.Instance.AllInteractiveObjects.Add(this);
        StartHighlight();

		if (Profile.SpawnSoundEvent != SoundControllerProfile.AtackSounds.None) {
			SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, (int)Profile.SpawnSoundEvent);
		}
        if (Team == Unit.Team.Character && Profile.FlyFromCharacterSoundEvent != SoundControllerProfile.AtackSounds.None) {
            _flySoundEvent = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, (int)Profile.FlyFromCharacterSoundEvent);
        }
        if (Team == Unit.Team.Enemy && Profile.FlyFromEnemySoundEvent != SoundControllerProfile.AtackSounds.None) {
            _flySoundEvent = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, (int)Profile.FlyFromEnemySoundEvent);
        }
    }

    /// <summary>
    /// Time to reach the character is collider distance over Velocity.x, so its sign follows the
    /// flight direction: 3 units at velocity 6 gives 0.5.
    /// </summary>
    public override float RecalcTimeToAttack()
    {
        float distanceBetweenColliders = Global.Instance.Character.DistanceBetweenColliders(this);
        float time = distanceBetweenColliders / Velocity.x;
        return time;
    }

    /// <summary>
    /// Returns the active enemy or other projectile nearest along x, the earlier one on a tie, or
    /// null when none exists.
    /// </summary>
    public IInteractiveObject FindFirstNearEnemyObject()
    {
        var enemies =
            Global.Instance.AllInteractiveObjects.Where(
                x => (x is Enemy || x is Projectile) && x.IsActive && x != (IInteractiveObject) this);
        IInteractiveObject minimalObject = null;
		float minDistance = -1.0f;
        float posX = Pos.x;

		foreach(var enemy in enemies)
		{
			float currentDistance = Mathf.Abs(enemy.Pos.x - posX);

			// minDistance is negative only before the first pick, so after that a candidate must
			// be strictly closer.
			if ((minimalObject != null && (currentDistance >= minDistance || minDistance < 0f)))
			{
				continue;
			}
			minimalObject = enemy;
			minDistance = currentDistance;
		}

        return minimalObject;
    }

    public void CallDestroy()
    {
        CallDestroy(true);
    }

    /// <summary>
    /// Unregisters the projectile and notifies listeners, reporting a kill only for non-character
    /// teams. It then clears the marker and flight sound and destroys either the whole object or,
    /// with false, just this component.
    /// </summary>
    public void CallDestroy(bool destroyObject)
    {
        Global.Instance.AllInteractiveObjects.Remove(this);
        if (Team != Unit.Team.Character)
        {
            InteractiveObjectListener.OnInteractiveObjectKilled(this);
        }
        InteractiveObjectListener.OnInteractiveObjectDestoyed(this);
        RemoveHighlight();

        if (_flySoundEvent != null) {
            _flySoundEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            _flySoundEvent = null;
        }

        // Unity's null check skips destruction when this component is already destroyed.
        if (destroyObject && this != null)
        {
            Destroy(gameObject);
        }

        if (!destroyObject && this != null)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Also clears the marker when the object is destroyed without CallDestroy, as in the
    /// off-screen path in Update.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        RemoveHighlight();
    }

    /// <summary>
    /// Spawns the profile's drop weapon at a position built from the character's position and this
    /// projectile's x.
    /// </summary>
    private void DropWeapon()
    {
        Weapon.SpawnWeapon(Profile.DropWeaponProfile, Global.Instance.Character.Pos.WithX(transform.position.x));
    }

    /// <summary>
    /// Turns an existing object into a projectile: it moves to the Dynamics render layer, gets this
    /// component and is thrown in the owner's facing. The team is Character only when the owner is
    /// the global character; any null argument returns null.
    /// </summary>
    public static Projectile ThrowAsProjectile(ProjectileProfile projectileProfile, GameObject projectileGo, UnitBase owner, WeaponProfile parentWeapon = null)
    {
        if (projectileProfile == null || owner == null || projectileGo == null)
        {
            return null;
        }
        GameObjectUtility.SetRendererLayerRecursive(projectileGo, LayerMask.NameToLayer("Dynamics"));

        var projectile = projectileGo.AddComponent<Projectile>();
        projectile.Owner = owner;
        projectile.InitProfile(projectileProfile);
        var team = owner == Global.Instance.Character ? Unit.Team.Character : Unit.Team.Enemy;
        if (team == Unit.Team.Character)
        {
            Global.Instance.Character.SetLastHitTimer();
        }
        projectile.ThrowIt(owner.Orientation, team);
        // Set after ThrowIt; the collision scoring reads it.
        projectile.ParentWeaponProfile = parentWeapon;
        return projectile;
    }

    /// <summary>
    /// Instantiates a side prefab and throws it. In defender mode, a Shooter's ThrowProjectileType
    /// sets the start height and CurrentHeightType; otherwise the band stays Top and the given
    /// position is used.
    /// </summary>
    public static Projectile SpawnAndThrowProjectile(ProjectileProfile projectileProfile, UnitBase owner, Vector3 startPosition, WeaponProfile parentWeapon)
    {
        if (projectileProfile == null || owner == null)
        {
            return null;
        }
		var projectileLocalType = HeightType.Top;
		if (DefenderMode.Instance != null)
		{
			var shooter = owner as Shooter;
			if (shooter != null && shooter.ThrowProjectileType != -1)
			{
				// Top hit types use TopThrowHeight, middle ones MiddleThrowHeight and anything
				// else BottomThrowHeight: owner y 0 and MiddleThrowHeight 1.2 put the start at y
				// 1.2, with x and z kept.
				var projectileType = (Unit.HitType)shooter.ThrowProjectileType;
				switch(projectileType)
				{
					case Unit.HitType.pose01_hit_top_01:
					case Unit.HitType.pose01_hit_top_02:
					case Unit.HitType.pose01_hit_top_03:
					case Unit.HitType.pose01_hit_top_04:
					case Unit.HitType.pose01_hit_top_05:
					startPosition = new Vector3(startPosition.x, owner.Pos.y + projectileProfile.TopThrowHeight, startPosition.z);
					projectileLocalType = HeightType.Top;
					break;
					case Unit.HitType.pose01_hit_middle_01:
					case Unit.HitType.pose01_hit_middle_02:
					case Unit.HitType.pose01_hit_middle_03:
					case Unit.HitType.pose01_hit_middle_04:
					startPosition = new Vector3(startPosition.x, owner.Pos.y + projectileProfile.MiddleThrowHeight, startPosition.z);
					projectileLocalType = HeightType.Middle;
					break;
					default:
					startPosition = new Vector3(startPosition.x, owner.Pos.y + projectileProfile.BottomThrowHeight, startPosition.z);
					projectileLocalType = HeightType.Bottom;
					break;
				}
			}
		}

        // An owner facing Right toward the character uses LeftSideProjectilePrefab; any other
        // result uses the right-side one.
        var prefab = owner.GetOrientationTo(Global.Instance.Character) == UnitBase.Side.Right
            ? projectileProfile.LeftSideProjectilePrefab
            : projectileProfile.RightSideProjectilePrefab;
        
        if (prefab == null) {
            Debug.LogError("Projectile profile is broken: " + projectileProfile);
        }

        var projectileGo = Instantiate(prefab, startPosition, Quaternion.identity) as GameObject;
        if (projectileGo == null)
        {
            return null;
        }

        var p = ThrowAsProjectile(projectileProfile, projectileGo, owner, parentWeapon);
        if (p != null)
        {
            // Set after throwing, so DefendHitType picks animations from this band.
            p.CurrentHeightType = projectileLocalType;
        }
        return p;
    }

    public override void InstantKill(ISceneObject killer)
    {
        // Unregisters and destroys before the base kill logic runs.
        CallDestroy();
        base.InstantKill(killer);
    }

    public void InstantKill(Scoring.HitType? hitType, bool flawless = true)
    {
        // Scores the hit first, then locks scoring while killing with the character as the killer.
        Scoring.Instance.OnHitSuccess(hitType, flawless);
        
        Scoring.Instance.LockState = true;
        InstantKill(Global.Instance.Character);
        Scoring.Instance.LockState = false;
    }
}
