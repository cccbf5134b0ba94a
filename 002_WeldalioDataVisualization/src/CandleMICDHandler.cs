/*
 * Computes two indicator lines from the candle close prices and draws them as polylines, and also
 * supplies their title text and cursor positions. CalcPlotData empties the two series and the
 * time-keyed DataDic, gathers the closes, runs the line formula, keeps one point per displayed bar
 * that has a value, and sets the Y axis range from the values in view. InitVisualParameter gives
 * those same series objects to the two plotters. GetTitleInfoDataSet and GetMoveNextPoint read
 * DataDic and the first series as the last calculation left them. Subclasses change the settings
 * key, line names and formula through the three virtual members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.DataVisualization
{
    public class CandleMICDHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Points for the first line, one per displayed bar that has a computed value; the second
        /// series below holds the second line the same way.
        /// </summary>
        PolyLineDataSet _difSeriesData = new PolyLineDataSet();
        PolyLineDataSet _micdSeriesData = new PolyLineDataSet();
        IPolyLineVisual _difPolylinePlotter = new PolyLineVisual();
        IPolyLineVisual _micdPolylinePlotter = new PolyLineVisual();
        /// <summary>
        /// Maps each bar time to both line values, so a title can find a bar and the bar before it
        /// without searching the series.
        /// </summary>
        Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();

        /// <summary>The settings key, the two lines' names and their formula (CandleDBCDHandler gives DBCD's).</summary>
        protected virtual string PackKey => IndicatorKeys.CandleMICDPack;
        protected virtual string[] LineNames => new[] { "DIF", "MICD" };
        /// <summary>
        /// The formula fills dif and dem in place, index for index with close; n, m and t are the
        /// first three saved parameters, in that order.
        /// </summary>
        protected virtual void CalcLines(double[] close, double[] dif, double[] dem, int n, int m, int t) => formulas.MICD(close, dif, dem, n, m, t);

        public CandleMICDHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(_difPolylinePlotter);
            visualList.Add(_micdPolylinePlotter);
            _candleDataHandler = candleDataHandler;
        }
        /// <summary>
        /// Only the drawing parameters are removed; the series points and DataDic stay until the
        /// next CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            _difPolylinePlotter.listParameter.Clear();
            _micdPolylinePlotter.listParameter.Clear();
        }
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // The series and DataDic are emptied before the check below, so rejected data leaves
            // no points and no title values from an earlier run.
            _difSeriesData.Points.Clear();
            _micdSeriesData.Points.Clear();
            DataDic.Clear();

            if (!IsDataLegalWithParamsList(PackKey, out var calData
                , out var plotData, out var paramList) || calData is null || plotData is null)
                return;
            // paramList must hold at least three values, because CalcMICDData reads indices 0, 1
            // and 2.
            CalcMICDData(plotData.points, calData, paramList);
        }

        private void CalcMICDData(List<CandlePoint> plotData
            , SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData, List<int> paramList)
        {
            List<double> result = new List<double>();
            List<DateTime> c_keys = new List<DateTime>();
            //截取数据
            foreach (KeyValuePair<DateTime, Dictionary<Field, FieldValue>> pair in calData)
            {
                // Bars without a close are skipped together with their keys, so close indices
                // match c_keys.
                if (pair.Value.ContainsKey(QuoteFields.close))
                {
                    result.Add(pair.Value[QuoteFields.close].ValueAsDouble());
                    c_keys.Add(pair.Key);
                }
            }
            var close = result.ToArray();
            double[] dif = new double[close.Length];
            double[] dem = new double[close.Length];
            // dif and dem line up with c_keys: index i in any of them belongs to the i-th bar that
            // has a close.
            CalcLines(close, dif, dem, paramList[0], paramList[1], paramList[2]);
            int start = 0;
            int end = 0;
            foreach (var item in plotData)
            {
                var key = item.date_time;
                if (start == 0)
                {
                    // The bar's array index is found by looking its time up in c_keys.
                    end = c_keys.IndexOf(key);
                }
                else
                {
                    end += 1;
                }

                // IndexOf returns -1 for a time with no close in calData; such bars get no point.
                if (end < dif.Length && end != -1)
                {
                    index_item_data item_ForDic = new index_item_data { value1 = dif[end], value2 = dem[end] };
                    // The indexer overwrites, so a time that repeats in plotData keeps its last
                    // value.
                    DataDic[key] = item_ForDic;
                    _difSeriesData.Points.Add(new PolyLinePoint(item_ForDic.value1, key));
                    _micdSeriesData.Points.Add(new PolyLinePoint(item_ForDic.value2, key));
                }
            }
            //设置Y数据范围  
            double[] plotDif;
            double[] plotDem;
            try
            {
                // The Y range uses only the bars in view, for example with 100 closes and 20
                // plotted bars starting at index 80, values 80 to 99. If the first bar's time has
                // no close, IndexOf gives -1, and Skip with a negative count skips nothing.
                plotDif = dif.Skip(c_keys.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                plotDem = dem.Skip(c_keys.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();

            }
            catch (Exception ex)
            {
                plotDif = dif;
                plotDem = dem;
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "CandleMICDHandler", Business = "CalcMICDData" }, ex);
            }
            // Both lines share one range, and the same range is set on both Y axes.
            double arr_min = GetMinValueFromIndicatorResult(plotDif, plotDem);
            double arr_max = GetMaxValueFromIndicatorResult(plotDif, plotDem);
            BaseYAxisHandler.SetYSingleRange(arr_min, arr_max);
            BaseYAxisHandler.SetYaSingleRange(arr_min, arr_max);
            BaseYAxisHandler.YRightAxisType = YAxisValueType.INDICATORS;
            // Axis labels use three decimals, matching the title values.
            BaseYAxisHandler.SetDigit("F3");
        }
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(_difPolylinePlotter, VisualType.MainVisual);
            chart.AdjustVisuals(_micdPolylinePlotter, VisualType.MainVisual);
        }
        public override void InitVisualParameter()
        {
            _difPolylinePlotter.listParameter.Clear();
            _micdPolylinePlotter.listParameter.Clear();
            CreatePolyLineParameter(0, _difSeriesData, _difPolylinePlotter.listParameter);
            CreatePolyLineParameter(1, _micdSeriesData, _micdPolylinePlotter.listParameter);
        }
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            PolylineParameter lineParam = new PolylineParameter();
            lineParam.isCandle = true;
            // The line settings are read per K-line period, so each period can show or hide lines
            // and use its own pen.
            var lineList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(PackKey, _candleDataHandler.KlinePeriod);
            // A hidden line adds no parameter, which leaves its plotter's list empty.
            if (!lineList[index].IsShow)
            {
                return;
            }
            lineParam.series_pen = lineList[index].pen;
            lineParam.plot_area = plotAreaData.GetPlotArea();
            lineParam.series_data = series_data;
            lineParam.axis_x = BaseXAxisHandler.GetXAxis();
            lineParam.axis_y = BaseYAxisHandler.GetYAxis();
            // The stick spacing, width and margin are copied from the candle series so that line
            // points sit on the candle centres.
            lineParam.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            lineParam.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            lineParam.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(lineParam);
        }

        readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data item = null;
            if (DataDic.ContainsKey(dateTime))
            {
                item = DataDic[dateTime];
            }
            else
            {
                // A time with no value gives an empty list, not a list of placeholder titles.
                return new List<MainTitleArgs>();
            }
            // The previous bar is found one step back on the X axis; if it has no value,
            // secondItem stays null.
            var secondLastDt = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            DataDic.TryGetValue(secondLastDt, out var secondItem);
            string str_DIF_RESULT = "--";
            string str_MICD_RESULT = "--";
            if (item != null)
            {
                str_DIF_RESULT = item.value1.ToString("F3");
                str_MICD_RESULT = item.value2.ToString("F3");
            }
            var paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(PackKey, _candleDataHandler.KlinePeriod);
            titleArgsList.Clear();
            // The first title entry shows the three parameters, for example "(12,26,9)", in gray.
            MainTitleArgs title_param = new MainTitleArgs(
                $"({paramList[0]},{paramList[1]},{paramList[2]})", BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(title_param);
            var lineList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(PackKey, _candleDataHandler.KlinePeriod);
            if (lineList[0].IsShow)
            {
                // isUp is null when there is no previous bar or the value is unchanged; for
                // example DIF 1.200 against 1.150 gives true.
                bool? isUp = null;
                if (secondItem != null && item.value1 != secondItem.value1)
                {
                    isUp = item.value1 > secondItem.value1;
                }
                MainTitleArgs title_DIF = new MainTitleArgs($"{LineNames[0]}:{str_DIF_RESULT}", lineList[0].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(title_DIF);
            }


            if (lineList[1].IsShow)
            {
                bool? isUp = null;
                if (secondItem != null && item.value2 != secondItem.value2)
                {
                    isUp = item.value2 > secondItem.value2;
                }
                MainTitleArgs title_MICD = new MainTitleArgs($"{LineNames[1]}:{str_MICD_RESULT}", lineList[1].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(title_MICD);
            }

            // The list returned is the shared field, which is cleared and refilled on the next
            // call.
            return titleArgsList;
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // offest counts bars from date along the X axis.
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
#pragma warning disable CS8604 // 引用类型参数可能为 null。
            // Only the first line's series is searched, so the cursor follows the DIF line.
            PolyLinePoint point = _difSeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);
#pragma warning restore CS8604 // 引用类型参数可能为 null。
            // The two end keys jump straight to the first or last point, whatever date was found.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                point = offest == CandleConfig.KeyRightEnd ? _difSeriesData.Points.LastOrDefault() : _difSeriesData.Points.FirstOrDefault();
            }
            if (point is null)//找不到的情况下使用最后一个点替代
            {
                // A target past either end falls back to the last point when moving right and to
                // the first point when moving left.
                point = offest > 0 ? _difSeriesData.Points.LastOrDefault() : _difSeriesData.Points.FirstOrDefault();
                if (point is null)
                {
                    // With no points at all, the origin is returned with the date unchanged.
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }
            Point plotAreaStart = plotAreaData.GetPlotArea().TopLeft;
            int index = BaseXAxisHandler.GetXAxis().value_to_index(point.DateTime);
            CandleLineDataSet candleDataSet = _candleDataHandler.GetCandleSeriesData();
            // x is the centre of the bar's stick: for index 3, stick width 7, interval 2, plot
            // left 10 and margin 5, x = 3*9 + 10 + 5 + 3 = 45.
            double x = index * (candleDataSet.stickWidth + candleDataSet.stickInterval) + plotAreaStart.X + candleDataSet.leftDefaultMargin + (candleDataSet.stickWidth - 1d) / 2;
            // y flips the ratio so that 1 maps to the top edge and 0 to the bottom: for a height
            // of 200, ratio 0.25 and top 50, y = 200*0.75 + 50 = 200.
            double y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value)) + plotAreaStart.Y;

            return new Tuple<Point, DateTime>(new Point(x, y), point.DateTime);
        }
    }
}
