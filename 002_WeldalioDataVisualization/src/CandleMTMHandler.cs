/*
 * Computes MTM and its moving-average line from bar closes and draws them as two polylines on the
 * chart's shared axes. CalcPlotData must run first: it fills both point sets and DataDic, and sets
 * the Y range from the visible window. InitVisualParameter then binds those point sets to the
 * plotters, GetTitleInfoDataSet reads DataDic, and GetMoveNextPoint reads the MTM points.
 * ClearData drops only the plotter parameters, so computed points survive until the next
 * calculation.
 */
using Weldalio.Core;
using GalvoLin;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.DataVisualization
{
    public class CandleMTMHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Points of the MTM line. Each CalcPlotData clears and refills them, and
        /// InitVisualParameter hands them to the plotter.
        /// </summary>
        private readonly PolyLineDataSet _mtmSeriesData = new PolyLineDataSet();
        private readonly PolyLineDataSet _mtmmaSeriesData = new PolyLineDataSet();

        private readonly IPolyLineVisual _mtmPolylinePlotter = new PolyLineVisual();
        private readonly IPolyLineVisual _mtmmaPolylinePlotter = new PolyLineVisual();

        /// <summary>
        /// Per-date MTM and MTMMA values, kept only for plotted dates that have a close. Titles
        /// read them to show values and to compare with the previous bar.
        /// </summary>
        private readonly Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();

        /// <summary>
        /// Reused result list. GetTitleInfoDataSet clears and refills it, so a list returned by an
        /// earlier call changes on the next call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        public CandleMTMHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            this.visualList.Add(_mtmPolylinePlotter);
            this.visualList.Add(_mtmmaPolylinePlotter);

            _candleDataHandler = candleDataHandler;
        }

        /// <summary>
        /// Only the plotter parameters are cleared here; the point sets and DataDic keep their
        /// values.
        /// </summary>
        public override void ClearData()
        {
            _mtmPolylinePlotter.listParameter.Clear();
            _mtmmaPolylinePlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            _mtmSeriesData.Points.Clear();
            _mtmmaSeriesData.Points.Clear();
            DataDic.Clear();

            // The clears above run before this check, so illegal or missing data leaves both lines
            // and the title lookup empty rather than stale.
            if (!IsDataLegalWithParamsList(IndicatorKeys.CandleMTMPack, out var calData, out var plotData, out var paramList) || calData == null || plotData == null) return;

            CalcMTMData(plotData.points, calData, paramList);
        }

        private void CalcMTMData(List<CandlePoint> plotData, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData, List<int> paramList)
        {
            var valueList = new List<double>();
            var dateIndice = new List<DateTime>();

            // Bars without a close are skipped together with their dates, so indices into valueList
            // stay aligned with dateIndice.
            foreach (var item in calData)
            {
                if (item.Value.ContainsKey(QuoteFields.close))
                {
                    valueList.Add(item.Value[QuoteFields.close].ValueAsDouble());
                    dateIndice.Add(item.Key);
                }
            }

            var value1 = new double[valueList.Count];
            var value2 = new double[valueList.Count];

            // Fills value1 (shown as the MTM line) and value2 (shown as MTMMA) index for index
            // with the closes, using the first two indicator parameters; paramList must hold at
            // least two entries.
            Weldalio.Sdk.Misc.formulas.MTM(valueList.ToArray(), value1, value2, paramList[0], paramList[1]);

            var sampleNum = 0;

            var dateIndex = 0;
            foreach (var point in plotData)
            {
                var date = point.date_time;

                // sampleNum is never changed, so every plotted date looks up its own index.
                if (sampleNum == 0)
                {
                    dateIndex = dateIndice.IndexOf(date);
                }
                else
                {
                    dateIndex++;
                }

                // A date missing from calData or without a close gives -1 and gets no point.
                if (dateIndex < value1.Length && dateIndex != -1)
                {
                    var thisIdd = new index_item_data()
                    {
                        value1 = value1[dateIndex],
                        value2 = value2[dateIndex],
                    };

                    DataDic[date] = thisIdd;

                    _mtmSeriesData.Points.Add(new PolyLinePoint(thisIdd.value1, date));

                    _mtmmaSeriesData.Points.Add(new PolyLinePoint(thisIdd.value2, date));
                }
            }

            double[] newValue1;
            double[] newValue2;
            try
            {
                // Limits the Y range to the visible window: skip to the first plotted date and
                // take as many values as there are plotted points. Example: 500 closes, first
                // plotted bar at index 420 and 80 points gives values 420 to 499. A date that is
                // not found gives IndexOf -1, and Skip with a negative count skips nothing.
                newValue1 = value1.Skip(dateIndice.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                newValue2 = value2.Skip(dateIndice.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
            }
            catch (Exception ex)
            {
                // An empty plotData makes plotData[0] throw; the full arrays are then used for the
                // range and the exception is reported.
                newValue1 = value1;
                newValue2 = value2;
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(CandleMTMHandler),
                    Business = "CalcMTMData",
                }, ex);
            }

            // Both lines share one axis, so min and max span both arrays.
            var minValue = GetMinValueFromIndicatorResult(newValue1, newValue2);
            var maxValue = GetMaxValueFromIndicatorResult(newValue1, newValue2);

            BaseYAxisHandler.SetYSingleRange(minValue, maxValue);
            this.BaseYAxisHandler.SetYaSingleRange(minValue, maxValue);

            // Three decimals, matching the F3 formatting of the title values.
            BaseYAxisHandler.SetDigit($"F3");
            BaseYAxisHandler.YRightAxisType = YAxisValueType.None;
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(_mtmPolylinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(_mtmmaPolylinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            _mtmPolylinePlotter.listParameter.Clear();
            _mtmmaPolylinePlotter.listParameter.Clear();

            CreatePolyLineParameter(0, this._mtmSeriesData, _mtmPolylinePlotter.listParameter);
            CreatePolyLineParameter(1, this._mtmmaSeriesData, _mtmmaPolylinePlotter.listParameter);
        }

        /// <summary>
        /// Adds nothing when the line is hidden in the indicator settings, which leaves that
        /// plotter with an empty parameter list. Index 0 is the MTM line and index 1 the MTMMA
        /// line. Stick width, interval and margin come from the candle series data.
        /// </summary>
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            var polylineParam = new PolylineParameter()
            {
                isCandle = true
            };

            var lineInfoList = Util.Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleMTMPack, _candleDataHandler.KlinePeriod);

            if (!lineInfoList[index].IsShow)
            {
                return;
            }

            polylineParam.series_pen = lineInfoList[index].pen;
            polylineParam.plot_area = plotAreaData.GetPlotArea();
            polylineParam.series_data = series_data;
            polylineParam.axis_x = BaseXAxisHandler.GetXAxis();
            polylineParam.axis_y = BaseYAxisHandler.GetYAxis();
            polylineParam.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            polylineParam.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            polylineParam.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;

            visualParamList.Add(polylineParam);
        }

        /// <summary>
        /// Returns an empty list when the date has no computed value. Otherwise the first entry
        /// shows the two parameters as "(N,M)", followed by one entry for each shown line with its
        /// value to three decimals.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data curValue = null;

            if (DataDic.ContainsKey(dateTime))
            {
                curValue = DataDic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }

            // The previous bar is found along the x axis, not in DataDic, so a date missing from
            // DataDic leaves preValue null.
            var datePre = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            DataDic.TryGetValue(datePre, out var preValue);

            var data1 = "--";
            var data2 = "--";

            if (curValue != null)
            {
                data1 = curValue.value1.ToString("F3");

                data2 = curValue.value2.ToString("F3");
            }

            var paramList = Util.Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleMTMPack, _candleDataHandler.KlinePeriod);
            titleArgsList.Clear();

            var titleArgsPara = new MainTitleArgs($"({paramList[0]},{paramList[1]})", BrushKeys.Gray8, thickness: ChartHelpers.DefaultZeroThickness);

            titleArgsList.Add(titleArgsPara);

            var lineInfoList = Util.Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleMTMPack, _candleDataHandler.KlinePeriod);

            if (lineInfoList[0].IsShow)
            {
                // isUp is null when there is no previous value or the value is unchanged;
                // otherwise it is true for a rise, so 1.2 after 1.0 gives true.
                bool? isUp = (preValue != null && curValue.value1 != preValue.value1) ? (bool?)(curValue.value1 > preValue.value1) : null;

                var titleArgs = new MainTitleArgs($"MTM:{data1}", lineInfoList[0].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);

                titleArgsList.Add(titleArgs);
            }

            if (lineInfoList[1].IsShow)
            {
                bool? isUp = (preValue != null && curValue.value2 != preValue.value2) ? (bool?)(curValue.value2 > preValue.value2) : null;

                var titleArgs = new MainTitleArgs($"MTMMA:{data2}", lineInfoList[1].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);

                titleArgsList.Add(titleArgs);
            }

            return titleArgsList;
        }

        /// <summary>
        /// Finds the MTM point that lies offest bars from date. The end keys jump to the first or
        /// last point. An offset that leaves the data falls back to the last point for positive
        /// offsets and to the first point otherwise. With no points at all it returns (0,0) and the
        /// given date.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            var offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);

            var point = _mtmSeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);

            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                point = offest == CandleConfig.KeyRightEnd ? _mtmSeriesData.Points.LastOrDefault() : _mtmSeriesData.Points.FirstOrDefault();
            }

            if (point == null)
            {
                point = offest > 0 ? _mtmSeriesData.Points.LastOrDefault() : _mtmSeriesData.Points.FirstOrDefault();

                if (point == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }

            var plotAreaTl = plotAreaData.GetPlotArea().TopLeft;

            var index = BaseXAxisHandler.GetXAxis().value_to_index(point.DateTime);
            var candleLineDataSet = _candleDataHandler.GetCandleSeriesData();

            // x is the centre of the stick. Example: index 3, width 7 and interval 2 give 3*9 + 3
            // = 30 pixels past the plot's left edge plus the default margin.
            var xPoint = index * (candleLineDataSet.stickWidth + candleLineDataSet.stickInterval) + plotAreaTl.X + candleLineDataSet.leftDefaultMargin + (candleLineDataSet.stickWidth - 1) / 2;
            // A ratio of 0 maps to the bottom of the plot area and 1 to its top, because screen y
            // grows downward.
            var yPoint = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value)) + plotAreaTl.Y;

            return new Tuple<Point, DateTime>(new Point(xPoint, yPoint), point.DateTime);
        }
    }
}
