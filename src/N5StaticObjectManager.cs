using UnityEngine;

/// <summary>
/// Scene references shared by the manage panel.
/// </summary>
public class N5StaticObjectManager : MonoBehaviour
{
	public static N5StaticObjectManager Static = null;

	/// <summary>
	/// The grid that lays out the knight list items.
	/// </summary>
	public UIGrid tableKnightListItem;

	void Awake()
	{
		Static = this;
	}

	void OnDestroy()
	{
		if (Static == this)
			Static = null;
	}
}
