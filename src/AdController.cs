using System;
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using UnityEngine;
using Object = UnityEngine.Object;

public class AdController : MonoBehaviour
{
	private const string AdUnitId = "ca-app-pub-0000000000000000/0000000000";
	
	
	private BannerView _currentBanner;
	
	public enum AdBannerType
	{
		None,
		PauseScreen,
		WinDialog,
		LoseDialog,
		LevelInfo
	}
	
	/// <summary>
	/// Sized to the enum count: one slot per type, None included.
	/// </summary>
	private readonly Dictionary<AdBannerType, BannerView> _banners = new Dictionary<AdBannerType, BannerView>(Enum.GetValues(typeof(AdBannerType)).Length);

	public static AdController Instance { get; private set; }
	
	public AdBannerType CurrentBannerType { get; private set; }

	public static void Init(GameObject gameObject)
	{
		if (Instance != null)
		{
			return;
		}
		gameObject.AddComponent<AdController>();
	}

	private void Awake()
	{
		Instance = this;
		// The cast assumes the enum values run from 0 to count-1 without gaps. None also gets a
		// banner, which is kept as a spare.
		int count = Enum.GetValues(typeof(AdBannerType)).Length;
		for (var i = 0; i < count; i++)
		{
			var adBannerType = (AdBannerType)i;
			_banners[adBannerType] = null;
			RequestBanner(adBannerType);
		}
	}

	private void OnDestroy()
	{
		// Clears the static only if it still points here, so a newer controller is not lost.
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void InternalShowBanner(AdBannerType adBannerType)
	{
		// After purchases no banner is shown; a hide still hides the one that is up.
		if (adBannerType != AdBannerType.None && BillingController.Instance != null && BillingController.Instance.HasCompletePurchases)
		{
			return;
		}

		// Set before the async request so its callback can tell whether it was superseded.
		CurrentBannerType = adBannerType;
		if (_currentBanner != null)
		{
			_currentBanner.Hide();
		}
		_currentBanner = null;
		if (adBannerType == AdBannerType.None)
		{
			return;
		}

		var banner = _banners[adBannerType];
		if (banner != null)
		{
			banner.Show();
			_currentBanner = banner;
			return;
		}
		RequestBanner(adBannerType, delegate(BannerView requiredBanner)
		{
			if (requiredBanner == null)
			{
				return;
			}
			// A later show or hide asked for a different type.
			if (CurrentBannerType != adBannerType)
			{
				return;
			}
			_currentBanner = requiredBanner;
			requiredBanner.Show();
		});
	}

	public void InternalHideBanner()
	{
		InternalShowBanner(AdBannerType.None);
	}

	public static void ShowBanner(AdBannerType adBannerType)
	{
		if (Instance == null)
		{
			return;
		}
		Instance.InternalShowBanner(adBannerType);
	}

	public static void HideBanner()
	{
		if (Instance == null)
		{
			return;
		}
		Instance.InternalHideBanner();
	}

	private void RequestBanner(AdBannerType adBannerType, Action<BannerView> callback = null)
	{
		var bannerView = new BannerView(AdUnitId, AdSize.SmartBanner, AdPosition.Bottom);
		bannerView.AdLoaded += (sender, args) =>
		{
			var banner = sender as BannerView;
			if (banner == null)
			{
				callback.UseCallback(null);
				return;
			}
			// A freshly loaded banner appears by default, so keep it hidden until it is chosen.
			banner.Hide();
			var needSetNewBannerByRequest = false;
			var oldBanner = _banners[adBannerType];
			if (oldBanner != null)
			{
				// The replaced banner was on screen. Clear it so InternalShowBanner does not hide
				// a destroyed view, then show the new one.
				if (_currentBanner == oldBanner)
				{
					needSetNewBannerByRequest = true;
					_currentBanner = null;
				}
				oldBanner.Hide();
				oldBanner.Destroy();
			}
			_banners[adBannerType] = banner;
			
			if (needSetNewBannerByRequest)
			{
				InternalShowBanner(adBannerType);
			}
			callback.UseCallback(banner);
		};
		bannerView.AdFailedToLoad += (sender, args) =>
		{
			if (args != null)
			{
				Debug.Log("RequestBanner fails: " + args.Message);
			}
			// Null tells a waiting show request to give up; the slot keeps its old banner.
			callback.UseCallback(null);
		};
		bannerView.AdLeftApplication += HandleInterstitialLeftApplication;
		bannerView.LoadAd(CreateAdRequest());
	}

	private static AdRequest CreateAdRequest()
	{
		return new AdRequest.Builder()
			.AddTestDevice(AdRequest.TestDeviceSimulator)
			.AddTestDevice("0123456789ABCDEF0123456789ABCDEF")
			.AddKeyword("game")
			.SetGender(Gender.Male)
			.SetBirthday(new DateTime(1985, 1, 1))
			.TagForChildDirectedTreatment(false)
			.AddExtra("color_bg", "9B30FF")
			.Build();
	}

	private void HandleInterstitialLeftApplication(object sender, EventArgs args)
	{
		var banner = sender as BannerView;
		if (banner == null)
		{
			return;
		}
		var adBannerType = _banners.FirstOrDefault(x => x.Value == banner).Key;
		// The default key is None: the banner was not found, or it is the spare itself.
		if (adBannerType == AdBannerType.None)
		{
			return;
		}

		// Move the spare into the clicked slot, then request a new spare.
		var bannerForNone = _banners[AdBannerType.None];
		if (bannerForNone != null)
		{
			_banners[adBannerType] = bannerForNone;
		}
		else
		{
			RequestBanner(adBannerType);
		}
		RequestBanner(AdBannerType.None);
	}
}
