/*
 * Keeps the music and sound toggles, persisted in PlayerPrefs. Awake publishes the component as
 * the static Instance, keeps it across scene loads and reads the stored values. Each setter writes
 * its value back at once.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour
{
    private bool _enableMusic;
    private bool _enableSound;

    public static GameSettings Instance { get; private set; }

    public bool EnableMusic
    {
        get { return _enableMusic; }

        set
        {
            _enableMusic = value;
            PlayerPrefs.SetInt("EnableMusic", _enableMusic ? 1 : 0);
        }
    }

    public bool EnableSound
    {
        get { return _enableSound; }

        set
        {
            _enableSound = value;
            PlayerPrefs.SetInt("EnableSound", _enableSound ? 1 : 0);
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(transform.root.gameObject);
        Instance = this;
        LoadSettings();
    }

    public void LoadSettings()
    {
        // Missing keys default to 1, so both toggles start enabled.
        _enableMusic = PlayerPrefs.GetInt("EnableMusic", 1) != 0 ? true : false;
        _enableSound = PlayerPrefs.GetInt("EnableSound", 1) != 0 ? true : false;
    }
}
