using UnityEngine;

/// <summary>
/// Small string helpers for the manage panel.
/// </summary>
public static class HYUtil
{
	public static string StringBuilder(string inLeft, string inRight)
	{
		return string.Concat(inLeft, inRight);
	}

	/// <summary>
	/// Seconds as "HH:MM:SS"; negative values show as 00:00:00.
	/// </summary>
	public static string ConvertTimeHMS(int inSeconds)
	{
		if (inSeconds < 0)
			inSeconds = 0;
		return string.Format("{0:D2}:{1:D2}:{2:D2}", inSeconds / 3600, (inSeconds / 60) % 60, inSeconds % 60);
	}
}

/// <summary>
/// Extension methods the UI code calls on engine values.
/// </summary>
public static class LsExtension
{
	/// <summary>
	/// Every digit of the value with group separators (a long has at most 19 digits, so up to
	/// 20 characters with the sign); callers turn on overflow so the label is not clipped.
	/// </summary>
	public static string digit20ToString(this long inValue)
	{
		return inValue.ToString("N0");
	}

	/// <summary>
	/// Converts a linear colour to gamma space (sRGB curve); alpha is kept.
	/// </summary>
	public static Color color4Gamma(this Color inColor)
	{
		return new Color(ToGamma(inColor.r), ToGamma(inColor.g), ToGamma(inColor.b), inColor.a);
	}

	static float ToGamma(float c)
	{
		if (c <= 0.0031308f)
			return 12.92f * c;
		return 1.055f * Mathf.Pow(c, 1f / 2.4f) - 0.055f;
	}
}

/// <summary>
/// Debug traces called as printf0/printf1; a trace prints only when its level is at or above
/// printLevel (quiet by default).
/// </summary>
public static class LsPrintf
{
	public static int printLevel = 2;

	public static void printf0(string inText)
	{
		if (printLevel <= 0)
			Debug.Log(inText);
	}

	public static void printf1(string inText)
	{
		if (printLevel <= 1)
			Debug.Log(inText);
	}
}
