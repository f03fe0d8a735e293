/*
 * Runs the main menu scene. On start it loads skill profiles and sets up the map camera, and when
 * exactly one level has opened since the last level load it animates the map and may open the
 * skill selector. Every screen is a DialogData entry on the Dialogs stack: ShowDialog hides or
 * destroys entries below according to their flags, and HideDialog removes an entry, runs its hide
 * action and reactivates or recreates the entry beneath. The top entry sets MenuState, which
 * Update reads each frame. Level loading holds scene activation until the load reaches 0.9 and the
 * player taps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MainMenuController : MonoBehaviour
{
    public MainMenuCameraControllerProfile CameraProfile;

    /// <summary>
    /// Non-null only after LoadLevel has started. Update polls it every frame to drive the
    /// preloader and to release activation on a tap.
    /// </summary>
    private AsyncOperation _levelLoader;
    private MainMenuCameraController _camera;
    private Map _gameMap;
    /// <summary>
    /// Filled by SelectLevel from saved progress. The star count becomes the LevelProgress of the
    /// start-level dialog.
    /// </summary>
    private int _currentLevelMaxScore, _currentLevelStars;
    /// <summary>
    /// Keyed by each SkillProfile asset name under DesignData/Skills. Dictionary.Add throws if two
    /// profiles share a name.
    /// </summary>
    private readonly Dictionary<string, SkillProfile> _skillMap = new Dictionary<string, SkillProfile>();
    /// <summary>
    /// The top entry is the visible screen. An empty stack reads as MainMenu through MenuState.
    /// </summary>
    public Stack<DialogData> Dialogs = new Stack<DialogData>();

    public GameObject PreloaderPrefab;
    public GameObject StartLevelDialogPrefab;
    public GameObject SkillSelectorPrefab;
    public GameObject StartScreenPrefab;
    public GameObject GateShopPrefab;
    public GameObject MapGuiPrefab;
    public GameObject QuitDialogPrefab;
    public GameObject GiftsDialogPrefab;
    public GameObject HealthDialogPrefab;
    public GameObject GiftsRecievedPopupPrefab;
    public GameObject RateDialogPrefab;
    public GameObject DonateDialogPrefab;
    public GameObject RecievedPopupPrefab;

    public GameObject TutorialNotePrefab;

    /// <summary>
    /// Static, so it survives scene reloads. ShowPreloader stores the highest opened level index
    /// here before the combat scene loads, and Start compares against it plus one. With no saved
    /// progress it stores -1, so opening index 0 then matches.
    /// </summary>
    static int _prevLastOpenedLevelIndex = -100;


    MainMenuPreloaderController _preloaderController;
    bool _showPostTutorialNote;
    /// <summary>
    /// Set once the loader reaches 0.9. After that, a mouse press in Update allows the scene to
    /// activate.
    /// </summary>
    bool _awaitForTap;

    public static MainMenuController Instance;

    LevelInfo _levelInfo;

    /// <summary>
    /// For example, with a map GUI under a skill selector, Peek returns the selector entry, so the
    /// state is Skills.
    /// </summary>
    public MainMenuState MenuState { get { return Dialogs.Any() ? Dialogs.Peek().State : MainMenuState.MainMenu; } }
    public InternalPlayerProfile InternalPlayer { get; private set; }
    public Dictionary<string, SkillProfile> SkillMap { get { return _skillMap; } }

    /// <summary>
    /// Static, so only the first Start in an application run shows the start screen. Later returns
    /// to this scene go straight to the map GUI unless the skill selector was already opened.
    /// </summary>
    static bool _firstRun = true;

    UIRoot _uiroot2d, _uiroot3d;

    /// <summary>
    /// Picks the first root whose child camera is orthographic and caches it. If none is found the
    /// field stays null and the search repeats on the next access.
    /// </summary>
    public UIRoot UIRoot2D
    {
        get
        {
            if (_uiroot2d == null)
                _uiroot2d = UIRoot.list.FirstOrDefault(r => r.GetComponentInChildren<Camera>().orthographic);

            return _uiroot2d;
        }
    }

    public UIRoot UIRoot3D
    {
        get
        {
            if (_uiroot3d == null)
                _uiroot3d = UIRoot.list.FirstOrDefault(r => !r.GetComponentInChildren<Camera>().orthographic);

            return _uiroot3d;
        }
    }

    /// <summary>
    /// The progress block runs only if progress was already loaded when Start ran. Otherwise the
    /// loop further down waits for it, and only Refresh and music follow.
    /// </summary>
    IEnumerator Start()
    {
        InitSkillDictionary();
        _camera = FindObjectOfType<MainMenuCameraController>();
        CameraProfile = Resources.Load<MainMenuCameraControllerProfile>("DesignData/GUI/MainMenuCameraControllerProfile");

        if (_camera != null)
            _camera.Init(CameraProfile);

        _gameMap = FindObjectOfType<Map>();

        var inGameData = InGameData.Instance;
        bool skillSelecorShown = false;

        if (inGameData.ProgressLoaded)
        {
            var playerProgerss = InGameData.Instance.Progress.CurrentPlayerProgress.Progress;
            var globalProgress = InGameData.Instance.Progress;

            if (playerProgerss.Count != 0)
            {
                // Highest level index among saved entries. For example, progress for levels at
                // indices 0 to 3 gives 3.
                int currOpenedLevelIndex = playerProgerss.Values.Max(lpd => globalProgress.GetLevelIdxByName(lpd.LevelName));
                LevelSelector prevSelector = LevelSelector.AllLevelSelectors.FirstOrDefault(ls => ls.LevelInfo.LevelIndex == currOpenedLevelIndex);

                // Matches only when the maximum grew by exactly one since the preloader recorded
                // it, for example from 3 to 4. A repeat visit or a jump of two skips the whole
                // block.
                if (currOpenedLevelIndex == _prevLastOpenedLevelIndex + 1)
                {
                    if (currOpenedLevelIndex == 0)  // first level was open. show tutorial notes about game map
                    {
                        _showPostTutorialNote = true;
                    }

                    if (prevSelector != null)
                        prevSelector.ChangeDotsSequentally();
                    else
                        Debug.LogError("MainMenuController.Start(): prevSelector == null");

                    // show skill selector dialog
                    if (prevSelector != null && !string.IsNullOrEmpty(prevSelector.LevelInfo.OpenedSkill))
                    {
                        ShowMapGui();
                        // The map GUI is pushed first so it sits beneath the selector. Its
                        // disableIfNewDialogShown flag makes the push of the selector hide it.
                        var skillSelectorObj = ShowSkillSelector();
                        var skillSelector = skillSelectorObj.GetComponent<SkillSelectorDialogController>();

                        // At new index 5 the selector runs its tutorial. Any other index
                        // highlights the skill, and also the extra slots when the previous index
                        // was 20.
                        if (currOpenedLevelIndex == 5)
                        {
                            skillSelector.StartTutorial(prevSelector.LevelInfo.OpenedSkill);
                        }
                        else
                        {
                            if (_prevLastOpenedLevelIndex == 20)
                            {
                                skillSelector.HighlightAditionalSkillSlots();
                            }

                            skillSelector.HighlightNewSkill(prevSelector.LevelInfo.OpenedSkill);
                        }

                        skillSelecorShown = true;
                    }
                }
            }
        }


        // The start screen is pushed on the first run even if the skill selector was just shown.
        // The flag below only stops a second map GUI on later runs.
        if (_firstRun)
        {
            _firstRun = false;
            ShowStartScreen();
        }
        else if (!skillSelecorShown)
        {
            ShowMapGui();
        }
        SoundController.Instance.MusicPaused = false;

        // Refresh needs loaded progress, so it waits here one frame at a time.
        while (!inGameData.ProgressLoaded)
            yield return null;

        Refresh();
        SoundController.Instance.SetMusic(SoundControllerProfile.MusicSounds.Epic);

    }

    public void Refresh()
    {
        UpdateInternalPlayerProfile();

        foreach (var ls in FindObjectsOfType<LevelSelector>())
            ls.UpdateProgress();

        // Gates are refreshed in ascending index of their level selectors.
        foreach (var gate in FindObjectsOfType<Gate>().OrderBy(g => g.LevelSelector.LevelInfo.LevelIndex))
            gate.Refresh();
    }

    public void OnGiftsReceived()
    {
        // No gift popup while the start screen is anywhere in the stack, nor when no new gifts
        // exist.
        if (Dialogs.Any(d => d.Prefab == StartScreenPrefab)) return;

        if (!GiftController.Instance.HasNewGifts)   return;

        ShowGiftsRecievedPopup();
    }

    void Awake()
    {
        // Awake runs before Start, so Instance and InGameData exist before Start and other scripts
        // read them.
        Instance = this;

        if (InGameData.Instance == null)
        {
            var go = new GameObject("InGameData");
            go.AddComponent<InGameData>();
        }
    }

    void Update()
    {
        if (_camera != null)
            _camera.EnableNavigation = (MenuState == MainMenuState.CampaignMap);

        if (_levelLoader != null)
        {
            // Unity stops async load progress at 0.9 while allowSceneActivation is false, so 0.9
            // marks a loaded scene waiting to activate.
            if (!_awaitForTap && _levelLoader.progress >= 0.9f)
            {
                _awaitForTap = true;
                SetPreloaderWaitForTap();
            }

            SetPreloaderPercent(_levelLoader.progress);
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape on a lone start screen asks to quit. Otherwise it closes the top dialog, but
            // only if that dialog allows back-button closing.
            if (Dialogs.Count == 1 && Dialogs.Peek().Prefab == StartScreenPrefab)
                ShowQuitDialog();
            else
                HideDialog(true);
        }

        if (_awaitForTap && _levelLoader != null && (Input.GetMouseButtonDown(0)))
        {
            _levelLoader.allowSceneActivation = true;
            InGameData.Analytics.LogEvent("GUI interaction", "Button click", "Level loader -> Click");
        }
    }

    IEnumerator LoadLevel()
    {
        // Waits one frame after the preloader is created before starting the async load.
        yield return null;

        _levelLoader = Application.LoadLevelAsync("CombatScene");
        // Holding activation lets Update show the tap-to-continue state before the combat scene
        // replaces this one.
        _levelLoader.allowSceneActivation = false;
        SetPreloaderPercent(0f);

        SoundController.Instance.QuietMusic = true;
        yield return _levelLoader;
    }

    void ShowQuitDialog()
    {
        var dialog = ShowDialog(QuitDialogPrefab, MainMenuState.QuitDialog, true);
        var pc = dialog.GetComponent<PopupController>();

        pc.Init("quit_question", PopupController.PopupType.None, true);
        pc.YesClick += () =>
                           {
                               Application.Quit();
                           };
    }

    GameObject ShowMapGui()
    {
        if (_showPostTutorialNote)
        {
            StartCoroutine(PostTutorialNoteCoroutine());
            _showPostTutorialNote = false;
        }

        // The map GUI is destroyed rather than hidden when a dialog is pushed over it. When that
        // dialog closes, HideDialog finds the destroyed entry, pops it and calls the creation
        // function to push a fresh map GUI. Hiding the map GUI itself returns to the start screen.
        var map_gui = ShowDialog(MapGuiPrefab, MainMenuState.CampaignMap, true, false, true, () => { ShowStartScreen(); }, true, () => { ShowMapGui(); });
        CheckForRateDialog();

        return map_gui;
    }

    IEnumerator PostTutorialNoteCoroutine()
    {
        // The first note lives 2 seconds. The second appears after that wait and lives 2.3
        // seconds.
        Destroy(ShowTutorialNote("teach_this_is_map_1"), 2f);
        yield return new WaitForSeconds(2f);
        Destroy(ShowTutorialNote("teach_this_is_map_2"), 2.3f);
    }

    /// <summary>
    /// An available plain level (no Gate) becomes current and may get its start dialog. A gate
    /// reacts only when it is the first closed one and its selector is available. A coming-soon
    /// gate opens the donate dialog; any other such gate opens the gate shop with its level set as
    /// current.
    /// </summary>
    public void SelectLevel(LevelSelector levelSelector, bool showLevelDialog = true)
    {
        var gate = levelSelector.GetComponent<Gate>();

        if (gate == null && levelSelector.IsAvaliable)
        {
            InGameData.Instance.CurrentLevelName = levelSelector.LevelName;
            InGameData.Instance.GetCurrentLevelProgress(out _currentLevelMaxScore, out _currentLevelStars);

            if (showLevelDialog && Dialogs.All(dd => dd.Prefab != RateDialogPrefab))  // не показывать диалог выбора уровня при показе попапа оценки игры
                ShowStartLevelDialog(levelSelector.LevelInfo);
        }
        else if (gate != null && !gate.IsOpened && gate.IsFirstClosedGate && levelSelector.IsAvaliable)
        {
            if (!gate.IsComingSoon)
            {
                InGameData.Instance.CurrentLevelName = levelSelector.LevelName;
                ShowGateShop();
            }
            else
            {
                ShowDonateDialog();
            }
        }
    }

    public void UpdateInternalPlayerProfile()
    {
        InternalPlayer = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer as InternalPlayerProfile;
    }

    #region debug

    /// <summary>
    /// Levels without a saved entry get zero score and stars, and existing entries are kept. Every
    /// gate opens except coming-soon ones, whose level progress is reset. Progress is saved once at
    /// the end.
    /// </summary>
    public void OpenAllLevels()
    {
        var levelNames = _gameMap.GetAllMapLevelNames();

        int levelStars, levelScore;
        foreach (var levelName in levelNames)
        {
            if (InGameData.Instance.GetCurrentPlayerProgress(levelName, out levelScore, out levelStars)) { }
            else
            {
                InGameData.Instance.SetCurrentPlayerProgress(levelName, 0, 0);
            }
        }

        foreach (var level in FindObjectsOfType<LevelSelector>())
            level.UpdateProgress();

        foreach (var gate in FindObjectsOfType<Gate>())
            if (!gate.IsComingSoon)
                gate.Open();
            else
            {
                InGameData.Instance.ResetCurrentPlayerProgress(gate.LevelSelector.LevelName);
            }

        InGameData.Instance.SaveProgress();
    }

    public void OpenEpisode()
    { 
        // The walk starts at the selector with no predecessor. LINQ First throws if no such
        // selector exists.
        var curr = FindObjectsOfType<LevelSelector>().First(ls => ls.PrevSelector == null);

        int levelScore, levelStars;
        // Follows NextLevel links, giving each level a zero entry if it has none. It stops at the
        // first gate that is closed or coming soon, or at the chain's end.
        while (curr != null)
        {
            var gate = curr.GetComponent<Gate>();
            if (gate != null && (!gate.IsOpened || gate.IsComingSoon))  break;


            if (!InGameData.Instance.GetCurrentPlayerProgress(curr.LevelName, out levelScore, out levelStars))
            {
                InGameData.Instance.SetCurrentPlayerProgress(curr.LevelName, 0, 0);
            }

            if (gate != null && !gate.IsComingSoon)
                gate.Open();
            curr.UpdateProgress();

            curr = curr.NextLevel;
        }

        InGameData.Instance.SaveProgress();
    }

    public void OpenNextLevel()
    {
        // Starts at the last opened level and walks forward. The first level with no saved entry
        // gets zero progress and the dot animation, then the walk stops. A coming-soon gate also
        // stops it.
        var curr = FindObjectsOfType<LevelSelector>().FirstOrDefault(ls => ls.IsLastOpenedLevel);

        int levelScore, levelStars;
        while (curr != null)
        {
            var gate = curr.GetComponent<Gate>();
            if (gate != null && (gate.IsComingSoon)) break;


            if (!InGameData.Instance.GetCurrentPlayerProgress(curr.LevelName, out levelScore, out levelStars))
            {
                curr.ChangeDotsSequentally();
                InGameData.Instance.SetCurrentPlayerProgress(curr.LevelName, 0, 0);
                break;
            }

            if (gate != null && !gate.IsComingSoon)
                gate.Open();
            curr.UpdateProgress();

            curr = curr.NextLevel;
        }

        InGameData.Instance.SaveProgress();
    }
    public void ResetRatePopup()
    {
        // "0" parses back as file time zero, which lies far in the past. The one-day wait in
        // CheckForRateDialog is therefore already over.
        PlayerPrefs.SetString("LastRateDialogTime", "0");
        PlayerPrefs.SetInt("RateState", 0);
    }

    public void ResetProgress()
    {
        // Clears progress, then redraws every selector and closes every gate before saving.
        InGameData.Instance.ClearCurrentPlayerProgress();

        foreach (var level in FindObjectsOfType<LevelSelector>())
            level.UpdateProgress();

        foreach (var gate in FindObjectsOfType<Gate>())
            gate.Close();

        InGameData.Instance.SaveProgress();
    }

    public void OpenAllSkills()
    {
        // Any open skill selector is closed before skills are unlocked.
        HideDialog(false, SkillSelectorPrefab);

        foreach (var s in SkillMap)
            InGameData.Instance.UnlockSkill(s.Key);
        InGameData.Instance.SaveProgress();
    }

    public void ResetSkills()
    {
        HideDialog(false, SkillSelectorPrefab);
        InGameData.Instance.ResetCurrentPlayerSkills();

        InGameData.Instance.SaveProgress();
    }
    #endregion


    public void StartLevelLoading()
    {
        // ShowPreloader must run first: it records _prevLastOpenedLevelIndex from current
        // progress, which Start compares against after the combat scene returns here.
        ShowPreloader();
        StartCoroutine(LoadLevel());
    }

    void ShowPreloader()
    {
        // Only one preloader exists at a time; an older one is destroyed.
        if (_preloaderController != null)
        {
            NGUITools.Destroy(_preloaderController.gameObject);
            _preloaderController = null;
        }

        if (PreloaderPrefab == null)
            return;

        // Uses the first UIRoot found, not UIRoot2D.
        var root = FindObjectOfType<UIRoot>();

        if (root == null)
            return;

        var loader = NGUITools.AddChild(root.gameObject, PreloaderPrefab);

        if ( loader == null)
            return;
        var curPlayer = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;

        if (curPlayer != null)
        {
            var prog = InGameData.Instance.Progress;
            // For example, saved progress for indices 0 to 4 stores 4, and empty progress stores
            // -1.
            _prevLastOpenedLevelIndex = prog.CurrentPlayerProgress.Progress.Count == 0 ? -1 : prog.CurrentPlayerProgress.Progress.Values.Max(lpd => prog.GetLevelIdxByName(lpd.LevelName));
        }

        _preloaderController = loader.GetComponent<MainMenuPreloaderController>();
    }

    void SetPreloaderPercent(float value)
    {
        if (_preloaderController == null)
            return;

        _preloaderController.Percent = value;
    }

    void SetPreloaderWaitForTap()
    {
        if (_preloaderController == null)
            return;

        _preloaderController.SetReady();
    }

    void InitSkillDictionary()
    {
        // Clearing first keeps the map consistent if this method runs again on the same instance.
        _skillMap.Clear();

        var skillProfiles = Resources.LoadAll<SkillProfile>("DesignData/Skills");
        foreach (var profile in skillProfiles)
        {
            _skillMap.Add(profile.name, profile);
        }
    }

    public void ShowStartLevelDialog(LevelInfo levelInfo)
    {
        if (levelInfo == null)
        {
            Debug.LogError("levelInfo == null");
            return;
        }

        // Tutorial levels skip the objectives dialog. A confirmation popup sets the current level
        // and starts loading directly.
        if (levelInfo.IsTutorial)
        {
            InGameData.Instance.ShowPopupDialog("start_tutorial", () =>
                                                                      {
                                                                          InGameData.Instance.CurrentLevelName = levelInfo.name;
                                                                          StartLevelLoading();
                                                                      }, null, PopupController.PopupType.Info);
        }
        else
        {
            var dialog = ShowDialog(StartLevelDialogPrefab, MainMenuState.LevelObjectives, true, false, true);
            var lic = dialog.GetComponent<LevelInfoController>();

            lic.Scenario = levelInfo;
            lic.LevelProgress = _currentLevelStars;

            // Remembered so that closing a skill selector opened from this dialog can rebuild it.
            _levelInfo = levelInfo;
        }
    }

    public GameObject ShowSkillSelector()
    {
        // _levelInfo survives only when the selector is opened from the objectives dialog. The
        // hide action then removes the old objectives entry and pushes a new one, so that dialog
        // is rebuilt.
        if (MenuState != MainMenuState.LevelObjectives)
            _levelInfo = null;

        var ss = ShowDialog(SkillSelectorPrefab, MainMenuState.Skills, true, false, true,
                             () =>
                                 {
                                     if (_levelInfo != null)
                                     {
                                         HideDialog(false, StartLevelDialogPrefab);
                                         ShowStartLevelDialog(_levelInfo);
                                     }
                                 });
        return ss;
    }

    public void ShowStartScreen()
    {
        // The start screen ignores the back button, and closing it always leads to the map GUI.
        ShowDialog(StartScreenPrefab, MainMenuState.MainMenu, false, false, false, () => { ShowMapGui(); });
    }

    public void ShowGateShop()
    {
        ShowDialog(GateShopPrefab, MainMenuState.GateShop, true,false,true);
    }

	public void ShowGifts(){
        ShowDialog(GiftsDialogPrefab, MainMenuState.GiftSendDialog, true);
    }

	public void ShowHealth(){
	    ShowDialog(HealthDialogPrefab, MainMenuState.HealthShop, true,false,true);
	}

	public void ShowGiftsRecievedPopup(){
	    ShowDialog(GiftsRecievedPopupPrefab, MainMenuState.GiftRecievedPopup, true);
	}

    public void ShowRecievedPopup(string iconSprite, int count)
    {
        // doNotHidePrevDialog keeps the dialogs beneath visible. On hide, it also skips
        // reactivating the dialog beneath.
        var go = ShowDialog(RecievedPopupPrefab, MainMenuState.GiftRecievedPopup, false, false, false, null, false, null, true);
        var popup = go.GetComponent<ItemRecievedDialog>();
        popup.Init(iconSprite, count);
    }

    public void ShowDonateDialog()
    {
        ShowDialog(DonateDialogPrefab, MainMenuState.DonateDialog, true);
    }

    public void ShowRateDialog()
    {
        ShowDialog(RateDialogPrefab, MainMenuState.Popup, true);
    }

    public GameObject ShowTutorialNote(string message)
    {
        var note = NGUITools.AddChild(UIRoot2D.gameObject, TutorialNotePrefab);
        // AddChild leaves the note at the parent's origin, so the prefab's local position is
        // copied back.
        note.transform.localPosition = TutorialNotePrefab.transform.localPosition;
        note.GetComponent<TutorialGuiNote>().Note.text = Localization.Get(message);

        return note;
    }

    /// <param name="backButtonClose">Close window when back button is pressed</param>
    /// <param name="allowSameDialogs">Allows two same dialogs to be opened</param>
    /// <param name="disableIfNewDialogShown">When true the new dialog will be pushed into stack an old will be hide.
    /// Old dialog will appear when close the new one.</param>
    /// <param name="hideAction">if hide dialog is opened, this action will be fired</param>  
    /// <param name="destroyOnHide">should we destroy dialog or only hide</param> 
    /// <param name="creationFunc">recreates the dialog when it was destroyed and the dialog above it is closed</param>  
    /// <param name="doNotHidePrevDialog">set to true for not hiding the prev dialog while showing current one</param>  
    public GameObject ShowDialog(GameObject prefab, MainMenuState state, bool backButtonClose, bool allowSameDialogs = false, bool disableIfNewDialogShown = false, System.Action hideAction = null, bool destroyOnHide = false, System.Action creationFunc = null, bool doNotHidePrevDialog = false)
    {
        if (prefab == null)
        {
            Debug.LogError("MainMenuController.ShowDialog(): prefab == null");
            return null;
        }

        // Without allowSameDialogs, a second request returns the existing instance, wherever it is
        // in the stack, and leaves the stack unchanged.
        if (!allowSameDialogs && Dialogs.Any(d => d.Prefab == prefab))
        {
            return Dialogs.First(d => d.Prefab == prefab).Dialog;
        }

        // Every flagged entry in the stack is hidden or destroyed, not just the top one.
        foreach (var dialog in Dialogs)
        {
            if (dialog.HideWhenNewDialogShown && !doNotHidePrevDialog)
            {
                if (dialog.DestroyOnHide)
                {
                    Destroy(dialog.Dialog);
                }
                else
                {
                    NGUITools.SetActive(dialog.Dialog, false);
                }
            }
        }

        var tmpDialog = NGUITools.AddChild(UIRoot2D.gameObject, prefab);
        Dialogs.Push(new DialogData { Dialog = tmpDialog, BackToClose = backButtonClose, State = state, Prefab = prefab, HideAction = hideAction, HideWhenNewDialogShown = disableIfNewDialogShown, DestroyOnHide = destroyOnHide, CreationFunc = creationFunc, DoNotHidePrevDialog = doNotHidePrevDialog });
        return tmpDialog;
    }

    public void HideDialog(bool backButtonUsed = false, GameObject hidingPrefab = null)
    {
        // With a prefab, the matching entry is taken from anywhere in the stack. Without one, or
        // with no match, the top entry is popped below.
        var dialog = hidingPrefab == null ? null : Dialogs.FirstOrDefault(d => d.Prefab == hidingPrefab);
        // The banner is hidden on every call, even when the call then returns early.
        AdController.HideBanner();

        // A back-button press cannot close an entry marked as not closable by back.
        if (dialog != null && !dialog.BackToClose && backButtonUsed)    return;

        // The Stack enumerates from the top, and its constructor pushes in order, so Reverse keeps
        // the order. For example, top A, B, C with B removed yields A, C; reversed to C, A and
        // pushed, A is on top again.
        if (dialog != null)
            Dialogs = new Stack<DialogData>(Dialogs.Where(d => d != dialog).Reverse());

        while (dialog == null)
        {
            // Stops without change when the stack is empty or when back was pressed on a dialog
            // that refuses it.
            if (!Dialogs.Any() || !Dialogs.Peek().BackToClose && backButtonUsed)
                return;

            dialog = Dialogs.Pop();
        }

        if (dialog.HideAction != null)
            dialog.HideAction();

        

        // Reveals the new top entry. An entry whose object was destroyed is popped and rebuilt by
        // its creation function, which pushes a fresh entry.
        if (!dialog.DoNotHidePrevDialog && Dialogs.Any())
        {
            var curDialog = Dialogs.Peek();

            if (curDialog.Dialog == null)
            {
                Dialogs.Pop();
                curDialog.CreationFunc();
            }
            else
                NGUITools.SetActive(curDialog.Dialog, true);
        }

        // The removed dialog's object is destroyed, whatever its DestroyOnHide flag.
        Destroy(dialog.Dialog);
    }
    public void RateGame()
    {
        Application.OpenURL("market://details?id=YOUR_APP_ID");
        // RateState 1 blocks every later automatic rate prompt, as RateNever does.
        PlayerPrefs.SetInt("RateState", 1);
    }

    public void RateNever()
    {
        PlayerPrefs.SetInt("RateState", 1);
    }

    public void RateLater()
    {
        // Stored as a file time string, which CheckForRateDialog parses back with FromFileTimeUtc.
        PlayerPrefs.SetString("LastRateDialogTime", UnbiasedTime.UtcNow.ToFileTimeUtc().ToString());
    }

    void CheckForRateDialog()
    {
        // Runs only once per completed level, since the flag is consumed here.
        if (InGameData.Instance != null)
        {
            if (!InGameData.Instance.IsLastLevelHasBeenComplete)    return;
            InGameData.Instance.IsLastLevelHasBeenComplete = false;
        }

        var rawLastRate = PlayerPrefs.GetString("LastRateDialogTime", string.Empty);
        // With no saved time, DateTime's default value is used, so the one-day check passes.
        var lastRate = string.IsNullOrEmpty(rawLastRate) ? new System.DateTime() : System.DateTime.FromFileTimeUtc(long.Parse(rawLastRate));

        string switchTowerLevelName = InGameData.Instance.Progress.GetLevelNameByIdx(6);
        int levelScore, levelStars;

        // Shown only if the game is not rated or refused, the level at index 6 has saved progress,
        // and more than a day has passed since the last "later". Invoke by name delays the prompt
        // by 0.25 seconds.
        if (PlayerPrefs.GetInt("RateState", 0) != 1 && InGameData.Instance.GetCurrentPlayerProgress(switchTowerLevelName, out levelScore, out levelStars) && lastRate + new System.TimeSpan(1, 0, 0, 0) < UnbiasedTime.UtcNow)
            Invoke("ShowRateDialog", 0.25f);
    }

    /// <summary>
    /// One stack entry. Dialog may already be destroyed while the entry remains; HideDialog then
    /// uses CreationFunc to rebuild it.
    /// </summary>
    public class DialogData
    {
        public GameObject Dialog;
        public bool BackToClose;
        public MainMenuState State;
        public System.Action HideAction;
        public GameObject Prefab;
        public bool HideWhenNewDialogShown;
        public bool DestroyOnHide;
        public System.Action CreationFunc;
        public bool DoNotHidePrevDialog;
    }

    public enum MainMenuState
    {
        MainMenu = 0,
        CampaignMap = 1,
        HighScore = 2,
        Skills = 3,
        RenamePlayer = 4,
        LevelObjectives = 5,
        Loading = 6,
        GateShop = 7,
        QuitDialog = 8,
        GiftSendDialog = 9,
        HealthShop = 10,
        GiftRecievedPopup = 11,
        Popup = 12,
        DonateDialog = 13,
    }
}

public class MainMenuInputController : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
