/*
 * Handles two recovery paths for TradePointManager: forcing a partially accumulated BS history
 * repair batch to be applied, and asking another window to re-pull kline data through a copy-data
 * message. The partial path claims the shared repair context under _bsHistoryRepairLock. It then
 * hands the forced snapshot to the same apply step used for finished replies and waits on the
 * context's completion source for the result. The refresh path is fire-and-forget and only logs
 * its outcome. HistoryPointCollection pairs a timestamp with a list of trade points.
 */
using Weldalio.Api;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Indicator;
using Weldalio.MarketData;
using Weldalio.Util;
using Weldalio.Sdk.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Resources;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Interop;



namespace Weldalio.Sdk
{
    public class HistoryPointCollection
    {
        public DateTime time;
        public List<TradePoint> points = new List<TradePoint>();
    }
    public partial class TradePointManager : IDisposable
    {
        /// <summary>
        /// Returns null when the context is stale, finished or busy, when the forced snapshot is
        /// not Complete, after an account switch, or on failure; otherwise it returns the result
        /// set on context.Completion.
        /// </summary>
        private async Task<BsHistoryManualRefreshResult> ProcessPartialBsHistoryContextAsync(BsHistoryRepairContext context)
        {
            Weldalio.Sdk.BsHistory.BsHistoryBatchResult<TradePoint> forcedSnapshot;
            lock (_bsHistoryRepairLock)
            {
                // Only the currently installed context may proceed, and the Processing flag stops
                // a second caller from running the same context at the same time.
                if (!ReferenceEquals(_bsHistoryRepairContext, context) || context.Completed || context.Processing)
                {
                    return null;
                }

                // Forces completion of whatever has accumulated, scoped to the accumulator's
                // current version.
                forcedSnapshot = context.HistoryAccumulator.CompletePartialIfCurrent(context.HistoryAccumulator.CurrentVersion);
                if (forcedSnapshot.State != Weldalio.Sdk.BsHistory.BsHistoryBatchState.Complete)
                {
                    return null;
                }

                // Set inside the lock so the checks and the claim happen atomically; the finally
                // block clears it whatever the outcome.
                context.Processing = true;
            }

            try
            {
                LogBsTrace("bs_manual_history_partial_forced",
                    ("request_id", context.RequestId),
                    ("packet_count", context.HistoryPacketCount.ToString(CultureInfo.InvariantCulture)),
                    ("accumulated_count", forcedSnapshot.AccumulatedCount.ToString(CultureInfo.InvariantCulture)),
                    ("declared_count", forcedSnapshot.DeclaredCount.ToString(CultureInfo.InvariantCulture)),
                    ("missing_count", forcedSnapshot.MissingCount.ToString(CultureInfo.InvariantCulture)));

                // If the active account changed since the request began, the partial data is not
                // written and the context is completed as invalid instead.
                if (!IsManualContextAccountCurrent(context))
                {
                    await CompleteInvalidManualReplyAsync(
                        context,
                        "账户已切换，部分修正禁止写入当前账户。",
                        "账户切换").ConfigureAwait(false);
                    return null;
                }

                await ApplyCompletedManualHistoryReplyAsync(
                    context,
                    forcedSnapshot).ConfigureAwait(false);
                // The apply step completes the context, so awaiting Completion yields its result.
                return await context.Completion.Task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Any exception completes the context with a failure result, so waiting callers
                // are released.
                await CompleteManualContextAsync(
                    context,
                    FailManualRequest($"部分修正处理失败：{ex.Message}", buildResultSet: true)).ConfigureAwait(false);
                return null;
            }
            finally
            {
                lock (_bsHistoryRepairLock)
                {
                    context.Processing = false;
                }
            }
        }

        /// <summary>
        /// Because this is async void, callers cannot await it or observe errors, so every
        /// exception is caught and logged here.
        /// </summary>
        private async void SendKlineYieldGapRefresh(string requestKey, string requestXml)
        {
            try
            {
                int targetHandle = XiaDanHelper.GetFirstHandle(XiaDanHelper.xidanName);
                Window mainWindow = Application.Current?.MainWindow;
                // Nothing is sent without both a positive target handle and a main window to act
                // as sender.
                if (targetHandle <= 0 || mainWindow == null)
                {
                    LogBsTrace("bs_kline_yield_gap_refresh_no_target",
                        ("request_key", requestKey));
                    return;
                }

                // Prepends an XML declaration naming GB2312 to the request body.
                string payload = "<?xml version=\"1.0\" encoding=\"GB2312\"?>" + requestXml;
                await IpcHelpers.SendCopyDataAsync(
                    new WindowInteropHelper(mainWindow).Handle,
                    (IntPtr)targetHandle,
                    payload,
                    payload.Length,
                    false);

                LogBsTrace("bs_kline_yield_gap_refresh_sent",
                    ("request_key", requestKey),
                    ("target_hwnd", targetHandle.ToString(CultureInfo.InvariantCulture)));
            }
            catch (Exception ex)
            {
                Logger.Info("推送让位缺口发送get_kline_bst重拉异常:" + ex.Message, true);
            }
        }
    }
}
