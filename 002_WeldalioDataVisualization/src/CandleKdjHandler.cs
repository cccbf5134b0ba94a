/*
 * Computes the KDJ indicator for the visible candle range and shows it as three polylines (K, D,
 * J), plus title text and JSON. CalcPlotData empties the series and kdj_dic, then InitPreData
 * fetches extra history bars, runs formulas.kdj and keeps only the visible dates; CalcKdjData then
 * copies those values into the three series and sets the Y range. InitVisualParameter has to run
 * after CalcPlotData so that the plotters get filled series. GetTitleInfoDataSet, GetPackJsonData
 * and GetMoveNextPoint all read the same dictionary or K series. Periods and line settings come
 * from the IndicatorParamterManager singleton for the current kline period.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;
using Microsoft.Scripting.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


namespace Weldalio.DataVisualization
{
    class CandleKdjHandler : CandleIndicatorsBaseDataHandler
    {
        
        #region KdjInfo
        /// <summary>
        /// Point sets for K, D and J. CalcKdjData fills them; InitVisualParameter and
        /// GetMoveNextPoint read them.
        /// </summary>
        private PolyLineDataSet k_series_data = new PolyLineDataSet();
        private PolyLineDataSet d_series_data = new PolyLineDataSet();
        private PolyLineDataSet j_series_data = new PolyLineDataSet();

        /// <summary>
        /// The constructor registers these plotters in visualList. Their parameter lists are
        /// rebuilt by InitVisualParameter and emptied by ClearData.
        /// </summary>
        private IPolyLineVisual kpoLyLinePlotter = new PolyLineVisual();
        private IPolyLineVisual dpoLyLinePlotter = new PolyLineVisual();
        private IPolyLineVisual jpoLyLinePlotter = new PolyLineVisual();

        #endregion
        /// <summary>
        /// This one list is cleared and returned on every GetTitleInfoDataSet call, so a caller
        /// that keeps an earlier result will see it change.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        /// <summary>
        /// Keyed by candle date, holding value1 = K, value2 = D and value3 = J. It holds only dates
        /// at or after the first visible candle.
        /// </summary>
        private Dictionary<DateTime, index_item_data> kdj_dic = new Dictionary<DateTime, index_item_data>();
        public CandleKdjHandler(ICandleInnerDataProvider candleDataHandler)
            : base(candleDataHandler)
        {

            this.visualList.Add(kpoLyLinePlotter);
            this.visualList.Add(dpoLyLinePlotter);
            this.visualList.Add(jpoLyLinePlotter);
            this._candleDataHandler = candleDataHandler;
        }
        /// <summary>
        /// Only the plotter parameters are emptied. The series and kdj_dic stay as they are, so
        /// titles and JSON still return the last computed values.
        /// </summary>
        public override void ClearData()
        {
            kpoLyLinePlotter.listParameter.Clear();
            dpoLyLinePlotter.listParameter.Clear();
            jpoLyLinePlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Security calSecurity,bool isPush = false)
        {
            // The series are cleared before the empty-data check, so an empty candle set leaves no
            // stale lines behind.
            k_series_data.Points.Clear();
            d_series_data.Points.Clear();
            j_series_data.Points.Clear();
            kdj_dic.Clear();

            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            if (candleSeriesData == null || candleSeriesData.points == null || candleSeriesData.points.Count == 0)
            {
                return;
            }

            // This must run before CalcKdjData, which reads kdj_dic by indexer and throws if any
            // visible date is missing.
            InitPreData();
             
            CalcKdjData(candleSeriesData);
        }

        /// <summary>
        /// Refills kdj_dic, which CalcPlotData has just emptied. It fetches extra bars before the
        /// first visible candle so the formula has history to work from, then keeps only the
        /// visible dates.
        /// </summary>
        private void InitPreData()
        {
            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            if (candleSeriesData == null || candleSeriesData.points == null || candleSeriesData.points.Count == 0)
            {
                return;
            }

            DateTime firstDate = candleSeriesData.points[0].date_time;
            var paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleKdjPack, _candleDataHandler.KlinePeriod);
            // The fetch depth uses the largest of the three periods. For example, params (9,3,3)
            // give maxParam 9, so 9 + additionCount bars are requested.
            int maxParam = Math.Max(paramList[0], paramList[1]);
            maxParam = Math.Max(maxParam, paramList[2]);

            // allDic is enumerated twice, once here and once below. The index i is valid only
            // because both loops see the entries in the same order, which keeps the dates aligned
            // with the output arrays.
            var allDic = _candleDataHandler.GetPartialCacheData(maxParam + additionCount);
            List<double> close_values = new List<double>();
            List<double> high_values = new List<double>();
            List<double> low_values = new List<double>();
            foreach (var kvp in allDic)
            {
                var close = kvp.Value[(Field)QuoteFields.close].ValueAsDouble();
                var high = kvp.Value[(Field)QuoteFields.high].ValueAsDouble();
                var low = kvp.Value[(Field)QuoteFields.low].ValueAsDouble();
                // A missing high or low falls back to the close, so a bar with only a close price
                // still supplies all three inputs.
                if (double.IsNaN(high))
                {
                    high = close;
                }
                if (double.IsNaN(low))
                {
                    low = close;
                }
                close_values.Add(close);
                high_values.Add(high);
                low_values.Add(low);
            }
            // The output arrays match the input length. formulas.kdj writes into them in place,
            // one value per fetched bar.
            var k_values = new double[close_values.Count];
            var d_values = new double[close_values.Count];
            var j_values = new double[close_values.Count];
            formulas.kdj(high_values.ToArray(), low_values.ToArray(), close_values.ToArray(), (int)paramList[0], (int)paramList[1], (int)paramList[2], k_values, d_values, j_values);

            var i = 0;
            foreach (var kvp in allDic)
            {
                var date = kvp.Key;
                // Bars before the first visible candle are warm-up history. They are skipped, but
                // i still advances. With 12 warm-up bars, the first stored entry reads
                // k_values[12].
                if (date < firstDate)
                {
                    i++;
                    continue;
                }
                index_item_data kdj_item = new index_item_data()
                {
                    value1 = k_values[i],
                    value2 = d_values[i],
                    value3 = j_values[i],
                };
                // Assigning through the indexer overwrites a repeated date instead of throwing.
                kdj_dic[date] = kdj_item;
                i++;
            }
        }

        public override JArray GetPackJsonData()
        {
            JArray jsonArray = new JArray();

            // The output follows the dictionary's enumeration order. The time uses
            // DateTime.ToString, so its format follows the current culture.
            foreach (var item in kdj_dic)
            {
                var date = item.Key;
                var kdj_item = item.Value;
                JObject jsonObject = new JObject
                {
                    ["time"] = date.ToString(),
                    ["k"] = kdj_item.value1,
                    ["d"] = kdj_item.value2,
                    ["j"] = kdj_item.value3,
                };
                jsonArray.Add(jsonObject);
            }

            return jsonArray;
        }

        public void CalcKdjData(CandleLineDataSet candleSeriesData)
        {
            // The extremes start at the opposite limits. If every value is NaN, the Y range is set
            // to (MaxValue, MinValue).
            double highest = double.MinValue;
            double lowest = double.MaxValue;
            foreach (var candlePoint in candleSeriesData.points)
            {
                DateTime date_time = candlePoint.date_time;

                // The indexer throws KeyNotFoundException for any visible candle date that
                // InitPreData did not store.
                index_item_data kdj_item = kdj_dic[date_time];

                k_series_data.Points.Add(new PolyLinePoint(kdj_item.value1, date_time));
                d_series_data.Points.Add(new PolyLinePoint(kdj_item.value2, date_time));
                j_series_data.Points.Add(new PolyLinePoint(kdj_item.value3, date_time));

                if (!double.IsNaN(kdj_item.value1))
                {
                    highest = Math.Max(highest, kdj_item.value1);
                    lowest = Math.Min(lowest, kdj_item.value1);
                }

                if (!double.IsNaN(kdj_item.value2))
                {
                    highest = Math.Max(highest, kdj_item.value2);
                    lowest = Math.Min(lowest, kdj_item.value2);
                }

                if (!double.IsNaN(kdj_item.value3))
                {
                    highest = Math.Max(highest, kdj_item.value3);
                    lowest = Math.Min(lowest, kdj_item.value3);
                }
            }
            // K, D and J share one scale: both Y-range setters get the min and max over all three
            // non-NaN lines.
            BaseYAxisHandler.SetYSingleRange(lowest, highest);
            BaseYAxisHandler.SetYaSingleRange(lowest, highest);
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(kpoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(dpoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(jpoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            kpoLyLinePlotter.listParameter.Clear();
            dpoLyLinePlotter.listParameter.Clear();
            jpoLyLinePlotter.listParameter.Clear();

            // The index picks the line settings: 0 for K, 1 for D, 2 for J.
            CreatePolyLineParameter(0, k_series_data, kpoLyLinePlotter.listParameter);
            CreatePolyLineParameter(1, d_series_data, dpoLyLinePlotter.listParameter);
            CreatePolyLineParameter(2, j_series_data, jpoLyLinePlotter.listParameter);
        }

        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            PolylineParameter parameter = new PolylineParameter
            {
                isCandle = true
            };
            List<IndicatorLineInfo> lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleKdjPack, _candleDataHandler.KlinePeriod);
            // A hidden line adds no parameter, so its plotter keeps an empty list and draws
            // nothing.
            if (!lineInfoList[index].IsShow)
            {
                return;
            }
            parameter.series_pen = lineInfoList[index].pen;
            parameter.plot_area = plotAreaData.GetPlotArea();
            parameter.series_data = series_data;
            parameter.axis_x = BaseXAxisHandler.GetXAxis();
            parameter.axis_y = BaseYAxisHandler.GetYAxis();
            // The stick geometry is copied from the candle series so that polyline points line up
            // with the candle centres.
            parameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            parameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            parameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(parameter);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {

            index_item_data indexItem = null;
            // A date outside kdj_dic returns an empty list, which also drops the parameter header.
            if (kdj_dic.ContainsKey(dateTime))
            {
                indexItem = kdj_dic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }

            // The previous bar is found by a -1 step on the X axis. TryGetValue leaves
            // prevIndexItem null when that date has no entry, as happens for the first visible
            // candle.
            DateTime prevDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            kdj_dic.TryGetValue(prevDate, out var prevIndexItem);

            string valueK = "--";
            string valueD = "--";
            string valueJ = "--";
            if (indexItem != null)
            {
                valueK = indexItem.value1.ToString("F2");
                valueD = indexItem.value2.ToString("F2");
                valueJ = indexItem.value3.ToString("F2");
            }

            List<int> paramList = Singleton<IndicatorParamterManager>.GetInstance()
                                                                .GetParamList(IndicatorKeys.CandleKdjPack,_candleDataHandler.KlinePeriod);

            titleArgsList.Clear();
            // The gray header lists the three periods, for example "(9,3,3)".
            MainTitleArgs titleItem = new MainTitleArgs(string.Format("({0},{1},{2})", paramList[0], paramList[1], paramList[2]),BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(titleItem);
            List<IndicatorLineInfo> lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleKdjPack, _candleDataHandler.KlinePeriod);
            if (lineInfoList[0].IsShow)
            {
                // isIncrease is null when there is no previous value or the value is unchanged.
                // Otherwise it is true when the value rose, for example K 55.2 against a previous
                // 50.1. If either value is NaN, the inequality holds but the greater-than test
                // fails, so the result is false.
                bool? isIncrease = (indexItem != null && prevIndexItem != null && indexItem.value1 != prevIndexItem.value1) ? indexItem.value1 > prevIndexItem.value1 : null;
                MainTitleArgs titleK = new MainTitleArgs($"K:{valueK}", lineInfoList[0].ColorIndex, isIncrease,ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(titleK);
            }
            if (lineInfoList[1].IsShow)
            {
                bool? isIncrease = (indexItem != null && prevIndexItem != null && indexItem.value2 != prevIndexItem.value2) ? indexItem.value2 > prevIndexItem.value2 : null;
                MainTitleArgs titleD = new MainTitleArgs($"D:{valueD}", lineInfoList[1].ColorIndex, isIncrease, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(titleD);
            }
            if (lineInfoList[2].IsShow)
            {
                bool? isIncrease = (indexItem != null && prevIndexItem != null && indexItem.value3 != prevIndexItem.value3) ? indexItem.value3 > prevIndexItem.value3 : null;
                MainTitleArgs titleJ = new MainTitleArgs($"J:{valueJ}", lineInfoList[2].ColorIndex, isIncrease,ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(titleJ);
            }
          
            return titleArgsList;
        }

        /// <summary>
        /// Locates the K point offset bars away from date. The left and right end keys jump to the
        /// first or last point. A date not found is clamped to the last point for a positive offset
        /// and to the first otherwise. An empty series returns (0,0) with the input date.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis()
                                               .GetPerNextDate(date, offest);
            var item = k_series_data.Points.Find(x => x.DateTime == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                item = offest == CandleConfig.KeyRightEnd ? k_series_data.Points.LastOrDefault() : k_series_data.Points.FirstOrDefault();
            }
            if (item == null)
            {
                item = offest > 0 ? k_series_data.Points.LastOrDefault() : k_series_data.Points.FirstOrDefault();
                if (item == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }

            Point topPoint = plotAreaData.GetPlotArea().TopLeft;
            var cha = _candleDataHandler.GetCandleSeriesData();
            var index = BaseXAxisHandler.GetXAxis().value_to_index(item.DateTime, false);
            // x is the centre of the candle stick at that index. For example, index 3, width 7,
            // interval 2, plot left 10 and margin 5 give 27 + 10 + 5 + 3 = 45.
            double x = index * (cha.stickWidth + cha.stickInterval) + topPoint.X + cha.leftDefaultMargin + (cha.stickWidth - 1) / 2.0;
            var ratio = BaseYAxisHandler.GetYAxis().ConvertValueToRatio(item.Value, double.NaN, false);
            // The ratio is inverted because screen y grows downward. A ratio of 0.25 with height
            // 200 and top 0 gives y = 150.
            var y = (1 - ratio) * plotAreaData.PlotAreaHeight + topPoint.Y;

            return new Tuple<Point, DateTime>(new Point(x, y), item.DateTime);
        }
    }
}
