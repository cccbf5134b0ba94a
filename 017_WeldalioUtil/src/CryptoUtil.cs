using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Weldalio.Util
{
    /// <summary>
    /// The formula editor's encryption of an encrypted indicator's source before it is handed to the chart or the
    /// pre-parse (016 MyLanguageEditor calls CryptoUtil.Cryptography, the user id as the key).
    /// </summary>
    public static class CryptoUtil
    {
        public static class Cryptography
        {
            /// <summary>
            /// DES (CBC, PKCS7) of the UTF-8 text, as Base64. The key, padded with '0' (as Weldalio.Util.Cryptography
            /// pads its AES key) and cut to 8 bytes, serves as key and IV. An empty text gives an empty string.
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
}
