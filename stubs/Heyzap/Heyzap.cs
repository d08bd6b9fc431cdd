// Stand-in for the Heyzap ads SDK: ads are always available; showing one reports its states to the display listener (show, result, hide); each call is logged.
using UnityEngine;

namespace Heyzap
{
	public class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;
		public static void SetGdprConsent(bool consent) { Debug.Log("[Heyzap] GDPR consent " + consent); }
		public static void Start(string publisherId, int options) { Debug.Log("[Heyzap] started (publisher " + publisherId + ")"); }
	}

	public class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);
		static AdDisplayListener listener;
		public static void SetDisplayListener(AdDisplayListener l) { listener = l; }
		/// <summary>
		/// Always true here; the SDK answers true only once an ad has been fetched.
		/// </summary>
		public static bool IsAvailable() { return true; }
		public static void Show() { Debug.Log("[Heyzap] interstitial shown and closed"); Tell(listener, "show", "hide"); }
		/// <summary>
		/// Here every state reaches the listener at once, inside Show; the SDK reports each one
		/// later, as the ad opens and closes.
		/// </summary>
		internal static void Tell(AdDisplayListener l, params string[] states) { if (l != null) foreach (string s in states) l(s, "default"); }
	}

	public class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);
		static AdDisplayListener listener;
		public static void SetDisplayListener(AdDisplayListener l) { listener = l; }
		public static bool IsAvailable() { return true; }
		public static void Show()
		{
			Debug.Log("[Heyzap] rewarded video shown, watched to the end, closed");
			if (listener != null) foreach (string s in new[] { "show", "incentivized_result_complete", "hide" }) listener(s, "default");
		}
	}

	public class HZVideoAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);
		static AdDisplayListener listener;
		public static void SetDisplayListener(AdDisplayListener l) { listener = l; }
		public static void Fetch() { Debug.Log("[Heyzap] video fetched"); if (listener != null) listener("available", "default"); }
	}

	public class HZBannerShowOptions
	{
		public const string POSITION_BOTTOM = "bottom";
		public string Position = POSITION_BOTTOM;
	}

	public class HZBannerAd
	{
		public static void ShowWithOptions(HZBannerShowOptions options) { Debug.Log("[Heyzap] banner shown at " + options.Position); }
		public static void Hide() { Debug.Log("[Heyzap] banner hidden"); }
	}
}
