/*
 * Draws a motion trail. The object is rendered alone into pooled render textures, and billboards
 * showing those snapshots are placed along its path. After Init sets the billboard spacing and
 * StartEffect switches the effect on, Update takes a fresh snapshot every SnapShotDelay, scaled by
 * the particle time warp. Whenever the attach point has moved at least one spacing, Update steps
 * toward it and drops a billboard at each step. A texture goes back to MotionEffectController only
 * once no billboard shows it, and the component destroys itself once it is stopped with no
 * billboards left.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class MotionEffect : MonoBehaviour
{
	public MotionEffectProfile Profile { get; private set; }
	public bool IsEffectStarted { get; private set; }

	/// <summary>
	/// The Ass fx point when the scene object's map has one, otherwise this transform. Without a
	/// scene object or fx map, the child named rig_ass is used.
	/// </summary>
	private Transform _attachTransform;

	private readonly List<MotionBillboard> _billboards = new List<MotionBillboard>();

	private Vector3 _prevSnapShotPosition;
	private Vector3 _currentPosition;

	private float _sqDistance;
	private float _billboardDistance;

	/// <summary>
	/// Highest billboard alpha capped at 0.9. The appended 0 keeps Max from throwing on an empty
	/// list; for example, alphas 0.4 and 0.95 give 0.9.
	/// </summary>
	public float MaxBillboardAlpha
	{
		get
		{
			return Mathf.Min(_billboards.Select(motionBillboard => motionBillboard.CurrentAlpha).Concat(new[] {0f}).Max(), 0.9f);
		}
	}

	private RenderTexture _lastSnapShot;
	private float _snapShotTimer;
	public bool RunOnce;
	/// <summary>
	/// Optional position from StartEffect where the billboard stepping begins.
	/// </summary>
	private Vector3? _startPosition;

	private void Awake()
	{
		var sceneObject = GetComponents<MonoBehaviour>().OfType<ISceneObject>().FirstOrDefault();
		if (sceneObject == null || sceneObject.FxEventMap == null)
		{
			_attachTransform = transform.FindChild("rig_ass");
		}
		else
		{
			_attachTransform = sceneObject.FxEventMap.FxPointMap.ContainsKey(FxEventMapProfile.FxPoint.Ass)
				? sceneObject.FxEventMap.FxPointMap[FxEventMapProfile.FxPoint.Ass].FirstOrDefault()
				: transform;
		}
	}

	/// <summary>
	/// Set once RunOnce has scheduled destruction; from then on Update does nothing.
	/// </summary>
	private bool _awaitingDestroy;

	private void Update()
	{
		if (_awaitingDestroy)
		{
			return;
		}
		if (!IsEffectStarted)
		{
			return;
		}

		// Scaling the frame time makes the snapshot timer slow down and speed up with the particle
		// time warp.
		var dt = TimeWarpContoller.Instance.ParticleSystemTimeWarpFactor * Time.deltaTime;

		_currentPosition = _attachTransform.position;

		// First frame after starting: take a snapshot and place one billboard here. Stepping then
		// begins from the start position if one was given, otherwise from the position recorded in
		// Init.
		if (_lastSnapShot == null)
		{
			CreateSnapShot();
			CreateBillBoard(_currentPosition);
			if (_startPosition != null)
			{
				_prevSnapShotPosition = _startPosition.Value;
			}
			_snapShotTimer = Profile.SnapShotDelay;
			return;
		}

		_snapShotTimer -= dt;
		// The timer is reset inside CreateSnapShot only when a texture was obtained, so a failed
		// pull is retried on the next frame.
		if (_snapShotTimer <= 0)
		{
			CreateSnapShot();
		}

		// Squared distances are compared against _sqDistance, which avoids a square root.
		var sqMagnitude = Vector3.SqrMagnitude(_prevSnapShotPosition - _currentPosition);

		if (sqMagnitude < _sqDistance)
		{
			return;
		}

		// Only feeds the gizmo path, offset 0.15 along z.
		_points.Add(_currentPosition - new Vector3(0,0,0.15f));

		var newBillBoards = new List<MotionBillboard>();
		// Example: with spacing 1/14 ≈ 0.0714 and 0.2 moved, billboards go at 0.2 and at 0.129
		// back from the current position. The remaining 0.057 is below the spacing, so it carries
		// over to the next frame.
		while (sqMagnitude >= _sqDistance)
		{
			var motionBillboard = CreateBillBoard(_prevSnapShotPosition);
			// With no snapshot texture there is nothing to show, so stepping stops for this frame.
			if (motionBillboard == null)
			{
				break;
			}
			newBillBoards.Add(motionBillboard);
			_prevSnapShotPosition = Vector3.MoveTowards(_prevSnapShotPosition, _currentPosition, _billboardDistance);

			sqMagnitude = Vector3.SqrMagnitude(_prevSnapShotPosition - _currentPosition);
		}

		// In one-shot mode, the trail from the first movement is kept and the component is removed
		// after the billboards' fade time.
		if (RunOnce)
		{
			_awaitingDestroy = true;
			Invoke("Destroy", Profile.BillboardDissapearDuration);
		}
	}

	/// <summary>
	/// Parameterless wrapper so that Invoke by name can remove this component.
	/// </summary>
	private void Destroy()
	{
		Destroy(this);
	}

	/// <summary>
	/// Needs _attachTransform from Awake. A null profile leaves the effect uninitialised. With the
	/// defaults (TailLength 1, BillboardsPerTail 14), the spacing is about 0.0714.
	/// </summary>
	public void Init(MotionEffectProfile profile)
	{
		if (profile == null)
		{
			return;
		}

		Profile = profile;

		_billboardDistance = Profile.TailLength/Profile.BillboardsPerTail;
		_sqDistance = _billboardDistance * _billboardDistance;

		_prevSnapShotPosition = _attachTransform.position;
		_points.Add(_prevSnapShotPosition);
	}

	/// <summary>
	/// Only sets the flags; the first snapshot and billboard come in the next Update.
	/// </summary>
	public void StartEffect(Vector3? startPosition = null)
	{
		IsEffectStarted = true;
		_startPosition = startPosition;
	}

	/// <summary>
	/// The current snapshot is released here only if no billboard shows it. Otherwise it is
	/// released by OnBillboardDestoyed when its last billboard goes.
	/// </summary>
	public void StopEffect()
	{
		if (_billboards.All(x => x.Texture != _lastSnapShot))
		{
			MotionEffectController.Instance.PushRenderTexture(_lastSnapShot);
			_lastSnapShot = null;
		}

		IsEffectStarted = false;
	}

	private void CreateSnapShot()
	{
		if (_attachTransform == null)
		{
			return;
		}

		// The previous snapshot goes back to the pool only when no billboard still shows it.
		if (_lastSnapShot != null)
		{
			if (_billboards.All(x => x.Texture != _lastSnapShot))
			{
				MotionEffectController.Instance.PushRenderTexture(_lastSnapShot);
			}
		}

		_lastSnapShot = MotionEffectController.Instance.PullRenderTexture();
		if (_lastSnapShot == null)
		{
			return;
		}
		_snapShotTimer = Profile.SnapShotDelay;

		var camera = MotionEffectController.Instance.SnapShotCamera;
		camera.targetTexture = _lastSnapShot;
		camera.enabled = true;

		UpdateCameraPositionAndFov();

		var currentAssPosition = _attachTransform.position;
		// The camera sits at the attach point, moved ZShift back along z.
		camera.transform.position = new Vector3(currentAssPosition.x, currentAssPosition.y,
			currentAssPosition.z - CombatCamera.Instance.ZShift);

		// Renderers move to the snapshot layer, which is the only layer the camera culls in, so
		// the snapshot holds just this object; they are then restored.
		var initialLayer = gameObject.layer;
		GameObjectUtility.SetRendererLayerRecursive(gameObject, LayerMask.NameToLayer("MotionEffectSnapShot"));

		camera.Render();

		GameObjectUtility.SetRendererLayerRecursive(gameObject, initialLayer);

		// Kept disabled so it renders only on explicit Render calls.
		camera.enabled = false;
	}

	private void UpdateCameraPositionAndFov()
	{
		var camera = MotionEffectController.Instance.SnapShotCamera;
		if (camera == null || Profile == null)
		{
			return;
		}

		// Matches the billboard's proportions, e.g. width 1 and height 2 give an aspect of 0.5.
		camera.aspect = Profile.BillboardWidth / Profile.BillboardHeight;
		// 114.59156 is 360/π, so this is the small-angle form of 2·atan(h/2d) in degrees. For
		// example, height 2 with ZShift 5 gives about 22.9 degrees.
		camera.fieldOfView = 114.59156f * Mathf.Abs(Profile.BillboardHeight / (2 * CombatCamera.Instance.ZShift));
	}

	/// <summary>
	/// Every billboard made before the next snapshot shares the same texture. Returns null when
	/// there is no snapshot.
	/// </summary>
	private MotionBillboard CreateBillBoard(Vector3 position)
	{
		if(_lastSnapShot == null)
		{
			return null;
		}

		var billBoardGameObject = new GameObject("MotionBillboard");

		var billBoard = billBoardGameObject.AddComponent<MotionBillboard>();

		billBoard.InitProfile(this, position, _lastSnapShot);

		_billboards.Add(billBoard);

		return billBoard;
	}

	/// <summary>
	/// Called back by billboards. A texture is released only after its last billboard is gone, and
	/// it is dropped from _lastSnapShot so it is not reused or released twice.
	/// </summary>
	public void OnBillboardDestoyed(MotionBillboard billboard)
	{
		_billboards.Remove(billboard);

		var texture = billboard.Texture;

		if (_billboards.Any(x => x.Texture == texture))
		{
			return;
		}

		if (_lastSnapShot == texture)
		{
			_lastSnapShot = null;
		}

		MotionEffectController.Instance.PushRenderTexture(texture);


		// A stopped effect with no billboards left has nothing more to draw, so it removes itself.
		if (!IsEffectStarted && !_billboards.Any())
		{
			Destroy(this);
		}
	}

	/// <summary>
	/// Releases the current snapshot if no billboard uses it, then destroys the remaining billboard
	/// objects.
	/// </summary>
	private void OnDestroy()
	{
		StopEffect();
		
		for (var i = 0; i < _billboards.Count; i++)
		{
			Destroy(_billboards[i].gameObject);
		}
	}

	/// <summary>
	/// Path recorded in Init and Update, drawn as line segments in the editor by OnDrawGizmos.
	/// </summary>
	private readonly List<Vector3> _points = new List<Vector3>();
	private void OnDrawGizmos()
	{
		for (var i = 0; i < _points.Count - 1; i++)
		{
			Gizmos.DrawLine(_points[i], _points[i + 1]);
		}
	}
}
