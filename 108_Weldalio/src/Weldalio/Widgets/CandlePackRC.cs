/*
 * Builds a one-line indicator pane named RC from closing prices. ReCalculateDicData reads the
 * close of each bar, runs formulas.RC with the single period parameter, and stores one result per
 * bar time in _rcDic. GetSeriesData reads _rcDic for the bars in the visible window, which comes
 * from the group's shared candle_info. It then builds the polyline and fits both Y axes to the
 * non-NaN values it finds. UpdateTitleData and summary_from_position read the same dictionary to
 * format the value at a chosen bar and compare it with the bar before. All of these depend on
 * ReCalculateDicData having filled the dictionary first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using System.Windows;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    //实时强弱
    public class CandleRCPack : CandleBasePack
    {
        /// <summary>
        /// Only the close field is requested, and ReCalculateDicData reads exactly this field from
        /// each bar.
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>() { QuoteFields.close };
        private readonly List<QuoteField> subscription_fields = new List<QuoteField>() { QuoteFields.latest };

        /// <summary>
        /// The single drawn line. It is registered with the canvas and also added to list_series,
        /// which later supplies its pen and visibility flag.
        /// </summary>
        private polyline_series _arcSeries = new polyline_series();

        /// <summary>
        /// Computed values keyed by bar time, in ascending order. Only ReCalculateDicData fills it,
        /// and ClearDataCache empties it.
        /// </summary>
        private SortedDictionary<DateTime, RCPack> _rcDic = new SortedDictionary<DateTime, RCPack>();
        /// <summary>
        /// Allowed range for the single period parameter, inclusive at both ends: 1 to 100.
        /// is_param_correct checks loaded settings against it.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(1, 100) };
        public CandleRCPack(
            ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(_arcSeries, true);
            _arcSeries.name = "ARC";
            list_series.Add(_arcSeries);
            parent_canvas.axis_x.family = chart_family.candle_minor;
            parent_canvas.grid_lines.family = chart_family.candle_minor;
            _arcSeries.family = chart_family.candle_minor;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;
            // On resize, the pane redraws from the main series only when the base class reports a
            // resize is needed and the canvas is visible, so hidden panes skip the work.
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
                return "RC";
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
            get { return "RC"; }
            set { }
        }


        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            _arcSeries.DoThemeColorChanged();
        }
        /// <summary>
        /// 1.清理技术指标算法类生成的数据缓存（KDJPack，RSIPack等等）
        /// 2.清理数据处理过的技术指标数据（_adjDataDict）
        /// </summary>
        public override void ClearDataCache()
        {
            _rcDic.Clear();
        }

        public override void ClearReDraw()
        {
            // Dropping the series data before the base redraw leaves the line empty until
            // GetSeriesData hands it new data.
            _arcSeries.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// 1.从小智接口数据加工计算所需要的数值列表
        /// 2.计算数值
        /// 3.刷新数据表格_adjDataDict
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // Collects closes in time order and skips any time in sorted_time that dic does not
            // contain.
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

            double[] arc = new double[dataList.Count];
            // list_param[0] is the period; get_default_param gives 50 and list_min_max limits it
            // to 1..100.
            formulas.RC(dataList.ToArray(), arc, list_param[0]);
            // The old results are cleared only after the formula has run. The i-th result is then
            // stored under sorted_time[i].
            _rcDic.Clear();
            for (int i = 0; i < dataList.Count; i++)
            {
                DateTime time = sorted_time[i];
                RCPack rcPack = new RCPack()
                {
                    ARCValue = arc[i],
                };
                _rcDic[time] = rcPack;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return _rcDic.Keys.ToList();
        }

        /// <summary>
        /// 从数据填充指标数据显示在图表上
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data line_data = new polyline_series_data();
            // This value is returned unchanged when no visible bar is found in _rcDic.
            DateTime first_time = new DateTime(1, 1, 1);

            // Starting at the opposite extremes lets the first non-NaN value set both bounds, so
            // the range fits the data exactly. For example, values 40 and 60 give an axis from 40
            // to 60.
            var min_min = double.MaxValue;
            var max_max = double.MinValue;
            bool is_first_time = false;

            candle_info ci = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int visible_counts = visible_count();

            // The window starts at the group's plot start index, which may be negative. Example:
            // start -2, 10 visible bars and 5 times. The loop skips indexes -2 and -1, plots
            // indexes 0 to 4, and breaks at index 5.
            int plotStartIdx = ci.m_plot_start_index;
            for (int i = 0; i < visible_counts; ++i)
            {
                //小于容器的最大值,理论上应该用sorted.count-1
                if (plotStartIdx + i > (sorted_time.Count - 1)) break;

                if (plotStartIdx + i >= 0)
                {
                    //如果视图上开始的这个下标没有数据就下滑，找到k有数据的下标
                    DateTime keyTime = sorted_time[plotStartIdx + i];
                    if (_rcDic.ContainsKey(keyTime))
                    {
                        //将这个数加入视图上要显示这一天的数据堆
                        first_time = keyTime;
                        // first_time ends as the last visible time that has a value.
                        // last_time_before ends as the time just before it, clamped to index 0 for
                        // the first bar.
                        last_time_before = sorted_time[((plotStartIdx + i) - 1) >= 0 ? ((plotStartIdx + i) - 1) : 0];
                        RCPack rcpack = _rcDic[keyTime];
                        // NaN values are still added as points; only the range calculation ignores
                        // them.
                        line_data.points.Add(new polyline_point(rcpack.ARCValue, keyTime));

                        if (!double.IsNaN(rcpack.ARCValue))
                        {
                            max_max = Math.Max(max_max, rcpack.ARCValue);
                            min_min = Math.Min(min_min, rcpack.ARCValue);
                            is_first_time = true;
                        }
                    }
                }
            }
            line_data.stick_interval = ci.interval_width;
            line_data.stick_width = ci.point_width;

            parent_canvas.axis_x.stick_interval = ci.interval_width;
            parent_canvas.axis_x.stick_width = ci.point_width;
            parent_canvas.grid_lines.stick_interval = ci.interval_width;
            parent_canvas.grid_lines.stick_width = ci.point_width;


            // Y labels and Y gridlines are split evenly into get_y_ratios parts, X labels into 8,
            // and X gridlines into 1.
            uint y_ratios = get_y_ratios();
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;

            parent_canvas.axes.x_ratios = Misc.average_layout(8u);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1u);
            // The axis ranges are reset only when at least one visible value was a number.
            // Otherwise the previous range stays.
            if (is_first_time)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(min_min, max_max);
                parent_canvas.axis_ya.set_single_range(min_min, max_max);
            }
            // The pen is taken from the first list_series entry, so colour changes stored there
            // reach the drawn line.
            _arcSeries.series_pen = list_series[0].series_pen;
            _arcSeries.series_data = line_data;

            return first_time;
        }

        /// <summary>
        /// 从数据获取数据到Title
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            // The title is filled only when both the selected bar and the bar before it have
            // values; otherwise the title bar is left unchanged.
            if (_rcDic.Any())
            {
                DateTime date_time = select_time;

                if (_rcDic.TryGetValue(date_time, out RCPack value))
                {
                    if (_rcDic.TryGetValue(select_before_date, out RCPack before_value))
                    {
                        var arcValue = _rcDic[date_time].ARCValue;
                        // The mark comes from comparing the current value with the previous bar's
                        // value.
                        SeriesMark arc_mark = GetSeriesMark(arcValue, _rcDic[select_before_date].ARCValue);

                        List<summary_value> display_list = new List<summary_value>();
                        // The header shows the period, for example RC(50). The value line follows
                        // only when the first series is visible; NaN shows as
                        // SeriesPackDefaultValue and other values use the PriceDecimal format.
                        display_list.Add(new summary_value("RC(" + list_param[0].ToString() + ")", BrushKeys.Gray8, SeriesMark.Mark_Balance, "", "", false));
                        if (list_series[0].is_show) display_list.Add(new summary_value("ARC:" + (double.IsNaN(arcValue) ? SeriesPackDefaultValue : arcValue.ToString(PriceDecimal)), "kdj.d", arc_mark, _arcSeries.series_pen.Brush.ToString(), "", false));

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
            // Returns an empty list unless both times have values.
            if (_rcDic.ContainsKey(date_time) && _rcDic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> lstFieldUpdate = new List<KeyValuePair<string, summary_value>>();

                var arcValue = _rcDic[date_time].ARCValue;
                SeriesMark arc_mark = GetSeriesMark(arcValue, _rcDic[before_time].ARCValue);

                // Entries are keyed by label: first the header with an empty value, then "ARC:"
                // with the formatted number.
                lstFieldUpdate.Add(new KeyValuePair<string, summary_value>("RC(" + list_param[0].ToString() + ")", new summary_value("", BrushKeys.Gray8, SeriesMark.Mark_Balance, "", "", false)));

                if (list_series[0].is_show) lstFieldUpdate.Add(new KeyValuePair<string, summary_value>("ARC:", new summary_value((double.IsNaN(arcValue) ? SeriesPackDefaultValue : arcValue.ToString(PriceDecimal)), "kdj.d", arc_mark, _arcSeries.series_pen.Brush.ToString(), "", false)));

                return lstFieldUpdate;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }
        public override void move_to_first_point(bool is_first)
        {
            // Uses the ARC line as the reference series for the base implementation.
            move_to_first_point(is_first, _arcSeries);
        }

        //参数默认值
        public override List<int> get_default_param()
        {
            // One parameter, the period. The show and colour defaults each hold one entry, for the
            // one series.
            return new List<int>() { 50 };
        }
        //显示默认值
        public override List<int> get_default_show()
        {
            return new List<int>() { 1 };
        }
        //颜色默认值
        public override List<string> get_default_color()
        {
            return new List<string>() { "7" };
        }
        public override List<string> get_left_param_name()
        {
            return new List<string>() { "计算周期" };
        }
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        //判断加载文件是否有误，参数是否在限制内
        public override bool is_param_correct(List<int> load_list_param)
        {
            // Accepts exactly one value inside list_min_max[0]. For example, 0 and 101 fail, while
            // 1 and 100 pass.
            if (load_list_param.Count == 1)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Holds the one computed value for a bar. The field starts at 0 until ReCalculateDicData sets
    /// it.
    /// </summary>
    internal class RCPack
    {
        public double ARCValue = new double();
    }
}
