/*
 * Turns the candle data series into a long-line indicator pane with a line, its moving average and
 * zero-based columns, plus the header text and cursor positions for that pane. CalcPlotData clears
 * the three datasets, reads high, low, close and volume from every row of the calculation data,
 * and runs the formula. It then keeps only the values whose dates match the visible candle points,
 * filling the datasets, the per-date DataDic and the Y-axis range. InitVisualParameter then builds
 * drawing parameters that point at those datasets, and InitVisual adds the three plotters to the
 * chart. GetTitleInfoDataSet and GetMoveNextPoint read back what the last CalcPlotData left in
 * DataDic and _longSeriesData.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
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
    /// <summary>
    /// 长线副图数据处理器
    /// </summary>    
    public class CandleLongLineHandler : CandleIndicatorsBaseDataHandler
    {
        #region 变量
        /// <summary>
        /// 长线线数据
        /// </summary>        
        private readonly PolyLineDataSet _longSeriesData = new PolyLineDataSet();
        /// <summary>
        /// 长线均线数据
        /// </summary>
        private readonly PolyLineDataSet _maSeriesData = new PolyLineDataSet();
        /// <summary>
        /// 柱状数据
        /// </summary>
        private readonly ColumnDataSet _longColumnSeriesData = new ColumnDataSet();

        /// <summary>
        /// 长线折线图类型的绘制器
        /// </summary>
        private readonly IPolyLineVisual _longPolylinePlotter = new PolyLineVisual();

        /// <summary>
        /// 均线折线图类型的绘制器
        /// </summary>
        private readonly IPolyLineVisual _maPolylinePlotter = new PolyLineVisual();

        /// <summary>
        /// 长线 柱状绘制器
        /// </summary>
        private readonly IColumnVisual _longColumnVisualPlotter = new CandleColumnVisual();

        /// <summary>
        /// 信息头数据集合
        /// </summary>
        private readonly Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();

        /// <summary>
        /// 信息头数据
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        /// <summary>
        /// 存储需要绘制的信息头数据
        /// </summary>
        private readonly MainTitleArgs titleArgs;

        /// <summary>The pane's title, its line's name and settings key, and its formula (CandleShortLineHandler gives the short line's).</summary>
        protected virtual string TitleText => "LONG长线";
        protected virtual string LineName => "LONG";
        protected virtual string PackKey => IndicatorKeys.CandleLongLinePack;
        /// <summary>
        /// line and ma are output buffers that the formula writes into; the caller allocates them.
        /// </summary>
        protected virtual void CalcLine(double[] close, double[] high, double[] low, double[] volume, double[] line, double[] ma) => formulas.LongLine(close, high, low, volume, line, ma);
        #endregion

        #region 构造
        public CandleLongLineHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            // TitleText is virtual, so a subclass override supplies this title even though this
            // runs before the subclass constructor body.
            titleArgs = new MainTitleArgs(TitleText, BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);
            // Registers the plotters with the base list in a fixed order: long line, MA line, then
            // columns.
            visualList.Add(_longPolylinePlotter);
            visualList.Add(_maPolylinePlotter);
            visualList.Add(_longColumnVisualPlotter);

            // The provider is kept for the stick width, interval, margin and K-line period used
            // when building parameters and cursor points.
            _candleDataHandler = candleDataHandler;
        }
        #endregion

        public override void ClearData()
        {
            // Clears the parameters but not the datasets, so the next InitVisualParameter builds
            // fresh parameters over whatever CalcPlotData last produced.
            _longPolylinePlotter.listParameter.Clear();
            _maPolylinePlotter.listParameter.Clear();
            _longColumnVisualPlotter.columnParameter.series_data?.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // The lists are emptied before validation, so a rejected or empty input leaves the
            // pane blank rather than showing the previous security's values.
            _longSeriesData.Points.Clear();
            _maSeriesData.Points.Clear();
            _longColumnSeriesData.points.Clear();
            DataDic.Clear();

            // Both the full calculation series and the visible plot points are needed, because the
            // formula runs on all history but only the visible dates get plotted.
            if (!IsDataLegal(out var calData, out var plotData) || calData == null || plotData == null)
            {
                return; 
            }

            CalcLongLineData(plotData.points, calData);
        }

        private void CalcLongLineData(List<CandlePoint> plotData, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData)
        {
            List<double> high = new List<double>();
            List<double> low = new List<double>();
            List<double> close = new List<double>();
            List<double> volume = new List<double>();

            foreach (var item in calData)
            {
                var temp = item.Value;
                if (temp.ContainsKey(QuoteFields.high))
                    high.Add(temp[QuoteFields.high].ValueAsDouble());
                else
                    high.Add(double.NaN);
                if (temp.ContainsKey(QuoteFields.low))
                    low.Add(temp[QuoteFields.low].ValueAsDouble());
                else
                    low.Add(double.NaN);
                if (temp.ContainsKey(QuoteFields.close))
                    close.Add(temp[QuoteFields.close].ValueAsDouble());
                else
                    close.Add(double.NaN);
                if (temp.ContainsKey(QuoteFields.transaction_volume))
                    volume.Add(temp[QuoteFields.transaction_volume].ValueAsDouble());
            }
            // Both outputs are sized by the count of high values. A row missing a price field
            // holds NaN in that list; a row missing its volume shifts the later volumes out of
            // step.
            double[] long_line = new double[high.Count];
            double[] ma_line = new double[high.Count];
            CalcLine(close.ToArray(), high.ToArray(), low.ToArray(), volume.ToArray(), long_line, ma_line);

            // Sorted keys give each calculation row a position matching its index in long_line and
            // ma_line.
            var orderKeys = calData.Keys.ToList();
            int index1 = 0;
            int index2 = 0;
            foreach (var kv in plotData)
            {
                DateTime dt = kv.date_time;
                // index1 stays 0 in this loop, so each point's date is located with IndexOf. For
                // example, with keys d0..d9 and plot dates d6..d9, the indices are 6 to 9.
                if (index1 == 0)
                {
                    index2 = orderKeys.IndexOf(dt);
                }
                else
                {
                    index2 += 1;
                }
                // Dates with no calculation row (-1) or past the end of the computed arrays get no
                // column, line point or header entry.
                if (index2 >= long_line.Length || index2 == -1)
                    continue;
                index_item_data item = new index_item_data
                {
                    value1 = long_line[index2],
                    value2 = ma_line[index2],
                };
                // The same values are kept by date so the header can show them for the hovered
                // candle.
                DataDic[dt] = item;
                // Positive values draw with the rise pen, and zero or negative values with the
                // fall pen. Each column spans from 0 to the value.
                var line = item.value1 > 0 ? ChartHelpers.RisePen : ChartHelpers.CandleFallPen;
                _longColumnSeriesData.points.Add(new ColumnPonit(dt, 0, item.value1, line));
                _longSeriesData.Points.Add(new PolyLinePoint(item.value1, dt));
                _maSeriesData.Points.Add(new PolyLinePoint(item.value2, dt));
            }

            double[] long_slice;
            double[] ma_slice;
            try
            {
                // Takes the visible window for scaling: with 10 keys, the first plot date at index
                // 6 and 4 plot points, the slice holds elements 6 to 9. If IndexOf returns -1,
                // Skip starts at 0.
                long_slice = long_line.Skip(orderKeys.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                ma_slice = ma_line.Skip(orderKeys.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray(); ;
            }
            catch (Exception ex)
            {
                // An empty plotData makes plotData[0] throw, so the range falls back to the whole
                // series and the exception goes to the APM statistics.
                long_slice = long_line;
                ma_slice = ma_line;
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = nameof(CandleLongLineHandler), Business = "CalcLongLineData" }, ex);
            }

            double lMin = GetMinValueFromIndicatorResult(long_slice, ma_slice);
            double lMax = GetMaxValueFromIndicatorResult(long_slice, ma_slice);

            // Left and right axes get the same range, and labels use three decimals to match the
            // header values.
            this.BaseYAxisHandler.SetYSingleRange(lMin, lMax);
            this.BaseYAxisHandler.SetYaSingleRange(lMin, lMax);
            this.BaseYAxisHandler.SetDigit("F3");
            this.BaseYAxisHandler.YRightAxisType = YAxisValueType.NumberValue;
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(_longPolylinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(_maPolylinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(_longColumnVisualPlotter, VisualType.MainVisual, CurdType.Add);           
        }

        public override void InitVisualParameter()
        {
            _longPolylinePlotter.listParameter.Clear();
            _maPolylinePlotter.listParameter.Clear();
            // The column parameter is rebuilt every time, picking up the current axes, plot area
            // and stick geometry.
            _longColumnVisualPlotter.columnParameter = GetColumnLineParameter();
            // Index 0 of the settings list belongs to the long line and index 1 to the MA line.
            CreatePolyLineParameter(0, _longSeriesData, _longPolylinePlotter.listParameter);
            CreatePolyLineParameter(1, _maSeriesData, _maPolylinePlotter.listParameter);
        }

        /// <summary>
        /// 柱状参数
        /// </summary>
        private CandleColumnLineParameter GetColumnLineParameter()
        {
            CandleColumnLineParameter parameter = new CandleColumnLineParameter
            {
                plot_area = plotAreaData.GetPlotArea(),
                series_data = _longColumnSeriesData,
                axis_x = BaseXAxisHandler.GetXAxis(),
                axis_y = BaseYAxisHandler.GetYAxis(),
                stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth,
                stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval,
                leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin,
            };
            // Columns are drawn as wide as a candle stick.
            parameter.LineWidth = parameter.stickWidth;
            return parameter;
        }

        /// <summary>
        /// 创建折线
        /// </summary>
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            PolylineParameter parameter = new PolylineParameter { isCandle = true };
            // Settings are looked up by PackKey and K-line period, so each period can show or hide
            // and colour the lines on its own.
            var list = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(PackKey, _candleDataHandler.KlinePeriod);
            // A hidden line adds no parameter, so its plotter keeps the empty list left by
            // InitVisualParameter and draws nothing.
            if (!list[index].IsShow) return;

            parameter.series_pen = list[index].pen;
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
            index_item_data item;
            if (DataDic.ContainsKey(dateTime))
            {
                item = DataDic[dateTime];
            }
            else
            {
                // Dates not plotted in the last calculation get no header at all, not even the
                // title.
                return new List<MainTitleArgs>();
            }

            // The previous bar's date comes from the X axis, so the comparison follows bar order,
            // not calendar days.
            DateTime beforeDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            DataDic.TryGetValue(beforeDate, out index_item_data itemB);
            string value1 = "--";
            string value2 = "--";
            if (item != null)
            {
                value1 = item.value1.ToString("F3");
                value2 = item.value2.ToString("F3");
            }
            // The same list instance is cleared and returned on each call, so a caller holding an
            // earlier result sees it change.
            titleArgsList.Clear();
            titleArgsList.Add(titleArgs);
            var list = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(PackKey, _candleDataHandler.KlinePeriod);
            if (list[0].IsShow)
            {
                // rise is true when the value went up from the previous bar and false when it went
                // down. It is null when the value is unchanged or there is no previous bar.
                bool? rise = (item != null && itemB != null && item.value1 != itemB.value1) ? (item.value1 > itemB.value1) : (bool?)null;
                MainTitleArgs param = new MainTitleArgs(LineName + ":" + value1, list[0].ColorIndex, rise, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(param);
            }
            if (list[1].IsShow)
            {
                bool? rise = (item != null && itemB != null && item.value2 != itemB.value2) ? (item.value2 > itemB.value2) : (bool?)null;
                MainTitleArgs param = new MainTitleArgs("MA1:" + value2, list[1].ColorIndex, rise, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(param);
            }
            return titleArgsList;
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);

            // The cursor moves offest bars from date along the long-line points. The point found
            // gives both the screen position and the date returned.
            var data = _longSeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                // The end keys jump straight to the first or last plotted point, whatever the
                // offset.
                data = offest == CandleConfig.KeyRightEnd ? _longSeriesData.Points.LastOrDefault() : _longSeriesData.Points.FirstOrDefault();
            }

            if (data == null)
            {
                // Moving past either end clamps to the last point (forward) or the first point
                // (backward or zero). An empty series returns the origin with the unchanged date.
                data = offest > 0 ? _longSeriesData.Points.LastOrDefault() : _longSeriesData.Points.FirstOrDefault();
                if (data == null) return new Tuple<Point, DateTime>(new Point(0, 0), date);
            }

            Point p0 = plotAreaData.GetPlotArea().TopLeft;

            int index = BaseXAxisHandler.GetXAxis().value_to_index(data.DateTime);
            var cData = _candleDataHandler.GetCandleSeriesData();
            // Centres X on the stick: with index 3, width 5, interval 2, plot left 10 and margin
            // 4, X = 3*7 + 10 + 4 + 2 = 37.
            double offestDate_X = index * (cData.stickWidth + cData.stickInterval) + p0.X + cData.leftDefaultMargin + (cData.stickWidth - 1) / 2;
            // A ratio of 0 maps to the bottom edge and 1 to the top: with height 100, ratio 0.25
            // and top 20, Y = 100*0.75 + 20 = 95.
            double offestDate_Y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(data.Value, double.NaN)) + p0.Y;

            return new Tuple<Point, DateTime>(new Point(offestDate_X, offestDate_Y), data.DateTime);
        }
    }
}
