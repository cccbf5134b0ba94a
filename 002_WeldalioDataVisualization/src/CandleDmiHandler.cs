/*
 * Computes the DMI indicator (DI1, DI2, ADX, ADXR) for a candle chart's sub-pane and turns it into
 * four polylines, title labels and crosshair positions. CalcPlotData drives the flow. It clears
 * the series, then has InitPreData fetch extra cached bars before the visible range, run
 * get_dmi_data over them and store one value set per visible date in dmi_dic. It then copies those
 * values into the four PolyLineDataSets and sets the Y range. InitVisualParameter binds each
 * series to its plotter, while GetTitleInfoDataSet and GetMoveNextPoint read dmi_dic and the DI1
 * series, so all three reflect the last CalcPlotData call.
 */
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// DMI副图数据处理器
    /// </summary>
    public class CandleDmiHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Each dataset gets one point per visible candle in CalcPlotData; the DI1 set also serves
        /// as the position source for GetMoveNextPoint.
        /// </summary>
        private PolyLineDataSet di1_series_data = new PolyLineDataSet();
        private PolyLineDataSet di2_series_data = new PolyLineDataSet();
        private PolyLineDataSet adx_series_data = new PolyLineDataSet();
        private PolyLineDataSet adxr_series_data = new PolyLineDataSet();
        /// <summary>
        /// The plotters are registered in visualList by the constructor and added to the chart by
        /// InitVisual; their listParameter is rebuilt by InitVisualParameter.
        /// </summary>
        private IPolyLineVisual di1PolyLinePlotter = new PolyLineVisual();
        private IPolyLineVisual di2PolyLinePlotter = new PolyLineVisual();
        private IPolyLineVisual adxPolyLinePlotter = new PolyLineVisual();
        private IPolyLineVisual adxrPolyLinePlotter = new PolyLineVisual();
        
        /// <summary>
        /// Maps each visible candle's date to its four values, kept in date order; warm-up bars
        /// before the first visible candle are never stored here.
        /// </summary>
        private SortedDictionary<DateTime, index_item_data> dmi_dic = new SortedDictionary<DateTime, index_item_data>();
        /// <summary>
        /// One list is reused for every GetTitleInfoDataSet call, so each call clears and refills
        /// the list a previous call returned.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        protected YAxisHandler deputyChartNormalYAxisHandler = new DeputyChartNormalYAxisHandler();
        /// <summary>
        /// Plotters are registered in the fixed order DI1, DI2, ADX, ADXR, the same order as the
        /// line-info indices 0 to 3.
        /// </summary>
        public CandleDmiHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(di1PolyLinePlotter);
            visualList.Add(di2PolyLinePlotter);
            visualList.Add(adxPolyLinePlotter);
            visualList.Add(adxrPolyLinePlotter);
        }

        public override YAxisHandler BaseYAxisHandler => deputyChartNormalYAxisHandler;

        public override void CalcPlotData(Core.Security calSecurity, bool isPush = false)
        {
            // Clearing first means a missing or empty candle series leaves all four lines empty
            // instead of showing values from an earlier calculation.
            di1_series_data.Points.Clear();
            di2_series_data.Points.Clear();
            adx_series_data.Points.Clear();
            adxr_series_data.Points.Clear();
            dmi_dic.Clear();
            var series_data = _candleDataHandler.GetCandleSeriesData();
            if (series_data == null || series_data.points == null || series_data.points.Count == 0)
                return;
            InitPreData();
            // Both bounds start at 0, so the range always includes zero: values between 12.5 and
            // 47 give a range of 0 to 47.
            double low_value = 0, high_value = 0;
            //DMI线的最高价与最低价
            foreach (CandlePoint point in series_data.points)
            {

                DateTime dtCurDate = point.date_time;
                // Relies on InitPreData having stored an entry for every candle date at or after
                // the first visible one.
                index_item_data item = dmi_dic[dtCurDate];

                di1_series_data.Points.Add(new PolyLinePoint(item.value1, dtCurDate));
                di2_series_data.Points.Add(new PolyLinePoint(item.value2, dtCurDate));
                adx_series_data.Points.Add(new PolyLinePoint(item.value3, dtCurDate));
                adxr_series_data.Points.Add(new PolyLinePoint(item.value4, dtCurDate));
                // A NaN value, for example from a zero true-range sum, still becomes a point but
                // is left out of the range.
                if (!double.IsNaN(item.value1))
                {
                    high_value = Math.Max(high_value, item.value1);
                    low_value = Math.Min(low_value, item.value1);
                }
                if (!double.IsNaN(item.value2))
                {
                    high_value = Math.Max(high_value, item.value2);
                    low_value = Math.Min(low_value, item.value2);
                }
                if (!double.IsNaN(item.value3))
                {
                    high_value = Math.Max(high_value, item.value3);
                    low_value = Math.Min(low_value, item.value3);
                }
                if (!double.IsNaN(item.value4))
                {
                    high_value = Math.Max(high_value, item.value4);
                    low_value = Math.Min(low_value, item.value4);
                }
            }
            // Two decimals match the F2 format used for the title text.
            BaseYAxisHandler.SetDigit("F2");
            BaseYAxisHandler.SetYSingleRange(low_value, high_value);
            BaseYAxisHandler.SetYaSingleRange(low_value, high_value);
        }


        private void InitPreData()
        {
            var series_data = _candleDataHandler.GetCandleSeriesData();
            if (series_data == null || series_data.points == null || series_data.points.Count == 0)
                return;
            // The first visible candle's date marks where stored results begin; earlier cached
            // bars only feed the sums and averages.
            DateTime startDateTime = series_data.points[0].date_time;
            
            var list = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleDmiPack, _candleDataHandler.KlinePeriod);
            // N plus twice M is passed so the cache includes that many extra bars before the
            // displayed range: N for the DI sums, M for the ADX average and M more for ADXR.
            int total = list[0] + list[1] * 2;
            // cacheData is walked twice below, and index i in the second walk only lines up with
            // the result lists because both walks see the entries in the same order.
            var cacheData = _candleDataHandler.GetPartialCacheData(total);


            List<CandlePoint> candles = new List<CandlePoint>();
            foreach (var data in cacheData)
            {
                DateTime dt_key = data.Key;
                double close = data.Value[(Core.Field)QuoteFields.close].ValueAsDouble();
                double high = data.Value[(Core.Field)QuoteFields.high].ValueAsDouble();
                double low = data.Value[(Core.Field)QuoteFields.low].ValueAsDouble();
                double open = data.Value[(Core.Field)QuoteFields.open].ValueAsDouble();
                // A missing high, low or open falls back to the close, so a bar with only a close
                // still produces finite ranges.
                high = double.IsNaN(high) ? close : high;
                low = double.IsNaN(low) ? close : low;
                open = double.IsNaN(open) ? close : open;
                CandlePoint point = new CandlePoint(dt_key, high, low, open, close);
                candles.Add(point);
            }
            List<double> result_di1 = new List<double>();
            List<double> result_di2 = new List<double>();
            List<double> result_adx = new List<double>();
            List<double> result_adxr = new List<double>();
            get_dmi_data(candles, result_di1, result_di2, result_adx, result_adxr, list[0], list[1]);

            // i counts every cache entry, skipped ones included, so result lists are indexed by
            // position in the candles list.
            int i = 0;
            foreach (var data in cacheData)
            {
                DateTime dt_key = data.Key;
                if (dt_key < startDateTime)
                {
                    i++;
                    continue;
                }
                // If a result list is shorter than i, that value becomes 0.
                index_item_data item = new index_item_data()
                {
                    value1 = result_di1.Count <= i ? 0 : result_di1[i],
                    value2 = result_di2.Count <= i ? 0 : result_di2[i],
                    value3 = result_adx.Count <= i ? 0 : result_adx[i],
                    value4 = result_adxr.Count <= i ? 0 : result_adxr[i]
                };
                dmi_dic[dt_key] = item;
                i++;
            }
        }

        public override void ClearData()
        {
            // Only drawing parameters are dropped; the series and dmi_dic keep their values until
            // the next CalcPlotData.
            di1PolyLinePlotter.listParameter.Clear();
            di2PolyLinePlotter.listParameter.Clear();
            adxPolyLinePlotter.listParameter.Clear();
            adxrPolyLinePlotter.listParameter.Clear();
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // Steps offest bars from date along the X axis to find the target bar.
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            PolyLinePoint point = this.di1_series_data.Points.Find(p => p.DateTime == offestDate);
            // The end keys override the lookup and jump to the first or last DI1 point.
            if (offest == CandleConfig.KeyLeftEnd
                || offest == CandleConfig.KeyRightEnd)
            {
                point = offest == CandleConfig.KeyRightEnd ? this.di1_series_data.Points.LastOrDefault() : this.di1_series_data.Points.FirstOrDefault();
            }
            // If no point lies on the target date, a positive offset settles on the last point and
            // any other offset on the first.
            if (point == null)
            {
                point = offest > 0 ? this.di1_series_data.Points.LastOrDefault() : this.di1_series_data.Points.FirstOrDefault();
                if (point == null)
                {
                    // With an empty DI1 series the origin and the unchanged date are returned.
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }
            Point oPlotAreaPoint = plotAreaData.GetPlotArea().TopLeft;
            int index = BaseXAxisHandler.GetXAxis().value_to_index(point.DateTime);
            var data = _candleDataHandler.GetCandleSeriesData();
            // X is the centre of the bar at that index: index 3, width 7, interval 2, area left
            // 50, margin 4 gives 27 + 50 + 4 + 3 = 84.
            double stickLeft = index * (data.stickWidth + data.stickInterval) + oPlotAreaPoint.X +
                                                data.leftDefaultMargin + (data.stickWidth - 1) / 2;

            // The ratio is inverted because screen Y grows downward: ratio 0.25, height 200 and
            // top 10 give 200 × 0.75 + 10 = 160.
            double y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value)) + oPlotAreaPoint.Y;

            return new Tuple<Point, DateTime>(new Point(stickLeft, y), point.DateTime);
        }
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data item = null;
            if (dmi_dic.ContainsKey(dateTime))
            {
                item = dmi_dic[dateTime];
            }
            else
            {
                // A date without stored values gives an empty list, with no parameter title
                // either.
                return new List<MainTitleArgs>();
            }
            // The previous bar is found through the X axis, and preItem stays null when that date
            // has no stored values, such as for the first visible bar.
            var prevDt = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            dmi_dic.TryGetValue(prevDt, out index_item_data preItem);
            string di1Text = "--";
            string di2Text = "--";
            string adxText = "--";
            string adxrText = "--";
            if (item != null)
            {
                di1Text = item.value1.ToString("F2");
                di2Text = item.value2.ToString("F2");
                adxText = item.value3.ToString("F2");
                adxrText = item.value4.ToString("F2");
            }

            var params_list = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleDmiPack, _candleDataHandler.KlinePeriod);
            titleArgsList.Clear();
            // The first entry shows the (N,M) parameters in gray.
            MainTitleArgs args = new MainTitleArgs($"({params_list[0]},{params_list[1]})", BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(args);
            var lineInfoList = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleDmiPack, _candleDataHandler.KlinePeriod);
            if (lineInfoList[0].IsShow)
            {
                // isUp is null with no previous value or an unchanged value, otherwise true if the
                // value rose, e.g. 25.1 after 24.8.
                bool? isUp = preItem != null && item.value1 != preItem.value1 ? (bool?)(item.value1 > preItem.value1) : null;
                args = new MainTitleArgs("DI1:" + di1Text, lineInfoList[0].ColorIndex, isUp,
                    ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(args);
            }

            if (lineInfoList[1].IsShow)
            {
                bool? isUp = preItem != null && item.value2 != preItem.value2 ? (bool?)(item.value2 > preItem.value2) : null;
                args = new MainTitleArgs("DI2:" + di2Text, lineInfoList[1].ColorIndex, isUp,
                    ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(args);
            }

            if (lineInfoList[2].IsShow)
            {
                bool? isUp = preItem != null && item.value3 != preItem.value3 ? (bool?)(item.value3 > preItem.value3) : null;
                args = new MainTitleArgs("ADX:" + adxText, lineInfoList[2].ColorIndex, isUp,
                    ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(args);
            }
            if (lineInfoList[3].IsShow)
            {
                bool? isUp = preItem != null && item.value4 != preItem.value4 ? (bool?)(item.value4 > preItem.value4) : null;
                args = new MainTitleArgs("ADXR:" + adxrText, lineInfoList[3].ColorIndex, isUp,
                    ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(args);
            }
            return titleArgsList;
        }

        public override void InitVisual(IGetContainer chart)
        {
            // All four lines are added as main visuals of the container passed in.
            chart.AdjustVisuals(di1PolyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(di2PolyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(adxPolyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(adxrPolyLinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        /// <summary>
        /// Needs to run after CalcPlotData, because each parameter holds the series and the current
        /// axes.
        /// </summary>
        public override void InitVisualParameter()
        {
            di1PolyLinePlotter.listParameter.Clear();
            di2PolyLinePlotter.listParameter.Clear();
            adxPolyLinePlotter.listParameter.Clear();
            adxrPolyLinePlotter.listParameter.Clear();
            CreatePolyLineParameter(0, di1_series_data, di1PolyLinePlotter.listParameter);
            CreatePolyLineParameter(1, di2_series_data, di2PolyLinePlotter.listParameter);
            CreatePolyLineParameter(2, adx_series_data, adxPolyLinePlotter.listParameter);
            CreatePolyLineParameter(3, adxr_series_data, adxrPolyLinePlotter.listParameter);

        }

        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            // A hidden line returns before the parameter is added, so its plotter has no parameter
            // and draws nothing.
            PolylineParameter parameter = new PolylineParameter()
            {
                isCandle = true
            };
            var list = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleDmiPack, _candleDataHandler.KlinePeriod);
            if (!list[index].IsShow)
            {
                return;
            }
            // Pen, axes and bar geometry come from the candle chart, so the line points sit over
            // the bar centres.
            parameter.series_pen = list[index].pen;
            parameter.plot_area = plotAreaData.GetPlotArea();
            parameter.series_data = series_data;
            parameter.axis_x = BaseXAxisHandler.GetXAxis();
            parameter.axis_y = BaseYAxisHandler.GetYAxis();
            parameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            parameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            parameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(parameter);
        }

        /// <summary>
        /// 在【vect_close_price】中，计算DMI指标的数据
        /// </summary>
        public bool get_dmi_data(List<CandlePoint> vect_close_price, List<double> result_di1, List<double> result_di2,
            List<double> result_adx, List<double> result_adxr, int long_N, int long_M)
        {
            /*
            HD:=HIGH-REF(HIGH,1);
            LD:=REF(LOW,1)-LOW;
            ADX:MA(ABS((DI2-DI1)/(DI1+DI2)*100),M);
            ADXR:(ADX+REF(ADX,M))/2;
             */
            int count = vect_close_price.Count;
            List<double> vect_temp = new List<double>();
            List<double> vect_MTR = new List<double>();
            List<double> vect_HD = new List<double>();
            List<double> vect_LD = new List<double>();

            foreach (CandlePoint candle in vect_close_price)
            {
                vect_temp.Add(candle.close);
            }
            formulas.moving_average(vect_temp, long_N);

            // Builds per-bar true range and directional moves; at i = 0 the bar is its own
            // predecessor, so both moves are 0.
            for (int i = 0; i < count; i++)
            {

                double high = vect_close_price[i].high;
                double low = vect_close_price[i].low;
                double pre_close = vect_close_price[i - 1 < 0 ? 0 : i - 1].close;
                double pre_high = vect_close_price[i - 1 < 0 ? 0 : i - 1].high;
                double pre_low = vect_close_price[i - 1 < 0 ? 0 : i - 1].low;
                double value = Math.Abs(high - pre_close);
                double temp = Math.Abs(low - pre_close);
                // Example: high 10.5, low 10.0, previous close 9.8 gives max(0.5, 0.7, 0.2) = 0.7.
                double trueRange = Math.Max(Math.Max(high - low, value), temp);
                vect_MTR.Add(trueRange);

                double hd = high - pre_high;
                double ld = pre_low - low;

                // Only the larger positive move counts: hd 0.4 and ld 0.1 give HD 0.4 and LD 0,
                // while equal moves give 0 for both.
                double hd_result = hd > 0 && get_hd_value(hd, ld) ? hd : 0;
                double ld_result = ld > 0 && get_hd_value(ld, hd) ? ld : 0;

                vect_HD.Add(hd_result);
                vect_LD.Add(ld_result);
            }
            for (int i = 0; i < count; i++)
            {
                // Each move sum comes from the same Calc_Sum call over N as the true range; a zero
                // true-range sum gives NaN or infinity through double division, not an exception.
                double trueRangeSum = formulas.Calc_Sum(vect_MTR, long_N, i);
                double upMoveSum = formulas.Calc_Sum(vect_HD, long_N, i);
                double downMoveSum = formulas.Calc_Sum(vect_LD, long_N, i);
                result_di1.Add(upMoveSum * 100 / trueRangeSum);
                result_di2.Add(downMoveSum * 100 / trueRangeSum);
            }
            List<double> vect_dx = new List<double>();
            for (int i = 0; i < result_di1.Count; i++)
            {
                double di1 = result_di1[i];
                double di2 = result_di2[i];
                // Example: DI1 30 and DI2 10 give |−20 / 40 × 100| = 50; DI1 and DI2 both 0 give
                // NaN.
                double adx = Math.Abs((di2 - di1) / (di1 + di2) * 100);
                vect_dx.Add(adx);
            }

            // ADX is the list moving_average returns for DX over M.
            var mdata = formulas.moving_average(vect_dx, long_M);
            foreach (var res in mdata)
            {
                result_adx.Add(res);
            }

            for (int i = 0; i < result_adx.Count; i++)
            {
                // ADXR averages ADX with its value M bars back: with M = 6, i = 10 uses ADX[4],
                // and the first M bars use ADX[0].
                double value = result_adx[i - long_M < 0 ? 0 : i - long_M];
                result_adxr.Add((result_adx[i] + value) / 2);
            }
            // The result is always true; output goes only through the four lists.
            return true;
        }
        /// <summary>
        /// Returns true only when v1 exceeds v2 by more than 1e-8, so near-equal moves count as a
        /// tie.
        /// </summary>
        private bool get_hd_value(double v1, double v2)
        {
            if (Math.Abs(v1 - v2) < 1e-8)
            {
                return false;
            }
            return v1 - v2 > 1e-8 ? true : false;
        }
    }
}
