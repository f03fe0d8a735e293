/*
 * Common base for all tutorial steps. CreateNote maps a config's NoteType to a concrete step. Each
 * step exposes a coroutine through Enumerator, lock flags for touch and enemies, and Execute and
 * Stop hooks. Setting Break makes the step's coroutines stop at their next check. The steps call
 * IterateNextNote when done, which runs Stop and asks GameTuturialController to move on. Protected
 * helpers create and destroy one bubble, one GUI note and one finger, and Stop implementations use
 * them to tear down visuals.
 */
using System.Collections;
using UnityEngine;
using System.Linq;

public abstract class TutorialNoteBase
{
    /// <summary>
    /// Public flag polled by every waiting loop in the subclasses, which then end with yield break.
    /// </summary>
    public bool Break;
    /// <summary>
    /// One reference per visual kind. The destroy helpers null them, so calling them again does
    /// nothing.
    /// </summary>
    private TutorialBubble _bubble;
    private TutorialGuiNote _note;
    private GameObject _finger;

    /// <summary>
    /// Coroutine that runs the step. Subclasses read state set in Execute, such as the character.
    /// </summary>
    public abstract IEnumerator Enumerator { get; }

    protected TutorialNoteBase(GameTutorialProfile.NoteConfig noteConfig)
    {
        NoteConfig = noteConfig;
    }

    public GameTutorialProfile.NoteConfig NoteConfig { get; private set; }

    public virtual bool IsLeftTouchLocked
    {
        get
        {
            // Returns false when there is no config, so input stays open.
            return NoteConfig != null ? NoteConfig.LockInput : false;
        }
    }

    public virtual bool IsRightTouchLocked
    {
        get
        {
            return NoteConfig != null ? NoteConfig.LockInput : false;
        }
    }

    public virtual bool IsEnemiesLocked
    {
        get
        {
            return NoteConfig.LockGame;
        }
    }

    public virtual bool HighlightHitRange
    {
        get
        {
            return NoteConfig.highlightHitRange;
        }
    }

    public virtual bool DisableFlipperHitPrediction
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Sets the flag only to true and never clears it here.
    /// </summary>
    public virtual void Execute()
    {
        if (NoteConfig.NextHitCritical)
        {
            CriticalDeathController.Instance.NextHitCritical = true;
        }
    }

    public virtual void Stop()
    { }

    /// <summary>
    /// Returns null for any NoteType not listed, so callers must handle a missing note.
    /// </summary>
    public static TutorialNoteBase CreateNote(GameTutorialProfile.NoteConfig noteConfig)
    {
        switch (noteConfig.NoteType)
        {
            case GameTuturialController.NoteType.Defeat:
                return new DefeatNote(noteConfig);
            case GameTuturialController.NoteType.Enemy:
                return new EnemyNote(noteConfig);
            case GameTuturialController.NoteType.HitEnemy:
                return new HitEnemyNote(noteConfig);
            case GameTuturialController.NoteType.MainCharacter:
                return new MainCharacterNote(noteConfig);
            case GameTuturialController.NoteType.Note:
                return new Note(noteConfig);
            case GameTuturialController.NoteType.HitRangeNote:
                return new HitRangeNote(noteConfig);
            case GameTuturialController.NoteType.Health:
                return new HealthNote(noteConfig);
            case GameTuturialController.NoteType.HitBlocker:
                return new HitBlockerNote(noteConfig);
            case GameTuturialController.NoteType.HelloFlipper:
                return new HelloFlipperNote(noteConfig);
            case GameTuturialController.NoteType.GoodbyeFlipper:
                return new GoodbyeFlipperNote(noteConfig);
            case GameTuturialController.NoteType.Projectile:
                return new ProjectileNote(noteConfig);
            case GameTuturialController.NoteType.Weapon:
                return new WeaponNote(noteConfig);
            case GameTuturialController.NoteType.Subboss:
                return new SubbossNote(noteConfig);
            case GameTuturialController.NoteType.NotificationNote:
                return new NotificationNote(noteConfig);
            default:
                return null;
        }
    }

    protected void IterateNextNote()
    {
        // Stop runs first, so the bubble, note and finger are gone before the controller starts
        // the next step.
        Stop();

        // With no controller the step only cleans up and nothing else advances.
        if (GameTuturialController.Instance != null)
        {
            GameTuturialController.Instance.IterateNote();
        }
    }

    protected void CreateTutorialBubble(Transform parent)
    {
        _bubble = CombatSceneGuiMap.Instance.CreateTutorialBubble(parent, null);
        // The arrow always points to the bottom for bubbles made here.
        _bubble.CurrentArrowOrientation = TutorialBubble.ArrowOrientation.Bottom;
        if (_bubble == null) return;
        _bubble.SetMessage(NoteConfig.MessageKey);
    }

    protected void CreateHealthBubble()
    {
        // Uses the first registered disabler of Health type, and does nothing if there is none or
        // it has no UIWidget.
        var tutorialGuiDisabler = TutorialGuiDisabler.TutorialGuiDisablers.FirstOrDefault(x => x.Type == TutorialGuiDisabler.GuiType.Health);
        if (tutorialGuiDisabler == null)
        {
            return;
        }

        var uiWidget = tutorialGuiDisabler.GetComponent<UIWidget>();
        if(uiWidget == null)
        {
            return;
        }

        // The bubble is anchored to the health widget instead of a transform parent.
        _bubble = CombatSceneGuiMap.Instance.CreateTutorialBubble(null, uiWidget);
        _bubble.CurrentArrowOrientation = TutorialBubble.ArrowOrientation.Bottom;

        var bubbleWidget = _bubble.GetComponent<UIWidget>();
        if (bubbleWidget == null)
        {
            return;
        }

        // Lifts the bubble to 159 units above its anchor along y, with x and z at 0.
        bubbleWidget.transform.localPosition = new Vector3(0, 159, 0);

        _bubble.SetMessage(NoteConfig.MessageKey);
    }

    protected void DestroyTutorialBubble()
    {
        if (_bubble == null) return;
        NGUITools.Destroy(_bubble.gameObject);
        _bubble = null;
    }

    protected void CreateNote()
    {
        _note = CombatSceneGuiMap.Instance.CreateTutorialGuiNote();
        // If the GUI map gives no note, nothing is shown and DestroyNote later has nothing to
        // remove.
        if (_note == null) return;
        _note.SetTextKey(NoteConfig.MessageKey);
    }

    protected void DestroyNote()
    {
        if (_note == null) return;
        NGUITools.Destroy(_note.gameObject);
        _note = null;
    }

    protected void CreateFinger(UnitBase.Side side)
    {
        // The finger is placed for the given side by the GUI map.
        _finger = CombatSceneGuiMap.Instance.CreateTutorialFinger(side);
    }

    protected void DestroyFinger()
    {
        if (_finger == null) return;
        NGUITools.Destroy(_finger);
        _finger = null;
    }
}
