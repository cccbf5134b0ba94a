using System.Security.Cryptography;
using Weldalio.Context.Tools;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class CryptographyTool : Util.Singleton<CryptographyTool>, ICryptography
    {
        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public string AESEncrypt(string key, string value, string iv = "0000000000000000")
        {
            // Key, text and IV go straight to Weldalio.Util.Cryptography. Text is only recovered by
            // AESDecrypt with the same key and the same IV.
            return Weldalio.Util.Cryptography.AESEncrypt(key, value, iv);
        }
        /// <summary>
        /// AES解密
        /// </summary>
        /// <param name="key"></param>
        /// <param name="EncryptStr"></param>
        /// <returns></returns>
        public string AESDecrypt(string key, string EncryptStr, string iv = "0000000000000000")
        {
            // Must be given the key and IV that were used by AESEncrypt; the IV default here
            // matches the AESEncrypt default.
            return Weldalio.Util.Cryptography.AESDecrypt(key, EncryptStr, iv);
        }

        /// <summary>
        /// 对字符串进行SHA256加密
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public string SHA256Encrypt(string input)
        {
            // Forwards to the shared helper; equal input always gives equal output, so the result
            // can be compared as a fingerprint.
            return Weldalio.Util.Cryptography.SHA256Encrypt(input);
        }

        /// <summary>
        /// 对字符串进行SHA256加密
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="secret">The secret.</param>
        /// <returns></returns>
        public string HmacSHA256(string message, string secret)
        {
            // The message is the data and the secret is the key; swapping the two arguments gives
            // a different code.
            return Weldalio.Util.Cryptography.HmacSHA256(message,secret);
        }
    }
}
