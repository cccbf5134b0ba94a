/*
 * Mirrors the WinINet proxy-info layout: an access type plus proxy and bypass string pointers.
 */
using System;

namespace Weldalio.Sdk
{
    public struct Struct_INTERNET_PROXY_INFO
    {
        public int dwAccessType;
        public IntPtr proxy;
        public IntPtr proxyBypass;
    }
}
