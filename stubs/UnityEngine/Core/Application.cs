// Stand-in for the Unity engine (Application, Screen, SystemInfo and their enums): a desktop player with a 720x1280 screen.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7,
		IPhonePlayer = 8, XBOX360 = 10, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
		TizenPlayer = 23, PSP2 = 24, PS4 = 25, XboxOne = 27, SamsungTVPlayer = 28, WiiU = 30, tvOS = 31, Switch = 32
	}
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9, English = 10,
		Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20,
		Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
		SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
		ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
	}

	public static class Application
	{
		/// <summary>
		/// Always LinuxPlayer in this stub, whatever the host runs on, while Unity reports the
		/// platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// <summary>English unless the host sets another language.</summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		/// <summary>Reachable unless the host sets otherwise.</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string version { get { return "6.3"; } }
		public static string bundleIdentifier { get { return "com.example.game"; } }
		public static string identifier { get { return bundleIdentifier; } }
		public static bool isPlaying { get { return true; } }
		public static bool genuine { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string persistentDataPath
		{
			get
			{
				string dir = Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.FilePath));
				string p = Path.Combine(dir, "persistentData");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>
		/// Only logs in this stub, while Unity opens the address in the system browser or app.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.Close();
		}
		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }
		/// <summary>
		/// superSize is ignored, and the PNG is always blank and written at once, while Unity saves
		/// the rendered frame, scaled by superSize, at the end of the frame.
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
			try { File.WriteAllBytes(path, BlankPng(Screen.width, Screen.height)); } catch (Exception e) { Debug.LogError(e.Message); }
		}

		static uint[] s_Crc;
		/// <summary>A valid PNG of a blank (black, opaque) RGB image.</summary>
		internal static byte[] BlankPng(int w, int h)
		{
			w = Math.Max(1, w); h = Math.Max(1, h);
			var ms = new MemoryStream();
			ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new byte[13];
			Be(ihdr, 0, (uint)w); Be(ihdr, 4, (uint)h); ihdr[8] = 8; ihdr[9] = 2;
			Chunk(ms, "IHDR", ihdr);
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true)) { var row = new byte[1 + w * 3]; for (int y = 0; y < h; y++) z.Write(row, 0, row.Length); }
			Chunk(ms, "IDAT", raw.ToArray());
			Chunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}
		static void Be(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			if (s_Crc == null) { s_Crc = new uint[256]; for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; s_Crc[n] = c; } }
			var hdr = new byte[8]; Be(hdr, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) hdr[4 + i] = (byte)type[i];
			s.Write(hdr, 0, 8); s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8; i++) crc = s_Crc[(crc ^ hdr[i]) & 0xFF] ^ (crc >> 8);
			foreach (var b in data) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
			var cb = new byte[4]; Be(cb, 0, crc ^ 0xFFFFFFFFu); s.Write(cb, 0, 4);
		}
	}



	public static class Screen
	{
		static int s_W = 720, s_H = 1280;
		public static int width { get { return s_W; } }
		public static int height { get { return s_H; } }
		public static bool fullScreen { get; set; } = true;
		public static void SetResolution(int w, int h, bool fullscreen) { SetResolution(w, h, fullscreen, 0); }
		public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate) { if (w > 0 && h > 0) { s_W = w; s_H = h; } fullScreen = fullscreen; }
		internal static void ResetAll() { s_W = 720; s_H = 1280; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed 4 here, while Unity reports the device's own processor count.
		/// </summary>
		public static int processorCount { get { return 4; } }
	}

}
