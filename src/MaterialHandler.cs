/*
 * Animates shader parameters on every renderer under a GameObject. Each parameter keeps one value
 * per MaterialState: Default, Current, Start and Target. Writing a public property stores the
 * Current slot and pushes it to each collected RendererInfo, which sets the shader property only
 * when the material has it. StartSwitchMaterial copies Current into Start and resets a timer, then
 * Update lerps from Start to Target over SwitchTime. Callers fill the Target slots, for example
 * through SwitchToDefault, before starting a switch. CollectAllRenderers must run first; until
 * then, property writes only update the arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MaterialHandler : MonoBehaviour
{
    /// <summary>
    /// This list is null until CollectAllRenderers runs, and null again after ClearRenderers or
    /// OnDestroy. While it is null, the setters only store values.
    /// </summary>
    protected List<RendererInfo> AllRenderers;
    public bool DisableEventChanging;

    public CommonMaterialPropertiesMap.EventTypeMap.EventType CurrentEvent { get; set; }

    public bool IgnoreLumination;

    public float SwitchTime;

    public CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType ObjectType;

    private float _switchTimer;

    private static int _count;

    /// <summary>
    /// Each array is indexed by (int)MaterialState, with one slot per state.
    /// </summary>
    public readonly float[] StateShadePower = new float[MaterialStateCount];
    public readonly Color[] StateShadeColor = new Color[MaterialStateCount];
    public readonly Color[] StateRimColor = new Color[MaterialStateCount];
    public readonly float[] StateRimPower = new float[MaterialStateCount];
    public readonly Color[] StateMaterialColor = new Color[MaterialStateCount];
    public readonly Color[] StateFillColor = new Color[MaterialStateCount];
    public readonly float[] StateLumination = new float[MaterialStateCount];
    public readonly float[] StateFillColorPower = new float[MaterialStateCount];

    /// <summary>
    /// Each getter reads the Current slot, which holds the last value written, not a value read
    /// back from the material.
    /// </summary>
    public float ShadePower
    {
        get { return StateShadePower[(int)MaterialState.Current]; }
        set
        {
            StateShadePower[(int)MaterialState.Current] = value;
            if (AllRenderers == null)
            {
                return;
            }
            foreach (var r in AllRenderers)
            {
                r.ShadePower = value;
            }
        }
    }

    public Color ShadeColor
    {
        get { return StateShadeColor[(int) MaterialState.Current]; }
        set
        {
            StateShadeColor[(int) MaterialState.Current] = value;
            if (AllRenderers == null)
            {
                return;
            }
            foreach (var r in AllRenderers)
            {
                r.ShadeColor = value;
            }
        }
    }

    public Color RimColor
    {
        get { return StateRimColor[(int)MaterialState.Current]; }
        set
        {
            StateRimColor[(int) MaterialState.Current] = value;
            if (AllRenderers == null)
            {
                return;
            }
            foreach (var r in AllRenderers)
            {
                r.RimColor = value;
            }
        }
    }

    public float RimPower
    {
        get { return StateRimPower[(int)MaterialState.Current]; }
        set
        {
            StateRimPower[(int) MaterialState.Current] = value;
            if (AllRenderers == null)
            {
                return;
            }
            foreach (var r in AllRenderers)
            {
                r.RimPower = value;
            }
        }
    }

    public Color MaterialColor
    {
        get { return StateMaterialColor[(int) MaterialState.Current]; }
        set
        {
            StateMaterialColor[(int) MaterialState.Current] = value;
            if (AllRenderers == null)
            {
                return;
            }
            foreach (var r in AllRenderers)
            {
                r.MaterialColor = value;
            }
        }
    }

    public Color FillColor
    {
        get { return StateFillColor[(int)MaterialState.Current]; }
        set
        {
            StateFillColor[(int) MaterialState.Current] = value;
            if (AllRenderers == null)
            {
                return;
            }
            foreach (var r in AllRenderers)
            {
                r.FillColor = value;
            }
        }
    }

    public float Lumination
    {
        get { return StateLumination[(int)MaterialState.Current]; }
        set
        {
            StateLumination[(int) MaterialState.Current] = value;
            if (AllRenderers == null)
            {
                return;
            }
            foreach (var r in AllRenderers)
            {
                r.Lumination = value;
            }
        }
    }

    public float FillColorPower
    {
        get { return StateFillColorPower[(int)MaterialState.Current]; }
        set
        {
            StateFillColorPower[(int) MaterialState.Current] = value;
            if (AllRenderers == null)
            {
                return;
            }
            foreach (var r in AllRenderers)
            {
                r.FillColorPower = value;
            }
        }
    }

    /// <summary>
    /// The declaration order sets the array indices: Default 0, Current 1, Start 2, Target 3.
    /// </summary>
    public enum MaterialState
    {
        Default,
        Current,
        Start,
        Target,
    }

    /// <summary>
    /// This is 4 for the states above, and it sizes every State array.
    /// </summary>
    public static readonly int MaterialStateCount = Enum.GetValues(typeof(MaterialState)).Length;

    /// <summary>
    /// Wraps one renderer's material and caches which shader properties it exposes, so the setters
    /// skip any property the shader lacks.
    /// </summary>
    public class RendererInfo
    {
        private readonly Material _material;

        public RendererInfo(Renderer renderer)
        {
            // In play mode, renderer.material gives this renderer its own material instance, so
            // changes do not reach other objects that share the material. In the editor, the
            // shared material is edited directly.
            _material = Application.isPlaying ? renderer.material : renderer.sharedMaterial;
            InitMaterialParams();
        }

        public bool HasShadePower { get; private set; }
        public bool HasShadeColor { get; private set; }
        public bool HasRimColor { get; private set; }
        public bool HasRimPower { get; private set; }
        public bool HasColor { get; private set; }
        public bool HasLumination { get; private set; }
        public bool HasFillColor { get; private set; }
        public bool HasFillColorPower { get; private set; }

        /// <summary>
        /// Property names are turned into integer IDs once, when the class is first used.
        /// </summary>
        public static readonly int ShadePowerId = Shader.PropertyToID("_ShadePower");
        public static readonly int ShadeColorId = Shader.PropertyToID("_ShadeColor");
        public static readonly int RimColorId = Shader.PropertyToID("_RimColor");
        public static readonly int RimPowerId = Shader.PropertyToID("_RimPower");
        public static readonly int ColorId = Shader.PropertyToID("_Color");
        public static readonly int LuminationId = Shader.PropertyToID("_Lumination");
        public static readonly int FillColorId = Shader.PropertyToID("_FillColor");
        public static readonly int FillColorPowerId = Shader.PropertyToID("_FillColorPower");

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

        private void InitMaterialParams()
        {
            // A renderer with no material reports no properties, so every setter does nothing.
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
            }
            else
            {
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
    }

    public void ClearRenderers()
    {
        AllRenderers = null;
    }

    public virtual void CollectAllRenderers()
    {
        // Replaces the list with a new RendererInfo for each Renderer found under this transform
        // through GameObjectUtility.FindAllComponents.
        AllRenderers =
            GameObjectUtility.FindAllComponents<Renderer, ParticleSystem>(transform)
                .Select(x => new RendererInfo(x))
                .ToList();
    }

    private void Start()
    {

    }

    private void OnDestroy()
    {
        AllRenderers = null;
    }

    private void Update()
    {
        UpdateSwitchTimer(Time.deltaTime);
    }

    /// <summary>
    /// Advances the lerp by dt and writes the blended values. Once the timer reaches SwitchTime
    /// nothing is written, unless instantUpdate forces a final write at 1. For example, with
    /// SwitchTime 0.5 and two steps of 0.3 s, the first step gives value 0.6. The second reaches
    /// 0.6, which is clamped to 0.5 with value 1.
    /// </summary>
    public void UpdateSwitchTimer(float dt, bool instantUpdate = false)
    {
        // With SwitchTime 0 the timer already equals it, so the division below is never reached.
        if (_switchTimer >= SwitchTime)
        {
            if (instantUpdate)
            {
                UpdateMaterial(1f);
            }
            return;
        }
        _switchTimer += dt;
        float value = _switchTimer / SwitchTime;
        if (_switchTimer > SwitchTime)
        {
            _switchTimer = SwitchTime;
            value = 1f;
        }
        UpdateMaterial(value);
    }

    /// <summary>
    /// Each channel is lerped on its own; Mathf.Lerp clamps value to the range 0 to 1.
    /// </summary>
    private static Color LerpColor(ref Color from, ref Color to, float value)
    {
        float red = Mathf.Lerp(@from.r, to.r, value);
        float green = Mathf.Lerp(@from.g, to.g, value);
        float blue = Mathf.Lerp(@from.b, to.b, value);
        float alpha = Mathf.Lerp(@from.a, to.a, value);
        var resColor = new Color(red, green, blue, alpha);
        return resColor;
    }

    /// <summary>
    /// Every assignment goes through the public setter, so the Current slot is updated and pushed
    /// to the renderers.
    /// </summary>
    private void UpdateMaterial(float lerpValue)
    {
        FillColor = LerpColor(ref StateFillColor[(int) MaterialState.Start], ref StateFillColor[(int) MaterialState.Target], lerpValue);
        FillColorPower = Mathf.Lerp(StateFillColorPower[(int) MaterialState.Start], StateFillColorPower[(int) MaterialState.Target], lerpValue);
        RimColor = LerpColor(ref StateRimColor[(int) MaterialState.Start], ref StateRimColor[(int) MaterialState.Target], lerpValue);
        RimPower = Mathf.Lerp(StateRimPower[(int) MaterialState.Start], StateRimPower[(int) MaterialState.Target], lerpValue);
        ShadeColor = LerpColor(ref StateShadeColor[(int) MaterialState.Start], ref StateShadeColor[(int) MaterialState.Target], lerpValue);
        ShadePower = Mathf.Lerp(StateShadePower[(int) MaterialState.Start], StateShadePower[(int) MaterialState.Target], lerpValue);
        MaterialColor = LerpColor(ref StateMaterialColor[(int) MaterialState.Start], ref StateMaterialColor[(int) MaterialState.Target], lerpValue);
        Lumination = Mathf.Lerp(StateLumination[(int) MaterialState.Start], StateLumination[(int) MaterialState.Target], lerpValue);
    }

    /// <summary>
    /// Sets only the Target slots; nothing visible changes until StartSwitchMaterial runs.
    /// </summary>
    public void SwitchToDefault()
    {
        StateFillColor[(int)MaterialState.Target] = StateFillColor[(int)MaterialState.Default];
        StateFillColorPower[(int)MaterialState.Target] = StateFillColorPower[(int)MaterialState.Default];
        StateRimColor[(int)MaterialState.Target] = StateRimColor[(int)MaterialState.Default];
        StateRimPower[(int)MaterialState.Target] = StateRimPower[(int)MaterialState.Default];
        StateShadeColor[(int)MaterialState.Target] = StateShadeColor[(int)MaterialState.Default];
        StateShadePower[(int)MaterialState.Target] = StateShadePower[(int)MaterialState.Default];
        StateMaterialColor[(int)MaterialState.Target] = StateMaterialColor[(int)MaterialState.Default];
        StateLumination[(int)MaterialState.Target] = StateLumination[(int)MaterialState.Default];
    }

    public void StartSwitchMaterial(float timeToSwitch)
    {
        _switchTimer = 0;

        // Start is taken from the Current values, so a switch begun mid-transition carries on from
        // where the material is.
        StateFillColor[(int) MaterialState.Start] = FillColor;
        StateFillColorPower[(int) MaterialState.Start] = FillColorPower;
        StateRimColor[(int) MaterialState.Start] = RimColor;
        StateRimPower[(int) MaterialState.Start] = RimPower;
        StateShadeColor[(int) MaterialState.Start] = ShadeColor;
        StateShadePower[(int) MaterialState.Start] = ShadePower;
        StateMaterialColor[(int) MaterialState.Start] = MaterialColor;
        StateLumination[(int) MaterialState.Start] = Lumination;

        SwitchTime = timeToSwitch;
        // A zero or negative time applies Target at once. The timer then stays at 0, equal to
        // SwitchTime, so later Update calls write nothing.
        if (timeToSwitch <= 0)
        {
            SwitchTime = 0;
            UpdateMaterial(1f);
        }
    }

    public int Count;
}
