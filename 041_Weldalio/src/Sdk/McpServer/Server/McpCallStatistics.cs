/*
 * Keeps process-wide counters of MCP tool calls in static state shared by all threads. The request
 * handler calls Record after each tool call; the other methods read the same dictionary to build
 * summaries, per-tool logs and histories. Each tool gets one ToolCallRecord that is changed in
 * place under a lock on that record. A bounded queue in each record keeps only the latest calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;

namespace Weldalio.Sdk.McpServer.Server
{
    /// <summary>
    /// Tracks MCP tool invocation statistics using O(1) dictionary counters
    /// </summary>
    public static class McpCallStatistics
    {
        /// <summary>
        /// Keyed by the exact tool name given to Record. Names that differ only in case get
        /// separate records.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ToolCallRecord> _records = new ConcurrentDictionary<string, ToolCallRecord>();
        /// <summary>
        /// Changed only through Interlocked, so TotalCalls can be read without the record locks. It
        /// counts every recorded call across all tools.
        /// </summary>
        private static long _totalCalls;
        private const int MaxHistorySize = 50;
        /// <summary>
        /// Case-insensitive, so "GetCallStatistics" is skipped as well. Calls to excluded tools
        /// change no counter and no history.
        /// </summary>
        private static readonly HashSet<string> _excludedTools = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "getCallStatistics"  // statistics-only query, not tracked
        };

        public static long TotalCalls => Interlocked.Read(ref _totalCalls);

        /// <summary>
        /// Record a tool invocation - O(1) complexity
        /// </summary>
        public static void Record(string toolName, string arguments, bool isSuccess, string errorMessage = null)
        {
            // Skip excluded tools (e.g. the statistics query tool itself)
            if (_excludedTools.Contains(toolName))
                return;

            // The total is bumped before the per-tool update. A reader may briefly see a total one
            // higher than the sum of the per-tool counts.
            Interlocked.Increment(ref _totalCalls);

            // One timestamp is shared by the history entry and LastCallTime, so the two always
            // agree. It is local time, not UTC.
            var entry = new CallEntry
            {
                Timestamp = DateTime.Now,
                Arguments = arguments,
                IsSuccess = isSuccess,
                ErrorMessage = errorMessage
            };

            // The first call to a tool creates a record with a count of 1 and a history holding
            // only this entry. Later calls go to the update branch. A null toolName throws here,
            // because ConcurrentDictionary does not accept null keys.
            _records.AddOrUpdate(
                toolName,
                _ => new ToolCallRecord
                {
                    ToolName = toolName,
                    CallCount = 1,
                    LastCallTime = entry.Timestamp,
                    LastArguments = arguments,
                    RecentCalls = new ConcurrentQueue<CallEntry>(new[] { entry })
                },
                (_, existing) =>
                {
                    // The lock on the record keeps the count, the last values and the history
                    // check-then-trim as one step. Without it, two threads could both see 49
                    // entries and grow the queue past the cap.
                    lock (existing)
                    {
                        existing.CallCount++;
                        existing.LastCallTime = entry.Timestamp;
                        existing.LastArguments = arguments;
                        // Cap history size
                        if (existing.RecentCalls.Count >= MaxHistorySize)
                            existing.RecentCalls.TryDequeue(out CallEntry _);
                        // Dequeuing the oldest entry first keeps the history at no more than 50.
                        // For example, with 50 entries queued, one is dropped and the new one
                        // makes 50 again.
                        existing.RecentCalls.Enqueue(entry);
                    }
                    return existing;
                });
        }

        /// <summary>
        /// Get all records for O(N) aggregate query
        /// </summary>
        public static ConcurrentDictionary<string, ToolCallRecord> GetRecords() => _records;

        /// <summary>
        /// Format a summary of call counts per tool, most called first
        /// </summary>
        public static string FormatSummary()
        {
            // Sorting a snapshot of the values lists the most-called tools first. The summary
            // header and per-tool lines are fixed display text.
            var sorted = _records.Values.OrderByDescending(r => r.CallCount).ToList();
            if (sorted.Count == 0) return "MCP Tool 调用统计: 暂无记录";

            var lines = new List<string>
            {
                $"=== MCP Tool 调用统计 (总计: {TotalCalls} 次) ==="
            };
            foreach (var r in sorted)
                lines.Add($"  [{r.CallCount,4}x] {r.ToolName}");

            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Format detailed log for a single tool
        /// </summary>
        public static string FormatDetailedLog(string toolName)
        {
            // An unknown or never-recorded tool gives an empty string rather than a log line.
            if (!_records.TryGetValue(toolName, out var r))
                return "";
            return $"[MCP Call] tool={toolName}, count={r.CallCount}, last_args={TruncateArgs(r.LastArguments, 200)}";
        }

        /// <summary>
        /// Get recent call history for a tool
        /// </summary>
        public static ConcurrentQueue<CallEntry> GetHistory(string toolName)
        {
            // This returns the record's own live queue, which later Record calls keep changing.
            if (_records.TryGetValue(toolName, out var r))
                return r.RecentCalls;
            // The empty queue for an unknown tool is not stored, so nothing is added to the
            // records.
            return new ConcurrentQueue<CallEntry>();
        }

        /// <summary>
        /// Get all tools with call history
        /// </summary>
        public static ConcurrentDictionary<string, ConcurrentQueue<CallEntry>> GetAllHistory()
        {
            // Only the outer dictionary is new. Each value is the same live queue held by the
            // record.
            var result = new ConcurrentDictionary<string, ConcurrentQueue<CallEntry>>();
            foreach (var kv in _records)
                result.TryAdd(kv.Key, kv.Value.RecentCalls);
            return result;
        }

        /// <summary>
        /// Null or empty text becomes "{}". Longer text is cut, so 250 characters become the first
        /// 200 plus "...".
        /// </summary>
        private static string TruncateArgs(string args, int maxLen = 200)
        {
            if (string.IsNullOrEmpty(args)) return "{}";
            return args.Length <= maxLen ? args : args.Substring(0, maxLen) + "...";
        }
    }

    /// <summary>
    /// One history entry. ErrorMessage is set only for failed calls, and only when the caller
    /// passed one.
    /// </summary>
    public class CallEntry
    {
        public DateTime Timestamp { get; set; }
        public string Arguments { get; set; }
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// A per-tool aggregate. Record changes CallCount, LastCallTime, LastArguments and the queue
    /// while holding a lock on this object.
    /// </summary>
    public class ToolCallRecord
    {
        public string ToolName { get; set; }
        public int CallCount { get; set; }
        public string LastArguments { get; set; }
        public DateTime LastCallTime { get; set; }
        public ConcurrentQueue<CallEntry> RecentCalls { get; set; } = new ConcurrentQueue<CallEntry>();
    }
}
