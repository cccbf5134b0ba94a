/*
 * Computes a DDI indicator from candle highs and lows and draws it in a chart sub-panel as one
 * column series (DDI) and two polylines (ADDI and AD). CalcPlotData clears the three series and
 * the date lookup, then asks the base class for quote data and parameters. CalcDDIData then fills
 * the series and DataDic, keyed by bar date, and sets the Y axis range from the visible slice of
 * results. InitVisualParameter binds the series objects to plotter parameters, and InitVisual
 * hands the plotters to the chart. GetTitleInfoDataSet and GetMoveNextPoint read the stored
 * results, so they return empty or default values until CalcPlotData has filled them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Handler for the DDI sub-chart: owns the three data sets, their plotters and a per-date value
    /// cache.
    /// </summary>
    public class CandleDDIHandler : CandleIndicatorsBaseDataHandler
    {
        

        /// <summary>
        /// Registers the plotters in visualList in a fixed order: ADDI line, AD line, then DDI
        /// columns. The provider is kept for stick geometry and the K-line period.
        /// </summary>
        public CandleDDIHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(_addiPolylinePlotter);
            visualList.Add(_adPolylinePlotter);
            visualList.Add(_ddiColumnVisualPlotter);
            _candleDataHandler = candleDataHandler;
        }

        /// <summary>
        /// Empties only the plotter parameters. The data sets and DataDic stay filled until the
        /// next CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            _addiPolylinePlotter.listParameter.Clear();
            _adPolylinePlotter.listParameter.Clear();
            _ddiColumnVisualPlotter.columnParameter.series_data?.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Series are cleared before the legality check, so a rejected request leaves an empty
            // panel rather than stale points.
            _addiSeriesData.Points.Clear();
            _adSeriesData.Points.Clear();
            _ddiSeriesData.points.Clear();
            DataDic.Clear();
            if (!IsDataLegalWithParamsList(IndicatorKeys.CandleDDIPack,
                out var calData, out var plotData, out var paramList) || calData == null || plotData == null)
            {
                return;
            }

            // paramList is read at indices 0 to 3 below, so it must hold at least four entries.
            CalcDDIData(plotData.points, calData, paramList);
        }
        

        private void CalcDDIData(List<CandlePoint> plotData,
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData, List<int> paramList)
        {

            // calData is a SortedDictionary, so highs and lows are collected in ascending date
            // order. Position i in every array then matches keys[i].
            List<double> listHigh = new List<double>();
            List<double> listLow = new List<double>();
            foreach (var pair in calData)
            {
                var quotesDic = pair.Value;
                if (quotesDic.ContainsKey(QuoteFields.high))
                    listHigh.Add(quotesDic[QuoteFields.high].ValueAsDouble());
                else
                    listHigh.Add(double.NaN);
                if (quotesDic.ContainsKey(QuoteFields.low))
                    listLow.Add(quotesDic[QuoteFields.low].ValueAsDouble());
                else
                    listLow.Add(double.NaN);
            }

            // The output arrays are sized from the count of highs. A bar lacking a high or low
            // field holds NaN there, so both arrays keep one position per date.
            var ddi = new double[listHigh.Count];
            var adx = new double[listHigh.Count];
            var adxr = new double[listHigh.Count];
            // The four parameters are passed in paramList order. The three output arrays are
            // filled by position, aligned with the input lists.
            formulas.DDI(listHigh.ToArray(), listLow.ToArray(), ddi, adx, adxr, paramList[0], paramList[1], paramList[2], paramList[3]);
            var keys = calData.Keys.ToList();
            // j is never changed, so the first branch runs for every plot point and each point
            // looks up its own date in keys.
            int j = 0, index = 0;
            foreach (var pd in plotData)
            {
                var dt = pd.date_time;
                
                if (j == 0)
                {
                    index = keys.IndexOf(dt);
                }
                else
                {
                    index++;
                }

                // Plot dates missing from calData (IndexOf gives -1) or beyond the computed arrays
                // are skipped. They get no DataDic entry and no point in any series.
                if (index >= ddi.Length || index == -1) continue;
                {
                    // DDI above zero takes the rise pen; zero or below takes the fall pen.
                    // GetTitleInfoDataSet compares against these same pen instances to pick the
                    // title colour.
                    Pen pen = ddi[index] > 0 ? ChartHelpers.RisePen : ChartHelpers.CandleFallPen;
                    index_item_data dataItem = new index_item_data
                    {
                        value1 = ddi[index],
                        value2 = adx[index],
                        value3 = adxr[index]
                    };
                    DataDic[dt] = dataItem;
                    // Each column runs from 0 to the DDI value at its date.
                    _ddiSeriesData.points.Add(new ColumnPonit(dt, 0, dataItem.value1, pen, false));
                    _addiSeriesData.Points.Add(new PolyLinePoint(dataItem.value2, dt));
                    _adSeriesData.Points.Add(new PolyLinePoint(dataItem.value3, dt));
                }
            }
            double[] tmpDdiArray;
            double[] tmpAdxArray;
            double[] tmpAdxrArray;
            try
            {
                // Restricts the Y range to the visible bars. For example, if the first plot date
                // sits at keys index 50 and there are 30 plot points, elements 50 to 79 are kept.
                // If that date is absent, IndexOf gives -1 and Skip(-1) skips nothing.
                tmpDdiArray = ddi.Skip(keys.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                tmpAdxArray = adx.Skip(keys.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                tmpAdxrArray = adxr.Skip(keys.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
            }
            catch (Exception ex)
            {
                // An empty plotData makes plotData[0] throw. The range then comes from the full
                // arrays, and the exception is reported to APM.
                tmpDdiArray = ddi;
                tmpAdxArray = adx;
                tmpAdxrArray = adxr;
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = "CandleDDIHandler",
                    Business = "CalcDDIData"
                }, ex);
            }
            
            var ddimin = GetMinValueFromIndicatorResult(new[] {tmpDdiArray, tmpAdxArray, tmpAdxrArray});
            var ddimax = GetMaxValueFromIndicatorResult(new[] {tmpDdiArray, tmpAdxArray, tmpAdxrArray});
            // Both Y axes get the same range, and labels show three decimals.
            BaseYAxisHandler.SetYSingleRange(ddimin, ddimax);
            BaseYAxisHandler.SetYaSingleRange(ddimin, ddimax);
            BaseYAxisHandler.SetDigit("F3");
            BaseYAxisHandler.YRightAxisType = YAxisValueType.Normal;
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(_addiPolylinePlotter);
            chart.AdjustVisuals(_adPolylinePlotter);
            chart.AdjustVisuals(_ddiColumnVisualPlotter);
        }

        public override void InitVisualParameter()
        {
            // Line parameters are rebuilt from scratch each call. The plotters keep the same data
            // set objects that CalcPlotData refills.
            _addiPolylinePlotter.listParameter.Clear();
            _adPolylinePlotter.listParameter.Clear();
            // The column parameter is recreated each time to pick up the current plot area, axes
            // and stick geometry.
            _ddiColumnVisualPlotter.columnParameter = GetColumnLineParameter();
            CreatePolyLineParameter(0, _addiSeriesData, _addiPolylinePlotter.listParameter);
            CreatePolyLineParameter(1, _adSeriesData, _adPolylinePlotter.listParameter);
        }


        /// <summary>
        /// 返回柱子参数
        /// </summary>
        private CandleColumnLineParameter GetColumnLineParameter()
        {
            CandleColumnLineParameter param = new CandleColumnLineParameter
            {
                plot_area = plotAreaData.GetPlotArea(),
                series_data = _ddiSeriesData,
                axis_x = BaseXAxisHandler.GetXAxis(),
                axis_y = BaseYAxisHandler.GetYAxis(),
                stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth,
                stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval,
                leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin
            };
            // Column line width follows the candle stick width.
            param.LineWidth = param.stickWidth;
            return param;
        }

        /// <summary>
        /// 返回多折线参数
        /// </summary>
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data,
            List<PolylineParameter> visualParamList)
        {
            // Index 0 is the ADDI line and 1 is the AD line in the indicator's line info list. A
            // hidden line adds no parameter, so its plotter draws nothing.
            PolylineParameter param = new PolylineParameter {isCandle = true};
            var lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleDDIPack, _candleDataHandler.KlinePeriod);
            if (!lineInfoList[index].IsShow)
            {
                return;
            }

            param.series_pen = lineInfoList[index].pen;
            param.plot_area = plotAreaData.GetPlotArea();
            param.series_data = series_data;
            param.axis_x = BaseXAxisHandler.GetXAxis();
            param.axis_y = BaseYAxisHandler.GetYAxis();
            param.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            param.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            param.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(param);
        }

        /// <summary>
        /// Builds the title row for the bar at dateTime. Arrows compare each value against the
        /// previous bar on the X axis.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data valueModel = null;
            if (DataDic.ContainsKey(dateTime))
            {
                valueModel = DataDic[dateTime];
            }
            else
            {
                // Dates without computed values, including skipped bars, produce an empty title.
                return new List<MainTitleArgs>();
            }

            var lastDateTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            // last stays null when the previous bar has no entry. The rise/fall flags below are
            // then null.
            DataDic.TryGetValue(lastDateTime, out var last);
            
            var ddiValue = "--";
            var addiValue = "--";
            var adValue = "--";
            if (valueModel != null)
            {
                ddiValue = valueModel.value1.ToString("F3");
                addiValue = valueModel.value2.ToString("F3");
                adValue = valueModel.value3.ToString("F3");
            }

            var parameters = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleDDIPack, _candleDataHandler.KlinePeriod);
            // titleArgsList is reused, so every call returns the same list instance. A caller
            // holding an earlier result will see it change.
            titleArgsList.Clear();
            // The first entry lists the four indicator parameters, for example "(a,b,c,d)", in
            // gray.
            MainTitleArgs titleArg = new MainTitleArgs(string.Format("({0},{1},{2},{3})", parameters[0], parameters[1], parameters[2], parameters[3]),
                    BrushKeys.Gray8,
                    null,
                    ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(titleArg);
            bool? judgeRise = null;

            string ddiKey = BrushKeys.Gray8;
            var columnItem = _ddiSeriesData.points.Find(x => x.date_time == dateTime);
            if (columnItem != null)
            {
                // Pens are compared by reference to the two pens assigned in CalcDDIData. Any
                // other pen keeps the gray key.
                if (columnItem.Pen == ChartHelpers.RisePen)
                {
                    ddiKey = BrushKeys.DataRise;
                }
                else if (columnItem.Pen == ChartHelpers.CandleFallPen)
                {
                    ddiKey = BrushKeys.CandleFall;
                }
            }
            var lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleDDIPack, _candleDataHandler.KlinePeriod);
            // judgeRise stays null when the current and previous DDI are equal, so no arrow is
            // shown.
            if (valueModel != null && last != null && valueModel.value1 != last.value1)
            {
                judgeRise = valueModel.value1 > last.value1;
            }
            MainTitleArgs titleArgDiff = new MainTitleArgs(
                "DDI:" + ddiValue,
                ddiKey,
                judgeRise,
                ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(titleArgDiff);

            // ADDI and AD titles appear only when their lines are shown, matching
            // CreatePolyLineParameter.
            if (lineInfoList[0].IsShow)
            {
                judgeRise = valueModel != null && last != null && valueModel.value2 != last.value2
                    ? (bool?) (valueModel.value2 > last.value2)
                    : null;
                MainTitleArgs titleArgAddi = new MainTitleArgs(
                    "ADDI:" + addiValue,
                    lineInfoList[0].ColorIndex,
                    judgeRise,
                    ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(titleArgAddi);
            }

            if (lineInfoList[1].IsShow)
            {
                judgeRise = valueModel != null && last != null && valueModel.value3 != last.value3
                    ? (bool?) (valueModel.value3 > last.value3)
                    : null;
                MainTitleArgs titleArgAd = new MainTitleArgs(
                    "AD:" + adValue,
                    lineInfoList[1].ColorIndex,
                    judgeRise,
                    ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(titleArgAd);
            }

            return titleArgsList;
        }
        /// <summary>
        /// Finds the screen point of the ADDI value offset bars away from date. The end keys jump
        /// to the last or first point. A missing point falls back to the last point for a positive
        /// offset and the first otherwise. With no points at all, it returns (0,0) and the input
        /// date.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            var offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var seriestemp = _addiSeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);

            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                seriestemp = offest == CandleConfig.KeyRightEnd ? _addiSeriesData.Points.LastOrDefault() : _addiSeriesData.Points.FirstOrDefault();
            }

            if (seriestemp == null)
            {
                seriestemp = offest > 0 ? _addiSeriesData.Points.LastOrDefault() : _addiSeriesData.Points.FirstOrDefault();
                if (seriestemp == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }

            var plotTopLeft = plotAreaData.GetPlotArea().TopLeft;
            var index = BaseXAxisHandler.GetXAxis().value_to_index(seriestemp.DateTime, false);
            var param = _candleDataHandler.GetCandleSeriesData();
            // This gives the stick centre. For example, with index 10, stickWidth 7, stickInterval
            // 2, margin 5 and left edge 0: 10*9+0+5+3 = 98.
            var x = index * (param.stickWidth + param.stickInterval) + plotTopLeft.X + param.leftDefaultMargin + (param.stickWidth - 1) / 2;
            // The ratio is inverted because screen Y grows downward. Ratio 1 maps to the top of
            // the plot area.
            var y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(seriestemp.Value)) + plotTopLeft.Y;
            return new Tuple<Point, DateTime>(new Point(x, y), seriestemp.DateTime);
        }

        #region private

        /// <summary>
        /// ADDI and AD line points, refilled by CalcDDIData and shared with the line plotters.
        /// </summary>
        private readonly PolyLineDataSet _addiSeriesData = new PolyLineDataSet();
        private readonly PolyLineDataSet _adSeriesData = new PolyLineDataSet();
        /// <summary>
        /// DDI column points. Their pens also drive the title colour.
        /// </summary>
        private readonly ColumnDataSet _ddiSeriesData = new ColumnDataSet();

        private readonly IPolyLineVisual _addiPolylinePlotter = new PolyLineVisual();
        private readonly IPolyLineVisual _adPolylinePlotter = new PolyLineVisual();
        private readonly IColumnVisual _ddiColumnVisualPlotter = new CandleColumnVisual();

        /// <summary>
        /// Per-date cache: value1 is DDI, value2 is ADDI and value3 is AD. It holds only dates that
        /// were drawn.
        /// </summary>
        private readonly Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();

        /// <summary>
        /// 缓存减少new消耗
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        #endregion
    }
}
