using System;
using System.Linq;
using FMOD.Studio;
using UnityEngine;

/// <summary>
/// Plays the sounds of SoundControllerProfile through FMOD and keeps one music track playing. The
/// music and effects switches are GameSettings' own, so they are saved and read back on the next
/// start; GameSettings also keeps this object across scene loads.
/// </summary>
[RequireComponent(typeof(GameSettings))]
public class SoundController : MonoBehaviour
{
    private const float QuietMusicVolume = 0.3f;

    private SoundControllerProfile _profile;
    private GameSettings _settings;
    private EventInstance _music;
    private SoundControllerProfile.MusicSounds _musicType = SoundControllerProfile.MusicSounds.None;
    private bool _musicPaused;
    private bool _quietMusic;

    public static SoundController Instance { get; private set; }

    /// <summary>
    /// Raised with the new value whenever EffectsEnabled is set.
    /// </summary>
    public event Action<bool> OnEffectsVolumeChanged;

    public bool MusicPaused
    {
        get { return _musicPaused; }
        set
        {
            _musicPaused = value;
            if (_music != null)
                _music.setPaused(value);
        }
    }

    public bool QuietMusic
    {
        get { return _quietMusic; }
        set
        {
            _quietMusic = value;
            if (_music != null)
                _music.setVolume(value ? QuietMusicVolume : 1f);
        }
    }

    public bool MusicEnabled
    {
        get { return _settings.EnableMusic; }
        set
        {
            if (value == _settings.EnableMusic)
                return;
            _settings.EnableMusic = value;
            PlayMusic();
        }
    }

    public bool EffectsEnabled
    {
        get { return _settings.EnableSound; }
        set
        {
            _settings.EnableSound = value;
            if (OnEffectsVolumeChanged != null)
                OnEffectsVolumeChanged(value);
        }
    }

    public static void Init()
    {
        if (Instance == null)
            new GameObject("SoundController").AddComponent<SoundController>();
    }

    void Awake()
    {
        Instance = this;
        _settings = GetComponent<GameSettings>();
        _profile = Resources.Load<SoundControllerProfile>("DesignData/SoundControllerProfile");
    }

    /// <summary>
    /// The index is a value of the type's own enum. Returns the started sound, or null while effects
    /// are off or when the profile has no such sound.
    /// </summary>
    public EventInstance PlaySound(SoundControllerProfile.SoundType type, int index = 0)
    {
        return EffectsEnabled ? Play(type, index) : null;
    }

    /// <summary>
    /// The same track goes on playing unless restart is asked for.
    /// </summary>
    public void SetMusic(SoundControllerProfile.MusicSounds music, bool restart = false)
    {
        if (music == _musicType && !restart)
            return;
        _musicType = music;
        PlayMusic();
    }

    public void StopMusic()
    {
        SetMusic(SoundControllerProfile.MusicSounds.None);
    }

    /// <summary>
    /// Stops the track that plays and starts the current one afresh if music is on.
    /// </summary>
    private void PlayMusic()
    {
        if (_music != null)
            _music.stop(STOP_MODE.ALLOWFADEOUT);
        _music = MusicEnabled ? Play(SoundControllerProfile.SoundType.Music, (int) _musicType) : null;
        MusicPaused = _musicPaused;
        QuietMusic = _quietMusic;
    }

    private EventInstance Play(SoundControllerProfile.SoundType type, int index)
    {
        var sound = Sounds(type).FirstOrDefault(s => s.GenericType == index);
        if (sound == null)
            return null;
        var folder = _profile.SoundTypesMap.FirstOrDefault(s => s.Type == type);
        var instance = new EventInstance((folder != null ? folder.Name : type.ToString()) + "/" + sound.Name);
        instance.start();
        return instance;
    }

    private SoundControllerProfile.GenericSoundElement[] Sounds(SoundControllerProfile.SoundType type)
    {
        switch (type)
        {
            case SoundControllerProfile.SoundType.Atack:
                return _profile.AtackSoundsMap;
            case SoundControllerProfile.SoundType.Block:
                return _profile.BlockSoundsMap;
            case SoundControllerProfile.SoundType.Damage:
                return _profile.DamageSoundsMap;
            case SoundControllerProfile.SoundType.Music:
                return _profile.MusicSoundsMap;
            case SoundControllerProfile.SoundType.Props:
                return _profile.PropsSoundsMap;
            case SoundControllerProfile.SoundType.Buffs:
                return _profile.SkillsSoundsMap;
            case SoundControllerProfile.SoundType.Gui:
                return _profile.GuiSoundsMap;
            default:
                return _profile.BackgroundSoundsMap;
        }
    }
}
