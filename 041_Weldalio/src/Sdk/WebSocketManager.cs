/*
 * Wraps a native WebSocket gateway as one shared instance. It creates the gateway, hands it two
 * callbacks, connects to a ws URL when the EnableMCP config is on, and keeps a set of connected
 * client ids. Each incoming text is parsed into a GatewayMessage and routed by its Cmd to a
 * business handler built on first use; the handler's reply goes back to the client that asked.
 * Broadcast handlers receive a send-to-all delegate and are told when the first client connects
 * and when the last one leaves.
 */
using Weldalio.Util;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Block;
using Weldalio.Sdk.EntityExtensions;
using Weldalio.Sdk.StockQuery;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.StockWarn.Core.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Interop;

namespace Weldalio.Sdk
{
    /// <summary>
    /// WebSocket连接管理器，用于管理浏览器客户端的WebSocket连接
    /// </summary>
    public class WebSocketManager : Singleton<WebSocketManager>
    {
        /// <summary>
        /// The delegates are kept in fields so the garbage collector cannot free them while native
        /// code still holds their function pointers.
        /// </summary>
        private WebGatewayApi.CBFuncConnection _connectionCallback;
        private WebGatewayApi.CBFuncMsg _msgCallback;

        /// <summary>
        /// Negative when creation failed; connect and disconnect then refuse, and the send methods
        /// send nothing for values of zero or below.
        /// </summary>
        public int GateWayId { get; private set; }

        /// <summary>
        /// 是否已连接
        /// </summary>
        public bool IsConnected { get; private set; }

        // 已连接的客户端集合
        private readonly ConcurrentDictionary<int, bool> _connectedClients = new ConcurrentDictionary<int, bool>();
        /// <summary>
        /// At most one handler per Cmd.
        /// </summary>
        private readonly List<IGatewayBroadcastHandler> _broadcastHandlers = new();
        /// <summary>
        /// Lazy, so each handler is built on its first message; stock_warn returns the registered
        /// broadcast handler, so queries and broadcasts share one object.
        /// </summary>
        private Dictionary<string, Lazy<IGatewayBusiness>> BusinessDic { get; }

        public WebSocketManager()
        {
            // Runs first so GateWayId exists; a failed Init only logs, and the instance is still
            // built.
            Init();

            // 注册广播并设置广播委托
            GatewayStockWarn _stockWarnHandler = new GatewayStockWarn();
            RegisterBroadcastHandler(_stockWarnHandler);

            BusinessDic = new()
            {
                { "option_stock" , new Lazy<IGatewayBusiness>(()=> new GatewaySelfStock()) },
                { "stock_query" , new Lazy<IGatewayBusiness>(()=> new GatewayStockQuery()) },
                { "option_block" , new Lazy<IGatewayBusiness>(()=> new GatewayBlock()) },
                { "stock_warn" , new Lazy<IGatewayBusiness>(()=> _stockWarnHandler) },
                { "operation_page" , new Lazy<IGatewayBusiness>(()=> new GatewayPage()) },
                { "configuration" , new Lazy<IGatewayBusiness>(()=> new WeldalioConfiguration()) },
                { "Resources" , new Lazy<IGatewayBusiness>(()=> new WeldalioResources()) },
                { "data_server" , new Lazy<IGatewayBusiness>(()=> new HQData()) },
                { "formula_source_client" , new Lazy<IGatewayBusiness>(()=> new FormulaSourceGatewayBusiness()) },
            };

        }

        public void RegisterBroadcastHandler(IGatewayBroadcastHandler handler)
        {
            // Null, or a Cmd already present, is ignored, so the first handler for a Cmd stays.
            if (handler != null && !_broadcastHandlers.Any(h => h.Cmd == handler.Cmd))
            {
                _broadcastHandlers.Add(handler);
                handler.SetBroadcastAction(BroadcastMessage); // 关键：注入广播能力
            }
        }

        #region 初始化与回调

        /// <summary>
        /// 初始化WebSocket管理器
        /// </summary>
        private void Init()
        {
            // 创建网关
            GateWayId = WebGatewayApi.CreateWbGateway();

            if (GateWayId < 0)
            {
                Logger.Error("WebSocketManager 创建网关失败");
                return;
            }

            // 设置回调
            _connectionCallback = new WebGatewayApi.CBFuncConnection(OnConnectionStateChanged);
            _msgCallback = new WebGatewayApi.CBFuncMsg(OnMessageReceived);

            // IntPtr.Zero is passed as the self pointer; the callbacks ignore pSelf.
            bool result = WebGatewayApi.SetWbGatewayCallBack(GateWayId, IntPtr.Zero, _connectionCallback, _msgCallback);

            if (result == false)
            {
                Logger.Error("WebSocketManager 设置回调失败");
                return;
            }
        }
        #endregion

