// Knight management panel: open and browse, buy, upgrade, confirm keeps the party, recruit (GC).
using System.Linq;
using UnityEngine;
using Example;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Knight panel tests start from a saved inventory of gold, gems and princess level (PlayWith),
	/// open the panel from the start screen (OpenPanel) and click its buttons by name. Each test
	/// checks its own slice of screen text against N5Inven's state: buying, upgrading, selling,
	/// drawing from GC, special knights, and the paths that leave the panel (confirm, cancel, back
	/// key, the store buttons). The expected numbers follow from the saved gold and gems and the
	/// knights' prices and powers that the assertions show.
	/// </summary>
	public class KnightTests : Game
	{
		/// <summary>Gold, gems and a princess level in the saved inventory, then the play scene's start screen.</summary>
		void PlayWith(long gold, int gem, int level = 3)
		{
			Saved(() =>
			{
				N5Inven.Static.haveGold = gold;
				N5Inven.Static.haveGem = gem;
				N5Inven.Static.princessLevel = level;
			});
			Play();
		}

		void OpenPanel()
		{
			Click("ON_CLICK_KNIGHT_MANAGE");
			Host.Wait(3f);
		}

		[Fact]
		public void OpenShowsThePartyAndStopsTime()
		{
			PlayWith(5000, 100);
			OpenPanel();
			string screen = Screen();
			Assert.Contains("KnightObject/rootKnightView/KnightRow/lblPower: 10", screen);
			Assert.Contains("KnightObject/textKnightPower: 10", screen);
			Assert.Contains("KnightObject/textKnightNumber: 1", screen);
			Assert.Contains("KnightObject/textKnightNumberTotal: 6", screen);
			// While the panel is open the game is paused; the confirm and cancel tests check that
			// timeScale is back to 1 afterwards.
			Assert.Equal(0f, Time.timeScale);
		}

		[Fact]
		public void BuyThenConfirmKeepsTheKnightsAndTheLowerGold()
		{
			PlayWith(5000, 100, 1);
			OpenPanel();
			// Knight 10002 costs 500, so 5000 gold becomes the 4500 checked after the confirm; the
			// bought knight's id follows the starting 10001 in the unit list.
			Assert.Contains("KnightRow/textBuyPrice: 500", Screen());
			Click("ON_CLICK_KNIGHT_BUY", "10002");
			Assert.Contains("KnightObject/textKnightNumber: 2", Screen());
			Click("ON_CLICK_KNIGHT_CONFIRM");
			Host.Wait(1f);
			Assert.Equal(4500, N5Inven.Static.haveGold);
			Assert.Equal(100, N5Inven.Static.haveGem);
			Assert.Equal(new[] { 10001, 10002 }, N5Inven.Static.GetUnitList().Select(u => u.tableID));
			Assert.Equal(1f, Time.timeScale);
			OpenPanel();
			// 30 is the starting 10001's power 10 plus 10002's power 20 (the power the GC test
			// shows for a drawn 10002).
			Assert.Contains("KnightObject/textKnightPower: 30", Screen());
			// Gold is shown in thousands with one decimal: 4500 reads "4.5K", 5000 "5.0K" and 1234
			// "1.2K".
			Assert.Contains("textKnightManageGoldHave: 4.5K", Screen());
			Assert.DoesNotContain("KnightRow/textBuyPrice: 500", Screen());
		}

		[Fact]
		public void BuyWithoutGoldOpensTheGoldStore()
		{
			PlayWith(0, 0);
			OpenPanel();
			Click("ON_CLICK_KNIGHT_BUY", "10001");
			Assert.True(N5GameMaster.Static.storeGoldRoot.activeSelf);
			// Only the starting knight remains, so the failed buy added nothing.
			Assert.Single(N5Inven.Static.GetUnitList());
		}

		[Fact]
		public void UpgradePaysTheTableCostAndRaisesTheLevel()
		{
			PlayWith(5000, 100);
			OpenPanel();
			Click("ON_CLICK_KNIGHT_UPGRADE", "10001");
			Host.Wait(0.5f);
			string before = Screen();
			Assert.Contains("DialogUpgrade/Level: Lv 1", before);
			Assert.Contains("DialogUpgrade/PowerNext: 11", before);
			Assert.Contains("DialogUpgrade/Cost: 100", before);
			Click("ON_CLICK_DIALOG_UPGRADE_CONFIRM");
			Host.Wait(4f);
			// The stored level counts from zero: it goes from 0 to 1 while the dialog goes from
			// "Lv 1" to "Lv 2", and 100 gold is paid.
			Assert.Equal(1, N5Inven.Static.GetKnightLevel(10001));
			Assert.Equal(4900, N5Inven.Static.haveGold);
			Assert.Contains("DialogUpgrade/Level: Lv 2", Screen());
			Click("ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM");
			Click("ON_CLICK_DIALOG_UPGRADE_CLOSE");
			Host.Wait(3f);
			// After the dialog closes, the upgraded knight's power shows as 11 in place of 10, as
			// PowerNext announced.
			Assert.Contains("KnightObject/textKnightPower: 11", Screen());
		}

		[Fact]
		public void UpgradeWithoutGoldRefuses()
		{
			PlayWith(50, 0);
			OpenPanel();
			Click("ON_CLICK_KNIGHT_UPGRADE", "10001");
			Click("ON_CLICK_DIALOG_UPGRADE_CONFIRM");
			Assert.Equal(0, N5Inven.Static.GetKnightLevel(10001));
			Assert.Equal(50, N5Inven.Static.haveGold);
		}

		[Fact]
		public void BackKeyConfirmsAndCancelKeepsTheInventory()
		{
			PlayWith(5000, 100);
			OpenPanel();
			Click("ON_CLICK_KNIGHT_BUY", "10001");
			// The back key acts as a confirm: the panel closes and the bought knight stays, so the
			// cancel after reopening has no purchase of its own to undo.
			Host.Key("Escape");
			Host.Wait(0.5f);
			Assert.False(N5GameMaster.Static.knightObject.activeSelf);
			Assert.Equal(2, N5Inven.Static.GetUnitList().Count);
			OpenPanel();
			Click("ON_CLICK_KNIGHT_CANCEL");
			Assert.Equal(2, N5Inven.Static.GetUnitList().Count);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void GCPaysTheGemsAndAddsTheDrawnKnight()
		{
			PlayWith(5000, 100);
			OpenPanel();
			Click("ON_CLICK_KNIGHT_GC");
			Host.Wait(4f);
			Assert.Equal(100 - N5Config.Static.knightGCCost, N5Inven.Static.haveGem);
			Assert.Contains("rootGC/textGCKnightPower: 20", Screen());
			Click("ON_CLICK_KNIGHT_GC_CONFIRM");
			Host.Wait(3f);
			Assert.Equal(1, N5Inven.Static.GetUnitList().Count(u => u.tableID == 10002));
			Assert.True(N5GameMaster.Static.knightObject.activeSelf);
		}

		[Fact]
		public void SellOverTheLimitPaysATenthAndKeepsTheRest()
		{
			PlayWith(5000, 100, 1);
			OpenPanel();
			// Four buys at 100 go one past the party limit; the extra knight shows as "(+1)"
			// beside the count.
			for (int i = 0; i < 4; i++)
				Click("ON_CLICK_KNIGHT_BUY", "10001");
			Assert.Contains("KnightRow/textHave: 4(+1)", Screen());
			Click("ON_CLICK_KNIGHT_DELETE");
			Assert.Contains("KnightRow/textHave: 4", Screen());
			Click("ON_CLICK_KNIGHT_DELETE", "10001");
			Assert.Contains("KnightObject/textKnightNumber: 3", Screen());
			Click("ON_CLICK_KNIGHT_CONFIRM");
			// The gold is 5000, minus 400 for four knights at 100, plus a tenth of 100 (10) for
			// each of the two knights sold: 4620.
			Assert.Equal(5000 - 400 + 10 + 10, N5Inven.Static.haveGold);
			Assert.Equal(3, N5Inven.Static.GetUnitList().Count);
			Assert.Empty(N5Inven.Static.GetUnitListReserve());
		}

		[Fact]
		public void SpecialKnightPanelDetailAndJoinWar()
		{
			PlayWith(5000, 100, 1);
			OpenPanel();
			Click("ON_CLICK_KNIGHT_BUY", "20001");
			Assert.Contains("rootGC/animGetSpecial/textGetSpecialName: Holy Paladin", Screen());
			Click("ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM");
			Host.Wait(3f);
			Assert.False(N5GameMaster.Static.rootGC.activeSelf);
			Click("ON_CLICK_KNIGHT_SPECIAL_DETAIL", "20001");
			Assert.Contains("knightSpecialDetail/textKnightSpecialDetailPower: 50", Screen());
			// 60 is the starting 10001's power 10 plus the special 20001's power 50; leaving the
			// war drops it back to 10 and lists 20001 as excluded.
			Assert.Contains("KnightObject/textKnightPower: 60", Screen());
			Click("JOIN_WAR", "false");
			Assert.Contains("KnightObject/textKnightPower: 10", Screen());
			Assert.Contains(20001, N5Inven.Static.GetUnitIdListExclude());
			Click("ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE");
			Assert.False(N5GameMaster.Static.knightSpecialDetail.activeSelf);
		}

		[Fact]
		public void ADeployedKnightSellsBesideANewSpecialOne()
		{
			PlayWith(5000, 100, 1);
			OpenPanel();
			Click("ON_CLICK_KNIGHT_BUY", "20001");
			long gold = N5Inven.Static.haveGold;
			Click("ON_CLICK_KNIGHT_DELETE", "10001");
			// Selling the deployed 10001 pays a tenth of its price, 10 gold, and leaves the
			// special knight alone in the unit list.
			Assert.Equal(gold + 10, N5Inven.Static.haveGold);
			Assert.Equal(new[] { 20001 }, N5Inven.Static.GetUnitList().Select(u => u.tableID));
		}

		[Fact]
		public void GoldAndGemButtonsConfirmAndOpenTheStores()
		{
			PlayWith(5000, 100);
			OpenPanel();
			Click("ON_CLICK_KNIGHT_MANAGE_GOLD");
			// Each store button confirms and closes the panel first, and the single unit left
			// shows that nothing else changed.
			Assert.False(N5GameMaster.Static.knightObject.activeSelf);
			Assert.Contains("UI/StoreGold/textStoreGoldHaveGold: 5.0K", Screen());
			Click("ON_CLICK_STORE_GOLD_CLOSE");
			OpenPanel();
			Click("ON_CLICK_KNIGHT_MANAGE_GEM");
			Assert.False(N5GameMaster.Static.knightObject.activeSelf);
			Assert.Contains("UI/StoreGem/textStoreGemHaveGem: 100", Screen());
			Assert.Single(N5Inven.Static.GetUnitList());
		}

		[Fact]
		public void TheGuideShowsOnTheFirstOpenOnly()
		{
			PlayWith(5000, 100);
			// Before the panel is first opened, the manage button is not disabled; the guide text
			// shows on that first open only, not after a confirm and a reopen.
			Assert.DoesNotContain("UI/Start/KnightManage (disabled)", Screen());
			OpenPanel();
			Assert.Contains("rootGuideKnightManage/Text", Screen());
			Click("ON_CLICK_KNIGHT_CONFIRM");
			OpenPanel();
			Assert.DoesNotContain("rootGuideKnightManage/Text", Screen());
		}
	}
}
