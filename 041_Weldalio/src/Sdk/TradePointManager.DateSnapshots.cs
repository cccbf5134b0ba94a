/*
 * Applies a manual refresh of history BS trade-point files to disk for one account folder. It
 * loads the existing per-security files and builds a snapshot for each target file. The snapshot
 * either merges the received points or replaces whole dates. A plan is kept only for files whose
 * content would change. The plans and LatestDate.ini are then written through BsFileTransaction,
 * and each temporary file is decoded and checked before it replaces the original. After a commit,
 * caches are reloaded, repair and change rows go into the trace summary, and a result is returned;
 * failures are reported as not written before the commit and as written after it.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.BsHistory;
using Weldalio.Sdk.Util;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public partial class TradePointManager : IDisposable
    {
        /// <summary>
        /// Returns a failure result instead of throwing in every caught case. The grouped argument
        /// maps a file name to the points received for it, and specialPurgeDate marks a date whose
        /// old records must be cleared from every file that holds it.
        /// </summary>
        private async Task<BsHistoryManualRefreshResult> ApplyManualDateSnapshotsAsync(
            BsHistoryRepairContext context,
            Dictionary<string, List<TradePoint>> grouped,
            string lastRequestDate,
            long? specialPurgeDate,
            bool forcedPartial,
            int missingCount,
            int accumulatedCount)
        {
            // The folder sits under the data root of the current token's account and is named
            // after context.Account. Files are read and written only at its top level.
            var folder = Path.Combine(GetBsDataRootPath(NewProtocol.CurrentToken.Info.Account), context.Account);
            var plans = new List<ManualBsHistoryFilePlan>();
            // Decides which failure the final catch reports: once this is set, files are already
            // on disk and the caller is told so.
            bool transactionCommitted = false;
            int scannedFileCount = 0;
            try
            {
                // Maps a file name to its decoded records, and serves both to pick target files
                // and as the original side of each snapshot.
                var existing = new Dictionary<string, List<TradePoint>>(StringComparer.Ordinal);
                // A full folder scan is done only for a special purge date, because any security
                // file, not just the ones received, may hold records on that date.
                if (specialPurgeDate.HasValue && Directory.Exists(folder))
                {
                    foreach (string path in Directory.EnumerateFiles(folder, "*", SearchOption.TopDirectoryOnly)
                        .Where(IsBsSecurityDataFile))
                    {
                        // A file whose Base64 or JSON cannot be decoded throws here, and the catch
                        // below aborts the whole refresh before anything is written.
                        existing[Path.GetFileName(path)] = ReadBsDataFile(path);
                        scannedFileCount++;
                    }
                }
                // Loads the received files that the scan did not cover. A missing file reads as an
                // empty list but still counts toward scannedFileCount.
                foreach (var pair in grouped)
                {
                    if (existing.ContainsKey(pair.Key))
                    {
                        continue;
                    }
                    string path = Path.Combine(folder, pair.Key);
                    existing[pair.Key] = ReadBsDataFile(path);
                    scannedFileCount++;
                }

                // Targets are every received file plus, when purging, every existing file holding
                // the purge date, even if nothing was received for it.
                var targetNames = new HashSet<string>(grouped.Keys, StringComparer.Ordinal);
                if (specialPurgeDate.HasValue)
                {
                    foreach (var pair in existing.Where(item => item.Value.Any(point => point.m_lDate == specialPurgeDate.Value)))
                    {
                        targetNames.Add(pair.Key);
                    }
                }

                // Ordinal name order keeps the plan order, and so the transaction order, the same
                // from run to run.
                foreach (string fileName in targetNames.OrderBy(item => item, StringComparer.Ordinal))
                {
                    string path = Path.Combine(folder, fileName);
                    List<TradePoint> original = existing.TryGetValue(fileName, out List<TradePoint> loaded)
                        ? loaded
                        : new List<TradePoint>();
                    List<TradePoint> authoritative = grouped.TryGetValue(fileName, out List<TradePoint> items)
                        ? items
                        : new List<TradePoint>();
                    // The purge date is explicit only for files that actually hold it. For
                    // example, with purge date 20240105, a file that has records on that day gets
                    // {20240105}, and one that has none gets an empty set.
                    HashSet<long> explicitPurgeDates = specialPurgeDate.HasValue
                        && original.Any(item => item.m_lDate == specialPurgeDate.Value)
                        ? new HashSet<long> { specialPurgeDate.Value }
                        : new HashSet<long>();
                    // In the partial case the received points are merged, and the result message
                    // below states that no local records are deleted. Otherwise ReplaceDates
                    // rebuilds dates from the authoritative points, matching records by change key
                    // and equivalence.
                    var snapshot = forcedPartial
                        ? BuildPartialMergeSnapshot(original, authoritative)
                        : BsHistorySnapshotEngine.ReplaceDates(
                        original,
                        authoritative,
                        explicitPurgeDates,
                        item => item.m_lDate,
                        GetTradePointChangeKey,
                        AreTradePointsEquivalent);
                    // A file is skipped only when there are no changes and the record count is the
                    // same; a count difference alone still yields a plan.
                    if (snapshot.Changes.Count == 0 && snapshot.Records.Count == original.Count)
                    {
                        continue;
                    }
                    // OriginalExisted is captured before any write, while the file is still
                    // untouched.
                    plans.Add(new ManualBsHistoryFilePlan
                    {
                        FileName = fileName,
                        Path = path,
                        OriginalExisted = File.Exists(path),
                        Original = original,
                        Authoritative = authoritative,
                        Snapshot = snapshot,
                        ExplicitPurgeDates = explicitPurgeDates
                    });
                }
            }
            catch (Exception ex)
            {
                // All three flags are false because no file has been touched at this point.
                return FailRepair("原文件 Base64/JSON 校验", ex.Message, false, false, false);
            }

            // The account is checked before the folder is created, so a switch made during the
            // slow load phase leaves the disk untouched.
            if (!IsManualContextAccountCurrent(context))
            {
                return FailRepair("账户切换", "文件操作前账户已切换，禁止写入。", false, false, false);
            }
            // Needed when no file existed yet, since the transaction writes into this folder.
            Directory.CreateDirectory(folder);

            string latestPath = Path.Combine(folder, "LatestDate.ini");
            bool oldLatestExisted = File.Exists(latestPath);
            // The old value is read before any write, so both the comparison and the trace log use
            // the pre-refresh text.
            string oldLatest = oldLatestExisted ? File.ReadAllText(latestPath, Encoding.UTF8) : string.Empty;
            try
            {
                // These totals are summed over the changed files only, because skipped files have
                // no plan.
                int removedCount = plans.Sum(item => item.Snapshot.RemovedCount);
                int insertedCount = plans.Sum(item => item.Snapshot.InsertedCount);
                int specialPurgedCount = plans.Sum(item => item.Snapshot.ExplicitPurgedCount);
                int specialPurgedFileCount = plans.Count(item => item.Snapshot.ExplicitPurgedCount > 0);
                BsPointTraceLogHelper.UpdateSummary(state =>
                {
                    if (specialPurgeDate.HasValue)
                    {
                        state.MarkStep(
                            "请求结束日特殊清理",
                            BsFlowStatus.Success,
                            $"请求结束日={specialPurgeDate.Value}，扫描文件数={scannedFileCount}，命中文件数={specialPurgedFileCount}，清除记录数={specialPurgedCount}；历史未覆盖当天，按旧版 cache 落盘规则清除",
                            BsPointTraceLogHelper.CurrentSequence,
                            DateTime.Now);
                    }
                    state.MarkStep(
                        "日期旧数据清除",
                        BsFlowStatus.Success,
                        $"总清除记录数={removedCount}，其中当天特殊清理={specialPurgedCount}",
                        BsPointTraceLogHelper.CurrentSequence,
                        DateTime.Now);
                    state.MarkStep(
                        "权威数据写入",
                        BsFlowStatus.Running,
                        $"待写入记录数={insertedCount}",
                        null,
                        DateTime.Now);
                });

                // A second account check is made just before writing. Its exception reaches the
                // catch while transactionCommitted is still false, so it is reported as not
                // written.
                if (!IsManualContextAccountCurrent(context))
                {
                    throw new InvalidOperationException("账户已切换，禁止更新 LatestDate.ini。");
                }
                string newLatest = oldLatest;
                // LatestDate.ini only moves forward under ordinal string comparison. For example,
                // old "20240103" and request "20240105" give "20240105", but request "20240101"
                // keeps "20240103". A blank request never changes it.
                if (!string.IsNullOrWhiteSpace(lastRequestDate)
                    && (string.IsNullOrWhiteSpace(oldLatest) || string.CompareOrdinal(lastRequestDate, oldLatest) > 0))
                {
                    newLatest = lastRequestDate;
                }

                // Each plan is written as its snapshot's Base64 text. The temporary copy must pass
                // ValidateBsDataTemporaryFile before it replaces the target.
                var transactionItems = plans.Select(plan => new BsFileTransactionItem
                {
                    Path = plan.Path,
                    Content = EncodeBsDataFile(plan.Snapshot.Records),
                    Validate = tempPath => ValidateBsDataTemporaryFile(plan, tempPath)
                }).ToList();
                // LatestDate.ini is always part of the transaction, even when its value is
                // unchanged. Its temporary copy must match the intended text exactly.
                transactionItems.Add(new BsFileTransactionItem
                {
                    Path = latestPath,
                    Content = newLatest ?? string.Empty,
                    Validate = tempPath => string.Equals(
                        File.ReadAllText(tempPath, Encoding.UTF8),
                        newLatest ?? string.Empty,
                        StringComparison.Ordinal)
                });

                // Counts the targets that already exist, since only those have an original to back
                // up.
                BsPointTraceLogHelper.UpdateSummary(state =>
                    state.MarkStep("原文件备份", BsFlowStatus.Running, $"待备份文件数={transactionItems.Count(item => File.Exists(item.Path))}", null, DateTime.Now));
                // Content is written as UTF-8 without a byte-order mark and read back as UTF-8 for
                // validation.
                BsFileTransactionResult transaction = BsFileTransaction.Execute(
                    transactionItems,
                    (path, content) => File.WriteAllText(path, content, new UTF8Encoding(false)),
                    path => File.ReadAllText(path, Encoding.UTF8),
                    null,
                    null);
                // On failure, each file whose restore failed is logged. The repair rows and the
                // flags record whether any file was replaced, whether LatestDate.ini was replaced,
                // and whether a restore failed.
                if (!transaction.Success)
                {
                    var restoreFailures = transaction.Files
                        .Where(item => !item.RestoreSucceeded)
                        .ToList();
                    foreach (var restoreFailure in restoreFailures)
                    {
                        Weldalio.Core.Protocols.Logger.Error(
                            "BS 文件恢复失败：path="
                            + restoreFailure.Path
                            + ", reason="
                            + restoreFailure.RestoreFailureReason,
                            true);
                    }
                    AppendRepairRows(plans, restoreFailures.Count == 0 ? "❌ 已恢复备份" : "❌ 恢复失败");
                    return FailRepair(
                        "文件事务",
                        transaction.FailureReason,
                        transaction.Files.Any(item => item.Replaced),
                        transaction.Files.Any(item =>
                            string.Equals(item.Path, latestPath, StringComparison.OrdinalIgnoreCase)
                            && item.Replaced),
                        restoreFailures.Count > 0);
                }
                // From here on, any exception means the files are already written, so it is not
                // reported as "not written".
                transactionCommitted = true;
                BsPointTraceLogHelper.UpdateSummary(state =>
                {
                    state.MarkStep("原文件备份", BsFlowStatus.Success, $"备份文件数={transaction.Files.Count(item => item.OriginalExisted)}", BsPointTraceLogHelper.CurrentSequence, DateTime.Now);
                    state.MarkStep("权威数据写入", BsFlowStatus.Success, $"写入记录数={insertedCount}", BsPointTraceLogHelper.CurrentSequence, DateTime.Now);
                    // The failure counts are the fixed value 0, because this point is reached only
                    // after the transaction succeeded.
                    state.MarkStep("临时文件复验", BsFlowStatus.Success, $"成功文件数={transaction.Files.Count}，失败文件数=0", BsPointTraceLogHelper.CurrentSequence, DateTime.Now);
                    state.MarkStep("原子替换完成", BsFlowStatus.Success, $"成功文件数={transaction.Files.Count}，失败文件数=0", BsPointTraceLogHelper.CurrentSequence, DateTime.Now);
                });
                BsPointTraceLogHelper.UpdateSummary(state =>
                    state.MarkStep("LatestDate.ini 更新", BsFlowStatus.Success, "原值=" + oldLatest + "，新值=" + newLatest, BsPointTraceLogHelper.CurrentSequence, DateTime.Now));
                // Uses the default ✅ status, which marks purge-date rows with the special cleanup
                // text.
                AppendRepairRows(plans);

                // A cache reload failure does not undo the disk writes: it yields Success false
                // but DiskSucceeded true.
                bool cacheSucceeded = await ReloadManualRepairCachesAsync(context, plans).ConfigureAwait(false);
                AppendChangeRows(plans);

                // The cache-failure message replaces the late-arrival message, because it is
                // checked last.
                string message = "历史 BS 数据更新完成。";
                if (context.TimedOut)
                {
                    message = "迟到历史 BS 数据更新完成。";
                }
                if (!cacheSucceeded)
                {
                    message = "历史 BS 数据已落盘，但内存缓存重载或界面刷新失败，重启客户端后生效。";
                }
                // The missing and accumulated counts are reported only for a partial refresh and
                // are zero otherwise. SuccessfulFileCount counts only the files that changed.
                var result = new BsHistoryManualRefreshResult
                {
                    RequestSent = true,
                    Success = cacheSucceeded,
                    DiskSucceeded = true,
                    Partial = forcedPartial,
                    MissingCount = forcedPartial ? missingCount : 0,
                    AccumulatedCount = forcedPartial ? accumulatedCount : 0,
                    Source = context.Source,
                    RemovedCount = removedCount,
                    UpdatedCount = plans.Sum(item => item.Snapshot.UpdatedCount),
                    AddedCount = plans.Sum(item => item.Snapshot.AddedCount),
                    SpecialPurgedCount = specialPurgedCount,
                    SpecialPurgedFileCount = specialPurgedFileCount,
                    SuccessfulFileCount = plans.Count,
                    FailureReason = cacheSucceeded ? string.Empty : "文件已更新，但内存缓存重载或界面刷新失败。",
                    Message = message
                };
                // The partial message keeps the received and missing counts and, if the cache
                // failed, adds the general message after them.
                if (forcedPartial)
                {
                    result.Message = cacheSucceeded
                        ? $"修正部分数据：实到 {accumulatedCount} 条，缺失 {missingCount} 条，已按已到数据合并（未删除本地记录）。"
                        : $"修正部分数据：实到 {accumulatedCount} 条，缺失 {missingCount} 条；{message}";
                }
                BsFlowStatus finalStatus = cacheSucceeded ? BsFlowStatus.Success : BsFlowStatus.Fail;
                string finalResultText = context.TimedOut ? "迟到成功" : "成功";
                if (!cacheSucceeded)
                {
                    finalResultText = "文件成功，缓存刷新失败";
                }
                BsPointTraceLogHelper.UpdateSummary(state =>
                    state.MarkStep(
                        "本次更新最终结果",
                        finalStatus,
                        $"{finalResultText}；文件={plans.Count}，清除={result.RemovedCount}，更新={result.UpdatedCount}，新增={result.AddedCount}，当天特殊清理={result.SpecialPurgedCount}",
                        BsPointTraceLogHelper.CurrentSequence,
                        DateTime.Now));
                LogBsTrace(
                    "bs_manual_year_refresh_success",
                    ("request_id", context.RequestId),
                    ("late", context.TimedOut.ToString()),
                    ("file_count", plans.Count.ToString(CultureInfo.InvariantCulture)),
                    ("removed_count", result.RemovedCount.ToString(CultureInfo.InvariantCulture)),
                    ("updated_count", result.UpdatedCount.ToString(CultureInfo.InvariantCulture)),
                    ("added_count", result.AddedCount.ToString(CultureInfo.InvariantCulture)),
                    ("special_purged_count", result.SpecialPurgedCount.ToString(CultureInfo.InvariantCulture)));
                return result;
            }
            catch (Exception ex)
            {
                // The committed case passes true for both written flags.
                if (transactionCommitted)
                {
                    AppendRepairRows(plans, "⚠ 已写入（后续处理失败）");
                    return FailRepair("事务后处理", ex.Message, true, true, false);
                }
                AppendRepairRows(plans, "❌ 未写入");
                return FailRepair("文件事务准备", ex.Message, false, false, false);
            }
        }

        /// <summary>
        /// Accepts names with a non-empty integer prefix before the first underscore and at least
        /// one character after it. For example, "600000_a" passes, while "_a", "600000_" and
        /// "abc_a" fail. LatestDate.ini and .tmp files are excluded first.
        /// </summary>
        private static bool IsBsSecurityDataFile(string path)
        {
            string fileName = Path.GetFileName(path);
            if (string.IsNullOrWhiteSpace(fileName)
                || string.Equals(fileName, "LatestDate.ini", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            int index = fileName.IndexOf('_');
            return index > 0
                && index < fileName.Length - 1
                && int.TryParse(fileName.Substring(0, index), NumberStyles.Integer, CultureInfo.InvariantCulture, out _);
        }

        /// <summary>
        /// The file format is UTF-8 text holding trimmed Base64 of a UTF-8 JSON array. A missing
        /// file reads as an empty list, bad Base64 throws FormatException, and a JSON null throws
        /// InvalidDataException.
        /// </summary>
        private static List<TradePoint> ReadBsDataFile(string path)
        {
            if (!File.Exists(path))
            {
                return new List<TradePoint>();
            }
            string base64 = File.ReadAllText(path, Encoding.UTF8).Trim();
            byte[] data = Convert.FromBase64String(base64);
            string json = Encoding.UTF8.GetString(data);
            var points = JsonConvert.DeserializeObject<List<TradePoint>>(json);
            return points ?? throw new InvalidDataException(path + " JSON 解码结果为空。");
        }

        /// <summary>
        /// Inverse of ReadBsDataFile. Null records are encoded as an empty JSON array, so a decode
        /// of the result never meets a null.
        /// </summary>
        private static string EncodeBsDataFile(List<TradePoint> records)
        {
            string json = JsonConvert.SerializeObject(records ?? new List<TradePoint>());
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// The temp file must decode, hold exactly the planned record count, hold for each server
        /// date exactly as many records as the plan holds, and hold none on a purged date.
        /// </summary>
        private static bool ValidateBsDataTemporaryFile(ManualBsHistoryFilePlan plan, string path)
        {
            List<TradePoint> verified = ReadBsDataFile(path);
            if (verified.Count != plan.Snapshot.Records.Count)
            {
                return false;
            }
            // Only dates present in the received points are checked one by one. Other dates are
            // covered only by the total count check above.
            foreach (long date in plan.Authoritative.Select(item => item.m_lDate).Distinct())
            {
                if (verified.Count(item => item.m_lDate == date)
                    != plan.Snapshot.Records.Count(item => item.m_lDate == date))
                {
                    return false;
                }
            }
            // With no purge dates this is always true.
            return plan.ExplicitPurgeDates.All(date => verified.All(item => item.m_lDate != date));
        }

        /// <summary>
        /// Prefers the deal number, then ID, and falls back to an empty string, which is also
        /// returned for a null point.
        /// </summary>
        private static string GetTradePointChangeKey(TradePoint point)
        {
            if (!string.IsNullOrWhiteSpace(point?.m_dealNumber))
            {
                return point.m_dealNumber;
            }
            return string.IsNullOrWhiteSpace(point?.ID) ? string.Empty : point.ID;
        }

        /// <summary>
        /// Two nulls count as equivalent, and a null and a non-null do not. Otherwise all nine
        /// listed fields must match, with price and amount compared through Equals.
        /// </summary>
        private static bool AreTradePointsEquivalent(TradePoint left, TradePoint right)
        {
            if (left == null || right == null)
            {
                return ReferenceEquals(left, right);
            }
            return left.m_market == right.m_market
                && left.m_lDate == right.m_lDate
                && left.m_cCode == right.m_cCode
                && left.m_dPrice.Equals(right.m_dPrice)
                && left.m_lOperate == right.m_lOperate
                && left.m_lAmount.Equals(right.m_lAmount)
                && left.time == right.time
                && left.m_dealNumber == right.m_dealNumber
                && left.m_contractNumber == right.m_contractNumber;
        }

        /// <summary>
        /// Gives time, price and amount separated by slashes, or an empty string for null. Price
        /// and amount use the current culture's formatting.
        /// </summary>
        private static string FormatTradePoint(TradePoint point)
        {
            return point == null
                ? string.Empty
                : $"{point.time:yyyy-MM-dd HH:mm:ss}/{point.m_dPrice}/{point.m_lAmount}";
        }

        /// <summary>
        /// Emits one row per file and date. The dates are the union of the received dates and the
        /// explicit purge dates, sorted ascending, and the per-date counts come from the original,
        /// received and final record lists.
        /// </summary>
        private static void AppendRepairRows(
            IEnumerable<ManualBsHistoryFilePlan> plans,
            string status = "✅")
        {
            var rows = plans.SelectMany(plan => plan.Authoritative.Select(item => item.m_lDate)
                    .Concat(plan.ExplicitPurgeDates)
                    .Distinct()
                    .OrderBy(date => date)
                    .Select(date => new BsHistoryRepairRow
                    {
                        SecurityFile = plan.FileName,
                        Date = date,
                        OriginalDateCount = plan.Original.Count(item => item.m_lDate == date),
                        RemovedCount = plan.Original.Count(item => item.m_lDate == date),
                        InsertedCount = plan.Authoritative.Count(item => item.m_lDate == date),
                        FinalDateCount = plan.Snapshot.Records.Count(item => item.m_lDate == date),
                        FinalFileCount = plan.Snapshot.Records.Count,
                        Status = status == "✅" && plan.ExplicitPurgeDates.Contains(date)
                            ? "✅ 历史未覆盖当天，清理旧 cache 日"
                            : status
                    })).ToList();
            // The rows are appended to the summary's Repairs list inside UpdateSummary, in the
            // same way as the step updates above.
            BsPointTraceLogHelper.UpdateSummary(state => state.Repairs.AddRange(rows));
        }
    }
}
