// The start's builder of the combat scene (see Scenes.cs).
using UnityEngine;

public static partial class Scenes
{
  /// <summary>"CombatScene": Global and what the combat code finds in the scene.</summary>
  private static void CombatScene()
  {
    // Global first: its Start makes the hero that the other parts' Start read.
    Prefab("Scenes/Combat/Global", null);
    // The hero placed in the scene only marks the spot where Global makes the real one (Global.cs:540)
    // and is removed by it; it is switched off, so it never runs.
    var hero = new GameObject("Character").AddComponent<MainCharacter>();
    hero.enabled = hero.EventTimer.enabled = false;
    Prefab("Scenes/Combat/CombatCamera", null);
    var hud = Prefab("Scenes/Combat/HUD", null);
    // The timed mode's clock; its GuiMarker hides it in the other modes.
    Prefab("GUI/Combat/TimeModeWidget", hud.transform.Find("NearRoot"));
    new GameObject("ShadowMap").AddComponent<ShadowMap>().ShadowPrefab = Resources.Load<GameObject>("FX/Shadow");
    new GameObject("Floor").AddComponent<Floor>();
    new GameObject("FxPlane").AddComponent<FxPlane>();
    new GameObject("DebugControls").AddComponent<DebugControls>();
  }
}
