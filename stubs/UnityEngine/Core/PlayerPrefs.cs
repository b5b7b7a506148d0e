// Stand-in for the Unity engine (PlayerPrefs): kept in memory and written to a text file on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

	public static class PlayerPrefs
	{
		static string s_Path;
		static Dictionary<string, KeyValuePair<char, string>> s_Data;

		/// <summary>The file the prefs live in: PLAYERPREFS_FILE if set, else PlayerPrefs.txt in the current directory. Setting it reloads.</summary>
		public static string FilePath
		{
			// The prefs live in a plain text file, one entry per line as type letter, key and
			// value separated by tabs, whereas Unity keeps them in a platform store such as the
			// Windows registry.
			get { if (s_Path == null) { string e = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"); s_Path = Path.GetFullPath(string.IsNullOrEmpty(e) ? "PlayerPrefs.txt" : e); } return s_Path; }
			set { s_Path = Path.GetFullPath(value); s_Data = null; }
		}
		static Dictionary<string, KeyValuePair<char, string>> Data { get { if (s_Data == null) Load(); return s_Data; } }
		internal static void Reload() { s_Data = null; }

		static void Load()
		{
			s_Data = new Dictionary<string, KeyValuePair<char, string>>();
			if (!File.Exists(FilePath)) return;
			foreach (var line in File.ReadAllLines(FilePath, Encoding.UTF8))
			{
				var p = line.Split('\t');
				if (p.Length != 3 || p[0].Length != 1) continue;
				s_Data[Unescape(p[1])] = new KeyValuePair<char, string>(p[0][0], Unescape(p[2]));
			}
		}
		static void Write()
		{
			var sb = new StringBuilder();
			foreach (var kv in s_Data) sb.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
			string dir = Path.GetDirectoryName(FilePath);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			string tmp = FilePath + ".tmp";
			File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
			File.Move(tmp, FilePath, true);
		}
		static string Escape(string s)
		{
			var sb = new StringBuilder();
			foreach (char c in s)
				switch (c) { case '\\': sb.Append("\\\\"); break; case '\t': sb.Append("\\t"); break; case '\n': sb.Append("\\n"); break; case '\r': sb.Append("\\r"); break; default: sb.Append(c); break; }
			return sb.ToString();
		}
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c != '\\' || i + 1 >= s.Length) { sb.Append(c); continue; }
				char n = s[++i];
				sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
			}
			return sb.ToString();
		}
		/// <summary>
		/// Every set writes the whole file at once; Unity keeps changes in memory until Save is
		/// called or the application quits.
		/// </summary>
		static void Set(string key, char type, string value) { Data[key ?? ""] = new KeyValuePair<char, string>(type, value ?? ""); Write(); }
		static string Get(string key, char type) { KeyValuePair<char, string> v; return key != null && Data.TryGetValue(key, out v) && v.Key == type ? v.Value : null; }

		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { var s = Get(key, 'i'); int v; return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { var s = Get(key, 'f'); float v; return s != null && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Set(key, 's', value); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
		public static bool HasKey(string key) { return key != null && Data.ContainsKey(key); }
		public static void DeleteKey(string key) { if (key != null && Data.Remove(key)) Write(); }
		public static void DeleteAll() { Data.Clear(); Write(); }
		public static void Save() { Write(); }
	}
}
