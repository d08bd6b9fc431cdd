// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the local user signs in; achievements and scores are logged.
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		string userName { get; }
		string id { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	/// <summary>The platform Social.Active is until a service activates its own.</summary>
	public class Local : ISocialPlatform
	{
		readonly LocalUser user = new LocalUser("Local");
		public ILocalUser localUser { get { return user; } }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Debug.Log("[Social] achievement " + achievementID + " progress " + progress); if (callback != null) callback(user.authenticated); }
		public void ReportScore(long score, string board, Action<bool> callback) { Debug.Log("[Social] score " + score + " reported to " + board); if (callback != null) callback(user.authenticated); }
		public void ShowAchievementsUI() { Debug.Log("[Social] achievements UI shown"); }
		public void ShowLeaderboardUI() { Debug.Log("[Social] leaderboard UI shown"); }
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	/// <summary>The one person on this device: signing in always succeeds.</summary>
	public class LocalUser : ILocalUser
	{
		readonly string service;
		public LocalUser(string service) { this.service = service; }
		public bool authenticated { get; private set; }
		public string userName { get { return authenticated ? "Player" : ""; } }
		public string id { get { return authenticated ? "0" : ""; } }
		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			Debug.Log("[Social] " + service + ": Player signed in");
			if (callback != null) callback(true);
		}
		public void SignOut() { authenticated = false; Debug.Log("[Social] " + service + ": Player signed out"); }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform active;
		public static ISocialPlatform Active { get { return active ?? (active = new Local()); } set { active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		/// <summary>
		/// Unlike UnityEngine.Social, this class has no ShowLeaderboardUI, so that call is
		/// reachable only through Active.
		/// </summary>
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}
}
