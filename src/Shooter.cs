/*
 * An enemy that slides in from the screen edge toward the player character, stops at a random
 * distance, and throws its weapon as a projectile on animation events. Init picks an animation
 * pose and spawns the weapon, Start registers the shooter in the global list and sets its flight
 * path, and Update moves it each frame. Animation events then spawn the projectile and smoke, and
 * finally remove and destroy the object. Init has to run before Start, because Start reads the
 * enemy profile.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections.Generic;

public class Shooter : UnitBase
{
	[SerializeField]
	Transform _sideWeaponPoint, _backWeaponPoint;
	public GameObject SmokePrefab;
	public float FlyTime = 0.25f;
	public int ThrowProjectileType = -1;
	float _elapsedFlyTime;
	float _targetPos;
	float _startPos;
	float _characterStopDistance;
	Animator _animator;
	Weapon _weapon;
	EnemyProfile _enemyProfile;
	public bool IsProjectileThrown { get; private set; }

	/// <summary>
	/// Returns 0 while the game is paused or while any executed buff locks enemies. While another
	/// unit is the current boss it returns 0.001, which nearly freezes this shooter. Otherwise it
	/// is the enemy time-warp factor times the weapon-mode factor.
	/// </summary>
	public float TimeFactor
	{
		get
		{
			var global = Global.Instance;
			if(global.GamePause || AbstractBuff.ExecutedBuffs.Any(b => b.LockEnemies))
			{
				return 0f;
			}
			var boss = global.CurrentBoss;	
			if(boss != null && boss != this)
			{
				return 1.0f / 1000.0f;
			}
			var timeFactor = TimeWarpContoller.Instance.EnemyFullTimeFactor * WeaponMode.WeaponModeTimeFactor;
			return timeFactor;
		}
	}
	
	public void Init(EnemyProfile enemyProfile, WeaponProfile weaponProfile)
	{
		// Falls back to defender mode's enemy weapon; if anything is still missing, the object is
		// destroyed before the animator or weapon is set.
		if(weaponProfile == null && DefenderMode.Instance != null)
		{
			weaponProfile = DefenderMode.Instance.Profile.EnemyWeaponType;
		}
		
		if(enemyProfile == null || weaponProfile == null || weaponProfile.Projectile == null)
		{
			Debug.LogError("Shooter.Init error");
			Destroy(gameObject);
			return;
		}
		
		_enemyProfile = enemyProfile;
		_animator = GetComponent<Animator>();
		
		AnimationType animationType = AnimationType.back_weapon;
		if(weaponProfile.WeaponType == Weapon.WeaponType.ThrowingBig)
		{
			animationType = AnimationType.back_weapon;
		}
		else
		{
			// The integer Range excludes its maximum, so this picks one of the three side poses
			// evenly.
			switch(UnityEngine.Random.Range(0, 3))
			{
				case 0:
					animationType = AnimationType.side_weapon_top;
					break;
				case 1:
					animationType = AnimationType.side_weapon_middle;
					break;
				case 2:
					animationType = AnimationType.side_weapon_bottom;
					break;
			}
		}
		_animator.SetInteger("State", (int)animationType);
		
		_weapon = Weapon.SpawnWeapon(weaponProfile, this);
	}
	
	void Start()
	{
		Global.Instance.Shooters.Add(this);
		
		// Overwrites any serialized value with a random hit type from 0 to HitTypeCount - 1.
		ThrowProjectileType = UnityEngine.Random.Range(0, Unit.HitTypeCount);
		var characterPos = Global.Instance.Character.Pos.x;
		Orientation = Mathf.Sign(Pos.x - characterPos) > 0 ? Side.Left : Side.Right;
		var screenWidth = CombatCamera.Instance.GetScreenWidth(transform.position.z) / 2.0f;
		// Start is half a screen width from the character on the shooter's side, and the target is
		// the stop distance on that side: with the character at 0, the shooter at 5, a half width
		// of 8 and a stop distance of 3, the start is 8 and the target is 3.
		_startPos = Mathf.Sign(Pos.x - characterPos) * screenWidth + characterPos;
		_characterStopDistance = UnityEngine.Random.Range(_enemyProfile.CommonProfile.MinThrowProjectileDistance, _enemyProfile.CommonProfile.MaxThrowProjectileDistance);
		_targetPos = Mathf.Sign(Pos.x - characterPos) * _characterStopDistance + characterPos;
		// Mirrors the model for left or right facing by using both the z scale and the yaw.
		transform.localScale = new Vector3(1f, 1f, Orientation == Side.Left ? 1 : -1);
		transform.localRotation = Quaternion.Euler(0f, Orientation == Side.Left ? 180f : 0f, 0f);
		UpdatePosition();
		
		var material = gameObject.GetComponent<MaterialHandler2>();
		if(material == null)
		{
			material = gameObject.AddComponent<MaterialHandler2>();
			material.ObjectType = CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.Enemy;
		}
	}
	
	void Update()
	{
		_animator.speed = TimeFactor;
		UpdatePosition();
	}
	
	void UpdatePosition()
	{
		var characterPos = Global.Instance.Character.Pos.x;
		var pos = Pos.x;
		// If the character gets closer than the stop distance, both endpoints are recentred on it;
		// once the flight is over, the shooter jumps straight to the new target.
		if(Mathf.Abs(characterPos - pos) < _characterStopDistance)
		{
			var screenWidth = CombatCamera.Instance.GetScreenWidth(transform.position.z) / 2.0f;
			_startPos = Mathf.Sign(Pos.x - characterPos) * screenWidth + characterPos;
			_targetPos = Mathf.Sign(Pos.x - characterPos) * _characterStopDistance + characterPos;
		}
		
		// Keeps Lerp's t between 0 and 1; with FlyTime 0.25 and 0.05 seconds elapsed, t is 0.2.
		_elapsedFlyTime = Mathf.Clamp(TimeWarpContoller.Instance.EnemyDeltaTime + _elapsedFlyTime, 0f, FlyTime);
		
		Pos = Pos.WithX(Mathf.Lerp(_startPos, _targetPos, _elapsedFlyTime / FlyTime));
	}
	
	public bool AggregateWeapon(Weapon weapon)
	{
		weapon.transform.parent = weapon.CurrentType == Weapon.WeaponType.ThrowingBig ? _backWeaponPoint : _sideWeaponPoint;
		weapon.transform.localScale = new Vector3(1, 1, 1);
		weapon.transform.localPosition = new Vector3();
		weapon.transform.localRotation = Quaternion.identity;
		return true;
	}
	
	void AnimationTouchDown()
	{
	}
	
	void AnimationShot()
	{
		if(_weapon != null)
		{
			var pos = new Vector3(transform.position.x, _weapon.Pos.y, _weapon.Pos.z);
			var shift = Orientation == Side.Right ? _enemyProfile.CommonProfile.ThrowProjectilePivotShift : -_enemyProfile.CommonProfile.ThrowProjectilePivotShift;
			// Spawns the projectile at the shooter's x, shifted by the pivot offset toward its
			// facing, and at the weapon's height and depth.
			Projectile.SpawnAndThrowProjectile(_weapon.Profile.Projectile, this, new Vector3(pos.x + shift, pos.y, pos.z), _weapon.Profile);
			_weapon.CallDestroy();
		}
		else
		{
			Debug.LogError("weapon == null. " + new System.Diagnostics.StackTrace());
		}
		// This is set even when no weapon was present.
		IsProjectileThrown = true;
	}
	
	void AnimationSmoke()
	{
		if(SmokePrefab != null)
		{
			FxController.ParticleSystemContainer particleSystemContainer = FxController.Instance.StartEffect(
				new FxMap.EffectAndTransformInfo
				{
					EffectPrefab = SmokePrefab,
					KeepPrefabRotation = true,
					EffectTransform = transform
				});
		}
		
	}
	
	void AnimationDisappear()
	{
		Global.Instance.Shooters.Remove(this);
		Destroy(gameObject);
	}
	
	void OnDestroy()
	{
		// Guards against the global instance being gone during teardown; removing an object
		// already removed in AnimationDisappear does nothing.
		if(Global.Instance != null)
		{
			Global.Instance.Shooters.Remove(this);
		}
	}
	
	enum AnimationType
	{
		back_weapon,
		side_weapon_top,
		side_weapon_middle,
		side_weapon_bottom
	}
}
