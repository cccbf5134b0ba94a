/*
 * Wraps a GatewayClient so that its traffic is reported to GatewayClientMonitor while connection
 * calls pass straight through. Construction registers the client's handle under the given service
 * name, so later records carry that name. Queries are turned from native callbacks into awaitable
 * tasks: the serial form holds a one-slot semaphore from the call until its callback fires, while
 * the parallel form does not wait. Each completed query is recorded on a thread-pool task with its
 * send time and measured latency, and subscribe and unsubscribe are recorded before being
 * forwarded.
 */
using Weldalio.Sdk.GatewayPro;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using static Weldalio.Sdk.GatewayPro.GatewayClient;

namespace Weldalio.Sdk.OpsIndicators
{
    public partial class GatewayClientMonitorWrapper : IDisposable
    {
        private readonly GatewayClient _innerClient;
        private readonly string _serviceName;
        /// <summary>
        /// Read from the inner client once at construction; it is the key for every monitor record
        /// this wrapper produces.
        /// </summary>
        private readonly nint _handle;
        private bool _disposed;

        //友元串行Query信号量，防止串行查询被并行调用，单出多类型查询错误问题
        private readonly SemaphoreSlim _querySemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// 访问内部 GatewayClient（供 OpsIndicatorClientManager 访问）
        /// </summary>
        public GatewayClient InnerClient => _innerClient;

        /// <summary>
        /// 获取网关句柄
        /// </summary>
        public nint Handle => _handle;

        /// <summary>
        /// 获取服务名
        /// </summary>
        public string ServiceName => _serviceName;

        public GatewayClientMonitorWrapper(GatewayClient innerClient, string serviceName)
        {
            // A null client throws before any handle is read or registered; the service name is
            // not checked.
            _innerClient = innerClient ?? throw new ArgumentNullException(nameof(innerClient));
            _serviceName = serviceName;
            _handle = innerClient.Handle;
            // A second wrapper around the same handle replaces the registered name.
            GatewayClientMonitor.RegisterHandle(_handle, _serviceName);
        }

        #region 连接管理（透传）

        public int Connect(string userId, string userName, string passport,
            string pluginName, string host, ushort port)
        {
            // Returns the inner client's code unchanged; OpsIndicatorClientManager compares it to
            // GATEWAY_ERROR_SUCCESS as an int.
            return _innerClient.Connect(userId, userName, passport, pluginName, host, port);
        }

        public void Disconnect()
        {
            _innerClient.Disconnect();
        }

        public bool IsConnected()
        {
            return _innerClient.IsConnected();
        }

        public int SetConnectCallback(ConnectCallback callback, nint userData)
        {
            return _innerClient.SetConnectCallback(callback, userData);
        }

        public int SetDisconnectCallback(DisconnectCallback callback, nint userData)
        {
            return _innerClient.SetDisconnectCallback(callback, userData);
        }

        public int SetErrorCallback(ErrorCallback callback, nint userData)
        {
            return _innerClient.SetErrorCallback(callback, userData);
        }

        #endregion

        #region 查询记录（内部方法）

