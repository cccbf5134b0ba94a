/*
 * Records BS trace events either on disk, in a per-user session folder, or in a bounded in-memory
 * queue. The queue is used when the CopyData XML dump switch is off and memory capture is on, and
 * FlushMemoryBufferAsync writes it out later. The first call that goes to disk runs
 * EnsureInitialized. That call creates the users/<name>/BsPointTrace/<timestamp> folder, the
 * sequence file, an asynchronous writer for trace.log and index.log, a process-exit shutdown hook
 * and a Markdown summary. Each disk record takes the next sequence number under SyncRoot, is
 * formatted as key=value lines plus one pipe-separated index line, and is queued to the writer as
 * a pair. SyncRoot guards the sequence, paths and summary state, while MemorySyncRoot guards only
 * the memory queue and its size estimate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

using Weldalio.Sdk.BsHistory;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Util
{
    /// <summary>
    /// BS 点击调试日志。按用户写入 users/&lt;用户名&gt;/BsPointTrace 目录，
    /// 每个会话生成 yyyyMMdd_HHmmss_fff 子目录，避免长跑污染
    /// </summary>
    public static class BsPointTraceLogHelper
    {
        /// <summary>
        /// Guards _sequence and its file, the session paths and _summaryState, and also serializes
        /// initialization.
        /// </summary>
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Last sequence number handed out. Every disk record pre-increments it, so the first
        /// record of a fresh session gets 1, and each new value is mirrored to _sequence.txt.
        /// </summary>
        private static long _sequence;
        /// <summary>
        /// Set only at the very end of EnsureInitialized, after every path, the writer and the
        /// summary exist, so a thread that sees true on the lock-free fast path finds them ready.
        /// </summary>
        private static volatile bool _initialized;
        private static string _traceRoot = string.Empty;
        private static string _sessionRoot = string.Empty;
        private static string _sequencePath = string.Empty;
        private static string _indexPath = string.Empty;
        private static string _traceLogPath = string.Empty;
        private static BsHistorySummaryState _summaryState = null!;
        private static string _summaryPath = string.Empty;
        /// <summary>
        /// Built by EnsureInitialized; QueueWrite, FlushAsync and FlushMemoryBufferAsync use it
        /// only after that call has run.
        /// </summary>
        private static BsAsyncLogWriter _asyncWriter = null!;
        /// <summary>
        /// Keeps ProcessExit from getting a second handler when an earlier initialization attempt
        /// threw after registering it and initialization runs again.
        /// </summary>
        private static bool _exitHandlerRegistered;

        // ---------------------------------------------------------------
        // 内存捕获缓冲：CopyData XML 转储开关关闭时记录最近的 BS 上下文。
        // 调用 FlushMemoryBufferAsync 时把缓冲写入磁盘 session 目录。
        // 设计意图是 "用很少的内存把现场保留下来，不进磁盘"。
        // ---------------------------------------------------------------
        private static readonly object MemorySyncRoot = new object();
        /// <summary>
        /// First-in first-out, so when either limit below is exceeded the oldest captured entries
        /// are the ones dropped.
        /// </summary>
        private static readonly Queue<BsMemoryTraceEntry> MemoryBuffer = new Queue<BsMemoryTraceEntry>();
        private static volatile bool _memoryCaptureEnabled;
        /// <summary>
        /// Running sum of the queued entries' ApproxChars; it is an estimate, not an exact
        /// character count.
        /// </summary>
        private static long _memoryBufferCharCount;
        private const int MemoryBufferMaxEntries = 2000;
        private const long MemoryBufferMaxChars = 4L * 1024 * 1024; // 4 MB
        private const int MemoryEntryMaxPayloadChars = 16 * 1024; // 单条 payload 截到 16 KB

        /// <summary>
        /// A captured call held in memory; it gets a sequence number only when it is written to
        /// disk.
        /// </summary>
        private sealed class BsMemoryTraceEntry
        {
            public DateTime CapturedAt;
            public string Tag = null!;
            public string Extension = null!;
            public List<KeyValuePair<string, string>>? Fields;
            public string? Payload;
            /// <summary>
            /// Added to _memoryBufferCharCount on enqueue and subtracted again when the entry is
            /// dropped, so both sides must use this same stored value.
            /// </summary>
            public int ApproxChars;
        }

        /// <summary>
        /// 内存捕获模式当前是否启用。
        /// </summary>
        public static bool IsMemoryCaptureEnabled
        {
            get { return _memoryCaptureEnabled; }
        }

        /// <summary>
        /// 内存缓冲当前条目数（调试用）。
        /// </summary>
        public static int MemoryBufferedCount
        {
            get
            {
                lock (MemorySyncRoot)
                {
                    return MemoryBuffer.Count;
                }
            }
        }

        /// <summary>
        /// 切换内存捕获模式，并把状态变化记录为一条内存条目。
        /// </summary>
        public static void SetMemoryCaptureEnabled(bool enabled, string reason)
        {
            // Computed before the assignment, so it reports whether this call actually switched
            // the mode.
            bool changed = _memoryCaptureEnabled != enabled;
            _memoryCaptureEnabled = enabled;
            // Captured whether capture is being turned on or off and regardless of the dump
            // switch, so the buffer keeps a record of the switch itself.
            CaptureMemoryEntry("bs_trace_memory_capture", BuildFields(("state", enabled ? "enabled" : "disabled"), ("state_changed", changed.ToString()), ("reason", reason ?? string.Empty)));
        }

        /// <summary>
        /// 写入一条 trace 记录
        /// </summary>
        /// <param name="tag">事件标签（如 bs_button_display_decision_called）。</param>
        /// <param name="fields">结构化字段。</param>
        /// <param name="payload">原始载荷（XML 或长文本，写在 payload_begin/payload_end 之间）。</param>
        /// <param name="extension">载荷扩展名（默认 ".log"，可传 ".xml" 等），记录在 payload_extension 中。</param>
        public static void Log(string tag, IEnumerable<KeyValuePair<string, string>>? fields = null, string? payload = null, string extension = ".log")
        {
            // With the dump switch off, nothing touches disk and no session is created. The call
            // is either captured to memory or dropped, and RealBsActivityObserved is not raised on
            // this path.
            if (!Helpers.IsCopyDataXmlDumpEnabled)
            {
                if (_memoryCaptureEnabled)
                {
                    CaptureMemoryEntry(tag, fields, payload, extension);
                }
                return;
            }

            try
            {
                EnsureInitialized();

                var now = DateTime.Now;
                long sequence;

                // The increment and the file write share one lock, so numbers are unique and the
                // file holds the latest value. Formatting and queueing happen outside the lock, so
                // racing threads can queue records in a different order than their numbers.
                lock (SyncRoot)
                {
                    sequence = ++_sequence;
                    File.WriteAllText(_sequencePath, _sequence.ToString(CultureInfo.InvariantCulture), Encoding.UTF8);
                }

                // The index line always names trace.log, because every record is appended to that
                // single file.
                var fileName = "trace.log";

                var traceLine = new StringBuilder();
                traceLine.AppendLine($"seq={sequence}");
                traceLine.AppendLine($"time={now:yyyy-MM-dd HH:mm:ss.fff}");
                traceLine.AppendLine($"tag={tag}");
                traceLine.AppendLine($"payload_extension={extension ?? ".log"}");

                if (fields != null)
                {
                    foreach (var field in fields)
                    {
                        traceLine.AppendLine($"{field.Key}={field.Value}");
                    }
                }

                if (!string.IsNullOrWhiteSpace(payload))
                {
                    traceLine.AppendLine("payload_begin");
                    traceLine.AppendLine(payload);
                    traceLine.AppendLine("payload_end");
                }

                // StringBuilder plus string gives the text with one extra newline, leaving a blank
                // line between records in trace.log. BuildIndexLine enumerates fields a second
                // time.
                QueueWrite(
                    traceLine + Environment.NewLine,
                    BuildIndexLine(sequence, now, tag, fileName, fields));

                // Raised after the record is queued; a handler that throws is logged and does not
                // affect the trace write.
                if (IsRealBsActivityTag(tag))
                {
                    try
                    {
                        RealBsActivityObserved?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        Logger.Info($"BsPointTraceLogHelper real-activity callback failed: {ex}");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Info($"BsPointTraceLogHelper log failed: {ex}");
            }
        }

        /// <summary>
        /// trace 写入真实 BS 激活的 Tag 时触发：
        ///   copydata_request_extern_register_icon_logo_received   （real CopyData 路径）
        ///   bs_trend_push_parsed                                  （replay 路径）
        /// </summary>
        internal static event System.Action? RealBsActivityObserved;

        /// <summary>
        /// Exact ordinal match against two tags; a null or empty tag never matches.
        /// </summary>
        private static bool IsRealBsActivityTag(string tag)
        {
            if (string.IsNullOrEmpty(tag)) return false;
            return string.Equals(tag, "copydata_request_extern_register_icon_logo_received", StringComparison.Ordinal)
                || string.Equals(tag, "bs_trend_push_parsed", StringComparison.Ordinal);
        }

        /// <summary>
        /// 把一段文本快照写入 trace.log，返回 trace.log 的路径。
        /// 用于一次调用需要同时记录“类型 + 数据内容”的场景。
        /// </summary>
        public static string WriteTextSnapshot(string tag, string? payload)
        {
            // Same gate as Log: with the dump switch off, the text is captured to memory as a .txt
            // entry or dropped, and the empty string is returned.
            if (!Helpers.IsCopyDataXmlDumpEnabled)
            {
                if (_memoryCaptureEnabled)
                {
                    CaptureMemoryEntry(tag, null, payload, ".txt");
                }
                return string.Empty;
            }

            try
            {
                EnsureInitialized();

                var now = DateTime.Now;
                long sequence;
                lock (SyncRoot)
                {
                    sequence = ++_sequence;
                    File.WriteAllText(_sequencePath, _sequence.ToString(CultureInfo.InvariantCulture), Encoding.UTF8);
                }

                var traceSnapshotFileName = "trace.log";

                var traceContent = new StringBuilder();
                traceContent.AppendLine($"seq={sequence}");
                traceContent.AppendLine($"time={now:yyyy-MM-dd HH:mm:ss.fff}");
                traceContent.AppendLine($"tag={tag}");
                // Unlike Log, the payload markers are written even for a null or blank payload,
                // which gives an empty payload block.
                traceContent.AppendLine("payload_extension=.txt");
                traceContent.AppendLine("payload_begin");
                traceContent.AppendLine(payload ?? string.Empty);
                traceContent.AppendLine("payload_end");

                // The index line for a snapshot carries the snapshot_path field pointing at
                // trace.log.
                QueueWrite(
                    traceContent + Environment.NewLine,
                    BuildIndexLine(sequence, now, tag, traceSnapshotFileName, BuildFields(("snapshot_path", _traceLogPath))));

                // The path returned is the session's shared trace.log, not a file of its own; the
                // snapshot is one record inside it, identified by its seq and tag.
                return _traceLogPath;
            }
            catch (Exception ex)
            {
                Logger.Info($"BsPointTraceLogHelper write snapshot failed: {ex}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Creates the session folder and summary up front instead of on the first record.
        /// Initialization failures are logged and swallowed.
        /// </summary>
        public static void StartSession()
        {
            if (!Helpers.IsCopyDataXmlDumpEnabled)
            {
                return;
            }

            try
            {
                EnsureInitialized();
            }
            catch (Exception ex)
            {
                Logger.Info($"BsPointTraceLogHelper session initialization failed: {ex}");
            }
        }

        /// <summary>
        /// Unlike StartSession, this lets initialization exceptions reach the caller. With the dump
        /// switch off, no session is created.
        /// </summary>
        public static Task FlushAsync()
        {
            if (!Helpers.IsCopyDataXmlDumpEnabled)
            {
                return Task.CompletedTask;
            }

            EnsureInitialized();
            return _asyncWriter.FlushAsync();
        }

        /// <summary>
        /// Returns true when nothing was ever initialized; otherwise it returns the writer's
        /// completion result, and the exit handler logs a false result as a timeout.
        /// </summary>
        public static async Task<bool> ShutdownAsync(TimeSpan timeout)
        {
            if (!_initialized || _asyncWriter == null)
            {
                return true;
            }

            return await _asyncWriter.CompleteAsync(timeout).ConfigureAwait(false);
        }

        /// <summary>
        /// Reading this property creates the session as a side effect when the dump switch is on.
        /// </summary>
        public static string SessionRoot
        {
            get
            {
                if (!Helpers.IsCopyDataXmlDumpEnabled)
                {
                    return string.Empty;
                }

                EnsureInitialized();
                lock (SyncRoot)
                {
                    return _sessionRoot;
                }
            }
        }

        /// <summary>
        /// Does not initialize, so it reads 0 before the first session exists.
        /// </summary>
        public static long CurrentSequence
        {
            get
            {
                lock (SyncRoot)
                {
                    return _sequence;
                }
            }
        }

        /// <summary>
        /// A null account is stored as an empty string.
        /// </summary>
        public static void SetSummaryAccount(string? account)
        {
            UpdateSummary(state => state.Account = account ?? string.Empty);
        }

        /// <summary>
        /// The callback runs while SyncRoot is held, so it is serialized with sequence numbering
        /// and other summary updates. After it returns, LastUpdatedAt is set and the whole summary
        /// file is rewritten. Any exception, including one thrown by the callback, is logged as an
        /// error and not rethrown.
        /// </summary>
        public static void UpdateSummary(Action<BsHistorySummaryState> update)
        {
            if (!Helpers.IsCopyDataXmlDumpEnabled || update == null)
            {
                return;
            }

            try
            {
                EnsureInitialized();
                lock (SyncRoot)
                {
                    update(_summaryState);
                    _summaryState.LastUpdatedAt = DateTime.Now;
                    WriteSummaryLocked();
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"BsPointTraceLogHelper summary write failed: {ex}");
            }
        }

        /// <summary>
        /// Null values become empty strings. The result is a lazy projection over the array, so
        /// each enumeration reads it again; Log enumerates it twice.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> BuildFields(params (string Key, string? Value)[] fields)
        {
            return fields.Select(field => new KeyValuePair<string, string>(field.Key, field.Value ?? string.Empty));
        }

        /// <summary>
        /// The user name passes through SanitizePathPart, so a blank name gives
        /// users/trace/BsPointTrace.
        /// </summary>
        internal static string GetTraceRootPath()
        {
            // 日志目录 = AppDomain.CurrentDomain.BaseDirectory 下的 users/<username>/BsPointTrace
            var envRootPath = AppDomain.CurrentDomain.BaseDirectory;
            var root = Path.Combine(
                envRootPath,
                "users",
                SanitizePathPart(Helpers.GetCurUserName()),
                "BsPointTrace");
            return root;
        }

        /// <summary>
        /// 把当前内存缓冲里的 BS trace 写入磁盘 session 目录。
        /// 返回 session 目录路径；缓冲为空且尚未初始化或初始化失败时返回空串。
        /// </summary>
        internal static async Task<string> FlushMemoryBufferAsync()
        {
            // Copying and clearing happen in one lock, so entries captured while this flush runs
            // stay queued for the next flush.
            List<BsMemoryTraceEntry> snapshot;
            lock (MemorySyncRoot)
            {
                snapshot = new List<BsMemoryTraceEntry>(MemoryBuffer);
                MemoryBuffer.Clear();
                _memoryBufferCharCount = 0;
            }

            // With nothing buffered and no session yet, it returns without creating a folder. Once
            // a session exists, even an empty flush writes the marker.
            if (snapshot.Count == 0 && !_initialized)
            {
                return string.Empty;
            }

            try
            {
                EnsureInitialized();
            }
            catch (Exception ex)
            {
                Logger.Info($"BsPointTraceLogHelper flush session initialization failed: {ex}");
                return string.Empty;
            }

            // Entries receive new sequence numbers now, in queue order, while their time lines
            // keep the original capture time.
            foreach (var entry in snapshot)
            {
                WriteMemoryEntryToDisk(entry);
            }

            // The marker records how many entries this flush wrote, for example flushed_count=0
            // for an empty buffer.
            var marker = new BsMemoryTraceEntry
            {
                CapturedAt = DateTime.Now,
                Tag = "bs_trace_memory_flushed",
                Extension = ".log",
                Fields = new List<KeyValuePair<string, string>>(BuildFields(("flushed_count", snapshot.Count.ToString(CultureInfo.InvariantCulture))))
            };
            WriteMemoryEntryToDisk(marker);

            // Awaits the writer so the entries are in the files before the session path is
            // returned.
            await _asyncWriter.FlushAsync().ConfigureAwait(false);
            lock (SyncRoot)
            {
                return _sessionRoot;
            }
        }

        /// <summary>
        /// Turns a call into a buffered entry and then enforces both the entry-count limit and the
        /// size limit; failures are logged and the call is lost.
        /// </summary>
        private static void CaptureMemoryEntry(string tag, IEnumerable<KeyValuePair<string, string>>? fields, string? payload = null, string extension = ".log")
        {
            try
            {
                var entry = new BsMemoryTraceEntry
                {
                    CapturedAt = DateTime.Now,
                    Tag = tag ?? string.Empty,
                    Extension = extension ?? ".log"
                };

                // The estimate is 96, plus the tag length, plus key+value+2 per field, plus
                // payload+32. For example, a 10-char tag, one field k=abc and a 100-char payload
                // give 96+10+6+132=244.
                int charEstimate = 96 + entry.Tag.Length;
                if (fields != null)
                {
                    // Fields are copied into a list so a later flush does not depend on the
                    // caller's enumerable.
                    entry.Fields = new List<KeyValuePair<string, string>>(fields);
                    foreach (var field in entry.Fields)
                    {
                        charEstimate += (field.Key?.Length ?? 0) + (field.Value?.Length ?? 0) + 2;
                    }
                }

                if (!string.IsNullOrEmpty(payload))
                {
                    // A payload longer than 16384 chars keeps only its first 16384.
                    entry.Payload = payload!.Length <= MemoryEntryMaxPayloadChars
                        ? payload
                        : payload.Substring(0, MemoryEntryMaxPayloadChars);
                    charEstimate += entry.Payload.Length + 32;
                }

                entry.ApproxChars = charEstimate;

                lock (MemorySyncRoot)
                {
                    MemoryBuffer.Enqueue(entry);
                    _memoryBufferCharCount += charEstimate;

                    // Drops oldest entries until the count is at most 2000 and the estimate is at
                    // most 4194304 chars. An entry whose own estimate exceeds that limit ends up
                    // dropped too.
                    while (MemoryBuffer.Count > MemoryBufferMaxEntries || _memoryBufferCharCount > MemoryBufferMaxChars)
                    {
                        var dropped = MemoryBuffer.Dequeue();
                        _memoryBufferCharCount -= dropped.ApproxChars;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Info($"BsPointTraceLogHelper memory capture failed: {ex}");
            }
        }

        /// <summary>
        /// Requires EnsureInitialized to have run. It formats like Log but uses the entry's capture
        /// time, and failures are logged per entry.
        /// </summary>
        private static void WriteMemoryEntryToDisk(BsMemoryTraceEntry entry)
        {
            try
            {
                long sequence;
                lock (SyncRoot)
                {
                    sequence = ++_sequence;
                    File.WriteAllText(_sequencePath, _sequence.ToString(CultureInfo.InvariantCulture), Encoding.UTF8);
                }

                var sb = new StringBuilder();
                sb.AppendLine($"seq={sequence}");
                sb.AppendLine($"time={entry.CapturedAt:yyyy-MM-dd HH:mm:ss.fff}");
                sb.AppendLine($"tag={entry.Tag}");
                sb.AppendLine($"payload_extension={entry.Extension}");
                if (entry.Fields != null)
                {
                    foreach (var field in entry.Fields)
                    {
                        sb.AppendLine($"{field.Key}={field.Value}");
                    }
                }
                if (!string.IsNullOrWhiteSpace(entry.Payload))
                {
                    sb.AppendLine("payload_begin");
                    sb.AppendLine(entry.Payload);
                    sb.AppendLine("payload_end");
                }

                QueueWrite(
                    sb.ToString() + Environment.NewLine,
                    BuildIndexLine(sequence, entry.CapturedAt, entry.Tag, "trace.log", entry.Fields));
            }
            catch (Exception ex)
            {
                Logger.Info($"BsPointTraceLogHelper memory entry flush failed: {ex}");
            }
        }

        /// <summary>
        /// Double-checked: the volatile flag is read without the lock first, and the second check
        /// inside the lock stops two threads from both building a session.
        /// </summary>
        private static void EnsureInitialized()
        {
            if (_initialized)
            {
                return;
            }

            lock (SyncRoot)
            {
                if (_initialized)
                {
                    return;
                }

                _traceRoot = GetTraceRootPath();
                Directory.CreateDirectory(_traceRoot);

                // 按 年月日时分秒毫秒 生成 session 目录，避免长跑污染
                _sessionRoot = Path.Combine(
                    _traceRoot,
                    DateTime.Now.ToString("yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture));
                // The folder name comes from the current time, so an initialization retried after
                // a failure starts a new folder.
                Directory.CreateDirectory(_sessionRoot);
                _sequencePath = Path.Combine(_sessionRoot, "_sequence.txt");
                _indexPath = Path.Combine(_sessionRoot, "index.log");
                _traceLogPath = Path.Combine(_sessionRoot, "trace.log");
                _summaryPath = Path.Combine(_sessionRoot, "BS流程汇总.md");

                // A _sequence.txt already in the folder continues its numbering; a missing or
                // unparsable file starts again from 0.
                if (File.Exists(_sequencePath)
                    && long.TryParse(File.ReadAllText(_sequencePath, Encoding.UTF8), NumberStyles.Integer, CultureInfo.InvariantCulture, out var loadedSequence))
                {
                    _sequence = loadedSequence;
                }
                else
                {
                    _sequence = 0;
                }

                // For each queued pair, the writer appends the trace text and then its index line.
                // Write errors are logged together with the session path.
                _asyncWriter = new BsAsyncLogWriter(
                    (traceContent, indexContent) =>
                    {
                        File.AppendAllText(_traceLogPath, traceContent, Encoding.UTF8);
                        File.AppendAllText(_indexPath, indexContent, Encoding.UTF8);
                        return Task.CompletedTask;
                    },
                    ex =>
                    {
                        Logger.Error($"BsPointTraceLogHelper async write failed session={_sessionRoot}: {ex}");
                    });
                if (!_exitHandlerRegistered)
                {
                    _exitHandlerRegistered = true;
                    // At process exit the writer gets up to 3 seconds to finish; a false result is
                    // logged as a timeout.
                    AppDomain.CurrentDomain.ProcessExit += (_, _) =>
                    {
                        try
                        {
                            if (!ShutdownAsync(TimeSpan.FromSeconds(3)).GetAwaiter().GetResult())
                            {
                                Logger.Info($"BsPointTraceLogHelper shutdown timed out session={_sessionRoot}");
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error($"BsPointTraceLogHelper shutdown failed session={_sessionRoot}: {ex}");
                        }
                    };
                }

                // 优先读取 entry assembly 的版本号，取不到再回退到 Sdk 自身
                var assemblyVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString()
                    ?? typeof(BsPointTraceLogHelper).Assembly.GetName().Version?.ToString()
                    ?? string.Empty;
                // Version comes from the entry assembly, falling back to this SDK's assembly and
                // then to an empty string. The summary is written at once, so it exists before the
                // first record.
                _summaryState = BsHistorySummaryState.CreateDefault(
                    assemblyVersion,
                    Helpers.GetCurUserName(),
                    _sessionRoot,
                    DateTime.Now);
                WriteSummaryLocked();

                _initialized = true;
            }
        }

        /// <summary>
        /// Callers must hold SyncRoot. It renders the state into a .tmp file as UTF-8 without BOM,
        /// then swaps it over the existing summary with File.Replace, or moves it into place the
        /// first time, so the summary is replaced whole rather than rewritten in place.
        /// </summary>
        private static void WriteSummaryLocked()
        {
            var temp = _summaryPath + ".tmp";
            var content = BsHistorySummaryReport.Render(_summaryState);
            File.WriteAllText(temp, content, new UTF8Encoding(false));
            if (File.Exists(_summaryPath))
            {
                File.Replace(temp, _summaryPath, null);
            }
            else
            {
                File.Move(temp, _summaryPath);
            }
        }

        private static void QueueWrite(string traceContent, string indexContent)
        {
            _asyncWriter.TryWrite(traceContent, indexContent);
        }

        private static string BuildIndexLine(
            long sequence,
            DateTime now,
            string tag,
            string fileName,
            IEnumerable<KeyValuePair<string, string>>? fields)
        {
            var sb = new StringBuilder();
            // D8 pads the sequence to eight digits; for example, 42 gives "00000042 | <time> | tag
            // | trace.log".
            sb.Append($"{sequence:D8} | {now:yyyy-MM-dd HH:mm:ss.fff} | {tag} | {fileName}");

            if (fields != null)
            {
                // Values are flattened onto the one line; when the joined text is blank, no
                // trailing separator is added.
                var flat = string.Join(" | ", fields.Select(field => $"{field.Key}={NormalizeFieldValue(field.Value)}"));
                if (!string.IsNullOrWhiteSpace(flat))
                {
                    sb.Append(" | ");
                    sb.Append(flat);
                }
            }

            return sb + Environment.NewLine;
        }

        /// <summary>
        /// Keeps every index record on one line; for example, "a\r\nb " becomes "a  b". Null or
        /// whitespace becomes empty.
        /// </summary>
        private static string NormalizeFieldValue(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            return value.Replace("\r", " ").Replace("\n", " ").Trim();
        }

        /// <summary>
        /// Each character invalid in a file name becomes an underscore, so "a/b" gives "a_b"; a
        /// blank value becomes "trace".
        /// </summary>
        private static string SanitizePathPart(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "trace";
            }

            var invalid = Path.GetInvalidFileNameChars();
            var sb = new StringBuilder(value.Length);
            foreach (var ch in value)
            {
                sb.Append(Array.IndexOf(invalid, ch) >= 0 ? '_' : ch);
            }

            return sb.ToString();
        }
    }
}
