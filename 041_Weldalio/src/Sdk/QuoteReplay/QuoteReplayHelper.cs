/*
 * Exposes the native replay library rdk_pro.dll to managed code. Private extern declarations bind
 * each Cdecl entry point, and public static wrappers forward their arguments unchanged, except
 * GetContractData, which negates a positive begin index. Text crosses the boundary as raw IntPtr
 * values, so callers allocate, encode and release that memory themselves. Each replay and query
 * call takes a long handle of the type CreateHandler returns. Nested enums and delegates describe
 * the status codes, log levels, show modes and callback signatures the library works with.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Weldalio.Sdk.QuoteReplay
{
    /// <summary>
    /// Every member is static and no field holds state, so handles and callback delegates live only
    /// as long as the caller keeps them.
    /// </summary>
    public class QuoteReplayHelper
    {
        /// <summary>
        /// 动态库的名称
        /// </summary>
        private const string QuoteReplayDllName = "rdk_pro.dll";

        #region 回放sdk日志接口
        /// <summary>
        /// The log path is a raw pointer with an explicit length, so CharSet.Unicode changes
        /// nothing here; that setting only affects string and StringBuilder parameters. The
        /// callback delegate is turned into a native function pointer for the library to call.
        /// </summary>
        [DllImport(QuoteReplayDllName, EntryPoint = "InitSdkLog", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool InitReplaySdkLog(int log_level, OnLogNotify log_callback, IntPtr log_path, int len);

        #endregion

        #region 回放操作接口
        /// <summary>
        /// The address arrives as an unmanaged pointer, and the port is an unsigned 16-bit value,
        /// so it ranges from 0 to 65535.
        /// </summary>
        [DllImport(QuoteReplayDllName, EntryPoint = "SetReplayServer", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetReplaySdkServer(IntPtr ip, UInt16 port, int connect_timeout_ms, int heartbeat_interval);

        [DllImport(QuoteReplayDllName, EntryPoint = "SetUserInfo", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetReplaySdkUserInfo(IntPtr user_name, IntPtr user_id, IntPtr client_type, IntPtr passport);

        /// <summary>
        /// The 64-bit value returned here is the handle that every handle-taking import below
        /// expects as its first argument.
        /// </summary>
        [DllImport(QuoteReplayDllName, EntryPoint = "CreateHandler", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern long CreateReplaySdkHandler();


        [DllImport(QuoteReplayDllName, EntryPoint = "InitReplay", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool InitReplaySdk(long current_handle);

        [DllImport(QuoteReplayDllName, EntryPoint = "SetReplaySpeed", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetReplaySdkSpeed(long current_handle, int show_type, double rate);

        [DllImport(QuoteReplayDllName, EntryPoint = "Start", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool StartReplaySdk(long current_handle, long start_time);

        [DllImport(QuoteReplayDllName, EntryPoint = "Stop", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool StopReplaySdk(long current_handle);

        [DllImport(QuoteReplayDllName, EntryPoint = "Pause", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void PauseReplaySdk(long current_handle);

        [DllImport(QuoteReplayDllName, EntryPoint = "Resume", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void ResumeReplaySdk(long current_handle);

        [DllImport(QuoteReplayDllName, EntryPoint = "Jump", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void JumpReplaySdk(long current_handle, long time);

        [DllImport(QuoteReplayDllName, EntryPoint = "RegisterDataCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RegisterReplaySdkDataCallback(long current_handle, ReplayDataCallback callback);

        /// <summary>
        /// This import shares its managed name with the data-callback import and is told apart only
        /// by its StatusCallback parameter type, but it binds to the separate
        /// RegisterStatusCallback entry point.
        /// </summary>
        [DllImport(QuoteReplayDllName, EntryPoint = "RegisterStatusCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RegisterReplaySdkDataCallback(long current_handle, StatusCallback callback);

        /// <summary>
        /// Yields a bare native pointer; GetSDKVersion passes it on without reading or freeing it.
        /// </summary>
        [DllImport(QuoteReplayDllName, EntryPoint = "GetSDKVersion", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetReplaySdkVersion();

        #endregion

        /// <summary>
        /// SizeParamIndex counts parameters from zero, so 4 points at period_count and 6 points at
        /// field_len. The native side gets these counts separately from the array pointers.
        /// </summary>
        [DllImport(QuoteReplayDllName, EntryPoint = "SetReplayInfo", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetReplaySdkInfo(long current_handle, IntPtr replay_market, IntPtr replay_code, [In] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] UInt16[] replay_period, int period_count,
            [In] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 6)] int[] quote_fields, int field_len);

        [DllImport(QuoteReplayDllName, EntryPoint = "RemoveReplayInfo", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RemoveReplaySdkInfo(long current_handle, IntPtr replay_market, IntPtr replay_code);

        /// <summary>
        /// The duration is given in whole seconds as a 64-bit value.
        /// </summary>
        [DllImport(QuoteReplayDllName, EntryPoint = "SetAutoPauseTimerDuration", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetReplaySdkAutoPauseTimerDuration(long current_handle, long duration_seconds);

        #region 查询接口

        [DllImport(QuoteReplayDllName, EntryPoint = "GetMarketInfo", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetReplaySdkMarketInfo(long current_handle, IntPtr market, IntPtr code, int trade_date);

        /// <summary>
        /// respLength is passed by reference so the native call can write back a length alongside
        /// the returned pointer.
        /// </summary>
        [DllImport(QuoteReplayDllName, EntryPoint = "GetContractData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetReplaySdkContractData(long current_handle, IntPtr market, IntPtr code, UInt16 period, long beginIndex, long endStamp, ref UInt32 respLength);

        #endregion


        #region 回调方法及相关枚举
        /// <summary>
        /// Each wrapper from here on calls its extern directly, with no validation, conversion or
        /// error translation, and returns the native result as it is.
        /// </summary>
        public static bool InitSdkLog(int logLevel, OnLogNotify logCallback, IntPtr logPath, int len)
        {
            return InitReplaySdkLog(logLevel, logCallback, logPath, len);
        }

        public static bool SetReplayServer(IntPtr ip, UInt16 port, int connectTimeoutMS, int heartbeatInterval)
        {
            return SetReplaySdkServer(ip, port, connectTimeoutMS, heartbeatInterval);
        }

        public static bool SetUserInfo(IntPtr userName, IntPtr userId, IntPtr clientType, IntPtr passport)
        {
            return SetReplaySdkUserInfo(userName, userId, clientType, passport);
        }

        public static long CreateHandler()
        {
            return CreateReplaySdkHandler();
        }

        public static bool InitReplay(long currentHandle)
        {
            return InitReplaySdk(currentHandle);
        }

        public static void SetReplayRate(long currentHandle, int showType, double rate)
        {
            SetReplaySdkSpeed(currentHandle, showType, rate);
        }

        public static bool Start(long currentHandle, long startTime)
        {
            return StartReplaySdk(currentHandle, startTime);
        }
        public static bool Stop(long currentHandle)
        {
            return StopReplaySdk(currentHandle);
        }

        public static void Pause(long currentHandle)
        {
            PauseReplaySdk(currentHandle);
        }

        public static void Resume(long currentHandle)
        {
            ResumeReplaySdk(currentHandle);
        }

        public static void Jump(long currentHandle, long time)
        {
            JumpReplaySdk(currentHandle, time);
        }

        /// <summary>
        /// The marshalled function pointer stays valid only while a managed reference to the
        /// delegate exists, so the caller must keep this delegate alive for as long as the library
        /// may call it.
        /// </summary>
        public static void RegisterDataCallback(long currentHandle, ReplayDataCallback callback)
        {
            RegisterReplaySdkDataCallback(currentHandle, callback);
        }

        /// <summary>
        /// Routes through the overload whose StatusCallback parameter selects the
        /// RegisterStatusCallback entry point. As with data callbacks, the caller must keep the
        /// delegate referenced.
        /// </summary>
        public static void RegisterStatusCallback(long currentHandle, StatusCallback callback)
        {
            RegisterReplaySdkDataCallback(currentHandle, callback);
        }

        public static IntPtr GetSDKVersion()
        {
            return GetReplaySdkVersion();
        }

        /// <summary>
        /// The arrays are marshalled as In pointers, while periodCount and fieldLen travel as
        /// separate integers next to them.
        /// </summary>
        public static void SetReplayInfo(long currentHandle, IntPtr replayMarket, IntPtr replayCode, UInt16[] replayPeriod, int periodCount, Int32[] quoteFields, Int32 fieldLen)
        {
            SetReplaySdkInfo(currentHandle, replayMarket, replayCode, replayPeriod, periodCount, quoteFields, fieldLen);
        }

        public static void RemoveReplayInfo(long currentHandle, IntPtr replayMarket, IntPtr replayCode)
        {
            RemoveReplaySdkInfo(currentHandle, replayMarket, replayCode);
        }

        /// <summary>
        /// The parameter name is spelled as it stands, and the value is forwarded unchanged as
        /// seconds.
        /// </summary>
        public static void SetAutoPauseTimerDuration(long currentHhandle, long durationSeconds)
        {
            SetReplaySdkAutoPauseTimerDuration(currentHhandle, durationSeconds);
        }

        public static IntPtr GetMarketInfo(long currentHandle, IntPtr market, IntPtr code, int tradeDate)
        {
            return GetReplaySdkMarketInfo(currentHandle, market, code, tradeDate);
        }

        /// <summary>
        /// The begin index always reaches the library as zero or a negative number. For example,
        /// 100 becomes -100, while 0 and -5 pass through unchanged.
        /// </summary>
        public static IntPtr GetContractData(long currentHandle, IntPtr market, IntPtr code, UInt16 period, long beginIndex, long endStamp, ref UInt32 respLength)
        {
            if (beginIndex > 0)
            {
                beginIndex *= -1;
            }
            return GetReplaySdkContractData(currentHandle, market, code, period, beginIndex, endStamp, ref respLength);
        }

        /// <summary>
        /// The codes fall into ranges: negative values for failures, 0 through 6 for data and
        /// playback states, 10 through 12 for network events, and 20 for a trade-date change.
        /// </summary>
        public enum QuoteReplayStatusEnum
        {
            STATUS_FATAL = -3,
            STATUS_CRITICAL = -2,
            STATUS_ERROR = -1,
            STATUS_DATA_DEFAULT = 0,
            STATUS_DATA_LOADING = 1,
            STATUS_PLAYING = 2,
            STATUS_PAUSE = 3,
            STATUS_STOPED = 4,
            STATUS_AUTO_PAUSE = 5,
            STATUS_JUMPING = 6,
            STATUS_NETWORK_CONN_FAILED = 10,
            STATUS_NETWORK_DISCONNED = 11,
            STATUS_NETWORK_VERIFIED = 12,
            STATUS_TRADEDATE_CHANGED = 20,
        };

        /// <summary>
        /// The values start at 0 and rise by one, from Trace at 0 to Fatal at 5. Each Description
        /// attribute carries a display label.
        /// </summary>
        public enum QuoteReplayLogLevel
        {
            [Description("明细")]
            Trace = 0,
            [Description("调试")]
            Debug,
            [Description("提示")]
            Info,
            [Description("警告")]
            Warn,
            [Description("错误")]
            Error,
            [Description("致命")]
            Fatal

        }

        /// <summary>
        /// ShowByTick takes the value 1 because it follows ShowByTime, which is set to 0.
        /// </summary>
        public enum QuoteReplayShowType
        {
            [Description("按时间回放")]
            ShowByTime = 0,
            [Description("逐K回放")]
            ShowByTick,
        }

        /// <summary>
        /// The commands run from 1 to 8, and JUMP sits apart at 999.
        /// </summary>
        public enum QuoteReplayCMD
        {
            START = 1,
            PAUSE = 2,
            STOP = 3,
            END = 4,
            TRADECHANGED = 5,

            PROCESSING = 6,
            JumpForward = 7,
            JumpBackward = 8,
            JUMP = 999,
        }

        /// <summary>
        /// The message is a pointer paired with an unsigned length, so the handler has to copy the
        /// text out itself, using that length to know how much to read.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnLogNotify(long current_handle, int logLevel, IntPtr log_msg, System.UInt32 length);

        /// <summary>
        /// Like OnLogNotify and StatusCallback this delegate declares Cdecl, so it is marshalled
        /// with the convention the native library uses to invoke it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ReplayDataCallback(long current_handle, IntPtr data, int length);

        /// <summary>
        /// The status arrives as a plain int. It converts to QuoteReplayStatusEnum by a cast, since
        /// that enum's underlying type is int. The message is a pointer paired with a signed
        /// length.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void StatusCallback(long current_handle, int status, IntPtr statusMsg, int length);

        /// <summary>
        /// Unlike the three delegates above, this one carries no UnmanagedFunctionPointer attribute
        /// and takes only the handle.
        /// </summary>
        public delegate void AutoPauseCallback(long current_handle);

        #endregion
    }
}
