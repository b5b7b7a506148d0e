using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Marks a popup root; while any marked popup is enabled, play input is ignored.
/// </summary>
public class N5UIPopup : MonoBehaviour
{
	static HashSet<N5UIPopup> setOpened = new HashSet<N5UIPopup>();

	public static bool IsThereAny()
	{
		setOpened.RemoveWhere(each => each == null);
		return setOpened.Count > 0;
	}

	void OnEnable()
	{
		setOpened.Add(this);
	}

	void OnDisable()
	{
		setOpened.Remove(this);
	}

	void OnDestroy()
	{
		setOpened.Remove(this);
	}
}
