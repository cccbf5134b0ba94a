/*
 * Data-copy message layout: lpData marshals as a null-terminated ANSI string pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Weldalio.Sdk
{
    public struct CopyDataStruct
    {
        public IntPtr dwData;
        public int cbData;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;
    }
}
