/*
 * Computes a two-line indicator from close prices, caches it by time and feeds the visible part to
 * two polyline series on the chart canvas, along with title-bar and position summaries.
 * ReCalculateDicData must run first: it fills the sorted cache from the three parameters, and
 * GetSeriesData, UpdateTitleData and summary_from_position only read that cache. The cache is the
 * shared state; ClearDataCache empties it, and ClearReDraw drops the drawn series data. The file
 * also holds a small value holder, a NaN-aware comparison helper and a current/min/max parameter
 * holder.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Weldalio.Widgets
{
    /// <summary>
    /// Indicator pack with three integer parameters (list_param[0..2]) and two series whose order
    /// in list_series matters to the other methods.
    /// </summary>
    public class CandleZDZBPack : CandleBasePack
    {
        //最小值，最大值
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>> {
                new KeyValuePair<int,int>(5,250),//参数1
                new KeyValuePair<int,int>(1,20),//参数2
                new KeyValuePair<int,int>(5,60),//参数3
            };

        /// <summary>
        /// The base is always given 0, whatever is passed for is_main_series_in_group.
        /// </summary>
        public CandleZDZBPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi, 0)
        {
            this.parent_chart_navi = chart_navi;
            this.parent_canvas.add_series(this._bSeries, true);
            this.parent_canvas.add_series(this._dSeries, false);

            this._bSeries.name = "B";
            this._dSeries.name = "D";

            // Index 0 must stay the B series and index 1 the D series, because pens, visibility
            // checks and default show/color lists are read by these positions.
            this.list_series.Add(this._bSeries as BaseSeries);
            this.list_series.Add(this._dSeries as BaseSeries);

            this.parent_canvas.axis_x.family = chart_family.pen_series;

            this.parent_canvas.grid_lines.family = chart_family.pen_series;

            this._bSeries.family = chart_family.pen_series;
            this._dSeries.family = chart_family.pen_series;

            this.m_group_manager_id = group_manager_id;
            this._is_main_serise_in_group = is_main_series_in_group;

            this.parent_canvas.axis_y.format_string = this.PriceDecimal;
            this.parent_canvas.axis_ya.format_string = this.PriceDecimal;


            // Recomputes from the main series on resize only when IsNeedReSize is set and the
            // canvas is visible, so hidden panes skip the work.
            this.parent_canvas.SizeChanged += (sender, e) =>
            {
                if (this.IsNeedReSize && this.parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(Security, false, true);
                }
            };
        }

        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            this._bSeries.DoThemeColorChanged();
            this._dSeries.DoThemeColorChanged();
        }

        /// <summary>
        /// Clears only the computed cache; the series keep drawing their last data until
        /// ClearReDraw or the next GetSeriesData.
        /// </summary>
        public override void ClearDataCache()
        {
            this._bdDic.Clear();
        }

        /// <summary>
        /// Nulling the series data before the base redraw makes sure no stale points stay on
        /// screen.
        /// </summary>
        public override void ClearReDraw()
        {
            //强制清空
            this._bSeries.series_data = null;
            this._dSeries.series_data = null;


            base.ClearReDraw();
        }

        public override void ReCalculateDicData(List<DateTime> sorted_time,
            SortedDictionary<DateTime, Dictionary<Core.Field, FieldValue>> dic)
        {
            #region ZDZB
            // Only times that exist in dic add a close, so cloes_list can be shorter than
            // sorted_time.
            List<double> cloes_list = new List<double>();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime date = sorted_time[i];
                if (dic.ContainsKey(date))
                {
                    cloes_list.Add(dic[date][QuoteFields.close].ValueAsDouble());
                }
            }

            // Output arrays match the input length and are filled in place by formulas.ZDZB with
            // the three current parameters.
            double[] ZDZB_B = new double[cloes_list.Count];
            double[] ZDZB_D = new double[cloes_list.Count];
            formulas.ZDZB(cloes_list.ToArray(), ZDZB_B, ZDZB_D,
                this.list_param[0], this.list_param[1], this.list_param[2]);

            // The cache is rebuilt from scratch on each call, so entries for earlier times are
            // dropped rather than merged.
            this._bdDic.Clear();
            for (int i = 0; i < cloes_list.Count; i++)
            {
                DateTime date = sorted_time[i];

                ZDZBPack pack = new ZDZBPack()
                {
                    BValue = ZDZB_B[i],
                    DValue = ZDZB_D[i],
                };

                this._bdDic[date] = pack;
            }

            #endregion
        }

        /// <summary>
        /// Keys come back in ascending time order because the cache is a SortedDictionary.
        /// </summary>
        public override List<DateTime> GetListDateTime()
        {
            return this._bdDic.Keys.ToList();
        }

        /// <summary>
        /// Walks the visible window starting at the shared plot start index and returns the last
        /// plotted time, or 0001-01-01 if nothing is plotted. For example, with a start of 10, a
        /// visible count of 50 and 55 times, i runs 10..54 and the loop stops at 55. Negative
        /// indices are skipped without ending the loop.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            DateTime last_time = new DateTime(1, 1, 1);

            polyline_series_data data_b = new polyline_series_data();
            polyline_series_data data_d = new polyline_series_data();


            //y轴
            double max = double.MinValue, min = double.MaxValue;

            // Set only when a non-NaN value is found, so the y range is left alone if the window
            // holds only NaN.
            bool is_has = false;

            candle_info info = candle_instance.get_instance().get_candle_info(this.m_group_manager_id);
            var count = this.visible_count(true);
            for (int i = info.m_plot_start_index; i < info.m_plot_start_index + count; i++)
            {
                if (i > sorted_time.Count - 1)
                {
                    break;
                }

                if (i >= 0)
                {
                    DateTime date = sorted_time[i];
                    if (this._bdDic.ContainsKey(date))
                    {
                        last_time = date;
                        // Clamped to index 0, so at the first bar the "before" time is the bar
                        // itself.
                        last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];

                        ZDZBPack pack = this._bdDic[date];

                        // NaN points are still added so both lines keep one point per plotted
                        // time.
                        data_b.points.Add(new polyline_point(pack.BValue, date));
                        data_d.points.Add(new polyline_point(pack.DValue, date));


                        // NaN values are kept out of min/max; otherwise Math.Max/Min would return
                        // NaN and spoil the range.
                        if (!double.IsNaN(pack.BValue))
                        {
                            max = Math.Max(max, pack.BValue);
                            min = Math.Min(min, pack.BValue);
                            is_has = true;
                        }
                        if (!double.IsNaN(pack.DValue))
                        {
                            max = Math.Max(max, pack.DValue);
                            min = Math.Min(min, pack.DValue);
                            is_has = true;
                        }
                    }
                }
            }

            // Bar spacing and width come from the shared candle info so these lines line up with
            // the main chart.
            data_b.stick_interval = data_d.stick_interval = info.interval_width;
            data_b.stick_width = data_d.stick_width = info.point_width;

            this.parent_canvas.axis_x.stick_interval = info.interval_width;
            this.parent_canvas.axis_x.stick_width = info.point_width;
            this.parent_canvas.grid_lines.stick_interval = info.interval_width;
            this.parent_canvas.grid_lines.stick_width = info.point_width;

            //人为分割
            uint count_y_ration = this.get_y_ratios();

            // Both y axes use a base value of 0 and then share the same range.
            this.parent_canvas.axis_y.base_value = 0;
            this.parent_canvas.axis_ya.base_value = 0;

            this.parent_canvas.axes.x_ratios = Misc.average_layout(8);
            this.parent_canvas.axes.y_ratios = Misc.average_layout(count_y_ration);

            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(count_y_ration);
            this.parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);


            // Without any real value the x axis is not cleared and the y ranges keep their
            // previous values.
            if (is_has)
            {
                this.parent_canvas.axis_x.clear();
                this.parent_canvas.axis_y.set_single_range(min, max);
                this.parent_canvas.axis_ya.set_single_range(min, max);
            }

            // Pens come from list_series entries 0 and 1, so the order set in the constructor
            // decides which pen each line gets.
            this._bSeries.series_pen = this.list_series[0].series_pen;
            this._dSeries.series_pen = this.list_series[1].series_pen;

            this._bSeries.series_data = data_b;
            this._dSeries.series_data = data_d;

            return last_time;
        }
        /// <summary>
        /// Updates the title only when both the selected time and the time before it are in the
        /// cache; otherwise the title stays as it was. The up/down mark compares each value with
        /// the one before it.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (this._bdDic.Any())
            {
                DateTime date = select_time;
                if (this._bdDic.TryGetValue(date, out var value) && this._bdDic.TryGetValue(select_before_date, out var before))
                {
                    double tb = this._bdDic[date].BValue;
                    double td = this._bdDic[date].DValue;

                    SeriesMark markb = this.GetSeriesMark(tb,
                        this._bdDic[select_before_date].BValue);
                    SeriesMark markd = this.GetSeriesMark(td,
                        this._bdDic[select_before_date].DValue);

                    var summary = new List<summary_value>();
                    // The header shows the three parameters, e.g. "ZDZB(125,5,20)" with the
                    // defaults.
                    summary.Add(new summary_value("ZDZB(" + this.list_param[0] + "," + this.list_param[1] + "," +
                        this.list_param[2] + ")", BrushKeys.Gray8, SeriesMark.None, "", "", false));
                    if (this.list_series[0].is_show)
                    {
                        // NaN values are shown as SeriesPackDefaultValue instead of being
                        // formatted with PriceDecimal.
                        summary.Add(new summary_value("B:" +
                        (double.IsNaN(tb) ? SeriesPackDefaultValue : (tb.ToString(PriceDecimal))),
                        "kdj.k", markb, this._bSeries.series_pen.Brush.ToString(), "", false));
                    }
                    if (this.list_series[1].is_show)
                    {
                        summary.Add(new summary_value("D:" +
                         (double.IsNaN(td) ? SeriesPackDefaultValue : (td.ToString(PriceDecimal))), "kdj.d", markd,
                        this._dSeries.series_pen.Brush.ToString(), "", false));
                    }
                    this.parent_chart_Widget.FillTitleBarContent(summary, this.GetType(), null);
                }
            }

        }

        /// <summary>
        /// Same content as the title, but as label/value pairs; returns an empty list when either
        /// time is missing from the cache.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (this._bdDic.ContainsKey(date_time) && this._bdDic.ContainsKey(before_time))
            {
                var list = new List<KeyValuePair<string, summary_value>>();

                double tb = this._bdDic[date_time].BValue;
                SeriesMark markb = this.GetSeriesMark(tb,
                    this._bdDic[before_time].BValue);

                double td = this._bdDic[date_time].DValue;
                SeriesMark markd = this.GetSeriesMark(td,
                    this._bdDic[before_time].DValue);

                list.Add(new KeyValuePair<string, summary_value>("ZDZB(" + this.list_param[0] + "," + this.list_param[1] + "," +
                        this.list_param[2] + ")", new summary_value("", BrushKeys.Gray8, SeriesMark.None, "", "", false)));

                if (this.list_series[0].is_show)
                {
                    list.Add(new KeyValuePair<string, summary_value>("B:", new summary_value(
                        double.IsNaN(tb) ? SeriesPackDefaultValue : (tb.ToString(PriceDecimal)),
                       "kdj.k", markb, this._bSeries.series_pen.Brush.ToString(), "", false)));
                }

                if (this.list_series[1].is_show)
                {
                    list.Add(new KeyValuePair<string, summary_value>("D:", new summary_value(
                      double.IsNaN(td) ? SeriesPackDefaultValue : (td.ToString(PriceDecimal)), "kdj.d", markd,
                        this._dSeries.series_pen.Brush.ToString(), "", false)));
                }
                return list;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// The B series is passed to the base as the series used for positioning.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            base.move_to_first_point(is_first, this._bSeries);
        }

        #region 默认值
        /// <summary>
        /// Defaults are 125, 5 and 20, each inside its range in list_min_max (5–250, 1–20, 5–60).
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>()
            {
                //计算周期 125；
                //移动计算周期 5；
                // 移动计算周期 20；
                125,
                5,
                20
            };
        }
        /// <summary>
        /// One show flag per series, in list_series order.
        /// </summary>
        public override List<int> get_default_show()
        {
            return new List<int>()
            {
                1,
                1
            };
        }

        /// <summary>
        /// One color key per series, in list_series order.
        /// </summary>
        public override List<string> get_default_color()
        {
            return new List<string>()
            {
                "7",
                "6",
            };
        }

        /// <summary>
        /// Labels follow the parameter order used by list_param and list_min_max.
        /// </summary>
        public override List<string> get_left_param_name()
        {
            return new List<string>()
            {
                "计算周期",
                "移动计算周期",
                "移动计算周期"
            };
        }

        //最小值，最大值
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            // Returns the shared list itself, not a copy.
            return this.list_min_max;
        }

        /// <summary>
        /// Needs exactly three values, each inside its inclusive range. For example {125, 5, 20}
        /// passes, {125, 0, 20} fails because 0 &lt; 1, and a list of two values fails on Count.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            return load_list_param.Count == 3 &&
                    load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value
                  && load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value
                  && load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value;
        }

        #endregion

        /// <summary>
        /// Only close is requested, which is the one field ReCalculateDicData reads.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return this.request_fields;
        }

        /// <summary>
        /// The setter drops any value, so the name is always "ZDZB".
        /// </summary>
        public override string pack_name { get => "ZDZB"; set { } }
        public override string display_name { get => "ZDZB"; set { } }

        readonly List<QuoteField> request_fields = new List<QuoteField>()
        {
            QuoteFields.close
        };

        readonly List<QuoteField> subscription_fields = new List<QuoteField>()
        {
            QuoteFields.latest
        };

        private polyline_series _bSeries = new polyline_series();
        private polyline_series _dSeries = new polyline_series();

        /// <summary>
        /// Time-sorted cache of computed values, written only by ReCalculateDicData.
        /// </summary>
        private SortedDictionary<DateTime, ZDZBPack> _bdDic = new SortedDictionary<DateTime, ZDZBPack>();

    }

    /// <summary>
    /// Holds the two computed values for one time; either may be NaN, and readers check for that.
    /// </summary>
    class ZDZBPack
    {
        public double BValue; // 值

        public double DValue; // 值
    }

    public static class SeriesMarkExt
    {
        /// <summary>
        /// Returns None if either value is NaN, otherwise Up, Down or Equal. For example, 1.2
        /// against 1.0 gives Up, and 1.0 against 1.0 gives Equal.
        /// </summary>
        public static SeriesMark GetMark(double today, double yesterday)
        {
            if (double.IsNaN(today) || double.IsNaN(yesterday))
            {
                return SeriesMark.None;
            }
            else if (today > yesterday)
            {
                return SeriesMark.Up;
            }
            else if (today < yesterday)
            {
                return SeriesMark.Down;
            }
            else
            {
                return SeriesMark.Equal;
            }

        }

    }

    /// <summary>
    /// Holds a current value with its allowed minimum and maximum.
    /// </summary>
    public class param_struct
    {
        public int cur_param;
        public int max_param;
        public int min_param;

        /// <summary>
        /// Arguments come in the order cur, min, max, which differs from the field order, so
        /// callers must not pass max before min.
        /// </summary>
        public param_struct(int cur, int min, int max)
        {
            this.cur_param = cur;
            this.max_param = max;
            this.min_param = min;
        }
    }
}
