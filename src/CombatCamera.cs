/*
 * Runs a combat camera each frame. It picks a target field of view from the current mode, then
 * moves a root object toward the main character, or toward the midpoint of a character-enemy pair
 * during a critical death. Finally it eases both this camera and DynamicCamera toward the target.
 * Settings come from Global.Instance.CameraProfile at Start. Until SetLevel creates the root
 * object that this camera is parented under, UpdateCameraPos throws, catches the exception and
 * only logs the step it reached. Horizontal movement is passed on to LevelBackground.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class CombatCamera : MonoBehaviour {
    public enum CameraMode
    {
        Combat,
        BossFight,
        CriticalDeath,
        IntermediateDeathAnimation,
        BossMode,
        Custom,
    }

    public Camera DynamicCamera;
    /// <summary>
    /// Largest key time of the custom curve, set by SetCustomSettings; reaching it ends Custom
    /// mode.
    /// </summary>
    private float _customFovChangeDuration;
    private AnimationCurve _customCurve;
    private CombatCameraProfile _cameraProfile;
    /// <summary>
    /// Transition progress in seconds, clamped to 0..FovChangeDuration outside Custom mode. It
    /// rises in non-combat modes and falls in Combat; in Custom mode it is the curve's time axis.
    /// </summary>
    private float _switchCombatModeTimer;

    public CameraMode CurrentMode;

    public LevelBackground LevelBackground { get; private set; }

    private LevelScenario _levelScenario;

    private float _targetFov;

    /// <summary>
    /// World x distance, at the character's depth, between the screen centre and the left edge; set
    /// only by CalcScreenHalfDistance.
    /// </summary>
    public float ScreenHalfDistance { get; private set; }

    #region Singleton

    public static CombatCamera Instance { get; private set; }

    #endregion

    public float SceneWidth { get; private set; }

    public float ZShift
    {
        get
        {
            return _cameraProfile.ZShift;
        }
    }

    public GameObject RootCameraObject { get; private set; }

    public CombatCameraProfile CameraProfile
    {
        get { return _cameraProfile; }
    }

    void Awake()
    {
        // The last camera to wake wins; OnDestroy clears the reference only if it still points
        // here.
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void Start() {
        InitProfile();
    }

    private void InitProfile() {
        _cameraProfile = Global.Instance.CameraProfile;
        if (_cameraProfile == null) {
            return;
        }
        var camera = GetComponent<Camera>();
        // Both cameras start at the combat FOV, so MoveFov has nothing to ease on the first frame.
        float fov = _targetFov = _cameraProfile.CombatFov;
        DynamicCamera.fieldOfView = fov;
        camera.fieldOfView = fov;

        CalcSceneWidthForScene();
    }

    private void UpdateCameraPos()
    {
        // Records how far the method got, so the log in the catch block names the failing stage.
        int step = 0;
        try
        {
            var mainCharacter = Global.Instance.Character;
            // While any buff locks the camera, position is frozen but Update still changes the
            // FOV.
            if (mainCharacter == null || AbstractBuff.LockCameraAny)
            {
                return;
            }

            step = 1;
            var critBuff = AbstractBuff.ExecutedBuffs.OfType<CriticalDeathBuff>().FirstOrDefault();


            float rootX = RootCameraObject.transform.position.x;
            var targetPosition = critBuff != null && critBuff.Enemy != null ? (mainCharacter.AssPos + critBuff.Enemy.AssPos) / 2f : mainCharacter.Pos;

            step = 2;
            // A speed, not a distance: it is scaled by deltaTime below. For example, a target 10
            // units ahead with multiplier 2 and deltaTime 0.02 moves the root 0.4 this frame.
            float deltaMove = (targetPosition.x - rootX) * CameraProfile.MoveSpeedMultiplier;

            // Read from this camera, a child of the root, to measure this frame's horizontal move
            // for the background.
            float oldRootX = transform.position.x;

            step = 3;
            if (critBuff != null && critBuff.Enemy != null && _customCurve != null)
            {
                step = 4;
                float cMin = _customCurve.keys.Min(k => k.value);
                float cMax = _customCurve.keys.Max(k => k.value);
                // Where the current FOV sits, from 0 to 1, within the curve's value range times
                // the combat FOV. With keys 0.5 and 1.0 and combat FOV 60, the range is 30..60,
                // and a FOV of 45 gives 0.5. At 30 the camera centres on the pair, and at 60 it
                // centres on the character.
                float distribution = Mathf.InverseLerp(cMin * CameraProfile.CombatFov, cMax * CameraProfile.CombatFov, DynamicCamera.fieldOfView);

                var posX = Mathf.Lerp(targetPosition.x, mainCharacter.Pos.x, distribution);
                // Set directly, without easing; height and depth offset come from the profile.
                RootCameraObject.transform.position = new Vector3(posX, _cameraProfile.Height, targetPosition.z - _cameraProfile.ZShift);
            }
            else
            {
                step = 5;
                RootCameraObject.transform.position = new Vector3(deltaMove * Time.deltaTime + transform.position.x, _cameraProfile.Height, targetPosition.z - _cameraProfile.ZShift);
            }

            step = 6;

            step = 7;

            if (LevelBackground != null)
            {
                // The difference between the new root x and the camera x read before the move.
                float moveStep = RootCameraObject.transform.position.x - oldRootX;
                LevelBackground.OnCameraMoved(moveStep);
            }
            step = 8;
        } catch (Exception)
        {
            Debug.LogError("error in CombatCamera.UpdateCameraPos() at step " + step);
        }
    }

    void Update() {
        // The target is computed before MoveFov, so a mode change affects the FOV in the same
        // frame.
        UpdateTargetFov();
        UpdateCameraPos();
        MoveFov();
        UpdateCameraDepth();
    }

    private void UpdateTargetFov(bool forced = false) {
        // FOV is the combat FOV times the curve value at the elapsed time. At the last key time,
        // the timer is set full and the mode becomes Combat, where the target stays at the combat
        // FOV while the timer counts down.
        if (CurrentMode == CameraMode.Custom)
        {
            _switchCombatModeTimer += Time.deltaTime;
            float mul = _customCurve.Evaluate(_switchCombatModeTimer);
            _targetFov = _cameraProfile.CombatFov * mul;
            if (_switchCombatModeTimer >= _customFovChangeDuration)
            {
                _switchCombatModeTimer = _cameraProfile.FovChangeDuration;
                CurrentMode = CameraMode.Combat;
            }
        }
        else {
            switch (CurrentMode) {
                case CameraMode.Combat:
                    // forced skips the early return, so SetFovInstant can recompute even when the
                    // timer is at rest.
                    if (!forced && _switchCombatModeTimer <= 0f) { return; }
                    _switchCombatModeTimer -= Time.deltaTime;
                    break;

                default:
                    if (!forced && _switchCombatModeTimer >= _cameraProfile.FovChangeDuration) { return; }
                    _switchCombatModeTimer += Time.deltaTime;
                    break;
            }

            _switchCombatModeTimer = Mathf.Clamp(_switchCombatModeTimer, 0f, _cameraProfile.FovChangeDuration);

            // For example, with FovChangeDuration 0.5 and the timer at 0.25, lerpT is 0.5. In
            // BossFight with combat FOV 60 and boss FOV 80, the target is 70. In Combat, endFov
            // equals the combat FOV, so only MoveFov paces the return.
            float lerpT = _switchCombatModeTimer / _cameraProfile.FovChangeDuration;
            float endFov = _cameraProfile.CombatFov;
            if (CurrentMode == CameraMode.BossFight) {
                endFov = _cameraProfile.BossFightFov;
            } else if (CurrentMode == CameraMode.CriticalDeath) {
                endFov = _cameraProfile.CriticalDeathFov;
            } else if (CurrentMode == CameraMode.IntermediateDeathAnimation) {
                endFov = _cameraProfile.IntermediateDeathAnimationFov;
            } else if (CurrentMode == CameraMode.BossMode){
                endFov = _cameraProfile.BossModeFov;
            } 

            _targetFov = Mathf.Lerp(_cameraProfile.CombatFov, endFov, lerpT);
        }
    }

    private void MoveFov() {
        var camera = GetComponent<Camera>();
        // The step is capped per frame, not per second. For example, FOV 60, target 70 and speed 2
        // give 62.
        float fov = Mathf.MoveTowards(GetComponent<Camera>().fieldOfView, _targetFov, CameraProfile.MaxFovChangeSpeed);
        DynamicCamera.fieldOfView = fov;
        camera.fieldOfView = fov;
    }

    public void SetCustomSettings(AnimationCurve curve)
    {
        _customCurve = curve;
        // Max throws InvalidOperationException on a curve with no keys.
        _customFovChangeDuration = curve.keys.Max(k => k.time);
        CurrentMode = CameraMode.Custom;
        _switchCombatModeTimer = 0f;
    }

    public void SetFovInstant()
    {
        // Jumps the timer to the end of the transition, so the target becomes the mode's final FOV
        // at once. The actual FOV still moves at MoveFov's capped speed.
        _switchCombatModeTimer = CurrentMode == CameraMode.Combat ? 0f : _cameraProfile.FovChangeDuration;
        UpdateTargetFov(true);
    }

    private void UpdateCameraDepth() {
        // Drops the dynamic camera's draw order while a dialog is shown.
        DynamicCamera.depth = CombatSceneGuiMap.Instance.IsShowingDialog ? 0 : 2;
    }

    public void SetLevel(LevelScenario levelScenario) {
        if (levelScenario == null || levelScenario.Layer == null || levelScenario.Layer.Layers == null) { return; }

        _levelScenario = levelScenario;

        // The root is created once and takes this camera's pose. The camera becomes its child, and
        // later calls reuse it.
        if (RootCameraObject == null) {
            RootCameraObject = new GameObject("RootCameraObject");
            RootCameraObject.transform.position = transform.position;
            RootCameraObject.transform.rotation = transform.rotation;

            transform.parent = RootCameraObject.transform;
        }

        // Reuses an existing LevelBackground or adds one.
        LevelBackground = GetComponent<LevelBackground>();
        if (LevelBackground == null) LevelBackground = gameObject.AddComponent<LevelBackground>();
        LevelBackground.CreateLayers(levelScenario.Layer.Layers, RootCameraObject);
        LevelBackground.CreateCustomBacgrounds(levelScenario.Layer.CustomBackgrounds, RootCameraObject);

        CreateEffects();
    }

    public void CreateEffects() {
        // No start effect is created while ThunderstormMode has an instance.
        if (ThunderstormMode.Instance != null) {
            return;
        }

        StartCoroutine(StartBackgroundEffect(_levelScenario.Layer.StartFxEvent));
    }

    public void CreateBackgroundEffect(FxEventMapProfile.FxEvent fxEvent, Action<List<FxController.ParticleSystemContainer>> onCreated = null)
    {
        StartCoroutine(StartBackgroundEffect(fxEvent, onCreated));
    }

    IEnumerator StartBackgroundEffect(FxEventMapProfile.FxEvent fxEvent, Action<List<FxController.ParticleSystemContainer>> onCreated = null)
    {
        // Waits frame by frame until the character and its FxEventMap exist.
        while (Global.Instance.Character == null || Global.Instance.Character.FxEventMap == null) { yield return null; }

        var effects = Global.Instance.Character.OnFxEvent(fxEvent, true);
        foreach (var effect in effects) {
            effect.Unlimited = true;
        }

        if (onCreated != null) onCreated(effects);
    }

    public void FadeIn(float from, float to, float duration, LevelBackgroundProfile.Layer.LayerType layerType)
    {
        // Does nothing before SetLevel has assigned a background.
        if (LevelBackground == null) { return; }

        LevelBackground.FadeIn(from, to, duration, layerType);
    }

    public void FadeOut(float duration, LevelBackgroundProfile.Layer.LayerType layerType)
    {
        if (LevelBackground == null) { return; }
        LevelBackground.FadeOut(duration, layerType);
    }

    public void CalcScreenHalfDistance() {
        var mainCharacter = Global.Instance.Character;
        if (mainCharacter == null) { return; }

        // Casts rays through the screen centre and the middle of the left edge. Each ray is
        // intersected with the plane at the character's z, and the x difference gives the result.
        var half = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        var center = new Vector3(0, Screen.height / 2f, 0);

        Ray halfRay = GetComponent<Camera>().ScreenPointToRay(half);
        Ray centerRay = GetComponent<Camera>().ScreenPointToRay(center);

        // Solves origin.z + t * direction.z = character z for t.
        float t = (mainCharacter.Pos.z - halfRay.origin.z) / halfRay.direction.z;
        float x1 = halfRay.origin.x + t * halfRay.direction.x;

        t = (mainCharacter.Pos.z - centerRay.origin.z) / centerRay.direction.z;
        float x2 = centerRay.origin.x + t * centerRay.direction.x;

        ScreenHalfDistance = Mathf.Abs(x1 - x2);
    }

    public void CalcSceneWidthForScene() {
        var mainCharacter = Global.Instance.Character;
        SceneWidth = GetScreenWidth(mainCharacter.Pos.z);
    }

    public float GetScreenWidth(float z) {
        // Frustum height is 2 * d * tan(fov / 2), using the combat FOV rather than the current
        // one. For example, d 10 and FOV 60 give about 11.55, so width at aspect 16:9 is about
        // 20.5.
        float dist = Mathf.Abs(transform.position.z - z);

        float height = 2 * dist * Mathf.Tan(_cameraProfile.CombatFov * .5f * Mathf.Deg2Rad);
        float width = height * GetComponent<Camera>().aspect;

        return width;
    }

    public void OnShakeEvent(CameraShakerMap.ShakeEvent shakeEvent) {
        if (_cameraProfile.ShakerMap == null) { return; }

        // Uses the first ShakeInfo matching the event; null shaker entries are logged and skipped.
        var shakeInfo = _cameraProfile.ShakerMap.ShakeInfos.FirstOrDefault(x => x.ShakeType == shakeEvent);
        if (shakeInfo == null) { return; }

        foreach (var baseProfile in shakeInfo.Shakers) {
            if (baseProfile != null) {
                baseProfile.CreateShaker(gameObject);
            } else {
                Debug.LogError("CameraShackerMap is broken");
            }
        }
    }
}
