using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.BsHistory;
using Weldalio.Sdk.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The one-year repair of the K-line buy/sell points (063's "fix trade mark data" menu) and the trade
    /// client's get_kline_bst replies (059's copy-data handler hands them to <see cref="ParseJson"/>), beside the
    /// repair's other halves (TradePointManager.cs, .PartialHistory.cs, .DateSnapshots.cs).
    /// <para>
    /// A repair asks the trade client for the account's last year and waits for its history reply, which may
    /// come in several packets: each is added to the request's accumulator, and a quiet period after the last
    /// one completes the batch (<c>CompleteManualHistoryReplyAfterQuietPeriodAsync</c>), which replaces the
    /// account's BSData files by date. After <see cref="BsHistoryWaitWindow.ForegroundWait"/> the caller hears
    /// of the time-out; with packets held it waits <see cref="BsHistoryWaitWindow.PartialExtendWait"/> more and
    /// then merges what came; with none it returns, and a reply before <see cref="BsHistoryWaitWindow.LateReplyWindow"/>
    /// still completes the repair (<see cref="ManualBsHistoryRefreshLateCompleted"/>).
    /// </para>
    /// <para>
    /// Reply form: <c>/reply/request/param</c> repeats the request's qsid and zjzh;
    /// <c>/reply/kline_bst_data_reply</c> (history) or <c>/reply/kline_bst_data_reply_cache</c> holds a JSON
    /// object <c>{"err_code", "total", "last_request_date", "data"}</c>, Base64 of its UTF-8 text when the reply is
    /// <c>encode="1"</c> as the request asks; <c>data</c> is the points in the BSData files' JSON form.
    /// </para>
    /// </summary>
    public partial class TradePointManager
    {
        /// <summary>The quiet time after a history packet before the batch is taken as whole.</summary>
        private static readonly TimeSpan BsHistoryPacketQuietPeriod = TimeSpan.FromSeconds(2);

        /// <summary>A manual repair may finish with at most 5 records and 1% missing (the accumulator's example).</summary>
        private const int ManualHistoryMaxMissingCount = 5;

        private const double ManualHistoryMaxMissingRatio = 0.01;

        private readonly object _bsHistoryRepairLock = new object();
        private BsHistoryRepairContext _bsHistoryRepairContext;
        private readonly CancellationTokenSource _repairCancellation = new CancellationTokenSource();

        /// <summary>A repair that finished after its caller stopped waiting (a late reply).</summary>
        public event Action<BsHistoryManualRefreshResult> ManualBsHistoryRefreshLateCompleted;

        /// <summary>The stage of the running repair: waiting, timed out, timed out with part of the reply held.</summary>
        public event Action<BsHistoryRepairStage> ManualBsHistoryStageChanged;

        /// <summary>
        /// The trade client reports buy/sell points for the Shanghai, Shenzhen and Beijing shares, funds and
        /// bonds that it trades.
        /// </summary>
        public bool IsSupportBTSPoint(Security security)
        {
            return security.IsHSJStock() || security.IsHSJFundBonds();
        }

        /// <summary>
        /// Asks the trade client for the K-line account's last year of points and replaces the account's
        /// stored points with them. Busy while another repair runs; failed without an account or when the
        /// trade client cannot be reached.
        /// </summary>
        public Task<BsHistoryManualRefreshResult> UpdateOneYearBsHistoryAsync()
        {
            return UpdateOneYearBsHistoryAsync(BsHistoryRepairSource.Manual);
        }

        private async Task<BsHistoryManualRefreshResult> UpdateOneYearBsHistoryAsync(BsHistoryRepairSource source)
        {
            DateTime now = DateTime.Now;
            BsHistoryRepairContext context;
            lock (_bsHistoryRepairLock)
            {
                if (_bsHistoryRepairContext != null && !_bsHistoryRepairContext.Completed)
                {
                    return new BsHistoryManualRefreshResult { Busy = true, Message = "历史 BS 数据正在更新，请稍候。", FailureReason = "上一次更新尚未结束" };
                }
                if (string.IsNullOrWhiteSpace(CANDLEQSID) && string.IsNullOrWhiteSpace(CANDLEZJZH))
                {
                    return FailManualRequest("未识别到交易账户，请先登录交易客户端。", false);
                }
                context = new BsHistoryRepairContext
                {
                    RequestId = Guid.NewGuid().ToString("N"),
                    Account = CandleZjzh,
                    Source = source,
                    SentAt = now,
                    RepairEndDate = now.ToString("yyyyMMdd", CultureInfo.InvariantCulture)
                };
                _bsHistoryRepairContext = context;
            }
            string requestXml = BuildKlineBstRequestXml(now.AddYears(-1), now);
            BsPointTraceLogHelper.UpdateSummary(state =>
            {
                state.ResetRefresh(now);
                state.TaskSource = source == BsHistoryRepairSource.Weekly ? WeeklyTaskSource : "手动修正";
                state.MarkStep("修正交易标记数据触发", BsFlowStatus.Success, "request_id=" + context.RequestId, BsPointTraceLogHelper.CurrentSequence, now);
            });
            if (!await SendToTradeClientAsync(requestXml).ConfigureAwait(false))
            {
                await CompleteManualContextAsync(context, FailManualRequest("交易客户端未就绪，历史请求未发送。", true)).ConfigureAwait(false);
                return await context.Completion.Task.ConfigureAwait(false);
            }
            context.RequestSent = true;
            BsPointTraceLogHelper.UpdateSummary(state => state.MarkStep("历史请求发送", BsFlowStatus.Success, requestXml, BsPointTraceLogHelper.CurrentSequence, DateTime.Now));
            LogBsTrace("bs_manual_year_refresh_sent", ("request_id", context.RequestId), ("account", context.Account));
            ManualBsHistoryStageChanged?.Invoke(BsHistoryRepairStage.Waiting);
            ExpireWhenLate(context);

            if (await WaitForCompletionAsync(context, BsHistoryWaitWindow.ForegroundWait).ConfigureAwait(false))
            {
                return await context.Completion.Task.ConfigureAwait(false);
            }
            bool partialHeld;
            lock (_bsHistoryRepairLock)
            {
                context.TimedOut = true;
                partialHeld = context.HistoryPacketCount > 0;
            }
            ManualBsHistoryStageChanged?.Invoke(partialHeld ? BsHistoryRepairStage.TimeoutPartial : BsHistoryRepairStage.Timeout);
            if (partialHeld)
            {
                if (await WaitForCompletionAsync(context, BsHistoryWaitWindow.PartialExtendWait).ConfigureAwait(false))
                {
                    return await context.Completion.Task.ConfigureAwait(false);
                }
                BsHistoryManualRefreshResult partial = await ProcessPartialBsHistoryContextAsync(context).ConfigureAwait(false);
                if (partial != null)
                {
                    return partial;
                }
            }
            lock (_bsHistoryRepairLock)
            {
                if (!context.Completed)
                {
                    // The caller stops waiting; a reply inside the late window still completes the repair.
                    context.CallerGaveUp = true;
                    return new BsHistoryManualRefreshResult
                    {
                        RequestSent = true,
                        TimedOut = true,
                        Source = context.Source,
                        FailureReason = "等待历史回包超时",
                        Message = "等待历史回包超时"
                    };
                }
            }
            return await context.Completion.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// A get_kline_bst reply from the trade client: a history reply for the running repair's account goes
        /// to its accumulator; any other reply of the K-line account's points (a cache reply, or a history reply
        /// with no repair running) becomes the charts' history points, and the candle charts draw them again.
        /// </summary>
        public Task ParseJson(XmlNode replyCmdNode, int hWnd)
        {
            XmlDocument doc = replyCmdNode?.OwnerDocument;
            if (doc == null)
            {
                return Task.CompletedTask;
            }
            string account = (doc.SelectSingleNode("/reply/request/param/qsid")?.InnerText ?? string.Empty)
                + (doc.SelectSingleNode("/reply/request/param/zjzh")?.InnerText ?? string.Empty);
            if (!string.Equals(account, CandleZjzh, StringComparison.Ordinal))
            {
                LogBsTrace("bs_kline_reply_other_account", ("account", account), ("current", CandleZjzh));
                return Task.CompletedTask;
            }
            bool encoded = doc.DocumentElement?.GetAttribute("encode") == "1";
            XmlNode history = doc.SelectSingleNode("/reply/kline_bst_data_reply");
            BsHistoryRepairContext context;
            lock (_bsHistoryRepairLock)
            {
                context = _bsHistoryRepairContext;
            }
            if (history != null && context != null && !context.Completed && string.Equals(context.Account, account, StringComparison.Ordinal))
            {
                return AddManualHistoryPacketAsync(context, history.InnerText, encoded);
            }
            XmlNode reply = history ?? doc.SelectSingleNode("/reply/kline_bst_data_reply_cache");
            if (reply != null)
            {
                KlineBstReply parsed = KlineBstReply.Parse(reply.InnerText, encoded);
                if (parsed.ErrorCode == 0)
                {
                    lock (_pointsLock)
                    {
                        foreach (var group in parsed.Points.GroupBy(p => GetTrendCodeCacheKey(p.m_market, p.m_cCode)))
                        {
                            _historyPoints[group.Key] = group.ToList();
                        }
                    }
                    RefreshBTSCandleDataReply();
                }
            }
            return Task.CompletedTask;
        }

        private async Task AddManualHistoryPacketAsync(BsHistoryRepairContext context, string text, bool encoded)
        {
            KlineBstReply reply;
            try
            {
                reply = KlineBstReply.Parse(text, encoded);
            }
            catch (Exception ex) when (ex is FormatException || ex is JsonException)
            {
                await CompleteInvalidManualReplyAsync(context, "历史回包无法解析：" + ex.Message, "回包解析").ConfigureAwait(false);
                return;
            }
            if (reply.ErrorCode != 0)
            {
                await CompleteInvalidManualReplyAsync(context, "历史回包 err_code=" + reply.ErrorCode.ToString(CultureInfo.InvariantCulture), "回包校验").ConfigureAwait(false);
                return;
            }
            BsHistoryBatchResult<TradePoint> batch;
            lock (_bsHistoryRepairLock)
            {
                if (context.Completed || !ReferenceEquals(_bsHistoryRepairContext, context))
                {
                    return;
                }
                batch = context.HistoryAccumulator.AddBatch(reply.Total, reply.LastRequestDate, Fingerprint(text), reply.Points);
                if (batch.State == BsHistoryBatchState.Waiting)
                {
                    context.HistoryPacketCount++;
                }
            }
            if (batch.State == BsHistoryBatchState.Invalid)
            {
                await CompleteInvalidManualReplyAsync(context, "分包元数据不一致：" + batch.FailureReason, "分包校验").ConfigureAwait(false);
            }
            else if (batch.State == BsHistoryBatchState.Waiting)
            {
                // Not awaited: the reply queue goes on to the next packet, which makes this quiet period's version stale.
                _ = CompleteManualHistoryReplyAfterQuietPeriodAsync(context, batch.Version);
            }
        }

        /// <summary>Finishes the repair once: its caller gets the result, or (after it stopped waiting) the late event is raised.</summary>
        private async Task CompleteManualContextAsync(BsHistoryRepairContext context, BsHistoryManualRefreshResult result)
        {
            lock (_bsHistoryRepairLock)
            {
                if (context.Completed)
                {
                    return;
                }
                context.Completed = true;
                if (ReferenceEquals(_bsHistoryRepairContext, context))
                {
                    _bsHistoryRepairContext = null;
                }
            }
            result.RequestSent = context.RequestSent;
            result.Source = context.Source;
            result.Late = result.Late || context.TimedOut;
            await BsHistoryCompletionSequence.RunAsync(BsPointTraceLogHelper.FlushAsync, () =>
            {
                context.Completion.TrySetResult(result);
                if (context.CallerGaveUp)
                {
                    ManualBsHistoryRefreshLateCompleted?.Invoke(result);
                }
            }).ConfigureAwait(false);
        }

        /// <summary>A failed repair; with <paramref name="buildResultSet"/> its failure is also written to the summary's result rows.</summary>
        private BsHistoryManualRefreshResult FailManualRequest(string reason, bool buildResultSet)
        {
            if (buildResultSet)
            {
                AddFailureRow("手动修正", reason, false, false, "保持原文件，重新在盘中发起更新");
            }
            LogBsTrace("bs_manual_year_refresh_failed", ("reason", reason));
            return new BsHistoryManualRefreshResult { FailureReason = reason, Message = reason };
        }

        /// <summary>A repair that failed at a file step, with what it had changed on disk.</summary>
        private BsHistoryManualRefreshResult FailRepair(string stage, string reason, bool modifiedFiles, bool modifiedLatestDate, bool restoreFailed)
        {
            AddFailureRow(stage, reason, modifiedFiles, modifiedLatestDate,
                restoreFailed ? "备份恢复失败，请重启客户端后重新发起更新" : "保持原文件，重新在盘中发起更新");
            LogBsTrace("bs_manual_year_refresh_failed", ("stage", stage), ("reason", reason));
            return new BsHistoryManualRefreshResult
            {
                RequestSent = true,
                DiskSucceeded = false,
                FailedFileCount = modifiedFiles ? 1 : 0,
                FailureReason = reason,
                Message = "历史 BS 数据更新失败：" + reason
            };
        }

        private static void AddFailureRow(string stage, string reason, bool modifiedFiles, bool modifiedLatestDate, string suggestion)
        {
            DateTime now = DateTime.Now;
            BsPointTraceLogHelper.UpdateSummary(state =>
            {
                state.MarkStep("本次更新最终结果", BsFlowStatus.Failed, reason, BsPointTraceLogHelper.CurrentSequence, now);
                state.Failures.Add(new BsHistoryFailureRow
                {
                    Time = now,
                    Stage = stage,
                    Reason = reason,
                    ModifiedFiles = modifiedFiles,
                    ModifiedLatestDate = modifiedLatestDate,
                    Suggestion = suggestion
                });
            });
        }

        /// <summary>The reply may be written only while the K-line account is still the one the repair asked for.</summary>
        private bool IsManualContextAccountCurrent(BsHistoryRepairContext context)
        {
            return string.Equals(context.Account, CandleZjzh, StringComparison.Ordinal);
        }

        /// <summary>The charts' points of each rewritten file are the file's new records; the charts then draw again.</summary>
        private Task<bool> ReloadManualRepairCachesAsync(BsHistoryRepairContext context, List<ManualBsHistoryFilePlan> plans)
        {
            try
            {
                lock (_pointsLock)
                {
                    foreach (var plan in plans)
                    {
                        _historyPoints[plan.FileName] = plan.Snapshot.Records.ToList();
                    }
                }
                BsPointTraceLogHelper.UpdateSummary(state => state.MarkStep("内存缓存重载", BsFlowStatus.Success, $"文件数={plans.Count}", BsPointTraceLogHelper.CurrentSequence, DateTime.Now));
                RefreshDataReply();
                BsPointTraceLogHelper.UpdateSummary(state => state.MarkStep("K 线/分时 UI 刷新", BsFlowStatus.Success, "request_id=" + context.RequestId, BsPointTraceLogHelper.CurrentSequence, DateTime.Now));
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                Logger.Error("BS 内存缓存重载失败：" + ex.Message, true);
                return Task.FromResult(false);
            }
        }

        /// <summary>One summary row for each record a rewritten file added, changed or removed.</summary>
        private static void AppendChangeRows(IEnumerable<ManualBsHistoryFilePlan> plans)
        {
            var rows = plans.SelectMany(plan => plan.Snapshot.Changes.Select(change => new BsHistoryChangeRow
            {
                Date = (change.NewRecord ?? change.OldRecord)?.m_lDate ?? 0,
                SecurityFile = plan.FileName,
                DealNumber = change.Key,
                Action = change.Action,
                OldValue = FormatTradePoint(change.OldRecord),
                NewValue = FormatTradePoint(change.NewRecord),
                Reason = plan.ExplicitPurgeDates.Count > 0 ? "请求结束日特殊清理" : "权威快照"
            })).ToList();
            BsPointTraceLogHelper.UpdateSummary(state => state.Changes.AddRange(rows));
        }

        /// <summary>The folder of the user's BSData (one folder per trade account below it).</summary>
        private static string GetBsDataRootPath(string user)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", user ?? string.Empty, "BSData");
        }

        /// <summary>The name of a security's BSData file: the trade client's market id and the code ("17_600000").</summary>
        private static string GetTrendCodeCacheKey(int market, string code)
        {
            return market.ToString(CultureInfo.InvariantCulture) + "_" + (code ?? string.Empty);
        }

        private static void LogBsTrace(string tag, params (string Key, string Value)[] fields)
        {
            BsPointTraceLogHelper.Log(tag, BsPointTraceLogHelper.BuildFields(fields.Select(f => (f.Key, (string?)f.Value)).ToArray()));
        }

        private static string Fingerprint(string text)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
            }
        }

        /// <summary>True when the repair finished within the wait; false when the wait ran out (or the manager was disposed).</summary>
        private async Task<bool> WaitForCompletionAsync(BsHistoryRepairContext context, TimeSpan wait)
        {
            try
            {
                Task finished = await Task.WhenAny(context.Completion.Task, Task.Delay(wait, _repairCancellation.Token)).ConfigureAwait(false);
                return finished == context.Completion.Task;
            }
            catch (TaskCanceledException)
            {
                return false;
            }
        }

        /// <summary>Drops the repair when no reply completed it within the late window (unless a reply is being written).</summary>
        private async void ExpireWhenLate(BsHistoryRepairContext context)
        {
            while (!context.Completed && !_repairCancellation.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(1), _repairCancellation.Token).ConfigureAwait(false);
                }
                catch (TaskCanceledException)
                {
                }
                bool expire;
                lock (_bsHistoryRepairLock)
                {
                    expire = !context.Completed && (BsHistoryWaitWindow.ShouldExpire(DateTime.Now - context.SentAt, context.Processing) || _repairCancellation.IsCancellationRequested);
                }
                if (expire)
                {
                    var result = FailManualRequest("60 秒内未收到有效历史回包，文件和 LatestDate.ini 均未修改。", true);
                    result.TimedOut = true;
                    await CompleteManualContextAsync(context, result).ConfigureAwait(false);
                    return;
                }
            }
        }

        /// <summary>Sends a request to the trade client's order window from the main window; false when either is missing or the send fails.</summary>
        private static async Task<bool> SendToTradeClientAsync(string requestXml)
        {
            int targetHandle = XiaDanHelper.GetFirstHandle(XiaDanHelper.xidanName);
            if (targetHandle <= 0)
            {
                return false;
            }
            try
            {
                return await SendFromMainWindowAsync(targetHandle, "<?xml version=\"1.0\" encoding=\"GB2312\"?>" + requestXml).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Error("BS 历史请求发送失败：" + ex.Message, true);
                return false;
            }
        }

        private static async Task<bool> SendFromMainWindowAsync(int targetHandle, string payload)
        {
            Window mainWindow = Application.Current?.MainWindow;
            if (mainWindow == null)
            {
                return false;
            }
            IntPtr source = IntPtr.Zero;
            await mainWindow.Dispatcher.InvokeAsync(() => source = new WindowInteropHelper(mainWindow).Handle);
            await IpcHelpers.SendCopyDataAsync(source, (IntPtr)targetHandle, payload, payload.Length, false).ConfigureAwait(false);
            return true;
        }

        /// <summary>Ends a running repair (as failed) and stops its waits.</summary>
        public void Dispose()
        {
            _repairCancellation.Cancel();
            _weeklyRefreshLoop.Dispose();
        }

        /// <summary>One running repair: its request, its account, the packets gathered, and how it ends.</summary>
        private sealed class BsHistoryRepairContext
        {
            public string RequestId;
            public string Account;
            public BsHistoryRepairSource Source;
            public DateTime SentAt;
            /// <summary>The request's end day (yyyyMMdd).</summary>
            public string RepairEndDate;
            public bool RequestSent;
            public int HistoryPacketCount;
            public bool TimedOut;
            public bool Completed;
            public bool Processing;
            /// <summary>The caller of the repair returned before it finished (its result then goes to the late event).</summary>
            public bool CallerGaveUp;
            public readonly BsHistoryReplyAccumulator<TradePoint> HistoryAccumulator = new BsHistoryReplyAccumulator<TradePoint>();
            public readonly TaskCompletionSource<BsHistoryManualRefreshResult> Completion =
                new TaskCompletionSource<BsHistoryManualRefreshResult>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        /// <summary>One security file's rewrite: what it held, what the server sent, and what it will hold.</summary>
        private sealed class ManualBsHistoryFilePlan
        {
            public string FileName;
            public string Path;
            public bool OriginalExisted;
            public List<TradePoint> Original;
            public List<TradePoint> Authoritative;
            public BsHistorySnapshotResult<TradePoint> Snapshot;
            public HashSet<long> ExplicitPurgeDates;
        }

        /// <summary>One get_kline_bst data node (its form is in the class summary).</summary>
        private sealed class KlineBstReply
        {
            public int ErrorCode;
            public int Total;
            public string LastRequestDate;
            public List<TradePoint> Points;

            public static KlineBstReply Parse(string text, bool encoded)
            {
                string json = encoded ? Encoding.UTF8.GetString(Convert.FromBase64String((text ?? string.Empty).Trim())) : text;
                JObject node = JObject.Parse(json ?? "{}");
                return new KlineBstReply
                {
                    ErrorCode = node.Value<int?>("err_code") ?? 0,
                    Total = node.Value<int?>("total") ?? 0,
                    LastRequestDate = node.Value<string>("last_request_date") ?? string.Empty,
                    Points = node["data"]?.ToObject<List<TradePoint>>() ?? new List<TradePoint>()
                };
            }
        }
    }
}
