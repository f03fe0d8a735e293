/*
 * Moves the main menu map camera along X in response to drags, taps on level markers and inertia,
 * and keeps it on the map path with the background plane under it. NGUI press and drag events
 * outside the NGUI layer set a touch anchor and a pending position, which LateUpdate applies.
 * LateUpdate then runs auto-move, inertia, anchoring to a map curve and the map plane update, in
 * that order. Start must finish measuring the plane first, and Init must supply a profile before
 * OnLevelTouch.
 */
using System.Collections;
using System.Linq;
using MoreLinq;
using UnityEngine;

public class MainMenuCameraController : MonoBehaviour
{
	#region Fields

	public static MainMenuCameraController Instance;

	public bool EnableNavigation;

	public GameObject MapPlane;
	public float ScreenWidth;

	private Vector3 _touchCameraPos;
	private Material _mapPlaneMaterial;

	private MainMenuCameraControllerProfile _profile;

	private Vector3 _touchPoint;

	private Vector3 _relativePosition;

	public float InertiaZ = 1f;

	public float VelocitySmoothness = 1f;
	public float Damping = 0.05f;

	private Vector3 _startPoint;
	private Vector3 _endPoint;

	private float _moveTimer;

	private float _posY;

	private Vector3 _oldPos;
	private Vector2 _zeroOffest;
	private Vector2 _tilingMoveMultiplier;
	private Vector3 _planeCameraOffest;
	private bool _initialized;

	private int _NGUILayer;

	#endregion



	#region Properties

	public float Velocity
	{
		get; private set;
	}

	public Vector3 Pos { get { return transform.position; } }

	private Vector2 MapTiling
	{
		get { return _mapPlaneMaterial.mainTextureScale; }
		set { _mapPlaneMaterial.mainTextureScale = value; }
	}

	private Vector2 MapOffest
	{
		get { return _mapPlaneMaterial.mainTextureOffset; }
		set { _mapPlaneMaterial.mainTextureOffset = value; }
	}

	#endregion



	#region MonoBehaviour

	private void Awake()
	{
		Instance = this;

		_posY = transform.position.y;
		_NGUILayer = LayerMask.NameToLayer("NGUI");
	}

	private void Start()
	{
		// save state
		Vector3 savedScale = MapPlane.transform.localScale;
		Vector3 savedPos = MapPlane.transform.position;

		// calculate
		MapPlane.transform.localScale = new Vector3(5000, 5000, 1);
		MapPlane.transform.position = MathUtil.WithY(transform.position, MapPlane.transform.position.y);
		// save as "mapPlaneSize" plane's size at Y = savedPos.y
		RaycastHit hit;
		Physics.Raycast(camera.ViewportPointToRay(new Vector3(0.5f, 1.1f)), out hit, 100000, Map.PlaneLayerMask);
		var up = hit.point;
		Physics.Raycast(camera.ViewportPointToRay(new Vector3(0.5f, -0.1f)), out hit, 100000, Map.PlaneLayerMask);
		var down = hit.point;

		Physics.Raycast(camera.ViewportPointToRay(new Vector3(-0.1f, 1.1f)), out hit, 100000, Map.PlaneLayerMask);
		var left = hit.point;
		Physics.Raycast(camera.ViewportPointToRay(new Vector3(1.1f, 1.1f)), out hit, 100000, Map.PlaneLayerMask);
		var right = hit.point;

		// restore state
		MapPlane.transform.localScale = savedScale;
		MapPlane.transform.position = savedPos;

		// Offset from the camera to the center of the visible area, with Y at the plane's height.
		// UpdateMapPlane reapplies it every frame.
		_planeCameraOffest = (new Vector3(left.x + right.x, savedPos.y, up.z + down.z) / 2) - transform.position;
		var mapPlaneSize = new Vector3(Mathf.Abs(left.x - right.x), Mathf.Abs(up.z - down.z), 1);

		// map plane
		// scale to unit (all calculations after this must consider this)
		_mapPlaneMaterial = MapPlane.GetComponent<Renderer>().material;

		// Visible size divided by the original scale. Scaling the tiling by it keeps texels the
		// same world size after the resize; for example, visible 40 by 30 with scale 10 by 10
		// turns tiling 1 by 1 into 4 by 3.
		var normalizedMapSize = MathUtil.ElementwiseDivide(mapPlaneSize, savedScale);
		savedScale = mapPlaneSize;
		var realMapTiling = MapTiling;

		// edit tiling to reflect normalized size
		MapTiling = Vector2.Scale(MapTiling, normalizedMapSize);
		// Texture offset units per world unit, used to scroll the texture in step with the plane's
		// movement.
		_tilingMoveMultiplier = MathUtil.ElementwiseDivide(MapTiling, savedScale);
		// move tiling to actual distance
		_zeroOffest = -(Vector2)Vector3.Scale(new Vector2(savedPos.x, savedPos.z), _tilingMoveMultiplier) - MapOffest + ((realMapTiling - MapTiling) / 2);
		MapOffest = _zeroOffest;

		MapPlane.transform.position = Vector3.zero;    // zero is part of testure it means Y = 0. don't touch Y it should be zero when location is on the plane
		MapPlane.transform.localScale = savedScale;

		ScreenWidth = GetScreenWidth();

		_initialized = true;
	}

