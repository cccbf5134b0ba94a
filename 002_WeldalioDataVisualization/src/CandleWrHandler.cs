/*
 * Computes two WR lines for a candle chart's indicator panel and supplies what the chart needs to
 * draw and describe them. CalcPlotData first has InitPreData run the formula over cached quotes,
 * which may start before the first visible bar, and store one result per visible bar time in
 * kdj_dic. It then copies those values into the two polyline series and sets the Y range.
 * InitVisualParameter turns the series into drawing parameters. GetTitleInfoDataSet,
 * GetMoveNextPoint and GetPackJsonData read the stored values back for the title bar, cursor
 * movement and JSON export.
 */
using Weldalio.DataModel.Business;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using System.Windows;
using System;
using System.Linq;
using Weldalio.Util;

namespace Weldalio.DataVisualization
{
    public class CandleWrHandler : CandleIndicatorsBaseDataHandler
    {
        #region 数据

        /// <summary>
        /// Points for the first and second lines, one per visible bar in bar order, rebuilt on
        /// every CalcPlotData.
        /// </summary>
        private readonly PolyLineDataSet wr1SeriesData = new PolyLineDataSet();
        private readonly PolyLineDataSet wr2SeriesData = new PolyLineDataSet();

        #endregion


        #region 变量

        /// <summary>
        /// Drawers for the two lines. InitVisualParameter fills their parameter lists and ClearData
        /// empties them.
        /// </summary>
        private readonly IPolyLineVisual wr1poLyLinePlotter = new PolyLineVisual();
        private readonly IPolyLineVisual wr2poLyLinePlotter = new PolyLineVisual();

        #endregion


        #region K线使用变量或方法
        /// <summary>
        /// WR results keyed by bar time, holding only bars from the first visible candle onward.
        /// Because the dictionary is sorted, JSON export comes out in time order.
        /// </summary>
        private SortedDictionary<DateTime, index_item_data> kdj_dic = new SortedDictionary<DateTime, index_item_data>();
        /// <summary>
        /// Reused for every title request: it is cleared and refilled, so a list returned by
        /// GetTitleInfoDataSet changes on the next call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        #endregion

        #region 构造函数

        public CandleWrHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            // Registers both line drawers in the inherited visual list.
            visualList.Add(wr1poLyLinePlotter);
            visualList.Add(wr2poLyLinePlotter);
        }

        #endregion //构造函数

        #region 公有函数

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Clearing first means an early return below leaves both lines and the lookup empty
            // rather than holding stale values.
            wr1SeriesData.Points.Clear();
            wr2SeriesData.Points.Clear();
            kdj_dic.Clear();
            var _k_candle_data = _candleDataHandler.GetCandleSeriesData();

            if (_k_candle_data == null || _k_candle_data.points == null || _k_candle_data.points.Count == 0)
            {
                return;
            }
            // Fills kdj_dic for the visible bars before the loop reads it by time.
            InitPreData();

