// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): no keys are here, so every receipt is refused.
using System;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public interface IPurchaseReceipt
	{
		string transactionID { get; }
		string productID { get; }
		DateTime purchaseDate { get; }
	}

	/// <summary>The tangles are obfuscated key data generated for a store account; none was generated here, so they are empty.</summary>
	public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }
	public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }

	public class CrossPlatformValidator
	{
		readonly byte[] googleKey;
		readonly string appId;
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { googleKey = googlePublicKey; appId = appBundleId; }

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			string why = string.IsNullOrEmpty(unityIAPReceipt) ? "empty receipt" : "no store key to verify the signature (" + (googleKey == null ? 0 : googleKey.Length) + " key bytes)";
			Debug.Log("[IAP] receipt refused for " + appId + ": " + why);
			throw new IAPSecurityException(why);
		}
	}
}
