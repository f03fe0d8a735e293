// The start's `screen` command: the active dialogs and the text of every visible label.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Screenshot
{
  public static void Print()
  {
    Console.WriteLine("[screen] scene " + Application.loadedLevelName);
    if (MainMenuController.Instance != null)
      Console.WriteLine("[screen] dialogs: " + string.Join(", ", MainMenuController.Instance.Dialogs.Reverse().Where(d => d.Dialog != null).Select(d => d.Dialog.name)));
    foreach (var label in Object.FindObjectsOfType<UILabel>().OrderBy(l => l.GetHashCode()))
      if (label.enabled && label.alpha > 0f && !string.IsNullOrEmpty(label.text) && Drawn(label))
        Console.WriteLine("[screen] " + Path(label.transform) + ": " + label.text.Replace("\n", " / "));
    foreach (var selector in Object.FindObjectsOfType<LevelSelector>().OrderBy(s => s.GetHashCode()))
      Console.WriteLine("[screen] " + selector.name + " stars: " + selector.Stars.Count(s => s.gameObject.activeInHierarchy && s.spriteName == "Star_Full"));
  }

  /// <summary>A widget is drawn by the nearest panel above it, unless that panel is switched off.</summary>
  private static bool Drawn(UILabel label)
  {
    var panel = label.GetComponentInParent<UIPanel>();
    return panel == null || panel.enabled;
  }

  private static string Path(Transform t)
  {
    return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
  }
}
