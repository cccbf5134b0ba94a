/*
 * Plots three integer series per minute, zt, dt and fyzzt, from a wrapped JSON reply fetched once
 * for each StartDataFeed call. StartDataFeed lays out the axes and grid, then, if no fetch is
 * running, starts request_volumn_data on a pool thread. That method resolves the trade date,
 * cached per calendar day, and hands it to request_data, whose DoneUI callback parses the reply,
 * sets the axes and raises update_data to swap the new data into the series. The is_thread_finish
 * flag guards against overlapping fetches, and each completion path (success, empty reply, parse
 * error or request failure) sets it back to true. There is no periodic refresh, and StopDataFeed
 * does nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Weldalio.Widgets
{
    public class StrengthPack : SecuritySeriesPack, System.Windows.IWeakEventListener
    {

        /// <summary>
        /// One minute's counts. -1 means the field was absent from the reply, and request_data uses
        /// that to decide what to plot.
        /// </summary>
        private class time_value_struct
        {
            public System.DateTime _time = new System.DateTime(1, 1, 1);
            public int _zt = -1;
            public int _dt = -1;
            public int _fyzzt = -1;
            public int _yzzt = -1;
            public time_value_struct()
            {
                _zt = -1;
                _dt = -1;
                _fyzzt = -1;
                _yzzt = -1;
            }
            public time_value_struct(System.DateTime time, int zt, int dt, int fyzzt, int yzzt)
            {
                _time = time;
                _zt = zt;
                _dt = dt;
                _fyzzt = fyzzt;
                _yzzt = yzzt;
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

        /// <summary>
        /// True while idle. StartDataFeed sets it to false when it launches a fetch, and the reply
        /// callbacks set it back so a later StartDataFeed can fetch again.
        /// </summary>
        private bool is_thread_finish = true;


        public delegate void del_update_data();
        public event del_update_data update_data;

        /// <summary>
        /// Three series, registered with the canvas in the order rise, fyzzt, down.
        /// </summary>
        public polyline_series rise_series = new polyline_series();
        public polyline_series down_series = new polyline_series();
        public polyline_series fyzzt_series = new polyline_series();
        public uint axes_y_ratios = 2;
        public uint axes_x_ratios = 4;
        public uint grid_lines_y_ratios = 2;
        public uint grid_lines_x_ratios = 4;
        /// <summary>
        /// Rebuilt from each accepted reply before the series data is derived from it.
        /// </summary>
        List<time_value_struct> list_time_value = new List<time_value_struct>();

        /// <summary>
        /// request_data assigns new objects here before parsing. A failed parse leaves these empty,
        /// but update_data is not raised, so the series keep showing the previous data.
        /// </summary>
        polyline_series_data trend_series_data = new polyline_series_data();
        polyline_series_data fall_series_data = new polyline_series_data();
        polyline_series_data fyzzt_series_data = new polyline_series_data();

        /// <summary>
        /// Registers the three series and assigns their pens. It then hooks theme changes, sets the
        /// canvas margins and grid layout, and wires the handler that swaps data into the series.
        /// </summary>
        public StrengthPack(ChartWidget chart_navi)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(rise_series, false);
            parent_canvas.add_series(fyzzt_series, false);
            parent_canvas.add_series(down_series, false);

            // QuickPens is read again in ReceiveWeakEvent, so the series take whatever pens it
            // holds after a theme switch.
            rise_series.series_pen = QuickPens.DataRise;
            down_series.series_pen = QuickPens.DataFall;
            fyzzt_series.series_pen = QuickPens.DataWhite;

            ThemeColorEventMananger.AddListener(Theme.current, this);

            parent_canvas.MinWidth = 200;
            parent_canvas.plot_margin_x = 37;
            parent_canvas.plot_margin_y = 0;
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(2);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(2);
            parent_canvas.axis_ya_area_type = AxisAreaLayoutType.hide_axis_ya;

            // Raised from request_data once a reply is fully parsed, so the series switch to
            // complete data in one step.
            update_data +=
                () =>
                {
                    this.rise_series.series_data = trend_series_data;
                    this.down_series.series_data = fall_series_data;
                    this.fyzzt_series.series_data = fyzzt_series_data;
                };
        }



        /// <summary>
        /// 保留接口函数 列幅图使用
        /// </summary>
        /// <returns></returns>
        public Requestor pre_request()
        {
            return null;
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
            // Reassigns pens and redraws. Returning true reports the event as handled to the weak
            // event manager.
            this.rise_series.series_pen = QuickPens.DataRise;
            this.down_series.series_pen = QuickPens.DataFall;
            this.fyzzt_series.series_pen = QuickPens.DataWhite;

            this.parent_canvas.plot_gridlines();
            this.parent_canvas.re_plot_all_serieses();

            return true;
        }

        /// <summary>
        /// Called on each start. It sets base value 0 and the whole-number "F0" format for the y
        /// axis, and sizes the y grid from the current plot height via get_y_ratios.
        /// </summary>
        public override void StartDataFeed()
        {
            //设置正负数
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_y.format_string = "F0";
            parent_canvas.axes.x_ratios = Misc.average_layout(axes_x_ratios);
            grid_lines_y_ratios = get_y_ratios();
            parent_canvas.axes.y_ratios = Misc.average_layout(grid_lines_y_ratios);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(grid_lines_y_ratios);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(grid_lines_x_ratios);
            parent_canvas.grid_lines.plot(null);
            // Skips the fetch while an earlier one is still pending, so repeated starts do not
            // stack requests.
            if (is_thread_finish)
            {
                is_thread_finish = false;
                // The pool thread only sends the requests. Their DoneUI and FailUI callbacks run
                // on the UI thread.
                System.Threading.Tasks.Task.Factory.StartNew(request_volumn_data);
            }
            
        }
        /// <summary>
        /// Cached trade date text, the parsed date, and the day the cache was filled.
        /// request_volumn_data reuses them for the rest of that day.
        /// </summary>
        private string str_trade_date = "";
        private System.DateTime lastest_trade_date = new System.DateTime(1, 1, 1);
        private System.DateTime request_trade_date = new System.DateTime(1, 1, 1);
        public void request_volumn_data()
        {
            // Same refetch rule as before: nothing cached, cached on an earlier day, or not 8
            // characters.
            if (string.IsNullOrEmpty(str_trade_date) ||
                request_trade_date.CompareTo(System.DateTime.Today) != 0 ||
                str_trade_date.Length != 8)
            {
                http_RequestArgs request_trade_day_args = new http_RequestArgs(string.Format("http://sp.quotes-data.example/api/tradeday/get/"));
                Requestor requestor_trade_day = DataService.Current.Provider.SendRequest(request_trade_day_args);
                requestor_trade_day.DoneUI((Requestor a, ReplyData e) =>
                {
                    http_ReplyData reply = e as http_ReplyData;
                    try
                    {
                        GC_Timer_Instance.GetInstance().AddNewRequest(a);
                        //和在沪深股通(个股详情字符串)，按照关键字,直接递归拿日期
                        string temp_result = reply.data;
                        int index = temp_result.IndexOf("\"result\":[\"");
                        if (index > 0)
                        {
                            // Skips the 11 characters of the prefix "result":[" and takes 8 for
                            // yyyyMMdd. Too short a reply throws, and the catch resets the flag.
                            string date = temp_result.Substring(index + 11, 8);
                            if (date.Length == 8)
                            {
                                lastest_trade_date = DateTime.ParseExact(date, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                                str_trade_date = lastest_trade_date.ToString("yyyyMMdd");
                                request_trade_date = DateTime.Today;
                                // request_data now owns the flag, so the return skips the reset
                                // below.
                                request_data(str_trade_date);
                                return;
                            }
                        }
                        // No date was found in the reply, so the fetch ends here and the pack is
                        // idle again.
                        is_thread_finish = true;
                    }
                    catch (Exception)
                    {
                        is_thread_finish = true;
                    }

                });
                // A failed trade-day request also ends the fetch.
                requestor_trade_day.FailUI((Requestor _, FailData e) =>
                {
                    is_thread_finish = true;
                });
            }
            else
            {
                request_data(str_trade_date);
            }
        }

        /// <summary>
        /// Fetches the day's counts. The reply arrives wrapped as fyzzt(...), and the callback
        /// parses it, sets the axes and raises update_data.
        /// </summary>
        private void request_data(string str_Date)
        {
            // Returns without touching is_thread_finish.
            if (string.IsNullOrEmpty(str_Date))
            {
                return;
            }

            http_RequestArgs request_trade_day_args = new http_RequestArgs(string.Format("http://hqstats.quotes-data.example/fyzzt.php?date=" + str_Date));
            Requestor requestor_volumn = DataService.Current.Provider.SendRequest(request_trade_day_args);
            requestor_volumn.DoneUI((Requestor a, ReplyData e) =>
            {
                string data_str = (e as http_ReplyData).data;
                GC_Timer_Instance.GetInstance().AddNewRequest(a);
                // A reply without the wrapper is dropped, and the series keep their current data.
                if (string.IsNullOrEmpty(data_str) || data_str.IndexOf("fyzzt(") < 0)
                {
                    is_thread_finish = true;
                    return;
                }
                trend_series_data = new polyline_series_data();
                fall_series_data = new polyline_series_data();
                fyzzt_series_data = new polyline_series_data();
                list_time_value = new List<time_value_struct>();
                try
                {
                    // Strips the wrapper. For example, fyzzt({"data":{"09:31":{"zt":5}}}); becomes
                    // {"data":{"09:31":{"zt":5}}}.
                    data_str = data_str.Replace("fyzzt(", "");
                    data_str = data_str.Replace("}}});", "}}}");
                    // An empty reply, fyzzt({});, is left as "{});" because "}}});" does not
                    // match. Parsing is skipped, and the axes are still reset with empty series.
                    if (!(data_str == "{});"))
                    {
                        JObject totalObject = JObject.Parse(data_str);
                        // "data" is an object keyed by HH:mm, and each value is an object of named
                        // counts.
                        foreach (JToken o in totalObject["data"].Children())
                        {
                            if (o is JProperty)
                            {
                                JProperty prop = o as JProperty;
                                time_value_struct time_value = new time_value_struct();
                                // A key that is not HH:mm throws, and the whole reply is abandoned
                                // in the catch. A valid key yields that time on the current date.
                                System.DateTime _time = DateTime.ParseExact(prop.Name, "HH:mm", System.Globalization.CultureInfo.CurrentCulture);

                                time_value._time = _time;
                                // Walks the properties of this minute's value object. Names other
                                // than the four below are ignored.
                                foreach (JToken z in o.Children().Children())
                                {
                                    if (z is JProperty)
                                    {
                                        JProperty prop2 = z as JProperty;
                                        string prop_name = prop2.Name;
                                        if (prop_name == "zt")
                                        {
                                            // Text that is not an integer, such as "3.5", makes
                                            // Convert.ToInt32 throw, and the whole reply is
                                            // abandoned.
                                            Int32 zt = Convert.ToInt32(prop2.Value.ToString());
                                            time_value._zt = zt;
                                        }
                                        if (prop_name == "dt")
                                        {
                                            Int32 dt = Convert.ToInt32(prop2.Value.ToString());
                                            time_value._dt = dt;
                                        }
                                        if (prop_name == "yzzt")
                                        {
                                            Int32 yzzt = Convert.ToInt32(prop2.Value.ToString());
                                            time_value._yzzt = yzzt;
                                        }
                                        if (prop_name == "fyzzt")
                                        {
                                            Int32 fyzzt = Convert.ToInt32(prop2.Value.ToString());
                                            time_value._fyzzt = fyzzt;
                                        }
                                    }
                                }
                                list_time_value.Add(time_value);
                            }
                        }
                    }

                    // Only zt and dt set the maximum, so fyzzt values above it are not covered by
                    // the y range.
                    int max_value = 0;
                    foreach (var item in list_time_value)
                    {
                        // A minute is plotted only when both zt and dt were present. fyzzt is
                        // added only where that field was present.
                        if (item._zt != -1 && item._dt != -1)
                        {
                            trend_series_data.points.Add(new polyline_point(item._zt, item._time));
                            fall_series_data.points.Add(new polyline_point(item._dt, item._time));
                            if (item._fyzzt != -1)
                            {
                                fyzzt_series_data.points.Add(new polyline_point(item._fyzzt, item._time));
                            }
                            max_value = Math.Max(max_value, item._zt);
                            max_value = Math.Max(max_value, item._dt);
                        }
                    }

                    string str_today_date = DateTime.Today.ToString("yyyyMMdd");
                    // Sessions are rebuilt for today from four strings, each today's yyyyMMdd
                    // followed by 0930, 1130, 1300 and 1500.
                    Weldalio.Core.TradeTimeSpanCollection timespans = Weldalio.Core.TradeTimeSpanCollectionHelper.FromFieldStrings(new string[] {
                str_today_date + "0930", str_today_date + "1130", str_today_date + "1300", str_today_date + "1500" });
                    parent_canvas.axis_x.set_trading_session_collection(timespans);
                    parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());

                    Int32 min_value = 0;
                    // Rounds the maximum up to a multiple of 10 with integer division. For
                    // example, 23 becomes 30, 30 stays 30, 31 becomes 40, and 0 stays 0.
                    Int32 max_value2 = (max_value + 9) / 10 * 10;
                    parent_canvas.axis_y.set_single_range(min_value, max_value2);

                    // DoneUI already runs on the UI thread, so update_data executes synchronously
                    // here.
                    this.parent_chart_navi.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, this.update_data);
                    is_thread_finish = true;
                    return;
                }
                catch (Exception)
                {
                    is_thread_finish = true;
                }
            });
            requestor_volumn.FailUI((Requestor _, FailData e) =>
            {
                is_thread_finish = true;
            });
        }

        /// <summary>
        /// Same sizing as in the constructor layout: a plot height of 130 gives floor(2.17) * 2 =
        /// 4, and anything under 60 gives 0, which is raised to 1.
        /// </summary>
        public uint get_y_ratios()
        {
            uint value = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (value < 1)
            { value = 1; }
            return value;
        }

        /// <summary>
        /// Empty: a fetch in flight is not cancelled, and its reply still updates the series.
        /// </summary>
        public override void StopDataFeed()
        {
        }

        /// <summary>
        /// Request, reply and push hooks are no-ops returning null.
        /// </summary>
        public Requestor request()
        {
            return null;
        }

        public void on_replied(ReplyData replied)
        {
        }

        /// <summary>
        /// Reads through the series rather than the fields, so it reports data already swapped in,
        /// not a reply still being parsed.
        /// </summary>
        public string get_last_point_value()
        {
            polyline_series_data trend_series_data = rise_series.series_data as polyline_series_data;
            polyline_series_data fall_series_data = down_series.series_data as polyline_series_data;
            polyline_series_data fyzzt_data = fyzzt_series.series_data as polyline_series_data;
            if (trend_series_data != null && fall_series_data != null && trend_series_data.points.Count > 0 && fall_series_data.points.Count > 0)
            {
                // Each displayed series is read at its own last point. The result is "zt|dt|fyzzt",
                // with -1 for fyzzt when it has no points, or "-1|-1|-1" when there is no data.
                polyline_point trend_value_point = trend_series_data.points[trend_series_data.points.Count - 1];
                polyline_point falld_value_point = fall_series_data.points[fall_series_data.points.Count - 1];
                string fyzt_value = "-1";
                if (fyzzt_data != null && fyzzt_data.points.Count > 0)
                {
                    fyzt_value = fyzzt_data.points[fyzzt_data.points.Count - 1].value + "";
                }
                return trend_value_point.value + "|" + falld_value_point.value + "|" + fyzt_value;
            }
            return "-1|-1|-1";
        }

        public Weldalio.Sdk.Subscriptor subscribe()
        {
            return null;
        }

        public void on_pushed(PushData replied)
        {
        }

        /// <summary>
        /// No hover summary is offered: both overloads return null.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            return null;
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            return null;
        }

        public void on_pre_replied(ReplyData pre_replied)
        {
        }
    }
}
