/*
 * Builds a per-bar marker series for a candle chart from close, high and low quotes.
 * ReCalculateDicData runs the whole history through two formulas routines that fill integer
 * arrays. It turns each bar into a signed index plus a price and caches that in kdj_dic by time.
 * GetSeriesData then copies the entries in the visible window into mid_series_data, and
 * plot_series_data hands that to number_series for drawing. Because kdj_dic is the shared state,
 * the recalculation has to run before the other two calls can yield points, and ClearReDraw also
 * clears a NineControl on the first visible candle chart of the main group.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Module.Charting
{
    public class Candle9ZhuanPack : CandleBasePack
    {
        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }
        public override string pack_name
        {
            get { return "神奇九转"; }
        }

        public override string display_name
        {
            get { return "神奇九转"; }
        }

        private readonly List<Field> request_fields = new List<Field>() {                   
                              QuoteFields.close                                                          
                                                                    };

        /// <summary>
        /// The single drawn series; the constructor adds it to list_series, so index 0 of
        /// list_series refers to this object.
        /// </summary>
        number_line_series number_series = new number_line_series();//神奇九转

        public Candle9ZhuanPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            number_series.name = "神奇九转";
            list_series.Add(number_series);
            number_series.series_pen = QuickPens.boll_mid;
            parent_canvas.axis_x.family = Weldalio.Sdk.chart_family.chart_family_candle;
            parent_canvas.grid_lines.family = Weldalio.Sdk.chart_family.chart_family_candle;

            number_series.family = Weldalio.Sdk.chart_family.chart_family_candle;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            // One visibility flag, matching the one series in list_series.
            list_check = new List<int>() { 1 };
        }

        public override void ClearReDraw()
        {
            // With its data dropped the series draws nothing until plot_series_data assigns new
            // points.
            number_series.series_data = null;

            NineControl blast_info = null;
            if (family == chart_family.chart_family_candle)
            {
                // Walks the main chart group's grid and stops at the first visible chart whose
                // pack is CandlePack, whether or not that chart has a NineControl, so at most one
                // control is cleared.
                foreach (ChartWidget chart in (drawline_instance.get_instance().get_cur_main_chart_widget() as chart_group_Widget).chart_grid.Children)
                {
                    if (chart.IsVisible && chart.series_pack is CandlePack)
                    {
                        blast_info = chart.core_chart.FindNineControl() as NineControl; //看K线是否存在
                        if (blast_info == null)
                            break;
                        blast_info.Clear();
                        break;
                    }
                }
            }
            base.ClearReDraw();
        }

        public override void ClearDataCache()
        {
            // Once empty, GetListDateTime returns no times and GetSeriesData adds no points until
            // ReCalculateDicData runs again.
            kdj_dic.Clear();
        }

        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> list_close_data = new List<double>();
            List<double> list_high_data = new List<double>();
            List<double> list_low_data = new List<double>();

            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime date_time = sorted_time[i];
                // Times absent from dic contribute nothing, so the three lists hold one entry per
                // time found.
                if (dic.ContainsKey(date_time))
                {
                    double close_value = dic[date_time][QuoteFields.close].ValueAs<double>();
                    double high_value = dic[date_time][QuoteFields.high].ValueAs<double>();
                    double low_value = dic[date_time][QuoteFields.low].ValueAs<double>();
                    // A NaN high or low falls back to the close, so a bar with only a close still
                    // yields a usable marker price.
                    high_value = (double.IsNaN(high_value)) ? close_value : high_value;
                    low_value = (double.IsNaN(low_value)) ? close_value : low_value;
                    list_close_data.Add(close_value);
                    list_high_data.Add(high_value);
                    list_low_data.Add(low_value);
                }
            }

            var list_close_array = list_close_data.ToArray();

            // Both arrays start at zero and have one slot per collected close; the two formulas
            // calls below write into them.
            var _mid_series_value_asc = new int[list_close_data.Count];
            var _mid_series_value_desc = new int[list_close_data.Count];

            formulas.get___nd9a8d4e7b296de4781c23e0b(list_close_array, _mid_series_value_asc, false);

            formulas.get___nffbf2a06ae29e309486a2b69(list_close_array, _mid_series_value_desc, false);

            kdj_dic.Clear();

            for (int i = 0; i < list_close_data.Count; i++)
            {
                DateTime date_time = sorted_time[i];
                boll_item_data point = new boll_item_data();
                int index = 0;
                // The ascending count wins when both are positive. Example: asc 3 gives index 3 at
                // the bar's high; asc 0 and desc 5 give index -5 at the bar's low; both 0 leave
                // index 0 and high at 0.0.
                if (_mid_series_value_asc[i] > 0)
                {
                    index = _mid_series_value_asc[i];
                    point.high = list_high_data[i];
                }
                else if (_mid_series_value_desc[i] > 0)
                {
                    index = -_mid_series_value_desc[i];
                    point.high = list_low_data[i];
                }
                point.index = index;

                kdj_dic[date_time] = point;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        //将整列数据源中当前可见的曲线插入
        public number_series_data mid_series_data = new number_series_data();
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            // max and min stay NaN here, as nothing in this method updates them.
            max = double.NaN;
            min = double.NaN;

            // Window start and bar spacing come from the candle state shared by this pack's group
            // id, so the markers line up with the candles.
            candle_info candle_state = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            mid_series_data = new number_series_data();
            mid_series_data.stick_interval = candle_state.interval_width;
            mid_series_data.stick_width = candle_state.point_width;

            DateTime _dt_value = new DateTime(1, 1, 1);
            int count_plot = visible_count(true);

            // Example: start 10, visible count 50 and 40 times in sorted_time; the loop covers
            // indexes 10 to 39 and breaks at 40.
            for (int i = candle_state.m_plot_start_index; i < candle_state.m_plot_start_index + count_plot; i++)
            {
                if (i > sorted_time.Count - 1)
                    break;

                var datetime = sorted_time[i];

                if (kdj_dic.ContainsKey(datetime))
                {
                    _dt_value = datetime;
                    // The time before the last visible point, clamped to the first time when i is
                    // 0.
                    last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];

                    boll_item_data point = kdj_dic[datetime];

                    mid_series_data.points.Add(new number_point(point.high, datetime, point.index));
                }
            }
            // The last visible time that has a cached entry, or DateTime(1, 1, 1) when none in the
            // window do.
            return _dt_value;
        }

        /// <summary>
        /// 将整列已经计算好的点进行划线
        /// </summary>
        public override void plot_series_data()
        {
            number_series.series_pen = list_series[0].series_pen;
            // Takes whatever GetSeriesData last built, so GetSeriesData has to run first for the
            // window to be current.
            number_series.series_data = mid_series_data;
        }

        public override void move_to_first_point(bool is_first)
        {
        }


        /// <summary>
        /// 十字线取值显示
        /// </summary>
        /// <param name="select_before_date"></param>
        /// <param name="select_time"></param>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {

        }

        /// <summary>
        /// 摘要信息
        /// </summary>
        /// <param name="date_time"></param>
        /// <param name="before_time"></param>
        /// <returns></returns>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            // This pack offers no summary entries.
            return new List<KeyValuePair<string, summary_value>>();
        }

        public override List<int> get_default_param()
        {
            return new List<int>() { 1 };
        }

        public override List<int> get_default_show()
        {
            return new List<int>() { 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string>() { "15" };
        }


        /// <summary>
        /// Empty: this pack declares no parameter bounds, and is_param_correct accepts any list.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>();
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }


        public override List<string> get_left_param_name()
        {
            return new List<string>() { "" };
        }

        public override bool is_param_correct(List<int> load_list_param)
        {
            return true;
        }

        public class boll_item_data
        {
            /// <summary>
            /// Signed count: positive from the ascending array, negative from the descending one,
            /// zero when neither is positive.
            /// </summary>
            public int index;          //九转代码
            /// <summary>
            /// Price where the marker sits: the bar high for a positive index, the low for a
            /// negative one, 0.0 for index 0.
            /// </summary>
            public double high;
        }
        /// <summary>
        /// Cache keyed by bar time and kept in time order; filled by ReCalculateDicData, read by
        /// GetListDateTime and GetSeriesData.
        /// </summary>
        SortedDictionary<DateTime, boll_item_data> kdj_dic = new SortedDictionary<DateTime, boll_item_data>();

    }
}
