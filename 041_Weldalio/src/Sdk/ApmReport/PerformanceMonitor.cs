/*
 * Sets up and feeds a native performance-monitoring library through HxPerfMonApi. The static
 * constructor adds modules\performance, under the executable's folder, to PATH and records the
 * monitor program's path before the library's integrity check. Initialize does nothing if the
 * library is unavailable. Otherwise it records the process and thread ids, creates a hidden
 * window, and starts the monitor program and each module by serializing an info object to JSON,
 * handing it to HxPerfMonApi and writing a local log line. s_started becomes true only if every
 * step succeeds, and until then the Post methods return without sending anything. A background
 * loop refreshes NetworkStatus every 30 seconds for callers such as Web.
 */
using Weldalio.Core.Common.Extensions;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace Weldalio.Sdk.ApmReport
{
    public static partial class PerformanceMonitor
    {
        /// <summary>
        /// Assigned once in the static constructor and sent as performancePath when the monitor
        /// program is started.
        /// </summary>
        internal static readonly string PerformanceModule;

        /// <summary>
        /// 应用程序唯一标志
        /// </summary>
        internal static readonly string AppID = "<APM_APP_ID>";
        /// <summary>
        /// Sent as appName to the event collector module.
        /// </summary>
        internal static readonly string Executable = "happ.exe";
        /// <summary>
        /// Sent as productName both when the monitor program starts and in the user info.
        /// </summary>
        internal static readonly string ProductName = "weldalio";

        /// <summary>
        /// Gives the native thread id, which differs from a managed thread id. Initialize reads it
        /// on whatever thread calls Initialize, so MainThreadNativeID holds the main thread's id
        /// only if Initialize runs there.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern int GetCurrentThreadId();// Retrieves the thread identifier of the calling thread.

        /// <summary>
        /// 性能监控程序ID
        /// </summary>
        internal static int PerformanceProcessID { get; private set; }

        /// <summary>
        /// 主线程ID
        /// </summary>
        internal static int MainThreadNativeID { get; private set; }

        /// <summary>
        /// 当前线程进程ID
        /// </summary>
        internal static int CurrentProcessNativeID { get; private set; }

        /// <summary>
        /// Null until Initialize sets it, which happens before any Init step serializes.
        /// WhenWritingNull drops only null properties, so empty strings such as moduleName still
        /// reach the JSON.
        /// </summary>
        private static JsonSerializerOptions s_defaultJsonSerializerOptions;


        /// <summary>
        /// Reads Connected until the first poll finishes. After that only the background loop
        /// writes it, while Web reads it through NetworkStatusString.
        /// </summary>
        internal static NetworkStatus NetworkStatus { get; private set; } = NetworkStatus.Connected;
        /// <summary>
        /// The "d" format writes the enum's underlying number instead of its name, so the JSON
        /// carries a digit string.
        /// </summary>
        internal static string NetworkStatusString => $"{NetworkStatus:d}";

        /// <summary>
        /// SetLastError makes the error code of this call available to Marshal.GetLastWin32Error in
        /// the polling loop.
        /// </summary>
        [DllImport("sensapi.dll", SetLastError = true)]
        private static extern int IsNetworkAlive(ref int dwFlags);

        /// <summary>
        /// Kept in a static field so the window lives on; the hung monitor module receives its
        /// native handle.
        /// </summary>
        private static Window s_messageWindow;


        /// <summary>
        /// Runs once, before the first use of any member. PATH has to change before EnsureIntegrity
        /// so the native library can be found under &lt;exe dir&gt;\modules\performance.
        /// </summary>
        static PerformanceMonitor()
        {
            // 若要使用pinvoke进行dll调用，需要设置搜索路径。
            // 参考：
            // https://docs.microsoft.com/en-us/dotnet/framework/interop/default-marshaling-behavior

            var runPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

            // If PATH is unset, Append(null) adds nothing and the new PATH begins with ";"
            // followed by the module folder.
            string oldPath = Environment.GetEnvironmentVariable("PATH");
            // 1024 is only the starting capacity; the builder grows if PATH is longer.
            StringBuilder strResPath = new StringBuilder(1024);
            strResPath.Append(oldPath);
            strResPath.Append(";");
            strResPath.Append(runPath);
            strResPath.Append("\\modules\\performance");
            Environment.SetEnvironmentVariable("PATH", strResPath.ToString());

            PerformanceModule = runPath + "\\modules\\performance\\hxperformance.exe";

            // 确保dll可用，否则访问PerformanceMonitor的所有方法时，会抛异常。
            HxPerfMonApi.EnsureIntegrity();
        }

        /// <summary>
        /// The whole sequence sits in one try block. Any exception logs the failure and leaves
        /// s_started false, so every Post method stays silent afterwards.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                if (HxPerfMonApi.IsAvailable == false)
                {
                    return;
                }

                // The local log is set up first so that every WriteLog call in the steps below
                // gets recorded.
                s_localLog.Initialize();
                s_localLog.WriteLog("程序启动初始化APM");

                CurrentProcessNativeID = Process.GetCurrentProcess().Id;
                MainThreadNativeID = GetCurrentThreadId();

                s_defaultJsonSerializerOptions = new JsonSerializerOptions()
                {
                    // Force JsonSerializer to serialize only properties which are not null
                    DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
                };

                HttpClientLogExtension.HttpHandler = new ApmHttpHandler();

                // The order matters: CreateMessageWindow must come before InitHungMonitorModule,
                // which reads the window's handle. The monitor program is started before its
                // modules.
                CreateMessageWindow();
                InitHxPerformance();
                InitBaseMetricMonitorModule();
                InitCustomMetricModule();
                // Registers with empty user fields. The method is public, so it can be called
                // again later with the real user's details.
                InitApmUserInfo("", "", "");
                InitLogUploadModule();
                InitHungMonitorModule();
                InitEventCollectorModule();
                StartNetWorkStatusMonitor();

                // Set last, so the Post methods only start sending once every module has started.
                s_started = true;

                Logger.Info($"[{nameof(PerformanceMonitor)}] Initialize finished.", true);

            }
            catch (Exception e)
            {
                Logger.Info($"[{nameof(PerformanceMonitor)}] Initialize failed. {e}", true);
            }
        }

        /// <summary>
        /// Does nothing unless Initialize finished. The native stop and StopRecord run on a pool
        /// thread, and the caller waits at most 100 ms. On "Timeout" that work keeps running in the
        /// background, and s_started is not reset.
        /// </summary>
        public static void Stop()
        {
            if (s_started)
            {
                var status = Task.Run(() =>
                {
                    Logger.Info($"[{nameof(PerformanceMonitor)}] Begin Stop.", true);
                    HxPerfMonApi.StopHxPerformance(AppID);
                    Logger.Info($"[{nameof(PerformanceMonitor)}] End Stop.", true);
                    s_localLog.StopRecord();
                    Logger.Info($"[{nameof(PerformanceMonitor)}] StopRecord.", true);
                }).Wait(100) ? "Completed" : "Timeout";
                Logger.Info($"[{nameof(PerformanceMonitor)}] End Stop Wait. Status={status}", true);
            }
        }

        private static bool s_started = false;
        private static ApmLocalLog s_localLog = ApmLocalLog.Instance;
        /// <summary>
        /// Show followed by Hide forces WPF to create the native window, so
        /// WindowInteropHelper.Handle is non-zero later; the zero size and the absence of style and
        /// taskbar entry keep it out of sight. Creating a WPF Window needs an STA thread.
        /// </summary>
        private static void CreateMessageWindow()
        {
            s_messageWindow = new UnAPWindow();

            s_messageWindow.Title = "Weldalio-MessageWindow";
            s_messageWindow.Width = 0;
            s_messageWindow.Height = 0;
            s_messageWindow.WindowStyle = WindowStyle.None;
            s_messageWindow.ShowInTaskbar = false;
            s_messageWindow.ShowActivated = false;
            s_messageWindow.Show();
            s_messageWindow.Hide();

            s_localLog.WriteLog("CreateMessageWindow创建消息窗口");
        }


        /// <summary>
        /// Reads performanceProcessId from the monitor program's JSON reply. For example,
        /// {"performanceProcessId": 1234} gives 1234, whether the value is a number or a string.
        /// Null input, invalid JSON, a missing property or a non-integer are all swallowed, and
        /// PerformanceProcessID keeps its previous value.
        /// </summary>
        private static void ParseOutInfo(string strInfo)
        {
            try
            {
                using var jsonDoc = JsonDocument.Parse(strInfo);
                var rootElement = jsonDoc.RootElement;
                var jsonObject = rootElement.GetProperty("performanceProcessId");
                PerformanceProcessID = int.Parse(jsonObject.ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts the monitor program (hxperformance.exe under modules\performance) for this
        /// product and keeps the process id it answers with.
        /// </summary>
        private static void InitHxPerformance()
        {
            var info = new PerformanceStartInfo
            {
                app_id = AppID,
                productName = ProductName,
                productVersion = AppHelpers.GetExeVersion(),
                needStartPerformance = true,
                performancePath = PerformanceModule,
            };

            var info_json = JsonSerializer.Serialize(info, s_defaultJsonSerializerOptions);

            // The native call hands back its reply through the out argument; the reply is parsed
            // first and then logged together with the request.
            HxPerfMonApi.StartHxPerformance(info_json, out var outInfo);
            ParseOutInfo(outInfo);

            s_localLog.WriteLog("StartHxPerformance, 参数为：" + info_json + ", 返回：" + outInfo);
        }

        private static void InitBaseMetricMonitorModule()
        {
            // moduleName is an empty string rather than null, so it is kept in the JSON.
            var info = new BaseMetricInfo
            {
                app_id = AppID,
                moduleName = "",
                currentProcessId = CurrentProcessNativeID,
                mainThreadId = MainThreadNativeID,
            };

            var info_json = JsonSerializer.Serialize(info, s_defaultJsonSerializerOptions);

            HxPerfMonApi.StartBaseMetricMonitorModule(info_json);

            s_localLog.WriteLog("StartBaseMetricMonitorModule, 参数为：" + info_json);
        }

        private static void InitLogUploadModule()
        {
            var info = new LogUploadInfo
            {
                app_id = AppID,
                moduleName = "",
            };

            var info_json = JsonSerializer.Serialize(info, s_defaultJsonSerializerOptions);

            HxPerfMonApi.StartLogUploadModule(info_json);

            s_localLog.WriteLog("StartLogUploadModule, 参数为：" + info_json);
        }

        private static void InitHungMonitorModule()
        {
            // The window was already shown and hidden, so the handle exists. ToInt64 makes the
            // JSON carry it as a number.
            WindowInteropHelper windowHelper = new WindowInteropHelper(s_messageWindow);

            var info = new HungInfo
            {
                app_id = AppID,
                moduleName = "weldalio-hung",
                delayCheckWnd = windowHelper.Handle.ToInt64(),
                currentProcessId = CurrentProcessNativeID

            };

            var info_json = JsonSerializer.Serialize(info, s_defaultJsonSerializerOptions);

            HxPerfMonApi.StartHungMonitorModule(info_json);

            s_localLog.WriteLog("StartHungMonitorModule, 参数为：" + info_json);
        }

        private static void InitEventCollectorModule()
        {
            var info = new EventCollectorInfo
            {
                app_id = AppID,
                appName = Executable
            };

            var info_json = JsonSerializer.Serialize(info, s_defaultJsonSerializerOptions);

            HxPerfMonApi.StartEventCollector(info_json);

            s_localLog.WriteLog("StartEventCollector, 参数为：" + info_json);
        }

        /// <summary>
        /// Catches its own exceptions, so a failure here does not abort Initialize. Unlike the Post
        /// methods, it does not check IsAvailable or s_started.
        /// </summary>
        public static void InitApmUserInfo(string userID, string userName, string userAccount)
        {
            try
            {

                // An anonymous type, so its property names go into the JSON as written, for
                // example "userID" and "productName".
                var package = new
                {
                    app_id = AppID,
                    userID = userID,
                    userName = userName,
                    userAccount = userAccount,
                    productName = ProductName,
                    version = AppHelpers.GetExeVersion()
                };

                var package_json = JsonSerializer.Serialize(package, s_defaultJsonSerializerOptions);

                HxPerfMonApi.ApmInit(package_json);

                s_localLog.WriteLog("ApmInit, 参数为：" + package_json);
            }
            catch (Exception e)
            {
                Logger.Info($"[{nameof(PerformanceMonitor)}] InitApmUserInfo failed. {e}", true);
            }
        }


        /// <summary>
        /// A fire-and-forget task on a pool thread. The loop never ends, so it holds that thread
        /// for the life of the process, polling and logging every 30 seconds.
        /// </summary>
        private static void StartNetWorkStatusMonitor()
        {
            Task.Run(() =>
            {
                Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

                while (true)
                {
                    int flags = 0;
                    int result = IsNetworkAlive(ref flags);
                    // Either a non-zero last error or a zero result counts as Disconnected. For
                    // example, a result of 1 with a last error of 0 gives Connected.
                    NetworkStatus = Marshal.GetLastWin32Error() != 0 || result == 0 ? NetworkStatus.Disconnected : NetworkStatus.Connected;

                    s_localLog.WriteLog($"检测网络状态：NetworkStatus = {NetworkStatus}");

                    Thread.Sleep(30000);
                }
            });
        }

        /// <summary>
        /// Does nothing until Initialize has completed. Exceptions are logged, never thrown, and
        /// the local log line is written only when the log is valid.
        /// </summary>
        public static void PostLogToApm(string module, string logType, string business, string subname, string errorCode, string data, string extData = "")
        {
            if (!HxPerfMonApi.IsAvailable || !s_started)
            {
                return;
            }

            try
            {
                HxPerfMonApi.ApmPostLog(AppID,
                    module, logType, business, subname, errorCode, data, extData
                );

                if (!s_localLog.IsInvalid)
                {
                    s_localLog.WriteLog("上传APM日志，内容为：module = " + module + ", logtype = " +
                    logType + ", business = " + business + ", subname = " + subname +
                        ", errorCode = " + errorCode + ", data = " + data + ", extData = " + extData);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"PostLogToApm Error! {e}", true);
            }
        }
        /// <summary>
        /// 发送错误信息至性能监控模块
        /// </summary>
        /// <param name="data"></param>
        private static void PostInfoToApm(string module, string data)
        {
            if (!HxPerfMonApi.IsAvailable || !s_started)
            {
                return;
            }

            try
            {
                // Passes the raw data under the given module. Unlike PostLogToApm, it writes no
                // local log line.
                HxPerfMonApi.CovertOldData(AppID, module, data);
            }
            catch (Exception e)
            {
                Logger.Error($"PostInfoToApm {module} Error! {e}", true);
            }
        }

        private static void InitCustomMetricModule()
        {
            // Registers these four module names with the native custom metric module.
            var moduleontents = new CustomMetricInfo
            {
                app_id = AppID,
                moduleList = new List<string>()
                {
                    "DNSResolver",
                    "weldalio_login_stage",
                    "LoadPageTimer",
                    "weldalio_formula_stage",
                }
            };

            var info_json = JsonSerializer.Serialize(moduleontents, s_defaultJsonSerializerOptions);

            HxPerfMonApi.StartCustomMetricModule(info_json);

            s_localLog.WriteLog("StartCustomMetricModule, 参数为：" + info_json);
        }


        /// <summary>
        /// Has the same guards and the same exception handling as PostLogToApm.
        /// </summary>
        public static void PostCustomMetricToApm(string module, string metricName, string data)
        {
            if (!HxPerfMonApi.IsAvailable || !s_started)
            {
                return;
            }

            try
            {
                HxPerfMonApi.ApmPostCustomMetric(AppID,
                                    module, metricName, data
                                );

                if (!s_localLog.IsInvalid)
                {
                    s_localLog.WriteLog("上传APM日志，内容为：module = " + module + ", logtype = " +
                    metricName + ", data = " + data);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"PostLogToApm Error! {e}", true);
            }
        }

        /// <summary>
        /// Sends the data under the fixed module "weldalio_exception" through PostInfoToApm.
        /// </summary>
        public static void PostFunctionErrorToApm(string data)
        {
            PostInfoToApm("weldalio_exception", data);
        }

        /// <summary>
        /// Sends the data under the fixed module "weldalio_crash" through PostInfoToApm.
        /// </summary>
        public static void PostBugreportToApm(string data)
        {
            PostInfoToApm("weldalio_crash", data);
        }
    }
}
