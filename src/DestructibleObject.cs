/*
 * A prop drops from its spawn height to the ground line and then becomes a breakable object.
 * Landing removes its rigidbody and moves it to the ground layer, which is the layer that
 * CheckPoint searches. On landing it also plays effects and enables its animator. Crash plays
 * effects, asks the controller to schedule a replacement, and destroys the object.
 */
using UnityEngine;

public class DestructibleObject : DestructibleObjectBase
{
    public GameObject ParticlesPrefab;
    public GameObject DustPrefab;
    /// <summary>
    /// Falling speed in units per second over time since spawn; the default rises from 2 at t=0 to
    /// 10 at t=0.5, so it is 6 at t=0.25.
    /// </summary>
    public AnimationCurve FallingSpeed = AnimationCurve.Linear(0, 2, 0.5f, 10f);

    public Texture2D SnowTexture;

    private bool _isCrashed;
    private bool _isGrounded;
    private Transform _myTransform;
    private float _timer;
    /// <summary>
    /// Static and therefore shared by all props: the character's y at the most recent Awake.
    /// </summary>
    private static float _groundY;
    private Animator _animator;

    /// <summary>
    /// Layer given to landed props; DestructibleObjectBase.CheckPoint and DestructibleUnit use the
    /// same layer.
    /// </summary>
    public static int GroundLayer = 13;
    public float PosZ = 3.25f;

    void Awake()
    {
        _myTransform = transform;

        if (Global.Instance.Character != null)
        {
            _groundY = Global.Instance.Character.Pos.y;
        }

        _animator = GetComponent<Animator>();

        if (_animator != null)
        {
            // The animator stays off while the prop falls and is enabled in Update on landing.
            _animator.enabled = false;
        }
    }

    protected override void Start()
    {
        base.Start();

        if (FallingSpeed.length == 0)
        {
            // An empty curve would evaluate to zero and the prop would never fall, so a constant
            // speed of 9 is used instead.
            FallingSpeed = AnimationCurve.Linear(0, 9, 0.5f, 9);
        }

        var pos = _myTransform.position;
        pos.z = PosZ;
        _myTransform.position = pos;

        if (SnowTexture != null && Global.Instance.CurrentLevel.Layer.DefaultBackType == CommonMaterialPropertiesMap.EventTypeMap.EventType.MountainDefault)
        {
            GetComponentInChildren<Renderer>().material.mainTexture = SnowTexture;
        }
    }

    private void Update()
    {
        if (_isGrounded)
        {
            return;
        }
        var deltaTime = TimeWarpContoller.Instance.EnemyDeltaTime;
        _timer += deltaTime;
        var pos = _myTransform.position;
        if (pos.y > _groundY)
        {
            pos.y -= FallingSpeed.Evaluate(_timer) * deltaTime;
            // Clamps an overshoot so the prop stops exactly on the ground line.
            if (pos.y < _groundY)
            {
                pos.y = _groundY;
            }
            _myTransform.position = pos;
        }
        if (pos.y <= _groundY)
        {
            _isGrounded = true;
            Destroy(rigidbody2D);
            gameObject.layer = GroundLayer;

            // Sound and camera shake play only when the prop lands near the character; the dust
            // effect plays regardless.
            if (IsOnScreen)
            {
                SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Props, (int) SoundControllerProfile.PropsSounds.StoneBreak);
                CombatCamera.Instance.OnShakeEvent(CameraShakerMap.ShakeEvent.PropsFall);
            }

            FxController.Instance.StartEffect(DustPrefab, transform);

            if (_animator != null)
            {
                _animator.enabled = true;
            }
        }
    }
    
    public override void Crash(UnitBase.Side flightDirection)
    {
        if (_isCrashed)
        {
            return;
        }
        
        _isCrashed = true;
        base.Crash(flightDirection);
        // Adds a respawn timer in the controller, so every crash eventually spawns one new prop.
        DestructibleObjectsController.Instance.DestructibleObjectCrashed();

        if (ParticlesPrefab != null)
        {
            // The debris faces the flight direction: no rotation for Left, 180 degrees about Y
            // otherwise.
            var rotation = flightDirection == UnitBase.Side.Left
                ? Quaternion.Euler(0f, 0f, 0f)
                : Quaternion.Euler(0f, 180f, 0f);
            FxController.Instance.StartEffect(ParticlesPrefab, null, transform.position, rotation, FxController.EffectPriority.DestructibleObjects);
        }

        CallDestroy();
    }

    public override void CallDestroy()
    {
        base.CallDestroy();
        Destroy(gameObject);
    }

    public static DestructibleObject Create(GameObject prefab, float spawnX)
    {
        // Spawns 3 units high; Start then overrides z with PosZ and Update drops the prop.
        var spawnPostion = new Vector3(spawnX, 3, 3.25f);
        var gameObject = (GameObject) Instantiate(prefab, spawnPostion, Quaternion.identity);
        var destructibleObject = gameObject.GetComponent<DestructibleObject>();

        return destructibleObject;
    }
}
