// Stand-in for Google Play Games for Unity (GooglePlayGames): the Social platform; sign-in succeeds on the next frame as a local player, scores and achievement progress are kept in memory and logged.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }
			public string userName { get { return authenticated ? "Player" : ""; } }
			public string id { get { return authenticated ? "local" : ""; } }
			public Texture2D image { get { return null; } }

			public void Authenticate(Action<bool> callback)
			{
				// Sign-in here always succeeds one frame later, with no account, network or
				// prompt; the Play Games plugin can report a failed or cancelled sign-in through
				// the callback with false.
				PluginRunner.NextFrame(() =>
				{
					authenticated = true;
					Log("signed in as Player (local)");
					if (callback != null) callback(true);
				});
			}
		}

		class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
		}

		static PlayGamesPlatform instance;
		static readonly List<string> definedAchievements = new List<string>();

		readonly LocalUser user = new LocalUser();
		readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
		readonly Dictionary<string, double> progress = new Dictionary<string, double>();
		readonly LocalSavedGameClient savedGameClient;
		string defaultLeaderboardId;

		PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			savedGameClient = new LocalSavedGameClient(this, configuration.EnableSavedGames);
		}

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null) instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
				return instance;
			}
		}

		/// <summary>Starts a fresh platform (signed out) with this configuration.</summary>
		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform(configuration);
		}

		/// <summary>Makes the instance the active Social platform.</summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		/// <summary>Stands in for the achievements set up on the Play Console: only these ids load and take progress.</summary>
		public static void DefineAchievements(params string[] ids)
		{
			foreach (string id in ids)
				if (!definedAchievements.Contains(id)) definedAchievements.Add(id);
		}

		internal static void Log(string message)
		{
			Debug.Log("GPGS: " + message);
		}

		public ILocalUser localUser { get { return user; } }

		public ISavedGameClient SavedGame { get { return savedGameClient; } }

		public void SetDefaultLeaderboardForUI(string leaderboardId) { defaultLeaderboardId = leaderboardId; }

		public void Authenticate(Action<bool> callback) { user.Authenticate(callback); }

		public void SignOut()
		{
			user.authenticated = false;
			Log("signed out");
		}

		/// <summary>The leaderboard keeps the best (highest) score.</summary>
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = user.authenticated;
			if (ok)
			{
				long best;
				if (!bestScores.TryGetValue(board, out best) || score > best) bestScores[board] = score;
				Log("ReportScore " + board + " " + score + " (best " + bestScores[board] + ")");
			}
			Answer(callback, ok);
		}

		/// <summary>Progress in percent; it never goes down, 100 completes the achievement.</summary>
		public void ReportProgress(string achievementID, double percent, Action<bool> callback)
		{
			bool ok = user.authenticated && definedAchievements.Contains(achievementID);
			if (ok)
			{
				double old;
				progress.TryGetValue(achievementID, out old);
				progress[achievementID] = Math.Max(old, Math.Min(100.0, percent));
				Log("ReportProgress " + achievementID + " " + progress[achievementID]);
			}
			else Log("ReportProgress " + achievementID + " refused" + (user.authenticated ? ": no such achievement" : ": not signed in"));
			Answer(callback, ok);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			List<IAchievement> list = new List<IAchievement>();
			if (user.authenticated)
			{
				foreach (string id in definedAchievements)
				{
					double percent;
					progress.TryGetValue(id, out percent);
					list.Add(new Achievement { id = id, percentCompleted = percent });
				}
			}
			PluginRunner.NextFrame(() => { if (callback != null) callback(list.ToArray()); });
		}

		/// <summary>
		/// Only logs in this stub, while Play Games opens its native achievements screen.
		/// </summary>
		public void ShowAchievementsUI() { Log("ShowAchievementsUI"); }

		/// <summary>
		/// Only logs the default board id, while Play Games opens its leaderboard screen, showing
		/// that default board when one has been set.
		/// </summary>
		public void ShowLeaderboardUI() { Log("ShowLeaderboardUI " + defaultLeaderboardId); }

		static void Answer(Action<bool> callback, bool ok)
		{
			if (callback != null) PluginRunner.NextFrame(() => callback(ok));
		}
	}
}
