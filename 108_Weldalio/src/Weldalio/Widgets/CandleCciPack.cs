/*
 * Computes the CCI line from the close, high and low of each bar and draws it as a polyline with
 * two dashed guide series at +100 and −100, then reports the value in the title bar and hover
 * summary. ReCalculateDicData fills kdj_dic, keyed by bar time, using list_param[0] as the period.
 * GetSeriesData then reads the visible part of that dictionary through the group's shared
 * candle_info to build the points and set the axis range. UpdateTitleData and
 * summary_from_position compare a selected bar with the one before it to choose an up, down or
 * flat mark.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.Widgets
{

    /// <summary>
    /// Cci指标
    /// </summary>
    public class CandleCciPack : CandleBasePack
    {
        #region 字段

        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>()
        {
            QuoteFields.close,
            QuoteFields.high,
            QuoteFields.low
        };

        /// <summary>
        /// These three fields are exactly the ones ReCalculateDicData reads for each bar.
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>()
        {
            QuoteFields.close,
            QuoteFields.high,
            QuoteFields.low
        };

        private readonly List<QuoteField> subscription_fields = new List<QuoteField>()
        {
            QuoteFields.latest
        };

        /// <summary>
        ///  CCI
        /// </summary>
        private polyline_series cci_series = new polyline_series();

        /// <summary>
        /// Their levels are set in the constructor, and GetSeriesData sets their series data to
        /// null on each draw.
        /// </summary>
        private dotted_line_series dotline_100 = new dotted_line_series();
        private dotted_line_series dotline_200 = new dotted_line_series();

        private static readonly DoubleCollection cross_line_dashes = new DoubleCollection() { 4, 2 };

        public Line dotted_Line = new Line();

        /// <summary>
        /// One CCI value per bar time, ordered by time, rebuilt in full on every recalculation.
        /// </summary>
        private SortedDictionary<DateTime, double> kdj_dic = new SortedDictionary<DateTime, double>();

        /// <summary>
        /// 存储最小值和最大值
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(1, 100) };
        #endregion

        #region construct func
        /// <summary>
        /// The guide lines are added to the canvas before the CCI series and are not put in
        /// list_series, so list_series[0] is the CCI polyline.
        /// </summary>
        public CandleCciPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi, 0)
        {
            // 设置参数 名字 和 最大最小值
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(dotline_100, false);
            parent_canvas.add_series(dotline_200, false);
            parent_canvas.add_series(cci_series, true);

            cci_series.name = "CCI";
            list_series.Add(cci_series);
            // Despite the field names, the second guide sits at −100, giving a symmetric ±100
            // band.
            dotline_100.y_value = 100;
            dotline_200.y_value = -100;
            parent_canvas.axis_x.family = chart_family.secondary;
            parent_canvas.grid_lines.family = chart_family.secondary;
            cci_series.family = chart_family.secondary;
            this.m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            parent_canvas.SizeChanged += (sender, e) =>
            {
                // Recalculates from the main series on resize, but only when the pack asks for it
                // and the canvas is visible.
                if (IsNeedReSize && parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(Security);
                }
            };

        }
        #endregion

        #region override

        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get
            {
                return "CCI";
            }

            set
            {
            }
        }

        public override string display_name
        {
            get
            {
                return "CCI";
            }

            set
            {
            }
        }

        /// <summary>
        /// Empties the values; the chart shows nothing new until ReCalculateDicData runs again.
        /// </summary>
        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }
        public override void ClearReDraw()
        {
            cci_series.series_data = null;
            base.ClearReDraw();
        }
        #endregion

        #region 数据
        /// <summary>
        /// 重新计算
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> new_close_list = new List<double>();
            List<double> new_high_list = new List<double>();
            List<double> new_low_list = new List<double>();

            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime _time = sorted_time[i];
                // Bars missing from the quote dictionary are skipped, so the three lists can be
                // shorter than sorted_time.
                if (!dic.ContainsKey(_time))
                {
                    continue;
                }
                double new_close = dic[_time][QuoteFields.close].ValueAsDouble();
                double new_high = dic[_time][QuoteFields.high].ValueAsDouble();
                double new_low = dic[_time][QuoteFields.low].ValueAsDouble();

                new_close_list.Add(new_close);
                new_high_list.Add(new_high);
                new_low_list.Add(new_low);
            }
            double[] kdj_result = new double[new_close_list.Count];
            // The output array has the same length as the inputs, and list_param[0] is passed as
            // the period.
            Weldalio.Sdk.Misc.formulas.get_cci_data(new_close_list.ToArray(), new_high_list.ToArray(), new_low_list.ToArray(), kdj_result, (long)this.list_param[0]);
            kdj_dic.Clear();
            // Value i is stored under sorted_time[i], which only matches the right bar when no
            // time was skipped above.
            for (int i = 0; i < new_close_list.Count; i++)
            {
                DateTime _time = sorted_time[i];
                kdj_dic[_time] = kdj_result[i];
            }
        }
        #endregion

        #region 视图
        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// 画图
        /// </summary>
        /// <param name="sorted_time">已经排序好的时间列表</param>
        /// <param name="last_time_before">sorted_time在视图最左边的前一个值</param>
        /// <returns></returns>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data series_data = new polyline_series_data();
            DateTime last_time = new DateTime(1, 1, 1);
            // Because the range starts at 100 to 200 instead of inverted, 100–200 is always
            // included. For example, visible values from −50 to 80 give a y range of −50 to 200.
            double min = 100.0;
            double max =  200.0;
            bool is_valid = false;

            candle_info info = candle_instance.get_instance().get_candle_info(this.m_group_manager_id);
            var count = this.visible_count();
            // Covers visible_count() slots from the group's start index, skipping negative indices
            // and stopping at the end of sorted_time.
            for (var index = info.m_plot_start_index; index < info.m_plot_start_index + count; index++)
            {
                if (index > sorted_time.Count - 1)
                {
                    break;
                }
                if (index >= 0)
                {
                    var dt = sorted_time[index];

                    if (kdj_dic.ContainsKey(dt))
                    {
                        last_time = dt;
                        // Updated only for bars that have a value, so it ends as the bar before
                        // the last drawn point, clamped to index 0.
                        last_time_before = sorted_time[index - 1 >= 0 ? index - 1 : 0];
                        double item = kdj_dic[dt];
                        series_data.points.Add(new polyline_point(item, dt));

                        // NaN values still add a point but do not affect the range or is_valid.
                        if (!double.IsNaN(item))
                        {
                            max = Math.Max(max, item);
                            min = Math.Min(min, item);
                            is_valid = true;
                        }
                    }
                }
            }

            series_data.stick_interval = info.interval_width;
            series_data.stick_width = info.point_width;
            //柱子位置
            this.parent_canvas.axis_x.stick_interval = info.interval_width;
            this.parent_canvas.axis_x.stick_width = info.point_width;
            this.parent_canvas.grid_lines.stick_interval = info.interval_width;
            this.parent_canvas.grid_lines.stick_width = info.point_width;

            //获取小节方格数 布局分布
            var nb_sections = this.get_y_ratios();
            //以曲线系列的最大最小值动态显示最大最小值
            this.parent_canvas.axis_y.base_value = 0;
            this.parent_canvas.axis_ya.base_value = 0;
            //x布局
            this.parent_canvas.axes.x_ratios = Misc.average_layout(8);
            //y布局
            this.parent_canvas.axes.y_ratios = Misc.average_layout(nb_sections);
            //网格线
            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(nb_sections);
            //网格列数量
            this.parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            // With no valid value in view, both y axes keep their earlier range.
            if (is_valid)
            {
                this.parent_canvas.axis_y.set_single_range(min, max);
                this.parent_canvas.axis_ya.set_single_range(min, max);
            }

            // Copies the pen from list_series[0], which is this same series, so style changes made
            // through list_series take effect on redraw.
            cci_series.series_pen = list_series[0].series_pen;

            this.parent_canvas.axis_x.clear();
            cci_series.series_data = series_data;
            dotline_100.series_data = null;
            dotline_200.series_data = null;

            return last_time;
        }
        #endregion
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            // Returns without touching the title bar when there is no data or either time has no
            // value.
            if (!kdj_dic.Any())
            {
                return;
            }

            DateTime last_time = select_time;
            double last_k = 0;
            double last_j = 0;
            // Both TryGetValue calls write into last_k only as existence tests; the values
            // compared are read afterwards by indexer.
            if (!kdj_dic.TryGetValue(last_time, out last_k))
            {
                return;
            }
            if (!kdj_dic.TryGetValue(select_before_date, out last_k))
            {
                return;
            }
            last_j = kdj_dic[last_time];
            double last_before_j = kdj_dic[select_before_date];

            SeriesMark mark = SeriesMark.normal;
            if (last_j > last_before_j)
            {
                mark = SeriesMark.up;
            }
            else if (last_j < last_before_j)
            {
                mark = SeriesMark.down;
            }

            var parm = new List<summary_value>();
            // The label shows the current period, such as "CCI(14)" with the default parameter.
            parm.Add(new summary_value("CCI(" + this.list_param[0] + ")", BrushKeys.Gray8, SeriesMark.normal, "", ""));
            if (this.list_series[0].is_show)
            {
                // Coloured with the series pen's brush; NaN is shown as 0.00.
                parm.Add(new summary_value("CCI:" + (double.IsNaN(last_j) ? "0.00" : last_j.ToString("F2")), "vr.vr", mark, this.cci_series.series_pen.Brush.ToString(), ""));
            }

            // Always writes to parent_chart_Widget, without looking up a parent chart group.
            this.parent_chart_Widget.FillTitleBarContent(parm, GetType());
        }

        /// <summary>
        /// Returns an empty list when either time is missing. Otherwise it returns the period label
        /// and, if the series is shown, the value with its arrow.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> display = new List<KeyValuePair<string, summary_value>>();
                double curr_val = kdj_dic[date_time];
                double pre_val = kdj_dic[before_time];

                SeriesMark mark = SeriesMark.normal;
                if (curr_val > pre_val)
                {
                    mark = SeriesMark.up;
                }
                else if (curr_val < pre_val)
                {
                    mark = SeriesMark.down;
                }

                display.Add(new KeyValuePair<string, summary_value>("CCI(" + this.list_param[0] + ")", new summary_value("", BrushKeys.Gray8, SeriesMark.normal, "", "")));
                if (this.list_series[0].is_show)
                {
                    display.Add(new KeyValuePair<string, summary_value>("CCI:", new summary_value(double.IsNaN(kdj_dic[date_time]) ? "0.00" : kdj_dic[date_time].ToString("F2"), "vr.vr", mark, this.cci_series.series_pen.Brush.ToString(), "", false)));
                }
                return display;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Calls the base overload with the CCI series, the only series in list_series.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            this.move_to_first_point(is_first, cci_series);
        }

        /// <summary>
        /// One parameter, a period of 14, which list_min_max limits to 1–100.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>()
            {
                14
            };
        }

        public override List<int> get_default_show()
        {
            return new List<int>()
            {
                1
            };
        }
        public override List<string> get_default_color()
        {
            return new List<string>()
            {
                "10"
            };
        }


        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string>()
            {
                "计算周期"
            };
        }

        /// <summary>
        /// Only the first element is checked, against the inclusive range 1 to 100, and extra
        /// elements are ignored. For example, [14] and [100, 5] pass, [0] fails, and an empty list
        /// makes the index access throw.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param[0] >= list_min_max[0].Key)
            {
                if (load_list_param[0] <= list_min_max[0].Value)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
