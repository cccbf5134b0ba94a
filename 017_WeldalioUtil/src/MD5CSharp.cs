using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Weldalio.Util
{
    /// <summary>
    /// MD5 digests of bytes, UTF-8 text and files; the text forms are lower-case hex.
    /// </summary>
    public static class MD5CSharp
    {
        public static byte[] MD5Array(byte[] input)
        {
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(input);
            }
        }

        public static string MDString(string message)
        {
            return ToHex(MD5Array(Encoding.UTF8.GetBytes(message ?? string.Empty)));
        }

        public static string GetMD5String(string message)
        {
            return MDString(message);
        }

        public static string MDFile(string fileName)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(fileName))
            {
                return ToHex(md5.ComputeHash(stream));
            }
        }

        public static string GetMD5HashFromFile(string fileName)
        {
            return MDFile(fileName);
        }

        private static string ToHex(byte[] hash)
        {
            var text = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                text.Append(b.ToString("x2"));
            }
            return text.ToString();
        }
    }
}
