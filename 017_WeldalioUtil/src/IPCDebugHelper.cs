/*
 * Hosts a small WPF status window on its own background STA thread with its own dispatcher loop,
 * so the window keeps responding while the application's UI thread is blocked. ShowDebugWindow
 * starts that thread, waits up to three seconds for the window to be shown, and then starts a
 * cancellable loop on the thread pool. Closing the window, from its button through StopDebug or
 * directly, cancels that loop and shuts the thread's dispatcher down. ParseFromLog rebuilds a
 * MsgContent from a logged line, and StartUIHeartbeat logs stalls of the application's own UI
 * thread.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Util.IPC;

namespace Weldalio.Util
{
    /// <summary>
    /// IPC通道状态调试窗口 - 用于开发/调试独立查看IPC通道状态
    /// </summary>
    public static class IPCDebugHelper
    {
        /// <summary>
        /// The window and its text block are created on the STA thread, and other threads reach
        /// them only through _staDispatcher.
        /// </summary>
        private static Window _debugWindow;
        private static TextBlock _statusText;
        /// <summary>
        /// A new token source is created for each showing and is cancelled by StopDebug or by the
        /// window's Closed handler.
        /// </summary>
        private static CancellationTokenSource _cts;
        private static bool _isShowing;
        /// <summary>
        /// This is the dispatcher of the STA thread and is assigned from inside that thread. It is
        /// null until then, and StopDebug sets it back to null.
        /// </summary>
        private static Dispatcher _staDispatcher;
        /// <summary>
        /// Each showing gets a new event, which the STA thread sets once the window is visible.
        /// </summary>
        private static ManualResetEventSlim _windowReady;
        
        /// <summary>
        /// 打开IPC调试窗口
        /// </summary>
        public static void ShowDebugWindow()
        {
            // Both values must be set to reuse the window. If the thread failed before assigning
            // its dispatcher, a new thread is started instead.
            if (_isShowing && _staDispatcher != null)
            {
                // 已在运行，激活窗口
                try
                {
                    // Activate must run on the window's own thread, and any exception from the
                    // call is ignored.
                    _staDispatcher.Invoke(() => _debugWindow?.Activate());
                }
                catch { }
                return;
            }
            
            _isShowing = true;
            _cts = new CancellationTokenSource();
            _windowReady = new ManualResetEventSlim();
            
            // 在独立STA线程运行WPF窗口，完全不依赖于主线程
            var staThread = new Thread(() =>
            {
                try
                {
                    // CurrentDispatcher, read on this thread, creates the dispatcher bound to it.
                    // Later Invoke calls from other threads go through that dispatcher.
                    _staDispatcher = Dispatcher.CurrentDispatcher;
                    CreateDebugWindow();
                    // The signal comes after Show, so the waiting caller continues once the window
                    // exists, or after its timeout.
                    _windowReady.Set();
                    // This call blocks and pumps messages until the Closed handler's shutdown ends
                    // it, and then the thread exits.
                    Dispatcher.Run(); // 这个线程专门运行WPF消息循环
                }
                catch (Exception)
                {
                    // 调试窗口失败不影响主应用
                }
            });
            // A WPF window needs an STA thread, and the apartment state must be set before Start.
            staThread.SetApartmentState(ApartmentState.STA);
            // As a background thread it does not keep the process alive at exit.
            staThread.IsBackground = true;
            staThread.Name = "IPCDebugWindow";
            staThread.Start();
            
            // 等待窗口创建完成
            _windowReady.Wait(3000);
            
            // 启动刷新任务（在线程池中，不阻塞）
            Task.Run(() => StartRefreshLoop(_cts.Token));
        }
        
        private static void CreateDebugWindow()
        {
            _debugWindow = new Window
            {
                Title = "IPC通道状态监控",
                Width = 500,
                Height = 420,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Topmost = true
            };
            
            var panel = new StackPanel { Margin = new Thickness(10) };
            
            var titleText = new TextBlock 
            { 
                Text = "IPC通道实时状态（独立线程）", 
                FontSize = 16, 
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 10)
            };
            panel.Children.Add(titleText);
            
            var intervalText = new TextBlock 
            { 
                Text = "刷新间隔: 500ms | 独立线程运行，不受主UI阻塞影响",
                Margin = new Thickness(0, 0, 0, 10)
            };
            panel.Children.Add(intervalText);
            
            _statusText = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap
            };
            panel.Children.Add(_statusText);
            
            var btnStop = new Button
            {
                Content = "关闭监控",
                Margin = new Thickness(0, 10, 0, 0),
                Padding = new Thickness(20, 5, 20, 5)
            };
            // StopDebug Invokes onto this same thread. An Invoke made from the dispatcher's own
            // thread runs directly.
            btnStop.Click += (s, e) => StopDebug();
            panel.Children.Add(btnStop);
            
            _debugWindow.Content = panel;
            
            // 窗口关闭时停止
            _debugWindow.Closed += (s, e) =>
            {
                // Closed fires whether the window is closed by the button or by the user, so both
                // paths cancel the loop and clear the flag here.
                _cts?.Cancel();
                _isShowing = false;
                // The shutdown is queued at Background priority, so pending work runs first. Then
                // Dispatcher.Run returns and the STA thread ends.
                Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
            };
            
            _debugWindow.Show();
        }
        
        private static async Task StartRefreshLoop(CancellationToken ct)
        {
            // 纯调试模式，不发送任何数据包
            while (!ct.IsCancellationRequested)
            {
                // The token is not passed to Delay, so after Cancel the loop ends within one 500
                // ms wait.
                await Task.Delay(500);
            }
        }
        
        private static string FormatBytes(long bytes)
        {
            // Sizes use 1024-based units. For example, 1536 gives "1.5 KB" and 3145728 gives "3.0
            // MB".
            if (bytes < 1024)
                return $"{bytes} B";
            else if (bytes < 1024 * 1024)
                return $"{bytes / 1024.0:F1} KB";
            else
                return $"{bytes / 1024.0 / 1024.0:F1} MB";
        }
        
        /// <summary>
        /// 停止调试窗口
        /// </summary>
        public static void StopDebug()
        {
            // Cancelling first stops the loop even when the window is already gone.
            _cts?.Cancel();
            _isShowing = false;
            try
            {
                // Close must run on the window's thread, where it raises Closed. That handler then
                // shuts the dispatcher down.
                _staDispatcher?.Invoke(() =>
                {
                    _debugWindow?.Close();
                    _debugWindow = null;
                });
            }
            catch { }
            // Clearing this afterwards makes the next ShowDebugWindow build a new thread rather
            // than try to activate the old window.
            _staDispatcher = null;
        }
        
        /// <summary>
        /// Parse MsgContent from a log line for manual verification
        /// 解析日志行中的MsgContent
        /// </summary>
        public static MsgContent ParseFromLog(string logLine)
        {
            // 示例: DataType=CategoryBarRequest, SrcPID=-1, DstPID=6172, RequestID=1523, BodyLength=509, Body=[...]
            string dataType = ExtractValue(logLine, "DataType=", ", ");
            // Each numeric field is cut out by ExtractValue and parsed with int.Parse, which
            // throws on text that is not an integer.
            int srcPID = int.Parse(ExtractValue(logLine, "SrcPID=", ", "));
            int dstPID = int.Parse(ExtractValue(logLine, "DstPID=", ", "));
            int requestID = int.Parse(ExtractValue(logLine, "RequestID=", ", "));
            int bodyLength = int.Parse(ExtractValue(logLine, "BodyLength=", ", "));
            
            // 解析Body（16进制字符串）
            string bodyHex = ExtractValue(logLine, "Body=[", "]");
            // Body bytes come from the hex text, while BodyLength is taken as logged and is not
            // recomputed from them.
            byte[] bodyBytes = HexToBytes(bodyHex);
            
            // DataType must be an IPCDataType member name (case-sensitive) or a numeric string,
            // otherwise Enum.Parse throws.
            return new MsgContent
            {
                Header = new MsgHeader
                {
                    DataType = (int)Enum.Parse(typeof(IPCDataType), dataType),
                    SrcPID = srcPID,
                    DstPID = dstPID,
                    RequestID = requestID,
                    BodyLength = bodyLength
                },
                Body = new ArraySegment<byte>(bodyBytes)
            };
        }
        
        private static string ExtractValue(string text, string prefix, string suffix = ", ")
        {
            // The value runs from just after the first prefix to the next suffix, or to the end of
            // the text if there is none. For example, "RequestID=1523, BodyLength" gives "1523",
            // and "Body=[0A-FF]" with suffix "]" gives "0A-FF".
            int start = text.IndexOf(prefix) + prefix.Length;
            int end = text.IndexOf(suffix, start);
            if (end < 0) end = text.Length;
            return text.Substring(start, end - start);
        }
        
        private static byte[] HexToBytes(string hex)
        {
            // The text "empty" is treated like a missing body.
            if (string.IsNullOrEmpty(hex) || hex == "empty")
                return Array.Empty<byte>();
                
            // 去掉可能的分隔符
            hex = hex.Replace("-", "");
            // Two hex digits make one byte once the dashes are removed. "0A-FF" becomes "0AFF" and
            // then {0x0A, 0xFF}, and an odd trailing digit is dropped by the integer division.
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        // UI thread heartbeat
        private static long _lastHeartbeatTick;

        /// <summary>
        /// This count and the maximum gap below keep growing from the first tick and are never
        /// reset.
        /// </summary>
        private static int _heartbeatFreezeCount;

        private static long _heartbeatMaxGapMs;

        public static void StartUIHeartbeat()
        {
            // Without a WPF Application there is no UI thread to watch, so nothing is started.
            if (Application.Current == null)
            {
                return;
            }

            // The timer is created inside this callback so that it binds to the application's
            // dispatcher and ticks on the UI thread itself.
            Application.Current.Dispatcher.BeginInvoke((Action)delegate
            {
                _lastHeartbeatTick = Stopwatch.GetTimestamp();
                // At Background priority a tick runs only when the UI thread is free, so a busy
                // thread delays the tick, and the gap measures that delay.
                DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Background)
                {
                    Interval = TimeSpan.FromSeconds(2.0)
                };
                timer.Tick += delegate
                {
                    long timestamp = Stopwatch.GetTimestamp();
                    // Stopwatch ticks are turned into milliseconds by multiplying the difference
                    // by 1000 and dividing by Frequency. With a 2 s interval a normal gap is about
                    // 2000 ms, while a gap of 5200 ms passes 3000 and counts as a freeze.
                    long num = (timestamp - _lastHeartbeatTick) * 1000 / Stopwatch.Frequency;
                    // The baseline moves on every tick, so each gap is measured only from the
                    // previous tick.
                    _lastHeartbeatTick = timestamp;
                    if (num > _heartbeatMaxGapMs)
                    {
                        _heartbeatMaxGapMs = num;
                    }
                    if (num > 3000)
                    {
                        _heartbeatFreezeCount++;
                        LogHelper.Quote.LogError($"[UIHeartbeat] UI thread freeze detected: gap={num}ms, freezeCount={_heartbeatFreezeCount}, maxGap={_heartbeatMaxGapMs}ms");
                    }
                };
                timer.Start();
                LogHelper.Quote.LogInfo("[UIHeartbeat] started, interval=2s, threshold=3s");
            });
        }
    }
}
