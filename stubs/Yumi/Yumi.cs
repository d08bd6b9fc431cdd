// Stand-in for the Yumi mediation SDK: video and interstitial are ready at once, show, reward and close; the banner shows and hides; each call is logged.
using System;
using UnityEngine;

public static class YumiMediationSDK_Unity
{
	public enum YumiMediationBannerPosition { Top, Bottom }

	static bool interstitialReady, videoReady;

	public static void initYumiMediationInterstitial(string placementId, string channelId, string versionId) { interstitialReady = true; Debug.Log("[Yumi] interstitial " + placementId + " ready"); }
	public static void loadYumiMediationVideo(string placementId, string channelId, string versionId) { videoReady = true; Debug.Log("[Yumi] video " + placementId + " ready"); }
	public static void initYumiMediationBanner(string placementId, string channelId, string versionId, YumiMediationBannerPosition position) { Debug.Log("[Yumi] banner " + placementId + " at " + position); }
	public static void loadAd(bool isSmartBanner) { Debug.Log("[Yumi] banner loaded"); }
	public static void hiddenYumiMediationBanner(bool hidden) { Debug.Log(hidden ? "[Yumi] banner hidden" : "[Yumi] banner shown"); }

	public static bool isInterstitialReady() { return interstitialReady; }
	/// <summary>
	/// Here this call and playVideo raise their events inside the call, before it returns; in the
	/// Yumi SDK the ad appears on screen and these events arrive later, once the user closes it.
	/// </summary>
	public static void present()
	{
		Debug.Log("[Yumi] interstitial shown and closed");
		YumiMediationSDKManager.Raise(YumiMediationSDKManager.yumiMediationInterstitialWillDismissScreenEvent);
	}

	public static bool isVideoReady() { return videoReady; }
	public static void playVideo()
	{
		Debug.Log("[Yumi] video shown, rewarded, closed");
		YumiMediationSDKManager.Raise(YumiMediationSDKManager.yumiMediationVideoDidRewardEvent);
		YumiMediationSDKManager.Raise(YumiMediationSDKManager.yumiMediationVideoDidCloseEvent);
	}
}

public static class YumiMediationSDKManager
{
	public static Action yumiMediationInterstitialWillDismissScreenEvent, yumiMediationVideoDidRewardEvent, yumiMediationVideoDidCloseEvent;
	internal static void Raise(Action a) { if (a != null) a(); }
}
