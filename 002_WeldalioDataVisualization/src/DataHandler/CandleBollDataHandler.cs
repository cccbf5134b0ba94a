/*
 * Computes BOLL band lines (middle, upper, lower) and two moving averages from the candle chart's
 * cached close prices. It turns them into five polyline series aligned to the candle dates and
 * supplies the title text for a chosen date. CalcPlotData fills the series and a date-keyed value
 * table, and widens the shared candle price range to fit the visible lines. GetTitleInfoDataSet
 * only reads that table, so it returns nothing for a date until CalcPlotData has stored it. One
 * position index links the series list, the visual list and the indicator's line settings: 0
 * middle, 1 upper, 2 lower, 3 and 4 the two averages.
 */
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.DataVisualization.DataHandler
{
    /// <summary>
    /// Indicator handler that draws its lines on the candle chart's main area and reads prices and
    /// axes through the candle data provider.
    /// </summary>
    public class CandleBollDataHandler : CandleIndicatorsBaseDataHandler
    {
        #region data和visual

        /// <summary>
        /// BOLL指标data
        /// </summary>
        private Dictionary<DateTime, index_item_data> kdj_dic = new Dictionary<DateTime, index_item_data>();

        /// <summary>
        /// One point set per drawn line; each is cleared and refilled on every CalcPlotData call.
        /// </summary>
        private PolyLineDataSet midPolyLineData = new PolyLineDataSet();

        private PolyLineDataSet upperPolyLineData = new PolyLineDataSet();

        private PolyLineDataSet lowerPolyLineData = new PolyLineDataSet();

        private PolyLineDataSet ma1PolyLineData = new PolyLineDataSet();

        private PolyLineDataSet ma2PolyLineData = new PolyLineDataSet();

        /// <summary>
        /// One visual per point set, in the same order, added to the chart by InitVisual.
        /// </summary>
        private IPolyLineVisual midPolyLineVisual = new PolyLineVisual();
        private IPolyLineVisual upperPolyLineVisual = new PolyLineVisual();
        private IPolyLineVisual lowerPolyLineVisual = new PolyLineVisual();
        private IPolyLineVisual ma1PolyLineVisual = new PolyLineVisual();
        private IPolyLineVisual ma2PolyLineVisual = new PolyLineVisual();


        /// <summary>
        /// 数据
        /// </summary>
        public List<PolyLineDataSet> seriesDataList { get; set; } = new List<PolyLineDataSet>();

        #endregion data
 

        /// <summary>
        /// 标题数据
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new();

        /// <summary>
        /// BOLL标题
        /// </summary>
        private readonly MainTitleArgs titleArgs = new("BOLL", BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);

        /// <summary>
        /// Series and visuals are registered in the same order, so seriesDataList[i] and
        /// visualList[i] always describe the same line.
        /// </summary>
        public CandleBollDataHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            _candleDataHandler = candleDataHandler;
            seriesDataList.Add(midPolyLineData);
            seriesDataList.Add(upperPolyLineData);
            seriesDataList.Add(lowerPolyLineData);
            seriesDataList.Add(ma1PolyLineData);
            seriesDataList.Add(ma2PolyLineData);

            visualList.Add(midPolyLineVisual);
            visualList.Add(upperPolyLineVisual);
            visualList.Add(lowerPolyLineVisual);
            visualList.Add(ma1PolyLineVisual);
            visualList.Add(ma2PolyLineVisual);
        }
        /// <summary>
        /// 计算数据
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Cleared first, so a call that returns early on an empty cache leaves no stale title
            // values behind.
            kdj_dic.Clear();
            // paramList[0] and [1] feed the band formula and [2] and [3] are the two average
            // periods; its largest value sets how much cached history is requested.
            var paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleBollPack, _candleDataHandler.KlinePeriod);
            var closeList = new List<double>();
            var _dic = _candleDataHandler.GetPartialCacheData(paramList.Max());
            // All five lines are emptied before the empty check, so an empty cache draws no lines
            // rather than old ones.
            for (var i = 0; i < 5; i++)
            {
                seriesDataList[i].Points.Clear();
            }
            // With no cached candles the shared price range is left unchanged.
            if (_dic.Count == 0)
            {
                return;
            }

            // Key order fixes the position of each close, so index i in the result arrays belongs
            // to keys[i].
            var keys = _dic.Keys.ToList();

            var _seriesdata = _candleDataHandler.GetCandleSeriesData();
            for (var i = 0; i < _dic.Count; i++)
            {
                var date = keys[i];
                var close = _dic[date][QuoteFields.close].ValueAsDouble();
                closeList.Add(close);
            }
            var mid = new double[closeList.Count];
            var upper = new double[closeList.Count];
            var lower = new double[closeList.Count];

            // The three arrays are as long as the close list and are filled in place.
            formulas.get_boll_data(closeList.ToArray(), mid, upper, lower, paramList[0], paramList[1]);
            var ma = new List<List<double>>
            {
                new(),
                new()
            };
            // These replace the empty placeholder lists; their lengths are checked before use
            // below.
            ma[0] = formulas.moving_average(closeList, paramList[2]);
            ma[1] = formulas.moving_average(closeList, paramList[3]);
            var index = 0;
            foreach (var e in _seriesdata.points)
            {
                if (index <= 0)
                {
                    // Alignment is looked up by date until a candle is found past the first key;
                    // every later candle is assumed to be the next key in order. While a date is
                    // not in keys, index is -1 and the next candle is looked up again.
                    index = keys.IndexOf(e.date_time);
                }
                else
                {
                    index++;
                }
                // Candles before the first cached date, or past the end of the results, get no
                // point. For example, with 3 keys, an index of 3 is past mid.Length - 1 = 2.
                if (index <= mid.Length - 1 && index >= 0)
                {
                    midPolyLineData.Points.Add(new PolyLinePoint(mid[index], e.date_time));
                    upperPolyLineData.Points.Add(new PolyLinePoint(upper[index], e.date_time));
                    lowerPolyLineData.Points.Add(new PolyLinePoint(lower[index], e.date_time));
                    // An average whose result length differs from the close count is not drawn for
                    // any candle, though its title value is still read by index below.
                    if (ma[0].Count() == closeList.Count)
                    {
                        ma1PolyLineData.Points.Add(new PolyLinePoint(ma[0][index], e.date_time));
                    }
                    if (ma[1].Count() == closeList.Count)
                    {
                        ma2PolyLineData.Points.Add(new PolyLinePoint(ma[1][index], e.date_time));
                    }
                    // Values for the title line; any index past an array's end gives 0.
                    var data = new index_item_data()
                    {
                        value1 = index < mid.Count() ? mid[index] : 0,
                        value2 = index < upper.Count() ? upper[index] : 0,
                        value3 = index < lower.Count() ? lower[index] : 0,
                        value4 = index < ma[0].Count() ? ma[0][index] : 0,
                        value5 = index < ma[1].Count() ? ma[1][index] : 0
                    };
                    // Keyed by the candle's date, which is the key GetTitleInfoDataSet looks up.
                    kdj_dic[e.date_time] = data;
                }
            }
            // If no line is visible, both keep these seeds and the Min/Max below leave the price
            // range as it was.
            double lowestValue = double.MaxValue, highestValue = double.MinValue;
            //获取线段显示和隐藏
            var lineInfoList =
                 Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleBollPack, _candleDataHandler.KlinePeriod);
            for (int i = 0; i < 5; i++)
            {
                if (lineInfoList[i].IsShow)
                {
                    lowestValue = Math.Min(lowestValue, seriesDataList[i].Lowest);
                    highestValue = Math.Max(highestValue, seriesDataList[i].Highest);
                }
            }
            // For example, maxPrice 10.5 with a visible highest of 11.2 becomes 11.2, while a
            // highest of exactly 0 keeps 10.5; minPrice works the same way.
            _candleDataHandler.maxPrice = highestValue == 0 ? _candleDataHandler.maxPrice : Math.Max(highestValue, _candleDataHandler.maxPrice);
            _candleDataHandler.minPrice = lowestValue == 0 ? _candleDataHandler.minPrice : Math.Min(lowestValue, _candleDataHandler.minPrice);
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        public override void ClearData() { }



        /// <summary>
        /// Returns the shared titleArgsList instance, which is cleared and refilled on each call,
        /// so a list a caller kept from an earlier call changes too.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data dataCurrent = null;
            // Dates that CalcPlotData did not store give an empty list.
            if (kdj_dic.ContainsKey(dateTime))
                dataCurrent = kdj_dic[dateTime];
            else
                return new List<MainTitleArgs>();
            // The previous date comes from the x axis; data stays null when that date has no
            // entry, and every arrow is then null.
            var preDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            index_item_data data;
            kdj_dic.TryGetValue(preDate, out data);
            //清空数据
            titleArgsList.Clear();
            titleArgsList.Add(titleArgs);
            var lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleBollPack, _candleDataHandler.KlinePeriod);
            var paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleBollPack, _candleDataHandler.KlinePeriod);

            if (lineInfoList[0].IsShow)
            {
                // isRed is true when the value rose from the previous date and false when it fell.
                // It is null with no previous value, a NaN previous value or no change: for
                // example, 10.20 after 10.05 gives true. A NaN current value is shown as "0.00".
                bool? isRed = data == null || double.IsNaN(data.value1) || dataCurrent.value1 == data.value1
                   ? (bool?)null
                   : dataCurrent.value1 > data.value1 ? true : dataCurrent.value1 < data.value1 ? false : (bool?)null;
                MainTitleArgs _value0 = new MainTitleArgs("MID:" + (double.IsNaN(dataCurrent.value1) ? "0.00" : dataCurrent.value1.ToString("F2")) + " "
                    , lineInfoList[0].ColorIndex, isRed, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(_value0);

            }
            if (lineInfoList[1].IsShow)
            {
                bool? isRed = data == null || double.IsNaN(data.value2) || dataCurrent.value2 == data.value2
                ? (bool?)null
                : dataCurrent.value2 > data.value2 ? true : dataCurrent.value2 < data.value2 ? false : (bool?)null;
                MainTitleArgs _value1 = new MainTitleArgs("UPPER:" + (double.IsNaN(dataCurrent.value2) ? "0.00" : dataCurrent.value2.ToString("F2")) + " "
                , lineInfoList[1].ColorIndex, isRed, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(_value1);
            }
            if (lineInfoList[2].IsShow)
            {
                bool? isRed = data == null || double.IsNaN(data.value3) || dataCurrent.value3 == data.value3
                ? (bool?)null
                : dataCurrent.value3 > data.value3 ? true : dataCurrent.value3 < data.value3 ? false : (bool?)null;
                MainTitleArgs _value2 = new MainTitleArgs("LOWER:" + (double.IsNaN(dataCurrent.value3) ? "0.00" : dataCurrent.value3.ToString("F2")) + " "
                    , lineInfoList[2].ColorIndex, isRed, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(_value2);
            }
            if (lineInfoList[3].IsShow)
            {
                // The average lines do not test the previous value for NaN, but every comparison
                // with NaN is false, so the result is still null.
                bool? isRed = data == null || dataCurrent.value4 == data.value4
                ? (bool?)null
                : dataCurrent.value4 > data.value4 ? true : dataCurrent.value4 < data.value4 ? false : (bool?)null;
                // The label carries the average's period, so paramList[2] = 5 gives "MA5:".
                MainTitleArgs _value3 = new MainTitleArgs($"MA{paramList[2]}:" + (double.IsNaN(dataCurrent.value4) ? "0.00" : dataCurrent.value4.ToString("F2")) + " "
                    , lineInfoList[3].ColorIndex, isRed, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(_value3);
            }
            if (lineInfoList[4].IsShow)
            {
                bool? isRed = data == null || dataCurrent.value5 == data.value5
                ? (bool?)null
                : dataCurrent.value5 > data.value5 ? true : dataCurrent.value5 < data.value5 ? false : (bool?)null;
                MainTitleArgs _value4 = new MainTitleArgs($"MA{paramList[3]}:" + (double.IsNaN(dataCurrent.value5) ? "0.00" : dataCurrent.value5.ToString("F2")) + " "
                    , lineInfoList[4].ColorIndex, isRed, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(_value4);
            }
            return titleArgsList;
        }

        public override void InitVisual(IGetContainer chart)
        {
            // All five lines are placed on the indicator layer of the candle chart.
            CanvasLayered.SetZIndex(midPolyLineVisual.AsDrawingVisual(), TrendCandleZIndexValue.IndicatorLayer);
            CanvasLayered.SetZIndex(lowerPolyLineVisual.AsDrawingVisual(), TrendCandleZIndexValue.IndicatorLayer);
            CanvasLayered.SetZIndex(upperPolyLineVisual.AsDrawingVisual(), TrendCandleZIndexValue.IndicatorLayer);
            CanvasLayered.SetZIndex(ma1PolyLineVisual.AsDrawingVisual(), TrendCandleZIndexValue.IndicatorLayer);
            CanvasLayered.SetZIndex(ma2PolyLineVisual.AsDrawingVisual(), TrendCandleZIndexValue.IndicatorLayer);
            // Each visual is added to the chart's main visuals, in the same order as visualList.
            chart.AdjustVisuals(midPolyLineVisual, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(upperPolyLineVisual, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(lowerPolyLineVisual, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(ma1PolyLineVisual, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(ma2PolyLineVisual, VisualType.MainVisual, CurdType.Add);
        }
        public override void InitVisualParameter()
        {
            // Index i reaches the matching series and line setting, because the constructor added
            // series and visuals in the same order.
            for (var i = 0; i < visualList.Count; i++)
            {
                ((visualList[i] as IPolyLineVisual)).listParameter.Clear();
                GreatePolyLineParameter(i, (visualList[i] as IPolyLineVisual).listParameter);
            }
        }

        /// <summary>
        /// Adds at most one parameter to the list for the line at Index.
        /// </summary>
        private void GreatePolyLineParameter(int Index, List<PolylineParameter> polylineParameters)
        {
            var parameter = new PolylineParameter()
            {
                isCandle = true,
            };


            var lineInfoList =
                 Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleBollPack, _candleDataHandler.KlinePeriod);

            // A hidden line adds nothing, so its visual's parameter list stays empty.
            if (!lineInfoList[Index].IsShow)
            {
                return;
            }
            // Pen, plot area, stick spacing and axes come from the line settings and the candle
            // series, so the line uses the same geometry as the candles.
            parameter.series_pen = lineInfoList[Index].pen;
            parameter.plot_area = plotAreaData.GetPlotArea();
            parameter.series_data = seriesDataList[Index];
            parameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            parameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            parameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            parameter.axis_x = _candleDataHandler.GetXAxis();
            parameter.axis_y = _candleDataHandler.GetYAxis();
            polylineParameters.Add(parameter);
        }
    }
}
