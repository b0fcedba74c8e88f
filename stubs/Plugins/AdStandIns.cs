// Stand-in for the Chartboost and GoogleMobileAds (AdMob) plugins: only the members the game calls.
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		readonly string sName;

		public CBLocation(string name)
		{
			sName = name;
		}

		public override string ToString()
		{
			return sName;
		}
	}

	public static class Chartboost
	{
		static HashSet<string> cached = new HashSet<string>();

		/// <summary>
		/// Ignored here: after a show the location stays uncached until cacheInterstitial runs
		/// again, while the real SDK with auto-caching on fetches the next ad itself.
		/// </summary>
		public static void setAutoCacheAds(bool autoCacheAds)
		{
		}

		public static void cacheInterstitial(CBLocation location)
		{
			cached.Add(location.ToString());
		}

		public static bool hasInterstitial(CBLocation location)
		{
			return cached.Contains(location.ToString());
		}

		public static void showInterstitial(CBLocation location)
		{
			if (!hasInterstitial(location))
				return;
			Debug.Log("Chartboost interstitial shown at " + location);
			cached.Remove(location.ToString());
		}
	}
}

namespace GoogleMobileAds.Common
{
	internal class InterstitialClient : IGoogleMobileAdsInterstitialClient
	{
		string sAdUnitId;
		bool bLoaded;

		public void CreateInterstitialAd(string adUnitId)
		{
			sAdUnitId = adUnitId;
		}

		/// <summary>
		/// Loads at once here, with no network request.
		/// </summary>
		public void LoadAd(AdRequest request)
		{
			bLoaded = sAdUnitId != null;
		}

		public bool IsLoaded()
		{
			return bLoaded;
		}

		public void ShowInterstitial()
		{
			if (!bLoaded)
				return;
			Debug.Log("AdMob interstitial shown: " + sAdUnitId);
			bLoaded = false;
		}

		public void DestroyInterstitial()
		{
			sAdUnitId = null;
			bLoaded = false;
		}
	}
}

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdSize
	{
		public int Width, Height;

		public AdSize(int width, int height)
		{
			Width = width;
			Height = height;
		}
	}

	public class InterstitialAd
	{
		IGoogleMobileAdsInterstitialClient client = new InterstitialClient();

		public InterstitialAd(string adUnitId)
		{
			client.CreateInterstitialAd(adUnitId);
		}

		public void LoadAd(AdRequest request)
		{
			client.LoadAd(request);
		}

		public bool IsLoaded()
		{
			return client.IsLoaded();
		}

		public void Show()
		{
			client.ShowInterstitial();
		}

		public void Destroy()
		{
			client.DestroyInterstitial();
		}
	}
}
