using UnityEngine;

/// <summary>
/// Base of the manage-panel list items: who owns the item and which knight or cannon it shows.
/// </summary>
public class ListItemBase : MonoBehaviour
{
	/// <summary>
	/// The object that built the list (the game master); item buttons report to it.
	/// </summary>
	public Transform parent;
	public int knightID;
	/// <summary>
	/// Cannon slot for cannonball items.
	/// </summary>
	public int itemId;
	public GameObject shadowContent;
}
