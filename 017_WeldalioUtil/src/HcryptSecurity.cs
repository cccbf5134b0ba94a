/*
 * Builds a byte layout from an RSA modulus: a header holding MAX_RSA_MODULUS_LEN twice as
 * big-endian byte pairs, then the modulus with its first two bytes skipped. LOBYTE and HIBYTE
 * split the header value, and memcpy copies encoded string bytes into a buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Weldalio.Util
{
    public class HcryptSecurity
    {
        public const int HALG_RSA = 12288;

        public const int PKC_SET_PUBLICKEY_DATA = 12;

        public const int MIN_RSA_MODULUS_BITS = 508;

        public const int MAX_RSA_MODULUS_BITS = 2048;

        public const int MAX_RSA_MODULUS_LEN = 256;


        private static void TransRSA_PUBLIC_KEYToHCRYPTBLOB(byte[] modulus, ref byte[] hcryptBlobBytes, ref int bytesLen)
        {
            int iContext = hcryptBlobBytes.Length;

            int index = 0;

            hcryptBlobBytes[index++] = (byte)HIBYTE(MAX_RSA_MODULUS_LEN);
            hcryptBlobBytes[index++] = (byte)LOBYTE(MAX_RSA_MODULUS_LEN);

            hcryptBlobBytes[index++] = (byte)HIBYTE(MAX_RSA_MODULUS_LEN);
            hcryptBlobBytes[index++] = (byte)LOBYTE(MAX_RSA_MODULUS_LEN);

            // Sub512ByteArray pads to 512 bytes, so hcryptBlobBytes needs at least 516 bytes and
            // the modulus at most 514.
            modulus.Sub512ByteArray(2, modulus.Length - 2).CopyTo(hcryptBlobBytes, index);

            // Counts only the real bytes: a 258-byte modulus gives 256 copied bytes plus the 4
            // header bytes, so bytesLen is 260.
            bytesLen = modulus.Length + index - 2;

        }

        static byte LOBYTE(short a)
        {
            return (byte)((a) & 0xff);
        }
        /// <summary>
        /// For 256, HIBYTE gives 1 and LOBYTE gives 0, so the header reads 1, 0, 1, 0.
        /// </summary>
        static byte HIBYTE(short a)
        {
            return (byte)(((a) >> 8) & 0xff);
        }

        public struct RSA_PUBLIC_KEY
        {
            ushort command;
            /// <summary>
            /// Each string marshals into a fixed inline slot of MAX_RSA_MODULUS_LEN characters
            /// after the 2-byte command.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_RSA_MODULUS_LEN)]
            public string modulus;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_RSA_MODULUS_LEN)]
            public string exponent;

            public RSA_PUBLIC_KEY(bool isXiangTemp)
            {
                command = PKC_SET_PUBLICKEY_DATA;

                modulus = "23424";

                exponent = "dsfa";
            }
        }

        /// <summary>
        /// Throws if the encoded source has fewer than length bytes or the destination lacks room
        /// from startIdx.
        /// </summary>
        public static void memcpy(ref byte[] destination, string source, int startIdx, short length)
        {
            byte[] sourceBytes = Encoding.Default.GetBytes(source);

            for (int i = 0; i < length; i++)
            {
                destination[startIdx + i] = sourceBytes[i];
            }
        }
    }
}
