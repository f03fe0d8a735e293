// The start's `screen` command: the active dialogs, the running buffs and time warp, the labels' font, the text of every visible
// label, the fill of every part-filled sprite and the level selectors' stars.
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
    if (AbstractBuff.ExecutedBuffs.Count > 0)
      Console.WriteLine("[screen] buffs: " + string.Join(", ", AbstractBuff.ExecutedBuffs.Select(b => b.GetType().Name)));
    var warp = TimeWarpContoller.Instance;
    if (warp != null && warp.CurrentTimeWarps.Count > 0)
      Console.WriteLine(FormattableString.Invariant($"[screen] time warp: hero x{warp.CharacterTimeWarpFactor:0.00}, enemies x{warp.EnemyTimeWarpFactor:0.00}"));
    var font = Resources.Load<FontProfile>("DesignData/GUI/FontProfile").ReferenceFont.replacement;
    if (font != null) Console.WriteLine("[screen] font: " + font.name);
    foreach (var label in Object.FindObjectsOfType<UILabel>().OrderBy(l => l.GetHashCode()))
      if (label.enabled && label.alpha > 0f && !string.IsNullOrEmpty(label.text) && Drawn(label))
        Console.WriteLine("[screen] " + Path(label.transform) + ": " + label.text.Replace("\n", " / "));
    foreach (var sprite in Object.FindObjectsOfType<UIBasicSprite>().OrderBy(s => s.GetHashCode()))
      if (sprite.enabled && sprite.alpha > 0f && sprite.fillAmount < 1f)
        Console.WriteLine(FormattableString.Invariant($"[screen] {Path(sprite.transform)}: filled {sprite.fillAmount:0.00}"));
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
