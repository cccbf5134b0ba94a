/*
 * Computes the DKX line and its moving average, MADKX, for the candle chart and feeds them to two
 * polyline visuals. CalcPlotData is the entry point. It has InitPreData rebuild dkx_dic from
 * cached bars, including earlier history, then copies each visible bar's values into the two
 * PolyLineDataSets and widens the provider's price range by whichever lines are shown.
 * InitVisualParameter should run after CalcPlotData so the drawing parameters refer to filled data
 * sets. GetTitleInfoDataSet reads the same dkx_dic to build the header for a given bar, and line
 * info indices 0 and 1 stand for DKX and MADKX throughout.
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
using System.Linq;
using System.Windows;

namespace Weldalio.DataVisualization.DataHandler
{
    public class CandleDkxHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Point sets for the two lines, cleared and refilled by each CalcPlotData; the drawing
        /// parameters built in GreatePolyLineParameter hold these same objects.
        /// </summary>
        private PolyLineDataSet dkxPolyLineData = new PolyLineDataSet();
        private PolyLineDataSet madkxPolyLineData = new PolyLineDataSet();

        private IPolyLineVisual dkxPolyLineVisual = new PolyLineVisual();
        private IPolyLineVisual madkxPolyLineVisual = new PolyLineVisual();
        /// <summary>
        /// Per-bar results keyed by bar time: value1 is DKX and value2 is MADKX. Only bars at or
        /// after the first visible bar's time are stored.
        /// </summary>
        Dictionary<DateTime,index_item_data> dkx_dic = new Dictionary<DateTime, index_item_data>();

        /// <summary>
        /// Reused buffer returned by GetTitleInfoDataSet, so each call overwrites the list handed
        /// out by the previous call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        private readonly MainTitleArgs titleArgs = new MainTitleArgs("多空线", BrushKeys.Gray8);
        public CandleDkxHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            // Added in line info index order, DKX then MADKX.
            this.visualList.Add(dkxPolyLineVisual);
            this.visualList.Add(madkxPolyLineVisual);
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            dkxPolyLineData.Points.Clear();
            madkxPolyLineData.Points.Clear();
            dkx_dic.Clear();

            var klindData = _candleDataHandler.GetCandleSeriesData();
            if (klindData == null || klindData.points == null || klindData.points.Count == 0)
                return;

            // Must run before the loop below, which indexes dkx_dic directly and throws if a
            // visible bar's time is missing from the cache data.
            InitPreData();
            foreach (var item in klindData.points)
            {
                var key = item.date_time;
                dkxPolyLineData.Points.Add(new PolyLinePoint(dkx_dic[key].value1, key));
                madkxPolyLineData.Points.Add(new PolyLinePoint(dkx_dic[key].value2, key));
            }

            // Start at opposite extremes so the first shown line sets both bounds; if neither line
            // is shown they stay there, and the Math.Max and Math.Min below leave the provider's
            // range as it was.
            var minPrice = double.MaxValue;
            var maxPrice = double.MinValue;

            var list = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleDkxPack, _candleDataHandler.KlinePeriod);
            if (list[0].IsShow)
            {
                minPrice = Math.Min(dkxPolyLineData.Lowest, minPrice);
                maxPrice = Math.Max(dkxPolyLineData.Highest, maxPrice);
            }
            if (list[1].IsShow)
            {
                minPrice = Math.Min(madkxPolyLineData.Lowest, minPrice);
                maxPrice = Math.Max(madkxPolyLineData.Highest, maxPrice);
            }

            // Only widens the provider's range, never narrows it; a bound that came out exactly 0
            // is skipped and the existing bound kept.
            _candleDataHandler.maxPrice = maxPrice == 0 ? _candleDataHandler.maxPrice : Math.Max(maxPrice, _candleDataHandler.maxPrice);
            _candleDataHandler.minPrice = minPrice == 0 ? _candleDataHandler.minPrice : Math.Min(minPrice, _candleDataHandler.minPrice);
        }

        private void InitPreData()
        {
            var klindData = _candleDataHandler.GetCandleSeriesData();
            if (klindData == null || klindData.points == null || klindData.points.Count == 0)
                return;
            // Bars earlier than this exact time are only history for the weighted sum and the
            // average, and are not stored.
            var startDataTime = klindData.points[0].date_time;

            var parameter = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleDkxPack, _candleDataHandler.KlinePeriod);
            // Requests parameter[0], the averaging length passed to get_dkx_data as long_N, plus
            // additionCount bars, so the calculation has history before the first visible bar.
            var statData = _candleDataHandler.GetPartialCacheData(parameter[0] + additionCount);

            List<double> vect_close_price = new List<double>();
            foreach (var item in statData)
            {
                double close = item.Value[QuoteFields.close].ValueAsDouble();
                double low = item.Value[QuoteFields.low].ValueAsDouble();
                double open = item.Value[QuoteFields.open].ValueAsDouble();
                double high = item.Value[QuoteFields.high].ValueAsDouble();
                // A missing high, low or open falls back to close.
                high = double.IsNaN(high) ? close : high;
                low = double.IsNaN(low) ? close : low;
                open = double.IsNaN(open) ? close: open;

                // Close counts three times. E.g. close 10, low 9, open 9.5, high 11 gives (30 + 9
                // + 9.5 + 11) / 6 ≈ 9.92.
                double close_price = (3 * close + low + open + high) / 6;
                vect_close_price.Add(close_price);
            }

            var count = vect_close_price.Count;
            double[] result_kdx = new double[count];
            double[] result_makdx = new double[count];
            get_dkx_data(vect_close_price,result_kdx,result_makdx,parameter[0]);


            // statData is walked a second time in the same order, so index stays aligned with the
            // result arrays; it also advances for skipped bars.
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
                    index_item_data data = new index_item_data() { value1 = result_kdx[index ], value2 = result_makdx[index] };
                    dkx_dic[key] = data;
                    index++;
                }
            }
        }

        public override void ClearData()
        {
            // Clears only the drawing parameters; the point sets and dkx_dic keep their data until
            // the next CalcPlotData.
            dkxPolyLineVisual.listParameter.Clear();
            madkxPolyLineVisual.listParameter.Clear();
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data cur = null;
            if (dkx_dic.ContainsKey(dateTime))
            {
                cur = dkx_dic[dateTime];
            }
            else
            {
                // A time outside dkx_dic yields an empty list, so no title is shown for that bar.
                return new List<MainTitleArgs>();
            }

            // Time of the bar one step earlier on the x axis; pre stays null when that time has no
            // entry, e.g. for the earliest stored bar.
            DateTime preTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            index_item_data pre = null;
            dkx_dic.TryGetValue(preTime,out pre);

            titleArgsList.Clear();
            titleArgsList.Add(titleArgs);
            var list = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleDkxPack, _candleDataHandler.KlinePeriod);
            if (list[0].IsShow)
            {
                bool? trend = null;
                // trend is true when the line rose, false when it fell, and null with no usable
                // previous value or no change; a NaN current value also ends as null because both
                // comparisons are false.
                if (pre != null && !double.IsNaN(pre.value1) && cur.value1 != pre.value1)
                    trend = cur.value1 > pre.value1 ? true : cur.value1 < pre.value1 ? false : null;
                // NaN, as for the first 20 bars of the cached series, prints as 0.00.
                MainTitleArgs args = new MainTitleArgs("DKX:" + (double.IsNaN(cur.value1) ? "0.00" : cur.value1.ToString("F2")), list[0].ColorIndex, trend, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(args);
            }
            if (list[1].IsShow)
            {
                bool? trend = null;
                if (pre != null && !double.IsNaN(pre.value2) && cur.value2 != pre.value2)
                    trend = cur.value2 > pre.value2 ? true : cur.value2 < pre.value2 ? false : null;
                MainTitleArgs args = new MainTitleArgs("MADKX:" + (double.IsNaN(cur.value2) ? "0.00" : cur.value2.ToString("F2")), list[1].ColorIndex, trend, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(args);
            }
            return titleArgsList;
        }

        public override void InitVisual(IGetContainer chart)
        {
            // Puts both lines on the IndicatorsLine z layer before handing them to the chart.
            CanvasLayered.SetZIndex(dkxPolyLineVisual.AsDrawingVisual(), TrendCandleZIndexValue.IndicatorsLine);
            CanvasLayered.SetZIndex(madkxPolyLineVisual.AsDrawingVisual(), TrendCandleZIndexValue.IndicatorsLine);
            chart.AdjustVisuals(dkxPolyLineVisual);
            chart.AdjustVisuals(madkxPolyLineVisual);
        }

        public override void InitVisualParameter()
        {
            dkxPolyLineVisual.listParameter.Clear();
            madkxPolyLineVisual.listParameter.Clear();
            // A hidden line gets no parameter, so its visual's list stays empty after the clear
            // above.
            GreatePolyLineParameter(0, dkxPolyLineVisual.listParameter, dkxPolyLineData);
            GreatePolyLineParameter(1, madkxPolyLineVisual.listParameter, madkxPolyLineData);
        }

        private void GreatePolyLineParameter(int Index, List<PolylineParameter> polylineParameters, PolyLineDataSet data)
        {
            PolylineParameter par = new PolylineParameter() { isCandle = true, };
            var list = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleDkxPack, _candleDataHandler.KlinePeriod);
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
        /// <summary>
        /// 获取多空线数据
        /// </summary>
        public void get_dkx_data(List<double> vect_close_price, double[] result_kdx, double[] result_makdx, int long_N)
        {
            int count = vect_close_price.Count;


            // Weights 20 down to 2 go to the current bar and the 18 before it, weight 1 goes to
            // the bar 20 back, and the bar 19 back is not used; the weights add up to 210. If
            // every price is 10, the sum is 10 × 210 and the result is 10.
            for (int i = 0; i < count; ++i)
            {
                bool show = true;
                if (i - 20 < 0) //for ensureing having enough data in calculation, the results of beginning several DKX will not be shown.
                    show = false;

                double close_price = 0;
                close_price += 20 * vect_close_price[i];
                for (int j = 19; j > 1; --j)
                {
                    // Negative indices clamp to 0, which only happens for bars already marked
                    // hidden.
                    close_price += j * vect_close_price[(i - (20 - j)) < 0 ? 0 : (i - (20 - j))];
                }

                close_price += vect_close_price[i - 20 < 0 ? 0 : (i - 20)];

                close_price /= 210;
                result_kdx[i] = show ? close_price : double.NaN;
            }

            // moving_average receives the DKX series with its leading NaNs; as many results as it
            // returns are copied into result_makdx.
            var ma = formulas.moving_average(result_kdx.ToList(), long_N);
            for (int i = 0; i < ma.Count; i++)
            {
                result_makdx[i] = ma[i];
            }

            // Any entry still 0, whether left unwritten by the copy or averaging to exactly 0,
            // becomes NaN, the same marker as the hidden DKX values, which the title prints as
            // 0.00.
            for (int i = 0; i < result_makdx.Length; i++)
            {
                if (result_makdx[i] == 0)
                {
                    result_makdx[i] = double.NaN;
                }
            }
        }
    }
}
