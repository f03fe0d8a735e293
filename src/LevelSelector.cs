/*
 * Drives one level marker on the map. It reads the current player's progress for its own level and
 * for the previous level through InGameData, and from that works out availability, score and
 * stars. It then draws the number label, stars, bottom sprite, dot colors and medal from those
 * values and one shared profile asset. Selectors form a chain through NextLevel, and
 * InitPrevSelector must run first so that PrevSelector is set before UpdateProgress.
 * ChangeDotsSequentally plays an unlock animation that suspends normal redraws of this level and
 * the next one while it runs.
 */
#region Using Directives

using System.Collections.Generic;

using UnityEngine;

#endregion



public class LevelSelector : MonoBehaviour
{
	#region Constants

	private const string StarFullSprite = "Star_Full";
	private const string StarEmptySprite = "Star_Empty";

	private const string BottomSpriteOpened = "MDot_W";
	private const string BottomSpriteClosed = "MCrest_W";

	#endregion



	#region Fields

	/// <summary>
	/// Обязателен к заполнению.
	/// </summary>
	public LevelScenario Level;

	public LevelInfo LevelInfo;
	public string Number = "1";

	/// <summary>
	/// Возможно пустой объект (последний уровень).
	/// </summary>
	public LevelSelector NextLevel;

	public bool IsNotRequiredLevel;

	public UILabel NumberLabel;
	public UISprite BottomSprite;

	public GameObject MedalObject;

	public UISprite[] Stars;

	private int _score;
	private int _starsCount;
	private bool _isAvaliable;

	/// <summary>
	/// Set by UpdateProgress. The next Update then runs SaveAndUpdate(false), which recomputes this
	/// selector and every later one in the chain and clears the flag.
	/// </summary>
	private bool _isDirty;

	/// <summary>
	/// Phase of the idle sway in UpdateRotation. Start seeds it randomly, and each frame adds
	/// deltaTime divided by OpenedLevelRotationInterval.
	/// </summary>
	private float _smallRotationState;

	private static LevelSelectorProfile _profile;
	public static LevelSelectorProfile Profile
	{
		// Loaded from Resources on first access and cached in a static field, so all selectors
		// share one profile instance.
		get { return _profile ?? (_profile = Resources.Load<LevelSelectorProfile>("DesignData/GUI/LevelSelectorProfile")); }
	}

	/// <summary>
	/// True while the unlock animation controls the visuals. In that state UpdateProgress leaves
	/// the dot colors alone, Refresh stops after the number label, and the medal does not spin as
	/// the current level.
	/// </summary>
	private bool _isDotsChangedSequentally;
	/// <summary>
	/// visual only. NOT used for game logic
	/// </summary>
	[System.NonSerialized]
	public List<GameObject> Dots = new List<GameObject>();

	/// <summary>
	/// Holds enabled selectors only: OnEnable adds to it and OnDisable removes from it.
	/// </summary>
	public static List<LevelSelector> AllLevelSelectors = new List<LevelSelector>();

	#endregion



	#region Properties

	public LevelSelector PrevSelector { get; private set; }

	#region score

	public int Score { get { return _score; } }
	public int StarsCount
	{
		get { return _starsCount; }
	}

	#endregion

	public string LevelName
	{
		get { return LevelInfo == null ? string.Empty : LevelInfo.name; }
	}

	public bool IsAvaliable
	{
		get { return _isAvaliable; }
		// Every assignment redraws the marker through Refresh, even when the value does not
		// change.
		private set
		{
			_isAvaliable = value;
			Refresh();
		}
	}

	/// <summary>
	/// True when the level is available but not yet opened in the player's progress. That marker's
	/// medal spins continuously instead of swaying.
	/// </summary>
	public bool IsLastOpenedLevel { get; private set; }

	public bool IsEpisodeUnlocked
	{
		get
		{
			// Always true here, so Refresh always shows the number and activates the medal.
			return true;
		}
	}

	#endregion



	#region MonoBehaviour

	private void OnEnable()
	{
		AllLevelSelectors.Add(this);
	}

	private void OnDisable()
	{
		AllLevelSelectors.Remove(this);
	}

