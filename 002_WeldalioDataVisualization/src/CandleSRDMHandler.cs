/*
 * Computes the SRDM and ASRDM indicator lines for a candle chart and supplies what the chart needs
 * to draw and label them. CalcPlotData reads high and low values from the candle data provider,
 * runs them through formulas.SRDM, and fills two polyline point sets plus a per-date lookup. The
 * same pass fits the Y axis to the values on screen. InitVisualParameter then wraps each point set
 * in drawing parameters for its plotter. GetTitleInfoDataSet reads the per-date lookup to build
 * the title row, and GetMoveNextPoint reads the SRDM points to place the cursor; both rely on a
 * previous CalcPlotData call.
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
    public class CandleSRDMHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// SRDM and ASRDM points for the plotted candles only, rebuilt from scratch on each
        /// CalcPlotData call.
        /// </summary>
        private readonly PolyLineDataSet _srdmSeriesData = new PolyLineDataSet();
        private readonly PolyLineDataSet _asrdmSeriesData = new PolyLineDataSet();

        readonly IPolyLineVisual _srdmPolylinePlotter = new PolyLineVisual();
        readonly IPolyLineVisual _asrdmPolylinePlotter= new PolyLineVisual();


        /// <summary>
        /// Reused for every title request: it is cleared and refilled, and the same instance is
        /// returned each time.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
                                                                                        
        /// <summary>
        /// Maps each plotted candle's date to its SRDM (value1) and ASRDM (value2) values, for
        /// title lookups.
        /// </summary>
        private readonly Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();
        public CandleSRDMHandler(ICandleInnerDataProvider candleDataHandler)
            : base(candleDataHandler)
        {
            // Adds both plotters to the base visual list, SRDM first and then ASRDM.
            visualList.Add(_srdmPolylinePlotter);
            visualList.Add(_asrdmPolylinePlotter);
            _candleDataHandler = candleDataHandler;
        }

        /// <summary>
        /// Empties only the plotters' drawing parameters; the point sets and DataDic keep their
        /// values until the next CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            _srdmPolylinePlotter.listParameter.Clear();
            _asrdmPolylinePlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            _srdmSeriesData.Points.Clear();
            _asrdmSeriesData.Points.Clear();
            // All three collections are cleared before the legality check, so rejected data leaves
            // nothing from the previous calculation on screen.
            DataDic.Clear();

            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> localCalData;
            CandleLineDataSet localCandleSeriesData;
            List<int> paramList;
            // The base check supplies the calculation rows by date, the plotted candles and the
            // indicator parameters; paramList[0] is the period passed to the formula.
            if (!IsDataLegalWithParamsList(IndicatorKeys.CandleSRDMPack, out localCalData, out localCandleSeriesData, out paramList))
            {
                return;
            }

            if (!(localCalData == null || localCandleSeriesData == null))
            {
                CalcSRDMData(localCandleSeriesData.points,localCalData, paramList);
            }
        }
        /// <summary>
        /// calData is a SortedDictionary, so the high and low lists come out in ascending date
        /// order, and that order is what the candle mapping below depends on.
        /// </summary>
        private void CalcSRDMData(List<CandlePoint> plotData, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData, List<int> paramList)
        {
            var highList = new List<double>();
            var lowList = new List<double>();
            foreach (KeyValuePair<DateTime, Dictionary<Field, FieldValue>> item in calData)
            {
                Dictionary<Field, FieldValue> data = item.Value;
                if (data.ContainsKey(QuoteFields.high))
                {
                    highList.Add(data[QuoteFields.high].ValueAsDouble());
                }
                else
                {
                    highList.Add(double.NaN);
                }

                if (data.ContainsKey(QuoteFields.low))
                {
                    lowList.Add(data[QuoteFields.low].ValueAsDouble());
                }
                else
                {
                    lowList.Add(double.NaN);
                }
            }
            // Both outputs are sized from the high count. A row missing a high or low holds NaN in
            // that list, so the two line up index for index.
            double[] srdmValues = new double[highList.Count];
            double[] asrdmValues = new double[highList.Count];
            // Results are written into the two preallocated arrays, one value per calculation row.
            formulas.SRDM(highList.ToArray(), lowList.ToArray(), srdmValues, asrdmValues, paramList[0]);
         
            List<DateTime> dateList = calData.Keys.ToList();
            int index = 0;
            int loopIndex = 0;
            // Only the first candle's date is looked up; each later candle takes the next index.
            // This assumes the plotted candles are a contiguous run of calData dates. Example: ten
            // rows D0..D9 and five candles starting at D6 give indices 6, 7, 8, 9, 10, and the
            // candle at 10 is skipped.
            foreach (CandlePoint quote in plotData)
            {
                DateTime date = quote.date_time;
                if (loopIndex == 0)
                {
                    index = dateList.IndexOf(date);
                }
                else
                {
                    index++;
                }

                // Skips candles beyond the computed values, and a first candle whose date is
                // missing from calData.
                if (index >= srdmValues.Length || index == -1)
                {
                    continue;
                }

                index_item_data item = new index_item_data();
                item.value1 = srdmValues[index];
                item.value2 = asrdmValues[index];
          
                DataDic[date] = item;
                _srdmSeriesData.Points.Add(new PolyLinePoint(item.value1, date));
                _asrdmSeriesData.Points.Add(new PolyLinePoint(item.value2, date));
            }

            double[] visibleSrdm;
            double[] visibleAsrdm;

            // 获取展示部分的值
            try
            {
                // Limits the values to the visible window, starting at the first candle's row and
                // taking one value per candle. With an empty plotData, indexing plotData[0]
                // throws, and the catch below falls back to the full arrays.
                visibleSrdm = srdmValues.Skip(dateList.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                visibleAsrdm = asrdmValues.Skip(dateList.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
            }
            catch (Exception e)
            {
                visibleSrdm = srdmValues;
                visibleAsrdm = asrdmValues;
                // Reports the failure to the APM statistics center instead of rethrowing, so the
                // axis is still fitted from the full arrays.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo()
                {
                    WidgetName = "CandleSRDMHandler",
                    Business = "CalcSRDMData"
                }, e);
            }

            // 根据值设置坐标
            var min = GetMinValueFromIndicatorResult(new[] { visibleSrdm, visibleAsrdm });
            // Both lines share one range covering the visible SRDM and ASRDM values, which is
            // applied to the left and right Y axes alike, with three decimals.
            var max = GetMaxValueFromIndicatorResult(new[] { visibleSrdm, visibleAsrdm });
            BaseYAxisHandler.SetYSingleRange(min, max);
            BaseYAxisHandler.SetYaSingleRange(min, max);
            BaseYAxisHandler.SetDigit("F3");
            BaseYAxisHandler.YRightAxisType = YAxisValueType.Value;
        }
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(_srdmPolylinePlotter, VisualType.MainVisual);
            chart.AdjustVisuals(_asrdmPolylinePlotter, VisualType.MainVisual);
        }

        public override void InitVisualParameter()
        {
            // Parameters are rebuilt from scratch; index 0 reads the SRDM line settings and index
            // 1 the ASRDM settings.
            _srdmPolylinePlotter.listParameter.Clear();
            _asrdmPolylinePlotter.listParameter.Clear();
            //0. 创建SRDM线参数
            CreatePolyLineParameter(0, _srdmSeriesData, _srdmPolylinePlotter.listParameter);
            //1.创建ASRDM线参数
            CreatePolyLineParameter(1, _asrdmSeriesData, _asrdmPolylinePlotter.listParameter);
        }


        /// <summary>
        /// index selects the line settings for the current K-line period. A hidden line returns
        /// before anything is added, so its plotter gets an empty parameter list and draws nothing.
        /// </summary>
        void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            //0.Polyline Visual
            var PolylineVisualPara = new PolylineParameter();

            PolylineVisualPara.isCandle = true;
            //根据是否展示来获取线的颜色信息
            List<IndicatorLineInfo> lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleSRDMPack, ((ICandleOuterDataProvider)_candleDataHandler).KlinePeriod);
            if (!lineInfoList[index].IsShow)
            {
                return;
            }
         
            PolylineVisualPara.series_pen = lineInfoList[index].pen;
            PolylineVisualPara.plot_area = plotAreaData.GetPlotArea();
            PolylineVisualPara.series_data = series_data;
            PolylineVisualPara.axis_x = BaseXAxisHandler.GetXAxis();
            PolylineVisualPara.axis_y = BaseYAxisHandler.GetYAxis();
            // Stick width, interval and left margin are copied from the candle series so that
            // polyline vertices line up with candle centres.
            PolylineVisualPara.stickInterval = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData().stickInterval;
            PolylineVisualPara.stickWidth = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData().stickWidth;
            PolylineVisualPara.leftDefaultMargin = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData().leftDefaultMargin;

            visualParamList.Add(PolylineVisualPara);
        }

        /// <summary>
        /// Returns an empty list for a date that has no computed value. Otherwise it shows the
        /// period parameter, followed by each visible line's value to three decimals.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data value = null;
            if (DataDic.ContainsKey(dateTime))
            {
                value = DataDic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }

            // The previous axis date is used to mark each value as rising (true), falling (false)
            // or unchanged, or as unknown when there is no earlier value (null).
            DateTime lastDateTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            index_item_data lastValue;
            DataDic.TryGetValue(lastDateTime, out lastValue);

            string srdmScore = "--";
            string asrdmScore = "--";
            if (value != null)
            {
                srdmScore = value.value1.ToString("F3");
                asrdmScore = value.value2.ToString("F3");
            }
            var paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleSRDMPack, ((ICandleOuterDataProvider)_candleDataHandler).KlinePeriod);

            titleArgsList.Clear();
            //1.添加指标参数
            var paramItem = new MainTitleArgs(string.Format("({0})", paramList[0]), BrushKeys.Gray8,
                null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(paramItem);

            //2.添加SRDM线与ASRDM线
            var lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleSRDMPack, ((ICandleOuterDataProvider)_candleDataHandler).KlinePeriod);
            if (lineInfoList[0].IsShow)
            {
                bool? isdelta = null;
                // NaN never equals itself, so a NaN on either side makes the values look changed;
                // NaN > x is false, which marks them as falling.
                if (lastValue != null && value.value1 != lastValue.value1)
                {
                    isdelta = value.value1 > lastValue.value1;
                }
                var srdmItem = new MainTitleArgs("SRDM:" + srdmScore, lineInfoList[0].ColorIndex, isdelta, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(srdmItem);
            }
            if (lineInfoList[1].IsShow)
            {
                bool? isdelta = null;
                if (lastValue != null && value.value2 != lastValue.value2)
                {
                    isdelta = value.value2 > lastValue.value2;
                }
                var asrdmItem = new MainTitleArgs("ASRDM:" + asrdmScore, lineInfoList[1].ColorIndex, isdelta, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(asrdmItem);
            }
           
            return titleArgsList;
        }

        /// <summary>
        /// offest moves from date along the X axis, with special keys for jumping to either end.
        /// Returns the screen point and date of the matching SRDM point. When no point has that
        /// date, it falls back to the last point for forward moves and the first otherwise.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);

            PolyLinePoint item = _srdmSeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                item = offest == CandleConfig.KeyRightEnd
                    ? _srdmSeriesData.Points.LastOrDefault()
                    : _srdmSeriesData.Points.FirstOrDefault();
            }
            if (item == null)
            {
                item = offest > 0 ? _srdmSeriesData.Points.LastOrDefault() : _srdmSeriesData.Points.FirstOrDefault();
                if (item == null)
                {
                    // With no SRDM points at all, the origin is returned with the unchanged date.
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }

            var plotArea = plotAreaData.GetPlotArea();
            Point topLeft = plotArea.TopLeft;

            int index = ((DiscreteAxis<DateTime>)BaseXAxisHandler.GetXAxis()).value_to_index(item.DateTime, false);
            CandleLineDataSet actualData = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData();
            // X is the centre of the candle stick at that axis index. Example: index 3, stickWidth
            // 5, stickInterval 2, left edge 10 and margin 4 give 3*7 + 10 + 4 + 2 = 37.
            double pointX = ((index * (actualData.stickWidth + actualData.stickInterval)) + topLeft.X)
                            + actualData.leftDefaultMargin + (actualData.stickWidth - 1d) / 2d;
            // The ratio is inverted because screen Y grows downward: ratio 1 maps to the top of
            // the plot area and ratio 0 to the bottom.
            double pointY = (plotAreaData.PlotAreaHeight *
                             (1 - ((ContinousAxis<double>)BaseYAxisHandler.GetYAxis()).ConvertValueToRatio(item.Value)) + topLeft.Y);
            return new Tuple<Point, DateTime>(new Point(pointX, pointY), item.DateTime);
        }
    }
}
