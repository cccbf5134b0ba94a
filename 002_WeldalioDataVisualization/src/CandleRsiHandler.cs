/*
 * Computes three RSI lines from close prices and prepares them for drawing on a candle chart
 * panel. CalcPlotData clears the earlier results. InitPreData then fetches enough cached quotes to
 * cover the longest of the three periods plus extra history, runs the formula once and stores the
 * values for each plotted date in rsi_dic. CalcRsiData copies those values into three polyline
 * data sets in candle order and sets the Y range from their extremes. InitVisualParameter,
 * GetTitleInfoDataSet and GetMoveNextPoint then read the data sets and rsi_dic for drawing, for
 * the title bar and for cursor moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;
using System.Windows;

namespace Weldalio.DataVisualization
{
    internal class CandleRsiHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Extremes of every non-NaN value across the three lines; CalcRsiData sets them and then
        /// replaces them with the result of ConvertMinMaxY.
        /// </summary>
        public double highest;
        public double lowest;

        /// <summary>
        /// Created once and refilled in place, so the drawing parameters keep pointing at the
        /// current points.
        /// </summary>
        public PolyLineDataSet rsi6_series_data = new PolyLineDataSet();
        public PolyLineDataSet rsi12_series_data = new PolyLineDataSet();
        public PolyLineDataSet rsi24_series_data = new PolyLineDataSet();

        public IPolyLineVisual rsi6poLyLinePlotter = new PolyLineVisual();
        public IPolyLineVisual rsi12poLyLinePlotter = new PolyLineVisual();
        public IPolyLineVisual rsi24poLyLinePlotter = new PolyLineVisual();

        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        /// <summary>
        /// Maps each plotted date to value1, value2 and value3, taken from out24, out12 and out6 in
        /// that order; InitPreData fills it, and CalcRsiData and the title read it.
        /// </summary>
        private Dictionary<DateTime, index_item_data> rsi_dic = new Dictionary<DateTime, index_item_data>();

        public CandleRsiHandler(ICandleInnerDataProvider candleDataHandler)
            : base(candleDataHandler)
        {
            // Adds the three plotters to the base class's visual list.
            visualList.Add(rsi6poLyLinePlotter);
            visualList.Add(rsi12poLyLinePlotter);
            visualList.Add(rsi24poLyLinePlotter);
            _candleDataHandler = candleDataHandler;
        }

        /// <summary>
        /// Only the drawing parameters are dropped; the points and rsi_dic are cleared by
        /// CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            rsi6poLyLinePlotter.listParameter.Clear();
            rsi12poLyLinePlotter.listParameter.Clear();
            rsi24poLyLinePlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            rsi6_series_data.Points.Clear();
            rsi12_series_data.Points.Clear();
            rsi24_series_data.Points.Clear();
            // Cleared before the empty check, so with no candles the indicator shows nothing
            // rather than earlier results.
            rsi_dic.Clear();
            CandleLineDataSet plotData = _candleDataHandler.GetCandleSeriesData();
            if (plotData == null || plotData.points == null || plotData.points.Count == 0)
                return;

            // Must run before CalcRsiData, which reads rsi_dic for every candle.
            InitPreData();

            CalcRsiData(plotData);
        }

        private void InitPreData()
        {
            CandleLineDataSet plotData = _candleDataHandler.GetCandleSeriesData();
            if (plotData == null || plotData.points == null || plotData.points.Count == 0)
                return;
            // plot_start_date marks the first visible candle; earlier quotes only feed the
            // formula.
            DateTime plot_start_date = plotData.points[0].date_time;

            var paramters = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleRsiPack, _candleDataHandler.KlinePeriod);
            // The cache request covers the longest period plus additionCount extra entries; with
            // periods 6, 12 and 24 it asks for 24 + additionCount entries.
            int maxDay = Math.Max(paramters[0], paramters[1]);
            maxDay = Math.Max(maxDay, paramters[2]);
            Dictionary<DateTime, Dictionary<Field, Core.FieldValue>> dataQuote = _candleDataHandler.GetPartialCacheData(maxDay + additionCount);

            List<double> priceList = new List<double>();
            foreach (var item in dataQuote)
            {
                // Every cached entry is expected to carry a close; the indexer throws for an entry
                // without one.
                double close_value = item.Value[QuoteFields.close].ValueAsDouble();
                priceList.Add(close_value);
            }
            double[] close_array = priceList.ToArray();

            double[] out6 = new double[priceList.Count];
            double[] out12 = new double[priceList.Count];
            double[] out24 = new double[priceList.Count];
            // The outputs go in as out24, out12 and out6. The rest of the class pairs them, in
            // that order, with parameters 0, 1 and 2 and with value1, value2 and value3.
            formulas.get_rsi_data(
                close_array,
                out24,
                out12,
                out6,
                paramters[0],
                paramters[1],
                paramters[2]
                );
            // index counts every quote, including those before plot_start_date, so it stays the
            // position in the output arrays. For example, with 40 quotes of which 30 come before
            // the first candle, the first stored value is at index 30.
            int index = 0;
            foreach (var item in dataQuote)
            {
                var date = item.Key;
                if (date < plot_start_date)
                    index++;
                else
                {
                    var values = new index_item_data
                    {
                        value1 = out24[index],
                        value2 = out12[index],
                        value3 = out6[index]
                    };
                    rsi_dic[date] = values;
                    index++;
                }
            }

        }

        public void CalcRsiData(CandleLineDataSet candleSeriesData)
        {
            highest = double.MinValue;
            lowest = double.MaxValue;

            foreach (var item in candleSeriesData.points)
            {
                DateTime time = item.date_time;
                // Each candle date must be present in rsi_dic; the indexer throws
                // KeyNotFoundException when one is missing.
                var data = rsi_dic[time];
                // rsi6_series_data gets value1, rsi12 gets value2 and rsi24 gets value3;
                // GetMoveNextPoint follows only the first of these.
                rsi6_series_data.Points.Add(new PolyLinePoint(data.value1, time));
                rsi12_series_data.Points.Add(new PolyLinePoint(data.value2, time));
                rsi24_series_data.Points.Add(new PolyLinePoint(data.value3, time));
                // NaN values are still added as points but are left out of the range.
                if (!double.IsNaN(data.value1))
                {
                    highest = Math.Max(highest, data.value1);
                    lowest = Math.Min(lowest, data.value1);
                }
                if (!double.IsNaN(data.value2))
                {
                    highest = Math.Max(highest, data.value2);
                    lowest = Math.Min(lowest, data.value2);
                }
                if (!double.IsNaN(data.value3))
                {
                    highest = Math.Max(highest, data.value3);
                    lowest = Math.Min(lowest, data.value3);
                }
            }
            // If every value is NaN, lowest and highest reach ConvertMinMaxY still at
            // double.MaxValue and double.MinValue.
            ConvertMinMaxY(lowest, highest, out lowest, out highest);
            BaseYAxisHandler.SetYSingleRange(lowest, highest);

            // The same converted range goes to both Y axis setters.
            BaseYAxisHandler.SetYaSingleRange(lowest, highest);
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(rsi6poLyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(rsi12poLyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(rsi24poLyLinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            rsi6poLyLinePlotter.listParameter.Clear();
            rsi12poLyLinePlotter.listParameter.Clear();
            rsi24poLyLinePlotter.listParameter.Clear();
            // Indexes 0, 1 and 2 pick each line's pen and visibility from the line settings.
            CreatePolyLineParameter(0, rsi6_series_data, rsi6poLyLinePlotter.listParameter);
            CreatePolyLineParameter(1, rsi12_series_data, rsi12poLyLinePlotter.listParameter);
            CreatePolyLineParameter(2, rsi24_series_data, rsi24poLyLinePlotter.listParameter);
        }
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            PolylineParameter parameter = new PolylineParameter();
            parameter.isCandle = true;
            var lineInfo = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleRsiPack, _candleDataHandler.KlinePeriod);
            // A hidden line returns before anything is added, which leaves that plotter with no
            // parameter.
            if (!lineInfo[index].IsShow)
                return;
            parameter.series_pen = lineInfo[index].pen;
            parameter.plot_area = plotAreaData.GetPlotArea();
            parameter.series_data = series_data;
            parameter.axis_x = BaseXAxisHandler.GetXAxis();
            parameter.axis_y = BaseYAxisHandler.GetYAxis();
            parameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            parameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            parameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(parameter);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data data = null;
            // A date without a stored value gives an empty title list.
            if (rsi_dic.ContainsKey(dateTime))
            {
                data = rsi_dic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }

            // The previous bar's date comes from the X axis; if it has no entry, data_pre is null
            // and no trend flag is set.
            var pre_date = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            rsi_dic.TryGetValue(pre_date, out index_item_data data_pre);
            string first_line_text = "--";
            string second_line_text = "--";
            string third_line_text = "--";
            if (data != null)
            {
                first_line_text = data.value1.ToString("F2");
                second_line_text = data.value2.ToString("F2");
                third_line_text = data.value3.ToString("F2");
            }
            var paramterList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleRsiPack, _candleDataHandler.KlinePeriod);
            // titleArgsList is shared: each call clears it and returns the same instance.
            titleArgsList.Clear();
            {
                // The first entry lists the three periods, e.g. (6,12,24), in gray.
                var mainTitle = new MainTitleArgs(string.Format("({0},{1},{2})", paramterList[0], paramterList[1], paramterList[2]), BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
                titleArgsList.Add(mainTitle);
            }

            var lineInfo = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleRsiPack, _candleDataHandler.KlinePeriod);
            bool? area_cur = null;
            // 0-RSI
            if (lineInfo[0].IsShow)
            {
                // area_cur is true when the value rose against the previous bar, false when it
                // fell, and null when it is equal or there is no previous value; e.g. 55.20 after
                // 50.10 gives true.
                if (data_pre != null &&
                    data.value1 != data_pre.value1)
                {
                    area_cur = data.value1 > data_pre.value1;
                }
                else
                {
                    area_cur = null;
                }
                // The first line's title uses DefaultThickness, while the other two use
                // DefaultParamThickness.
                var mainTitle = new MainTitleArgs(string.Format("RSI{0}:{1}", paramterList[0], first_line_text), lineInfo[0].ColorIndex, area_cur, ChartHelpers.DefaultThickness);
                titleArgsList.Add(mainTitle);
            }
            // 1-RSI
            if (lineInfo[1].IsShow)
            {
                if (data_pre != null &&
                    data.value2 != data_pre.value2)
                {
                    area_cur = data.value2 > data_pre.value2;
                }
                else
                {
                    area_cur = null;
                }
                var mainTitle = new MainTitleArgs(string.Format("RSI{0}:{1}", paramterList[1], second_line_text), lineInfo[1].ColorIndex, area_cur, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(mainTitle);
            }
            // 2-RSI
            if (lineInfo[2].IsShow)
            {
                if (data_pre != null &&
                    data.value3 != data_pre.value3)
                {
                    area_cur = data.value3 > data_pre.value3;
                }
                else
                {
                    area_cur = null;
                }
                // The third line's title color comes from lineInfo.
                var mainTitle = new MainTitleArgs(string.Format("RSI{0}:{1}", paramterList[2], third_line_text), lineInfo[2].ColorIndex, area_cur, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(mainTitle);
            }

            return titleArgsList;
        }
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            // Find returns the first point at the target date; cursor moves follow the rsi6 series
            // only.
            var point = rsi6_series_data.Points.Find(p => p.DateTime == offestDate);
            // The end keys override the lookup and jump to the first or the last point.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                point = offest == CandleConfig.KeyRightEnd ? rsi6_series_data.Points.LastOrDefault() : rsi6_series_data.Points.FirstOrDefault();
            }
            // When the target date has no point, the move clamps to the last point for a positive
            // offset and to the first otherwise; with no points, the origin and the original date
            // are returned.
            if (point == null)
            {
                point = offest > 0 ? rsi6_series_data.Points.LastOrDefault() : rsi6_series_data.Points.FirstOrDefault();
                if (point == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }

            Point plotTopLeft = plotAreaData.GetPlotArea().TopLeft;
            var index = BaseXAxisHandler.GetXAxis().value_to_index(point.DateTime);
            var rateData = _candleDataHandler.GetCandleSeriesData();
            // x is the centre of the candle slot: with index 3, stickWidth 7, stickInterval 2,
            // left 10 and margin 5, x = 27 + 10 + 5 + 3 = 45.
            double x = index * (rateData.stickWidth + rateData.stickInterval) + plotTopLeft.X + rateData.leftDefaultMargin + (rateData.stickWidth - 1) / 2;
            // Screen Y grows downward, so a ratio of 0.25 in a plot 200 high with top 0 gives y =
            // 150.
            double y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value)) + plotTopLeft.Y;
            return new Tuple<Point, DateTime>(new Point(x, y), point.DateTime);
        }
    }
}
