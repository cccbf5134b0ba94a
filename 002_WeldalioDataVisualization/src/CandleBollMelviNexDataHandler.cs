/*
 * Draws a price chart overlaid with three band lines (mid, upper, lower) computed by
 * formulas.get_boll_data from the cached close prices, and recolors candles for the price-limit
 * states. CalcPlotData rebuilds the band series, a copy of the candles that have band values, and
 * band_dic; GetTitleInfoDataSet and GetMoveNextPoint then read those results by date, so
 * CalcPlotData must run first. InitVisual registers the plotters and InitVisualParameter binds
 * them to the series and axes. The price-limit path is separate: CalcPriceLimitsPlotData fills one
 * candle set per LimitState in _changeColorDic, binds each set to that state's plotter, and
 * PriceLimitsPlot draws them.
 */
namespace Weldalio.DataVisualization
{
    using System.Collections.Generic;
    using Weldalio.Context;
    using Weldalio.Core;
    using Weldalio.DataModel.Business;
    using Weldalio.DataVisualization.Interface;
    using GalvoLin.Interface;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Misc;
    using Weldalio.UI;
    using Weldalio.Util;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using LimitState = Weldalio.Context.LimitState;
    public class CandleBollMelviNexDataHandler : CandleIndicatorsBaseDataHandler, ICandlePriceLimitsOperation
    {
        /// <summary>
        /// Band values keyed by candle date, with value1 = mid, value2 = upper and value3 = lower.
        /// GetTitleInfoDataSet reads it for the title text and uses the previous date to pick the
        /// trend arrow.
        /// </summary>
        private Dictionary<DateTime, index_item_data> band_dic = new Dictionary<DateTime, index_item_data>();
        private PolyLineDataSet midPolyLineData = new PolyLineDataSet();
        private PolyLineDataSet upperPolyLineData = new PolyLineDataSet();
        private PolyLineDataSet lowerPolyLineData = new PolyLineDataSet();
        /// <summary>
        /// Copy of the visible candles that received band values. It is drawn by candlePlotter and
        /// its high and low feed the y range.
        /// </summary>
        private CandleLineDataSet CandleSeriesData = new CandleLineDataSet();
        /// <summary>
        /// One candle set and plotter per limit state. Being sorted, it is enumerated in LimitState
        /// order, and InitVisual, CalcPriceLimitsPlotData and PriceLimitsPlot all follow that
        /// order. Only these six keys exist, and SetPriceLimitsSeriesData indexes it by the state
        /// keys it receives.
        /// </summary>
        private readonly SortedDictionary<LimitState, BoolMelviNexColorChangeData> _changeColorDic = new SortedDictionary<LimitState, BoolMelviNexColorChangeData>() {
            {LimitState.PremarketStart,new BoolMelviNexColorChangeData()},
            {LimitState.PremarketEnd,new BoolMelviNexColorChangeData()},
            {LimitState.FistContinuousAuction,new BoolMelviNexColorChangeData()},
            {LimitState.SecondContinuousAuction,new BoolMelviNexColorChangeData()},
            {LimitState.AfterHoursBiddingStart,new BoolMelviNexColorChangeData()},
            {LimitState.AfterHoursBiddingEnd,new BoolMelviNexColorChangeData()},
        };
        private IPolyLineVisual midPolyLineVisual = new PolyLineVisual();
        private IPolyLineVisual upperPolyLineVisual = new PolyLineVisual();
        private IPolyLineVisual lowerPolyLineVisual = new PolyLineVisual();
        private CandleVisual candlePlotter = new NormalKLineVisual();
        /// <summary>
        /// Reused by every GetTitleInfoDataSet call, so the list a caller receives is cleared and
        /// refilled on the next call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        /// <summary>
        /// Index 0 is mid, 1 is upper and 2 is lower. These positions must match visualList and the
        /// line-info list, because CalcPlotData, GetTitleInfoDataSet and GreatePolyLineParameter
        /// index all three with the same number.
        /// </summary>
        public List<PolyLineDataSet> seriesDataList { get; set; } = new List<PolyLineDataSet>();