	private void OnEnable()
	{
		UICamera.onDrag += this.OnDrag;
		UICamera.onPress += this.OnPress;
	}

    private void OnDisable()
	{
		UICamera.onDrag -= this.OnDrag;
		UICamera.onPress -= this.OnPress;
	}

	private void OnDrag(GameObject obj, Vector2 delta)
	{
		if (_initialized && EnableNavigation
			&& obj != null && obj.layer != _NGUILayer)
			OnMouseMove(Input.mousePosition);
	}

	/// <summary>
	/// Only press-down is handled. When the button is up, UpdateSpring switches to coasting.
	/// </summary>
	private void OnPress(GameObject obj, bool pressed)
	{
		if (_initialized && EnableNavigation
			&& obj != null && obj.layer != _NGUILayer)
		if (pressed)
			OnMouseDown(Input.mousePosition);
	}

	/// <summary>
	/// Set by OnMouseMove and applied at the start of the next LateUpdate, so UpdateSpring measures
	/// it as that frame's motion.
	/// </summary>
	private Vector3 _newCamPos;
	private bool _isNewCamPosSet;

	private void LateUpdate()
	{
		if (!_initialized)
			return;

		if (_isNewCamPosSet)
		{
			transform.position = _newCamPos;
			_isNewCamPosSet = false;
		}

		UpdateAutoMove();
		UpdateSpring();

		UpdateAnchoring();
		UpdateMapPlane();

		_oldPos = transform.position;
	}

	private void UpdateMapPlane()
	{
		var camPos = transform.position;

		var planePos = camPos + _planeCameraOffest;
		MapOffest = _zeroOffest + (Vector2)Vector3.Scale(new Vector2(planePos.x, planePos.z), _tilingMoveMultiplier);
		MapPlane.transform.position = planePos;
	}

	/// <summary>
	/// Keeps Y at the height stored in Awake. Picks the curve whose X span contains the camera, or
	/// else the one whose midpoint X is nearest, clamps X into that span, and shifts Z by the curve
	/// value minus the Z where the screen-center ray hits. With InertiaZ at 1, the Lerp keeps the
	/// current Z unless instant is set. A missed ray leaves Z unchanged and zeroes Velocity.
	/// </summary>
	private void UpdateAnchoring(bool instant = false)
	{
		if (Map.Instance == null)
			return;

		transform.position = MathUtil.WithY(transform.position, _posY);

		RaycastHit hit;
		var raycastHit = Physics.Raycast(camera.ViewportPointToRay(new Vector3(0.5f, 0.5f)), out hit, 1000, Map.PlaneLayerMask);
		var camPos = transform.position;
		camPos.y = _posY;

		var curve = Map.Instance.Curves.FirstOrDefault(c => camPos.x >= Mathf.Min(c.StartPos.x, c.EndPos.x) && camPos.x <= Mathf.Max(c.StartPos.x, c.EndPos.x));
		if (curve == null)
			curve = Map.Instance.Curves.MinBy(c => Mathf.Abs(camPos.x - ((c.StartPos + c.EndPos).x / 2)));

		var minX = Mathf.Min(curve.StartPos.x, curve.EndPos.x);
		var maxX = Mathf.Max(curve.StartPos.x, curve.EndPos.x);
		var claX = Mathf.Clamp(camPos.x, minX, maxX);
		var t = Mathf.InverseLerp(minX, maxX, claX);

		var curveValue = curve.GetValue(t);
		var newZ = camPos.z + curveValue.z - (raycastHit ? hit.point.z : 0);
		if (raycastHit)
			camPos.z = instant ? newZ : Mathf.Lerp(newZ, camPos.z, InertiaZ);
		camPos.x = claX;

		transform.position = camPos;

		if (!raycastHit)
			Velocity = 0;
	}

