/*
 * Finishes a history repair once reply packets stop arriving. After a quiet delay, a check under
 * _bsHistoryRepairLock decides whether the context's accumulated batch is complete. A complete
 * batch is then either rejected because the account changed, or applied. Applying groups the trade
 * points by security cache key and writes coverage rows and flow steps to the trace summary. It
 * then decides on a special purge date, hands the groups to ApplyManualDateSnapshotsAsync and
 * finishes the context. In this code, the context's Completed and Processing flags are read, and
 * Processing is set, only while holding that lock.
 */
using CefSharp;
using Weldalio.Api.Web;
using Weldalio.Context;
using Weldalio.Sdk.BsHistory;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

namespace Weldalio.Sdk {
    public partial class TradePointManager : System.IDisposable {
        /// <summary>
        /// Runs after each quiet period and hands version to the accumulator's CompleteIfCurrent,
        /// so the outcome depends on the version this call was scheduled with.
        /// </summary>
        private async Task CompleteManualHistoryReplyAfterQuietPeriodAsync(
            TradePointManager.BsHistoryRepairContext context, long version) {
            BsHistoryBatchResult<TradePoint> batchResult;
            // The wait happens before the lock is taken, so other packets can be recorded into the
            // same context meanwhile.
            await Task.Delay(BsHistoryPacketQuietPeriod).ConfigureAwait(continueOnCapturedContext: false);
            lock (_bsHistoryRepairLock)
            {
                // Returns without effect if a newer context replaced this one, or it was already
                // completed or is being processed. Because Processing is set under this same lock,
                // at most one caller gets past this check per context.
                if (_bsHistoryRepairContext != context || context.Completed || context.Processing)
                {
                    return;
                }

                // Manual requests accept a batch with up to ManualHistoryMaxMissingCount or
                // ManualHistoryMaxMissingRatio missing; every other source passes zero limits.
                if (context.Source == BsHistoryRepairSource.Manual)
                {
                    batchResult = context.HistoryAccumulator.CompleteIfCurrent(version, ManualHistoryMaxMissingCount, ManualHistoryMaxMissingRatio);
                }
                else
                {
                    batchResult = context.HistoryAccumulator.CompleteIfCurrent(version, 0, 0d);
                }

                // Any state other than Complete leaves the context untouched, so a later call can
                // still complete it.
                if (batchResult.State != BsHistoryBatchState.Complete)
                {
                    return;
                }

                // Set before the lock is released so a concurrent call returns at the earlier
                // check instead of applying the same batch twice.
                context.Processing = true;
            }

            try
            {
                // Checked only after all packets are in: a reply for an account that is no longer
                // current is reported invalid instead of being applied.
                if (!IsManualContextAccountCurrent(context))
                {
                    await CompleteInvalidManualReplyAsync(
                        context,
                        "账户已切换，分包收齐后禁止写入当前账户。",
                        "账户切换").ConfigureAwait(false);
                    return;
                }

                await ApplyCompletedManualHistoryReplyAsync(context, batchResult).ConfigureAwait(false);
            }
            catch (Exception ex) {
                // Any exception while applying becomes a failed result and still finishes the
                // context.
                await CompleteManualContextAsync(
                    context,
                    FailManualRequest("历史分包收口处理失败：" + ex.Message, true)).ConfigureAwait(false);
            }
            finally
            {
                // Cleared on every exit path, including the account-switch return and exceptions,
                // under the same lock that set it.
                lock (_bsHistoryRepairLock)
                {
                    context.Processing = false;
                }
            }
        }

        /// <summary>
        /// Keeps every original record and appends authoritative points not already present,
        /// matching on deal number, account ID and calendar date of time. Null lists count as empty
        /// and null authoritative entries are skipped. A point with a blank deal number never
        /// matches, so it is always appended. Example: 3 originals and 4 authoritative, 2 of them
        /// matching, give 5 records, AddedCount 2 and InsertedCount 5.
        /// </summary>
        private static BsHistorySnapshotResult<TradePoint> BuildPartialMergeSnapshot(
            List<TradePoint> original, List<TradePoint> authoritative) {
            List<TradePoint> merged = new List<TradePoint>(original ?? new List<TradePoint>());
            List<TradePoint> added = new List<TradePoint>();
            using (List<TradePoint>.Enumerator enumerator = (authoritative ?? new List<TradePoint>()).GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    TradePoint point = enumerator.Current;
                    // The scan covers merged, which already includes points added in earlier
                    // iterations, so a repeated authoritative point is added only once.
                    if (point != null && !merged.Any((TradePoint item) => item != null && !string.IsNullOrWhiteSpace(point.m_dealNumber) &&
                            string.Equals(item.m_dealNumber, point.m_dealNumber, StringComparison.Ordinal) &&
                            item.m_lAccountID == point.m_lAccountID && item.time.Date == point.time.Date)) {
                        merged.Add(point);
                        added.Add(point);
                    }
                }
            }

