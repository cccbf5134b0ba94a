/*
 * Draws the volume panel of a trend chart as columns, with an auction (bid) column series on the
 * same canvas. On its own it can send a realtime request for transaction volume and a trend
 * request for a chosen day. As a linked member of a chart group, it instead reads the main series'
 * cached pre-request, trend and auction replies through the two update hooks. The pre-request hook
 * sets an initial y range, and the request hook rebuilds the x axis, turns cumulative volume into
 * per-point columns and rescales the y axis. Canvas size and visibility events recompute the y
 * gridline count and redraw.
 */
using Weldalio.Sdk;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;

namespace Module.Charting
{

    public class VolumePack : TrendBasePack
    {
        /// <summary>
        /// When true, the auction series' maximum is included in the y range and auction_max is
        /// taken from the auction data; otherwise auction_max is NaN.
        /// </summary>
        public bool is_need_bid;

        private class time_interval
        {
            private DateTime open_time;
            private DateTime close_time;

            /// <summary>
            /// Both times are parsed at construction, and DateTime.Parse throws on a string it
            /// cannot read.
            /// </summary>
            public time_interval(string open_time_string, string close_time_string)
            {
                this.open_time = DateTime.Parse(open_time_string);
                this.close_time = DateTime.Parse(close_time_string);
            }
        }

        protected Requestor bid_requestor;
        protected Subscriptor bid_subscriptor;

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
            get { return "成交量"; }
        }

        public override string display_name
        {
            get { return "成交量"; }
        }

        /// <summary>
        /// The field getters return these list objects themselves, so a caller that edits a
        /// returned list changes what later requests ask for.
        /// </summary>
        readonly List<Field> pre_request_fields = new List<Field> { QuoteFields.transaction_volume };
        readonly List<Field> request_fields = new List<Field> { QuoteFields.transaction_volume };
        readonly List<Field> subscription_fields = new List<Field> { QuoteFields.transaction_volume };

        /// <summary>
        /// Running total of the previous point while columns are built; it is reset to 0 before
        /// each pass.
        /// </summary>
        private double last_volume;

        private column_series volume_series = new column_series();
        private auction_series bid_series = new auction_series();

        private column_series_data bid_series_data = new column_series_data();
        private column_series_data volume_series_data = new column_series_data();

        public uint grid_line_y_ratio_count = 3;
        public uint grid_line_x_ratio_count = 8;

        public uint axex_x_ratio_count = 8;

        public VolumePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;


            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_y.show_base_zero = true;

            parent_canvas.add_series(volume_series, true);
            parent_canvas.add_series(bid_series, false);

            // 联动参数
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // The auction series takes the y gridline count of 3.
            bid_series.grid_lines_y_ratios = grid_line_y_ratio_count;
            bid_series.type = 1;

            // Becoming visible triggers the gridline recount and redraw only after a size change
            // has been handled at least once while the canvas was visible.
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

        void do_other_request()
        {
        }

