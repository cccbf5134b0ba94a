/*
 * Drives a GMS SessionClient and adapts its traffic to an IDataSession. ConnectAsync records the
 * endpoint, asks the session to connect, and waits on a semaphore that the first connect-result
 * callback releases after it reports a login result; a successful result also starts the push
 * loop. Ordinary responses go straight from OnDataReceived to NotifyResponse. Push packs are
 * queued on an unbounded channel and drained on a separate task by ProcessPushData, which can
 * route them through a handler chosen by service type. Outgoing requests carry the request's
 * InstanceID as their context id.
 */
using CSharpGMS.Business.Core.Define;
using CSharpGMS.Business.Events;
using CSharpGMS.Business.Resposne;
using CSharpGMS.Business.Session;
using CSharpGMS.Business.Session.Enum;
using Weldalio.Api.Quotes.Protocols;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Events;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.Protocols.Base;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Weldalio.Core.Protocols.Slot.GMS
{
    public sealed class GmsBinaryPackClient : IBinaryPackClient
    {
        private bool _disposed = false; // To detect redundant calls
        /// <summary>
        /// Starts as a completed task, so the first call to StartPushTask launches the drain loop.
        /// </summary>
        private Task _pushTask = Task.CompletedTask;
        /// <summary>
        /// Cancelled and disposed in StopPushTask. OnNotifyDataPush checks it so that nothing is
        /// queued once it has been cancelled.
        /// </summary>
        private CancellationTokenSource _cancelSource = new CancellationTokenSource();
        /// <summary>
        /// Unbounded, so the session's push callback never waits on a slow consumer; packs pile up
        /// until the loop drains them.
        /// </summary>
        private Channel<ResponsePack> _pushChannel = Channel.CreateUnbounded<ResponsePack>();		
        private readonly SessionClient _session = new SessionClient();
        /// <summary>
        /// Maps a handler type name to the handler bound with BindEvent. A second bind under the
        /// same name replaces the first.
        /// </summary>
        private Dictionary<string, ResponsedEventHandler> ResponseHandlers { get; set; } = new Dictionary<string, ResponsedEventHandler>();
        /// <summary>
        /// Maps a GMS service type to the handler type name registered with RegisterPushHandler.
        /// ProcessPushData chains the two lookups.
        /// </summary>
        private Dictionary<int, string> ServerTypePushDic { get; set; } = new Dictionary<int, string>();
       
        /// <summary>
        /// Initial count 0 and maximum 1, so ConnectAsync blocks until a connect result releases it
        /// or the timeout ends.
        /// </summary>
        private SemaphoreSlim ConnectedEvent { get; } = new SemaphoreSlim(0, 1);
        public IDataSession Sesseion { get; set; }

        /// <summary>
        /// 連線狀態
        /// </summary>
        public bool IsConnected => _session.IsConnected;

        /// <summary>
        /// gms 主動 斷線事件
        /// </summary>
        public event DisconnectedEventHandler Disconnected;

        public event PackReceivedEventHandler HeartBeatReceived;

        public IPEndPoint CurrentEndPoint { get; private set; }

        public IAuthToken AuthToken { get; set; }

        public GmsBinaryPackClient()
        {
            // Multicast handlers run in the order added. OnConnectEventNofity therefore logs
            // before OnConnectResultNofity sets the login result.
            _session.Conneced += OnConnectEventNofity;
            _session.Conneced += OnConnectResultNofity;
            _session.DataPackReceived += OnDataReceived;
            _session.PushHandler += OnNotifyDataPush;
        }

        /// <summary>
        /// Runs after the session is disposed. It stops the push loop, detaches the connect
        /// handlers and drops this client's own subscribers.
        /// </summary>
        private void ReleaseEvents()
        {
            StopPushTask();

            _session.Conneced -= OnConnectEventNofity;
            _session.Conneced -= OnConnectResultNofity;

            Disconnected = null;
            HeartBeatReceived = null;
        }

        /// <summary>
        /// Cancelling wakes the loop's WaitToReadAsync with OperationCanceledException, which ends
        /// it quietly. Any exception from cancel or dispose is logged, not thrown.
        /// </summary>
        private void StopPushTask()
        {
            try
            {
                _cancelSource.Cancel();
                _cancelSource.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error("StopPushTask : " + ex.Message);
            }
        }

        private void StartPushTask()
        {
            // A new loop is started only when the last one has finished, so repeated successful
            // connects do not start a second loop over a running one.
            if (_pushTask.IsCompleted)
            {
                _pushTask = Task.Factory.StartNew
                (() => { StartPushHandleLoop(); },
                TaskCreationOptions.LongRunning);
            }
        }

        /// <summary>
        /// Drains every pack that is ready now. An exception from one pack is logged, and the loop
        /// moves on to the next pack.
        /// </summary>
        private void TryProcessHandlePushData()
        {
            while (_pushChannel.Reader.TryRead(out var data))
            {
                if (data != null)
                {
                    try
                    {
                        ProcessPushData(data);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("ProcessPushData : " + ex.Message);
                    }
                }
            }
        }

        private async Task StartPushHandleLoop()
        {
            try
            {
                var token = _cancelSource.Token;
                // WaitToReadAsync returns false once the writer is completed and throws when the
                // token is cancelled; either way the loop ends.
                while (await _pushChannel.Reader.WaitToReadAsync(token) && !token.IsCancellationRequested)
                {
                    TryProcessHandlePushData();
                }
            }
            catch (OperationCanceledException)
            {

            }
        }

        private void OnConnectResultNofity(ConnectMessageEventArgs e)
        {
            // Detaches itself on its first call, so only the first connect result this client
            // receives sets a login result or releases the semaphore.
            _session.Conneced -= OnConnectResultNofity;

            var connectCode = (int)e.Code;

            Logger.Info($"receive connect result changed code:{connectCode}");
            // Returns before Release when the semaphore is already at its maximum of 1, where
            // Release would throw SemaphoreFullException.
            if (this.ConnectedEvent.CurrentCount == 1) return;
            if (e.Code == SessoionEvent.Success)
            {
                // A VerifyCode of "0" marks success. The failure branch passes the numeric connect
                // code instead.
                this.Sesseion.SetLoginResult(new LoginResult(new Dictionary<string, string>
                {
                    {"VerifyCode","0" }
                }));
                ConnectedEvent.Release();
                StartPushTask();
            }
            else if (e.Code == SessoionEvent.ConnectFailed)
            {
                this.Sesseion.SetLoginResult(new LoginResult(new Dictionary<string, string>
                {
                    {"VerifyCode",$"{connectCode}" }
                }));

                // Also released on failure, so ConnectAsync returns without waiting for the full
                // timeout.
                ConnectedEvent.Release();

                if (e.ErrorType == GmsConnectErrorType.TryTSSTimeOut)
                {
                    this.Sesseion.NotifyEvent(new Weldalio.Api.Quotes.Protocols.Events.NotifyEventArgs() { Code = Core.Interfaces.NotifyEvents.ConnectionFailed });
                }
            }
            else
            {
                Logger.Info("gms session other type");
            }
        }

        private void OnConnectEventNofity(ConnectMessageEventArgs e)
        {
            var connectCode = (int)e.Code;
            var resStr = e.Code == SessoionEvent.Success ? "success" : "failed";
            // Relies on CurrentEndPoint, which ConnectAsync sets before calling Connect. A connect
            // event raised without that call would find it null.
            var currentIp = CurrentEndPoint.Address.ToString();

            Logger.ConnectInfo($"GMS connect {currentIp}:{CurrentEndPoint.Port} {resStr} Code={connectCode}", currentIp, "GMS");
            if (e.Code == SessoionEvent.Success ||
                (e.ErrorType != GmsConnectErrorType.ConnectTimeOut && e.ErrorType != GmsConnectErrorType.DnsParseFailed))
            {
                var hostHealthErrorMessage = System.Text.Json.JsonSerializer.Serialize(new
                {
                    ErrType = e.ErrorType.ToString(),
                    ErrMessage = e.Message,
                    IpPort = $"{currentIp}:{CurrentEndPoint.Port}"
                });
            }
        }


        private void OnDataReceived(ResponsePack e)
        {
            // Responses are built with isPushPack false. Their InstanceID, taken from the pack's
            // context id, lets the session match them to pending requests.
            var response = new DataResponseSlot() { ReceiveTime = DateTime.Now };
            var wrapper = new GmsBinaryPack();
            wrapper.ImportPack(e);
            response.FromBinaryPack(wrapper);
            this.Sesseion.NotifyResponse(response);
        }

        private void ProcessPushData(ResponsePack pack)
        {
            var response = new DataResponseSlot(true) { ReceiveTime = DateTime.Now };
            var wrapper = new GmsBinaryPack();
            wrapper.ImportPack(pack);
            response.FromBinaryPack(wrapper);

            // Both lookups must hit: the service type must be registered and its type name must
            // have a bound handler. Otherwise the pack is pushed unchanged.
            if (ServerTypePushDic.TryGetValue(pack.Head.ServiceType, out string type)
                && ResponseHandlers.TryGetValue(type, out var handler))
            {
                handler?.Invoke(response);
                // Reading PushKey parses the body here. A handled pack is forwarded only when its
                // key lists at least one sub-share key; an exception is caught by the draining
                // loop.
                if (response.PushKey.SubShareKey.Count > 0)
                {
                    this.Sesseion.NotifyPush(response);
                }
            }
            else
            {
                this.Sesseion.NotifyPush(response);
            }
        }

        private void OnNotifyDataPush(ResponsePack e)
        {
            if (e.IsPushPack && !_cancelSource.IsCancellationRequested)
            {
                // The write is not awaited. On an unbounded channel it finishes at once unless the
                // writer has been completed.
                _pushChannel.Writer.WriteAsync(e);
            }
        }

        /// <summary>Opens a connection to a remote host and a port number.</summary>
        /// <param name="host">
        /// The host name or IP address of the remote host.
        /// </param>
        /// <param name="port">The port number of the remote host.</param>
        /// <returns>The result of the connecting.</returns>
        public async Task<DnsOrConnectInfo> ConnectAsync(string host, int port)
        {
            // The result always carries the Success code, including when the arguments are
            // rejected just below.
            var connInfo = new DnsOrConnectInfo() { ErrCode = TCPConnectErrorType.Success.ToString() };
            // An empty host or a non-positive port returns without connecting and without waiting.
            if (string.IsNullOrEmpty(host) || port <= 0)
            {
                return connInfo;
            }

            Logger.ConnectInfo($"GMS is connecting {host}:{port}", host, "GMS");

            // The host must be a literal IP address, since IPAddress.Parse throws FormatException
            // on a host name.
            this.CurrentEndPoint = new IPEndPoint(IPAddress.Parse(host), port);

            _session.Connect(new ServerInfoModel
            {
                ServerList = new System.Collections.Generic.List<Server>()
                {
                    new Server()
                    {
                        Name = host
                    }
                },
                Sites = new System.Collections.Generic.List<Site>()
                {
                   new Site(){
                       Host=host,
                       Port=port
                   }
                }
            });

            // Waits up to the configured timeout. The result of the wait is not checked, so a
            // timeout returns the same info as a success.
            await ConnectedEvent.WaitAsync(BinaryPackClientDefines.ConnectTimeout);
            return connInfo;
        }

        /// <summary>Disconnect from the remote host.</summary>   
        public void Disconnect()
        {
            _session.Dispose();
        }

        //kicked
        public void ForceDisconnect()
        {
            _session.Dispose();
        }

        /// <summary>
        /// 發送推送 相應 了 只會用到pushmsg
        /// </summary>
        /// <param name="pack"></param>
        /// <returns></returns>
        public PackTimeStamps SendPackAsync(BinaryPack pack)
        {
            return new PackTimeStamps
            {
                BeforeSendDateTime = DateTime.Now,
                AfterSendDateTime = DateTime.Now
            };
        }

        public PackTimeStamps SendPackAsync(DataRequest request)
        {
            PackTimeStamps packTimeStamps = new PackTimeStamps();
            packTimeStamps.BeforeSendDateTime = DateTime.Now;

            // The unboxing cast requires the stored RequestID to be a boxed ushort; any other
            // boxed type throws InvalidCastException.
            var request_type = (ushort)request.ApiParameters[ProtocolDefine.RequestID];

            // The InstanceID becomes the context id. GmsBinaryPack turns it back into InstanceID
            // when the response arrives.
            var contextId = new IntPtr(request.InstanceID);

            // The "N" format gives 32 hex digits with no hyphens.
            var traceId = Guid.NewGuid().ToString("N");

            // Both ids are written back into the request's parameters so callers can read the
            // values that were sent.
            request.ApiParameters[ProtocolDefine.ContextId]= contextId;

            request.ApiParameters[ProtocolDefine.TraceId]= traceId;

            // The send call is synchronous here, so the two timestamps bracket only this call.
            _session.SendRequest(request_type, request.RequestString, contextId, traceId);

            packTimeStamps.AfterSendDateTime = DateTime.Now;

            return packTimeStamps;
        }

        /// <summary>
        /// Idempotent through _disposed. The session is disposed before ReleaseEvents cancels the
        /// push loop.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _session.Dispose();
                ReleaseEvents();

                _disposed = true;
            }
        }

        /// <summary>
        /// Pairs with RegisterPushHandler: push packs reach this handler only when a service type
        /// is mapped to the same type name.
        /// </summary>
        public void BindEvent(string type, ResponsedEventHandler handler)
        {
            ResponseHandlers[type] = handler;
        }

        /// <summary>
        /// Mapping a service type again replaces its earlier type name.
        /// </summary>
        public void RegisterPushHandler(int serviceType, string type)
        {
            ServerTypePushDic[serviceType] = type;
        }

        public void Release()
        {
            this.Dispose();
        }
    }
}
