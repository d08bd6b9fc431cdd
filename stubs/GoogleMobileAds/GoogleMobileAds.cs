// Stand-in for the Google Mobile Ads SDK (AdMob): ads load at once, show, reward and close; each step is logged.
using System;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api.Mediation;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom }

	public class AdSize
	{
		public int Width { get; private set; }
		public int Height { get; private set; }
		public AdSize(int width, int height) { Width = width; Height = height; }
		/// <summary>Full screen width (0 = match width), height chosen by the SDK.</summary>
		public static readonly AdSize SmartBanner = new AdSize(0, 0);
	}

	public class AdRequest
	{
		public List<MediationExtras> MediationExtras { get; private set; }
		AdRequest(Builder b) { MediationExtras = new List<MediationExtras>(b.extras); }

		public class Builder
		{
			internal readonly List<MediationExtras> extras = new List<MediationExtras>();
			public Builder AddMediationExtras(MediationExtras extra) { extras.Add(extra); return this; }
			public AdRequest Build() { return new AdRequest(this); }
		}
	}

	public static class MobileAds
	{
		public static void Initialize(string appId) { Debug.Log("[Ads] AdMob initialised (app " + appId + ")"); }
		public static void SetiOSAppPauseOnBackground(bool pause) { }
	}

	/// <summary>A custom native ad template; this SDK never delivers one.</summary>
	public class CustomNativeTemplateAd { }

	/// <summary>Declared by the game, never created.</summary>
	public class NativeExpressAdView { }

	public class RewardBasedVideoAd
	{
		static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();
		public static RewardBasedVideoAd Instance { get { return instance; } }
		bool loaded;
		string unit;

		/// <summary>
		/// This stub has no OnAdFailedToLoad event, since every load succeeds; the SDK raises it
		/// when a request fails.
		/// </summary>
		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed;
		public event EventHandler<Reward> OnAdRewarded;

		RewardBasedVideoAd() { }

		public void LoadAd(AdRequest request, string adUnitId)
		{
			unit = adUnitId; loaded = true;
			Debug.Log("[Ads] rewarded video loaded (" + adUnitId + ")");
			// OnAdLoaded fires inside LoadAd here, before it returns; in the SDK loading runs in
			// the background and the event arrives later.
			if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return loaded; }

		public void Show()
		{
			if (!loaded) { Debug.Log("[Ads] rewarded video not loaded, nothing shown"); return; }
			loaded = false;
			// Every Show here pays a fixed reward of 1 and raises opening, started, rewarded and
			// closed in one call. In the SDK the amount comes from the ad unit, and a user who
			// closes early gets no reward.
			Reward reward = new Reward { Type = "reward", Amount = 1 };
			Debug.Log("[Ads] rewarded video shown, watched to the end, rewarded " + reward.Amount + " " + reward.Type + ", closed (" + unit + ")");
			if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
			if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
			if (OnAdRewarded != null) OnAdRewarded(this, reward);
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}
	}

	public class InterstitialAd
	{
		readonly string unit;
		bool loaded, destroyed;
		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed;

		public InterstitialAd(string adUnitId) { unit = adUnitId; }

		public void LoadAd(AdRequest request)
		{
			if (destroyed) return;
			loaded = true;
			Debug.Log("[Ads] interstitial loaded (" + unit + ")");
			if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return loaded && !destroyed; }

		public void Show()
		{
			if (!IsLoaded()) { Debug.Log("[Ads] interstitial not loaded, nothing shown"); return; }
			loaded = false;
			Debug.Log("[Ads] interstitial shown and closed (" + unit + ")");
			if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}

		public void Destroy() { destroyed = true; loaded = false; Debug.Log("[Ads] interstitial destroyed (" + unit + ")"); }
	}

	public class BannerView
	{
		readonly string unit;
		AdPosition position;
		bool shown;

		public BannerView(string adUnitId, AdSize size, AdPosition position) { unit = adUnitId; this.position = position; shown = true; }

		public void LoadAd(AdRequest request) { Debug.Log("[Ads] banner loaded at " + position + (shown ? ", shown" : "") + " (" + unit + ")"); }
		public void SetPosition(AdPosition adPosition) { position = adPosition; }
		public void Show() { shown = true; Debug.Log("[Ads] banner shown at " + position); }
		public void Hide() { shown = false; Debug.Log("[Ads] banner hidden"); }
		public void Destroy() { shown = false; Debug.Log("[Ads] banner destroyed (" + unit + ")"); }
	}
}

namespace GoogleMobileAds.Api.Mediation
{
	/// <summary>Extra parameters handed to a mediation network's adapter.</summary>
	public abstract class MediationExtras
	{
		public Dictionary<string, string> Extras { get; protected set; }
		protected MediationExtras() { Extras = new Dictionary<string, string>(); }
		public abstract string AndroidMediationExtraBuilderClassName { get; }
	}
}

namespace GoogleMobileAds.Api.Mediation.Vungle
{
	public abstract class VungleMediationExtras : MediationExtras
	{
		public void SetAllPlacements(string[] placements) { Extras["all_placements"] = string.Join(",", placements); }
	}
}
