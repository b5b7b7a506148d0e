// Shared start for the tests: a fresh engine, a PlayerPrefs file of the test's own, and the example's scenes.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public abstract class Game : IDisposable
	{
		/// <summary>A folder of the test's own: the PlayerPrefs file, and beside it the saved games and the shared screenshot.</summary>
		protected readonly string folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
		protected string prefsFile { get { return Path.Combine(folder, "prefs.txt"); } }

		static Game()
		{
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ConfigServer.Port);
		}

		protected Game()
		{
			Directory.CreateDirectory(folder);
			PlayerPrefs.FilePath = prefsFile;
			NewProcess();
		}

		/// <summary>Starts the game as a player does: the lobby, then the frames of the given seconds.</summary>
		protected void Start(float seconds = 2f)
		{
			Host.Boot();
			Host.Wait(seconds);
		}

		/// <summary>As a new start of the program: a fresh engine, and no store left in the IAP manager's static from the old process.</summary>
		static void NewProcess()
		{
			EngineHost.ResetAll();
			typeof(LsIApManager).GetField("storeController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		/// <summary>Quits and starts again on the same PlayerPrefs file.</summary>
		protected void Restart(float seconds = 2f)
		{
			NewProcess();
			Start(seconds);
		}

		/// <summary>A player who played before: starts, lets change set up the saved game, saves it and quits.</summary>
		protected void Saved(Action change)
		{
			Start();
			change();
			N5Application.Static.Save();
			NewProcess();
		}

		/// <summary>From the lobby's Play through the loading canvas to the play scene's start screen.</summary>
		protected void Play()
		{
			Start();
			Click("ON_CLICK_PLAY");
			Host.Wait(6f);
			Assert.Equal(N5GameMaster.GameState.IDLE, N5GameMaster.Static.GetState());
		}

		/// <summary>A run from the configured first wave (before: what to do on the start screen first), waited until the player can aim (the first run plays the shooting tip first).</summary>
		protected void Run(Action before = null)
		{
			Play();
			if (before != null)
				before();
			Click("ON_CLICK_RESTART");
			Click("ON_CLICK_RESTART_OK");
			AwaitAim();
		}

		/// <summary>Frames until the run is on, the shooting tip is over and the player may aim.</summary>
		protected static void AwaitAim()
		{
			N5GameMaster gm = N5GameMaster.Static;
			for (int i = 0; i < 300 && (!gm.buttonPause.gameObject.activeSelf || gm.tipObject.activeSelf || !gm.enemyForce.CanControlAim()); i++)
				Host.Wait(0.1f);
			Host.Wait(1.5f);
			Assert.True(gm.enemyForce.CanControlAim());
		}

		/// <summary>A shot straight ahead from the player, then the frames of the given seconds.</summary>
		protected static void Shoot(float seconds = 4f, float toX = 360f)
		{
			Host.Swipe(360, 300, toX, 600, 0.5f);
			Host.Wait(seconds);
		}

		protected static string Screen() { return Host.Screen(); }

		protected static void Click(string name, string arg = null)
		{
			Assert.Null(Host.Click(name, arg));
		}

		protected static bool Logged(string part)
		{
			return EngineHost.LogLines.Any(l => l.Contains(part));
		}

		public void Dispose()
		{
			EngineHost.ResetAll();
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}
	}
}
