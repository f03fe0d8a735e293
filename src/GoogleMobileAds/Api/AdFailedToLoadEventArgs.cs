/*
 * Event arguments that carry one settable text Message for ad-load failure events.
 */
using System;

namespace GoogleMobileAds.Api
{
  public class AdFailedToLoadEventArgs : EventArgs
  {
    public string Message { get; set; }
  }
}
