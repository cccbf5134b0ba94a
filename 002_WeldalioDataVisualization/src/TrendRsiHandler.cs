/*
 * Turns an intraday trend reply into three RSI lines drawn as polylines in a secondary chart pane,
 * and supplies the header text and cursor positions for them. CalcPlotData clears the point sets
 * and the time lookup, fetches the filtered trend cache, and hands it to CalcRsiData, which fills
 * the series and sets the y range. InitVisualParameter then binds each series to its plotter; the
 * constructor has already put the plotters in visualList, and InitVisual adds them to the chart.
 * GetTitleInfoDataSet reads index_dic, keyed by point time, to build header entries with up/down
 * marks. GetMoveNextPoint turns a stepped date into pixel coordinates using the first series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using System.Windows;
using Weldalio.UI;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;
using Weldalio.Util;
namespace Weldalio.DataVisualization
{
    public class TrendRsiHandler : TrendIndicatorsBaseDataHandler
    {
        //rsi1 - rsi3 基础数据
        public PolyLineDataSet rsi1_series_data = new PolyLineDataSet();
        public PolyLineDataSet rsi2_series_data = new PolyLineDataSet();
        public PolyLineDataSet rsi3_series_data = new PolyLineDataSet();


        //rsi1 - rsi3
        public IPolyLineVisual rsi1poLyLinePlotter = new PolyLineVisual();
        public IPolyLineVisual rsi2poLyLinePlotter = new PolyLineVisual();
        public IPolyLineVisual rsi3poLyLinePlotter = new PolyLineVisual();

        //提示相关数据集
        SortedDictionary<DateTime, index_item_data> index_dic = new SortedDictionary<DateTime, index_item_data>();
        /// <summary>
        /// Reused across calls: GetTitleInfoDataSet clears and refills this one instance, so a list
        /// it returned changes on the next call.
        /// </summary>
        readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        public override YAxisHandler BaseYAxisHandler { get; } = new DeputyChartNormalYAxisHandler();



        /// <summary>
        /// The plotters are registered in RSI1, RSI2, RSI3 order, the same order InitVisual and
        /// InitVisualParameter use.
        /// </summary>
        public TrendRsiHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {

            visualList.Add(rsi1poLyLinePlotter);
            visualList.Add(rsi2poLyLinePlotter);
            visualList.Add(rsi3poLyLinePlotter);
           
        }
        /// <summary>
        /// Only the plotter parameter lists are emptied; the series points and index_dic keep their
        /// data until the next CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            rsi1poLyLinePlotter.listParameter.Clear();
            rsi2poLyLinePlotter.listParameter.Clear();
            rsi3poLyLinePlotter.listParameter.Clear();
        }
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Clearing happens before the null and bad-reply checks, so a missing provider or bad
            // reply leaves empty series instead of stale ones.
            index_dic.Clear();
            rsi1_series_data.Points.Clear();
            rsi2_series_data.Points.Clear();
            rsi3_series_data.Points.Clear();
            if (_trendDataHandler == null)
                return;
            var trend_replied = _trendDataHandler.GetFilterTrendCacheDic();
            if (trend_replied == null || trend_replied.IsBad()) return;

            CalcRsiData(trend_replied);
        }
        public void CalcRsiData(TrendReplyData trend_replied)
        {
            var price_list = new List<double>();
            foreach (var time_data_ite in trend_replied.data)
            {

                // Only entries whose latest field reads as a double add a point, so the three
                // series and price_list grow together and stay aligned index for index.
                if (TryGetFieldValueAsDouble(time_data_ite.field_values, QuoteFields.latest,out double pre_close))
                {
                    // Points start at 0 and receive their RSI values in the loop after the formula
                    // runs.
                    rsi1_series_data.Points.Add(new PolyLinePoint(0, time_data_ite.date_time));
                    rsi2_series_data.Points.Add(new PolyLinePoint(0, time_data_ite.date_time));
                    rsi3_series_data.Points.Add(new PolyLinePoint(0, time_data_ite.date_time));
                    price_list.Add(pre_close);
                }
            }

            var cur_price_data = price_list.ToArray();
            var rsi1_data = new double[price_list.Count];
            var rsi2_data = new double[price_list.Count];
            var rsi3_data = new double[price_list.Count];
            // The first three entries of this list feed get_rsi_data and later label the header,
            // so the list must hold at least three items.
            var rsi_pack = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.RsiPack, Periods.trend);
            formulas.get_rsi_data(cur_price_data, rsi1_data, rsi2_data, rsi3_data, rsi_pack[0], rsi_pack[1], rsi_pack[2]);
            // Values are written back by index, which relies on the series and the output arrays
            // having the same length as price_list.
            for (int i = 0; i < price_list.Count; i++)
            {
                rsi1_series_data.Points[i].Value = rsi1_data[i];
                rsi2_series_data.Points[i].Value = rsi2_data[i];
                rsi3_series_data.Points[i].Value = rsi3_data[i];
                var _item_data = new index_item_data() { value1 = rsi1_data[i], value2 = rsi2_data[i], value3 = rsi3_data[i] };
                // If two points share a time, the later one overwrites the earlier entry.
                index_dic[rsi1_series_data.Points[i].DateTime] = _item_data;
            }
            // The y range comes from the third series only, skipping NaN values; if every value is
            // NaN, both bounds stay 0.
            var visiblevalue = rsi3_data.Where(data => !double.IsNaN(data)).ToList();
            var lowvalue = 0.0;
            var highvalue =0.0;
            if (visiblevalue.Count>0)
            {
                // Example: RSI3 from 30 to 70 gives low 18 and high 98; the next line then raises
                // high to 100, so the range is 18 to 100.
                lowvalue = Math.Abs(visiblevalue.Min()) * 0.6;
                highvalue = Math.Abs(visiblevalue.Max()) * 1.4;

            }
            // Any upper bound above 1 is replaced by 100.
            if(highvalue >1) highvalue = 100;
            // The same range goes to both range setters on the y-axis handler.
            BaseYAxisHandler.SetYSingleRange(lowvalue, highvalue);
            BaseYAxisHandler.SetYaSingleRange(lowvalue, highvalue);

        }


        /// <summary>
        ///   初始化视觉对象	
        /// </summary>
        public override void InitVisual(IGetContainer chart)
        {
            /// 路径类视觉对象添加到 图表（ chart）：DataVisualization.Interface.IGetContainer.AdjustVisuals
            chart.AdjustVisuals(rsi1poLyLinePlotter);
            chart.AdjustVisuals(rsi2poLyLinePlotter);
            chart.AdjustVisuals(rsi3poLyLinePlotter);
        }
        public override void InitVisualParameter()
        {

            // The right axis type is set to Fixed, which goes with the range that CalcRsiData sets
            // explicitly.
            BaseYAxisHandler.YRightAxisType = YAxisValueType.Fixed;


            rsi1poLyLinePlotter.listParameter.Clear();
            rsi2poLyLinePlotter.listParameter.Clear();
            rsi3poLyLinePlotter.listParameter.Clear();


            // Indexes 0 to 2 select the matching entries of the RSI line-info list for each
            // series.
            CreatePolyLineParameter(0, rsi1_series_data, rsi1poLyLinePlotter.listParameter);
            CreatePolyLineParameter(1, rsi2_series_data, rsi2poLyLinePlotter.listParameter);
            CreatePolyLineParameter(2, rsi3_series_data, rsi3poLyLinePlotter.listParameter);
        }

        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            var parameter = new PolylineParameter();
            var  lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.RsiPack, Periods.trend);
            // A hidden line gets no parameter, so its plotter keeps an empty list after
            // InitVisualParameter.
            if (!lineInfoList[index].IsShow)
                return;
            parameter.series_pen = lineInfoList[index].pen;
            parameter.plot_area = plotAreaData.GetPlotArea();
            parameter.series_data = series_data;
            parameter.axis_x = BaseXAxisHandler.GetXAxis();
            parameter.axis_y = BaseYAxisHandler.GetYAxis();
            visualParamList.Add(parameter);
        }
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            // DateTime.MinValue means no time was given, and the latest computed point is used
            // instead.
            if (dateTime == DateTime.MinValue && index_dic.Count > 0)
            {
                dateTime = index_dic.LastOrDefault().Key;
            }
            index_item_data ite_val_data = null;
            // A time with no computed point yields only the parameter title, without any value
            // entries.
            if (index_dic.ContainsKey(dateTime))
                ite_val_data = index_dic[dateTime];
            else
            {
                var rsiParams = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.RsiPack, Periods.trend);
                titleArgsList.Clear();
                var title_args = new MainTitleArgs($"({rsiParams[0]},{rsiParams[1]},{rsiParams[2]})", BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
                titleArgsList.Add(title_args);
                return titleArgsList;
            }

            // The previous trading time comes from stepping the x axis back one slot; if that time
            // has no entry, pre_val_data is null and no up/down mark is set.
            var pre_trade_day = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            index_dic.TryGetValue(pre_trade_day, out var pre_val_data);


            // Shown as "--" when no values are available.
            string rsi1_txt = "--", rsi2_txt = "--", rsi3_txt = "--";
            if (ite_val_data != null)
            {
                rsi1_txt = MakeFormatData(ite_val_data.value1);
                rsi2_txt = MakeFormatData(ite_val_data.value2);
                rsi3_txt = MakeFormatData(ite_val_data.value3);
            }

            var arg = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.RsiPack, Periods.trend);
            titleArgsList.Clear();
            var main_title_args = new MainTitleArgs($"({arg[0]},{arg[1]},{arg[2]})", BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(main_title_args);
            var lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.RsiPack, Periods.trend);
            if (lineInfoList[0].IsShow)
            {
                bool? updown= null;
                // The mark stays null when the values are equal or there is no previous value;
                // otherwise it is true if the value rose, for example 55.2 against 54.8.
                if (pre_val_data!=null && ite_val_data.value1!= pre_val_data.value1)
                    updown = ite_val_data.value1 > pre_val_data.value1;
                var title_args = new MainTitleArgs($"RSI{arg[0]}:{rsi1_txt}", lineInfoList[0].ColorIndex, updown, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(title_args);
            }
            if (lineInfoList[1].IsShow)
            {
                bool? updown = null;
                if (pre_val_data != null && ite_val_data.value2 != pre_val_data.value2)
                    updown = ite_val_data.value2 > pre_val_data.value2;
                var title_args = new MainTitleArgs($"RSI{arg[1]}:{rsi2_txt}", lineInfoList[1].ColorIndex, updown, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(title_args);
            }
            if (lineInfoList[2].IsShow)
            {
                bool? updown = null;
                if (pre_val_data != null && ite_val_data.value3 != pre_val_data.value3)
                    updown = ite_val_data.value3 > pre_val_data.value3;
                var title_args = new MainTitleArgs($"RSI{arg[2]}:{rsi3_txt}", lineInfoList[2].ColorIndex, updown, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(title_args);
            }
            return titleArgsList;
        }
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {

            // The date is moved by offest slots along the x axis, and the RSI1 point at that time
            // is looked up.
            var offestDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var point = rsi1_series_data.Points.Find(p => p.DateTime == offestDate);
            // The end keys override the lookup and jump straight to the first or last point.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                point = offest == CandleConfig.KeyRightEnd ? rsi1_series_data.Points.LastOrDefault() : rsi1_series_data.Points.FirstOrDefault();
            }
            if (point == null)
            {
                // A date with no point is clamped to the last point for a forward step and to the
                // first otherwise; an empty series returns (0,0) together with the input date.
                point = offest > 0 ? rsi1_series_data.Points.LastOrDefault() : rsi1_series_data.Points.FirstOrDefault();
                if (point == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }
            var basePoint = plotAreaData.GetPlotArea().TopLeft;  //点需要在图上面绘制出来，所以坐标值要加上基点
            var x = BaseXAxisHandler.GetXAxis().DateTimeToPointX(point.DateTime);
            // A ratio of 1 lands at the top edge of the plot and 0 at the bottom. Example: height
            // 200, ratio 0.25 and top 10 give 10 + 200 × 0.75 = 160.
            var y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value)) + basePoint.Y;

            return new Tuple<Point, DateTime>(new Point(x, y), point.DateTime);
        }
    }
}
