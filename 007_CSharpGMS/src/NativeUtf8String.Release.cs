using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CSharpGMS
{
    internal partial struct NativeUtf8String
    {
        /// <summary>
        /// Frees the COM task memory copy once; a zero handle frees nothing.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            Marshal.FreeCoTaskMem(_handle);
            _handle = IntPtr.Zero;
            _disposed = true;
        }

        /// <summary>
        /// Null-terminated UTF-8 copy in COM task memory (net48's Marshal has no
        /// StringToCoTaskMemUTF8); a null string gives a zero handle.
        /// </summary>
        private static IntPtr StringToCoTaskMemUTF8(string value)
        {
            if (value == null)
            {
                return IntPtr.Zero;
            }
            var bytes = Encoding.UTF8.GetBytes(value + "\0");
            var handle = Marshal.AllocCoTaskMem(bytes.Length);
            Marshal.Copy(bytes, 0, handle, bytes.Length);
            return handle;
        }
    }
}
