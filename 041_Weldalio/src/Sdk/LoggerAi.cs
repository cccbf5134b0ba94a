/*
 * Static console logger that keeps callers off the console: Info, Step, Data and Error build a
 * timestamped line, put it on a concurrent queue and release a semaphore. A single background task
 * drains that queue. The static constructor starts the task, so it is running before any entry can
 * be queued. Each drain pass writes an entry in its color under a lock and forwards Info, Step and
 * Error text to Logger, while Data entries reach only the console. Stop cancels the loop, waits
 * for it to flush what remains, then disposes the semaphore and token source.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Linq; 
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    public static class LoggerAi
    {
        #region 私有字段
        /// <summary>
        /// Because this is a readonly true, the early return in Info never fires.
        /// </summary>
        public static readonly bool ShowInfo = true;
        // 日志条目类
        private class LogEntry
        {
            public string Text { get; set; }
            public ConsoleColor Color { get; set; }
            public LogType Type { get; set; }
        }

        private enum LogType
        {
            Data,
            Info,
            Step,
            Error
        }

        // 日志队列和信号量
        private static readonly ConcurrentQueue<LogEntry> _logQueue = new();
        /// <summary>
        /// Starts at zero and gains one count per queued entry; one drain pass can empty several
        /// entries, so later waits may wake to an empty queue, which is harmless.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new(0);
        /// <summary>
        /// Keeps the color change, the write and the color reset together, so lines are not printed
        /// in another entry's color.
        /// </summary>
        private static readonly object _consoleLock = new();

        // 取消令牌
        private static readonly CancellationTokenSource _cts = new();

        // 延迟初始化的后台线程
        private static readonly Lazy<Task> _processorTask = new(()
            => Task.Run(ProcessLogsAsync));

        #endregion

        /// <summary>
        /// Reading Value runs Task.Run exactly once, because Lazy guards creation.
        /// </summary>
        static LoggerAi()
        {
            // 静态构造函数自动触发异步执行器
            _ = _processorTask.Value;
        }

        #region 后台线程逻辑

        // 异步日志处理方法
        private static async Task ProcessLogsAsync()
        {
            // The loop re-checks cancellation on each pass; cancellation that arrives during the
            // wait is handled by the catch below.
            while (!_cts.Token.IsCancellationRequested)
            {
                // The 100 ms timeout makes WaitAsync return false, and that result is ignored, so
                // a release or a timeout both lead to a drain pass.
                try
                {
                    // 等待信号量或取消令牌
                    await _semaphore.WaitAsync(100, _cts.Token)
                                  .ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // The drain after the loop still runs, so entries queued before Stop are not
                    // lost.
                    break;
                }
                catch (Exception ex)
                {
                    // 记录异常但继续运行
                    Logger.Error($"日志处理器等待异常: {ex.Message}", true);
                    try
                    {
                        lock (_consoleLock)
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                            Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] 日志处理器等待异常: {ex.Message}");
                            Console.ResetColor();
                        }
                    }
                    catch (Exception consoleEx)
                    {
                        Logger.Error($"日志处理器异常（控制台输出也失败）: {consoleEx.Message}", true);
                    }
                    // Skips this pass's drain; the next iteration waits and drains again.
                    continue;
                }

                // 处理队列中的所有条目
                ProcessLogQueue();
            }

            // 退出前处理剩余日志
            ProcessLogQueue();
        }

        // 处理日志队列中的所有条目
        private static void ProcessLogQueue()
        {
            // Entries queued while this loop runs are picked up in the same pass, since it stops
            // only when TryDequeue finds the queue empty.
            while (_logQueue.TryDequeue(out var entry))
            {
                try
                {
                    // 控制台输出加锁
                    lock (_consoleLock)
                    {
                        Console.ForegroundColor = entry.Color;
                        Console.WriteLine(entry.Text);
                        Console.ResetColor();
                    }

                    // 文件日志写入
                    switch (entry.Type)
                    {
                        case LogType.Info:
                            Logger.Info(entry.Text, true);
                            break;
                        // Step text goes to the file log at Info level, so the two differ only in
                        // console color.
                        case LogType.Step:
                            Logger.Info(entry.Text, true);
                            break;
                        case LogType.Error:
                            Logger.Error(entry.Text, true);
                            break;
                        // Data entries are console-only and are not forwarded to Logger.
                        case LogType.Data:
                            break;

                        default:
                            Logger.Error($"未知日志类型: {entry.Type}, 内容: {entry.Text}", true);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // 捕获单个日志写入异常
                    Logger.Error($"日志写入失败: {ex.Message}", true);
                    // The console output in this catch has its own try, so one bad entry does not
                    // stop the rest of the queue from draining.
                    try
                    {
                        lock (_consoleLock)
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                            Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] 日志写入失败: {ex.Message}");
                            Console.ResetColor();
                        }
                    }
                    catch (Exception consoleEx)
                    {
                        Logger.Error($"日志写入失败（控制台输出也失败）: {consoleEx.Message}", true);
                    }
                }
            }
        }

        #endregion

        #region 公共方法

        // 格式化文本的通用方法
        private static string FormatLogText(string text)
        {
            // For example, "done" becomes "14:05:09\t done", with the local time and no date.
            return $"{DateTime.Now:HH:mm:ss}\t {text}";
        }

        public static void Info(string text)
        {
            if (!ShowInfo)
            {
                return;
            }
            EnqueueLog(FormatLogText(text), ConsoleColor.DarkGray, LogType.Info);
        }

        public static void Step(string text)
        {
            // JSON is pretty-printed before the timestamp is added, so only the first line of
            // multi-line output carries the time.
            text = FormatIfJson(text);
            EnqueueLog(FormatLogText(text), ConsoleColor.Yellow, LogType.Step);
        }

        // AI节点相关的方法
        public static void Data(string text)
        {
            text = FormatIfJson(text); 
            EnqueueLog(FormatLogText(text), ConsoleColor.DarkBlue, LogType.Data);
        }

        /// <summary>
        /// The filter is cheap: trimmed text must start with { or [ and contain a closing bracket.
        /// "[1,2]" is reformatted, while "[INFO] ok" passes the filter, fails parsing with
        /// JsonException and is returned unchanged. Text must not be null, since Trim is called on
        /// it.
        /// </summary>
        public static string FormatIfJson(string text)
        {
            string trimmed = text.Trim();
            if ((trimmed.StartsWith("{") || trimmed.StartsWith("["))  && (trimmed.Contains('}') || trimmed.Contains(']')))
            {
                try
                {
                    using JsonDocument doc = JsonDocument.Parse(trimmed);
                    using MemoryStream stream = new();
                    using (Utf8JsonWriter writer = new(stream, new JsonWriterOptions
                    {
                        Indented = true,
                        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                    }))
                    {
                        // The writer's using block ends before ToArray, so its buffered output is
                        // flushed into the stream first.
                        doc.WriteTo(writer);
                    }
                    return System.Text.Encoding.UTF8.GetString(stream.ToArray());
                }
                catch (JsonException) { }
            }
            // Non-JSON input comes back as given, untrimmed.
            return text; 
        }

        public static void Error(string text)
        {
            EnqueueLog(FormatLogText(text), ConsoleColor.Red, LogType.Error);
        }

        private static void EnqueueLog(string text, ConsoleColor color, LogType type)
        {
            _logQueue.Enqueue(new LogEntry
            {
                Text = text,
                Color = color,
                Type = type
            });
            // One release per entry wakes the processor right away instead of waiting out the 100
            // ms timeout.
            _semaphore.Release();
        }

        /// <summary>
        /// 停止日志后台任务（可选，程序退出时调用）
        /// </summary>
        public static void Stop()
        {
            // The order matters: cancel, wait for the final drain, then dispose. Logging after
            // Stop calls Release on a disposed semaphore, which throws ObjectDisposedException.
            _cts.Cancel();
            _processorTask.Value.Wait();
            _semaphore.Dispose();
            _cts.Dispose();
        }

        #endregion

    }
}
