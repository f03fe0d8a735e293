using UnityEngine;

/// <summary>
/// Runs the level's tutorial notes one after another. Instance is null on levels without a
/// tutorial; the lock flags mirror the running note.
/// </summary>
public class GameTuturialController : MonoBehaviour
{
    public enum NoteType
    {
        Defeat,
        Enemy,
        HitEnemy,
        MainCharacter,
        Note,
        HitRangeNote,
        Health,
        HitBlocker,
        HelloFlipper,
        GoodbyeFlipper,
        Projectile,
        Weapon,
        Subboss,
        NotificationNote,
    }

    private GameTutorialProfile _profile;
    private int _noteIndex = -1;
    private TutorialNoteBase _currentNote;

    public static GameTuturialController Instance { get; private set; }

    /// <summary>
    /// Kept in PlayerPrefs, so it survives restarts; false until the tutorial level is left once.
    /// </summary>
    public static bool IsTutorialComplete
    {
        get { return PlayerPrefs.GetInt("TutorialComplete", 0) != 0; }
        set { PlayerPrefs.SetInt("TutorialComplete", value ? 1 : 0); }
    }

    public bool IsEnemiesLocked
    {
        get { return _currentNote != null && _currentNote.IsEnemiesLocked; }
    }

    public bool IsLeftTouchLocked
    {
        get { return _currentNote != null && _currentNote.IsLeftTouchLocked; }
    }

    public bool IsRightTouchLocked
    {
        get { return _currentNote != null && _currentNote.IsRightTouchLocked; }
    }

    public bool HighlightHitRange
    {
        get { return _currentNote != null && _currentNote.HighlightHitRange; }
    }

    public bool DisableFlipperHitPrediction
    {
        get { return _currentNote != null && _currentNote.DisableFlipperHitPrediction; }
    }

    /// <summary>
    /// Adds the controller only when the level has a tutorial profile.
    /// </summary>
    public static void Init(GameObject gameObject, GameTutorialProfile profile)
    {
        if (profile == null) return;
        gameObject.AddComponent<GameTuturialController>()._profile = profile;
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// Hides the GUI parts that carry a TutorialGuiDisabler and starts the first note.
    /// </summary>
    public void StartTutorial()
    {
        foreach (var disabler in TutorialGuiDisabler.TutorialGuiDisablers)
        {
            NGUITools.SetActive(disabler.gameObject, false);
        }

        _noteIndex = -1;
        IterateNote();
    }

    /// <summary>
    /// Starts the next note. After the last one no note runs and every lock is off.
    /// </summary>
    public void IterateNote()
    {
        _currentNote = null;
        while (_currentNote == null && ++_noteIndex < _profile.Notes.Count)
        {
            _currentNote = TutorialNoteBase.CreateNote(_profile.Notes[_noteIndex]);
        }

        if (_currentNote == null) return;
        _currentNote.Execute();
        StartCoroutine(_currentNote.Enumerator);
    }

    /// <summary>
    /// Ends the running note on a level restart; the tutorial starts again with the warm-up.
    /// </summary>
    public void Reset()
    {
        if (_currentNote != null)
        {
            _currentNote.Break = true;
            _currentNote.Stop();
            _currentNote = null;
        }

        _noteIndex = -1;
    }
}
