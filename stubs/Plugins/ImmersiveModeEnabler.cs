// Stand-in for the Android immersive-mode plug-in: ImmersiveModeEnabler; there is no navigation bar to hide here.
using System;
using UnityEngine;

public class ImmersiveModeEnabler
{
  public static ImmersiveModeEnabler Instance { get; } = new ImmersiveModeEnabler();

  public void HideNavigationBar(Action onHidden)
  {
    Debug.Log("[ImmersiveMode] hide navigation bar");
    onHidden();
  }
}
