/*
 * Computes the three lines of a Bollinger-style band indicator (labelled BBIBOLL, UPR and DWN)
 * from trend quote data and supplies them to chart visuals, the title bar and keyboard navigation.
 * CalcPlotData clears the previous results, fetches filtered trend data from the provider and
 * hands it to CalcIndexData. CalcIndexData builds one point per bar, runs formulas.get_bollfs_data
 * with two parameters from IndicatorParamterManager, writes the results into the series and into
 * data_dic, and sets the Y range. InitVisualParameter attaches the series objects themselves to
 * the plotters, so values written later by CalcIndexData reach the plotters through those same
 * series objects. GetTitleInfoDataSet and GetMoveNextPoint read the results back by date.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Protocols;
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

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 布林带指标
    /// </summary>
    public class TrendBollfsHandler : TrendIndicatorsBaseDataHandler
    {
        #region 属性定义

        /// <summary>
        /// The three series are always built together, one point per bar in the same order, so
        /// index i names the same bar in each series.
        /// </summary>
        private PolyLineDataSet bbi_series { get; set; } = new PolyLineDataSet();
        private PolyLineDataSet upr_series { get; set; } = new PolyLineDataSet();
        private PolyLineDataSet dwn_series { get; set; } = new PolyLineDataSet();

        /// <summary>
        /// Each plotter holds at most one parameter, which InitVisualParameter adds only when its
        /// line is set to be shown.
        /// </summary>
        private IPolyLineVisual bbiLinePlotter { get; set; } = new PolyLineVisual();
        private IPolyLineVisual uprLinePlotter { get; set; } = new PolyLineVisual();
        private IPolyLineVisual dwnLinePlotter { get; set; } = new PolyLineVisual();

        /// <summary>
        /// The same list instance is cleared and returned by every GetTitleInfoDataSet call, so a
        /// caller's earlier result is overwritten by the next call.
        /// </summary>
        private List<MainTitleArgs> titleArgsList { get; set; } = new List<MainTitleArgs>();
        #endregion
        public override YAxisHandler BaseYAxisHandler { get; } = new DeputyChartNormalYAxisHandler();
        /// <summary>
        /// Keyed by bar date; the sorted order lets GetTitleInfoDataSet take the last key as the
        /// latest bar.
        /// </summary>
        private SortedDictionary<DateTime, index_item_data> data_dic { get; set; } = new SortedDictionary<DateTime, index_item_data>();
        public TrendBollfsHandler(ITrendInnerDataProvider trendDataHandler):base(trendDataHandler)
        {
            this.visualList.Add(bbiLinePlotter);
            this.visualList.Add(uprLinePlotter);
            this.visualList.Add(dwnLinePlotter);

            // CalcPlotData returns without computing anything while this provider is null.
            this._trendDataHandler = trendDataHandler;
        }

        /// <summary>
        /// The series points are left alone here; CalcPlotData clears them before each
        /// recalculation.
        /// </summary>
        public override void ClearData()
        {
            this.data_dic.Clear();
            bbiLinePlotter.listParameter.Clear();
            uprLinePlotter.listParameter.Clear();
            dwnLinePlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Clearing comes before the early returns, so a missing provider or empty data leaves
            // empty series rather than stale ones.
            this.data_dic.Clear();
            this.bbi_series.Points.Clear();
            this.upr_series.Points.Clear();
            this.dwn_series.Points.Clear();

            if (_trendDataHandler == null)
                return;

            // Emptiness is judged on data_ex, while CalcIndexData iterates the data collection.
            TrendReplyData filter_trend = _trendDataHandler.GetFilterTrendCacheDic(true);
            if (filter_trend == null || filter_trend.data_ex == null || filter_trend.data_ex.Count <= 0)
                return;

            this.CalcIndexData(filter_trend);
        }


        /// <summary>
        /// 计算布林带指标数据
        /// </summary>
        public void CalcIndexData(TrendReplyData trend_replied)
        {
            List<double> close = new List<double>(); 
            double cur_val = 0;
            // Items whose latest field cannot be read are skipped entirely, which keeps close and
            // the three series the same length.
            foreach (TrendReplyDataItem item in trend_replied.data)
            {
                double close_value;
                if (TryGetFieldValueAsDouble(item.field_values, QuoteFields.latest, out close_value))
                {
                    // A push marker with no update is replaced by the running value cur_val, which
                    // holds the most recent price kept so far.
                    if (close_value.IsPushNoUpdate())
                        close_value = cur_val;
                    // cur_val starts at 0, so a push marker on the very first item becomes a close
                    // of 0.
                    cur_val = close_value;
                    this.bbi_series.Points.Add(new PolyLinePoint(0, item.date_time));
                    this.upr_series.Points.Add(new PolyLinePoint(0, item.date_time));
                    this.dwn_series.Points.Add(new PolyLinePoint(0, item.date_time));

                    close.Add(close_value);
                }
            }

            //如果没有数据，则清除已有数据
            if (close.All(c => c == 0 || double.IsNaN(c)))
            {
                close.Clear();
                this.bbi_series.Points.Clear();
                this.upr_series.Points.Clear();
                this.dwn_series.Points.Clear();
            }
            double[] c_value = close.ToArray();
            double[] bbi = new double[close.Count];
            double[] upr = new double[close.Count];
            double[] dwn = new double[close.Count];
            // At least two parameters are read from this list; they also appear in the "(p0,p1)"
            // title.
            var para_param = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.BollfsPack,Periods.trend);
          
            formulas.get_bollfs_data(c_value, bbi, upr, dwn, para_param[0], para_param[1]);

            // Values are copied back by index, which relies on the series holding exactly
            // close.Count points. Bars with the same date share one data_dic entry, and the later
            // bar wins.
            for (int i = 0; i < close.Count; i++)
            {
              this.bbi_series.Points[i].Value = bbi[i];
              this.upr_series.Points[i].Value = upr[i];
              this.dwn_series.Points[i].Value = dwn[i];

                index_item_data item = new index_item_data()
                {
                    value1 = bbi[i],
                    value2 = upr[i],
                    value3 = dwn[i],
                };
                this.data_dic[this.bbi_series.Points[i].DateTime] = item;
            }
           // NaN values, which the formula may leave where its window is not yet filled, are left
           // out of the axis range.
           var other_boll_data = bbi.Where(it => !double.IsNaN(it));
           var range_upr_data = upr.Where(it => !double.IsNaN(it));
           var range_dwn_data = dwn.Where(it => !double.IsNaN(it));

            // Both bounds start at 0 and are only replaced when the middle line has values. For
            // example, with every middle value NaN, an upper maximum of 12.5 and a lower minimum
            // of 11.8, the range becomes 0 to 12.5, because Math.Min(0, 11.8) is 0.
            var maxValue = 0.0;
            var minValue = 0.0;

            if (other_boll_data.Any())
            {
                maxValue = other_boll_data.Max();
                minValue = other_boll_data.Min();
            }

            if (range_upr_data.Any()) maxValue = Math.Max(maxValue, range_upr_data.Max());

            if (range_dwn_data.Any()) minValue = Math.Min(minValue, range_dwn_data.Min());

            minValue = Double.IsNaN(minValue) == true ? 0 : minValue;
            maxValue = Double.IsNaN(maxValue) == true ? 0 : maxValue;

            // The same bounds are passed to both range setters.
            BaseYAxisHandler.SetYSingleRange(minValue, maxValue);
            BaseYAxisHandler.SetYaSingleRange(minValue, maxValue);
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(this.bbiLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(this.uprLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(this.dwnLinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            BaseYAxisHandler.YRightAxisType = YAxisValueType.pencentageFormalized;

            // Clearing first keeps repeated calls from piling up duplicate parameters.
            bbiLinePlotter.listParameter.Clear();
            uprLinePlotter.listParameter.Clear();
            dwnLinePlotter.listParameter.Clear();

            // Indexes 0, 1 and 2 select the line settings for the middle, upper and lower lines.
            // GetTitleInfoDataSet uses the same indexes.
            CreatePolyLineParameter(0, bbi_series, this.bbiLinePlotter.listParameter);
            CreatePolyLineParameter(1, upr_series, this.uprLinePlotter.listParameter);
            CreatePolyLineParameter(2, dwn_series, this.dwnLinePlotter.listParameter);
        }

        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            PolylineParameter paramter = new PolylineParameter();
            List<IndicatorLineInfo> lineInfos = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.BollfsPack,Periods.trend);

            // A hidden line gets no parameter, so its plotter draws nothing. The settings list
            // must hold at least three entries.
            if (!lineInfos[index].IsShow)
            {
                return;
            }

            paramter.series_pen = lineInfos[index].pen;
            // The plot area and both axes are taken at the moment of the call.
            paramter.plot_area = plotAreaData.GetPlotArea();
            paramter.series_data = series_data;
            paramter.axis_x = BaseXAxisHandler.GetXAxis();
            paramter.axis_y = BaseYAxisHandler.GetYAxis();

            visualParamList.Add(paramter);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            // DateTime.MinValue stands for "no date given" and falls back to the latest bar.
            if (date == DateTime.MinValue && data_dic.Count > 0)
            {
                date = data_dic.LastOrDefault().Key;
            }

            index_item_data item = null;
            if (data_dic.ContainsKey(date))
                item = data_dic[date];
            var lineInfos = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.BollfsPack,Periods.trend);
            var para = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.BollfsPack, Periods.trend);
            titleArgsList.Clear();
            //para title
            MainTitleArgs para_title = new MainTitleArgs($"({para[0]},{para[1]})", BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(para_title);

            if (item == null)
                return titleArgsList;

            // The previous bar comes from the X axis at offset -1. If that bar has no entry in
            // data_dic, all three rising flags stay null.
            var lastDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, -1);
            index_item_data lastBaseData;
            this.data_dic.TryGetValue(lastDate, out lastBaseData);
            bool? bbibollRising = null, uprRising = null, dwnRising = null;
            if (lastBaseData != null)
            {
                bbibollRising = IsRise(item.value1, lastBaseData.value1);
                uprRising = IsRise(item.value2, lastBaseData.value2);
                dwnRising = IsRise(item.value3, lastBaseData.value3);
            }

            // The middle value is shown unsigned, while the upper and lower values carry a sign. A
            // null text, for NaN or double.MinValue, drops that line's title.
            string value1_des = get_boll_value(item.value1);
            string value2_des = get_upr_dwn_value(item.value2);
            string value3_des = get_upr_dwn_value(item.value3);

            if (lineInfos[0].IsShow && !string.IsNullOrEmpty(value1_des))
            {
                MainTitleArgs bbibollTitleArgs = new MainTitleArgs($"BBIBOLL:{value1_des}", lineInfos[0].ColorIndex, bbibollRising, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(bbibollTitleArgs);
            }

            if (lineInfos[1].IsShow && !string.IsNullOrEmpty(value2_des))
            {
                MainTitleArgs uprTitleArgs = new MainTitleArgs($"UPR:{value2_des}", lineInfos[1].ColorIndex, uprRising, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(uprTitleArgs);
            }

            if (lineInfos[2].IsShow && !string.IsNullOrEmpty(value3_des))
            {
                MainTitleArgs dwnTitleArgs = new MainTitleArgs($"DWN:{value3_des}", lineInfos[2].ColorIndex, dwnRising, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(dwnTitleArgs);
            }

            return titleArgsList;
        }

        private string get_boll_value(double value)
        {
            if (double.IsNaN(value) || value == double.MinValue)
                return null;
            return value.ToString("F2");
        }

        /// <summary>
        /// For example, 1.234 gives "+1.23", -0.5 gives "-0.50" and 0 gives "0.00".
        /// </summary>
        private string get_upr_dwn_value(double value)
        {
            if (double.IsNaN(value) || value == double.MinValue)
                return null;
            else if (value > 0)
                return "+" + value.ToString("F2");
            else
                return value.ToString("F2");
        }
        /// <summary>
        /// Navigation always follows the bbi_series points, and dates come from the X axis, offset
        /// by offest.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);

            PolyLinePoint point = this.bbi_series.Points.Find(p => p.DateTime == offestDate);
            // The end keys override the date lookup and jump straight to the first or last point.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                point = offest == CandleConfig.KeyRightEnd ? this.bbi_series.Points.LastOrDefault() : this.bbi_series.Points.FirstOrDefault();
            }
            if (point == null)
            {
                // If no point matches the date, moving right falls back to the last point and
                // moving left to the first. An empty series returns (0,0) and the unchanged date.
                point = offest > 0 ? this.bbi_series.Points.LastOrDefault() : this.bbi_series.Points.FirstOrDefault();
                if (point == null)
                    return new Tuple<Point, System.DateTime>(new Point(0, 0), date);
            }

            Point leftTopPos = this.plotAreaData.GetPlotArea().TopLeft;
            double xPos = this.BaseXAxisHandler.GetXAxis().DateTimeToPointX(point.DateTime);
            // The ratio is inverted because screen Y grows downward. For example, a ratio of 0.25
            // with a height of 200 and a top of 10 gives 200*0.75+10 = 160.
            double yPos = this.plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value)) + leftTopPos.Y;
            return new Tuple<Point, DateTime>(new Point(xPos, yPos), point.DateTime);
        }

    }
}
