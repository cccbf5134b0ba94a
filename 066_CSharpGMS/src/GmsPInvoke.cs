/*
 * Declares the entry points of a native session library, which is loaded by file name at the first
 * call; every import uses the stdcall convention. Strings, buffers and callbacks cross as raw
 * IntPtr values, so callers marshal and free that memory themselves. Any delegate turned into a
 * callback pointer must stay referenced for as long as the library can still call it. A bool
 * result uses default marshalling, which reads it as a four-byte Win32 BOOL.
 */
using System;
using System.Runtime.InteropServices;

namespace CSharpGMS
{
    internal static class GmsPInvoke
    {
        private  const string GMSName = "GmsSessionSdk.dll"; 

        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool InitSdk(int logLevel, IntPtr LogFunction, uint lTimeOutCheckInterval, IntPtr GmsLibPath);

        /// <summary>
        /// Only this import sets CharSet.Unicode. With IntPtr arguments this changes no marshalling
        /// and affects only how the runtime matches the entry point name.
        /// </summary>
        [DllImport(GMSName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool InitSdkW(int logLevel, IntPtr LogFunction, uint lTimeOutCheckInterval, IntPtr GmsLibPath);

        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetDnsResolvedCallback(IntPtr DnsResolvedCallback);

        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetProxy(int type, IntPtr host, ushort port, IntPtr accountPtr, IntPtr passwordPtr);

        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetAuthInfo(IntPtr authInfo, uint len);

        /// <summary>
        /// The returned pointer is the handle that later calls take as hSession, and errorCode is
        /// filled in through the out argument.
        /// </summary>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]

        internal static extern IntPtr CreateSession(IntPtr serverInfo, IntPtr eventCallback, IntPtr serverPushCallback, out int errorCode);

        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]

        internal static extern void DestroySession(IntPtr hSession);

        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool ConnectSessionAsync(IntPtr hSession, IntPtr authHead, uint len);

        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void DisConnect(IntPtr hSession);

        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr GetSession(IntPtr server);

        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int GetSessionState(IntPtr hSession);

        /// <summary>
        /// The caller supplies pBuffer, and pBufferLen comes back through the out argument.
        /// </summary>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool GetConnectedSite(IntPtr hSession, IntPtr pBuffer, out uint pBufferLen);

        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void ReleaseSiteData(IntPtr bufferPtr);

        /// <summary>
        /// timeoutSecond is unsigned and serviceType is 16 bits wide, so negative or larger numbers
        /// must be checked before casting them to these types.
        /// </summary>
        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool DoRequestAsync(IntPtr hSession, IntPtr pContent, IntPtr responseCallback,
            uint timeoutSecond, ushort serviceType, IntPtr requestHeader, IntPtr requestBody,
            uint requestBodyLength);

        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool PushGmsMessage(IntPtr sessionHandle, IntPtr contentPtr,
            IntPtr pushResultCallBack, uint timeoutSecond, ushort serviceType,
            IntPtr messageHeader, IntPtr messageBody, uint messageBodyLength);

        [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void ReleaseGmsSessionSdk();
        
        [DllImport(GMSName,CallingConvention=CallingConvention.StdCall)]
        internal static extern bool SendEmptyPackage(IntPtr hSession);
    }
}