            // Removed and updated counts are zero because this merge never replaces or drops a
            // record.
            return new BsHistorySnapshotResult<TradePoint>() {
                Records = merged,
                RemovedCount = 0,
                ExplicitPurgedCount = 0,
                InsertedCount = merged.Count,
                AddedCount = added.Count,
                UpdatedCount = 0,
                Changes = added
                .Select((TradePoint point) => new BsHistoryRecordChange<TradePoint> {
                    Action = "部分新增",
                    Key = GetTradePointChangeKey(point),
                    NewRecord = point
                }).ToList()
            };
        }

        /// <summary>
        /// Builds the summaries from the completed batch, applies per-security date snapshots, then
        /// overwrites result fields with the batch totals and finishes the context.
        /// </summary>
        private async Task ApplyCompletedManualHistoryReplyAsync(
            TradePointManager.BsHistoryRepairContext context, BsHistoryBatchResult<TradePoint> completed)
        {
            List<TradePoint> authoritative = completed.Records.ToList();
            int declaredCount = completed.DeclaredCount;
            // A batch accepted despite missing records passes an empty last request date on to
            // ApplyManualDateSnapshotsAsync instead of the batch's value.
            string lastRequestDate = (completed.IsToleratedIncomplete ? string.Empty : completed.LastRequestDate);
            // An unparsable RepairEndDate becomes 0, which is then looked up among the reply's
            // m_lDate values.
            long repairEndDate = (long.TryParse(context.RepairEndDate, out var parsedEndDate) ? parsedEndDate : 0);
            // One group per security, keyed by GetTrendCodeCacheKey with ordinal comparison.
            Dictionary<string, List<TradePoint>> grouped = authoritative
                .GroupBy((TradePoint item) => GetTrendCodeCacheKey(item.m_market, item.m_cCode))
                .ToDictionary((group) => group.Key, (group) => group.ToList(), StringComparer.Ordinal);
            HashSet<long> currentExpectedDates = new HashSet<long>(authoritative.Select((TradePoint item) => item.m_lDate));
            // ForcedPartial batches never get a special purge date; otherwise the snapshot engine
            // resolves one from the end date, send time and dates present.
            long? specialPurgeDate = ((!completed.ForcedPartial) ? BsHistorySnapshotEngine.ResolveSpecialPurgeDate(context.RepairEndDate, context.SentAt, currentExpectedDates) : null);
            // Counts distinct dates per security and sums them: security A with two dates and B
            // with one give 3.
            int dateGroupCount = grouped.Sum((item) => item.Value.Select((TradePoint point) => point.m_lDate).Distinct().Count());
            AddCoverageRows(authoritative);
            BsFlowStatus specialPurgeStatus = BsFlowStatus.Success;
            string specialPurgeSummary;
            // A resolved purge date marks the step Running; otherwise the summary says whether the
            // end date appears in the reply.
            if (specialPurgeDate.HasValue) {
                specialPurgeStatus = BsFlowStatus.Running;
                specialPurgeSummary = "历史未覆盖请求结束日 " + context.RepairEndDate + "，准备扫描全部证券文件";
            } else if (currentExpectedDates.Contains(repairEndDate)) {
                specialPurgeSummary = "历史已覆盖请求结束日 " + context.RepairEndDate + "，按权威快照替换";
            } else {
                specialPurgeSummary = "请求结束日不是发送日，跳过特殊清理";
            }
            // Warning when the reply arrived after the timeout or was accepted incomplete.
            BsFlowStatus waitStatus = (context.TimedOut || completed.IsToleratedIncomplete) ? BsFlowStatus.Warning : BsFlowStatus.Success;
            string waitSummary = context.TimedOut ? "15 秒后迟到有效回包，继续安全修复" : "15 秒内收到有效历史回包";
            BsFlowStatus integrityStatus = (completed.IsToleratedIncomplete ? BsFlowStatus.Warning : BsFlowStatus.Success);
            string integritySummary = (completed.IsToleratedIncomplete
                ? string.Format("err_code=0，分包元数据一致，实际累计={0}，服务端声明={1}，缺少={2}，按手动修正容错继续，LatestDate 保持不变", authoritative.Count, declaredCount, completed.MissingCount)
                : string.Format("err_code=0，分包元数据一致，实际累计={0}，服务端声明={1}", authoritative.Count, declaredCount));
            BsPointTraceLogHelper.UpdateSummary(delegate(BsHistorySummaryState state) {
                state.MarkStep("非 cache 历史回包收到", BsFlowStatus.Success, string.Format("分包静默 {0:0} 秒，包数={1}，实际累计={2}，服务端声明={3}", BsHistoryPacketQuietPeriod.TotalSeconds, context.HistoryPacketCount, authoritative.Count, declaredCount), BsPointTraceLogHelper.CurrentSequence, DateTime.Now);
                state.MarkStep("历史回包完整性校验", integrityStatus, integritySummary, BsPointTraceLogHelper.CurrentSequence, DateTime.Now);
                state.MarkStep("日期快照分组完成", BsFlowStatus.Success, string.Format("证券数={0}，日期组数={1}", grouped.Count, dateGroupCount), BsPointTraceLogHelper.CurrentSequence, DateTime.Now);
                state.MarkStep("请求结束日特殊清理", specialPurgeStatus, specialPurgeSummary, BsPointTraceLogHelper.CurrentSequence, DateTime.Now);
                state.MarkStep(string.Format("{0:0} 秒等待结果", BsHistoryWaitWindow.ForegroundWait.TotalSeconds), waitStatus, waitSummary, BsPointTraceLogHelper.CurrentSequence, DateTime.Now);
            });
            LogBsTrace("bs_manual_history_packets_completed",
                ("request_id", context.RequestId),
                ("packet_count", context.HistoryPacketCount.ToString(CultureInfo.InvariantCulture)),
                ("actual_count", authoritative.Count.ToString(CultureInfo.InvariantCulture)),
                ("declared_count", declaredCount.ToString(CultureInfo.InvariantCulture)),
                ("missing_count", completed.MissingCount.ToString(CultureInfo.InvariantCulture)),
                ("tolerated_incomplete", completed.IsToleratedIncomplete.ToString())
            );
            BsHistoryManualRefreshResult result = await ApplyManualDateSnapshotsAsync(
                context, grouped, lastRequestDate, specialPurgeDate,
                completed.ForcedPartial, completed.MissingCount, completed.AccumulatedCount).ConfigureAwait(false);
            // The success message is replaced only for a tolerated incomplete batch that applied
            // successfully.
            if (completed.IsToleratedIncomplete && result.Success) {
                result.Message = "历史 BS 数据已容错更新完成。";
            }

            result.RequestSent = true;
            result.Late = context.TimedOut;
            result.RecordCount = authoritative.Count;
            result.SecurityCount = grouped.Count;
            result.DateGroupCount = dateGroupCount;
            await CompleteManualContextAsync(context, result).ConfigureAwait(false);
        }