        /// <summary>
        /// 在后台线程记录查询事务（解耦于 SDK 回调线程）
        /// </summary>
        private void RecordQueryInBackground(string method, string requestData,
            string responseJson, bool isSuccess, long requestId, DateTime requestTime,
            string errorMessage, int code, long responseTimeMs)
        {
            // Task.Run moves the monitor event handlers, which run synchronously inside
            // RaiseCommunication, off the SDK callback thread; records from overlapping queries
            // may therefore reach OnCommunication in any order.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    GatewayClientMonitor.RecordQueryTransaction(
                        _handle, method, requestData, responseJson, isSuccess,
                        requestId, requestTime, errorMessage, code, responseTimeMs);
                }
                catch (Exception ex)
                {
                    // Catches only what escapes RecordQueryTransaction, since handler exceptions
                    // are already caught and logged inside RaiseCommunication.
                    Weldalio.Util.LogHelper.Quote.LogError(
                        "GatewayClientMonitorWrapper RecordQueryTransaction Exception: " + ex.Message);
                }
            });
        }

        /// <summary>
        /// 执行实际的查询请求（串行/并行共用的核心逻辑）
        /// </summary>
        private void ExecuteQueryCore(string serviceName, string method, string requestData,
            TaskCompletionSource<(GatewayErrorCode, string)> tcs,
            long requestId, DateTime requestTime,
            SemaphoreSlim? semaphoreToRelease)
        {
            // The callback completes the task before measuring latency and scheduling the record,
            // and RunContinuationsAsynchronously on the task source keeps the awaiting code from
            // running inline on this SDK thread.
            QueryCallback callback = (code, data, size, userData) =>
            {
                try
                {
                    var (responseJson, isSuccess, errorMessage) = ParseResponse(code, data, (int)size);
                    tcs.TrySetResult((code, responseJson));

                    // 使用传入的请求时间计算响应时间
                    var responseMs = (long)(DateTime.Now - requestTime).TotalMilliseconds;

                    // 在后台线程记录事务，不阻塞 SDK 回调线程
                    RecordQueryInBackground(method, requestData, responseJson, isSuccess,
                        requestId, requestTime, errorMessage, (int)code, responseMs);
                }
                catch (Exception ex)
                {
                    // Parse or record failures reach the awaiting caller as the task's exception,
                    // unless the result was already set, in which case TrySetException does
                    // nothing.
                    tcs.TrySetException(ex);
                }
                finally
                {
                    // Runs whether the callback succeeded or threw, so the delegate is always
                    // unpinned and the serial slot always returned once a response arrives.
                    FreeGCHandle(userData);
                    semaphoreToRelease?.Release();
                }
            };

            // The GCHandle keeps the delegate reachable while native code holds it, and is passed
            // as user data so the callback can free it.
            var handle = GCHandle.Alloc(callback);
            var result = _innerClient.Query(serviceName, method, requestData, callback, handle);

            // A negative return means the SDK did not take the request, so no callback will come:
            // the handle and semaphore are released here and the task completes with
            // GATEWAY_ERROR_UNKNOWN and empty data instead of throwing, with no monitor record.
            if (result < 0)
            {
                handle.Free();
                semaphoreToRelease?.Release();
                Weldalio.Util.LogHelper.Quote.LogError($"调用SDK方法Gateway_Query失败, return code: {result}");
                tcs.TrySetResult((GatewayErrorCode.GATEWAY_ERROR_UNKNOWN, ""));
            }
        }

        #endregion

        #region Query 请求（串行/并行）

        /// <summary>
        /// 串行异步查询（阻塞式）- 等待响应后才能继续发送下一个
        /// </summary>
        public async Task<(GatewayErrorCode, string)> QuerySerialAsync(string serviceName,
            string method, string requestData)
        {
            // The slot is released by the query callback or by a failed submission, not when this
            // method returns.
            await _querySemaphore.WaitAsync().ConfigureAwait(false);

            var tcs = new TaskCompletionSource<(GatewayErrorCode, string)>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            // 使用 SDK 层面的唯一 id，标记串行查询
            long requestId = GatewayClientMonitor.GenerateRequestId();
            // The send time is taken after the semaphore wait, so time spent queued behind an
            // earlier serial query is excluded from the recorded latency.
            var requestTime = DateTime.Now; // 捕获请求发送时间

            ExecuteQueryCore(serviceName, method, requestData, tcs, requestId, requestTime, _querySemaphore);

            // With two overlapping serial calls, the second waits at WaitAsync until the first
            // response's finally block releases the slot, then sends its own request.
            return await tcs.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// 并行异步查询（非阻塞式）- 可以同时发送多个请求，不等待响应
        /// </summary>
        public Task<(GatewayErrorCode, string)> QueryParallelAsync(string serviceName,
            string method, string requestData)
        {
            var tcs = new TaskCompletionSource<(GatewayErrorCode, string)>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            // 使用 SDK 层面的唯一 id，标记并行查询
            long requestId = GatewayClientMonitor.GenerateRequestId();

            var requestTime = DateTime.Now; // 捕获请求发送时间
            // Passing null means no semaphore is released and this call never queues, even while a
            // serial query is in flight.
            ExecuteQueryCore(serviceName, method, requestData, tcs, requestId, requestTime, null);
            return tcs.Task;
        }

        #endregion

        #region Subscribe/Unsubscribe

        /// <summary>
        /// Recording happens before forwarding, so a subscribe is reported even when the inner call
        /// returns an error code, and that code is not recorded.
        /// </summary>
        public int Subscribe(string topic, PushCallback callback, nint userData)
        {
            // 记录请求
            GatewayClientMonitor.RecordSubscribe(_handle, topic);

            // 包装一层回调
            PushCallback wrappedCallback = (code, data, size, pushUserData) =>
            {
                // 调用原始回调
                callback(code, data, size, pushUserData);
            };

            // 调用内部客户端（不需要自己管理 GCHandle，由 GatewayClient 统一管理）
            return _innerClient.Subscribe(topic, wrappedCallback, userData);
        }

        /// <summary>
        /// Like Subscribe, the unsubscribe is reported before the inner call and regardless of its
        /// result.
        /// </summary>
        public int Unsubscribe(string topic)
        {
            // 记录请求
            GatewayClientMonitor.RecordUnsubscribe(_handle, topic);

            // 调用内部客户端（GatewayClient 会自动清理对应的 GCHandle）
            return _innerClient.Unsubscribe(topic);
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // The inner client is disposed only on an explicit Dispose, not from the
                // finalizer; the handle's registration with the monitor stays in place either way.
                if (disposing)
                {
                    _innerClient?.Dispose();
                }
                _disposed = true;
            }
        }

        ~GatewayClientMonitorWrapper()
        {
            Dispose(false);
        }

        #endregion
    }
}