        public override void update_pre_request_reply_from_main_series()
        {
            // Auction points are cleared first, so they are already empty if the group or its main
            // series is missing and the method returns early.
            this.bid_series_data.points.Clear();
            GroupGather group_data = null;
            ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group_data);
            if (group_data == null) return;
            if (group_data.main_serise == null)
            {
                return;
            }
            var pre_replied = (group_data.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;


            if (pre_replied != null && pre_replied.Count > 0)
            {
                var quote = pre_replied;
                // The y axis runs from 0 to the main series' pre-request transaction volume until
                // the trend reply arrives.
                parent_canvas.axis_y.set_single_range(0, quote[QuoteFields.transaction_volume].ValueAs<double>());
                cal_y_axis_count();
                parent_canvas.axis_y.format_string = "F0";
                if (!_security.IsBad)
                {
                    // A bad security keeps the current unit scale, because its profile is not
                    // read.
                    parent_canvas.axis_y.unit_scale = _security.profile.volume_unit;
                }
                parent_canvas.axis_x.family = family;
                parent_canvas.axis_ya = volume_series.parent_canvas.axis_y;
                // No auction maximum is set until the trend reply is handled.
                parent_canvas.axis_ya.auction_max = double.NaN;



                parent_canvas.axis_x.show_last = true;

                do_other_request();

            }




        }
        public override void update_request_reply_from_main_series()
        {

            //从主请求中获取并提取结果
            try
            {
                GroupGather group_data = null;
                ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group_data);
                if (group_data == null) return;
                if (group_data.main_serise == null)
                {
                    return;
                }
                var replied = (group_data.main_serise as TrendBasePack).group_trend_data_cache_dic;

                // Auction points are rebuilt before the trend reply is checked, so the y range
                // computed below can include them.
                on_bid_replied((group_data.main_serise as TrendBasePack).group_bid_data_cache_dic);
                var quote_data = replied;

                // A reply that lacks data or data_ex, or has an empty data_ex, leaves both series
                // empty and the y range NaN, and redraws only the gridlines and axes.
                if (quote_data == null || quote_data.data == null || quote_data.data_ex == null || quote_data.data_ex.Count <= 0)
                {

                    bid_series_data.points.Clear();
                    bid_series.series_data = bid_series_data;
                    volume_series_data.points.Clear();
                    volume_series.series_data = volume_series_data;
                    parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                    parent_canvas.plot_gridlines();
                    parent_canvas.plot_axes();
                    return;
                }
                volume_series_data.points.Clear();
                volume_series.series_data = volume_series_data;
                parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                // For a history day that is not the latest, x-axis sessions are built from the
                // reply's own timestamps. Otherwise the scales and multi-day settings are copied
                // from the main series.
                if (this.is_history_trend && !this.is_history_lastest_day)
                {
                    List<DateTime> date_list = new List<DateTime>();
                    foreach (var item in quote_data.data)
                    {
                        date_list.Add(item.date_time);
                    }
                    parent_canvas.axis_x.set_trading_session_collection_by_date_list(date_list);
                    if (date_list.Count > 0)
                    {
                        var temp2 = parent_canvas.axis_x.get_trading_session_collection_list(60);
                        parent_canvas.axes.x_ratios = Misc.convert_to_actual_layout(temp2, parent_canvas.axis_x.get_count() - 1);
                        parent_canvas.grid_lines.x_ratios = Misc.convert_to_actual_layout(temp2, parent_canvas.axis_x.get_count() - 1);
                    }
                }
                else
                {
                    // 查看获得的x轴显示信息，填充到当前的绑定数据中
                    parent_canvas.has_jihe = (group_data.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                    parent_canvas.axis_x.set_scales((group_data.main_serise as TrendBasePack).trend_asix_scales);
                    parent_canvas.axis_x.is_mulity_trend = (group_data.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                    parent_canvas.axis_x.mulity_count = (group_data.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                    if (this.is_history_trend)
                    {
                        var temp1 = parent_canvas.axis_x.get_trading_session_collection_list(60);
                        parent_canvas.axes.x_ratios = Misc.convert_to_actual_layout(temp1, parent_canvas.axis_x.get_count() - 1);
                        parent_canvas.grid_lines.x_ratios = Misc.convert_to_actual_layout(temp1, parent_canvas.axis_x.get_count() - 1);
                    }
                }

                volume_series_data.points.Clear();
                last_volume = 0;
                // transaction_volume is read as a running total, so each column is the difference
                // from the previous point. For example, totals 100, 250 and 400 give columns 100,
                // 150 and 150.
                foreach (var item in quote_data.data)
                {
                    double current_volume = item.field_values[QuoteFields.transaction_volume].ValueAs<double>();
                    double volume = current_volume - last_volume;
                    last_volume = current_volume;
                    double latest = item.field_values[QuoteFields.latest].ValueAs<double>();
                    // By this line last_volume already holds current_volume. When the previous
                    // total was NaN, the column falls back to the point's whole total: NaN
                    // followed by 300 gives 300. A NaN total gives a NaN column, and the next
                    // point then uses its own total.
                    if (!double.IsNaN(current_volume) && double.IsNaN(volume))
                    {
                        volume = last_volume;
                    }
                    // Each column carries the point's latest price along with its volume and time.
                    volume_series_data.points.Add(new column_point(0, volume, item.date_time, latest, ""));
                }

                parent_canvas.axis_y.show_base_zero = false;
                // The lower bound is 0. The upper bound is the tallest volume column, or the
                // tallest auction column when is_need_bid is true and that column is higher.
                parent_canvas.axis_y.set_single_range(0, Math.Max(volume_series_data.get_max(), is_need_bid ? bid_series_data.get_max() : 0));
                parent_canvas.axis_y.auction_max = is_need_bid ? bid_series_data.get_auction_max() : double.NaN;





                // The gridline count follows the x-axis point count set above.
                parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());

                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();
                if (this.is_history_trend)
                {
                    parent_canvas.axis_y.format_string = "F0";
                    if (!_security.IsBad)
                    {
                        parent_canvas.axis_y.unit_scale = _security.profile.volume_unit;
                    }
                    parent_canvas.axis_x.family = family;
                    parent_canvas.axis_ya = volume_series.parent_canvas.axis_y;


                    parent_canvas.axis_x.show_last = true;

                }

                // Series data are assigned last, after the gridlines and axes have been plotted
                // with the new ranges.
                volume_series.series_data = volume_series_data;
                bid_series.series_data = bid_series_data;

            }
            catch
            {

            }


        }

        public override Requestor pre_request()
        {
            // A bad security gets no request, and the caller receives null.
            if (_security.IsBad)
            {
                return null;
            }

            var args = new RealtimeRequestArgs(_security, pre_request_fields);
            return DataService.Current.Provider
                .SendRequest(args);
        }

        void cal_y_axis_count()
        {
            // Gives about one y division per 30 pixels, rounded down to an even count. A height of
            // 200 gives floor(200/2/30)=3, and times 2 that makes 6. Heights under 60 give 0,
            // which is raised to 1.
            uint volume_ratio = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (volume_ratio < 1)
            {
                volume_ratio = 1;
            }
            parent_canvas.axes.y_ratios = Misc.average_layout(volume_ratio);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(volume_ratio);
        }
        /// <summary>
        /// Builds the day argument for a trend request: "0" for the current day, otherwise year,
        /// zero-padded month and zero-padded day. Futures markets treat the latest history day as
        /// current. Other markets compare against DateTime.Today, time part included, so only a
        /// midnight value of today yields "0".
        /// </summary>
        string to_datetime_string(DateTime date)
        {
            if (security.market.IsOneOf(Markets.IndexFuture,
                Markets.ShangHaiFutures,
                Markets.DaLianFutures,
                Markets.ZhengZhouFutures,
                Markets.ForeignFutures)
                )
            {
                if (this.is_history_lastest_day)
                {
                    return "0";
                }
                return ((date.Year.ToString() + date.Month.ToString("00")) + date.Day.ToString("00"));
            }
            else
            {
                if (date == DateTime.Today)
                {
                    return "0";
                }
                return (date.Year.ToString() + date.Month.ToString("00")) + date.Day.ToString("00");
            }
        }

        public override Requestor request()
        {
            if (this.is_history_trend)
            {
                // History mode asks for the day in _history_trend_date; live mode always sends
                // "0".
                var trend_request_args = new TrendRequestArgs(_security, to_datetime_string(this._history_trend_date), request_fields);
                return DataService.Current.Provider.SendRequest(trend_request_args);
            }
            else
            {
                var trend_request_args = new TrendRequestArgs(_security, "0", request_fields);
                return DataService.Current.Provider.SendRequest(trend_request_args);
            }
        }

        public void on_bid_replied(ReplyData replied)
        {
            // A null reply, or one with no items, sets the auction series data to null rather than
            // to an empty set.
            if (replied == null)
            {
                bid_series.series_data = null;
                return;
            }

            bid_series_data.points.Clear();

            // The reply is cast with as, so it is expected to be an AuctionReplyData.
            var quote_data = replied as AuctionReplyData;

            if (quote_data.data.Count <= 0)
            {
                bid_series.series_data = null;
                return;
            }

            foreach (var item in quote_data.data)
            {
                double volume = item.field_values[QuoteFields.latest_transaction_volume].ValueAs<double>();
                double value_buy = item.field_values[QuoteFields.bid_count_2].ValueAs<double>();
                // Missing bid and ask counts are drawn as 0, while a NaN volume is kept as it is.
                if (double.IsNaN(value_buy))
                {
                    value_buy = 0;
                }
                double value_sell = item.field_values[QuoteFields.ask_count_2].ValueAs<double>();
                if (double.IsNaN(value_sell))
                {
                    value_sell = 0;
                }
                bid_series_data.points.Add(new column_point(0, volume, value_buy, value_sell, item.date_time));
            }
        }

        /// <summary>
        /// This pack gives no hover summary for either overload.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x) => null;

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time) => null;

    }

}
