// Stand-in for Google Play Games for Unity (GooglePlayGames.BasicApi and .SavedGame): the client configuration and the saved-game API; saved games keep their bytes in local files, so backups survive restarts.
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
	public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

	public class PlayGamesClientConfiguration
	{
		public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

		public bool EnableSavedGames { get; private set; }

		public class Builder
		{
			bool savedGames;

			public Builder EnableSavedGames()
			{
				savedGames = true;
				return this;
			}

			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { EnableSavedGames = savedGames }; }
		}
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

	public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal }

	public interface ISavedGameMetadata
	{
		bool IsOpen { get; }
		string Filename { get; }
		string Description { get; }
		TimeSpan TotalTimePlayed { get; }
	}

	public struct SavedGameMetadataUpdate
	{
		public string UpdatedDescription { get; private set; }
		public TimeSpan? UpdatedPlayedTime { get; private set; }

		public struct Builder
		{
			string description;
			TimeSpan? playedTime;

			public Builder WithUpdatedDescription(string description)
			{
				this.description = description;
				return this;
			}

			public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
			{
				playedTime = newPlayedTime;
				return this;
			}

			public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate { UpdatedDescription = description, UpdatedPlayedTime = playedTime }; }
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, GooglePlayGames.BasicApi.DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;
	using GooglePlayGames.BasicApi.SavedGame;

	/// <summary>Saved games as files persistentDataPath/savedgames/NAME.bin; callbacks come on the next frame.</summary>
	class LocalSavedGameClient : ISavedGameClient
	{
		class Metadata : ISavedGameMetadata
		{
			public bool IsOpen { get; set; }
			public string Filename { get; set; }
			public string Description { get; set; }
			public TimeSpan TotalTimePlayed { get; set; }
		}

		readonly PlayGamesPlatform platform;
		readonly bool enabled;

		public LocalSavedGameClient(PlayGamesPlatform platform, bool enabled)
		{
			this.platform = platform;
			this.enabled = enabled;
		}

		static string PathOf(string filename)
		{
			return Path.Combine(Application.persistentDataPath, "savedgames", filename + ".bin");
		}

		SavedGameRequestStatus Check()
		{
			if (!enabled) return SavedGameRequestStatus.InternalError;
			return platform.localUser.authenticated ? SavedGameRequestStatus.Success : SavedGameRequestStatus.AuthenticationError;
		}

		/// <summary>Opens the slot, creating an empty one if there is none (one device, so never a conflict).</summary>
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			// The source and resolutionStrategy arguments are ignored here, whereas the Play Games
			// client reads by the given data source and resolves conflicts with the given
			// strategy.
			SavedGameRequestStatus status = Check();
			if (status == SavedGameRequestStatus.Success && (filename == null || !Regex.IsMatch(filename, "^[a-zA-Z0-9._~-]{1,100}$")))
				status = SavedGameRequestStatus.BadInputError;
			// The new metadata has no description or played time because only the bytes are
			// stored, whereas the Play Games service keeps both with the saved game.
			Metadata meta = status == SavedGameRequestStatus.Success ? new Metadata { IsOpen = true, Filename = filename } : null;
			PlayGamesPlatform.Log("SavedGame open " + filename + " -> " + status);
			PluginRunner.NextFrame(() => callback(status, meta));
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			SavedGameRequestStatus status = Check();
			Metadata meta = metadata as Metadata;
			if (status == SavedGameRequestStatus.Success && (meta == null || !meta.IsOpen || updatedBinaryData == null))
				status = SavedGameRequestStatus.BadInputError;
			Metadata result = null;
			if (status == SavedGameRequestStatus.Success)
			{
				try
				{
					string path = PathOf(meta.Filename);
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					// The bytes go to a local file under persistentDataPath instead of the
					// player's saved game on the Play Games service.
					File.WriteAllBytes(path, updatedBinaryData);
					meta.IsOpen = false;
					result = new Metadata
					{
						Filename = meta.Filename,
						Description = updateForMetadata.UpdatedDescription ?? meta.Description,
						TotalTimePlayed = updateForMetadata.UpdatedPlayedTime ?? meta.TotalTimePlayed
					};
				}
				catch (Exception e)
				{
					Debug.LogWarning("GPGS: SavedGame write failed: " + e.Message);
					status = SavedGameRequestStatus.InternalError;
				}
			}
			PlayGamesPlatform.Log("SavedGame commit " + (meta != null ? meta.Filename : "?") + " " + (updatedBinaryData != null ? updatedBinaryData.Length : 0) + " bytes -> " + status);
			PluginRunner.NextFrame(() => callback(status, result));
		}

		/// <summary>The last committed bytes; an empty array for a slot never written.</summary>
		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			SavedGameRequestStatus status = Check();
			Metadata meta = metadata as Metadata;
			if (status == SavedGameRequestStatus.Success && (meta == null || !meta.IsOpen))
				status = SavedGameRequestStatus.BadInputError;
			byte[] data = null;
			if (status == SavedGameRequestStatus.Success)
			{
				try
				{
					string path = PathOf(meta.Filename);
					data = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
				}
				catch (Exception e)
				{
					Debug.LogWarning("GPGS: SavedGame read failed: " + e.Message);
					status = SavedGameRequestStatus.InternalError;
				}
			}
			PlayGamesPlatform.Log("SavedGame read " + (meta != null ? meta.Filename : "?") + " " + (data != null ? data.Length : 0) + " bytes -> " + status);
			PluginRunner.NextFrame(() => completedCallback(status, data));
		}
	}
}
