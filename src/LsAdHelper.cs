/*
 * Puts three ad networks behind one component: Unity Ads and Vungle for rewarded plays, and AdMob
 * for interstitials and a bottom banner. Awake publishes the instance through Static, and Start
 * initializes the SDKs, hooks the Vungle events and starts the first interstitial request, so the
 * play methods must not run before Start. PlayAds and the Unity Ads and Vungle handlers share
 * callbackPlayAds, which reports whether a view completed. AdMob reports through
 * callbackAdmobClosed, and adMobRequested allows one interstitial request in flight at a time.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using GoogleMobileAds;
using GoogleMobileAds.Api;



public class LsAdHelper : MonoBehaviour
{

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before the component wakes and after it
	/// is destroyed. A second instance overwrites it.
	/// </summary>
	public static LsAdHelper Static = null;

    const string appId_UnityAds = "YOUR_UNITY_ADS_GAME_ID";
    const string appId_UnityAdsIOS = "YOUR_UNITY_ADS_GAME_ID_IOS";
    const string zoneId_UnityAds = null;
    const string appId_Vungle = "YOUR_VUNGLE_APP_ID";
    const string appId_VungleIOS = "YOUR_VUNGLE_APP_ID_IOS";

	const string constAdmobIdInterstitial = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
	const string constAdmobIdBanner = "YOUR_ADMOB_BANNER_UNIT_ID";


    bool isReadyBungle = false;
    Dictionary<string, object> dicOption = new Dictionary<string, object>();
    List<Action> listPlayMethod = new List<Action>();

    Action<bool> callbackPlayAds;
	bool bannerLoaded = false;
	int playCount = 0;
	int playCountAdMob = 0;

	BannerView bannerView = null;
	InterstitialAd interstitial = null;
	Action<bool> callbackAdmobClosed = null;
	/// <summary>
	/// The Vungle handlers are kept in fields so OnDestroy can unsubscribe the same delegate
	/// instances that Start added.
	/// </summary>
	Action<bool> eventVunglePlayable;
	Action<AdFinishedEventArgs> eventVungleFinished;

    void Awake()
    {
        Static = this;
    }
	void OnDestroy()
	{
		Static = null;
		Vungle.adPlayableEvent -= eventVunglePlayable;
		Vungle.onAdFinishedEvent -= eventVungleFinished;
	}


	void Start()
	{
        Vungle.init(appId_Vungle, appId_Vungle, "");
        Advertisement.Initialize(appId_UnityAds, false);
        
        Vungle.adPlayableEvent += eventVunglePlayable = (bool isAdAvailable) => {
             this.isReadyBungle = isAdAvailable;
         };
        
        // A Vungle finish reports IsCompletedView to whichever callback the last PlayAds stored.
        Vungle.onAdFinishedEvent += eventVungleFinished = (AdFinishedEventArgs finishedEventArgs) => {
            if (callbackPlayAds != null)
                callbackPlayAds(finishedEventArgs.IsCompletedView);
        };

        RequestAdmob();
    }

    public bool IsThereAds()
    {
        return Vungle.isAdvertAvailable() || Advertisement.IsReady();
    }

    /// <summary>
    /// Unity Ads takes priority, and Vungle is used only when Unity Ads is not ready. When neither
    /// is ready the method returns without calling inCallback, so the caller gets no answer.
    /// interstitial must already exist, which Start guarantees.
    /// </summary>
    public void PlayAds(Action<bool> inCallback)
    {
        bool isReadyAdmob = interstitial.IsLoaded();
        bool isReadyUnityAds = Advertisement.IsReady();
        callbackPlayAds = inCallback;
        listPlayMethod.Clear();

        if (Advertisement.IsReady())
        {
            Play_UnityAds();
            return;
        }
        
        if (Vungle.isAdvertAvailable())
        {
            Play_Vungle();
            return;
        }
    }

    /// <summary>
    /// When no interstitial is loaded, the callback gets true at once, as if the ad had been shown.
    /// The AdMob counter rises either way.
    /// </summary>
    public void PlayAdsAdMob(Action<bool> inCallback)
    {
        
        bool isLoadedAdmob = interstitial.IsLoaded();
        callbackPlayAds = inCallback;
        if (isLoadedAdmob)
        {
            ShowAdmob(inCallback);
        }
        else
        {
            if (inCallback != null)
                inCallback(true);
        }

		playCountAdMob++;
    }

    void Play_Vungle()
    {
        dicOption.Clear();
        // Requests an incentivized Vungle play, and the result arrives through
        // eventVungleFinished.
        dicOption.Add("incentivized", true);
        Vungle.playAdWithOptions(dicOption);
    }

    void Play_UnityAds()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = Callback_UnityAds;
        Advertisement.Show(null, options);
    }

    void Callback_UnityAds(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                if (callbackPlayAds != null)
                    callbackPlayAds(true);
                break;
            case ShowResult.Failed:
            case ShowResult.Skipped:
                if (callbackPlayAds != null)
                    callbackPlayAds(false);
                break;
        }
    }

	/// <summary>
	/// A fresh interstitial is requested right away so the next show has one loading; the stored
	/// close callback then gets true.
	/// </summary>
	void EventAdmobClosed(object sender, EventArgs args)
	{
		RequestAdmob();

		if (callbackAdmobClosed != null)
			callbackAdmobClosed(true);
	}
	/// <summary>
	/// Both load outcomes clear adMobRequested so a later RequestAdmob can run again. After a
	/// successful load, that call would destroy the loaded ad and fetch a new one.
	/// </summary>
	void EventAdmobLoadFailed(object sender, AdFailedToLoadEventArgs args)
	{
		adMobRequested = false;
	}
	void EventAdmobLoaded(object sender, EventArgs args)
	{
		adMobRequested = false;
	}

	/// <summary>
	/// Builds the banner once until DestroyBanner; later calls return early, so size and position come
	/// from the first call.
	/// </summary>
	public void LoadBanner()
	{
		if (bannerLoaded)
			return;

		bannerView = new BannerView(constAdmobIdBanner, AdSize.Banner, AdPosition.Bottom);

		AdRequest request = new AdRequest.Builder().Build();
		bannerView.LoadAd(request);

		bannerLoaded = true;
	}

	public void ShowBanner()
	{
		if (bannerLoaded)
		{
			bannerView.Show();
		}
	}
	/// <summary>
	/// bannerView is only created by LoadBanner, so HideBanner and DestroyBanner expect LoadBanner
	/// to have run. DestroyBanner clears bannerLoaded so the next LoadBanner builds a fresh view.
	/// </summary>
	public void HideBanner()
	{
		bannerView.Hide();
	}
	public void DestroyBanner()
	{
		bannerView.Destroy();
		bannerLoaded = false;
	}

	[HideInInspector]
	public bool adMobRequested = false;
	
	/// <summary>
	/// Returns early while a request is pending. Otherwise the old interstitial is destroyed before
	/// a new one replaces it, and the three handlers are attached to the new instance.
	/// </summary>
	public void RequestAdmob()
	{
		if (adMobRequested)
			return;

		if (interstitial != null)
			interstitial.Destroy();
		interstitial = new InterstitialAd(constAdmobIdInterstitial);

		// Called when the ad is closed.
		interstitial.OnAdClosed += EventAdmobClosed;
		// Called when an ad request failed to load.
		interstitial.OnAdFailedToLoad += EventAdmobLoadFailed;
		// Called when an ad request has successfully loaded.
		interstitial.OnAdLoaded += EventAdmobLoaded;
	
		AdRequest request = new AdRequest.Builder()
			.Build();
		interstitial.LoadAd(request);

		adMobRequested = true;
	}


	/// <summary>
	/// Stores inCallback for EventAdmobClosed. If nothing is loaded, a request starts unless one is
	/// already pending, and the callback gets true immediately, so the caller continues as if an ad
	/// had closed.
	/// </summary>
	public void ShowAdmob(Action<bool> inCallback)
	{
		callbackAdmobClosed = inCallback;

		if (interstitial.IsLoaded())
		{
			interstitial.Show();
		}
		else
		{
			if (!adMobRequested) RequestAdmob();
			
			if (inCallback != null)
				inCallback(true);
		}
	}
}
