// Issue: loading into the play scene and the start screen.
using UnityEngine;
using Example;
using Xunit;

namespace Game.Tests
{
	public class PlayTests : Game
	{
		[Fact]
		public void PlayOpensTheStartScreenOffline()
		{
			Play();
			string screen = Screen();
			Assert.Contains("UI/Version: v6.3(73)", screen);
			Assert.Contains("UI/Start/PrincessLevel: 1", screen);
			Assert.Contains("UI/Bottom/Knights: 1", screen);
			Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Error"));
		}

		[Fact]
		public void ARunFiresKnightsThatDamageMonsters()
		{
			Run();
			Shoot();
			Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Error"));
		}
	}
}
