// Stand-in for the Google Analytics plug-in: GoogleAnalyticsV3, which prints each hit to the log and sends nothing.
using UnityEngine;

/// <summary>
/// Hits are only logged, whatever dryRun holds; the real plug-in sends them unless dryRun is set.
/// </summary>
public class GoogleAnalyticsV3 : MonoBehaviour
{
  public static GoogleAnalyticsV3 instance;

  public bool dryRun;

  private void Awake()
  {
    instance = this;
  }

  public void StartSession()
  {
    Hit("session start");
  }

  public void StopSession()
  {
    Hit("session stop");
  }

  public void DispatchHits()
  {
    Hit("dispatch");
  }

  public void LogScreen(string title)
  {
    Hit("screen " + title);
  }

  public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value = 0)
  {
    Hit("event " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
  }

  public void LogException(string exceptionDescription, bool isFatal)
  {
    Hit("exception " + (isFatal ? "(fatal) " : "") + exceptionDescription);
  }

  private void Hit(string hit)
  {
    Debug.Log("[Analytics] " + hit);
  }
}