        #region 启停
        /// <summary>
        /// 启动连接
        /// </summary>
        public bool DoConnect(string url = "ws://127.0.0.1:18888")
        {
            // Unless the EnableMCP special config is true, nothing happens and false is returned.
            if (!Helpers.GetSpecialConfig(Functions.EnableMCP, false))
            {
                return false;
            }

            // After a successful start, further calls return false until DoDisConnect succeeds.
            if (GateWayId < 0 || IsConnected)
            {
                Logger.Warning("WebSocketManager DoConnect 网关未创建或已连接");
                return false;
            }

            byte[] urlBytes = WebGatewayApi.ToBytes(url);
            // IsConnected records whether the start call succeeded, until a stop succeeds. The
            // connection callbacks never change it.
            IsConnected = WebGatewayApi.StartWbGatewayConnect(GateWayId, urlBytes, urlBytes.Length);

            return IsConnected;
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        public bool DoDisConnect()
        {
            if (!Helpers.GetSpecialConfig(Functions.EnableMCP, false))
            {
                return false;
            }

            if (GateWayId < 0 || !IsConnected)
            {
                Logger.Warning("WebSocketManager DoDisConnect 网关未创建或未连接");
                return false;
            }

            bool result = WebGatewayApi.StopWbGatewayConnect(GateWayId);
            // On failure IsConnected stays true, so a later call can try the stop again.
            if (result)
            {
                IsConnected = false;
            }

            return result;
        }
        #endregion

        #region 回调

        /// <summary>
        /// 连接状态回调
        /// </summary>
        private void OnConnectionStateChanged(IntPtr pSelf, int nClientId, bool bConnect)
        {
            Logger.Info($"{nameof(WebSocketManager)} {nameof(OnConnectionStateChanged)} 连接状态回调：ClientId={nClientId}, 已连接={bConnect}");

            if (bConnect)
            {
                // TryAdd ignores an id already present; handlers are notified when the set holds
                // exactly one id after the add, e.g. going from 0 to 1 clients.
                _connectedClients.TryAdd(nClientId, true);

                if (_connectedClients.Count == 1)
                {
                    foreach (var broadcastHandler in _broadcastHandlers)
                    {
                        broadcastHandler.OnClientConnected();
                    }
                }
            }
            else
            {
                _connectedClients.TryRemove(nClientId, out var _);

                // Handlers are notified only when the set is empty after the removal.
                if (_connectedClients.Count == 0)
                {
                    foreach (var broadcastHandler in _broadcastHandlers)
                    {
                        broadcastHandler.OnClientDisconnected();
                    }
                }
            }
        }

        /// <summary>
        /// 消息回调（在非UI线程执行）
        /// </summary>
        private void OnMessageReceived(IntPtr pSelf, int nClientId, IntPtr pszData, int nLen)
        {
            // Copies nLen bytes as UTF-8 text, so the string does not depend on the native buffer
            // after the callback returns.
            string data = Marshal.PtrToStringUTF8(pszData, nLen);
            // Not awaited: the async void method returns at its first await, releasing the native
            // thread while the handler works.
            ProcessMessageAsync(nClientId, data);
        }

        /// <summary>
        /// 异步处理消息（避免阻塞C++底层）
        /// </summary>
        private async void ProcessMessageAsync(int nClientId, string data)
        {
            GatewayMessage? message = null;
            try
            {
                Logger.Info($"{nameof(WebSocketManager)} {nameof(OnMessageReceived)} 收到消息：ClientId={nClientId}, Data={data}");

                // If parsing yields null, reading message.Cmd throws, message stays null, and the
                // catch sends the format-error reply.
                message = JsonParser.Instanse.DeserializeToStr<GatewayMessage>(data);
                if (BusinessDic.TryGetValue(message.Cmd, out Lazy<IGatewayBusiness> value))
                {
                    string result = await value.Value.DealQueryMessage(nClientId, message);
                    // The reply goes to the requesting client; the send result is not checked.
                    SendMessage(nClientId, result);
                }
                else
                {
                    // Unknown Cmd: a bad response echoing the request's Cmd and ContextId.
                    SendMessage(nClientId, ResponseGatewayMessage.BadResponse(message.Cmd, message.ContextId, "Business is not exist", (int)GatewayMessageErrorCode.SDKIsBusy));
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{nameof(WebSocketManager)} {nameof(OnMessageReceived)} Error " + ex.ToString());
                if (message == null)
                {
                    // Neither Cmd nor ContextId is known here, so the reply carries an empty Cmd
                    // and ContextId -1.
                    SendMessage(nClientId, ResponseGatewayMessage.BadResponse("", -1, "GatewayMessage 格式错误", (int)GatewayMessageErrorCode.SDKIsBusy));

                }
                else
                {
                    // The reply carries the full exception text.
                    SendMessage(nClientId, ResponseGatewayMessage.BadResponse(message.Cmd, message.ContextId, ex.ToString(), (int)GatewayMessageErrorCode.SDKIsBusy));
                }
            }
        }

        #endregion

        #region 消息

        /// <summary>
        /// 发送消息到指定客户端
        /// </summary>
        private bool SendMessage(int clientId, string json)
        {
            if (GateWayId <= 0)
                return false;

            byte[] dataBytes = WebGatewayApi.ToBytes(json);

            return WebGatewayApi.WbGatewaySendMsg(GateWayId, clientId, dataBytes, dataBytes.Length);
        }

        /// <summary>
        /// 向所有已连接客户端广播消息
        /// </summary>
        private void BroadcastMessage(string json)
        {
            if (GateWayId <= 0)
                return;

            var dataBytes = WebGatewayApi.ToBytes(json);

            // The bytes are encoded once and sent to each id in the set; per-client send results
            // are ignored.
            foreach (var clientId in _connectedClients.Keys)
            {
                WebGatewayApi.WbGatewaySendMsg(GateWayId, clientId, dataBytes, dataBytes.Length);
            }
        }

        #endregion
    }
}
