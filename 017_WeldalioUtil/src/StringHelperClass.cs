/*
 * Moves UTF-8 text across native boundaries and parses small string values. The GCHandle methods
 * encode a string and pin the byte array; the caller owns the returned handle and must call Free
 * on it. The two pointer readers copy a byte count from native memory and decode it as UTF-8.
 * ToEnum turns names into enum values, and GetTypeStr cuts the letter prefix from futures codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Text;

namespace Weldalio.Util;

public static class StringHelperClass
{
    public static GCHandle GetUtf8IntPtr(string str)
    {
        // No terminating zero byte is added, so native code must be given the length; the WithLen
        // variants return it.
        var bbuf = Encoding.UTF8.GetBytes(str);
        return GCHandle.Alloc(bbuf, GCHandleType.Pinned);
    }

    public static GCHandle GetStrGCHandleWithLenInt(string str, out int dataLen)
    {
        var bbuf = Encoding.UTF8.GetBytes(str);
        // The length is in bytes, not characters: "ab中" is 3 characters but 5 bytes.
        dataLen = bbuf.Length;
        return GCHandle.Alloc(bbuf, GCHandleType.Pinned);
    }

    public static GCHandle GetStrGCHandleWithLenUInt(string str, out uint dataLen)
    {
        var bbuf = Encoding.UTF8.GetBytes(str);
        dataLen = (uint)bbuf.Length;
        return GCHandle.Alloc(bbuf, GCHandleType.Pinned);
    }

    public static string GetStrFromHandle(IntPtr strPtr, int length)
    {
        // A zero length returns empty without reading the pointer; a negative length makes the
        // allocation throw.
        if (length == 0)
            return string.Empty;
        byte[] bytes = new byte[length];
        Marshal.Copy(strPtr, bytes, 0, length);

        return Encoding.UTF8.GetString(bytes);
    }

    public static T ToEnum<T>(this string str)
    {
        T result;
        try
        {
            if (string.IsNullOrEmpty(str))
            {
                result = default(T);
                return result;
            }
            // Enum.Parse is case-sensitive here and also accepts numeric strings. An unknown name,
            // or a T that is not an enum, throws; the catch logs it and returns default.
            result = (T)Enum.Parse(typeof(T), str);
        }
        catch (Exception ex)
        {
            APMLogger.AddQuoteExceptionAndLocal(ex, "ToEnum.StringHelperClass");
            T val = default(T);
            result = val;
        }
        return result;
    }

    /// <summary>
    /// The kind of a futures code: its leading letters ("rb2410" gives "rb", "IF8888" gives "IF");
    /// empty when the code does not begin with a letter.
    /// </summary>
    public static string GetTypeStr(string code)
    {
        if (string.IsNullOrEmpty(code))
            return string.Empty;
        int length = 0;
        // The < 128 test limits the prefix to ASCII letters, so "中rb" gives empty.
        while (length < code.Length && char.IsLetter(code[length]) && code[length] < 128)
            length++;
        return code.Substring(0, length);
    }

    public static string GetStringByPtrAndLength(IntPtr stringPtr, int length)
    {
        if (length == 0)
            return string.Empty;
        byte[] bytes = new byte[length];
        Marshal.Copy(stringPtr, bytes, 0, length);
        return Encoding.UTF8.GetString(bytes);
    }
}
