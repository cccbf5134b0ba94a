/*
 * Draws traded volume as columns under a time-trend chart. As a standalone pack it sends its own
 * realtime pre-request and a trend request for today or a chosen history day. As a non-main member
 * of a chart group it copies from the main pack instead. The pre-request cache sets the y ceiling,
 * and the trend reply supplies one column per data point along with the main pack's x-axis scales
 * and multi-day settings. Resize and visibility handlers recompute the y division count from the
 * plot height and re-plot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Weldalio.Sdk;
using System.Windows;
using Weldalio.Core;
using Module.Charting.Indicators;
using Weldalio.Sdk.Quotes;

namespace Module.Charting
{
    public class TradeVolumePack : TradeTrendBasePack
    {



        public bool is_need_bid;
        protected Requestor bid_requestor;
        protected Subscriptor bid_subscriptor;
        private double last_volume = 0;
        public override List<Field> get_pre_request_fields()
        {
            return pre_request_fields;
        }
        public override List<Field> get_request_fields()
        {
            return request_fields;
        }


        public override string pack_name
        {
            get
            {
                return "成交量";
            }
        }

        public override string display_name
        {
            get
            {
                return "成交量";
            }
        }

        /// <summary>
        /// Each list names only transaction_volume, and the get_*_fields overrides return these
        /// same list objects.
        /// </summary>
        private readonly List<Field> pre_request_fields = new List<Field> { QuoteFields.transaction_volume };
        private readonly List<Field> request_fields = new List<Field> { QuoteFields.transaction_volume };
        private readonly List<Field> subscription_fields = new List<Field> { QuoteFields.transaction_volume };
        /// <summary>
        /// This is the single column series the pack draws. ClearSeries and
        /// update_request_reply_from_main_series refill volume_series_data and assign it again.
        /// </summary>
        private column_series volume_series = new column_series();
        private column_series_data volume_series_data = new column_series_data();

        public uint grid_line_y_ratio_count = 3;
        public uint grid_line_x_ratio_count = 8;
        public uint axex_x_ratio_count = 8;
        /// <summary>
        /// With the default arguments the pack is outside any group (id -1), which the base
        /// StartDataFeed treats as ungrouped.
        /// </summary>
        public TradeVolumePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_y.show_base_zero = true;
            parent_canvas.axis_x.family = chart_family.trend_trade_time_space;
            parent_canvas.add_series(volume_series, true);
            parent_canvas.ranctange.brush = QuickBrushes.HighLight;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            volume_series.family = chart_family.trend_trade_time_space;
            // This local flag is shared by both handlers. Showing the canvas triggers a recount
            // and re-plot only after a resize has happened while it was visible, so layout waits
            // until the canvas has been sized.
            bool is_size_init = false;
            parent_canvas.IsVisibleChanged += (sender, e) =>
            {
                if (is_size_init && (bool)e.NewValue)
                {

                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                }
            };

            parent_canvas.SizeChanged += (sender, e) =>
                {
                    if (parent_canvas.IsVisible)
                    {
                        cal_y_axis_count();
                        parent_canvas.re_plot_all_serieses();
                        is_size_init = true;
                    }
                };
        }
        /// <summary>
        /// The data object is assigned again after clearing so that the series receives its emptied
        /// points.
        /// </summary>
        public void ClearSeries()
        {
            volume_series_data.points.Clear();
            volume_series.series_data = volume_series_data;
        }
        /// <summary>
        /// Returns without changes if the group id is unknown, the group has no main pack, or the
        /// main pack's cache is null or empty. Otherwise the y range runs from 0 to the cached
        /// transaction_volume value, which the cache must contain. The volume_unit scaling is
        /// applied only when the security is valid.
        /// </summary>
        public override void update_pre_request_reply_from_main_series()
        {

            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise == null)
                {
                    return;
                }
                var pre_request = (gather.main_serise as TradeTrendBasePack).group_trend_pre_request_cache_dic;
                if (pre_request != null && pre_request.Count > 0)
                {
                    var pre_replied_unique_data = pre_request;
                    parent_canvas.axis_y.set_single_range(0, pre_replied_unique_data[QuoteFields.transaction_volume].ValueAs<double>());
                    cal_y_axis_count();
                    parent_canvas.axis_y.format_string = "F0";
                    if (!_security.IsBad)
                        parent_canvas.axis_y.unit_scale = _security.profile.volume_unit;
                    parent_canvas.axis_x.family = family;
                    parent_canvas.axis_ya = volume_series.parent_canvas.axis_y;
                    parent_canvas.axis_x.show_last = true;
                }
            }
        }
        //不跟随partent改变
        public void ResetAxisWidthSesssion(TradeTimeSpanCollection trade_time_spans)
        {
            // An empty collection is replaced by a fixed default of four boundaries, a morning and
            // an afternoon session on one day.
            if (trade_time_spans.Count <= 0)
                trade_time_spans = TradeTimeSpanCollection.FromFieldStrings(new string[] {
            "201707050915","201707051130","201707051300","201707051500"});

            // Passes an empty date list together with the sessions. Gridlines and axes are redrawn
            // right away because this method changes no series data.
            parent_canvas.axis_x.set_trading_session_collection_by_date_list_in_supertrade(new List<DateTime>(), trade_time_spans);

            parent_canvas.plot_gridlines();
            parent_canvas.plot_axes();
        }
        /// <summary>
        /// Rebuilds every column from the main pack's trend reply. Returns without touching the
        /// series if the group, the main pack or the reply data is missing or empty.
        /// </summary>
        public override void update_request_reply_from_main_series()
        {
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise == null)
                {
                    return;
                }
                var replied_unique_data = (gather.main_serise as TradeTrendBasePack).group_trend_data_cache_dic;
                if (replied_unique_data == null || replied_unique_data.data == null || replied_unique_data.data == null || replied_unique_data.data.Count <= 0)
                {
                    return;
                }

                // The columns are cleared, the y range is reset to NaN and the axes are redrawn
                // first, so nothing from an earlier reply stays on screen while the new points are
                // built.
                volume_series_data.points.Clear();
                volume_series.series_data = volume_series_data;
                parent_canvas.axis_y.set_single_range(Double.NaN, Double.NaN);

                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();

                // The x axis copies the main pack's scales and multi-day flags so the columns line
                // up under the main chart. At this point the main pack must be a
                // TradeTrendAndMaPack.
                parent_canvas.axis_x.set_trading_session_collection_by_date_list(gather.main_serise.parent_canvas.axis_x.get_scales());
                parent_canvas.axis_x.is_mulity_trend = (gather.main_serise as TradeTrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                parent_canvas.axis_x.mulity_count = (gather.main_serise as TradeTrendAndMaPack).parent_canvas.axis_x.mulity_count;

                volume_series_data.points.Clear();
                last_volume = 0;
                foreach (var pair in replied_unique_data.data)
                {
                    double volume = pair.Item2[QuoteFields.latest_transaction_volume].ValueAs<double>();
                    double latest = pair.Item2[QuoteFields.latest].ValueAs<double>();
                    // A missing or negative volume becomes 0 so that every time point keeps a
                    // column. Each point also stores the latest price for its time.
                    if (Double.IsNaN(volume) || volume < 0)
                    {
                        volume = 0.0f;
                    }
                    volume_series_data.points.Add(new column_point(0.0, volume, pair.Item1, latest, ""));
                }
                parent_canvas.axis_y.show_base_zero = false;
                // The y range runs from 0 to the largest volume and never goes below 0. Example:
                // volumes 120, NaN and -5 become 120, 0 and 0, giving a range of 0 to 120.
                parent_canvas.axis_y.set_single_range(0, Math.Max(volume_series_data.get_max(), 0));
                // In a history-trend view the axis also gets whole-number labels, the security's
                // volume unit and the x family, just as the pre-request path sets them.
                if (is_history_trend)
                {
                    parent_canvas.axis_y.format_string = "F0";
                    if (!_security.IsBad)
                        parent_canvas.axis_y.unit_scale = _security.profile.volume_unit;
                    parent_canvas.axis_x.family = family;
                    parent_canvas.axis_ya = volume_series.parent_canvas.axis_y;

                    parent_canvas.axis_x.show_last = true;
                }

                volume_series.series_data = volume_series_data;
            }
        }
        /// <summary>
        /// Skipped for an invalid security. Otherwise it asks for a realtime snapshot of
        /// transaction_volume only.
        /// </summary>
        public override Requestor pre_request()
        {
            if (_security.IsBad)
            {
                return null;
            }

            RealtimeRequestArgs m_args = new RealtimeRequestArgs(_security, pre_request_fields);
            return DataService.Current.Provider.SendRequest(m_args);
        }

        /// <summary>
        /// Uses the same rule as above: floor(height / 60) * 2 divisions with a minimum of 1,
        /// applied to both the axis labels and the gridlines. A 300-high plot area gives 10.
        /// </summary>
        private void cal_y_axis_count()
        {
            uint ratio_count = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (ratio_count < 1)
                ratio_count = 1;
            parent_canvas.axes.y_ratios = Misc.average_layout(ratio_count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(ratio_count);
        }

        /// <summary>
        /// Today maps to "0", the same code request() sends in live mode. Any other date becomes
        /// yyyyMMdd, with month and day padded to two digits.
        /// </summary>
        private string to_datetime_string(DateTime date)
        {
            if (date == DateTime.Today)
            {
                return "0";
            }
            return date.Year.ToString() + date.Month.ToString("00") + date.Day.ToString("00");
        }
        /// <summary>
        /// DateTime.Parse throws FormatException for a string it cannot read, so construction fails
        /// on bad input.
        /// </summary>
        class time_interval
        {
            DateTime open_time;
            DateTime close_time;

            public time_interval(String open_time_string, String close_time_string)
            {
                open_time = DateTime.Parse(open_time_string);
                close_time = DateTime.Parse(close_time_string);
            }
        }
        /// <summary>
        /// History mode requests the trend for _history_trend_date, converted by
        /// to_datetime_string. Live mode sends "0", the code that to_datetime_string gives for
        /// today.
        /// </summary>
        public override Requestor request()
        {
            if (is_history_trend)//获得某一天的微观走势
            {

                TrendRequestArgs args = new TrendRequestArgs(_security, to_datetime_string(_history_trend_date), request_fields);
                return DataService.Current.Provider.SendRequest(args);
            }
            else
            {
                TrendRequestArgs args = new TrendRequestArgs(_security, "0", request_fields);
                return DataService.Current.Provider.SendRequest(args);
            }

        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            return null;
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            return null;
        }
    }
}
