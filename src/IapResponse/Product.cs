namespace IapResponse
{
	/// <summary>
	/// One product entry of a reply: the same entry as the receipt check's.
	/// </summary>
	[System.Serializable]
	public class Product : IapVerifyReceipt.Product
	{
	}
}
