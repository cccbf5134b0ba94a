/*
 * Guesses the text encoding of a stream from at most its first 8192 bytes. A byte-order mark
 * decides first, then a strict UTF-8 check, and GBK is the fallback. IsValidUtf8 walks the sample
 * one encoded character at a time, rejecting malformed, overlong and surrogate sequences while
 * accepting a character cut off by the end of the sample.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Text;

namespace Weldalio.Util;

public class EncodeHelper
{
    /// <summary>
    /// 检测流的字符编码
    /// </summary>
    /// <param name="stream">文件流</param>
    /// <returns>检测到的编码</returns>
    public static Encoding DetectEncoding(Stream stream)
    {
        // Registering the code-page provider makes GBK available through Encoding.GetEncoding on
        // runtimes that do not include it by default.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        if (stream.Length == 0)
            return new UTF8Encoding(false);
        // The stream must be seekable, because its Length is read and it is rewound after sampling
        // so the caller can read from byte zero.
        int bytesToRead = (int)Math.Min(stream.Length, 8192);
        byte[] buffer = new byte[bytesToRead];
        int bytesRead = stream.Read(buffer, 0, bytesToRead);
        stream.Seek(0, SeekOrigin.Begin);
        // A UTF-8 mark returns Encoding.UTF8, which writes a mark on output. Unmarked valid UTF-8
        // returns an encoder without one.
        if (bytesRead >= 3 && buffer[0] == 0xEF && buffer[1] == 0xBB && buffer[2] == 0xBF)
            return Encoding.UTF8;
        if (bytesRead >= 2 && buffer[0] == 0xFE && buffer[1] == 0xFF)
            return Encoding.BigEndianUnicode;
        if (bytesRead >= 2 && buffer[0] == 0xFF && buffer[1] == 0xFE)
            return Encoding.Unicode;
        if (IsValidUtf8(buffer, bytesRead))
            return new UTF8Encoding(false);
        return Encoding.GetEncoding("GBK");
    }

    /// <summary>
    /// 检验是否为有效的 UTF-8 序列
    /// </summary>
    static bool IsValidUtf8(byte[] buffer, int length)
    {
        int i = 0;
        while (i < length)
        {
            byte b = buffer[i];
            if (b <= 0x7F)
            {
                i++;
            }
            else if ((b & 0xE0) == 0xC0)
            {
                // A sequence cut short by the end of the sample is accepted because the 8192-byte
                // limit can split a character. Only the bytes actually present are checked.
                if (i + 1 >= length)
                {
                    return true; ;
                }
                if (!IsUtf8ContinuationByte(buffer[i + 1]))
                    return false;
                int codePoint = ((b & 0x1F) << 6) | (buffer[i + 1] & 0x3F);
                // Rejects overlong forms: 0xC1 0x81 decodes to 0x41, which is below 0x80.
                if (codePoint < 0x0080)
                    return false;
                i += 2;
            }
            else if ((b & 0xF0) == 0xE0)
            {
                if (i + 2 >= length)
                {
                    if (i + 1 < length && !IsUtf8ContinuationByte(buffer[i + 1]))
                        return false;
                    return true;
                }
                if (!IsUtf8ContinuationByte(buffer[i + 1]) ||
                    !IsUtf8ContinuationByte(buffer[i + 2]))
                    return false;
                int codePoint = ((b & 0x0F) << 12) | ((buffer[i + 1] & 0x3F) << 6) | (buffer[i + 2] & 0x3F);
                // Also rejects the surrogate range: 0xED 0xA0 0x80 decodes to 0xD800.
                if (codePoint < 0x0800 || (codePoint >= 0xD800 && codePoint <= 0xDFFF))
                    return false;
                i += 3;
            }
            else if ((b & 0xF8) == 0xF0)
            {
                if (i + 3 >= length)
                {
                    if (i + 1 < length && !IsUtf8ContinuationByte(buffer[i + 1]) ||
                        i + 2 < length && !IsUtf8ContinuationByte(buffer[i + 2]))
                        return false;
                    return true;
                }
                if (!IsUtf8ContinuationByte(buffer[i + 1]) ||
                    !IsUtf8ContinuationByte(buffer[i + 2]) ||
                    !IsUtf8ContinuationByte(buffer[i + 3]))
                    return false;
                int codePoint = ((b & 0x07) << 18) | ((buffer[i + 1] & 0x3F) << 12) |
                               ((buffer[i + 2] & 0x3F) << 6) | (buffer[i + 3] & 0x3F);
                // Four-byte forms must fall between 0x10000 and 0x10FFFF. For example, 0xF4 0x90
                // 0x80 0x80 decodes to 0x110000 and is rejected.
                if (codePoint < 0x10000 || codePoint > 0x10FFFF)
                    return false;
                i += 4;
            }
            else
            {
                // Bytes 0x80 to 0xBF, and 0xF8 or above, are never valid lead bytes.
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 检验是否为有效的 UTF-8 继续字节
    /// </summary>
    static bool IsUtf8ContinuationByte(byte b)
    {
        return (b & 0xC0) == 0x80;
    }
}
