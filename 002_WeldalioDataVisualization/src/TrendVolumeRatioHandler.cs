/*
 * Computes a volume-ratio series for a trend chart and supplies its line, its title text and its
 * cursor positions. CalcPlotData pulls the filtered trend cache and passes it to CalcIndexData,
 * which fills the point series and a time-keyed lookup and sets the Y-axis range.
 * InitVisualParameter binds that series object and the current axes into one line parameter.
 * GetTitleInfoDataSet and GetMoveNextPoint read back the lookup and the series.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core.Protocols;
using System.Linq;
using Weldalio.Util;

namespace Weldalio.DataVisualization
{
    public class TrendVolumeRatioHandler : TrendIndicatorsBaseDataHandler
    {
        PolyLineDataSet volumn_series { get; } = new PolyLineDataSet();
        IPolyLineVisual volumnLinePlotter { get; } = new PolyLineVisual();
        /// <summary>
        /// The same list instance is cleared and refilled on every GetTitleInfoDataSet call, so a
        /// caller's earlier result changes with the next call.
        /// </summary>
        List<MainTitleArgs> titleArgsList { get; } = new List<MainTitleArgs>();
        public override YAxisHandler BaseYAxisHandler { get; } = new DeputyChartNormalYAxisHandler();
        /// <summary>
        /// Sorted by time, so LastOrDefault yields the latest computed point, which the title uses
        /// when no date is given.
        /// </summary>
        SortedDictionary<DateTime, index_item_data> data_dic { get; } = new SortedDictionary<DateTime, index_item_data>();
        /// <summary>
        /// 1.8e6 ms is 30 minutes; timeline spans shorter than this are left out of the
        /// trading-minute count.
        /// </summary>
        public double MinUnitMillisecond { get; set; } = 1.8e+6;

        public TrendVolumeRatioHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            // Requests the per-row volume and the five-day volume along with the trend data, since
            // the ratio needs both.
            visualList.Add(volumnLinePlotter);
            AdditionFieldList.Add(QuoteFields.transaction_volume);
            AdditionFieldList.Add(QuoteFields.transaction_volume_in_5_days);
            _trendDataHandler = trendDataHandler;
        }

        /// <summary>
        /// Clears the lookup and the drawn parameters but leaves the series points, which
        /// CalcPlotData clears itself.
        /// </summary>
        public override void ClearData()
        {
            data_dic.Clear();
            volumnLinePlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            data_dic.Clear();
            volumn_series.Points.Clear();
            if (null == _trendDataHandler) return;
            TrendReplyData trend_replied = _trendDataHandler.GetFilterTrendCacheDic(false);
            if (null == trend_replied || null == trend_replied.data_ex || trend_replied.data_ex.Count <= 0) return;
            CalcIndexData(trend_replied);
        }

        public void CalcIndexData(TrendReplyData trend_replied)
        {
            BaseXAxisHandler.GetScales();
            // Starts at 2, so with the cap below the divisor for the five-day average is trading
            // minutes plus one.
            int tradeMinutes = 2;
            foreach (var timeSpan in (BaseXAxisHandler as TrendXAxisHandler).GetXAxis().TradeTimeline)
            {
                // Example: a 15-minute span is 900,000 ms, below 1.8e6, so it adds nothing, while
                // a 120-minute span adds 120.
                if ((timeSpan.stop - timeSpan.start).TotalMilliseconds < MinUnitMillisecond) continue;
                tradeMinutes += (int)(timeSpan.stop - timeSpan.start).TotalMinutes;
            }

            // Without a positive five-day volume there is no baseline to divide by, so the series
            // is emptied and both Y ranges collapse to zero.
            if (tradeMinutes <= 0 || !trend_replied.data_ex.TryGetValue(QuoteFields.transaction_volume_in_5_days, out var fiveDayVolume)
                || fiveDayVolume.ValueAsDouble() <= 0)
            {
                volumn_series.Points.Clear();
                BaseYAxisHandler.SetYSingleRange(0, 0);
                BaseYAxisHandler.SetYaSingleRange(0, 0);
                return;
            }
            List<double> valList = new List<double>();
            List<DateTime> timeList = new List<DateTime>();
            double preVolume = 0;
            int dataCount = 1;
            foreach (var item in trend_replied.data)
            {
                // A row without volume still advances dataCount, so later rows divide by their
                // true position in the session.
                if (!TryGetFieldValueAsDouble(item.field_values, QuoteFields.transaction_volume, out double minuteVolume))
                {
                    dataCount++;
                    continue;
                }
                // A push that carries no update reuses the previous row's raw volume.
                if (minuteVolume.IsPushNoUpdate()) minuteVolume = preVolume;
                // Caps the elapsed-minute count: with tradeMinutes 242, every row from the 241st
                // on divides by 241.
                if (dataCount >= tradeMinutes) dataCount = tradeMinutes - 1;
                // Volume ratio is today's volume per elapsed minute over the five-day volume per
                // trading minute: minuteVolume / dataCount divided by fiveDayVolume / (5 * (tradeMinutes - 1)).
                // Example: 240 trading minutes gives tradeMinutes 242; at the 60th point with
                // 60,000 shares against 2,400,000 over five days, 60000 * 241 * 5 / 60 / 2400000 ≈
                // 0.50.
                var currentValue = minuteVolume * (tradeMinutes - 1) * 5 / dataCount / fiveDayVolume.ValueAsDouble();
                volumn_series.Points.Add(new PolyLinePoint(currentValue, item.date_time));
                timeList.Add(item.date_time);
                valList.Add(currentValue);
                preVolume = minuteVolume;
                data_dic[item.date_time] = new index_item_data { value1 = currentValue };
                dataCount++;
            }
            // Also true for an empty list, so a series of only zeros or NaNs draws nothing and the
            // axis falls back to 0..0.
            if (valList.All((c) => c == 0 || double.IsNaN(c)))
            {
                valList.Clear();
                volumn_series.Points.Clear();
            }
            double max = 0, min = 0;
            if (valList.Any())
            {
                // Min returns NaN if any value is NaN while Max skips NaN, so for {NaN, 0.5, 0.8}
                // this gives min NaN, which the next lines turn into 0, and max 0.8.
                min = valList.Min();
                max = valList.Max();
            }
            min = double.IsNaN(min) ? 0 : min;
            max = double.IsNaN(max) ? 0 : max;
            BaseYAxisHandler.SetYSingleRange(min, max);
            BaseYAxisHandler.SetYaSingleRange(min, max);
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(volumnLinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            // Sets the right axis type before the line parameter captures the Y axis.
            BaseYAxisHandler.YRightAxisType = YAxisValueType.DoubleRise;
            volumnLinePlotter.listParameter.Clear();
            // Rebuilds from scratch so repeated calls never stack duplicate line parameters.
            CreatePolyLineParameter(volumn_series, volumnLinePlotter.listParameter);
        }

        void CreatePolyLineParameter(PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            PolylineParameter tempParam = new PolylineParameter();
            List<IndicatorLineInfo> volumeRatioLineInfo = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.VolumeRatioPack, Periods.trend);
            // Reads only the first configured line, so that list must not be empty; when that line
            // is hidden no parameter is added and nothing is drawn.
            if (!volumeRatioLineInfo[0].IsShow) return;
            tempParam.series_pen = volumeRatioLineInfo[0].pen;
            tempParam.plot_area = plotAreaData.GetPlotArea();
            tempParam.series_data = series_data;
            tempParam.axis_x = BaseXAxisHandler.GetXAxis();
            tempParam.axis_y = BaseYAxisHandler.GetYAxis();
            visualParamList.Add(tempParam);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            // DateTime.MinValue stands for no cursor, so the latest point is shown.
            if (date == DateTime.MinValue && data_dic.Count > 0) date = data_dic.LastOrDefault().Key;
            index_item_data item = null;
            if (data_dic.ContainsKey(date)) item = data_dic[date];
            titleArgsList.Clear();
            MainTitleArgs nameTitelArgs = new MainTitleArgs("量比", BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);
            titleArgsList.Add(nameTitelArgs);
            // The name label is always returned; the value label is added only when the date has a
            // computed point.
            if (item == null) return titleArgsList;
            DateTime date_pre = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, -1);
            data_dic.TryGetValue(date_pre, out var item_pre);
            bool? tail = null;
            // The rise/fall marker compares against the previous axis slot; with no point there it
            // stays null.
            if (item_pre != null) tail = IsRise(item.value1, item_pre.value1);
            string volumeRatioStr = "--";
            string brushKeys = BrushKeys.Gray8;
            if (!double.IsNaN(item.value1))
            {
                // Two decimals, so 0.504 shows as 0.50; NaN keeps the "--" placeholder.
                volumeRatioStr = item.value1.ToString("F2");
            }
            MainTitleArgs volumeRatioArgs = new MainTitleArgs(volumeRatioStr, brushKeys, tail, ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(volumeRatioArgs);
            return titleArgsList;
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            PolyLinePoint tempPoint = volumn_series.Points.Find(p => p.DateTime == offestDate);
            // The end keys jump straight to the first or last point, overriding the stepped
            // lookup.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                tempPoint = offest == CandleConfig.KeyRightEnd ? volumn_series.Points.LastOrDefault() : volumn_series.Points.FirstOrDefault();
            }
            if (tempPoint == null)
            {
                // An offset that walks past the data clamps to the last point when moving right
                // and the first otherwise; an empty series returns the origin with the unchanged
                // date.
                tempPoint = offest > 0 ? volumn_series.Points.LastOrDefault() : volumn_series.Points.FirstOrDefault();
                if (tempPoint == null) return new Tuple<Point, DateTime>(new Point(0, 0), date);
            }
            var plotArea = plotAreaData.GetPlotArea().TopLeft;
            var XValue = BaseXAxisHandler.GetXAxis().DateTimeToPointX(tempPoint.DateTime);
            // Screen Y grows downward, so the axis ratio is inverted: ratio 0.25, height 200 and
            // top 10 give 200 * 0.75 + 10 = 160.
            var YValue = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(tempPoint.Value)) + plotArea.Y;
            var pointvalue = new Point(XValue, YValue);
            return new Tuple<Point, DateTime>(pointvalue, tempPoint.DateTime);
        }
    }
}
