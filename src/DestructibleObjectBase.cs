/*
 * Base for breakable objects, which register themselves with DestructibleObjectsController on
 * Start and remove themselves on CallDestroy. It also provides an on-screen test relative to the
 * character, an optional shadow, the break sound, and a point query for breakables on the ground
 * layer.
 */
using UnityEngine;

public abstract class DestructibleObjectBase : MonoBehaviour
{
    private Collider2D _collider;
    /// <summary>
    /// The collider is looked up lazily on first use and cached afterwards.
    /// </summary>
    private Collider2D Collider { get { return _collider ?? (_collider = GetComponent<Collider2D>()); } }
    public SoundControllerProfile.PropsSounds BreakSound = SoundControllerProfile.PropsSounds.None;
    private float _screenHalfDist = 4f;
    protected bool CreateShadow = true;

    public bool IsOnScreen
    {
        get
        {
            // Near enough to count as on screen: for example, with a screen 8 wide and a collider
            // 1 wide, the horizontal distance to the character must be under 5.
            return Mathf.Abs(transform.position.x - Global.Instance.Character.Pos.x) < _screenHalfDist + Collider.bounds.size.x;
        }
    }

    protected virtual void Start()
    {
        DestructibleObjectsController.Instance.AllDestructibleObjects.Add(this);
        // Half the camera's visible width at the object's depth; until Start runs the value stays
        // 4.
        _screenHalfDist = CombatCamera.Instance.GetScreenWidth(transform.position.z) / 2;
        gameObject.AddComponent<MaterialHandler2>().ObjectType = CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.Props;

        var shadowPrefab = Global.Instance.DestructibleObjectsProfile.ShadowPrefab;
        // Subclasses clear CreateShadow in Awake, which runs before this Start.
        if (CreateShadow && shadowPrefab != null)
        {
            var shadow = (GameObject) Instantiate(shadowPrefab);
            var shadowComponent = shadow.GetComponent<Shadow>();
            shadowComponent.Init(transform);
        }
    }

    public virtual void Crash(UnitBase.Side flightDirection)
    {
        if (BreakSound != SoundControllerProfile.PropsSounds.None)
        {
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Props, (int) BreakSound);
        }
    }

    public virtual void CallDestroy()
    {
        DestructibleObjectsController.Instance.AllDestructibleObjects.Remove(this);
    }
    
    public static DestructibleObjectBase CheckPoint(Vector2 point)
    {
        // Searches a circle of radius 0.3 on the ground layer only and returns the breakable on
        // the first collider found, or null.
        var collider = Physics2D.OverlapCircle(point, 0.3f, 1 << DestructibleObject.GroundLayer);
        if (collider != null)
        {
            var obj = collider.GetComponent<DestructibleObjectBase>();
            return obj;
        }
        return null;
    }
}
