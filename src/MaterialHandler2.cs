/*
 * A component that fans material parameter values out to the renderers found under its transform.
 * CollectAllRenderers, run from Start, wraps each renderer in a RendererInfo2 that records which
 * shader properties its material declares. Each public setter forwards its value to every wrapper,
 * and a wrapper writes only properties its material has. The setters do nothing before collection,
 * after ClearRenderers or destruction, or while IsActive is false. Start and OnDestroy report the
 * component to MaterialController2.Instance when that instance exists.
 */
using System.Linq;
using UnityEngine;

public class MaterialHandler2 : MonoBehaviour
{
	/// <summary>
	/// The Has flags are computed once in the constructor, so properties that a material gains
	/// later are never written.
	/// </summary>
	public class RendererInfo2
	{
		/// <summary>
		/// Property IDs are resolved once per type, so setters skip string lookups.
		/// </summary>
		public static readonly int ShadePowerId = Shader.PropertyToID("_ShadePower");

		public static readonly int ShadeColorId = Shader.PropertyToID("_ShadeColor");

		public static readonly int RimColorId = Shader.PropertyToID("_RimColor");

		public static readonly int RimPowerId = Shader.PropertyToID("_RimPower");

		public static readonly int ColorId = Shader.PropertyToID("_Color");

		public static readonly int LuminationId = Shader.PropertyToID("_Lumination");

		public static readonly int FillColorId = Shader.PropertyToID("_FillColor");

		public static readonly int FillColorPowerId = Shader.PropertyToID("_FillColorPower");

		private readonly Material _material;

		public bool HasShadePower { get; private set; }

		public bool HasShadeColor { get; private set; }

		public bool HasRimColor { get; private set; }

		public bool HasRimPower { get; private set; }

		public bool HasColor { get; private set; }

		public bool HasLumination { get; private set; }

		public bool HasFillColor { get; private set; }

		public bool HasFillColorPower { get; private set; }

		/// <summary>
		/// Each setter checks both the material and its flag, so a material without the property is
		/// left untouched.
		/// </summary>
		public virtual float ShadePower
		{
			set
			{
				if (_material != null && HasShadePower)
				{
					_material.SetFloat(ShadePowerId, value);
				}
			}
		}

		public virtual Color ShadeColor
		{
			set
			{
				if (_material != null && HasShadeColor)
				{
					_material.SetColor(ShadeColorId, value);
				}
			}
		}

		public virtual Color RimColor
		{
			set
			{
				if (_material != null && HasRimColor)
				{
					_material.SetColor(RimColorId, value);
				}
			}
		}

		public virtual float RimPower
		{
			set
			{
				if (_material != null && HasRimPower)
				{
					_material.SetFloat(RimPowerId, value);
				}
			}
		}

		public virtual Color MaterialColor
		{
			set
			{
			}
		}

		public virtual float Lumination
		{
			set
			{
				if (_material != null && HasLumination)
				{
					_material.SetFloat(LuminationId, value);
				}
			}
		}

		public virtual float FillColorPower
		{
			set
			{
				if (_material != null && HasFillColorPower)
				{
					_material.SetFloat(FillColorPowerId, value);
				}
			}
		}

		public virtual Color FillColor
		{
			set
			{
				if (_material != null && HasFillColor)
				{
					_material.SetColor(FillColorId, value);
				}
			}
		}

		public RendererInfo2(Renderer renderer)
		{
			// In play mode renderer.material yields a per-renderer copy, so writes affect only
			// this renderer; outside play mode the shared material asset is edited.
			_material = (Application.isPlaying ? renderer.material : renderer.sharedMaterial);
			InitMaterialParams();
		}

