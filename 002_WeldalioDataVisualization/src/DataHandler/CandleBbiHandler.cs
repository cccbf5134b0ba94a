/*
 * Draws a BBI indicator line and a close-price line over the candle chart. CalcPlotData first
 * calls InitPreData, which reads cached close prices with extra lookback, runs them through
 * get_bbi_data and stores a per-time pair (BBI in value1, close in value2) in kdj_dic.
 * CalcPlotData then builds one polyline point per visible candle and widens the shared price range
 * of the candle handler. GetTitleInfoDataSet reads the same dictionary for the hover title.
 * InitVisualParameter turns the filled datasets into drawing parameters, so it has to run after
 * CalcPlotData.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.DataVisualization.DataHandler
{
    public class CandleBbiHandler: CandleIndicatorsBaseDataHandler
    {
        private PolyLineDataSet bbiPolyLineData = new PolyLineDataSet();
        private PolyLineDataSet closePolyLineData = new PolyLineDataSet();
        private IPolyLineVisual bbiPolyLineVisual = new PolyLineVisual();
        private IPolyLineVisual closePolyLineVisual = new PolyLineVisual();
        /// <summary>
        /// Holds BBI and close values keyed by slice time, only for times at or after the first
        /// visible candle.
        /// </summary>
        private Dictionary<DateTime, index_item_data> kdj_dic = new Dictionary<DateTime, index_item_data>();
        /// <summary>
        /// Reused by every GetTitleInfoDataSet call, so a returned list is overwritten by the next
        /// call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        private readonly MainTitleArgs titleArgs = new MainTitleArgs("牛熊线", BrushKeys.Gray8);
        public CandleBbiHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(bbiPolyLineVisual);
            visualList.Add(closePolyLineVisual);
        }
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Everything is rebuilt from scratch, so an empty series below leaves both lines and
            // the dictionary empty.
            bbiPolyLineData.Points.Clear();
            closePolyLineData.Points.Clear();
            kdj_dic.Clear();
            var series_data = _candleDataHandler.GetCandleSeriesData();
            if (series_data is null || series_data.points is null || series_data.points.Count == 0)
            {
                return;
            }

            InitPreData();
            foreach (var point in series_data.points)
            {
                var slice_time = point.date_time;
                // Relies on InitPreData having stored every visible time; the dictionary indexer
                // throws for a time that is missing from the cached slices.
                bbiPolyLineData.Points.Add(new PolyLinePoint(kdj_dic[slice_time].value1, slice_time));
                closePolyLineData.Points.Add(new PolyLinePoint(kdj_dic[slice_time].value2, slice_time));
            }

            // If neither line is shown, min and max keep their sentinels and the candle range
            // below is left unchanged, because Math.Max(double.MinValue, x) is x.
            var min = double.MaxValue;
            var max = double.MinValue;
            var paramlist = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleBbiPack, _candleDataHandler.KlinePeriod);
            // Line info index 0 is the BBI line and index 1 is the close line, matching the order
            // in InitVisualParameter.
            if (paramlist[0].IsShow)
            {
                min = Math.Min(bbiPolyLineData.Lowest, min);
                max = Math.Max(bbiPolyLineData.Highest, max);
            }
            if (paramlist[1].IsShow)
            {
                min = Math.Min(closePolyLineData.Lowest, min);
                max = Math.Max(closePolyLineData.Highest, max);
            }
            // A result of exactly zero is treated as no data. For example, lowest values 10.2
            // (BBI) and 9.8 (close) with a current minPrice of 10 give a minPrice of 9.8.
            _candleDataHandler.maxPrice = max == 0 ? _candleDataHandler.maxPrice : Math.Max(max, _candleDataHandler.maxPrice);
            _candleDataHandler.minPrice = min == 0 ? _candleDataHandler.minPrice : Math.Min(min, _candleDataHandler.minPrice);
        }

        private void InitPreData()
        {
            var series_data = _candleDataHandler.GetCandleSeriesData();
            if (series_data is null || series_data.points is null || series_data.points.Count == 0)
            {
                return;
            }

            var start_time = series_data.points[0].date_time;

            var paramlist = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleBbiPack, _candleDataHandler.KlinePeriod);
            int max_count = 0;
            // The first four parameters are the BBI periods, and the longest one sets the
            // lookback. For example, 3, 6, 12 and 24 request 24 + additionCount cached slices.
            for (int i = 0; i < 4; i++)
            {
                max_count = Math.Max(max_count, paramlist[i]);
            }
            var tick_slice_list = _candleDataHandler.GetPartialCacheData(max_count+additionCount);

            var toCalculateValueList = new List<double>();
            foreach (var item in tick_slice_list)
            {
                // Only the close field feeds the calculation.
                var valueBody = item.Value[QuoteFields.close].ValueAsDouble();
                toCalculateValueList.Add(valueBody);
            }
            var calcValues = toCalculateValueList.ToArray();
            // Results line up with the inputs by position, so index ind matches the enumeration
            // order of tick_slice_list.
            var results = new double[toCalculateValueList.Count];
            Weldalio.Sdk.Misc.formulas.get_bbi_data(calcValues, results, paramlist[0], paramlist[1], paramlist[2], paramlist[3]);
            int ind = 0;
            foreach (var item in tick_slice_list)
            {
                var slice_time = item.Key;
                // Earlier slices exist only to warm up the averages and are not stored. ind still
                // advances so that later slices keep their alignment with results.
                if(slice_time< start_time)
                {
                    ind++;
                    continue;
                }
                var data = new index_item_data()
                {
                    value1 = results[ind],
                    value2 = toCalculateValueList[ind],
                };
                kdj_dic[slice_time] = data;
                ind++;
            }
        }
        public override void ClearData()
        {
            // Only the drawing parameters are dropped; the datasets and kdj_dic keep their values
            // until the next CalcPlotData.
            bbiPolyLineVisual.listParameter.Clear();
            closePolyLineVisual.listParameter.Clear();
        }
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data kpoint = null;
            if (kdj_dic.ContainsKey(dateTime))
            {
                kpoint = kdj_dic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }

            // The previous bar comes from the x axis and may be absent from kdj_dic, in which case
            // prepoint is null.
            var perDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            kdj_dic.TryGetValue(perDate, out var prepoint);

            titleArgsList.Clear();
            titleArgsList.Add(titleArgs);

            var paramlist = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleBbiPack, _candleDataHandler.KlinePeriod);
            if (paramlist[0].IsShow)
            {
                bool? ownIncrease;
                // The arrow is true when the value rose and false when it fell. It is null when
                // the value is unchanged, when there is no previous value or the previous value is
                // NaN, and also when the current value is NaN, since every comparison with NaN is
                // false.
                if (prepoint != null && !double.IsNaN(prepoint.value1) && kpoint.value1 != prepoint.value1)
                    ownIncrease = kpoint.value1 > prepoint.value1 ? true : (kpoint.value1 < prepoint.value1 ? (bool?)false : null);
                else
                    ownIncrease = null;

                // A NaN value, typical before enough history exists, is shown as 0.00.
                var bbi = new MainTitleArgs($"BBI:{(double.IsNaN(kpoint.value1) ? "0.00" : $"{kpoint.value1:F2}")}", paramlist[0].ColorIndex, ownIncrease, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(bbi);
            }
            
            if(paramlist[1].IsShow)
            {
                bool? ownIncrease;
                if (prepoint != null && !double.IsNaN(prepoint.value2) && kpoint.value2 != prepoint.value2)
                    ownIncrease = kpoint.value2 > prepoint.value2 ? true : (kpoint.value2 < prepoint.value2 ? (bool?)false : null);
                else
                    ownIncrease = null;

                var close = new MainTitleArgs($"收盘价:{(double.IsNaN(kpoint.value2) ? "0.00" : $"{kpoint.value2:F2}")}", paramlist[1].ColorIndex, ownIncrease, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(close);
            }

            return titleArgsList;
        }
        public override void InitVisual(IGetContainer chart)
        {
            // Both lines share the z-index layer used for moving averages.
            CanvasLayered.SetZIndex(bbiPolyLineVisual.AsDrawingVisual(), TrendCandleZIndexValue.MovingAverage150);
            CanvasLayered.SetZIndex(closePolyLineVisual.AsDrawingVisual(), TrendCandleZIndexValue.MovingAverage150);
            chart.AdjustVisuals(bbiPolyLineVisual, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(closePolyLineVisual, VisualType.MainVisual, CurdType.Add);
        }
        public override void InitVisualParameter()
        {
            bbiPolyLineVisual.listParameter.Clear();
            closePolyLineVisual.listParameter.Clear();
            // Index 0 pairs with the BBI data and index 1 with the close data.
            GreatePolyLineParameter(0, bbiPolyLineVisual.listParameter, bbiPolyLineData);
            GreatePolyLineParameter(1, closePolyLineVisual.listParameter, closePolyLineData);
        }
        private void GreatePolyLineParameter(int Index, List<PolylineParameter> polylineParameters, PolyLineDataSet data)
        {
            var polylineParameter = new PolylineParameter { isCandle = true };
            var paramlist = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleBbiPack, _candleDataHandler.KlinePeriod);
            // A hidden line adds no parameter, so its visual's list stays empty after
            // InitVisualParameter cleared it, and nothing is drawn for that line.
            if (!paramlist[Index].IsShow)
            {
                return;
            }
            polylineParameter.series_pen = paramlist[Index].pen;
            polylineParameter.plot_area = plotAreaData.GetPlotArea();
            polylineParameter.series_data = data;
            // Stick spacing, width and margin come from the current candle series so that line
            // points align horizontally with the candles.
            polylineParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            polylineParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            polylineParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            polylineParameter.axis_x = _candleDataHandler.GetXAxis();
            polylineParameter.axis_y = _candleDataHandler.GetYAxis();
            polylineParameters.Add(polylineParameter);
        }
    }
}
