/*
 * Computes the momentum (MTM) indicator and its moving average for a candle chart pane and draws
 * them as two polylines. ReCalculateDicData turns the close prices into two arrays through
 * formulas.MTM, using the two user parameters, and caches them per date in _mtmPackDic.
 * GetSeriesData, UpdateTitleData, summary_from_position and GetListDateTime all read that
 * dictionary, so it must be filled before values appear. GetSeriesData takes the visible window
 * from the group's shared candle_info and sizes the y axis around both lines and zero. The
 * remaining overrides supply defaults, input bounds and parameter validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.UI;
using Weldalio.Widgets;
using Weldalio.DataVisualization;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using System.Windows.Input;
using System.Drawing.Printing;
using Microsoft.Win32;
using System.Drawing;
using System.Collections.Concurrent;

namespace Weldalio.Widgets
{
    /// <summary>
    /// MTM指标
    /// </summary>
    public class CandleMTMPack : CandleBasePack
    {
        readonly List<QuoteField> pre_request_fields = new List<QuoteField>
        {
            QuoteFields.close
        };
        readonly List<QuoteField> request_fields = new List<QuoteField>
        {
            QuoteFields.close
        };
        readonly List<QuoteField> subscription_fields = new List<QuoteField>
        {
            QuoteFields.latest
        };
        /// <summary>
        /// ReCalculateDicData reads only the close field, and this is the list the data request
        /// uses.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get { return "MTM"; }
            set { }
        }

        public override string display_name
        {
            get { return "MTM"; }
            set { }
        }

        #region CandlePack 抽象方法

        /// <summary>
        /// _mtmSeries and _mtmmaSeries are the two lines, registered as list_series[0] and [1].
        /// _mtmPackDic holds both values per date in ascending order.
        /// </summary>
        polyline_series _mtmSeries = new polyline_series();
        polyline_series _mtmmaSeries = new polyline_series();
        SortedDictionary<DateTime, MTMPack> _mtmPackDic = new SortedDictionary<DateTime, MTMPack>();

        /// <summary>
        /// Both y axes format labels with PriceDecimal, the same format the title values use.
        /// </summary>
        public CandleMTMPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(_mtmSeries, true);
            parent_canvas.add_series(_mtmmaSeries, false);
            _mtmSeries.name = "MTM";
            _mtmmaSeries.name = "MTMMA";
            list_series.Add(_mtmSeries);
            list_series.Add(_mtmmaSeries);
            parent_canvas.axis_x.family = chart_family.candle;
            parent_canvas.grid_lines.family = chart_family.candle;
            _mtmSeries.family = chart_family.candle;
            _mtmmaSeries.family = chart_family.candle;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;
            // On resize, redraws from the cached values without recalculating, and only while
            // resizing is enabled and the canvas is visible.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(Security, is_need_re_cal: false);
                }
            };
        }

        /// <summary>
        /// Both line series receive the theme change in addition to the base handling.
        /// </summary>
        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            _mtmSeries.DoThemeColorChanged();
            _mtmmaSeries.DoThemeColorChanged();
        }

        public override void ClearDataCache()
        {
            _mtmPackDic.Clear();
        }
        //清空绘图的data
        public override void ClearReDraw()
        {
            // Clears both lines' points but keeps _mtmPackDic for a later redraw.
            _mtmSeries.series_data = null;
            _mtmmaSeries.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Collects close prices for the dates present in dic, runs the formula, and rebuilds
        /// _mtmPackDic. list_param must hold at least two values, or the indexing here throws.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> close = new List<double>();
            for (int amal_i = 0; amal_i < sorted_time.Count; amal_i++)
            {
                DateTime run_data_time = sorted_time[amal_i];
                if (dic.ContainsKey(run_data_time))
                {
                    double close_value = dic[run_data_time][QuoteFields.close].ValueAsDouble();
                    close.Add(close_value);
                }
            }
            // The output arrays are sized to the number of closes. formulas.MTM fills lastajj with
            // the MTM values and MTMAvgValue with their average, using list_param[0] and
            // list_param[1].
            double[] Close = close.ToArray();
            double[] lastajj = new double[close.Count];
            double[] MTMAvgValue = new double[close.Count];
            Weldalio.Sdk.Misc.formulas.MTM(Close, lastajj, MTMAvgValue,list_param[0],list_param[1]);
            _mtmPackDic.Clear();
            // The values at index cycle are stored under sorted_time[cycle], pairing values with
            // dates by position.
            for (int cycle = 0; cycle < close.Count; cycle++)
            {
                DateTime run_data_time = sorted_time[cycle];
                MTMPack pack = new MTMPack()
                {
                    MTMValue = lastajj[cycle],
                    MTMMAValue = MTMAvgValue[cycle],
                };
                _mtmPackDic[run_data_time] = pack;
            }
        }

        //获取关联参考日期
        public override List<DateTime> GetListDateTime()
        {
            return _mtmPackDic.Keys.ToList();
        }

        /// <summary>
        /// Builds the points for both lines over the visible window, sets the stick geometry and
        /// layout, fits the y range, and returns the last visible date that has data.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data series_line = new polyline_series_data();
            polyline_series_data series_ma_line = new polyline_series_data();
            DateTime end_time = new DateTime(1, 1, 1);
            // Both bounds start at 0, so the y range always includes zero. For example, visible
            // values 2..5 give the range 0..5.
            double base_line_min_value = 0, base_line_max_value = 0;
            bool is_has_value = false;
            candle_info all_view_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int visible_count_num = visible_count();
            for (int i = all_view_info.m_plot_start_index; i < all_view_info.m_plot_start_index + visible_count_num; i++)
            {
                if (i > sorted_time.Count - 1)
                {
                    break;
                }

                if (i >= 0)
                {

                    DateTime run_date = sorted_time[i];
                    if (_mtmPackDic.ContainsKey(run_date))
                    {
                        end_time = run_date;
                        // Updated only for dates that have data, so it ends as the date before the
                        // last such date.
                        last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                        MTMPack pack = _mtmPackDic[run_date];
                        series_line.points.Add(new polyline_point(pack.MTMValue, run_date));
                        series_ma_line.points.Add(new polyline_point(pack.MTMMAValue, run_date));
                        // NaN values are plotted but kept out of the range. Either line's value
                        // can widen it.
                        if (!double.IsNaN(pack.MTMValue))
                        {
                            base_line_max_value = Math.Max(base_line_max_value, pack.MTMValue); //处理 Nan 
                            base_line_min_value = Math.Min(base_line_min_value, pack.MTMValue);
                            is_has_value = true;
                        }
                        if (!double.IsNaN(pack.MTMMAValue))
                        {
                            base_line_max_value = Math.Max(base_line_max_value, pack.MTMMAValue);
                            base_line_min_value = Math.Min(base_line_min_value, pack.MTMMAValue);
                            is_has_value = true;
                        }
                    }
                }
            }
            series_line.stick_interval = series_ma_line.stick_interval = all_view_info.interval_width;
            series_line.stick_width = series_ma_line.stick_width = all_view_info.point_width;


            parent_canvas.axis_x.stick_interval = all_view_info.interval_width;
            parent_canvas.axis_x.stick_width = all_view_info.point_width;

            parent_canvas.grid_lines.stick_interval = all_view_info.interval_width;
            parent_canvas.grid_lines.stick_width = all_view_info.point_width;

            uint v_ratios = get_y_ratios();

            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;

            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(v_ratios);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(v_ratios);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // With no numeric value, neither the x axis is cleared nor the y range reset.
            if (is_has_value == true)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(base_line_min_value, base_line_max_value);
                parent_canvas.axis_ya.set_single_range(base_line_min_value, base_line_max_value);
            }
            // Each line takes its pen from the matching list_series entry, so index order must
            // follow the constructor.
            _mtmSeries.series_pen = list_series[0].series_pen;
            _mtmmaSeries.series_pen = list_series[1].series_pen;


            _mtmSeries.series_data = series_line;
            _mtmmaSeries.series_data = series_ma_line;

            return end_time;
        }

        /// <summary>
        /// Writes the title only when both dates have values. Each line's mark comes from
        /// GetSeriesMark, with the current value passed first and the earlier value second.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (_mtmPackDic.Any())
            {
                DateTime start_date = select_time;
                MTMPack pack;
                if (_mtmPackDic.TryGetValue(start_date, out pack))
                {
                    if (_mtmPackDic.TryGetValue(select_before_date, out pack))
                    {
                        double MTMValue = (double)_mtmPackDic[start_date].MTMValue;
                        double MTMMAValue = (double)_mtmPackDic[start_date].MTMMAValue;

                        SeriesMark MTMmark = GetSeriesMark(MTMValue, (double)_mtmPackDic[select_before_date].MTMValue);

                        SeriesMark MTMMAmark = GetSeriesMark(MTMMAValue, (double)_mtmPackDic[select_before_date].MTMMAValue);
                        List<summary_value> Sum_Values = new List<summary_value>();
                        // The header shows both parameters. For example, the defaults give
                        // "MTM(6,6)".
                        Sum_Values.Add(new summary_value($"MTM({list_param[0].ToString()},{list_param[1].ToString()})", BrushKeys.Gray8, SeriesMark.Zero, "", "", false));
                        if (list_series[0].is_show)
                        {
                            // A NaN value is shown as SeriesPackDefaultValue instead of a number.
                            Sum_Values.Add(new summary_value("MTM:" + (double.IsNaN(MTMValue) == true ? SeriesPackDefaultValue : MTMValue.ToString(PriceDecimal)), "kdj.k", MTMmark, _mtmSeries.series_pen.Brush.ToString(), "", false));
                        }
                        if (list_series[1].is_show)
                        {
                            Sum_Values.Add(new summary_value("MTMMA:" + (double.IsNaN(MTMMAValue) == true ? SeriesPackDefaultValue : MTMMAValue.ToString(PriceDecimal)), "kdj.d", MTMMAmark, _mtmmaSeries.series_pen.Brush.ToString(), "", false));
                        }
                        parent_chart_Widget.FillTitleBarContent(Sum_Values, GetType(), null);
                    }
                }
            }
        }
        /// <summary>
        /// Returns an empty list unless both dates have values. The header row is added even when
        /// both lines are hidden.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position( DateTime date_time, DateTime before_time)
        {
            if(_mtmPackDic.ContainsKey(date_time) && _mtmPackDic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> Sum_Values = new List<KeyValuePair<string, summary_value>>();
                double MTMValue = (double)_mtmPackDic[date_time].MTMValue;
                SeriesMark MTMmark = GetSeriesMark(MTMValue, (double)_mtmPackDic[before_time].MTMValue);

                double MTMMAValue = (double)_mtmPackDic[date_time].MTMMAValue;
                SeriesMark MTMMAmark = GetSeriesMark(MTMMAValue, (double)_mtmPackDic[before_time].MTMMAValue);

                Sum_Values.Add(new KeyValuePair<string, summary_value>($"MTM({list_param[0].ToString()},{list_param[1].ToString()})", new summary_value("", BrushKeys.Gray8, SeriesMark.Zero, "", "", false)));
                if (list_series[0].is_show)
                {
                    Sum_Values.Add(new KeyValuePair<string, summary_value>("MTM:", new summary_value(double.IsNaN(MTMValue) == true ? SeriesPackDefaultValue : MTMValue.ToString(PriceDecimal), "kdj.k", MTMmark, _mtmSeries.series_pen.Brush.ToString(), "", false)));
                }
                if (list_series[1].is_show)
                {
                    Sum_Values.Add(new KeyValuePair<string, summary_value>("MTMMA:", new summary_value(double.IsNaN(MTMMAValue) == true ? SeriesPackDefaultValue : MTMMAValue.ToString(PriceDecimal), "kdj.d", MTMMAmark, _mtmmaSeries.series_pen.Brush.ToString(), "", false)));
                }
                return Sum_Values;
            }
            else
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
        }

        #endregion 

        /// <summary>
        /// The MTM line is the series used to locate the first point.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point( is_first, _mtmSeries);
        }


        //获取默认参数
		public override List<int> get_default_param() { return new List<int>() { 6,6 }; }
        /// <summary>
        /// Two flags, matching the two lines.
        /// </summary>
        public override List<int> get_default_show() { return new List<int>(){1,1}; }

        //获取默认颜色
        public override List<string> get_default_color() { return new List<string>() { "10","4" }; }
        //获取左边的名称
        public override List<string> get_left_param_name() { return new List<string>() { "间隔天数","移动平均周期" }; }
        //获取输入框的大小和个数
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() {new KeyValuePair<int,int>(1,100),new KeyValuePair<int,int>(1,100)};
        /// <summary>
        /// Returns the same instance that is_param_correct checks, so changing it also changes the
        /// validation bounds.
        /// </summary>
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        //判断输入参数之间的正常关系
        public override bool is_param_correct(List<int> load_list_param)
        {
            // Requires exactly two parameters, each within 1..100. For example, {6, 6} passes,
            // while {0, 6} or {6, 101} fails.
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
    /// Holds the two values computed for one date: the MTM value and its moving average.
    /// </summary>
    class MTMPack
    {
        public double MTMValue;
        public double MTMMAValue;
    }
}
