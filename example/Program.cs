// The host program: does what Unity would do for the game (scenes, frames, input, screen).
// Reads one command per line from standard input: wait S, click NAME [ARG], swipe X1 Y1 X2 Y2 S [hold], release, key NAME, screen.
using System;

namespace Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Host.Boot();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string output = Host.Run(line);
				if (!string.IsNullOrEmpty(output))
					Console.Write(output);
				if (UnityEngine.EngineHost.QuitRequested)
					break;
			}
			// the end of input closes the player's window, as Application.Quit does, so what the game holds is saved
			if (!UnityEngine.EngineHost.QuitRequested)
				UnityEngine.EngineHost.Close();
		}
	}
}
