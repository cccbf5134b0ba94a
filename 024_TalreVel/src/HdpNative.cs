using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TalreVel
{
    // The P/Invoke layer over the native HDP SDK that HdpSdk and HdpClient call: one export per
    // call, named like it, taking the arguments in the order the callers pass them. The calls go
    // to the native library "HdpSdk", which is not part of this program.

    /// <summary>Front (connection) callback: channel event, message and endpoint text, auth error.</summary>
    public delegate void OnFrontNotify(int channel, nint ctx, HdpChannelEventCode code,
        nint msgPtr, int msgLen, nint epPtr, int epLen, HdpChannelAuthError authErr);

    /// <summary>Transparent callback: one gateway reply or push with its header fields and payload.</summary>
    public delegate void OnRecvTransparent(int channel, nint ctx, ushort funcId, ushort seqId, byte dataType,
        nint traceIdPtr, int traceIdLen, nint dataPtr, int dataLen);

    /// <summary>Common (GMS) push callback: head and body.</summary>
    public delegate void OnRtnCommon(int channel, nint ctx, nint head, int headLen, nint body, int bodyLen, nint metrics);

    /// <summary>Common (GMS) response callback: the request's context id, the code, head and body.</summary>
    public delegate void OnRspCommon(int channel, nint ctx, int contextId, HdpResponseCode code,
        nint head, int headLen, nint body, int bodyLen, nint metrics);

    /// <summary>SDK log callback.</summary>
    public delegate void OnLogNotify(HdpLogLevel level, IntPtr msgPtr, int len);

    /// <summary>Proxy settings handed to the SDK by <see cref="HdpSdk.SetProxy"/>.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HdpProxyInfo
    {
        public HdpProxyType type;
        public string host;
        public int port;
        public int host_len;
        public string account;
        public int account_len;
        public string password;
        public int password_len;
    }

    /// <summary>One transparent request; the pointers are valid only during the call.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HdpUnifiedReq
    {
        public ushort func_id;
        public ushort seq_id;
        public byte data_type;
        public nint route_id;
        public int route_id_len;
        public nint trace_id;
        public int trace_id_len;
        public nint req;
        public int req_len;
    }

    /// <summary>The SDK's metrics snapshot of one channel (no caller reads a member of it).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HdpMetrics
    {
    }

    internal static class HdpNative
    {
        private const string Dll = "HdpSdk";

        [DllImport(Dll)]
        public static extern int InitSDK(int channelCount, HdpLogLevel logLevel, nint logPath, int logPathLen, nint logCallback);

        [DllImport(Dll)]
        public static extern void ReleaseSDK();

        [DllImport(Dll)]
        public static extern int SetProxy(ref HdpProxyInfo proxy);

        [DllImport(Dll)]
        public static extern int RegisterLicense(nint license, int licenseLen, HdpLicenseVersion version);

        [DllImport(Dll)]
        public static extern int SetCommonCallback(int channelIndex, nint ctx, nint onFront, nint onRtn, nint onRsp);

        [DllImport(Dll)]
        public static extern int SetTransparentCallback(int channelIndex, nint ctx, nint onRecv);

        [DllImport(Dll)]
        public static extern int StartChannel(int channelIndex, HdpChannelType channelType, nint addresses, int addressesLen,
            int reserved, int reconnectMax, int flags);

        [DllImport(Dll)]
        public static extern int CloseChannel(int channelIndex);

        [DllImport(Dll)]
        public static extern int HdpTransparentRequest(int channelIndex, HdpUnifiedReq req);

        [DllImport(Dll)]
        public static extern int HdpCommonRequest(int channelIndex, int contextId, HdpServiceType serviceType, int timeoutMs,
            nint traceId, int traceIdLen, nint data, int dataLen);

        [DllImport(Dll)]
        public static extern HdpMetrics GetMetrics(int channelIndex);

        /// <summary>UTF-8 text of a native buffer; a null pointer or a non-positive length gives "".</summary>
        public static string PtrToStringUtf8(nint ptr, int len)
        {
            if (ptr == 0 || len <= 0)
                return string.Empty;
            return Encoding.UTF8.GetString(PtrToBytes(ptr, len));
        }

        /// <summary>A managed copy of a native buffer; a null pointer or a non-positive length gives an empty array.</summary>
        public static byte[] PtrToBytes(nint ptr, int len)
        {
            if (ptr == 0 || len <= 0)
                return Array.Empty<byte>();
            var bytes = new byte[len];
            Marshal.Copy(ptr, bytes, 0, len);
            return bytes;
        }
    }
}
