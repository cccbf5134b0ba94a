/*
 * Provides static byte helpers for unpacking data. DecompressZipBytes writes a byte range through
 * a Zlib.ZOutputStream into a MemoryStream and returns what the stream holds. The other helpers
 * hash three bytes, read a four-byte unsigned integer, and step through control bits one at a
 * time, refilling the control byte from a moving pointer.
 */
using System.IO;

namespace Weldalio.Core.Protocols
{
  class PackUnzipper
  {
    //字节
    static internal byte[] DecompressZipBytes(byte[] sourceByte, int index, int count)
    {
      using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
      {
        using (Zlib.ZOutputStream zOut = new Zlib.ZOutputStream(stream))
        {
          zOut.Write(sourceByte, index, count);
          // The MemoryStream is read back while zOut is still open, so the result holds only what
          // zOut has written to it so far.
          stream.Flush();
          stream.Position = 0;
          byte[] byteTemp = new byte[stream.Length];
          stream.Read(byteTemp, 0, byteTemp.Length);

          return byteTemp;
        }
      }
    }

    static internal int hash(ref byte x, ref byte y, ref byte z)
    {
      // Example: x = y = z = 1 gives 1 ^ 128 ^ 2048 = 2177; the & 0xFFFF keeps the value within 16
      // bits.
      return (((x) ^ ((y) << 7)) ^ ((z) << 11)) & 0xFFFF;
    }

    /* get 4 bytes */
    static internal unsafe uint getul(byte* p)
    {
      // The first byte becomes the most significant, so the bytes 0x12 0x34 0x56 0x78 give
      // 0x12345678. Only the local copy of p advances.
      uint x = *p++; x <<= 8;
      x |= *p++ & 0xffu; x <<= 8;
      x |= *p++ & 0xffu; x <<= 8;
      x |= *p++ & 0xffu;
      return x;
    }

    /// <summary>
    /// 得到当前指针当前的控制位
    /// </summary>
    static internal unsafe void dec_get_control(ref int getbit, ref int control, ref int controlb, ref byte* cp)
    {
      // getbit is bit 7 of control before the shift, so it is either 0x80 or 0. After eight calls
      // controlb reaches 0, the byte at cp becomes the new control, and cp advances.
      getbit = control & 0x80;
      control <<= 1; if (--controlb == 0) { control = *cp++; controlb = 8; }
    }
    /// <summary>
    /// 得到当前指针当前的控制位
    /// </summary>
    static internal unsafe void dec_get_control2(ref int getbit, ref byte control, ref byte controlb, ref byte* cp)
    {
      // This is the same stepping on byte fields, where the shift drops the old top bit instead of
      // carrying it into higher bits.
      getbit = control & 0x80;
      control <<= (byte)1; if (--controlb == 0) { control = *cp++; controlb = 8; }
    }
  }
}
