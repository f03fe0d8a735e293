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
    internal static int frameCount { get; private set; }

    internal static void Advance()
    {
      frameCount++;
      unscaledDeltaTime = FrameStep;
      deltaTime = FrameStep * timeScale;
      time += deltaTime;
    }
  }
}
