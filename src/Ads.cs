/*
 * Wraps interstitial ads from Chartboost and Google Mobile Ads, and skips loading and showing when
 * the "AdsRemoved" preference is set. A Chartboost ad is cached at Start. An AdMob interstitial is
 * requested only when OnPrepareAdmob is called, and it must have finished loading before
 * OnShowAdmob displays it.
 */
using System;
using UnityEngine;

using GoogleMobileAds.Api;

public class Ads : MonoBehaviour {

    bool adsRemoved;

    InterstitialAd admobAd;

    // Use this for initialization
    void Start () {
        // Read only here, so a later change to the stored flag takes effect on the next Start.
        adsRemoved = Convert.ToBoolean(PlayerPrefs.GetInt("AdsRemoved", 0));

        OnPrepareChartboost();
    }


    // For chartboost ads
    public void OnPrepareChartboost()
    {
        if (!adsRemoved)
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
    }

    public void OnPrepareAdmob()
    {
        if (!adsRemoved)
            AdmobRequestInterstitial();
    }

    public bool IsChartboostPrepared()
    {
        // Reports the cache state whether or not ads are removed.
        return ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default);
    }

    public void OnShowChartboost()
    {
        if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default) && !adsRemoved)
            ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
    }

    public void OnShowAdmob()
    {
        if (admobAd != null && admobAd.IsLoaded() && !adsRemoved)
            admobAd.Show();
    }
    
    // For admob ads
    private void AdmobRequestInterstitial()
    {
        string adUnitId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";

        // Create an interstitial.
        admobAd = new InterstitialAd(adUnitId);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();

        // Load the interstitial with the request.
        admobAd.LoadAd(request);
    }

    void OnDestroy()
    {
        // Releases the native ad object held by the plugin.
        if (admobAd != null)
            admobAd.Destroy();
    }
}
