/*
 * Computes two indicator lines, QHL5 and QHL10, from close, high, low and volume, and draws them
 * as polylines in a sub-chart of the candle widget. ReCalculateDicData turns the quote dictionary
 * into per-bar arrays, passes them to formulas.QHLSR and caches the results by bar time in
 * _qhlsrDictionary. GetSeriesData reads that cache over the visible window to build the points and
 * the shared y-axis range. UpdateTitleData and summary_from_position read the cache for the
 * selected bar and the bar before it. ClearDataCache empties the cache and ClearReDraw detaches
 * the drawn data, so the cache has to be recalculated before anything is drawn again.
 */
using Weldalio.DataVisualization;
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk.Misc;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Indicator pack with two lines; formulas.QHLSR is called without any list_param values, so
    /// the calculation itself takes no settings.
    /// </summary>
    public class CandleQHLSRPack : CandleBasePack
    {
        /// <summary>
        /// Returned by get_need_request_data_ids. ReCalculateDicData indexes each bar's field
        /// dictionary by all four of these fields, and a Dictionary indexer throws when a key is
        /// absent.
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>
        { QuoteFields.close,QuoteFields.high, QuoteFields.low, QuoteFields.transaction_volume };

        private readonly List<QuoteField> subscription_fields = new List<QuoteField> {
            QuoteFields.latest,
        };

        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name { get => "QHLSR"; set { } }
        public override string display_name { get => "QHLSR"; set { } }

        #region "Series Data"
        /// <summary>
        /// The constructor registers both series with the canvas, and GetSeriesData replaces their
        /// point data on each call.
        /// </summary>
        private polyline_series _qhl5Series = new polyline_series();
        private polyline_series _qhl10Series = new polyline_series();
        #endregion

        /// <summary>
        /// Computed values keyed by bar time; because this is a SortedDictionary, GetListDateTime
        /// returns the times in ascending order.
        /// </summary>
        private SortedDictionary<DateTime, QHLSRPack> _qhlsrDictionary = new SortedDictionary<DateTime, QHLSRPack>();
        //每個series的最大最小值,顯示套件參數設定選項
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>(); 

        #region Constructor...

        /// <summary>
        /// Registers both lines with the canvas and puts them in the right-bottom family along with
        /// the x axis and the grid lines. It also hooks canvas resizing, so the pack rebuilds from
        /// the main series when IsNeedReSize is set.
        /// </summary>
        public CandleQHLSRPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(_qhl5Series, true);
            parent_canvas.add_series(_qhl10Series, false);

            _qhl5Series.name = "QHL5";
            _qhl10Series.name = "QHL10";

            // Order matters: index 0 is QHL5 and index 1 is QHL10. GetSeriesData reads the pens by
            // these indices and the title methods read the show flags by them.
            list_series.Add(_qhl5Series);
            list_series.Add(_qhl10Series);

            parent_canvas.axis_x.family = chart_family.right_bottom;
            parent_canvas.grid_lines.family = chart_family.right_bottom;

            _qhl5Series.family = chart_family.right_bottom;
            _qhl10Series.family = chart_family.right_bottom;


            m_group_manager_id = group_manager_id;
            this._is_main_serise_in_group = is_main_series_in_group;
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;
            parent_canvas.SizeChanged += (sender, e) =>
            {
                // Resizes of a hidden canvas are ignored, so only a visible sub-chart is rebuilt.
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
            _qhl5Series.DoThemeColorChanged();
            _qhl10Series.DoThemeColorChanged();
        }
        #endregion

        #region BaseSeriesPackage
        /// <summary>
        /// Empties only the value cache; the drawn lines keep their points until ClearReDraw or the
        /// next GetSeriesData.
        /// </summary>
        public override void ClearDataCache()
        {
            _qhlsrDictionary.Clear();
        }

        /// <summary>
        /// Detaches the point data of both lines before the base class clears its own drawing
        /// state.
        /// </summary>
        public override void ClearReDraw()
        {
            _qhl5Series.series_data = null;
            _qhl10Series.series_data = null;
            base.ClearReDraw();
        }
        #region ReCalculateDicData
        /// <summary>
        /// Collects close, high, low and volume, in sorted_time order, for every time present in
        /// dic; times missing from dic are skipped. A NaN volume becomes 0, so volumes [1000, NaN,
        /// 800] are passed as [1000, 0, 800]. Close, high and low are passed through even when they
        /// are NaN.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> list_close = new List<double>();
            List<double> list_high = new List<double>();
            List<double> list_low = new List<double>();
            List<double> list_volume = new List<double>();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime tmpTime = sorted_time[i];
                if (dic.ContainsKey(tmpTime))
                {
                    list_close.Add(dic[tmpTime][QuoteFields.close].ValueAsDouble());
                    list_high.Add(dic[tmpTime][QuoteFields.high].ValueAsDouble());
                    list_low.Add(dic[tmpTime][QuoteFields.low].ValueAsDouble());
                    double Volume = dic[tmpTime][QuoteFields.transaction_volume].ValueAsDouble();
                    if (!double.IsNaN(Volume))
                    {
                        list_volume.Add(Volume);
                    }
                    else
                    {
                        list_volume.Add(0);
                    }
                }
            }
            // Both output arrays are sized to the number of collected bars and filled in place by
            // formulas.QHLSR.
            double[] arr_qhl5 = new double[list_close.Count];
            double[] arr_qhl10 = new double[list_close.Count];

            formulas.QHLSR(list_close.ToArray(), list_high.ToArray(), list_low.ToArray(), list_volume.ToArray(), arr_qhl5, arr_qhl10);
            // The cache is rebuilt from scratch, so a time no longer in the input also disappears
            // from the cache.
            _qhlsrDictionary.Clear();

            // The i-th result is stored under sorted_time[i].
            for (int i = 0; i < list_close.Count; i++)
            {
                DateTime time = sorted_time[i];
                QHLSRPack s = new QHLSRPack();
                s.QHL5 = arr_qhl5[i];
                s.QHL10 = arr_qhl10[i];

                _qhlsrDictionary[time] = s;
            }

        }
        #endregion
        #region GetListDateTime
        public override List<DateTime> GetListDateTime()
        {
            return _qhlsrDictionary.Keys.ToList();
        }
        #endregion
        #region GetSeriesData
        /// <summary>
        /// Builds points for the window that starts at the group's m_plot_start_index and spans
        /// visible_count(true) bars. Negative indices are skipped and the loop stops at the end of
        /// sorted_time; start 95, count 10 and 100 times visit indices 95 to 99. Returns the last
        /// plotted time, or the default set at the start if nothing was plotted, and writes the
        /// preceding bar's time into last_time_before.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data series_qhl5_data = new polyline_series_data();
            polyline_series_data series_qhl10_data = new polyline_series_data();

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
                    if (_qhlsrDictionary.ContainsKey(date_time))
                    {
                        last_time = date_time;
                        // At i = 0 there is no earlier bar, so the previous time falls back to the
                        // bar itself.
                        last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];

                        QHLSRPack pack = _qhlsrDictionary[date_time];

                        // NaN values are still added as points; only the range calculation below
                        // skips them.
                        series_qhl5_data.points.Add(new polyline_point(pack.QHL5, date_time));
                        series_qhl10_data.points.Add(new polyline_point(pack.QHL10, date_time));
                        if (!double.IsNaN(pack.QHL5))
                        {
                            // min and max start at 0.0, so the y range always includes zero.
                            // Values from 3 to 7 give a range of 0 to 7, and values from -2 to -1
                            // give -2 to 0.
                            max = Math.Max(max, pack.QHL5);
                            min = Math.Min(min, pack.QHL5);
                            have_value = true;
                        }
                        if (!double.IsNaN(pack.QHL10))
                        {
                            max = Math.Max(max, pack.QHL10);
                            min = Math.Min(min, pack.QHL10);
                            have_value = true;
                        }

                    }
                }
            }
            // Bar spacing and width come from the group's candle_info and are shared by both
            // lines, the x axis and the grid lines.
            series_qhl5_data.stick_interval = series_qhl10_data.stick_interval = info.interval_width;
            series_qhl5_data.stick_width = series_qhl10_data.stick_width = info.point_width;

            parent_canvas.axis_x.stick_interval = info.interval_width;
            parent_canvas.axis_x.stick_width = info.point_width;
            parent_canvas.grid_lines.stick_interval = info.interval_width;
            parent_canvas.grid_lines.stick_width = info.point_width;

            uint y_count = this.get_y_ratios();

            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;
            // Layout ratios come from Misc.average_layout: 8 for the x axis, get_y_ratios() for
            // the y axes and horizontal grid, and 1 for grid_lines.x_ratios.
            parent_canvas.axes.x_ratios = Misc.average_layout(8); ;
            parent_canvas.axes.y_ratios = Misc.average_layout(y_count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_count);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // When nothing was plotted or every visible value is NaN, both y axes keep their
            // previous range and the x axis is not cleared.
            if (have_value)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(min, max);
                parent_canvas.axis_ya.set_single_range(min, max);
            }

            // The constructor put these same two series at list_series[0] and [1].
            _qhl5Series.series_pen = list_series[0].series_pen;
            _qhl10Series.series_pen = list_series[1].series_pen;
            _qhl5Series.series_data = series_qhl5_data;
            _qhl10Series.series_data = series_qhl10_data;
            return last_time;
        }
        #endregion

        /// <summary>
        /// Fills the title bar for the selected bar. It shows a gray "QHLSR" header and then, for
        /// each line whose show flag is set, the line's value with a GetSeriesMark mark that
        /// compares it with its value at select_before_date. Nothing is written unless both times
        /// are in the cache, and a NaN value is shown as SeriesPackDefaultValue.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (_qhlsrDictionary.Any())
            {
                DateTime date_time = select_time;
                QHLSRPack pack;
                if (_qhlsrDictionary.TryGetValue(date_time, out pack) && _qhlsrDictionary.TryGetValue(select_before_date, out pack))
                {
                    double qhl5 = _qhlsrDictionary[date_time].QHL5;
                    double qhl10 = _qhlsrDictionary[date_time].QHL10;

                    SeriesMark mark1 = GetSeriesMark(qhl5, _qhlsrDictionary[select_before_date].QHL5);
                    SeriesMark mark2 = GetSeriesMark(qhl10, _qhlsrDictionary[select_before_date].QHL10);

                    List<summary_value> values = new List<summary_value>();
                    values.Add(new summary_value("QHLSR", Weldalio.UI.BrushKeys.Gray8, SeriesMark.None, "", "", false));

                    if (this.list_series[0].is_show)
                        values.Add(new summary_value("QHL5:" + (double.IsNaN(qhl5) ? SeriesPackDefaultValue : qhl5.ToString(PriceDecimal)), "kdj.k", mark1, _qhl5Series.series_pen.Brush.ToString(), ""));
                    if (this.list_series[1].is_show)
                        values.Add(new summary_value("QHL10:" + (double.IsNaN(qhl10) ? SeriesPackDefaultValue : qhl10.ToString(PriceDecimal)), "kdj.d", mark2, _qhl10Series.series_pen.Brush.ToString(), ""));
                    parent_chart_Widget.FillTitleBarContent(values, GetType());
                }
            }
        }

        /// <summary>
        /// Builds the same content as UpdateTitleData but returns it as label and value pairs
        /// instead of writing it to the title bar. Returns an empty list when either time is
        /// missing from the cache.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (_qhlsrDictionary.ContainsKey(date_time) && _qhlsrDictionary.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> data = new List<KeyValuePair<string, summary_value>>();

                double qhl5 = _qhlsrDictionary[date_time].QHL5;
                SeriesMark mark1 = GetSeriesMark(qhl5, _qhlsrDictionary[before_time].QHL5);
                double qhl10 = _qhlsrDictionary[date_time].QHL10;
                SeriesMark mark2 = GetSeriesMark(qhl10, _qhlsrDictionary[before_time].QHL10);

                data.Add(new KeyValuePair<string, summary_value>("QHLSR", new summary_value("", Weldalio.UI.BrushKeys.Gray8, SeriesMark.None, "", "")));

                if (this.list_series[0].is_show)
                    data.Add(new KeyValuePair<string, summary_value>("QHL5:", new summary_value(double.IsNaN(qhl5) ? SeriesPackDefaultValue : qhl5.ToString(PriceDecimal),
                        "kdj.k", mark1, _qhl5Series.series_pen.Brush.ToString(), "")));
                if (this.list_series[1].is_show)
                    data.Add(new KeyValuePair<string, summary_value>("QHL10:", new summary_value(double.IsNaN(qhl10) ? SeriesPackDefaultValue : qhl10.ToString(PriceDecimal),
                        "kdj.d", mark2, _qhl10Series.series_pen.Brush.ToString(), "")));

                return data;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Uses the QHL5 line as the reference series for the base overload.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, _qhl5Series);
        }
        #region GetDefault
        public override List<int> get_default_param()
        {
            return new List<int>() { 5, 10 };
        }
        /// <summary>
        /// One entry per line, in list_series order; get_default_color follows the same order.
        /// </summary>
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
            return new List<string>() { };
        }
        /// <summary>
        /// list_min_max is never filled, so this returns an empty list.
        /// </summary>
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        /// <summary>
        /// Accepts any parameter list, including an empty one.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            return true;
        }
        #endregion
        #endregion
    }

    #region QHLSR
    /// <summary>
    /// The two results for one bar; either field can be NaN, which the drawing and title code
    /// handle.
    /// </summary>
    class QHLSRPack
    {
        public double QHL5;
        public double QHL10;
    }
    #endregion
}
