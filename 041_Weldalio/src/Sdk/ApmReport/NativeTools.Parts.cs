using System;
using System.Runtime.InteropServices;

namespace Weldalio.Sdk.ApmReport
{
    internal partial struct NativeUtf8String
    {
        /// <summary>
        /// Frees the unmanaged copy once; a zero handle frees nothing.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            Marshal.FreeHGlobal(Handle);
            Handle = IntPtr.Zero;
            _disposed = true;
        }
    }

    partial struct NativeGbkString
    {
        /// <summary>
        /// Frees the unmanaged copy once; a zero handle frees nothing.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            Marshal.FreeHGlobal(_handle);
            _handle = IntPtr.Zero;
            _disposed = true;
        }
    }

    internal static partial class HxPerfMonApi
    {
        /// <summary>
        /// True when the reporting library loaded and exports <paramref name="methodName"/>.
        /// </summary>
        private static bool MethodExists(string methodName)
        {
            return HxPerfLib != IntPtr.Zero && Weldalio.UI.Theming.WinApi.GetProcAddress(HxPerfLib, methodName) != IntPtr.Zero;
        }
    }
}
