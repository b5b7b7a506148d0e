// Loading into the play scene: remote config, update prompt and kill switch, server data, popups, the start screen.
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Example;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Loading tests follow the lobby's Play through the loading canvas into the play scene. Some
	/// run offline; others start a ConfigServer whose config.xml or data.xml is edited by string
	/// replacement, to raise the store version, turn the kill switch off or change prices. They
	/// check what loading holds back (N5GameMaster.Static stays null behind the update prompt and
	/// the deactivate canvas), the values and popups that the server data brings, numbers parsed
	/// under a comma-decimal culture, and the start screen's text, logs and camera.
	/// </summary>
	public class LoadingTests : Game
	{
		/// <summary>
		/// The app's own version is 6.3(73), the one shown at UI/Version, so making the server's
		/// store version 6.4(80) makes the app older than the store.
		/// </summary>
		static string Newer(string xml) { return xml.Replace("store_version=\"6.3(73)\"", "store_version=\"6.4(80)\""); }

		/// <summary>Lobby's Play: the loading canvas, then the frames of the given seconds.</summary>
		void Load(float seconds)
		{
			Start();
			Click("ON_CLICK_PLAY");
			Host.Wait(seconds);
		}

		[Fact]
		public void LoadingShowsTheLogoFillsTheBarAndOpensThePlaySceneOffline()
		{
			Load(0.1f);
			Image bar = GameObject.Find("CanvasLoading(Clone)").GetComponent<N5Loading>().imageLoading;
			// The trailing newline matches the Logo object exactly, so LogoKorean, which shares
			// its prefix, does not count.
			Assert.Contains("CanvasLoading(Clone)/Logo\n", Screen());
			Assert.DoesNotContain("LogoKorean", Screen());
			float filled = 0f;
			// The bar is sampled every 0.1 s for at most 6 s; once the loading canvas is
			// destroyed, Unity's null test stops the loop, and the last value sampled must show a
			// full bar.
			for (int i = 0; i < 60 && bar; i++, Host.Wait(0.1f))
				filled = bar.fillAmount;
			Assert.Equal(1f, filled);
			Host.Wait(3f);
			Assert.Equal(N5GameMaster.GameState.IDLE, N5GameMaster.Static.GetState());
			Assert.DoesNotContain("CanvasLoading", Screen());

			// PlayerPrefs survive Restart, so the Korean setting selects LogoKorean on the next
			// load.
			PlayerPrefs.SetInt("LANGUAGE", (int)SystemLanguage.Korean);
			Restart();
			Click("ON_CLICK_PLAY");
			Host.Wait(0.1f);
			Assert.Contains("CanvasLoading(Clone)/LogoKorean", Screen());
			Assert.DoesNotContain("CanvasLoading(Clone)/Logo\n", Screen());
		}

		[Fact]
		public void ANewerStoreVersionHoldsLoadingOnTheUpdatePrompt()
		{
			using (new ConfigServer(configXml: Newer))
			{
				Load(6f);
				Assert.Contains("CanvasLoading(Clone)/Update/Yes", Screen());
				// The play scene is not loaded while the prompt waits; Yes opens the store page
				// and lets loading go on.
				Assert.Null(N5GameMaster.Static);
				Click("ON_CLICK_UPDATE_YES");
				Assert.True(Logged("Application.OpenURL: market://details?id=com.pelvovel.p007"));
				Host.Wait(6f);
				Assert.NotNull(N5GameMaster.Static);

				Restart();
				Click("ON_CLICK_PLAY");
				Host.Wait(6f);
				Click("ON_CLICK_UPDATE_NO");
				Host.Wait(6f);
				// No lets loading go on as well, without opening any store link.
				Assert.NotNull(N5GameMaster.Static);
				Assert.False(Logged("market://"));
			}
		}

		[Fact]
		public void TheKillSwitchShowsTheDeactivateCanvasThatOnlyQuits()
		{
			// Turning active="1" into "0" in config.xml turns on the kill switch.
			using (new ConfigServer(configXml: xml => xml.Replace("active=\"1\"", "active=\"0\"")))
			{
				Load(8f);
				Assert.Contains("CanvasLoading(Clone)/Deactive/Message: The game is closed.", Screen());
				Assert.Null(N5GameMaster.Static);
				Click("ON_CLICK_DEACTIVE_APP");
				Assert.True(EngineHost.QuitRequested);
			}
		}

		[Fact]
		public void ServerDataSetsPricesAndShowsTheEventAndNewArrivePopups()
		{
			using (new ConfigServer(dataXml: xml => xml.Replace("knight_gc_cost=\"30\"", "knight_gc_cost=\"45\"").Replace("p20001=\"5\"", "p20001=\"7.5\"")))
			{
				CultureInfo culture = CultureInfo.CurrentCulture;
				// Under de-DE, a decimal such as "7.5" must still be read as 7.5; the culture is
				// restored right after loading, so the assertions run under the old one.
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");  // a device whose decimal separator is the comma
				try { Load(6f); } finally { CultureInfo.CurrentCulture = culture; }
				Assert.Equal(45, N5Config.Static.knightGCCost);
				// Both values come from the data.xml edits above, 45 and 7.5 in place of 30 and 5.
				Assert.Equal(7.5f, N5Data.Static.GetKnightGC()[20001]);
				string screen = Screen();
				Assert.Contains("UI/Event/Image", screen);
				Assert.NotNull(N5GameMaster.Static.rawImagePopup.texture);
				Assert.Contains("UI/NewArrive/Arrive1/Title: New knights have arrived!", screen);
				// While the event and new-arrive popups are open the game is not idle; closing
				// both brings it back to IDLE.
				Assert.NotEqual(N5GameMaster.GameState.IDLE, N5GameMaster.Static.GetState());

				Click("ON_CLICK_GOTO_EVENT_PAGE");
				Assert.True(Logged("Application.OpenURL: http://www.config-server.example/event"));
				Click("ON_CLICK_NEW_ARRIVE_NO_POPUP24_01");
				// The 24-hour toggle is what hides the new-arrive popup on the next start, as
				// checked after the restart.
				Assert.True(N5GameMaster.Static.arrayToggleNewArriveNoPopup[0].isOn);
				Click("ON_CLICK_NEW_ARRIVE_CLOSE01");
				Host.Wait(0.5f);
				Assert.DoesNotContain("UI/Event", Screen());
				Assert.Equal(N5GameMaster.GameState.IDLE, N5GameMaster.Static.GetState());
				Host.Key("Escape");
				Assert.Contains("UI/Exit/Title: Quit the game?", Screen());

				// the next start (in Korean, so the exit dialog carries the cross promotion): no new-arrive popup for 24 hours
				PlayerPrefs.SetInt("LANGUAGE", (int)SystemLanguage.Korean);
				Restart();
				Click("ON_CLICK_PLAY");
				Host.Wait(6f);
				Assert.DoesNotContain("NewArrive", Screen());
				// The event popup comes again on the next start and must be closed before the game
				// is idle.
				Click("ON_CLICK_GOTO_EVENT_PAGE_CLOSE");
				Host.Wait(0.5f);
				Assert.Equal(N5GameMaster.GameState.IDLE, N5GameMaster.Static.GetState());
				Host.Key("Escape");
				Assert.Contains("UI/ExitWithCross/Cross", Screen());
				Click("ON_CLICK_GOTO_CROSS_PAGE");
				Assert.True(Logged("Application.OpenURL: http://www.config-server.example/cross"));
			}
		}

		[Fact]
		public void TheTablesReadTheirPeriodDecimalsUnderACommaDecimalLocale()
		{
			CultureInfo culture = CultureInfo.CurrentCulture, ui = CultureInfo.CurrentUICulture;
			// Both cultures are set, and restored in the finally block, whatever the assertions
			// do.
			CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
			try
			{
				Start();
				// 5 and 50 come from the game's own tables, whose decimals use a period, so they
				// must read the same under a comma locale.
				Assert.Equal(5f, N5Data.Static.GetStageDataFrom(1).lineDuration);
				Assert.Equal(50f, N5Data.Static.GetKnightGC()[10001]);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
				CultureInfo.CurrentUICulture = ui;
			}
		}

		[Fact]
		public void ThePlaySceneOpensOnTheStartScreenWithTheInventory()
		{
			Start();
			N5Inven.Static.haveGold = 1234;
			N5Inven.Static.haveGem = 56;
			N5Inven.Static.princessLevel = 3;
			N5Inven.Static.AddUnitDirect(10002);
			N5Application.Static.saveData.maxWave = 7;
			N5Application.Static.Save();
			Click("ON_CLICK_PLAY");
			Host.Wait(6f);
			N5GameMaster gm = N5GameMaster.Static;
			Assert.Equal(N5GameMaster.GameState.IDLE, gm.GetState());
			string screen = Screen();
			// "Knights: 2" counts the starting knight and the added 10002; 1234 gold reads "1.2K".
			foreach (string line in new[] { "UI/Version: v6.3(73)", "UI/Start/Gold: 1.2K", "UI/Start/Gem: 56", "UI/Start/BestWave: 7", "UI/Start/PrincessLevel: 3", "UI/Bottom/Knights: 2", "UI/Start/Logo\n" })
				Assert.Contains(line, screen);
			Assert.DoesNotContain("LogoKorean", screen);
			// the lobby's banner is destroyed; the play scene loads its own and shows it
			string log = string.Join("\n", EngineHost.LogLines.Skip(EngineHost.LogLines.FindLastIndex(l => l.Contains("banner Destroy"))));
			// Singleline lets .* run over line breaks, so the regex asks only that the new banner
			// is created, loaded and shown in that order.
			Assert.Matches(new Regex("BannerView.*banner LoadAd.*banner Show", RegexOptions.Singleline), log);
			Assert.Equal("PLAYER", gm.playerScript.name);
			Assert.Equal(Host.PlayerSpawn, gm.playerScript.transform.position);
			// The camera's y angle has to match startCameraIdleAngle to 3 decimal places.
			Assert.Equal(N5Config.Static.startCameraIdleAngle, Camera.main.GetComponent<OrbitCamera>()._y, 3);
			// The whole load must log no line that starts with "Error".
			Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Error"));
		}
	}
}
