/*
 * Holds the progress and report data of a history update session: a fixed, ordered list of named
 * flow steps plus rows for coverage, repairs, record changes and failures. CreateDefault builds
 * every step as Pending and marks the first as succeeded at the start time. MarkStep updates one
 * step by exact name and stamps its times. ResetRefresh clears the rows and returns all but the
 * first two steps to Pending for a new run. Every mutation sets LastUpdatedAt to the supplied
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk.BsHistory
{
    public sealed class BsFlowStep
    {
        public string Name { get; set; } = string.Empty;
        public BsFlowStatus Status { get; set; }
        public DateTime? StartedAt { get; set; }
        public DateTime? CompletedAt { get; set; }
        public string Summary { get; set; } = string.Empty;
        /// <summary>
        /// Holds whatever the caller passes to MarkStep; ResetRefresh clears it.
        /// </summary>
        public long? Sequence { get; set; }
    }

    public sealed class BsHistoryCoverageRow
    {
        public int Market { get; set; }
        public string SecurityFile { get; set; } = string.Empty;
        public long Date { get; set; }
        public string Code { get; set; } = string.Empty;
        public int RecordCount { get; set; }
        public int BuyCount { get; set; }
        public int SellCount { get; set; }
        public string EarliestTime { get; set; } = string.Empty;
        public string LatestTime { get; set; } = string.Empty;
    }

    public sealed class BsHistoryRepairRow
    {
        public long Date { get; set; }
        public string SecurityFile { get; set; } = string.Empty;
        public int OriginalDateCount { get; set; }
        public int RemovedCount { get; set; }
        public int InsertedCount { get; set; }
        public int FinalDateCount { get; set; }
        public int FinalFileCount { get; set; }
        public string Status { get; set; } = string.Empty;
    }

    public sealed class BsHistoryChangeRow
    {
        public long Date { get; set; }
        public string SecurityFile { get; set; } = string.Empty;
        public string DealNumber { get; set; } = string.Empty;
        public string Action { get; set; } = string.Empty;
        public string OldValue { get; set; } = string.Empty;
        public string NewValue { get; set; } = string.Empty;
        public string Reason { get; set; } = string.Empty;
    }

    public sealed class BsHistoryFailureRow
    {
        public DateTime Time { get; set; }
        public string Stage { get; set; } = string.Empty;
        public string Reason { get; set; } = string.Empty;
        public bool ModifiedFiles { get; set; }
        public bool ModifiedLatestDate { get; set; }
        public string Suggestion { get; set; } = string.Empty;
    }

    public sealed class BsHistorySummaryState
    {
        /// <summary>
        /// These names are the lookup keys for MarkStep and the ResetRefresh exclusions, so
        /// renaming one requires matching every string literal that refers to it.
        /// </summary>
        private static readonly string[] FixedSteps =
        {
            "BS 日志会话初始化", "交易账户识别", "周度资格检查", "应用空闲二次检查", "周度自动请求",
            "修正交易标记数据触发", "历史请求发送",
            "cache 回包收到", "非 cache 历史回包收到", "历史回包完整性校验", "15 秒等待结果", "60 秒等待窗口",
            "日期快照分组完成", "请求结束日特殊清理",
            "原文件备份", "日期旧数据清除", "权威数据写入", "临时文件复验", "原子替换完成", "LatestDate.ini 更新",
            "内存缓存重载", "K 线/分时 UI 刷新", "周度磁盘结果", "本次更新最终结果"
        };

        public static BsHistorySummaryState CreateDefault(string version, string user, string traceDirectory, DateTime startedAt)
        {
            var state = new BsHistorySummaryState
            {
                Version = version,
                User = user,
                TraceDirectory = traceDirectory,
                StartedAt = startedAt,
                LastUpdatedAt = startedAt
            };
            state.Steps.AddRange(FixedSteps.Select(name => new BsFlowStep { Name = name, Status = BsFlowStatus.Pending }));
            state.MarkStep("BS 日志会话初始化", BsFlowStatus.Success, "会话目录已创建", null, startedAt);
            return state;
        }

        public string Version { get; set; } = string.Empty;
        public string User { get; set; } = string.Empty;
        public string Account { get; set; } = string.Empty;
        public string TraceDirectory { get; set; } = string.Empty;
        public string TaskSource { get; set; } = string.Empty;
        public string WeekKey { get; set; } = string.Empty;
        public string WeeklyLastFailureReason { get; set; } = string.Empty;
        public DateTime StartedAt { get; set; }
        public DateTime LastUpdatedAt { get; set; }
        public int WeeklyAttemptCount { get; set; }
        public DateTime? WeeklyNextRetryAt { get; set; }
        public DateTime? WeeklyDiskSuccessAt { get; set; }
        /// <summary>
        /// Unlike the row lists it has a setter; replacing it changes which names MarkStep can
        /// find.
        /// </summary>
        public List<BsFlowStep> Steps { get; set; } = new List<BsFlowStep>();
        public List<BsHistoryCoverageRow> Coverages { get; } = new List<BsHistoryCoverageRow>();
        public List<BsHistoryRepairRow> Repairs { get; } = new List<BsHistoryRepairRow>();
        public List<BsHistoryChangeRow> Changes { get; } = new List<BsHistoryChangeRow>();
        public List<BsHistoryFailureRow> Failures { get; } = new List<BsHistoryFailureRow>();

        /// <summary>
        /// The session and account steps keep their state, as do the weekly counters, retry times
        /// and identity fields, so only per-refresh data is reset.
        /// </summary>
        public void ResetRefresh(DateTime now)
        {
            Coverages.Clear();
            Repairs.Clear();
            Changes.Clear();
            Failures.Clear();
            foreach (var step in Steps.Where(item => item.Name != "BS 日志会话初始化" && item.Name != "交易账户识别"))
            {
                step.Status = BsFlowStatus.Pending;
                step.StartedAt = null;
                step.CompletedAt = null;
                step.Summary = string.Empty;
                step.Sequence = null;
            }
            LastUpdatedAt = now;
        }

        public void MarkStep(string name, BsFlowStatus status, string summary, long? sequence, DateTime now)
        {
            // First throws InvalidOperationException when no step has exactly this name.
            var step = Steps.First(item => item.Name == name);
            // Set only on the first mark after creation or reset, so repeated marks keep the
            // original start time.
            if (step.StartedAt == null) step.StartedAt = now;
            step.Status = status;
            step.Summary = summary ?? string.Empty;
            step.Sequence = sequence;
            // Any status other than Running and Pending counts as finished; an earlier CompletedAt
            // stays set if the step later goes back to Running.
            if (status != BsFlowStatus.Running && status != BsFlowStatus.Pending)
                step.CompletedAt = now;
            LastUpdatedAt = now;
        }
    }
}