        public CandleBollMelviNexDataHandler(ICandleInnerDataProvider candleDataHandler)
          : base(candleDataHandler)
        {
            _candleDataHandler = candleDataHandler;
            // The add order fixes the 0/1/2 positions that the other methods rely on. Reordering
            // these lines would pair a band with the wrong pen or visibility flag.
            seriesDataList.Add(midPolyLineData);
            seriesDataList.Add(upperPolyLineData);
            seriesDataList.Add(lowerPolyLineData);
            visualList.Add(midPolyLineVisual);
            visualList.Add(upperPolyLineVisual);
            visualList.Add(lowerPolyLineVisual);
        }

        public override void CalcPlotData(Core.Security calSecurity, bool isPush = false)
        {
            band_dic.Clear();
            // paramList[0] and paramList[1] are passed to the band formula and also shown in the
            // title as "(p0,p1)".
            List<int> paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleBollMelviNexPack, _candleDataHandler.KlinePeriod);
            List<double> source = new List<double>();
            // The largest parameter is passed as the argument. The result's keys give the
            // positions that the band arrays are indexed by.
            Dictionary<DateTime, Dictionary<Field, FieldValue>> partialCacheData = _candleDataHandler.GetPartialCacheData(paramList.Max());
            for (int index = 0; index < 3; ++index)
                seriesDataList[index].Points.Clear();
            CandleSeriesData.Clear();
            // With no cache data the series stay empty and the y range keeps its previous value.
            if (partialCacheData.Count == 0)
                return;
            List<DateTime> list = partialCacheData.Keys.ToList();
            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            for (int index = 0; index < partialCacheData.Count; ++index)
            {
                DateTime key = list[index];
                double doubleValue = partialCacheData[key][QuoteFields.close].ValueAsDouble();
                source.Add(doubleValue);
            }
            double[] mid = new double[source.Count];
            double[] upper = new double[source.Count];
            double[] lower = new double[source.Count];
            // mid, upper and lower are output arrays the same length as source. Position i in them
            // belongs to date list[i].
            formulas.get_boll_data(source.ToArray(), mid, upper, lower, paramList[0], paramList[1]);
            int bandIndex = 0;
            foreach (CandlePoint point in candleSeriesData.points)
            {
                // Candles are located by date lookup until one is found past the first position;
                // every later candle assumes the next position in the cache. This relies on the
                // visible candles being consecutive and in the same order as the cache keys. While
                // a date is not found, bandIndex is -1 and the next candle is looked up again.
                if (bandIndex <= 0)
                {
                    bandIndex = list.IndexOf(point.date_time);
                }
                else
                {
                    bandIndex++;
                }
                // Candles whose position falls outside the computed band arrays are skipped. This
                // keeps the three band series, the candle copy and band_dic the same length, and
                // all keyed by the same dates.
                if (bandIndex <= mid.Length - 1 && bandIndex >= 0)
                {
                    midPolyLineData.Points.Add(new PolyLinePoint(mid[bandIndex], point.date_time));
                    upperPolyLineData.Points.Add(new PolyLinePoint(upper[bandIndex], point.date_time));
                    lowerPolyLineData.Points.Add(new PolyLinePoint(lower[bandIndex], point.date_time));
                    CandleSeriesData.Append(new CandlePoint(point.date_time, point.high, point.low, point.open, point.close, 0.0));
                    index_item_data indexItemData = new index_item_data()
                    {
                        value1 = bandIndex < mid.Length ? mid[bandIndex] : 0.0,
                        value2 = bandIndex < upper.Length ? upper[bandIndex] : 0.0,
                        value3 = bandIndex < lower.Length ? lower[bandIndex] : 0.0
                    };
                    band_dic[point.date_time] = indexItemData;
                }
            }
            // These two values are the y-axis minimum and maximum despite the x prefix. They start
            // at the extreme doubles so the first Min and Max take the series value.
            double xRangeStart = double.MaxValue;
            double xRangeEnd = double.MinValue;
            List<IndicatorLineInfo> indicatorLineInfo = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleBollMelviNexPack, _candleDataHandler.KlinePeriod);
            for (int index = 0; index < 3; ++index)
            {
                // Hidden bands do not widen the range. For example, a mid of 10–12, a hidden upper
                // and candles of 9.5–12.4 give a range of 9.5 to 12.4.
                if (indicatorLineInfo[index].IsShow)
                {
                    xRangeStart = Math.Min(xRangeStart, seriesDataList[index].Lowest);
                    xRangeEnd = Math.Max(xRangeEnd, seriesDataList[index].Highest);
                }
            }
            xRangeStart = Math.Min(xRangeStart, CandleSeriesData.lowest);
            xRangeEnd = Math.Max(xRangeEnd, CandleSeriesData.highest);
            // The same range is set on both y-axis setters.
            BaseYAxisHandler.SetYSingleRange(xRangeStart, xRangeEnd);
            BaseYAxisHandler.SetYaSingleRange(xRangeStart, xRangeEnd);
        }

        /// <summary>
        /// Null-conditional because a state's SeriesData may be unset. The per-state plotters
        /// themselves are kept.
        /// </summary>
        private void ClearColorChangedData()
        {
            foreach (KeyValuePair<LimitState, BoolMelviNexColorChangeData> item in _changeColorDic)
            {
                item.Value.SeriesData?.Clear();
            }
        }
        /// <summary>
        /// Empties the per-state candle sets and the three band lines. band_dic and the candle copy
        /// are rebuilt only by CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            ClearColorChangedData();
            midPolyLineData.Clear();
            upperPolyLineData.Clear();
            lowerPolyLineData.Clear();
        }

        /// <summary>
        /// Turns a step of offest candles from date into a screen point on the mid line. The end
        /// keys jump to the first or last mid point. When the target date has no mid point,
        /// positive steps clamp to the last point and others clamp to the first. With no points at
        /// all, it returns (0,0) and the input date.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            // LastOrDefault returns null when no mid point has the stepped date; the checks below
            // handle that.
            PolyLinePoint polyLinePoint = midPolyLineData.Points.LastOrDefault((PolyLinePoint p) => p.DateTime == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                polyLinePoint = offest == CandleConfig.KeyRightEnd ? midPolyLineData.Points.LastOrDefault() : midPolyLineData.Points.FirstOrDefault();
            }
            if (polyLinePoint == null)
            {
                polyLinePoint = offest > 0 ? midPolyLineData.Points.LastOrDefault<PolyLinePoint>() : midPolyLineData.Points.FirstOrDefault<PolyLinePoint>();
                if (polyLinePoint == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0.0, 0.0), date);
                }
            }
            Point plotTopLeft = plotAreaData.GetPlotArea().TopLeft;
            int value_to_index = BaseXAxisHandler.GetXAxis().value_to_index(polyLinePoint.DateTime, false);
            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            // Sticks are laid out left to right by axis index, and x is the centre of the stick.
            // For example, index 3, stickWidth 7, stickInterval 2, plot left 10 and margin 5 give
            // 3*9 + 10 + 5 + 3 = 45.
            double x = value_to_index * (candleSeriesData.stickWidth + candleSeriesData.stickInterval) + plotTopLeft.X + candleSeriesData.leftDefaultMargin + (candleSeriesData.stickWidth - 1.0) / 2.0;
            // The y ratio counts from the bottom, so it is inverted against the top-left origin.
            // For example, ratio 0.25, height 400 and top 20 give 400*0.75 + 20 = 320.
            double y = plotAreaData.PlotAreaHeight * (1.0 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(polyLinePoint.Value, double.NaN, false)) + plotTopLeft.Y;
            return new Tuple<Point, DateTime>(new Point(x, y), polyLinePoint.DateTime);
        }

        /// <summary>
        /// Builds the title row for one date: a parameter header and, for each visible band, its
        /// value with an up, down or no arrow. Dates without band values give an empty list rather
        /// than the shared one.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            index_item_data currentItem = null;
            if (band_dic.ContainsKey(date))
            {
                currentItem = band_dic[date];
            }
            else
            {
                return new List<MainTitleArgs>();
            }
            DateTime perNextDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, -1);
            // The previous axis date may have no band entry. previousItem then stays null and
            // every arrow becomes null.
            band_dic.TryGetValue(perNextDate, out index_item_data previousItem);
            List<int> paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleBollMelviNexPack, _candleDataHandler.KlinePeriod);
            titleArgsList.Clear();
            // With parameters 20 and 2 the header reads "(20,2)".
            MainTitleArgs item = new MainTitleArgs(string.Format("({0},{1})", paramList[0], paramList[1]), BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(item);
            List<IndicatorLineInfo> indicatorLineInfo = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleBollMelviNexPack, _candleDataHandler.KlinePeriod);
            if (indicatorLineInfo[0].IsShow)
            {
                bool? isLarge;
                // isLarge is true when the value rose since the previous date and false when it
                // fell. It stays null when the value is unchanged, there is no previous item or
                // the previous value is NaN. For example, 10.50 then 10.70 gives true and the
                // label "MID:10.70 ".
                if (previousItem != null && !double.IsNaN(previousItem.value1) && currentItem.value1 != previousItem.value1)
                {
                    isLarge = (currentItem.value1 > previousItem.value1) ? new bool?(true) : ((currentItem.value1 < previousItem.value1) ? new bool?(false) : ((bool?)null));
                }
                else
                {
                    isLarge = null;
                }
                // A NaN band value, which the formula may produce before enough history exists, is
                // shown as "0.00" instead of "NaN".
                MainTitleArgs lineArgs = new MainTitleArgs("MID:" + (double.IsNaN(currentItem.value1) ? "0.00" : currentItem.value1.ToString("F2")) + " ", indicatorLineInfo[0].ColorIndex, isLarge, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(lineArgs);
            }
            if (indicatorLineInfo[1].IsShow)
            {
                bool? isLarge;
                // Same arrow rule as the mid line, applied to value2.
                if (previousItem != null && !double.IsNaN(previousItem.value2) && currentItem.value2 != previousItem.value2)
                {
                    isLarge = ((currentItem.value2 > previousItem.value2) ? new bool?(true) : ((currentItem.value2 < previousItem.value2) ? new bool?(false) : ((bool?)null)));
                }
                else
                {
                    isLarge = null;
                }
                MainTitleArgs lineArgs = new MainTitleArgs("UPPER:" + (double.IsNaN(currentItem.value2) ? "0.00" : currentItem.value2.ToString("F2")) + " ", indicatorLineInfo[1].ColorIndex, isLarge, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(lineArgs);
            }
            if (indicatorLineInfo[2].IsShow)
            {
                bool? isLarge;
                // Same arrow rule as the mid line, applied to value3.
                if (previousItem != null && !double.IsNaN(previousItem.value3) && currentItem.value3 != previousItem.value3)
                {
                    isLarge = ((currentItem.value3 > previousItem.value3) ? new bool?(true) : ((currentItem.value3 < previousItem.value3) ? new bool?(false) : ((bool?)null)));
                }
                else
                {
                    isLarge = null;
                }
                MainTitleArgs lineArgs = new MainTitleArgs("LOWER:" + (double.IsNaN(currentItem.value3) ? "0.00" : currentItem.value3.ToString("F2")) + " ", indicatorLineInfo[2].ColorIndex, isLarge, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(lineArgs);
            }
            return titleArgsList;
        }

        /// <summary>
        /// Registers the candle plotter, the three band visuals and each state's plotter with the
        /// chart, in that order.
        /// </summary>
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(candlePlotter);
            chart.AdjustVisuals(midPolyLineVisual);
            chart.AdjustVisuals(upperPolyLineVisual);
            chart.AdjustVisuals(lowerPolyLineVisual);
            foreach (KeyValuePair<LimitState, BoolMelviNexColorChangeData> item in _changeColorDic)
            {
                chart.AdjustVisuals(item.Value.ColumnPlotter);
            }
        }

        public override void InitVisualParameter()
        {
            // Each band visual's parameter list is rebuilt. A hidden band ends up with an empty
            // list, so nothing is drawn for it.
            for (int index = 0; index < visualList.Count; ++index)
            {
                (visualList[index] as IPolyLineVisual).listParameter.Clear();
                GreatePolyLineParameter(index, (visualList[index] as IPolyLineVisual).listParameter);
            }
            // Binds the candle copy to candlePlotter with the main series geometry, then applies
            // the normal rise and fall pens and brushes.
            SetDrawKLineVisual(candlePlotter, CandleSeriesData);
            candlePlotter.CandleParameter.body_rise_brush = CandleConfig.NormalCandleLineBodyRisePen.Brush;
            candlePlotter.CandleParameter.body_fall_brush = CandleConfig.NormalCandleLineBodyFallPen.Brush;
            candlePlotter.CandleParameter.border_rise_pen = CandleConfig.NormalCandleLineBorderRisePen;
            candlePlotter.CandleParameter.border_fall_pen = CandleConfig.NormalCandleLineBorderFallPen;
            candlePlotter.CandleParameter.line_rise_pen = CandleConfig.NormalCandleLineRisePen;
            candlePlotter.CandleParameter.line_fall_pen = CandleConfig.NormalCandleLineFallPen;
        }

        /// <summary>
        /// Builds one draw parameter for band Index from its line info, pen and series. It borrows
        /// stick width, interval and margin from the main candle series so the line points sit at
        /// the candle centres.
        /// </summary>
        private void GreatePolyLineParameter(int Index, List<PolylineParameter> polylineParameters)
        {
            PolylineParameter polylineParameter = new PolylineParameter
            {
                isCandle = true
            };
            List<IndicatorLineInfo> indicatorLineInfo = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleBollMelviNexPack, _candleDataHandler.KlinePeriod);
            // Hidden bands add no parameter, which leaves the list passed in empty.
            if (!indicatorLineInfo[Index].IsShow)
            {
                return;
            }
            polylineParameter.series_pen = indicatorLineInfo[Index].pen;
            polylineParameter.plot_area = plotAreaData.GetPlotArea();
            polylineParameter.series_data = seriesDataList[Index];
            polylineParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            polylineParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            polylineParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            polylineParameter.axis_x = BaseXAxisHandler.GetXAxis();
            polylineParameter.axis_y = BaseYAxisHandler.GetYAxis();
            polylineParameters.Add(polylineParameter);
        }

        /// <summary>
        /// Copies stick geometry from the main series into candleData so a secondary candle set
        /// lines up with the main candles. It then binds that data, the plot area and both axes to
        /// the plotter. The returned object is the plotter's own CandleParameter, not a new one.
        /// </summary>
        private CandleParameter SetDrawKLineVisual(CandleVisual candlePlotter, CandleLineDataSet candleData)
        {
            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            candleData.stickInterval = candleSeriesData.stickInterval;
            candleData.stickWidth = candleSeriesData.stickWidth;
            candleData.leftDefaultMargin = candleSeriesData.leftDefaultMargin;
            candlePlotter.CandleParameter.plot_area = plotAreaData.GetPlotArea();
            candlePlotter.CandleParameter.series_data = candleData;
            candlePlotter.CandleParameter.axis_x = BaseXAxisHandler.GetXAxis();
            candlePlotter.CandleParameter.axis_y = BaseYAxisHandler.GetYAxis();
            candlePlotter.CandleParameter.IsShowMinMax = false;
            // Taken from the main series, not candleData, and NaN when the main series has no
            // points.
            candlePlotter.CandleParameter.VisibleFirstOpen = candleSeriesData.points.Count > 0 ? candleSeriesData.points[0].open : double.NaN;
            return candlePlotter.CandleParameter;
        }


        /// <summary>
        /// Styles one state's plotter: the state pen draws borders and wicks for both rising and
        /// falling candles. The body brush comes from that pen unless DrawWithKLineDefaultBrush
        /// says to use the theme F1 brush.
        /// </summary>
        public void SetPriceLimitsPlotParameter(PriceLimitsEventArgs args, LimitState state, CandleVisual plotter, CandleLineDataSet seriesData)
        {
            plotter.CandleParameter = SetDrawKLineVisual(plotter, seriesData);
            Pen limitStatePen = ChartHelpers.GetCurrentLimitStatePen(state, args);
            Brush brush = limitStatePen.Brush;
            if (ChartHelpers.DrawWithKLineDefaultBrush(state))
            {
                brush = Theme.Brushes[BrushKeys.F1];
            }
            plotter.CandleParameter.border_rise_pen = limitStatePen;
            plotter.CandleParameter.border_fall_pen = limitStatePen;
            plotter.CandleParameter.line_rise_pen = limitStatePen;
            plotter.CandleParameter.line_fall_pen = limitStatePen;
            plotter.CandleParameter.body_fall_brush = brush;
            plotter.CandleParameter.body_rise_brush = brush;
        }

        public void InitPriceLimitsPlotParameter()
        {
        }

        /// <summary>
        /// Fills the per-state candle sets from args.DataDic, which maps each state to its dates. A
        /// date is used only if it is a visible candle and is also in the full cache. All six
        /// plotters are then re-bound, including those whose set stayed empty.
        /// </summary>
        public void CalcPriceLimitsPlotData(Security security, PriceLimitsEventArgs args)
        {
            ClearColorChangedData();
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candleCache = _candleDataHandler.GetAllCandleCacheData();
            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            // Returning here skips the re-binding loop, so the plotters keep their old parameters
            // while their sets are already empty.
            if (candleCache == null || !candleCache.Any())
                return;
            foreach (var item in args.DataDic)
            {
                var dates = item.Value;
                if (dates.Any())
                {
                    foreach (DateTime date in dates)
                    {
                        // The position in the visible series is passed on to ChartHelpers.IsRise
                        // together with the cache.
                        int index = candleSeriesData.points.FindIndex((v) => v.date_time == date);
                        if (index > -1)
                        {
                            if (candleCache.TryGetValue(date, out Dictionary<Field, FieldValue> dataItem))
                            {
                                SetPriceLimitsSeriesData(item, dataItem, candleCache, candleSeriesData, date, index);
                            }
                        }
                    }
                }
            }
            foreach (var item in _changeColorDic)
            {
                SetPriceLimitsPlotParameter(args, item.Key, item.Value.ColumnPlotter, item.Value.SeriesData);
            }
        }

        /// <summary>
        /// Adds the candle on date to the state's set only if it matches that state's direction.
        /// PremarketStart and FistContinuousAuction keep rising candles, PremarketEnd and
        /// SecondContinuousAuction keep falling ones, and both after-hours states keep every
        /// candle.
        /// </summary>
        private void SetPriceLimitsSeriesData(KeyValuePair<LimitState, List<DateTime>> item, Dictionary<Field, FieldValue> dataItem, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candleCache, CandleLineDataSet candleSeriesData, DateTime date, int index)
        {
            double close = dataItem[QuoteFields.close].ValueAsDouble();
            double open = dataItem[QuoteFields.open].ValueAsDouble();
            double high = dataItem[QuoteFields.high].ValueAsDouble();
            double low = dataItem[QuoteFields.low].ValueAsDouble();
            // IsRise receives the visible index, the series and the full cache as well as close
            // and open, so the direction may depend on neighbouring candles and not only on close
            // versus open.
            bool isRise = ChartHelpers.IsRise(index, close, open, candleSeriesData, candleCache);
            if ((item.Key == LimitState.PremarketStart && isRise) ||
                (item.Key == LimitState.PremarketEnd && !isRise) ||
                (item.Key == LimitState.FistContinuousAuction && isRise) ||
                (item.Key == LimitState.SecondContinuousAuction && !isRise) ||
                (item.Key == LimitState.AfterHoursBiddingStart) ||
                (item.Key == LimitState.AfterHoursBiddingEnd)
                )
            {
                _changeColorDic[item.Key].SeriesData.Append(new CandlePoint(date, high, low, open, close, 0));
            }
        }

        /// <summary>
        /// Draws each state's candle set. It relies on CalcPriceLimitsPlotData having bound data
        /// and pens first, and skips plotters that are null.
        /// </summary>
        public void PriceLimitsPlot()
        {
            foreach (var item in _changeColorDic)
            {
                item.Value.ColumnPlotter?.DoPlot();
            }
        }
    }
}
