using Weldalio.Sdk.GatewayPro;
using System;
using System.Runtime.InteropServices;
using System.Text;
using static Weldalio.Sdk.GatewayPro.GatewayClient;

namespace Weldalio.Sdk.OpsIndicators
{
    public partial class GatewayClientMonitorWrapper
    {
        /// <summary>
        /// A query's reply as the monitor records it: the UTF-8 text of its size bytes, success when the
        /// gateway answered GATEWAY_ERROR_SUCCESS, else an error message naming the code.
        /// </summary>
        private static (string responseJson, bool isSuccess, string errorMessage) ParseResponse(GatewayErrorCode code, nint data, int size)
        {
            string text = string.Empty;
            if (data != IntPtr.Zero && size > 0)
            {
                byte[] bytes = new byte[size];
                Marshal.Copy(data, bytes, 0, size);
                text = Encoding.UTF8.GetString(bytes);
            }
            bool isSuccess = code == GatewayErrorCode.GATEWAY_ERROR_SUCCESS;
            return (text, isSuccess, isSuccess ? string.Empty : $"Gateway_Query error: {code} ({(int)code})");
        }

        /// <summary>Frees the handle that kept a query's callback alive, once its reply came.</summary>
        private static void FreeGCHandle(nint userData)
        {
            if (userData == IntPtr.Zero)
                return;
            var handle = GCHandle.FromIntPtr(userData);
            if (handle.IsAllocated)
                handle.Free();
        }
    }
}
