/*
 * Holds array and stream extension helpers plus static text helpers. They cover Base64 encoding
 * and decoding, where a failed decode returns null, and splitting a string into fixed-length lines
 * joined by newlines.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Product.B2B
{
    public static class RSA_Extensions
    {
        /// <summary>
        /// Copies count items starting at start into a new array; a count of 0 returns an empty
        /// array. A range running past the end throws IndexOutOfRangeException from the loop.
        /// </summary>
        public static T[] sub<T>(this T[] arr, int start, int count)
        {
            var ret = new T[count];
            for (int i = 0; i < count; i++)
            {
                ret[i] = arr[start + i];
            }
            return ret;
        }
        /// <summary>
        /// Writes the whole array in one call from offset 0.
        /// </summary>
        public static void writeAll(this System.IO.Stream stream, byte[] byts)
        {
            stream.Write(byts, 0, byts.Length);
        }
    }

    public class RSA_Unit
    {


        public static string Base64EncodeBytes(byte[] byts)
        {
            return Convert.ToBase64String(byts);
        }

        /// <summary>
        /// Any failure, such as malformed Base64, is caught and returned as null, so callers must
        /// check for null rather than catch.
        /// </summary>
        public static byte[] Base64DecodeBytes(string str)
        {
            try
            {
                byte[] ret = Convert.FromBase64String(str);
                return ret;

            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// 文本拆成 line长度
        /// </summary>
        /// <param name="text"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        public static string TextBreak(string text, int line)
        {
            // Appends chunks of line characters, with a newline before every chunk but the first.
            // For example, "abcdefghij" with a line of 4 gives "abcd\nefgh\nij", and empty text
            // gives "".
            var ix = 0;
            var len = text.Length;
            var sb = new System.Text.StringBuilder();
            while (ix < len)
            {
                if (ix > 0)
                {
                    sb.Append('\n');
                }
                // The >= test takes the remainder through Substring(ix), so a last chunk of
                // exactly line characters never asks for more than remains.
                if (ix + line >= len)
                {
                    sb.Append(text.Substring(ix));
                }
                else
                {
                    sb.Append(text.Substring(ix, line));
                }
                ix += line;
            }
            return sb.ToString();
        }
    }
}
