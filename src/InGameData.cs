/*
 * Game-wide singleton kept alive across scene loads. Awake starts time, notification, analytics,
 * billing, ad, sound, localization and achievement services and loads saved progress; only when
 * that load completes, a frame later, are the live, gift and social network controllers started
 * and ProgressLoaded set. Progress, stars, skills and leaderboards go through one shared
 * GameProgress keyed by the current social player's id, while static helpers handle fonts, error
 * reporting, tablet detection and screen height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using UnityEngine;
using Debug = UnityEngine.Debug;

[RequireComponent(typeof(GameSettings))]
public class InGameData : MonoBehaviour
{
	public static GoogleAnalyticsV3 Analytics = null;

	public string CurrentLevelName;
	public bool ShowMapByDefault;
	public bool OpenNextLevelDialog;

	/// <summary>
	/// Single progress store for all players; readonly, so every read and write below goes to this
	/// object.
	/// </summary>
	private readonly GameProgress _gameProgress = new GameProgress();

	/// <summary>
	/// Set in the load callback, after the live, gift and social network controllers have been
	/// started.
	/// </summary>
	public bool ProgressLoaded { get; private set; }

	public GameProgress Progress
	{
		get { return _gameProgress; }
	}

    /// <summary>
    /// Points at the most recently awakened instance; OnDestroy clears it only if it still points
    /// at this one.
    /// </summary>
    public static InGameData Instance { get; private set; }

	public static bool IsTabled { get; private set; }
	public bool IsLastLevelHasBeenComplete { get; set; }

	private void Awake()
	{
		Instance = this;

		UnbiasedTime.Init();
		Application.targetFrameRate = 33;

		// Keeps the whole root hierarchy alive across scene loads, not only this object.
		DontDestroyOnLoad(transform.root.gameObject);

		LocalNotificationController notifictaionController = gameObject.AddComponent<LocalNotificationController>();
		notifictaionController.CancelAllNotifications();
		notifictaionController.RewindComebackNotifications();

		CreateAnalyticsIfNotExists();
        
		BillingController.Init(gameObject, null);

		AdController.Init(gameObject);
		if (_popupDialogPrefab == null)
			_popupDialogPrefab = Resources.Load<GameObject>("GUI/Dialogs/Popup");

		_gameProgress.InitLevelIdxNameMatching();
		// Asynchronous: the lambda runs through LoadProgressCallback at least one frame later,
		// after the rest of Awake, so nothing may assume progress or the social controllers exist
		// right after Awake.
		LoadProgress(() =>
		{
			LiveController.Init(gameObject);
			GiftController.Init(gameObject);
			// The social network starts only after progress exists, because its callback refreshes
			// the main menu from that progress; the player's gifts follow, once the server knows it.
			SocialNetworkManager.Instance.Init(delegate(SocilaNetworkCallbackParams cbParam)
			{
				MainMenuController.Instance.Refresh();
				GiftController.Instance.InitGiftsData(res => MainMenuController.Instance.OnGiftsReceived());
			});
			// Set once SocialNetworkManager.Init returns, without waiting for its callback.
			ProgressLoaded = true;
		});
		
		SoundController.Init();

		InitLocalization();

		AchievementController.Init();

		Shader.WarmupAllShaders();
	}

	private const int MIN_HEIGHT = 600;

	// Inches
	private const float MIN_TABLET_SIZE = 6;

	/// <summary>
	/// Loaded once by InitLocalization and shared by the static font helpers; ReloadFont needs it
	/// loaded first.
	/// </summary>
	private static FontProfile _fontProfile;

	private static bool _localizationInitialized;

	private GameObject _popupDialogPrefab;

	public static void InitLocalization()
	{
		if (_localizationInitialized)
			return;
		_localizationInitialized = true;

		if (_fontProfile == null)
		{
			_fontProfile = Resources.Load<FontProfile>("DesignData/GUI/FontProfile");
		}

		Localization.language = Application.systemLanguage.ToString();
		ReloadFont();
	}

	/// <summary>
	/// Redirects the reference font by the current language's upper-cased "alphabet_type" string;
	/// values other than CYRILLIC and LATIN leave it unchanged.
	/// </summary>
	public static void ReloadFont()
	{
		var alphabet = Localization.Get("alphabet_type").ToUpper();
		if (alphabet == "CYRILLIC")
			_fontProfile.ReferenceFont.replacement = _fontProfile.CyrillicFont;
		else if (alphabet == "LATIN")
			_fontProfile.ReferenceFont.replacement = _fontProfile.LatinFont;
	}

	public static void DestroyLocalization()
	{
		if (_fontProfile != null)
			_fontProfile.ReferenceFont.replacement = _fontProfile.LatinFont;
	}

	/// <summary>
	/// Creates a tracker only when none exists in the field, as the library's static instance or in
	/// the scene, and registers the log callback only then; otherwise it adopts one found in the
	/// scene.
	/// </summary>
	public static void CreateAnalyticsIfNotExists()
	{
		if (Analytics == null && GoogleAnalyticsV3.instance == null && FindObjectOfType<GoogleAnalyticsV3>() == null)
		{
			var obj = (GameObject) Instantiate(Resources.Load<GameObject>("Prefabs/GAv3"));
			DontDestroyOnLoad(obj);
			Analytics = obj.GetComponent<GoogleAnalyticsV3>();
			if (Application.isEditor)
				Analytics.dryRun = true;
			Analytics.StartSession();

			Application.RegisterLogCallback(HandleLog);
		}
		if (Analytics == null)
			Analytics = FindObjectOfType<GoogleAnalyticsV3>();
	}

	public static void StopAnalytics()
	{
		if (Analytics != null)
		{
			Analytics.StopSession();
			Analytics.DispatchHits();
			Analytics = null;
		}
	}

	private static bool _anyExceptionsOccured;

	private static void HandleLog(string logString, string stackTrace, LogType type)
	{
		// Only errors and exceptions are sent, as non-fatal, with the stack trace on a new line;
		// the first one reported carries the "### first exception ###" prefix.
		if (Analytics == null || (type != LogType.Exception && type != LogType.Error))
			return;
		Analytics.LogException((_anyExceptionsOccured ? string.Empty : "### first exception ###") + logString + "\n" + stackTrace, false);
		_anyExceptionsOccured = true;
	}

	private void OnApplicationQuit()
	{
		SocialNetworkManager.Instance.OnApplicationQuit();
		Analytics.LogEvent("Game state", "Quit game", Global.Instance == null ? "From map" : "From combat", Mathf.RoundToInt(Time.time));
		DestroyLocalization();
		// Stopping comes last so the quit event above is flushed with the session.
		StopAnalytics();
	}

	/// <summary>
	/// Diagonal in inches: 1920x1200 at 320 dpi gives 6 by 3.75 inches, about 7.08, so a tablet. If
	/// dpi reads 0 the divisions give infinity, which also counts as a tablet.
	/// </summary>
	public static void CheckTablet()
	{
		IsTabled = false;
		float w = (float) Screen.width/Screen.dpi;
		float h = (float) Screen.height/Screen.dpi;

		float d = Mathf.Sqrt(w*w + h*h); // Диагональ в дюймах

		IsTabled = d >= MIN_TABLET_SIZE;
	}

	/// <summary>
	/// Also refreshes IsTabled. Heights up to 600 come back unchanged; taller screens go full
	/// screen at 600 high with the aspect kept, so 1920x1080 gives width (int)(600 x 1.7778) =
	/// 1066.
	/// </summary>
	public static void SetMinResoulution(out int with, out int height)
	{
		CheckTablet();
		with = Screen.width;
		height = Screen.height;
		if (Screen.height <= MIN_HEIGHT)
			return;

		var ratio = (float) Screen.width/Screen.height;
		var newWidth = (int) (MIN_HEIGHT*ratio);

		Debug.Log(with + " " + height + " " + newWidth + " " + MIN_HEIGHT);
		for (int i = 0; i < Screen.resolutions.Length; i++)
			Debug.Log("r " + Screen.resolutions[i]);

		height = MIN_HEIGHT;
		with = newWidth;
		Screen.SetResolution(newWidth, MIN_HEIGHT, true);
	}

	private void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	private bool _saveProgressDone;

	public void SaveProgress()
	{
		StartCoroutine(SaveProgressCoroutine());
	}

	/// <summary>
	/// GameProgress's completion argument is ignored; the callback is deferred into a coroutine so
	/// it runs on a later frame.
	/// </summary>
	private void LoadProgress(Action loadedCallback)
	{
		_gameProgress.LoadProgress(x => StartCoroutine(LoadProgressCallback(loadedCallback)));
	}

	private IEnumerator LoadProgressCallback(Action loadedCallback)
	{
		yield return null;

		if (loadedCallback != null)
			loadedCallback();
	}

	/// <summary>
	/// Waits until SaveProgressCallback sets the flag; a failed save ends the wait just like a
	/// successful one.
	/// </summary>
	private IEnumerator SaveProgressCoroutine()
	{
		_saveProgressDone = false;
		_gameProgress.SaveProgress(SaveProgressCallback);
		while (!_saveProgressDone)
			yield return null;
	}

	private void SaveProgressCallback(bool success)
	{
		_saveProgressDone = true;
	}

	/// <summary>
	/// Without a current social player, the first PlayersProgress entry is read if any exists, else
	/// it returns false with zeros; otherwise the current player's id is used.
	/// </summary>
	public bool GetCurrentPlayerProgress(string levelName, out int score, out int starsCount)
	{
		var currentProfile = (SocialNetworkManager.InternalSocialNetworkController == null) ? null : SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
		if (currentProfile == null && _gameProgress != null && _gameProgress.PlayersProgress.Count > 0)
			return _gameProgress.GetProgress(_gameProgress.PlayersProgress.First().Value.PlayerId, levelName, out score, out starsCount);
		if (currentProfile == null || _gameProgress == null)
		{
			score = 0;
			starsCount = 0;
			return false;
		}

		return _gameProgress.GetProgress(currentProfile.SocialNetworkId, levelName, out score, out starsCount);
	}

	public int GetFullScore()
	{
		var id = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.SocialNetworkId;
		return _gameProgress.GetFullScore(id);
	}

	public void SetCurrentLevelProgress(int score, int starsCount)
	{
		if (CurrentLevelName == string.Empty)
			return;
		SetCurrentPlayerProgress(CurrentLevelName, score, starsCount);
	}

	/// <summary>
	/// Returns whatever score GetCurrentPlayerProgress wrote, found or not; an empty level name
	/// gives 0.
	/// </summary>
	public int GetCurrentLevelScore()
	{
		if (CurrentLevelName == string.Empty)
			return 0;
		int score, starsCount;
		GetCurrentPlayerProgress(CurrentLevelName, out score, out starsCount);
		return score;
	}

	public bool GetCurrentLevelProgress(out int score, out int stars)
	{
		return GetCurrentPlayerProgress(CurrentLevelName, out score, out stars);
	}

	/// <summary>
	/// If the controller, player or store is missing it logs which were null, in the order store,
	/// controller, player, and stores nothing; the final false goes through to SetProgress.
	/// </summary>
	public void SetCurrentPlayerProgress(string levelName, int score, int starsCount)
	{
		var netControl = SocialNetworkManager.InternalSocialNetworkController;
		if (netControl == null || netControl.CurrentPlayer == null || _gameProgress == null)
		{
			Debug.LogError("InGameData.SetCurrentPlayerProgress(string levelName, int score, int starsCount): null referecne. " +
						   (_gameProgress == null) + " " + (netControl == null) + " " + (netControl == null || netControl.CurrentPlayer == null));
			return;
		}
		_gameProgress.SetProgress(netControl.CurrentPlayer.SocialNetworkId, levelName, score, starsCount, false);
	}

	/// <summary>
	/// Requires a current social player, as do GetFullScore, UnlockSkill and
	/// ResetCurrentPlayerSkills; ClearCurrentPlayerProgress and GetOpenedSkills return early
	/// without one.
	/// </summary>
	public void ResetCurrentPlayerProgress(string levelName)
	{
		var currentProfile = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
		_gameProgress.ResetProgress(currentProfile.SocialNetworkId, levelName);
	}

	public void ClearCurrentPlayerProgress()
	{
		var currentProfile = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
		if (currentProfile == null)
			return;
		_gameProgress.ClearProgress(currentProfile.SocialNetworkId);
	}

	public HashSet<string> GetOpenedSkills()
	{
		var currentProfile = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
		if (currentProfile == null)
			return new HashSet<string>();
		return _gameProgress.GetOpenedSkills(currentProfile.SocialNetworkId);
	}

	public void UnlockSkill(string skillName)
	{
		var currentProfile = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
		_gameProgress.UnlockSkill(currentProfile.SocialNetworkId, skillName);
	}

	public void ResetCurrentPlayerSkills()
	{
		var playerId = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.SocialNetworkId;
		_gameProgress.ResetAllSkills(playerId);
	}

	public class CurrentLevelProgressData
	{
		public IPlayerProfile Player;
		public int Score;
	}

	/// <summary>
	/// Rows only for stored players whose GetProgress call succeeds for the level;
	/// OrderByDescending is stable, so tied scores keep PlayersProgress order.
	/// </summary>
	public List<CurrentLevelProgressData> GetLevelAllProgress(string levelName)
	{
		var data = new List<CurrentLevelProgressData>();
		var palyerIds = _gameProgress.PlayersProgress.Select(x => x.Key);
		foreach (var playerId in palyerIds)
		{
			int score, starsCount;
			if (!_gameProgress.GetProgress(playerId, levelName, out score, out starsCount))
				continue;

			var entry = new CurrentLevelProgressData {Score = score, Player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer};
			data.Add(entry);
		}

		// The highest score comes first.
		data = data.OrderByDescending(x => x.Score).ToList();
		return data;
	}

	public List<CurrentLevelProgressData> GetCurrentLeverAllProgress()
	{
		return GetLevelAllProgress(CurrentLevelName);
	}

	/// <summary>
	/// The main menu's 2D root wins over the combat near root by being checked later, then the
	/// first registered or any scene UIRoot is tried; with none it logs and returns null. A main
	/// menu's ShowDialog creates the popup, otherwise it is added under the root and activated.
	/// </summary>
	public GameObject ShowPopupDialog(string messageId, System.Action yesButtonCallback = null,
					System.Action noButtonCallback = null, PopupController.PopupType type = PopupController.PopupType.None, bool twoButtons = true)
	{
		UIRoot uiRoot = null;
		if (CombatSceneGuiMap.Instance != null)
			uiRoot = CombatSceneGuiMap.Instance.NearRoot;
		if (MainMenuController.Instance != null)
			uiRoot = MainMenuController.Instance.UIRoot2D;
		if (uiRoot == null)
			uiRoot = UIRoot.list.FirstOrDefault();
		if (uiRoot == null)
			uiRoot = FindObjectOfType<UIRoot>();
		if (uiRoot == null)
		{
			Debug.Log("UIRoot not found");
			return null;
		}

		GameObject dialogGameObject;
		if (MainMenuController.Instance != null)
			dialogGameObject = MainMenuController.Instance.ShowDialog(_popupDialogPrefab, MainMenuController.MainMenuState.Popup, true, true, false);
		else
		{
			dialogGameObject = NGUITools.AddChild(uiRoot.gameObject, _popupDialogPrefab);
			NGUITools.SetActive(dialogGameObject, true);
		}

		var popupBehaviour = dialogGameObject.GetComponent<PopupController>();
		popupBehaviour.Init(messageId, type, twoButtons);

		if (yesButtonCallback != null)
			popupBehaviour.YesClick += yesButtonCallback;

		if (noButtonCallback != null)
			popupBehaviour.NoClick += noButtonCallback;
		return dialogGameObject;
	}
}
