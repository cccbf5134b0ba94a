using System;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The helpers that the sign-in classes build their requests and the login pack with.
    /// </summary>
    public static partial class WeldalioHelper
    {
        public static string ToBase64String(this byte[] data) => Convert.ToBase64String(data);

        /// <summary>
        /// The passport signature as the login pack carries it: its text bytes in Base64, as ASCII
        /// bytes. The pack's head counts this length (SignatureLength).
        /// </summary>
        public static byte[] EncodeSignature(byte[] signature) =>
            System.Text.Encoding.ASCII.GetBytes(Convert.ToBase64String(signature ?? new byte[0]));
    }
}
