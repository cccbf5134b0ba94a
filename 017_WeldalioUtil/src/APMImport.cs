/*
 * Bridges the client to a native performance-monitoring library that sits in a subfolder of the
 * application directory. InitMonitor must run first. It records the calling thread's Win32 id and
 * creates a hidden window. Then, on a worker thread, it starts the engine, which sets _isStarted,
 * and starts the metric, log-upload, custom-metric and event modules. APMInit and AddApmLog do
 * nothing until _isStarted is true, and every public method returns at once when the library file
 * is absent. Payloads passed by pointer are encoded to byte arrays and pinned only for the length
 * of the native call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Interop;



namespace Weldalio.Util;

public static partial class APMImport
{
     /// <summary>
     /// Set only by StartHxPerformance, to true when the engine returns 0. It gates APMInit and
     /// AddApmLog, and it makes later InitMonitor calls return true without starting anything.
     /// </summary>
     private static bool _isStarted  = false;
     /// <summary>
     /// Becomes true only after APMInit runs with a non-empty user ID; from then on, further
     /// APMInit calls return early.
     /// </summary>
     private static bool _isInited   = false;
     /// <summary>
     /// The OS thread id, not the managed id, of the thread that called InitMonitor;
     /// StartBaseMetricMonitor reports it as mainThreadId.
     /// </summary>
     private static int  _mainThreadID = 0;
     /// <summary>
     /// The hidden window's handle. It is zero until CreateHungHookWindow runs, and
     /// StartHungMonitor sends it as delayCheckWnd.
     /// </summary>
     private static nint _hideWinHandle;
     #region import dll hxperformance

     /// <summary>
     /// The same relative path serves both as the DllImport target and as the file IsApmEnabled
     /// looks for under the base directory.
     /// </summary>
     private const string _dllPerfMonName = "hxperformance/HxPerfMonApi.dll";
     /// <summary>
     /// 开启性能监控引擎
     /// </summary>
     /// <param name="pOutInfo">out StartPerformanceInfo*</param>
     /// <returns>0成功</returns>
     [DllImport(_dllPerfMonName, CallingConvention = CallingConvention.Cdecl)]
     private static extern int StartHxPerformance(IntPtr startInfo, out IntPtr pOutInfo, out int nOutInfoLen);

     /// <summary>
     /// 主线程，应用关闭前调用
     /// </summary>
     /// <param name="appId">const char* appId</param>
     [DllImport(_dllPerfMonName, CallingConvention = CallingConvention.Cdecl)]
     private static extern void StopHxPerformance(string appId);
    

     /// <summary>
     /// 释放相关数据
     /// </summary>
     /// <param name="pData">void* pData</param>
     [DllImport(_dllPerfMonName, CallingConvention = CallingConvention.Cdecl)]
     private static extern void ReleaseData(IntPtr pData);
        

     /// <summary>
     /// 开启系统相关指标监控
     /// </summary>
     /// <param name="baseMetricInfo">const char* BaseMetricInfo</param>
     /// <returns>0 成功</returns>
     [DllImport(_dllPerfMonName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
     private static extern int StartBaseMetricMonitorModule(string baseMetricInfo);
     
     /// <summary>
     /// Receives a pointer to the zero-terminated UTF-8 JSON that APMInit builds.
     /// </summary>
     [DllImport(_dllPerfMonName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
     private static extern void ApmInit(IntPtr userInfo);
     
     /// <summary>
     /// Returns 0 on success; StartLogUpload only logs any other value.
     /// </summary>
     [DllImport(_dllPerfMonName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
     private static extern int StartLogUploadModule(string strLogUploadInfo);
     
     /// <summary>
     /// Business, subname, data and extData are raw pointers, so AddApmLog chooses their byte
     /// encoding; appID, module, logType and errCode use default string marshalling.
     /// </summary>
     [DllImport(_dllPerfMonName, CallingConvention = CallingConvention.Cdecl)]
     private static extern void ApmPostLog(string     appID, string module, string logType, IntPtr bussiness, IntPtr subname, string errCode, IntPtr data, IntPtr extData);
     
     /// <summary>
     /// Receives the JSON from StartHungMonitor; only a return of 0 is treated as success.
     /// </summary>
     [DllImport(_dllPerfMonName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
     private static extern int StartHungMonitorModule(string strHungInfo);
     
     /// <summary>
     /// Receives the module-list JSON built by StartCustomMetric.
     /// </summary>
     [DllImport(_dllPerfMonName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
     private static extern int StartCustomMetricModule(string strHungInfo);

     /// <summary>
     /// The data argument is a pointer to pinned bytes supplied by AddApmCustomMetric.
     /// </summary>
     [DllImport(_dllPerfMonName, CallingConvention = CallingConvention.Cdecl)]
     private static extern void ApmPostCustomMetric(string appID, string module, string metricName, IntPtr data);

     /// <summary>
     /// Returns the Win32 thread id, which differs from Environment.CurrentManagedThreadId.
     /// </summary>
     [DllImport("kernel32.dll")]
     private static extern int GetCurrentThreadId();

     /// <summary>
     /// Shares its name with the parameterless private StartEventCollector below; the two are told
     /// apart only by their parameters, and the private one calls this one.
     /// </summary>
     [DllImport(_dllPerfMonName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
     private static extern int StartEventCollector(string strEventInfo);
     #endregion

     #region internal

     /// <summary>
     /// 监控初始化
     /// </summary>
     public static async Task<bool> InitMonitor()
     {
         // IsApmEnabled checks the disk on every call, so a missing library file makes this return
         // false before any state changes.
         if (!IsApmEnabled())
         {
             return false;
         }

         if (_isStarted)
          {
               return true;
          }

          try
          {
               // The thread id and the window are both taken on the calling thread, before work
               // moves to the thread pool; the hidden window is created at this point.
               _mainThreadID = GetCurrentThreadId();
               CreateHungHookWindow();

               // All modules start even if the engine start fails, and their failures are only
               // logged; the returned bool reflects the engine start alone.
               return await Task.Run(async () =>
                               {
                                    var result = StartHxPerformance();

                                    // 开启监控模块
                                    StartBaseMetricMonitor();
                                    // With an empty user ID, APMInit sends the app info but leaves
                                    // _isInited false, so a later call carrying the real user is
                                    // still accepted. If the engine failed to start, APMInit
                                    // returns at its _isStarted check.
                                    APMInit("","","");
                                    StartLogUpload();

                                    StartCustomMetric();
                                    StartEventCollector();
                                    return result;
                               });
          }
          catch (Exception e)
          {
               // The await sits inside the try, so exceptions thrown on the worker thread are also
               // logged here and yield false.
               LogHelper.Quote.LogError(e.ToString());
               return false;
          }
     }

     /// <summary>
     /// 初始化
     /// </summary>
     /// <param name="userID"></param>
     /// <param name="userName"></param>
     /// <param name="userAccount"></param>
     public static void APMInit(string userID, string userName, string userAccount)
     {
         if (!IsApmEnabled())
         {
             return;
         }
         if (!_isStarted)
          {
               return;
          }
          if (_isInited)
          {
               return;
          }
          // Null user fields become "", so every key is present with a string value.
          var data = new JsonObject
                     {
                          { "appID", "weldalio-client-future" },
                          { "userId", userID == null ? "" : userID },
                          { "userName", userName == null ? "" : userName },
                          { "productVersion",  ApplicationHelper.GetExeVersion() },
                          { "userAccount", userAccount == null ? "" : userAccount }
                     };
          var json     = data.ToJsonString();
          var utf8Array = Encoding.UTF8.GetBytes(json + "\0");
          // Pinning stops the GC from moving the array while native code reads it. The pointer is
          // valid only until Free runs, right after the call.
          var pDynamic  = GCHandle.Alloc(utf8Array, GCHandleType.Pinned);
          // The byte array ends with a trailing zero, so the pointer reaches the native side as
          // a zero-terminated string.
          ApmInit(pDynamic.AddrOfPinnedObject());
          pDynamic.Free();

          // 登录完成，初始化成功
          if (!string.IsNullOrEmpty(userID))
          {
               _isInited = true;
          }
     }

     /// <summary>
     /// 添加APM日志
     /// </summary>
     /// <param name="module"></param>
     /// <param name="logType"></param>
     /// <param name="bussiness"></param>
     /// <param name="subname"></param>
     /// <param name="errCode"></param>
     /// <param name="data"></param>
     /// <param name="extData"></param>
     public static void AddApmLog(string module, string logType, string bussiness, string subname, string errCode, string data, string extData = "")
     {
         if (!IsApmEnabled())
         {
             return;
         }

         if (!_isStarted)
          {
               return;
          }

          // Null or empty data becomes "", which after the appended "\0" encodes to a single zero
          // byte.
          data    = string.IsNullOrEmpty(data) ? "" : data;
          extData = string.IsNullOrEmpty(extData) ? "" : extData;

          // GB2312 is used here, not UTF-8 as in APMInit. A null bussiness still works, because
          // null + "\0" is "\0". For example, "Warn" encodes to 5 bytes, the last one zero. On
          // modern .NET this code page is available only after CodePagesEncodingProvider is
          // registered; otherwise GetEncoding throws.
          var utf8BussinessArray = Encoding.GetEncoding("GB2312").GetBytes(bussiness + "\0");
          var pBussiness         = GCHandle.Alloc(utf8BussinessArray, GCHandleType.Pinned);
          var pBussinessPtr      = pBussiness.AddrOfPinnedObject();

          var utf8SubnameArray = Encoding.GetEncoding("GB2312").GetBytes(subname + "\0");
          var pSubname         = GCHandle.Alloc(utf8SubnameArray, GCHandleType.Pinned);
          var pSubnamePtr      = pSubname.AddrOfPinnedObject();

          var utf8DataArray = Encoding.GetEncoding("GB2312").GetBytes(data + "\0");
          var pDynamic      = GCHandle.Alloc(utf8DataArray, GCHandleType.Pinned);
          var pDynamicPtr   = pDynamic.AddrOfPinnedObject();

          var utf8ExtDataArray = Encoding.GetEncoding("GB2312").GetBytes(extData + "\0");
          var pExtDynamic      = GCHandle.Alloc(utf8ExtDataArray, GCHandleType.Pinned);
          var pExtDynamicPtr   = pExtDynamic.AddrOfPinnedObject();

          // All four pinned buffers must stay alive through this call and are released immediately
          // after it.
          ApmPostLog("weldalio-client-future", module, logType, pBussinessPtr, pSubnamePtr, errCode, pDynamicPtr, pExtDynamicPtr);
          pDynamic.Free();
          pExtDynamic.Free();
          pSubname.Free();
          pBussiness.Free();
     }

     /// <summary>
     /// 添加自定义指标需要上报场景
     /// </summary>
     /// <param name="moduleName"></param>
     /// <param name="metricName"></param>
     /// <param name="data"></param>
     public static void AddApmCustomMetric(string moduleName, string metricName, string data)
     {
         if (!IsApmEnabled())
         {
             return;
         }

         // Only the library-file check gates this method; it runs whether or not the engine has
         // started. A null data throws ArgumentNullException from GetBytes.
         var utf8ExtDataArray = Encoding.UTF8.GetBytes(data);
          var pDynamic         = GCHandle.Alloc(utf8ExtDataArray, GCHandleType.Pinned);
          var pDynamicPtr      = pDynamic.AddrOfPinnedObject();
          ApmPostCustomMetric("weldalio-client-future", moduleName, metricName, pDynamicPtr);
          pDynamic.Free();
     }

     /// <summary>
     /// APM结束
     /// </summary>
     public static void ApmStop()
     {
         if (!IsApmEnabled())
         {
             return;
         }
         // Uses the same app id that the start calls pass.
         StopHxPerformance("weldalio-client-future");
     }

     /// <summary>
     /// 开启hung监听
     /// </summary>
     public static void StartHungMonitor()
     {
         if (!IsApmEnabled())
         {
             return;
         }

         // The window handle is sent as a 64-bit integer; if InitMonitor has not yet created the
         // window, delayCheckWnd is 0.
         var info = new JsonObject
                    {
                         { "app_id", "weldalio-client-future" }, { "moduleName", "weldalio-client-future" }, { "delayCheckWnd", ((IntPtr)_hideWinHandle).ToInt64() }, { "currentProcessId", Process.GetCurrentProcess().Id }
                    }.ToJsonString();
          
          // A non-zero result is only logged; the caller is not told.
          if (StartHungMonitorModule(info) != 0)
          {
               LogHelper.Quote.LogError("APM StartHungMonitorModule failed");
          }
     }

     /// <summary>
     /// Starts the monitoring engine for this app from its folder; the other modules start only
     /// after it (_isStarted). The engine's reply is released at once.
     /// </summary>
     private static bool StartHxPerformance()
     {
          // workDir is the library's folder under the AppDomain base directory.
          var info = new JsonObject { { "app_id", "weldalio-client-future" }, { "workDir", GetPerformanceDirectory() }, { "currentProcessId", Process.GetCurrentProcess().Id } }.ToJsonString();
          // Zero-terminated, as the engine reads a C string.
          var pInfo = GCHandle.Alloc(Encoding.UTF8.GetBytes(info + "\0"), GCHandleType.Pinned);
          try
          {
               int code = StartHxPerformance(pInfo.AddrOfPinnedObject(), out IntPtr pOutInfo, out _);
               // The engine's reply pointer is released only when non-null; the reply length is
               // ignored.
               if (pOutInfo != IntPtr.Zero)
               {
                    ReleaseData(pOutInfo);
               }
               // Return code 0 sets _isStarted. A code such as 3 leaves it false and logs "APM
               // StartHxPerformance failed: 3", after which APMInit and AddApmLog stay silent.
               _isStarted = code == 0;
               if (!_isStarted)
               {
                    LogHelper.Quote.LogError("APM StartHxPerformance failed: " + code);
               }
               return _isStarted;
          }
          finally
          {
               // The finally block frees the pinned buffer even if the native call throws, for
               // example DllNotFoundException.
               pInfo.Free();
          }
     }

     private static string GetPerformanceDirectory()
     {
          // For example, a base directory of C:\App\ yields C:\App\hxperformance.
          var curDir = AppDomain.CurrentDomain.BaseDirectory;

          return Path.Combine(curDir, "hxperformance");
     }

     private static void StartBaseMetricMonitor()
     {
          // JsonObject.ToString produces indented JSON, while the other builders use the compact
          // ToJsonString; the module name is sent empty.
          var json           = new JsonObject { { "app_id", "weldalio-client-future" }, { "currentProcessId", Process.GetCurrentProcess().Id }, { "mainThreadId", _mainThreadID }, { "moduleName", "" } }
               .ToString();

          if (StartBaseMetricMonitorModule(json) != 0)
          {
               LogHelper.Quote.LogError("APM StartBaseMetricMonitorModule failed");
          }
     }

     private static void StartLogUpload()
     {
          // Only the app id and an empty module name are sent.
          var json = new JsonObject { { "app_id", "weldalio-client-future" }, { "moduleName", "" } }.ToString();

          if (StartLogUploadModule(json) != 0)
          {
               LogHelper.Quote.LogError("APM StartLogUploadModule failed");
          }
     }

     private static void StartCustomMetric()
     {
          var metricInfo = new JsonObject { { "app_id", "weldalio-client-future" } };
          // The resulting JSON has app_id plus "moduleList":["logintimecost_metric"].
          var logList = new JsonArray(new List<JsonNode> { "logintimecost_metric" }.ToArray());
          
          metricInfo.Add("moduleList", logList);
          
          var json = metricInfo.ToJsonString();

          if (StartCustomMetricModule(json) != 0)
          {
               LogHelper.Quote.LogError("APM StartCustomMetricModule failed");
          }
     }

     /// <summary>
     /// Runs only while the handle is zero, so repeated calls reuse the first window.
     /// </summary>
     private static void CreateHungHookWindow()
     {
          // 创建一个不可明显，不占用任务栏的窗口
          if (_hideWinHandle == IntPtr.Zero)
          {
               {
                    // The window is never shown: it has zero size, no taskbar entry, and
                    // EnsureHandle creates its Win32 handle without Show.
                    var window = new Window();
                    window.Width         = 0;
                    window.Height        = 0;
                    window.ShowInTaskbar = false;
                    window.Title         = "HungHookWindow";
                    _hideWinHandle       = new WindowInteropHelper(window).EnsureHandle();
               }
          }
     }

     private static void StartEventCollector()
     {
          // Sends the app id together with a fixed process name.
          var json = new JsonObject { { "app_id", "weldalio-client-future" }, { "appName", "happ.exe" } }.ToJsonString();

          if (StartEventCollector(json) != 0)
          {
               LogHelper.Quote.LogError("APM StartEventCollector failed");
          }
     }

     private static bool IsApmEnabled()
     {
          // The check runs against the file on every call; if the file is missing, every public
          // entry point turns into a no-op.
          string dllPath = Path.Combine(ApplicationHelper.BaseDirectory, _dllPerfMonName);
          return File.Exists(dllPath);
     }
     #endregion
}
