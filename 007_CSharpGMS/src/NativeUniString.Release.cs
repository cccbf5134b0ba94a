using System;
using System.Runtime.InteropServices;

namespace CSharpGMS;

internal partial struct NativeUniString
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
