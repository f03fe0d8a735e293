using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
	/// <summary>
	/// Check IsLoaded before ShowInterstitial, because showing acts on a loaded ad.
	/// </summary>
	internal interface IGoogleMobileAdsInterstitialClient
	{
		// Create an interstitial ad.
		void CreateInterstitialAd(string adUnitId);

		// Load an ad for the specified request.
		void LoadAd(AdRequest request);

		// Indicates whether the interstitial has loaded.
		bool IsLoaded();

		// Show the loaded interstitial.
		void ShowInterstitial();

		// Destroys the interstitial.
		void DestroyInterstitial();
	}
}
