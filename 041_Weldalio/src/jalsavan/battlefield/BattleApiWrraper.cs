/*
 * Declares stdcall P/Invoke entry points into the native H-Hub.dll for registering and finding
 * services and functions, calling them synchronously or asynchronously, sending data through send
 * contexts, and freeing native buffers. Names and payloads cross as IntPtr, so callers marshal
 * them to unmanaged memory and free it themselves. Any delegate handed to native code has to stay
 * referenced for as long as native code may call it, or the garbage collector can reclaim it.
 */
using System;
using System.Runtime.InteropServices;

namespace jalsavan.battlefield
{
    // ReSharper disable once InconsistentNaming
    internal class BattleApiWrraper
    {
        [DllImport("H-Hub.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr RegService(IntPtr service_name, IntPtr service_version,
            RpcNativeCallbackDelegate rpc_callback, IntPtr service_context);

        [DllImport("H-Hub.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int CancelAsyncCall(ulong service_name);

        [DllImport("H-Hub.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CopySendContext(IntPtr context);

        [DllImport("H-Hub.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr FindService(IntPtr service_name, IntPtr service_version,
            ServiceMatchCallBackDelegate sm_callback);

        [DllImport("H-Hub.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int RegFunction(IntPtr hservice, IntPtr server_name, uint func_id, uint check_args,
            uint check_result);

        [DllImport("H-Hub.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int FindFunction(IntPtr hService, IntPtr func_name, uint check_args, uint check_result);

        /// <summary>
        /// The length of the returned data is written to result_len, and the caller needs it to
        /// read the bytes behind the returned pointer.
        /// </summary>
        [DllImport("H-Hub.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CallFunction(IntPtr hService, IntPtr serialized_request,
            uint serialized_request_len, out uint result_len);

        /// <summary>
        /// By default, persistent is marshalled as a 4-byte Win32 BOOL. The task id and the return
        /// value are ulong, the same type that CancelAsyncCall takes.
        /// </summary>
        [DllImport("H-Hub.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern ulong CallFunctionAsync(IntPtr hService, ulong taskId, bool persistent, uint timeout,
            IntPtr serialized_request, uint serialized_request_len, AsyncNativeCallbackDelegate async_callback,
            IntPtr async_function_context);

        [DllImport("H-Hub.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Send(IntPtr send_context, IntPtr serialized_data, uint data_len);

        [DllImport("H-Hub.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int DeleteSendContext(IntPtr send_context);

        [DllImport("H-Hub.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ReleaseRawArrayBuf(IntPtr buf);

        /// <summary>
        /// These imports don't set SetLastError, so Marshal.GetLastWin32Error doesn't reflect their
        /// failures. Use this call for the library's own error code instead.
        /// </summary>
        [DllImport("H-Hub.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HubGetLastError();

        [DllImport("H-Hub.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int CommitServiceInfo(IntPtr hService);

        [DllImport("H-Hub.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern ulong GenerateInstanceId();
    }
}
