using System;
using System.Runtime.InteropServices;

namespace jalsavan.battlefield
{
    // The callbacks the hub (H-Hub.dll) calls back through, in the forms their handlers are written:
    // a registered service's request (QuotaServiceServer.RpcNativeCallback), an asynchronous call's
    // result (BattleFiledHelper.AsyncNativeCallbackDelegateHandle), and a found service's match,
    // asked with the service's name and version as FindService passes them (no handler is written;
    // the callers pass none).

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int RpcNativeCallbackDelegate(IntPtr service_context, IntPtr send_context, IntPtr serialized_request, uint serialized_request_len);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int AsyncNativeCallbackDelegate(IntPtr async_function_context, IntPtr serialized_result, uint result_len);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int ServiceMatchCallBackDelegate(IntPtr service_name, IntPtr service_version);
}