            // Both bounds start at 0.0, so the Y range always spans zero; e.g. values between 20
            // and 80 give the range 0 to 80.
            double minValue = 0.0;
            double maxValue = 0.0;
            foreach (var point in _k_candle_data.points)
            {
                DateTime CurrentDateTime = point.date_time;

                var current_k_data = kdj_dic[CurrentDateTime];
                wr1SeriesData.Points.Add(new PolyLinePoint(current_k_data.value1, CurrentDateTime));
                wr2SeriesData.Points.Add(new PolyLinePoint(current_k_data.value2, CurrentDateTime));

                // NaN values are still added to the series as points but do not move the range
                // bounds.
                if (!double.IsNaN(current_k_data.value1))
                {
                    maxValue = Math.Max(maxValue, current_k_data.value1);
                    minValue = Math.Min(minValue, current_k_data.value1);
                }
                if (!double.IsNaN(current_k_data.value2))
                {
                    maxValue = Math.Max(maxValue, current_k_data.value2);
                    minValue = Math.Min(minValue, current_k_data.value2);
                }

            }
            BaseYAxisHandler.SetYSingleRange(minValue, maxValue);
            BaseYAxisHandler.SetYaSingleRange(minValue, maxValue);
        }

        /// <summary>
        /// Runs the WR formula over cached quotes and keeps the results only for bars at or after
        /// the first visible candle. Both periods come from the indicator settings for the current
        /// bar period, and the cache is asked for the larger of them; e.g. periods 10 and 6 request
        /// with 10.
        /// </summary>
        private void InitPreData()
        {
            var _k_candle_data = _candleDataHandler.GetCandleSeriesData();

            if (_k_candle_data == null || _k_candle_data.points == null || _k_candle_data.points.Count == 0)
            {
                return;
            }

            DateTime start_time = _k_candle_data.points[0].date_time;

            List<int> params_list = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleWrPack, _candleDataHandler.KlinePeriod);

            int max_z = Math.Max(params_list[0], params_list[1]);
            Dictionary<DateTime, Dictionary<Field, FieldValue>> _k_data = _candleDataHandler.GetPartialCacheData(max_z);

            #region 计算需要的数据

            List<double> close = new List<double>();
            List<double> high = new List<double>();
            List<double> low = new List<double>();

            foreach (var data in _k_data)
            {
                double current_close = data.Value[QuoteFields.close].ValueAsDouble();
                double current_high = data.Value[QuoteFields.high].ValueAsDouble();
                double current_low = data.Value[QuoteFields.low].ValueAsDouble();

                // A missing low is replaced by the close so the low list still has a usable value;
                // a missing high or close stays NaN.
                if (double.IsNaN(current_low) && !double.IsNaN(current_close))
                {
                    current_low = current_close;
                }

                close.Add(current_close);
                high.Add(current_high);
                low.Add(current_low);
            }
            #endregion

            // The output arrays share positions with the close, high and low lists, so slot i
            // belongs to the i-th cached bar.
            double[] wr1Values = new double[close.Count];
            double[] wr2Values = new double[close.Count];

            // The formula fills wr1Values and wr2Values in place, using the first and second
            // period.
            Weldalio.Sdk.Misc.formulas.wr(close.ToArray(), high.ToArray(), low.ToArray(), wr1Values, wr2Values, params_list[0], params_list[1]);

            // This second pass enumerates the same unchanged dictionary, so its order matches the
            // lists built above and index stays aligned with the result arrays.
            int index = 0;
            foreach (var data in _k_data)
            {
                DateTime currendtime = data.Key;
                // Earlier bars only supply history. index still advances so that later bars read
                // their own slot; e.g. with 10 earlier cached bars, the first visible bar reads
                // slot 10.
                if (currendtime < start_time)
                {
                    index++;
                    continue;
                }
                var current_k_data = new index_item_data() { value1 = wr1Values[index], value2 = wr2Values[index], };
                kdj_dic[currendtime] = current_k_data;
                index++;
            }
        }

        /// <summary>
        /// Exports every stored bar as an object with its time text and both line values, in
        /// ascending time order.
        /// </summary>
        public override Newtonsoft.Json.Linq.JArray GetPackJsonData()
        {
            var jArray = new Newtonsoft.Json.Linq.JArray();
            foreach (var param in kdj_dic)
            {
                var time = param.Key;
                var value = param.Value;
                var obj = new Newtonsoft.Json.Linq.JObject()
                {
                    ["time"] = time.ToString(),
                    ["WR1"] = value.value1,
                    ["WR2"] = value.value2,
                };
                jArray.Add(obj);
            }
            return jArray;
        }

        /// <summary>
        /// Empties only the drawing parameters; the series points and kdj_dic stay until the next
        /// CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            wr1poLyLinePlotter.listParameter.Clear();
            wr2poLyLinePlotter.listParameter.Clear();
        }

        /// <summary>
        /// Moves the cursor by offest bars along the first line and returns the pixel position and
        /// time. The offsets CandleConfig.KeyLeftEnd and KeyRightEnd jump to the first or last
        /// point. A target with no point is clamped to the last point for positive offsets and to
        /// the first otherwise. With no points at all, the origin and the given date are returned.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            PolyLinePoint point = wr1SeriesData.Points.Find(p => p.DateTime == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                point = offest == CandleConfig.KeyRightEnd ? wr1SeriesData.Points.LastOrDefault() : wr1SeriesData.Points.FirstOrDefault();
            }
            if (point == null)
            {
                point = offest > 0 ? wr1SeriesData.Points.LastOrDefault() : wr1SeriesData.Points.FirstOrDefault();
                if (point == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }
            var plottopleft = this.plotAreaData.GetPlotArea().TopLeft;
            DateTime datetime = point.DateTime;
            int index = BaseXAxisHandler.GetXAxis().value_to_index(datetime);
            var k_data = _candleDataHandler.GetCandleSeriesData();
            // X is the centre of the bar's stick; e.g. index 3, width 7 and interval 2 give 3*9 +
            // 3 = 30 pixels past the plot's left edge plus the margin.
            double pointx = index * (k_data.stickWidth + k_data.stickInterval) + plottopleft.X + k_data.leftDefaultMargin + (k_data.stickWidth - 1) / 2;
            // The ratio is measured from the bottom, so it is flipped; e.g. ratio 0.25 in a
            // 200-pixel area lands 150 pixels below the top.
            double pointy = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value)) + plottopleft.Y;
            return new Tuple<Point, DateTime>(new Point(pointx, pointy), point.DateTime);
        }

        /// <summary>
        /// Builds the title entries for one bar: a gray parameter label, then one entry per shown
        /// line with its value to two decimals and its direction against the previous bar. A bar
        /// that is not in kdj_dic yields an empty list.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data current_k_data = null;
            if (kdj_dic.ContainsKey(dateTime))
            {
                current_k_data = kdj_dic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }

            DateTime previousTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);

            index_item_data preData;
            // preData stays null when the previous bar has no stored value, as for the first
            // visible bar.
            kdj_dic.TryGetValue(previousTime, out preData);

            string wr1Text = "--";
            string wr2Text = "--";
            if (current_k_data != null)
            {
                wr1Text = current_k_data.value1.ToString("F2");
                wr2Text = current_k_data.value2.ToString("F2");
            }
            this.titleArgsList.Clear();

            List<IndicatorLineInfo> lineInfos = Singleton<IndicatorParamterManager>.GetInstance()
                .GetLineInfoList(IndicatorKeys.CandleWrPack, _candleDataHandler.KlinePeriod);

            List<int> params_list = Singleton<IndicatorParamterManager>.GetInstance()
                .GetParamList(IndicatorKeys.CandleWrPack, _candleDataHandler.KlinePeriod);

            // Label listing the two periods, e.g. "(14,6)".
            MainTitleArgs arg = new MainTitleArgs($"({params_list[0]},{params_list[1]})", Weldalio.UI.BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(arg);

            bool? riseOrFall;

            if (lineInfos[0].IsShow)
            {
                // True when the line rose, false when it fell, and null when there is no previous
                // value or it did not change; e.g. 62.00 after 55.50 gives true.
                if (preData != null && current_k_data.value1 != preData.value1)
                {
                    riseOrFall = current_k_data.value1 > preData.value1;
                }
                else
                {
                    riseOrFall = null;
                }
                MainTitleArgs wr1TitleArgs = new MainTitleArgs($"WR{params_list[0]}:{wr1Text}", lineInfos[0].ColorIndex, riseOrFall, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(wr1TitleArgs);
            }

            if (lineInfos[1].IsShow)
            {
                if (preData != null && current_k_data.value2 != preData.value2)
                {
                    riseOrFall = current_k_data.value2 > preData.value2;
                }
                else
                {
                    riseOrFall = null;
                }
                MainTitleArgs wr2TitleArgs = new MainTitleArgs($"WR{params_list[1]}:{wr2Text}", lineInfos[1].ColorIndex, riseOrFall, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(wr2TitleArgs);
            }
            return titleArgsList;
        }

        /// <summary>
        /// Places both drawers in the chart as main visuals.
        /// </summary>
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(wr1poLyLinePlotter, VisualType.MainVisual);
            chart.AdjustVisuals(wr2poLyLinePlotter, VisualType.MainVisual);
        }

        /// <summary>
        /// Rebuilds both parameter lists from the current series, so it should run after
        /// CalcPlotData to carry fresh points.
        /// </summary>
        public override void InitVisualParameter()
        {
            wr1poLyLinePlotter.listParameter.Clear();
            wr2poLyLinePlotter.listParameter.Clear();

            CreatePolyLineParameter(0, wr1SeriesData, wr1poLyLinePlotter.listParameter);
            CreatePolyLineParameter(1, wr2SeriesData, wr2poLyLinePlotter.listParameter);
        }

        /// <summary>
        /// Adds one drawing parameter for the line at index. A line set as hidden adds nothing,
        /// which leaves its drawer with an empty parameter list.
        /// </summary>
        void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {

            PolylineParameter polylineParameter = new PolylineParameter() { isCandle = true };

            List<IndicatorLineInfo> lineInfos = Singleton<IndicatorParamterManager>.GetInstance()
                .GetLineInfoList(IndicatorKeys.CandleWrPack, _candleDataHandler.KlinePeriod);

            if (!lineInfos[index].IsShow)
            {
                return;
            }
            polylineParameter.series_pen = lineInfos[index].pen;

            polylineParameter.plot_area = this.plotAreaData.GetPlotArea();
            polylineParameter.series_data = series_data;
            polylineParameter.axis_x = BaseXAxisHandler.GetXAxis();
            polylineParameter.axis_y = BaseYAxisHandler.GetYAxis();

            // Stick interval, width and margin are the same values GetMoveNextPoint uses to place
            // points along the X axis.
            polylineParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            polylineParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            polylineParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(polylineParameter);
        }
        #endregion //公有函数
    }
}
