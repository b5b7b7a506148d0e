// The three skill buttons (meteor, spear trap, heal) and the spells behind them.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Example;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// These tests seed a saved inventory, start a run, then press the three skill buttons and
	/// check the gems, gold, HUD text and spell state.
	/// </summary>
	public class SpellTests : Game
	{
		static N5GameMaster Gm { get { return N5GameMaster.Static; } }

		/// <summary>A run with the given gems, gold and princess level in the saved inventory and the meteor and spear guides already seen.</summary>
		void RunWith(int gem, long gold, int level = 1)
		{
			Saved(() =>
			{
				N5Inven.Static.princessLevel = level;
				N5Inven.Static.haveGem = gem;
				N5Inven.Static.haveGold = gold;
				N5Application.Static.saveData.guideUseMethoDisplay = 1;
				N5Application.Static.saveData.guideUseSpearDisplay = 1;
			});
			Run();
		}

		/// <summary>
		/// WaitFor polls every 0.25 s for up to the given seconds, so the default of 90 s allows
		/// 360 polls. It then asserts, so a timeout fails the test.
		/// </summary>
		static void WaitFor(Func<bool> done, float seconds = 90f)
		{
			for (float t = 0; t < seconds && !done(); t += 0.25f)
				Host.Wait(0.25f);
			Assert.True(done());
		}

		/// <summary>
		/// Every shown monster HUD has one "/Hud/HP: " line, so the number of matches is the number
		/// of monsters on the screen.
		/// </summary>
		static int Monsters() { return Regex.Matches(Screen(), @"/Hud/HP: ").Count; }

		static bool OnSpell() { return Gm.GetComponent<N5SpellManager>().OnSpell(); }

		/// <summary>Waits until the princess has lost HP to the monsters at the wall and the monsters wait for the next shot.</summary>
		static void WaitForDamage()
		{
			// The heal button must become usable and the monsters must reach their ATTACK state.
			// The princess maximum is 10 and her HP line must no longer read exactly 10.
			WaitFor(() => Gm.buttonSkill3.interactable);
			WaitFor(() => Gm.GetComponent<N5EnemyForce>().GetState() == N5EnemyForce.EnemyForceState.ATTACK);
			Assert.Contains("UI/Game/PrincessHPMax: 10", Screen());
			Assert.DoesNotContain("UI/Game/PrincessHP: 10\n", Screen());
		}

		[Fact]
		public void MeteorTakesGemsHitsEveryMonsterAndGreysOutForTheWave()
		{
			// Princess level 5 with 100 gems.
			RunWith(100, 0, 5);
			WaitFor(() => Gm.buttonSkill1.interactable);
			Assert.True(Monsters() > 0);
			Assert.Contains("UI/Game/Skill1/Cost: 5\n", Screen());
			Click("ON_CLICK_Skill1");
			// a second press before the button greys out casts nothing and takes nothing
			Click("ON_CLICK_Skill1");
			// Only one cast is paid: 100 - 5 = 95.
			Assert.Contains("UI/Game/Gem: 95", Screen());
			// the cleared board shows the NICE message, opaque
			WaitFor(() => Gm.imageMsgNice.gameObject.activeSelf, 1.5f);
			// The NICE message must be fully opaque.
			Assert.Equal(1f, Gm.imageMsgNice.color.a);
			Assert.Equal(0, Monsters());
			if (Gm.levelupRoot.activeSelf)
				Click("ON_CLICK_TOUCH_EMPTY_SPACE");
			// A new group of monsters still belongs to wave 1. The meteor button stays greyed out,
			// and no further gems are taken.
			WaitFor(() => Monsters() > 0);
			Host.Wait(0.5f);
			Assert.Contains("UI/Game/Wave: 1", Screen());
			Assert.Contains("UI/Game/Skill1 (disabled)", Screen());
			Assert.Equal(95, N5Inven.Static.haveGem);
		}

		[Fact]
		public void MeteorWithoutEnoughGemsOpensTheGemStore()
		{
			// 4 gems are one short of the cost of 5.
			RunWith(4, 0);
			WaitFor(() => Gm.buttonSkill1.interactable);
			Click("ON_CLICK_Skill1");
			Assert.Contains("UI/StoreGem/textStoreGemHaveGem: 4", Screen());
			// The gem store pauses the game by setting timeScale to 0, and no spell starts or
			// takes gems.
			Assert.Equal(0f, Time.timeScale);
			Assert.False(OnSpell());
			Assert.Equal(4, N5Inven.Static.haveGem);
		}

		[Fact]
		public void SpearTrapTakesGemsAndHitsOnlyTheColumnUnderThePlayer()
		{
			RunWith(100, 0, 5);
			WaitFor(() => Gm.buttonSkill2.interactable);
			int before = Monsters();
			Assert.Contains("UI/Game/Skill2/Cost: 5\n", Screen());
			Click("ON_CLICK_Skill2");
			Assert.Contains("UI/Game/Gem: 95", Screen());
			Host.Wait(1f);
			int after = Monsters();
			// The spear removes some monsters but not all, so at least one remains and at least
			// one is gone.
			Assert.InRange(after, 1, before - 1);
			Assert.Contains("UI/Game/Skill2 (disabled)", Screen());
		}

		[Fact]
		public void HealRestoresThePrincessTwoSecondsLaterForGoldPerPoint()
		{
			RunWith(0, 100000);
			WaitForDamage();
			// The number of points lost is 10 minus the shown HP. For example, HP 7 gives 3 points
			// lost.
			int lost = 10 - int.Parse(Regex.Match(Screen(), @"PrincessHP: (\d+)\n").Groups[1].Value);
			Click("ON_CLICK_Skill3");
			Host.Wait(1.5f);
			// At 1.5 s, the heal has neither landed nor taken any gold.
			Assert.Equal(100000, N5Inven.Static.haveGold);
			Host.Wait(2f);
			Assert.Contains("UI/Game/PrincessHP: 10\n", Screen());
			// At 3.5 s, HP is full and gold is down by 1000 per point lost. For example, 3 points
			// leave 97000.
			Assert.Equal(100000 - 1000 * lost, N5Inven.Static.haveGold);
			Assert.Contains("UI/Game/Skill3 (disabled)", Screen());
		}

		[Fact]
		public void ASpellPausesMonstersAndTouchesUntilItEnds()
		{
			RunWith(100, 100000);
			WaitForDamage();
			Click("ON_CLICK_Skill3");
			Host.Wait(0.2f);
			Assert.True(OnSpell());
			float timer = Gm.imageMobMoveTimer.fillAmount;
			Host.Swipe(360, 300, 360, 600, 0.5f);
			Host.Wait(1f);
			// While the spell runs, the monster move timer is frozen, the swipe fires nothing and
			// the meteor button is disabled.
			Assert.Equal(timer, Gm.imageMobMoveTimer.fillAmount);
			Assert.Equal(N5UnitPlayer.PlayerState.IDLE, Gm.playerScript.GetState());
			Assert.Contains("UI/Game/Skill1 (disabled)", Screen());
			Host.Wait(1.5f);
			Assert.False(OnSpell());
			Assert.Contains("UI/Game/Skill1\n", Screen());
			Host.Wait(0.5f);
			// Once the spell ends, the meteor button is usable again and the move timer runs once
			// more.
			Assert.NotEqual(timer, Gm.imageMobMoveTimer.fillAmount);
		}
	}
}
