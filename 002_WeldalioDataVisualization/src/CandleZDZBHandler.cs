/*
 * Computes the B and D lines of the ZDZB indicator for a candle chart's indicator panel and
 * supplies drawing, title, cursor and export data for them. CalcPlotData gets the cached quotes,
 * visible candles and three periods through the base class check. CalcZDZBData then runs the
 * formula over all cached closes, maps the results to visible bars by time into DataDic and the
 * two series, and sets the Y axis range and format. InitVisualParameter turns the series into
 * drawing parameters, and GetTitleInfoDataSet, GetMoveNextPoint and GetPackJsonData read the
 * stored values back.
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
using Weldalio.Sdk.Apm;

namespace Weldalio.DataVisualization
{
    public class CandleZDZBHandler : CandleIndicatorsBaseDataHandler
    {
        #region 数据

        /// <summary>
        /// Points for the B and D lines, one per visible bar that has a result, rebuilt on every
        /// CalcPlotData.
        /// </summary>
        private readonly PolyLineDataSet _bSeriesData = new PolyLineDataSet();
        private readonly PolyLineDataSet _dSeriesData = new PolyLineDataSet();
        #endregion


        #region 变量

        /// <summary>
        /// Drawers for the two lines. InitVisualParameter fills their parameter lists and ClearData
        /// empties them.
        /// </summary>
        private readonly IPolyLineVisual _bPolylinePlotter = new PolyLineVisual();
        private readonly IPolyLineVisual _dPolylinePlotter = new PolyLineVisual();


        /// <summary>
        /// Results keyed by bar time for visible bars only. CalcZDZBData fills it, and the title,
        /// cursor and export methods read it.
        /// </summary>
        private readonly Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();
        /// <summary>
        /// Reused for every title request: it is cleared and refilled, so a list returned by
        /// GetTitleInfoDataSet changes on the next call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        #endregion

        #region 构造函数

        public CandleZDZBHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(_bPolylinePlotter);
            visualList.Add(_dPolylinePlotter);
            this._candleDataHandler = candleDataHandler;
        }

        #endregion //构造函数

        #region 公有函数

        /// <summary>
        /// Empties only the drawing parameters; the series points and DataDic stay until the next
        /// CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            _bPolylinePlotter.listParameter.Clear();
            _dPolylinePlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            _bSeriesData.Points.Clear();
            _dSeriesData.Points.Clear();
            // Clearing first means an early return below leaves both lines and the lookup empty
            // rather than holding stale values.
            DataDic.Clear();
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> _k_data;
            CandleLineDataSet _k_candle_data;
            List<int> params_list;
            // Stops when the base check rejects the data or either output is null.
            if (!IsDataLegalWithParamsList(IndicatorKeys.CandleZDZBPack, out _k_data, out _k_candle_data, out params_list) || _k_data == null || _k_candle_data == null)
            {
                return;
            }
            CalcZDZBData(_k_candle_data.points, _k_data, params_list);
        }

        /// <summary>
        /// The result arrays are indexed by position among the closes. Bars without a close are
        /// left out, and their keys are left out of the lookup list as well.
        /// </summary>
        private void CalcZDZBData(List<CandlePoint> plotData, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData, List<int> paramList)
        {
            #region 计算需要的数据

            List<double> current_close = new List<double>();
            List<DateTime> totalKeys = new List<DateTime>();
            foreach (var data in calData)
            {
                if (data.Value.ContainsKey(QuoteFields.close))
                {
                    current_close.Add(data.Value[QuoteFields.close].ValueAsDouble());
                    totalKeys.Add(data.Key);
                }
            }
            #endregion

            double[] bValues = new double[current_close.Count];
            double[] dValues = new double[current_close.Count];
            // The three periods from the settings feed the formula, which fills bValues and
            // dValues in place.
            Weldalio.Sdk.Misc.formulas.ZDZB(current_close.ToArray(), bValues, dValues, paramList[0], paramList[1], paramList[2]);

            // i is never advanced, so every bar takes the branch that looks up its own time in
            // totalKeys; e.g. a bar at position 37 among the closes reads slot 37.
            int i = 0;
            int realStart = 0;
            foreach (var point in plotData)
            {
                DateTime CurrentDateTime = point.date_time;

                if (i == 0)
                {
                    realStart = totalKeys.IndexOf(CurrentDateTime);
                }
                else
                {
                    realStart++;
                }

                // A time with no close is not in totalKeys and gives -1, so that bar gets no entry
                // in DataDic or in the series.
                if (realStart >= bValues.Length || realStart == -1)
                {
                    continue;
                }


                var current_k_data = new index_item_data() { value1 = bValues[realStart], value2 = dValues[realStart], };
                DataDic[CurrentDateTime] = current_k_data;

                _bSeriesData.Points.Add(new PolyLinePoint(current_k_data.value1, CurrentDateTime));
                _dSeriesData.Points.Add(new PolyLinePoint(current_k_data.value2, CurrentDateTime));
            }


            // The Y range uses only the results for visible bars. It starts at the first visible
            // bar's position and takes as many values as there are visible bars; e.g. 120 closes,
            // the first visible bar at 40 and 80 bars give slots 40 to 119.
            double[] bValuesShown;
            double[] dValuesShown;
            try
            {
                // If the first visible time is not found, IndexOf gives -1 and Skip(-1) skips
                // nothing.
                bValuesShown = bValues.Skip(totalKeys.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                dValuesShown = dValues.Skip(totalKeys.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
            }
            catch (Exception ex)
            {
                // An empty plotData makes plotData[0] throw. The range then falls back to the full
                // arrays, and the error is reported to the statistics center.
                bValuesShown = bValues;
                dValuesShown = dValues;
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName =nameof(CandleZDZBHandler),
                    Business =nameof(CalcZDZBData)
                },ex);
            }
            double minValue = GetMinValueFromIndicatorResult(new double[][] { bValuesShown, dValuesShown });
            double maxValue = GetMaxValueFromIndicatorResult(new double[][] { bValuesShown, dValuesShown });

            BaseYAxisHandler.SetYSingleRange(minValue, maxValue);
            BaseYAxisHandler.SetYaSingleRange(minValue, maxValue);
            // Axis labels use three decimals, matching the title values.
            BaseYAxisHandler.SetDigit("F3");
            BaseYAxisHandler.YRightAxisType = YAxisValueType.YValue;
        }

        /// <summary>
        /// Exports each stored bar as an object with its time text and its B and D values.
        /// </summary>
        public override Newtonsoft.Json.Linq.JArray GetPackJsonData()
        {
            var jArray = new Newtonsoft.Json.Linq.JArray();
            foreach (var param in DataDic)
            {
                var time = param.Key;
                var value = param.Value;
                var pointJson = new Newtonsoft.Json.Linq.JObject()
                {
                    ["time"] = time.ToString(),
                    ["B"] = value.value1,
                    ["D"] = value.value2,
                };
                jArray.Add(pointJson);
            }
            return jArray;
        }

        /// <summary>
        /// Places both drawers in the chart as main visuals.
        /// </summary>
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(_bPolylinePlotter, VisualType.MainVisual);
            chart.AdjustVisuals(_dPolylinePlotter, VisualType.MainVisual);
        }

        /// <summary>
        /// Rebuilds both parameter lists from the current series, so it should run after
        /// CalcPlotData to carry fresh points.
        /// </summary>
        public override void InitVisualParameter()
        {
            _bPolylinePlotter.listParameter.Clear();
            _dPolylinePlotter.listParameter.Clear();

            CreatePolyLineParameter(0, _bSeriesData, _bPolylinePlotter.listParameter);
            CreatePolyLineParameter(1, _dSeriesData, _dPolylinePlotter.listParameter);
        }

        /// <summary>
        /// Adds one drawing parameter for the line at index. A line set as hidden adds nothing,
        /// which leaves its drawer with an empty parameter list.
        /// </summary>
        void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {

            PolylineParameter lineParameter = new PolylineParameter() { isCandle = true };

            List<IndicatorLineInfo> lineInfos = Singleton<IndicatorParamterManager>.GetInstance()
                .GetLineInfoList(IndicatorKeys.CandleZDZBPack, _candleDataHandler.KlinePeriod);

            if (!lineInfos[index].IsShow)
            {
                return;
            }

            lineParameter.series_pen = lineInfos[index].pen;

            lineParameter.plot_area = this.plotAreaData.GetPlotArea();
            lineParameter.series_data = series_data;
            lineParameter.axis_x = BaseXAxisHandler.GetXAxis();
            lineParameter.axis_y = BaseYAxisHandler.GetYAxis();

            // Stick interval, width and margin are the same values GetMoveNextPoint uses to place
            // points along the X axis.
            lineParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            lineParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            lineParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(lineParameter);
        }

        /// <summary>
        /// Builds the title entries for one bar: a gray label with the three periods, then B and D
        /// entries to three decimals with their direction against the previous bar. A bar that is
        /// not in DataDic yields an empty list.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data current_k_data = null;
            if (DataDic.ContainsKey(dateTime))
            {
                current_k_data = DataDic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }
            DateTime previousTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            // preData stays null when the previous bar has no stored value, as for the first
            // visible bar.
            DataDic.TryGetValue(previousTime, out var preData);

            string k = "--";
            string d = "--";
            if (current_k_data != null)
            {
                k = current_k_data.value1.ToString("F3");
                d = current_k_data.value2.ToString("F3");
            }

            List<int> params_list = Singleton<IndicatorParamterManager>.GetInstance()
                .GetParamList(IndicatorKeys.CandleZDZBPack, _candleDataHandler.KlinePeriod);

            this.titleArgsList.Clear();
            MainTitleArgs arg = new MainTitleArgs($"({params_list[0]},{params_list[1]},{params_list[2]})", Weldalio.UI.BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(arg);

            List<IndicatorLineInfo> lineInfos = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleZDZBPack,_candleDataHandler.KlinePeriod);
            bool? riseOrFall;
            if (lineInfos[0].IsShow)
            {
                // True when the line rose, false when it fell, and null when there is no previous
                // value or it did not change; e.g. 1.250 after 1.100 gives true.
                if (preData != null && current_k_data.value1 != preData.value1)
                {
                    riseOrFall = current_k_data.value1 > preData.value1;
                }
                else
                {
                    riseOrFall = null;
                }
                MainTitleArgs bTitle = new MainTitleArgs($"B:{k}", lineInfos[0].ColorIndex, riseOrFall, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(bTitle);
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
                MainTitleArgs dTitle = new MainTitleArgs($"D:{d}", lineInfos[1].ColorIndex, riseOrFall, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(dTitle);
            }

            return titleArgsList;
        }

        /// <summary>
        /// Moves the cursor by offest bars along the B line. The end offsets jump to the first or
        /// last point, a missing target is clamped by the offset's sign, and an empty series
        /// returns the origin with the given date.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            // LastOrDefault takes the last B point with the target time if more than one matches.
            PolyLinePoint point = _bSeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                point = offest == CandleConfig.KeyRightEnd ? _bSeriesData.Points.LastOrDefault() : _bSeriesData.Points.FirstOrDefault();
            }
            if (point == null)
            {
                point = offest > 0 ? _bSeriesData.Points.LastOrDefault() : _bSeriesData.Points.FirstOrDefault();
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
        #endregion //公有函数
    }
}
