/*
 * Keeps an editable copy of a background profile's layer list and custom-background list for the
 * LevelBackground on the same object, and passes scene-mode changes on to that background.
 * CheckProfile pulls both lists from a newly assigned profile and uses PrevBackgroundProfile to
 * tell whether the profile changed. SaveProfile and SaveLayersToProfile write the lists back.
 * Lists are assigned by reference in both directions, so afterwards the builder and the profile
 * hold the same list objects.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(LevelBackground))]
public class BackgroundBuilder : MonoBehaviour
{
    private CommonMaterialPropertiesMap.SceneTypeMap.SceneMode _sceneMode;
    public LevelBackgroundProfile BackgroundProfile;
    private LevelBackground _background;
    public List<LevelBackgroundProfile.Layer> Layers = new List<LevelBackgroundProfile.Layer>();
    public List<LevelBackgroundProfile.CustomBackgroundInfo> CustomBackgrounds = new List<LevelBackgroundProfile.CustomBackgroundInfo>();

    public CommonMaterialPropertiesMap.SceneTypeMap.SceneMode SceneMode
    {
        get { return _sceneMode; }
        set
        {
            // Setting the same mode returns early, so Background is not looked up or touched.
            if (value == _sceneMode)
                return;
            _sceneMode = value;
            if (Background != null)
                Background.SceneMode = _sceneMode;
        }
    }

    public LevelBackgroundProfile PrevBackgroundProfile { get; private set; }

    public LevelBackground Background
    {
        // Looked up once and cached; RequireComponent keeps the component present on this object.
        get { return _background ?? (_background = GetComponent<LevelBackground>()); }
    }

    public void SaveLayersToProfile()
    {
        if (BackgroundProfile == null)
            return;
        BackgroundProfile.Layers = Layers;
    }

    public void CheckProfile()
    {
        // Calling this again with an unchanged profile keeps the lists already being edited.
        if (BackgroundProfile == PrevBackgroundProfile)
            return;
        PrevBackgroundProfile = BackgroundProfile;

        // A null profile or a null list gives a fresh empty list, so neither list becomes null
        // here.
        if (PrevBackgroundProfile != null && PrevBackgroundProfile.Layers != null)
            Layers = PrevBackgroundProfile.Layers;
        else
            Layers = new List<LevelBackgroundProfile.Layer>();

        if (PrevBackgroundProfile != null && PrevBackgroundProfile.CustomBackgrounds != null)
            CustomBackgrounds = PrevBackgroundProfile.CustomBackgrounds;
        else
            CustomBackgrounds = new List<LevelBackgroundProfile.CustomBackgroundInfo>();
    }

    public void SaveProfile()
    {
        // Unlike SaveLayersToProfile, this also records the profile as the previous one, so a
        // later CheckProfile will not reload from it.
        PrevBackgroundProfile = BackgroundProfile;
        if (BackgroundProfile == null)
            return;
        BackgroundProfile.Layers = Layers;
        BackgroundProfile.CustomBackgrounds = CustomBackgrounds;
    }
}
