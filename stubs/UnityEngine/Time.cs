// Stand-in for the Unity engine: Time, a fixed step that the host sets, scaled by timeScale.
namespace UnityEngine
{
  public static class Time
  {
    /// <summary>The unscaled length of a frame (1/30 s unless the host says otherwise).</summary>
    public static float FrameStep { get; set; } = 1f / 30f;

    public static float timeScale { get; set; } = 1f;
    public static float deltaTime { get; private set; }
    public static float unscaledDeltaTime { get; private set; }
    public static float time { get; private set; }
    /// <summary>Game time since the start, not scaled (counted in double, so hours of frames keep it exact).</summary>
    public static float unscaledTime { get { return (float)_unscaledTime; } }
    internal static int frameCount { get; private set; }
    private static double _unscaledTime;

    internal static void Advance()
    {
      frameCount++;
      unscaledDeltaTime = FrameStep;
      _unscaledTime += FrameStep;
      deltaTime = FrameStep * timeScale;
      time += deltaTime;
    }
  }
}
