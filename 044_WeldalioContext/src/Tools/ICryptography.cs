/*
 * String crypto helpers: AES encryption and decryption with a key and an optional IV string,
 * SHA-256 hashing, and HMAC-SHA256 signing of a message with a secret.
 */
namespace Weldalio.Context.Tools
{
    public interface ICryptography : IWeldalioInterface
    {
        string AESEncrypt(string key, string value, string iv = "0000000000000000");

        string AESDecrypt(string key, string EncryptStr, string iv = "0000000000000000");

        /// <summary>
        /// SHA256加密
        /// </summary>
        string SHA256Encrypt(string input);

        /// <summary>
        /// HmacSha256签名
        /// </summary>
        string HmacSHA256(string message, string secret);
    }
}
