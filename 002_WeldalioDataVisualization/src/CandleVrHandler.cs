/*
 * Computes the VR indicator for a candle chart's sub-panel and draws it as one polyline plus two
 * dashed horizontal threshold lines. InitPreData runs the VR formula over cached close and volume
 * data and keeps the results from the first visible candle onward in a date-keyed dictionary.
 * CalcPlotData copies those values into the polyline series and fits the y range.
 * InitVisualParameter then binds the series, axes and plot area to the visuals, and places the
 * threshold lines at the second and third configured parameters. The same dictionary also feeds
 * the title row, the JSON export and keyboard cursor positioning.
 */
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.UI;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Util;
using Weldalio.Sdk;
using Newtonsoft.Json.Linq;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// VR数据提供者
    /// </summary>

    public class CandleVrHandler : CandleIndicatorsBaseDataHandler
    {
        //点集
        PolyLineDataSet vrSeriesData = new PolyLineDataSet();

        /// <summary>
        /// Dashed line at parameter A (param_list[1]); this one instance is cleared, refilled and
        /// re-added on every InitVisualParameter call.
        /// </summary>
        LineParameter downLineParam = new LineParameter();

        /// <summary>
        /// Dashed line at parameter B (param_list[2]), reused across calls in the same way as
        /// downLineParam.
        /// </summary>
        LineParameter upLineParam = new LineParameter();

        /// <summary>
        /// Draws vrSeriesData by reference once InitVisualParameter binds it, so CalcPlotData
        /// refilling the points changes what this visual draws.
        /// </summary>
        IPolyLineVisual vrpoLyLineVisual = new PolyLineVisual();

        StraightLineVisual downLineVisual = new StraightLineVisual();

        StraightLineVisual upLineVisual = new StraightLineVisual();

        /// <summary>
        /// 标题集合
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        ///<summary>
        ///VR字典
        ///</summary>
        private SortedDictionary<DateTime, index_item_data> kdj_dic = new SortedDictionary<DateTime, index_item_data>();

        /// <summary>
        /// Returned by BaseYAxisHandler, so the range set in CalcPlotData and the value-to-pixel
        /// conversions elsewhere all use this one axis.
        /// </summary>
        protected YAxisHandler deputyChartNormalYAxisHandler = new DeputyChartNormalYAxisHandler();

        public CandleVrHandler(ICandleInnerDataProvider candleDataHandler)
            : base(candleDataHandler)
        {
            // visualList comes from the base class; the three visuals are registered in the order
            // VR line, A line, B line.
            visualList.Add(vrpoLyLineVisual);
            visualList.Add(downLineVisual);
            visualList.Add(upLineVisual);
        }

        public override YAxisHandler BaseYAxisHandler
        {
            get
            {
                return deputyChartNormalYAxisHandler;
            }
        }

        /// <summary>
        /// Rebuilds the VR dictionary and series from scratch on every call, leaving both empty
        /// when there are no candles, then fits the y axis to the data and both thresholds.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            vrSeriesData.Points.Clear();
            kdj_dic.Clear();
            var candleData = _candleDataHandler.GetCandleSeriesData();
            if (candleData == null || candleData.points == null || candleData.points.Count == 0)
                return;

            InitPreData();
            List<int> param_list = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleVrPack, _candleDataHandler.KlinePeriod);
            // The range starts at the thresholds so both dashed lines stay visible; with A=70,
            // B=250 and VR values from 90 to 300, the range becomes 70..300.
            double min_val = param_list[1];
            double max_val = param_list[2];

            foreach (CandlePoint p in candleData.points)
            {
                DateTime dt = p.date_time;
                // This lookup relies on InitPreData having stored an entry for every candle date
                // from the first candle onward.
                index_item_data item_data = kdj_dic[dt];

                vrSeriesData.Points.Add(new PolyLinePoint(item_data.value1, dt));
                // NaN values are still added, which keeps one point per candle, but they are left
                // out of the range.
                if (!Double.IsNaN(item_data.value1))
                {
                    max_val = Math.Max(max_val, item_data.value1);
                    min_val = Math.Min(min_val, item_data.value1);
                }
            }
            BaseYAxisHandler.SetYSingleRange(min_val, max_val);
            BaseYAxisHandler.SetYaSingleRange(min_val, max_val);
        }
        /// <summary>
        /// Fills the date-keyed dictionary with one VR value for each cached bar dated at or after
        /// the first candle.
        /// </summary>
        private void InitPreData()
        {
            var candleData = _candleDataHandler.GetCandleSeriesData();
            if (candleData == null || candleData.points == null || candleData.points.Count == 0)
            {
                return;
            }
            DateTime startTime = candleData.points[0].date_time;
            List<int> param_list = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleVrPack, _candleDataHandler.KlinePeriod);
            // The first parameter sets both the size of the cache request and the VR period passed
            // to the formula.
            var cache = _candleDataHandler.GetPartialCacheData(param_list[0]);
            List<double> closes = new List<double>();
            List<double> vols = new List<double>();
            foreach (var pr in cache)
            {
                double close = double.NaN;
                if (pr.Value.ContainsKey(QuoteFields.close))
                {
                    close = pr.Value[QuoteFields.close].ValueAsDouble();
                }
                double vol = double.NaN;
                if (pr.Value.ContainsKey(QuoteFields.transaction_volume))
                {
                    vol = pr.Value[QuoteFields.transaction_volume].ValueAsDouble();
                }
                // Missing or NaN inputs become 0, so both arrays hold exactly one element per
                // cache entry and stay aligned with it.
                if (double.IsNaN(close))
                {
                    close = 0;
                }
                if (double.IsNaN(vol))
                {
                    vol = 0;
                }
                closes.Add(close);
                vols.Add(vol);
            }
            var dble_arr = new double[closes.Count];
            formulas.vr(closes.ToArray(), vols.ToArray(), dble_arr, param_list[0]);
            // This second pass walks the cache in the same order as the first, so idx matches the
            // array position; bars before the first candle served only as lookback input and are
            // skipped, while idx still advances.
            int idx = 0;
            foreach (var pr in cache)
            {
                DateTime time = pr.Key;
                if(time < startTime)
                {
                    ++idx;
                    continue;
                }
                var itemData = new index_item_data
                {
                    value1 = dble_arr[idx],
                };
                kdj_dic[time] = itemData;
                ++idx;
            }
        }


        /// <summary>
        /// Emits one object per dictionary entry in ascending date order, with the time written by
        /// DateTime.ToString in the current culture.
        /// </summary>
        public override JArray GetPackJsonData()
        {
            JArray dataArray = new JArray();
            foreach (var item in kdj_dic)
            {
                DateTime date = item.Key;
                index_item_data indexData = item.Value;
                JObject jsonObj = new JObject
                {
                    ["time"] = date.ToString(),
                    ["VR"] = indexData.value1
                };
                dataArray.Add(jsonObj);
            }
            return dataArray;
        }

        /// <summary>
        /// Clears only the visual parameters; the series and the dictionary remain until the next
        /// CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            vrpoLyLineVisual.listParameter.Clear();
            downLineVisual.ListLineParameter.Clear();
            upLineVisual.ListLineParameter.Clear();
        }

        /// <summary>
        /// Resolves the VR point a cursor lands on after moving offest bars from date, and returns
        /// its pixel position with its date.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var point = vrSeriesData.Points.Find(p => p.DateTime == offestDate);
            // The end keys skip the offset search and jump straight to the last or first point.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                point = offest == CandleConfig.KeyRightEnd ? vrSeriesData.Points.LastOrDefault() : vrSeriesData.Points.FirstOrDefault();
            }
            // When the target bar has no point, the cursor clamps to the last point when moving
            // right or the first point otherwise; with an empty series it returns the origin and
            // the unchanged date.
            if (point == null)
            {
                point = offest > 0 ? vrSeriesData.Points.LastOrDefault() : vrSeriesData.Points.FirstOrDefault();
                if (point == null)
                {
                    return new Tuple<Point, DateTime>(
                        new Point(0, 0), date);
                }
            }
            Point leftTop = plotAreaData.GetPlotArea().TopLeft;
            int index = ((DiscreteAxis<DateTime>)BaseXAxisHandler.GetXAxis()).value_to_index(point.DateTime, false);
            CandleLineDataSet candleData = _candleDataHandler.GetCandleSeriesData();
            // Centre of the stick: index 3, width 7, interval 2, plot left 10 and margin 5 give
            // 27+10+5+3=45.
            double left = index * (candleData.stickWidth + candleData.stickInterval) + leftTop.X + candleData.leftDefaultMargin + (candleData.stickWidth - 1) / 2;
            // Ratio 0 maps to the bottom of the plot area, and ratio 1 maps to its top.
            double top = plotAreaData.PlotAreaHeight * (1 - ((ContinousAxis<double>)BaseYAxisHandler.GetYAxis()).ConvertValueToRatio(point.Value, Double.NaN, false)) + leftTop.Y;
            return new Tuple<Point, DateTime>(
                new Point(left, top), point.DateTime);
        }

        /// <summary>
        /// Builds the title row for one date; when the date has no VR value it returns a new empty
        /// list.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data preCurItemData = null;
            if (kdj_dic.ContainsKey(dateTime))
            {
                preCurItemData = kdj_dic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }
            // The previous bar comes from the x axis, not from the dictionary; TryGetValue leaves
            // preItemData null when that bar has no value.
            DateTime predateTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            kdj_dic.TryGetValue(predateTime, out var preItemData);
            string value1 = "--";
            if (preCurItemData != null)
            {
                value1 = preCurItemData.value1.ToString("F2");
            }

            List<int> param_list = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleVrPack, _candleDataHandler.KlinePeriod);
            // The shared field is cleared and refilled, so a list returned by an earlier call
            // changes as well.
            titleArgsList.Clear();

            MainTitleArgs titleArgs1 = new MainTitleArgs(string.Format("({0},{1},{2})",param_list[0], param_list[1], param_list[2]), BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(titleArgs1);

            var ailneDataList = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleVrPack, _candleDataHandler.KlinePeriod);
            if (ailneDataList[0].IsShow)
            {
                bool? isRisen = null;
                // isRisen stays null when there is no previous value or the two values are equal,
                // so no rise or fall colouring is applied.
                if(preItemData != null)
                {
                    if(preCurItemData.value1 != preItemData.value1)
                    {
                        isRisen = preCurItemData.value1 > preItemData.value1;
                    }
                }
                MainTitleArgs titleArgs = new MainTitleArgs($"VR:" + value1, ailneDataList[0].ColorIndex, isRisen, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(titleArgs);
            }

            MainTitleArgs titleArgs2 = new MainTitleArgs(string.Format("A:{0}", param_list[1]), BrushKeys.DataUnchanged, null, ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(titleArgs2);

            MainTitleArgs titleArgs3 = new MainTitleArgs(string.Format("B:{0}", param_list[2]), BrushKeys.DataUnchanged, null, ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(titleArgs3);

            return titleArgsList;
        }

        /// <summary>
        /// Adds the three visuals to the chart as main visuals, in the same order the constructor
        /// lists them.
        /// </summary>
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(vrpoLyLineVisual, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(downLineVisual, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(upLineVisual, VisualType.MainVisual, CurdType.Add);
        }
        /// <summary>
        /// Rebuilds all drawing parameters from the current plot area and axes; the threshold
        /// positions use the y range as it stands, so they line up with the series only once
        /// CalcPlotData has set it.
        /// </summary>
        public override void InitVisualParameter()
        {
            vrpoLyLineVisual.listParameter.Clear();
            downLineVisual.ListLineParameter.Clear();
            upLineVisual.ListLineParameter.Clear();

            PolylineParameter polylineParam = new PolylineParameter();
            polylineParam.isCandle = true;
            var ailneDataList = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleVrPack, _candleDataHandler.KlinePeriod);
            List<int> param_list = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleVrPack, _candleDataHandler.KlinePeriod);
            // A hidden VR line gets no polyline parameter and is not drawn, but both threshold
            // lines are still added.
            if (ailneDataList[0].IsShow)
            {
                polylineParam.series_pen = ailneDataList[0].pen;
                polylineParam.plot_area = plotAreaData.GetPlotArea();
                polylineParam.series_data = vrSeriesData;
                polylineParam.axis_x = BaseXAxisHandler.GetXAxis();
                polylineParam.axis_y = BaseYAxisHandler.GetYAxis();
                polylineParam.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
                polylineParam.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
                polylineParam.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
                vrpoLyLineVisual.listParameter.Add(polylineParam);
            }
            var plotArea = plotAreaData.GetPlotArea();
            double totalWidth = plotArea.Width;
            double totalHeight = plotArea.Height;
            var numYaxis = BaseYAxisHandler.GetYAxis();

            // WPF dash lengths are multiples of the pen thickness, so this pattern is 3 on and 3
            // off at width 1.
            DashStyle dashStyleCommon = new DashStyle();
            dashStyleCommon.Offset = 0f;
            dashStyleCommon.Dashes = new DoubleCollection();
            dashStyleCommon.Dashes.Add(3);
            dashStyleCommon.Dashes.Add(3);
            var LinePen = Weldalio.UI.Theme.Pens.MakePen(Weldalio.UI.BrushKeys.C1, 1, dashStyleCommon);
            downLineParam.IsDash = true;
            downLineParam.LinePen = LinePen;

            var point1X = plotArea.Left;
            // Threshold A converted to a pixel row: a ratio of 0.25 with height 200 and top 10
            // gives 200*0.75+10=160.
            var yValue1 = totalHeight * (1 - numYaxis.ConvertValueToRatio(param_list[1], double.NaN, false)) + plotArea.Top;
            downLineParam.Point1 = new Point(point1X, yValue1);
            var point2X = plotArea.Left + totalWidth;
            downLineParam.Point2 = new Point(point2X, yValue1);

            downLineVisual.ListLineParameter.Add(downLineParam);
           
            upLineParam.IsDash = true;
            upLineParam.LinePen = LinePen;

            // Threshold B uses the same conversion, and its line spans the same full plot width as
            // the A line.
            var yValue2 = totalHeight * (1 - numYaxis.ConvertValueToRatio(param_list[2], double.NaN, false)) + plotArea.Top;
            upLineParam.Point1 = new Point(point1X, yValue2);
            upLineParam.Point2 = new Point(point1X + totalWidth, yValue2);

            upLineVisual.ListLineParameter.Add(upLineParam);
        }

    }
}
