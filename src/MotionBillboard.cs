/*
 * Draws one fading textured quad left behind by a motion effect. InitProfile must run before
 * Start, because CreateMesh reads the size, texture and parent profile that it stores. Update
 * counts a timer down, moves alpha linearly from the profile's start value toward its end value,
 * and writes a lightness into the mesh's second UV channel. The object is destroyed once the timer
 * or the alpha runs out, and the parent is told first. A static map gives billboards that share a
 * render texture a single material.
 */
using System.Collections.Generic;
using UnityEngine;

public class MotionBillboard : MonoBehaviour
{
	private float _timer;

	private float _currentAlpha;

	private float _alphaDessapearVelocity;

	/// <summary>
	/// A static map keyed by texture, so every billboard drawing the same texture reuses one
	/// material.
	/// </summary>
	private static Dictionary<RenderTexture, Material> _materialMap = new Dictionary<RenderTexture, Material>();

	private MotionEffect _parentMotionEffect;

	private float _width;

	private float _height;

	private Mesh _mesh;

	private Color[] _colors;

	private Vector2[] _tangents;

	public Vector3 Position { get; private set; }

	public RenderTexture Texture { get; private set; }

	/// <summary>
	/// Before the mesh exists only the raw value is stored. After that the alpha is clamped to
	/// 0..1, all four vertices take the first vertex's RGB with the new alpha, and the array is
	/// reassigned because Mesh.colors hands out a copy.
	/// </summary>
	public float CurrentAlpha
	{
		get
		{
			return _currentAlpha;
		}
		set
		{
			_currentAlpha = value;
			if (!(_mesh == null))
			{
				_currentAlpha = Mathf.Clamp01(_currentAlpha);
				Color withA = MathUtil.WithA(_colors[0], _currentAlpha);
				for (int i = 0; i < _mesh.colors.Length; i++)
				{
					_colors[i] = withA;
				}
				_mesh.colors = null;
				_mesh.colors = _colors;
			}
		}
	}

	private void Start()
	{
		CreateMesh();
		GameObjectUtility.SetRendererLayerRecursive(base.gameObject, LayerMask.NameToLayer("MotionEffect"));
	}

	private void Update()
	{
		// A negative timer makes Update do nothing.
		if (_timer < 0f)
		{
			return;
		}
		float particleEffectDeltaTime = TimeWarpContoller.Instance.ParticleEffectDeltaTime;
		_timer -= particleEffectDeltaTime;
		CurrentAlpha += _alphaDessapearVelocity * particleEffectDeltaTime;
		// Example: StartLightness 0.2, EndLightness 0.8 and alpha 0.5 give 0.6 × 0.25 + 0.2 =
		// 0.35. At alpha 1 this is the start value, and at alpha 0 it is the end value.
		float alphaOffset = CurrentAlpha - 1f;
		float lightness = (_parentMotionEffect.Profile.EndLightness - _parentMotionEffect.Profile.StartLightness) * alphaOffset * alphaOffset + _parentMotionEffect.Profile.StartLightness;
		lightness = Mathf.Clamp01(lightness);
		for (int i = 0; i < _tangents.Length; i++)
		{
			_tangents[i].y = lightness;
		}
		_mesh.uv1 = null;
		_mesh.uv1 = _tangents;
		if (_parentMotionEffect != null)
		{
			if (_timer > 0f && CurrentAlpha > 0.001f)
			{
				UpdateDistance();
				return;
			}
			_parentMotionEffect.OnBillboardDestoyed(this);
		}
		Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Caps alpha by distance from the effect. With TailLength 4 and a distance of 1 the cap is
	/// 0.75; at or beyond 4 the alpha becomes 0.
	/// </summary>
	private void UpdateDistance()
	{
		Vector3 offset = _parentMotionEffect.transform.position - Position;
		if (offset.sqrMagnitude >= _parentMotionEffect.Profile.TailLength * _parentMotionEffect.Profile.TailLength)
		{
			CurrentAlpha = 0f;
			return;
		}
		float magnitude = offset.magnitude;
		float alpha = (_parentMotionEffect.Profile.TailLength - magnitude) / _parentMotionEffect.Profile.TailLength;
		CurrentAlpha = Mathf.Min(alpha, CurrentAlpha);
	}

	public void InitProfile(MotionEffect motionEffect, Vector3 position, RenderTexture texture)
	{
		_parentMotionEffect = motionEffect;
		_timer = motionEffect.Profile.BillboardDissapearDuration;
		_width = motionEffect.Profile.BillboardWidth;
		_height = motionEffect.Profile.BillboardHeight;
		Position = position;
		// Example: a duration of 2, start alpha 1 and end alpha 0 give −0.5 per second.
		_alphaDessapearVelocity = (motionEffect.Profile.BillboardAlphaEnd - motionEffect.Profile.BillboardAlphaStart) / _timer;
		CurrentAlpha = motionEffect.Profile.BillboardAlphaStart;
		Texture = texture;
	}

	private void CreateMesh()
	{
		Shader shader = Shader.Find("KT/MotionBillboardShader");
		if (!(shader == null))
		{
			Vector3 bottomLeft = new Vector3(0f - _width / 2f, 0f - _height / 2f, 0f);
			Vector3 topLeft = new Vector3(0f - _width / 2f, _height / 2f, 0f);
			Vector3 topRight = new Vector3(_width / 2f, _height / 2f, 0f);
			Vector3 bottomRight = new Vector3(_width / 2f, 0f - _height / 2f, 0f);
			Vector3[] vertices = new Vector3[4] { bottomLeft, topLeft, topRight, bottomRight };
			Vector2[] uv = new Vector2[4]
			{
				new Vector2(0f, 0f),
				new Vector2(0f, 1f),
				new Vector2(1f, 1f),
				new Vector2(1f, 0f)
			};
			// Desaturation goes in x and lightness in y of uv1; Update rewrites only y.
			Vector2 tangent = new Vector2(_parentMotionEffect.Profile.Desaturation, _parentMotionEffect.Profile.StartLightness);
			Color motionColor = _parentMotionEffect.Profile.MotionColor;
			_colors = new Color[4] { motionColor, motionColor, motionColor, motionColor };
			_tangents = new Vector2[4] { tangent, tangent, tangent, tangent };
			// Triangles 0-1-2 and 0-2-3 cover a quad centred on the object's origin.
			_mesh = new Mesh
			{
				vertices = vertices,
				uv = uv,
				uv1 = _tangents,
				colors = _colors,
				triangles = new int[6] { 0, 1, 2, 0, 2, 3 },
				name = "Billboard"
			};
			_mesh.RecalculateNormals();
			MeshFilter meshFilter = base.gameObject.AddComponent<MeshFilter>();
			meshFilter.mesh = _mesh;
			MeshRenderer meshRenderer = base.gameObject.AddComponent<MeshRenderer>();
			if (!_materialMap.ContainsKey(Texture))
			{
				_materialMap[Texture] = new Material(shader)
				{
					mainTexture = Texture
				};
			}
			meshRenderer.sharedMaterial = _materialMap[Texture];
			base.transform.position = Position;
		}
	}

	private void OnDestroy()
	{
		// A mesh created in code is not freed with its GameObject, so it is destroyed here.
		Object.Destroy(_mesh);
	}
}
