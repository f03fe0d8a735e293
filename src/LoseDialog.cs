using UnityEngine;

/// <summary>
/// Class implements methods of lose-screen-panel
/// </summary>
public class LoseDialog : MonoBehaviour
{
    /// <summary>
    /// Logs a screen view every time the panel is enabled.
    /// </summary>
    private void OnEnable()
    {
        InGameData.Analytics.LogScreen("Lose dialog");
    }
}
