using System;
using System.Text;

namespace IapResponse
{
	/// <summary>
	/// One product entry of a reply; printed as part of its parent's dump.
	/// </summary>
	[Serializable]
	public class Product
	{
		public string productId;

		public string ToString()
		{
			var sb = new StringBuilder("[Product]\n");
			sb.Append("productId: " + productId + "\n");
			return sb.ToString();
		}
	}
}
