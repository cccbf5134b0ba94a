/*
 * Builds a two-line indicator pane named ROC from closing prices: the ROC line and its average
 * line, ROCMA. ReCalculateDicData gathers the closes, runs formulas.ROC with both user parameters,
 * and stores both results per bar time in _rocPackDic. GetSeriesData walks the visible window from
 * the group's shared candle_info and builds one polyline per line. It fits the Y axes to cover
 * both lines, and that range always includes zero. UpdateTitleData and summary_from_position read
 * the same dictionary to show both values at a chosen bar, each marked against the bar before.
 * They show nothing until ReCalculateDicData has filled the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    //ROC技术指标
    public class CandleROCPack : CandleBasePack
    {
        /// <summary>
        /// Only the close field is requested, and ReCalculateDicData reads exactly this field.
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>() { QuoteFields.close };
        private readonly List<QuoteField> subscription_fields = new List<QuoteField>() { QuoteFields.latest };

        /// <summary>
        /// The ROC line and its average line. Both go into list_series in this order, and later
        /// code reads the pen and visibility of entries 0 and 1 for them.
        /// </summary>
        private polyline_series _rocSeries = new polyline_series();
        private polyline_series _rocMaSeries = new polyline_series();

        /// <summary>
        /// Both results for each bar time, in ascending time order. Only ReCalculateDicData fills
        /// it, and ClearDataCache empties it.
        /// </summary>
        private SortedDictionary<DateTime, ROCPack> _rocPackDic = new SortedDictionary<DateTime, ROCPack>();
        /// <summary>
        /// Inclusive ranges for the two parameters in list_param order, each 1 to 100. The order
        /// matches the labels from get_left_param_name.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100) };
        public CandleROCPack(
            ChartWidget chart_navi,  bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(_rocSeries, true);
            parent_canvas.add_series(_rocMaSeries, false);
            _rocSeries.name = "ROC";
            _rocMaSeries.name = "ROCMA";
            list_series.Add(_rocSeries);
            list_series.Add(_rocMaSeries);
            parent_canvas.axis_x.family = chart_family.candle_minor;
            parent_canvas.grid_lines.family = chart_family.candle_minor;
            _rocSeries.family = chart_family.candle_minor;
            _rocMaSeries.family = chart_family.candle_minor;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;
            // Redraws from the main series on resize, but only if a resize is needed and the
            // canvas is visible.
            parent_canvas.SizeChanged += (sender, e) => { if (IsNeedReSize && parent_canvas.IsVisible) { UpdateSeriseFromMainSeries(Security); } };

        }

        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }
        /// <summary>
        /// 略指标名
        /// </summary>
        public override string pack_name
        {
            get
            {
                return "ROC";
            }
            set
            {
            }
        }
        /// <summary>
        /// 面板显示指标名
        /// </summary>
        public override string display_name
        {
            get { return "ROC"; }
            set { }
        }


        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            _rocSeries.DoThemeColorChanged();
            // Both lines must get the theme update, not just the one passed to the base class.
            _rocMaSeries.DoThemeColorChanged();
        }
        /// <summary>
        /// 1.清理技术指标算法类生成的数据缓存（KDJPack，RSIPack等等）
        /// 2.清理数据处理过的技术指标数据（_adjDataDict）
        /// </summary>
        public override void ClearDataCache()
        {
            _rocPackDic.Clear();
        }

        public override void ClearReDraw()
        {
            // Both lines are emptied before the base redraw, so neither shows stale data until
            // GetSeriesData runs again.
            _rocSeries.series_data = null;
            _rocMaSeries.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// 1.从小智接口数据加工计算所需要的数值列表
        /// 2.计算数值
        /// 3.刷新数据表格_adjDataDict
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // Collects closes in time order and skips any time that dic does not contain.
            List<double> dataList = new List<double>();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime time = sorted_time[i];
                if (dic.ContainsKey(time))
                {
                    double close = dic[time][QuoteFields.close].ValueAsDouble();
                    dataList.Add(close);
                }
            }

            double[] roc = new double[dataList.Count];
            double[] rocMa = new double[dataList.Count];
            // One call fills both arrays, using list_param[0] and list_param[1]; get_default_param
            // gives 24 and 20.
            formulas.ROC(dataList.ToArray(), roc, rocMa, list_param[0], list_param[1]);
            _rocPackDic.Clear();
            for (int i = 0; i < dataList.Count; i++)
            {
                DateTime time = sorted_time[i];
                ROCPack rocPack = new ROCPack()
                {
                    ROCValue = roc[i],
                    ROCMAValue = rocMa[i],
                };
                // The i-th results of both arrays are stored together under sorted_time[i],
                // replacing the cleared contents.
                _rocPackDic[time] = rocPack;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return _rocPackDic.Keys.ToList();
        }

        /// <summary>
        /// 从数据填充指标数据显示在图表上
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data rocLine = new polyline_series_data();
            polyline_series_data rocMaLine = new polyline_series_data();

            DateTime first_time = new DateTime(1, 1, 1);

            // Both bounds start at 0 rather than at the extremes, so the Y range always includes
            // zero. For example, values 3 to 7 give 0 to 7, and values -4 to -1 give -4 to 0.
            double min_min = 0;
            double max_max = 0;
            bool is_first_time = false;

            candle_info ci = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int visible_counts = visible_count();

            int plotStartIdx = ci.m_plot_start_index;
            // Walks the visible window from the plot start index, skipping negative indexes and
            // stopping past the end. With start -1, 4 visible bars and 10 times, indexes 0, 1 and
            // 2 are plotted.
            for (int i = 0; i < visible_counts; ++i)
            {
                //小于容器的最大值,理论上应该用sorted.count-1
                if (plotStartIdx + i > (sorted_time.Count - 1)) break;

                if (plotStartIdx + i >= 0)
                {
                    //如果视图上开始的这个下标没有数据就下滑，找到k有数据的下标
                    DateTime keyTime = sorted_time[plotStartIdx + i];
                    if (_rocPackDic.ContainsKey(keyTime))
                    {
                        //将这个数加入视图上要显示这一天的数据堆
                        first_time = keyTime;
                        // last_time_before is the time before the current bar, clamped to index 0.
                        // After the loop it belongs to the last plotted bar, matching first_time.
                        last_time_before = sorted_time[((plotStartIdx + i) - 1) >= 0 ? ((plotStartIdx + i) - 1) : 0];
                        ROCPack rocpack = _rocPackDic[keyTime];
                        rocLine.points.Add(new polyline_point(rocpack.ROCValue, keyTime));
                        // Both lines get a point for every bar found, NaN included, so their point
                        // counts stay equal.
                        rocMaLine.points.Add(new polyline_point(rocpack.ROCMAValue, keyTime));

                        // Each line widens the range on its own, so the axis covers both.
                        // is_first_time turns true if either value is a number.
                        if (!double.IsNaN(rocpack.ROCValue))
                        {
                            max_max = Math.Max(max_max, rocpack.ROCValue);
                            min_min = Math.Min(min_min, rocpack.ROCValue);
                            is_first_time = true;
                        }
                        if (!double.IsNaN(rocpack.ROCMAValue))
                        {
                            max_max = Math.Max(max_max, rocpack.ROCMAValue);
                            min_min = Math.Min(min_min, rocpack.ROCMAValue);
                            is_first_time = true;
                        }
                    }
                }
            }
            // Both lines share the candle spacing and width of the group so they line up with the
            // main chart.
            rocLine.stick_interval = rocMaLine.stick_interval = ci.interval_width;
            rocLine.stick_width = rocMaLine.stick_width = ci.point_width;

            parent_canvas.axis_x.stick_interval = ci.interval_width;
            parent_canvas.axis_x.stick_width = ci.point_width;
            parent_canvas.grid_lines.stick_interval = ci.interval_width;
            parent_canvas.grid_lines.stick_width = ci.point_width;


            uint y_ratios = get_y_ratios();
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;

            parent_canvas.axes.x_ratios = Misc.average_layout(8u);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1u);
            // The ranges are reset only when some visible value was a number; otherwise the
            // earlier range remains.
            if (is_first_time)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(min_min, max_max);
                parent_canvas.axis_ya.set_single_range(min_min, max_max);
            }
            // Pens come from list_series entries 0 and 1, matching the order in which the
            // constructor added the lines.
            _rocSeries.series_pen = list_series[0].series_pen;
            _rocMaSeries.series_pen = list_series[1].series_pen;
            _rocSeries.series_data = rocLine;
            _rocMaSeries.series_data = rocMaLine;

            return first_time;
        }

        /// <summary>
        /// 从数据获取数据到Title
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (_rocPackDic.Any())
            {
                DateTime date_time = select_time;

                // Nothing is written unless both the selected bar and the bar before have entries.
                if (_rocPackDic.TryGetValue(date_time, out ROCPack value))
                {
                    if (_rocPackDic.TryGetValue(select_before_date, out ROCPack before_value))
                    {
                        var rocValue = _rocPackDic[date_time].ROCValue;
                        var rocMaValue = _rocPackDic[date_time].ROCMAValue;
                        // Each line gets its own mark from comparing its value with the previous
                        // bar's value of the same line.
                        SeriesMark roc_mark = GetSeriesMark(rocValue, _rocPackDic[select_before_date].ROCValue);
                        SeriesMark rocMa_mark = GetSeriesMark(rocMaValue, _rocPackDic[select_before_date].ROCMAValue);

                        List<summary_value> display_list = new List<summary_value>();
                        // The header lists both parameters, for example ROC(24,20).
                        display_list.Add(new summary_value("ROC(" + list_param[0].ToString()+ "," + list_param[1].ToString() + ")", BrushKeys.Gray8, SeriesMark.Mark_Balance, "", "", false));
                        // Each value line appears only when its series is visible. NaN shows as
                        // SeriesPackDefaultValue, and other values use the PriceDecimal format.
                        if (list_series[0].is_show) display_list.Add(new summary_value("ROC:" + (double.IsNaN(rocValue) ? SeriesPackDefaultValue : rocValue.ToString(PriceDecimal)), "kdj.k", roc_mark, _rocSeries.series_pen.Brush.ToString(), "", false));
                        if (list_series[1].is_show) display_list.Add(new summary_value("ROCMA:" + (double.IsNaN(rocMaValue) ? SeriesPackDefaultValue : rocMaValue.ToString(PriceDecimal)), "kdj.d", rocMa_mark, _rocMaSeries.series_pen.Brush.ToString(), "", false));

                        parent_chart_Widget.FillTitleBarContent(display_list, GetType());
                    }
                }


            }
        }

        /// <summary>
        /// 从数据获取数据到Title
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            // Returns an empty list unless both times have entries.
            if (_rocPackDic.ContainsKey(date_time) && _rocPackDic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> lstFieldUpdate = new List<KeyValuePair<string, summary_value>>();

                var rocValue = _rocPackDic[date_time].ROCValue;
                SeriesMark roc_mark = GetSeriesMark(rocValue, _rocPackDic[before_time].ROCValue);
                var rocMaValue = _rocPackDic[date_time].ROCMAValue;
                SeriesMark rocMa_mark = GetSeriesMark(rocMaValue, _rocPackDic[before_time].ROCMAValue);

                // The header entry comes first with an empty value, followed by "ROC:" and
                // "ROCMA:" for each visible line.
                lstFieldUpdate.Add(new KeyValuePair<string, summary_value>("ROC(" + list_param[0].ToString() + "," + list_param[1].ToString() + ")", new summary_value("", BrushKeys.Gray8, SeriesMark.Mark_Balance, "", "", false)));

                if (list_series[0].is_show) lstFieldUpdate.Add(new KeyValuePair<string, summary_value>("ROC:", new summary_value((double.IsNaN(rocValue) ? SeriesPackDefaultValue : rocValue.ToString(PriceDecimal)), "kdj.k", roc_mark, _rocSeries.series_pen.Brush.ToString(), "", false)));
                if (list_series[1].is_show) lstFieldUpdate.Add(new KeyValuePair<string, summary_value>("ROCMA:", new summary_value((double.IsNaN(rocMaValue) ? SeriesPackDefaultValue : rocMaValue.ToString(PriceDecimal)), "kdj.d", rocMa_mark, _rocMaSeries.series_pen.Brush.ToString(), "", false)));

                return lstFieldUpdate;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }
        public override void move_to_first_point(bool is_first)
        {
            // Uses the ROC line as the reference series for the base implementation.
            move_to_first_point(is_first, _rocSeries);
        }

        //参数默认值
        public override List<int> get_default_param()
        {
            // Two parameters in list_param order; the show and colour defaults hold one entry per
            // line.
            return new List<int>() { 24, 20 };
        }
        //显示默认值
        public override List<int> get_default_show()
        {
            return new List<int>() { 1, 1 };
        }
        //颜色默认值
        public override List<string> get_default_color()
        {
            return new List<string>() { "7", "6" };
        }
        public override List<string> get_left_param_name()
        {
            return new List<string>() { "N天前", "移动平均周期" };
        }
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        //判断加载文件是否有误，参数是否在限制内
        public override bool is_param_correct(List<int> load_list_param)
        {
            // Requires exactly two values, each inside its own range. For example, [24, 20]
            // passes, while [24, 0] and [24] fail.
            if (load_list_param.Count == 2)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Holds both computed values for one bar; each starts at 0 until ReCalculateDicData sets it.
    /// </summary>
    internal class ROCPack
    {
        public double ROCValue = new double();
        public double ROCMAValue = new double();

    }
}
