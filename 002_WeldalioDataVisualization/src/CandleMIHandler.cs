/*
 * Computes the A and MI lines from candle close prices with one saved parameter, draws them as two
 * polylines, and supplies title text and cursor positions for them. CalcPlotData resets both
 * series and the time-keyed DataDic, runs formulas.MI over every bar that has a close, then keeps
 * one point per displayed bar and fits the Y axes to the values in view. InitVisualParameter
 * builds drawing parameters that reference those series, and only for lines that are set to show.
 * The title and cursor methods read DataDic and the A series from the most recent calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.DataVisualization
{
    public class CandleMIHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// A line points, one per displayed bar that has a value; the MI series beside it is filled
        /// in step.
        /// </summary>
        PolyLineDataSet _aSeriesData = new PolyLineDataSet();
        PolyLineDataSet _miSeriesData = new PolyLineDataSet();
        IPolyLineVisual _aPolylinePlotter = new PolyLineVisual();
        IPolyLineVisual _miPolylinePlotter = new PolyLineVisual();
        /// <summary>
        /// Bar time to both values, used for the title of a bar and for the comparison with the bar
        /// before it.
        /// </summary>
        Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();
        public CandleMIHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(_aPolylinePlotter);
            visualList.Add(_miPolylinePlotter);
            _candleDataHandler = candleDataHandler;
        }
        /// <summary>
        /// Removes the drawing parameters only; computed points and DataDic are kept.
        /// </summary>
        public override void ClearData()
        {
            _aPolylinePlotter.listParameter.Clear();
            _miPolylinePlotter.listParameter.Clear();
        }
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // The reset comes before validation, so invalid data clears the lines and titles
            // instead of leaving old ones.
            _aSeriesData.Points.Clear();
            _miSeriesData.Points.Clear();
            DataDic.Clear();
            if (!IsDataLegalWithParamsList(IndicatorKeys.CandleMIPack, out var calData
                , out var plotData, out var paramList) || calData is null || plotData is null)
                return;
            // paramList[0] must exist; it is the only parameter MI takes.
            CalcMIData(plotData.points, calData, paramList);
        }

        private void CalcMIData(List<CandlePoint> plotData
            , SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData, List<int> paramList)
        {
            List<double> result = new List<double>();
            List<DateTime> c_keys = new List<DateTime>();
            //截取数据
            foreach (KeyValuePair<DateTime, Dictionary<Field, FieldValue>> pair in calData)
            {
                // Bars without a close are skipped; c_keys keeps the time of each kept close so
                // indices stay aligned.
                if (pair.Value.ContainsKey(QuoteFields.close))
                {
                    result.Add(pair.Value[QuoteFields.close].ValueAsDouble());
                    c_keys.Add(pair.Key);
                }
            }
            var close = result.ToArray();
            double[] aArray = new double[close.Length];
            double[] miArray = new double[close.Length];
            // aArray and miArray are filled in place and have the same index as close and c_keys.
            formulas.MI(close, aArray, miArray, paramList[0]);
            int start = 0;
            int end = 0;
            foreach (var item in plotData)
            {
                var key = item.date_time;
                if (start == 0)
                {
                    // The bar time is looked up in c_keys to find its index in the result arrays.
                    end = c_keys.IndexOf(key);
                }
                else
                {
                    end += 1;
                }
                // IndexOf returns -1 for a time missing from calData or without a close; such bars
                // get no point.
                if (end < aArray.Length && end != -1)
                {
                    index_item_data item_ForDic = new index_item_data { value1 = aArray[end], value2 = miArray[end] };
                    // A time that repeats in plotData overwrites its earlier entry.
                    DataDic[key] = item_ForDic;
                    _aSeriesData.Points.Add(new PolyLinePoint(item_ForDic.value1, key));
                    _miSeriesData.Points.Add(new PolyLinePoint(item_ForDic.value2, key));
                }
            }
            //设置Y数据范围  
            double[] arr_aVisible;
            double[] arr_miVisible;
            try
            {
                // Only the visible window sets the range, for example 200 closes with 50 plotted
                // bars from index 150 gives values 150 to 199; a -1 from IndexOf makes Skip start
                // at 0.
                arr_aVisible = aArray.Skip(c_keys.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                arr_miVisible = miArray.Skip(c_keys.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();

            }
            catch (Exception ex)
            {
                arr_aVisible = aArray;
                arr_miVisible = miArray;
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "CandleMIHandler", Business = "CalcMIData" }, ex);
            }
            // The range covers both lines together and is applied to both Y axes.
            double arr_min = GetMinValueFromIndicatorResult(arr_aVisible, arr_miVisible);
            double arr_max = GetMaxValueFromIndicatorResult(arr_aVisible, arr_miVisible);
            BaseYAxisHandler.SetYSingleRange(arr_min, arr_max);
            BaseYAxisHandler.SetYaSingleRange(arr_min, arr_max);
            BaseYAxisHandler.YRightAxisType = YAxisValueType.INDICATORS;
            // Three decimals on the axis, the same as in the titles.
            BaseYAxisHandler.SetDigit("F3");
        }
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(_aPolylinePlotter, VisualType.MainVisual);
            chart.AdjustVisuals(_miPolylinePlotter, VisualType.MainVisual);
        }
        public override void InitVisualParameter()
        {
            _aPolylinePlotter.listParameter.Clear();
            _miPolylinePlotter.listParameter.Clear();
            int index = 0;
            // index++ gives 0 to the A line and 1 to the MI line, matching their order in the
            // saved line settings.
            CreatePolyLineParameter(index++, _aSeriesData, _aPolylinePlotter.listParameter);
            CreatePolyLineParameter(index++, _miSeriesData, _miPolylinePlotter.listParameter);
        }
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            PolylineParameter lineParam = new PolylineParameter();
            lineParam.isCandle = true;
            // Line visibility and pens come from the settings for the current K-line period.
            var lineList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleMIPack, _candleDataHandler.KlinePeriod);
            // A hidden line gets no parameter, so nothing is drawn for it.
            if (!lineList[index].IsShow)
            {
                return;
            }
            lineParam.series_pen = lineList[index].pen;
            lineParam.plot_area = plotAreaData.GetPlotArea();
            lineParam.series_data = series_data;
            lineParam.axis_x = BaseXAxisHandler.GetXAxis();
            lineParam.axis_y = BaseYAxisHandler.GetYAxis();
            // The candle geometry is copied so that each point lines up with its candle.
            lineParam.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            lineParam.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            lineParam.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(lineParam);
        }

        readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data item;
            if (DataDic.ContainsKey(dateTime))
            {
                item = DataDic[dateTime];
            }
            else
            {
                // With no value for the time, no titles are shown at all.
                return new List<MainTitleArgs>();
            }
            // The bar one step back on the X axis is used for the rise or fall marker; it may be
            // missing, leaving secondItem null.
            var secondLastDt = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            DataDic.TryGetValue(secondLastDt, out var secondItem);
            string str_A = "--";
            string str_MI = "--";
            if (item != null)
            {
                str_A = item.value1.ToString("F3");
                str_MI = item.value2.ToString("F3");
            }
            var paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleMIPack, _candleDataHandler.KlinePeriod);
            titleArgsList.Clear();
            // The parameter title shows the single MI parameter, for example "(12)".
            MainTitleArgs title_param = new MainTitleArgs(
                $"({paramList[0]})", BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(title_param);
            var lineList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleMIPack, _candleDataHandler.KlinePeriod);

            if (lineList[0].IsShow)
            {
                // null means no previous value or no change; true means the value rose from the
                // previous bar.
                bool? isUp = null;
                if (secondItem != null && item.value1 != secondItem.value1)
                {
                    isUp = item.value1 > secondItem.value1;
                }
                MainTitleArgs title_A = new MainTitleArgs($"A:{str_A}", lineList[0].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(title_A);
            }
            if (lineList[1].IsShow)
            {
                bool? isUp = null;
                if (secondItem != null && item.value2 != secondItem.value2)
                {
                    isUp = item.value2 > secondItem.value2;
                }
                MainTitleArgs title_MI = new MainTitleArgs($"MI:{str_MI}", lineList[1].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(title_MI);
            }


            // The same list instance is returned on every call and is refilled by the next one.
            return titleArgsList;
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // The target date lies offest bars from date.
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
#pragma warning disable CS8604 // 引用类型参数可能为 null。
            // The cursor snaps to the A line's points only.
            PolyLinePoint point = _aSeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);
#pragma warning restore CS8604 // 引用类型参数可能为 null。
            // The end keys jump to the first or last A point, overriding the date search.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                point = offest == CandleConfig.KeyRightEnd ? _aSeriesData.Points.LastOrDefault() : _aSeriesData.Points.FirstOrDefault();
            }
            if (point is null)//找不到的情况下使用最后一个点替代
            {
                // When the target is outside the series, a positive offset uses the last point and
                // any other offset uses the first.
                point = offest > 0 ? _aSeriesData.Points.LastOrDefault() : _aSeriesData.Points.FirstOrDefault();
                if (point is null)
                {
                    // An empty series yields the origin and the incoming date.
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }
            Point plotAreaStart = plotAreaData.GetPlotArea().TopLeft;
            int index = BaseXAxisHandler.GetXAxis().value_to_index(point.DateTime);
            CandleLineDataSet candleDataSet = _candleDataHandler.GetCandleSeriesData();
            // x is the stick centre: index times stick pitch, plus plot left, margin and half the
            // stick width less one pixel.
            double x = index * (candleDataSet.stickWidth + candleDataSet.stickInterval) + plotAreaStart.X + candleDataSet.leftDefaultMargin + (candleDataSet.stickWidth - 1d) / 2;
            // y measures the value's axis ratio down from the top: ratio 1 is the top edge, 0 the
            // bottom.
            double y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value)) + plotAreaStart.Y;

            return new Tuple<Point, DateTime>(new Point(x, y), point.DateTime);
        }
    }
}
