/*
 * Wraps one native SDK channel per instance and turns its callbacks into tasks and events.
 * StartAsync runs StartInternalAsync, which initializes the SDK, registers the license and the
 * callbacks, opens the channel and then waits on _connectTcs until OnFrontNative completes it, the
 * timeout fires or the caller cancels. SendRequestAsync stores a PendingRequest in _pending, and
 * that entry is completed by whichever comes first: OnRecvNative with a matching seq_id, the
 * timeout callback, a send failure or CancelAllPending. SendCommonRequest submits GMS requests
 * whose replies arrive only as events from OnRspNative and OnRtnNative. StopAsync, Dispose and
 * failed starts all go through ReleaseResources, and _state is shared between caller threads and
 * native callback threads.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TalreVel.Protocol;

namespace TalreVel
{
    /// <summary>
    /// HDP 客户端，线程安全、异步优先。
    /// 生命周期：<see cref="StartAsync"/> → 连接 → 认证 → <see cref="SendRequestAsync"/>/<see cref="SendRequest"/> → <see cref="StopAsync"/> / <see cref="Dispose"/>。
    /// 同一个 <see cref="HdpSdk"/> 进程内可拥有多个 <see cref="HdpClient"/> 实例，
    /// 每个实例映射到独立的 SDK channel_index。
    /// </summary>
    public partial class HdpClient : IDisposable
    {
        // --------------------------------------------------------
        //                      私有字段
        // --------------------------------------------------------

        private HdpClientOptions _options;
        /// <summary>
        /// Written both by caller threads through SetState and by native callback threads, and read
        /// by CheckReady before every send, so it is volatile.
        /// </summary>
        private volatile HdpConnectionState _state;
        /// <summary>
        /// Set once by Dispose before ReleaseResources runs, because ReleaseResources reads it to
        /// decide whether to drop the log subscription and free _thisHandle.
        /// </summary>
        private volatile bool _disposed;
        /// <summary>
        /// Points to this instance and is handed to the SDK as the callback context pointer. It is
        /// allocated at most once, in RegisterCallbacks, and freed only when the client is
        /// disposed.
        /// </summary>
        private GCHandle _thisHandle;
        /// <summary>
        /// True only after StartChannel got a zero return. It decides whether CloseChannel is
        /// called and whether GetMetrics queries the SDK.
        /// </summary>
        private bool _channelStarted;
        private string? _registeredLicenseJson;
        /// <summary>
        /// Replaced at the start of every StartInternalAsync. It is completed with true by the Ok
        /// event, and with false by the auth/reconnect failure events or by ReleaseResources.
        /// </summary>
        private TaskCompletionSource<bool> _connectTcs;
        /// <summary>
        /// The delegates live in fields for the lifetime of the client so that the function
        /// pointers given to native code keep pointing at delegates the GC has not collected.
        /// </summary>
        private readonly OnFrontNotify _frontDelegate;
        private readonly OnRecvTransparent _recvDelegate;
        private readonly OnRtnCommon _rtnDelegate;
        private readonly OnRspCommon _rspDelegate;
        /// <summary>
        /// Keyed by the wire seq_id. Every path that finishes a request first wins TryRemove, so
        /// each TaskCompletionSource is completed once and each PendingRequest is disposed once.
        /// </summary>
        private readonly ConcurrentDictionary<ushort, PendingRequest> _pending = new();
        private int _nextSeqId = 1;

        // --------------------------------------------------------
        //                      公共事件
        // --------------------------------------------------------

        /// <summary>连接状态变化。</summary>
        public event EventHandler<HdpConnectionEventArgs>? ConnectionStateChanged;

        /// <summary>收到服务端主动推送的透传数据（func_id 含 PUSH 位）。</summary>
        public event EventHandler<HdpPushEventArgs>? PushReceived;

        /// <summary>
        /// 收到请求响应（seq_id 未匹配到挂起的请求，或非已登记的推送请求）。
        /// 一般不需要使用，请求响应直接由 <see cref="SendRequestAsync"/> 返回。
        /// </summary>
        public event EventHandler<HdpPushEventArgs>? ResponseReceived;

        /// <summary>SDK 日志输出。</summary>
        public event EventHandler<HdpLogEventArgs>? SdkLogReceived;

        /// <summary>收到 GMS 请求的响应（由 <see cref="SendCommonRequest"/> 发出的请求）。</summary>
        public event EventHandler<HdpGmsResponseEventArgs>? GmsResponseReceived;

        /// <summary>收到 GMS 服务端主动推送。</summary>
        public event EventHandler<HdpGmsResponseEventArgs>? GmsPushReceived;

        // --------------------------------------------------------
        //                      公共属性
        // --------------------------------------------------------

        /// <summary>当前客户端状态。</summary>
        public HdpConnectionState State => _state;

        /// <summary>当前选项。多通道实例时各自独立。</summary>
        public HdpClientOptions Options
        {
            // The setter swaps the whole options object without calling Validate. Every later
            // send, metrics call and channel close reads ChannelIndex from the new object.
            get => _options;
            set => _options = value;
        }

        /// <summary>服务端地址列表（读写 <see cref="HdpClientOptions.ServerAddresses"/>）。</summary>
        public string ServerAddresses
        {
            // Read only when StartInternalAsync opens the channel, so a change takes effect on the
            // next start.
            get => _options.ServerAddresses;
            set => _options.ServerAddresses = value;
        }

        /// <summary>当前 SDK 通道索引（只读）。</summary>
        public int ChannelIndex => _options.ChannelIndex;

        /// <summary>当前挂起的请求数量。</summary>
        public int PendingRequestCount => _pending.Count;

        // --------------------------------------------------------
        //                      公共方法
        // --------------------------------------------------------

        /// <summary>
        /// 获取本通道的 HDP/IOCP 底层指标快照。
        /// 未启动时返回 null。
        /// </summary>
        public HdpMetrics? GetMetrics()
        {
            // Returns null before the first successful channel start, after disposal, and whenever
            // the native call throws.
            if (_disposed || !_channelStarted) return null;
            try { return HdpNative.GetMetrics(_options.ChannelIndex); }
            catch { return null; }
        }

        // --------------------------------------------------------
        //                      公共构造 / 生命周期
        // --------------------------------------------------------

        /// <summary>
        /// 使用指定选项创建客户端实例。
        /// 选项为 null 时使用默认值；校验失败仅输出日志，不阻断构造。
        /// </summary>
        /// <param name="options">客户端配置选项，传 null 使用默认值。</param>
        public HdpClient(HdpClientOptions? options)
        {
            // A null argument is replaced with a default options object instead of throwing.
            if (options == null)
            {
                HdpLogger.instance.Logger?.Warning("[HdpClient] options 为 null，使用默认值");
                options = new HdpClientOptions();
            }
            _options = options;
            // Validate may rewrite out-of-range fields in place (for example ChannelIndex set to
            // 0). Any exception it throws is only logged, so construction still succeeds.
            try { _options.Validate(); }
            catch (Exception ex) { HdpLogger.instance.Logger?.Error($"[HdpClient] options 校验异常，将尝试继续: {ex.Message}"); }

            // The delegate instances are created once here and reused by every RegisterCallbacks
            // call on later restarts.
            _frontDelegate = OnFrontNative;
            _recvDelegate = OnRecvNative;
            _rtnDelegate = OnRtnNative;
            _rspDelegate = OnRspNative;

            // An initial source means _connectTcs is never null before the first start.
            // RunContinuationsAsynchronously keeps a completion made on a native callback thread
            // from running the awaiting start code inline on that thread.
            _connectTcs = new TaskCompletionSource<bool>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            // 订阅 SDK 日志事件（静态）
            HdpSdk.LogReceived += OnSdkLogForward;
        }

        /// <summary>
        /// 释放资源：关闭通道、取消挂起请求、取消订阅 SDK 日志事件。
        /// 释放后不可再调用 <see cref="StartAsync"/> 或 <see cref="SendRequestAsync"/>。
        /// 此方法阻塞等待资源释放完成（同步版本）。
        /// </summary>
        public void Dispose()
        {
            // Repeated Dispose calls return here. _disposed is set before releasing so that
            // ReleaseResources also unsubscribes the log handler and frees the handle.
            if (_disposed)
                return;
            _disposed = true;

            // With sync true ReleaseResources reaches no await, so the returned task is already
            // complete and GetResult does not block waiting on a context.
            ReleaseResources(sync: true).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Fails pending requests first, then closes the channel, then (async callers only) waits
        /// 100 ms for in-flight callbacks. Only a disposed client frees the handle and drops the
        /// log subscription. Last, it wakes any waiting StartInternalAsync with false.
        /// </summary>
        private async Task ReleaseResources(bool sync)
        {
            // 取消挂起请求
            CancelAllPending("客户端已释放");

            // 关闭通道
            if (_channelStarted)
            {
                // A throwing CloseChannel is ignored so the remaining release steps still run.
                try { HdpNative.CloseChannel(_options.ChannelIndex); }
                catch { /* ignored */ }
                // Cleared so that a restart does not close the channel a second time and
                // GetMetrics returns null.
                _channelStarted = false;
            }

            // 异步模式下等待回调退出
            if (!sync)
                await Task.Delay(100).ConfigureAwait(false);

            // After StopAsync or a failed start the handle and the log subscription are kept, so a
            // later StartAsync reuses the same context pointer.
            if (_disposed)
            {
                HdpSdk.LogReceived -= OnSdkLogForward;
                // The handle exists only if RegisterCallbacks ever ran, so it is freed only when
                // IsAllocated is true.
                if (_thisHandle.IsAllocated)
                    _thisHandle.Free();
            }

            // 唤醒可能仍在等待连接的 StartAsync
            _connectTcs?.TrySetResult(false);
        }

        // --------------------------------------------------------
        //                      实例方法
        // --------------------------------------------------------

        /// <summary>
        /// 以自身 <see cref="Options"/> 中配置的通道类型启动通道（透传 TCP 或 GMS TCP）。
        /// 启动后自动完成登录/认证流程。
        /// </summary>
        /// <param name="ct">取消令牌。</param>
        public async Task StartAsync(CancellationToken ct = default)
        {
            // A disposed client only logs and returns. No exception reaches the caller.
            if (!CheckDisposed())
                return;
            // Starting is refused only during the two transition states. Disconnected, Connected,
            // Authenticated and Faulted all go on to StartInternalAsync.
            if (_state is HdpConnectionState.Connecting or HdpConnectionState.Disconnecting)
            {
                HdpLogger.instance.Logger?.Error($"[HdpClient] 当前状态为 {_state}，无法启动");
                return;
            }
            await StartInternalAsync(ct);
        }

        /// <summary>
        /// 以 GMS 网关协议 TCP 通道启动并连接。
        /// 等价于在 <see cref="HdpClientOptions.ChannelType"/> 中设置 <see cref="HdpChannelType.Gms"/> 后调用 <see cref="StartAsync"/>。
        /// <para>连接成功后使用 <see cref="SendCommonRequest"/> 发送请求，响应通过 <see cref="GmsResponseReceived"/> 事件返回。</para>
        /// </summary>
        /// <param name="ct">取消令牌。</param>
        [Obsolete("请将 HdpClientOptions.ChannelType 设为 Gms 后调用 StartAsync。")]
        public Task StartGmsAsync(CancellationToken ct = default)
        {
            // This writes into the shared options object, so the Gms type also stays in effect for
            // later StartAsync calls.
            _options.ChannelType = HdpChannelType.Gms;
            return StartAsync(ct);
        }

        /// <summary>
        /// The steps run in order: SDK init and proxy, license, close any old channel, register
        /// callbacks, start the channel, then wait for authentication. Timeout and auth failure
        /// leave the state Faulted without throwing. Only exceptions from the native steps are
        /// rethrown.
        /// </summary>
        private async Task StartInternalAsync(CancellationToken ct)
        {
            // Both conditions must hold. A Faulted or merely Connected client goes through the
            // full restart.
            if (_channelStarted && _state == HdpConnectionState.Authenticated)
                return; // 已认证，无需重启

            // Setting Connecting before any native call makes CheckReady reject sends while the
            // start is in progress.
            SetState(HdpConnectionState.Connecting);
            // A fresh source keeps a result left over from an earlier attempt from satisfying this
            // wait.
            _connectTcs = new TaskCompletionSource<bool>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            try
            {
                // 1. 先确保 SDK 已初始化，再设置代理
                HdpSdk.EnsureInitialized(_options.ChannelCount, _options.LogLevel, _options.LogPath, _options.Proxy);
                HdpSdk.SetProxy(_options.Proxy);

                // 2. 注册通行证
                RegisterLicense(_options.License, _options.ResolveLicenseVersion());
                _registeredLicenseJson = _options.License;

                // 3. 关闭旧通道（如果有）
                if (_channelStarted)
                {
                    // The old channel is closed before the callbacks are registered again and the
                    // channel is restarted on the same index.
                    try { HdpNative.CloseChannel(_options.ChannelIndex); }
                    catch { /* ignored */ }
                    _channelStarted = false;
                }

                // 4. 注册回调
                RegisterCallbacks(_options.ChannelIndex, _options.ChannelType);

                // 5. 启动 SDK 通道
                _channelStarted = StartChannel(_options.ServerAddresses, _options.ChannelIndex, _options.ChannelType, _options.ReconnectMax);
                // When StartChannel fails there is no wait and no exception, and the state stays
                // Connecting.
                if (_channelStarted)
                {
                    // 6. 等待连接真正完成（Ok 表示认证成功，AuthFail 表示密码错误）
                    using var timeoutCts = new CancellationTokenSource(_options.ConnectTimeoutMs);
                    // The linked token fires on caller cancellation or after ConnectTimeoutMs,
                    // whichever comes first.
                    using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(ct, timeoutCts.Token);
                    // This delay never ends on its own. It completes, as canceled, only when the
                    // linked token fires, which makes it the timeout branch for WhenAny.
                    var delayTask = Task.Delay(Timeout.Infinite, linkedCts.Token);
                    // WhenAny does not throw for a canceled task, so caller cancellation ends up
                    // in the timeout branch below instead of raising OperationCanceledException.
                    var completedTask = await Task.WhenAny(_connectTcs.Task, delayTask).ConfigureAwait(false);

                    // On timeout or cancellation the state becomes Faulted but the channel stays
                    // open.
                    if (completedTask == delayTask)
                    {
                        HdpLogger.instance.Logger?.Warning($"[HdpClient] 连接超时 ({_options.ConnectTimeoutMs}ms)，等待自动重连...");
                        SetState(HdpConnectionState.Faulted);
                    }
                    else if (!_connectTcs.Task.Result)
                    {
                        // A false result comes from AuthFail, SendAuthFail, ReconFail or
                        // ProxyErrFail in OnFrontNative, or from ReleaseResources.
                        HdpLogger.instance.Logger?.Warning("[HdpClient] 认证失败，请检查通行证配置，等待自动重连...");
                        SetState(HdpConnectionState.Faulted);
                    }
                    else
                    {
                        // OnFrontNative usually has already set Authenticated, and SetState
                        // ignores a transition to the same state.
                        SetState(HdpConnectionState.Authenticated);
                    }
                }
                else
                    HdpLogger.instance.Logger?.Warning("[HdpClient] 通道未启动，等待自动重连...");
            }
            catch
            {
                // Any exception from the native steps marks the client Faulted and releases the
                // channel without disposing the client, then reaches the caller.
                SetState(HdpConnectionState.Faulted);
                // The async form includes the 100 ms delay before the start method rethrows.
                await ReleaseResources(false);
                throw;
            }
        }

        /// <summary>
        /// 禁用自动重连并断开通道。
        /// </summary>
        public async Task StopAsync()
        {
            // Faulted and Connecting clients still go through the stop sequence.
            if (_state is HdpConnectionState.Disconnected or HdpConnectionState.Disconnecting)
                return;

            SetState(HdpConnectionState.Disconnecting);
            // ReleaseResources cancels pending requests again, and that second pass only finds
            // entries added in between.
            CancelAllPending("客户端已断开");
            await ReleaseResources(false);
            // The final state is Disconnected even when the close inside ReleaseResources threw.
            SetState(HdpConnectionState.Disconnected);
        }

        // --------------------------------------------------------
        //                      通行证
        // --------------------------------------------------------

        private bool RegisterLicense(string? license, HdpLicenseVersion version)
        {
            // An empty license skips registration. The caller does not check the return value.
            if (string.IsNullOrEmpty(license))
                return false;

            // On .NET Core the gb2312 code page is available only after a code-pages encoding
            // provider is registered in the process. Otherwise GetEncoding throws, and
            // StartInternalAsync turns that into Faulted and rethrows.
            var gb2312 = Encoding.GetEncoding("gb2312");
            // The license is passed as gb2312 bytes in unmanaged memory that lives only for the
            // duration of the native call.
            using var h = new HdpStringHandle(license, gb2312);
            HdpNative.RegisterLicense(h.Ptr, h.ByteLength, version);
            return true;
        }

        // --------------------------------------------------------
        //                      回调注册
        // --------------------------------------------------------

        private void RegisterCallbacks(int channelIndex, HdpChannelType channelType)
        {
            // 复用已分配的 GCHandle（多通道场景避免泄漏）
            if (!_thisHandle.IsAllocated)
                _thisHandle = GCHandle.Alloc(this);
            // The same context pointer goes to every callback of this channel.
            IntPtr ctx = GCHandle.ToIntPtr(_thisHandle);

            // The common callbacks (front events, GMS push and GMS response) are registered for
            // every channel type.
            HdpNative.SetCommonCallback(
                channelIndex,
                ctx,
                Marshal.GetFunctionPointerForDelegate(_frontDelegate),
                Marshal.GetFunctionPointerForDelegate(_rtnDelegate),
                Marshal.GetFunctionPointerForDelegate(_rspDelegate));

            // 所有基于 HDP 协议的通道（透传 / GMS）都需要注册透传回调，接收推送和透传响应
            if (channelType is HdpChannelType.Transparent or HdpChannelType.Gms)
            {
                // Only the Transparent and Gms channel types get the receive callback that feeds
                // OnRecvNative.
                int ret = HdpNative.SetTransparentCallback(
                    channelIndex,
                    ctx,
                    System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(_recvDelegate));
                // A nonzero return is only logged, and the start continues.
                if (ret != 0)
                    HdpLogger.instance.Logger?.Warning($"[HdpClient] 注册透传回调失败: {(HdpTransparentCode)ret}，通道仍可继续运行");
            }
        }

        // --------------------------------------------------------
        //                      连接 / 认证
        // --------------------------------------------------------

        private bool StartChannel(string addresses, int channelIndex, HdpChannelType channelType, int reconnectMax)
        {
            // A null or empty address string is passed as a zero pointer with zero length.
            using var addrHandle = new HdpStringHandle(addresses);
            int ret = HdpNative.StartChannel(
                channelIndex,
                channelType,
                addrHandle.Ptr,
                addrHandle.ByteLength,
                0,
                reconnectMax,
                0);
            // A nonzero code is logged and reported as false, and StartInternalAsync then waits
            // for the SDK's reconnects instead of throwing.
            if (ret != 0)
            {
                HdpLogger.instance.Logger?.Warning($"[HdpClient] 启动通道({channelType})失败: {(HdpStartChannelCode)ret}，等待重连...");
                return false;
            }
            return true;
        }

        // --------------------------------------------------------
        //                      发包 API
        // --------------------------------------------------------

        /// <summary>
        /// 发送请求并等待服务端响应。底层复用统一 API（seq_id + 路由表达式 + 透传数据），
        /// 挂起请求以 <paramref name="instanceid"/> 为键登记。
        /// 返回一个在指定超时时间内完成的 Task。
        /// </summary>
        /// <param name="routeStr">路由表达式（UTF-8）。</param>
        /// <param name="payload">透传数据。</param>
        /// <param name="instanceid">实例ID，用于匹配挂起的请求。</param>
        /// <param name="timeoutMs">响应超时（毫秒）。<= 0 时使用客户端默认值（<see cref="HdpClientOptions.DefaultRequestTimeoutMs"/>）。</param>
        /// <param name="dataType">数据类型。</param>
        /// <param name="funcFlags">函数标志（同样的 func_id 字段）。</param>
        /// <param name="traceId">链路 ID，为 null 时自动生成。</param>
        /// <returns>请求响应结果。未就绪、冲突或超时时返回失败结果；发送失败或连接断开时 Task 以 <see cref="HdpException"/> 结束。</returns>
        public Task<HdpResponse> SendRequestAsync(
            string routeStr,
            byte[] payload,
            ushort instanceid = 0,
            int timeoutMs = 0,
            UnifiedGwDataType dataType = UnifiedGwDataType.Binary,
            GatewayPacket.FuncFlags funcFlags = GatewayPacket.FuncFlags.Compress,
            string? traceId = null)
        {
            // The not-ready case completes with an error response instead of a faulted task.
            if (!CheckDisposed() || !CheckReady())
                return Task.FromResult(HdpResponse.Error($"客户端未就绪或已释放，状态: {_state}"));

            // For example, a timeoutMs of 0 or -1 becomes DefaultRequestTimeoutMs, which defaults
            // to 5000.
            timeoutMs = timeoutMs > 0 ? timeoutMs : _options.DefaultRequestTimeoutMs;
            traceId ??= TraceIdGenerator.Generate();

            // The wire seq_id is the instanceid. Replies are matched by their seq_id against the
            // instanceid key, so concurrent requests that use the same instanceid collide.
            ushort seqId = instanceid;
            // The source may be completed on a native callback thread or a timer thread, so
            // continuations are forced off that thread.
            var tcs = new TaskCompletionSource<HdpResponse>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            // The timer starts before the send, so the timeout also covers the time spent in the
            // native call.
            var cts = new CancellationTokenSource(timeoutMs);

            var pending = new PendingRequest
            {
                SeqId = instanceid,
                TraceId = traceId,
                Tcs = tcs,
                TimeoutCts = cts
            };

            // A second in-flight call with the same instanceid (for example two calls that both
            // use the default 0) is rejected here without sending anything.
            if (!_pending.TryAdd(instanceid, pending))
            {
                pending.Dispose();
                return Task.FromResult(HdpResponse.Error("seq_id 冲突，请重试"));
            }

            // The callback does nothing if a response, a send failure or CancelAllPending has
            // already removed the entry.
            cts.Token.Register(() =>
            {
                if (_pending.TryRemove(instanceid, out var p))
                {
                    p.Tcs.TrySetResult(HdpResponse.Timeout(instanceid, p.TraceId, timeoutMs));
                    p.Dispose();
                }
            });

            // The entry is registered before sending so that a reply arriving very quickly on a
            // callback thread still finds it.
            HdpSendResult native = SendTransparentInternal(seqId, routeStr, traceId, payload, dataType, funcFlags);
            // On a native send failure the task faults with HdpException, unless the entry has
            // already been removed by another path.
            if (!native.Success)
            {
                if (_pending.TryRemove(instanceid, out var p))
                {
                    p.Tcs.TrySetException(new HdpException($"发送失败: {native.ErrorCode}"));
                    p.Dispose();
                }
            }
            return pending.Tcs.Task;
        }

        /// <summary>
        /// 单向发送（Fire-and-Forget），仅在底层 SDK 队列已接收时返回成功。
        /// 如果发送失败会返回错误，但业务逻辑取决于调用方判断。
        /// </summary>
        /// <param name="routeStr">路由表达式（UTF-8）。</param>
        /// <param name="payload">透传数据。</param>
        /// <param name="instanceid">实例ID。</param>
        /// <param name="dataType">数据类型。</param>
        /// <param name="funcFlags">函数标志（同样的 func_id 字段）。</param>
        /// <param name="traceId">链路 ID。</param>
        /// <returns>发送结果。</returns>
        public HdpSendResult SendRequest(
            string routeStr,
            byte[] payload,
            ushort instanceid =0,
            UnifiedGwDataType dataType = UnifiedGwDataType.Json,
            GatewayPacket.FuncFlags funcFlags = GatewayPacket.FuncFlags.Compress,
            string? traceId = null)
        {
            // The not-ready case reports a Session failure with seq 0 instead of throwing.
            if (!CheckDisposed() || !CheckReady())
            {
                HdpLogger.instance.Logger?.Error($"[HdpClient] 客户端未就绪或已释放，状态: {_state}"); 
                return HdpSendResult.Fail(HdpTransparentCode.Session, 0);
            }

            traceId ??= TraceIdGenerator.Generate();

            // Fire-and-forget sends always use seq_id 0. A reply carrying 0 completes any
            // in-flight SendRequestAsync that used instanceid 0, and otherwise goes to
            // ResponseReceived.
            ushort seqId = 0;

            return SendTransparentInternal(seqId, routeStr, traceId, payload, dataType, funcFlags);
        }

        /// <summary>
        /// Copies the route, trace ID and payload into unmanaged buffers. The using declarations
        /// free them when the method returns, which is after the native call has finished.
        /// </summary>
        private HdpSendResult SendTransparentInternal(
            ushort seqId,
            string routeStr,
            string traceId,
            byte[] payload,
            UnifiedGwDataType dataType,
            GatewayPacket.FuncFlags funcFlags)
        {
            using var rh = new HdpStringHandle(routeStr);
            using var th = new HdpStringHandle(traceId);
            using var dh = new HdpByteHandle(payload);

            // funcFlags become the wire func_id and dataType becomes the wire data_type byte.
            var req = new HdpUnifiedReq
            {
                func_id = (ushort)funcFlags,
                seq_id = seqId,
                data_type = (byte)dataType,
                route_id = rh.Ptr,
                route_id_len = rh.ByteLength,
                trace_id = th.Ptr,
                trace_id_len = th.ByteLength,
                req = dh.Ptr,
                req_len = dh.ByteLength
            };

            // Any nonzero native return is cast to HdpTransparentCode and reported as a failure
            // with the seq_id used.
            int result = HdpNative.HdpTransparentRequest(_options.ChannelIndex, req);
            if (result != 0)
                return HdpSendResult.Fail((HdpTransparentCode)result, seqId);

            return HdpSendResult.Ok(seqId, traceId);
        }

        /// <summary>
        /// 发送通用请求（同步提交到 SDK）。调用级超时使用
        /// <see cref="HdpClientOptions.DefaultRequestTimeoutMs"/>。
        /// <para>响应通过 <see cref="GmsResponseReceived"/> 事件异步回调。</para>
        /// </summary>
        /// <param name="serviceType">服务类型。</param>
        /// <param name="payload">业务载荷数据。</param>
        /// <param name="contextId">请求上下文 ID，与响应事件中的 ContextId 匹配。</param>
        /// <param name="traceId">链路 ID，为 null 时自动生成。</param>
        public HdpSendResult SendCommonRequest(
            HdpServiceType serviceType,
            byte[] payload,
            int contextId,
            string? traceId = null)
        {
            // The not-ready case reports a Session failure with ID 0, the same as SendRequest.
            if (!CheckDisposed() || !CheckReady())
            {
                HdpLogger.instance.Logger?.Error($"[HdpClient] 客户端未就绪或已释放，状态: {_state}");
                return HdpSendResult.Fail(HdpTransparentCode.Session, 0);
            }

            traceId ??= TraceIdGenerator.Generate();

            using var th = new HdpStringHandle(traceId);
            using var dh = new HdpByteHandle(payload);
            // The SDK itself gets DefaultRequestTimeoutMs as the per-call timeout, and no
            // PendingRequest entry is created here.
            int result = HdpNative.HdpCommonRequest(
                _options.ChannelIndex,
                contextId,
                serviceType,
                _options.DefaultRequestTimeoutMs,
                th.Ptr,
                th.ByteLength,
                dh.Ptr,
                dh.ByteLength);
            if (result != 0)
                return HdpSendResult.Fail((HdpTransparentCode)result, (ushort)contextId);

            return HdpSendResult.Ok((ushort)contextId, traceId);
        }

        // --------------------------------------------------------
        //                      SDK 日志转发
        // --------------------------------------------------------

        private void OnSdkLogForward(object? sender, HdpLogEventArgs args)
        {
            // The SDK log event is static, so every live client forwards every SDK log line to its
            // own subscribers. Exceptions from subscribers are swallowed.
            HdpLogger.instance.Logger?.Info($"[HdpClient] OnLogNative {args.Message}");
            try
            {
                SdkLogReceived?.Invoke(this, args);
            }
            catch { /* ignored */ }
        }

        // --------------------------------------------------------
        //                      SDK 回调目标方法
        // --------------------------------------------------------

        private void OnFrontNative(
            int channel, nint ctx,
            HdpChannelEventCode code,
            nint msgPtr, int msgLen,
            nint epPtr, int epLen,
            HdpChannelAuthError authErr)
        {
            // Both strings are decoded from the pointer and length the SDK passes in.
            string msg = HdpNative.PtrToStringUtf8(msgPtr, msgLen);
            string ep = HdpNative.PtrToStringUtf8(epPtr, epLen);
            HdpLogger.instance.Logger?.Info($"[HdpClient] ch={channel} evt={code} msg='{msg}' ep='{ep}'");

            HdpConnectionState newState;
            // Ok and the four failure codes also complete the start wait. The disconnect group
            // moves the state back to Connecting and fails all pending requests. Any other code
            // keeps the current state.
            switch (code)
            {
                case HdpChannelEventCode.Connect:
                    newState = HdpConnectionState.Connected;
                    break;
                case HdpChannelEventCode.Ok:
                    newState = HdpConnectionState.Authenticated;
                    // This completes the wait in StartInternalAsync with success.
                    _connectTcs?.TrySetResult(true);
                    break;
                case HdpChannelEventCode.AuthFail:
                case HdpChannelEventCode.SendAuthFail:
                case HdpChannelEventCode.ReconFail:
                case HdpChannelEventCode.ProxyErrFail:
                    newState = HdpConnectionState.Faulted;
                    // The start wait ends with false, and StartInternalAsync then reports an
                    // authentication failure.
                    _connectTcs?.TrySetResult(false);
                    break;
                case HdpChannelEventCode.Failed:
                case HdpChannelEventCode.Discon:
                case HdpChannelEventCode.AuthOut:
                case HdpChannelEventCode.Heart:
                    // A Heart event is handled the same way as a disconnect.
                    newState = HdpConnectionState.Connecting;
                    CancelAllPending("连接断开，正在重连...");
                    break;
                default:
                    newState = _state;
                    break;
            }

            // SetState logs only real changes, but the event below is raised for every native
            // event, including unchanged states.
            SetState(newState);

            try
            {
                // Handler exceptions are swallowed so they do not propagate back into the native
                // caller.
                ConnectionStateChanged?.Invoke(this, new HdpConnectionEventArgs
                {
                    State = newState,
                    NativeCode = code,
                    AuthError = authErr,
                    Message = msg,
                    Endpoint = ep,
                    ChannelIndex = channel
                });
            }
            catch { /* ignored */ }
        }

        private void OnRecvNative(
            int channel, nint ctx,
            ushort funcId,
            ushort seqId,
            byte dataType,
            nint traceIdPtr, int traceIdLen,
            nint dataPtr, int dataLen)
        {
            // Both values are copied into managed objects before anything else, so later use does
            // not depend on the native buffers.
            string traceId = HdpNative.PtrToStringUtf8(traceIdPtr, traceIdLen);
            byte[] data = HdpNative.PtrToBytes(dataPtr, dataLen);

            try
            {
                // 判断是否为推送消息（func_id 含 PUSH 位）
                if (GatewayPacket.IsPush(funcId))
                {
                    RaiseTransparentReceived(PushReceived, channel, funcId, seqId, dataType, traceId, data);
                    return;
                }

                // 查找挂起的请求
                if (_pending.TryRemove(seqId, out var pending))
                {
                    pending.Tcs.TrySetResult(new HdpResponse
                    {
                        SeqId = seqId,
                        DataType = (UnifiedGwDataType)dataType,
                        TraceId = traceId,
                        RawData = data,
                        IsHeartbeat = GatewayPacket.IsHeartbeat(funcId)
                    });
                    pending.Dispose();
                    return;
                }

                // 无匹配挂起请求——作为通用响应转发
                RaiseTransparentReceived(ResponseReceived, channel, funcId, seqId, dataType, traceId, data);
            }
            catch (Exception ex)
            {
                // Errors are logged instead of thrown, so they do not propagate back into the
                // native caller.
                HdpLogger.instance.Logger?.Error($"[HdpClient] OnRecvNative error: {ex}");
            }
        }

        private void RaiseTransparentReceived(
            EventHandler<HdpPushEventArgs>? handler,
            int channel, ushort funcId, ushort seqId, byte dataType, string traceId, byte[] data)
        {
            // With no subscribers, no event arguments are built.
            if (handler == null)
                return;
            try
            {
                handler(this, new HdpPushEventArgs
                {
                    ChannelIndex = channel,
                    SeqId = seqId,
                    FuncFlags = funcId,
                    DataType = (UnifiedGwDataType)dataType,
                    TraceId = traceId,
                    RawData = data
                });
            }
            catch { /* ignored */ }
        }

        private void OnRtnNative(
            int channel, nint ctx,
            nint head, int headLen,
            nint body, int bodyLen,
            nint metrics)
        {
            // Push frames are always reported with code Ok and IsPush set. Head and body are
            // copied before the event runs.
            var h = HdpNative.PtrToBytes(head, headLen);
            var b = HdpNative.PtrToBytes(body, bodyLen);
            try
            {
                GmsPushReceived?.Invoke(this, new HdpGmsResponseEventArgs
                {
                    ChannelIndex = channel,
                    Code = HdpResponseCode.Ok,
                    IsPush = true,
                    Head = h,
                    Body = b
                });
            }
            catch { /* ignored */ }
        }

        private void OnRspNative(
            int channel, nint ctx,
            int contextId,
            HdpResponseCode code,
            nint head, int headLen,
            nint body, int bodyLen,
            nint metrics)
        {
            // The GMS response keeps the native contextId and code, so subscribers can match it
            // with SendCommonRequest.
            var h = HdpNative.PtrToBytes(head, headLen);
            var b = HdpNative.PtrToBytes(body, bodyLen);
            try
            {
                GmsResponseReceived?.Invoke(this, new HdpGmsResponseEventArgs
                {
                    ChannelIndex = channel,
                    ContextId = contextId,
                    Code = code,
                    IsPush = false,
                    Head = h,
                    Body = b
                });
            }
            catch { /* ignored */ }
        }

        // --------------------------------------------------------
        //                      私有辅助方法
        // --------------------------------------------------------

        /// <summary>分配 seq_id，范围 1-65535（0 不允许，预留给推送服务）。</summary>
        private ushort AllocateSeqId()
        {
            if (_pending.Count >= _options.MaxPendingRequests)
                return 0; // 返回 0 表示失败

            int v;
            int newVal;
            do
            {
                v = _nextSeqId;
                newVal = unchecked((ushort)(v + 1));
                if (newVal == 0)
                    newVal = 1; // 跳过 0，预留给推送服务
            }
            while (Interlocked.CompareExchange(ref _nextSeqId, newVal, v) != v);

            return unchecked((ushort)v);
        }

        private void SetState(HdpConnectionState newState)
        {
            // Transitions to the same state are skipped, so only real changes are logged.
            if (_state == newState) return;
            HdpLogger.instance.Logger?.Info($"[HdpClient] {_state} → {newState}");
            _state = newState;
        }

        private void CancelAllPending(string reason)
        {
            // ConcurrentDictionary allows removing entries while enumerating. TryRemove ensures an
            // entry that another path takes at the same moment is completed only once.
            foreach (var kvp in _pending)
            {
                if (_pending.TryRemove(kvp.Key, out var pending))
                {
                    pending.Tcs.TrySetException(new HdpException(reason));
                    pending.Dispose();
                }
            }
        }

        /// <summary>检查客户端是否已释放，若已释放记录错误日志并返回 false。</summary>
        private bool CheckDisposed()
        {
            if (_disposed)
            {
                HdpLogger.instance.Logger?.Error("[HdpClient] 客户端已释放，无法执行操作");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查客户端是否已连接就绪（Connected 或 Authenticated 状态）。
        /// 未就绪时记录错误日志并返回 false。
        /// </summary>
        private bool CheckReady()
        {
            // Connected is accepted as well, so sends are allowed before authentication has
            // finished.
            if (_state != HdpConnectionState.Authenticated && _state != HdpConnectionState.Connected)
            {
                HdpLogger.instance.Logger?.Error($"[HdpClient] 客户端未就绪，当前状态: {_state}");
                return false;
            }
            return true;
        }

        // --------------------------------------------------------
        //                      挂起请求
        // --------------------------------------------------------

        private sealed class PendingRequest : IDisposable
        {
            public ushort SeqId;
            public string TraceId = string.Empty;
            public TaskCompletionSource<HdpResponse> Tcs = null!;
            public CancellationTokenSource TimeoutCts = null!;

            /// <summary>
            /// Only the timeout CancellationTokenSource is disposed. The task source itself must
            /// already have been completed by the caller.
            /// </summary>
            public void Dispose()
            {
                TimeoutCts?.Dispose();
            }
        }

        // --------------------------------------------------------
        //                      内部私有辅助类
        // --------------------------------------------------------

        /// <summary>将字符串编码后复制到非托管内存，供原生 SDK 读取。</summary>
        private sealed partial class HdpStringHandle : IDisposable
        {
            /// <summary>
            /// A null or empty string gives a zero pointer and length 0.
            /// </summary>
            public nint Ptr { get; }
            public int ByteLength { get; }

            public HdpStringHandle(string? s)
                : this(s, Encoding.UTF8)
            {
            }

            public HdpStringHandle(string? s, Encoding encoding)
            {
                if (string.IsNullOrEmpty(s))
                {
                    Ptr = IntPtr.Zero;
                    ByteLength = 0;
                    return;
                }

                // ByteLength counts encoded bytes, not characters. For example, one Chinese
                // character is 3 bytes in UTF-8 and 2 in gb2312.
                byte[] bytes = encoding.GetBytes(s);
                ByteLength = bytes.Length;
                // The bytes are placed in unmanaged memory from AllocHGlobal, so the native SDK
                // reads a buffer the GC does not move.
                Ptr = Marshal.AllocHGlobal(ByteLength);
                Marshal.Copy(bytes, 0, Ptr, ByteLength);
            }
        }

        /// <summary>将字节数组复制到非托管内存，供原生 SDK 读取。</summary>
        private sealed partial class HdpByteHandle : IDisposable
        {
            public nint Ptr { get; }
            public int ByteLength { get; }

            public HdpByteHandle(byte[]? data)
            {
                // A null or empty array gives a zero pointer and length 0, with no allocation.
                if (data == null || data.Length == 0)
                {
                    Ptr = IntPtr.Zero;
                    ByteLength = 0;
                    return;
                }

                ByteLength = data.Length;
                Ptr = Marshal.AllocHGlobal(ByteLength);
                Marshal.Copy(data, 0, Ptr, ByteLength);
            }
        }
    }
}
