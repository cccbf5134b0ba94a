/*
 * Wraps the handle that StringToCoTaskMemUTF8 returns for a managed string, exposing it through
 * Handle alongside a disposal flag.
 */
using System;
using System.Runtime.InteropServices;

namespace CSharpGMS
{
    internal partial struct NativeUtf8String : IDisposable
    {
        private IntPtr _handle;
        private bool _disposed;
        public NativeUtf8String(string originalString)
        {
            _disposed = false;
            try
            {
                _handle = StringToCoTaskMemUTF8(originalString);
            }
            catch (OutOfMemoryException)
            {
                // Running out of memory leaves a zero handle instead of throwing, so callers
                // should check Handle first.
                _handle = IntPtr.Zero;
            }
        }
        public IntPtr Handle => _handle;
    }
}
