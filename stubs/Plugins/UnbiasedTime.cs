// Stand-in for the Unbiased Time plug-in: UnbiasedTime, whose clock is this machine's UTC clock.
using System;

public static class UnbiasedTime
{
  public static DateTime UtcNow
  {
    get { return DateTime.UtcNow; }
  }

  /// <summary>The plug-in reads the device's boot clock here; this machine's clock needs nothing.</summary>
  public static void Init()
  {
  }
}
