// Stand-in for the Unity engine: Screen, whose size the host sets, and the device settings that hold state.
namespace UnityEngine
{
  public struct Resolution
  {
    public int width;
    public int height;

    public override string ToString()
    {
      return width + " x " + height;
    }
  }

  public static class Screen
  {
    public static int width { get; set; } = 1280;
    public static int height { get; set; } = 720;
    public static float dpi { get; set; } = 160f;
    public static bool showCursor { get; set; }
    public static int sleepTimeout { get; set; }

    public static Resolution[] resolutions
    {
      get { return new[] { new Resolution { width = width, height = height } }; }
    }

    public static void SetResolution(int w, int h, bool fullscreen)
    {
      width = w;
      height = h;
    }
  }

  public static class SleepTimeout
  {
    public const int NeverSleep = -1;
  }

  public static class SystemInfo
  {
    public static bool supportsGyroscope
    {
      get { return false; }
    }

    public static int systemMemorySize
    {
      get { return 2048; }
    }

    public static int processorCount
    {
      get { return System.Environment.ProcessorCount; }
    }
  }

  public static class QualitySettings
  {
    public static int currentLevel { get; private set; } = 3;

    public static void SetQualityLevel(int index, bool applyExpensiveChanges)
    {
      currentLevel = index;
    }
  }
}
