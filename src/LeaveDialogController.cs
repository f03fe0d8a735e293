/*
 * Confirmation dialog for leaving or restarting a combat level. Init sets the dialog type before
 * Start, which uses it to fill the title, message, lives counter and analytics names. Yes costs a
 * life, waits for the medal animation, and then goes to the main menu or restarts the level. A
 * restart with no lives opens the health shop instead. No or Escape shows the level-complete
 * dialog or the pause screen.
 */
using System.Collections;
using UnityEngine;

public class LeaveDialogController : MonoBehaviour
{
    public enum DialogType
    {
        GoToMainMenu,
        Restart,
    }

    public UILabel Title;
    public UILabel Message;

    public UIMedal Medal;

    public UILabel LiveCounter;

    public UIButton YesButton;
    public UIButton NoButton;

    /// <summary>
    /// Defaults to GoToMainMenu, the first enum value, if Init is never called.
    /// </summary>
    private DialogType CurrentDialogType { get; set; }

    /// <summary>
    /// Set once the leave action starts; after that, both Yes and No do nothing.
    /// </summary>
    private bool _isAnimationAnimationStarted = false;

    /// <summary>
    /// Seconds to wait after a life is lost; the longer value is used when lives are infinite.
    /// </summary>
    public float NormalAnimationTime = 1.5f;
    public float InfiniteAnimationTime = 2.25f;

    private string TitleText
    {
        get
        {
            switch (CurrentDialogType)
            {
                case DialogType.GoToMainMenu:
                    return Localization.Get("leave_combat_title");
                case DialogType.Restart:
                    return Localization.Get("restart_combat_title");
                default:
                    return string.Empty;
            }
        }
    }

    private string MessageText
    {
        get
        {
            switch (CurrentDialogType)
            {
                case DialogType.GoToMainMenu:
                    return Localization.Get("leave_combat_message");
                case DialogType.Restart:
                    return Localization.Get("restart_combat_message");
                default:
                    return string.Empty;
            }
        }
    }

    private string AnalyticsDialogName
    {
        get
        {
            switch (CurrentDialogType)
            {
                case DialogType.GoToMainMenu:
                    return "Leave level";
                case DialogType.Restart:
                    return "Restart level";
                default:
                    return string.Empty;
            }
        }
    }

    public void Init(DialogType dialogType)
    {
        CurrentDialogType = dialogType;
    }

    private void Start()
    {
        if (Title != null)
            Title.text = TitleText;

        if (Message != null)
            Message.text = MessageText;

        if (LiveCounter != null && LiveController.Instance != null)
        {
            // Shows current lives over maximum lives, for example 3/5.
            string liveCountText = string.Format("{0}/{1}",
                    LiveController.Instance.Lives,
                    LiveController.Instance.MaxLivesCount);

            LiveCounter.text = liveCountText;
        }

        YesButton.GetComponent<ButtonAnalytics>().DialogName = AnalyticsDialogName;
        NoButton.GetComponent<ButtonAnalytics>().DialogName = AnalyticsDialogName;
    }

    private void OnEnable()
    {
        StartCoroutine(LogScreen());
    }

    private IEnumerator LogScreen()
    {
        // Waits one frame so that a type set by Init in the same frame the dialog is enabled is
        // the one logged.
        yield return null;

        if (CurrentDialogType == DialogType.Restart)
            InGameData.Analytics.LogScreen("Restart dialog");

        if (CurrentDialogType == DialogType.GoToMainMenu)
            InGameData.Analytics.LogScreen("Quit level dialog");
    }

    private IEnumerator DoAction()
    {
        _isAnimationAnimationStarted = true;

        // The life is taken and progress is saved before the wait, so the life is spent even
        // though navigation happens later.
        if (LiveController.Instance != null && InGameData.Instance != null)
        {
            LiveController.Instance.OnLiveLost();
            InGameData.Instance.Progress.SaveProgress();
        }
        // HasInfinityLives selects InfiniteAnimationTime (2.25 s by default) over
        // NormalAnimationTime (1.5 s).
        yield return new WaitForSeconds((LiveController.Instance != null && LiveController.Instance.HasInfinityLives) ? InfiniteAnimationTime : NormalAnimationTime);

        switch (CurrentDialogType)
        {
            case DialogType.GoToMainMenu:
                CombatSceneGuiMap.Instance.OnGuiGotoMainMenu();
                break;
            case DialogType.Restart:
                CombatSceneGuiMap.Instance.OnGuiRestartLevel();
                break;
        }
    }
    public void OnYes()
    {
        if (_isAnimationAnimationStarted || CombatSceneGuiMap.Instance == null)
            return;

        // Both buttons are locked while the choice is handled.
        YesButton.isEnabled = false;
        NoButton.isEnabled = false;

        switch (CurrentDialogType)
        {
            case DialogType.GoToMainMenu:
                StartCoroutine(DoAction());
                break;
            case DialogType.Restart:
                // Restarting with zero lives opens the health shop and unlocks the buttons,
                // leaving this dialog usable.
                if (LiveController.Instance != null && LiveController.Instance.Lives <= 0)
                {
                    CombatSceneGuiMap.Instance.OnGuiShowHealthShop();
                    YesButton.isEnabled = true;
                    NoButton.isEnabled = true;
                }
                else
                    StartCoroutine(DoAction());
                break;
        }
    }

    public void OnNo()
    {
        if (_isAnimationAnimationStarted || CombatSceneGuiMap.Instance == null)
            return;

        YesButton.isEnabled = false;
        NoButton.isEnabled = false;

        // Shows the level-complete dialog when the level is complete, otherwise the pause screen.
        if (Global.Instance.IsLevelComplete)
            CombatSceneGuiMap.Instance.ShowLevelCompeteDialog();
        else
            CombatSceneGuiMap.Instance.ShowPauseScreen(false);
    }

    private void Update()
    {
        // Escape acts as No.
        if (Input.GetKeyDown(KeyCode.Escape))
            OnNo();
    }
}
