/*
 * Copies a string into a native UTF-16 buffer for wide-character calls; Handle is zero when
 * allocation fails or the string is null.
 */
using System;
using System.Runtime.InteropServices;

namespace CSharpGMS;


internal partial struct NativeUniString : IDisposable
{
    private bool _disposed;
    public NativeUniString(string originalString)
    {
        _disposed = false;
        try
        {
            _handle = Marshal.StringToHGlobalUni(originalString);
        }
        catch (OutOfMemoryException)
        {
            _handle = IntPtr.Zero;
        }
    }

    private IntPtr _handle;

    public IntPtr Handle
    {
        get { return _handle; }
    }
}
