// Stand-in for the Unity engine (UnityEngine.Social, UnityEngine.SocialPlatforms): the social API front; a platform plug-in (e.g. Google Play Games) sets Social.Active.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	/// <summary>The default platform when no plug-in has set Social.Active: a local player, kept in memory.</summary>
	public class Local : ISocialPlatform
	{
		class User : ILocalUser
		{
			public bool authenticated { get; set; }
			public string userName { get { return "Local"; } }
			public string id { get { return "0"; } }
			public Texture2D image { get { return null; } }
			public void Authenticate(Action<bool> callback) { authenticated = true; if (callback != null) callback(true); }
		}
		class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
		}
		readonly User user = new User();
		readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
		public ILocalUser localUser { get { return user; } }
		public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(user.authenticated); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (user.authenticated) achievements[achievementID] = new Achievement { id = achievementID, percentCompleted = progress };
			if (callback != null) callback(user.authenticated);
		}
		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			var list = new List<IAchievement>(achievements.Values);
			if (callback != null) callback(list.ToArray());
		}
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform active;
		public static ISocialPlatform Active
		{
			get { if (active == null) active = new Local(); return active; }
			set { active = value; }
		}
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
		/// <summary>
		/// This stub logs each UI call before forwarding it to Active, unlike Unity's Social, which
		/// only forwards.
		/// </summary>
		public static void ShowAchievementsUI() { Debug.Log("Social.ShowAchievementsUI"); Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Debug.Log("Social.ShowLeaderboardUI"); Active.ShowLeaderboardUI(); }
	}
}
