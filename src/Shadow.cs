/*
 * Keeps a shadow under an anchor point. Each late update it sits at the anchor's x and z at the
 * character's height and shrinks as the anchor rises. Once initialized it is moved under the blood
 * container. It destroys itself when the anchor is missing, its unit is invisible or its unit is
 * reported destroyed.
 */
using System.Linq;
using UnityEngine;

public class Shadow : MonoBehaviour, IInteractiveObjectListener
{
	//this variable is used to fix the scaling factor of the prefab (prefab is choose wide)
    public float PropsScaleMul = 6f;
	
	public float UnitOffestZ = 0.05f;
	public float ZeroScaleY = 2.3f;
	public float LowerAnchorY = 0.5f;
	
	public bool AutomaticScale = true;
	
	private Unit _unit;
	private Transform _anchor;
	private Transform _transform;
	private Vector3 _normalScale;
	
	/// <summary>
	/// Caching here matters because ShadowMap calls Init right after Instantiate, and Init reads
	/// _transform.
	/// </summary>
	private void Awake()
	{
		_transform = transform;
	}

	// Use this for initialization
	private void Start ()
	{
		// A shadow not set up through Init uses its parent as anchor. The parent is read before
		// Init moves the shadow under the blood container.
		if (_anchor == null)
		{
			Init(transform.parent);
		}
		
		InteractiveObjectListener.AddInteractiveObjectListener(this);
	}
	
	private void OnDestroy()
	{
		InteractiveObjectListener.RemoveInteractiveObjectListener(this);
	} 

	public void Init(Unit unit)
	{
		_unit = unit;
		// Uses the first transform at the unit's Ass point. Without one, Init returns early,
		// _anchor stays null and the first late update destroys the shadow.
		Transform anchor = _unit.FxEventMap.FxPointMap.ContainsKey(FxEventMapProfile.FxPoint.Ass) ? _unit.FxEventMap.FxPointMap[FxEventMapProfile.FxPoint.Ass].FirstOrDefault() : null;
		Init(anchor);
	}
	
	public void Init(Transform transf)
	{
		if (transf == null)
			return;
		
		_anchor = transf;
		MeshFilter meshFilter = _anchor.GetComponent<MeshFilter>();
		// With a mesh and AutomaticScale, the base scale is anchor scale times mesh width times
		// PropsScaleMul. A width of 0.5 at scale 1 gives 3 with the default multiplier of 6.
		_normalScale = meshFilter == null || !AutomaticScale ? _transform.localScale : _anchor.localScale * meshFilter.sharedMesh.bounds.size.x * PropsScaleMul;
		transform.parent = Global.Instance.BloodContainer;
	}

	// Update is called once per frame
	private void LateUpdate ()
	{
		if (Global.Instance.Character == null)
			return;

		if (_transform == null || _anchor == null || _unit != null && !_unit.IsVisible)
        {
			Destroy();
            return;
        }

        _transform.position = new Vector3(_anchor.position.x, Global.Instance.Character.Pos.y, _anchor.position.z + UnitOffestZ);

		float anchorY = Mathf.Clamp(_anchor.position.y, LowerAnchorY, ZeroScaleY);
		// With the defaults, anchor heights of 0.5 or below give full scale, 1.4 gives half scale
		// and 2.3 or above gives zero.
		_transform.localScale = _normalScale * Mathf.InverseLerp(ZeroScaleY, LowerAnchorY, anchorY);
	}

	public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
	{
	}
	
	public void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject)
	{
		if (_unit != null && interactiveObject == _unit)
		{
			Destroy();
		}
	}
	
	public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
	{
	}
	
	public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
	{
	}

    private void Destroy()
    {
		GameObject.Destroy(gameObject);
    }
}
