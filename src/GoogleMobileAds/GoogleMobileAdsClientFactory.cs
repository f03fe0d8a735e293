/*
 * Builds the banner and interstitial ad clients, always returning the Android implementations
 * wired to the caller's listener.
 */
using GoogleMobileAds.Common;

namespace GoogleMobileAds
{
  class GoogleMobileAdsClientFactory
  {
    #region IGoogleMobileAdsClient factory methods

    internal static IGoogleMobileAdsBannerClient GetGoogleMobileAdsBannerClient(
      IAdListener listener)
    {
      // Each call creates a new client, so nothing is cached or shared between callers.
      return new GoogleMobileAds.Android.AndroidBannerClient(listener);
    }

    internal static IGoogleMobileAdsInterstitialClient GetGoogleMobileAdsInterstitialClient(
      IAdListener listener)
    {
      return new GoogleMobileAds.Android.AndroidInterstitialClient(listener);
    }
    #endregion
    }
} // namespace GoogleMobileAds
