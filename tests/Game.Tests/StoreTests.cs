// The gem store (in-app purchase), the gold store, and ad rewards.
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Example;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Drives the gem store, the gold store and the ad rewards through UI clicks, then checks
	/// rendered screen text, inventory fields, saved PlayerPrefs and log lines. Each test starts
	/// from Play, or from Save followed by Play or Run, so that stored gems and gold are loaded
	/// when the game starts. The paid-purchase test reaches the store controller through reflection
	/// to replay the same purchase and confirm it is not credited twice. The Time.timeScale checks
	/// show that the gem store stops the game while it is open.
	/// </summary>
	public class StoreTests : Game
	{
		static N5GameMaster Gm { get { return N5GameMaster.Static; } }

		/// <summary>
		/// Reflection handle on LsIApManager's private static storeController. The paid-purchase
		/// test clears it first and later reads it to get the product list.
		/// </summary>
		static readonly FieldInfo StoreController = typeof(LsIApManager).GetField("storeController", BindingFlags.NonPublic | BindingFlags.Static);

		/// <summary>Quits with the given gems and gold in the saved inventory (and the meteor guide seen), then resets the engine, so the next start reads them.</summary>
		void Save(int gem, long gold)
		{
			// Start runs before the assignments so the inventory and save data exist; ResetAll
			// then drops the running engine, and the caller's next Play or Run loads the saved
			// values.
			Start();
			N5Inven.Static.haveGem = gem;
			N5Inven.Static.haveGold = gold;
			N5Application.Static.saveData.guideUseMethoDisplay = 1;
			N5Application.Static.Save();
			EngineHost.ResetAll();
		}

		[Fact]
		public void TheGemStoreShowsOffersAndAnUnpaidPurchaseAddsNothing()
		{
			Play();
			Click("ON_CLICK_STORE_GEM");
			string store = Screen();
			Assert.Contains("UI/StoreGem/textStoreGemNumber0: 10\n", store);
			Assert.Contains("UI/StoreGem/textStoreGemNumber3: 300\n", store);
			Assert.Contains("UI/StoreGem/textStoreGemPrice0: $0.99\n", store);
			Assert.Contains("UI/StoreGem/textStoreGemPrice3: $19.99\n", store);
			// Opening the gem store stops time; closing it at the end restores 1.
			Assert.Equal(0f, Time.timeScale);
			Click("ON_CLICK_STORE_GEM_BUY0");
			Assert.Contains("UI/StoreGem/objectStoreGemFrontLayer\n", Screen());
			// No paid purchase was queued, so offer 0 (gem_01) fails; the front layer shown during
			// buying is gone once the failure arrives.
			Host.Wait(3f);
			Assert.True(Logged("OnPurchaseFailed: FAIL. Product: 'gem_01'"));
			Assert.DoesNotContain("objectStoreGemFrontLayer", Screen());
			Assert.Contains("UI/StoreGem/textStoreGemHaveGem: 0\n", Screen());
			Assert.Equal(0, N5Inven.Static.haveGem);
			Click("ON_CLICK_STORE_GEM_CLOSE");
			Assert.DoesNotContain("UI/StoreGem", Screen());
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void APriceAskedBeforeTheStoreIsReadyIsTheFallback()
		{
			Start(0f);
			// The store is not initialized yet, so the price lookup returns the fallback text
			// instead of a store price.
			Assert.Equal("??$", LsIApManager.Static.GetPriceFromGemStore(0));
		}

		[Fact]
		public void APaidPurchaseAddsAndSavesTheGemsOncePerTransaction()
		{
			// a fresh process: no store controller left in the static field from an earlier test's engine
			StoreController.SetValue(null, null);
			Play();
			Click("ON_CLICK_STORE_GEM");
			// Marks only the next purchase as paid: offer 1 is gem_02, worth 50 gems at 4.99 USD
			// as the asserts show.
			UnityPurchasing.SetNextPurchasePaidForTest();
			Click("ON_CLICK_STORE_GEM_BUY1");
			Host.Wait(1f);
			Assert.Equal(50, N5Inven.Static.haveGem);
			Assert.Equal(50, PlayerPrefs.GetInt("SAVE_GEM"));
			Assert.True(Logged("FB: LogPurchase 4.99 USD"));
			Assert.True(Logged("Analytics: iap_verified"));
			// the store hands the same transaction over again
			IStoreController controller = (IStoreController)StoreController.GetValue(null);
			// PurchaseEventArgs has a non-public constructor taking the product, so reflection
			// builds the event the store would send for gem_02.
			object again = Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { controller.products.WithID("gem_02") }, null);
			// Complete acknowledges the repeated transaction, while the gem count staying at 50
			// shows it was not credited again.
			Assert.Equal(PurchaseProcessingResult.Complete, LsIApManager.Static.ProcessPurchase((PurchaseEventArgs)again));
			Host.Wait(2f);
			Assert.Equal(50, N5Inven.Static.haveGem);
			Assert.Contains("UI/StoreGem/textStoreGemHaveGem: 50\n", Screen());
			Assert.DoesNotContain("objectStoreGemFrontLayer", Screen());
		}

		[Fact]
		public void FreeGemsByAdThenTheButtonWaitsAcrossRestarts()
		{
			Play();
			Click("ON_CLICK_STORE_GEM");
			Assert.Contains("UI/StoreGem/textStoreGemAdRemainTime: FREE\n", Screen());
			Click("ON_CLICK_STORE_GEM_FREE");
			Host.Wait(1f);
			string store = Screen();
			Assert.Contains("UI/StoreGem/textStoreGemHaveGem: 2\n", store);
			// After the claim the button is disabled and shows a countdown of 01:xx or 02:xx.
			Assert.Matches(@"textStoreGemAdRemainTime: 0[12]:\d\d\n", store);
			Assert.Contains("UI/StoreGem/buttonStoreGemWatchAd (disabled)", store);
			// The gold store shows the same countdown pattern after a restart, so the cooldown and
			// the 2 gems were persisted.
			Restart();
			Click("ON_CLICK_PLAY");
			Host.Wait(6f);
			Click("ON_CLICK_STORE_GOLD");
			Host.Wait(0.1f);
			Assert.Matches(@"textStoreGoldAdRemainTime: 0[12]:\d\d\n", Screen());
			Assert.Equal(2, N5Inven.Static.haveGem);
		}

		[Fact]
		public void TheGoldStoreTradesGemsForGoldOrSendsToTheGemStore()
		{
			// Trace: 25 gems minus 20 for offer 1 leaves 5 and 10000 gold; offer 0 then costs the
			// last 5 gems for 1000 more, giving 11000.
			Save(25, 0);
			Play();
			Click("ON_CLICK_STORE_GOLD");
			Assert.Contains("UI/StoreGold/textStoreGoldChangeGold1: 10.0K\n", Screen());
			Assert.Contains("UI/StoreGold/textStoreGoldUseGem1: 20\n", Screen());
			Click("ON_CLICK_STORE_GOLD_BUY1");
			Host.Wait(1f);
			Assert.Contains("UI/StoreGold/textStoreGoldHaveGem: 5\n", Screen());
			Assert.Contains("UI/StoreGold/textStoreGoldHaveGold: 10.0K\n", Screen());
			// Gold is saved as a string, not an int.
			Assert.Equal("10000", PlayerPrefs.GetString("SAVE_GOLD"));
			Click("ON_CLICK_STORE_GOLD_BUY0");
			Host.Wait(0.5f);
			Assert.Contains("UI/StoreGold/textStoreGoldHaveGem: 0\n", Screen());
			// With 0 gems, buying closes the gold store and opens the gem store instead.
			Click("ON_CLICK_STORE_GOLD_BUY0");
			Assert.False(Gm.storeGoldRoot.activeSelf);
			Assert.Contains("UI/StoreGem/textStoreGemHaveGem: 0\n", Screen());
			Assert.Equal(11000, N5Inven.Static.haveGold);
			Click("ON_CLICK_STORE_GEM_CLOSE");
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void TheAdRewardCastsTheMeteorForFreeAndCountsTheTip()
		{
			Save(10, 0);
			Run();
			// Polls for up to 120 × 0.25 = 30 seconds until the meteor tip appears.
			for (int i = 0; i < 120 && !Gm.tipSkill1.activeSelf; i++)
				Host.Wait(0.25f);
			Assert.Contains("UI/tipSkill1/Text: Watch an ad for a free meteor!", Screen());
			Click("ON_CLICK_AD");
			Host.Wait(2f);
			// No HP huds remain, so the meteor cleared the field, and the unchanged 10 gems show
			// that it cost nothing.
			Assert.DoesNotContain("/Hud/HP: ", Screen());
			Assert.DoesNotContain("tipSkill1", Screen());
			Assert.Equal(10, N5Inven.Static.haveGem);
			Assert.Equal(1, PlayerPrefs.GetInt("SAVE_tipSkillDisplay1"));
			Assert.True(Logged("UnityAds: Finished"));
		}
	}
}
