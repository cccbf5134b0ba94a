/*
 * Computes simple moving average lines over the candle chart. CalcPlotData fetches as many cached
 * bars as the longest period and runs formulas.moving_average over their closes for each shown
 * line. It then maps the results onto the visible candles by date and widens the candle handler's
 * price range. Because a line can start later than the first candle, firstCandleIndex records
 * where each line begins, and GetTitleInfoDataSet uses it to turn a candle index into a point
 * index. InitVisual and InitVisualParameter attach the eight visuals and give each shown line its
 * data set and axes.
 */
using Weldalio.Core;
using System;
using System.Linq;
using System.Collections.Generic;
using Weldalio.Util;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk.Misc;
using System.Windows;
using Weldalio.DataModel.Business;
using Weldalio.UI;

namespace Weldalio.DataVisualization.DataHandler
{
    public class CandleMaDataHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// One point list per line, kept index-matched with visualList and firstCandleIndex.
        /// </summary>
        public List<PolyLineDataSet> seriesDataList { get; set; } = new List<PolyLineDataSet>();
        /// <summary>
        /// The full moving average of each line over all cached closes; it is filled to eight
        /// entries on the first CalcPlotData.
        /// </summary>
        private List<List<double>> list_result = new List<List<double>>();

        /// <summary>
        /// Candle index of each line's first point, set in CalcPlotData: point n of line i belongs
        /// to candle firstCandleIndex[i] + n.
        /// </summary>
        private readonly int[] firstCandleIndex = new int[8];

        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        private readonly MainTitleArgs titleArgs = new MainTitleArgs("均线", BrushKeys.Gray8, null, new Thickness(0, 0, 0, 0));

