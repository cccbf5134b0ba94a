/*
 * Forwards AES encryption and decryption, HMAC-SHA256 and SHA-256 hashing to
 * Weldalio.Util.Cryptography, passing arguments and results through unchanged.
 */
namespace Product.B2B
{
    using Weldalio.Core.Interfaces;

    internal class CryptographyAbility : ICryptography
    {
        /// <summary>
        /// A caller that omits iv gets this signature's default sent to the helper, so AESEncrypt
        /// and AESDecrypt agree only when both use the same iv.
        /// </summary>
        public string AESDecrypt(string key, string EncryptStr, string iv = "0000000000000000")
        {
            return Weldalio.Util.Cryptography.AESDecrypt(key, EncryptStr, iv);
        }

        public string AESEncrypt(string key, string value, string iv = "0000000000000000")
        {
            return Weldalio.Util.Cryptography.AESEncrypt(key, value, iv);
        }

        public string HmacSHA256(string message, string secret)
        {
            return Weldalio.Util.Cryptography.HmacSHA256(message, secret);
        }

        public string SHA256Encrypt(string input)
        {
            return Weldalio.Util.Cryptography.SHA256Encrypt(input);
        }
    }
}
