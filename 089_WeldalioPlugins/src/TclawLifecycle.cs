/*
 * Starts and stops the external processes the launcher depends on, and checks when the TClaw
 * frontend is reachable. The process handles are kept in static fields, so ExProcess stops
 * whatever any instance started. Launch fires off the TClaw and StockData starts without waiting
 * for them, and WaitForFrontendAsync then polls over HTTP. The MCP server and the batch-based
 * agent are started separately, through the static StartMCPServer and InitServer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

namespace Weldalio.Plugins
{
    public class TclawLifecycle
    {
        /// <summary>
        /// Each handle stays null until its start succeeds. ExProcess receives all three whether or
        /// not they were set.
        /// </summary>
        private static ChildProcessInfo? _tClawProcess;
        private static ChildProcessInfo? _stockDataProcess;
        private static ChildProcessInfo? _mcpServerProcess;
        private readonly HttpClient _http;
        public bool IsInstalled
        {
            get
            {
                // "Installed" only means the exe file exists in InstallDir. Version is not
                // checked.
                return File.Exists(Path.Combine(LauncherConfig.InstallDir, LauncherConfig.ExeName));
            }
        }

        public TclawLifecycle(HttpClient http)
        {
            _http = http;
        }

        public void Launch()
        {
            StartTClawAsync();
            StartStockDataAsync();
        }

        public static void ExProcess()
        {
            ProcessHelper.SafeStopProcess(_tClawProcess);
            ProcessHelper.SafeStopProcess(_stockDataProcess);
            ProcessHelper.SafeStopProcess(_mcpServerProcess);
        }

        /// <summary>
        /// Returns true on the first answer with a status below 500, so a 404 still counts as
        /// "server is listening". Connection errors and slow responses are swallowed and retried
        /// after 750 ms. It returns false when the deadline passes or the token is cancelled,
        /// including during the pause. With a 120 s timeout and every probe hitting its 3 s cap,
        /// about 32 attempts fit.
        /// </summary>
        public async Task<bool> WaitForFrontendAsync(IProgress<string> status, TimeSpan timeout, CancellationToken ct = default(CancellationToken))
        {
            var deadline = DateTime.UtcNow + timeout;
            int attempt = 0;
            while (DateTime.UtcNow < deadline && !ct.IsCancellationRequested)
            {
                attempt++;
                status?.Report("等待本地服务就绪… (第 " + attempt + " 次探测 " + LauncherConfig.FrontendUrl + ")");
                try
                {
                    using (var linked = CancellationTokenSource.CreateLinkedTokenSource(ct))
                    {
                        // The linked source makes each probe give up after 3 s, while still ending
                        // at once if the caller cancels.
                        linked.CancelAfter(TimeSpan.FromSeconds(3));
                        using (HttpResponseMessage resp = await _http.GetAsync(LauncherConfig.FrontendUrl, linked.Token))
                        {
                            if ((int)resp.StatusCode < 500)
                                return true;
                        }
                    }
                }
                catch { }
                try { await Task.Delay(750, ct); }
                catch (TaskCanceledException) { break; }
            }
            return false;
        }

        public async void StartTClawAsync()
        {
            try
            {
                Logger.Info("开始 ");
                string? exePath = Path.Combine(LauncherConfig.InstallDir, LauncherConfig.ExeName);
                Logger.Info(exePath ?? "");
                // An instance already running from this path is left alone. This check runs before
                // the existence check, so in that case nothing is started.
                if (await ProcessHelper.IsProcessRunningByPathAsync(exePath))
                {
                    Logger.Info(exePath + " is Running");
                    return;
                }
                if (!File.Exists(exePath))
                {
                    Logger.Info(exePath + " is not Exist ");
                    return;
                }
                await Task.Run(delegate
                {
                    // Only the child's environment block carries TCLAW_EMBEDDED=1. The process
                    // starts with InstallDir as its working directory.
                    nint envBlock = ProcessHelper.BuildEnvironmentBlock(new Dictionary<string, string> { { "TCLAW_EMBEDDED", "1" } });
                    _tClawProcess = ProcessHelper.StartProcessNoInherit((exePath ?? ""), "", LauncherConfig.InstallDir, envBlock);
                    Logger.Info("调用 _tClawProcess ");
                });
            }
            catch (Exception ex)
            {
                Logger.Error("TClaw启动失败：" + ex.Message);
            }
        }

        public static async void StartStockDataAsync()
        {
            try
            {
                string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                // The path is relative to the host's base directory, not to InstallDir.
                string exePath = Path.Combine(baseDir, "modules\\StockData\\StockData.exe");
                if (await ProcessHelper.IsProcessRunningByPathAsync(exePath))
                {
                    Logger.Info(exePath + " is Running");
                    return;
                }
                if (!File.Exists(exePath))
                {
                    Logger.Info(exePath + " is not Exist ");
                    return;
                }
                await Task.Run(delegate
                {
                    // The working directory is set to the module's own folder.
                    _stockDataProcess = ProcessHelper.StartProcessNoInherit((exePath ?? ""), "", Path.Combine(baseDir, "modules\\StockData"), 0);
                });
            }
            catch (Exception ex)
            {
                Logger.Error("StockData.exe启动失败：" + ex.Message);
            }
        }

        public static async void StartMCPServer()
        {
            try
            {
                string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                // Same pattern as StockData: skip if running, skip if missing, otherwise start
                // from its module folder.
                string exePath = Path.Combine(baseDir, "modules\\MCPServer\\client-mcp.exe");
                if (await ProcessHelper.IsProcessRunningByPathAsync(exePath))
                {
                    Logger.Info(exePath + " is Running");
                    return;
                }
                if (!File.Exists(exePath))
                {
                    Logger.Info(exePath + " is not Exist ");
                    return;
                }
                await Task.Run(delegate
                {
                    _mcpServerProcess = ProcessHelper.StartProcessNoInherit((exePath ?? ""), "", Path.Combine(baseDir, "modules\\MCPServer"), 0);
                });
            }
            catch (Exception ex)
            {
                Logger.Error("client-mcp.exe启动失败：" + ex.Message);
            }
        }

        public static void InitServer()
        {
            StartOpenCode();
        }

        private static void StartOpenCode()
        {
            // Does nothing unless the OpenCode special config is enabled.
            if (!Helpers.GetSpecialConfig(Functions.OpenCode))
                return;
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string batPath = Path.Combine(baseDir, "openchamber-windows-x64\\start_agent.bat");
            if (string.IsNullOrEmpty(batPath) || !File.Exists(batPath))
            {
                Logger.Info(batPath + " is not Exist ");
                return;
            }
            try
            {
                // The batch file receives "weldalio" as its argument. A path containing a space is
                // wrapped in quotes. WaitForExit blocks the calling thread until the batch script
                // ends.
                using (Process? p = Process.Start(new ProcessStartInfo
                {
                    FileName = "cmd.exe",
                    // 用 /d 跳过 AutoRun，/s /c 保留批处理自身的引号规则
                    // net48 has no ArgumentList: the same line it builds (an argument with a space quoted).
                    Arguments = "/d /s /c " + (batPath.IndexOf(' ') >= 0 ? "\"" + batPath + "\"" : batPath) + " weldalio",
                    UseShellExecute = false,
                    CreateNoWindow = true
                }))
                {
                    p?.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("start_argent.bat 启动失败: " + ex.ToString());
            }
        }
    }
}
