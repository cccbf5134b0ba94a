/*
 * Computes and draws true range (TR) and average true range (ATR) as two polylines under the
 * candle chart. CalcPlotData reads close, high and low from the calculation data and runs the ATR
 * formula. It then keeps only the values whose times match plotted candles, and sets the Y axis
 * from the visible window. InitVisualParameter wraps the two reused datasets in draw parameters.
 * GetTitleInfoDataSet and GetMoveNextPoint later read the stored values by bar time to build the
 * title text and the cursor position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.DataModel.Business;
using Weldalio.Util;
using System.Windows;
using Weldalio.DataVisualization.Interface;
using Weldalio.DataVisualization.Component;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Sdk.Apm;

namespace Weldalio.DataVisualization
{
    public class CandleATRHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// The datasets are created once and cleared in place on each recalculation, so parameters
        /// built in InitVisualParameter keep pointing at the same objects and see the new points
        /// without being rebuilt.
        /// </summary>
        private readonly PolyLineDataSet _trSeriesData = new PolyLineDataSet();
        private readonly PolyLineDataSet _atrSeriesData = new PolyLineDataSet();
        private readonly IPolyLineVisual _trPolylinePlotter = new PolyLineVisual();
        private readonly IPolyLineVisual _atrPolylinePlotter = new PolyLineVisual();
        /// <summary>
        /// Keyed by bar time, holding TR in value1 and ATR in value2, and only for bars that were
        /// actually plotted; GetTitleInfoDataSet reads it for the current and previous bar.
        /// </summary>
        private readonly Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();
        /// <summary>
        /// Reused across calls: GetTitleInfoDataSet clears and refills it and returns this same
        /// instance, so a caller that kept an earlier result sees it change.
        /// </summary>
        List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        public CandleATRHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add((GalvoLin.Interface.IPaintDrawingVisual)_trPolylinePlotter);
            visualList.Add((GalvoLin.Interface.IPaintDrawingVisual)_atrPolylinePlotter);
            _candleDataHandler = candleDataHandler;
        }
        
        /// <summary>
        /// Drops only the draw parameters; series points and DataDic stay until the next
        /// CalcPlotData, so titles still resolve after this call.
        /// </summary>
        public override void ClearData()
        {
            _trPolylinePlotter.listParameter.Clear();
            _atrPolylinePlotter.listParameter.Clear();
        }
        
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            _trSeriesData.Points.Clear();
            _atrSeriesData.Points.Clear();
            DataDic.Clear();
            // Runs after everything is cleared, so on a failed check or missing data the lines are
            // empty and every title lookup returns an empty list.
            if (!IsDataLegalWithParamsList(Sdk.IndicatorKeys.CandleATRPack, 
                out var calData, out var plotData, out var paramList) || calData == null || plotData == null)
                return;
            CalcATRData(plotData.points, calData, paramList);
        }
        private void CalcATRData(List<CandlePoint> plotData, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData, List<int> paramList)
        {
            // A row missing one field holds NaN in that list, so the three lists stay aligned with
            // each other and with the time keys.
            var closeData = new List<double>();
            var highData = new List<double>();
            var lowData = new List<double>();
            foreach (var kv in calData)
            {
                var item = kv.Value;
                if (item.ContainsKey(QuoteFields.close))
                {
                    double d1 = item[QuoteFields.close].ValueAsDouble();
                    closeData.Add(d1);
                }
                else
                {
                    closeData.Add(double.NaN);
                }
                if (item.ContainsKey(QuoteFields.high))
                {
                    double d1 = item[QuoteFields.high].ValueAsDouble();
                    highData.Add(d1);
                }
                else
                {
                    highData.Add(double.NaN);
                }
                if (item.ContainsKey(QuoteFields.low))
                {
                    double d1 = item[QuoteFields.low].ValueAsDouble();
                    lowData.Add(d1);
                }
                else
                {
                    lowData.Add(double.NaN);
                }
            }

            // Output arrays follow the close count, which is the count of time keys, so result
            // indexes below are positions in the time keys.
            double[] trs = new double[closeData.Count];
            double[] atr = new double[closeData.Count];
            // trs and atr are allocated here and read back below by index, so the call must fill
            // them in place; paramList[0] is its only tuning value.
            formulas.ATR(closeData.ToArray(), highData.ToArray(), lowData.ToArray(), trs, atr, paramList[0]);
            var timeList = calData.Keys.ToList();
            int count = 0;
            int result = 0;
            // Each plotted candle is located by its time in the calculation keys. A time not found
            // (-1) or lying past the result arrays is skipped, so the series and DataDic hold only
            // bars present in both sets.
            foreach (var pIt in plotData)
            {
                var curTime = pIt.date_time;
                if (count == 0)
                    result = timeList.IndexOf(curTime);
                else
                    result++;
                if (result >= trs.Length || result == -1)
                    continue;

                var dataItem = new index_item_data { value1 = trs[result], value2 = atr[result] };
                DataDic[curTime] = dataItem;
                _trSeriesData.Points.Add(new PolyLinePoint(dataItem.value1, curTime));
                _atrSeriesData.Points.Add(new PolyLinePoint(dataItem.value2, curTime));
            }

            double[] ref_y_double_array;
            double[] ref_2_double_array;
            try
            {
                // The Y range covers only the visible window. For example, with 100 time keys and
                // 30 plotted candles starting at key 70, elements 70 to 99 of each array are used.
                // A start index of -1 makes Skip start at 0. An empty plot list throws on
                // plotData[0], and the catch then falls back to the full arrays.
                ref_y_double_array = trs.Skip(timeList.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                ref_2_double_array = atr.Skip(timeList.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
            }
            catch(Exception e)
            {
                ref_y_double_array = trs;
                ref_2_double_array = atr;
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(CandleATRHandler),
                    Business = nameof(CalcATRData)
                }, e);
            }

            // Both series feed one range, so TR and ATR share a scale, and the same range goes to
            // both Y axes.
            double ymin = GetMinValueFromIndicatorResult(new double[][] { ref_y_double_array, ref_2_double_array });
            double ymax = GetMaxValueFromIndicatorResult(new double[][] { ref_y_double_array, ref_2_double_array });

            BaseYAxisHandler.SetYSingleRange(ymin, ymax);
            BaseYAxisHandler.SetYaSingleRange(ymin, ymax);
            // Three decimals match the F3 formatting of the title values.
            BaseYAxisHandler.SetDigit("F3");
            BaseYAxisHandler.YRightAxisType = YAxisValueType.Price;
        }
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals((GalvoLin.Interface.IPaintDrawingVisual)_trPolylinePlotter, VisualType.MainVisual);
            chart.AdjustVisuals((GalvoLin.Interface.IPaintDrawingVisual)_atrPolylinePlotter, VisualType.MainVisual);
        }
        public override void InitVisualParameter()
        {
            _trPolylinePlotter.listParameter.Clear();
            _atrPolylinePlotter.listParameter.Clear();
            // Index 0 is the TR line and index 1 the ATR line, the same order GetTitleInfoDataSet
            // uses for its labels.
            CreatePolyLineParameter(0, _trSeriesData, _trPolylinePlotter.listParameter);
            CreatePolyLineParameter(1, _atrSeriesData, _atrPolylinePlotter.listParameter);
        }
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data,
                List<PolylineParameter> visualParamList)
        {
            var srv = new PolylineParameter { isCandle = true };
            var lineInfo_list = Singleton<IndicatorParamterManager>.GetInstance()
                 .GetLineInfoList(IndicatorKeys.CandleATRPack, _candleDataHandler.KlinePeriod);

            // A hidden line adds no parameter, so its plotter has nothing to draw. The line info
            // list must have an entry for this index.
            if (!lineInfo_list[index].IsShow)
                return;

            srv.series_pen = lineInfo_list[index].pen; 
            srv.plot_area = plotAreaData.GetPlotArea();
            srv.series_data = series_data;
            srv.axis_x = BaseXAxisHandler.GetXAxis();
            srv.axis_y = BaseYAxisHandler.GetYAxis();
            // Stick interval, width and margin are copied from the candle series so each indicator
            // point sits at the centre of its candle.
            srv.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            srv.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            srv.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(srv);
        }
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data curDataVaule = null;
            // Returns an empty list when the bar has no stored value, for example before the first
            // calculation or for a bar skipped during matching.
            if (DataDic.ContainsKey(dateTime))
                curDataVaule = DataDic[dateTime];
            else return new List<MainTitleArgs>();
            var prevDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            index_item_data perDataVaule;
            // A missing previous bar leaves perDataVaule null, which disables the rise or fall
            // state below.
            DataDic.TryGetValue(prevDate, out perDataVaule);

            var value1 = "--"; var value2 = "--";
            if (curDataVaule != null)
            {
                value1 = curDataVaule.value1.ToString("F3");
                value2 = curDataVaule.value2.ToString("F3");
            }
            titleArgsList.Clear();
            var paramList =  Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleATRPack, _candleDataHandler.KlinePeriod);
            MainTitleArgs title1 = new MainTitleArgs(string.Format("({0})", paramList[0]), BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(title1);
            var lineInfo_list =  Singleton<IndicatorParamterManager>.GetInstance()
                .GetLineInfoList(IndicatorKeys.CandleATRPack, _candleDataHandler.KlinePeriod);

            if (lineInfo_list[0].IsShow)
            {
                bool? red = null;
                // red is true when the value rose against the previous bar and false when it fell;
                // it stays null when the values are equal or there is no previous bar. For
                // example, TR 1.2 after 1.0 gives true.
                if (perDataVaule != null && curDataVaule.value1 != perDataVaule.value1)
                    red = curDataVaule.value1 > perDataVaule.value1;
                MainTitleArgs title = new MainTitleArgs("TR:" + value1,
                    lineInfo_list[0].ColorIndex, red, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(title);
            }

            if (lineInfo_list[1].IsShow)
            {
                bool? red = null;
                if (perDataVaule != null && curDataVaule.value2 != perDataVaule.value2)
                    red = curDataVaule.value2 > perDataVaule.value2;
                MainTitleArgs title = new MainTitleArgs("ATR:" + value2,
                    lineInfo_list[1].ColorIndex, red, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(title);
            }
            return titleArgsList;
        }
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            var offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            // The offset counts bar steps along the X axis from date. The two end keys override
            // the lookup and jump straight to the last or first point.
            var curPoint = _trSeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
                curPoint = offest == CandleConfig.KeyRightEnd ? _trSeriesData.Points.LastOrDefault() : _trSeriesData.Points.FirstOrDefault();

            if (curPoint == null)
            {
                // When the target bar has no TR point, a positive offset clamps to the last point
                // and any other offset to the first. With no points at all, it returns the origin
                // and the unchanged date.
                curPoint = offest > 0 ? _trSeriesData.Points.LastOrDefault() : _trSeriesData.Points.FirstOrDefault();
                if (curPoint == null)
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
            }
            var rect = plotAreaData.GetPlotArea().TopLeft;
            var curIndex = BaseXAxisHandler.GetXAxis().value_to_index(curPoint.DateTime);
            var curluint = _candleDataHandler.GetCandleSeriesData();
            // Centre of the candle in pixels: bar index times slot width plus the plot left, the
            // margin and half a stick. For example, index 3, width 7 and interval 2 give 27 plus
            // left and margin plus 3.
            double curX = curIndex * (curluint.stickWidth + curluint.stickInterval) + rect.X + 
                curluint.leftDefaultMargin + (curluint.stickWidth - 1) / 2;
            // The ratio is inverted because screen Y grows downward. A ratio of 0.25 on a
            // 200-pixel plot lands 150 pixels below the top.
            double curY = plotAreaData.PlotAreaHeight *
                          (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(curPoint.Value)) + rect.Y;
            return new Tuple<Point, DateTime>(new Point(curX, curY), curPoint.DateTime);
        }
    }
}