		private void InitMaterialParams()
		{
			// With no material every flag is false and every setter does nothing.
			if (_material == null)
			{
				HasShadePower = false;
				HasShadeColor = false;
				HasRimColor = false;
				HasRimPower = false;
				HasColor = false;
				HasLumination = false;
				HasFillColor = false;
				HasFillColorPower = false;
				return;
			}
			HasShadePower = _material.HasProperty(ShadePowerId);
			HasShadeColor = _material.HasProperty(ShadeColorId);
			HasRimColor = _material.HasProperty(RimColorId);
			HasRimPower = _material.HasProperty(RimPowerId);
			HasColor = _material.HasProperty(ColorId);
			HasLumination = _material.HasProperty(LuminationId);
			HasFillColor = _material.HasProperty(FillColorId);
			HasFillColorPower = _material.HasProperty(FillColorPowerId);
		}
	}

	/// <summary>
	/// Null until CollectAllRenderers runs; each setter checks for null before looping.
	/// </summary>
	private System.Collections.Generic.List<RendererInfo2> _allRenderers;

	public CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType ObjectType;

	/// <summary>
	/// While false, the setters return early and the materials keep their last written values.
	/// </summary>
	public bool IsActive = true;

	public float ShadePower
	{
		set
		{
			if (_allRenderers == null || !IsActive)
			{
				return;
			}
			foreach (RendererInfo2 allRenderer in _allRenderers)
			{
				allRenderer.ShadePower = value;
			}
		}
	}

	public Color ShadeColor
	{
		set
		{
			if (_allRenderers == null || !IsActive)
			{
				return;
			}
			foreach (RendererInfo2 allRenderer in _allRenderers)
			{
				allRenderer.ShadeColor = value;
			}
		}
	}

	public Color RimColor
	{
		set
		{
			if (_allRenderers == null || !IsActive)
			{
				return;
			}
			foreach (RendererInfo2 allRenderer in _allRenderers)
			{
				allRenderer.RimColor = value;
			}
		}
	}

	public float RimPower
	{
		set
		{
			if (_allRenderers != null && IsActive)
			{
				foreach (RendererInfo2 allRenderer in _allRenderers)
				{
					allRenderer.RimPower = value;
				}
			}
		}
	}

	public Color MaterialColor
	{
		set
		{
			if (_allRenderers == null || !IsActive)
			{
				return;
			}
			foreach (RendererInfo2 allRenderer in _allRenderers)
			{
				allRenderer.MaterialColor = value;
			}
		}
	}

	public float Lumination
	{
		set
		{
			if (_allRenderers != null && IsActive)
			{
				foreach (RendererInfo2 allRenderer in _allRenderers)
				{
					allRenderer.Lumination = value;
				}
			}
		}
	}

	public float FillColorPower
	{
		set
		{
			if (_allRenderers != null && IsActive)
			{
				foreach (RendererInfo2 allRenderer in _allRenderers)
				{
					allRenderer.FillColorPower = value;
				}
			}
		}
	}

	public Color FillColor
	{
		set
		{
			if (_allRenderers == null || !IsActive)
			{
				return;
			}
			foreach (RendererInfo2 allRenderer in _allRenderers)
			{
				allRenderer.FillColor = value;
			}
		}
	}

	public void ClearRenderers()
	{
		_allRenderers = null;
	}

	public virtual void CollectAllRenderers()
	{
		// Rebuilds the wrappers from scratch, so renderers added under the transform later are
		// reached only by calling this again.
		_allRenderers = GameObjectUtility.FindAllComponents<Renderer, ParticleSystem>(base.transform).Select((Renderer x) => new RendererInfo2(x)).ToList();
	}

	private void Start()
	{
		// Collecting first means any setter called during the controller notification already
		// reaches the renderers.
		CollectAllRenderers();
		if (MaterialController2.Instance != null)
		{
			MaterialController2.Instance.OnMaterialHandlerStarted(this);
		}
	}

	private void OnDestroy()
	{
		// Clearing the list first makes setters called during the destroy notification return
		// early.
		_allRenderers = null;
		if (MaterialController2.Instance != null)
		{
			MaterialController2.Instance.OnMaterialhandlerDestroyed(this);
		}
	}
}
