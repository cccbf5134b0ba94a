/*
 * Computes B36 and B612 indicator lines for the candle chart and supplies their drawing
 * parameters, title text and navigation points. CalcPlotData clears the state and reads bar fields
 * from calData. CalcB3612Data passes the close prices to formulas.B3612, then fills DataDic and
 * the two series for every plotted candle date that calData contains. It also sets the Y range
 * from the slice of results that lines up with the visible candles. InitVisualParameter must run
 * after a calculation, since it builds the polyline parameters from those series.
 * GetTitleInfoDataSet reads DataDic, and GetMoveNextPoint reads the B36 series.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.DataVisualization
{
    public class CandleB3612Handler : CandleIndicatorsBaseDataHandler
    {
        #region 成员变量
        /// <summary>
        /// Both series are emptied and rebuilt on every CalcPlotData call, so they hold only
        /// plotted dates.
        /// </summary>
        readonly PolyLineDataSet _b36SeriesData = new PolyLineDataSet();
        readonly PolyLineDataSet _b612SeriesData = new PolyLineDataSet();
        readonly IPolyLineVisual _b36PolylinePlotter = new PolyLineVisual();
        readonly IPolyLineVisual _b612PolylinePlotter = new PolyLineVisual();
        /// <summary>
        /// Keyed by plotted candle date; value1 is B36 and value2 is B612.
        /// </summary>
        readonly Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();

        /// <summary>
        /// The title list is reused on each call, and titleArgs, the fixed "B3612" label, always
        /// comes first.
        /// </summary>
        readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        readonly MainTitleArgs titleArgs = new MainTitleArgs("B3612", BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);
        #endregion
        public CandleB3612Handler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {

            // Registering both plotters in visualList lets the base class handle them with its
            // other visuals.
            visualList.Add(_b36PolylinePlotter);
            visualList.Add(_b612PolylinePlotter);
            this._candleDataHandler = candleDataHandler;

        }
        public override void ClearData()
        {
            // Only the drawing parameters are cleared; the series and DataDic keep their data
            // until the next calculation.
            _b36PolylinePlotter.listParameter.Clear();
            _b612PolylinePlotter.listParameter.Clear();
        }
        public override void CalcPlotData(Weldalio.Core.Security calSecurity, bool isPush = false)
        {
            _b36SeriesData.Points.Clear();
            _b612SeriesData.Points.Clear();
            // The clearing happens before the legality check, so rejected data leaves empty lines
            // and no titles.
            DataDic.Clear();

            if (!IsDataLegal(out var calData, out var plotData) || calData == null || plotData == null)
            {
                return;
            }
            CalcB3612Data(plotData.points, calData);
        }

        private void CalcB3612Data(List<CandlePoint> plotData, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData)
        {
            // Close, high and low are collected separately; a bar missing a field holds NaN in that
            // list, so list positions line up with calData.
            List<double> recentClose = new List<double>();
            List<double> recentHigh = new List<double>();
            List<double> recentLow = new List<double>();

            // 数据计算
            foreach (var item in calData)
            {
                var barData = item.Value;
                if (barData.ContainsKey(QuoteFields.close))
                {
                    recentClose.Add(barData[QuoteFields.close].ValueAsDouble());
                }
                else
                {
                    recentClose.Add(double.NaN);
                }
                if (barData.ContainsKey(QuoteFields.high))
                {
                    recentHigh.Add(barData[QuoteFields.high].ValueAsDouble());
                }
                else
                {
                    recentHigh.Add(double.NaN);
                }
                if (barData.ContainsKey(QuoteFields.low))
                {
                    recentLow.Add(barData[QuoteFields.low].ValueAsDouble());
                }
                else
                {
                    recentLow.Add(double.NaN);
                }
            }


            // The output arrays have one slot per calData bar, so result i belongs to the i-th
            // date in dataDate.
            var b36Values = new double[recentClose.Count];
            var b612Values = new double[recentClose.Count];
            formulas.B3612(recentClose.ToArray(), b36Values, b612Values);
            // dataDate follows the sorted key order of calData, which is the same order as the
            // close list.
            var dataDate = calData.Keys.ToList();
            int timeBefindex = 0;
            int index = 0;
            foreach (var item in plotData)
            {
                DateTime dateTime = item.date_time;

                // Each plotted candle's index is found by searching dataDate for its date, and -1
                // means calData lacks that date.
                if (timeBefindex == 0)
                {
                    index = dataDate.IndexOf(dateTime);
                }
                else
                {
                    index++;
                }

                // Dates missing from calData are skipped, so they get no title entry and no line
                // point.
                if (index >= b36Values.Length || index == -1) continue;
                index_item_data indexData = new index_item_data()
                {
                    value1 = b36Values[index],
                    value2 = b612Values[index]
                };
                // If calData holds D1..D5 and D3..D5 are plotted, results 2, 3 and 4 are stored
                // under D3, D4 and D5.
                DataDic[dateTime] = indexData;


                _b36SeriesData.Points.Add(new PolyLinePoint(indexData.value1, dateTime));
                _b612SeriesData.Points.Add(new PolyLinePoint(indexData.value2, dateTime));


            }

            // 计算Y轴
            double[] visibleB36;
            double[] visibleB612;

            try
            {
                // The visible slice starts at the first plotted date and has one entry per plotted
                // candle; with 100 bars, the first plotted at position 60 and 40 candles plotted,
                // results 60..99 are used.
                visibleB36 = b36Values.Skip(dataDate.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                visibleB612 = b612Values.Skip(dataDate.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
            }
            catch (Exception ex)
            {
                // This branch is reached when plotData is empty and plotData[0] throws; the range
                // then spans every result.
                visibleB36 = b36Values;
                visibleB612 = b612Values;
                //APMInfo错误信息+崩溃
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo() { WidgetName = nameof(CandleB3612Handler), Business = nameof(CalcB3612Data) }, ex);
            };
            // Both lines share one min and max, so they are drawn on the same scale.
            var min = GetMinValueFromIndicatorResult(new double[][] { visibleB36, visibleB612 });
            var max = GetMaxValueFromIndicatorResult(new double[][] { visibleB36, visibleB612 });
            BaseYAxisHandler.SetYSingleRange(min, max);
            BaseYAxisHandler.SetYaSingleRange(min, max);
            // Three decimals match the F3 used in the title text.
            BaseYAxisHandler.SetDigit("F3");
            BaseYAxisHandler.YRightAxisType = YAxisValueType.Normal;
        }

        public override void InitVisual(IGetContainer chart)
        {
            // Both plotters are added as main visuals of the chart.
            chart.AdjustVisuals(_b36PolylinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(_b612PolylinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        /// <summary>
        /// 图创建可视化对象
        /// </summary>
        public override void InitVisualParameter()
        {
            // Line settings index 0 configures B36 and index 1 configures B612.
            _b36PolylinePlotter.listParameter.Clear();
            _b612PolylinePlotter.listParameter.Clear();
            CreatePolyLineParameter(0, _b36SeriesData, _b36PolylinePlotter.listParameter);
            CreatePolyLineParameter(1, _b612SeriesData, _b612PolylinePlotter.listParameter);
        }
        /// <summary>
        /// 指标线的可视化参数处理
        /// </summary>
        /// <param name="index"></param>
        /// <param name="series_data"></param>
        /// <param name="visualParamList"></param>
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            PolylineParameter visual_parameter = new PolylineParameter();
            visual_parameter.isCandle = true;
            List<Weldalio.Sdk.IndicatorLineInfo> indicatorLines = Weldalio.Util.Singleton<Weldalio.Sdk.IndicatorParamterManager>.GetInstance().GetLineInfoList(Weldalio.Sdk.IndicatorKeys.CandleB3612Pack, this._candleDataHandler.KlinePeriod);
            // Line settings are read for the current K-line period; a hidden line gets no
            // parameter, so its plotter draws nothing.
            if (!indicatorLines[index].IsShow) return;
            visual_parameter.series_pen = indicatorLines[index].pen;

            visual_parameter.plot_area = plotAreaData.GetPlotArea();
            visual_parameter.series_data = series_data;
            visual_parameter.axis_x = BaseXAxisHandler.GetXAxis();
            visual_parameter.axis_y = BaseYAxisHandler.GetYAxis();

            // The candle series' stick geometry is copied so that line points sit over the
            // matching candles.
            visual_parameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            visual_parameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            visual_parameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(visual_parameter);
        }


        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data currentValues;
            // A date without results returns an empty list, not even the "B3612" label.
            if (DataDic.ContainsKey(dateTime))
            {
                currentValues = DataDic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }

            DateTime prev_date = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            // The previous date comes from the X axis; if it has no entry, prevValues stays
            // null and both rise flags stay null.
            DataDic.TryGetValue(prev_date, out var prevValues);

            string b36Text = "--";
            string b612Text = "--";
            if (currentValues != null)
            {
                b36Text = currentValues.value1.ToString("F3");
                b612Text = currentValues.value2.ToString("F3");
            }

            titleArgsList.Clear();
            titleArgsList.Add(titleArgs);
            List<Weldalio.Sdk.IndicatorLineInfo> indicatorLines = Weldalio.Util.Singleton<Weldalio.Sdk.IndicatorParamterManager>.GetInstance().GetLineInfoList(Weldalio.Sdk.IndicatorKeys.CandleB3612Pack, this._candleDataHandler.KlinePeriod);
            if (indicatorLines[0].IsShow)
            {


                bool? b36Rising = null;
                // The flag stays null when there is no previous entry or no change; 1.250 after
                // 1.200 gives true.
                if (prevValues != null && currentValues.value1 != prevValues.value1)
                {
                    b36Rising = currentValues.value1 > prevValues.value1;
                }
                MainTitleArgs b36TitleArgs = new MainTitleArgs("B36:" + b36Text, indicatorLines[0].ColorIndex, b36Rising, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(b36TitleArgs);


            }
            if (indicatorLines[1].IsShow)
            {
                bool? b612Rising = null;
                if (prevValues != null && currentValues.value2 != prevValues.value2)
                {
                    b612Rising = currentValues.value2 > prevValues.value2;
                }
                MainTitleArgs b612TitleArgs = new MainTitleArgs("B612:" + b612Text, indicatorLines[1].ColorIndex, b612Rising, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(b612TitleArgs);

            }
            return titleArgsList;
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // The target date is found by moving offest steps along the X axis from date.
            var offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);

            var lastPoint =
                _b36SeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);

            // The left-end and right-end keys jump straight to the first or last point of the
            // series.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                lastPoint = (offest == CandleConfig.KeyRightEnd)
                    ? _b36SeriesData.Points.LastOrDefault()
                    : _b36SeriesData.Points.FirstOrDefault();
            }

            // A target date with no point falls back to the last point for a positive offset and
            // to the first otherwise; an empty series returns the origin and the date passed in.
            if (lastPoint == null)
            {
                lastPoint = (offest > 0)
                    ? _b36SeriesData.Points.LastOrDefault()
                    : _b36SeriesData.Points.FirstOrDefault();
                if (lastPoint == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }

            Point plotAreaOrigionP = plotAreaData.GetPlotArea().TopLeft;
            // The x position is the centre of the candle: index 3, stick width 7, interval 2,
            // origin 10 and margin 4 give 27 + 10 + 4 + 3 = 44.
            double index = BaseXAxisHandler.GetXAxis().value_to_index(lastPoint.DateTime, false);
            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            double canvas_x = index * (candleSeriesData.stickWidth + candleSeriesData.stickInterval) +
                          plotAreaOrigionP.X + candleSeriesData.leftDefaultMargin
                      + (candleSeriesData.stickWidth - 1) / 2;
            // A ratio of 1 maps to the plot top and 0 to the bottom; ratio 0.25 with height 200
            // and origin 50 gives y = 200.
            var ratio = BaseYAxisHandler.GetYAxis().ConvertValueToRatio(lastPoint.Value);
            double canvas_y = plotAreaData.PlotAreaHeight * (1 - ratio) +
                          plotAreaOrigionP.Y;

            return new Tuple<Point, DateTime>(new Point(canvas_x, canvas_y), lastPoint.DateTime);
        }

    }
}
