// Stand-in for EncryptedPlayerPrefs: the same static API, storing each value in PlayerPrefs under its own key, unencrypted.
using UnityEngine;

public static class EncryptedPlayerPrefs
{
	/// <summary>The keys the real plug-in encrypts with; kept, unused here.</summary>
	public static string[] keys;

	public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
	public static int GetInt(string key) { return PlayerPrefs.GetInt(key, 0); }
	public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
	public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
	public static float GetFloat(string key) { return PlayerPrefs.GetFloat(key, 0f); }
	public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }
	public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
	public static string GetString(string key) { return PlayerPrefs.GetString(key, ""); }
	public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }
	public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
	public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
}
