// The start's scene builders: each creates the root objects that the scene holds in the Unity player,
// with only the components and fields that the game's code needs there; larger parts come from
// prefabs in src/Resources.
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Scenes
{
  public const string First = "Loader";

  public static void Register()
  {
    Engine.RegisterScene(First, Loader);
    Engine.RegisterScene("Map", Map);
    Engine.RegisterScene("CombatScene", CombatScene);
  }

  /// <summary>The first scene: the main camera, GameLoader with its progress bar, and the server self-check.</summary>
  private static void Loader()
  {
    MainCamera("Main Camera");
    var loader = new GameObject("GameLoader").AddComponent<GameLoader>();
    loader.LoadProgress = Prefab("GUI/LoadProgress", loader.transform).GetComponent<UIProgressBar>();
    new GameObject("XmlRpcUnitTests").AddComponent<XmlRpcUnitTests>();
  }

  /// <summary>The map: the menus, the level map and its camera, the two UI roots.</summary>
  private static void Map()
  {
    // The menu first: its Start gives the map camera its profile before Map's Start moves that camera.
    Prefab("Scenes/Map/MainMenu", null);
    Prefab("Scenes/Map/Map", null);
    Prefab("Scenes/Map/UIRoot2D", null);
    Prefab("Scenes/Map/UIRoot3D", null);
  }

  private static Camera MainCamera(string name)
  {
    var go = new GameObject(name) { tag = "MainCamera" };
    return go.AddComponent<Camera>();
  }

  /// <summary>A live copy of a prefab from src/Resources, under its own name.</summary>
  private static GameObject Prefab(string path, Transform parent)
  {
    var prefab = Resources.Load<GameObject>(path);
    var go = (GameObject)Object.Instantiate(prefab);
    go.name = prefab.name;
    if (parent != null) go.transform.SetParent(parent, false);
    return go;
  }
}
