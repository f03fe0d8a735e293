/*
 * Shows LiveController's time until the next life as mm:ss, with seconds truncated; for example
 * 125.7 gives 02:05, and minutes are not capped, so 3700 gives 61:40.
 */
using UnityEngine;

public class UITimeLabel : MonoBehaviour
{
    public UILabel TimeLabel;

    void Start()
    {
        TimeLabel.text = "00:00";
    }

    void Update()
    {
        if(LiveController.Instance == null)
            return;
        
        var timeToIncrease = (int)LiveController.Instance.TimeToIncreaseLive;
        var minutes = timeToIncrease / 60;
        var seconds = timeToIncrease % 60;

        TimeLabel.text = string.Format("{0:00}:{1:00}", minutes, seconds);
    }
}
