/*
 * Maps a button's inspector-chosen type to one action on the combat scene GUI singleton. Every
 * case skips its call when that singleton is null, and the next-level case also flags the next
 * level dialog to open.
 */
using UnityEngine;

public class ButtonEvent : MonoBehaviour
{
    public ButtonType EvenType;

    public void OnClick()
    {
        switch (EvenType)
        {
            case ButtonType.CombatSceneMainMenu:
                if (CombatSceneGuiMap.Instance != null)
                {
                    CombatSceneGuiMap.Instance.ShowGotoMainMenuDialog();
                }
                break;
            case ButtonType.CombatSceneTogglePause:
                if (CombatSceneGuiMap.Instance != null)
                {
                    CombatSceneGuiMap.Instance.OnGuiTogglePause();
                }
                break;
            case ButtonType.CombatSceneInstantMainMenu:
                if (CombatSceneGuiMap.Instance != null)
                {
                    CombatSceneGuiMap.Instance.OnGuiGotoMainMenu();
                }
                break;
            // The flag is set even when the GUI singleton is null, because the two null checks are
            // separate.
            case ButtonType.CombatSceneMainMenuNextLevel:
                if (CombatSceneGuiMap.Instance != null)
                {
                    CombatSceneGuiMap.Instance.OnGuiGotoMainMenu();
                }
                if (InGameData.Instance != null)
                {
                    InGameData.Instance.OpenNextLevelDialog = true;
                }
                break;
            case ButtonType.CombatSceneRestart:
                if (CombatSceneGuiMap.Instance != null)
                {
                    CombatSceneGuiMap.Instance.ShowRestartLevelDialog();
                }
                break;
            // Restarts only when there is no live controller or some lives remain. With Lives 2
            // the level restarts, and with Lives 0 the health shop opens instead.
            case ButtonType.CombatSceneInstantRestart:
				if (CombatSceneGuiMap.Instance != null)
				{
					if (LiveController.Instance == null || LiveController.Instance.Lives > 0)
					{
						CombatSceneGuiMap.Instance.OnGuiInstantRestartLevel();
					}
					else
					{
						CombatSceneGuiMap.Instance.OnGuiShowHealthShop();
					}
				}
				
                break;
            case ButtonType.CombatSceneToggleMusic:
                if (CombatSceneGuiMap.Instance != null)
                {
                    CombatSceneGuiMap.Instance.OnGuiToggleMusic();
                }
                break;
            case ButtonType.CombatSceneToggleSound:
                if (CombatSceneGuiMap.Instance != null)
                {
                    CombatSceneGuiMap.Instance.OnGuiToggleSound();
                }
                break;
            case ButtonType.PauseScreenFadeOutDone:
                if (CombatSceneGuiMap.Instance != null)
                {
                    CombatSceneGuiMap.Instance.OnPauseScreenFadeDone();
                }
                break;
        }
    }

    /// <summary>
    /// Unity stores enum fields as their integer values, so these explicit numbers must stay fixed
    /// for buttons that are already set up. The order of the names does not matter.
    /// </summary>
    public enum ButtonType
    {
        CombatSceneRestart = 0,
        CombatSceneInstantRestart = 1,
        CombatSceneMainMenu = 2,
        CombatSceneToggleSound = 3,
        CombatSceneToggleMusic = 4,
        PauseScreenFadeOutDone = 5,
        CombatSceneMainMenuNextLevel = 6,
        CombatSceneInstantMainMenu = 7,
        CombatSceneTogglePause = 8,
    }
}
