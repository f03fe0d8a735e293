/*
 * Runs one combat level: Awake keeps a single instance, attaches the combat controller components
 * to this object and loads the level scenario and character profile, then Start registers for kill
 * events, adds touch input, spawns a fresh character and starts the level. During play it counts
 * kills against the spawner's total, tracks boss fights and pause state, and routes character
 * death to a game-over coroutine and victory to a delayed end-level coroutine that saves score and
 * skills. RestartLevel tears down interactive objects, the character and per-level state and
 * rebuilds them without reloading the scene. Other components reach it through the static Instance
 * and subscribe through the input and global event listener lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Класс глобальных данных сцены
/// </summary>
public sealed class Global : MonoBehaviour, IInteractiveObjectListener
{
    /// <summary>
    /// Счетчик убитых врагов
    /// </summary>
    public int KilledCount;
    
    /// <summary>
    /// Глобальный экземпляр класса
    /// </summary>
    public static Global Instance { get; private set; }

    /// <summary>
    /// Списочек слушателей входных событий
    /// </summary>
    private readonly List<IInputController> _inputControllers = new List<IInputController>();

    /// <summary>
    /// Профиль основной боевой  камеры
    /// </summary>
    public CombatCameraProfile CameraProfile;

    //слушатели глобальных событий
    private readonly List<IGlobalEventsListener> _globalEventsListeners = new List<IGlobalEventsListener>();
    /// <summary>
    /// Профиль боевого GUI
    /// </summary>
    public CombatSceneGUIProfile CombatSceneGuiProfile;

    /// <summary>
    /// Основной игровой герой
    /// </summary>
    public MainCharacter Character { get; private set; }

    /// <summary>
    /// Optional. When it is assigned in the scene, Awake adds a WarmingController and initializes
    /// it with this profile; when it is null, no such controller is attached.
    /// </summary>
    public WarmingProfile WarmingConfigProfile;

    /// <summary>
    /// Если истина – игра прекращена в связи с гибелью героя и возможна инициализация перезапуска
    /// </summary>
    public bool IsGameOver { get; private set; }

    /// <summary>
    /// Если истина - игра прекращена и завершена
    /// </summary>
    public bool IsLevelComplete { get; private set; }

    /// <summary>
    /// Конфигурация данных смерти персонажа
    /// </summary>
    public CriticalDeathMapProfile CriticalDeathMapProfile;

    /// <summary>
    /// Конфигурация разрушаемых объектов
    /// </summary>
    public DestructibleObjectsProfile DestructibleObjectsProfile;

    /// <summary>
    /// Текущий уровень
    /// </summary>
    public int CurrentLevelIdx;

    /// <summary>
    /// Текущий уровень
    /// </summary>
    public LevelScenario CurrentLevel { get; private set; }

    /// <summary>
    /// Анимации ударов
    /// </summary>
    public HitReactionMapProfileDictionary HitReactionMap;

    /// <summary>
    /// Убитые враги
    /// </summary>
    private readonly HashSet<IInteractiveObject> _killedHashSet = new HashSet<IInteractiveObject>();

    /// <summary>
    /// Флаг для метода завершения уровня
    /// </summary>
    private bool _isCompleteLevelCalled;

    private CombatSceneGUI _combatSceneGui;

    public bool IdleEnemies;

    /// <summary>
    /// Кровищща
    /// </summary>
    public Transform BloodContainer;

    /// <summary>
    /// Awake overwrites this with the asset loaded from Resources, so a value assigned in the
    /// inspector does not survive.
    /// </summary>
    public CommonCombatSceneProfile CommonCombatSceneProfile;

    /// <summary>
    /// CharacterDeathFadeAlpha and CharacterDeathFadeDuration feed the CombatCamera.FadeIn on the
    /// WingsOfThePoenix layer when the character dies; RestartLevel undoes that fade with FadeOut
    /// on the same layer.
    /// </summary>
    public float CharacterDeathFadeDuration;

    public float CharacterDeathFadeAlpha;

    /// <summary>
    /// EndLevelCoroutine sets this once the victory animation starts, and EndLevel clears it again.
    /// </summary>
    public bool LockInput;
    /// <summary>
    /// RestartLevel puts this back to 1 and empties the per-key factor dictionary below.
    /// </summary>
    public float AllEnemyFreezeTimeFactor = 1f;
    public Dictionary<string, float> EnemyFreezeTimeFactorDictionary = new Dictionary<string, float>();
    /// <summary>
    /// Registry of live interactive objects used for pausing, the boss-field check and teardown.
    /// RemoveAllInteractiveObjects first adds every active scene MonoBehaviour that implements
    /// IInteractiveObject, so objects that never registered are torn down too.
    /// </summary>
    public HashSet<IInteractiveObject> AllInteractiveObjects = new HashSet<IInteractiveObject>();
    /// <summary>
    /// These are kept apart from AllInteractiveObjects. They are paused and included in the
    /// boss-field check, but teardown only clears this set.
    /// </summary>
    public HashSet<Enemy> ProjectileThrowers = new HashSet<Enemy>();
    /// <summary>
    /// Unlike ProjectileThrowers, RemoveAllInteractiveObjects destroys each shooter's GameObject
    /// before the set is emptied.
    /// </summary>
    public HashSet<Shooter> Shooters = new HashSet<Shooter>();

    /// <summary>
    /// Loaded in Awake from the level name held by InGameData. It is null when InGameData is absent
    /// or no asset matches, and then StartCurrentLevel skips InitLevel, so CurrentLevel stays
    /// unset.
    /// </summary>
    private LevelScenario _gameLevelScenario;

    /// <summary>
    /// Профиль героя
    /// </summary>
    private CharacterProfile _characterProfile;


    /// <summary>
    /// Is all level objectives complete
    /// </summary>
    public bool IsLevelObjectivesComplete
    {
        // A level with no game mode counts as having its objectives complete.
        get { return CurrentGameMode == null || CurrentGameMode.IsLevelObjectivesComplete; }
    }

    /// <summary>
    /// Set when the character dies and cleared by RestartLevel. OnGameOverCoroutine checks it only
    /// after its wait.
    /// </summary>
    private bool _isGameOverAllowed;


    /// <summary>
    /// Скилы, полученные после прохождения уровня
    /// </summary>
    public List<SkillProfile> UnlockedSkills { get; private set; }

    /// <summary>
    /// CurrentScore and CurrentStarsCount are written by EndLevel. The score comes from the
    /// character's Scoring, and the stars come from the level's GetStarsCount applied to that
    /// score.
    /// </summary>
    public int CurrentScore;

    public int CurrentStarsCount;

    /// <summary>
    /// Current game boss
    /// </summary>
    private Enemy _currentBoss;

    /// <summary>
    /// Current boss
    /// </summary>
    public Enemy CurrentBoss
    {
        get { return _currentBoss; }

        set
        {
            // Assigning the same boss again returns here, so the camera mode is not recomputed and
            // time warps are not released a second time.
            if (value == _currentBoss)
            {
                return;
            }

            // A non-null boss turns boss-fight mode on, and null turns it off.
            IsBossFight = value != null;

            _currentBoss = value;

            // This runs after IsBossFight is set because the camera mode is chosen from that flag.
            UpdateCombatCameraMode();

            // Only entering a boss fight releases time warps; ending one leaves them as they are.
            if (IsBossFight)
            {
                TimeWarpContoller.Instance.ReleaseAllTimeWarps();
            }
        }
    }

    /// <summary>
    /// Is Fight with boss
    /// </summary>
    public bool IsBossFight { get; private set; }

    /// <summary>
    /// Есть ли враги в зоне боя с боссом
    /// </summary>
    public bool IsEnemiesInBossFightField { get; private set; }

    /// <summary>
    /// Written only through SetPause. Both countdowns in EndLevelCoroutine stop while it is true.
    /// </summary>
    public bool GamePause { get; private set; }

    /// <summary>
    /// Current game mode
    /// </summary>
    public IMode CurrentGameMode { get; private set; }

    /// <summary>
    /// Current character start position
    /// </summary>
    public Vector3 StartCharacterPosition { get; private set; }

    /// <summary>
    /// Unity runs Start after all Awake calls in the scene, so Instance and the controllers added
    /// in Awake already exist. The order below matters: input controllers must exist before
    /// InitCharacter, because CreateCharacter registers the new character through AddInputListener,
    /// and the character must exist before StartCurrentLevel sets its max health.
    /// </summary>
    private void Start()
    {
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        InitInputControllers();
        InitCharacter();
        StartCurrentLevel();

        SoundController.Instance.MusicPaused = false;
        SoundController.Instance.SetMusic(CurrentLevel.Music);

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, (int) SoundControllerProfile.GuiSounds.LevelStart);
    }

    /// <summary>
    /// Прерывает незавершенный вход в соцсети
    /// </summary>
    private void StopLogingIn()
    {
        // Logs out only the social network controllers that report a login still in progress,
        // passing a null callback to each.
        if (SocialNetworkManager.FacebookController.IsLoggingIn)
        {
            SocialNetworkManager.FacebookController.Logout(null);
        }
        if (SocialNetworkManager.GooglePlayController.IsLoggingIn)
        {
            SocialNetworkManager.GooglePlayController.Logout(null);
        }
    }

    private void InitInputControllers()
    {
        // The touch controller goes on the UICamera's GameObject when one is found, otherwise on
        // this object. It is the only controller added to _inputControllers, so every
        // Add/RemoveInputListener call reaches just that one.
        var camera = FindObjectOfType<UICamera>();

        GameObject inputObject = camera != null ? camera.gameObject : gameObject;

        var touchController = inputObject.AddComponent<TouchController>();
        _inputControllers.Add(touchController);
    }

    /// <summary>
    /// Инициализация сцены и контроллеров боя
    /// </summary>
    private void Awake()
    {
        // These first three steps run even on a duplicate Global, before the singleton check
        // below.
        StopLogingIn();
        Resources.UnloadUnusedAssets();
        Application.targetFrameRate = 33;

        // A second Global destroys its whole root hierarchy, not only this component, and returns
        // before Instance or any controller is touched.
        if (Instance != null && Instance != this)
        {
            Destroy(transform.root.gameObject);
            return;
        }

        Instance = this;

        CommonCombatSceneProfile = Resources.Load<CommonCombatSceneProfile>("DesignData/CommonCombatSceneProfile");
        // SoundController is initialized here because Start calls SoundController.Instance.
        SoundController.Init();

        // Unity runs each new component's Awake during AddComponent, so these controllers are set
        // up before Start and later code refer to them.
        gameObject.AddComponent<CombatSceneLogic>();
        gameObject.AddComponent<ComboController>();
        gameObject.AddComponent<SkillsController>();
        gameObject.AddComponent<FxController>();
        gameObject.AddComponent<TimeWarpContoller>();
        gameObject.AddComponent<MotionEffectController>();
        gameObject.AddComponent<DestructibleObjectsController>();
        gameObject.AddComponent<MaterialController2>();
        gameObject.AddComponent<CriticalDeathController>();
        // CombatSceneGUI is the only added component kept in a field.
        _combatSceneGui = gameObject.AddComponent<CombatSceneGUI>();
        gameObject.AddComponent<UnitMaterialUtility>();

        // The warming controller is attached only when a profile is configured, and Init receives
        // that profile.
        if (WarmingConfigProfile != null)
        {
            var warmingController = gameObject.AddComponent<WarmingController>();
            warmingController.Init(WarmingConfigProfile);
        }

        InGameData.CreateAnalyticsIfNotExists();
        InGameData.InitLocalization();
        AdController.HideBanner();
        AchievementController.Init();
        // Warming every shader here moves shader compilation into scene load instead of first use.
        Shader.WarmupAllShaders();

        // The loaded profile is wrapped in a dictionary, which replaces any inspector value of
        // HitReactionMap.
        var hitReactionMapProfile = Resources.Load<HitReactionMapProfile>("DesignData/AnimationConfig/HitReactionMapProfile");
        HitReactionMap = new HitReactionMapProfileDictionary(hitReactionMapProfile);

        // If this asset is missing, CreateCharacter returns null and Character ends up null.
        _characterProfile = Resources.Load<CharacterProfile>("DesignData/Character/CharacterProfile");

        // This only loads the scenario asset; StartCurrentLevel in Start actually begins the
        // level.
        LoadLevel();
    }

    /// <summary>
    /// Находит героя в сцене и создает его заново
    /// </summary>
    private void InitCharacter()
    {
        // The character already placed in the scene is looked up only so CreateCharacter can read
        // its position. RecreateCharacter then destroys every MainCharacter and instantiates a new
        // one at that spot.
        Character = FindObjectOfType<MainCharacter>();
        RecreateCharacter();
    }


    /// <summary>
    /// Подключить слушателя входных событий
    /// </summary>
    /// <param name="inputListener"></param>
    public void AddInputListener(IInputListener inputListener)
    {
        // Duplicate handling is left to each controller's AddInputListener.
        foreach (var controller in _inputControllers)
        {
            controller.AddInputListener(inputListener);
        }
    }

    /// <summary>
    /// Отключить слушателя входных событий
    /// </summary>
    public void RemoveInputListener(IInputListener inputListener)
    {
        // Called by RemoveCharacter, so a destroyed character stops receiving input.
        foreach (var controller in _inputControllers)
        {
            controller.RemoveInuputListener(inputListener);
        }
    }

    private void Update()
    {
        // Recomputed every frame; the method returns at once outside boss fights.
        UpdateEnemiesInBossFightFieldFlag();
    }

    /// <summary>
    /// Обработчик смерти игрока
    /// </summary>
    public void OnCharacterKilled()
    {
        // Enemy spawning pauses and game over is armed before the coroutine starts, so a
        // RestartLevel during its wait clears the flag and stops it.
        EnemySpawner.Instance.Pause = true;
        _isGameOverAllowed = true;
        AchievementController.Instance.OnLevelLosed();
        AchievementController.Instance.OnCharacterKilled();

        if (LiveController.Instance != null)
        {
            LiveController.Instance.OnLiveLost();
        }

        // The coroutine is started by name so RestartLevel can stop it with StopCoroutine(string).
        // Passing false makes it wait for active time warps before the fail dialog.
        StartCoroutine("OnGameOverCoroutine", false);

        // The material event is keyed to this object, and RestartLevel stops it with
        // StopEvent(this).
        MaterialController2.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.CharacterDeath, this, null);

        CombatSceneGuiMap.Instance.OnCharacterKilled();

        CombatCamera.Instance.FadeIn(0, CharacterDeathFadeAlpha, CharacterDeathFadeDuration, LevelBackgroundProfile.Layer.LayerType.WingsOfThePoenix);
    }

    /// <summary>
    /// Корутин окончания игры
    /// </summary>
    private IEnumerator OnGameOverCoroutine(bool instantRestart)
    {
        // Yields one frame at a time while TimeWarpContoller still has any current time warp. With
        // instantRestart set to true, this wait is skipped.
        while (!instantRestart && TimeWarpContoller.Instance.CurrentTimeWarps.Count != 0)
        {
            yield return null;
        }

        // Checked after the wait because RestartLevel may have cleared the flag in the meantime.
        if (_isGameOverAllowed)
        {
            OnGameOver();
        }
    }

    /// <summary>
    /// Обработчик окончания игры(игрока убили)
    /// </summary>
    public void OnGameOver()
    {
        // Public, so a direct call skips both the time-warp wait and the _isGameOverAllowed check.
        IsGameOver = true;

        // Listeners must not add or remove global event listeners while they are being notified,
        // because changing the List inside this foreach throws InvalidOperationException.
        foreach (var eventsListener in _globalEventsListeners)
        {
            eventsListener.OnGameOver();
        }
        InGameData.Analytics.LogEvent("Game state", "Lost level", CurrentLevel.name, 0);

        CombatSceneGuiMap.Instance.ShowFailDialog();

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, (int) SoundControllerProfile.GuiSounds.LostLevel);
    }


    /// <summary>
    /// Рестарт уровня
    /// </summary>
    public void RestartLevel()
    {
        // Boss fight is cleared through the flag rather than the CurrentBoss setter, so the camera
        // mode is updated explicitly on the next call.
        IsBossFight = false;

        KilledCount = 0;

        UpdateCombatCameraMode();

        // Emptying the killed set makes the GUI counter start again from the spawner's full enemy
        // count.
        _killedHashSet.Clear();
        
        // DestroyImmediate removes the old controller at once, so the one added next is the only
        // DestructibleObjectsController on this object.
        DestroyImmediate(GetComponent<DestructibleObjectsController>());
        gameObject.AddComponent<DestructibleObjectsController>();
        
        CombatSceneGuiMap.Instance.Reset();

        //Уничтожить все интерактивные объекты
        RemoveAllInteractiveObjects();
        //Recreate character
        RecreateCharacter();


        // The label records where the restart came from: game over takes precedence over level
        // complete, and otherwise the restart came from pause. It must be worked out before both
        // flags are cleared below.
        string eventLabel = "Pause -> Restart level";
        if (IsGameOver)
        {
            eventLabel = "Lost -> Restart level";
        }
        else if (IsLevelComplete)
        {
            eventLabel = "Won -> Restart level";
        }

        InGameData.Analytics.LogEvent("Game state", eventLabel, CurrentLevel.name, 0);
        IsGameOver = false;
        IsLevelComplete = false;

        // Listeners are notified after IsGameOver and IsLevelComplete are already false.
        foreach (var eventsListener in _globalEventsListeners)
        {
            eventsListener.OnLevelRestart();
        }

        AllEnemyFreezeTimeFactor = 1;
        EnemyFreezeTimeFactorDictionary.Clear();

        // The spawner is reset before UpdateEnemyCounter, which reads its EnemiesFullCount.
        EnemySpawner.Instance.Reset();

        FxController.Instance.Reset();

        MaterialController2.Instance.Reset();

        if (GameTuturialController.Instance != null)
        {
            GameTuturialController.Instance.Reset();
        }

        if (CurrentGameMode != null)
        {
            CurrentGameMode.Reset();
        }

        UpdateEnemyCounter();

        // Restart takes max health from the spawner's DefaultPlayerHealth, whereas InitLevel uses
        // the scenario's CharacterHealth.
        Character.SetMaxHealth(EnemySpawner.Instance.DefaultPlayerHealth);

        // Falls back to a speed factor of 1 when the spawner has no current scenario.
        TimeWarpContoller.Instance.EnemySpeedFactor =
            (EnemySpawner.Instance.CurrentLevelScenario != null)
                ? EnemySpawner.Instance.CurrentLevelScenario.EnemySpeedFactor
                : 1;
        // Both coroutines were started by name, so they are stopped by name. Clearing the two
        // flags lets a later death or victory start them again.
        _isGameOverAllowed = false;
        StopCoroutine("OnGameOverCoroutine");
        StopCoroutine("EndLevelCoroutine");
        _isCompleteLevelCalled = false;
        // Rebuilds the camera effects only when a CombatCamera is present.
        var combatCamera = FindObjectOfType<CombatCamera>();
        if (combatCamera != null)
        {
            combatCamera.CreateEffects();
        }

        TimeWarpContoller.Instance.Reset();
        Scoring.Instance.Reset();
        
        AchievementController.Instance.OnLevelStarted();

        SoundController.Instance.SetMusic(CurrentLevel.Music, true);
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, (int) SoundControllerProfile.GuiSounds.LevelStart);


        // Ends the CharacterDeath material event that OnCharacterKilled started with this object
        // as its key.
        MaterialController2.Instance.StopEvent(this);

        ComboController.Instance.ResetComboSequence();

        // Reverses the death fade on the WingsOfThePoenix layer.
        CombatCamera.Instance.FadeOut(0, LevelBackgroundProfile.Layer.LayerType.WingsOfThePoenix);

        FXBloodSpawner.ResetParticles();
    }

    /// <summary>
    /// Создает (заново) доступ к герою из окружения
    /// </summary>
    private void RecreateCharacter()
    {
        //Удаляем героя
        RemoveCharacter();

        //Создаем героя
        Character = CreateCharacter();

        //Обновляем GUI
        CombatSceneGuiMap.Instance.GetSceneData();
        CombatSceneGuiMap.Instance.UpdateHitRange();
        //Запускаем навыки по умолчанию
        SkillsController.Instance.StartDefaultSkills();

        // Runs last, once the new character has been created and the GUI and default skills have
        // been set up.
        CriticalDeathController.Instance.OnCharacterCreated();
    }

    /// <summary>
    /// Creates new character in scene
    /// </summary>
    /// <returns></returns>
    private MainCharacter CreateCharacter()
    {
        // Without a character profile, no character is created and Character becomes null.
        if (_characterProfile == null)
        {
            return null;
        }
        // The new character spawns where the current Character stands. Unity defers Destroy to the
        // end of the frame, so the old object's position is still readable after RemoveCharacter.
        // On the first call, this is the character placed in the scene.
        var originalPos = Character.Pos;
        // Instantiate returns an Object; the "as" cast yields null if the prefab is not a
        // GameObject, which is handled next.
        var characterInstance = Instantiate(_characterProfile.Prefab, originalPos, Quaternion.identity) as GameObject;

        if (characterInstance == null)
        {
            return null;
        }


        GameObjectUtility.SetRendererLayerRecursive(characterInstance, LayerMask.NameToLayer("Dynamics"));
        StartCharacterPosition = originalPos;


        // Each new character gets a freshly added Scoring component.
        characterInstance.AddComponent<Scoring>();

        // Reuses a MainCharacter already on the prefab and adds one only if none exists.
        var result = characterInstance.GetComponent<MainCharacter>()
                     ?? characterInstance.AddComponent<MainCharacter>();

        result.InitProfile(_characterProfile);

        // Makes sure the instance carries an AnimationEventTimer, adding one when the prefab lacks
        // it.
        var timer = characterInstance.GetComponent<AnimationEventTimer>()
                    ?? characterInstance.AddComponent<AnimationEventTimer>();

        // The character is registered for input here, and RemoveCharacter unregisters it before
        // destroying it.
        AddInputListener(result);

        // Random.Range(int, int) excludes its upper bound, so 0 to 999 gives 500 even and 500 odd
        // results. For example, a roll of 42 faces the character Left, and a roll of 7 faces it
        // Right.
        var side = Random.Range(0, 1000) % 2 == 0 ? UnitBase.Side.Left : UnitBase.Side.Right;

        result.RotateToSide(side);

        return result;
    }

    /// <summary>
    /// Удалить все интерактивные объекты из сцены
    /// </summary>
    public void RemoveAllInteractiveObjects()
    {
        // FindObjectsOfType returns only active objects. Every active MonoBehaviour implementing
        // IInteractiveObject is merged into the registry, so unregistered ones are torn down too.
        var allObjects = FindObjectsOfType<MonoBehaviour>();
        AllInteractiveObjects.UnionWith(allObjects.OfType<IInteractiveObject>());
        
        CombatSceneGuiMap.Instance.ClearHitHints();

        // The destroy list is built before the registry is cleared. It holds the registered
        // MonoBehaviours plus every active IAutoDestroyedObject, and Union drops any object that
        // appears in both.
        var allGameObjects = AllInteractiveObjects.OfType<MonoBehaviour>()
                                                  .Union(allObjects.Where(mb => mb is IAutoDestroyedObject)).ToList();

        // Hit hints are removed from every collected object before the objects themselves go away.
        foreach (var interactiveObject in AllInteractiveObjects)
        {
            interactiveObject.DestroyEnemyHitHints();
        }

        AllInteractiveObjects.Clear();

        for (int i = 0; i < allGameObjects.Count; i++)
        {
            // SendMessage invokes a CallDestroy method on every component of that GameObject that
            // defines one, before Destroy removes the object at the end of the frame.
            allGameObjects[i].SendMessage("CallDestroy");
            Destroy(allGameObjects[i].gameObject);
        }

        // The shooters are copied to an array first, so the set can be cleared before their
        // objects are destroyed.
        var allShooters = Shooters.ToArray();

        Shooters.Clear();

        for (int i = 0; i < allShooters.Count(); i++)
        {
            Destroy(allShooters[i].gameObject);
        }

        // Projectile throwers are only forgotten here, not destroyed by this step.
        ProjectileThrowers.Clear();
    }

    /// <summary>
    /// Remove character from game
    /// </summary>
    public void RemoveCharacter()
    {
        // Handles every MainCharacter in the scene, not only Character. Each one loses its buffs
        // and is unregistered from interactive-object events and input before its deferred
        // Destroy.
        var characters = FindObjectsOfType<MainCharacter>().ToList();


        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].RemoveAllBuffs();
            InteractiveObjectListener.RemoveInteractiveObjectListener(characters[i]);
            RemoveInputListener(characters[i]);

            Destroy(characters[i].gameObject);
        }
    }

    /// <summary>
    /// Добавляет слушателя, для обработки глобальных событий
    /// </summary>
    /// <param name="listener"></param>
    /// <returns></returns>
    public void AddGlobalEventListener(IGlobalEventsListener listener)
    {
        // Duplicates are ignored, so each listener is notified once per event.
        if (_globalEventsListeners.Contains(listener))
        {
            return;
        }
        _globalEventsListeners.Add(listener);
    }

    /// <summary>
    /// Удаляет слушателя глобальных событий
    /// </summary>
    /// <param name="listener"></param>
    /// <returns></returns>
    public void RemoveGlobalEventListener(IGlobalEventsListener listener)
    {
        // Removing a listener that is not in the list does nothing.
        _globalEventsListeners.Remove(listener);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Загружает выбранный уровень
    /// </summary>
    private void LoadLevel()
    {
        // Reset first, so a missing InGameData leaves no scenario.
        _gameLevelScenario = null;
        if (InGameData.Instance == null)
        {
            return;
        }

        var currentLevelName = InGameData.Instance.CurrentLevelName;
        // The resource path comes from InGameData's current level name; for example, a name of X
        // loads DesignData/Levels/X. Resources.Load returns null when no asset matches that path.
        var levelName = string.Format("DesignData/Levels/{0}", currentLevelName);
        _gameLevelScenario = Resources.Load<LevelScenario>(levelName);
    }

    /// <summary>
    /// Start current game level
    /// </summary>
    private void StartCurrentLevel()
    {
        if (InGameData.Instance != null)
        {
            // Clears the completion flag of the previous run when a level starts.
            InGameData.Instance.IsLastLevelHasBeenComplete = false;
        }
        KilledCount = 0;

        // Any existing EnemySpawner is destroyed, and a new one is attached for this start.
        var es = gameObject.GetComponent<EnemySpawner>();
        if (es != null)
        {
            Destroy(es);
        }
        gameObject.AddComponent<EnemySpawner>();

        IsLevelComplete = false;
        AchievementController.Instance.OnLevelStarted();

        if (_gameLevelScenario != null)
        {
            // LiveController.OnCombatStarted is called only for scenarios that have no tutorial.
            if(_gameLevelScenario.Tutorial == null)
            {
                LiveController.OnCombatStarted();
            }
            InitLevel(_gameLevelScenario);
        }
    }

    /// <summary>
    /// Инициализация уровня
    /// </summary>
    /// <param name="levelScenario">Level Scenario</param>
    private void InitLevel(LevelScenario levelScenario)
    {
        // Both guards return before CurrentLevel is assigned, so it stays as it was.
        if (levelScenario == null)
        {
            return;
        }
        var enemySpawner = GetComponent<EnemySpawner>();
        if (enemySpawner == null)
        {
            return;
        }

        CurrentLevel = levelScenario;

        // Any earlier game mode is erased before the scenario's mode is attached.
        InitGameMode(levelScenario);
        // The blood pool reads WeaponMode's blood colour, so it is built once the mode is attached.
        FXBloodSpawner.Init();

        // TimeWarpContoller takes the enemy speed factor and default warp factor from the
        // scenario. RestartLevel later restores the speed factor from the spawner's scenario.
        TimeWarpContoller.Instance.EnemySpeedFactor = levelScenario.EnemySpeedFactor;
        TimeWarpContoller.Instance.WarpFactor = levelScenario.DefaultWarpFactor;

        // The spawner gets the level before UpdateEnemyCounter reads its EnemiesFullCount.
        enemySpawner.SetLevel(levelScenario);

        UpdateEnemyCounter();
        // Depends on InitCharacter having run first in Start.
        Character.SetMaxHealth(levelScenario.CharacterHealth);

        var combatCamera = FindObjectOfType<CombatCamera>();
        if (combatCamera != null)
        {
            combatCamera.SetLevel(levelScenario);
            combatCamera.CalcScreenHalfDistance();
        }
        // One chained assignment gives the scenario's UI tint both to the GUI map and to the
        // static UIDrawCall.TintColor.
        CombatSceneGuiMap.Instance.UITint = UIDrawCall.TintColor = levelScenario.UITintColor;
        
        InGameData.Analytics.LogEvent("Game state", "Start level", CurrentLevel.name, 0);
    }

    /// <summary>
    /// Initialize game mode of level.
    /// </summary>
    /// <param name="levelScenario">Level scenario</param>
    private void InitGameMode(LevelScenario levelScenario)
    {
        // The old mode is always removed, so a scenario without a GameMode leaves CurrentGameMode
        // null and IsLevelObjectivesComplete true.
        RemoveGameMode();

        if (levelScenario == null || levelScenario.GameMode == null)
        {
            return;
        }
        // The mode is created as part of this GameObject.
        CurrentGameMode = levelScenario.GameMode.CreateAndAttachMode(gameObject);
    }

    /// <summary>
    /// Remove game mode if exists.
    /// </summary>
    private void RemoveGameMode()
    {
        if (CurrentGameMode != null)
        {
            // Erase runs before the reference is dropped, so the mode can release what it
            // attached.
            CurrentGameMode.Erase();
            CurrentGameMode = null;
        }
    }

    private void UpdateCombatCameraMode()
    {
        // Applies to every CombatCamera in the scene, not only CombatCamera.Instance.
        var combatCameras = FindObjectsOfType<CombatCamera>();

        var mode = IsBossFight ? CombatCamera.CameraMode.BossFight : CombatCamera.CameraMode.Combat;

        foreach (var combatCamera in combatCameras)
        {
            // Switching to BossFight always applies. Switching back to Combat leaves cameras in
            // Custom mode untouched.
            if (mode != CombatCamera.CameraMode.Combat || (combatCamera.CurrentMode != CombatCamera.CameraMode.Custom))
            {
                combatCamera.CurrentMode = mode;
            }
        }
    }

    private void UpdateEnemiesInBossFightFieldFlag()
    {
        if (!IsBossFight)
        {
            return;
        }

        // The candidates are every enemy except the current boss, plus projectiles whose team is
        // not Character; any other object type is ignored.
        var enemyList = AllInteractiveObjects.Where(x =>
                                                        {
                                                            var enemy = x as Enemy;

                                                            if (enemy != null)
                                                            {
                                                                return enemy != CurrentBoss;
                                                            }


                                                            var projectile = x as Projectile;

                                                            if (projectile != null)
                                                            {
                                                                return projectile.Team != Unit.Team.Character;
                                                            }

                                                            return false;
                                                        });

        // BossFightField is a full width, so half of it is the distance allowed on each side of
        // the character. For example, with a field of 10 and the character at x=2, an enemy at x=8
        // with radius 1 gives |2-8|-1 = 5, which is at most 5, so the flag becomes true.
        var bossFightField = Character.BossFightField / 2;
        var characterposX = Character.Pos.x;

        IsEnemiesInBossFightField = enemyList.Any(x => Mathf.Abs(characterposX - x.Pos.x) - x.ColliderRadius <= bossFightField);
        // Projectile throwers are checked separately and dead ones are skipped. The |= keeps a
        // true result from the first check.
        IsEnemiesInBossFightField |=
            ProjectileThrowers.Any(x => !x.IsDead && (Mathf.Abs(characterposX - x.Pos.x) - x.ColliderRadius <= bossFightField));
    }

    /// <summary>
    /// Завершает уровень и сохраняет прогресс
    /// </summary>
    public void EndLevel()
    {
    
        // The combat is reported as ended before the results are computed.
        LiveController.OnCombatEnded();
        LockInput = false;
        // The scenario comes from the spawner, not from CurrentLevel.
        var currentLevel = EnemySpawner.Instance.CurrentLevelScenario;

        // A flawless completion is reported to Scoring before Score is read, so whatever that call
        // adds is included.
        if (!Character.HasBeenHurted)
        {
            Character.CurrentScoring.OnLevelFlawlessComplete(currentLevel);
        }

        //Получение данных сохранения
        var inGameData = InGameData.Instance;

        //сохр врем значние
        CurrentScore = Character.CurrentScoring.Score;
        CurrentStarsCount = currentLevel.GetStarsCount(CurrentScore);

        //Если IGD найдено
        if (inGameData != null)
        {
            // UnlockedSkills must be built before UnlockSkill runs below. It keeps only the
            // level's skills whose names were not already opened; for example, with A already
            // opened and level skills A and B, it holds only B.
            var openedSkills = inGameData.GetOpenedSkills();
            UnlockedSkills = new List<SkillProfile>(
                                                    currentLevel.CompleteLevelSkills
                                                                .Where(s => !openedSkills.Contains(s.name)));
            // The old score is read before SetCurrentLevelProgress can overwrite it.
            var oldScore = inGameData.GetCurrentLevelScore();

            // Every completion skill is unlocked, including ones that were already open.
            foreach (var skillProfile in currentLevel.CompleteLevelSkills)
            {
                inGameData.UnlockSkill(skillProfile.name);
            }
            // One achievement call is made for each newly opened skill.
            foreach (var skillProfile in UnlockedSkills)
            {
                AchievementController.Instance.OnSkillOppened();
            }

            //Сохраняем прогресс, если новый счет больше старого
            if (oldScore < CurrentScore)
            {
                inGameData.SetCurrentLevelProgress(CurrentScore, CurrentStarsCount);

                // Only levels with a LevelIndex above 0 update the internal player profile and
                // publish a global score.
                if (currentLevel != null && currentLevel.LevelIndex > 0)
                {
                    var totalScore = inGameData.GetFullScore();
                    var currentPlayer = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;

                    var internalPlayer = currentPlayer as InternalPlayerProfile;
                    if (internalPlayer != null)
                    {
                        // The last level id and the total score are only raised, never lowered.
                        if (internalPlayer.LastLevelId < currentLevel.LevelIndex)
                        {
                            internalPlayer.LastLevelId = currentLevel.LevelIndex;
                        }
                        if (internalPlayer.Score < totalScore)
                        {
                            internalPlayer.Score = totalScore;
                        }

                        // The profile is saved before its values are published.
                        internalPlayer.SaveData();
                        SocialNetworkManager.Instance.PublishGlobalScore(internalPlayer.Score,
                                                                         internalPlayer.LastLevelId,
                                                                         internalPlayer.LivesCount);
                    }
                }
            }
            // SaveProgress runs whether or not the score improved.
            inGameData.SaveProgress();
        }

        TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.Hud, true, false);
        CombatSceneGuiMap.Instance.ShowLevelCompeteDialog();

        // Set last, after the dialog is shown. RestartLevel and LoadMainMenu read it to choose
        // their analytics labels.
        IsLevelComplete = true;
    }

    public void PausePlay()
    {
        // Toggles the current pause state through SetPause.
        SetPause(!GamePause);
    }

    public void SetPause(bool pause)
    {
        GamePause = pause;
        // Music is quieted rather than stopped while paused.
        SoundController.Instance.QuietMusic = pause;
        // Registered objects, projectile throwers and the character all get the same flag. Objects
        // missing from AllInteractiveObjects are not paused.
        foreach (var interactiveObject in AllInteractiveObjects)
        {
            interactiveObject.SetPause(pause);
        }

        foreach (var interactiveObject in ProjectileThrowers)
        {
            interactiveObject.SetPause(pause);
        }

        if (Character != null)
        {
            Character.SetPause(pause);
        }
    }

    /// <summary>
    /// Запускает завершение уровня после победы
    /// </summary>
    public void CompleteLevel()
    {
        
        // This runs on every call, before the guard below.
        LiveController.OnCombatEnded();
        
        // Further calls return here while the end sequence is pending. EndLevelCoroutine and
        // RestartLevel clear the flag.
        if (_isCompleteLevelCalled)
        {
            return;
        }

        // The tutorial achievement fires only when a tutorial controller exists.
        if (GameTuturialController.Instance != null && AchievementController.Instance != null)
        {
            AchievementController.Instance.OnTutorialComplete();
        }
        

        _isCompleteLevelCalled = true;
        EnemySpawner.Instance.Pause = true;
        // Started by name with a 3-second wait, so RestartLevel can stop it with
        // StopCoroutine(string).
        StartCoroutine("EndLevelCoroutine", 3f);
        AchievementController.Instance.OnLevelComplete();
        
        InGameData.Analytics.LogEvent("Game state", "Won level", CurrentLevel.name, 0);
    }

    /// <summary>
    /// Корутин завершения уровня
    /// </summary>
    /// <param name="waitTime">Время задержки</param>
    private IEnumerator EndLevelCoroutine(float waitTime)
    {
        // In the first phase, 1.5 is counted down in TimeWarpContoller's CharacterDeltaTime, and
        // the countdown halts while the game is paused.
        var animationDelay = 1.5f;
        while (animationDelay > 0)
        {
            if (!GamePause)
            {
                animationDelay -= TimeWarpContoller.Instance.CharacterDeltaTime;
            }
            yield return null;
        }

        Character.CurrentState = Unit.UnitState.Warming;
        // Random.Range(int, int) excludes its maximum, so the index covers each WarmingType value;
        // with 3 values, for example, it picks 0, 1 or 2.
        Character.SetAnimation(Unit.MainAnimationState.Warming,
                               Random.Range(0, System.Enum.GetValues(typeof(Unit.WarmingType)).Length), true);

        // A bow is dropped, and any other weapon is moved to the character's back.
        if (Character.CurrentWeapon != null && Character.CurrentWeapon.Profile is BowProfile)
        {
            Character.DropWeapon(null, true);
        }
        else
        {
            Character.MoveCurrentWeaponToBack();
        }

        // Locks the animation so the warming pose stays in place until the level ends.
        Character.LockAnimationChange = true;

        LockInput = true;

        // The second phase counts waitTime down in unscaled seconds, so Time.timeScale does not
        // affect it, but it still halts while paused.
        while (waitTime > 0)
        {
            if (!GamePause)
            {
                waitTime -= Time.unscaledDeltaTime;
            }
            yield return null;
        }
        // Cleared before EndLevel, so a later CompleteLevel can start a new sequence.
        _isCompleteLevelCalled = false;
        EndLevel();
    }

    /// <summary>
    /// Обработка интерактива "киллед" для классических геймплей модов
    /// </summary>
    /// <param name="interactiveObject">Object is killed</param>
    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        // Kills reported after the character has died, or while there is no character, are
        // ignored.
        if (Character == null || Character.IsDead)
        {
            return;
        }

        // With a game mode, the mode decides whether a kill counts.
        if (CurrentGameMode != null)
        {
            if (!CurrentGameMode.CheckKillForCounter(interactiveObject))
            {
                return;
            }
        }
        else
        {
            // Without a mode, an enemy counts unless IsProjectileThrown is set, a Projectile
            // counts, and anything else is ignored. For example, a thrown enemy that is not a
            // Projectile returns here.
            var enemy = interactiveObject as Enemy;
            var projectile = interactiveObject as Projectile;

            if ((enemy == null) || enemy.IsProjectileThrown)
            {
                if (projectile == null)
                {
                    return;
                }
            }
        }

        // The set ignores a second report of the same object, while KilledCount still goes up.
        _killedHashSet.Add(interactiveObject);
        this.KilledCount++;

        UpdateEnemyCounter();
    }

    /// <summary>
    /// Set enemy counter in combat gui
    /// </summary>
    public void UpdateEnemyCounter()
    {
        // Shows how many enemies remain; for example, with 20 in EnemiesFullCount and 5 distinct
        // kills, the counter shows 15.
        CombatSceneGuiMap.Instance.SetCounter(EnemySpawner.Instance.EnemiesFullCount - _killedHashSet.Count);
    }

    /// <summary>
    /// Required by IInteractiveObjectListener, and this handler and the two below take no action.
    /// </summary>
    public void OnInteractiveObjectDestoyed(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
    }

    private void OnDestroy()
    {
        InteractiveObjectListener.Clear();
        FXBloodSpawner.ClearAll();
        // Instance is cleared only when it refers to this object, so destroying a duplicate leaves
        // the active Global in place.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Загрузка сцены Map
    /// </summary>
    public void LoadMainMenu()
    {
        LiveController.OnCombatEnded();

        AdController.HideBanner();


        // Unpausing first restores music volume and the pause state of every object before the
        // scene changes.
        SetPause(false);
        if (CurrentGameMode != null)
        {
            CurrentGameMode.Erase();
            CurrentGameMode = null;
        }

        AchievementController.Instance.OnBreakLevel();

        // Leaving with the tutorial unfinished writes a Tutorial progress entry, when progress has
        // been loaded, and then marks the tutorial complete.
        if (!GameTuturialController.IsTutorialComplete)
        {

            if (InGameData.Instance.ProgressLoaded)
            {
                InGameData.Instance.Progress.CurrentPlayerProgress.SetProgress("Tutorial", 0, 0, false);
                InGameData.Instance.SaveProgress();
            }
            
            GameTuturialController.IsTutorialComplete = true;
        }

        // Same label rule as RestartLevel: game over takes precedence over level complete, and
        // otherwise the exit came from pause.
        string eventLabel = "Pause -> Map";
        if (IsGameOver)
        {
            eventLabel = "Lost -> Map";
        }
        else if (IsLevelComplete)
        {
            eventLabel = "Won -> Map";
        }

        InGameData.Analytics.LogEvent("Game state", eventLabel, CurrentLevel.name, 0);
        // Loads the scene named Map, which destroys this scene's objects and so runs OnDestroy.
        Application.LoadLevel("Map");
    }

    private void OnApplicationQuit()
    {
        // Localization and analytics are shut down only when the application quits, not when the
        // scene changes.
        InGameData.DestroyLocalization();
        InGameData.StopAnalytics();
    }
}
