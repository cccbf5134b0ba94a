/*
 * Draws the per-entry change in the cumulative transaction_count as vertical lines in a deputy
 * chart that uses its own Y axis handler. CalcPlotData converts the cumulative counts into
 * per-entry deltas, stores them in macd_dic and _volumeSeriesData, and sets the Y range from 0 up
 * to the largest delta. InitVisualParameter reads the cache again and recomputes the deltas with
 * the same rule. It then builds one LineParameter per entry, with a pen chosen by comparing the
 * latest price with the previous entry's price. GetTitleInfoDataSet shows the delta stored in
 * macd_dic for the chosen date.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Weldalio.DataVisualization
{
    public class TrendBeatHandler : TrendIndicatorsBaseDataHandler
    {
        /// <summary>
        /// The same list instance is assigned to the plotter; each InitVisualParameter call clears
        /// and refills it.
        /// </summary>
        readonly List<LineParameter> lineParameterList = new List<LineParameter>();
        readonly IStraightLineVisual volumePlotter = new StraightLineVisual();
        readonly PolyLineDataSet _volumeSeriesData = new PolyLineDataSet();
        /// <summary>
        /// Per-entry delta keyed by entry time, used only for the title bar.
        /// </summary>
        readonly Dictionary<DateTime, double> macd_dic = new Dictionary<DateTime, double>();
        /// <summary>
        /// Replaces the base Y axis handler with a deputy-chart handler for this indicator.
        /// </summary>
        public override YAxisHandler BaseYAxisHandler { get; } = new DeputyChartNormalYAxisHandler();
        readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        public TrendBeatHandler(ITrendInnerDataProvider trendDataHandler)
            : base(trendDataHandler)
        {
            // Requests transaction_count in addition to the default fields.
            AdditionFieldList.Add(QuoteFields.transaction_count);
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            lineParameterList.Clear();
            _volumeSeriesData.Clear();
            macd_dic.Clear();
            if (_trendDataHandler == null)
            {
                return;
            }
            var trend_replied = _trendDataHandler.GetFilterTrendCacheDic(true);
            if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0) { return; }

            var preValue = 0.0;
            // maxs starts at double.MinValue, so the first delta always replaces it; with no
            // qualifying entries it stays there when passed to ConvertMinMaxY.
            double mins = 0; double maxs = double.MinValue;
            foreach (var item in trend_replied.data)
            {
                if (item.field_values.ContainsKey(QuoteFields.transaction_count))
                {
                    double current = item.field_values[QuoteFields.transaction_count].ValueAsDouble();
                    // Delta between consecutive cumulative counts, e.g. 100 then 130 gives 30. A
                    // drop such as 130 then 5 is treated as a counter restart, and the delta
                    // becomes 5.
                    double ccount = current - preValue;
                    if (ccount < 0)
                    {
                        preValue = 0;
                        ccount = current;
                    }
                    preValue = current;
                    // If the previous count was NaN, the subtraction is NaN. The current count is
                    // then used as the delta, e.g. NaN then 40 gives 40.
                    if (!double.IsNaN(current) && double.IsNaN(ccount))
                    {
                        ccount = preValue;
                    }
                    if (maxs < ccount)
                    {
                        maxs = ccount;
                    }
                    _volumeSeriesData.Points.Add(new PolyLinePoint(ccount, item.date_time));
                    macd_dic[item.date_time] = ccount;
                }
            }
            // Only the adjusted upper bound is used; the axis always starts at 0.
            ConvertMinMaxY(0, maxs, out mins, out maxs);
            BaseYAxisHandler.SetYSingleRange(0, maxs);
            BaseYAxisHandler.SetYaSingleRange(0, maxs);
        }

        public override void ClearData()
        {
            // Only the drawn line parameters are cleared; the deltas and title lookup remain until
            // the next CalcPlotData.
            volumePlotter.ListLineParameter.Clear();
        }

        public override Tuple<System.Windows.Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            return GetMoveNextPoint(offest, date);
        }
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(volumePlotter, VisualType.MainVisual, CurdType.Add);
        }
        public override void InitVisualParameter()
        {
            lineParameterList.Clear();
            var trend_replied = _trendDataHandler.GetFilterTrendCacheDic(true);
            if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0)
            {
                // With no data, the plotter still gets the emptied list so old lines disappear.
                volumePlotter.ListLineParameter = lineParameterList;
                return;
            }
            var preValue1 = 0.0;
            var preValue2 = 0.0;
            foreach (var item in trend_replied.data)
            {
                // Entries need both a latest price and a transaction_count to produce a line.
                if (item.field_values.TryGetValue(QuoteFields.latest, out var f1) && item.field_values.TryGetValue(QuoteFields.transaction_count, out var f2))
                {
                    double current = f1.ValueAsDouble();
                    double new_value = f2.ValueAsDouble();
                    double ccount = new_value - preValue2;
                    if (ccount < 0)
                    {
                        ccount = new_value;
                    }
                    preValue2 = new_value;
                    if (!double.IsNaN(new_value) && double.IsNaN(ccount))
                    {
                        ccount = preValue2;
                    }
                    // The pen compares this entry's price with the previous one. preValue1 starts
                    // at 0, so a first price of 10 gets the rise pen. A NaN on either side falls
                    // back to the white pen.
                    Pen redPen = !double.IsNaN(current) && !double.IsNaN(preValue1) ? GetPen(current, preValue1) : ChartHelpers.DataWhitePen;
                    preValue1 = current;
                    // The first two returned points are the endpoints of a vertical segment from 0
                    // to the delta at this entry's time.
                    var points = GetLinePoint(item.date_time, 0, ccount);
                    lineParameterList.Add(new LineParameter(redPen, points[0], points[1]));
                }
            }
            volumePlotter.ListLineParameter = lineParameterList;
        }
        /// <summary>
        /// Prices within 0.000001 of each other count as unchanged and get the white pen.
        /// </summary>
        private Pen GetPen(double price, double prePrice)
        {
            Pen pen = ChartHelpers.DataWhitePen;
            if (!double.IsNaN(price) && !double.IsNaN(prePrice))
            {
                if (Math.Abs(price - prePrice) < 0.000001)
                {
                    pen = ChartHelpers.DataWhitePen;
                }
                else if (price > prePrice)
                {
                    pen = ChartHelpers.RisePen;
                }
                else
                {
                    pen = ChartHelpers.CandleFallPen;
                }
            }
            return pen;
        }

        /// <summary>
        /// Uses the same three-way comparison as GetPen, but returns brush keys for the title text.
        /// </summary>
        private string GetBrushKey(double price, double prePrice)
        {
            var brushKey = BrushKeys.DataUnchanged;
            if (!double.IsNaN(price) && !double.IsNaN(prePrice))
            {
                if (Math.Abs(price - prePrice) < 0.000001)
                {
                    brushKey = BrushKeys.DataUnchanged;
                }
                else if (price > prePrice)
                {
                    brushKey = BrushKeys.DataRise;
                }
                else
                {
                    brushKey = BrushKeys.CandleFall;
                }
            }
            return brushKey;
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            // DateTime.MinValue is replaced by the last key enumerated from macd_dic when there is
            // one.
            if (dateTime == DateTime.MinValue)
            {
                if (macd_dic.Count > 0)
                {
                    var lastdate = (macd_dic as IDictionary<DateTime, double>).LastOrDefault();
                    dateTime = lastdate.Key;
                }
            }
            double cValue;
            if (macd_dic.ContainsKey(dateTime))
            {
                cValue = macd_dic[dateTime];
            }
            else
            {
                // An unknown date yields an empty list, without even the indicator name.
                return new List<MainTitleArgs>();
            }
            DateTime preDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            // A missing previous date leaves pValue at 0.
            macd_dic.TryGetValue(preDate, out var pValue);
            if (double.IsNaN(cValue)) { cValue = 0; }
            if (double.IsNaN(pValue)) { pValue = 0; }

            titleArgsList.Clear();
            titleArgsList.Add(new MainTitleArgs("跳动量", BrushKeys.Gray8, null, Interface.ChartHelpers.DefaultThickness));
            // Sentinel extremes are shown as 0 rather than as huge numbers.
            cValue = double.IsNaN(cValue) || cValue == double.MaxValue || cValue == double.MinValue ? 0 : cValue;
            pValue = double.IsNaN(pValue) || pValue == double.MaxValue || pValue == double.MinValue ? 0 : pValue;
            // Always true or false here; equal values give false.
            bool? isUp = cValue > pValue;
            var lono = GetBrushKey(cValue, pValue);
            var mainTitleArgs = new MainTitleArgs(
                string.Format("{0}", cValue),
                lono,
                isUp, Interface.ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(mainTitleArgs);
            return titleArgsList;
        }


    }
}
