// Stand-in for Google Play Games Services (GooglePlayGames): sign-in of the local user, achievements and scores logged, saved games kept in files under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames.BasicApi
{
	public enum DataSource { ReadCacheOrNetwork }

	public struct PlayGamesClientConfiguration
	{
		public bool EnableSavedGames { get; private set; }

		public class Builder
		{
			bool savedGames;
			public Builder EnableSavedGames() { savedGames = true; return this; }
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { EnableSavedGames = savedGames }; }
		}
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }
	public enum SavedGameRequestStatus { Success = 1 }

	public interface ISavedGameMetadata
	{
		string Description { get; }
		DateTime LastModifiedTimestamp { get; }
	}

	public struct SavedGameMetadataUpdate
	{
		public string UpdatedDescription { get; private set; }

		public class Builder
		{
			string description;
			public Builder WithUpdatedDescription(string description) { this.description = description; return this; }
			public Builder WithUpdatedPlayedTime(TimeSpan playedTime) { return this; } // the played time is not kept
			public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate { UpdatedDescription = description }; }
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;
		PlayGamesClientConfiguration config;
		readonly LocalUser user = new LocalUser("Play Games");
		readonly SavedGameFiles savedGames;

		PlayGamesPlatform(PlayGamesClientConfiguration config) { this.config = config; savedGames = new SavedGameFiles(); }

		public static bool DebugLogEnabled { get; set; }
		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform(new PlayGamesClientConfiguration())); } }

		/// <summary>A second call keeps the platform (and its signed-in user) and only takes the new configuration.</summary>
		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			if (instance == null) instance = new PlayGamesPlatform(configuration); else instance.config = configuration;
			Debug.Log("[PlayGames] initialised (saved games " + (configuration.EnableSavedGames ? "on" : "off") + ")");
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			Debug.Log("[PlayGames] activated as the social platform");
			return Instance;
		}

		public ILocalUser localUser { get { return user; } }
		public ISavedGameClient SavedGame { get { return savedGames; } }
		public void SignOut() { user.SignOut(); }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("[PlayGames] achievement " + achievementID + " progress " + progress + (user.authenticated ? "" : " (not signed in)"));
			if (callback != null) callback(user.authenticated);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("[PlayGames] score " + score + " reported to " + board + (user.authenticated ? "" : " (not signed in)"));
			if (callback != null) callback(user.authenticated);
		}

		public void ShowAchievementsUI() { Debug.Log("[PlayGames] achievements UI shown"); }
		public void ShowLeaderboardUI() { Debug.Log("[PlayGames] leaderboard UI shown"); }
	}

	/// <summary>Saved game slots as files: persistentDataPath/savedgames/NAME.bin holds a slot's bytes.
	/// Every call succeeds; its answer arrives a network round trip later, as it does from the service.</summary>
	class SavedGameFiles : ISavedGameClient
	{
		class Slot : ISavedGameMetadata
		{
			public string Filename;
			public string Description { get; set; }
			public DateTime LastModifiedTimestamp { get; set; }
			public override string ToString() { return "saved game '" + Filename + "'"; }
		}

		static string PathOf(string name) { return Path.Combine(Application.persistentDataPath, "savedgames", name + ".bin"); }

		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			Slot slot = new Slot { Filename = filename };
			Debug.Log("[PlayGames] open saved game '" + filename + "': Success");
			Later(() => callback(SavedGameRequestStatus.Success, slot));
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			Slot slot = (Slot)metadata;
			string file = PathOf(slot.Filename);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, data);
			Slot written = new Slot { Filename = slot.Filename, Description = update.UpdatedDescription, LastModifiedTimestamp = File.GetLastWriteTime(file) };
			Debug.Log("[PlayGames] commit " + data.Length + " bytes to saved game '" + slot.Filename + "': Success");
			Later(() => callback(SavedGameRequestStatus.Success, written));
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			Slot slot = (Slot)metadata;
			string file = PathOf(slot.Filename);
			byte[] data = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
			Debug.Log("[PlayGames] read " + data.Length + " bytes from saved game '" + slot.Filename + "': Success");
			Later(() => completedCallback(SavedGameRequestStatus.Success, data));
		}

		static void Later(Action a) { PlayGamesCallbacks.Queue(a); }
	}

	/// <summary>Hidden object that hands service answers to the game a round trip later. The delay matters: the game closes its
	/// yes/no popup while a cloud load is on its way, and an answer on the next frame would reopen that popup with the result before the close ends, which then hides it.</summary>
	class PlayGamesCallbacks : MonoBehaviour
	{
		static PlayGamesCallbacks runner;
		readonly List<KeyValuePair<float, Action>> pending = new List<KeyValuePair<float, Action>>();
		const float RoundTrip = 0.25f; // an answer comes back after a network round trip, not in the same frame

		public static void Queue(Action a)
		{
			if (runner == null)
			{
				GameObject go = new GameObject("~PlayGamesCallbacks");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				runner = go.AddComponent<PlayGamesCallbacks>();
			}
			runner.pending.Add(new KeyValuePair<float, Action>(Time.unscaledTime + RoundTrip, a));
		}

		void Update()
		{
			// Only the answers that are due, queued before this frame; if one throws, the rest wait for the next frame.
			for (int n = pending.Count; n > 0 && pending[0].Key <= Time.unscaledTime; n--) { Action a = pending[0].Value; pending.RemoveAt(0); a(); }
		}
	}
}
