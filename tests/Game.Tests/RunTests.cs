// A run: start it, monsters appear, aim and fire, knights bounce and hit, the turn ends, monsters at the wall, jails and bombs, progress.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Example;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test starts a run through Run or Play and steers it with touches, swipes and Shoot. It
	/// then reads the game's state from singletons, scene objects and the screen text.
	/// </summary>
	public class RunTests : Game
	{
		/// <summary>
		/// These are properties, so each access reads the current singleton again. A reloaded
		/// scene's new objects are used after a Restart.
		/// </summary>
		static N5GameMaster GM { get { return N5GameMaster.Static; } }
		static N5UnitPlayer Player { get { return GM.playerScript; } }

		/// <summary>Frames until the player may aim again (at most the given seconds), closing the level-up panel that pauses the game.</summary>
		static void Settle(float seconds = 20f)
		{
			// The loop waits in steps of 0.1 s, so the default allows up to 200 steps. A timeout
			// does not fail here, so callers assert the state they need themselves.
			for (float t = 0; t < seconds; t += 0.1f)
			{
				Host.Wait(0.1f);
				if (GM.levelupRoot.activeSelf)
					Click("ON_CLICK_TOUCH_EMPTY_SPACE");
				// Both conditions must hold at once: the player is IDLE and the enemy force allows
				// aiming.
				if (Player.GetState() == N5UnitPlayer.PlayerState.IDLE && GM.enemyForce.CanControlAim())
					return;
			}
		}

		static void Touch(float x, float y, TouchPhase phase)
		{
			// A single finger with id 0 is reported with the given phase. One frame is then
			// stepped, so the game sees this phase before the next call replaces it.
			EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, y), phase = phase, tapCount = 1 });
			EngineHost.Step(Host.Frame);
		}

		/// <summary>
		/// Only objects active in the hierarchy count as present.
		/// </summary>
		static List<N5UnitBlock> Mobs() { return UnityEngine.Object.FindObjectsOfType<N5UnitBlock>().Where(b => b.gameObject.activeInHierarchy).ToList(); }
		static List<N5UnitMyBase> Knights() { return UnityEngine.Object.FindObjectsOfType<N5UnitMyBase>().Where(k => k.gameObject.activeInHierarchy).ToList(); }
		/// <summary>
		/// The HUD HP text must be a plain integer, or int.Parse throws.
		/// </summary>
		static int Hp(N5UnitBlock b) { return int.Parse(b.textHP.text); }

		[Fact]
		public void StartRestartAndContinueARun()
		{
			Play();
			Click("ON_CLICK_START");
			Assert.Contains("CanvasPlay(Clone)/Restart", Screen());
			Assert.DoesNotContain("UI/Start/", Screen());
			Click("ON_CLICK_RESTART");
			Assert.Contains("UI/Restart/Message: Restart from the first wave?", Screen());
			Click("ON_CLICK_RESTART_CANCEL");
			Assert.DoesNotContain("UI/Restart/", Screen());
			// Cancelling the restart dialog leaves the game IDLE.
			Assert.Equal(N5GameMaster.GameState.IDLE, GM.GetState());

			Click("ON_CLICK_RESTART");
			Click("ON_CLICK_RESTART_OK");
			// Confirming the restart moves the game to GOTO_READY before any time passes.
			Assert.Equal(N5GameMaster.GameState.GOTO_READY, GM.GetState());
			Host.Wait(4f);
			Assert.True(GM.tipObject.activeSelf);
			// The orbit camera's _y must match startCameraGameAngle to 3 decimal places.
			Assert.Equal(N5Config.Static.startCameraGameAngle, Camera.main.GetComponent<OrbitCamera>()._y, 3);
			// the tip ends with its fire hint shown and a shot fired
			for (int i = 0; i < 100 && !GM.imagetipFire.gameObject.activeInHierarchy; i++)
				Host.Wait(0.1f);
			Assert.NotEmpty(Knights());
			Settle();
			Assert.Equal(N5GameMaster.GameState.ON_GAME, GM.GetState());
			Assert.Contains("UI/Game/Wave: 1", Screen());

			// Continue from a saved bonus wave starts at the next one, without the tip
			N5Inven.Static.waveRecent = 2;
			N5Application.Static.Save();
			Restart();
			Click("ON_CLICK_PLAY");
			Host.Wait(6f);
			Click("ON_CLICK_CONTINUE");
			Host.Wait(4f);
			Assert.Equal(N5GameMaster.GameState.ON_GAME, GM.GetState());
			Assert.False(GM.tipObject.activeSelf);
			Assert.Contains("UI/Game/Wave: 3", Screen());
		}

		[Fact]
		public void MonstersAppearOnTheGridWithTheirHpAndJails()
		{
			// A jail spawn chance of 100 for stage 1 makes sure that an ADD_KNIGHT block is among
			// the first monsters.
			Run(() => N5Data.Static.GetStageDataFrom(1).addKnightSpawnPercent = 100);
			List<N5UnitBlock> mobs = Mobs();
			Assert.Contains(mobs, b => b.name == "ADD_KNIGHT");
			Assert.True(mobs.Count(b => b.name == "MOB_SLIME") >= 3);
			foreach (N5UnitBlock b in mobs)
			{
				// Cells lie on a 4-unit grid whose centres sit 2 units in from LeftTop. For
				// example, x = LeftTop.x + 10 gives (10 - 2) % 4 = 0.
				Assert.Equal(0f, (b.transform.position.x - Host.LeftTop.x - 2f) % 4f, 3);
				// Rows are measured downward in z from LeftTop with the same 2-unit offset.
				Assert.Equal(0f, (Host.LeftTop.z - 2f - b.transform.position.z) % 4f, 3);
			}
			string screen = Screen();
			Assert.Contains("MOB_SLIME/Hud/HP: 10", screen);
			Assert.Contains("ADD_KNIGHT/Hud/HP: 10", screen);
			Assert.Contains("MOB_SLIME/Hud/HPBar", screen);
		}

		[Fact]
		public void ATouchOnTheGroundAimsAndFiresThePartyOneAfterAnother()
		{
			Run();
			// With the starting knight, the two added knights make a party of three, which matches
			// the counts 1, 2, 3 checked below.
			N5Inven.Static.AddUnitDirect(10002);
			N5Inven.Static.AddUnitDirect(10003);
			// a touch that leaves the ground cancels; a release off the ground does not fire
			Host.Swipe(360, 300, 360, 1270, 0.3f);
			Host.Wait(0.5f);
			Assert.Equal(N5UnitPlayer.PlayerState.IDLE, Player.GetState());
			Assert.Empty(Knights());

			Touch(360, 300, TouchPhase.Began);
			for (int y = 310; y <= 500; y += 10)
				Touch(360 + (y - 300), y, TouchPhase.Moved);
			Assert.Equal(N5UnitPlayer.PlayerState.AIM, Player.GetState());
			Assert.Contains("PLAYER/Guide/Dot(Clone)\n", Screen());
			// The release happens at the last moved point. The guide dots disappear and the player
			// enters ATTACK.
			Touch(560, 500, TouchPhase.Ended);
			Assert.DoesNotContain("Guide/Dot", Screen());
			Assert.Equal(N5UnitPlayer.PlayerState.ATTACK, Player.GetState());
			Vector3 v = Knights()[0].GetComponent<Rigidbody>().velocity;
			// The first knight's velocity must point right, at 45 degrees from the z axis within 2
			// degrees.
			Assert.True(v.x > 0 && Mathf.Abs(Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg - 45f) < 2f);
			List<int> counts = new List<int>();
			for (int i = 0; i < 24; i++)
			{
				counts.Add(Knights().Count);
				Host.Wait(Host.Frame);
			}
			// Distinct keeps the order in which values first appear. The sampled counts must
			// therefore start at 1, then reach 2, then 3, with no other value in 24 frames. This
			// proves the knights launch one after another.
			Assert.Equal(new[] { 1, 2, 3 }, counts.Distinct());
		}

		[Fact]
		public void KnightsBounceHitAndKillMonstersForGold()
		{
			Run();
			bool hurt = false;
			// The test fires up to 8 shots and stops early once a monster has been hurt and gold
			// has been earned. The second Shoot argument cycles through 300, 340, 380 and 420.
			for (int i = 0; i < 8 && !(hurt && N5Inven.Static.haveGold > 0); i++)
			{
				Shoot(0.5f, 300 + 40 * (i % 4));
				Settle();
				// Hurt means that the HP bar is below full while the HP text is still above 0, so
				// the monster was damaged but is still alive.
				hurt |= Mobs().Any(b => b.imageHP.fillAmount < 1f && Hp(b) > 0);
			}
			Assert.True(hurt);
			Assert.True(N5Inven.Static.haveGold > 0);
			// The trailing newline makes this match only a gold line that reads exactly 0.
			Assert.DoesNotContain("UI/Top/GoldBG/Gold: 0\n", Screen());
			Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Error"));
		}

		[Fact]
		public void ASpecialKnightsCriticalHitScalesItsDamageByTheSkillPercent()
		{
			// Stages 1 to 3 get 1000 HP per monster, so the monsters survive and keep being hit by
			// critical strikes.
			Run(() => { for (int stage = 1; stage <= 3; stage++) N5Data.Static.GetStageDataFrom(stage).normalHp = 1000; });
			for (int i = 0; i < 3; i++)
				N5Inven.Static.AddUnitDirect(20001);
			List<string> criticals = new List<string>();
			for (int i = 0; i < 8 && criticals.Count == 0; i++)
			{
				Host.Swipe(360, 300, 300 + 40 * (i % 4), 600, 0.5f);
				// Each swipe is followed by 40 steps of 0.1 s. Every CRITICAL digit line on the
				// screen is collected at each step.
				for (int f = 0; f < 40; f++, Host.Wait(0.1f))
					criticals.AddRange(Screen().Split('\n').Where(l => l.StartsWith("CRITICAL/Digit: ")));
			}
			// knight 20001: power 50, critical damage 200 percent
			Assert.NotEmpty(criticals);
			// Every critical must read 100, which is 50 power times 200 percent.
			Assert.All(criticals, l => Assert.Equal("CRITICAL/Digit: 100", l));
		}

		[Fact]
		public void HitPopupsHideAfterTheirDelayAndArePooledAgain()
		{
			Run();
			foreach (string name in new[] { "BLOCK", "CRITICAL", "STUN" })
			{
				// Each popup is taken from the pool and shown. It must hide itself within 1.1 s,
				// and the next Take of the same name must hand back that same object.
				GameObject popup = LsObjectPool.Static.Take(name);
				popup.SetActive(true);
				Host.Wait(1.1f);
				Assert.False(popup.activeSelf);
				Assert.Same(popup, LsObjectPool.Static.Take(name));
			}
		}

		[Fact]
		public void TheTurnEndsTheMonstersAdvanceAndARecallBringsKnightsBack()
		{
			Run();
			// The monsters advance toward lower z. The minimum z is therefore the front row and
			// the maximum z is the back row.
			float front = Mobs().Min(b => b.transform.position.z), back = Mobs().Max(b => b.transform.position.z);
			Shoot(0.3f, 330);
			Settle();
			// After the turn, the player no longer stands at the spawn x.
			Assert.NotEqual(Host.PlayerSpawn.x, Player.transform.position.x);
			Host.Wait(1f);
			// Ending the turn moves the front row one 4-unit cell closer, while the rearmost z
			// stays where it was.
			Assert.Equal(front - 4f, Mobs().Min(b => b.transform.position.z), 2);
			Assert.Equal(back, Mobs().Max(b => b.transform.position.z), 2);

			// the move timer moves them while the player idles
			Host.Wait(N5Data.Static.GetStageDataFrom(1).lineDuration + 0.5f);
			Assert.Equal(front - 8f, Mobs().Min(b => b.transform.position.z), 2);

			// a downward swipe while knights are out recalls them
			Shoot(0.2f, 330);
			// Right after a short shot, knights are still out, so the player is in WAIT.
			Assert.Equal(N5UnitPlayer.PlayerState.WAIT, Player.GetState());
			// An open level-up panel would keep the swipe from reaching the game, so it is closed
			// first.
			if (GM.levelupRoot.activeSelf)
				Click("ON_CLICK_TOUCH_EMPTY_SPACE");
			Host.Swipe(360, 700, 360, 400, 0.1f);
			Assert.Contains(Knights(), k => k.GetState() == N5UnitMyBase.MyBaseState.RETURN);
			Assert.DoesNotContain(Knights(), k => k.GetState() == N5UnitMyBase.MyBaseState.FIRE);
			Settle(3f);
			// The player settles within 3 s, and no knight stays out after the recall.
			Assert.Empty(Knights());
		}

		[Fact]
		public void MonstersAtTheWallHurtThePrincess()
		{
			Run();
			bool warned = false;
			// The test waits up to 600 steps of 0.1 s, or 60 s, until the princess HP text differs
			// from its maximum. It records whether the warning appeared at any step along the way.
			for (int i = 0; i < 600 && GM.textPricessHP.text == GM.textPricessHPMax.text; i++)
			{
				Host.Wait(0.1f);
				warned |= Screen().Contains("UI/Game/Warning");
			}
			Assert.True(warned);
			Assert.True(int.Parse(GM.textPricessHP.text) < int.Parse(GM.textPricessHPMax.text));
			Assert.True(GM.imagePricessHP.fillAmount < 1f);
		}

		[Fact]
		public void ABrokenJailFreesAKnightThatJoinsTheParty()
		{
			// Stage 1 always spawns a jail, and the jail has 1 HP, so the first hit breaks it.
			Run(() => { N5CSVParserStage.Data d = N5Data.Static.GetStageDataFrom(1); d.addKnightSpawnPercent = 100; d.addKnightHp = 1; });
			int have = N5Inven.Static.GetUnitList().Count;
			for (int i = 0; i < 10 && N5Inven.Static.GetUnitList().Count == have; i++)
			{
				Shoot(0.5f, 300 + 40 * (i % 4));
				Settle();
			}
			// Breaking the jail adds exactly one knight to the unit list and to the bottom
			// counter.
			Assert.Equal(have + 1, N5Inven.Static.GetUnitList().Count);
			Assert.Contains("UI/Bottom/Knights: " + (have + 1), Screen());
		}

		[Fact]
		public void ClearingTheWaveMovesOnToTheNext()
		{
			Run();
			// The test fires up to 20 shots while the game is ON_GAME. The aim spreads over 300 to
			// 419 through (i * 37) % 120.
			for (int i = 0; i < 20 && GM.GetState() == N5GameMaster.GameState.ON_GAME; i++)
			{
				Shoot(0.5f, 300 + (i * 37) % 120);
				Settle();
			}
			Assert.Contains("UI/Clear/Title: Wave clear!", Screen());
			Click("ON_CLICK_NEXT_WAVE");
			Host.Wait(6f);
			Assert.Contains("UI/Game/Wave: 2", Screen());
		}
	}
}
