/*
 * Drives one background layer's material. It applies the per-scene-mode colours and values stored
 * in LayerMesh.ModeProperties, and can copy the material's current values back into them in the
 * editor. It also runs timed changes for the "_Fade" value and blends custom lumination and
 * shading toward a target and back. Update advances these each frame with TimeWarpContoller's
 * CharacterDeltaTime. Lumination and shading each keep their own timer and flag. While an override
 * or its return transition is running, UpdateSceneMode leaves those two properties alone.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    public bool CreatedOnPlay;
    public LevelBackground.LayerMesh LayerMesh;

    public bool SaveMaterialWhileModeChanging { get; set; }

    private enum FadeType
    {
        FadeIn,
        FadeOut,
        Await,
        Disabled,
    }

    /// <summary>
    /// Disabled and Await both make UpdateFade return without writing to the material, so the last
    /// fade value stays.
    /// </summary>
    private FadeType _fadeState = FadeType.Disabled;

    private float _fadeTimer;
    private float _fadeDuration;
    private float _from;
    private float _to;
    private int _fadePropertyId;

    private float _currentLumination;
    private float _targetLumination;
    private float _luminationTimer;
    private float _switchLuminationDuration;
    private bool _isCustomLuminationEnabled;

    private Color _currentShading;
    private Color _targetShading;
    private float _shadingTimer;
    private float _switchShadingDuration;
    private bool _isCustomShadingEnabled;

    private CommonMaterialPropertiesMap.SceneTypeMap.SceneMode _sceneMode;
    public CommonMaterialPropertiesMap.SceneTypeMap.SceneMode SceneMode
    {
        get { return _sceneMode; }
        set
        {
            if (_sceneMode == value)
                return;
            // The save happens before _sceneMode changes, so the material's values go into the old
            // mode's slot before the new mode's values are applied.
            if (!Application.isPlaying && SaveMaterialWhileModeChanging)
                SaveCurrentMode();
            _sceneMode = value;
            UpdateSceneMode();
        }
    }

    public void SaveCurrentMode()
    {
        if (renderer == null)
            return;
        // In play mode renderer.material gives this renderer its own material instance; in the
        // editor the shared material asset is read and edited instead.
        Material mat = Application.isPlaying ? renderer.material : renderer.sharedMaterial;
        if (mat == null)
            return;

        // ModeProperties is indexed by the SceneMode enum's integer value.
        var currentModeProperties = LayerMesh.ModeProperties[(int)SceneMode];
        if (mat.HasProperty("_FillColor"))
            currentModeProperties.FillColor = mat.GetColor("_FillColor");
        if (mat.HasProperty("_FillColorPower"))
            currentModeProperties.FillColorPower = mat.GetFloat("_FillColorPower");
        if (mat.HasProperty("_ShadeColor"))
            currentModeProperties.ShadeColor = mat.GetColor("_ShadeColor");
        if (mat.HasProperty("_ShadePower"))
            currentModeProperties.ShadeColorPower = mat.GetFloat("_ShadePower");
        if (mat.HasProperty("_Lumination"))
            currentModeProperties.Lumination = mat.GetFloat("_Lumination");
        if (mat.HasProperty("_Contrast"))
            currentModeProperties.Contrast = mat.GetFloat("_Contrast");
    }

    public void UpdateSceneMode()
    {
        if (renderer == null)
            return;
        Material mat = Application.isPlaying ? renderer.material : renderer.sharedMaterial;
        if (mat == null)
            return;

        var currentModeProperties = LayerMesh.ModeProperties[(int)SceneMode];
        if (currentModeProperties == null)
            return;

        if (mat.HasProperty("_FillColor"))
            mat.SetColor("_FillColor", currentModeProperties.FillColor);
        if (mat.HasProperty("_FillColorPower"))
            mat.SetFloat("_FillColorPower", currentModeProperties.FillColorPower);
        if (mat.HasProperty("_ShadePower"))
            mat.SetFloat("_ShadePower", currentModeProperties.ShadeColorPower);
        // Skipped while a custom override is active or its timer is still above zero, so a mode
        // switch does not cut off a running blend.
        if (!_isCustomLuminationEnabled && _luminationTimer <= 0 && mat.HasProperty("_Lumination"))
            mat.SetFloat("_Lumination", currentModeProperties.Lumination);
        if (!_isCustomShadingEnabled && _shadingTimer <= 0 && mat.HasProperty("_ShadeColor"))
            mat.SetColor("_ShadeColor", currentModeProperties.ShadeColor);
        if (mat.HasProperty("_Contrast"))
            mat.SetFloat("_Contrast", Mathf.Max(currentModeProperties.Contrast, 1));
    }

    void Start()
    {
        _fadePropertyId = Shader.PropertyToID("_Fade");
        // In play mode, billboards created at runtime whose layer type is not 0 start hidden
        // unless a fade has already begun; FadeIn reactivates them.
        if (CreatedOnPlay && Application.isPlaying && LayerMesh != null && LayerMesh.Type != 0 && _fadeState == FadeType.Disabled)
            gameObject.SetActive(false);
    }

    public void FadeIn(float from, float to, float duration)
    {
        if (renderer == null || renderer.material == null || !renderer.material.HasProperty(_fadePropertyId))
            return;
        gameObject.SetActive(true);
        _fadeState = FadeType.FadeIn;
        _from = Mathf.Clamp(from, 0f, 1f);
        _to = Mathf.Clamp(to, 0f, 1f);
        _fadeDuration = duration;
        // The timer is kept, only clamped to the new duration. For example, with duration 2 and a
        // leftover timer of 0.5, the fade starts a quarter of the way along.
        _fadeTimer = Mathf.Clamp(_fadeTimer, 0f, _fadeDuration);
    }

    public void FadeOut(float duration)
    {
        if (renderer == null || renderer.material == null || !renderer.material.HasProperty(_fadePropertyId))
            return;
        // The current fade value becomes _to and the timer starts full. UpdateFade then lerps from
        // _from to _to by timer over duration, so the value moves from the current level toward
        // the _from of the last FadeIn.
        _to = renderer.material.GetFloat(_fadePropertyId);
        _fadeState = FadeType.FadeOut;
        _fadeDuration = duration;
        _fadeTimer = _fadeDuration;
    }

    void Update()
    {
        UpdateFade();
        // CharacterDeltaTime is used instead of Time.deltaTime, so these effects follow
        // TimeWarpContoller's time scale.
        var deltaTime = TimeWarpContoller.Instance.CharacterDeltaTime;
        UpdateLumination(deltaTime);
        UpdateShading(deltaTime);
    }

    private void UpdateFade()
    {
        float dt = TimeWarpContoller.Instance.CharacterDeltaTime;
        float newFadeValue = 0;
        switch (_fadeState)
        {
            case FadeType.FadeIn:
                _fadeTimer += dt;
                if (_fadeTimer >= _fadeDuration)
                {
                    _fadeTimer = _fadeDuration;
                    _fadeState = FadeType.Await;
                    newFadeValue = _to;
                }
                else
                    newFadeValue = Mathf.Lerp(_from, _to, _fadeTimer / _fadeDuration);
                break;
            case FadeType.FadeOut:
                _fadeTimer -= dt;
                if (_fadeTimer > 0)
                    newFadeValue = Mathf.Lerp(_from, _to, _fadeTimer / _fadeDuration);
                else
                {
                    newFadeValue = _to;
                    _fadeState = FadeType.Disabled;
                    gameObject.SetActive(false);
                }
                break;
            default:
                return;
        }

        renderer.material.SetFloat(_fadePropertyId, newFadeValue);
    }

    public void SetCustomLumination(float lumination, float duration)
    {
        _isCustomLuminationEnabled = true;
        // A duration of zero or less applies the value at once. Otherwise UpdateLumination blends
        // from the mode's lumination to the target, starting from timer 0.
        if (duration <= 0)
        {
            _currentLumination = lumination;
            if (renderer.material.HasProperty("_Lumination"))
                renderer.material.SetFloat("_Lumination", _currentLumination);
        }
        else
        {
            _switchLuminationDuration = duration;
            _luminationTimer = 0;
            _targetLumination = lumination;
        }
    }

    public void SetCustomShading(Color shadeColor, float duration)
    {
        _isCustomShadingEnabled = true;
        if (duration <= 0)
        {
            _currentShading = shadeColor;
            if (renderer.material.HasProperty("_ShadeColor"))
                renderer.material.SetColor("_ShadeColor", _currentShading);
        }
        else
        {
            _switchShadingDuration = duration;
            _shadingTimer = 0;
            _targetShading = shadeColor;
        }
    }

    public void ResetCustomShade()
    {
        _isCustomShadingEnabled = false;
        // If a timed transition was used, clearing the flag is enough: UpdateShading runs the
        // timer back down to 0 and blends back to the mode colour. Only without a duration does
        // the colour snap back here.
        if (_switchShadingDuration > 0)
            return;
        var currentModeProperties = LayerMesh.ModeProperties[(int)SceneMode];
        _currentShading = currentModeProperties.ShadeColor;
        if (renderer.material.HasProperty("_ShadeColor"))
            renderer.material.SetColor("_ShadeColor", _currentShading);
    }

    public void ResetCustomLumination()
    {
        _isCustomLuminationEnabled = false;
        if (_switchLuminationDuration > 0)
            return;
        var currentModeProperties = LayerMesh.ModeProperties[(int)SceneMode];
        _currentLumination = currentModeProperties.Lumination;
        if (renderer.material.HasProperty("_Lumination"))
            renderer.material.SetFloat("_Lumination", _currentLumination);
    }

    private void UpdateLumination(float dt)
    {
        // The timer rises toward the duration while the override is on and falls toward 0 after a
        // reset; reaching either end stops updates. Example: duration 2 and dt 0.5 give t = 0.25,
        // a quarter of the way from the mode value to the target.
        if (_isCustomLuminationEnabled && _luminationTimer >= _switchLuminationDuration)
            return;
        if (!_isCustomLuminationEnabled && _luminationTimer <= 0)
            return;
        _luminationTimer += _isCustomLuminationEnabled ? dt : -dt;
        _luminationTimer = Mathf.Clamp(_luminationTimer, 0f, _switchLuminationDuration);

        var t = _luminationTimer / _switchLuminationDuration;
        var currentModeProperties = LayerMesh.ModeProperties[(int)SceneMode];
        _currentLumination = Mathf.Lerp(currentModeProperties.Lumination, _targetLumination, t);
        if (renderer.material.HasProperty("_Lumination"))
            renderer.material.SetFloat("_Lumination", _currentLumination);
    }

    private void UpdateShading(float dt)
    {
        if (_isCustomShadingEnabled && _shadingTimer >= _switchShadingDuration)
            return;
        if (!_isCustomShadingEnabled && _shadingTimer <= 0)
            return;
        _shadingTimer += _isCustomShadingEnabled ? dt : -dt;
        _shadingTimer = Mathf.Clamp(_shadingTimer, 0f, _switchShadingDuration);

        var t = _shadingTimer / _switchShadingDuration;
        var currentModeProperties = LayerMesh.ModeProperties[(int)SceneMode];
        var current = currentModeProperties.ShadeColor;
        var targetR = _targetShading.r;
        var targetG = _targetShading.g;
        var targetB = _targetShading.b;
        // The three-argument Color constructor sets alpha to 1, so the alpha of both the target
        // and the mode colour is ignored.
        _currentShading = new Color(
            Mathf.Lerp(current.r, targetR, t), 
            Mathf.Lerp(current.g, targetG, t),
            Mathf.Lerp(current.b, targetB, t));
        if (renderer.material.HasProperty("_ShadeColor"))
            renderer.material.SetColor("_ShadeColor", _currentShading);
    }
}
