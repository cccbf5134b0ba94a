/*
 * Turns the after-trading history cache from the trend data provider into volume bars for a
 * secondary chart. Each record's transaction volume is divided by the market's shares-per-unit and
 * used twice: as a point in a polyline series that drives the Y ranges and cursor stepping, and as
 * a vertical line. That line's pen depends on whether the latest price rose, fell or held against
 * the previous record. CalcPlotData rebuilds the series and axis ranges, while InitVisualParameter
 * rebuilds both lists and hands the bar list to the plotter that InitVisual adds to the chart.
 * Both paths clear the lists they fill first, so each call replaces earlier content rather than
 * appending to it.
 */
namespace Weldalio.DataVisualization
{
    using TradeHistoryReplyData = Weldalio.Core.TradeHistoryReplyData;
    using TradeHistroyDataItem = Weldalio.Core.TradeHistroyDataItem;
    using Weldalio.Context.Misc;
    using Weldalio.Core;
    using Weldalio.Core.Protocols;
    using Weldalio.DataModel.Business;
    using Weldalio.DataVisualization.Interface;
    using GalvoLin.Interface;
    using Weldalio.Sdk.Apm;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    public class AfterTrendVolumeHandler : TrendIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Bars, one per drawn record; InitVisualParameter hands this same list instance to
        /// volumePlotter.
        /// </summary>
        private readonly List<LineParameter> lineParameterList = new List<LineParameter>();
        private readonly IStraightLineVisual volumePlotter = new StraightLineVisual();
        /// <summary>
        /// Volume points in units (raw volume divided by ShareCountPerUnit), read by the Y range
        /// setters and by GetMoveNextPoint.
        /// </summary>
        private readonly PolyLineDataSet _volumeSeriesData = new PolyLineDataSet();
        /// <summary>
        /// Raw volumes keyed by timestamp, filled by CalcVolumeData; for repeated timestamps value2
        /// keeps the first volume and value1 the last, e.g. 300 then 500 gives value2 300 and
        /// value1 500.
        /// </summary>
        private SortedDictionary<DateTime, index_item_data> _sortedDic = new SortedDictionary<DateTime, index_item_data>();
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        public override YAxisHandler BaseYAxisHandler { get; } = new DeputyChartNormalYAxisHandler();
        public AfterTrendVolumeHandler(ITrendInnerDataProvider trendDataHandler)
          : base(trendDataHandler)
        {
            // The constructor installs this handler through SetYAxisHandler, apart from
            // BaseYAxisHandler, which CalcPlotData sets up.
            TrendVolumeYAxisHandler yAxisHandler = new TrendVolumeYAxisHandler();
            this.SetYAxisHandler(yAxisHandler);
        }

        public override void ClearData()
        {
            this.volumePlotter.ListLineParameter.Clear();
        }

        /// <summary>
        ///生成数据集
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            if (_trendDataHandler == null)
            {
                return;
            }

            var item = _trendDataHandler.GetAfterTradingCache();
            // With no cache or no records both axis ranges collapse to 0..0, and the earlier
            // series, bars and dictionary are left as they were.
            if (item == null || item.data == null || item.data.Count <= 0)
            {
                BaseYAxisHandler.SetYSingleRange(0, 0);
                BaseYAxisHandler.SetYaSingleRange(0, 0);
                return;
            }
            // CalcVolumeData only adds, so all three collections are emptied first to keep earlier
            // calls from piling up.
            _sortedDic.Clear();