	/// <summary>
	/// Moves X linearly from _startPoint to _endPoint while the timer runs; with MoveTime 1 and
	/// 0.25 left, X is three quarters of the way there.
	/// </summary>
	private void UpdateAutoMove()
	{
		if (_moveTimer <= 0) return;

		_moveTimer = Mathf.Max(_moveTimer, 0);
		transform.position = MathUtil.WithX(transform.position, (_startPoint + ((_endPoint - _startPoint) * (_profile.MoveTime - _moveTimer) / _profile.MoveTime)).x);
		_moveTimer -= Time.deltaTime;
	}

	/// <summary>
	/// While the button is held, Velocity follows this frame's X speed, blended with its old value
	/// by VelocitySmoothness (a value of 1 keeps the old value). When the button is released, the
	/// camera coasts at Velocity, which shrinks toward zero by deltaTime × Damping each frame.
	/// </summary>
	private void UpdateSpring()
	{
		if (!Input.GetMouseButton(0))
		{
			var pos = transform.position;
			pos.x += Velocity * Time.deltaTime;
			transform.position = pos;
			Velocity = Mathf.Lerp(Velocity, 0, Time.deltaTime * Damping);
		}
		else
		{
			Velocity = Mathf.Lerp((transform.position - _oldPos).x / Time.deltaTime, Velocity, VelocitySmoothness);
		}
	}

	#endregion



	#region Methods

	public void Init(MainMenuCameraControllerProfile profile)
	{
		_profile = profile;
	}

	private void OnMouseDown(Vector3 point)
	{
		_touchCameraPos = transform.position;
		_touchPoint = point;
	}

	/// <summary>
	/// Turns the viewport X change since the press into world units through ScreenWidth and moves
	/// the camera the opposite way from its position at the press. Example: a half-screen drag
	/// right with ScreenWidth 40 puts the camera 20 units left.
	/// </summary>
	private void OnMouseMove(Vector3 point)
	{
		Vector3 delta = (camera.ScreenToViewportPoint(point) - camera.ScreenToViewportPoint(_touchPoint)) * ScreenWidth;

		_newCamPos = MathUtil.WithX(transform.position, _touchCameraPos.x - delta.x);
		_isNewCamPosSet = true;
   }

	/// <summary>
	/// Starts a MoveTime-long auto-move toward the level's X. With instantMove set, it also snaps Z
	/// through DelayedInstantMove.
	/// </summary>
	public void OnLevelTouch(Vector3 levelPosition, bool instantMove = false)
	{
		_startPoint = transform.position;
		_endPoint = new Vector3(levelPosition.x, _startPoint.y);

		_moveTimer = _profile.MoveTime;

		if (instantMove)
			StartCoroutine(DelayedInstantMove());
	}

	public void InstantMoveToLevel(Vector3 levelPosition)
	{
		transform.position = MathUtil.WithX(transform.position, levelPosition.x);
		StartCoroutine(DelayedInstantMove());
	}

	/// <summary>
	/// Snaps Z to the curve now and again two frames later.
	/// </summary>
	private IEnumerator DelayedInstantMove()
	{
		StopCoroutine("DelayedInstantMove");
		UpdateAnchoring(true);
		yield return null;
		yield return null;
		UpdateAnchoring(true);
	}

	/// <summary>
	/// World width between rays through the left and right viewport edges at mid-height; returns 50
	/// when both rays miss.
	/// </summary>
	private float GetScreenWidth()
	{
		RaycastHit leftHit, rightHit;
		var leftResult = Physics.Raycast(camera.ViewportPointToRay(new Vector3(0, 0.5f)), out leftHit, 10000, Map.PlaneLayerMask);
		var rightResult = Physics.Raycast(camera.ViewportPointToRay(new Vector3(1, 0.5f)), out rightHit, 10000, Map.PlaneLayerMask);
		if (!leftResult && !rightResult) return 50;
		return Mathf.Abs(leftHit.point.x - rightHit.point.x);
	}

	#endregion
}
