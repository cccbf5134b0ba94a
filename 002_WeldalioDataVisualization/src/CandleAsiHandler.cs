/*
 * Computes ASI and ASIT values for the candle chart's plotted bars and serves them for drawing,
 * title text and crosshair movement. CalcPlotData calls InitPreData, which reads quote rows from
 * the candle provider's partial cache, runs formulas.asi over aligned close/high/low/open arrays
 * and stores the results by date in asi_dic. CalcPlotData then builds one point per plotted bar
 * and sets the Y range. InitVisualParameter hands the filled data sets and axes to the two
 * plotters. GetTitleInfoDataSet and GetMoveNextPoint read asi_dic and the ASI series left by the
 * last calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Holds the ASI and ASIT lines.
    /// </summary>
    public class CandleAsiHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Rebuilt on each CalcPlotData with one point per plotted bar, in plotted order.
        /// </summary>
        private PolyLineDataSet asi_series_data = new PolyLineDataSet();
        private PolyLineDataSet asit_series_data = new PolyLineDataSet();

        /// <summary>
        /// Registered in visualList by the constructor and with the chart in InitVisual;
        /// InitVisualParameter refills their parameter lists.
        /// </summary>
        private IPolyLineVisual asiPolyLinePlotter = new PolyLineVisual();
        private IPolyLineVisual asitPolyLinePlotter = new PolyLineVisual();
        /// <summary>
        /// Shared between calls. GetTitleInfoDataSet returns this instance, so a caller's list is
        /// cleared by the next request.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        /// <summary>
        /// ASI (value1) and ASIT (value2) by date, stored only for dates at or after the first
        /// plotted bar.
        /// </summary>
        private SortedDictionary<DateTime, index_item_data> asi_dic = new SortedDictionary<DateTime, index_item_data>();

        public CandleAsiHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            this.visualList.Add(this.asiPolyLinePlotter);
            this.visualList.Add(this.asitPolyLinePlotter);
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            this.asi_series_data.Points.Clear();
            this.asit_series_data.Points.Clear();
            this.asi_dic.Clear();

            var plotData = this._candleDataHandler.GetCandleSeriesData();
            // With no plotted points, the series and asi_dic stay empty and the Y range keeps its
            // previous setting.
            if (plotData == null || plotData.points == null || plotData.points.Count == 0) return;

            // This must run first: the loop below reads asi_dic by every plotted date and throws
            // KeyNotFoundException if a date is missing.
            this.InitPreData();

            // Both bounds start at 0, so the range always includes zero; values from 120 to 340
            // give a range of 0 to 340. NaN values are skipped.
            double minValue = 0,
                maxValue = 0;
            foreach (var item in plotData.points)
            {
                var date = item.date_time;
                var data = this.asi_dic[date];
                this.asi_series_data.Points.Add(new PolyLinePoint(data.value1, date));
                this.asit_series_data.Points.Add(new PolyLinePoint(data.value2, date));

                if (!double.IsNaN(data.value1))
                {
                    maxValue = Math.Max(maxValue, data.value1);
                    minValue = Math.Min(minValue, data.value1);
                }

                if (!double.IsNaN(data.value2))
                {
                    maxValue = Math.Max(maxValue, data.value2);
                    minValue = Math.Min(minValue, data.value2);
                }
            }

            this.BaseYAxisHandler.SetYSingleRange(minValue, maxValue);
            this.BaseYAxisHandler.SetYaSingleRange(minValue, maxValue);
        }

        private void InitPreData()
        {
            var plotData = this._candleDataHandler.GetCandleSeriesData();
            if (plotData == null || plotData.points == null || plotData.points.Count == 0) return;

            var firstPoint = plotData.points[0].date_time;

            var paramlist = Singleton<IndicatorParamterManager>.GetInstance()
              .GetParamList(IndicatorKeys.CandleAsiPack, this._candleDataHandler.KlinePeriod);

            // The cache request uses the larger of the two configured parameters, for example 26
            // when they are 26 and 10.
            var key = Math.Max(paramlist[0], paramlist[1]);
            var plot_data = this._candleDataHandler.GetPartialCacheData(key);
            var closeList = new List<double>();
            var highList = new List<double>();
            var lowList = new List<double>();
            var openList = new List<double>();
            foreach (var item in plot_data)
            {
                double close = item.Value[QuoteFields.close].ValueAsDouble();
                double high = item.Value[QuoteFields.high].ValueAsDouble();
                double low = item.Value[QuoteFields.low].ValueAsDouble();
                double open = item.Value[QuoteFields.open].ValueAsDouble();
                // A missing low is replaced by the close of the same row when that close exists,
                // so a NaN low with a close of 10.5 becomes 10.5.
                if (double.IsNaN(low) && !double.IsNaN(close))
                {
                    low = close;
                }

                closeList.Add(close);
                highList.Add(high);
                lowList.Add(low);
                openList.Add(open);
            }

            var nGET = new double[closeList.Count];
            var nCAL = new double[closeList.Count];

            // formulas.asi fills nGET and nCAL in place, one value per cached row, in cache order.
            formulas.asi(closeList.ToArray(), highList.ToArray(), lowList.ToArray(), openList.ToArray(), nGET, nCAL, paramlist[0],
              paramlist[1]);

            // i counts every cached row, including skipped ones, which keeps nGET[i] aligned with
            // the row's date. With 30 rows before the first plotted bar, that bar gets nGET[30]
            // and nCAL[30].
            var i = 0;
            foreach (var keyvaluepair in plot_data)
            {
                var date_time = keyvaluepair.Key;
                // Earlier rows only feed the calculation and get no dictionary entry.
                if (date_time < firstPoint)
                {
                    i = i + 1;
                    continue;
                }

                var data = new index_item_data {value1 = nGET[i], value2 = nCAL[i]};
                this.asi_dic[date_time] = data;
                i = i + 1;
            }
        }

        /// <summary>
        /// Clears only the drawing parameters; the series and asi_dic keep their values.
        /// </summary>
        public override void ClearData()
        {
            this.asiPolyLinePlotter.listParameter.Clear();
            this.asitPolyLinePlotter.listParameter.Clear();
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // Steps offest positions along the X axis, then looks for the ASI point on that date.
            // The end keys override this with the first or last point.
            var offestDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var viewPoint = this.asi_series_data.Points.Find(p => p.DateTime == offestDate);

            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                viewPoint = offest == CandleConfig.KeyRightEnd
                  ? this.asi_series_data.Points.LastOrDefault()
                  : this.asi_series_data.Points.FirstOrDefault();
            }

            // 如果拿不到点,切换坐标类型会拿不到当前偏移的点,需要获取最后一个点
            if (viewPoint == null)
            {
                // When no point matches, moving right takes the last point and moving left takes
                // the first. An empty series returns (0,0) with the given date.
                viewPoint = offest > 0 ? this.asi_series_data.Points.LastOrDefault() : this.asi_series_data.Points.FirstOrDefault();
                if (viewPoint == null)
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
            }

            var plot_area = this.plotAreaData.GetPlotArea().TopLeft;

            var value_index = this.BaseXAxisHandler.GetXAxis().value_to_index(viewPoint.DateTime);

            var candleSeriesData = this._candleDataHandler.GetCandleSeriesData();
            // Uses the same layout as the candles: bar index times stick pitch, plus the plot's
            // left edge, the margin and half a stick width.
            var position_x = value_index * (candleSeriesData.stickWidth + candleSeriesData.stickInterval) + plot_area.X +
                             candleSeriesData.leftDefaultMargin + (candleSeriesData.stickWidth - 1) / 2;
            // The axis ratio is inverted because screen y increases downward, so a ratio of 1
            // lands on the top of the plot.
            var position_y = this.plotAreaData.PlotAreaHeight *
                               (1.0 - this.BaseYAxisHandler.GetYAxis().ConvertValueToRatio(viewPoint.Value)) +
                             plot_area.Y;


            return new Tuple<Point, DateTime>(new Point(position_x, position_y), viewPoint.DateTime);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            this.titleArgsList.Clear();

            index_item_data current_item_data = null;
            // A date without a stored value produces an empty list.
            if (this.asi_dic.ContainsKey(dateTime))
            {
                current_item_data = this.asi_dic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }

            // The previous bar comes from stepping back one position on the X axis. If asi_dic has
            // no entry for it, both direction flags stay null.
            var preDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            this.asi_dic.TryGetValue(preDate, out index_item_data pre_item_data);
            var asiText = "--";
            var asitText = "--";
            if (current_item_data != null)
            {
                asiText = current_item_data.value1.ToString("F2");
                asitText = current_item_data.value2.ToString("F2");
            }

            var parameter = Singleton<IndicatorParamterManager>.GetInstance()
              .GetParamList(IndicatorKeys.CandleAsiPack, this._candleDataHandler.KlinePeriod);

            this.titleArgsList.Clear();

            // The parameter entry shows both configured values, for example "(26,10)".
            var paramArgs = new MainTitleArgs(string.Format("({0},{1})", parameter[0], parameter[1]), BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            this.titleArgsList.Add(paramArgs);

            var lineInfoList = Singleton<IndicatorParamterManager>.GetInstance()
              .GetLineInfoList(IndicatorKeys.CandleAsiPack, this._candleDataHandler.KlinePeriod);

            if (lineInfoList[0].IsShow)
            {
                bool? isAdd;
                // True if ASI rose from the previous bar, false if it fell, and null if it is
                // equal or there is no previous value. For example, 52.4 after 50.1 gives true.
                if (pre_item_data != null && current_item_data.value1 != pre_item_data.value1)
                {
                    isAdd = current_item_data.value1 > pre_item_data.value1;
                }
                else
                {
                    isAdd = null;
                }

                var asiArgs = new MainTitleArgs("ASI:" + asiText, lineInfoList[0].ColorIndex, isAdd, ChartHelpers.DefaultParamThickness);
                this.titleArgsList.Add(asiArgs);
            }

            if (lineInfoList[1].IsShow)
            {
                bool? isAdd;
                // ASIT follows the same rule using value2.
                if (pre_item_data != null && current_item_data.value2 != pre_item_data.value2)
                {
                    isAdd = current_item_data.value2 > pre_item_data.value2;
                }
                else
                {
                    isAdd = null;
                }

                var asitArgs = new MainTitleArgs("ASIT:" + asitText, lineInfoList[1].ColorIndex, isAdd, ChartHelpers.DefaultParamThickness);
                this.titleArgsList.Add(asitArgs);
            }

            return this.titleArgsList;
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(this.asiPolyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(this.asitPolyLinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            this.asiPolyLinePlotter.listParameter.Clear();
            this.asitPolyLinePlotter.listParameter.Clear();
            // Index 0 is the ASI line and index 1 the ASIT line in the configured line info list.
            this.CreatePolyLineParameter(0, this.asi_series_data, this.asiPolyLinePlotter.listParameter);
            this.CreatePolyLineParameter(1, this.asit_series_data, this.asitPolyLinePlotter.listParameter);
        }

        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            var parameter = new PolylineParameter {isCandle = true};
            var lineInfos = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleAsiPack, this._candleDataHandler.KlinePeriod);
            // A hidden line adds nothing, leaving that plotter with an empty parameter list.
            if (!lineInfos[index].IsShow) return;
            parameter.series_pen = lineInfos[index].pen;
            // Layout values are read at this call from the plot area, the axes and the candle
            // series data.
            parameter.plot_area = this.plotAreaData.GetPlotArea();
            parameter.series_data = series_data;
            parameter.axis_x = this.BaseXAxisHandler.GetXAxis();
            parameter.axis_y = this.BaseYAxisHandler.GetYAxis();
            parameter.stickInterval = this._candleDataHandler.GetCandleSeriesData().stickInterval;
            parameter.stickWidth = this._candleDataHandler.GetCandleSeriesData().stickWidth;
            parameter.leftDefaultMargin = this._candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(parameter);
        }
    }
}
