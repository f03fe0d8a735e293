/*
 * Counts an end-level score label up as CurrentStar rises toward the level's star count. Each
 * Update takes the ratio of CurrentStar to CurrentStarsCount, clamped to 0..1, and shows that
 * share of the score. It plays a chime when a star threshold is crossed and starts a rising sound
 * once. Near the full ratio it stops the sound and marks the score complete. OnEnable sets the
 * static Instance.
 */
using UnityEngine;

public class UIIncreasingNumber : MonoBehaviour
{
    public float CurrentStar;

    private UILabel _label;
    private float _oldStar;

    private FMOD.Studio.EventInstance _sound;

    public static UIIncreasingNumber Instance;

    void OnEnable()
    {
        Instance = this;
        _label = GetComponent<UILabel>();
    }

    void Update()
    {
        if (Global.Instance == null)
        {
            return;
        }
        // For example, 1.5 of 3 stars with a score of 9000 gives a ratio of 0.5 and a label of
        // 4500.
        float ratio = Mathf.Clamp01(CurrentStar / Global.Instance.CurrentStarsCount);
        // With no change since the last frame it returns early, stopping the sound only past 90%.
        if (_oldStar == CurrentStar)
        {
            //no more star, stop increasing sound
            if (ratio > 0.9f && _sound != null)
            {
                _sound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }

            return;
        }
        else if ((_oldStar <= 0 && CurrentStar > 0) ||
            (_oldStar <= 1 && CurrentStar > 1) ||
            (_oldStar <= 2 && CurrentStar > 2))
        {
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, 6);
        }

        //if star not at the max, play increasing sound
        if(_sound == null)
        {
            _sound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, 5);
        }

        int scoreText = (int)Mathf.Round(Global.Instance.CurrentScore * ratio);
        if (scoreText > Global.Instance.CurrentScore)
        {
            scoreText = Global.Instance.CurrentScore;
        }
        _label.text = scoreText.ToString();

        // The 0.9999 tolerance still treats float ratios just below 1 as done.
        if (ratio >= 0.9999f)
        {
            if (_sound != null)
            {
                _sound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }

			EndLevelDialogController.Instance.IsScoreComplete = true;
        }

        _oldStar = CurrentStar;
    }


    void OnDestroy()
    {
        if (_sound != null)
        {
            _sound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    }
}
