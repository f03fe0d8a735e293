// The start's builder of the combat scene (see Scenes.cs).
using UnityEngine;

public static partial class Scenes
{
  /// <summary>"CombatScene": Global and what the combat code finds in the scene.</summary>
  private static void CombatScene()
  {
  }
}
