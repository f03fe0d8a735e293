/*
 * Shows the current game mode's localized name and icon, then destroys itself 2 s after the
 * warming profile's duration. Each LateUpdate hides the object group that Type excludes; All hides
 * nothing.
 */
using UnityEngine;

public class WarmingGUI : MonoBehaviour
{
    public enum ShownParts
    {
        All,
        FightOnly,
        ModeNameOnly,
    }
    
    public UIAtlas Atlas;

    public UILabel ModeName;
    public UISprite ModeTypeSprite;

    public GameObject[] FightObjects = new GameObject[0];
    public GameObject[] ModeNameObjects = new GameObject[0];


    /// <summary>
    /// Not serialized, so it starts at All unless code sets it.
    /// </summary>
    [System.NonSerialized]
    public ShownParts Type;

    private void Start()
    {
        Global global = Global.Instance;
        var mode = global.CurrentGameMode;
        

        if (ModeName != null)
        {
            // Falls back to the "mob" localization key when no game mode is set.
            ModeName.text = Localization.Get(mode == null ? "mob" : mode.ModeName);
        }


        if (mode != null && Atlas != null && ModeTypeSprite != null)
        {
            ModeTypeSprite.atlas = Atlas;
            ModeTypeSprite.spriteName = mode.IconName;
        }

        Destroy(gameObject, global.WarmingConfigProfile.Duration + 2);
    }

    private void LateUpdate()
    {
        if (Type == ShownParts.FightOnly)
        {
            foreach (var part in ModeNameObjects)
            {
                NGUITools.SetActive(part, false);
            }
        }

        if (Type == ShownParts.ModeNameOnly)
        {
            foreach (var part in FightObjects)
            {
                NGUITools.SetActive(part, false);
            }
        }
    }
}
