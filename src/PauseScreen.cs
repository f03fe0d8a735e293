using UnityEngine;

/// <summary>
/// Class implements methods of pause-screen-panel
/// </summary>
public class PauseScreen : MonoBehaviour
{
    /// <summary>
    /// Logs a screen view every time the panel is enabled.
    /// </summary>
    private void OnEnable()
    {
        InGameData.Analytics.LogScreen("Pause screen");
    }
}
