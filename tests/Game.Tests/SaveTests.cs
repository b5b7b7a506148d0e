// The whole save, kept across starts, and the backup text.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SaveTests : Game
	{
		/// <summary>
		/// Earn sets gold, gems, the princess level, a knight and its level, a cannon and a
		/// cannonball, and maxWave. It never calls Save itself.
		/// </summary>
		static void Earn()
		{
			N5Inven inven = N5Inven.Static;
			inven.haveGold = 1234;
			inven.haveGem = 56;
			inven.princessLevel = 2;
			inven.AddUnitDirect(10002);
			inven.SetKnightLevel(10002, 3);
			inven.AddDefaultCannon(0);
			inven.AddCannonball(0);
			N5Application.Static.saveData.maxWave = 9;
		}

		[Fact]
		public void QuittingAndStartingAgainKeepsTheGame()
		{
			Start();
			Earn();
			// Every value from Earn must be back after a restart.
			Restart();
			N5Inven inven = N5Inven.Static;
			Assert.Equal(1234, inven.haveGold);
			Assert.Equal(56, inven.haveGem);
			Assert.Equal(2, inven.princessLevel);
			Assert.True(inven.HaveAlreadyKnight(10002));
			Assert.Equal(3, inven.GetKnightLevel(10002));
			Assert.NotNull(inven.GetCannonFromSlot(0));
			Assert.Equal(9, N5Application.Static.saveData.maxWave);
		}

		[Fact]
		public void BackupTextRestoresTheStateAndRefusesBrokenText()
		{
			Start();
			Earn();
			GameSaveData save = N5Application.Static.saveData;
			// The backup text is taken before the state is changed, so it still holds the earned
			// values.
			string backup = save.DataToString();
			N5Inven.Static.haveGold = 1;
			N5Inven.Static.SetKnightLevel(10002, 0);

			// Both empty text and text cut in half are refused. Refused text must change nothing,
			// so gold stays at 1.
			Assert.False(save.StringToData(""));
			Assert.False(save.StringToData(backup.Substring(0, backup.Length / 2)));
			Assert.Equal(1, N5Inven.Static.haveGold);

			// The full text restores the gold, the knight level and maxWave.
			Assert.True(save.StringToData(backup));
			Assert.Equal(1234, N5Inven.Static.haveGold);
			Assert.Equal(3, N5Inven.Static.GetKnightLevel(10002));
			Assert.Equal(9, save.maxWave);
		}
	}
}
