using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
	/// <summary>
	/// One banner per client: create it first, load an ad, then show, hide or destroy it.
	/// </summary>
	internal interface IGoogleMobileAdsBannerClient
	{
		// Create a banner with the specified position and size.
		void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

		// Load an ad for the specified request.
		void LoadAd(AdRequest request);

		// Show the loaded banner.
		void ShowBannerView();

		// Hide the loaded banner.
		void HideBannerView();

		// Destroys the banner.
		void DestroyBannerView();
	}
}