        public CandleMaDataHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            this._candleDataHandler = candleDataHandler;
            for (int i = 0; i < 8; i++)
            {
                seriesDataList.Add(new PolyLineDataSet());
            }
            for (int i = 0; i < 8; ++i)
            {
                visualList.Add(new PolyLineVisual());
            }
        }

        public override void CalcPlotData(Core.Security calSecurity, bool isPush = false)
        {
            var param_list = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleMaPack, _candleDataHandler.KlinePeriod);
            var line_list = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleMaPack, _candleDataHandler.KlinePeriod);
            List<double> CloseList = new List<double>();
            // Only as many cached bars as the longest period are requested, with no extra history.
            var cacheData = this._candleDataHandler.GetPartialCacheData(param_list.Max());

            for (int i = 0; i < 8; i++)
            {
                // Grows list_result to eight entries on the first call only; later calls replace
                // entries rather than add new ones.
                if (list_result.Count < 8)
                {
                    list_result.Add(new List<double>());

                }
                seriesDataList[i].Points.Clear();
            }
            // Points are already cleared, so with an empty cache every line draws empty and the
            // price range is left unchanged.
            if (cacheData.Count == 0)
            {
                return;
            }
            // Cache dates in enumeration order; index n here matches index n in CloseList and in
            // each average result.
            var dateTimeIndex = cacheData.Keys.ToList();
            CandleLineDataSet set = _candleDataHandler.GetCandleSeriesData();
            for (int i = 0; i < cacheData.Count; i++)
            {
                DateTime date = dateTimeIndex[i];
                double close = cacheData[date][QuoteFields.close].ValueAsDouble();
                CloseList.Add(close);
            }
            for (int i = 0; i < 8; i++)
            {
                if (line_list[i].IsShow && param_list[i] != 0)
                {
                    list_result[i] = formulas.moving_average(CloseList, param_list[i]);

                    // Candles are mapped only when the average has one value per close. Otherwise
                    // the line stays empty and does not affect the price range.
                    if (list_result[i].Count == CloseList.Count)
                    {
                        int k = 0;
                        int offset = 0;
                        // Counts every candle, matched or not, so firstCandleIndex stores the
                        // candle position rather than the point position.
                        int candleIndex = 0;
                        foreach (var item in set.points)
                        {
                            // Candles are searched for until one is found in the cache. Later
                            // candles are taken as the next cached bars in order, which assumes the
                            // candles and the cache list the same dates in the same order without
                            // gaps.
                            if (k == 0)
                            {
                                // If the candle's date is not in the cache, BinarySearch
                                // returns a negative value. That candle gets no point and the
                                // next candle is searched for.
                                offset = dateTimeIndex.BinarySearch(item.date_time);
                                if (offset >= 0)
                                {
                                    k++;
                                }
                            }
                            else
                            {
                                offset += 1;
                            }

                            // No points are added once offset passes the last average value.
                            // Example: with cache dates d0 to d9 and the first candle at d5,
                            // offsets run from 5 to 9, and a sixth candle would get offset 10 and
                            // no point.
                            if (offset <= list_result[i].Count - 1 && offset >= 0)
                            {
                                if (seriesDataList[i].Points.Count == 0)
                                {
                                    // Example: if the first two candles come before the cache's
                                    // dates and the third is found, firstCandleIndex[i] is 2.
                                    firstCandleIndex[i] = candleIndex;
                                }
                                seriesDataList[i].Points.Add(new PolyLinePoint(list_result[i][offset], item.date_time));
                            }
                            candleIndex++;
                        }
                        // Widens the shared price range with this line's extremes so the y axis
                        // fits the average.
                        _candleDataHandler.maxPrice = Math.Max(seriesDataList[i].Highest, _candleDataHandler.maxPrice);
                        _candleDataHandler.minPrice = Math.Min(seriesDataList[i].Lowest, _candleDataHandler.minPrice);

                    }
                }
            }
        }

        /// <summary>
        /// Nothing is cleared here; the visuals keep their parameter lists until
        /// InitVisualParameter rebuilds them.
        /// </summary>
        public override void ClearData()
        {
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            this.titleArgsList.Clear();
            DateTime preDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            var preIndex = this._candleDataHandler.GetCandleSeriesData().points.FindIndex(p1 => p1.date_time == preDate);
            var index = this._candleDataHandler.GetCandleSeriesData().points.FindIndex(p2 => p2.date_time == dateTime);

            // Returns null rather than an empty list when the hovered or previous date is not a
            // candle, and the shared list has already been cleared by then.
            if (index < 0 || preIndex < 0)
            {
                return null;
            }
            var param_list = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleMaPack, _candleDataHandler.KlinePeriod);
            var line_list = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleMaPack, _candleDataHandler.KlinePeriod);

            this.titleArgsList.Add(titleArgs);
            bool? compareInfo = null;
            for (int i = 0; i < 8; ++i)
            {
                // Converts candle indexes into this line's point indexes. Example: with
                // firstCandleIndex 3 and hovered candle 10, the point is 7 and the previous candle
                // 9 gives point 6.
                int pointIndex = index - firstCandleIndex[i];
                int prePointIndex = preIndex - firstCandleIndex[i];
                // Lines whose points do not cover both candles are left out of the title.
                if (line_list[i].IsShow && param_list[i] != 0 && pointIndex >= 0 && prePointIndex >= 0 && seriesDataList[i].Points.Count > pointIndex && seriesDataList[i].Points.Count > prePointIndex)
                {
                    string digit = "0.00";
                    if (seriesDataList[i].Points.Count != 0)
                    {
                        // The format comes from the candle handler's digit setting and falls back
                        // to two decimals when that setting is empty.
                        string precision = string.IsNullOrEmpty(_candleDataHandler.GetDigit()) ? "F2" : _candleDataHandler.GetDigit();

                        // A NaN average is shown as 0.00 instead of being formatted.
                        if (seriesDataList[i].Points.Count == 0 || double.IsNaN(seriesDataList[i].Points[pointIndex].Value))
                        {
                            digit = "0.00";
                        }
                        else
                        {
                            digit = DirtyFunction.DirtyMissingAccuracy(seriesDataList[i].Points[pointIndex].Value, 5).ToString(precision);
                        }
                        // compareInfo is true when the line rose since the previous candle, false
                        // when it fell, and null when it is unchanged.
                        if (seriesDataList[i].Points[pointIndex].Value != seriesDataList[i].Points[prePointIndex].Value)
                        {
                            if (seriesDataList[i].Points[pointIndex].Value > seriesDataList[i].Points[prePointIndex].Value)
                            {
                                compareInfo = true;
                            }
                            else if (seriesDataList[i].Points[pointIndex].Value < seriesDataList[i].Points[prePointIndex].Value)
                            {
                                compareInfo = false;
                            }
                            else
                            {
                                compareInfo = null;
                            }
                        }
                        else
                        {
                            compareInfo = null;
                        }
                    }
                    else
                    {
                        compareInfo = null;
                    }

                    // Each entry carries the line's period, formatted value, color index and
                    // rise/fall mark.
                    var titleArgs = new MainTitleArgs(string.Format("MA{0}:{1}", param_list[i], digit), line_list[i].ColorIndex, compareInfo, ChartHelpers.DefaultParamThickness);
                    titleArgsList.Add(titleArgs);
                }
            }
            return (titleArgsList);
        }

        public override void InitVisual(IGetContainer chart)
        {
            foreach (var item in visualList)
            {
                // Places each line on the indicator-line layer and adds it to the chart's main
                // visuals.
                CanvasLayered.SetZIndex(item.AsDrawingVisual(), TrendCandleZIndexValue.IndicatorLine);
                chart.AdjustVisuals(item, VisualType.MainVisual, CurdType.Add);
            }
        }

        public override void InitVisualParameter()
        {
            for (int i = 0; i < visualList.Count; ++i)
            {
                (visualList[i] as IPolyLineVisual).listParameter.Clear();
                // Hidden lines and missing line settings add no parameter, which leaves that
                // visual with an empty list.
                this.GreatePolyLineParameter(i, (visualList[i] as IPolyLineVisual).listParameter);
            }
        }

        void GreatePolyLineParameter(int Index, List<PolylineParameter> polylineParameters)
        {
            PolylineParameter parameter = new PolylineParameter() { isCandle = true };
            var line_list = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleMaPack, _candleDataHandler.KlinePeriod);
            // A null line setting is treated like a hidden line.
            if (line_list[Index] == null || !line_list[Index].IsShow)
                return;
            parameter.series_pen = line_list[Index].pen;
            parameter.plot_area = this.plotAreaData.GetPlotArea();
            parameter.series_data = this.seriesDataList[Index];
            // Stick spacing, width and margin come from the candle series, so each point sits over
            // its candle.
            parameter.stickInterval = this._candleDataHandler.GetCandleSeriesData().stickInterval;
            parameter.stickWidth = this._candleDataHandler.GetCandleSeriesData().stickWidth;
            parameter.leftDefaultMargin = this._candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            parameter.axis_x = this._candleDataHandler.GetXAxis();
            parameter.axis_y = this._candleDataHandler.GetYAxis();
            polylineParameters.Add(parameter);
        }
    }
}
