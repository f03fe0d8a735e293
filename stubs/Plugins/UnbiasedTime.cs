// Stand-in for the Unbiased Time plug-in: UnbiasedTime, a clock that never runs back and runs with the game's frames.
using System;
using UnityEngine;

public static class UnbiasedTime
{
  private const string LastTimeKey = "UnbiasedTime";
  private static DateTime _start;
  private static float _startTime;
  private static long _lastKept;

  public static DateTime UtcNow
  {
    get
    {
      if (_start == default(DateTime)) Init();
      var now = _start.AddSeconds(Time.unscaledTime - _startTime);
      // Kept once a second, so that the next start of the game begins no earlier than this one ended.
      if (now.Ticks - _lastKept >= TimeSpan.TicksPerSecond)
      {
        _lastKept = now.Ticks;
        PlayerPrefs.SetString(LastTimeKey, _lastKept.ToString());
      }
      return now;
    }
  }

  /// <summary>The plug-in reads the device's boot clock here; this clock starts again from the later of the machine's
  /// clock and the last time told.</summary>
  public static void Init()
  {
    long last;
    long.TryParse(PlayerPrefs.GetString(LastTimeKey, "0"), out last);
    _start = new DateTime(Math.Max(DateTime.UtcNow.Ticks, last), DateTimeKind.Utc);
    _startTime = Time.unscaledTime;
    _lastKept = _start.Ticks;
    var keeper = new GameObject("UnbiasedTime");
    UnityEngine.Object.DontDestroyOnLoad(keeper);
    keeper.AddComponent<Keeper>();
  }

  /// <summary>Keeps the time as the game quits, so that the next start goes on from there.</summary>
  private class Keeper : MonoBehaviour
  {
    private void OnApplicationQuit()
    {
      PlayerPrefs.SetString(LastTimeKey, UtcNow.Ticks.ToString());
    }
  }
}
