/*
 * Generic base for HDP clients that owns one HdpClient, its connect and disconnect, and a
 * background loop for pushes. ConnectAsync builds options, lets the subclass fill them, creates or
 * reuses the client, then starts it and the push loop. Subclasses receive protocol events on HDP
 * callbacks and only queue pushes there with EnqueuePush, and an unbounded channel carries them to
 * ProcessPushTaskAsync, which calls ProcessPushData one item at a time. The loop is cancelled
 * through a shared CancellationTokenSource that StopPushTask swaps for a fresh one; Disconnect,
 * ForceDisconnect and Dispose all cancel the loop before stopping the client.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using TalreVel;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Events;
using Weldalio.Core.Interfaces.Auth;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// HDP 协议客户端基类：负责 HDP 初始化、连接与 PUSH 后台消费队列编排
    /// 继承者专注于“登录参数 + CommonRequest/Response/Push 协议绑定 + Pack 转换”
    /// </summary>
    public abstract class HdpBinaryPackClientBase<TPushItem> : Base.IBinaryPackClient, IDisposable where TPushItem : class
    {
        /// <summary>
        /// HDP客户端实例
        /// </summary>
        protected HdpClient _hdpClient;

        /// <summary>
        /// 服务器地址
        /// </summary>
        protected string _host;

        /// <summary>
        /// 服务器端口
        /// </summary>
        protected int _port;

        /// <summary>
        /// Set by the first Dispose, so any later Dispose call returns at once.
        /// </summary>
        private bool _disposed;

        // 后台推送 Task 与取消令牌
        private Task _pushTask = Task.CompletedTask;
        /// <summary>
        /// Replaced by StopPushTask after each cancel; the push loop reads its token once when it
        /// starts, so each run of the loop belongs to one token source.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();

        // 推送消息队列：HDP 回调仅入队，后台 Task 消费
        private readonly Channel<TPushItem> _pushChannel = Channel.CreateUnbounded<TPushItem>();

        /// <summary>
        /// 协议版本（继承者可覆盖；GMS/AMS Request 需要使用）
        /// </summary>
        protected virtual HdpLicenseVersion Version { get; set; } = HdpLicenseVersion.PRO_TARIFF_10;

        /// <summary>
        /// 认证令牌
        /// </summary>
        public IAuthToken AuthToken { get; set; }

        /// <summary>
        /// 数据会话对象
        /// </summary>
        public IDataSession Sesseion { get; set; }

        /// <summary>
        /// 判定是否已经连接（HDP 底层 Ready 表示三次握手 + 认证均完成）
        /// </summary>
        public virtual bool IsConnected => _hdpClient != null && _hdpClient.State == HdpConnectionState.Authenticated;

        /// <summary>
        /// 判定当前连接
        /// </summary>
        public virtual IPEndPoint CurrentEndPoint
            => string.IsNullOrEmpty(_host) || _port <= 0 || !IPAddress.TryParse(_host, out var address) ? null : new IPEndPoint(address, _port);

        /// <summary>
        /// 连接断开事件
        /// </summary>
        public event Base.DisconnectedEventHandler Disconnected;

        /// <summary>
        /// 心跳包接收事件
        /// </summary>
        public event Base.PackReceivedEventHandler HeartBeatReceived;

        /// <summary>
        /// 数据包接收事件
        /// </summary>
        public event Base.PackReceivedEventHandler DataPackReceived;

        protected void RaiseDisconnected() => Disconnected?.Invoke(this);

        protected void RaiseHeartBeat(Base.PackReceivedEventArgs e) => HeartBeatReceived?.Invoke(e);

        protected void RaiseDataPackReceived(Base.PackReceivedEventArgs e) => DataPackReceived?.Invoke(e);

        /// <summary>
        /// 按 <see cref="HdpClientOptions"/> 创建（或复用）HdpClient，并挂载钩子
        /// </summary>
        protected virtual HdpClient GetHdpClient(HdpClientOptions options)
        {
            // The client is created only on the first call, so handlers are attached once; later
            // connects reuse it and only swap in the new options.
            if (_hdpClient == null)
            {
                _hdpClient = new HdpClient(options);
                _hdpClient.ConnectionStateChanged += OnHdpConnectionStateChanged;
                SubscribeClientEvents(_hdpClient);
            }
            else
            {
                _hdpClient.Options = options;
            }
            return _hdpClient;
        }

        /// <summary>
        /// 连接到服务器（标准 HDP 三次握手 + 首包认证），直接复用框架返回的联通信息
        /// </summary>
        public virtual async Task<DnsOrConnectInfo> ConnectAsync(string host, int port)
        {
            // MaxPacketSize is set before ConfigureOptions runs, so a subclass can still override
            // it there.
            var options = new HdpClientOptions
            {
                MaxPacketSize = AdvFramework.CMDBUFSIZE
            };
            ConfigureOptions(options);
            GetHdpClient(options);

            // _host/_port 先赋值，便于后续 OnConnecting 里输出日志时拿到真实目标
            _host = host ?? string.Empty;
            _port = port;

            // The connect info starts as success, and only an exception from StartAsync changes
            // its ErrCode, to the exception message.
            var connectInfo = CreateConnectInfo(host, port);
            OnConnecting(host, port);

            try
            {
                // The push loop starts only if StartAsync does not throw; the Authenticated state
                // change starts it too, and StartPushTask ignores the second call while a loop is
                // running.
                await _hdpClient.StartAsync(host, port);
                StartPushTask();
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so callers see the failure only through ErrCode
                // and the log.
                connectInfo.ErrCode = ex.Message;
                Logger.Error(Constant.ExceptionErrorMessage + GetType().Name + ex.Message, true);
            }

            return connectInfo;
        }

        /// <summary>
        /// 挂载协议专属事件（HdpClient 已创建但 Start/Stop 尚未调用）
        /// 继承者订阅 CommonResponse/Push 等
        /// </summary>
        protected abstract void SubscribeClientEvents(HdpClient client);

        /// <summary>
        /// 解绑协议专属事件（Dispose 路径；沿用 Stop 路径会把现有 handler 遗失）
        /// </summary>
        protected abstract void UnsubscribeClientEvents(HdpClient client);

        /// <summary>
        /// 按继承者需要的协议拼装 <see cref="HdpClientOptions"/>（传输/安全/校验/凭证）
        /// </summary>
        protected abstract void ConfigureOptions(HdpClientOptions options);

        /// <summary>
        /// 处理一条已出队的推送
        /// </summary>
        protected abstract void ProcessPushData(TPushItem item);

        public abstract Base.PackTimeStamps SendPackAsync(IBinaryPack pack);

        public abstract Base.PackTimeStamps SendPackAsync(DataRequest request);

        protected virtual void OnConnecting(string host, int port)
        {
            Logger.ConnectInfo(
                string.Format(AdvFramework.ConnectingLogFormat, GetType().Name, host, port),
                host, Constant.ConcateWelreTro);
        }

        /// <summary>
        /// 创建默认（成功）的联通信息
        /// </summary>
        protected virtual DnsOrConnectInfo CreateConnectInfo(string host, int port)
            => new DnsOrConnectInfo { ErrCode = TCPConnectErrorType.Success.ToString() };

        private void OnHdpConnectionStateChanged(object sender, HdpConnectionEventArgs e)
        {
            try
            {
                // A subclass exception is logged here so that an Authenticated state still starts
                // the push loop below.
                OnConnectionState(e);
            }
            catch (Exception ex)
            {
                Logger.Error(Constant.ExceptionErrorMessage + GetType().Name + AdvFramework.ConnectionStateChangeFailedFormat + ex.Message, true);
            }

            if (e.State == HdpConnectionState.Authenticated)
            {
                StartPushTask();
            }
        }

        /// <summary>
        /// 连接状态转移处理
        /// </summary>
        protected abstract void OnConnectionState(HdpConnectionEventArgs e);

        /// <summary>
        /// 由 HDP 回调把待派发的推送入队（BCL Channel.Writer.WriteAsync；包已解码，用于后台 Task 消费）
        /// </summary>
        protected void EnqueuePush(TPushItem item)
        {
            // Null items are dropped, and so are items arriving while the current token source is
            // cancelled.
            if (item == null || _cts.IsCancellationRequested)
            {
                return;
            }

            // On an unbounded channel the write does not wait for space, and its returned task is
            // not awaited.
            _pushChannel.Writer.WriteAsync(item);
        }

        /// <summary>
        /// 启动后台推送处理 Task：常驻轮询 Channel.Reader.WaitToReadAsync，消费并分发
        /// 幂等：Task 已完成时才启动
        /// </summary>
        protected void StartPushTask()
        {
            // While a loop is still running this does nothing, so the calls from ConnectAsync and
            // the state handler together start a single loop.
            if (_pushTask.IsCompleted)
            {
                // Unwrap yields the inner task, so IsCompleted turns true only once the loop has
                // ended.
                _pushTask = Task.Factory.StartNew(async () => await ProcessPushTaskAsync(), TaskCreationOptions.LongRunning).Unwrap();
            }
        }

        /// <summary>
        /// 后台推送处理任务：从 Channel.Reader 常驻取包并分发
        /// Reader 自带 CancellationToken，取消触发时异常静默退出
        /// </summary>
        private async Task ProcessPushTaskAsync()
        {
            try
            {
                // Channel.WaitToReadAsync：有数据立即返回，无数据阻塞；TryRead 消费一条处理一条
                var token = _cts.Token;
                // Once the token is cancelled, WaitToReadAsync throws OperationCanceledException
                // and the loop ends through the catch below; the inner TryRead loop drains
                // whatever is queued before waiting again.
                while (await _pushChannel.Reader.WaitToReadAsync(token))
                {
                    while (_pushChannel.Reader.TryRead(out var item))
                    {
                        try
                        {
                            // Each item runs in its own try, so a failing item is logged and the
                            // next one is still read.
                            ProcessPushData(item);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(Constant.ExceptionErrorMessage + GetType().Name + AdvFramework.PushDataProcessFailedFormat + ex.Message, true);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // 取消触发：Reader 带取消令牌，由 Dispose / Stop 主动取消，静默退出
            }
            catch (Exception ex)
            {
                // 意外异常：记录后退出，由下一次 OnConnectionState / StartPushTask 重新拉起
                Logger.Error(Constant.ExceptionErrorMessage + ex.Message, true);
            }
        }

        /// <summary>
        /// 取消推送 Task 并重建 TokenSource，保证 Channel 状态干净
        /// </summary>
        protected void StopPushTask()
        {
            try
            {
                // Cancelling ends the running loop at its next wait, and the new token source lets
                // EnqueuePush and the next StartPushTask work again; items already queued stay in
                // the channel for the next loop.
                _cts.Cancel();
                _cts.Dispose();
                _cts = new CancellationTokenSource();
            }
            catch (Exception ex)
            {
                Logger.Error(Constant.ExceptionErrorMessage + GetType().Name + AdvFramework.StopPushTaskFailedFormat + ex.Message, true);
            }
        }

        /// <summary>
        /// 优雅关闭连接
        /// </summary>
        public virtual void Disconnect() => DisconnectCore(TimeSpan.FromSeconds(5));

        /// <summary>
        /// 强制关闭连接
        /// </summary>
        public virtual void ForceDisconnect() => DisconnectCore(TimeSpan.FromMilliseconds(100));

        /// <summary>
        /// 优雅关闭：先取消推送 Task，再停 HDP（发 FIN + drain + 线程 join）
        /// </summary>
        private void DisconnectCore(TimeSpan timeout)
        {
            // The push loop's token is cancelled before the client is stopped; the loop leaves at
            // its next wait for data.
            StopPushTask();
            if (_hdpClient != null)
            {
                try
                {
                    // Wait returns after at most the timeout, 5 s for Disconnect and 100 ms for
                    // ForceDisconnect, without cancelling a stop still in progress; a failed stop
                    // surfaces as an AggregateException and is logged.
                    _hdpClient.StopAsync().Wait(timeout);
                }
                catch (Exception ex)
                {
                    Logger.Error(Constant.ExceptionErrorMessage + GetType().Name + AdvFramework.StopAsyncFailedFormat + ex.Message, true);
                }
            }
        }

        /// <summary>
        /// 绑定事件（对外 BindEvent 入口，由继承者实现是否转发）
        /// </summary>
        public virtual void BindEvent(string type, ResponsedEventHandler handler)
        {
        }

        /// <summary>
        /// 释放客户端（IBinaryPackClient 契约方法）
        /// </summary>
        public virtual void Release() => Dispose();

        public void Dispose()
        {
            // The flag makes Dispose run its body once, however often it is called.
            if (_disposed)
                return;

            _disposed = true;

            StopPushTask();
            if (_hdpClient != null)
            {
                // Handlers are detached before the client is disposed, so events it raises
                // afterwards no longer reach this object.
                _hdpClient.ConnectionStateChanged -= OnHdpConnectionStateChanged;
                UnsubscribeClientEvents(_hdpClient);
                _hdpClient.Dispose();
                _hdpClient = null;
            }

            // Clearing the public events drops every outside subscriber.
            Disconnected = null;
            HeartBeatReceived = null;
            DataPackReceived = null;

            // The subclass hook runs after the client has been disposed and set to null.
            OnDisposed();

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose 尾声钩子；默认无动作
        /// </summary>
        protected virtual void OnDisposed()
        {
        }
    }
}
