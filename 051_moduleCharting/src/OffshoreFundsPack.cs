/*
 * Draws two polylines on the chart canvas from a per-day JSON file, one from its "hgt" list and
 * one from its "sgt" list, and keeps them refreshed while the chart is visible. start_data_service
 * first resolves the trade date. It fetches the date over HTTP unless it was already fetched
 * today, then request_data opens a timing subscription that pushes the file every 60 seconds to
 * handle_request_data on the UI thread. Each push goes through deal_data, which parses it into new
 * series data, sets the x sessions and y range, and raises update_data to swap the data into the
 * two series. A generation counter lets stop_data_service and newer starts make a late trade-day
 * reply open no subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Controls;
using Module.Charting;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;

namespace Module.Charting
{
    public class OffshoreFundsPack : SecuritySeriesPack, System.Windows.IWeakEventListener
    {
        /// <summary>
        /// One parsed sample: a clock time and its value. NaN marks a value that was missing or did
        /// not parse, and such samples are later left out of the plotted points.
        /// </summary>
        private class time_value_struct
        {
            public System.DateTime _time = new System.DateTime(1, 1, 1);
            public double value = double.NaN;
            public time_value_struct()
            { }
            public time_value_struct(System.DateTime time, double va)
            {
                _time = time;
                value = va;
            }
        }


        public override string pack_name
        {
            get { return "强弱评级"; }
            set { }
        }
        public override string display_name
        {
            get { return "强弱评级"; }
            set { }
        }



        private object lock_obj = new object();
        /// <summary>
        /// The active timing subscription. start_data_service and stop_data_service cancel and
        /// clear it before anything new is requested.
        /// </summary>
        Subscriptor sub_timer;
        /// <summary>
        /// Bumped by every start and stop. A trade-day reply calls request_data only if the
        /// generation it captured still matches, so a reply arriving after a stop or a newer start
        /// is ignored.
        /// </summary>
        private int service_generation = 0;

        /// <summary>
        /// Raw payload of the latest push, stored by handle_request_data and read by deal_data.
        /// </summary>
        private string str_data = "";
        /// <summary>
        /// Cached trade date as yyyyMMdd, together with the day it was fetched. Both decide whether
        /// start_data_service must fetch the date again.
        /// </summary>
        private string str_trade_date = "";
        private System.DateTime request_trade_date = new System.DateTime(1, 1, 1);

        /// <summary>
        /// Raised at the end of deal_data through the dispatcher. The constructor's handler points
        /// the two series at the data objects that are current at that moment.
        /// </summary>
        public delegate void del_update_data();
        public event del_update_data update_data;

        public polyline_series rise_series = new polyline_series();
        public polyline_series down_series = new polyline_series();
        public uint axes_y_ratios = 2;
        public uint axes_x_ratios = 4;
        public uint grid_lines_y_ratios = 2;
        public uint grid_lines_x_ratios = 4;
        List<time_value_struct> list_hgt_time_value = new List<time_value_struct>();
        List<time_value_struct> list_sgt_time_value = new List<time_value_struct>();

        /// <summary>
        /// deal_data replaces these with new objects rather than clearing them, so the series keep
        /// drawing the previous objects until update_data reassigns them.
        /// </summary>
        polyline_series_data trend_series_data = new polyline_series_data();
        polyline_series_data fall_series_data = new polyline_series_data();

        /// <summary>
        /// Registers the two series with the inherited canvas and gives them palette pens. It then
        /// sets the canvas margins and grid layout, hooks resize and theme changes, and wires the
        /// update_data handler.
        /// </summary>
        public OffshoreFundsPack(ChartWidget chart_navi)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(rise_series, false);
            parent_canvas.add_series(down_series, false);

            // The pens come from palette slots 4 and 6. ReceiveWeakEvent rebuilds them from the
            // same slots, so the colours follow the current theme.
            rise_series.series_pen = new Pen(Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(4)), 1);
            down_series.series_pen = new Pen(Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(6)), 1);

            parent_canvas.MinWidth = 200;
            parent_canvas.plot_margin_x = 37;
            parent_canvas.plot_margin_y = 0;
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(2);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(2);
            parent_canvas.axis_ya_area_type = AxisAreaLayoutType.hide_axis_ya;

            // 这一行非常重要
            parent_canvas.SizeChanged +=
                (System.Object sender, SizeChangedEventArgs e) =>
                {
                    // Recomputes every series against the new canvas size.
                    parent_canvas.re_plot_all_serieses();
                };

            // Registers through a weak event manager, so a theme change reaches ReceiveWeakEvent.
            ThemeColorEventMananger.AddListener(Theme.current, this);

            update_data +=
                () =>
                {
                    this.rise_series.series_data = trend_series_data;
                    this.down_series.series_data = fall_series_data;
                };
        }

        /// <summary>
        /// 主题改变事件
        /// </summary>
        /// <param name="managerType"></param>
        /// <param name="source"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            // Rebuilds both pens from the theme that is now current, then redraws the grid and
            // series. Returning true reports the event as handled to the weak event manager.
            this.rise_series.series_pen = new Pen(Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(4)), 1);
            this.down_series.series_pen = new Pen(Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(6)), 1);

            this.parent_canvas.plot_gridlines();
            this.parent_canvas.re_plot_all_serieses();

            return true;
        }

        public void start_data_service()
        {
            // Captured before any asynchronous work, so the reply below can tell whether a stop or
            // restart happened meanwhile.
            int generation = ++service_generation;
            if (sub_timer != null)
            {
                sub_timer.Cancel();
                sub_timer = null;
            }

            // The date is fetched again when nothing is cached, when it was fetched on an earlier
            // day, or when the cached text is not 8 characters. For example, a date cached
            // yesterday forces a new request.
            if (string.IsNullOrEmpty(str_trade_date) ||
                request_trade_date.CompareTo(System.DateTime.Today) != 0 ||
                str_trade_date.Length != 8)
            {
                http_RequestArgs request_trade_day_args = new http_RequestArgs(string.Format("http://sp.quotes-data.example/api/tradeday/get/"));
                DataService.Current.Provider.SendRequest(request_trade_day_args).DoneUI((Requestor a, ReplyData e) =>
                {
                    http_ReplyData reply = e as http_ReplyData;
                    try
                    {
                        GC_Timer_Instance.GetInstance().AddNewRequest(a);
                        //和在沪深股通(个股详情字符串)，按照关键字,直接递归拿日期
                        string temp_result = reply.data;
                        // The test is > 0, so a match at the very start of the reply is treated
                        // like no match.
                        int index = temp_result.IndexOf("\"result\":[\"");
                        if (index > 0)
                        {
                            // 11 is the length of the searched prefix "result":[" and 8 is the
                            // length of a yyyyMMdd date. If fewer than 8 characters follow,
                            // Substring throws and the catch below logs it.
                            string date = temp_result.Substring(index + 11, 8);
                            if (date.Length == 8)
                            {
                                // ParseExact rejects text that is not a valid yyyyMMdd date. The
                                // throw is logged and the cache stays as it was.
                                DateTime datetime = DateTime.ParseExact(date, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                                str_trade_date = datetime.ToString("yyyyMMdd");
                                request_trade_date = DateTime.Today;
                                // Only the latest start may open the subscription.
                                if (generation == service_generation)
                                {
                                    request_data(str_trade_date);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Weldalio.Core.Protocols.Logger.Info(ex.Message + " - " + ex.StackTrace, true);
                    }
                });
            }
            else
            {
                // The date cached today is reused, so no HTTP request is made.
                request_data(str_trade_date);
            }
        }

        /// <summary>
        /// Runs on the UI thread once per timer tick. A hidden chart stops the feed, and a change
        /// of calendar day restarts it so the trade date is fetched again.
        /// </summary>
        private void handle_request_data(Subscriptor sender, PushData data)
        {
            if (this.parent_chart_navi.IsVisible == false)
            {
                stop_data_service();
                return;
            }

            // Once midnight passes, request_trade_date is no longer today. Stop followed by start
            // then takes the refetch branch in start_data_service.
            if (request_trade_date.CompareTo(System.DateTime.Today) != 0)
            {
                stop_data_service();
                if (this.parent_chart_navi.IsVisible == true)
                {
                    start_data_service();
                }
                return;
            }

            try
            {
                // The push payload is read dynamically, so an unexpected shape throws here and
                // that tick is dropped and logged.
                str_data = ((dynamic)data).request_ReplyData.data;
                deal_data();
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Info(ex.Message + " - " + ex.StackTrace, true);
            }
        }


        /// <summary>
        /// Builds the file path from the yyyyMMdd date and subscribes with a 60 * 1000 ms (60 s)
        /// interval. Pushes are delivered to handle_request_data on the UI thread.
        /// </summary>
        private void request_data(string str_Date)
        {
            InfoServerFileRequestArgs request_24h_args = new InfoServerFileRequestArgs(string.Format("/zx/freeclient/homepage/hsgtdata/" + str_Date + ".json"));
            TimingRequestSubscriptionArgs timer_args = new TimingRequestSubscriptionArgs("沪港通盘面定时器", request_24h_args, 60 * 1000);
            sub_timer = DataService.Current.Provider.SendSubscription(timer_args);
            sub_timer.SetPushHandlerByUiThread(handle_request_data);
        }

        /// <summary>
        /// Incrementing the generation also voids any trade-day reply still in flight.
        /// </summary>
        public void stop_data_service()
        {
            service_generation++;
            if (sub_timer != null)
            {
                sub_timer.Cancel();
                sub_timer = null;
            }
        }


        /// <summary>
        /// 数据发生改变后强制刷新
        /// </summary>
        private void deal_data()
        {

            // Both bounds start at 0, so the y range always includes 0. For example, values
            // between 3.2 and 7.8 give a range of 0 to 8.
            double max_value = 0;
            double min_value = 0;

            // The "sgt" check only gates parsing. Without it, the old series objects are kept, and
            // the axes are reset below to their range.
            if (!string.IsNullOrEmpty(str_data) && str_data.IndexOf("sgt") >= 0)
            {
                trend_series_data = new polyline_series_data();
                fall_series_data = new polyline_series_data();
                list_hgt_time_value = new List<time_value_struct>();
                list_sgt_time_value = new List<time_value_struct>();

                // Points are copied only after both lists parse, so a failure in either list
                // leaves both new series empty for that tick.
                try
                {
                    JObject totalObject = JObject.Parse(str_data);
                    // Expects an "hgt" object whose "data" array holds items with "time" and
                    // "value". A missing key throws and is swallowed by the empty catch.
                    foreach (JToken o in totalObject["hgt"]["data"].Children())
                    {
                        time_value_struct time_value = new time_value_struct();
                        var time = o["time"];
                        var value = o["value"];
                        string str_time = time.ToString();
                        // "HH:mm" carries no date, so ParseExact puts the time on the current
                        // date. This matches the sessions built below for today.
                        time_value._time = System.DateTime.ParseExact(str_time, "HH:mm", System.Globalization.CultureInfo.CurrentCulture);
                        double parsed;
                        // A missing value, or one that does not parse as a number in the current
                        // culture, becomes NaN instead of throwing.
                        time_value.value = value != null && double.TryParse(value.ToString(), out parsed) ? parsed : double.NaN;
                        list_hgt_time_value.Add(time_value);
                    }
                    foreach (JToken o in totalObject["sgt"]["data"].Children())
                    {
                        time_value_struct time_value = new time_value_struct();
                        var time = o["time"];
                        var value = o["value"];
                        string str_time = time.ToString();
                        time_value._time = System.DateTime.ParseExact(str_time, "HH:mm", System.Globalization.CultureInfo.CurrentCulture);
                        double parsed;
                        time_value.value = value != null && double.TryParse(value.ToString(), out parsed) ? parsed : double.NaN;
                        list_sgt_time_value.Add(time_value);
                    }
                    foreach (var item in list_hgt_time_value)
                    {
                        if (!double.IsNaN(item.value))
                        {
                            trend_series_data.points.Add(new polyline_point(item.value, item._time));
                        }
                    }
                    foreach (var item in list_sgt_time_value)
                    {
                        if (!double.IsNaN(item.value))
                        {
                            fall_series_data.points.Add(new polyline_point(item.value, item._time));
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // The range covers both series together, so they share one y scale.
            foreach (var point in trend_series_data.points.Concat(fall_series_data.points))
            {
                max_value = Math.Max(max_value, point.value);
                min_value = Math.Min(min_value, point.value);
            }

            string str_today_date = DateTime.Today.ToString("yyyyMMdd");
            // Sessions are rebuilt on every tick from four strings, each made of today's yyyyMMdd
            // followed by 0910, 1130, 1300 and 1500.
            TradeTimeSpanCollection timespans = TradeTimeSpanCollection.FromFieldStrings(new string[] {
                str_today_date + "0910", str_today_date + "1130", str_today_date + "1300", str_today_date + "1500" });
            parent_canvas.axis_x.set_trading_session_collection(timespans);
            // Must follow set_trading_session_collection, because the grid's axis count is read
            // from the axis just configured.
            parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());

            // Widens to whole numbers. For example, a min of -2.3 and a max of 5.1 give an axis
            // from -3 to 6.
            double final_min_value = Math.Floor(min_value);
            double final_max_value = Math.Ceiling(max_value);
            parent_canvas.axis_y.set_single_range(final_min_value, final_max_value);

            // deal_data already runs on the UI thread here, so this invokes update_data
            // synchronously at Send priority.
            this.parent_chart_navi.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, this.update_data);

        }

        /// <summary>
        /// Returns null. Data arrives through start_data_service's subscription instead.
        /// </summary>
        public override Requestor pre_request()
        {
            return null;
        }

        public override void StartDataFeed()
        {
            // The trade-day request is issued on the UI thread. Its reply comes back through
            // DoneUI.
            this.parent_chart_navi.Dispatcher.BeginInvoke(new Action(start_data_service));
        }

        public uint get_y_ratios()
        {
            // Half the plot height is divided by 30 and floored, then doubled, with a minimum of
            // 1. A height of 200 gives floor(3.33) * 2 = 6, and a height of 50 gives 0, which is
            // raised to 1.
            uint value = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (value < 1)
            { value = 1; }
            return value;
        }

        public override void StopDataFeed()
        {
            stop_data_service();
        }

        /// <summary>
        /// The base request, reply and push hooks are left as no-ops that return null.
        /// </summary>
        public override Requestor request()
        {
            return null;
        }

        public override void on_replied(ReplyData replied)
        {
        }

        /// <summary>
        /// Reads the series' current data rather than the fields, so it reports what update_data
        /// last swapped in. The result is "rise|down", or "-1|-1" when either series is empty.
        /// </summary>
        public string get_last_point_value()
        {
            polyline_series_data trend_series_data = rise_series.series_data as polyline_series_data;
            polyline_series_data fall_series_data = down_series.series_data as polyline_series_data;
            if (trend_series_data != null && fall_series_data != null && trend_series_data.points.Count > 0 && fall_series_data.points.Count > 0)
            {
                polyline_point trend_value_point = trend_series_data.points.Last();
                polyline_point falld_value_point = fall_series_data.points.Last();
                return trend_value_point.value + "|" + falld_value_point.value;
            }
            return "-1|-1";
        }

        public override Weldalio.Sdk.Subscriptor subscribe()
        {
            return null;
        }

        public override void on_pushed(PushData replied)
        {
        }

        /// <summary>
        /// No hover summary is offered: both overloads return null.
        /// </summary>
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
}
