/*
 * Computes the three ENE bands from closing prices and feeds them to three polyline visuals on the
 * candle chart. CalcPlotData clears the point sets, has InitPreData rebuild kdj_dic through
 * formulas.get_ene_data, then copies each visible bar's mid, upper and lower values into the data
 * sets and widens the provider's price range by the shown bands. InitVisualParameter should follow
 * CalcPlotData so the drawing parameters refer to the filled sets. GetTitleInfoDataSet reads
 * kdj_dic for a given bar's header, and line info indices 0, 1 and 2 stand for MID, UPPER and
 * LOWER throughout.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.DataVisualization.DataHandler
{
    public class CandleEneHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Point sets for MID, UPPER and LOWER, refilled by CalcPlotData and referenced by the
        /// parameters from GreatePolyLineParameter.
        /// </summary>
        private PolyLineDataSet midPolyLineData = new PolyLineDataSet();
        private PolyLineDataSet upperPolyLineData = new PolyLineDataSet();

        private PolyLineDataSet lowerPolyLineData = new PolyLineDataSet();

        private IPolyLineVisual midPolyLineVisual = new PolyLineVisual();
        private IPolyLineVisual upperPolyLineVisual = new PolyLineVisual();
        private IPolyLineVisual lowerPolyLineVisual = new PolyLineVisual();
        /// <summary>
        /// Per-bar band values keyed by bar time: value1 mid, value2 upper, value3 lower.
        /// </summary>
        Dictionary<DateTime, index_item_data> kdj_dic = new Dictionary<DateTime, index_item_data>();

        /// <summary>
        /// Reused buffer returned by GetTitleInfoDataSet; each call replaces the contents handed
        /// out before.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        private readonly MainTitleArgs titleArgs = new MainTitleArgs("ENE", BrushKeys.Gray8);
        public CandleEneHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            // Visual order matches line info indices 0 to 2.
            this.visualList.Add(midPolyLineVisual);
            this.visualList.Add(upperPolyLineVisual);
            this.visualList.Add(lowerPolyLineVisual);
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            midPolyLineData.Points.Clear();
            upperPolyLineData.Points.Clear();
            lowerPolyLineData.Points.Clear();
            kdj_dic.Clear();

            var klindData = _candleDataHandler.GetCandleSeriesData();
            if (klindData == null || klindData.points == null || klindData.points.Count == 0)
                return;

            // Must come before the loop, which indexes kdj_dic directly and throws
            // KeyNotFoundException if a visible bar's time was not stored.
            InitPreData();
            foreach (var item in klindData.points)
            {
                var key = item.date_time;
                midPolyLineData.Points.Add(new PolyLinePoint(kdj_dic[key].value1, key));
                upperPolyLineData.Points.Add(new PolyLinePoint(kdj_dic[key].value2, key));
                lowerPolyLineData.Points.Add(new PolyLinePoint(kdj_dic[key].value3, key));
            }

            // Start at opposite extremes; if no band is shown they stay there and the updates
            // below leave the provider's range unchanged.
            var minPrice = double.MaxValue;
            var maxPrice = double.MinValue;

            var list = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleEnePack, _candleDataHandler.KlinePeriod);
            if (list[0].IsShow)
            {
                minPrice = Math.Min(midPolyLineData.Lowest, minPrice);
                maxPrice = Math.Max(midPolyLineData.Highest, maxPrice);
            }
            if (list[1].IsShow)
            {
                minPrice = Math.Min(upperPolyLineData.Lowest, minPrice);
                maxPrice = Math.Max(upperPolyLineData.Highest, maxPrice);
            }
            if (list[2].IsShow)
            {
                minPrice = Math.Min(lowerPolyLineData.Lowest, minPrice);
                maxPrice = Math.Max(lowerPolyLineData.Highest, maxPrice);
            }

            // Only widens the provider's range; a bound computed as exactly 0 is skipped and the
            // existing one kept.
            _candleDataHandler.maxPrice = maxPrice == 0 ? _candleDataHandler.maxPrice : Math.Max(maxPrice, _candleDataHandler.maxPrice);
            _candleDataHandler.minPrice = minPrice == 0 ? _candleDataHandler.minPrice : Math.Min(minPrice, _candleDataHandler.minPrice);
        }

        private void InitPreData()
        {
            var klindData = _candleDataHandler.GetCandleSeriesData();
            if (klindData == null || klindData.points == null || klindData.points.Count == 0)
                return;
            // .Date truncates to midnight, so for intraday bars every cached bar of the first
            // visible bar's day is stored, not just those from that bar onward. E.g. a first
            // visible bar at 10:30 also keeps a 09:30 bar of the same day.
            var startDataTime = klindData.points[0].date_time.Date;

            var parameter = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleEnePack, _candleDataHandler.KlinePeriod);
            // Requests the sum of the three ENE parameters plus additionCount bars, giving
            // get_ene_data history before the first visible bar.
            var statData = _candleDataHandler.GetPartialCacheData(parameter[0] + parameter[1] + parameter[2] + additionCount);

            List<double> list = new List<double>();
            // Only closing prices feed the bands; open, high and low are not read.
            foreach (var item in statData)
            {
                double close = item.Value[QuoteFields.close].ValueAsDouble();
                list.Add(close);
            }

            // formulas.get_ene_data fills medium, upper and lower, which are stored as value1,
            // value2 and value3 in that order, the order of the lines ENE, UPPER and LOWER.
            double[] upper = new double[list.Count];
            double[] medium = new double[list.Count];
            double[] lower = new double[list.Count];

            // The three arrays are sized to the number of cached bars and filled in place, in the
            // order statData was enumerated.
            formulas.get_ene_data(list, medium, upper, lower, parameter[0], parameter[1], parameter[2]);

            // statData is walked again in the same order, so index tracks the array position and
            // also advances for bars before startDataTime.
            var index = 0;
            foreach (var item in statData)
            {
                var key = item.Key;
                if (key < startDataTime)
                {
                    index++;
                }
                else 
                {
                    index_item_data data = new index_item_data() { value1 = medium[index], value2 = upper[index], value3 = lower[index] };
                    kdj_dic[key] = data;
                    index++;
                }
            }
        }

        /// <summary>
        /// Clears only the drawing parameters; kdj_dic and the point sets stay until the next
        /// CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            midPolyLineVisual.listParameter.Clear();
            upperPolyLineVisual.listParameter.Clear();
            lowerPolyLineVisual.listParameter.Clear();
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data cur = null;
            if (kdj_dic.ContainsKey(dateTime))
            {
                cur = kdj_dic[dateTime];
            }
            else
            {
                // A time without an entry gives an empty list, so no title is shown for that bar.
                return new List<MainTitleArgs>();
            }

            // Previous bar time on the x axis; pre stays null when it has no entry.
            DateTime preTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            index_item_data pre = null;
            kdj_dic.TryGetValue(preTime,out pre);

            titleArgsList.Clear();
            titleArgsList.Add(titleArgs);
            var list = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleEnePack, _candleDataHandler.KlinePeriod);
            if (list[0].IsShow)
            {
                bool? trend = null;
                // trend is true when the band rose from the previous bar, false when it fell, and
                // null with no usable previous value, no change, or a NaN current value.
                if (pre != null && !double.IsNaN(pre.value1) && cur.value1 != pre.value1)
                    trend = cur.value1 > pre.value1 ? true : cur.value1 < pre.value1 ? false : null;
                // NaN prints as 0.00; otherwise F2 rounds to two decimals.
                MainTitleArgs args = new MainTitleArgs("MID:" + (double.IsNaN(cur.value1) ? "0.00" : cur.value1.ToString("F2")), list[0].ColorIndex, trend, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(args);
            }
            if (list[1].IsShow)
            {
                bool? trend = null;
                if (pre != null && !double.IsNaN(pre.value2) && cur.value2 != pre.value2)
                    trend = cur.value2 > pre.value2 ? true : cur.value2 < pre.value2 ? false : null;
                MainTitleArgs args = new MainTitleArgs("UPPER:" + (double.IsNaN(cur.value2) ? "0.00" : cur.value2.ToString("F2")), list[1].ColorIndex, trend, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(args);
            }
            if (list[2].IsShow)
            {
                bool? trend = null;
                if (pre != null && !double.IsNaN(pre.value3) && cur.value3 != pre.value3)
                    trend = cur.value3 > pre.value3 ? true : cur.value3 < pre.value3 ? false : null;
                MainTitleArgs args = new MainTitleArgs("LOWER:" + (double.IsNaN(cur.value3) ? "0.00" : cur.value3.ToString("F2")), list[2].ColorIndex, trend, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(args);
            }
            return titleArgsList;
        }

        public override void InitVisual(IGetContainer chart)
        {
            // All three bands go on the IndicatorsLine z layer before the chart adjusts them.
            CanvasLayered.SetZIndex(midPolyLineVisual.AsDrawingVisual(), TrendCandleZIndexValue.IndicatorsLine);
            CanvasLayered.SetZIndex(upperPolyLineVisual.AsDrawingVisual(), TrendCandleZIndexValue.IndicatorsLine);
            CanvasLayered.SetZIndex(lowerPolyLineVisual.AsDrawingVisual(), TrendCandleZIndexValue.IndicatorsLine);
            chart.AdjustVisuals(midPolyLineVisual);
            chart.AdjustVisuals(upperPolyLineVisual);
            chart.AdjustVisuals(lowerPolyLineVisual);
        }

        public override void InitVisualParameter()
        {
            midPolyLineVisual.listParameter.Clear();
            upperPolyLineVisual.listParameter.Clear();
            lowerPolyLineVisual.listParameter.Clear();
            // A hidden band gets no parameter, leaving its visual's list empty after the clear
            // above.
            GreatePolyLineParameter(0, midPolyLineVisual.listParameter, midPolyLineData);
            GreatePolyLineParameter(1, upperPolyLineVisual.listParameter, upperPolyLineData);
            GreatePolyLineParameter(2, lowerPolyLineVisual.listParameter, lowerPolyLineData);
        }

        private void GreatePolyLineParameter(int Index, List<PolylineParameter> polylineParameters, PolyLineDataSet data)
        {
            PolylineParameter par = new PolylineParameter() { isCandle = true, };
            var list = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleEnePack, _candleDataHandler.KlinePeriod);
            // The line info is read before any field is set, so a hidden band returns without
            // adding anything.
            if (!list[Index].IsShow)
                return;

            par.series_pen = list[Index].pen;
            par.plot_area = plotAreaData.GetPlotArea();
            par.series_data = data;
            // Spacing, width and left margin are copied from the current candle series, the same
            // layout the candles use.
            par.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            par.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            par.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            par.axis_x = _candleDataHandler.GetXAxis();
            par.axis_y = _candleDataHandler.GetYAxis();

            polylineParameters.Add(par);
        }
    }
}
