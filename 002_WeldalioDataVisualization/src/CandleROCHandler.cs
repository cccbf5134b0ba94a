/*
 * Computes a rate-of-change line and its moving average from candle close prices, and prepares
 * both for drawing on a candle chart panel. CalcPlotData gets checked raw quotes, the candle
 * points and two parameters. It runs the formula over the whole raw series and keeps the values at
 * each plotted candle time, in two polyline data sets and in a dictionary keyed by time. It then
 * sets the Y axis range. InitVisualParameter wraps the data sets in drawing parameters, while
 * GetTitleInfoDataSet and GetMoveNextPoint read the dictionary and the ROC data set for the title
 * bar and for cursor moves.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.DataVisualization
{
    public class CandleROCHandler : CandleIndicatorsBaseDataHandler
    {
        #region Fields
        /// <summary>
        /// Both data sets are created once and refilled in place, so the drawing parameters built
        /// by InitVisualParameter keep pointing at the current points after each recalculation.
        /// </summary>
        private readonly PolyLineDataSet _rocSeriesData = new PolyLineDataSet();
        private readonly PolyLineDataSet _rocMaSeriesData = new PolyLineDataSet();
        private readonly IPolyLineVisual _rocPolylinePlotter = new PolyLineVisual();
        private readonly IPolyLineVisual _rocMaPolylinePlotter = new PolyLineVisual();
        /// <summary>
        /// Maps each plotted candle time to its ROC value (value1) and moving-average value
        /// (value2); it is rebuilt by every CalcPlotData and read by GetTitleInfoDataSet.
        /// </summary>
        private readonly Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();
        /// <summary>
        /// One list is reused by GetTitleInfoDataSet: each call clears it, refills it and returns
        /// the same instance, so a caller that keeps the result sees it change on the next call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        #endregion

        #region Constructor
        public CandleROCHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            // Adds both plotters to the base class's visual list, ROC first.
            visualList.Add(_rocPolylinePlotter);
            visualList.Add(_rocMaPolylinePlotter);
            _candleDataHandler = candleDataHandler;
        }
        #endregion

        #region ClearData
        /// <summary>
        /// Drops only the drawing parameters; the series points and DataDic stay until the next
        /// CalcPlotData clears them.
        /// </summary>
        public override void ClearData()
        {
            _rocPolylinePlotter.listParameter.Clear();
            _rocMaPolylinePlotter.listParameter.Clear();
        }
        #endregion
        #region CalcPlotData
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // The series and the dictionary are cleared before the data check, so when the check
            // fails the indicator is left empty instead of keeping values from the previous data.
            _rocSeriesData.Points.Clear();
            _rocMaSeriesData.Points.Clear();
            this.DataDic.Clear();
            if (!IsDataLegalWithParamsList(IndicatorKeys.CandleROCPack, out SortedDictionary<DateTime, Dictionary<Field, Core.FieldValue>> rawData, out CandleLineDataSet plotData, out List<int> paramList)
                || rawData == null
                || plotData == null)
                return;
            // paramList[0] and paramList[1] go straight to the formula; the title shows them as
            // (first,second).
            CalcROCData(plotData.points, rawData, paramList);
        }
        private void CalcROCData(List<CandlePoint> plotData, SortedDictionary<DateTime, Dictionary<Field, Core.FieldValue>> calData, List<int> paramList)
        {
            var priceList = new List<double>();
            foreach (var item in calData)
            {
                // Entries without a close take NaN, so priceList stays aligned with calData;
                // later indices into outArray assume the two stay aligned.
                if (item.Value.ContainsKey(QuoteFields.close))
                {
                    priceList.Add(item.Value[QuoteFields.close].ValueAsDouble());
                }
                else
                {
                    priceList.Add(double.NaN);
                }
            }

            // Both output arrays have one slot per raw entry, so a position in the calData keys is
            // also a position in these arrays.
            double[] outArray = new double[priceList.Count];
            double[] rocMa = new double[priceList.Count];
            // The formula runs over the full raw series, including entries before the first
            // plotted candle, so values at the left edge of the chart can draw on earlier prices.
            formulas.ROC(priceList.ToArray(), outArray, rocMa, paramList[0], paramList[1]);
            var dataList = calData.Keys.ToList();
            int index = 0;
            int lastIndex = 0;
            foreach (var item in plotData)
            {
                var time = item.date_time;
                if (index == 0)
                {
                    // The candle time is looked up in the raw-data keys to find its slot in the
                    // output arrays; -1 means the time is absent.
                    lastIndex = dataList.IndexOf(time);
                }
                else
                {
                    lastIndex++;
                }

                // Points whose time has no raw slot, or whose slot lies past the end of the
                // outputs, are left out of both series and of DataDic, so the line has a gap
                // there.
                if (lastIndex >= outArray.Length || lastIndex == -1) continue;
                var values = new index_item_data
                {
                    value1 = outArray[lastIndex],
                    value2 = rocMa[lastIndex],
                };
                this.DataDic[time] = values;

                this._rocSeriesData.Points.Add(new PolyLinePoint(values.value1, time));
                this._rocMaSeriesData.Points.Add(new PolyLinePoint(values.value2, time));
            }

            // Y值算法
            double[] plotArrayAll;
            double[] plotRocMa;
            try
            {
                // Only the visible window feeds the Y range: start at the first plotted candle's
                // raw position and take one value per candle. For example, with 500 raw entries,
                // the first candle at raw position 420 and 80 candles, positions 420 to 499 are
                // used. If that time is not found, Skip(-1) skips nothing.
                plotArrayAll = outArray.Skip(dataList.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                plotRocMa = rocMa.Skip(dataList.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
            }
            catch (Exception ex)
            {
                // Reached, for example, when plotData is empty and plotData[0] throws; the range
                // then falls back to the full output arrays, and the exception is reported to the
                // APM centre.
                plotArrayAll = outArray;
                plotRocMa = rocMa;
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(CandleROCHandler), Business = nameof(CalcROCData) }, ex);
            }
            // Both slices are passed, so the range is taken over the ROC line and its average
            // together.
            var min = GetMinValueFromIndicatorResult(plotArrayAll, plotRocMa);
            var max = GetMaxValueFromIndicatorResult(plotArrayAll, plotRocMa);
            BaseYAxisHandler.SetYSingleRange(min, max);
            BaseYAxisHandler.SetYaSingleRange(min, max);
            BaseYAxisHandler.YRightAxisType = YAxisValueType.Normal;
            // Three decimals, matching the F3 format used for the title values.
            BaseYAxisHandler.SetDigit("F3");
        }


        #endregion
        #region InitVisual
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(_rocPolylinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(_rocMaPolylinePlotter, VisualType.MainVisual, CurdType.Add);
        }
        public override void InitVisualParameter()
        {
            _rocPolylinePlotter.listParameter.Clear();
            _rocMaPolylinePlotter.listParameter.Clear();
            // Indexes 0 and 1 pick the ROC entry and the moving-average entry in the line
            // settings, which supply the pen and the visibility.
            CreatePolyLineParameter(0, _rocSeriesData, _rocPolylinePlotter.listParameter);
            CreatePolyLineParameter(1, _rocMaSeriesData, _rocMaPolylinePlotter.listParameter);
        }
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            PolylineParameter parameter = new PolylineParameter
            {
                isCandle = true
            };
            var lineInfo = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleROCPack, _candleDataHandler.KlinePeriod);
            // A hidden line returns before anything is added, which leaves its plotter with no
            // parameter.
            if (!lineInfo[index].IsShow)
                return;
            parameter.series_pen = lineInfo[index].pen;
            // The plot area, both axes and the candle spacing are copied from the shared candle
            // data, so the line uses the same geometry as the candles.
            parameter.plot_area = plotAreaData.GetPlotArea();
            parameter.series_data = series_data;
            parameter.axis_x = BaseXAxisHandler.GetXAxis();
            parameter.axis_y = BaseYAxisHandler.GetYAxis();
            parameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            parameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            parameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(parameter);
        }
        #endregion
        #region GetTitleInfoDataSet
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data data;
            // A time with no stored value gives an empty title list.
            if (this.DataDic.ContainsKey(dateTime))
            {
                data = this.DataDic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }
            // The previous bar's time comes from the X axis; if that time has no entry, data_pre
            // stays null and no trend flag is set.
            var pre_date = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            this.DataDic.TryGetValue(pre_date, out var data_pre);
            string value1 = "--";
            string value2 = "--";
            if (data != null)
            {
                value1 = data.value1.ToString("F3");
                value2 = data.value2.ToString("F3");
            }
            var paramterList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleROCPack, _candleDataHandler.KlinePeriod);
            titleArgsList.Clear();
            {
                // The first title entry shows the two parameters, e.g. (12,6), in gray with zero
                // thickness.
                var mainTitle = new MainTitleArgs(string.Format("({0},{1})", paramterList[0], paramterList[1]), BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
                titleArgsList.Add(mainTitle);
            }

            var lineInfo = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleROCPack, _candleDataHandler.KlinePeriod);
            bool? area_cur = null;
            // 0-ROC
            if (lineInfo[0].IsShow)
            {
                // area_cur is true when the value rose against the previous bar, false when it
                // fell, and null when it is unchanged or there is no previous value; e.g. 1.250
                // after 1.100 gives true.
                if (data_pre != null &&
                    data.value1 != data_pre.value1)
                {
                    area_cur = data.value1 > data_pre.value1;
                }
                else
                {
                    area_cur = null;
                }
                var mainTitle = new MainTitleArgs("ROC:" + value1, lineInfo[0].ColorIndex, area_cur, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(mainTitle);
            }
            // 1-ROCMA
            if (lineInfo[1].IsShow)
            {
                // Same rule as the ROC entry, applied to the moving average.
                if (data_pre != null &&
                    data.value2 != data_pre.value2)
                {
                    area_cur = data.value2 > data_pre.value2;
                }
                else
                {
                    area_cur = null;
                }
                var mainTitle = new MainTitleArgs("ROCMA:" + value2, lineInfo[1].ColorIndex, area_cur, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(mainTitle);
            }
            return titleArgsList;
        }
        #endregion

        #region GetMoveNextPoint
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // offestDate is the candle time that lies offest bars away on the X axis.
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            // If several points share that time, the last one is taken.
            var point = _rocSeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);
            // The end keys override the lookup and jump to the first or the last ROC point.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                point = offest == CandleConfig.KeyRightEnd ? _rocSeriesData.Points.LastOrDefault() : _rocSeriesData.Points.FirstOrDefault();
            }
            // When the target time has no point, the move clamps to the last point for a positive
            // offset and to the first otherwise; with no points at all, the origin and the
            // original date are returned.
            if (point == null)
            {
                point = offest > 0 ? _rocSeriesData.Points.LastOrDefault() : _rocSeriesData.Points.FirstOrDefault();
                if (point == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }

            Point plotTopLeft = plotAreaData.GetPlotArea().TopLeft;
            var index = BaseXAxisHandler.GetXAxis().value_to_index(point.DateTime);
            var rateData = _candleDataHandler.GetCandleSeriesData();
            // x is the centre of the candle slot: with index 3, stickWidth 7, stickInterval 2,
            // left 10 and margin 5, x = 3*9 + 10 + 5 + 3 = 45.
            double x = index * (rateData.stickWidth + rateData.stickInterval) + plotTopLeft.X + rateData.leftDefaultMargin + (rateData.stickWidth - 1) / 2;
            // The ratio is inverted because screen Y grows downward: with height 200, top 0 and
            // ratio 0.25, y = 200*0.75 = 150.
            double y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value)) + plotTopLeft.Y;
            return new Tuple<Point, DateTime>(new Point(x, y), point.DateTime);
        }
        #endregion
    }
}
