/*
 * Computes the PSY indicator and its moving average from cached candle closes, and draws both as
 * polylines in an indicator pane aligned with the candle chart. CalcPlotData checks the cached
 * data and parameters. CalcPSYData then fills two point series, a date-keyed value lookup and the
 * shared Y-axis range, using only the values on plotted candles. InitVisualParameter must run
 * after that calculation, because it binds those same series objects and the current axes into
 * drawing parameters. InitVisual registers the two plotters with the chart, and
 * GetTitleInfoDataSet and GetMoveNextPoint read the lookup and series left by the last
 * calculation.
 */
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
    public class CandlePSYHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// PSY and PSY moving-average points for plotted candles only; both are emptied and
        /// refilled on every CalcPlotData and are referenced directly by the polyline parameters.
        /// </summary>
        private readonly PolyLineDataSet _psySeriesData = new PolyLineDataSet();
        private readonly PolyLineDataSet _psyMaSeriesData = new PolyLineDataSet();

        private readonly IPolyLineVisual _psyPolylinePlotter = new PolyLineVisual();
        private readonly IPolyLineVisual _psyMaPolylinePlotter = new PolyLineVisual();

        /// <summary>
        /// PSY (value1) and PSY moving average (value2) per candle date, read for title text and
        /// for comparing against the previous candle.
        /// </summary>
        private readonly Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();

        /// <summary>
        /// Reused for every title request, so a list returned earlier is cleared and refilled by
        /// the next call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        public CandlePSYHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(_psyPolylinePlotter);
            visualList.Add(_psyMaPolylinePlotter);
            _candleDataHandler = candleDataHandler;
        }

        /// <summary>
        /// Removes only the drawing parameters, so the plotters draw nothing; the computed series
        /// and lookup stay until the next calculation.
        /// </summary>
        public override void ClearData()
        {
            _psyPolylinePlotter.listParameter.Clear();
            _psyMaPolylinePlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Core.Security calSecurity, bool isPush = false)
        {
            _psySeriesData.Points.Clear();
            _psyMaSeriesData.Points.Clear();
            DataDic.Clear();
            // When validation fails or yields no data, the method stops with the series already
            // emptied, leaving nothing plotted and no title values.
            if(!IsDataLegalWithParamsList(IndicatorKeys.CandlePSYPack, out SortedDictionary<DateTime, 
                    Dictionary<Core.Field, Core.FieldValue>> calData, out CandleLineDataSet plotData, out List<int> paramList)
                || calData == null || plotData == null)
                return;
            CalcPSYData(plotData.points, calData, paramList);
        }

        /// <summary>
        /// Runs the PSY formula over the whole cached history, then maps the results onto the
        /// plotted candles by date.
        /// </summary>
        private void CalcPSYData(List<CandlePoint> plotData, 
            SortedDictionary<DateTime, Dictionary<Core.Field, Core.FieldValue>> calData, 
            List<int> paramList)
        {
            // Closes come out in ascending date order because calData is a SortedDictionary; an
            // entry without a close field adds nothing.
            List<double> closeList = new List<double>();
            foreach (var item in calData)
            {
                if (item.Value.ContainsKey(Weldalio.Core.QuoteFields.close))
                    closeList.Add(item.Value[Weldalio.Core.QuoteFields.close].ValueAsDouble());
            }
            double[] PsyData = new double[closeList.Count];
            double[] PsyMaData = new double[closeList.Count];
            // paramList[0] and paramList[1] are the two PSY parameters and also appear in the
            // title as "(a,b)", so the list must hold at least two entries.
            formulas.PSY(closeList.ToArray(), PsyData, PsyMaData, paramList[0], paramList[1]);
            // A date's position in this list is used as the index into the result arrays.
            var dates = calData.Keys.ToList();
            int index = 0;
            int valueIndex = 0;
            foreach (var item in plotData)
            {
                var key = item.date_time;
                if (index == 0)
                {
                    // Because index stays 0, each plotted candle's date is looked up in the full
                    // date list; a candle at dates[150] reads PsyData[150] and PsyMaData[150].
                    valueIndex = dates.IndexOf(key);
                }
                else
                {
                    valueIndex++;
                }
                // A candle whose date is not in the cached data (-1), or lies beyond the computed
                // results, gets no point and no title entry.
                if (valueIndex >= PsyData.Length || valueIndex == -1)
                {
                    continue;
                }
                var value = new index_item_data()
                {
                    value1 = PsyData[valueIndex],
                    value2 = PsyMaData[valueIndex]
                };
                DataDic[key] = value;


                _psySeriesData.Points.Add(new PolyLinePoint(value.value1, key));
                _psyMaSeriesData.Points.Add(new PolyLinePoint(value.value2, key));
            }

            double[] datas;
            double[] dataMas;
            try
            {
                // Keeps only the results from the first plotted candle onward, as many as are
                // plotted, so the Y range fits the visible window and not the whole history; with
                // 300 cached dates and 80 candles starting at dates[220], elements 220 to 299 are
                // kept.
                datas = PsyData
                    .Skip(dates.IndexOf(plotData[0].date_time))
                    .Take(plotData.Count)
                    .ToArray();
                dataMas = PsyMaData
                    .Skip(dates.IndexOf(plotData[0].date_time))
                    .Take(plotData.Count)
                    .ToArray();
            }
            catch (Exception exception)
            {
                // If slicing throws, for example because plotData is empty and plotData[0] fails,
                // the range falls back to the whole history and the exception is reported to the
                // APM center.
                datas = PsyData;
                dataMas = PsyMaData;
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(CandlePSYHandler),
                    Business = "CalcPSYData"
                }, exception);
            }

            double minValue = GetMinValueFromIndicatorResult(new[] { datas, dataMas });
            double maxValue = GetMaxValueFromIndicatorResult(new[] { datas, dataMas });
            // The primary and secondary Y ranges get the same bounds, so both lines share one
            // scale.
            BaseYAxisHandler.SetYSingleRange(minValue, maxValue);
            BaseYAxisHandler.SetYaSingleRange(minValue, maxValue);
            // Axis labels show three decimals, matching the title formatting.
            BaseYAxisHandler.SetDigit("F3");
            BaseYAxisHandler.YRightAxisType = YAxisValueType.Total;
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(_psyPolylinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(_psyMaPolylinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        /// <summary>
        /// Parameters are rebuilt from scratch so that repeated calls do not stack duplicate lines.
        /// </summary>
        public override void InitVisualParameter()
        {
            _psyPolylinePlotter.listParameter.Clear();
            _psyMaPolylinePlotter.listParameter.Clear();

            CreatePolyLineParameter(0, _psySeriesData, _psyPolylinePlotter.listParameter);
            CreatePolyLineParameter(1, _psyMaSeriesData, _psyMaPolylinePlotter.listParameter);
        }
        
        /// <summary>
        /// index selects the line configuration: 0 for PSY, 1 for the moving average. A hidden line
        /// gets no parameter, so its plotter has nothing to draw. Stick width, interval and left
        /// margin come from the candle series so each point sits over its candle.
        /// </summary>
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList){
            PolylineParameter visualParam = new PolylineParameter{
                isCandle = true
            };
            List<IndicatorLineInfo> lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandlePSYPack, _candleDataHandler.KlinePeriod);
            if(!lineInfoList[index].IsShow){
                return;
            }
            visualParam.series_pen = lineInfoList[index].pen;
            visualParam.plot_area = plotAreaData.GetPlotArea();
            visualParam.series_data = series_data;
            visualParam.axis_x = BaseXAxisHandler.GetXAxis();
            visualParam.axis_y = BaseYAxisHandler.GetYAxis();
            visualParam.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            visualParam.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            visualParam.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(visualParam);
        }

        /// <summary>
        /// Builds the title entries for the candle at dateTime: first the parameter pair, then the
        /// PSY and PSYMA values, each with an up/down flag, for the lines that are shown.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data item;
            if (DataDic.ContainsKey(dateTime))
            {
                item = DataDic[dateTime];
            }
            else
            {
                //没数据就回去?
                return new List<MainTitleArgs>();
            }
            // The previous candle on the X axis, used to decide whether each value rose or fell.
            DateTime preDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            DataDic.TryGetValue(preDate, out index_item_data preItem);
            string psyText = "--";
            string psyMaText = "--";
            if (item != null)
            {
                psyText = item.value1.ToString("F3");
                psyMaText = item.value2.ToString("F3");
            }
            List<int> paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandlePSYPack, _candleDataHandler.KlinePeriod);
            titleArgsList.Clear();
            MainTitleArgs today = new MainTitleArgs(string.Format("({0},{1})", paramList[0], paramList[1]), BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(today);

            List<IndicatorLineInfo> lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandlePSYPack, _candleDataHandler.KlinePeriod);
            if (lineInfoList[0].IsShow)
            {
                // The flag is null when there is no previous value or the two values are equal,
                // true when the value rose and false when it fell; 58.333 after 50.000 gives true.
                var psyUpOrDown = preItem != null && item.value1 != preItem.value1 ? item.value1 > preItem.value1 : null as bool?;
                MainTitleArgs psyArgs = new MainTitleArgs($"PSY:{psyText}", lineInfoList[0].ColorIndex, psyUpOrDown, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(psyArgs);
            }

            if (lineInfoList[1].IsShow)
            {
                var psyMaUpOrDown = preItem != null && item.value2 != preItem.value2 ? item.value2 > preItem.value2 : null as bool?;
                MainTitleArgs psyMaArgs = new MainTitleArgs($"PSYMA:{psyMaText}", lineInfoList[1].ColorIndex, psyMaUpOrDown, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(psyMaArgs);
            }

            return titleArgsList;
        }


        /// <summary>
        /// Returns the screen point and date of the PSY value offest candles away from date, so a
        /// cursor can move along the line.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            //这个要特殊处理
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var destPoint = _psySeriesData.Points.Find(p => p.DateTime == offestDate);
            // The KeyLeftEnd and KeyRightEnd offsets jump straight to the first or last PSY point,
            // whatever the date lookup found.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                //1.偏移的最后一位为空时的处理  2.找不到时的处理
                destPoint = offest == CandleConfig.KeyRightEnd ? _psySeriesData.Points.LastOrDefault() : _psySeriesData.Points.FirstOrDefault();
            }
            // When the target date has no point, a forward move clamps to the last point and a
            // backward move to the first; with no points at all, the method returns (0,0) and the
            // unchanged date.
            if (destPoint == null)
            {
                destPoint = offest > 0 ? _psySeriesData.Points.LastOrDefault() : _psySeriesData.Points.FirstOrDefault();
                if (destPoint == null)
                {
                    //没有数据啊
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }
            //平常算X轴， Y轴一样
            var reactArea = plotAreaData.GetPlotArea();
            var valueX = BaseXAxisHandler.GetXAxis().value_to_index(destPoint.DateTime);
            var klineSeriesData = _candleDataHandler.GetCandleSeriesData();
            // X is the centre of the candle slot: with index 3, stick width 7, interval 2, plot
            // left 10 and margin 0, the result is 3*9 + 10 + 0 + 3 = 40.
            var pointX = valueX * (klineSeriesData.stickWidth + klineSeriesData.stickInterval) + reactArea.TopLeft.X
                    + klineSeriesData.leftDefaultMargin + (klineSeriesData.stickWidth - 1) / 2;

            double valueY = BaseYAxisHandler.GetYAxis().ConvertValueToRatio(destPoint.Value, double.NaN, false);
            // The ratio is flipped because screen Y grows downward; a ratio of 0.25 in an area 200
            // high with its top at 5 gives 200*0.75 + 5 = 155.
            var pointY = plotAreaData.PlotAreaHeight * (1 - valueY) + reactArea.TopLeft.Y;

            return new Tuple<Point, DateTime>(new Point(pointX, pointY), destPoint.DateTime);
        }
    }
}
