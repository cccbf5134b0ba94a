/*
 * Builds one BBI line for the intraday trend chart and serves it to a polyline visual, the title
 * bar and cursor navigation. The line is computed from the out_volume and new_in_volume fields.
 * CalcPlotData resets state, reads the filtered trend cache from the provider and passes it to
 * CalcIndexData. CalcIndexData builds the time points, runs the shared bbi formula with the first
 * configured period, fills a date lookup and sets the Y range. CreatePolyLineParameter hands
 * bbi_series itself to the visual parameter. GetTitleInfoDataSet reads values back from data_dic,
 * and GetMoveNextPoint reads them from bbi_series.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.DataVisualization
{
    public class TrendBbiHandler : TrendIndicatorsBaseDataHandler
    {
        /// <summary>
        /// One point for each trend entry that carries both input fields, kept in entry order so
        /// index i matches x_val, y_val and bbi_array inside CalcIndexData.
        /// </summary>
        private Interface.PolyLineDataSet bbi_series { get; } = new Interface.PolyLineDataSet();
        private Interface.IPolyLineVisual bbiLinePlotter { get; } = new Interface.PolyLineVisual();
        private List<Interface.MainTitleArgs> titleArgsList { get; } = new List<Interface.MainTitleArgs>();
        /// <summary>
        /// Sorted by time, so LastOrDefault in GetTitleInfoDataSet returns the latest computed
        /// entry.
        /// </summary>
        private SortedDictionary<DateTime, index_item_data> data_dic { get; } = new SortedDictionary<DateTime, index_item_data>();
        public TrendBbiHandler(Interface.ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            visualList.Add(bbiLinePlotter);
            // Requests the two realtime fields that CalcIndexData feeds into the bbi formula.
            AdditionRealtimeFieldList.Add(QuoteFields.out_volume);
            AdditionRealtimeFieldList.Add(QuoteFields.new_in_volume);
            _trendDataHandler = trendDataHandler;
        }
        /// <summary>
        /// Clears the lookup and the drawn parameters, but not bbi_series; its points are cleared
        /// at the start of CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            data_dic.Clear();
            bbiLinePlotter.listParameter.Clear();
        }
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Both containers are reset before any early return, so a missing provider or an empty
            // cache leaves an empty line rather than stale values.
            data_dic.Clear();
            bbi_series.Points.Clear();
            if (_trendDataHandler == null)
            {
                return;
            }
            var trend_replied = _trendDataHandler.GetFilterTrendCacheDic(true);
            if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0) { return; }
            CalcIndexData(trend_replied);
        }
        public void CalcIndexData(TrendReplyData trend_replied)
        {
            List<double> x_val = new List<double>();
            List<double> y_val = new List<double>();
            double pre_val_x = 0, pre_val_y = 0;
            foreach (var item in trend_replied.data)
            {
                // An entry is used only if both fields convert to double; otherwise it adds no
                // point and no input value.
                bool x_has = TryGetFieldValueAsDouble(item.field_values, QuoteFields.out_volume, out var x);
                var y_has = TryGetFieldValueAsDouble(item.field_values, QuoteFields.new_in_volume, out var y);
                if (x_has && y_has)
                {
                    // Values flagged as push-no-update repeat the previous accepted value; on the
                    // first accepted entry this falls back to 0.
                    if (x.IsPushNoUpdate()) { x = pre_val_x; }
                    if (y.IsPushNoUpdate()) { y = pre_val_y; }
                    // The point's value starts at 0 and is overwritten with the formula result at
                    // the same index once bbi runs.
                    bbi_series.Points.Add(new Interface.PolyLinePoint(0, item.date_time));
                    x_val.Add(x);
                    y_val.Add(y);
                    pre_val_x = x;
                    pre_val_y = y;
                }
            }
            // If every x and every y is 0 or NaN, all inputs and points are dropped. For example,
            // x [0, NaN] and y [0, 0] leave an empty series, a zero-length bbi_array and a Y range
            // of (0, 0).
            if (x_val.All(c => c == 0 || double.IsNaN(c)))
            {
                if (y_val.All(c => c == 0 || double.IsNaN(c)))
                {
                    x_val.Clear();
                    y_val.Clear();
                    bbi_series.Points.Clear();
                }
            }
            var x_array = x_val.ToArray();
            var y_array = y_val.ToArray();

            var bbi_array = new double[x_val.Count];
            // Only periods[0] is passed to the formula.
            var periods = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.BbiPack, Weldalio.Core.Periods.trend);
            // Fills bbi_array in place, one output per input index, so its length equals the point
            // count.
            Sdk.Misc.formulas.bbi(x_array, y_array, periods[0], bbi_array);
            for (int i = 0; i < x_val.Count; i++)
            {
                bbi_series.Points[i].Value = bbi_array[i];
                var index_data = new index_item_data { value1 = bbi_array[i] };
                // If two entries share a date_time, the later one overwrites the earlier value in
                // the lookup.
                data_dic[bbi_series.Points[i].DateTime] = index_data;
            }
            var lowest = bbi_array.Length == 0 ? 0 : bbi_array.Min();
            var highest = bbi_array.Length == 0 ? 0 : bbi_array.Max();
            // A NaN minimum or maximum becomes 0 so the axis range stays numeric.
            lowest = double.IsNaN(lowest) ? 0 : lowest;
            highest = double.IsNaN(highest) ? 0 : highest;
            // Both single-range setters receive the same bounds.
            BaseYAxisHandler.SetYSingleRange(lowest, highest);
            BaseYAxisHandler.SetYaSingleRange(lowest, highest);
        }
        public override void InitVisual(Interface.IGetContainer chart)
        {
            chart.AdjustVisuals(bbiLinePlotter, Interface.VisualType.MainVisual, Interface.CurdType.Add);
        }
        public override void InitVisualParameter()
        {
            BaseYAxisHandler.YRightAxisType = Interface.YAxisValueType.YRatio;
            bbiLinePlotter.listParameter.Clear();
            CreatePolyLineParameter(0, bbi_series, bbiLinePlotter.listParameter);
        }
        private void CreatePolyLineParameter(int index, Interface.PolyLineDataSet series_data, List<Interface.PolylineParameter> visualParamList)
        {
            var plineParam = new Interface.PolylineParameter();
            var lineInfoList = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.BbiPack, Weldalio.Core.Periods.trend);
            // When the first line is configured hidden, no parameter is added, so the plotter
            // draws nothing.
            if (!lineInfoList[index].IsShow) return;
            plineParam.series_pen = lineInfoList[index].pen;
            plineParam.plot_area = plotAreaData.GetPlotArea();
            plineParam.series_data = series_data;
            plineParam.axis_x = BaseXAxisHandler.GetXAxis();
            plineParam.axis_y = BaseYAxisHandler.GetYAxis();
            visualParamList.Add(plineParam);
        }
        public override List<Interface.MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            // DateTime.MinValue means no cursor date, so the latest computed date is shown
            // instead.
            if (date == DateTime.MinValue)
            {
                if (data_dic.Count > 0)
                {
                    var lastdate = data_dic.LastOrDefault();
                    date = lastdate.Key;
                }
            }
            index_item_data indexItem = null;
            if (data_dic.ContainsKey(date))
            {
                indexItem = data_dic[date];
            }
            titleArgsList.Clear();
            var mainTitleArgs = new Interface.MainTitleArgs(
                string.Format("多空"), BrushKeys.Gray8, null, Interface.ChartHelpers.DefaultThickness);
            titleArgsList.Add(mainTitleArgs);
            // A date without a computed value gets only the indicator name entry.
            if (indexItem == null)
            {
                return titleArgsList;
            }
            // The previous date is one step back on the X axis. If it has no entry in data_dic,
            // main_is_up stays null and no direction is shown.
            DateTime preDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, -1);

            data_dic.TryGetValue(preDate, out var preIndexItem);

            bool? main_is_up = null;
            if (preIndexItem != null)
            {
                main_is_up = IsRise(indexItem.value1, preIndexItem.value1);
            }

            string main_content = "--";
            if (!double.IsNaN(indexItem.value1))
            {
                // Two decimals, e.g. 3.14159 becomes "3.14"; NaN keeps "--".
                main_content = indexItem.value1.ToString("F2");
            }
            var lineInfoList = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.BbiPack, Weldalio.Core.Periods.trend);
            if (lineInfoList[0].IsShow)
            {
                var bbiTitleArgs = new Interface.MainTitleArgs(
                    string.Format("{0}", main_content), lineInfoList[0].ColorIndex, main_is_up, Interface.ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(bbiTitleArgs);
            }
            return titleArgsList;
        }

        public override Tuple<System.Windows.Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);

            var item = bbi_series.Points.Find(p => p.DateTime == offestDate);
            // The left and right end keys override the date lookup and jump straight to the first
            // or last point.
            if (offest == Interface.CandleConfig.KeyLeftEnd || offest == Interface.CandleConfig.KeyRightEnd)
            {
                item = offest == Interface.CandleConfig.KeyRightEnd ? bbi_series.Points.LastOrDefault() : bbi_series.Points.FirstOrDefault();
            }
            // If the stepped date has no point, navigation clamps to the last point for forward
            // moves and the first point otherwise. An empty series returns the origin with the
            // input date unchanged.
            if (item is null)
            {
                item = offest > 0 ? bbi_series.Points.LastOrDefault() : bbi_series.Points.FirstOrDefault();
                if (item is null) return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(0, 0), date);
            }
            var areaRect = plotAreaData.GetPlotArea();
            double point_x = BaseXAxisHandler.GetXAxis().DateTimeToPointX(item.DateTime);
            // The axis ratio is flipped because screen Y grows downward. With height 200, top 10
            // and ratio 0.25, point_y = 200 * 0.75 + 10 = 160.
            var ratio = 1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(item.Value);
            double point_y = plotAreaData.PlotAreaHeight * ratio + areaRect.TopLeft.Y;
            return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(point_x, point_y), item.DateTime);
        }
    }
}
