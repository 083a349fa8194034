// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security) and the generated store key
// classes GooglePlayTangle/AppleTangle: it holds no store keys and refuses every receipt.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>With no store keys no signature can be checked, so every receipt is refused.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (string.IsNullOrEmpty(unityIAPReceipt))
                throw new IAPSecurityException("Invalid receipt data");
            throw new IAPSecurityException("No store key to validate the receipt with");
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
