/*
 * Exposes AES encryption and decryption, HMAC-SHA256 and SHA-256 hashing. Every call, including
 * the default iv, is forwarded unchanged to Weldalio.Util.Cryptography, so results and errors come
 * from that helper.
 */
using Weldalio.Core.Interfaces;

namespace Product.Voyager
{
    internal class CryptographyAbility : ICryptography
    {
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
