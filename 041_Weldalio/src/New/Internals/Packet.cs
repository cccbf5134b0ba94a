using System;
using System.Text;
using Weldalio.Core.Protocols;

namespace Weldalio.New.Internals
{
    /// <summary>
    /// Byte helpers of the session's sign-in pack: text in the protocol's GBK code page, lengths as two
    /// little-endian bytes, and a body put behind a pack head.
    /// </summary>
    internal static class Packet
    {
        internal static byte[] StringToBytes(string text)
        {
            return WeldalioHelper.GbkEncoding.GetBytes(text ?? string.Empty);
        }

        internal static byte[] ShortToBytes(short value)
        {
            return new byte[] { (byte)(value & 0xff), (byte)((value >> 8) & 0xff) };
        }

        internal static string Base64Encode(string text)
        {
            return Convert.ToBase64String(StringToBytes(text));
        }

        /// <summary>Puts the head of a plain pack in front of the body that data holds.</summary>
        internal static void AddPacketHeader(ref byte[] data)
        {
            var pack = new BasicPack();
            pack.FillBody(data);
            data = pack.FullBytes;
        }
    }
}
