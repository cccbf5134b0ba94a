/*
 * Builds a per-minute chart of big trades for an intraday trend view. History is requested first,
 * then a push subscription follows, and both feed one sorted cache. Only trades at or above the
 * shared threshold are kept, their times are shifted by a time-zone hour offset, and their volumes
 * are summed per minute. CalcPlotData lines that cache up with the trend minutes from the trend
 * data provider, sets the Y range and turns each matched minute into a vertical line colored by
 * price move. The same minutes back cursor stepping and the title text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Table;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    public class TrendBigVolumeHandler : TrendIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Vertical line list. After InitVisualParameter it is the same instance as the plotter's
        /// ListLineParameter, so clearing either empties both.
        /// </summary>
        private List<LineParameter> lineParameters = new List<LineParameter>();
        private IStraightLineVisual volumePlotter = new StraightLineVisual();
        /// <summary>
        /// Holds one point per trend minute that has a latest price, valued at that minute's big
        /// volume or 0, so cursor moves and titles cover minutes without big trades too.
        /// </summary>
        private PolyLineDataSet keyDownSeriesData = new PolyLineDataSet();
        private bool _showExchangeTime;
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        /// <summary>
        /// Shown alone when the hovered point has no previous point; titleArgs2 carries the same
        /// text and is followed by a total line.
        /// </summary>
        private readonly MainTitleArgs titleArgs1 = new MainTitleArgs("大单成交量", BrushKeys.Gray8,
            thickness: ChartHelpers.DefaultThickness);

        private readonly MainTitleArgs titleArgs2 = new MainTitleArgs("大单成交量", BrushKeys.Gray8,
            thickness: ChartHelpers.DefaultThickness);

        /// <summary>
        /// Used for both the history request and the push subscription, so the fields read from
        /// items below are the ones asked for.
        /// </summary>
        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>
        {
            QuoteFields.date_time, //  成交时间
            QuoteFields.latest_transaction_volume,
            QuoteFields.latest
        };

        /// <summary>
        /// Keyed by shifted plot time with seconds removed; each entry sums all qualifying trades
        /// of that minute.
        /// </summary>
        private SortedDictionary<DateTime, BigVolumeItemData> volumeCacheDic =
            new SortedDictionary<DateTime, BigVolumeItemData>();

        private double highestVolume = double.MinValue;

        private List<DataPushJob> pushJob = new List<DataPushJob>();
        private Security security = Security.BadSecurity;

        public TrendBigVolumeHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            IsNeedRequestOtherData = true;
            Weldalio.Sdk.BigTransactionThresholdSetting.SingletonThresholdSetting.GetThresholdSetWindow();
        }

        /// <summary>
        /// Works on the security stored by the last CalcPlotData. History is loaded before
        /// subscribing so pushes add onto a filled cache rather than one DoRequest would clear.
        /// </summary>
        public override async Task RequestOtherData()
        {
            if (Security.IsNullOrBad(security))
            {
                security = Security.BadSecurity;
                StopDataFeed();
                return;
            }
            StopDataFeed(); // 停止上一个
            await DoRequest(); // 请求历史数据
            DoSubscribe(); // 订阅成交历史数据
        }

        /// <summary>
        /// The line list is cleared first so a bad security or empty trend leaves no stale bars. A
        /// new security reloads its threshold config, which DoRequest and pushes then filter with.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            lineParameters.Clear();
            if (Security.IsNullOrBad(calSecurity))
            {
                security = Security.BadSecurity;
                StopDataFeed();
                return;
            }

            if (!calSecurity.Equals(security))
            {
                security = calSecurity;
                Weldalio.Sdk.BigTransactionThresholdSetting.SingletonThresholdSetting.SetSecurity(security);
                Weldalio.Sdk.BigTransactionThresholdSetting.SingletonThresholdSetting.LoadUserSelectedConfig();
            }
            // Only data_ex is checked for content; the loops that follow walk data.
            var trend_replied = _trendDataHandler.GetFilterTrendCacheDic(true);
            if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0)
            {
                return;
            }

            // CalcVolumeData sets the Y range and composes lines; InitVisualParameter then
            // composes again and hands the list to the plotter.
            CalcVolumeData(trend_replied);
            InitVisualParameter();
        }

        public void CalcVolumeData(TrendReplyData trend_replied)
        {
            // The maximum is taken only over minutes present in both the trend data and the cache.
            // With no matches it stays 0 and the range is 0..0; with cache {09:31: 1200, 09:32:
            // 800} both shown, the range is 0..1200.
            highestVolume = 0;
            foreach (var item in trend_replied.data)
            {
                if (volumeCacheDic.ContainsKey(item.date_time))
                {
                    var groupData = volumeCacheDic[item.date_time];
                    if (highestVolume < groupData.Volume)
                    {
                        highestVolume = groupData.Volume;
                    }
                }
            }
            double yAxisValue = double.IsNaN(highestVolume) ? 0 : highestVolume;
            BaseYAxisHandler.SetYSingleRange(0, yAxisValue);
            BaseYAxisHandler.SetYaSingleRange(0, yAxisValue);
            ComposeLineParameter();
        }

        private void ComposeLineParameter()
        {
            keyDownSeriesData.Clear();
            lineParameters.Clear();

            var trend_replied = _trendDataHandler.GetFilterTrendCacheDic(true);
            if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0)
            {
                return;
            }

            double preLatest = 0;
            // Seeding with the first bar's price means a bar on the first minute compares with
            // itself and is drawn with the neutral white pen.
            if (trend_replied.data.Count > 0 && trend_replied.data[0].field_values.ContainsKey(QuoteFields.latest))
            {
                preLatest = trend_replied.data[0].field_values[QuoteFields.latest].ValueAsDouble();
            }

            foreach (var item in trend_replied.data)
            {
                double tempVolume = 0;
                if (item.field_values.ContainsKey(QuoteFields.latest))
                {
                    double latest = item.field_values[QuoteFields.latest].ValueAsDouble();
                    if (volumeCacheDic.ContainsKey(item.date_time))
                    {
                        tempVolume = volumeCacheDic[item.date_time].Volume;
                        // 此处的规则就是上一个张跌判断方式
                        var stroke = ChartHelpers.DataWhitePen;
                        if (!double.IsNaN(latest) && !double.IsNaN(preLatest))
                        {
                            // Moves below 1e-6 count as unchanged.
                            if (Math.Abs(latest - preLatest) < 0.000001)
                            {
                                stroke = ChartHelpers.DataWhitePen;
                            }
                            else if (latest > preLatest)
                            {
                                stroke = ChartHelpers.RisePen;
                            }
                            else
                            {
                                stroke = ChartHelpers.CandleFallPen;
                            }
                        }

                        // Updated only on minutes that get a bar, so color compares with the
                        // previous bar, not the previous minute: bars at 09:31 (10.00) and 09:35
                        // (10.02) make the 09:35 bar a rise.
                        preLatest = latest;
                        // The two points GetLinePoint returns for values 0 and tempVolume become
                        // the line's ends.
                        var point = GetLinePoint(item.date_time, 0, tempVolume);
                        lineParameters.Add(new LineParameter(stroke, point[0], point[1]));
                    }
                    // A NaN volume is stored as 0 so the series holds only numbers.
                    if (double.IsNaN(tempVolume))
                    {
                        tempVolume = 0;
                    }
                    keyDownSeriesData.Points.Add(new PolyLinePoint(tempVolume, item.date_time));
                }
            }
        }

        public override void ClearData()
        {
            volumePlotter.ListLineParameter.Clear();
        }

        public override Tuple<Point,DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            return GetMoveNextPointSeriesData(keyDownSeriesData, offest, date);
        }

        //计算当前标题显示信息
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            // When called with the default date, the last point is used, giving the latest bar's
            // title.
            if (date == DateTime.MinValue && keyDownSeriesData.Points.Count > 0)
            {
                //  只有鼠标指针处在Plotter上才能进入这个方法
                //如果时间为默认值，那么取到每条大单成交量的最后一条数据，这时候就没有涨跌幅那一项了
                date = keyDownSeriesData.Points.LastOrDefault().DateTime;
            }
            var point = keyDownSeriesData.Points.Find(p => p.DateTime == date);
            if (point == null) return new List<MainTitleArgs>();
            // The previous date comes from the x axis, so it is the prior axis slot even if that
            // minute has no big trade.
            var preDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, -1);//前一条数据
            var prePoint = keyDownSeriesData.Points.Find(p => p.DateTime == preDate);
            titleArgsList.Clear();
            if (point == null || prePoint == null)
            {
                // Without a previous point only the name is shown, with no total or direction.
                titleArgsList.Add(titleArgs1);
                return titleArgsList;
            }
            titleArgsList.Add(titleArgs2);
            // Color comes from the cached last prices of the two minutes; it stays unchanged if
            // either minute has no cache entry or the gap is within 1e-5.
            string sColorr = BrushKeys.DataUnchanged;
            if (volumeCacheDic.TryGetValue(date,out var currItem) && volumeCacheDic.TryGetValue(preDate,out var preItem))
            {
                if (!double.IsNaN(currItem.Latest) && !double.IsNaN(preItem.Latest))
                {
                    if ((preItem.Latest - currItem.Latest) > 0.00001 || (preItem.Latest - currItem.Latest) < -0.00001)
                    {
                        sColorr = (currItem.Latest > preItem.Latest) ? BrushKeys.DataRise : BrushKeys.DataFall;
                    }
                }   
            }
            // Stays null when the two volumes are equal, so no direction is shown.
            var codition = (bool?)null;
            if (prePoint != null && point != null && prePoint.Value != point.Value)
            {
                //  涨跌方向应该只看大单成交量
                codition = point.Value > prePoint.Value;
            }
            // The total is the point's value, which is 0 for minutes without big trades.
            MainTitleArgs args = new MainTitleArgs(string.Format("总量：{0}", point.Value), sColorr, isRise: codition,
                thickness: ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(args);
            return titleArgsList;
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(volumePlotter);
        }

        /// <summary>
        /// 计算坐标轴范围，以及关键帧
        /// </summary>
        public override void InitVisualParameter()
        {
            // Assigning the list instance rather than a copy links later clears in
            // ComposeLineParameter and ClearData.
            ComposeLineParameter();
            volumePlotter.ListLineParameter = lineParameters;
        }

        private async Task DoRequest()
        {
            // The last argument joins a fixed prefix with the current threshold value.
            var rsp_v2_historyTrend = await NewProtocol.DataCenter.RequestTradeHistoryV2(security, 0, 0, pre_request_fields, null, true,
                       "49ge" + Weldalio.Sdk.BigTransactionThresholdSetting.SingletonThresholdSetting.GetThresholdValue());

            // Parsing runs on the thread pool so a large reply does not hold the caller's thread.
            TradeHistoryReplyData replyData = await Task.Run(() => new TradeHistoryReplyData(rsp_v2_historyTrend));
            // The awaited reply may belong to a security chosen meanwhile; such replies are
            // dropped.
            if (!replyData.Code.Equals(security))
            {
                return;
            }
            // The cache is cleared only after the reply's code is checked, so a foreign reply
            // keeps the current bars.
            volumeCacheDic.Clear();
            if (replyData.data == null || replyData.data.Count <= 0)
            {
                return;
            }

            int indexListLen = replyData.data.Count;
            for (int i = 0; i < indexListLen; i++)
            {
                TradeHistroyDataItem item = replyData.data[i];
                double dVolume = item.values[QuoteFields.latest_transaction_volume].ValueAsDouble();
                // Trades below the threshold are skipped; a trade equal to it is kept.
                if (dVolume < Weldalio.Sdk.BigTransactionThresholdSetting.SingletonThresholdSetting.GetThresholdValue())
                {
                    continue;
                }
                var timeArg = Helpers.GetTimeConvertArg(security, _showExchangeTime, security);
                // Difference of two hour offsets, each -seconds/3600 plus 1 under daylight saving.
                // TimeZoneConvert -28800 without DST gives 8, TimeZone 18000 with DST gives -4, so
                // the shift is 12 hours. Integer division drops partial hours, e.g. 19800 s gives
                // 5.
                int hourchangeNum = -timeArg.TimeZoneConvert / 3600 + (timeArg.IsDayLightConvert ? 1 : 0) -
                                    (-timeArg.TimeZone / 3600 + (timeArg.IsDayLight ? 1 : 0));
                DateTime plotTime = item.date_time.AddHours(hourchangeNum);

                // China futures and options are moved one minute later.
                if (security.Market.IsChinaFutures() || security.Market.IsOption())
                {
                    plotTime = plotTime.AddMinutes(1);
                }
                double latest = item.values[QuoteFields.latest].ValueAsDouble();
                // Seconds are removed so trades in one minute share a key, e.g. 10:15:42 becomes
                // 10:15:00.
                DateTime useTime = plotTime.AddSeconds(-plotTime.Second);
                // A NaN volume passes the threshold test above because the comparison is false, so
                // it is excluded here.
                if (!double.IsNaN(dVolume))
                {
                    if (!volumeCacheDic.ContainsKey(useTime))
                    {
                        BigVolumeItemData tempItem = new BigVolumeItemData()
                        {
                            Volume = dVolume,
                            Latest = latest
                        };
                        volumeCacheDic.Add(useTime, tempItem);
                    }
                    else
                    {
                        // Volumes add up and the minute keeps the last trade's price.
                        volumeCacheDic[useTime].Volume += dVolume;
                        volumeCacheDic[useTime].Latest = latest;
                    }
                }
            }
        }
        /// <summary>
        /// 暂停推送
        /// </summary>
        public void StopDataFeed()
        {
            // Stops push jobs, forgets them and clears the plotted lines; the cache is left as is.
            pushJob?.Stop();
            pushJob.Clear();
            ClearData();
        }

        private void DoSubscribe()
        {
            pushJob?.Stop(); //清除上一个订阅任务
            pushJob.Clear();
            // If no job is returned, no pushes arrive and only the history stays.
            var job = NewProtocol.DataCenter.SubscribeTradeHistoryV2(security, pre_request_fields);
            if (job != null)
            {
                pushJob.Add(job);
                job.Pushed += Job_Pushed;
            }
        }

        private void Job_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            // Parsed on the pushing thread; the cache and chart are then updated on the UI
            // dispatcher, so they are only touched from the UI thread.
            TradeHistoryReplyData replyData = new TradeHistoryReplyData(data_response as DataResponseV2);
            Application.Current.Dispatcher.BeginInvoke(new Action<TradeHistoryReplyData>(on_pushed_done_ui),
                replyData);
        }

        public void on_pushed_done_ui(TradeHistoryReplyData reply)
        {
            // Pushes for a security that is no longer shown are ignored.
            if (!reply.Code.Equals(security)) return;

            int count = reply.data.Count;
            for (int i = 0; i < count; i++)
            {
                var item = reply.data[i];
                var timeArg = Helpers.GetTimeConvertArg(security, _showExchangeTime, security);
                int hourchangeNum = -timeArg.TimeZoneConvert / 3600 + (timeArg.IsDayLightConvert ? 1 : 0) -
                                    (-timeArg.TimeZone / 3600 + (timeArg.IsDayLight ? 1 : 0));
                DateTime plotTime = item.date_time.AddHours(hourchangeNum);

                if (security.Market.IsChinaFutures() || security.Market.IsOption())
                {
                    plotTime = plotTime.AddMinutes(1);
                }

                DateTime useTime = plotTime.AddSeconds(-plotTime.Second);
                double dVolume = item.values[QuoteFields.latest_transaction_volume].ValueAsDouble();
                double latest = item.values[QuoteFields.latest].ValueAsDouble();
                // Same filter as DoRequest: NaN volumes and volumes under the threshold are
                // skipped.
                if (!double.IsNaN(dVolume) && dVolume >= Weldalio.Sdk.BigTransactionThresholdSetting.SingletonThresholdSetting.GetThresholdValue())
                {
                    if (!volumeCacheDic.ContainsKey(useTime))
                    {
                        BigVolumeItemData tempItem = new BigVolumeItemData()
                        {
                            Volume = dVolume,
                            Latest = latest
                        };
                        volumeCacheDic.Add(useTime, tempItem);
                    }
                    else
                    {
                        volumeCacheDic[useTime].Volume += dVolume;
                        volumeCacheDic[useTime].Latest = latest;
                    }
                }
            }
            // The whole plot is rebuilt after each push batch so the new bars and Y range show.
            CalcPlotData(security, false);
        }
    }

    /// <summary>
    /// One cache entry: the summed big-trade volume of a minute and the last price seen in it.
    /// </summary>
    class BigVolumeItemData
    {
        public double Volume { get; set; }
        public double Latest { get; set; }
    }
}
