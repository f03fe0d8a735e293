/*
 * Debug keyboard shortcuts: Space pauses through Time.timeScale, F1 toggles every UI panel and the
 * cursor, and number and letter keys apply buff profiles loaded from Resources to the character.
 */
using System.Linq;

using UnityEngine;

public class DebugControls : MonoBehaviour
{
    private bool _uiEnabled = true;
    private KeyCode[] _keyCodes;
    private BuffProfile[] _buffProfiles;
    private bool _gamePaused;

    private void Start()
    {
        // The i-th key applies the i-th loaded profile, so only the first 20 profiles can be
        // reached.
        _keyCodes = new[]
        {
            KeyCode.Alpha1,
            KeyCode.Alpha2,
            KeyCode.Alpha3,
            KeyCode.Alpha4,
            KeyCode.Alpha5,
            KeyCode.Alpha6,
            KeyCode.Alpha7,
            KeyCode.Alpha8,
            KeyCode.Alpha9,
            KeyCode.Alpha0,
            KeyCode.Q,
            KeyCode.W,
            KeyCode.E,
            KeyCode.R,
            KeyCode.T,
            KeyCode.Y,
            KeyCode.U,
            KeyCode.I,
            KeyCode.O,
            KeyCode.P
        };

        // Only BuffProfile assets are kept, and their load order sets the key mapping.
        _buffProfiles = Resources.LoadAll<ScriptableObject>("DesignData/Buffs").OfType<BuffProfile>().ToArray();
    }

    private void Update()
    {
        // Until Global exists no shortcut works, pause included.
        if (Global.Instance == null)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            _gamePaused = !_gamePaused;
            Time.timeScale = _gamePaused ? 0 : 1;
        }

        if (Input.GetKeyDown(KeyCode.F1))
        {
            _uiEnabled = !_uiEnabled;
            // Passing true includes inactive children, so hidden panels toggle as well.
            foreach (var panel in UIRoot.list.SelectMany(l => l.GetComponentsInChildren<UIPanel>(true)))
            {
                panel.enabled = _uiEnabled;
            }

            Screen.showCursor = _uiEnabled;
        }

        // Bounded by the shorter array; the break applies at most one buff per frame.
        for (var i = 0; i < _buffProfiles.Length && i < _keyCodes.Length; i++)
        {
            if (Input.GetKeyDown(_keyCodes[i]))
            {
                var buff = _buffProfiles[i];
                buff.CreateBuff(Global.Instance.Character.gameObject);
                break;
            }
        }
    }
}
