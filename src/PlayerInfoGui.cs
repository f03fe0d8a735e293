/*
 * Write-only properties push a place, score and name into their NGUI labels; each setter does
 * nothing when its label is not assigned, so any subset of the three labels can be wired.
 */
using UnityEngine;

public class PlayerInfoGui : MonoBehaviour
{
    public UILabel PlaceLabel;
    public UILabel PlayerNameLabel;
    public UILabel ScoreLabel;

    public int Place
    {
        set
        {
            if (PlaceLabel == null)
                return;

            PlaceLabel.text = value.ToString();
        }
    }

    public int Score
    {
        set
        {
            if (ScoreLabel == null)
                return;

            ScoreLabel.text = value.ToString();
        }
    }

    public string Name
    {
        set
        {
            if (PlayerNameLabel == null)
                return;

            PlayerNameLabel.text = value;
        }
    }

    void OnClick()
    {
    }
}
