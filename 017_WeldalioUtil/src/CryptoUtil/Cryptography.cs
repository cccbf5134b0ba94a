using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Weldalio.Util.CryptoUtil
{
    /// <summary>
    /// The formula editor's encryption of an encrypted indicator's source before it is handed to the chart or the
    /// pre-parse (016 MyLanguageEditor: the user id as the key).
    /// </summary>
    public static class Cryptography
    {
        /// <summary>
        /// DES (CBC, PKCS7) of the UTF-8 text, as Base64. The key, cut or padded with '0' to 8 characters (as Weldalio.Util.Cryptography pads its AES key), serve
        /// as key and IV. An empty text gives an empty string.
        /// </summary>
        public static string DesEncryptBase64(string key, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            var keyBytes = Encoding.UTF8.GetBytes((key ?? string.Empty) + "00000000");
            Array.Resize(ref keyBytes, 8);
            using (var des = new DESCryptoServiceProvider { Key = keyBytes, IV = keyBytes })
            using (var stream = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(stream, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var data = Encoding.UTF8.GetBytes(text);
                    cryptoStream.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
