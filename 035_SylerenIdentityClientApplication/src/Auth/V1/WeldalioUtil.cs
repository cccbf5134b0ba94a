/*
 * Converts a hex string to bytes, two characters per byte.
 */
using System;

namespace Syleren.Identity.Client.Application.Auth.V1;
public static class WeldalioUtil
{
    public static byte[] HexStringToBytes(string hexString)
    {
        String hex = hexString;
        if (hex.Length % 2 != 0)
        {
            // Odd lengths get a leading zero, e.g. "abc" becomes {0x0A, 0xBC}.
            hex = "0" + hex;
        }

        int byteArrLen = hex.Length / 2;
        byte[] ret = new byte[byteArrLen];
        for (int i = 0; i < hex.Length / 2; i++)
        {
            ret[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
        }
        return ret;
    }
}