	private void Start()
	{
		Refresh();
		_smallRotationState = Random.value;
		if (MedalObject != null && IsAvaliable)
		{
			// The medal starts facing 180 degrees around Y, plus a random tilt within plus or
			// minus MaxOpenedLevelAngle.
			MedalObject.transform.rotation = Quaternion.Euler(0, 180 + Random.Range(-Profile.MaxOpenedLevelAngle, Profile.MaxOpenedLevelAngle), 0);
		}
	}

	#endregion



	#region Methods

	public void SelectLevel(bool showLevelDialog = true)
	{
		MainMenuController.Instance.SelectLevel(this, showLevelDialog);
	}

	/// <summary>
	/// Sets NextLevel's PrevSelector to this selector. If this has not run before UpdateProgress on
	/// the next level, that level sees no previous selector and counts as available.
	/// </summary>
	public void InitPrevSelector()
	{
		if (NextLevel == null)
			return;

		LevelSelector nextSelector = NextLevel.GetComponent<LevelSelector>();
		if (nextSelector == null)
			return;

		nextSelector.PrevSelector = this;
	}

	public void UpdateProgress()
	{
		_isDirty = true;

		if (LevelInfo == null)
		{
			IsAvaliable = false;
			return;
		}

		int score, starsCount;
		// The bool result says whether this level is opened; the score and star count come back
		// through the out parameters.
		var isOpened = InGameData.Instance.GetCurrentPlayerProgress(LevelInfo.name, out score, out starsCount);
		_score = score;
		_starsCount = starsCount;

		int stars;
		// Available when there is no previous selector or the previous level is opened. The
		// previous level's score and stars go into locals that are not used afterwards.
		IsAvaliable = PrevSelector == null
				|| InGameData.Instance.GetCurrentPlayerProgress(PrevSelector.LevelName, out score, out stars);

		if (!_isDotsChangedSequentally)
		{
			foreach (var dotObject in Dots)
			{
				UISprite dot = dotObject.GetComponentInChildren<UISprite>();
				dot.color = isOpened ? Profile.OpenedLevelColor : Profile.ClosedLevelColor;
			}
		}

		// Example: previous level opened and this one not gives IsAvaliable true and isOpened
		// false, so this becomes the last opened level.
		IsLastOpenedLevel = IsAvaliable && !isOpened;
	}

	public void ChangeDotsSequentally()
	{
		StartCoroutine(ChangeDotsSequentallyCoroutine());
	}

	/// <summary>
	/// Unlock animation from this level to NextLevel. It locks both selectors, hides the next
	/// level's stars, and waits four frames before rereading progress. It then colors this level's
	/// dots one by one, opens the next level's sprite, spawns the effect, and finally shows the
	/// next level's medal and stars.
	/// </summary>
	private System.Collections.IEnumerator ChangeDotsSequentallyCoroutine()
	{
		_isDotsChangedSequentally = true;

		if (NextLevel != null)
			NextLevel._isDotsChangedSequentally = true;

		SetStars(StarsCount);

		if (NextLevel != null)
		{
			foreach (UISprite star in NextLevel.Stars)
			{
				NGUITools.SetActive(star.gameObject, false);
			}
		}

		yield return null;
		yield return null;
		yield return null;
		yield return null;

		UpdateProgress();

		SetStars(StarsCount);
		if (NextLevel != null)
		{
			NextLevel.UpdateProgress();
			// UpdateProgress sets IsAvaliable, whose setter calls Refresh. Because the flag is
			// set, Refresh stops after the label, so these explicit calls keep the next level
			// looking closed until the dots finish.
			NextLevel.SetSprite(false);
			NextLevel.SetMedal(false, true);
		}
		SetSprite(true);
		SetMedal(true, true);

		foreach (var dotObject in Dots)
		{
			UISprite dot = dotObject.GetComponentInChildren<UISprite>();
			dot.color = Profile.ClosedLevelColor;
		}

		if (NextLevel != null)
		{
			foreach (var dotObject in NextLevel.Dots)
			{
				UISprite dot = dotObject.GetComponentInChildren<UISprite>();
				dot.color = Profile.ClosedLevelColor;
			}
		}

		if (NextLevel != null)
		{
			foreach (UISprite star in NextLevel.Stars)
			{
				// Zero scale keeps the next level's stars invisible until their UITweener
				// components are played at the end.
				star.transform.localScale = Vector3.zero;
			}
		}

		yield return null;

		// With N dots the coloring takes N + 1 intervals, one before the first dot and one after
		// each; 3 dots at 0.2 s take 0.8 s.
		yield return new WaitForSeconds(Profile.DotsColorChangeInterval);
		foreach (var dotObject in Dots)
		{
			UISprite dot = dotObject.GetComponentInChildren<UISprite>();
			dot.color = Profile.OpenedLevelColor;
			yield return new WaitForSeconds(Profile.DotsColorChangeInterval);
		}

		if (NextLevel != null)
			NextLevel.SetSprite(true);

		_isDotsChangedSequentally = false;


		if (NextLevel != null)
			NextLevel._isDotsChangedSequentally = false;

		if (Profile.OpenLevelEffectPrefab != null && NextLevel != null)
		{
			GameObject effect = Instantiate(Profile.OpenLevelEffectPrefab, NextLevel.transform.position, Profile.OpenLevelEffectPrefab.transform.rotation) as GameObject;
			Destroy(effect, 5f);
		}

		yield return new WaitForSeconds(Profile.MedalTextureChangeDelay);

		if (NextLevel != null)
			NextLevel.SetMedal(true, true);

		if (NextLevel != null)
		{
			NextLevel.SetStars(NextLevel.StarsCount, true);
			foreach (UISprite star in NextLevel.Stars)
			{
				foreach (UITweener tweener in star.GetComponents<UITweener>())
					tweener.PlayForward();
			}
		}
	}

