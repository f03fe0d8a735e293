/*
 * Singleton that loads the motion effect profile, owns a hidden snapshot camera and lends render
 * textures from Unity's temporary pool. MotionEffect instances pull a texture for each snapshot,
 * render it through SnapShotCamera, and push it back when no billboard shows it. StartMotionEffect
 * starts the profile's effect prefab on the object through FxController.
 */
using UnityEngine;

public class MotionEffectController : MonoBehaviour
{
	public static MotionEffectController Instance { get; private set; }

	private MotionEffectProfile _profile;
	public Camera SnapShotCamera { get; private set; }

	private void Awake()
	{
		Instance = this;
		_profile = Resources.Load<MotionEffectProfile>("DesignData/MotionEffects/MotionEffectProfile");
		// Without a profile, Init is skipped and CreateMotionEffect returns null.
		if (_profile == null)
		{
			return;
		}
		Init();
	}

	private void Start()
	{
		var snapShotCameraGameObject = new GameObject("SnapShotMotionCamera");
		SnapShotCamera = snapShotCameraGameObject.AddComponent<Camera>();
		// The camera sees only the MotionEffectSnapShot layer. It exists only from Start on, which
		// is why MotionEffect checks it for null.
		SnapShotCamera.cullingMask = 1 << LayerMask.NameToLayer("MotionEffectSnapShot");
		// Disabled so it renders only when MotionEffect calls Render.
		SnapShotCamera.enabled = false;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void Init()
	{
	}

	public RenderTexture PullRenderTexture()
	{
		// Temporary textures come with a 16-bit depth buffer, sized from the profile.
		return RenderTexture.GetTemporary(_profile.RenderTextureWidth, _profile.RenderTextureHeight, 16);
	}

	public void PushRenderTexture(RenderTexture renderTexture)
	{
		// Each pulled texture should be pushed back once, after nothing shows it any more.
		RenderTexture.ReleaseTemporary(renderTexture);
	}

	/// <summary>
	/// Adds a MotionEffect to the object and initialises it with the loaded profile.
	/// </summary>
	private MotionEffect CreateMotionEffect(GameObject obj)
	{
		if (_profile == null)
		{
			return null;
		}

		var motionEffect = obj.gameObject.AddComponent<MotionEffect>();
		motionEffect.Init(_profile);

		return motionEffect;
	}

	/// <summary>
	/// The effect inherits the object's position for 0.5 seconds. The method returns null rather
	/// than a component.
	/// </summary>
	public MotionEffect StartMotionEffect(GameObject obj, Vector3? startPosition = null)
	{
		var unit = obj.GetComponent<Unit>();

		FxController.Instance.StartEffect(new FxMap.EffectAndTransformInfo
		{
			EffectPrefab = _profile.MotionEffectPrefab,
			EffectTransform = obj.transform,
			InheritPosition = true,
			InheritionDuration = 0.5f
		}, unit);		

		return null;
	}

	/// <summary>
	/// Does nothing when the object has no MotionEffect.
	/// </summary>
	public void StopMotionEffect(GameObject obj)
	{
		var motionEffect = obj.GetComponent<MotionEffect>();
		if (motionEffect == null)
		{
			return;
		}

		motionEffect.StopEffect();
	}
}
