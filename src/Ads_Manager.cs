/*
 * Wraps the IronSource SDK for interstitial, rewarded video and banner ads. The private
 * constructor runs Start, which initialises the SDK and subscribes the reward and
 * interstitial-closed handlers. Start also loads a bottom banner and hides it at once. Most show,
 * load and banner calls go ahead only while the RemoveAds player preference is 0. SDK callbacks
 * are queued onto the main thread with Loom before any user callback runs.
 */
using UnityEngine;
using System;

public class Ads_Manager
{
	public static string uniqueUserId = "demoUserUnity";

	public bool isCloseVideoAds = false;

	private static Ads_Manager _instance;

	private float Time_StartAds, Time_ResumeAds, Time_ResultAds;
	private float Time_FirstCoolTime;

	private bool isInterstialLoaded;
	private bool isVideoLoaded;

	private bool InterstitialHandlerSet;
	private bool VideoHandlerSet;
	private bool alreadyRequestVideo;

	public Action OnRewardVideoSucess;
	public Action OnInterstitialAdClose;

	#region BannerView
	private bool bannerViewhandler;
	private bool isShowBannerView = false;
	public bool bannerViewLoaded = false;
	#endregion

	public static string appKey = "YOUR_IRONSOURCE_APP_KEY";

	public float startUpAdsTime = 0;
	public float resumeAdsTime = 0;
	public float resultAdsTime = 0;

	public float AdsTime = 0;

	private Ads_Manager()
	{
		RequestVideo ();

		Start ();
	}

	/// <summary>
	/// Hands out the Ads_Manager_Google singleton rather than an instance of this class.
	/// </summary>
	public static Ads_Manager_Google Instance()
	{
		return Ads_Manager_Google.Instance ();
	}

	void Start()
	{
		Debug.Log("MyAppStart Start called");

		IronSource.Agent.reportAppStarted ();
		IronSourceConfig.Instance.setClientSideCallbacks(true);

		string id = IronSource.Agent.getAdvertiserId();
		Debug.Log("IronSource.Agent.getAdvertiserId : " + id);
		Debug.Log("IronSource.Agent.validateIntegration");

		IronSource.Agent.validateIntegration();

		Debug.Log("unity version" + IronSource.unityVersion());

		// SDK init
		IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
		Debug.Log("IronSource.Agent.init");
		IronSource.Agent.setUserId (SystemInfo.deviceUniqueIdentifier);
		IronSource.Agent.init (appKey);

		IronSource.Agent.loadBanner (IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
		IronSource.Agent.hideBanner ();

		int Hour = DateTime.Now.Hour;
		int Min = DateTime.Now.Minute;
		int Sec = DateTime.Now.Second;

		// Seconds since midnight at start, e.g. 13:05:20 gives 47120.
		Time_FirstCoolTime = (Hour * 60 * 60) + (Min * 60) + Sec;
	}
				

	public void showStartAds()
	{
		float Time_Now = Time.realtimeSinceStartup;
		// The three show methods only forward to showInterstitialAds, which checks RemoveAds
		// again.
		int removeAds = PlayerPrefs.GetInt ("RemoveAds",0);
		if (removeAds == 0) {
				showInterstitialAds ();
		}
	}
	public void showResumeAds()
	{
		float Time_Now = Time.realtimeSinceStartup;
		int removeAds = PlayerPrefs.GetInt ("RemoveAds",0);
		if (removeAds == 0) {
				showInterstitialAds ();
		}
	}
	public void showResultAds()
	{
		float Time_Now = Time.realtimeSinceStartup;
		int removeAds = PlayerPrefs.GetInt ("RemoveAds",0);
		if (removeAds == 0) {
				showInterstitialAds ();
		}
	}

	public bool IsRewardVideoLoaded()
	{		
		return IronSource.Agent.isRewardedVideoAvailable();
	}

	public void ShowVideoAds()
	{
		if (IronSource.Agent.isRewardedVideoAvailable())
		{
			IronSource.Agent.showRewardedVideo ();
		}
		else
		{
			RequestVideo ();
		}
	}

	/// <summary>
	/// AdsTime is stamped even when no interstitial is ready; ViewInstAds counts only interstitials
	/// actually shown.
	/// </summary>
	public void showInterstitialAds()
	{
		int removeAds = PlayerPrefs.GetInt ("RemoveAds",0);
		if (removeAds == 0) {
			AdsTime = Time.realtimeSinceStartup;
			if (IronSource.Agent.isInterstitialReady ()) {
				int inst = PlayerPrefs.GetInt ("ViewInstAds", 0);
				PlayerPrefs.SetInt ("ViewInstAds", inst + 1);
				
				IronSource.Agent.showInterstitial ();
			}
		}
	}
	public bool IsInterstitialLoaded()
	{
		return IronSource.Agent.isInterstitialReady();
	}

	public void RequestInterstitial()
	{
		int removeAds = PlayerPrefs.GetInt ("RemoveAds",0);
		if (removeAds == 0) {
			
			IronSource.Agent.loadInterstitial ();
		}
	}

	public void RequestVideo()
	{
	}

	public void RewardedVideoAdRewardedEvent(IronSourcePlacement ssp)
	{
		// The reward callback is one-shot: it is cleared after running, so each rewarded video
		// needs its handler assigned again.
		Loom.QueueOnMainThread (() => {
			if (OnRewardVideoSucess != null) {
				OnRewardVideoSucess ();
				OnRewardVideoSucess = null;
			}
		});
	}

	public void InterstitialAdClosedEvent()
	{
		Debug.Log ("InterstitialClose000");
		
		Loom.QueueOnMainThread (() => {
			// A closed interstitial starts loading the next one before the close callback runs;
			// unlike the reward callback, that callback stays assigned.
			RequestInterstitial();
			Debug.Log ("InterstitialClose");

			if (OnInterstitialAdClose != null) {
				Debug.Log ("InterstitialClose22");
				OnInterstitialAdClose ();
			}
		});
	}

	#region BannerView

	public void RequestBanner()
	{
		
	}

	public void ShowBannerView()
	{
		int removeAds = PlayerPrefs.GetInt ("RemoveAds",0);
		if(removeAds == 0){
			IronSource.Agent.displayBanner ();
		}
	}

	public void HideBannerView()
	{
		int removeAds = PlayerPrefs.GetInt ("RemoveAds",0);
		if(removeAds == 0){
			IronSource.Agent.hideBanner ();
		}

	}
	
	#endregion

	/// <summary>
	/// Shows an interstitial with no RemoveAds or readiness check.
	/// </summary>
	public void ShowTestAds()
	{
		IronSource.Agent.showInterstitial ();
	}

	public bool CheckAdsTime()
	{
		float Time_Now = Time.realtimeSinceStartup;

		// True only when at least 30 seconds of real time have passed since all four timestamps;
		// e.g. with AdsTime 80 and now 100 it stays false until 110.
		if(Time_Now - startUpAdsTime >= 30 && Time_Now - resumeAdsTime >= 30 && Time_Now - resultAdsTime >= 30 && Time_Now - AdsTime >= 30){
			return true;
		}

		return false;
	}
}
