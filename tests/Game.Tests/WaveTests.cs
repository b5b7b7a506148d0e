// Wave clear, bonus, boss and bomb waves, level-up, pause, game over, continue and records.
using System;
using System.Linq;
using UnityEngine;
using Example;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Plays whole waves through the simulated host: RunAt picks the starting wave through
	/// N5Config.startWave and a restart, and can first edit game data. Fight swipes at shifting
	/// angles until a condition holds. Its helpers close level-up panels along the way, because
	/// these stop time and would stall the waits. Tests then check screen text, game and
	/// enemy-force states, inventory, saved data, ad logs and reported scores. Covered cases
	/// include a wave clear, a boss wave, a bomb wave, a level-up, pause and exit, and a lost run
	/// followed by a continue.
	/// </summary>
	public class WaveTests : Game
	{
		static N5GameMaster Gm { get { return N5GameMaster.Static; } }

		/// <summary>A run from the given wave (N5Config.startWave, as the restart reads it), waited until play is on.</summary>
		void RunAt(int wave, Action changeData = null)
		{
			Play();
			// The edit runs after Play and before the restart, so data changes such as boss stats
			// apply to the new run.
			if (changeData != null)
				changeData();
			N5Config.Static.startWave = wave;
			Click("ON_CLICK_RESTART");
			Click("ON_CLICK_RESTART_OK");
			// the state reads ON_GAME while the first run's shooting tip still plays: the pause button shows when play is on
			Assert.True(Within(20f, () => Gm.buttonPause.gameObject.activeSelf && Gm.enemyForce.IsThereAnyMonster()));
		}

		/// <summary>Shoots at varied angles, closing level-up panels, until the condition holds.</summary>
		static void Fight(Func<bool> until, int shots = 80)
		{
			for (int i = 0; i < shots && !until(); i++)
			{
				CloseLevelup();
				// Swipes from (360,300) to an x of 250 + (i×37) mod 220, which always falls in
				// 250..469: i=0 gives 250, i=1 gives 287, and i=6 gives 252.
				Host.Swipe(360, 300, 250 + (i * 37) % 220, 600, 0.5f);
				// Waits up to 14 × 0.25 = 3.5 seconds after each shot, stopping early once the
				// condition holds.
				for (int k = 0; k < 14 && !until(); k++)
					Wait(0.25f);
			}
			// The failure message dumps the game, enemy and player states, the time scale and the
			// screen.
			Assert.True(until(), Gm.GetState() + " " + Gm.enemyForce.GetState() + " " + Gm.playerScript.GetState() + " " + Time.timeScale + "\n" + Screen());
		}

		static void CloseLevelup()
		{
			// The level-up panel sets timeScale to 0, so leaving it open would stall every wait.
			if (Gm.levelupRoot.activeSelf)
				Click("ON_CLICK_TOUCH_EMPTY_SPACE");
		}

		/// <summary>Waits, closing any level-up panel on the way.</summary>
		static void Wait(float seconds)
		{
			// Steps by 0.25 seconds and rounds up: for 0.3 it runs the steps at 0 and 0.25,
			// waiting 0.5 seconds in total.
			for (float t = 0; t < seconds; t += 0.25f)
			{
				CloseLevelup();
				Host.Wait(0.25f);
			}
		}

		static bool Within(float seconds, Func<bool> cond)
		{
			// Polls every 0.1 seconds; the final check counts a condition that became true on the
			// last step.
			for (float t = 0; t < seconds && !cond(); t += 0.1f)
				Host.Wait(0.1f);
			return cond();
		}

		static bool Shown(string part) { return Screen().Contains(part); }

		/// <summary>
		/// Counts across the whole log, so tests compare counts taken before and after an action.
		/// </summary>
		static int Count(string part) { return EngineHost.LogLines.Count(l => l.Contains(part)); }

		[Fact]
		public void AClearedWaveShowsItsRewardAndTheNextWaveGoesOn()
		{
			RunAt(1);
			Fight(() => Gm.clearRoot.activeSelf);
			Host.Wait(0.3f);
			string clear = Screen();
			Assert.Contains("UI/Clear/textClearStageNo: 1", clear);
			Assert.Contains("UI/Clear/textClearReward: 1", clear);
			Assert.Contains("UI/Game/Gem/DIGIT_EFFECT_YELLOW_NORMAL/Digit: +1", clear);

			int gems = N5Inven.Static.haveGem;
			Click("ON_CLICK_CLEAR_GEM_FREE");
			Host.Wait(0.5f);
			// Watching the free ad on the clear panel adds storeGemNumberProductFree gems and then
			// disables the button.
			Assert.Equal(gems + N5Config.Static.storeGemNumberProductFree, N5Inven.Static.haveGem);
			Assert.Contains("UI/Clear/WatchAd (disabled)", Screen());

			Click("ON_CLICK_NEXT_WAVE");
			Host.Wait(1.5f);
			// Wave 2 opens with a bonus-wave banner and has gold mobs.
			Assert.Contains("UI/TileChangeBonus/Title: Bonus wave!", Screen());
			Host.Wait(3f);
			string next = Screen();
			Assert.Contains("UI/Game/Wave: 2", next);
			Assert.Contains("MOB_GOLD", next);
			Assert.True(Gm.arrayLevelGrahpic[1].activeSelf);
			Assert.Equal(N5GameMaster.GameState.ON_GAME, Gm.GetState());
		}

		[Fact]
		public void ABossWaveAlertsSummonsAndPaysOnTheBossDeath()
		{
			// Boss HP is lowered to 12 so a few hits kill it.
			RunAt(4, () => N5Data.Static.GetBossData(4).hp = 12);
			N5EnemyForce force = Gm.enemyForce;
			Fight(() => Shown("UI/BossAlert/Boss"));
			Assert.Contains("BOSS_OGRE/Hud/HP: 12", Screen());
			Assert.Equal(195f, Camera.main.GetComponent<OrbitCamera>().GetZoom());
			for (int i = 0; i < 20 && force.GetState() != N5EnemyForce.EnemyForceState.B_ATTACK; i++)
				Host.Wait(0.25f);
			string summons = Screen();
			// At least one summoned mob must show an HP from 20 to 39; the parsed substring keeps
			// its leading space, which int.Parse accepts.
			Assert.Contains(summons.Split('\n'), l => l.StartsWith("MOB_") && l.Contains("/Hud/HP: ") && int.Parse(l.Substring(l.LastIndexOf(' '))) >= 20 && int.Parse(l.Substring(l.LastIndexOf(' '))) < 40);

			long gold = N5Inven.Static.haveGold;
			Fight(() => force.GetState() == N5EnemyForce.EnemyForceState.B_END);
			Wait(3f);
			Assert.DoesNotContain("MOB_", Screen());
			Assert.True(Within(1.5f, () => Shown("UI/Game/Gem/DIGIT_EFFECT_YELLOW_NORMAL/Digit: +5")));
			// The boss death pays at least 500 gold on top of the +5 gem effect.
			Assert.True(N5Inven.Static.haveGold >= gold + 500);
			Fight(() => Gm.clearRoot.activeSelf);
			Assert.Contains("UI/Clear/textClearStageNo: 4", Screen());
		}

		[Fact]
		public void TheWideBossBumpsIntoAStunnedSummonBesideItsAnchorColumn()
		{
			RunAt(4, () => { N5CSVParserBoss.Data b = N5Data.Static.GetBossData(4); b.summon_turn = 1; b.summon_min = 24; b.summon_max = 25; });
			N5EnemyForce force = Gm.enemyForce;
			Fight(() => Shown("UI/BossAlert/Boss"));
			Assert.True(Within(20f, () => force.GetState() == N5EnemyForce.EnemyForceState.B_ATTACK));
			// the summons fill rows 4 to 7; the one in front of the boss's second column is stunned (as a stun knight's hit does)
			N5UnitBlock boss = force.GetMonster(2, 3), summon = force.GetMonster(3, 4);
			summon.SetNextState(N5UnitBlock.BlockState.STUN);
			Assert.True(Within(20f, () => force.GetState() == N5EnemyForce.EnemyForceState.B_BOSS_MOVE));
			Assert.True(Within(20f, () => force.GetState() == N5EnemyForce.EnemyForceState.B_ATTACK));
			// After the boss moves, both units still hold their cells, so the wide boss did not
			// push through or swap with the stunned summon.
			Assert.Same(summon, force.GetMonster(3, 4));
			Assert.Same(boss, force.GetMonster(2, 3));
		}

		[Fact]
		public void ABombWavePlacesItsBombs()
		{
			RunAt(3);
			Assert.True(Within(15f, () => Shown("BOMB_01/")));
		}

		[Fact]
		public void AKillLevelsThePrincessUpWithThePanelWhileTimeStands()
		{
			RunAt(1);
			// A straight swipe to x 360 kills a mob on wave 1, and the kill levels the princess
			// up.
			Host.Swipe(360, 300, 360, 600, 0.5f);
			Assert.True(Within(6f, () => Gm.levelupRoot.activeSelf));
			Assert.Contains("UI/FxLEVEL_UP/Effect", Screen());
			Host.Wait(3.5f);
			string panel = Screen();
			foreach (string line in new[] { "Level: 2", "Meteor: 100", "MeteorNext: 120", "Spear: 50", "SpearNext: 60", "KnightsMax: 5", "HP: 11" })
				Assert.Contains("UI/Levelup/" + line + "\n", panel);
			Assert.Equal(0f, Time.timeScale);
			// The level-up reports progress 20 for that achievement id.
			Assert.True(Logged("ReportProgress CggInsP2ykIQAhAJ 20"));

			Click("ON_CLICK_TOUCH_EMPTY_SPACE");
			string game = Screen();
			foreach (string line in new[] { "Top/Level: 2", "Game/PrincessHP: 11", "Game/PrincessHPMax: 11", "Bottom/KnightsMax: 5", "Game/Skill1/Power: 120" })
				Assert.Contains("UI/" + line + "\n", game);
			Assert.DoesNotContain("UI/Levelup/", game);
			Assert.Equal(1f, Time.timeScale);
			// Closing the panel restores time and plays the player's level-up particles.
			Assert.True(Gm.playerScript.particleLevelup.isPlaying);
		}

		[Fact]
		public void PauseStopsTimeAndExitReturnsToTheStartScreenOnce()
		{
			RunAt(1);
			Click("ON_CLICK_PAUSE");
			// The mob move timer keeps its fill through 3 seconds, which confirms the pause.
			float timer = Gm.imageMobMoveTimer.fillAmount;
			Host.Wait(3f);
			Assert.Contains("UI/Pause/Title: Paused", Screen());
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(timer, Gm.imageMobMoveTimer.fillAmount);
			Click("ON_CLICK_PAUSE_RESUME");
			Assert.DoesNotContain("UI/Pause/", Screen());
			Assert.Equal(1f, Time.timeScale);

			// Escape opens the same pause panel.
			Host.Key("Escape");
			Assert.Contains("UI/Pause/Title: Paused", Screen());
			int banners = Count("AdMob: banner Show");
			Click("ON_CLICK_EXIT");
			Host.Wait(4f);
			Assert.Equal(N5GameMaster.GameState.IDLE, Gm.GetState());
			Assert.Contains("UI/Start/Restart", Screen());
			// Exiting shows exactly one interstitial and one more banner.
			Assert.Equal(1, Count("AdMob: interstitial closed"));
			Assert.Equal(banners + 1, Count("AdMob: banner Show"));
			int calls = 0;
			// A direct ad call closes a second interstitial and invokes its callback exactly once.
			LsAdHelper.Static.PlayAdsAdMob(watched => calls++);
			Host.Wait(0.5f);
			Assert.Equal(2, Count("AdMob: interstitial closed"));
			Assert.Equal(1, calls);
		}

		[Fact]
		public void ALostRunShowsTheResultKeepsTheBestAndContinues()
		{
			// DoneTip runs before the restart so no tip interrupts the fights.
			RunAt(1, () => N5Application.Static.DoneTip());
			for (int wave = 1; wave <= 2; wave++)
			{
				Fight(() => Gm.clearRoot.activeSelf);
				Click("ON_CLICK_NEXT_WAVE");
				Assert.True(Within(10f, () => Gm.GetState() == N5GameMaster.GameState.ON_GAME));
			}
			// Wave 3 is left unfought until the run is lost; the best stays 2 because wave 3 was
			// never cleared.
			Assert.True(Within(120f, () => Gm.resultRoot.activeSelf));
			Host.Wait(1f);
			string result = Screen();
			Assert.Contains("UI/Result/Wave: 3", result);
			Assert.Contains("UI/Result/BestWave: 2", result);
			Assert.Contains("UI/Result/imageResultNewRecord", result);
			Assert.Equal(2, N5Application.Static.saveData.maxWave);
			Assert.True(Logged("ReportScore CggInsP2ykIQAhAB 2"));
			Assert.True(Logged("ReportProgress CggInsP2ykIQAhAC 20"));

			Restart();
			Assert.Contains("Lobby/BestRecord/MaxStage: Max Wave : 2", Screen());
			Click("ON_CLICK_PLAY");
			Host.Wait(6f);
			// Continue resumes at the lost wave 3 after the restart.
			Click("ON_CLICK_CONTINUE");
			Assert.True(Within(10f, () => Gm.GetState() == N5GameMaster.GameState.ON_GAME));
			Assert.Contains("UI/Game/Wave: 3", Screen());
		}
	}
}
