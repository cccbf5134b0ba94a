/*
 * Computes two lines, RCCD and DIF, from closing prices using three user parameters, and draws
 * them as polylines in a candle sub-chart. ReCalculateDicData extracts the closes, calls
 * formulas.RCCD with list_param[0] to [2] and caches both results by bar time in _rccdDic.
 * GetSeriesData reads the cache over the visible window to build the points and the y-axis range.
 * UpdateTitleData and summary_from_position read the selected bar and the bar before it.
 * is_param_correct checks parameters against the bounds in list_min_max, and the title headers
 * echo the three parameter values.
 */
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Indicator pack whose calculation depends on three entries in list_param, which are validated
    /// against list_min_max.
    /// </summary>
    public class CandleRCCDPack : CandleBasePack
    {
        /// <summary>
        /// Returned by get_need_request_data_ids; close is the only field ReCalculateDicData reads
        /// from each bar.
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>
        { QuoteFields.close };

        private readonly List<QuoteField> subscription_fields = new List<QuoteField> {
            QuoteFields.latest,
        };

        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name { get => "RCCD"; set { } }
        public override string display_name { get => "RCCD"; set { } }

        #region "Series Data"
        /// <summary>
        /// Registered with the canvas in the constructor; GetSeriesData replaces their point data
        /// on each call.
        /// </summary>
        private polyline_series _rccdSeries = new polyline_series();
        private polyline_series _difSeries = new polyline_series();
        #endregion

        /// <summary>
        /// Cached results keyed by bar time; being sorted, it gives GetListDateTime its times in
        /// ascending order.
        /// </summary>
        private SortedDictionary<DateTime, RCCDPack> _rccdDic = new SortedDictionary<DateTime, RCCDPack>();
        //每個series的最大最小值,顯示套件參數設定選項
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100) };
        #region Constructor...

        /// <summary>
        /// Registers both lines in the right-bottom family with the x axis and grid lines, and
        /// formats both y axes with PriceDecimal. It also hooks resizing so a visible canvas is
        /// rebuilt from the main series when IsNeedReSize is set.
        /// </summary>
        public CandleRCCDPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(_rccdSeries, true);
            parent_canvas.add_series(_difSeries, false);

            _rccdSeries.name = "RCCD";
            _difSeries.name = "DIF";

            // Index 0 is RCCD and index 1 is DIF; pens, show flags and default colors are all
            // looked up in this order.
            list_series.Add(_rccdSeries);
            list_series.Add(_difSeries);

            parent_canvas.axis_x.family = chart_family.right_bottom;
            parent_canvas.grid_lines.family = chart_family.right_bottom;

            _rccdSeries.family = chart_family.right_bottom;
            _difSeries.family = chart_family.right_bottom;


            m_group_manager_id = group_manager_id;
            this._is_main_serise_in_group = is_main_series_in_group;
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;
            parent_canvas.SizeChanged += (sender, e) =>
            {
                // A resize of a hidden canvas does nothing.
                if (IsNeedReSize)
                {//放大縮小時
                    if (this.parent_canvas.IsVisible)
                    {
                        this.UpdateSeriseFromMainSeries(this.Security, false, true);

                    }
                }
            };
        }

        #endregion

        #region Color Changed

        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            _rccdSeries.DoThemeColorChanged();
            _difSeries.DoThemeColorChanged();
        }
        #endregion

        #region BaseSeriesPackage
        /// <summary>
        /// Clears only the cache; the drawn points stay until ClearReDraw or the next
        /// GetSeriesData.
        /// </summary>
        public override void ClearDataCache()
        {
            _rccdDic.Clear();
        }

        /// <summary>
        /// Drops both lines' point data and then lets the base class clear the rest.
        /// </summary>
        public override void ClearReDraw()
        {
            _rccdSeries.series_data = null;
            _difSeries.series_data = null;
            base.ClearReDraw();
        }

        #region ReCalculateDicData
        /// <summary>
        /// Takes the close of every time in sorted_time that has data in dic and skips the times
        /// that do not. NaN closes are passed to the formula unchanged.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> listclose = new List<double>();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime tmpTime = sorted_time[i];
                if (dic.ContainsKey(tmpTime))
                {
                    double close = dic[tmpTime][QuoteFields.close].ValueAsDouble();
                    listclose.Add(close);

                }
            }
            double[] arr_rccd = new double[listclose.Count];
            double[] arr_dif = new double[listclose.Count];
            // Reads list_param[0] to [2] in the same order as get_default_param, so the list must
            // hold at least three values.
            formulas.RCCD(listclose.ToArray(), arr_rccd, arr_dif, list_param[0], list_param[1], list_param[2]);

            // Cleared after the calculation and refilled completely, so stale times do not survive
            // a recalculation.
            _rccdDic.Clear();
            for (int i = 0; i < listclose.Count; i++)
            {
                // The result at index i is stored under sorted_time[i].
                DateTime time = sorted_time[i];
                RCCDPack s = new RCCDPack();
                s.RCCDValue = arr_rccd[i];
                s.DIFValue = arr_dif[i];
                _rccdDic[time] = s;
            }

        }
        #endregion
        #region GetListDateTime
        public override List<DateTime> GetListDateTime()
        {
            return _rccdDic.Keys.ToList();
        }
        #endregion
        #region GetSeriesData
        /// <summary>
        /// Walks the visible_count(true) bars starting at the group's m_plot_start_index. With a
        /// start of -3 and a count of 5, indices -3 to 1 are visited and only 0 and 1 are plotted.
        /// The return value is the last plotted time, or the default set at the start, and
        /// last_time_before receives the time of the bar before it.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data series_rccd_data = new polyline_series_data();
            polyline_series_data series_dif_data = new polyline_series_data();
            DateTime last_time = new DateTime(1, 1, 1);
            double min = 0.0;
            double max = 0.0;
            bool have_value = false;
            candle_info info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int count = visible_count(true);
            for (int i = info.m_plot_start_index; i < info.m_plot_start_index + count; i++)
            {
                if (i > sorted_time.Count - 1)
                    break;
                if (i >= 0)
                {
                    DateTime date_time = sorted_time[i];
                    if (_rccdDic.ContainsKey(date_time))
                    {
                        last_time = date_time;
                        // Clamped to index 0, so for the first bar the previous time is the bar
                        // itself.
                        last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];


                        RCCDPack pack = _rccdDic[date_time];

                        // Points are added even when the value is NaN; only the min and max skip
                        // NaN.
                        series_rccd_data.points.Add(new polyline_point(pack.RCCDValue, date_time));
                        series_dif_data.points.Add(new polyline_point(pack.DIFValue, date_time));
                        if (!double.IsNaN(pack.RCCDValue))
                        {
                            // Starting from 0.0 keeps zero inside the range: values 5 to 9 give 0
                            // to 9, and DIF values from -4 to 2 together with RCCD 9 give -4 to 9.
                            max = Math.Max(max, pack.RCCDValue);
                            min = Math.Min(min, pack.RCCDValue);
                            have_value = true;
                        }
                        if (!double.IsNaN(pack.DIFValue))
                        {
                            max = Math.Max(max, pack.DIFValue);
                            min = Math.Min(min, pack.DIFValue);
                            have_value = true;
                        }



                    }
                }
            }
            // Spacing and width come from the group's candle_info and are applied to both lines,
            // the x axis and the grid.
            series_rccd_data.stick_interval = series_dif_data.stick_interval = info.interval_width;
            series_rccd_data.stick_width = series_dif_data.stick_width = info.point_width;

            parent_canvas.axis_x.stick_interval = info.interval_width;
            parent_canvas.axis_x.stick_width = info.point_width;
            parent_canvas.grid_lines.stick_interval = info.interval_width;
            parent_canvas.grid_lines.stick_width = info.point_width;

            uint y_count = this.get_y_ratios();

            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;
            parent_canvas.axes.x_ratios = Misc.average_layout(8); ;
            parent_canvas.axes.y_ratios = Misc.average_layout(y_count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_count);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // If nothing visible had a value, the previous y range stays and the x axis is left as
            // it is.
            if (have_value)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(min, max);
                parent_canvas.axis_ya.set_single_range(min, max);
            }
            _rccdSeries.series_pen = list_series[0].series_pen;
            _difSeries.series_pen = list_series[1].series_pen;
            _rccdSeries.series_data = series_rccd_data;
            _difSeries.series_data = series_dif_data;
            return last_time;
        }
        #endregion

        /// <summary>
        /// Writes the title only when the cache holds both select_time and select_before_date. With
        /// the defaults the header reads "RCCD(59,21,28)". Each shown line then gets its value, or
        /// SeriesPackDefaultValue for NaN, and a GetSeriesMark mark against the previous bar.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (_rccdDic.Any())
            {
                DateTime date_time = select_time;
                RCCDPack pack;
                if (_rccdDic.TryGetValue(date_time, out pack) && _rccdDic.TryGetValue(select_before_date, out pack))
                {
                    double rccd = _rccdDic[date_time].RCCDValue;
                    double dif = _rccdDic[date_time].DIFValue;

                    SeriesMark mark1 = GetSeriesMark(rccd, _rccdDic[select_before_date].RCCDValue);
                    SeriesMark mark2 = GetSeriesMark(dif, _rccdDic[select_before_date].DIFValue);

                    List<summary_value> values = new List<summary_value>();
                    values.Add(new summary_value("RCCD" + "(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")", Weldalio.UI.BrushKeys.Gray8, SeriesMark.None, "", "", false));

                    if (this.list_series[0].is_show)
                        values.Add(new summary_value("RCCD:" + (double.IsNaN(rccd) ? SeriesPackDefaultValue : rccd.ToString(PriceDecimal)), "kdj.k", mark1, _rccdSeries.series_pen.Brush.ToString(), ""));
                    if (this.list_series[1].is_show)
                        values.Add(new summary_value("DIF:" + (double.IsNaN(dif) ? SeriesPackDefaultValue : dif.ToString(PriceDecimal)), "kdj.d", mark2, _difSeries.series_pen.Brush.ToString(), ""));
                    parent_chart_Widget.FillTitleBarContent(values, GetType());
                }
            }
        }

        /// <summary>
        /// Builds the same header and values as UpdateTitleData, as label and value pairs; an empty
        /// list means one of the two times is not cached.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (_rccdDic.ContainsKey(date_time) && _rccdDic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> data = new List<KeyValuePair<string, summary_value>>();

                double rccd = _rccdDic[date_time].RCCDValue;
                SeriesMark mark1 = GetSeriesMark(rccd, _rccdDic[before_time].RCCDValue);
                double dif = _rccdDic[date_time].DIFValue;
                SeriesMark mark2 = GetSeriesMark(dif, _rccdDic[before_time].DIFValue);

                data.Add(new KeyValuePair<string, summary_value>("RCCD" + "(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")", new summary_value("", Weldalio.UI.BrushKeys.Gray8, SeriesMark.None, "", "")));

                if (this.list_series[0].is_show)
                    data.Add(new KeyValuePair<string, summary_value>("RCCD:", new summary_value(double.IsNaN(rccd) ? SeriesPackDefaultValue : rccd.ToString(PriceDecimal),
                        "kdj.k", mark1, _rccdSeries.series_pen.Brush.ToString(), "")));
                if (this.list_series[1].is_show)
                    data.Add(new KeyValuePair<string, summary_value>("DIF:", new summary_value(double.IsNaN(dif) ? SeriesPackDefaultValue : dif.ToString(PriceDecimal),
                        "kdj.d", mark2, _difSeries.series_pen.Brush.ToString(), "")));

                return data;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// The RCCD line is the reference series passed to the base overload.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, _rccdSeries);
        }

        #region GetDefault
        /// <summary>
        /// Three values whose order matches get_left_param_name, list_min_max and the arguments of
        /// formulas.RCCD.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>() { 59, 21, 28 };
        }
        public override List<int> get_default_show()
        {
            return new List<int>() { 1, 1 };
        }
        public override List<string> get_default_color()
        {
            return new List<string>() { "7", "6" };
        }
        public override List<string> get_left_param_name()
        {
            return new List<string>() { "计算周期", "移动计算周期", "移动计算周期" };
        }
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        /// <summary>
        /// Requires exactly three values, each inside its inclusive list_min_max range of 1 to 100.
        /// {59, 21, 28} passes, while {0, 21, 28}, {59, 21, 101} and {59, 21} fail.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                    {
                        if (load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion
        #endregion
    }
    #region RCCD
    /// <summary>
    /// Both results for one bar; either can be NaN, and the drawing and title code handle that.
    /// </summary>
    class RCCDPack
    {
        public double RCCDValue;
        public double DIFValue;
    }
    #endregion
}
