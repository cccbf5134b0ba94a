/*
 * Hosts an MCP HTTP server inside the application and shows a WPF window that monitors it. Run and
 * StartManually both go through StartMcpServer, which gathers the statistics tool and one adapter
 * per agent function tool into a McpRequestHandler and starts McpHttpServer on the configured
 * port. ShowMonitorWindow is called after StartMcpServer because its status text reads the server
 * state once, when the window is built. OnLog sends every handler and server message to the logger
 * and, once the window exists, to its log list. The static Instance holds the most recently
 * constructed plugin.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Context;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.McpServer.Server;
using Weldalio.Sdk.McpServer.Tools;
using Weldalio.Sdk.MCP.ToosEngine;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.McpServer
{
    public class McpServerPlugin : IWeldalioContextPluginLoader
    {
        /// <summary>
        /// Null until StartMcpServer first runs; the properties below fall back to _port or false
        /// while it is null.
        /// </summary>
        private McpHttpServer _server;
        /// <summary>
        /// A single session manager is created per plugin and handed to every server this plugin
        /// creates.
        /// </summary>
        private readonly SessionManager _sessionManager = new SessionManager();
        private WeldalioWindow _monitorWindow;
        private int _port = 8080;
        private IWeldalioContext _weldalioContext;

        /// <summary>
        /// Each constructor overwrites this, so the plugin constructed last is the one
        /// StartManually uses.
        /// </summary>
        public static McpServerPlugin Instance { get; private set; }

        public bool IsRunning => _server?.IsRunning ?? false;
        public int CurrentPort => _port;
        /// <summary>
        /// The port the server actually bound, which can differ from _port; before a server exists
        /// it reports the requested port.
        /// </summary>
        public int ActualPort => _server?.ActualPort ?? _port;

        public McpServerPlugin()
        {
            Instance = this;
        }

        public McpServerPlugin(int port)
        {
            _port = port;
            Instance = this;
        }

        public void Run(IWeldalioContext weldalioContext)
        {
            // Both steps are queued on the UI thread because the monitor window is a WPF control
            // and has to be created on the dispatcher thread.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                StartMcpServer();
                ShowMonitorWindow();
            });
        }

        public static void StartManually(int port, bool showWindow = false)
        {
            // An instance that already exists is reused, and in that case the port argument is not
            // applied.
            if (Instance == null)
                Instance = new McpServerPlugin(port);

            // With no WPF Application there is no dispatcher, so the server is started on the
            // calling thread and no window is shown.
            if (Application.Current?.Dispatcher != null)
            {
                // 在 UI 线程启动服务器
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    Instance.StartMcpServer();
                    Instance.ShowMonitorWindow();
                });
            }
            else
            {
                // 没有 WPF 应用，在当前线程启动（Console 应用）
                Instance.StartMcpServer();
            }
        }

        private void StartMcpServer()
        {
            // Calling this again while the server is running only logs a message, so no second
            // listener is started on the same port.
            if (_server?.IsRunning ?? false)
            {
                Weldalio.Core.Protocols.Logger.Info("MCP Server 已在运行，跳过启动", outputToUi: true);
                return;
            }

            // The statistics tool is added first, followed by one adapter for each tool returned
            // by the AgentFunctionToolEngine singleton.
            var tools = new List<ITool>();

            // 添加统计查询工具
            tools.Add(new GetCallStatisticsTool());
            OnLog("已注册工具: getCallStatistics");

            // 添加动态加载的工具（FunctionToolEngine）
            var allTools = Weldalio.Util.Singleton<AgentFunctionToolEngine>.GetInstance().GetAllTools();

            foreach (var toolEngine in allTools)
            {
                tools.Add(new AgentFunctionToolAdapter(toolEngine));
                OnLog($"已加载工具: {toolEngine.ToolName}");
            }

            // The dispatcher is passed so tools can marshal work onto the UI thread;
            // without a WPF application (console path) no dispatcher is available and null is passed.
            var handler = new McpRequestHandler(tools.ToArray(), Application.Current?.Dispatcher);
            handler.OnLog += OnLog;

            _server = new McpHttpServer(handler, _sessionManager);
            _server.OnLog += OnLog;

            // Start may fail to bind, so IsRunning is checked afterwards before the address is
            // announced.
            _server.Start(_port);

            if (_server.IsRunning)
            {
                Weldalio.Core.Protocols.Logger.Info($"MCP Server 已启动\n地址: http://localhost:{_server.ActualPort}/mcp/", outputToUi: true);
                // The pipe host is told the port the server actually bound to, not the one that
                // was requested.
                NotifyPipeServerMcpStarted(_server.ActualPort);
            }
        }

        private void NotifyPipeServerMcpStarted(int port)
        {
            // A missing or failing pipe host must not break server startup, so every exception
            // here is swallowed.
            try
            {
                var host = Weldalio.Sdk.ModuleModel.PipeServiceHost.Instance;
                if (host.IsStarted)
                {
                    host.SendMessageAsync("notify", "McpConfig", new { enabled = true, port = port });
                }
            }
            catch { }
        }

        private void OnLog(string message)
        {
            // The timestamp is taken when the message arrives, not when the UI thread adds the
            // entry to the list.
            var logEntry = $"[{System.DateTime.Now:HH:mm:ss}] {message}";
            Weldalio.Core.Protocols.Logger.Info($"MCP: {message}", outputToUi: true);

            // Log messages can arrive before the window exists or without any WPF app; the window
            // check keeps the Application.Current access below limited to the case where a window
            // was created.
            if (_monitorWindow != null)
            {
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    // The ListBox is found by walking the StackPanel children, so this depends on
                    // the layout that ShowMonitorWindow builds.
                    if (_monitorWindow.Content is StackPanel stackPanel)
                    {
                        foreach (var child in stackPanel.Children)
                        {
                            if (child is ListBox logList)
                            {
                                logList.Items.Add(logEntry);
                                // Keeps at most 100 entries: adding the 101st removes the oldest.
                                // Lines added by the statistics button are not trimmed until the
                                // next log message arrives.
                                if (logList.Items.Count > 100)
                                    logList.Items.RemoveAt(0);
                                logList.ScrollIntoView(logList.Items[logList.Items.Count - 1]);
                            }
                        }
                    }
                });
            }
        }

        private void ShowMonitorWindow()
        {
            // A second call only brings the existing window to the front; its status text is not
            // refreshed.
            if (_monitorWindow != null)
            {
                _monitorWindow.Activate();
                return;
            }

            _monitorWindow = new WeldalioWindow(needMinimizeButton: false)
            {
                Title = "MCP Server 监控",
                Width = 600,
                Height = 450,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            var content = new StackPanel();

            // 状态栏
            var statusPanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(10) };
            // Status and endpoint are captured once here; afterwards only the stop button changes
            // them.
            var statusLabel = new TextBlock
            {
                Text = (_server?.IsRunning ?? false) ? "运行中" : "已停止",
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 20, 0)
            };
            var endpointLabel = new TextBlock
            {
                Text = (_server?.IsRunning ?? false) ? $"http://localhost:{ActualPort}/mcp/" : "",
                Foreground = Brushes.Blue
            };
            statusPanel.Children.Add(statusLabel);
            statusPanel.Children.Add(endpointLabel);

            var logList = new ListBox
            {
                Height = 300,
                Margin = new Thickness(10)
            };

            var buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(10) };

            var stopButton = new Button
            {
                Content = "停止服务",
                Width = 80,
                Margin = new Thickness(0, 0, 10, 0)
            };
            // The button disables itself after stopping, and nothing in the window starts the
            // server again.
            stopButton.Click += (s, e) =>
            {
                _server?.Stop();
                statusLabel.Text = "已停止";
                endpointLabel.Text = "";
                stopButton.IsEnabled = false;
            };

            var clearButton = new Button
            {
                Content = "清空日志",
                Width = 80,
                Margin = new Thickness(0, 0, 10, 0)
            };
            clearButton.Click += (s, e) => logList.Items.Clear();

            var statsButton = new Button
            {
                Content = "查看统计",
                Width = 80,
                Margin = new Thickness(0, 0, 10, 0)
            };
            // The statistics are written into the same log list, sorted by call count from highest
            // to lowest, with each count right-aligned to four characters.
            statsButton.Click += (s, e) =>
            {
                logList.Items.Add("");
                logList.Items.Add("=== MCP Tool 调用统计 ===");
                logList.Items.Add($"总计调用: {McpCallStatistics.TotalCalls} 次");
                logList.Items.Add("");

                foreach (var tool in McpCallStatistics.GetRecords().Values.OrderByDescending(r => r.CallCount))
                {
                    logList.Items.Add($"  [{tool.CallCount,4}x] {tool.ToolName}");
                }
                logList.Items.Add("========================");
                logList.ScrollIntoView(logList.Items[logList.Items.Count - 1]);
            };

            var exportButton = new Button
            {
                Content = "输出摘要",
                Width = 80
            };
            // Writes the summary to the AI logger instead of the window list.
            exportButton.Click += (s, e) =>
            {
                LoggerAi.Info(McpCallStatistics.FormatSummary());
            };

            buttonPanel.Children.Add(stopButton);
            buttonPanel.Children.Add(clearButton);
            buttonPanel.Children.Add(statsButton);
            buttonPanel.Children.Add(exportButton);

            // This order (status panel, log list, buttons) matters because OnLog looks for the
            // ListBox among these direct children.
            content.Children.Add(statusPanel);
            content.Children.Add(logList);
            content.Children.Add(buttonPanel);

            _monitorWindow.Content = content;
            _monitorWindow.Show();
        }
    }
}
