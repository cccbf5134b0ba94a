using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.BsHistory;
using Weldalio.Util;
using Weldalio.Sdk.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The weekly background refresh of the last year's buy/sell points, the repair's own start beside the
    /// chart menu's manual one: BsWeeklyRefreshLoopLifetime holds the loop, and every
    /// BsWeeklyRefreshPolicy.CheckInterval the policy decides whether this week's refresh runs now. It runs
    /// while the K-line account is known, during the Shanghai market's trade time (the trade client is up
    /// then), with the user away from the keyboard and mouse for a check interval, and with no repair
    /// running; once this week's refresh has written the files it waits for the next week.
    /// </summary>
    public partial class TradePointManager
    {
        private const string WeeklyTaskSource = "每周自动更新";

        private readonly BsWeeklyRefreshLoopLifetime _weeklyRefreshLoop = new BsWeeklyRefreshLoopLifetime();

        private readonly BsWeeklyRefreshState _weeklyRefreshState = new BsWeeklyRefreshState();

        /// <summary>Starts the weekly refresh loop; false when it runs already.</summary>
        public bool StartWeeklyBsHistoryRefresh()
        {
            return _weeklyRefreshLoop.TryStart(WeeklyRefreshLoopAsync);
        }

        private async Task WeeklyRefreshLoopAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                await Task.Delay(BsWeeklyRefreshPolicy.CheckInterval, token).ConfigureAwait(false);
                DateTime now = DateTime.Now;
                bool inTradeTime = time_zone_market_info_service.instance.GetTradeTime(RelatedSecurities.ShIndex)
                    .Any(span => TimeHelper.IsTradeTime(now, span));
                bool idle = SystemOperateHelper.GetLastInputTime() >= BsWeeklyRefreshPolicy.CheckInterval.TotalMilliseconds;
                await TryWeeklyBsHistoryRefreshAsync(now, inTradeTime, idle).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// One check of the loop: runs this week's refresh when the policy allows it and records its
        /// attempt and result (also in the repair's summary). True when a refresh ran.
        /// </summary>
        public async Task<bool> TryWeeklyBsHistoryRefreshAsync(DateTime now, bool inTradeTime, bool applicationIdle)
        {
            bool accountReady = !string.IsNullOrWhiteSpace(CANDLEQSID) || !string.IsNullOrWhiteSpace(CANDLEZJZH);
            bool repairBusy;
            lock (_bsHistoryRepairLock)
            {
                repairBusy = _bsHistoryRepairContext != null && !_bsHistoryRepairContext.Completed;
                if (!BsWeeklyRefreshPolicy.CanAttempt(now, accountReady, inTradeTime, applicationIdle, repairBusy, _weeklyRefreshState))
                {
                    return false;
                }
                BsWeeklyRefreshPolicy.RecordAttempt(_weeklyRefreshState, now);
            }
            var run = System.Diagnostics.Stopwatch.StartNew();
            BsHistoryManualRefreshResult result = await UpdateOneYearBsHistoryAsync(BsHistoryRepairSource.Weekly).ConfigureAwait(false);
            lock (_bsHistoryRepairLock)
            {
                // Stamped on the check's clock: its time plus the run's length.
                BsWeeklyRefreshPolicy.RecordResult(_weeklyRefreshState, now + run.Elapsed, result.DiskSucceeded, result.FailureReason);
            }
            BsPointTraceLogHelper.UpdateSummary(state =>
            {
                state.WeekKey = _weeklyRefreshState.WeekKey;
                state.WeeklyAttemptCount = _weeklyRefreshState.AttemptCount;
                state.WeeklyNextRetryAt = _weeklyRefreshState.NextRetryAt;
                state.WeeklyDiskSuccessAt = _weeklyRefreshState.DiskSuccessAt;
                state.WeeklyLastFailureReason = _weeklyRefreshState.LastFailureReason;
            });
            return true;
        }
    }
}
