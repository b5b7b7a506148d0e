// Play settings, language, cloud backup and restore, exit and the back key (the whole save is in SaveTests).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Example;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// These tests use the Game base to change the settings, the language and the cloud backup,
	/// then check the screen, the audio and the saved state after restarts.
	/// </summary>
	public class SettingsTests : Game
	{
		static bool MusicPlaying()
		{
			// Only a looping AudioSource that is playing counts as music. One-shot sound effects
			// are ignored.
			return N5SoundManager.Static.GetComponents<AudioSource>().Any(a => a.isPlaying && a.loop);
		}

		[Fact]
		public void ContinueAfterARestartStartsAtTheWaveSavedOnPause()
		{
			Run();
			// The test fires up to 40 shots of 4 s each until the wave clear panel opens, and
			// closes any level-up panel in between.
			for (int i = 0; i < 40 && !N5GameMaster.Static.clearRoot.activeSelf; i++)
			{
				Shoot(4f, 300 + (i * 37) % 130);
				if (N5GameMaster.Static.levelupRoot.activeSelf)
					Click("ON_CLICK_TOUCH_EMPTY_SPACE");
			}
			Click("ON_CLICK_NEXT_WAVE");
			Host.Wait(3f);
			Assert.Contains("UI/Game/Wave: 2", Screen());
			// Pausing saves the current wave, which the continue after the restart reads back.
			Click("ON_CLICK_PAUSE");

			Restart();
			Click("ON_CLICK_PLAY");
			Host.Wait(6f);
			Assert.Contains("UI/Start/Continue", Screen());
			Click("ON_CLICK_CONTINUE");
			Host.Wait(3f);
			// The saved wave is still 2, and the game shows wave 3.
			Assert.Equal(2, N5Inven.Static.waveRecent);
			Assert.Contains("UI/Game/Wave: 3", Screen());  // wave 2 is the bonus wave, which a continue skips
		}

		[Fact]
		public void SettingsShowTheChoicesSwitchSoundAndShadowsAndSurviveARestart()
		{
			Run();
			// The test waits up to 30 steps of 0.5 s for the first monster.
			for (int i = 0; i < 30 && Host.Components<N5UnitMonster>().Count == 0; i++)
				Host.Wait(0.5f);
			N5UnitMonster mob = Host.Components<N5UnitMonster>().First();
			// At high quality, the monsters' foot shadow object is hidden.
			Assert.False(mob.footHoldShadow.activeSelf);
			Click("ON_CLICK_SETTING");
			string screen = Screen();
			Assert.Contains("UI/CanvasSetting/Music/On/Checked", screen);
			Assert.Contains("UI/CanvasSetting/Sound/On/Checked", screen);
			Assert.Contains("UI/CanvasSetting/Quality/High/Checked", screen);
			Assert.True(MusicPlaying());

			Click("ON_CHECK_BGM_OFF");
			Click("ON_CHECK_FXSOUND_OFF");
			Click("ON_CHECK_QUALITY_LOW");
			screen = Screen();
			Assert.Contains("UI/CanvasSetting/Music/Off/Checked", screen);
			Assert.DoesNotContain("UI/CanvasSetting/Music/On/Checked", screen);
			Assert.False(MusicPlaying());
			// With music off, the ambience source is also disabled, not just the music.
			Assert.False(GameObject.Find("Ambience").GetComponent<AudioSource>().enabled);
			Assert.Equal(LightShadows.None, GameObject.Find("Light").GetComponent<Light>().shadows);
			// Low quality turns off the light's shadows and shows the foot shadow object in their
			// place.
			Assert.True(mob.footHoldShadow.activeSelf);
			Click("ON_CLICK_SETTING_CLOSE");
			Assert.DoesNotContain("CanvasSetting", Screen());

			Restart();
			Click("ON_CLICK_PLAY");
			Host.Wait(6f);
			Assert.False(MusicPlaying());
			Assert.False(GameObject.Find("Ambience").GetComponent<AudioSource>().enabled);
			Click("ON_CLICK_SETTING");
			screen = Screen();
			// All three choices, music, sound and quality, survive the restart.
			Assert.Contains("UI/CanvasSetting/Music/Off/Checked", screen);
			Assert.Contains("UI/CanvasSetting/Sound/Off/Checked", screen);
			Assert.Contains("UI/CanvasSetting/Quality/Low/Checked", screen);
			Click("ON_CHECK_BGM_ON");
			Assert.True(MusicPlaying());
		}

		[Fact]
		public void PickingKoreanReloadsThePlayScreenInKorean()
		{
			Play();
			N5GameMaster first = N5GameMaster.Static;
			Click("ON_CLICK_SETTING");
			Assert.Contains("UI/CanvasSetting/Language/Caption: English", Screen());
			Assert.True(first.dropDownLanguage.interactable);  // showing the current language picked it again: no reload

			// Option 0 of the language dropdown is Korean, as the check of the LANGUAGE pref
			// shows.
			Click("PICK", "0");
			Host.Wait(6f);
			// Choosing the language reloads the play scene, so a new N5GameMaster takes the
			// singleton's place.
			Assert.NotSame(first, N5GameMaster.Static);
			Assert.Equal((int)SystemLanguage.Korean, PlayerPrefs.GetInt("LANGUAGE", -1));
			string screen = Screen();
			Assert.Contains("UI/Start/LogoKorean", screen);
			// The trailing newline pins the exact object name, so LogoKorean cannot satisfy this
			// check.
			Assert.DoesNotContain("UI/Start/Logo\n", screen);
			// With no network, the backup fails, and the failure message appears in Korean.
			Application.internetReachability = NetworkReachability.NotReachable;
			Click("ON_CLICK_SETTING");
			Click("ON_CLICK_SETTING_BACKUP");
			Host.Wait(0.5f);
			Assert.Contains("UI/CanvasSetting/BackupMessage/Message: 백업 또는 복원 실패.", Screen());

			Click("ON_CLICK_LANGUAGE_SELECT", "ENGLISH");
			Host.Wait(6f);
			Assert.Contains("UI/Start/Logo\n", Screen());
			Assert.Equal(SystemLanguage.English, N5Data.Static.languageSelected);
		}

		[Fact]
		public void BackupThenRestoreBringsTheBackedUpGoldBack()
		{
			Play();
			N5Inven.Static.haveGold = 1234;
			Click("ON_CLICK_SETTING");
			Click("ON_CLICK_SETTING_BACKUP");
			Host.Wait(0.5f);
			string screen = Screen();
			// A successful backup reports completion and disables the backup button.
			Assert.Contains("UI/CanvasSetting/BackupMessage/Message: Backup complete.", screen);
			Assert.Contains("UI/CanvasSetting/Backup (disabled)", screen);
			Click("ON_CLICK_SETTING_BACKUP_CLOSE");
			Host.Wait(5f);

			N5Inven.Static.haveGold = 1;
			N5Application.Static.Save();
			Restart();  // the backup is in the cloud slot, not in the prefs
			Click("ON_CLICK_PLAY");
			Host.Wait(6f);
			Assert.Equal(1, N5Inven.Static.haveGold);
			Click("ON_CLICK_SETTING");
			Click("ON_CLICK_SETTING_RESTORE");
			// Restoring first asks for confirmation through a warning popup.
			Assert.Contains("UI/CanvasSetting/BackupWarn/Message", Screen());
			Click("ON_CLICK_SETTING_BACKUP_WARN_OK");
			Host.Wait(0.5f);
			screen = Screen();
			Assert.Contains("UI/CanvasSetting/BackupMessage/Message: Restore complete.", screen);
			Assert.DoesNotContain("BackupWarn", screen);
			// The restore replaces the current gold with the backed-up 1234. The restart that
			// follows proves the restored value was kept.
			Assert.Equal(1234, N5Inven.Static.haveGold);
			Restart();
			Assert.Equal(1234, N5Inven.Static.haveGold);
		}

		[Fact]
		public void SignedOutOrFailingBackupsSayWhy()
		{
			Play();
			Click("ON_CLICK_SETTING");
			Click("ON_CLICK_SETTING_RESTORE");
			Click("ON_CLICK_SETTING_BACKUP_WARN_OK");  // nothing backed up yet: an empty slot is no save
			Host.Wait(0.5f);
			Assert.Contains("BackupMessage/Message: Backup or restore failed.", Screen());
			Click("ON_CLICK_SETTING_BACKUP_CLOSE");

			Click("ON_CLICK_SETTING_LOGOUT");
			string screen = Screen();
			// After logout, both the logout button and the leaderboard result button are disabled.
			Assert.Contains("UI/CanvasSetting/Logout (disabled)", screen);
			Assert.False(N5GameMaster.Static.buttonLeaderboardResult.interactable);
			Host.Wait(5f);
			Click("ON_CLICK_SETTING_BACKUP");
			Assert.Contains("BackupMessage/Message: Sign in to Google Play Games to use backup.", Screen());
			// A signed-out backup writes no save file under the persistent data path.
			Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "savedgames", "N05_savedata.bin")));
			Host.Wait(3f);  // the backup button signs in again
			Assert.True(LsGPGS.Static.isLogined);
			Assert.Contains("UI/CanvasSetting/Logout\n", Screen());
		}

		[Fact]
		public void BackKeyClosesTheNewestPopupFirstAndTogglesTheExitPopup()
		{
			Play();
			N5Inven.Static.haveGold = 77;
			Click("ON_CLICK_SETTING");
			Click("ON_CLICK_SETTING_RESTORE");
			Host.Key("Escape");
			string screen = Screen();
			// The first Escape closes only the newest popup, the restore warning, and leaves the
			// settings panel open. The second Escape closes the settings panel.
			Assert.DoesNotContain("BackupWarn", screen);
			Assert.Contains("UI/CanvasSetting/Title", screen);
			Host.Key("Escape");
			Assert.DoesNotContain("CanvasSetting", Screen());

			Host.Key("Escape");
			// With no popup left, Escape opens the exit popup, and the next Escape closes it
			// again.
			Assert.Contains("UI/Exit/Title: Quit the game?", Screen());
			Host.Key("Escape");
			Assert.DoesNotContain("UI/Exit/", Screen());
			Host.Key("Escape");
			// The cancel button closes the exit popup just as Escape does.
			Click("ON_CLICK_EXIT_CANCEL");
			Assert.DoesNotContain("UI/Exit/", Screen());
			Host.Key("Escape");
			Click("ON_CLICK_EXIT_CONFIRM");
			Assert.True(EngineHost.QuitRequested);
			Assert.Null(N5Application.Static);  // quitting destroyed the game, which saved it

			Restart();
			// The gold set before quitting is back after the restart.
			Assert.Equal(77, N5Inven.Static.haveGold);
		}

		[Fact]
		public void TheExitPopupShowsTheCrossPromotionWhenItIsOn()
		{
			// The ConfigServer lives only for this block and is disposed at its end, even when an
			// assertion fails.
			using (new ConfigServer())
			{
				// The language is set to Korean before Start, as this test needs.
				Application.systemLanguage = SystemLanguage.Korean;
				Start();
				Click("ON_CLICK_PLAY");
				Host.Wait(10f);
				Click("ON_CLICK_NEW_ARRIVE_CLOSE01");  // the start popups hold the start screen back; the back key waits for it
				Click("ON_CLICK_GOTO_EVENT_PAGE_CLOSE");
				Host.Wait(1f);
				Host.Key("Escape");
				// With the cross promotion on, Escape shows the ExitWithCross variant, and its raw
				// image has a texture loaded.
				Assert.Contains("UI/ExitWithCross/Cross", Screen());
				Assert.NotNull(N5GameMaster.Static.rawImageCrossPopup.texture);
			}
		}
	}
}