	/// <summary>
	/// Does nothing when the level is unavailable. A level without a Gate, when the player has zero
	/// lives and no infinite lives, goes to MapGuiController.MedalClick instead of opening. In
	/// every available case the camera moves toward this marker.
	/// </summary>
	private void OnClick()
	{
		if (!IsAvaliable)
			return;

		Gate gate = GetComponent<Gate>();
		if (gate == null && LiveController.Instance != null && LiveController.Instance.Lives <= 0 && !LiveController.Instance.HasInfinityLives && MapGuiController.Instance != null)
			MapGuiController.Instance.MedalClick();
		else
			SelectLevel();

		MainMenuCameraController.Instance.OnLevelTouch(transform.position);
	}

	/// <summary>
	/// Records this level as InGameData's current level when it is available and either ends the
	/// chain or its NextLevel has no LevelSelector or is unavailable.
	/// </summary>
	public void CheckForCurrent()
	{
		if (LevelInfo == null || !IsAvaliable)
			return;

		if (NextLevel != null)
		{
			var nextLevelSelector = NextLevel.GetComponent<LevelSelector>();
			if (nextLevelSelector == null || !nextLevelSelector.IsAvaliable)
				InGameData.Instance.CurrentLevelName = LevelInfo.name;
		}
		if (NextLevel == null)
			InGameData.Instance.CurrentLevelName = LevelInfo.name;
	}

	private void Update()
	{
		UpdateRotation();

		if (_isDirty)
			SaveAndUpdate(false);
	}

	/// <summary>
	/// Skipped while the medal is not visible to any camera. The last opened level spins at
	/// CurrentLevelRotationSpeed degrees per second. Other levels sway around 180 degrees by up to
	/// MaxOpenedLevelAngle, and one full period takes 2 × OpenedLevelRotationInterval seconds.
	/// </summary>
	private void UpdateRotation()
	{
		if (MedalObject == null || !MedalObject.renderer.isVisible)
			return;

		if (IsLastOpenedLevel && !_isDotsChangedSequentally)
			MedalObject.transform.rotation *= Quaternion.Euler(0, Profile.CurrentLevelRotationSpeed * Time.deltaTime, 0);
		else
		{
			_smallRotationState += Time.deltaTime / Profile.OpenedLevelRotationInterval;
			float angle = Mathf.Sin(_smallRotationState * Mathf.PI) * Profile.MaxOpenedLevelAngle;
			MedalObject.transform.rotation = Quaternion.Euler(0, angle + 180, 0);
		}
	}

	private void OnValidate()
	{
		if (gameObject.activeInHierarchy)
			Refresh();
	}

