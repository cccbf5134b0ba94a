/*
 * Helpers for Base64 conversion, fixed-width text wrapping, array slicing and whole-buffer stream
 * writes, all stateless static methods and extensions.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Weldalio.Common
{
    public class RSA_Unit
    {
        public static string Base64EncodeBytes(byte[] byts)
        {
            return Convert.ToBase64String(byts);
        }

        /// <summary>
        /// Any exception, including a null argument or malformed Base64, is swallowed and null is
        /// returned, so callers must check for null.
        /// </summary>
        public static byte[] Base64DecodeBytes(string str)
        {
            try
            {
                return Convert.FromBase64String(str);
            }
            catch
            {
                return null;
            }
        }


        public static string TextBreak(string text, int line)
        {
            int idx = 0, length = text.Length;
            StringBuilder sb = new StringBuilder();
            while (idx < length)
            {
                if (idx > 0)
                {
                    sb.Append('\n');
                }

                if (idx + line >= length)
                {
                    sb.Append(text.Substring(idx));
                }
                else
                {
                    sb.Append(text.Substring(idx, line));
                }

                idx += line;
            }
            return sb.ToString();
        }
    }


    public static class RSA_Extensions
    {
        /// <summary>
        /// Copies count elements from start onward into a new array; start + count past the array's
        /// end throws IndexOutOfRangeException.
        /// </summary>
        public static T[] sub<T>(this T[] arr, int start, int count)
        {
            T[] ret = new T[count];

            for (int i = 0; i < count; i++)
            {
                ret[i] = arr[start + i];
            }
            return ret;
        }

        /// <summary>
        /// Writes the whole array from offset 0 in a single Write call.
        /// </summary>
        public static void writeAll(this Stream stream, byte[] byts)
        {
            stream.Write(byts, 0, byts.Length);
        }
    }
}
