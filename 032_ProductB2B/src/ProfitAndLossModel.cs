/*
 * Keeps running totals of overall and today's profit and loss for the current account's holdings.
 * A position query loads the position data, caches each security's trade-side profit fields,
 * fetches latest and previous-close quotes once, and subscribes to realtime quote pushes for the
 * held securities. Trade pushes and clear-and-reload calls start that query. Each quote fetch or
 * push updates the two price maps and then starts both total computations. Those computations
 * write the cached prices into the position's field dictionaries, run a calculator per security
 * and publish the sums through change-notifying properties. Position queries are serialized by a
 * semaphore shared by all instances, and each total has its own semaphore.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Product.B2B
{
    public class ProfitAndLossModel : SubscribableTradeModel
    {
        #region 缓存数据
        /// <summary>
        /// Position fields requested from the trade side and later loaded and calculated on the
        /// returned PositionInfoItem; the same array drives the request, LoadPositionInfoData and
        /// Calc.
        /// </summary>
        IntradeField[] positionFields = new IntradeField[] { IntradeFields.CostPrice, IntradeFields.AvaliableBalanceCount, IntradeFields.ProfitLoss, IntradeFields.TodayProfitLoss, IntradeFields.BalanceCount, IntradeFields.MarketPrice };
        /// <summary>
        /// Quote fields used both for the one-off realtime request and for the push subscription:
        /// latest feeds total profit, prev_close feeds today's profit.
        /// </summary>
        private List<QuoteField> fieldsRealtimeNeeded = new List<QuoteField> { QuoteFields.latest, QuoteFields.prev_close };
        /// <summary>
        /// 当日买入份额，总盈亏计算的数据
        /// </summary>
        Dictionary<Security, double> TradeProfitLossDictionary = new Dictionary<Security, double>();

        /// <summary>
        /// 当日买入份额，当日盈亏计算的数据
        /// </summary>
        Dictionary<Security, double> TradeTodayProfitLossDictionary = new Dictionary<Security, double>();

        /// <summary>
        /// 持仓证券当前价格
        /// </summary>
        Dictionary<Security, double> CurrentPriceMap = new Dictionary<Security, double>();

        /// <summary>
        /// 持仓证券昨日收盘价格
        /// </summary>
        Dictionary<Security, double> YesterdayClosePriceMap = new Dictionary<Security, double>();


        #endregion


        /// <summary>
        /// Securities the current realtime subscription was made for; replaced only when a query
        /// returns a security not already in it.
        /// </summary>
        private List<Security> HodePositionSecurities { get; set; } = new List<Security>();

        public ProfitAndLossModel()
        {

        }

        /// <summary>
        /// Push jobs from the current realtime subscription, each wired to RealtimePushed; empty
        /// means nothing is subscribed, which HodePositionRequestAndSubscribe checks.
        /// </summary>
        List<DataPushJob> subscribeJobs = new List<DataPushJob>();


        public void SubscribeRealtimeFields()
        {
            // With no held securities there is nothing to subscribe, so subscribeJobs stays empty.
            if (this.HodePositionSecurities == null || !this.HodePositionSecurities.Any())
            {
                return;
            }
            // Callers run this only after UnSubscribeRealtime or when subscribeJobs is empty, so
            // jobs are not stacked on top of an existing subscription.
            foreach (var job in NewProtocol.DataCenter.SubscribeRealtimeV2(this.HodePositionSecurities, fieldsRealtimeNeeded))
            {
                job.Pushed += this.RealtimePushed;
                this.subscribeJobs.Add(job);
            }
        }

        public void UnSubscribeRealtime()
        {
            // Jobs are stopped and then the list is emptied, so a later SubscribeRealtimeFields
            // starts from an empty list.
            this.subscribeJobs.Stop();
            this.subscribeJobs.Clear();
        }

        private void RealtimePushed(DataPushJob pushJob, DataResponse dataRsp)
        {
            // The response is cast to DataResponseV2 and unpacked into one field dictionary per
            // pushed security.
            var pushData = new Weldalio.Api.Quotes.GenericSubscribePushData(dataRsp as DataResponseV2, fieldsRealtimeNeeded);
            var fieldMapList = pushData.data;
            this.UpdateHQComputerFields(fieldMapList);
        }



        private void UpdateHQComputerFields(List<Dictionary<Field, object>> fieldMapList)
        {
            // Before the first successful position query PositionInfo is null, so quotes are
            // ignored until positions exist.
            var hodePosition = this.PositionInfo;
            if (hodePosition == null)
            {
                return;
            }
            var hodeSecurityStringList = hodePosition.DistinctSecurities.Select(s => s.ToString());
            // Only quote maps that carry a full_code matching the string form of a held security
            // are kept; quotes for other securities are dropped.
            var filterFieldMap = fieldMapList.Where(field => field.ContainsKey(QuoteFields.full_code)).Where(field => hodeSecurityStringList.Contains(field[QuoteFields.full_code].ToString())).ToList();
            foreach (var fieldMap in filterFieldMap)
            {
                var security = hodePosition.DistinctSecurities.FirstOrDefault(s => s.ToString() == fieldMap[QuoteFields.full_code].ToString());
                if (security != null)
                {
                    // A value is stored only if its text parses as a double and is not NaN, so a
                    // missing or bad quote keeps the last good price. For example, a latest of
                    // "12.34" stores 12.34, while an empty value leaves the old price in place.
                    if (fieldMap.TryGetValue(QuoteFields.latest, out var latestObj) && double.TryParse(latestObj.ToString(), out var latestValue) && !double.IsNaN(latestValue))
                    {
                        this.CurrentPriceMap[security] = latestValue;
                    }
                    if (fieldMap.TryGetValue(QuoteFields.prev_close, out var prevCloseObj) && double.TryParse(prevCloseObj.ToString(), out var prevCloseValue) && !double.IsNaN(prevCloseValue))
                    {
                        this.YesterdayClosePriceMap[security] = prevCloseValue;
                    }
                }
            }

            // Both computations are started without being awaited, so this method returns before
            // the totals are updated.
            this.ComputerProfitLossAmountAsync();
            this.ComputerTodayProfitLossAsync();
        }

        private async Task ComputerProfitLossAmountAsync()
        {

            // Waits at most 100 ms for the single slot; if another computation still holds it,
            // this pass is skipped rather than queued. A later push recomputes the total anyway.
            if (await allProfitSemaphore.WaitAsync(TimeSpan.FromMilliseconds(100)))
            {
                var hodePosition = this.PositionInfo;
                if (hodePosition == null)
                {
                    // The slot is released before the early return so later computations can still
                    // enter.
                    allProfitSemaphore.Release();
                    return;
                }
                var amountProfitAndLoss = 0.0;
                foreach (var securityFields in hodePosition.SecurityFieldsList)
                {
                    var security = securityFields.Key;
                    if (Security.IsNullOrBad(security))
                    {
                        continue;
                    }
                    if (this.CurrentPriceMap.TryGetValue(security, out var latestPrice))
                    {
                        // The cached latest price is written into the position's own field
                        // dictionary, overwriting the value from the query before the calculator
                        // reads it.
                        securityFields.Value[QuoteFields.latest] = latestPrice;
                    }
                    // Values that can't be read as a double are left out of the sum and logged.
                    // For example, positions yielding 120.5, a failure and -20 give a total of
                    // 100.5.
                    if (profitLossCalculator.Calculator(security, securityFields.Value).TryValueAsDouble(out var value))
                    {
                        amountProfitAndLoss += value;
                    }
                    else
                    {
                        LogInfo("计算持仓Failed：" + security.Code);
                    }
                }
                // The setter raises a property change, so bound views see the new total.
                this.AmountProfitAndLoss = amountProfitAndLoss;
                allProfitSemaphore.Release();
            }
        }

        private static void LogInfo(String message)
        {
            // Every message from this class is prefixed with a fixed tag before it goes to
            // Logger.Prompt.
            Logger.Prompt("[内嵌交易] " + message, true);
        }

        private IntradeCalculatorProfitLoss profitLossCalculator = new IntradeCalculatorProfitLoss();
        private IntradeCalculatorTodayProfitLoss todayProfitLossCaculator = new IntradeCalculatorTodayProfitLoss();


        private async Task ComputerTodayProfitLossAsync()
        {
            // Same 100 ms skip rule as the total computation, using a separate semaphore, so the
            // two totals don't block each other.
            if (await todayProfitSemaphore.WaitAsync(TimeSpan.FromMilliseconds(100)))
            {
                var hodePosition = this.PositionInfo;
                if (hodePosition == null)
                {
                    todayProfitSemaphore.Release();
                    return;
                }
                var todayProfitAndLoss = 0.0;
                foreach (var securityFields in hodePosition.SecurityFieldsList)
                {
                    var security = securityFields.Key;
                    if (Security.IsNullOrBad(security))
                    {
                        continue;
                    }
                    // Today's figure needs both previous close and latest, so both cached prices
                    // are written into the field dictionary before the calculator runs.
                    if (this.YesterdayClosePriceMap.TryGetValue(security, out var prevClosePrice))
                    {
                        securityFields.Value[QuoteFields.prev_close] = prevClosePrice;
                    }
                    if (this.CurrentPriceMap.TryGetValue(security, out var latestPrice))
                    {
                        securityFields.Value[QuoteFields.latest] = latestPrice;
                    }
                    if (todayProfitLossCaculator.Calculator(security, securityFields.Value).TryValueAsDouble(out var value))
                    {
                        todayProfitAndLoss += value;
                    }
                    else
                    {
                        LogInfo("计算盈亏Failed：" + security.Code);
                    }
                }
                this.TodayProfitAndLoss = todayProfitAndLoss;
                todayProfitSemaphore.Release();
            }
        }


        #region 属性

        /// <summary>
        /// Most recent good position query result; null until the first query succeeds and after
        /// ClearAndRequestNewData, and every computation returns early while it is null.
        /// </summary>
        private PositionInfoItem PositionInfo;

        /// <summary>
        /// 计算总盈亏金额
        /// </summary>
        public double? AmountProfitAndLoss
        {
            get { return amountProfitAndLoss; }
            set
            {
                amountProfitAndLoss = value;
                NotifyPropertyChanged(nameof(AmountProfitAndLoss));
            }
        }
        /// <summary>
        /// Null means no total has been computed since creation or the last clear.
        /// </summary>
        private double? amountProfitAndLoss;

        /// <summary>
        /// 计算当日盈亏金额
        /// </summary>
        public double? TodayProfitAndLoss
        {
            get { return todayProfitAndLoss; }
            set
            {
                todayProfitAndLoss = value;
                NotifyPropertyChanged(nameof(TodayProfitAndLoss));
            }
        }
        private double? todayProfitAndLoss;

        #endregion

        /// <summary>
        /// Static, so position queries from every instance of this class run one at a time.
        /// </summary>
        private static readonly SemaphoreSlim requestSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// 查询持仓
        /// </summary>
        /// <param name="isUseCloudNotUseCache">true代表从远端，false代表优先本地</param>
        /// <returns></returns>
        public async Task HodePositionRequestAndSubscribe(bool isUseCloudNotUseCache)
        {
            if (this.Account == null)
            {
                return;
            }
            var account = this.Account;
            await requestSemaphore.WaitAsync();
            try
            {
                // The account may have been switched while this call waited for the semaphore; a
                // stale call then returns without querying.
                if (account != this.Account)
                {
                    return;
                }
                var data = await this.Trade.RequestPositionInfoAsync(this.Account, -1, -1, this.positionFields.ToList(), "getiteminfo", isUseCloudNotUseCache);
                var rspPosition = new PositionInfoItem(data);
                // A bad response leaves the previous PositionInfo, totals and subscription
                // untouched.
                if (rspPosition.IsBad)
                {
                    return;
                }
                await rspPosition.LoadPositionInfoData(this.positionFields);
                rspPosition.Calc(this.positionFields, null);
                // PositionInfo is replaced before the quote fetch, so UpdateHQComputerFields
                // filters against the new holdings.
                this.PositionInfo = rspPosition;
                this.CacheProfitLossTradeData(rspPosition.SecurityFieldsList);
                // Awaited, so the price maps hold fresh quotes before the two computations below
                // are started.
                await CacheHQProfitLossComputerFields(rspPosition.Securities);
                this.ComputerProfitLossAmountAsync();
                this.ComputerTodayProfitLossAsync();
                // Resubscribes only when a security appears that isn't in the subscribed list; a
                // position that disappears does not by itself trigger a resubscribe.
                if (rspPosition.DistinctSecurities.Except(this.HodePositionSecurities).Any())
                {
                    HodePositionSecurities = rspPosition.DistinctSecurities;
                    UnSubscribeRealtime();
                    SubscribeRealtimeFields();
                }
                // Covers the case where the holdings are unchanged but the subscription was
                // stopped, for example after ClearAndRequestNewData.
                if (!subscribeJobs.Any())
                {
                    SubscribeRealtimeFields();
                }
            }
            finally
            {
                requestSemaphore.Release();
            }
        }

        private async Task CacheHQProfitLossComputerFields(List<Security> securities)
        {
            var hqRsp = await NewProtocol.DataCenter.RequestRealtimeV2(securities, fieldsRealtimeNeeded);
            var replyData = new RealtimeReplyData(hqRsp);
            // The reply wrapper is built from hqRsp before Reset is called on it, and its value
            // dictionaries go through the same update path as realtime pushes.
            hqRsp.Reset();
            this.UpdateHQComputerFields(replyData.data.Select(i => i.Value).ToList());
        }

        private void CacheProfitLossTradeData(List<KeyValuePair<Security, Dictionary<Field, object>>> securityFieldsList)
        {
            securityFieldsList.ForEach(s =>
            {
                var sec = s.Key;
                if (s.Value.ContainsKey(IntradeFields.ProfitLoss))
                {
                    // Entries are overwritten per security and not removed here; NaN values are
                    // skipped, so an earlier good value stays.
                    var value = s.Value[IntradeFields.ProfitLoss].ValueAsDouble();
                    if (!double.IsNaN(value))
                    {
                        this.TradeProfitLossDictionary[sec] = value;
                    }
                }
                if (s.Value.ContainsKey(IntradeFields.TodayProfitLoss))
                {
                    var value = s.Value[IntradeFields.TodayProfitLoss].ValueAsDouble();
                    if (!double.IsNaN(value))
                    {
                        this.TradeTodayProfitLossDictionary[sec] = value;
                    }
                }
            });
        }

        #region 订阅

        /// <summary>
        /// One slot each, per instance, used with the 100 ms timed waits in the two computations.
        /// </summary>
        private readonly SemaphoreSlim allProfitSemaphore = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim todayProfitSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Trade push keys this model overrides for its base subscription; a reply on any of them
        /// triggers a position re-query.
        /// </summary>
        protected override string[] SubscribeShareKeys => new string[] { "dxcl", "cjts", "wtsuccess", "ccupdate" };

        protected override void SubscribeReplyHandler(IntradeDataPushJob pushJob, IntradeResponse data_response)
        {
            // Re-queries with false, which prefers local data as the method's own parameter
            // comment states; the task is not awaited.
            this.HodePositionRequestAndSubscribe(false);
        }

        public override void StopSubscribe()
        {
            base.StopSubscribe();
            this.UnSubscribeRealtime();
        }

        public void ClearAndRequestNewData(bool isUseCloudNotUseCache)
        {
            // Setting the totals to null raises property changes, so bound views clear before the
            // new query completes.
            this.PositionInfo = null;
            this.AmountProfitAndLoss = null;
            this.TodayProfitAndLoss = null;
            CurrentPriceMap.Clear();
            YesterdayClosePriceMap.Clear();
            HodePositionSecurities.Clear();
            this.StopSubscribe();
            // Not awaited; the semaphore and account check inside serialize this with other
            // queries.
            this.HodePositionRequestAndSubscribe(isUseCloudNotUseCache);
        }

        #endregion
    }
}
