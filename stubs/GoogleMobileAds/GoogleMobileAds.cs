// Stand-in for the Google Mobile Ads (AdMob) Unity plug-in: an interstitial loads on the next frame and, once shown, closes on the next frame; banners only log.
using System;

namespace GoogleMobileAds
{
	internal static class Placeholder { }
}

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public int Width { get; private set; }
		public int Height { get; private set; }

		public AdSize(int width, int height) { Width = width; Height = height; }
	}

	public enum AdPosition { Top, Bottom }

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class BannerView
	{
		readonly string adUnitId;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			this.adUnitId = adUnitId;
			UnityEngine.Debug.Log("AdMob: BannerView " + adUnitId + " " + adSize.Width + "x" + adSize.Height + " " + position);
		}

		public void LoadAd(AdRequest request) { UnityEngine.Debug.Log("AdMob: banner LoadAd " + adUnitId); }
		public void Show() { UnityEngine.Debug.Log("AdMob: banner Show " + adUnitId); }
		public void Hide() { UnityEngine.Debug.Log("AdMob: banner Hide " + adUnitId); }
		public void Destroy() { UnityEngine.Debug.Log("AdMob: banner Destroy " + adUnitId); }
	}

	public class InterstitialAd
	{
		readonly string adUnitId;
		bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

		public void LoadAd(AdRequest request)
		{
			UnityEngine.Debug.Log("AdMob: interstitial LoadAd " + adUnitId);
			PluginRunner.NextFrame(() =>
			{
				loaded = true;
				if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded() { return loaded; }

		/// <summary>Releases the ad; it shows no more.</summary>
		public void Destroy()
		{
			loaded = false;
			UnityEngine.Debug.Log("AdMob: interstitial Destroy " + adUnitId);
		}

		/// <summary>Shows the loaded ad; it is watched and closed on the next frame. An interstitial shows once.</summary>
		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			UnityEngine.Debug.Log("AdMob: interstitial Show " + adUnitId);
			PluginRunner.NextFrame(() =>
			{
				UnityEngine.Debug.Log("AdMob: interstitial closed " + adUnitId);
				if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
			});
		}
	}
}
