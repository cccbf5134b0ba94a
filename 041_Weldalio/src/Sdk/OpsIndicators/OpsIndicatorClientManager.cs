/*
 * Lazily builds one shared GatewayClientMonitorWrapper for the ops-indicator service on the first
 * GetInstanceAsync call and gives every later caller the same task. Building it configures SDK
 * logging, reads the user's credentials, installs connect and disconnect callbacks, connects to
 * the address from the URL settings and waits up to two seconds for the connect callback. A failed
 * connect or a timeout is only logged, and the wrapper is returned either way. Callbacks live in
 * static fields, and each successful connect callback after the first raises OnReconnected.
 */
using Weldalio.Sdk.GatewayPro;
using Weldalio.Util;
using System;
using System.Threading.Tasks;

namespace Weldalio.Sdk.OpsIndicators
{
    /// <summary>
    /// 运维指标客户端管理器（单例）
    /// 管理到 Gateway 服务端的长连接，所有 Feature 复用同一连接
    /// </summary>
    public static class OpsIndicatorClientManager
    {
        /// <summary>
        /// Lazy runs this factory once; because it is async, an exception inside it faults the
        /// cached task, and every later await of GetInstanceAsync rethrows that exception.
        /// </summary>
        private static readonly Lazy<Task<GatewayClientMonitorWrapper>> _lazyInstance =
            new(async () =>
            {
                // 创建 Gateway Client 实例
                var client = new GatewayClient("weldalio-client-future", "1.0.0");

                // 创建监控包装器
                var wrapper = new GatewayClientMonitorWrapper(client, OPSINDICATORKEY);

                // SDK 日志配置
                GatewayClient.SetLogFilePath(Weldalio.Util.Logs.LogManager.CurrentLoggerModel.LogFilePath + "\\gateway_client.log");
                GatewayClient.SetLogLevel(Weldalio.Util.Logs.LogManager.CurrentLoggerModel.LoggingLevel.MinimumLevel);

                // 获取认证信息
                _passport = Weldalio.Sdk.NewProtocol.DataCenter.UserToken.AuthPassport.PassportValueString;
                _userId = Weldalio.Sdk.NewProtocol.DataCenter.UserToken.UserId;
                _username = Weldalio.Sdk.NewProtocol.DataCenter.UserToken.Info.InputUserName;
                _connectTcs = new TaskCompletionSource<bool>();
                _connectCallback = (code, message, userData) =>
                {
                    // Failure codes are ignored here, so after a failed connect the wait below
                    // ends only through its two-second timeout.
                    if (code == GatewayClient.GatewayErrorCode.GATEWAY_ERROR_SUCCESS)
                    {
                        // 重连回调触发：如果已经连接过一次，则是重连
                        if (_hasConnectedOnce)
                        {
                            // The first success only sets the flag; each success after it raises
                            // OnReconnected, so connect, drop and reconnect fire it once.
                            OnReconnected?.Invoke();
                        }
                        _hasConnectedOnce = true;
                        // TrySetResult makes later successes harmless once the task has already
                        // completed.
                        _connectTcs?.TrySetResult(true);
                    }
                };
                _disconnectCallback = (code, reason, userData) =>
                {
                    string reasonString = reason.IntptrToStr();
                    Weldalio.Util.LogHelper.Quote.LogInfo($"[OpsIndicatorClient] 连接断开, code={code}, reason={reasonString}");
                };

                // 解析 Gateway 地址
                var urlParts = Weldalio.Util.HttpManager.GetReplaceUrl(Weldalio.Util.UrlType.Gateway_OpsIndicator).Split(':');
                var host = urlParts[0];
                // The address is split on ':' with the host first; a port that does not parse as a
                // ushort becomes 0.
                ushort port = ushort.TryParse(urlParts[1], out var p) ? p : (ushort)0;

                // 设置回调
                wrapper.SetConnectCallback(_connectCallback, IntPtr.Zero);
                // Both callbacks are set before Connect so the first connect event has a handler,
                // and keeping them in static fields keeps the delegates referenced.
                wrapper.SetDisconnectCallback(_disconnectCallback, IntPtr.Zero);

                // 等待连接结果，最多等 2 秒
                if (wrapper.Connect(_userId, _username, _passport, OPSINDICATORKEY, host, port) == (int)GatewayClient.GatewayErrorCode.GATEWAY_ERROR_SUCCESS)
                {
                    var timeoutTask = Task.Delay(2000);
                    // The 2000 ms delay races the connect callback; on timeout the wrapper is
                    // still returned, and the connection may complete later.
                    var completed = await Task.WhenAny(_connectTcs.Task, timeoutTask);
                    if (completed == timeoutTask)
                    {
                        Weldalio.Util.LogHelper.Quote.LogInfo("[OpsIndicatorClient] 连接 optioncalc 服务超时，userId=" + _userId);
                    }
                }
                else
                {
                    Weldalio.Util.LogHelper.Quote.LogError("[OpsIndicatorClient] 连接 optioncalc 服务返回失败，userId=" + _userId);
                }
                return wrapper;
            });

        /// <summary>
        /// 获取单例 GatewayClientMonitorWrapper 实例。
        /// </summary>
        public static Task<GatewayClientMonitorWrapper> GetInstanceAsync()
        {
            // Every call returns the same task, so once it has completed, awaiting it returns at
            // once.
            return _lazyInstance.Value;
        }

        public const string OPSINDICATORKEY = "optioncalc";

        /// <summary>
        /// 重连成功事件（订阅了运维指标的 Feature 需要监听此事件来重新订阅）
        /// </summary>
        public static event Action? OnReconnected;

        private static GatewayClient.ConnectCallback? _connectCallback;
        private static GatewayClient.DisconnectCallback? _disconnectCallback;
        private static string? _userId;
        private static string? _username;
        private static string? _passport;
        /// <summary>
        /// Read and written only inside the connect callback.
        /// </summary>
        private static bool _hasConnectedOnce = false;
        private static TaskCompletionSource<bool>? _connectTcs;
    }
}
