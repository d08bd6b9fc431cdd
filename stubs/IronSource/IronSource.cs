// Stand-in for the ironSource mediation SDK: a rewarded video is always available and rewards, an interstitial loads, shows and closes, a banner shows and hides; each call is logged.
using System;
using UnityEngine;

public class IronSourcePlacement
{
	readonly string name, rewardName;
	readonly int rewardAmount;
	public IronSourcePlacement(string placementName, string rewardName, int rewardAmount) { name = placementName; this.rewardName = rewardName; this.rewardAmount = rewardAmount; }
	public string getRewardName() { return rewardName; }
	public int getRewardAmount() { return rewardAmount; }
}

public class IronSourceBannerSize
{
	readonly string description;
	IronSourceBannerSize(string description) { this.description = description; }
	public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");
	public override string ToString() { return description; }
}

public enum IronSourceBannerPosition { BOTTOM = 2 }

public class IronSourceConfig
{
	static readonly IronSourceConfig instance = new IronSourceConfig();
	public static IronSourceConfig Instance { get { return instance; } }
	public void setClientSideCallbacks(bool status) { Debug.Log("[IronSource] client side callbacks " + status); }
}

public static class IronSourceEvents
{
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onInterstitialAdClosedEvent;
	internal static void Rewarded(IronSourcePlacement p) { if (onRewardedVideoAdRewardedEvent != null) onRewardedVideoAdRewardedEvent(p); }
	internal static void InterstitialClosed() { if (onInterstitialAdClosedEvent != null) onInterstitialAdClosedEvent(); }
}

public class IronSource
{
	static readonly IronSource agent = new IronSource();
	public static IronSource Agent { get { return agent; } }
	public static string unityVersion() { return "0.0.0"; }

	bool interstitialReady, bannerLoaded;

	public void reportAppStarted() { Debug.Log("[IronSource] app started"); }
	public string getAdvertiserId() { return ""; }
	public void validateIntegration() { Debug.Log("[IronSource] integration validated"); }
	public void setUserId(string userId) { Debug.Log("[IronSource] user id " + userId); }
	public void init(string appKey) { Debug.Log("[IronSource] initialised (app key " + appKey + ")"); }

	/// <summary>
	/// Always true here; the SDK answers true only while a video is loaded.
	/// </summary>
	public bool isRewardedVideoAvailable() { return true; }
	public void showRewardedVideo()
	{
		IronSourcePlacement p = new IronSourcePlacement("DefaultRewardedVideo", "reward", 1);
		Debug.Log("[IronSource] rewarded video shown, rewarded " + p.getRewardAmount() + " " + p.getRewardName() + ", closed");
		// The reward event is raised at once, inside this call; the SDK raises it later, after the
		// video ends.
		IronSourceEvents.Rewarded(p);
	}

	public void loadInterstitial() { interstitialReady = true; Debug.Log("[IronSource] interstitial loaded"); }
	public bool isInterstitialReady() { return interstitialReady; }
	public void showInterstitial()
	{
		interstitialReady = false;
		Debug.Log("[IronSource] interstitial shown and closed");
		// Likewise closed at once here, not when the player closes the ad.
		IronSourceEvents.InterstitialClosed();
	}

	public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position) { bannerLoaded = true; Debug.Log("[IronSource] banner " + size + " loaded at " + position); }
	public void displayBanner() { Debug.Log(bannerLoaded ? "[IronSource] banner shown" : "[IronSource] no banner loaded, nothing shown"); }
	public void hideBanner() { Debug.Log("[IronSource] banner hidden"); }
}
