/*
 * Handles the main-map GUI buttons, most of which forward to MainMenuController, plus helpers for
 * progress, lives, language and tutorials. Instance points to the live object between Awake and
 * OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class MapGuiController : MonoBehaviour
{
    public GameObject Timer;
    /// <summary>
    /// Cleared in OnDestroy only while it still refers to this object, so a newer instance is not
    /// lost.
    /// </summary>
    public static MapGuiController Instance
    {
        get;
        private set;
    }
    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        InGameData.Analytics.LogScreen("Map gui");
    }

    IEnumerator Start()
    {
        // Polls every frame until progress is loaded, because the lives count is read next.
        while (!InGameData.Instance.ProgressLoaded)
            yield return null;


        // With 5 or more lives the timer is hidden; otherwise it is left as it is.
        if (LiveController.Instance.Lives >= 5)
            NGUITools.SetActive(Timer, false);
        
    }
    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
    public void SkillsClick()
    {
        if (MainMenuController.Instance == null)
            return;

        MainMenuController.Instance.ShowSkillSelector();
    }

    public void ExitClick()
    {
        if (MainMenuController.Instance == null)
            return;

        MainMenuController.Instance.HideDialog(true, null);
    }

    public void GiftsClick()
    {
        if (MainMenuController.Instance == null)
            return;

        MainMenuController.Instance.ShowGifts();
    }

    public void MedalClick()
    {
        // Does nothing while lives are infinite.
        if (MainMenuController.Instance == null || LiveController.Instance == null || LiveController.Instance.HasInfinityLives)
            return;

        MainMenuController.Instance.ShowHealth();
    }

    public void ResetProgress()
    {
        MainMenuController.Instance.ResetProgress();
    }

    public void OpenAll()
    {
        MainMenuController.Instance.OpenAllLevels();
    }

    public void OpenEpisode()
    {
        MainMenuController.Instance.OpenEpisode();
    }

    public void OpenNextLevel()
    {
        MainMenuController.Instance.OpenNextLevel();
    }

    public void SwitchLanguage()
    {
        // Any language other than Russian switches to Russian, and Russian switches to English;
        // the font is reloaded afterwards.
        Localization.language = Localization.language == "Russian" ? "English" : "Russian";
        InGameData.ReloadFont();
    }

    public void OpenAllSkills()
    {
        MainMenuController.Instance.OpenAllSkills();
    }

    public void ResetSkills()
    {
        MainMenuController.Instance.ResetSkills();
    }

    public void ResetRatePopup()
    {
        MainMenuController.Instance.ResetRatePopup();
    }

    public void OpenFirstGate()
    {
        // Resets progress, then opens the next level ten times in a row.
        ResetProgress();
        int iterations = 10;
        for (int i = 0; i < iterations; i++ )
            OpenNextLevel();
    }

    public void ZeroHealth()
    {
        // Zeroes lives in the controller and in the stored progress, clears infinite lives and
        // extra amulets, then saves.
        LiveController.Instance.SetLivesData(0, UnbiasedTime.UtcNow, 0, false);
        InGameData.Instance.Progress.CurrentPlayerProgress.LivesCount = 0;
        InGameData.Instance.Progress.CurrentPlayerProgress.InfinityLives = false;
        InGameData.Instance.Progress.CurrentPlayerProgress.ExtraAmulets = 0;
        InGameData.Instance.SaveProgress();
    }

    public void ShowSkillTutorial()
    {
        // Debug controls are closed first when present; then the skill selector is opened and its
        // tutorial is started for heavenly_swords.
        if(UIDebugControls.Instance != null)
            UIDebugControls.Instance.Close();
        SkillSelectorDialogController skillSelectorDialogController = MainMenuController.Instance.ShowSkillSelector().GetComponent<SkillSelectorDialogController>();
        skillSelectorDialogController.StartTutorial("heavenly_swords");
    }

    public void ShowSkillSlotHighlight()
    {
        if (UIDebugControls.Instance != null)
            UIDebugControls.Instance.Close();
        SkillSelectorDialogController skillSelectorDialogController = MainMenuController.Instance.ShowSkillSelector().GetComponent<SkillSelectorDialogController>();
        // Highlights the named skill and then the extra skill slots.
        skillSelectorDialogController.HighlightNewSkill("heavenly_swords");
        skillSelectorDialogController.HighlightAditionalSkillSlots();
    }

    public void ResetTutorial()
    {
        // Only clears the completion flag; nothing else is reset.
        GameTuturialController.IsTutorialComplete = false;
    }

}
