using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Weldalio.Util
{
    /// <summary>
    /// Strings to and from the null-terminated UTF-8 text that native libraries take and give.
    /// </summary>
    public static class IntPtrExtension
    {
        /// <summary>
        /// Copies the text to unmanaged memory; the caller or the library that takes it frees it.
        /// </summary>
        public static IntPtr StrToIntptr(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            IntPtr pointer = Marshal.AllocHGlobal(bytes.Length + 1);
            Marshal.Copy(bytes, 0, pointer, bytes.Length);
            Marshal.WriteByte(pointer, bytes.Length, 0);
            return pointer;
        }

        /// <summary>
        /// Reads the text up to its terminating zero; a null pointer gives an empty string.
        /// </summary>
        public static string IntptrToStr(this IntPtr pointer)
        {
            if (pointer == IntPtr.Zero)
            {
                return string.Empty;
            }
            int length = 0;
            while (Marshal.ReadByte(pointer, length) != 0)
            {
                length++;
            }
            byte[] bytes = new byte[length];
            Marshal.Copy(pointer, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
