/*
 * Makes a frozen enemy breakable by giving it a child collider on the ground layer, so props'
 * crash logic and CheckPoint treat it like a prop. While frozen, the enemy is pushed away from the
 * camera until it reaches a target z. The collider turns on once the freezing buff stops, and
 * breaking it destroys the whole enemy.
 */
using UnityEngine;
using System.Collections.Generic;

public class DestructibleUnit : DestructibleObjectBase
{
    private bool _isCrashed;
    private float _targetPositionZ;
    private float _speedZ;
    private Vector3 _velocity;

    private Transform _unitTransform;
    private AbstractBuff _buff;

    private void Awake()
    {
        _unitTransform = transform.parent;
        // Set in Awake so it is already false when the base Start decides whether to spawn a
        // shadow.
        CreateShadow = false;
    }

    protected override void Start()
    {
        base.Start();
        // Start runs after Create has set _speedZ, so the velocity points from the camera through
        // the object at that speed.
        _velocity = (transform.position - CombatCamera.Instance.DynamicCamera.transform.position).normalized * _speedZ;
        // The collider starts disabled; Update enables it only when a buff was given and has
        // stopped.
        collider2D.enabled = false;
    }

    private void Update()
    {
        if (_buff != null && _buff.IsStopped)
        {
            _buff = null;
            collider2D.enabled = true;
        }
        var pos = _unitTransform.position;
        if (pos.z < _targetPositionZ)
        {
            // Moves the parent enemy along all three axes until its z reaches the target, and the
            // last step may go past it.
            pos += _velocity * TimeWarpContoller.Instance.CharacterDeltaTime;
            _unitTransform.position = pos;
        }
    }

    private List<FxController.ParticleSystemContainer> _iceEffects;

    public static void Create(Enemy unit, float targetPositionZ, float speedZ, AbstractBuff buff, List<FxController.ParticleSystemContainer> iceEffects)
    {
        var gameObject = new GameObject();
        gameObject.name = "DestructibleCollider";
        gameObject.transform.parent = unit.transform;
        gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
        gameObject.transform.localPosition = Vector3.zero;
        // AddComponent runs Awake right away, before the fields below are assigned.
        var component = gameObject.AddComponent<DestructibleUnit>();
        var boxCollider = gameObject.AddComponent<BoxCollider2D>();
        boxCollider.center = new Vector2(0f, 0.4f);
        // The box spans the enemy's width (twice its collider radius) and is 1 unit tall, centred
        // 0.4 units up.
        boxCollider.size = new Vector2(unit.ColliderRadius * 2, 1);
        gameObject.layer = DestructibleObject.GroundLayer;
        component._targetPositionZ = targetPositionZ;
        component._speedZ = speedZ;
        component._buff = buff;
        component._iceEffects = iceEffects;
    }
    
    public override void Crash(UnitBase.Side flightDirection)
    {
        if (_isCrashed)
        {
            return;
        }
        _isCrashed = true;
        base.Crash(flightDirection);


        var prefab = Global.Instance.DestructibleObjectsProfile.IceExplosionPrefab;
        if (prefab != null)
        {
            var rotation = flightDirection == UnitBase.Side.Left
                ? Quaternion.Euler(0f, 0f, 0f)
                : Quaternion.Euler(0f, 180f, 0f);
            FxController.Instance.StartEffect(prefab, null, transform.position, rotation, FxController.EffectPriority.DestructibleObjects);
        }
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int) SoundControllerProfile.BuffSounds.FrostRayBreak);

        CallDestroy();
    }

    public override void CallDestroy()
    {
        base.CallDestroy();
        if (_iceEffects != null)
        {
            foreach (var iceEffect in _iceEffects)
            {
                FxController.Instance.RemoveFx(iceEffect, true);
            }
            _iceEffects = null;
        }
        // Destroys the enemy object, and this child collider object goes with it.
        Destroy(transform.parent.gameObject);
    }
}
