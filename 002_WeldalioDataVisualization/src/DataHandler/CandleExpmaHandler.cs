/*
 * Computes exponential moving average lines over the candle chart and feeds them to polyline
 * visuals. CalcPlotData clears the eight data sets and has InitPreData run formulas.get_expma_data
 * over cached closes that begin before the first visible candle. InitPreData caches each line's
 * value by date. CalcPlotData then copies one point per visible candle into each shown line and
 * widens the candle handler's price range to fit. InitVisual adds the visuals to the chart,
 * InitVisualParameter gives each shown line its data set and axes, and GetTitleInfoDataSet reads
 * the points back to build title text for a hovered date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.DataVisualization.DataHandler
{
    /// <summary>
    /// Draws up to eight EXPMA lines over the candles; slot i of dataList, expma_dic and visualList
    /// always belong to the same line.
    /// </summary>
    public class CandleExpmaHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// One point list per line; the objects are created once, and each calculation clears and
        /// refills their points.
        /// </summary>
        List<PolyLineDataSet> dataList = new List<PolyLineDataSet>();
        /// <summary>
        /// Per-line EXPMA value keyed by candle date, rebuilt by InitPreData on every CalcPlotData;
        /// only dates from the first visible candle onward are stored.
        /// </summary>
        private List<Dictionary<DateTime, index_item_data>> expma_dic = new List<Dictionary<DateTime, index_item_data>>();

        /// <summary>
        /// Reused for every title request: it is cleared and refilled, so callers get the same list
        /// instance each time.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        private readonly MainTitleArgs titleArgs = new MainTitleArgs("EXPMA", BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);

        public CandleExpmaHandler(ICandleInnerDataProvider candleDataHandler)
            : base(candleDataHandler)
        {
            // Eight slots are created whatever the configuration, because every loop in this class
            // indexes all eight.
            for (int index = 0; index < 8; index++)
            {
                dataList.Add(new PolyLineDataSet());
                visualList.Add(new PolyLineVisual());
                expma_dic.Add(new Dictionary<DateTime, index_item_data>());
            }
        }

        public override void CalcPlotData(Core.Security calSecurity, bool isPush = false)
        {
            // Points and cached values are cleared before the empty-data check, so with no candles
            // every line is drawn empty.
            for (int i = 0; i < 8; i++)
            {
                dataList[i].Points.Clear();
                expma_dic[i].Clear();
            }
            CandleLineDataSet set = _candleDataHandler.GetCandleSeriesData();
            if (set == null || set.points == null || set.points.Count == 0)
                return;
            // Fills expma_dic first; the lookup below throws if a visible candle date has no cached
            // value.
            InitPreData();
            var line_list = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleExpmaPack, _candleDataHandler.KlinePeriod);
            var param_list = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleExpmaPack, _candleDataHandler.KlinePeriod);
            // These start at opposite extremes so that Math.Min/Max below leave the candle price
            // range unchanged when no line is drawn; for example, minExpma stays double.MaxValue
            // and Math.Min keeps minPrice.
            double minExpma = double.MaxValue;
            double maxExpma = double.MinValue;
            for (int i = 0; i < 8; ++i)
            {
                // A line is filled only when it is shown and has a nonzero period; other lines
                // keep the empty point list left by the clear above.
                if (line_list[i].IsShow && param_list[i] != 0)
                {
                    foreach (var item in set.points)
                    {
                        DateTime date = item.date_time;
                        // One point per candle, in candle order, so a point's index equals its
                        // candle's index, which GetTitleInfoDataSet relies on.
                        dataList[i].Points.Add(new PolyLinePoint(expma_dic[i][date].value1, date));
                    }

                    minExpma = Math.Min(minExpma, dataList[i].Lowest);
                    maxExpma = Math.Max(maxExpma, dataList[i].Highest);
                }

            }
            _candleDataHandler.maxPrice = Math.Max(maxExpma, _candleDataHandler.maxPrice);
            _candleDataHandler.minPrice = Math.Min(minExpma, _candleDataHandler.minPrice);
        }

        private void InitPreData()
        {
            CandleLineDataSet set = _candleDataHandler.GetCandleSeriesData();
            if (set == null || set.points == null || set.points.Count == 0)
                return;
            // Date of the first visible candle; cached bars before it only serve as history for
            // the average.
            DateTime date = set.points[0].date_time;

            var param_list = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleExpmaPack, _candleDataHandler.KlinePeriod);
            // The longest period decides how much history to fetch, and additionCount more bars
            // are requested on top of it.
            int maxPram = 0;
            for (int k = 0; k < 8; k++)
                maxPram = Math.Max(maxPram, param_list[k]);
            var cacheData = _candleDataHandler.GetPartialCacheData(maxPram + additionCount);
            List<double> closeArray = new List<double>();
            foreach (var pair in cacheData)
            {
                double close = pair.Value[QuoteFields.close].ValueAsDouble();
                closeArray.Add(close);
            }
            // Each result array has the close array's length, so position n in every array refers
            // to the same cached bar.
            List<double[]> resultList = new List<double[]>();
            for (int i = 0; i < 8; i++)
                resultList.Add(new double[closeArray.Count]);
            // All eight lines are computed in one call, including hidden lines and lines with
            // period zero.
            formulas.get_expma_data(closeArray.ToArray(), resultList[0], resultList[1], resultList[2], resultList[3], resultList[4], resultList[5], resultList[6], resultList[7],
                (long)param_list[0], (long)param_list[1], (long)param_list[2], (long)param_list[3], (long)param_list[4], (long)param_list[5], (long)param_list[6], (long)param_list[7]);
            // Walks the cache in the same order the close array was built. dateIndex also counts
            // skipped bars so it stays aligned with the result arrays. Example: with 30 cached
            // bars and the first visible candle at the 21st, bars 0 to 19 are skipped and values
            // are read from index 20 on.
            int dateIndex = 0;
            foreach (var pair in cacheData)
            {
                var dateTime = pair.Key;
                if (dateTime < date)
                {
                    dateIndex++;
                    continue;
                }
                for (int i = 0; i < 8; ++i)
                {
                    index_item_data kdj_data = new index_item_data
                    {
                        value1 = resultList[i][dateIndex]
                    };
                    expma_dic[i][dateTime] = kdj_data;
                }
                dateIndex++;
            }
        }

        /// <summary>
        /// Empties each visual's parameter list, so nothing is drawn for it until
        /// InitVisualParameter fills the list again.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < 8; i++)
                (visualList[i] as PolyLineVisual).listParameter.Clear();
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            // The previous date on the x axis is used to tell whether each line rose or fell at
            // the hovered candle.
            DateTime preDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            var preIndex = this._candleDataHandler.GetCandleSeriesData().points.FindIndex(p => p.date_time == preDate);
            var index = this._candleDataHandler.GetCandleSeriesData().points.FindIndex(p => p.date_time == dateTime);

            // A date that is not a candle yields an empty title list; a missing previous candle
            // only drops the rise/fall mark.
            if (index < 0)
            {
                return new List<MainTitleArgs>();
            }
            var line_list = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleExpmaPack, _candleDataHandler.KlinePeriod);
            var param_list = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleExpmaPack, _candleDataHandler.KlinePeriod);
            titleArgsList.Clear();

            titleArgsList.Add(titleArgs);
            bool? compareInfo = null;
            for (int i = 0; i < 8; ++i)
            {
                // The Points.Count check skips lines the last CalcPlotData did not fill; index can
                // be used directly because filled lines hold one point per candle.
                if (line_list[i].IsShow && param_list[i] != 0 && dataList[i].Points.Count != 0)
                {
                    // compareInfo is true when the value rose since the previous candle, false
                    // when it fell, and null when it is unchanged or there is no previous candle.
                    if (preIndex >= 0 && dataList[i].Points[index].Value != dataList[i].Points[preIndex].Value)
                    {
                        compareInfo = dataList[i].Points[index].Value > dataList[i].Points[preIndex].Value;
                    }
                    else
                    {
                        compareInfo = null;
                    }
                    var titleArgs = new MainTitleArgs(string.Format("MA{0}:{1}", param_list[i], dataList[i].Points[index].Value.ToString("F2")), line_list[i].ColorIndex, compareInfo, ChartHelpers.DefaultParamThickness);
                    titleArgsList.Add(titleArgs);
                }
            }
            return (titleArgsList);
        }

        public override void InitVisual(IGetContainer chart)
        {
            for (int i = 0; i < 8; i++)
            {
                // Lines are placed on the indicator-line layer of the chart's main visuals.
                CanvasLayered.SetZIndex(visualList[i].AsDrawingVisual(), TrendCandleZIndexValue.IndicatorLine);
                chart.AdjustVisuals(visualList[i], VisualType.MainVisual, CurdType.Add);
            }
        }

        public override void InitVisualParameter()
        {
            for (int i = 0; i < visualList.Count; ++i)
            {
                (visualList[i] as IPolyLineVisual).listParameter.Clear();
                // Hidden lines add no parameter, which leaves their visual's list empty.
                GreatePolyLineParameter(i, (visualList[i] as IPolyLineVisual).listParameter);
            }
        }

        void GreatePolyLineParameter(int Index, List<PolylineParameter> polylineParameters)
        {
            PolylineParameter parameter = new PolylineParameter() { isCandle = true };
            var line_list = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleExpmaPack, _candleDataHandler.KlinePeriod);
            // Only visibility is checked here, so a shown line with period zero still gets a
            // parameter whose data set has no points.
            if (!line_list[Index].IsShow)
                return;
            parameter.series_pen = line_list[Index].pen;
            parameter.plot_area = plotAreaData.GetPlotArea();
            parameter.series_data = dataList[Index];
            // Stick spacing, width and margin come from the candle series, so each point lines up
            // with its candle.
            parameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            parameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            parameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            parameter.axis_x = _candleDataHandler.GetXAxis();
            parameter.axis_y = _candleDataHandler.GetYAxis();
            polylineParameters.Add(parameter);
        }
    }
}
