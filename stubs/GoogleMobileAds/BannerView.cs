// Stand-in for the AdMob plug-in: the banner API and its Android clients; a banner loads at once and reports it,
// and show, hide and destroy are logged.
using System;
using GoogleMobileAds.Common;
using UnityEngine;

namespace GoogleMobileAds.Api
{
  public class AdSize
  {
    public static readonly AdSize SmartBanner = new AdSize();
  }

  public class AdRequest
  {
    public const string TestDeviceSimulator = "SIMULATOR";

    /// <summary>
    /// Every setter ignores its argument, and Build gives an empty request, unlike the plug-in's
    /// builder, which carries these settings into the AdRequest.
    /// </summary>
    public class Builder
    {
      public Builder AddTestDevice(string deviceId)
      {
        return this;
      }

      public Builder AddKeyword(string keyword)
      {
        return this;
      }

      public Builder SetGender(Gender gender)
      {
        return this;
      }

      public Builder SetBirthday(DateTime birthday)
      {
        return this;
      }

      public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
      {
        return this;
      }

      public Builder AddExtra(string key, string value)
      {
        return this;
      }

      public AdRequest Build()
      {
        return new AdRequest();
      }
    }
  }

  public class BannerView : IAdListener
  {
    private readonly IGoogleMobileAdsBannerClient _client;

    public BannerView(string adUnitId, AdSize adSize, AdPosition position)
    {
      _client = GoogleMobileAdsClientFactory.GetGoogleMobileAdsBannerClient(this);
      _client.CreateBannerView(adUnitId, adSize, position);
    }

    public event EventHandler<EventArgs> AdLoaded;
    /// <summary>
    /// This stub never raises AdFailedToLoad or AdLeftApplication.
    /// </summary>
    public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
    public event EventHandler<EventArgs> AdLeftApplication;

    public void LoadAd(AdRequest request)
    {
      _client.LoadAd(request);
    }

    public void Show()
    {
      _client.ShowBannerView();
    }

    public void Hide()
    {
      _client.HideBannerView();
    }

    public void Destroy()
    {
      _client.DestroyBannerView();
    }

    void IAdListener.FireAdLoaded()
    {
      if (AdLoaded != null) AdLoaded(this, EventArgs.Empty);
    }
  }
}

namespace GoogleMobileAds.Common
{
  public interface IAdListener
  {
    void FireAdLoaded();
  }
}

namespace GoogleMobileAds.Android
{
  using GoogleMobileAds.Api;

  internal class AndroidBannerClient : IGoogleMobileAdsBannerClient
  {
    private static int _count;
    private readonly IAdListener _listener;
    private readonly int _id = ++_count;

    public AndroidBannerClient(IAdListener listener)
    {
      _listener = listener;
    }

    public void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position)
    {
      Debug.Log("[Ads] banner " + _id + " for " + adUnitId + " at the " + position);
    }

    /// <summary>A loaded banner shows until it is hidden, as AdMob's do.</summary>
    public void LoadAd(AdRequest request)
    {
      Debug.Log("[Ads] banner " + _id + " loaded");
      // Every load succeeds, and AdLoaded fires inside LoadAd, where AdMob loads over the network
      // and reports later.
      _listener.FireAdLoaded();
    }

    public void ShowBannerView()
    {
      Debug.Log("[Ads] banner " + _id + " shown");
    }

    public void HideBannerView()
    {
      Debug.Log("[Ads] banner " + _id + " hidden");
    }

    public void DestroyBannerView()
    {
      Debug.Log("[Ads] banner " + _id + " destroyed");
    }
  }

  internal class AndroidInterstitialClient : IGoogleMobileAdsInterstitialClient
  {
    private readonly IAdListener _listener;
    private bool _loaded;

    public AndroidInterstitialClient(IAdListener listener)
    {
      _listener = listener;
    }

    public void CreateInterstitialAd(string adUnitId)
    {
      Debug.Log("[Ads] interstitial for " + adUnitId);
    }

    public void LoadAd(AdRequest request)
    {
      _loaded = true;
      Debug.Log("[Ads] interstitial loaded");
      _listener.FireAdLoaded();
    }

    public bool IsLoaded()
    {
      return _loaded;
    }

    public void ShowInterstitial()
    {
      Debug.Log("[Ads] interstitial shown");
    }

    public void DestroyInterstitial()
    {
      _loaded = false;
      Debug.Log("[Ads] interstitial destroyed");
    }
  }
}
