/*
 * Sound and music toggle buttons whose current sprite doubles as their on/off state. Start copies
 * the SoundController flags onto the buttons. Each switch reads its button's sprite and flips it,
 * sets the optional localized label's key, and writes the new flag back to SoundController.
 */
using UnityEngine;

public class SettingsController : MonoBehaviour
{
    private const string _soundOn = "FX_ON";
    private const string _soundOff = "FX_OFF";
    private const string _musicOn = "Music_ON";
    private const string _musicOff = "Music_Off";

    public UILocalize SoundLabel;
    public UILocalize MusicLabel;
    public UIButton SoundButton;
    public UIButton MusicButton;

    void Start()
    {
        SetSound(SoundController.Instance.EffectsEnabled);
        SetMusic(SoundController.Instance.MusicEnabled);
    }

    public void SoundSwitch()
    {
        // A sprite equal to the off sprite means sound is currently off, so the click turns it on,
        // and vice versa.
        SetSound(SoundButton.normalSprite == _soundOff);
    }

    public void MusicSwitch()
    {
        SetMusic(MusicButton.normalSprite == _musicOff);
    }

    void SetSound(bool on)
    {
        SoundButton.normalSprite = on ? _soundOn : _soundOff;

        if (SoundLabel != null)
            SoundLabel.key = on ? "sound_on" : "sound_off";

        SoundController.Instance.EffectsEnabled = on;
    }

    void SetMusic(bool on)
    {
        MusicButton.normalSprite = on ? _musicOn : _musicOff;
        if (MusicLabel != null)
            MusicLabel.key = on ? "music_on" : "music_off";

        SoundController.Instance.MusicEnabled = on;
    }
}
