/*
 * Runs the combat heads-up display built with NGUI. Each LateUpdate it colours and shows the left
 * and right hit-range highlights from nearby enemy targets, buffs and per-side timers, and
 * UpdateHitRange sizes the hit-zone widgets by projecting the character's hit ranges through the
 * combat camera. It also keeps a health bar with one sprite per health point, and shows the score,
 * multiplier, notifications, skills, tutorial widgets and a scrolling hit-hint track during boss
 * fights. Pause, fail, level-complete and leave dialogs are created under NearRoot; opening one
 * hides HUD children into _hiddenGameObjects, and resuming brings them back. GetSceneData must run
 * before UpdateHitRange so that _camera is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatSceneGuiMap : MonoBehaviour
{
    #region version with DataProviders

    /// <summary>
    /// UpdateHitRange resizes this zone with SetRect. Its local y also sets the height at which
    /// CreateHitHints places enemy hit hints.
    /// </summary>
    public UIWidget LeftHitZone;

    public UIWidget RightHitZone;

    /// <summary>
    /// UpdateRangeHighlight switches this on while a live right-side target exists. Its colour
    /// comes from the profile, or from the Ki strikes colour while that buff runs.
    /// </summary>
    public UISprite RightRangeHighlight;

    public UISprite LeftRangeHighlight;

    public UILabel EnemyCounter;
    /// <summary>
    /// ShowBossGui shows this sprite's parent container. SetBossHealth then shrinks the bar by
    /// moving its right anchor.
    /// </summary>
    public UISprite BossRedHealth;

    /// <summary>
    /// Holds one child sprite per current health point. InitHealthBar sets its cell width and
    /// UpdateHealth adds or removes children.
    /// </summary>
    public UIGrid HealthGrid;
    public GameObject HealthSpritePrefab;

    public GameObject EnemyHitHint;
    /// <summary>
    /// Added to LeftHitZone's local y to get the vertical position of each new enemy hit hint.
    /// </summary>
    public float EnemyHitHintOffestY = 0f;
    public GameObject RightHitHint;
    public GameObject LeftHitHint;
    public GameObject RightBossHitHint;
    public GameObject LeftBossHitHint;

    /// <summary>
    /// Seconds before a shown notification object is destroyed.
    /// </summary>
    public float NotificationLifetime = 3f;
    public GameObject NotificationPrefab;
    public GameObject NotificationContainer;
    /// <summary>
    /// Older notifications get this scale assigned, not multiplied, so they stay at this size
    /// however many newer ones arrive.
    /// </summary>
    public float OldNotificationsScale = 0.6f;
    /// <summary>
    /// Added to each older notification's y every time a new one is shown, so the shifts add up.
    /// With -50, a notification that has seen three newer ones has moved down 150 units.
    /// </summary>
    public float OldNotificationYShift = -50f;

    public UIScoreController ScoreController;
    public UIFlawlessCounterController FlawlessController;

    public GameObject SkillSplashPrefab;
    public GameObject SkillSlotPrefab;
    public GameObject EmptySkillSlotPrefab;

    public UISprite PauseButtonSprite;

    public GameObject BossGUIPrefab;

    public GameObject WeaponChargesPrefab;
    public GameObject CharacterDeathPopup;

    public UIRoot FarRoot;
    public UIRoot NearRoot;

    /// <summary>
    /// Read through Global on every access. UpdateHitRange logs an error and returns when it is
    /// null, but the other users assume it is set.
    /// </summary>
    private CombatSceneGUIProfile _profile
    {
        get { return Global.Instance.CombatSceneGuiProfile; }
    }

    /// <summary>
    /// Set only by GetSceneData and null until then. UpdateHitRange and the hit hints project world
    /// positions through it.
    /// </summary>
    private Camera _camera;
    /// <summary>
    /// UpdateHealth does nothing until InitHealthBar has set the grid's cell width.
    /// </summary>
    private bool _isHealthInited = false;

    /// <summary>
    /// Set in Awake, so the most recently awakened instance wins. OnDestroy clears it only if it
    /// still points at this object.
    /// </summary>
    public static CombatSceneGuiMap Instance { get; private set; }
    /// <summary>
    /// NearRoot.pixelSizeAdjustment, read once in Start. It converts screen pixels to NGUI units in
    /// UpdateHitRange and in the boss top-line width.
    /// </summary>
    public float Scale { get; private set; }

    /// <summary>
    /// Recomputed every LateUpdate by UpdateRangeHighlight. Outside Ki strikes it depends on the
    /// per-side timers and on the weapon.
    /// </summary>
    public bool IsLeftFlawlessActive { get; private set; }
    public bool IsRightFlawlessActive { get; private set; }
    public Camera WorldCamera { get { return _camera; } }

    public enum CombatMode
    {
        CombatMode,
        BossMode,
    }
    /// <summary>
    /// Selects which way UpdateCombatModeTimer moves _combatModeTimer. StartBossFight and
    /// StopBossFight switch it, and HideObjects and OnGuiResumeGame read it.
    /// </summary>
    private CombatMode _combatMode = CombatMode.CombatMode;
    /// <summary>
    /// Kept between 0 and the profile's HideShowHitRangeDuration. It rises in boss mode and falls
    /// in combat mode, and UpdateHitRange uses it to slide both hit zones off screen.
    /// </summary>
    private float _combatModeTimer = 0f;

    #region Dialogs
    public GameObject PauseScreen;
    public GameObject LevelCompleteDialog;
    public GameObject FailDialog;
    public GameObject LeaveDialog;

    public GameObject HealthShopPrefab;

    private GameObject _pauseScreenInstance;
    private GameObject _levelCompleteDialogInstance;
    private GameObject _failDialogInstance;
    private GameObject _leaveDialog;
    private GameObject _healthShopInstance;

    private BossGUI _bossGUIInstance;
    private bool _isResuming;

    /// <summary>
    /// Counts only the pause, level-complete and fail dialogs. The leave dialog and the health shop
    /// are not included.
    /// </summary>
    public bool IsShowingDialog
    {
        get { return NGUITools.GetActive(_pauseScreenInstance) || NGUITools.GetActive(_levelCompleteDialogInstance)
                || NGUITools.GetActive(_failDialogInstance); }
    }

    #endregion
    #region Skills
    public UIGrid SkillsGrid;
    #endregion

    public UITexture LeftHitZoneArrows;
    public UITexture RightHitZoneArrows;
    public UIPanel DynamicPanel;

    /// <summary>
    /// Height per unit of time on the boss hint track, set by CreateBossHitHints from the icon
    /// height and the action time quantum.
    /// </summary>
    private float _oneTimeQuantumHeight;
    /// <summary>
    /// Units per second at which UpdateSubBossHitHints scrolls the boss hints downward.
    /// </summary>
    private float _hintVelocity;
    /// <summary>
    /// Local y that OnSubBossMiss moves the first remaining boss hint back to.
    /// </summary>
    private float _missPosition;

    /// <summary>
    /// When true, each hit zone reaches from the character to a screen edge instead of matching the
    /// hit range.
    /// </summary>
    public bool ExpandHitRange;

    /// <summary>
    /// Filled by HideObjects and HideObject. ShowObjects reactivates and clears it, while
    /// HideBossGUI reactivates the entries without clearing. HideObjects appends without checking,
    /// so an object can appear more than once, and null entries are skipped when the list is read.
    /// </summary>
    private readonly List<GameObject> _hiddenGameObjects = new List<GameObject>();
    /// <summary>
    /// The warming GUI instance created by StartWarmingGui. While it exists, HideObjects also hides
    /// score-tweened children on pause.
    /// </summary>
    private GameObject _warmingGameObject;

    /// <summary>
    /// Boss hit-hint transforms in track order. Index 0 is the next expected hit, removed by
    /// OnCorrectHit.
    /// </summary>
    private readonly List<Transform> _bossHitHintTransforms = new List<Transform>();
    /// <summary>
    /// The hint most recently highlighted as first, so UpdateSubBossHitHints highlights a new front
    /// hint only once.
    /// </summary>
    private Transform _lastFirstSubbossHint;
    #region New

    public GameObject TutorialFinger;
    public GameObject TutorialBubbleTop;
    public GameObject TutorialNote;
    public GameObject TutorialHitRangeNote;
    public GameObject TutorialBossHitRange;

    #endregion

    #region Effects
    /// <summary>
    /// World-space y offset added to the character's starting y before projecting the hit range to
    /// the screen.
    /// </summary>
    public float HitRangeOffest = -0.15f;
    public float MissOffestY = -0.02f;

    /// <summary>
    /// Tint applied by ShadeUI during play. UnshadeUI restores white while the pause screen or a
    /// result dialog is shown.
    /// </summary>
    public Color UITint = Color.white; 
    #endregion

    /// <summary>
    /// Captured by ShowBossGui and used as the full-health reference by SetBossHealth.
    /// </summary>
    private float _bossHealthStartWidth;
    private int _bossHealthStartRightAnchor;

    /// <summary>
    /// Counts down by the character's DeltaTime in each LateUpdate. A positive value lets the left
    /// side count as flawless for non-projectile weapons.
    /// </summary>
    private float _rightFlawlessTimer;
    private float _leftFlawlessTimer;


    /// <summary>
    /// Last frame's targets, used to detect the frame on which a side goes from no live target to
    /// one.
    /// </summary>
    private IInteractiveObject _oldLeftTarget;
    private IInteractiveObject _oldRightTarget;
    private bool _flawlessEndedLeft;
    private bool _flawlessEndedRight;

    /// <summary>
    /// Kept so Reset can destroy the death popup created by OnCharacterKilled.
    /// </summary>
    private GameObject _characterKilledPopup;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    // Use this for initialization
    void Start()
    {
        if (ScoreController != null)
            ScoreController.Score = 0;

        // Read once here, so a later change to the root's pixel size adjustment is not picked up.
        Scale = NearRoot.pixelSizeAdjustment;

        if (FlawlessController != null)
            FlawlessController.Counter = 1;

        InGameData.Analytics.LogScreen("Combat Scene");

        // Each animation change of the character runs OnCharacterAnimationSet, which refreshes the
        // flawless timer of the facing side on hits.
        Global.Instance.Character.OnSetAnimation += OnCharacterAnimationSet;
    }

    void Update()
    {
        // On Android, Unity also reports the back button as Escape. Pausing is skipped once the
        // game is over.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Global gl = Global.Instance;
            if (gl != null && !gl.IsGameOver)
                OnGuiTogglePause();
        }

        // Advances or rewinds the boss-mode slide timer in Time.deltaTime every frame, including
        // while paused, since it does not use the character's clock.
        UpdateCombatModeTimer();
    }

    void LateUpdate()
    {
        // Runs after the Update calls of the frame, so it sees targets and buffs from the same
        // frame.
        UpdateRangeHighlight();
    }

    void UpdateRangeHighlight()
    {
        MainCharacter mainChar = Global.Instance.Character;

        IInteractiveObject leftTarget = null;
        IInteractiveObject rightTarget = null;

        // Only enemies and enemy-team projectiles count. Later matches overwrite earlier ones, so
        // each side keeps the last target found across the three collections.
        Action<IInteractiveObject> check = (interactiveObject) =>
        {
            Projectile proj = interactiveObject as Projectile;
            if (interactiveObject is Enemy || (proj != null && proj.Team == Unit.Team.Enemy))
            {
                if (mainChar.GetOrientationTo(interactiveObject) == UnitBase.Side.Left)
                    leftTarget = interactiveObject;
                else
                    rightTarget = interactiveObject;
            }
        };

        foreach (IInteractiveObject interactiveObject in mainChar.AllInteractiveObjectsInHitFullRange)
        {
            check(interactiveObject);
        }
        foreach (IInteractiveObject interactiveObject in mainChar.LeftChainingTargets)
        {
            check(interactiveObject);
        }
        foreach (IInteractiveObject interactiveObject in mainChar.RightChainingTargets)
        {
            check(interactiveObject);
        }

        // A side counts as active only while its target is not destroyed. A destroyed target reads
        // the same as having none.
        bool leftActive = leftTarget != null && !leftTarget.IsDestroyed;
        bool rightActive = rightTarget != null && !rightTarget.IsDestroyed;
        bool oldLeftActive = _oldLeftTarget != null && !_oldLeftTarget.IsDestroyed;
        bool oldRightActive = _oldRightTarget != null && !_oldRightTarget.IsDestroyed;


        MainCharacter mc = Global.Instance.Character;
        // Both timers always run down, whether or not a target is present.
        _leftFlawlessTimer -= mc.DeltaTime;
        _rightFlawlessTimer -= mc.DeltaTime;

        _flawlessEndedLeft = leftActive && _leftFlawlessTimer <= 0;
        _flawlessEndedRight = rightActive && _rightFlawlessTimer <= 0;

        // The timer restarts only on the change from no live target to one. If a target stays for
        // longer than FlawlessTime, the side stops being flawless. Example: FlawlessTime 1.5,
        // target appears, timer becomes 1.5, and after 1.5 seconds of steady presence it reaches
        // 0.
        if (leftActive && !oldLeftActive)
            _leftFlawlessTimer = mc.FlawlessTime;
        if (rightActive && !oldRightActive)
            _rightFlawlessTimer = mc.FlawlessTime;

        // Provisional values. Both branches below overwrite them.
        IsLeftFlawlessActive = _leftFlawlessTimer > 0;
        IsRightFlawlessActive = _rightFlawlessTimer > 0;

        // While any executed buff is a KiStrikesBuff, both sides count as flawless and use the Ki
        // strikes colours, whatever the timers say.
        if (AbstractBuff.ExecutedBuffs.Any(b => b is KiStrikesBuff))
        {
            LeftHitZoneArrows.mainTexture = RightHitZoneArrows.mainTexture = _profile.NormalArrowsTexture;
            RightHitZoneArrows.color = LeftHitZoneArrows.color = _profile.KiStrikesArrowsColor;
            RightRangeHighlight.color = LeftRangeHighlight.color = _profile.KiStrikesHighlightColor;
            IsRightFlawlessActive = IsLeftFlawlessActive = true;
        }
        else
        {

            Weapon weapon = mc.CurrentWeapon;
            // The first buff in AllBuffs whose WeaponTypes include the current weapon's type, or
            // null if there is none or no weapon.
            WeaponMasteryBuff mastery = weapon == null ? null : AbstractBuff.AllBuffs.OfType<WeaponMasteryBuff>()
                .FirstOrDefault(b => b.WeaponTypes.Contains(weapon.CurrentType));
            // With a projectile weapon, flawless depends only on having a matching mastery buff.
            // Otherwise it depends on the side's timer. Example: a projectile weapon with mastery
            // makes both sides flawless, and without mastery neither side is.
            bool isAimingBow = weapon != null && weapon.IsShotsProjectiles && mastery != null;
            bool isNotFlawless = mc.CurrentWeapon == null || !mc.CurrentWeapon.IsShotsProjectiles;

            IsLeftFlawlessActive = isAimingBow || (_leftFlawlessTimer > 0 && isNotFlawless);
            IsRightFlawlessActive = isAimingBow || (_rightFlawlessTimer > 0 && isNotFlawless);
            LeftHitZoneArrows.mainTexture = IsLeftFlawlessActive ? _profile.FlawlessArrowsTexture : _profile.NormalArrowsTexture;
            RightHitZoneArrows.mainTexture = IsRightFlawlessActive ? _profile.FlawlessArrowsTexture : _profile.NormalArrowsTexture;

            LeftHitZoneArrows.color = _profile.NormalLeftArrowsColor;
            RightHitZoneArrows.color = _profile.NormalRightArrowsColor;

            LeftRangeHighlight.color = _profile.NormalLeftHighlightColor;
            RightRangeHighlight.color = _profile.NormalRightHighlightColor;
        }
        // The tutorial can force both highlights on with no target. This runs after the flawless
        // state is set and does not change the stored targets.
        if (GameTuturialController.Instance != null)
        {
            bool highlight = GameTuturialController.Instance.HighlightHitRange;
            leftActive |= highlight;
            rightActive |= highlight;
        }
        NGUITools.SetActive(LeftRangeHighlight.gameObject, leftActive);
        NGUITools.SetActive(RightRangeHighlight.gameObject, rightActive);

        // Stored for next frame's check of which side just became active.
        _oldLeftTarget = leftTarget;
        _oldRightTarget = rightTarget;
    }

    /// <summary>
    /// Restarts both sides' flawless window at the character's FlawlessTime.
    /// </summary>
    public void SetFlawlessTimer()
    {
        _leftFlawlessTimer = _rightFlawlessTimer = Global.Instance.Character.FlawlessTime;
    }

    /// <summary>
    /// On each hit animation, refreshes the timer only for the side the character faces, and only
    /// if that timer has not already run out. An expired side stays expired until a new target
    /// appears.
    /// </summary>
    void OnCharacterAnimationSet()
    {
        MainCharacter mc = Global.Instance.Character;
        if (mc.CurAnimationState != Unit.MainAnimationState.Hit)
            return;

        UnitBase.Side side = mc.Orientation;
        if (_leftFlawlessTimer > 0 && side == UnitBase.Side.Left)
            _leftFlawlessTimer = mc.FlawlessTime;
        if (_rightFlawlessTimer > 0 && side == UnitBase.Side.Right)
            _rightFlawlessTimer = mc.FlawlessTime;
    }

    /// <summary>
    /// Leaves _camera unchanged when the scene has no CombatCamera.
    /// </summary>
    public void GetSceneData()
    {
        var combatCamera = FindObjectOfType<CombatCamera>();
        if (combatCamera == null)
            return;

        _camera = combatCamera.camera;
    }

    public void UpdateHitRange()
    {
        if (LeftHitZone == null || RightHitZone == null || _camera == null || _profile == null)
        {
            Debug.LogError("UpdateHitRange error");
            return;
        }

        MainCharacter mc = Global.Instance.Character;

        Vector3 charPos = mc.Pos;
        // Half of the screen size, because NGUI positions here are centred on the screen. A screen
        // point becomes a local position by subtracting half the screen and multiplying by Scale.
        float screenWidth = Screen.width / 2f;
        float screenHeight = Screen.height / 2f;

        // The vertical position comes from the character's starting y plus HitRangeOffest, so the
        // zones do not follow the character's current height.
        float y = Global.Instance.StartCharacterPosition.y + HitRangeOffest;
        Vector3 charScreenPos = new Vector3(charPos.x, y, charPos.z);

        WarmingController warmingController = WarmingController.Instance;

        // While the warming sequence plays, both hit ranges are multiplied by HitRangeScale.
        float hitRangeCoef = warmingController.IsWarmingPlaying ? warmingController.HitRangeScale : 1.0f;
        float fullRightHitRange = mc.FullRightHitRange * hitRangeCoef;
        float fullLeftHitRange = mc.FullLeftHitRange * hitRangeCoef;

        Vector3 leftHitPosition = new Vector3(charPos.x - fullLeftHitRange, y, charPos.z);
        Vector3 rightHitPosition = new Vector3(charPos.x + fullRightHitRange, y, charPos.z);

        Vector3 charScreenPoint = _camera.WorldToScreenPoint(charScreenPos);
        Vector3 leftHitScreenPoint = _camera.WorldToScreenPoint(leftHitPosition);
        Vector3 rightHitScreenPoint = _camera.WorldToScreenPoint(rightHitPosition);

        // The 75 and the 65 heights below are fixed NGUI units. Each zone is inset by 10 units
        // next to the character, which leaves a 20-unit gap between the two zones.
        float yPos = Scale * (charScreenPoint.y - screenHeight) - 75;

        //NGUI coords are bottom-left-based
        Rect leftRect, rightRect;
        if (ExpandHitRange)
        {
            // The left zone starts at the left screen edge. Both zones take their width from the
            // distance between the character and the right screen edge.
            leftRect = new Rect(Scale * (-screenWidth),
                yPos,
                Scale * (Screen.width - charScreenPoint.x) - 10f,
                65f);

            rightRect = new Rect(Scale * (charScreenPoint.x - screenWidth) + 10f,
                yPos,
                Scale * (Screen.width - charScreenPoint.x) - 10f,
                65f);
        }
        else
        {
            // Example: Scale 1, screen width 1280, character at x 640 and left range end at x 440.
            // leftWidth is 200, the left rect starts at 640 - 640 - 200 = -200 with width 190, and
            // the right rect starts at x 10.
            float leftWidth = charScreenPoint.x - leftHitScreenPoint.x;
            float rightWidth = rightHitScreenPoint.x - charScreenPoint.x;
            leftRect = new Rect(Scale * (charScreenPoint.x - screenWidth - leftWidth),
                yPos,
                Scale * leftWidth - 10f,
                65f);

            rightRect = new Rect(Scale * (charScreenPoint.x - screenWidth) + 10f,
                yPos,
                Scale * rightWidth - 10f,
                65f);
        }

        // The offset is 0 in combat mode and grows to Scale*screenWidth + 65 as the timer reaches
        // the duration, which pushes each zone fully off its side. Example: duration 0.5, timer
        // 0.25, Scale 1, screenWidth 640 gives 0.5 * 705 = 352.5.
        float offset = _combatModeTimer / _profile.HideShowHitRangeDuration * (Scale * screenWidth + 65f);
        if (LeftHitZone != null && RightHitZone != null)
        {
            LeftHitZone.SetRect(leftRect.x - offset, leftRect.y, leftRect.width, leftRect.height);
            RightHitZone.SetRect(rightRect.x + offset, rightRect.y, rightRect.width, rightRect.height);
        }
    }

    /// <summary>
    /// Plays the increase animation and the score tweeners on every call, even when the score has
    /// not changed.
    /// </summary>
    public void SetScore(int score)
    {
        if (ScoreController == null)
            return;

        ScoreController.Score = score;
        ScoreController.PlayIncreaseAnimation();
        TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.Score);
    }

    public void SetCounter(int counter)
    {
        if (EnemyCounter == null)
        {
            return;
        }

        // Negative counts show as 0.
        if (counter < 0)
            counter = 0;

        var text = counter.ToString();

        EnemyCounter.text = text;

        TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.EnemyCounter);

    }

    /// <summary>
    /// Must run before UpdateHealth does anything. It clears the grid, and UpdateHealth then
    /// rebuilds it to the current health.
    /// </summary>
    public void InitHealthBar()
    {
        if (HealthGrid == null)
            return;

        UIWidget panelWidget = NGUITools.FindInParents<UIWidget>(HealthGrid.gameObject);
        // Leaves 2 units of spacing per health point. Example: panel width 300 and MaxHealth 5
        // give width 290 and cellWidth 58 + 2 = 60.
        float width = panelWidget.width - 2 * Global.Instance.Character.MaxHealth;
        HealthGrid.cellWidth = width / Global.Instance.Character.MaxHealth + 2;
        //Then we have to shift the grid to keep it at the same position (centered). NGUI recenters grid on initialization.
        Vector3 gridPosition = HealthGrid.transform.localPosition;
        // Puts the first cell's centre half a cell from the panel's left edge. For the example, 30
        // - 150 + 1 = -119.
        HealthGrid.transform.localPosition = new Vector3(HealthGrid.cellWidth / 2 - panelWidget.width / 2f + 1, gridPosition.y, gridPosition.z);
        List<Transform> healthSprites = HealthGrid.GetChildList();
        for (int i = 0; i < healthSprites.Count; i++)
        {
            NGUITools.Destroy(healthSprites[i].gameObject);
        }

        _isHealthInited = true;
    }

    public void UpdateHealth()
    {
        if (!_isHealthInited || HealthGrid == null || HealthSpritePrefab == null)
            return;

        int aliveCount = Global.Instance.Character.Health;

        List<Transform> sprites = HealthGrid.GetChildList();
        int goal = sprites.Count;

        // Adds or removes only the difference between the sprite count and the current health.
        if (goal == aliveCount)
            return;

        if (goal < aliveCount)
        {

            for (int i = goal; i < aliveCount; i++)
            {
                GameObject hp = NGUITools.AddChild(HealthGrid.gameObject, HealthSpritePrefab);
                // Sprites are named by their index.
                hp.name = i.ToString();
                UISprite sprite = hp.GetComponent<UISprite>();
                sprite.width = (int)HealthGrid.cellWidth;
            }

            HealthGrid.Reposition();

        }
        else
        {
            // Removes from the last sprite down. Example: 3 sprites and Health 1 remove indices 2
            // and then 1. Each plays its tweens before being moved away and destroyed.
            for (int i = sprites.Count - 1; i >= aliveCount && i >= 0; i--)
            {
                var tweens = sprites[i].GetComponents<UITweener>();

                foreach (var tween in tweens)
                {
                    tween.PlayForward();
                }
                StartCoroutine(DestroyHealthPiece(sprites[i].gameObject));
            }
        }

        // Resets the grid's y to 0 after every change.
        Vector3 newPos = HealthGrid.transform.localPosition;
        newPos.y = 0;
        HealthGrid.transform.localPosition = newPos;
    }

    /// <summary>
    /// Moves the piece under NearRoot first, so the grid no longer lists it while its tween plays.
    /// The 2-second wait uses scaled game time.
    /// </summary>
    private IEnumerator DestroyHealthPiece(GameObject obj)
    {
        obj.transform.parent = NearRoot.transform;
        NGUITools.MarkParentAsChanged(obj);
        yield return new WaitForSeconds(2);
        NGUITools.Destroy(obj);
    }

    /// <summary>
    /// Hints go under DynamicPanel at LeftHitZone's height. The camera and both side prefabs are
    /// passed so the hint can follow the scene object.
    /// </summary>
    public void CreateHitHints(ISceneObject sceneObject)
    {
        GameObject hint = NGUITools.AddChild(DynamicPanel.gameObject, EnemyHitHint);
        EnemyHitHint hintScript = hint.GetComponent<EnemyHitHint>();
        hintScript.PosY = LeftHitZone.transform.localPosition.y + EnemyHitHintOffestY;
        hintScript.Init(sceneObject, _camera, LeftHitHint, RightHitHint);
    }

    /// <summary>
    /// Returns null when no bubble prefab is set. The bubble goes under guiParent, or NearRoot if
    /// none is given, and follows sceneObject when one is supplied.
    /// </summary>
    public TutorialBubble CreateTutorialBubble(Transform sceneObject = null, UIWidget guiParent = null)
    {
        GameObject prefab = TutorialBubbleTop;
        if (prefab == null)
        {
            return null;
        }

        GameObject go = NGUITools.AddChild(guiParent == null ? NearRoot.gameObject : guiParent.gameObject, prefab);
        TutorialBubble bubble = go.GetComponent<TutorialBubble>();
        if (sceneObject != null)
        {
            bubble.SetParent(sceneObject);
        }
        return bubble;
    }

    public TutorialGuiNote CreateTutorialGuiNote()
    {
        if (TutorialNote == null)
        {
            return null;
        }
        GameObject go = NGUITools.AddChild(NearRoot.gameObject, TutorialNote);
        UIWidget widget = go.GetComponent<UIWidget>();
        // Anchors the note to DynamicPanel.
        widget.SetAnchor(DynamicPanel.gameObject);
        return go.GetComponent<TutorialGuiNote>();
    }

    public GameObject CreateTutorialFinger(UnitBase.Side side)
    {
        if (TutorialFinger == null)
        {
            return null;
        }
        GameObject go = NGUITools.AddChild(DynamicPanel.gameObject, TutorialFinger);
        UIWidget bubbleWidget = go.GetComponent<UIWidget>();
        // Places the finger at a fixed x of -430 or 430. Other side values keep the prefab's
        // default position.
        switch (side)
        {
            case UnitBase.Side.Left:
                bubbleWidget.transform.localPosition = new Vector3(-430, 0, 0);
                break;
            case UnitBase.Side.Right:
                bubbleWidget.transform.localPosition = new Vector3(430, 0, 0);
                break;
        }

        return go;
    }

    public GameObject CreateTutorialHitRangeNote()
    {
        if (TutorialHitRangeNote == null)
        {
            return null;
        }
        GameObject go = NGUITools.AddChild(NearRoot.gameObject, TutorialHitRangeNote);
        // Copies the prefab's own local position onto the new instance.
        go.transform.localPosition = TutorialHitRangeNote.transform.localPosition;
        return go;
    }

    /// <summary>
    /// Lets each hint remove itself through CallDestroy. Reset destroys the hint objects directly
    /// instead.
    /// </summary>
    public void ClearHitHints()
    {
        EnemyHitHint[] hints = FindObjectsOfType<EnemyHitHint>();
        for (int i = 0; i < hints.Count(); i++)
        {
            hints[i].CallDestroy();
        }
    }

    private void UpdateCombatModeTimer()
    {
        switch (_combatMode)
        {
            case CombatMode.BossMode:
                // Stops moving at the end it is heading to. The clamp below also handles a
                // deltaTime step that overshoots. Example: duration 0.5, timer 0.48, step 0.05
                // gives 0.53, clamped to 0.5.
                if (_combatModeTimer >= _profile.HideShowHitRangeDuration)
                    return;
                _combatModeTimer += Time.deltaTime;
                break;
            case CombatMode.CombatMode:
                if (_combatModeTimer <= 0)
                    return;
                _combatModeTimer -= Time.deltaTime;
                break;
        }

        _combatModeTimer = Mathf.Clamp(_combatModeTimer, 0f, _profile.HideShowHitRangeDuration);
    }

    public void OnWrongHit()
    {
    }

    /// <summary>
    /// InitHealthBar runs before UpdateHealth so the grid is rebuilt to the current health.
    /// StopBossFight does nothing unless a boss fight is active. ShadeUI restores the play tint.
    /// </summary>
    public void Reset()
    {
        InitHealthBar();
        UpdateHealth();
        StopBossFight();

        if (ScoreController != null)
            ScoreController.Score = 0;

        if (FlawlessController != null)
        {
            FlawlessController.Percent = 0f;
            FlawlessController.Counter = 1;
        }

        EnemyHitHint[] hits = FindObjectsOfType<EnemyHitHint>();
        for (int i = 0; i < hits.Count(); i++)
        {
            NGUITools.Destroy(hits[i].gameObject);
        }

        ShadeUI();

        if (_characterKilledPopup != null)
            NGUITools.Destroy(_characterKilledPopup);
    }

    /// <summary>
    /// Swaps the enemy counter for the boss health bar and records the bar's full width and right
    /// anchor. SetBossHealth depends on these, so this must run first.
    /// </summary>
    public void ShowBossGui()
    {
        if (EnemyCounter != null)
        {
            GameObject counter = EnemyCounter.transform.parent.gameObject;
            counter.SetActive(false);
        }

        if (BossRedHealth != null)
        {
            GameObject healthContainer = BossRedHealth.transform.parent.gameObject;
            healthContainer.SetActive(true);
            _bossHealthStartWidth = BossRedHealth.width;
            _bossHealthStartRightAnchor = BossRedHealth.rightAnchor.absolute;
        }

        HideSkills();
    }

    public void HideSkills()
    {
        if (SkillsGrid != null)
            NGUITools.SetActive(SkillsGrid.gameObject, false);
    }

    public void InitTimedModeGui(bool isTimedModeEnabled)
    {
        // Activates every GuiMarker in the scene that allows it. The argument is not read.
        GuiMarker[] markers = GameObject.FindObjectsOfType<GuiMarker>();
        foreach (GuiMarker marker in markers)
            marker.SetActiveIfAllowed(true);
    }

    /// <summary>
    /// Example: start width 400, minWidth 10, percent 0.5 keeps the bar visible and moves the
    /// anchor 200 left. Percent 0.02 gives 8 below 10, so the bar hides and percent becomes 0.025,
    /// moving the anchor 390. At exactly 10 the bar hides but percent is not changed.
    /// </summary>
    public void SetBossHealth(float percent)
    {
        percent = Mathf.Clamp01(percent);

        NGUITools.SetActive(BossRedHealth.gameObject, percent * _bossHealthStartWidth > BossRedHealth.minWidth);
        if (percent * _bossHealthStartWidth < BossRedHealth.minWidth)
        {
            percent = BossRedHealth.minWidth / _bossHealthStartWidth;
        }

        BossRedHealth.rightAnchor.absolute = _bossHealthStartRightAnchor - (int)((1f - percent) * _bossHealthStartWidth);
    }

    #region Dialog Callbacks
    public void OnGuiGotoMainMenu()
    {
        Global.Instance.LoadMainMenu();
    }

    /// <summary>
    /// Sets the resume state first, then removes dialogs, restores the hidden HUD, restarts and
    /// unpauses. It also notifies achievements, which the instant restart below does not.
    /// </summary>
    public void OnGuiRestartLevel()
    {
        OnGuiResumeGame();
        HideDialogs();
        ShowObjects();
        Global.Instance.RestartLevel();
        Global.Instance.SetPause(false);
        AchievementController.Instance.OnBreakLevelAndRestart();
    }

    public void OnGuiInstantRestartLevel()
    {
        HideDialogs();
        ShowObjects();
        Global.Instance.RestartLevel();
        Global.Instance.SetPause(false);
    }

    public void OnGuiShowHealthShop()
    {
        // Kept in _healthShopInstance so that OnApplicationPause does not put a pause screen over
        // the shop.
        _healthShopInstance = NGUITools.AddChild(NearRoot.gameObject, HealthShopPrefab);
    }

    private void OnGuiResumeGame()
    {
        // Does not unhide anything itself. It sets _isResuming so that OnPauseScreenFadeDone
        // finishes the resume once the pause screen has faded.
        _isResuming = true;
        PauseButtonSprite.spriteName = "Pause";

        TweenerStateManager.Instance.SetState(_combatMode == CombatMode.CombatMode ? TweenerStateManager.GUIState.Combat :
            TweenerStateManager.GUIState.SubbossFight);
    }

    public void OnGuiToggleSound()
    {
        SoundController.Instance.EffectsEnabled = !SoundController.Instance.EffectsEnabled;
    }

    public void OnGuiToggleMusic()
    {
        SoundController.Instance.MusicEnabled = !SoundController.Instance.MusicEnabled;
    }

    /// <summary>
    /// Has no effect while a fail, level-complete or leave dialog exists. PausePlay flips the pause
    /// state, and the branch follows its new value.
    /// </summary>
    public void OnGuiTogglePause()
    {
        //Check if some dialogs are on, to prevent pause action

        if (_failDialogInstance != null || _levelCompleteDialogInstance != null || _leaveDialog != null)
            return;

        Global global = Global.Instance;
        global.PausePlay();

        if (global.GamePause)
        {
            ShowPauseScreen();
            SoundController.Instance.QuietMusic = true;
            UnshadeUI();
        }
        else
        {
            OnGuiResumeGame();

            SoundController.Instance.QuietMusic = false;
            ShadeUI();
        }
    }

    public void ShadeUI()
    {
        UIDrawCall.TintColor = UITint;
    }

    public void UnshadeUI()
    {
        UIDrawCall.TintColor = Color.white;
    }

    /// <summary>
    /// Clears _isResuming first, so a fade-done callback from an earlier resume does nothing.
    /// HideDialogs(true) unpauses the music, and the music is paused again at the end.
    /// </summary>
    public void ShowPauseScreen(bool showBanner = true)
    {
        _isResuming = false;
        if (PauseScreen == null)
            return;

        Global.Instance.SetPause(true);
        HideDialogs(true);
        HideObjects();
        PauseButtonSprite.spriteName = "Play";
        _pauseScreenInstance = NGUITools.AddChild(NearRoot.gameObject, this.PauseScreen);
        TweenerStateManager.Instance.SetState(TweenerStateManager.GUIState.Pause);
        if (showBanner)
            AdController.ShowBanner(AdController.AdBannerType.PauseScreen);
        SoundController.Instance.MusicPaused = true;
    }

    /// <summary>
    /// Switches every FarRoot child and every NearRoot child except PlayerStatsContainer and
    /// Camera: off when on is true, back on when it is false.
    /// </summary>
    public void SetCriticalDeathUI(bool on)
    {
        foreach (Transform t in FarRoot.transform)
            NGUITools.SetActive(t.gameObject, !on);

        foreach (Transform t in NearRoot.transform)
            if (t.name != "PlayerStatsContainer" && t.name != "Camera")
            {
                NGUITools.SetActive(t.gameObject, !on);
            }
    }

    private void HideObjects()
    {
        foreach (Transform child in FarRoot.transform)
        {
            // Skips camera children. In normal combat without the warming GUI, children carrying a
            // score-group tweener also stay visible.
            if (child.camera != null || ((_warmingGameObject == null && _combatMode != CombatMode.BossMode) &&
                child.GetComponents<UITweener>().Any(tw => tw.tweenGroup == (int)TweenerStateManager.TweenGroup.Score)))
                continue;
            _hiddenGameObjects.Add(child.gameObject);
        }

        foreach (Transform child in NearRoot.transform)
        {
            // NearRoot also keeps the pause button, the death popup (named with Unity's clone
            // suffix) and PlayerStatsContainer.
            if (child.camera != null || child.gameObject.name == "PauseButton" || child.gameObject.name == "CharacterDeathPopup(Clone)" || child.gameObject.name == "PlayerStatsContainer"
                || ((_warmingGameObject == null && _combatMode != CombatMode.BossMode) &&
                child.GetComponents<UITweener>().Any(tw => tw.tweenGroup == (int)TweenerStateManager.TweenGroup.Score)))
                continue;

            _hiddenGameObjects.Add(child.gameObject);
        }

        foreach (GameObject obj in _hiddenGameObjects)
        {
            if (obj == null)
                continue;

            // Objects with a GuiMarker go through SetActiveIfAllowed so the marker can decide.
            // Other objects are deactivated directly.
            GuiMarker marker = obj.GetComponent<GuiMarker>();
            if (marker != null)
                marker.SetActiveIfAllowed(false);
            else
                obj.SetActive(false);
        }

        UnshadeUI();
    }

    private void ShowObjects()
    {
        foreach (GameObject obj in _hiddenGameObjects)
        {
            if (obj == null)
                continue;

            GuiMarker marker = obj.GetComponent<GuiMarker>();
            if (marker != null)
                marker.SetActiveIfAllowed(true);
            else
                obj.SetActive(true);

            // Grids are repositioned after they are reactivated so their children line up again.
            UIGrid grid = obj.GetComponent<UIGrid>();
            if (grid != null)
                grid.Reposition();
        }

        _hiddenGameObjects.Clear();

        ShadeUI();
        // Clears the list so the next HideObjects starts fresh, then removes any remaining dialogs
        // and unpauses the music.
        HideDialogs(true);
    }

    public void HideObject(GameObject obj)
    {
        // Records only objects that were active, so ShowObjects cannot turn on something that was
        // already hidden.
        if (obj == null || !NGUITools.GetActive(obj))
            return;

        NGUITools.SetActive(obj, false);
        _hiddenGameObjects.Add(obj);
    }

    /// <summary>
    /// Does the unhide and unpause only when the fade follows a resume. A fade while pausing does
    /// nothing.
    /// </summary>
    public void OnPauseScreenFadeDone()
    {
        if (!_isResuming)
            return;

        HideDialogs();
        ShowObjects();
        Global.Instance.SetPause(false);
    }

    public void ShowGotoMainMenuDialog()
    {
        // In the tutorial, when both the controller and InGameData exist, a popup replaces the
        // leave dialog.
        if (GameTuturialController.Instance != null && InGameData.Instance != null)
        {
            ShowLeaveTutorialDialog();
            return;
        }

        if (LeaveDialog == null)
            return;

        // Passes false so the music stays paused while the dialog is open.
        HideDialogs(false);
        HideObjects();
        _leaveDialog = NGUITools.AddChild(NearRoot.gameObject, LeaveDialog);
        LeaveDialogController dialog = _leaveDialog.GetComponent<LeaveDialogController>();
        if (dialog != null)
            dialog.Init(LeaveDialogController.DialogType.GoToMainMenu);
    }

    public void ShowRestartLevelDialog()
    {
        if (GameTuturialController.Instance != null)
        {
            // In the tutorial, the level restarts at once without asking.
            Instance.OnGuiRestartLevel();
            return;
        }

        if (LeaveDialog == null)
            return;

        HideDialogs(false);
        HideObjects();
        _leaveDialog = NGUITools.AddChild(NearRoot.gameObject, LeaveDialog);
        LeaveDialogController dialog = _leaveDialog.GetComponent<LeaveDialogController>();
        if (dialog != null)
            dialog.Init(LeaveDialogController.DialogType.Restart);
    }

    public void HideLeaveDialog()
    {
        if (_leaveDialog == null)
            return;

        // Returns to the pause screen, whose HideDialogs call destroys the leave dialog.
        ShowPauseScreen();
    }

    public void ShowFailDialog()
    {
        if (GameTuturialController.Instance != null && InGameData.Instance != null)
        {
            ShowTutorialFailDialog();
            return;
        }

        // Returns if a fail dialog is already open, so repeated calls create only one.
        if (FailDialog == null || _failDialogInstance != null)
            return;

        HideDialogs();
        HideObjects();
        _failDialogInstance = NGUITools.AddChild(NearRoot.gameObject, FailDialog);
        AdController.ShowBanner(AdController.AdBannerType.LoseDialog);
        UnshadeUI();
        SoundController.Instance.QuietMusic = true;
    }

    public void ShowTutorialFailDialog()
    {
        HideDialogs(true);
        HideObjects();

        // The first callback restarts the level and the second loads the main menu.
        InGameData.Instance.ShowPopupDialog("teach_tutorial_failed", () =>
        {
            OnGuiRestartLevel();
        }, () =>
        {
            Global.Instance.LoadMainMenu();
        });
    }

    public void ShowTutorialCompleteDialog()
    {
        HideDialogs(true);
        HideObjects();
        // Both callbacks load the main menu.
        InGameData.Instance.ShowPopupDialog("teach_tutorial_complete", () =>
        {
            Global.Instance.LoadMainMenu();
        }, () =>
        {
            Global.Instance.LoadMainMenu();
        }, PopupController.PopupType.Info, false);
    }

    public void ShowLeaveTutorialDialog()
    {
        HideDialogs(true);
        HideObjects();
        InGameData.Instance.ShowPopupDialog("teach_tutorial_leave", () =>
        {
            Global.Instance.LoadMainMenu();
        }, () =>
        {
            // Declining reopens the pause screen without the banner.
            Instance.ShowPauseScreen(false);
        });
    }

    public void ShowLevelCompeteDialog()
    {
        if (GameTuturialController.Instance != null && InGameData.Instance != null)
        {
            ShowTutorialCompleteDialog();
            return;
        }

        if (LevelCompleteDialog == null || _levelCompleteDialogInstance != null)
            return;

        HideDialogs(true);
        HideObjects();
        _levelCompleteDialogInstance = NGUITools.AddChild(NearRoot.gameObject, LevelCompleteDialog);
        AdController.ShowBanner(AdController.AdBannerType.WinDialog);
        UnshadeUI();
        SoundController.Instance.QuietMusic = true;
    }

    /// <summary>
    /// Destroys every tracked dialog, clears the references and hides the banner. The health shop
    /// instance is not destroyed here.
    /// </summary>
    public void HideDialogs(bool unpauseMusic = true)
    {
        if (_pauseScreenInstance != null)
            NGUITools.Destroy(_pauseScreenInstance);
        if (_failDialogInstance != null)
            NGUITools.Destroy(_failDialogInstance);
        if (_levelCompleteDialogInstance != null)
            NGUITools.Destroy(_levelCompleteDialogInstance);
        if (_leaveDialog != null)
            NGUITools.Destroy(_leaveDialog);

        _pauseScreenInstance = null;
        _failDialogInstance = null;
        _levelCompleteDialogInstance = null;
        _leaveDialog = null;

        AdController.HideBanner();
        if (unpauseMusic)
            SoundController.Instance.MusicPaused = false;
    }
    #endregion

    public void RemoveFromHiden(GameObject go)
    {
        // Removes every occurrence, since the list can hold duplicates.
        _hiddenGameObjects.RemoveAll(x => x == go);
    }

    public void SetScoreMultiplier(int value, string messageKey)
    {
        if (FlawlessController == null || value == FlawlessController.Counter)
            return;

        // Any value above 1 plays the increase animation, even when it is lower than the current
        // counter. Values of 1 or less play the drop animation. An unchanged value does nothing.
        if (value > 1)
        {
            FlawlessController.PlayCounterIncreaseAnimation(messageKey);
        }
        else
        {
            FlawlessController.PlayDropAnimation();
        }

        FlawlessController.Counter = value;
        TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.FlawlessCounterIncrease);
    }

    public void SetFlawlessCounterFillPercent(float percent)
    {
        if (FlawlessController == null || Mathf.Approximately(percent, FlawlessController.Percent))
            return;

        // Only increases animate. A decrease is set without animation.
        if (percent > FlawlessController.Percent)
        {
            FlawlessController.PlayPercentIncreaseAnimation();
        }
        FlawlessController.Percent = percent;
    }

    public void InitSkills(List<Skill> skills)
    {
        if (SkillsGrid == null)
            return;

        List<Transform> skillSprites = SkillsGrid.GetChildList();
        for (int i = 0; i < skillSprites.Count; i++)
        {
            NGUITools.Destroy(skillSprites[i].gameObject);
        }

        foreach (var skill in skills)
        {
            GameObject skillGO = NGUITools.AddChild(SkillsGrid.gameObject, SkillSlotPrefab);
            skillGO.name = "_" + skill.SkillName + "_container";
            // Each slot prefab must have children named Image and Background. Both show the skill
            // icon, and the image is wrapped in a SkillGUI handed to the skill.
            var image = skillGO.transform.FindChild("Image").GetComponent<UISprite>();
            var background = skillGO.transform.FindChild("Background").GetComponent<UISprite>();
            image.spriteName = background.spriteName = skill.IconName;
            SkillGUI gui = new SkillGUI(image);
            skill.SetSkillGui(gui);
        }

        // Pads with empty slots up to three in total. With three or more skills no empty slots are
        // added.
        for (int i = 0; i < 3 - skills.Count; i++)
        {
            GameObject skillGO = NGUITools.AddChild(SkillsGrid.gameObject, EmptySkillSlotPrefab);
        }
        SkillsGrid.Reposition();
    }

    public void UpdateSubBossHitHints(float dt)
    {
        // When the front hint changes, the new one gets full alpha and its Arrows child is shown.
        if (_bossHitHintTransforms.Count != 0 && _bossHitHintTransforms[0] != _lastFirstSubbossHint)
        {
            _lastFirstSubbossHint = _bossHitHintTransforms[0];
            _lastFirstSubbossHint.GetComponent<UIWidget>().alpha = 1;
            NGUITools.SetActive(_lastFirstSubbossHint.FindChild("Arrows").gameObject, true);
        }

        foreach (var transform in _bossHitHintTransforms)
        {
            if (transform == null)
                continue;

            // Moves every hint down by dt times _hintVelocity and resets x to 0.
            transform.localPosition = new Vector3(0, transform.localPosition.y - dt * _hintVelocity);
        }
    }

    public void OnSubBossMiss()
    {
        _bossHitHintTransforms.RemoveAll(t => t == null);
        if (!_bossHitHintTransforms.Any())
            return;

        // Moves the whole track by the same amount, so spacing is kept and the first hint lands on
        // _missPosition.
        float shift = _bossHitHintTransforms[0].localPosition.y - _missPosition;
        foreach (Transform transform in _bossHitHintTransforms)
        {
            transform.localPosition = new Vector3(0, transform.localPosition.y - shift);
        }
    }

    public void OnCorrectHit()
    {
        if (!_bossHitHintTransforms.Any())
            return;

        Transform firstIcon = _bossHitHintTransforms[0];

        _bossHitHintTransforms.RemoveAt(0);

        // Reparenting to NearRoot stops the hint from scrolling with the track while its tweens
        // play.
        firstIcon.parent = NearRoot.transform;
        NGUITools.MarkParentAsChanged(firstIcon.gameObject);

        foreach (UITweener tweener in firstIcon.GetComponents<UITweener>())
        {
            TweenPosition scale = tweener as TweenPosition;
            if (scale != null)
            {
                // Shifts the position tween by the difference between its from value and the
                // current position. It then starts where the icon is now and still moves by the
                // same distance, while other tweeners simply start from their current value.
                Vector3 pivot = scale.from - scale.transform.localPosition;
                scale.from = scale.from - pivot;
                scale.to = scale.to - pivot;
            }
            else
            {
                tweener.SetStartToCurrentValue();
            }
            tweener.PlayForward();
        }
        // Removed after 2 seconds, after its tweens have had time to play.
        Destroy(firstIcon.gameObject, 2f);
    }

    public void StartBossFight()
    {
        _combatMode = CombatMode.BossMode;

        // The boss GUI must exist before CreateBossHitHints, which returns early without it.
        GameObject gui = NGUITools.AddChild(FarRoot.gameObject, BossGUIPrefab);
        _bossGUIInstance = gui.GetComponent<BossGUI>();
        TweenerStateManager.Instance.SetState(TweenerStateManager.GUIState.SubbossFight);
        CreateBossHitHints();
    }

    public void StopBossFight()
    {
        if (_combatMode != CombatMode.BossMode)
            return;

        _combatMode = CombatMode.CombatMode;

        TweenerStateManager.Instance.SetState(TweenerStateManager.GUIState.Combat);
        StartCoroutine(HideBossGUI());

    }

    /// <summary>
    /// Waits until the boss GUI's tweener has disabled itself, then destroys the GUI and
    /// reactivates the hidden objects without clearing the list.
    /// </summary>
    private IEnumerator HideBossGUI()
    {
        if (_bossGUIInstance == null)
        {
            yield break;
        }
        UITweener tweener = _bossGUIInstance.GetComponent<UITweener>();
        while (tweener != null && tweener.enabled)
        {
            yield return null;
        }
        NGUITools.Destroy(_bossGUIInstance.gameObject);

        foreach (GameObject go in _hiddenGameObjects)
        {
            NGUITools.SetActive(go, true);
        }
    }

    private void CreateBossHitHints()
    {
        // Removes hints from a previous fight first.
        for (int i = 0; i < _bossHitHintTransforms.Count; i++)
        {
            if (_bossHitHintTransforms[i])
                NGUITools.Destroy(_bossHitHintTransforms[i].gameObject);
        }
        _bossHitHintTransforms.Clear();

        Enemy boss = Global.Instance.CurrentBoss;
        if (boss == null)
            return;

        if (_bossGUIInstance == null || LeftBossHitHint == null || RightBossHitHint == null)
        {
            return;
        }

        SubBossCommonProfile profile = boss.Profile.SubBossProfile;
        if (profile == null)
        {
            return;
        }

        float totalHintsHeight = _bossGUIInstance.HitHintContainer.GetComponent<UIPanel>().height;

        int oneIconHeight = LeftBossHitHint.GetComponent<UISprite>().height;
        // Example: container 600 high, icon 60, ActionTimeQuantum 0.5. totalTime is 0.5 * 600 / 60
        // = 5 and _oneTimeQuantumHeight is 60 / 0.5 = 120.
        float totalTime = profile.ActionTimeQuantum * totalHintsHeight / oneIconHeight;
        _oneTimeQuantumHeight = oneIconHeight / profile.ActionTimeQuantum;

        // With the example values, (600 - 30) / 5 gives 114 units per second.
        _hintVelocity = (totalHintsHeight - oneIconHeight / 2f) / totalTime;

        List<UnitBase.Side> hitSequence = boss.CreateHitHintsSequence();

        // Each later hint adds an action quantum, plus a flip quantum when the side changes.
        // Example with PullCapacity 1 and FlipTimeQuantum 0.25: sequence L, L, R gives counts 1,
        // 1.5, 2.25 and y values -180, -120, -30.
        float quatumCount = profile.QuantumPullCapacity;
        for (int i = 0; i < hitSequence.Count; i++)
        {
            if (i != 0)
            {
                quatumCount += profile.ActionTimeQuantum;
                if (hitSequence[i] != hitSequence[i - 1])
                    quatumCount += profile.FlipTimeQuantum;
            }
            GameObject tile = NGUITools.AddChild(_bossGUIInstance.HitHintContainer.gameObject, hitSequence[i] == UnitBase.Side.Left ? LeftBossHitHint : RightBossHitHint);
            tile.transform.localPosition = new Vector3(0, -totalHintsHeight / 2 + quatumCount * _oneTimeQuantumHeight);
            _bossHitHintTransforms.Add(tile.transform);
        }

        // With the example values, -300 + 120 + 30 = -150.
        _missPosition = -totalHintsHeight / 2 + profile.QuantumPullCapacity * _oneTimeQuantumHeight + oneIconHeight / 2f;

        Vector3 newTopLinePos = _bossGUIInstance.TopLine.transform.localPosition;
        // Places the top line's centre above the bottom line by the pull-capacity height minus
        // half its own height. Its width is set to the full screen in NGUI units.
        newTopLinePos.y = _bossGUIInstance.BottomLine.transform.localPosition.y + profile.QuantumPullCapacity * _oneTimeQuantumHeight - _bossGUIInstance.TopLine.height / 2f;
        _bossGUIInstance.TopLine.transform.localPosition = newTopLinePos;

        _bossGUIInstance.TopLine.width = Mathf.CeilToInt(Screen.width * Scale);
    }

    public void StartWarmingGui(WarmingGUI.ShownParts type = WarmingGUI.ShownParts.All, bool tweenGui = true)
    {
        // Replaces any existing warming GUI and returns when no prefab is set.
        StopWarmingGui();

        GameObject warmingGuiPrefab = WarmingController.Instance.WarmingGuiPrefab;
        if (warmingGuiPrefab == null)
        {
            return;
        }

        _warmingGameObject = NGUITools.AddChild(FarRoot.gameObject, warmingGuiPrefab);

        if (tweenGui)
            TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.Hud, true);

        WarmingGUI warmingGraphicalController = _warmingGameObject.GetComponent<WarmingGUI>();
        warmingGraphicalController.Type = type;
    }

    public void StopWarmingGui()
    {
        if (_warmingGameObject == null)
            return;

        // Removed from the hidden list so that ShowObjects does not touch the destroyed object.
        if (_hiddenGameObjects.Contains(_warmingGameObject))
        {
            _hiddenGameObjects.Remove(_warmingGameObject);
        }

        NGUITools.Destroy(_warmingGameObject.gameObject);
        _warmingGameObject = null;

        // Plays the Hud group tweeners forward once the warming GUI is gone.
        IEnumerable<UITweener> tweeners = TweenerStateManager.Instance.GetTweeners(TweenerStateManager.TweenGroup.Hud);
        foreach (UITweener tweener in tweeners)
            tweener.PlayForward();
    }

    public void ShowNotification(string text, Color color)
    {
        // Pushes each existing notification down and shrinks it before the new one appears.
        foreach (Transform old in NotificationContainer.transform)
        {
            Vector3 pos = old.localPosition;
            pos.y += OldNotificationYShift;
            old.localPosition = pos;
            old.localScale = Vector3.one * OldNotificationsScale;
        }

        GameObject obj = NGUITools.AddChild(NotificationContainer, NotificationPrefab);

        // Includes inactive labels, so every label in the prefab gets the text and colour.
        var labels = obj.transform.GetComponentsInChildren<UILabel>(true);
        foreach (UILabel label in labels)
        {
            label.text = text;
            label.color = color;
        }

        Destroy(obj, NotificationLifetime);
    }

    /// <summary>
    /// The caller owns the returned instance.
    /// </summary>
    public GameObject ShowWeaponCharges()
    {
        return NGUITools.AddChild(NearRoot.gameObject, WeaponChargesPrefab);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        //If we are quitting the game or other dialogs are on, do nothing
        if ((Global.Instance != null && Global.Instance.GamePause) || _levelCompleteDialogInstance != null
            || _failDialogInstance != null || _leaveDialog != null || _healthShopInstance != null)
            return;
        // Unity calls this with false when the app resumes. Outside the editor, the pause screen
        // then opens unless the game is paused or a dialog or the shop is open.
        if (!Application.isEditor && !pauseStatus)
            ShowPauseScreen();
    }

    public void OnCharacterKilled()
    {
        // Kept for Reset. HideObjects leaves this popup visible by name, and the multiplier below
        // drops back to 1 with an empty fill.
        _characterKilledPopup = NGUITools.AddChild(NearRoot.gameObject, CharacterDeathPopup);

        if (FlawlessController != null)
        {
            FlawlessController.Counter = 1;
            FlawlessController.Percent = 0f;
        }
    }
    #endregion
}
