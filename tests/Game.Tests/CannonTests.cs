// Cannons: buying a slot in the cannon tab, cannonballs, the cannon at its slot on the field.
using System.Linq;
using UnityEngine;
using Example;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Cannon tests drive the game only through its UI. PlayWith saves gold, a princess level and
	/// optionally a cannon in slot 0 in one process, then opens the play scene in a fresh one.
	/// CannonTab goes on from there to the cannon tab of the knight panel, where slots and
	/// cannonballs are bought and upgraded. CannonObject finds the cannon on the field, so the
	/// tests can check that it stands at its slot after a purchase, during a run and after a
	/// restore.
	/// </summary>
	public class CannonTests : Game
	{
		/// <summary>Gold in the saved inventory, the princess at cannonActiveLevel, the play scene's start screen.</summary>
		void PlayWith(long gold, bool withCannon = false)
		{
			Saved(() =>
			{
				N5Inven.Static.haveGold = gold;
				N5Inven.Static.princessLevel = N5Config.Static.cannonActiveLevel;
				if (withCannon)
				{
					N5Inven.Static.AddDefaultCannon(0);
					// The first ball is set to level 1, so the run test expects each hit to take
					// arrayCannonBallDamageFromLevel[1] from a monster.
					N5Inven.Static.GetCannonFromSlot(0).GetBallList()[0].level = 1;
				}
			});
			Play();
		}

		void CannonTab(long gold)
		{
			PlayWith(gold);
			// The slot price text is absent from the start screen, so finding CannonSlot0 later
			// shows that only the cannon tab brought it in.
			Assert.DoesNotContain("text_knight_cannon_slot_price_", Screen());
			Click("ON_CLICK_KNIGHT_MANAGE");
			Host.Wait(3f);
			Click("ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_CANNON");
			Host.Wait(2f);
			Assert.Contains("rootCannonballView/CannonSlot0", Screen());
		}

		[Fact]
		public void BuySlotPaysAndAddsTheCannon()
		{
			CannonTab(5000);
			Click("ON_CLICK_CANNON_SELECT", "0");
			// Slot 0 costs 100, so 5000 gold drops to the 4900 checked after the confirm.
			Assert.Contains("textCannonBuyPrice: 100", Screen());
			Click("ON_CLICK_CANNON_BUY_CONFIRM");
			Host.Wait(3f);
			Assert.Equal(4900, N5Inven.Static.haveGold);
			Assert.NotNull(N5Inven.Static.GetCannonFromSlot(0));
			Assert.True(N5GameMaster.Static.arrayButtonCannonSlot[0].GetComponent<UnityEngine.UI.Image>().enabled);
			Assert.Contains("KnightObject/textKnightNumberTotal: 10", Screen());
			// Buying alone puts nothing on the field; the cannon appears only once the panel is
			// confirmed, and it stands at slot 0's transform.
			Assert.Null(CannonObject());
			Click("ON_CLICK_KNIGHT_CONFIRM");
			Assert.Equal(N5GameMaster.Static.arrayTransformCannon[0].position, CannonObject().transform.position);
		}

		[Fact]
		public void SlotWithoutGoldOpensTheStoreAndCancelBacksOut()
		{
			CannonTab(50);
			Click("ON_CLICK_CANNON_SELECT", "0");
			Click("ON_CLICK_CANNON_BUY_CONFIRM");
			Assert.True(N5GameMaster.Static.storeGoldRoot.activeSelf);
			Click("ON_CLICK_CANNON_BUY_CANCEL");
			Assert.False(N5GameMaster.Static.cannonBuyConfirm.activeSelf);
			Assert.Empty(N5Inven.Static.GetCannonList());
			Assert.Equal(50, N5Inven.Static.haveGold);
		}

		[Fact]
		public void CannonballsAreBoughtAtTheBuyPriceAndUpgradedUpToTheMax()
		{
			CannonTab(100000);
			Click("ON_CLICK_CANNON_SELECT", "0");
			Click("ON_CLICK_CANNON_BUY_CONFIRM");
			Host.Wait(3f);
			long gold = N5Inven.Static.haveGold;
			Click("ON_CLICK_CANNONBALL_BUY");
			// Every gold check is relative to the gold after the slot purchase; for example 99900
			// gold and a ball price of 50 must leave 99850.
			Assert.Equal(gold - N5Config.Static.cannonCannonballBuyPrice, N5Inven.Static.haveGold);
			Click("ON_CLICK_CANNONBALL_UPGRADE");
			Assert.Equal(gold - N5Config.Static.cannonCannonballBuyPrice - N5Config.Static.arrayCannonBallUpgradeCost[0], N5Inven.Static.haveGold);
			Assert.Contains("CannonSlot0/Damage: 3", Screen());
			// Twenty more buys go past the ball limit; the list must stop at
			// cannonCannonballHaveMax and not grow with the extra clicks.
			for (int i = 0; i < 20; i++)
				Click("ON_CLICK_CANNONBALL_BUY");
			N5Inven.Cannon cannon = N5Inven.Static.GetCannonFromSlot(0);
			Assert.Equal(N5Config.Static.cannonCannonballHaveMax, cannon.GetBallList().Count);
			// Two hundred upgrades go past the top level; every ball must end exactly at
			// GetCannonballMaxUpgrade, none beyond it.
			for (int i = 0; i < 200; i++)
				Click("ON_CLICK_CANNONBALL_UPGRADE");
			Assert.All(cannon.GetBallList(), b => Assert.Equal(N5Config.Static.GetCannonballMaxUpgrade(), b.level));
			// The slot's damage is the per-ball damage at the top level times the number of balls;
			// for example 4 balls at 8 each would show "Damage: 40".
			int damage = N5Config.Static.arrayCannonBallDamageFromLevel[N5Config.Static.GetCannonballMaxUpgrade()] * N5Config.Static.cannonCannonballHaveMax;
			Assert.Contains("CannonSlot0/Damage: " + damage, Screen());
		}

		static GameObject CannonObject()
		{
			// Names starting with the cannonball prefix are skipped so that a ball is not taken
			// for the cannon, and inactive objects are skipped so that a hidden cannon counts as
			// absent.
			Transform cannon = Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name.StartsWith(N5UnitPlayer.constPrefabCannon) && !t.name.StartsWith(N5UnitPlayer.constPrefabCannonball) && t.gameObject.activeInHierarchy);
			// Unity's bool test on a Transform turns both a missing and a destroyed object into
			// null.
			return cannon ? cannon.gameObject : null;
		}

		[Fact]
		public void TheCannonStandsAtItsSlotAndItsBallHitsAMonster()
		{
			PlayWith(0, true);
			Click("ON_CLICK_RESTART");
			Click("ON_CLICK_RESTART_OK");
			AwaitAim();
			N5GameMaster gm = N5GameMaster.Static;
			Vector3 slot = gm.arrayTransformCannon[0].position;
			Assert.Equal(slot, CannonObject().transform.position);
			Assert.Contains("CANNON/Damage: 2", Screen());
			int damage = N5Config.Static.arrayCannonBallDamageFromLevel[1];
			// Each active block's HP text is recorded every frame, and a hit is a drop of exactly
			// one ball's damage between two frames, e.g. 10 to 8 when damage is 2.
			var hp = new System.Collections.Generic.Dictionary<N5UnitBlock, int>();
			bool left = false, hit = false;
			Host.Swipe(360, 300, 360, 600, 0.5f);
			for (int f = 0; f < 300 && !hit; f++)
			{
				foreach (N5UnitBlock b in Object.FindObjectsOfType<N5UnitBlock>().Where(b => b.gameObject.activeInHierarchy))
				{
					int now = int.Parse(b.textHP.text), before;
					hit |= hp.TryGetValue(b, out before) && before - now == damage;
					hp[b] = now;
				}
				// A ball more than 4 units past the slot along z has left the cannon and flown
				// forward.
				left |= Object.FindObjectsOfType<N5UnitMyBase>().Any(u => u.isCannonball && u.gameObject.activeInHierarchy && u.transform.position.z > slot.z + 4f);
				Host.Wait(Host.Frame);
			}
			Assert.True(left);
			Assert.True(hit);
		}

		[Fact]
		public void TheCannonIsPlacedAgainAfterARestore()
		{
			PlayWith(0, true);
			Click("ON_CLICK_SETTING");
			Click("ON_CLICK_SETTING_BACKUP");
			Host.Wait(0.5f);
			Click("ON_CLICK_SETTING_BACKUP_CLOSE");
			Host.Wait(5f);
			// After the backup the cannons are cleared and saved, so after the restart only the
			// restore can bring the cannon back.
			N5Inven.Static.GetCannonList().Clear();
			N5Application.Static.Save();
			Restart();
			Click("ON_CLICK_PLAY");
			Host.Wait(6f);
			Assert.Null(CannonObject());
			Click("ON_CLICK_SETTING");
			Click("ON_CLICK_SETTING_RESTORE");
			Click("ON_CLICK_SETTING_BACKUP_WARN_OK");
			Host.Wait(0.5f);
			Assert.Contains("Restore complete.", Screen());
			// The restore places the cannon again at slot 0 within the running scene, with no
			// restart.
			Assert.Equal(N5GameMaster.Static.arrayTransformCannon[0].position, CannonObject().transform.position);
		}
	}
}
