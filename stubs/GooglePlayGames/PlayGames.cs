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
	public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

	public interface ISavedGameMetadata
	{
		string Description { get; }
		DateTime LastModifiedTimestamp { get; }
	}

	public struct SavedGameMetadataUpdate
	{
		public string UpdatedDescription { get; private set; }
		public TimeSpan? UpdatedPlayedTime { get; private set; }

		public class Builder
		{
			string description;
			TimeSpan? playedTime;
			public Builder WithUpdatedDescription(string description) { this.description = description; return this; }
			public Builder WithUpdatedPlayedTime(TimeSpan playedTime) { this.playedTime = playedTime; return this; }
			public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate { UpdatedDescription = description, UpdatedPlayedTime = playedTime }; }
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

		PlayGamesPlatform(PlayGamesClientConfiguration config) { this.config = config; savedGames = new SavedGameFiles(user); }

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

	/// <summary>Saved game slots as files: persistentDataPath/savedgames/NAME.bin holds the bytes, NAME.meta the description and played time.
	/// Answers arrive on a later frame, as they do from the service.</summary>
	class SavedGameFiles : ISavedGameClient
	{
		class Slot : ISavedGameMetadata
		{
			public string Filename, Description = "";
			public TimeSpan TotalTimePlayed;
			public DateTime LastModifiedTimestamp;
			public bool IsOpen;
			string ISavedGameMetadata.Description { get { return Description; } }
			DateTime ISavedGameMetadata.LastModifiedTimestamp { get { return LastModifiedTimestamp; } }
			public override string ToString() { return "saved game '" + Filename + "' (" + Description + ")"; }
		}

		readonly LocalUser user;
		public SavedGameFiles(LocalUser user) { this.user = user; }

		static string PathOf(string name, string ext) { return Path.Combine(Application.persistentDataPath, "savedgames", name + ext); }

		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			SavedGameRequestStatus status = Check(filename != null && filename.Length > 0 && filename.IndexOfAny(Path.GetInvalidFileNameChars()) < 0);
			Slot slot = null;
			if (status == SavedGameRequestStatus.Success)
			{
				slot = new Slot { Filename = filename, IsOpen = true };
				string meta = PathOf(filename, ".meta"), bin = PathOf(filename, ".bin");
				if (File.Exists(meta))
				{
					string[] lines = File.ReadAllLines(meta);
					slot.Description = lines.Length > 0 ? lines[0] : "";
					long ticks; if (lines.Length > 1 && long.TryParse(lines[1], out ticks)) slot.TotalTimePlayed = new TimeSpan(ticks);
				}
				if (File.Exists(bin)) slot.LastModifiedTimestamp = File.GetLastWriteTime(bin);
			}
			Debug.Log("[PlayGames] open saved game '" + filename + "': " + status);
			Later(() => callback(status, slot));
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			Slot slot = metadata as Slot;
			SavedGameRequestStatus status = Check(slot != null && slot.IsOpen && data != null);
			Slot written = null;
			if (status == SavedGameRequestStatus.Success)
			{
				slot.IsOpen = false;
				written = new Slot { Filename = slot.Filename, Description = update.UpdatedDescription ?? slot.Description,
					TotalTimePlayed = update.UpdatedPlayedTime ?? slot.TotalTimePlayed };
				string bin = PathOf(slot.Filename, ".bin");
				Directory.CreateDirectory(Path.GetDirectoryName(bin));
				File.WriteAllBytes(bin, data);
				File.WriteAllLines(PathOf(slot.Filename, ".meta"), new[] { written.Description.Replace('\n', ' '), written.TotalTimePlayed.Ticks.ToString() });
				written.LastModifiedTimestamp = File.GetLastWriteTime(bin);
			}
			Debug.Log("[PlayGames] commit " + (data == null ? 0 : data.Length) + " bytes to saved game '" + (slot != null ? slot.Filename : "?") + "': " + status);
			Later(() => callback(status, written));
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			Slot slot = metadata as Slot;
			SavedGameRequestStatus status = Check(slot != null && slot.IsOpen);
			byte[] data = null;
			if (status == SavedGameRequestStatus.Success)
			{
				string bin = PathOf(slot.Filename, ".bin");
				data = File.Exists(bin) ? File.ReadAllBytes(bin) : new byte[0];
			}
			Debug.Log("[PlayGames] read " + (data == null ? 0 : data.Length) + " bytes from saved game '" + (slot != null ? slot.Filename : "?") + "': " + status);
			Later(() => completedCallback(status, data));
		}

		SavedGameRequestStatus Check(bool inputOk)
		{
			if (!user.authenticated) return SavedGameRequestStatus.AuthenticationError;
			return inputOk ? SavedGameRequestStatus.Success : SavedGameRequestStatus.BadInputError;
		}

		static void Later(Action a) { PlayGamesCallbacks.Queue(a); }
	}

	/// <summary>Hidden object that hands service answers to the game on the next frame.</summary>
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
