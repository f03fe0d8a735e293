// The start's `screen` command: the active dialogs, the running buffs and time warp, the text of every visible
// label and the fill of every part-filled sprite.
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
    foreach (var label in Object.FindObjectsOfType<UILabel>().OrderBy(l => l.GetHashCode()))
      if (label.enabled && label.alpha > 0f && !string.IsNullOrEmpty(label.text))
        Console.WriteLine("[screen] " + Path(label.transform) + ": " + label.text.Replace("\n", " / "));
    foreach (var sprite in Object.FindObjectsOfType<UIBasicSprite>().OrderBy(s => s.GetHashCode()))
      if (sprite.enabled && sprite.alpha > 0f && sprite.fillAmount < 1f)
        Console.WriteLine(FormattableString.Invariant($"[screen] {Path(sprite.transform)}: filled {sprite.fillAmount:0.00}"));
  }

  private static string Path(Transform t)
  {
    return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
  }
}
