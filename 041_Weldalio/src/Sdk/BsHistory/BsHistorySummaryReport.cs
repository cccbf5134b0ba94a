/*
 * Renders one BS history run from a BsHistorySummaryState as Markdown. It writes a session table
 * and a checklist of flow steps, then appends coverage, repair, change and failure tables in that
 * order. Every free-text cell goes through Escape and every timestamp through FormatTime, so a
 * null prints as an empty cell and no value can break a table row. Timestamps, durations and step
 * sequence numbers use the invariant culture, so they do not depend on the machine's locale.
 */
namespace Weldalio.Sdk.BsHistory
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    public static class BsHistorySummaryReport
    {
        public static string Render(BsHistorySummaryState state)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("# BS 流程汇总").AppendLine();
            builder.AppendLine("## 会话信息").AppendLine();
            builder.AppendLine("| 字段 | 内容 |")
                .AppendLine("|---|---|");
            builder.AppendLine("| 启动时间 | " + FormatTime(state.StartedAt) + " |");
            builder.AppendLine("| 客户端版本 | " + Escape(state.Version) + " |");
            builder.AppendLine("| 用户目录 | " + Escape(state.User) + " |");
            builder.AppendLine("| 交易账户 | " + Escape(state.Account) + " |");
            builder.AppendLine("| 任务来源 | " + Escape(state.TaskSource) + " |");
            builder.AppendLine("| ISO 周 | " + Escape(state.WeekKey) + " |");
            builder.AppendLine($"| 当日尝试次数 | {state.WeeklyAttemptCount} |");
            builder.AppendLine("| 下次重试时间 | " + FormatTime(state.WeeklyNextRetryAt) + " |");
            builder.AppendLine("| 磁盘成功时间 | " + FormatTime(state.WeeklyDiskSuccessAt) + " |");
            builder.AppendLine("| 最后失败原因 | " + Escape(state.WeeklyLastFailureReason) + " |");
            builder.AppendLine("| 日志目录 | " + Escape(state.TraceDirectory) + " |");
            builder.AppendLine("| 最后更新时间 | " + FormatTime(state.LastUpdatedAt) + " |").AppendLine();
            builder.AppendLine("## 流程检查表").AppendLine();
            builder.AppendLine("| 流程 | 状态 | 开始时间 | 完成时间 | 耗时 | 结果摘要 | 原始日志序号 |")
                .AppendLine("|---|---|---|---|---:|---|---:|");
            foreach (BsFlowStep item in state.Steps)
            {
                // Elapsed time appears only when both start and completion are set, in seconds
                // with two decimals. For example, a step started at 10:00:00.000 and completed at
                // 10:00:01.500 shows 1.50s; a step that is still running leaves the cell blank.
                string elapsed =
                    item.StartedAt.HasValue && item.CompletedAt.HasValue
                        ? (item.CompletedAt.Value - item.StartedAt.Value)
                            .TotalSeconds.ToString(
                                "F2",
                                CultureInfo.InvariantCulture)
                            + "s"
                        : string.Empty;
                // A missing sequence number prints as an empty cell.
                builder.AppendLine(
                    "| " + Escape(item.Name)
                    + " | " + StatusText(item.Status)
                    + " | " + FormatTime(item.StartedAt)
                    + " | " + FormatTime(item.CompletedAt)
                    + " | " + elapsed
                    + " | " + Escape(item.Summary)
                    + " | " + (item.Sequence?.ToString(CultureInfo.InvariantCulture)
                        ?? string.Empty)
                    + " |");
            }
            // The four detail sections follow the checklist in a fixed order, and each one starts
            // with a blank line and its own heading.
            AppendCoverage(builder, state.Coverages);
            AppendRepairs(builder, state.Repairs);
            AppendChanges(builder, state.Changes);
            AppendFailures(builder, state.Failures);
            return builder.ToString();
        }
        private static void AppendCoverage(
            StringBuilder builder,
            IEnumerable<BsHistoryCoverageRow> rows)
        {
            // The rows are materialized once because they are enumerated for several aggregates
            // and again for the table.
            List<BsHistoryCoverageRow> materialized = rows.ToList();
            // Counts distinct trading dates; for example, two files that cover the same three
            // dates give 3 date groups.
            int grouped = materialized.Select(item => item.Date).Distinct().Count();
            // Security files are compared ordinally, so names that differ only in case count as
            // separate securities.
            int fileCount = materialized
                .Select(item => item.SecurityFile)
                .Distinct(StringComparer.Ordinal)
                .Count();
            int recordCount = materialized.Sum(item => item.RecordCount);
            // Min and Max throw on an empty sequence, so with no rows both ends of the date range
            // print blank.
            string first = materialized.Count == 0
                ? string.Empty
                : materialized.Min(item => item.Date).ToString(
                    CultureInfo.InvariantCulture);
            string last = materialized.Count == 0
                ? string.Empty
                : materialized.Max(item => item.Date).ToString(
                    CultureInfo.InvariantCulture);
            builder.AppendLine().AppendLine("## 历史回包覆盖表").AppendLine();
            builder.AppendLine($"回包总记录数：{recordCount}；证券数：{fileCount}；日期分组数：{grouped}；日期范围：{first}～{last}")
                .AppendLine();
            // Columns marked ---: are right-aligned when the Markdown is rendered.
            builder.AppendLine("| 证券文件 | 市场 | 代码 | 交易日期 | 返回记录数 | 买入数 | 卖出数 | 最早时间 | 最晚时间 |")
                .AppendLine("|---|---:|---|---:|---:|---:|---:|---|---|");
            foreach (BsHistoryCoverageRow row in materialized)
            {
                builder.AppendLine(
                    $"| {Escape(row.SecurityFile)} | {row.Market} | {Escape(row.Code)} | {row.Date} | {row.RecordCount} | {row.BuyCount} | {row.SellCount} | {Escape(row.EarliestTime)} | {Escape(row.LatestTime)} |");
            }
        }
        private static void AppendRepairs(
            StringBuilder builder,
            IEnumerable<BsHistoryRepairRow> rows)
        {
            builder.AppendLine().AppendLine("## 文件修复结果表").AppendLine();
            builder.AppendLine("| 证券文件 | 日期 | 原日期记录数 | 清除数 | 写入数 | 修复后日期记录数 | 文件最终总数 | 状态 |")
                .AppendLine("|---|---:|---:|---:|---:|---:|---:|---|");
            foreach (BsHistoryRepairRow item in rows)
            {
                builder.AppendLine(
                    $"| {Escape(item.SecurityFile)} | {item.Date} | {item.OriginalDateCount} | {item.RemovedCount} | {item.InsertedCount} | {item.FinalDateCount} | {item.FinalFileCount} | {Escape(item.Status)} |");
            }
        }
        private static void AppendChanges(
            StringBuilder builder,
            IEnumerable<BsHistoryChangeRow> rows)
        {
            builder.AppendLine().AppendLine("## 实际变化明细表").AppendLine();
            builder.AppendLine("| 证券文件 | 日期 | 成交编号 | 动作 | 原时间/价格/数量 | 新时间/价格/数量 | 原因 |")
                .AppendLine("|---|---:|---|---|---|---|---|");
            // Materialized so the rows can be listed and then counted three times for the summary
            // line.
            List<BsHistoryChangeRow> materialized = rows.ToList();
            foreach (BsHistoryChangeRow item in materialized)
            {
                builder.AppendLine(
                    $"| {Escape(item.SecurityFile)} | {item.Date} | {Escape(item.DealNumber)} | {Escape(item.Action)} | {Escape(item.OldValue)} | {Escape(item.NewValue)} | {Escape(item.Reason)} |");
            }
            builder.AppendLine();
            // Only actions exactly equal to the delete, update and add labels are counted; a row
            // with any other action appears in the table but in none of the totals.
            builder.AppendLine($"变化汇总：删除 {materialized.Count(item => item.Action == "删除")}，更新 {materialized.Count(item => item.Action == "更新")}，新增 {materialized.Count(item => item.Action == "新增")}");
        }
        private static void AppendFailures(
            StringBuilder builder,
            IEnumerable<BsHistoryFailureRow> rows)
        {
            builder.AppendLine().AppendLine("## 失败与保护表").AppendLine();
            builder.AppendLine("| 时间 | 阶段 | 原因 | 是否修改文件 | 是否修改 LatestDate | 后续建议 |")
                .AppendLine("|---|---|---|---|---|---|");
            foreach (BsHistoryFailureRow item in rows)
            {
                // Both flags print as yes/no words rather than true/false.
                string modifiedFiles = item.ModifiedFiles ? "是" : "否";
                string modifiedLatestDate = item.ModifiedLatestDate
                    ? "是"
                    : "否";
                builder.AppendLine("| " + FormatTime(item.Time) + " | " + Escape(item.Stage) + " | " + Escape(item.Reason) + " | " + modifiedFiles + " | " + modifiedLatestDate + " | " + Escape(item.Suggestion) + " |");
            }
        }
        /// <summary>
        /// Any status outside the four named ones shows the empty box. The warning sign carries the
        /// U+FE0F emoji variation selector.
        /// </summary>
        private static string StatusText(BsFlowStatus status)
        {
            switch (status)
            {
                case BsFlowStatus.Running: return "⏳";
                case BsFlowStatus.Success: return "✅";
                case BsFlowStatus.Warning: return "⚠\uFE0F";
                case BsFlowStatus.Failed: return "❌";
                default: return "⬜";
            }
        }
        /// <summary>
        /// Null becomes an empty string, and pipes are backslash-escaped so they do not split a
        /// cell. CR and LF each become a space, so a multi-line value stays in one row and a CRLF
        /// turns into two spaces.
        /// </summary>
        private static string Escape(string value)
        {
            return (value ?? string.Empty)
                .Replace("|", "\\|")
                .Replace("\r", " ")
                .Replace("\n", " ");
        }
        /// <summary>
        /// Uses a 24-hour clock with millisecond precision, so a time of day prints like
        /// 14:05:09.042; null returns an empty string.
        /// </summary>
        private static string FormatTime(DateTime? value)
        {
            return value?.ToString(
                "yyyy-MM-dd HH:mm:ss.fff",
                CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }
}
