using UnityEngine;

namespace N5Content
{
	/// <summary>
	/// On a knight item's skill area: the items whose skill fills the credit, speed and poison
	/// slots (skill types 1, 2, 3).
	/// </summary>
	public class ManageArtifact : MonoBehaviour
	{
		public N5UIListItemKnight creditKnight;
		public N5UIListItemKnight speedKnight;
		public N5UIListItemKnight poisonKnight;
	}
}
