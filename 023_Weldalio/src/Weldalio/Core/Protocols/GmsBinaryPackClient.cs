/*
 * Quotation client for the GMS protocol, built on HdpBinaryPackClientBase. SendPackAsync sends
 * each request as a common request whose context id is the request's InstanceID. Responses and
 * pushes come back as HDP events and are turned into ResponsePack objects, then wrapped in
 * GmsBinaryPack and DataResponseSlot. Responses go to the session at once, inside the event
 * handler. Pushes are queued and later routed in ProcessPushData by service type to a handler
 * registered through RegisterPushHandler and BindEvent, while connection state changes are logged
 * and turned into one login result per connect attempt.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using Weldalio.Api.Quotes.Protocols.Api;
using CSharpGMS.Business.Resposne;
using Weldalio.Core.Protocols.Slot;
using TalreVel;
using Weldalio.Measurablity;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// GMS 协议客户端：通过 TalreVel 发送/接收 CommonRequest/Response/Push，转换为现有 ResponsePack/Packs
    /// </summary>
    public sealed class GmsBinaryPackClient : HdpBinaryPackClientBase<ResponsePack>
    {
        /// <summary>
        /// Handlers keyed by push type name and filled by BindEvent; binding the same name again
        /// replaces the earlier handler.
        /// </summary>
        private readonly Dictionary<string, ResponsedEventHandler> _handlerDic = new Dictionary<string, ResponsedEventHandler>();

        /// <summary>
        /// Cleared in OnConnecting and set by the first Authenticated or Terminated state, so each
        /// connect attempt reports its login result once.
        /// </summary>
        private volatile bool _loginReported;

        /// <summary>
        /// 按服务类型注册业务推送类型，推送按对应 handler 分发
        /// </summary>
        private readonly Dictionary<int, string> _pushTypeByServiceType = new Dictionary<int, string>();

        /// <summary>
        /// This client defaults to LITE_TARIFF_08 instead of the base default, and ConfigureOptions
        /// copies the value into the options on every connect.
        /// </summary>
        private HdpLicenseVersion _version = HdpLicenseVersion.LITE_TARIFF_08;
        protected override HdpLicenseVersion Version
        {
            get { return _version; }
            set { _version = value; }
        }

        protected override void ConfigureOptions(HdpClientOptions options)
        {
            options.ChannelType = HdpChannelType.HDP_CHANNEL_QUOTATION;
            options.LicenseVersion = Version;
            options.ChannelIndex = 0;
        }

        protected override void OnConnecting(string host, int port)
        {
            _loginReported = false;
            Weldalio.Core.SystemDependence.Logger.ConnectInfo(
                string.Format(Constant.ConnectingFormat, host, port), host, Weldalio.Core.Constants.Constant.ConcateWelreTro);
        }

        protected override void SubscribeClientEvents(HdpClient client)
        {
            client.GmsResponseReceived += OnGmsResponseReceived;
            client.GmsPushReceived += OnGmsPushReceived;
        }

        protected override void UnsubscribeClientEvents(HdpClient client)
        {
            client.GmsResponseReceived -= OnGmsResponseReceived;
            client.GmsPushReceived -= OnGmsPushReceived;
        }

        protected override void OnConnectionState(HdpConnectionEventArgs e)
        {
            LogConnectionState(e);

            // 每次连接生命周期只回调一次 SetLoginResult，避免 Stop() 触发的 Disconnected 把重连新会话回滚
            if (_loginReported)
            {
                return;
            }

            if (e.State == HdpConnectionState.Authenticated)
            {
                _loginReported = true;
                Sesseion?.SetLoginResult(new LoginResult(new Dictionary<string, string> { { TransParafield.resultid, TransParafield.successResult } }));
            }
            else if (e.State == HdpConnectionState.Terminated)
            {
                _loginReported = true;
                // A termination reports the native code as text, so native code 5 becomes "5"
                // under the result id; a kicked-offline auth error also raises the kickout
                // notification.
                var errorCode = (int)e.NativeCode;
                Sesseion?.SetLoginResult(new LoginResult(new Dictionary<string, string> { { TransParafield.resultid, errorCode.ToString() } }));
                if (e.AuthError == HdpChannelAuthError.HDP_AUTH_KICKED_OFFLINE_ERROR)
                {
                    Sesseion?.NotifyEvent(new Snapshots.NotifyEventMessage { Code = Weldalio.Core.Interfaces.NotifyEvents.Notify_Kickout });
                }
            }
        }

        private void LogConnectionState(HdpConnectionEventArgs args)
        {
            var endPoint = CurrentEndPoint;
            // When CurrentEndPoint is null, for example because the host is a name rather than an
            // IP literal, the log shows an empty host and port 0.
            var host = endPoint?.Address?.ToString() ?? string.Empty;
            var port = endPoint?.Port ?? 0;
            // Any state other than Authenticated is logged as Failed, intermediate states
            // included.
            var result = args.State == HdpConnectionState.Authenticated ? "Success" : "Failed";
            Weldalio.Core.SystemDependence.Logger.ConnectInfo(
                string.Format(Constant.ConnectedResultFormat, host, port, result, (int)args.NativeCode), host, Weldalio.Core.Constants.Constant.ConcateWelreTro);

            // Only the two final states also post a JSON logon record, and only when a performance
            // monitor is present.
            if (args.State != HdpConnectionState.Authenticated && args.State != HdpConnectionState.Terminated)
            {
                return;
            }

            var request = new
            {
                id = args.NativeCode.ToString(),
                authError = args.AuthError.ToString(),
                message = args.Message,
                target = string.Format(ToolSetConstants.TemplateTargetHostPort, host, port)
            };
            var requestType = JsonSerializer.Serialize(request);
            ToolSet.Current.PerformanceMonitor?.PostLog(ToolSetConstants.CategoryLogon, ToolSetConstants.CategorySubCat.PerformanceLogon, Weldalio.Core.Constants.Constant.ConcateWelreTro, args.NativeCode.ToString(), ((int)args.AuthError).ToString(), requestType, string.Empty);
        }

        private void OnGmsResponseReceived(object sender, HdpGmsResponseEventArgs e)
        {
            if (e.Code != (int)HdpReturnCode.HDP_OK)
            {
                // A failed native code still produces a callback, as a bad pack with no head that
                // carries the ContextId, so the waiting request is matched by id.
                TriggerResponseCallback(new ResponsePack { IsBad = true, ContextId = new IntPtr(e.ContextId) });
                return;
            }

            // The head is parsed from UTF-8 JSON and is null when empty or unparsable, the body
            // stays a raw JSON string, and ContextId is what ImportPack later turns into
            // InstanceID.
            var responsePack = new ResponsePack
            {
                Head = DeserializeJson(e.Head),
                Body = SerilizeJson(e.Body),
                ContextId = new IntPtr(e.ContextId)
            };
            TriggerResponseCallback(responsePack);
        }

        /// <summary>
        /// Pushes carry no ContextId and are not processed on this callback; they are queued for
        /// the base class's background loop, which calls ProcessPushData.
        /// </summary>
        private void OnGmsPushReceived(object sender, HdpGmsResponseEventArgs e)
        {
            var pushPack = new ResponsePack
            {
                Head = DeserializeJson(e.Head),
                Body = SerilizeJson(e.Body),
                IsPushPack = true
            };
            EnqueuePush(pushPack);
        }

        private static ResponseHeadExt DeserializeJson(byte[] data)
        {
            // Missing or empty head bytes and JSON that fails to parse both yield a null head;
            // parse failures are logged rather than thrown.
            if (data == null || data.Length == 0) return null;
            try
            {
                var json = Encoding.UTF8.GetString(data);
                return JsonSerializer.Deserialize<ResponseHeadExt>(json);
            }
            catch (System.Exception ex)
            {
                Weldalio.Core.SystemDependence.Logger.Error("GMS json parse failed: " + ex.Message, true);
                return null;
            }
        }
        
        private static string SerilizeJson(byte[] data)
        { 
            // The body is not parsed here, only decoded from UTF-8, and no bytes give an empty
            // string.
            if (data == null || data.Length == 0)
                return string.Empty;
            var json = Encoding.UTF8.GetString(data);
            return json;
        }

        /// <summary>
        /// 与现有业务一致：解包后立即回调（同步路径）
        /// </summary>
        private void TriggerResponseCallback(ResponsePack responsePack)
        {
            // ReceiveTime is stamped when the slot is built, after the head has been parsed.
            var slot = new DataResponseSlot { ReceiveTime = DateTime.Now };
            var pack = new GmsBinaryPack();
            pack.ImportPack(responsePack);
            slot.FromBinaryPack(pack);
            Sesseion.NotifyResponse(slot);
        }

        protected override void ProcessPushData(ResponsePack pack)
        {
            var slot = new DataResponseSlot(true) { ReceiveTime = DateTime.Now };
            var binaryPack = new GmsBinaryPack();
            binaryPack.ImportPack(pack);
            slot.FromBinaryPack(binaryPack);
            // Routing by the head's ServiceType: if RegisterPushHandler mapped it to a name and
            // BindEvent registered a handler under that name, the handler runs first and the slot
            // is forwarded only if the handler left at least one SubShareKey. For example,
            // RegisterPushHandler(7, "x") plus BindEvent("x", h) send a ServiceType 7 push through
            // h, and unmapped pushes go straight to NotifyPush.
            if (_pushTypeByServiceType.TryGetValue(pack.Head.ServiceType, out var pushType) && _handlerDic.TryGetValue(pushType, out var handler))
            {
                handler?.Invoke(slot);
                if (slot.PushKey.SubShareKey.Count > 0)
                {
                    Sesseion.NotifyPush(slot);
                }
            }
            else
            {
                Sesseion.NotifyPush(slot);
            }
        }

        /// <summary>
        /// No pack is sent on this overload; it only returns two timestamps taken one after the
        /// other.
        /// </summary>
        public override Base.PackTimeStamps SendPackAsync(IBinaryPack pack)
        {
            // GMS 单包协议，当前无需预拉包；保留接口以兼容
            return new Base.PackTimeStamps { BeforeSendDateTime = DateTime.Now, AfterSendDateTime = DateTime.Now };
        }

        public override Base.PackTimeStamps SendPackAsync(DataRequest request)
        {
            var pts = new Base.PackTimeStamps { BeforeSendDateTime = DateTime.Now };

            // The service type is read from ApiParameters under RequestID and narrowed to ushort
            // before being cast to HdpServiceType.
            var serviceType = (ushort)request.ApiParameters[ProtocolDefine.RequestID];
            var contextId = new IntPtr(request.InstanceID);
            var traceId = Guid.NewGuid().ToString("N");

            // The context id and trace id are written back into ApiParameters so the caller's
            // request keeps the values this send used.
            request.ApiParameters[ProtocolDefine.ContextId] = contextId;
            request.ApiParameters[ProtocolDefine.TraceId] = traceId;

            // InstanceID goes out as the context id, and OnGmsResponseReceived plus ImportPack
            // turn the returned ContextId back into it: InstanceID 42 returns as
            // GmsBinaryPack.InstanceID 42. With no HdpClient nothing is sent, but timestamps are
            // still returned.
            _hdpClient?.SendCommonRequest(
                (HdpServiceType)serviceType,
                Encoding.UTF8.GetBytes(request.RequestString ?? string.Empty),
                request.InstanceID,
                traceId);

            pts.AfterSendDateTime = DateTime.Now;
            return pts;
        }
        
        public override void BindEvent(string type, ResponsedEventHandler handler)
        {
            _handlerDic[type] = handler;
        }

        /// <summary>
        /// 注册某个服务类型的推送回调名，对应的推送将走该 handler
        /// </summary>
        public void RegisterPushHandler(int serviceType, string type)
        {
            // Registering the same service type again replaces the earlier type name.
            _pushTypeByServiceType[serviceType] = type;
        }
    }
      

}
