/*
 * Toggles a settings panel: one click adds the prefab as a child and the next destroys it, after
 * which the field reads null and a new panel can be created.
 */
using UnityEngine;

public class UISettingsButton : MonoBehaviour 
{
    public GameObject SettingsPrefab;

    private GameObject _settings;
    
    public void SettingsClick()
    {
        if (_settings == null)
        {
            _settings = NGUITools.AddChild(gameObject, SettingsPrefab);
        }else
        {
            NGUITools.Destroy(_settings);
        }
    }
}