        /// <summary>
        /// Records failed integrity and final-result steps plus a failure row, then finishes the
        /// context with a failure result; it always returns true.
        /// </summary>
        private async Task<bool> CompleteInvalidManualReplyAsync(
            TradePointManager.BsHistoryRepairContext context, string reason, string stage) {
            // Taken once so every step and the failure row share the same timestamp.
            DateTime now = DateTime.Now;
            BsPointTraceLogHelper.UpdateSummary(delegate(BsHistorySummaryState state) {
                state.MarkStep("历史回包完整性校验", BsFlowStatus.Failed, reason, BsPointTraceLogHelper.CurrentSequence, now);
                state.MarkStep("本次更新最终结果", BsFlowStatus.Failed, "无效历史回包，文件和 LatestDate.ini 均未修改", BsPointTraceLogHelper.CurrentSequence, now);
                state.Failures.Add(new BsHistoryFailureRow {
                    Time = now,
                    Stage = stage,
                    Reason = reason,
                    ModifiedFiles = false,
                    ModifiedLatestDate = false,
                    Suggestion = "保持原文件，重新在盘中发起更新"
                });
            });
            await CompleteManualContextAsync(
                context,
                new BsHistoryManualRefreshResult {
                    RequestSent = true,
                    FailureReason = reason,
                    Message = reason
                }).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// Appends one coverage row per security and date, ordered by file key (ordinal) then date.
        /// </summary>
        private static void AddCoverageRows(IEnumerable<TradePoint> authoritative)
        {
            List<BsHistoryCoverageRow> rows = authoritative
                .GroupBy((TradePoint item) => new { File = GetTrendCodeCacheKey(item.m_market, item.m_cCode), item.m_market, item.m_cCode, item.m_lDate })
                .OrderBy((group) => group.Key.File, StringComparer.Ordinal)
                .ThenBy((group) => group.Key.m_lDate)
                .Select((group) => new BsHistoryCoverageRow {
                    SecurityFile = group.Key.File,
                    Market = group.Key.m_market,
                    Code = group.Key.m_cCode,
                    Date = group.Key.m_lDate,
                    RecordCount = group.Count(),
                    BuyCount = group.Count((TradePoint item) => item.m_lOperate == 1),
                    SellCount = group.Count((TradePoint item) => item.m_lOperate != 1),
                    EarliestTime = group.Min((TradePoint item) => item.time).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    LatestTime = group.Max((TradePoint item) => item.time).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                }).ToList();
            // Rows are appended to any coverage already in the summary, not replacing it.
            BsPointTraceLogHelper.UpdateSummary(delegate(BsHistorySummaryState state) {
                state.Coverages.AddRange(rows);
            });
        }
    }
}
