// Stand-in for the Google Play Games plug-in (no Google service here): saved games are files in a local folder.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames.BasicApi {

	public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

	// Saved games are always on here, so the configuration carries nothing.
	public class PlayGamesClientConfiguration {
		public class Builder {
			public Builder EnableSavedGames() {
				return this;
			}

			public PlayGamesClientConfiguration Build() {
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames.BasicApi.SavedGame {

	public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }
	public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged, UseManual, UseLastKnownGood, UseMostRecentlySaved }

	public interface ISavedGameMetadata {
		bool IsOpen { get; }
		string Filename { get; }
		string Description { get; }
		TimeSpan TotalTimePlayed { get; }
		DateTime LastModifiedTimestamp { get; }
	}

	public struct SavedGameMetadataUpdate {
		internal string description;
		internal TimeSpan? playedTime;

		public class Builder {
			SavedGameMetadataUpdate update;

			public Builder WithUpdatedDescription(string description) {
				update.description = description;
				return this;
			}

			public Builder WithUpdatedPlayedTime(TimeSpan playedTime) {
				update.playedTime = playedTime;
				return this;
			}

			public SavedGameMetadataUpdate Build() {
				return update;
			}
		}
	}

	public interface ISavedGameClient {
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}
}

namespace GooglePlayGames {

	public class PlayGamesPlatform {
		static PlayGamesPlatform instance;
		/// <summary>
		/// Never read in this stub; in the plug-in it turns on its debug logging.
		/// </summary>
		public static bool DebugLogEnabled;
		readonly LocalSavedGames savedGames = new LocalSavedGames();

		public static PlayGamesPlatform Instance {
			get { return instance ?? (instance = new PlayGamesPlatform()); }
		}

		/// <summary>
		/// The configuration is ignored and a new platform replaces any earlier one, so saved games
		/// work here without EnableSavedGames, which the plug-in requires.
		/// </summary>
		public static void InitializeInstance(PlayGamesClientConfiguration configuration) {
			instance = new PlayGamesPlatform();
		}

		/// <summary>
		/// Only returns the instance; the plug-in's Activate also makes the platform Unity's
		/// Social.Active.
		/// </summary>
		public static PlayGamesPlatform Activate() {
			return Instance;
		}

		public ISavedGameClient SavedGame {
			get { return savedGames; }
		}
	}

	// Each snapshot is two files in <persistentDataPath>/savedgames: <name>.bin (the bytes) and <name>.json
	// (description, total time played, last modified). Every callback is answered at once. A snapshot never saved
	// opens empty; the metadata CommitUpdate answers is closed (open again to commit again), the opened one stays usable.
	sealed class LocalSavedGames : ISavedGameClient {
		sealed class Metadata : ISavedGameMetadata {
			[JsonIgnore] public bool IsOpen { get; set; }
			[JsonIgnore] public string Filename { get; set; }
			public string Description { get; set; }
			public TimeSpan TotalTimePlayed { get; set; }
			public DateTime LastModifiedTimestamp { get; set; }
		}

		static string PathOf(string filename, string extension) {
			string folder = Path.Combine(Application.persistentDataPath, "savedgames");
			Directory.CreateDirectory(folder);
			foreach (char c in Path.GetInvalidFileNameChars())
				filename = filename.Replace(c, '_');
			return Path.Combine(folder, filename + extension);
		}

		/// <summary>
		/// source and resolutionStrategy are ignored, since the local files never hold conflicting
		/// copies.
		/// </summary>
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback) {
			if (string.IsNullOrEmpty(filename)) {
				callback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			string file = PathOf(filename, ".json");
			Metadata m = File.Exists(file) ? JsonSerializer.Deserialize<Metadata>(File.ReadAllText(file)) : new Metadata();
			m.Filename = filename;
			m.IsOpen = true;
			callback(SavedGameRequestStatus.Success, m);
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback) {
			if (!(metadata is Metadata m) || !m.IsOpen) {
				callback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			string file = PathOf(m.Filename, ".bin");
			callback(SavedGameRequestStatus.Success, File.Exists(file) ? File.ReadAllBytes(file) : new byte[0]);
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data, Action<SavedGameRequestStatus, ISavedGameMetadata> callback) {
			if (!(metadata is Metadata old) || !old.IsOpen || data == null) {
				callback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			var m = new Metadata {
				Filename = old.Filename,
				Description = update.description ?? old.Description,
				TotalTimePlayed = update.playedTime ?? old.TotalTimePlayed,
				LastModifiedTimestamp = DateTime.Now
			};
			File.WriteAllBytes(PathOf(m.Filename, ".bin"), data);
			File.WriteAllText(PathOf(m.Filename, ".json"), JsonSerializer.Serialize(m));
			callback(SavedGameRequestStatus.Success, m);
		}
	}
}
