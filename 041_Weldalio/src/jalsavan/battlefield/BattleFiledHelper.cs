/*
 * Wraps the native calls exposed through BattleApiWrraper. Strings and byte arrays are copied into
 * unmanaged HGlobal memory for each call and freed afterwards, and native result buffers are
 * copied back into managed arrays. DataRequest ties an async call to a managed object by handing
 * native code a COM IUnknown pointer to itself. BaseClient.AsyncNativeCallbackDelegateHandle turns
 * that pointer back into the request, fills its bytes and signals its semaphore. BaseClient also
 * keeps one table of pending requests keyed by InstanceID.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;
using System.Threading;

namespace jalsavan.battlefield
{
    public class BattleFiledHelper
    {
        public static IntPtr RegistorService(string service_name, string service_version,
            RpcNativeCallbackDelegate rpc_callback, IntPtr service_context)
        {
            // Each string gets its own unmanaged buffer, and both are freed right after RegService
            // returns, so they exist only for the length of the native call.
            IntPtr name_ptr = Marshal.StringToHGlobalAuto(service_name);
            IntPtr version_ptr = Marshal.StringToHGlobalAuto(service_version);

            IntPtr hService = BattleApiWrraper.RegService(name_ptr, version_ptr, rpc_callback, service_context);
            Marshal.FreeHGlobal(name_ptr);
            Marshal.FreeHGlobal(version_ptr);
            return hService;
        }

        public static ulong GenerateInstanceId()
        {
            return BattleApiWrraper.GenerateInstanceId();
        }

        /// <summary>
        /// When service_match_callback is omitted, null is passed straight to the native
        /// FindService.
        /// </summary>
        public static IntPtr FindService(string service_name, string service_version, ServiceMatchCallBackDelegate service_match_callback = null)
        {
            IntPtr name_ptr = Marshal.StringToHGlobalAuto(service_name);
            IntPtr version_ptr = Marshal.StringToHGlobalAuto(service_version);

            IntPtr hService = BattleApiWrraper.FindService(name_ptr, version_ptr, service_match_callback);

            Marshal.FreeHGlobal(name_ptr);
            Marshal.FreeHGlobal(version_ptr);
            return hService;
        }

        public static int CommitServiceInfo(IntPtr hService)
        {
            return BattleApiWrraper.CommitServiceInfo(hService);
        }

        public static int RegFunction(IntPtr hService, string func_name, uint func_id,
            uint check_args, uint check_result)
        {
            IntPtr func_name_ptr = Marshal.StringToHGlobalAuto(func_name);
            int ret = BattleApiWrraper.RegFunction(hService, func_name_ptr, func_id, check_args, check_result);
            Marshal.FreeHGlobal(func_name_ptr);
            return ret;
        }

        public static int FindFunction(IntPtr hService, string func_name,
            uint check_args, uint check_result)
        {
            IntPtr func_name_ptr = Marshal.StringToHGlobalAuto(func_name);
            int ret = BattleApiWrraper.FindFunction(hService, func_name_ptr, check_args, check_result);
            Marshal.FreeHGlobal(func_name_ptr);
            return ret;
        }

        /// <summary>
        /// Calls two native entry points with fixed arguments and ignores their results; the method
        /// always returns 0.
        /// </summary>
        public static int RegistorServiceTest(string service_name)
        {
            BattleApiWrraper.CopySendContext(IntPtr.Zero);
            BattleApiWrraper.CancelAsyncCall(123);
            return 0;
        }

        /// <summary>
        /// Copies the whole array into a new HGlobal block of the same size. The caller owns the
        /// block, and each caller here frees it with FreeHGlobal in a finally block.
        /// </summary>
        static IntPtr BytesToIntptr(byte[] bytes)
        {
            int size = bytes.Length;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, buffer, size);
            return buffer;
        }

        /// <summary>
        /// serialized_request_len is forwarded as given and is not checked against
        /// serialized_request.Length, although the whole array is always copied. The incoming
        /// result_len is ignored because the native call overwrites it through its out parameter,
        /// and that value sizes the copy; for example, 16 gives a 16-byte array.
        /// </summary>
        public static byte[] CallFunction(IntPtr hService, byte[] serialized_request, uint serialized_request_len, ref uint result_len)
        {
            IntPtr serialized_request_ptr = BytesToIntptr(serialized_request);
            // The finally block frees the request buffer even if the native call or the copy
            // throws.
            try
            {
                IntPtr serialized_result = BattleApiWrraper.CallFunction(hService, serialized_request_ptr,
                    serialized_request_len, out result_len);
                byte[] ret = new byte[result_len];
                Marshal.Copy(serialized_result, ret, 0, (int)result_len);
                return ret;
            }
            finally
            {
                Marshal.FreeHGlobal(serialized_request_ptr);
            }
        }

        /// <summary>
        /// taskId, persistent, timeout, the callback and its context are forwarded unchanged, and
        /// the native return value is passed back as is. The request buffer is freed when this
        /// method returns, not when the async callback fires.
        /// </summary>
        public static ulong CallFunctionAsync(IntPtr hService, ulong taskId, bool persistent, uint timeout, byte[] serialized_request,
            uint serialized_request_len, AsyncNativeCallbackDelegate async_callback,
            IntPtr async_function_context)
        {
            IntPtr serialized_request_ptr = BytesToIntptr(serialized_request);
            try
            {
                ulong ret = BattleApiWrraper.CallFunctionAsync(hService, taskId, persistent, timeout, serialized_request_ptr,
                    serialized_request_len, async_callback, async_function_context);
                return ret;
            }
            finally
            {
                Marshal.FreeHGlobal(serialized_request_ptr);
            }
        }

        public static int CancelAsyncCall(ulong async_function_id)
        {
            return BattleApiWrraper.CancelAsyncCall(async_function_id);
        }

        /// <summary>
        /// As in CallFunction, data_len is forwarded separately from the length of the copied
        /// array.
        /// </summary>
        public static int Send(IntPtr send_context, byte[] serialized_request, uint data_len)
        {
            IntPtr serialized_request_ptr = BytesToIntptr(serialized_request);
            try
            {
                int ret = BattleApiWrraper.Send(send_context, serialized_request_ptr, data_len);
                return ret;
            }
            finally
            {
                Marshal.FreeHGlobal(serialized_request_ptr);
            }
        }

        public static IntPtr CopySendContext(IntPtr context)
        {
            return BattleApiWrraper.CopySendContext(context);
        }

        public static int DeleteSendContext(IntPtr send_context)
        {
            return BattleApiWrraper.DeleteSendContext(send_context);
        }

        public static int ReleaseRawArrayBuf(IntPtr buf)
        {
            return BattleApiWrraper.ReleaseRawArrayBuf(buf);
        }

        public static int HubGetLastError()
        {
            return BattleApiWrraper.HubGetLastError();
        }
    }

    public class DataRequest : IDisposable
    {
        /// <summary>
        /// Key under which BaseClient stores and finds this request.
        /// </summary>
        public UInt64 InstanceID;
        /// <summary>
        /// Set by the async callback to a managed copy of the native result.
        /// </summary>
        public byte[] bytes;
        /// <summary>
        /// Starts with a count of zero and allows at most one, so a waiter blocks until the
        /// callback releases it once; a second Release before a Wait throws SemaphoreFullException.
        /// </summary>
        public SemaphoreSlim ResponsedEvent { get; }
            = new SemaphoreSlim(0, 1);
        bool IsDispose;
        IntPtr _ptr = IntPtr.Zero;
        public IntPtr ptr
        {
            get
            {
                // The pointer is created on first read and cached. GetIUnknownForObject adds a COM
                // reference that keeps this object reachable from native code until Dispose
                // releases it. After Dispose no new pointer is made, so a never-read ptr stays
                // IntPtr.Zero.
                if (!IsDispose && _ptr.Equals(IntPtr.Zero))
                {
                    _ptr = Marshal.GetIUnknownForObject(this);
                }
                return _ptr;
            }
        }
        public void Dispose()
        {
            // The IsDispose flag turns repeated calls into no-ops.
            if (!IsDispose)
            {
                IsDispose = true;
                // Which branch runs depends on whether ptr was ever read: if it was, only the COM
                // reference is released; if not, only the semaphore is disposed.
                if (!_ptr.Equals(IntPtr.Zero))
                {
                    Marshal.Release(_ptr);
                }
                else
                {
                    ResponsedEvent.Dispose();
                }
            }
        }
    }

    public class BaseClient
    {
        /// <summary>
        /// Static, so one table is shared by every BaseClient subclass, instance and thread.
        /// </summary>
        static ConcurrentDictionary<UInt64, DataRequest> ActiveRequests { get; }
            = new ConcurrentDictionary<ulong, DataRequest>();

        protected static void AddActiveRequest(DataRequest request)
        {
            // TryAdd keeps the first entry for a given InstanceID; a duplicate returns false and
            // is dropped silently.
            ActiveRequests.TryAdd(request.InstanceID, request);
        }

        protected static void RemoveActiveRequest(DataRequest request)
        {
            DataRequest r;
            // Removing an ID that is not present does nothing.
            ActiveRequests.TryRemove(request.InstanceID, out r);
        }

        protected static DataRequest FindActiveRequest(DataRequest response)
        {
            DataRequest request;
            // Returns null when no entry matches the ID.
            ActiveRequests.TryGetValue(response.InstanceID, out request);
            return request;
        }

        protected static DataRequest FindActiveRequest(UInt64 InstanceID)
        {
            DataRequest request;
            ActiveRequests.TryGetValue(InstanceID, out request);
            return request;
        }

        public static int AsyncNativeCallbackDelegateHandle(IntPtr async_function_context, IntPtr serialized_result, uint result_len)
        {
            // async_function_context is expected to be a DataRequest's ptr. Any other object makes
            // the as-cast yield null, and the bytes assignment then throws.
            DataRequest response = Marshal.GetObjectForIUnknown(async_function_context) as DataRequest;
            byte[] res_bytes = new byte[result_len];
            Marshal.Copy(serialized_result, res_bytes, 0, (int)result_len);
            response.bytes = res_bytes;
            // Wakes the thread waiting on the request. This handler always returns 0 and does not
            // remove the request from ActiveRequests.
            response.ResponsedEvent.Release();
            return 0;
        }
    }
}
