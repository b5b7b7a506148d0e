using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Splits values for the sprite-digit labels, which hold at most nine digits.
/// </summary>
public static class LScmDigitConverter
{
	public const long constDigitLimit = 1000000000;

	/// <summary>
	/// Returns the low nine digits and puts the rest in outHigh (0 when the value fits).
	/// </summary>
	public static int ConvertLongToInt(long inValue, ref long outHigh)
	{
		outHigh = inValue / constDigitLimit;
		return (int)(inValue % constDigitLimit);
	}

	public static string GetDigitString(long inValue)
	{
		return inValue.ToString("N0");
	}

	/// <summary>
	/// The value without its lowest inIndex groups of three digits (index 0 is the whole value),
	/// never below 0.
	/// </summary>
	public static int GetDigitValue36Int(int inValue, int inIndex)
	{
		for (int i = 0; i < inIndex; ++i)
			inValue /= 1000;
		return Mathf.Max(0, inValue);
	}
}

/// <summary>
/// A number drawn with digit sprites. atlasValue is written to the Text on the same object;
/// int.MaxValue means no number.
/// </summary>
public class LScmDigitLabel : MonoBehaviour
{
	int value;

	public int atlasValue
	{
		get { return value; }
		set
		{
			this.value = value;
			Text text = GetComponent<Text>();
			if (text)
				text.text = (value == int.MaxValue) ? "" : value.ToString("N0");
		}
	}
}
