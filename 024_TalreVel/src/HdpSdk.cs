/*
 * Wraps process-wide setup and teardown of the native SDK behind a lock. EnsureInitialized calls
 * the native init once and then applies any proxy. Shutdown releases the SDK and clears the state,
 * so a later EnsureInitialized starts over. Native log messages arrive through a callback held in
 * a static field and are raised again as the LogReceived event.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text;
using TalreVel.Protocol;

namespace TalreVel
{
    /// HDP SDK主类 - 单例模式，管理Native DLL生命周期
    public static class HdpSdk
    {
        private static readonly object _lock = new();
        private static bool _initialized;

        private static int _channelCount;

        // 保持委托引用防止GC回收（Native回调依赖）
        private static readonly OnLogNotify _logDelegate = OnLogNative;

        /// 日志事件（可选，用于调试）
        public static event EventHandler<HdpLogEventArgs>? LogReceived;

        /// SDK是否已初始化
        public static bool IsInitialized { get { lock (_lock) { return _initialized; } } }

        /// 通道数量
        public static int ChannelCount { get { lock (_lock) { return _channelCount; } } }

        /// <summary>
        /// Initializes the native SDK once per process with the first caller's channel count, log
        /// level and path (later calls keep them), then applies the proxy.
        /// </summary>
        public static void EnsureInitialized(int channelCount, HdpLogLevel logLevel, string logPath, HdpProxyConfig? proxy)
        {
            lock (_lock)
            {
                if (!_initialized)
                {
                    var path = Encoding.UTF8.GetBytes(logPath ?? string.Empty);
                    // At least one byte is allocated so an empty path still gives a valid pointer,
                    // while the length passed stays the real byte count, which is 0 in that case.
                    var ptr = Marshal.AllocHGlobal(Math.Max(path.Length, 1));
                    try
                    {
                        Marshal.Copy(path, 0, ptr, path.Length);
                        int ret = HdpNative.InitSDK(channelCount, logLevel, ptr, path.Length,
                            Marshal.GetFunctionPointerForDelegate(_logDelegate));
                        // On failure the flag stays false, so a later call tries the native init
                        // again; the path buffer is freed either way.
                        if (ret != 0)
                            throw new HdpException($"SDK 初始化失败: {ret}");
                    }
                    finally { Marshal.FreeHGlobal(ptr); }
                    _initialized = true;
                    _channelCount = channelCount;
                }
            }
            // Runs outside the lock and on every call, even when the SDK was already initialized,
            // so each caller's proxy is applied; a null proxy is ignored.
            SetProxy(proxy);
        }

        /// 释放Native SDK资源（进程退出时调用）
        public static void Shutdown()
        {
            lock (_lock)
            {
                if (!_initialized) return;
                // Errors from the native release are ignored so the flags are still reset.
                try { HdpNative.ReleaseSDK(); } catch { }
                _initialized = false;
                _channelCount = 0;
            }
        }

        /// 设置全局HTTP代理（全局生效，必须在Connect前调用）
        public static void SetProxy(HdpProxyConfig proxy)
        {
            // Returning early makes no native call, so passing None does not clear a proxy set
            // earlier; Validate is not called here.
            if (proxy == null || proxy.Type == HdpProxyType.None) return;
            var p = new HdpProxyInfo
            {
                type = proxy.Type,
                host = proxy.Host,
                port = proxy.Port,
                host_len = proxy.Host.Length,
                account = proxy.Account,
                account_len = proxy.Account.Length,
                password = proxy.Password,
                password_len = proxy.Password.Length
            };
            HdpNative.SetProxy(ref p);
        }


        // ===== Native回调分发 =====

        private static void OnLogNative(HdpLogLevel level, IntPtr msgPtr, int len)
        {
            try
            {
                // Raised with a null sender because the class is static; handler exceptions are
                // caught so they never return into the native caller.
                LogReceived?.Invoke(null, new HdpLogEventArgs
                {
                    Level = level,
                    Message = HdpNative.PtrToStringUtf8(msgPtr, len)
                });
            }
            catch { /* 日志回调不应抛异常影响Native层 */ }
        }
    }
}