            this.lineParameterList.Clear();
            this._volumeSeriesData.Points.Clear();
            CalcVolumeData(item, calSecurity);
            // Highest comes from the unit-scaled series, so the range is in units, not raw volume;
            // "F0" then labels it with whole numbers.
            BaseYAxisHandler.SetYSingleRange(0.0, _volumeSeriesData.Highest);
            BaseYAxisHandler.SetDigit("F0");
        }

        private void CalcVolumeData(TradeHistoryReplyData trend_replied, Security sec)
        {
            double maxVolume = double.MinValue;
            double minVolume = double.MaxValue;
            foreach (TradeHistroyDataItem data in trend_replied.data)
            {
                if (data.values.ContainsKey(QuoteFields.latest_transaction_volume))
                {
                    double v = data.values[QuoteFields.latest_transaction_volume].ValueAsDouble();
                    // double.MinValue marks a record with no volume; it adds nothing to the series
                    // or the dictionary.
                    if (v == double.MinValue)
                    {
                        continue;
                    }
                    if (maxVolume < v)
                        maxVolume = v;
                    if (minVolume > v)
                        minVolume = v;

                    // For example, a volume of 2500 with ShareCountPerUnit 100 becomes a point of
                    // 25.
                    _volumeSeriesData.Points.Add(new PolyLinePoint(v / sec.Market.Info.ShareCountPerUnit, data.date_time));

                    index_item_data aData;
                    _sortedDic.TryGetValue(data.date_time, out aData);
                    if (aData == null)
                    {
                        aData = new index_item_data();
                        aData.value2 = v;
                        _sortedDic.Add(data.date_time, aData);
                    }
                    aData.value1 = v;
                }
            }

            this.BaseYAxisHandler.SetYaSingleRange(0.0, this._volumeSeriesData.Highest);

            double lastPrice = 0;
            // Seeding lastPrice with the first record's own price makes the first bar compare
            // equal and get the white pen.
            if (trend_replied.data.Count > 0 && trend_replied.data[0].values.ContainsKey(QuoteFields.latest))
            {
                lastPrice = trend_replied.data[0].values[QuoteFields.latest].ValueAsDouble();
            }

            foreach (TradeHistroyDataItem dots in trend_replied.data)
            {
                // A missing latest reads as 0, so after a price of 10 it picks the fall pen; a
                // missing volume reads as 0 and yields a zero-height bar.
                double latest = dots.values.ContainsKey(QuoteFields.latest) ? dots.values[QuoteFields.latest].ValueAsDouble() : 0;

                double v_temp = dots.values.ContainsKey(QuoteFields.latest_transaction_volume) ? dots.values[QuoteFields.latest_transaction_volume].ValueAsDouble() : 0;
                double v = v_temp;
                Pen pen = ChartHelpers.DataWhitePen;
                if (!double.IsNaN(latest) && !double.IsNaN(lastPrice))
                {
                    // Prices within 0.000001 count as unchanged; from 10.00, a move to 10.05 picks
                    // RisePen and a move to 10.02 picks CandleFallPen.
                    if (Math.Abs(latest - lastPrice) < 0.000001)
                    {
                        pen = ChartHelpers.DataWhitePen;
                    }
                    else if (latest > lastPrice)
                    {
                        pen = ChartHelpers.RisePen;
                    }
                    else
                    {
                        pen = ChartHelpers.CandleFallPen;
                    }
                }
                // The reference price moves on before the no-value check, so a skipped bar still
                // sets the comparison price for the next record.
                lastPrice = latest;
                if (v == double.MinValue)
                {
                    continue;
                }
                // GetLinePoint returns the two ends of the bar, from 0 up to the unit-scaled
                // volume at that time.
                Point[] linePoint = this.GetLinePoint(dots.date_time, 0, v / sec.Market.Info.ShareCountPerUnit);
                this.lineParameterList.Add(new LineParameter(pen, linePoint[0], linePoint[1]));
            }
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(this.volumePlotter);
        }

        public override void InitVisualParameter()
        {
            try
            {
                // Rebuilds both lists on its own from the cache, without relying on an earlier
                // CalcPlotData call.
                this.lineParameterList.Clear();
                this._volumeSeriesData.Points.Clear();

                var trend_replied = _trendDataHandler.GetAfterTradingCache();

                if (trend_replied == null || trend_replied.data == null || trend_replied.data.Count <= 0)
                {
                    // On an empty cache it returns before the assignment below, so the plotter
                    // keeps whatever list it had.
                    Logger.Info("trend_replied is bad");
                    return;
                }

                double lastPrice = 0;
                if (trend_replied.data.Count > 0)
                {
                    lastPrice = trend_replied.data[0].values[QuoteFields.latest].ValueAsDouble();
                }
                foreach (TradeHistroyDataItem dots in trend_replied.data)
                {
                    // Both this and the seed read index latest directly, so a record without it
                    // throws KeyNotFoundException and control passes to the catch, leaving the
                    // plotter's list unassigned.
                    double latest = dots.values[QuoteFields.latest].ValueAsDouble();
                    // NaN stands for a missing volume or one holding the double.MinValue no-value
                    // mark. Its point and bar are built from NaN rather than skipped.
                    double v_temp = double.NaN;
                    FieldValue tmpTransVolume;
                    if (dots.values.TryGetValue(QuoteFields.latest_transaction_volume, out tmpTransVolume) && tmpTransVolume.ValueAsDouble() != double.MinValue)
                    {
                        v_temp = tmpTransVolume.ValueAsDouble();
                    }

                    double v = v_temp;
                    if (!double.IsNaN(v_temp) && double.IsNaN(v))
                    {
                        v = v_temp;
                    }

                    // Unlike CalcVolumeData, this uses the provider's own security rather than a
                    // passed one, and a NaN volume stays NaN after division.
                    _volumeSeriesData.Points.Add(new PolyLinePoint(v /_trendDataHandler.security.Market.Info.ShareCountPerUnit, dots.date_time));

                    Pen pen = ChartHelpers.DataWhitePen;
                    if (!double.IsNaN(latest) && !double.IsNaN(lastPrice))
                    {
                        if (Math.Abs(latest - lastPrice) < 0.000001)
                        {
                            pen = ChartHelpers.DataWhitePen;
                        }
                        else if (latest > lastPrice)
                        {
                            pen = ChartHelpers.RisePen;
                        }
                        else
                        {
                            pen = ChartHelpers.CandleFallPen;
                        }
                    }

                    lastPrice = latest;
                    Point[] linePoint = this.GetLinePoint(dots.date_time, 0, v /_trendDataHandler.security.Market.Info.ShareCountPerUnit);
                    this.lineParameterList.Add(new LineParameter(pen, linePoint[0], linePoint[1]));
                }
                // The bar list reaches the plotter only after every record is processed.
                this.volumePlotter.ListLineParameter = this.lineParameterList;
            }
            catch (Exception ex)
            {
                // The exception is logged and reported to the APM center, then swallowed, so
                // callers see no failure.
                Logger.Error("TrendVolumeHandler ->InitVisualParameter ->" + ex.Message);

                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "AfterTrendVolumeHandler", Business = "InitVisualParameter", Message = "初始化可视化参数异常"}, ex);
            }
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            // The same list is returned for any dateTime, since the argument is not read.
            return this.titleArgsList;
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // Cursor stepping walks the unit-scaled volume points, so it follows whichever method
            // last filled _volumeSeriesData.
            return this.GetMoveNextPointSeriesData(this._volumeSeriesData, offest, date);
        }
    }
}
