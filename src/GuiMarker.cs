using UnityEngine;

/// <summary>
/// Class directs marker on life bar to be visible or not
/// Is used when playing timed and non-timed modes
/// </summary>
public class GuiMarker : MonoBehaviour
{
    public enum MarkerType
    {
        Health,
        Skills,
        TimeLeft
    }

    public MarkerType CurrentMarkerType;

    /// <summary>
    /// Health and Skills markers show only outside TimedMode, and TimeLeft only inside it. Passing
    /// false always hides the marker.
    /// </summary>
    public void SetActiveIfAllowed(bool value)
    {
        bool isTimed = Global.Instance.CurrentGameMode is TimedMode;
        switch (CurrentMarkerType)
        {
            case MarkerType.Health:
            case MarkerType.Skills:
                gameObject.SetActive(!isTimed && value);
                break;
            case MarkerType.TimeLeft:
                gameObject.SetActive(isTimed && value);
                break;
        }
    }
}
