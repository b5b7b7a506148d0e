// The start and the lobby, run through the example's scenes.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Example;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test drives the game through the Game base helpers, then checks the text returned by
	/// Screen(), the engine log lines or the game's singletons.
	/// </summary>
	public class LobbyTests : Game
	{
		[Fact]
		public void StartCreatesTheGlobalObjectOnceWithItsTables()
		{
			Start();
			GameObject global = GameObject.Find("01.Global");
			// The global object carries the application component, and N5Data.Static lives on that
			// same object, so both singletons share one root.
			Assert.NotNull(global.GetComponent<N5Application>());
			Assert.Same(global, N5Data.Static.gameObject);
			// Each table lookup must return real data once Start returns. Stage 1, level 1, knight
			// 10001, upgrade 1 and string 10060 are only probes that show each table was loaded.
			Assert.NotNull(N5Data.Static.GetStageDataFrom(1));
			Assert.True(N5Data.Static.GetExpFromLevelTable(1) > 0);
			Assert.Equal("KNIGHT_10001", N5Data.Static.GetPrefabFromKnightTable(10001));
			Assert.True(N5Data.Static.GetUpgradeMax(1) > 0);
			Assert.False(string.IsNullOrEmpty(N5Data.Static.GetString(10060)));
			// Start must log no line that begins with "Error".
			Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Error"));

			// Reloading the lobby scene must not create a second global object. Exactly one root
			// named 01.Global may remain after the load settles.
			EngineHost.LoadScene("S0_Lobby");
			Host.Wait(0.5f);
			Assert.Single(EngineHost.RootObjects(), g => g.name == "01.Global");
		}

		[Fact]
		public void LanguageComesFromThePrefsOrTheSystem()
		{
			// The system language is set before Start. With no LANGUAGE pref saved yet, the system
			// language is chosen and then written to the prefs. The default of -1 in the check
			// tells a missing key apart from a stored value.
			Application.systemLanguage = SystemLanguage.Korean;
			Start();
			Assert.Equal(SystemLanguage.Korean, N5Data.Static.languageSelected);
			Assert.Equal((int)SystemLanguage.Korean, PlayerPrefs.GetInt("LANGUAGE", -1));

			// A stored pref takes priority over the system language, which is still Korean, once
			// the game starts again.
			PlayerPrefs.SetInt("LANGUAGE", (int)SystemLanguage.French);
			Restart();
			Assert.Equal(SystemLanguage.French, N5Data.Static.languageSelected);
		}

		[Fact]
		public void BestRecordShowsOnlyAboveTheFirstWave()
		{
			Start();
			// With no record saved, the best record line is absent.
			Assert.DoesNotContain("Max Wave", Screen());
			// The record is saved before Restart, so the check below reads it from the saved data
			// rather than from the old in-memory object.
			N5Application.Static.saveData.maxWave = 7;
			N5Application.Static.Save();
			Restart();
			Assert.Contains("Lobby/BestRecord/MaxStage: Max Wave : 7", Screen());
		}

		[Fact]
		public void SignInEnablesLeaderboardAndAchievements()
		{
			Start(0.5f);
			// Half a second into the start, sign-in has not finished and the leaderboard button is
			// still disabled. One second later, nothing on the screen is shown as disabled.
			Assert.Contains("Lobby/Leaderboard (disabled)", Screen());
			Host.Wait(1f);
			Assert.DoesNotContain("(disabled)", Screen());
			Click("ON_CLICK_LEADERBOARD");
			Click("ON_CLICK_ACHIEVEMENT");
			Assert.True(Logged("Social.ShowLeaderboardUI") && Logged("Social.ShowAchievementsUI"));
			bool? answer = null;  // asked again while signed in: answered at once
			LsGPGS.Static.Login(ok => answer = ok);
			// Assert.True on a bool? fails on null, so this also proves the callback ran before
			// Login returned.
			Assert.True(answer);

			Click("ON_CLICK_SETTING_LOGOUT");
			// The log is cleared so that the checks below see only what the clicks after logout
			// wrote.
			EngineHost.LogLines.Clear();
			Click("ON_CLICK_LEADERBOARD");
			Click("ON_CLICK_ACHIEVEMENT");
			Assert.False(LsGPGS.Static.isLogined);
			// After logout, neither button may open any Social UI: no logged line may contain
			// "Social.Show".
			Assert.False(Logged("Social.Show"));
		}

		[Fact]
		public void MusicSettingFlipsAndIsKept()
		{
			Start();
			Click("ON_CLICK_SETTING");
			Assert.Contains("SettingPanel/Music: Music On", Screen());
			Click("ON_CLICK_SETTING_MUSIC");
			Assert.Contains("SettingPanel/Music: Music Off", Screen());

			Restart();
			// The music-off choice survives a restart.
			Assert.False(N5SoundManager.Static.IsEnableMusic());
			Click("ON_CLICK_SETTING");
			Assert.Contains("SettingPanel/Music: Music Off", Screen());
			Click("ON_CLICK_SETTING_MUSIC");
			Assert.True(N5SoundManager.Static.IsEnableMusic());
		}

		[Fact]
		public void SettingAndLanguagePanelsCloseAndLeaveNoBackKeyEntries()
		{
			Start();
			Click("ON_CLICK_SETTING");
			Click("ON_CLICK_SETTING_LANGUAGE");
			Assert.Contains("LanguagePanel/Title", Screen());
			Click("ON_CLICK_LANGUAGE_CLOSE");
			Click("ON_CLICK_SETTING_CLOSE");
			string screen = Screen();
			Assert.DoesNotContain("LanguagePanel", screen);
			Assert.DoesNotContain("SettingPanel", screen);
			// The private close list of N5SceneManager is read through reflection. Every panel
			// that is closed must remove its own entry, so the list is empty after both panels
			// close.
			var closes = (List<System.Action>)typeof(N5SceneManager).GetField("listCloseFunction", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(N5SceneManager.Static);
			Assert.Empty(closes);
		}

		[Fact]
		public void SharingAndTheBanner()
		{
			Start();
			// Entering the lobby loads the banner ad.
			Assert.True(Logged("banner LoadAd"));
			Click("ON_CLICK_SHARE_LINK");
			Assert.True(Logged("AndroidJava: com.unity3d.player.UnityPlayer.currentActivity.startActivity"));
			Click("ON_CLICK_SHARE_IMAGE");
			// The image share is checked only after 0.1 s, so it does not have to finish inside
			// the click.
			Host.Wait(0.1f);
			Assert.True(Logged("SPAndroidShare: ShareScreenBytes"));
			Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Error"));

			EngineHost.LoadScene("S0_Lobby");
			// Leaving the lobby scene destroys the banner.
			Assert.True(Logged("banner Destroy"));
		}
	}
}
