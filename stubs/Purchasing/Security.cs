// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): no receipt from the local store is genuine, so every validation fails.
using System;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public static class GooglePlayTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}

	public static class AppleTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}

	public interface IPurchaseReceipt
	{
		string transactionID { get; }
		string productID { get; }
		DateTime purchaseDate { get; }
	}

	public enum GooglePurchaseState { Purchased, Cancelled, Refunded }

	public class GooglePlayReceipt : IPurchaseReceipt
	{
		public string transactionID { get; private set; }
		public string productID { get; private set; }
		public DateTime purchaseDate { get; private set; }
		public GooglePurchaseState purchaseState { get; private set; }
		public string purchaseToken { get; private set; }
	}

	public class AppleInAppPurchaseReceipt : IPurchaseReceipt
	{
		public string transactionID { get; private set; }
		public string productID { get; private set; }
		public DateTime purchaseDate { get; private set; }
		public string originalTransactionIdentifier { get; private set; }
		public DateTime subscriptionExpirationDate { get; private set; }
		public DateTime cancellationDate { get; private set; }
		public int quantity { get; private set; }
	}

	public class CrossPlatformValidator
	{
		/// <summary>
		/// All three arguments are ignored here; Unity's validator uses them to check the store
		/// signatures.
		/// </summary>
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		/// <summary>Always throws: the stand-in holds no store keys, so no receipt can be proven genuine.</summary>
		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			Debug.Log("UnityIAP: Validate receipt -> invalid");
			throw new IAPSecurityException("Receipt cannot be validated without store keys");
		}
	}
}