	private void Refresh()
	{
		bool episodeUnlocked = IsEpisodeUnlocked;

		if (NumberLabel != null)
		{
			// A Gate object always shows its number; the GetComponent result is tested as a bool
			// through UnityEngine.Object's implicit conversion.
			NumberLabel.text = (episodeUnlocked || GetComponent<Gate>()) ? Number : string.Empty;
		}
		
		if (_isDotsChangedSequentally)
			return;

		SetStars(StarsCount);
		SetMedal(IsAvaliable, episodeUnlocked);
		SetSprite(IsAvaliable);
	}

	/// <summary>
	/// The first count stars get the full sprite and the rest the empty one; the loop bound caps
	/// count at Stars.Length. Stars are active only when the level is available, unless forceActive
	/// is set. Example: count 2 with three stars gives full, full, empty.
	/// </summary>
	private void SetStars(int count, bool forceActive = false)
	{
		if (Stars == null || Stars.Length == 0)
			return;
		for (int i = 0; i < count && i < Stars.Length; ++i)
		{
			Stars[i].spriteName = StarFullSprite;
			NGUITools.SetActive(Stars[i].gameObject, IsAvaliable || forceActive);
		}
		for (int i = count; i < Stars.Length; ++i)
		{
			Stars[i].spriteName = StarEmptySprite;
			NGUITools.SetActive(Stars[i].gameObject, IsAvaliable || forceActive);
		}
	}

	private void SetSprite(bool on)
	{
		if (BottomSprite != null)
		{
			BottomSprite.spriteName = on ? BottomSpriteOpened : BottomSpriteClosed;
			// Three stars give the gold color; an opened level with any other count uses the
			// opened color.
			BottomSprite.color = on ? (StarsCount == 3 ? Profile.GoldLevelColor : Profile.OpenedLevelColor) : Profile.ClosedLevelColor;
		}
	}

	private void SetMedal(bool on, bool episodeUnlocked)
	{
		if (MedalObject != null)
		{
			NGUITools.SetActive(MedalObject, episodeUnlocked);
			if (Profile.UnknownMedalMaterial == null)
				Debug.LogError("medal materials is broken", this);

			// Uses the unknown material when there is no LevelInfo, the medal is closed, or the
			// level's game mode has no material. A level without a game mode uses the mob
			// material; any other level uses its mode's material.
			if (LevelInfo == null || (LevelInfo.GameMode != null && LevelInfo.GameMode.MedalMaterial == null) || !on)
				MedalObject.renderer.sharedMaterial = Profile.UnknownMedalMaterial;
			else if (LevelInfo.GameMode == null)
				MedalObject.renderer.sharedMaterial = Profile.MobMedalMaterial;
			else
				MedalObject.renderer.sharedMaterial = LevelInfo.GameMode.MedalMaterial;
		}
	}

	/// <summary>
	/// These context menu commands rewrite this level's stored progress, then call SaveAndUpdate,
	/// which recomputes from here to the end of the chain.
	/// </summary>
	[ContextMenu("Reset Progress")]
	private void Reset()
	{
		if (InGameData.Instance == null)
			return;
		InGameData.Instance.ResetCurrentPlayerProgress(LevelName);
		SaveAndUpdate();
	}

	[ContextMenu("Open Bronze")]
	private void OpenBronze()
	{
		if (InGameData.Instance == null)
			return;
		InGameData.Instance.SetCurrentPlayerProgress(LevelName, LevelInfo.BronzeStarScore, 1);
		SaveAndUpdate();
	}

	[ContextMenu("Open Gold")]
	private void OpenGold()
	{
		if (InGameData.Instance == null)
			return;
		InGameData.Instance.SetCurrentPlayerProgress(LevelName, LevelInfo.GoldStarScore, 3);
		SaveAndUpdate();
	}

	/// <summary>
	/// Runs recursively along NextLevel: each selector recomputes its progress and visuals and
	/// clears its dirty flag. Only the last selector saves, and only when save is true.
	/// </summary>
	private void SaveAndUpdate(bool save = true)
	{
		UpdateProgress();
		Refresh();

		_isDirty = false;
		if (NextLevel != null)
			NextLevel.SaveAndUpdate(save);
		else if (save)
			InGameData.Instance.SaveProgress();
	}

	/// <summary>
	/// A null argument leaves both fields unchanged. Visuals are not redrawn here.
	/// </summary>
	public void ExchangeLevelToLevelInfo(LevelInfo levelInfo)
	{
		if (levelInfo == null)
			return;

		LevelInfo = levelInfo;
		Level = null;
	}

	#endregion
}
