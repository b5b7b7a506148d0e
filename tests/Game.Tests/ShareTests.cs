// Sharing from play, the review and invite prompts (the receipt records are in ReceiptTests).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Example;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// These tests start a run or the play screen and check what the share, invite and review
	/// buttons log, write and award.
	/// </summary>
	public class ShareTests : Game
	{
		[Fact]
		public void ShareWritesTheScreenshotAndSendsItsIntent()
		{
			Run();
			Click("ON_CLICK_SHARE");
			Host.Wait(2f);
			// Sharing checks the storage write permission first, and here it is granted.
			Assert.True(Logged("AndroidPermission: CheckPermission android.permission.WRITE_EXTERNAL_STORAGE -> granted"));
			// The screenshot is written under the test folder's persistentData/external path as
			// share_image.png.
			byte[] png = File.ReadAllBytes(Path.Combine(folder, "persistentData", "external", "share_image.png"));
			// The first four bytes must match the start of the PNG file signature.
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
			Assert.True(Logged("File exist : True"));
			Assert.True(Logged("android.content.Intent.putExtra(android.intent.extra.STREAM, android.net.Uri.fromFile)"));
			Assert.True(Logged("currentActivity.startActivity(android.content.Intent.createChooser)"));

			Click("ON_CLICK_SHARE_GAME_START");
			// Sharing the game start sends plain text with the game title as its subject.
			Assert.True(Logged("android.content.Intent.setType(text/plain)"));
			Assert.True(Logged("android.content.Intent.putExtra(android.intent.extra.SUBJECT, Knight Bounce)"));
		}

		[Fact]
		public void ADeniedPermissionSharesNothingAndItsPopupCloses()
		{
			Run();
			// The variable is cleared in finally, so a failing click cannot leave the permission
			// denied for later tests.
			Environment.SetEnvironmentVariable("ANDROID_PERMISSION_DENIED", "1");
			try
			{
				Click("ON_CLICK_SHARE");
				Host.Wait(2f);
			}
			finally { Environment.SetEnvironmentVariable("ANDROID_PERMISSION_DENIED", null); }
			Assert.Contains("UI/SharePermission/Message: Sharing needs the storage permission.", Screen());
			Host.Key("Escape");
			Assert.DoesNotContain("SharePermission", Screen());
			// A denied permission must not even create the external directory.
			Assert.False(Directory.Exists(Path.Combine(folder, "persistentData", "external")));
		}

		[Fact]
		public void TheInvitePromptComesAfterWaveClearsAndItsButtonsWork()
		{
			Run();
			GameSaveData save = N5Application.Static.saveData;
			// The clear count is set one short of gotoShareWaveTime, so the next wave clear
			// reaches it.
			save.clearWaveTimes = N5Config.Static.gotoShareWaveTime - 1;
			for (int i = 0; i < 40 && !N5GameMaster.Static.clearRoot.activeSelf; i++)
			{
				Shoot(4f, 300 + (i * 37) % 130);
				if (N5GameMaster.Static.levelupRoot.activeSelf)
					Click("ON_CLICK_TOUCH_EMPTY_SPACE");
			}
			Host.Wait(1f);
			string screen = Screen();
			Assert.Contains("UI/Invite/Message", screen);
			Assert.DoesNotContain("UI/Review/", screen);  // the review prompt is switched off (gotoReviewWaveTime)
			int gems = N5Inven.Static.haveGem;
			Click("ON_CLICK_INVITE_YES");
			Assert.DoesNotContain("UI/Invite/", Screen());
			// Accepting the invite adds exactly shareRewardGem gems and sends a share intent with
			// the game title.
			Assert.Equal(gems + N5Config.Static.shareRewardGem, N5Inven.Static.haveGem);
			Assert.True(Logged("android.content.Intent.putExtra(android.intent.extra.SUBJECT, Knight Bounce)"));
			// prevSharePopup records the clear count at which the prompt appeared.
			Assert.Equal(save.clearWaveTimes, save.prevSharePopup);
		}

		[Fact]
		public void TheReviewButtonsOpenTheStoreAndGiveTheGemsOnce()
		{
			Play();
			// The review popup is opened directly, without reaching its wave count.
			N5GameMaster.Static.reviewRoot.SetActive(true);
			Click("ON_CLICK_REVIEW_NEXTTIME");
			Assert.DoesNotContain("UI/Review/", Screen());
			// "Next time" closes the popup and gives no gems.
			Assert.Equal(0, N5Inven.Static.haveGem);

			Click("ON_CLICK_REVIEW_GOTO");
			Assert.True(Logged("Application.OpenURL: market://details?id=com.examplestudio.game"));
			// Going to the review opens the store page and pays reviewRewardGem once.
			Assert.Equal(N5Config.Static.reviewRewardGem, N5Inven.Static.haveGem);
			Host.Wait(0.5f);
			Assert.Contains("UI/Start/Gem: " + N5Config.Static.reviewRewardGem, Screen());
			Restart();
			// doneReview stays 1 after the restart, and the gem count still holds a single reward.
			Assert.Equal(1, N5Application.Static.saveData.doneReview);
			Assert.Equal(N5Config.Static.reviewRewardGem, N5Inven.Static.haveGem);
		}
	}
}
