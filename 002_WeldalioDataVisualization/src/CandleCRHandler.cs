/*
 * Computes a CR line and four companion lines for a candle chart pane and turns them into polyline
 * visuals, title text and cursor positions. CalcPlotData reads close, high and low for every bar
 * of the calculation data and hands them to formulas.CR with five parameters. It then keeps only
 * the values of the plotted bars, in five point series and a date-keyed map, and sets the Y range
 * from that visible window. InitVisualParameter builds the drawing parameters from those series
 * and the current axes, so it gives current lines only after CalcPlotData has run.
 * GetTitleInfoDataSet and GetMoveNextPoint read the same map and series to label a bar and to
 * locate it in pixels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;
using System.Windows;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Positions 0 to 4 stand for the CR line and the four averages, in the same order in the
    /// plotters, the series, the line settings and the title entries.
    /// </summary>
    public class CandleCRHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// CR线数据
        /// </summary>
        private readonly PolyLineDataSet _crSeriesData = new PolyLineDataSet();

        /// <summary>
        /// CR线均线1数据
        /// </summary>
        private readonly PolyLineDataSet _crMa1SeriesData = new PolyLineDataSet();

        /// <summary>
        /// CR线均线2数据
        /// </summary>
        private readonly PolyLineDataSet _crMa2SeriesData = new PolyLineDataSet();

        /// <summary>
        /// CR线均线3数据
        /// </summary>
        private readonly PolyLineDataSet _crMa3SeriesData = new PolyLineDataSet();

        /// <summary>
        /// CR线均线4数据
        /// </summary>
        private readonly PolyLineDataSet _crMa4SeriesData = new PolyLineDataSet();

        /// <summary>
        /// CRLine Visual
        /// </summary>
        private readonly IPolyLineVisual _crPolylinePlotter = new PolyLineVisual();

        /// <summary>
        /// CRLine MA1 Visual
        /// </summary>
        private readonly IPolyLineVisual _crMa1PolylinePlotter = new PolyLineVisual();

        /// <summary>
        /// CRLine MA2 Visual
        /// </summary>
        private readonly IPolyLineVisual _crMa2PolylinePlotter = new PolyLineVisual();

        /// <summary>
        /// CRLine MA3 Visual
        /// </summary>
        private readonly IPolyLineVisual _crMa3PolylinePlotter = new PolyLineVisual();

        /// <summary>
        /// CRLine MA4 Visual
        /// </summary>
        private readonly IPolyLineVisual _crMa4PolylinePlotter = new PolyLineVisual();

        /// <summary>
        /// Holds the five values of each plotted bar, keyed by its date, and is refilled by each
        /// CalcPlotData; title lookups for dates outside the last plotted window find nothing.
        /// </summary>
        private readonly Dictionary<DateTime, index_item_data> DataDic =
            new Dictionary<DateTime, index_item_data>();

        /// <summary>
        /// Reused across calls: GetTitleInfoDataSet clears and refills it and returns this same
        /// instance, so a list returned earlier changes on the next call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList =
            new List<MainTitleArgs>();

        /// <summary>
        /// 使用K线数据提供者初始化
        /// </summary>
        /// <param name="candleDataHandler"></param>
        public CandleCRHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            // Registers the five plotters with the base list in the 0 to 4 order that
            // InitVisualParameter and the line settings use.
            visualList.Add(this._crPolylinePlotter);
            visualList.Add(this._crMa1PolylinePlotter);
            visualList.Add(this._crMa2PolylinePlotter);
            visualList.Add(this._crMa3PolylinePlotter);
            visualList.Add(this._crMa4PolylinePlotter);
            // Kept for later reads of KlinePeriod and the candle stick geometry.
            _candleDataHandler = candleDataHandler;
        }

        /// <summary>
        /// Only the drawing parameters are dropped; the series and DataDic keep their values, so
        /// titles still read the old numbers until CalcPlotData runs again.
        /// </summary>
        public override void ClearData()
        {
            this._crPolylinePlotter.listParameter.Clear();
            this._crMa1PolylinePlotter.listParameter.Clear();
            this._crMa2PolylinePlotter.listParameter.Clear();
            this._crMa3PolylinePlotter.listParameter.Clear();
            this._crMa4PolylinePlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            this._crSeriesData.Points.Clear();
            this._crMa1SeriesData.Points.Clear();
            this._crMa2SeriesData.Points.Clear();
            this._crMa3SeriesData.Points.Clear();
            this._crMa4SeriesData.Points.Clear();
            DataDic.Clear();
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData;
            CandleLineDataSet plotData;
            List<int> paramList;
            // Nothing is plotted when the data or parameters are not usable; the series and the
            // date map were already cleared above, so the pane then draws empty.
            if (!this.IsDataLegalWithParamsList(IndicatorKeys.CandleCRPack, out calData, out plotData, out paramList) || calData == null || plotData == null)
            {
                return;
            }

            // plotData.points are the bars on screen, while calData covers the whole calculation
            // range in ascending date order because it is a SortedDictionary.
            CalcCRData(plotData.points, calData, paramList);
        }

        /// <summary>
        /// 获取CR指标的数据数组
        /// </summary>
        private void CalcCRData(List<CandlePoint> plotData,
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData, List<int> paramList)
        {

            // A bar missing close, high or low holds NaN in that list, so the three lists stay
            // aligned with each other and with the calculation keys.
            var calClose = new List<double>();
            var calHigh = new List<double>();
            var CalLow = new List<double>();
            // Walks the sorted keys, so list position n matches the n-th key of calData.Keys,
            // which the date-to-index mapping below depends on.
            foreach (var time_data in calData)
            {
                var quoteMap = time_data.Value;
                if (quoteMap.ContainsKey(QuoteFields.close))
                {
                    calClose.Add(quoteMap[QuoteFields.close].ValueAsDouble());
                }
                else
                {
                    calClose.Add(double.NaN);
                }
                if (quoteMap.ContainsKey(QuoteFields.high))
                {
                    calHigh.Add(quoteMap[QuoteFields.high].ValueAsDouble());
                }
                else
                {
                    calHigh.Add(double.NaN);
                }
                if (quoteMap.ContainsKey(QuoteFields.low))
                {
                    CalLow.Add(quoteMap[QuoteFields.low].ValueAsDouble());
                }
                else
                {
                    CalLow.Add(double.NaN);
                }
            }
            // Output buffers, one slot per calculation bar, which formulas.CR fills in place.
            var crValues = new double[calClose.Count];
            var crMa1Values = new double[calClose.Count];
            var crMa2Values = new double[calClose.Count];
            var crMa3Values = new double[calClose.Count];
            var crMa4Values = new double[calClose.Count];
            // The five parameters go in list order; a paramList shorter than five throws
            // ArgumentOutOfRangeException here.
            formulas.CR(calClose.ToArray(), calHigh.ToArray(), CalLow.ToArray(), crValues, crMa1Values,
                crMa2Values, crMa3Values, crMa4Values, paramList[0], paramList[1], paramList[2], paramList[3], paramList[4]);

            // Used to turn a bar date into its position in the computed arrays.
            var datetimeList = calData.Keys.ToList();
            int i = 0;
            int calInIndex = 0;

            foreach (var item in plotData)
            {
                if (i == 0)
                {
                    // IndexOf is a linear search over the keys and returns -1 when the plotted
                    // date is not among the calculation dates.
                    calInIndex = datetimeList.IndexOf(item.date_time);
                }
                else
                {
                    calInIndex++;
                }
                var tempTime = item.date_time;
                // Bars whose date is missing or past the arrays are skipped, so the series can
                // hold fewer points than plotData. Example: keys D1 to D10 and plotted bars D6 to
                // D10 give positions 5 to 9, and crValues[5] to crValues[9] become the points.
                if (calInIndex < crValues.Length && calInIndex != -1)
                {
                    var index_item_data = new index_item_data
                    {
                        value1 = crValues[calInIndex],
                        value2 = crMa1Values[calInIndex],
                        value3 = crMa2Values[calInIndex],
                        value4 = crMa3Values[calInIndex],
                        value5 = crMa4Values[calInIndex],
                    };

                    this._crSeriesData.Points.Add(new PolyLinePoint(index_item_data.value1, tempTime));
                    this._crMa1SeriesData.Points.Add(new PolyLinePoint(index_item_data.value2, tempTime));
                    this._crMa2SeriesData.Points.Add(new PolyLinePoint(index_item_data.value3, tempTime));
                    this._crMa3SeriesData.Points.Add(new PolyLinePoint(index_item_data.value4, tempTime));
                    this._crMa4SeriesData.Points.Add(new PolyLinePoint(index_item_data.value5, tempTime));

                    // The indexer overwrites on a repeated date, so the last bar with that date
                    // wins.
                    DataDic[tempTime] = index_item_data;
                }
            }

            //获得plotdata时间段对应的数值计算y轴坐标

            double[] crWindow, crMa1Window, crMa2Window, crMa3Window, crMa4Window;
            try
            {
                // Takes the computed values of the visible bars only, so the Y range fits what is
                // on screen. Example: first plotted date at position 5 with 5 plotted bars gives
                // values 5 to 9. A missing date gives -1, and Skip with a negative count skips
                // nothing, so the window then starts at 0. An empty plotData throws at plotData[0]
                // and lands in the catch.
                crWindow = crValues.Skip(datetimeList.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                crMa1Window = crMa1Values.Skip(datetimeList.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                crMa2Window = crMa2Values.Skip(datetimeList.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                crMa3Window = crMa3Values.Skip(datetimeList.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                crMa4Window = crMa4Values.Skip(datetimeList.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
            }
            catch (Exception e)
            {
                // Falls back to the full arrays, so the range then spans every calculated bar, and
                // reports the exception to the APM statistics center.
                crWindow = crValues;
                crMa1Window = crMa1Values;
                crMa2Window = crMa2Values;
                crMa3Window = crMa3Values;
                crMa4Window = crMa4Values;
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = nameof(CandleCRHandler), Business = nameof(CalcCRData) }, e);

            }
            // Minimum and maximum are taken across all five windows together, so the array order
            // here does not change the result.
            double lowest = GetMinValueFromIndicatorResult(new double[][] { crWindow, crMa1Window, crMa2Window, crMa4Window, crMa3Window });
            double highest = GetMaxValueFromIndicatorResult(new double[][] { crWindow, crMa1Window, crMa2Window, crMa4Window, crMa3Window });

            // Three decimals match the F3 text used in the title entries; both Y range setters get
            // the same bounds.
            this.BaseYAxisHandler.SetDigit("F3");
            this.BaseYAxisHandler.SetYSingleRange(lowest, highest);
            this.BaseYAxisHandler.SetYaSingleRange(lowest, highest);

            this.BaseYAxisHandler.YRightAxisType = YAxisValueType.Normal;
        }

        //更新视图显示
        public override void InitVisual(IGetContainer chart)
        {
            // Each of the five plotters is placed on the chart as a main visual.
            chart.AdjustVisuals(this._crPolylinePlotter, VisualType.MainVisual);
            chart.AdjustVisuals(this._crMa1PolylinePlotter, VisualType.MainVisual);
            chart.AdjustVisuals(this._crMa2PolylinePlotter, VisualType.MainVisual);
            chart.AdjustVisuals(this._crMa3PolylinePlotter, VisualType.MainVisual);
            chart.AdjustVisuals(this._crMa4PolylinePlotter, VisualType.MainVisual);
        }

        public override void InitVisualParameter()
        {
            // Clearing first keeps repeated calls from stacking duplicate parameters on a plotter.
            this._crPolylinePlotter.listParameter.Clear();
            this._crMa1PolylinePlotter.listParameter.Clear();
            this._crMa2PolylinePlotter.listParameter.Clear();
            this._crMa3PolylinePlotter.listParameter.Clear();
            this._crMa4PolylinePlotter.listParameter.Clear();

            CreatePolyLineParameter(0, this._crSeriesData, this._crPolylinePlotter.listParameter);
            CreatePolyLineParameter(1, this._crMa1SeriesData, this._crMa1PolylinePlotter.listParameter);
            CreatePolyLineParameter(2, this._crMa2SeriesData, this._crMa2PolylinePlotter.listParameter);
            CreatePolyLineParameter(3, this._crMa3SeriesData, this._crMa3PolylinePlotter.listParameter);
            CreatePolyLineParameter(4, this._crMa4SeriesData, this._crMa4PolylinePlotter.listParameter);
        }

        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data,
            List<PolylineParameter> visualParamList
        )
        {
            var polylineParameter = new PolylineParameter
            {
                isCandle = true
            };

            // Line settings are looked up per indicator and kline period on every call and must
            // hold at least five entries for indices 0 to 4.
            var lineList = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleCRPack,
                this._candleDataHandler.KlinePeriod);

            // A hidden line adds no parameter, and since the list was just cleared its plotter
            // draws nothing.
            if (!lineList[index].IsShow)
            {
                return;
            }

            polylineParameter.series_pen = lineList[index].pen;
            // Plot area and axes are read at this moment, so the Y range set in CalcPlotData must
            // already be in place.
            polylineParameter.plot_area = this.plotAreaData.GetPlotArea();
            polylineParameter.series_data = series_data;
            polylineParameter.axis_x = this.BaseXAxisHandler.GetXAxis();
            polylineParameter.axis_y = this.BaseYAxisHandler.GetYAxis();

            // The stick geometry of the candle series is copied so the line points sit on the
            // candle centres, using the same values GetMoveNextPoint uses for X.
            polylineParameter.stickInterval = this._candleDataHandler.GetCandleSeriesData().stickInterval;
            polylineParameter.stickWidth = this._candleDataHandler.GetCandleSeriesData().stickWidth;
            polylineParameter.leftDefaultMargin = this._candleDataHandler.GetCandleSeriesData().leftDefaultMargin;

            visualParamList.Add(polylineParameter);
        }

        /// <summary>
        /// 提供MainTitle等类显示指标数值获取
        /// </summary>
        /// <param name="dateTime"></param>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data tag_data = null;
            // Dates with no computed values, such as bars outside the plotted window or ones
            // skipped in CalcCRData, get an empty list.
            if (this.DataDic.ContainsKey(dateTime))
            {
                tag_data = this.DataDic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }
            // The previous bar is the date one step back on the X axis; if it has no entry in
            // DataDic, pre_item_data stays null and each rise flag below is null.
            var pre_date_time = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            this.DataDic.TryGetValue(pre_date_time, out var pre_item_data);

            var crText = "--";
            var crMa1Text = "--";
            var crMa2Text = "--";
            var crMa3Text = "--";
            var crMa4Text = "--";

            if (tag_data != null)
            {
                // F3 rounds to three decimals; a NaN value prints as "NaN".
                crText = tag_data.value1.ToString("F3");
                crMa1Text = tag_data.value2.ToString("F3");
                crMa2Text = tag_data.value3.ToString("F3");
                crMa3Text = tag_data.value4.ToString("F3");
                crMa4Text = tag_data.value5.ToString("F3");
            }
            var paramlist = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleCRPack,
                this._candleDataHandler.KlinePeriod);
            this.titleArgsList.Clear();
            //参数
            var paramTitleArgs = new MainTitleArgs($"({paramlist[0]},{paramlist[1]},{paramlist[2]},{paramlist[3]},{paramlist[4]})", BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            this.titleArgsList.Add(paramTitleArgs);

            var lineInfoList = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleCRPack,
                this._candleDataHandler.KlinePeriod);
            if (lineInfoList[0].IsShow)
            {
                // True when the value is above the previous bar's, false when below, null when
                // equal or when there is no previous bar. Example: 105.2 against 103.0 gives true.
                var crRose = tag_data != null && pre_item_data != null && tag_data.value1 != pre_item_data.value1
                    ? tag_data.value1 > pre_item_data.value1
                    : (bool?)null;
                var crTitleArgs = new MainTitleArgs("CR:" + crText, lineInfoList[0].ColorIndex, crRose, ChartHelpers.DefaultParamThickness);
                this.titleArgsList.Add(crTitleArgs);
            }

            // Each remaining line follows the same rule with its own value field, value2 to
            // value5, and is listed only when its setting is shown.
            if (lineInfoList[1].IsShow)
            {
                var crMa1Rose = tag_data != null && pre_item_data != null && tag_data.value2 != pre_item_data.value2
                    ? tag_data.value2 > pre_item_data.value2
                    : (bool?)null;
                var crMa1TitleArgs = new MainTitleArgs("CRMA1:" + crMa1Text, lineInfoList[1].ColorIndex, crMa1Rose, ChartHelpers.DefaultParamThickness);
                this.titleArgsList.Add(crMa1TitleArgs);
            }

            if (lineInfoList[2].IsShow)
            {
                var crMa2Rose = tag_data != null && pre_item_data != null && tag_data.value3 != pre_item_data.value3
                    ? tag_data.value3 > pre_item_data.value3
                    : (bool?)null;
                var crMa2TitleArgs = new MainTitleArgs("CRMA2:" + crMa2Text, lineInfoList[2].ColorIndex, crMa2Rose, ChartHelpers.DefaultParamThickness);
                this.titleArgsList.Add(crMa2TitleArgs);
            }

            if (lineInfoList[3].IsShow)
            {
                var crMa3Rose = tag_data != null && pre_item_data != null && tag_data.value4 != pre_item_data.value4
                    ? tag_data.value4 > pre_item_data.value4
                    : (bool?)null;
                var crMa3TitleArgs = new MainTitleArgs("CRMA3:" + crMa3Text, lineInfoList[3].ColorIndex, crMa3Rose, ChartHelpers.DefaultParamThickness);
                this.titleArgsList.Add(crMa3TitleArgs);
            }

            if (lineInfoList[4].IsShow)
            {
                var crMa4Rose = tag_data != null && pre_item_data != null && tag_data.value5 != pre_item_data.value5
                    ? tag_data.value5 > pre_item_data.value5
                    : (bool?)null;
                var crMa4TitleArgs = new MainTitleArgs("CRMA4:" + crMa4Text, lineInfoList[4].ColorIndex, crMa4Rose, ChartHelpers.DefaultParamThickness);
                this.titleArgsList.Add(crMa4TitleArgs);
            }
            // The shared field is returned, not a copy.
            return this.titleArgsList;
        }
        /// <summary>
        /// CandleCRHandler
        /// </summary>
        /// <param name="offest"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // Moves offest bars from date along the X axis to find the target date.
            var offestDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var cm_data =
                this._crSeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);
            // The two end keys jump straight to the last or first point of the CR series,
            // replacing the date lookup.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                cm_data = offest == CandleConfig.KeyRightEnd
                    ? this._crSeriesData.Points.LastOrDefault()
                    : this._crSeriesData.Points.FirstOrDefault();
            }
            // A target with no point clamps to the last point when moving right and to the first
            // when moving left.
            if (cm_data == null)
            {
                cm_data = offest > 0 ? this._crSeriesData.Points.LastOrDefault() : this._crSeriesData.Points.FirstOrDefault();
                if (cm_data == null)
                {
                    // With an empty CR series the result is the point (0, 0) with the date passed
                    // in.
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }

            var min_point = this.plotAreaData.GetPlotArea().TopLeft;
            // The X axis is cast to a discrete date axis to get the bar position; any other axis
            // type throws InvalidCastException.
            var index = ((DiscreteAxis<DateTime>)this.BaseXAxisHandler.GetXAxis()).value_to_index(cm_data.DateTime);
            var candleData = this._candleDataHandler.GetCandleSeriesData();
            // Left edge plus margin plus whole stick slots plus half a stick. Example: index 3,
            // stickWidth 7, stickInterval 2, left X 10, margin 5 gives 3 × 9 + 10 + 5 + 3 = 45.
            double pointX = index * (candleData.stickWidth + candleData.stickInterval) + min_point.X +
                         candleData.leftDefaultMargin + (candleData.stickWidth - 1d) / 2d;
            // The axis ratio is flipped because screen Y grows downward. Example: ratio 0.25,
            // height 200 and top 0 give 150.
            var pointY = this.plotAreaData.PlotAreaHeight * (1d - ((ContinousAxis<double>)this.BaseYAxisHandler.GetYAxis()).ConvertValueToRatio(cm_data.Value)) + min_point.Y;

            return new Tuple<Point, DateTime>(new Point(pointX, pointY), cm_data.DateTime);
        }
    }
}
