using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The helpers that the sign-in classes build their requests and the login pack with: the RSA
    /// encryption of account data under the auth center's public key, the passport signature as
    /// it goes into the pack, a packed head struct as its bytes, and the key=value header text.
    /// </summary>
    public static partial class WeldalioHelper
    {
        /// <summary>
        /// data encrypted under the public key given (PKCS#1 v1.5 padding unless OAEP is asked for).
        /// </summary>
        public static byte[] Encrypt(byte[] data, RSAParameters publicKey, bool doOaepPadding)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(publicKey);
                return rsa.Encrypt(data, doOaepPadding);
            }
        }

        public static string ToBase64String(this byte[] data) => Convert.ToBase64String(data);

        /// <summary>
        /// The passport signature as the login pack carries it: its text bytes in Base64, as ASCII
        /// bytes. The pack's head counts this length (SignatureLength).
        /// </summary>
        public static byte[] EncodeSignature(byte[] signature) =>
            System.Text.Encoding.ASCII.GetBytes(Convert.ToBase64String(signature ?? new byte[0]));

        /// <summary>
        /// The bytes of a struct as it is marshalled (its StructLayout decides packing).
        /// </summary>
        public static byte[] StructToBytes<T>(T value) where T : struct
        {
            var bytes = new byte[Marshal.SizeOf(typeof(T))];
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            return bytes;
        }

        /// <summary>
        /// key=value entries in the dictionary's order, each followed by the separator (the last
        /// one too: callers cut it off).
        /// </summary>
        public static string DictionaryToIniString(IEnumerable<KeyValuePair<string, string>> values, string separator) =>
            string.Concat(values.Select(kv => kv.Key + "=" + kv.Value + separator));
    }
}
