/*
 * Draws a per-interval volume column chart in a sub-pane of a grouped intraday trend chart, using
 * data cached by the group's main series. The two main-series update methods find the group
 * through m_group_manager_id. They read the pre-request cache to scale the y-axis and the trend
 * reply cache to rebuild the columns, turning each cumulative volume into its difference from the
 * previous value. Each rebuild also refills position_dic, a time-sorted map of those per-interval
 * volumes. The title-bar and summary methods read that map back for the time under the mouse or
 * for the latest time. The summary overload that takes a mouse position stores it in pre_mouse_x,
 * which UpdateTitleData later reuses to locate the same time.
 */
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class TASVolumePack : TrendBasePack
    {

        public bool is_need_bid = false;

        public override string display_name
        {
            get => "TAS成交量";
            // The setter discards any assigned value, so the name always reads back as the fixed
            // label.
            set { }
        }
        public override string pack_name
        {
            get => "TAS成交量";
            set { }
        }


        #region Get_Request_Fields
        /// <summary>
        /// Empty, so this pack asks for nothing before the main request; the y-axis bound comes
        /// from the main series' pre-request cache instead.
        /// </summary>
        readonly List<QuoteField> pre_request_fields = new List<QuoteField>() { };

        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }


        /// <summary>
        /// Only the cumulative volume field is requested; the per-interval volume drawn on the
        /// chart is derived from it in update_request_reply_from_main_series.
        /// </summary>
        readonly List<Field> request_fields = new List<Field>()
        {
           QuoteFields.QZXCJL
        };
        readonly List<Field> subscription_fields = new List<Field>()
        {
            QuoteFields.QZXCJL,
        };

        public override List<Field> get_request_fields()
        {
            return request_fields;
        }
        #endregion


        /// <summary>
        /// Maps each bar time to that bar's derived volume, not the cumulative value; the sorted
        /// keys make the last entry the latest bar, which the title and summary fallbacks rely on.
        /// </summary>
        SortedDictionary<DateTime, qzx_item_data> position_dic = new SortedDictionary<DateTime, qzx_item_data>();
        column_series volume_series = new column_series();
        /// <summary>
        /// The same data object is cleared, refilled and reassigned to volume_series on every
        /// rebuild, so points never accumulate across updates.
        /// </summary>
        column_series_data volume_series_data = new column_series_data();

        public TASVolumePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_y.show_base_zero = true;
            // The series is added to the canvas here, so the canvas owns it before any data
            // arrives; later updates only swap its series_data.
            parent_canvas.add_series(volume_series, true);
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // On resize the number of y-axis divisions is recomputed from the new plot height,
            // then everything is redrawn; hidden canvases skip both and catch up on the next
            // visible resize or data update.
            this.parent_canvas.SizeChanged += (object sender, SizeChangedEventArgs e) =>
            {
                if (this.parent_canvas.IsVisible == true)
                {
                    cal_y_axis_count();
                    this.parent_canvas.re_plot_all_serieses();
                }
            };
        }


        public override void ClearPoints()
        {
            volume_series_data.points.Clear();
        }

        public uint grid_line_y_ratio_count = 3;
        public uint grid_line_x_ratio_count = 8;
        public uint axex_x_ratio_count = 8;

        /// <summary>
        /// Scales the y-axis from the group's cached pre-request values before the trend points
        /// arrive; it does nothing when the group id is unknown, the group has no main series, or
        /// the cache is empty.
        /// </summary>
        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {

            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GroupGather group_gather))
            {
                if (group_gather.main_serise == null)
                {
                    return;
                }
                Dictionary<Field, FieldValue> fields_value = (group_gather.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
                if (fields_value != null && fields_value.Count > 0)
                {
                    // The cached cumulative volume becomes the upper bound, giving the axis a
                    // range of 0 to that total until the points replace it.
                    parent_canvas.axis_y.set_single_range(0, fields_value[QuoteFields.QZXCJL].ValueAsDouble());

                    cal_y_axis_count();

                    parent_canvas.axis_y.format_string = "F0";

                    if (_security.IsNullOrBad() == false)
                    {
                        // Axis labels are scaled by the market's shares-per-unit only when the
                        // security is usable; otherwise the previous unit_scale stays.
                        parent_canvas.axis_y.unit_scale = _security.Market.Info.ShareCountPerUnit;
                    }

                    parent_canvas.axis_x.family = family;
                    parent_canvas.axis_ya = volume_series.parent_canvas.axis_y;
                    parent_canvas.axis_ya.auction_max = double.NaN;
                    parent_canvas.axis_x.show_last = true;
                }

            }
        }

        /// <summary>
        /// Rebuilds the columns from the main series' cached trend reply. Any exception thrown
        /// inside ends the update without reporting, and the canvas and position_dic keep whatever
        /// state had been reached.
        /// </summary>
        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            try
            {
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GroupGather group_gather))
                {
                    if (group_gather.main_serise == null) { return; }
                    TrendReplyData reply_data = (group_gather.main_serise as TrendBasePack).group_trend_data_cache_dic;
                    // Cleared before the emptiness check, so an empty reply also leaves the title
                    // bar and summaries with no data to show.
                    position_dic.Clear();
                    if (reply_data == null || reply_data.data == null || reply_data.data_ex == null || reply_data.data_ex.Count <= 0)
                    {
                        volume_series_data.points.Clear();
                        // Edit mode wraps the series swap and the range reset, and finally
                        // guarantees EndEditMode runs even if either throws.
                        this.parent_canvas.BeginEditMode();
                        try
                        {
                            volume_series.series_data = volume_series_data;
                            parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                        }
                        finally
                        {
                            this.parent_canvas.EndEditMode();
                        }
                        UpdateTitleData();
                        return;
                    }

                    this.volume_series_data.points.Clear();
                    volume_series.series_data = volume_series_data;

                    this.parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);

                    // The jihe flags and the multi-day axis settings are copied from the main
                    // series cast as TrendAndMaPack, so this pane's x layout matches the main
                    // chart.
                    this.parent_canvas.has_jihe = (group_gather.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                    this.parent_canvas.has_kcb_jihe = (group_gather.main_serise as TrendAndMaPack).parent_canvas.has_kcb_jihe;

                    this.parent_canvas.axis_x.set_scales((group_gather.main_serise as TrendBasePack).trend_asix_scales);
                    this.parent_canvas.axis_x.is_mulity_trend = (group_gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                    this.parent_canvas.axis_x.mulity_count = (group_gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                    // Trading-session breaks are applied only for a single-day trend; in multi-day
                    // mode the scales copied above define the axis.
                    if (this.parent_canvas.axis_x.is_mulity_trend == false || this.parent_canvas.axis_x.mulity_count == 1)
                    {
                        this.parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);
                    }

                    volume_series_data.points.Clear();
                    // Resetting to 0 makes the first bar's volume equal its full cumulative value;
                    // e.g. cumulative 100, 250, 260 gives columns 100, 150, 10.
                    last_volume = 0;
                    foreach (TrendReplyDataItem data_item in reply_data.data)
                    {
                        data_item.field_values.TryGetValue(QuoteFields.QZXCJL, out FieldValue quote_volume_fv);
                        double quote_volume = quote_volume_fv.ValueAsDouble();
                        double volume = quote_volume - last_volume;
                        last_volume = quote_volume;
                        double latest_value = data_item.field_values[QuoteFields.latest].ValueAsDouble();

                        // If the previous cumulative value was NaN, the difference is NaN;
                        // last_volume already holds the current value, so the bar takes the whole
                        // cumulative figure. For example, NaN then 500 gives a column of 500.
                        if (double.IsNaN(quote_volume) == false && double.IsNaN(volume))
                        {
                            volume = last_volume;
                        }

                        this.volume_series_data.points.Add(new column_point(0, volume, data_item.date_time, latest_value, ""));

                        qzx_item_data item_data = new qzx_item_data
                        {
                            position = volume
                        };
                        // Dictionary.Add throws on a repeated bar time; the outer catch absorbs
                        // it, so the columns and map keep only the bars processed before the
                        // repeat.
                        position_dic.Add(data_item.date_time, item_data);
                    }
                    this.parent_canvas.axis_y.show_base_zero = false;
                    // The range runs from 0 to the largest column, clamped to at least 0; e.g. a
                    // maximum of -20 still yields the range 0 to 0.
                    this.parent_canvas.axis_y.set_single_range(0, Math.Max(volume_series_data.get_max(), 0));
                    this.parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());
                    this.parent_canvas.BeginEditMode();
                    try
                    {
                        this.volume_series.series_data = volume_series_data;
                    }
                    finally
                    {
                        this.parent_canvas.EndEditMode();
                    }
                    UpdateTitleData();
                }
            }
            catch
            {
            }
        }

        #region Other
        /// <summary>
        /// Picks an even number of y divisions, roughly one per 30 pixels of plot height, applied
        /// identically to the axis labels and the grid lines.
        /// </summary>
        private void cal_y_axis_count()
        {
            // Example: a height of 200 gives floor(200 / 2 / 30) = 3, times 2 = 6 divisions; a
            // height of 50 gives 0 and is clamped to 1 below.
            uint y_New_Count = ((uint)Math.Floor(this.parent_canvas.plot_area.Height / 2 / 30)) * 2;
            if (y_New_Count < 1)
            {
                y_New_Count = 1;
            }
            this.parent_canvas.axes.y_ratios = Misc.average_layout(y_New_Count);
            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_New_Count);
        }

        /// <summary>
        /// Fills the chart group's title bar with the volume at the last mouse position, or at the
        /// latest bar when that position does not fall on a stored time. Exceptions are swallowed,
        /// leaving the title bar unchanged.
        /// </summary>
        public void UpdateTitleData()
        {
            try
            {
                ChartGroupWidget chartparent = Sdk.Helpers.get_nearest_parent_with_type<ChartGroupWidget>(this.parent_chart_navi);
                // Converts the stored mouse x into a 0..1 ratio across the plot area by removing
                // the widths of the jihe area and the y-axis area that sit to its left.
                double pos_ratio = (pre_mouse_x - this.parent_canvas.jihe_area.Width - this.parent_canvas.axis_y_area.Width) / this.parent_canvas.plot_area.Width;
                // While the cross line is shown, the title bar is left to that mode and not
                // overwritten here.
                if (chartparent.menu_is_show_cross_line)
                {
                    return;
                }
                List<summary_value> badge_content = new List<summary_value>
                {
                    new summary_value("TAS成交量 ", BrushKeys.Gray8, SeriesMark.none, "", "", false)
                };

                if (this.position_dic.ContainsKey(this.parent_canvas.axis_x.ratio_to_value(pos_ratio)))
                {
                    DateTime date_start = this.parent_canvas.axis_x.ratio_to_value(pos_ratio);

                    int value_index = this.parent_canvas.axis_x.value_to_index(date_start);
                    // The comparison bar is the previous axis index, clamped to 0; at index 0 both
                    // times can coincide, giving no up or down mark.
                    value_index = value_index - 1 >= 0 ? value_index - 1 : 0;
                    DateTime date_end = this.parent_canvas.axis_x.index_to_value(value_index);

                    if (this.position_dic.ContainsKey(date_start) == false || this.position_dic.ContainsKey(date_end) == false)
                    {
                        return;
                    }

                    double position = this.position_dic[date_start].position;

                    double before_position = this.position_dic[date_end].position;

                    SeriesMark symbol = SeriesMark.none;

                    if (position > before_position)
                    {
                        symbol = SeriesMark.up;
                    }
                    else if (position < before_position)
                    {
                        symbol = SeriesMark.down;
                    }

                    double qkspos = this.position_dic[date_start].position;
                    // A value equal to double.MinValue stops here without filling the title bar;
                    // NaN is shown as 0 instead.
                    if (qkspos == double.MinValue)
                    {
                        return;
                    }
                    if (double.IsNaN(qkspos))
                    {
                        qkspos = 0;
                    }
                    // This branch formats with the default ToString, while the latest-bar branch
                    // below uses "F0", so fractional volumes can appear differently in the two
                    // cases.
                    badge_content.Add(new summary_value("总量:" + qkspos.ToString(), "kdj.j", symbol));

                    chartparent.FillTitleBarContent(badge_content, this.GetType());
                }
                else
                {
                    // With an empty map nothing is added, and the title bar receives only the
                    // label entry.
                    if (this.position_dic.Any())
                    {
                        List<DateTime> list_key = this.position_dic.Keys.ToList();
                        DateTime key = list_key[list_key.Count - 1];
                        int value_index = this.parent_canvas.axis_x.value_to_index(key);
                        value_index = value_index - 1 >= 0 ? value_index - 1 : 0;
                        DateTime Before_key = this.parent_canvas.axis_x.index_to_value(value_index);

                        if (this.position_dic.ContainsKey(key) == false || this.position_dic.ContainsKey(Before_key) == false)
                        {
                            return;
                        }

                        double position = this.position_dic[key].position;

                        double before_position = this.position_dic[Before_key].position;

                        SeriesMark symbol = SeriesMark.none;

                        if (position > before_position)
                        {
                            symbol = SeriesMark.up;
                        }
                        else if (position < before_position)
                        {
                            symbol = SeriesMark.down;
                        }

                        double qkspos = this.position_dic[key].position;
                        if (qkspos == double.MinValue)
                        {
                            return;
                        }
                        if (double.IsNaN(qkspos))
                        {
                            qkspos = 0;
                        }
                        badge_content.Add(new summary_value("总量:" + qkspos.ToString("F0"), "kdj.j", symbol));
                    }
                    chartparent.FillTitleBarContent(badge_content, this.GetType());
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 副图保存当前Appear

        //副图保存当前Appear,传入X轴位置,返回所有参数
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            double Pos_ratio = (mouse_x - this.parent_canvas.jihe_area.Width - this.parent_canvas.axis_y_area.Width) / this.parent_canvas.plot_area.Width;
            DateTime date_start = this.parent_canvas.axis_x.ratio_to_value(Pos_ratio);

            // A cursor outside the stored times falls back to the latest bar; with an empty map
            // the unmatched time is passed on and the overload returns an empty list.
            if (this.position_dic.ContainsKey(date_start) == false && this.position_dic.Count != 0)
            {
                date_start = this.position_dic.Last().Key;
            }

            int value_index = this.parent_canvas.axis_x.value_to_index(date_start);
            value_index = value_index - 1 > 0 ? value_index - 1 : 0;
            DateTime date_end = this.parent_canvas.axis_x.index_to_value(value_index);

            return summary_from_position(date_start, date_end);
        }
        /// <summary>
        /// Returns a label pair plus the volume at date_time, marked up or down against
        /// before_date_time; both times must be stored, otherwise the result is an empty list.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (this.position_dic.ContainsKey(date_time) && this.position_dic.ContainsKey(before_date_time))
            {
                double position = this.position_dic[date_time].position;

                double before_position = this.position_dic[before_date_time].position;

                SeriesMark symbol = SeriesMark.none;

                if (position > before_position)
                {
                    symbol = SeriesMark.up;
                }
                else if (position < before_position)
                {
                    symbol = SeriesMark.down;
                }


                double qkspos = this.position_dic[date_time].position;
                if (qkspos == double.MinValue)
                {
                    // The double.MinValue value yields an empty list, matching the title-bar rule
                    // that shows nothing for it.
                    return new List<KeyValuePair<string, summary_value>>();
                }
                if (double.IsNaN(qkspos))
                {
                    qkspos = 0;
                }
                KeyValuePair<string, summary_value> trans_summary = new KeyValuePair<string, summary_value>("总量:", new summary_value(qkspos.ToString("F0"), "kdj.j", symbol));
                return new List<KeyValuePair<string, summary_value>>()
                {
                    new KeyValuePair<string, summary_value>("TAS成交量 " ,new summary_value("",BrushKeys.Gray8,SeriesMark.none)),
                    trans_summary
                };
            }
            else
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
        }

        #endregion

        #region 保存设置接口
        //返回List<int>类型,公式的参数集合,与get_list_min_max里的内容对应,供修改参数对话框初始化.
        public override List<int> get_default_param()
        {
            // One default parameter of 1, although LIST_MIN_MAX below declares no ranges and
            // is_param_correct accepts any list.
            return new List<int>
            {
                1
            };
        }

        public override List<int> get_default_show()
        {
            return new List<int>
            {
                1
            };
        }

        //返回设置指标颜色列表,供指标选色接口初始化颜色.
        public override List<string> get_default_color()
        {
            return new List<string>
            {
                "15"
            };
        }

        //返回List<KeyValuePair<int,int>>,指标参数名与对应的取值范围.
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return LIST_MIN_MAX;
        }
        /// <summary>
        /// Empty, so the parameter dialog receives no name and range pairs for this pack.
        /// </summary>
        readonly List<KeyValuePair<int, int>> LIST_MIN_MAX = new List<KeyValuePair<int, int>>();


        //返回参数名称.
        public override List<string> get_left_param_name()
        {
            return new List<string>()
            {
              ""
            };
        }
        //类型安全校验参数是否正确
        public override bool is_param_correct(List<int> load_list_param)
        {
            // Every parameter list is accepted, including null or empty ones.
            return true;
        }

        #endregion

        #region 私有变量和函数
        /// <summary>
        /// Holds an open and a close time parsed from text in the constructor.
        /// </summary>
        private class time_interval
        {
            private DateTime open_time;
            private DateTime close_time;
            public time_interval(string open_time_string, string close_time_string)
            {
                // DateTime.Parse uses the current culture and throws FormatException on text it
                // cannot parse.
                this.open_time = DateTime.Parse(open_time_string);
                this.close_time = DateTime.Parse(close_time_string);
            }
        }


        /// <summary>
        /// Carries the previous bar's cumulative volume between loop iterations of a rebuild; it is
        /// reset to 0 at the start of each rebuild.
        /// </summary>
        double last_volume = 0;

        #endregion

    }
}
