/*
 * Adapts a GMS SessionClient to the IBinaryPackClient contract. It connects to one host and port,
 * sends requests tagged with a context pointer and a trace id, and turns incoming packs into
 * DataResponseSlot objects for the IDataSession in Sesseion. When a connection is made, the
 * session client's Conneced event reaches OnConnectResult, which records a login result, releases
 * the semaphore that ConnectAsync waits on and starts a long-running push loop. Ordinary data
 * packs go to the session straight from their callback. Push packs are queued in an unbounded
 * channel, and that loop drains them and routes each one through the maps filled by
 * RegisterPushHandler and BindEvent. Sesseion must be set before any packs or connect results
 * arrive.
 */
using CSharpGMS.Business.Session;
using CSharpGMS.Business.Session.Enum;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.Protocols.Base;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Weldalio.Core.Protocols.Slot.GMS
{
    using CSharpGMS.Business.Resposne;
    using Weldalio.Api.Quotes.Protocols.Api;

    public sealed class GmsBinaryPackClient : IBinaryPackClient
    {
        #region variables

        /// <summary>
        /// The task starts out completed, so the first StartPushTask call sees IsCompleted and
        /// launches the loop.
        /// </summary>
        private Task pushTask = Task.CompletedTask;

        private CancellationTokenSource pushCancellation = new CancellationTokenSource();
        /// <summary>
        /// The channel is unbounded, so it accepts every write while it is open. The receive
        /// callback never blocks, and a slow handler only lets the queue grow.
        /// </summary>
        private Channel<ResponsePack> pushChannel = Channel.CreateUnbounded<ResponsePack>();

        private readonly SessionClient sessionClient = new SessionClient();

        private bool disposed = false;
        #endregion

        public GmsBinaryPackClient()
        {
            // Both handlers are subscribed to the same event and run in the order they were added.
            // OnConnectStatus logs every connect event, while OnConnectResult detaches itself and
            // so handles only the first one.
            sessionClient.Conneced += OnConnectStatus;
            sessionClient.Conneced += OnConnectResult;
            sessionClient.DataPackReceived += OnDataPackReceived;
            sessionClient.PushHandler += OnPushReceived;
        }

        /// <summary>
        /// Push routing happens in two steps. PushTypes maps a pack's service type to a type key,
        /// and EventHandlers maps that key to a handler. For example, after RegisterPushHandler(5,
        /// "trend") and BindEvent("trend", h), a push pack with ServiceType 5 reaches h.
        /// </summary>
        private Dictionary<string, ResponsedEventHandler> EventHandlers { get; set; } = new();

        private Dictionary<int, string> PushTypes { get; set; } = new();

        public IDataSession Sesseion { get; set; }

        /// <summary>
        /// The semaphore has an initial count of 0 and a maximum of 1. ConnectAsync waits on it and
        /// OnConnectResult releases it once. The CurrentCount check there keeps a second Release
        /// from going past the maximum.
        /// </summary>
        private SemaphoreSlim ConnectSignal { get; } = new SemaphoreSlim(0, 1);

        public bool IsConnected => sessionClient.IsConnected;

        public IPEndPoint CurrentEndPoint { get; private set; }

        public IAuthToken AuthToken { get; set; }

        public event DisconnectedEventHandler Disconnected;

        public event PackReceivedEventHandler HeartBeatReceived;

        public event PackReceivedEventHandler DataPackReceived;

        #region private functions

        private void ReleaseResources()
        {
            // This cancels the push loop, detaches both connect handlers and drops every
            // subscriber of Disconnected and HeartBeatReceived.
            StopPushTask();
            sessionClient.Conneced -= OnConnectStatus;
            sessionClient.Conneced -= OnConnectResult;
            Disconnected = null;
            HeartBeatReceived = null;
        }

        private void StopPushTask()
        {
            try
            {
                // Cancelling ends the loop's pending WaitToReadAsync with an
                // OperationCanceledException, which PushLoopAsync swallows. Any exception raised
                // here is logged, not thrown.
                pushCancellation.Cancel();
                pushCancellation.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error("StopPushTask : " + ex.Message, true);
            }
        }

        private void StartPushTask()
        {
            // The check allows only one push loop at a time. A new loop starts only when the
            // previous task has finished.
            if (pushTask.IsCompleted)
            {
                pushTask = Task.Factory.StartNew(RunPushLoop, TaskCreationOptions.LongRunning);
            }
        }

        private void DrainPushQueue()
        {
            // TryRead empties every pack already queued without waiting, and null items are
            // skipped. Each pack has its own try/catch, so one failing pack is logged and the rest
            // of the queue is still handled.
            while (pushChannel.Reader.TryRead(out var item))
            {
                if (item != null)
                {
                    try
                    {
                        HandlePushPack(item);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("HandlePushPack : " + ex.Message, true);
                    }
                }
            }
        }

        private async Task PushLoopAsync()
        {
            try
            {
                CancellationToken token = pushCancellation.Token;
                // WaitToReadAsync returns false once the channel is completed, which ends the
                // loop. It throws when the token is cancelled, and the catch below turns that into
                // a normal exit.
                while (await pushChannel.Reader.WaitToReadAsync(token))
                {
                    // This covers cancellation that arrives after data is already readable. In
                    // that case the loop stops without draining the queued packs.
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                    DrainPushQueue();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void RunPushLoop()
        {
            PushLoopAsync();
        }

        private void OnConnectResult(CSharpGMS.Business.Events.ConnectMessageEventArgs args)
        {
            // The handler detaches itself right away, so only the first connect result sets the
            // login result and signals ConnectAsync.
            sessionClient.Conneced -= OnConnectResult;
            int num = (int)args.Code;
            Logger.Info($"receive connect result changed code:{num}", true);
            if (ConnectSignal.CurrentCount != 1)
            {
                if (args.Code == SessoionEvent.Success)
                {
                    // On success the session gets VerifyCode "0". On failure it gets the numeric
                    // SessoionEvent code as text. Any other code only writes a log line and leaves
                    // the semaphore unreleased, so ConnectAsync waits until its timeout.
                    Sesseion.SetLoginResult(new LoginResult(new Dictionary<string, string>
                    {
                        {
                            "VerifyCode",
                            "0"
                        }
                    }));
                    ConnectSignal.Release();
                    StartPushTask();
                }
                else if (args.Code == SessoionEvent.Failed)
                {
                    Sesseion.SetLoginResult(new LoginResult(new Dictionary<string, string>
                    {
                        {
                            "VerifyCode",
                            num.ToString()
                        }
                    }));
                    ConnectSignal.Release();
                    // The session is told about the version problem only for this error type.
                    // Other failures just record the login result.
                    if (args.ErrorType == GmsConnectErrorType.ClientVersionNotSupported)
                    {
                        Sesseion.NotifyEvent(new Weldalio.Api.Quotes.Protocols.Events.NotifyEventArgs
                        {
                            Code = NotifyEvents.ClientVersionIsSupport
                        });
                    }
                }
                else
                {
                    Logger.Info($"gms session other type", true);
                }
            }
        }

        private void OnConnectStatus(CSharpGMS.Business.Events.ConnectMessageEventArgs args)
        {
            int code = (int)args.Code;
            string result = args.Code == SessoionEvent.Success ? " success" : " failed";
            // This depends on ConnectAsync setting CurrentEndPoint before it calls Connect.
            string address = CurrentEndPoint.Address.ToString();
            Logger.ConnectInfo($"GMS connect {address}:{CurrentEndPoint.Port}{result} Code={code}", address, "GMS");
            // Failures from a connect timeout or cancellation are logged above but are not posted
            // as a performance record. Successes and all other failures are serialized and posted.
            if (args.Code != SessoionEvent.Success && (args.ErrorType == GmsConnectErrorType.ConnectTimeout || args.ErrorType == GmsConnectErrorType.ConnectCanceled))
            {
                return;
            }

            var status = new
            {
                ErrorType = args.ErrorType.ToString(),
                args.Message,
                EndPoint = $"{address}:{CurrentEndPoint.Port}"
            };
            string value = JsonSerializer.Serialize(status);
            Weldalio.Measurablity.ToolSet.Current.PerformanceMonitor?.PostLog(
                "pc-status",
                "apm_weldalio_gms_connect",
                "GMS",
                args.Code.ToString(),
                ((int)args.ErrorType).ToString(),
                value,
                string.Empty);
        }

        private void OnDataPackReceived(ResponsePack pack)
        {
            // Non-push packs are converted and handed to the session inside this callback. Unlike
            // push packs, they are not queued.
            DataResponseSlot dataResponseSlot = new DataResponseSlot
            {
                ReceiveTime = DateTime.Now
            };
            GmsBinaryPack gmsBinaryPack = new GmsBinaryPack();
            gmsBinaryPack.ImportPack(pack);
            dataResponseSlot.FromBinaryPack(gmsBinaryPack);
            Sesseion.NotifyResponse(dataResponseSlot);
        }

        private void HandlePushPack(ResponsePack pack)
        {
            DataResponseSlot dataResponseSlot = new DataResponseSlot(isPushPack: true)
            {
                ReceiveTime = DateTime.Now
            };
            GmsBinaryPack gmsBinaryPack = new GmsBinaryPack();
            gmsBinaryPack.ImportPack(pack);
            dataResponseSlot.FromBinaryPack(gmsBinaryPack);
            // The pack goes to the bound handler only when both maps contain an entry. The session
            // is then notified only if the slot's PushKey has at least one SubShareKey. If either
            // lookup fails, the slot goes to the session directly.
            if (PushTypes.TryGetValue(pack.Head.ServiceType, out var pushType) && EventHandlers.TryGetValue(pushType, out var pushHandler))
            {
                pushHandler?.Invoke(dataResponseSlot);
                if (dataResponseSlot.PushKey.SubShareKey.Count > 0)
                {
                    Sesseion.NotifyPush(dataResponseSlot);
                }
            }
            else
            {
                Sesseion.NotifyPush(dataResponseSlot);
            }
        }

        private void OnPushReceived(ResponsePack pack)
        {
            // Only packs flagged as push packs are queued, and only while the push loop has not
            // been cancelled. Other packs arriving through this event are dropped.
            if (pack.IsPushPack && !pushCancellation.IsCancellationRequested)
            {
                pushChannel.Writer.WriteAsync(pack);
            }
        }
        #endregion private function

        #region public function

        public async Task<DnsOrConnectInfo> ConnectAsync(string host, int port)
        {
            DnsOrConnectInfo info = new DnsOrConnectInfo { ErrCode = Weldalio.Api.Quotes.Protocols.Events.TCPConnectErrorType.Success.ToString() };
            // An empty host or a port of zero or less returns the Success-coded info without
            // connecting.
            if (string.IsNullOrEmpty(host) || port <= 0)
            {
                return info;
            }
            Logger.ConnectInfo($"GMS is connecting {host}:{port}", host, "GMS");
            // IPAddress.Parse accepts only a literal IP address and throws a FormatException for a
            // host name.
            CurrentEndPoint = new IPEndPoint(IPAddress.Parse(host), port);
            sessionClient.Connect(new ServerInfoModel
            {
                ServerList = new List<Server>
                {
                    new Server
                    {
                        Name = host
                    }
                },
                Sites = new List<Site>
                {
                    new Site
                    {
                        Host = host,
                        Port = port
                    }
                }
            });
            // The wait ends either when OnConnectResult releases the semaphore or when the timeout
            // passes. Its outcome is not checked, and the same info is returned in both cases.
            await ConnectSignal.WaitAsync(BinaryPackClientDefines.ConnectTimeout);
            return info;
        }

        public void Disconnect()
        {
            sessionClient.Dispose();
        }

        public void ForceDisconnect()
        {
            sessionClient.Dispose();
        }

        public PackTimeStamps SendPackAsync(IBinaryPack pack)
        {
            return new PackTimeStamps
            {
                BeforeSendDateTime = DateTime.Now,
                AfterSendDateTime = DateTime.Now
            };
        }

        public PackTimeStamps SendPackAsync(DataRequest request)
        {
            PackTimeStamps result = default(PackTimeStamps);
            result.BeforeSendDateTime = DateTime.Now;
            // The request id and context are taken from the request itself. The context and the
            // trace id are written back into ApiParameters, so the request keeps the same values
            // that were passed to SendRequest.
            ushort requestId = (ushort)request.ApiParameters[ProtocolDefine.RequestID];
            IntPtr context = new IntPtr(request.InstanceID);
            // The "N" format gives 32 hex digits with no hyphens.
            string traceId = Guid.NewGuid().ToString("N");
            request.ApiParameters[ProtocolDefine.ContextId] = context;
            request.ApiParameters[ProtocolDefine.TraceId] = traceId;
            sessionClient.SendRequest(requestId, request.RequestString, context, traceId);
            result.AfterSendDateTime = DateTime.Now;
            return result;
        }

        public void Release()
        {
            Dispose();
        }

        public void Dispose()
        {
            // The disposed flag turns repeated Dispose or Release calls into no-ops. The session
            // client is disposed before the push loop is cancelled and the handlers are detached.
            if (!disposed)
            {
                sessionClient.Dispose();
                ReleaseResources();
                disposed = true;
            }
        }

        public void BindEvent(string type, ResponsedEventHandler handler)
        {
            // A later call with the same type key replaces the earlier handler.
            EventHandlers[type] = handler;
        }

        public void RegisterPushHandler(int serviceType, string type)
        {
            // A later registration for the same service type replaces its earlier type key.
            PushTypes[serviceType] = type;
        }
        #endregion
    }
}
