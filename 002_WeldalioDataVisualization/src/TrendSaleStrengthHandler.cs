/*
 * Builds a trend-chart indicator from each trend point's bid and ask counts: two polylines from
 * the first two output arrays of formulas.get_sale_strength_data, vertical bars from the third,
 * and title text that also shows the fourth. CalcPlotData reads the filtered trend cache and calls
 * CalcIndexData, which fills the series, the per-date lookup data_dic and the shared y range.
 * InitVisualParameter must run after that calculation, because it builds the drawing parameters
 * from those series and from data_dic. GetTitleInfoDataSet and GetMoveNextPoint then answer cursor
 * queries from the same stored data.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Linq;

namespace Weldalio.DataVisualization
{
    public class TrendSaleStrengthHandler : TrendIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Only the timestamps are set while reading the input; Value holds 0 until the formula
        /// results are written back by index, so Points[i] lines up with the i-th accepted trend
        /// item.
        /// </summary>
        PolyLineDataSet bid_count_series = new PolyLineDataSet();
        PolyLineDataSet ask_count_series = new PolyLineDataSet();

        //<日期, 指数值(bid_count,ask_count,委差,多空比)>
        SortedDictionary<DateTime, index_item_data> data_dic = new SortedDictionary<DateTime, index_item_data>();
        /// <summary>
        /// Rebuilt both in CalcIndexData and in InitIndexVisualParameter, and handed by reference
        /// to diffColumndPlotter, so clearing it also empties what that plotter draws.
        /// </summary>
        List<LineParameter> diffLineParameter = new List<LineParameter>();
        IPolyLineVisual bidCountLinePlotter = new PolyLineVisual();
        IPolyLineVisual askCountLinePlotter = new PolyLineVisual();
        IStraightLineVisual diffColumndPlotter = new StraightLineVisual();

        List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        public TrendSaleStrengthHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            // diffColumndPlotter is not added to visualList here; it is registered with the chart
            // only through InitVisual.
            visualList.Add(bidCountLinePlotter);
            visualList.Add(askCountLinePlotter);

            AdditionRealtimeFieldList.Add(QuoteFields.bid_count);
            AdditionRealtimeFieldList.Add(QuoteFields.ask_count);


            _trendDataHandler = trendDataHandler;
        }

        public override void ClearData()
        {
            data_dic.Clear();
            bidCountLinePlotter.listParameter.Clear();
            askCountLinePlotter.listParameter.Clear();
            diffColumndPlotter.ListLineParameter.Clear();
        }

        /// <summary>
        /// Resets the stored results before each recalculation, so an early return leaves the chart
        /// empty rather than showing stale lines; calSecurity and isPush are not used.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            data_dic.Clear();
            bid_count_series.Points.Clear();
            ask_count_series.Points.Clear();

            if (_trendDataHandler == null) return;

            // The check is on data_ex, but CalcIndexData iterates data.
            TrendReplyData trend_replied = _trendDataHandler.GetFilterTrendCacheDic(true);
            if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0)
            {
                return;
            }
            CalcIndexData(trend_replied);
        }

        /// <summary>
        /// Feeds the bid and ask counts of every usable trend item into the formula and stores its
        /// four output arrays per date, then sets the y range from them.
        /// </summary>
        public void CalcIndexData(TrendReplyData trend_replied)
        {
            List<double> bid_volume_data = new List<double>();
            List<double> ask_volume_data = new List<double>();
            double bid_last_value = 0, ask_last_value = 0;
            // ToList takes a snapshot of the items, so changes to trend_replied.data during the
            // loop do not disturb the enumeration.
            foreach (TrendReplyDataItem data in trend_replied.data.ToList())
            {
                bool hasBidCount = TryGetFieldValueAsDouble(data.field_values, QuoteFields.bid_count, out double bid_count);
                bool hasAskCount = TryGetFieldValueAsDouble(data.field_values, QuoteFields.ask_count, out double ask_count);
                // Items missing either field are skipped entirely, so both series and both input
                // arrays stay the same length.
                if (hasBidCount == false || hasAskCount == false)
                {
                    continue;
                }

                // A value flagged by IsPushNoUpdate reuses the last real value for that side;
                // before any real value has arrived, that is 0.
                if (bid_count.IsPushNoUpdate()) bid_count = bid_last_value;
                else bid_last_value = bid_count;
                if (ask_count.IsPushNoUpdate()) ask_count = ask_last_value;
                else ask_last_value = ask_count;
                bid_count_series.Points.Add(new PolyLinePoint(0, data.date_time));
                ask_count_series.Points.Add(new PolyLinePoint(0, data.date_time));

                bid_volume_data.Add(bid_count);
                ask_volume_data.Add(ask_count);
            }
            // Only when both sides are entirely 0 or NaN are the series emptied and the y range
            // left unchanged; if either side has data the calculation goes on.
            if (bid_volume_data.All(c => c == 0 || double.IsNaN(c)))
            {
                if(ask_volume_data.All(c => c == 0 || double.IsNaN(c)))
                {
                    bid_volume_data.Clear();
                    ask_volume_data.Clear();
                    bid_count_series.Points.Clear();
                    ask_count_series.Points.Clear();  
                    return;
                }
            }

            // All output arrays are sized to the bid input's count, which equals the ask count
            // because items are added in pairs.
            double[] dt = bid_volume_data.ToArray();
            double[] ASK_COUNT = ask_volume_data.ToArray();
            double[] BID_MEAN_PRICE = new double[bid_volume_data.Count];
            double[] ASK_MEAN_PRICE = new double[bid_volume_data.Count];
            double[] BS_CM1 = new double[bid_volume_data.Count];
            double[] DX_CM1 = new double[bid_volume_data.Count];
            formulas.get_sale_strength_data(dt, ASK_COUNT, BID_MEAN_PRICE, ASK_MEAN_PRICE, BS_CM1, DX_CM1);

            diffLineParameter.Clear();
            for (int i = 0; i < bid_volume_data.Count; i++)
            {
                // The series point values come from the first two output arrays, not from the raw
                // counts.
                bid_count_series.Points[i].Value = BID_MEAN_PRICE[i];
                ask_count_series.Points[i].Value = ASK_MEAN_PRICE[i];

                index_item_data indexdata = new index_item_data()
                {
                    value1 = BID_MEAN_PRICE[i],
                    value2 = ASK_MEAN_PRICE[i],
                    value3 = DX_CM1[i],
                    value4 = BS_CM1[i],
                };
                // Keyed by date, so if two items share a timestamp the later one replaces the
                // earlier in the lookup.
                data_dic[bid_count_series.Points[i].DateTime] = indexdata;

                var datetime = bid_count_series.Points[i].DateTime;
                // Bars are built with RisePen here; InitIndexVisualParameter later rebuilds them
                // with a colour chosen by sign.
                var points = GetAuctionPoint(datetime, DX_CM1[i], false);
                Pen penColor = ChartHelpers.RisePen;
                diffLineParameter.Add(new LineParameter(penColor, points[0], points[1]));
            }
            double yMax = 0d, yMin = 0;
            if (bid_volume_data.Any())
            {
                // The lower bound is the smallest third-array value, but never above 0: with
                // values -5, 3, 8 it is -5, and with 2, 3, 8 it is 0.
                yMin = DX_CM1.Length == 0 || DX_CM1.Min() > 0 ? 0 : DX_CM1.Min();
                // The upper bound is the largest of the first two output arrays only; the third
                // array's highest value does not raise it.
                yMax = Math.Max(BID_MEAN_PRICE.Max(), ASK_MEAN_PRICE.Max());
            }

            // If any value compared is NaN, the result can be NaN, so each bound falls back to 0
            // before it is passed to the axis.
            yMin = double.IsNaN(yMin) ? 0 : yMin;
            yMax = double.IsNaN(yMax) ? 0 : yMax;
            BaseYAxisHandler.SetYSingleRange(yMin, yMax);
            BaseYAxisHandler.SetYaSingleRange(yMin, yMax);
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(bidCountLinePlotter);
            chart.AdjustVisuals(askCountLinePlotter);
            chart.AdjustVisuals(diffColumndPlotter);
        }

        /// <summary>
        /// Depends on CalcIndexData having run first, since the polylines reuse the stored series
        /// and the bars are rebuilt from data_dic.
        /// </summary>
        public override void InitVisualParameter()
        {
            BaseYAxisHandler.SetDigit("F2");
            bidCountLinePlotter.listParameter.Clear();
            askCountLinePlotter.listParameter.Clear();
            diffColumndPlotter.ListLineParameter.Clear();

            InitIndexVisualParameter();

            CreatePolyLineParameter(0, bid_count_series, bidCountLinePlotter.listParameter);
            CreatePolyLineParameter(1, ask_count_series, askCountLinePlotter.listParameter);
            diffColumndPlotter.ListLineParameter = diffLineParameter;
        }

        /// <summary>
        /// Draws each stored third-array value from 0 to that value, rise pen when positive and
        /// fall pen for zero or negative.
        /// </summary>
        private void InitIndexVisualParameter()
        {
            diffLineParameter.Clear();
            foreach (var item in data_dic)
            {
                var points = GetLinePoint(item.Key, 0, item.Value.value3);
                diffLineParameter.Add(new LineParameter(item.Value.value3 > 0 ? ChartHelpers.RisePen : ChartHelpers.FallPen, points[0], points[1]));
            }

        }

        /// <summary>
        /// index selects the line's settings from the indicator configuration: 0 for the bid line,
        /// 1 for the ask line. A line set to hidden adds no parameter, so that plotter draws
        /// nothing.
        /// </summary>
        private void CreatePolyLineParameter(
          int index,
          PolyLineDataSet series_data,
          List<PolylineParameter> visualParamList)
        {
            PolylineParameter polyParam = new PolylineParameter();
            var linelist = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.SaleStrengthPack, Periods.trend);
            if (linelist[index].IsShow == false)
            {
                return;
            }

            polyParam.series_pen = (linelist[index]).pen;
            polyParam.plot_area = plotAreaData.GetPlotArea();
            polyParam.series_data = series_data;
            polyParam.axis_x = BaseXAxisHandler.GetXAxis();
            polyParam.axis_y = BaseYAxisHandler.GetYAxis();

            visualParamList.Add(polyParam);
        }

        /// <summary>
        /// DateTime.MinValue asks for the latest point; a date not in data_dic returns the shared
        /// list emptied.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            if (date == DateTime.MinValue && data_dic.Count > 0)
            {
                date = data_dic.LastOrDefault().Key;
            }

            index_item_data item = null;
            if (data_dic.ContainsKey(date))
            {
                item = data_dic[date];
            }
            titleArgsList.Clear();
            if (item == null) return titleArgsList;

         
            // The previous point is found by stepping the x axis back one slot. If that slot has
            // no entry, all four rise flags stay null.
            var last_date = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, -1);
            data_dic.TryGetValue(last_date, out var last_item);
            bool? is_ask_count_rise = null;
            bool? is_bid_count_rise = null;
            bool? is_cncha_count_rise = null;
            bool? is_dk_count_rise = null;
            if (last_item != null)
            {
                is_bid_count_rise = IsRise(item.value1, last_item.value1);
                is_ask_count_rise = IsRise(item.value2, last_item.value2);
                is_cncha_count_rise = IsRise(item.value3, last_item.value3);
                is_dk_count_rise = IsRise(item.value4, last_item.value4);
            }

            var bidCountValue = get_vol_value(item.value1);
            var askCountValue = get_vol_value(item.value2);
            var cnciIndexValue = get_vol_value(item.value3);

            // The fourth value is shown with two decimals and not passed through get_vol_value, so
            // it keeps its sign; NaN shows as "--".
            var dkIndexValue = "--";
            if (!double.IsNaN(item.value4)) dkIndexValue = $"{item.value4.ToString("F2")}";

            var list = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.SaleStrengthPack, Periods.trend);

            if (list[0].IsShow)
            {
                var demoTitle = new MainTitleArgs($"委买{":"}{bidCountValue}", list[0].ColorIndex, is_bid_count_rise, ChartHelpers.DefaultZeroThickness);
                titleArgsList.Add(demoTitle);
            }
            if (list[1].IsShow)
            {
                var demoTitle = new MainTitleArgs($"委卖{":"}{askCountValue}", list[1].ColorIndex, is_ask_count_rise, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(demoTitle);
            }

            // The last two titles both take their colour from the sign of the third value,
            // including the ratio title.
            var colorIndex = ConvertWhenByZero(item.value3);
            var diffTitle = new MainTitleArgs($"委差{":"}{cnciIndexValue}", colorIndex, is_cncha_count_rise, ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(diffTitle);

            var ratioTitle = new MainTitleArgs($"多空比{":"}{dkIndexValue}", colorIndex, is_dk_count_rise, ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(ratioTitle);

            return titleArgsList;
        }


        private string ConvertWhenByZero(double data)
        {
            string whenColorIndex = BrushKeys.DataUnchanged;
            if (!double.IsNaN(data) && data != 0)
                whenColorIndex = data > 0 ? BrushKeys.DataRise : BrushKeys.DataFall;
            return whenColorIndex;
        }


        /// <summary>
        /// Shows the magnitude only, and abbreviates values above 10000: 25000 gives "2.50万", -300
        /// gives "300", exactly 10000 gives "10000", and NaN or double.MinValue gives "0".
        /// </summary>
        private string get_vol_value(double value, string format = "F0")
        {
            if (double.IsNaN(value) || value == double.MinValue)
            {
                return 0.ToString(format);
            }
            if (value < 0)
            {
                value = -1 * value;
            }
            if (value > 10000)
            {
                return (value / 10000 * 1).ToString("F2") + "万";
            }
            else
            {
                return value.ToString(format);
            }
        }
        /// <summary>
        /// Turns a cursor step into a screen point on the bid line. The end keys jump to the first
        /// or last point, and a target date with no point clamps toward the end in the step's
        /// direction.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var findItem = bid_count_series.Points.Find((p) => p.DateTime == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                findItem = offest == CandleConfig.KeyRightEnd ? bid_count_series.Points.LastOrDefault() : bid_count_series.Points.FirstOrDefault();
            }
            if (findItem == null)
            {
                findItem = offest > 0 ? bid_count_series.Points.LastOrDefault() : bid_count_series.Points.FirstOrDefault();
                if (findItem == null) return new Tuple<Point, DateTime>(new Point(0, 0), date);
            }

            var area = plotAreaData.GetPlotArea();
            Point area_point = area.TopLeft;
            // Screen y grows downward, so the axis ratio is inverted: ratio 0.25 on a 200-high
            // area gives 150 below the top edge.
            double y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(findItem.Value)) + area_point.Y;
            double x = BaseXAxisHandler.GetXAxis().DateTimeToPointX(findItem.DateTime);
            return new Tuple<Point, DateTime>(new Point(x, y), findItem.DateTime);

        }
    }
}
