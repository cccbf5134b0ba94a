/*
 * Plots a cumulative large-order money-flow line on a chart canvas from a time/value list that
 * callers assign. The constructor attaches one polyline series to the base pack's canvas, sets
 * margins and a two-by-two grid, and hooks resize and theme-change events to redraw. Data arrives
 * only through the big_trade_series_data setter, which rebuilds the points, the day's trading
 * sessions on the x axis and a symmetric y range. The request, subscription and reply overrides do
 * nothing or return null, so the pack never fetches data itself.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Module.Charting
{
    public class BigTradePack : SecuritySeriesPack, IWeakEventListener
    {

        /// <summary>
        /// Returns a fixed label, and the setter discards any value, so the name cannot be changed
        /// from outside.
        /// </summary>
        public override string pack_name
        {
            get
            {
                return "大单资金";
            }

            set { }
        }

        public override string display_name
        {
            get
            {
                return "大单资金";
            }

            set { }
        }
        private Object lock_obj = new Object();
        /// <summary>
        /// This is the only series the pack draws. It is added to the canvas in the constructor,
        /// and its series_data is replaced each time big_trade_series_data is assigned.
        /// </summary>
        private polyline_series big_trade_series = new polyline_series();
        private polyline_series_data trend_series_data = new polyline_series_data();

        public uint axes_y_ratios = 2;
        public uint axes_x_ratios = 4;
        public uint grid_lines_y_ratios = 2;
        public uint grid_lines_x_ratios = 4;
        /// <summary>
        /// Every resize re-plots all series so the line scales to the new size. The theme listener
        /// goes through a weak event manager, so registering it does not keep the pack alive.
        /// </summary>
        public BigTradePack(ChartWidget chart_navi)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(big_trade_series, false);
            parent_canvas.MinWidth = 200;
            parent_canvas.plot_margin_x = 37;
            parent_canvas.plot_margin_y = 0;
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(2);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(2);
            parent_canvas.axis_ya_area_type = AxisAreaLayoutType.hide_axis_ya;
            parent_canvas.SizeChanged += (sender, e) =>
                {
                    parent_canvas.re_plot_all_serieses();
                };
            ThemeColorEventMananger.AddListener(Theme.current, this);
        }
        /// <summary>
        /// Called when the colour theme changes. Grid lines are redrawn before the series, and
        /// returning true tells the manager the event was handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            parent_canvas.plot_gridlines();
            parent_canvas.re_plot_all_serieses();
            return true;
        }
        /// <summary>
        /// Write-only input. An empty list clears the line by assigning an empty data object and
        /// leaves the axes as they were. Otherwise entries are first copied into a dictionary keyed
        /// by time, so a repeated time keeps only its last value. The date of the last entry in the
        /// list decides which trading day the x axis shows.
        /// </summary>
        public List<KeyValuePair<DateTime, double>> big_trade_series_data
        {
            set
            {
                var series_data = new big_trade_polyline_series_data();
                if (big_trade_series == null)
                {
                    big_trade_series = new polyline_series();
                }
                if (value.Count <= 0)
                {
                    big_trade_series.series_data = series_data;
                    return;
                }
                Dictionary<DateTime, double> big_trade_dic = new Dictionary<DateTime, double>();

                if (big_trade_series == null)
                {// create the series on the first run
                    big_trade_series = new polyline_series();
                    parent_canvas.add_series(big_trade_series, false);
                    big_trade_series.series_pen = QuickPens.boll_mid;
                }
                DateTime my_date_time = new DateTime();
                foreach (KeyValuePair<DateTime, double> item in value)
                {
                    big_trade_dic[item.Key] = item.Value;
                    my_date_time = item.Key;
                }
                double led_x = 0;
                double bottom_l = 0;
                double top_l = 0;
                // Each point is a running total in units of ten thousand, and the highest and
                // lowest totals are tracked. Both trackers start at zero, so zero is always inside
                // the range. Example: values 30000, -50000 and 10000 give points 3, -2 and -1,
                // with top 3 and bottom -2.
                foreach (var item in big_trade_dic)
                {
                    led_x += item.Value / 10000;
                    if (led_x > top_l)
                    {
                        top_l = led_x;
                    }
                    if (led_x < bottom_l)
                    {
                        bottom_l = led_x;
                    }
                    series_data.points.Add(new polyline_point(led_x, item.Key));
                }
                // The x axis is set to two sessions of that date, 09:30 to 11:30 and 13:00 to
                // 15:00.
                String today_date = my_date_time.ToString("yyyyMMdd");
                var time_span = TradeTimeSpanCollection.FromFieldStrings(new string[]{
            today_date+"0930",today_date+"1130",today_date+"1300",today_date+"1500"});
                parent_canvas.axis_x.set_trading_session_collection(time_span);

                // The y range is symmetric around zero and uses the larger magnitude. With top 3
                // and bottom -2 it becomes -3 to 3, which keeps the zero line centred.
                if (Math.Abs(top_l) >= Math.Abs(bottom_l))
                {
                    parent_canvas.axis_y.set_single_range(-Math.Abs(top_l), Math.Abs(top_l));
                }
                else
                {
                    parent_canvas.axis_y.set_single_range(-Math.Abs(bottom_l), Math.Abs(bottom_l));
                }
                // The points are handed to the series only after both axes have been updated.
                big_trade_series.series_data = series_data;
            }
        }
        /// <summary>
        /// 发送预请求
        /// </summary>
        /// <returns></returns>
        public override Requestor pre_request()
        {
            return null;
        }
        public override void StartDataFeed()
        {
        }
        /// <summary>
        /// Computes floor(height / 60) * 2 divisions, with a minimum of 1, so the only odd result
        /// is 1. A 200-high plot area gives floor(3.33) * 2 = 6, and anything under 60 high gives
        /// 1.
        /// </summary>
        public uint get_y_ratios()
        {
            uint ratio_count = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (ratio_count < 1)
                ratio_count = 1;
            return ratio_count;
        }


        public override void StopDataFeed()
        {
        }

        public override Requestor request()
        {
            return null;
        }


        public override void on_replied(ReplyData replied)
        {

        }
        public String get_last_point_value()
        {
            return "-1|-1";
        }
        /// <summary>
        /// 发送订阅的请求，发后就忘，不要管
        /// </summary>
        /// <returns></returns>
        public override Subscriptor subscribe()
        {
            return null;
        }

        public override void on_pushed(PushData replied)
        {
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            return null;
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime date_time_before)
        {
            return null;
        }

        public override void on_pre_replied(ReplyData pre_replied)
        {
        }
    }
    /// <summary>
    /// Holds a current value with its minimum and maximum. The constructor takes them in the order
    /// cur, min, max, which differs from the field order.
    /// </summary>
    public class param_struct
    {
        public int cur_param;
        public int max_param;
        public int min_param;

        public param_struct(int cur, int min, int max)
        {
            cur_param = cur;
            max_param = max;
            min_param = min;
        }
    }
}
