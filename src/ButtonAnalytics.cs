/*
 * On click, logs a named dialog-and-button event to analytics and plays the GUI sound. In Awake it
 * removes every other ButtonAnalytics on the same object.
 */
using UnityEngine;

public class ButtonAnalytics : MonoBehaviour
{
    public string DialogName;
    public string ButtonName;

    private void Awake()
    {
        ButtonAnalytics[] analytics = GetComponents<ButtonAnalytics>();
        foreach (ButtonAnalytics a in analytics)
        {
            if (a != this)
            {
                Debug.Log("duplicate analytics on button found");
                DestroyImmediate(a);
            }
        }
    }

    private void OnClick()
    {
        LogClick(DialogName, ButtonName);

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui);
    }

    /// <summary>
    /// The event label joins both names, so "Pause" and "Resume" give "Pause -&gt; Resume", and the
    /// event value is 0.
    /// </summary>
    public static void LogClick(string dialogName, string buttonName)
    {
        InGameData.Analytics.LogEvent("GUI interaction", "Button click", dialogName + " -> " + buttonName, 0);
    }
}
