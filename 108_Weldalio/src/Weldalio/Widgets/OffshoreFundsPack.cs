/*
 * Polls a JSON document once a minute and draws two intraday polylines from it: the "hgt" values
 * in rise_series and the "sgt" values in down_series. StartDataFeed stops any running timer and
 * runs start_data_service on a task. That method resolves an eight-digit trade date from an HTTP
 * reply, once per calendar day, and passes it to request_data, which starts a repeating 60-second
 * timer and also makes one request at once. Each reply goes through handle_hsgt_reponse into
 * deal_data, which rebuilds the point lists under lock_obj, sets the x sessions and the y range,
 * and then invokes update_data on the dispatcher so the series pick up the new data objects.
 * StopDataFeed, or a reply arriving while the chart is hidden, stops the timer.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Automation;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Timers;
using System.Text.Json;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI;

using ReplyData = Weldalio.Core.ReplyData;

namespace Weldalio.Widgets
{
    public class OffshoreFundsPack : SecuritySeriesPack
    {
        /// <summary>
        /// Created again by every request_data call; null means no polling is active.
        /// </summary>
        private System.Timers.Timer hsgtdata_timer;

        public override string pack_name { get { return "境外资金"; } set { } }
        public override string display_name { get { return "境外资金"; } set { } }

        /// <summary>
        /// The default instance has time DateTime(1,1,1) and a NaN value. deal_data drops NaN
        /// entries when it builds the series.
        /// </summary>
        private class time_value_struct
        {
            public DateTime _time = new DateTime(1, 1, 1);
            public double value = double.NaN;
            public time_value_struct()
            {
            }

            public time_value_struct(DateTime time,double va)
            {
                _time = time;
                value = va;
            }
        }
        /// <summary>
        /// Guards the point lists and series data objects shared by deal_data, which runs on timer
        /// threads, and StopDataFeed.
        /// </summary>
        object lock_obj = new object();

        /// <summary>
        /// Raw text of the most recent reply. handle_hsgt_reponse sets it and deal_data parses it.
        /// </summary>
        string str_data = "";
        /// <summary>
        /// The cached date string goes into the request path. request_trade_date records the day it
        /// was fetched, so the date is fetched again once the calendar day changes.
        /// </summary>
        string str_trade_date = "";
        DateTime request_trade_date = new DateTime(1, 1, 1);
        public polyline_series rise_series = new polyline_series();
        public polyline_series down_series = new polyline_series();
        public uint axes_y_ratios = 2;
        public uint axes_x_ratios = 4;
        public uint grid_lines_y_ratios = 2;
        public uint grid_lines_x_ratios = 4;

        List<time_value_struct> list_hgt_time_value = new List<time_value_struct>();
        List<time_value_struct> list_sgt_time_value = new List<time_value_struct>();
        /// <summary>
        /// deal_data replaces these two objects rather than clearing them, so the series only show
        /// the new points after update_data reassigns series_data.
        /// </summary>
        polyline_series_data trend_series_data = new polyline_series_data();
        polyline_series_data fall_series_data = new polyline_series_data();

        public OffshoreFundsPack(ChartWidget chart_navi) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(rise_series, false);
            parent_canvas.add_series(down_series, false);
            rise_series.series_pen = Theme.Pens.MakePen(Sdk.Controls.IndexedPalette.IndexToBrushKey(4));
            down_series.series_pen = Theme.Pens.MakePen(Sdk.Controls.IndexedPalette.IndexToBrushKey(6));
            this.parent_canvas.MinWidth = 200;
            parent_canvas.plot_margin_x = 37;
            parent_canvas.plot_margin_y = 0;
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(2);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(2);
            parent_canvas.axis_ya_area_type = AxisAreaLayoutType.hide_axis_ya;
            // Resize re-plots every series. Errors are logged rather than rethrown, because they
            // would otherwise escape from a UI event handler.
            parent_canvas.SizeChanged += (object sender, SizeChangedEventArgs e) =>
            {
                try
                {
                    parent_canvas.re_plot_all_serieses();
                }
                catch (Exception ex)
                {
                    Logger.Info(ex.Message + " - " + ex.StackTrace, true);
                }

            };

            // deal_data raises this on the chart's dispatcher, so the series switch to the newly
            // built data objects on the UI thread.
            this.update_data += () =>
            {
                rise_series.series_data = trend_series_data;
                down_series.series_data = fall_series_data;
            };
        }

        /// <summary>
        /// The pens are built from the current theme, so they must be remade and the series
        /// re-plotted after the theme changes.
        /// </summary>
        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            rise_series.series_pen = Theme.Pens.MakePen(Sdk.Controls.IndexedPalette.IndexToBrushKey(4));
            down_series.series_pen = Theme.Pens.MakePen(Sdk.Controls.IndexedPalette.IndexToBrushKey(6));
            parent_canvas.re_plot_all_serieses();
        }

        public async void start_data_service()
        {
            if (hsgtdata_timer != null)
            {
                hsgtdata_timer.Stop();
                hsgtdata_timer = null;
            }
            // The date is fetched again when none is cached, when it was fetched on an earlier
            // day, or when it is not eight characters long. For example, if request_trade_date is
            // yesterday, CompareTo against today is non-zero and a new fetch follows.
            if (string.IsNullOrEmpty(str_trade_date) || request_trade_date.CompareTo(DateTime.Today.Date) != 0 || str_trade_date.Length != 8)
            {
                var str_ret = await Globals.HttpGetStringAsync("http://sp.10jqka.com.cn/api/tradeday/get/", false);
                try
                {
                    // nPos + 11 steps past the eleven characters of the marker, so the Substring
                    // takes the eight characters that follow it. A reply too short for that
                    // throws, and the catch below logs it.
                    var nPos = str_ret.IndexOf("\"result\":[\"");
                    if (nPos > 0)
                    {
                        var str_date = str_ret.Substring(nPos + 11, 8);
                        if (str_date.Length == 8)
                        {

                            // ParseExact throws on a malformed date. The catch below logs
                            // that, so no timer is started and the chart stays empty until the
                            // next StartDataFeed.
                            DateTime dateTime = DateTime.ParseExact(str_date, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                            // Formatting the parsed date again stores a normalized yyyyMMdd
                            // string. The length check at the top of the method relies on that.
                            str_trade_date = dateTime.ToString("yyyyMMdd");
                            request_trade_date = DateTime.Today;
                            // Returning here skips the catch path. If the reply has no
                            // result marker, the method ends without requesting data or starting a
                            // timer.
                            request_data(str_trade_date);
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Info(ex.Message + " - " + ex.StackTrace, true);
                }
            }
            else
            {
                // The same day's cached date is reused, so no HTTP call is made.
                request_data(str_trade_date);
            }

        }

        /// <summary>
        /// The visibility check comes first. A reply that arrives after the chart is hidden stops
        /// polling and is discarded without being parsed.
        /// </summary>
        void handle_hsgt_reponse(InfoServerFileReplyData reply_data)
        {
            if (!parent_chart_navi.IsVisible)
            {
                stop_data_service();
                return;
            }
            try
            {
                str_data = reply_data.data;
                deal_data();
            }
            catch (Exception e)
            {
                Logger.Info(e.Message + " - " + e.StackTrace, true);
                return;
            }
        }

        /// <summary>
        /// Replaces any existing timer, so calling this twice never leaves two timers polling.
        /// </summary>
        async void request_data(string str_date)
        {
            if (hsgtdata_timer != null)
            {
                hsgtdata_timer.Stop();
                hsgtdata_timer = null;
            }

            // The interval is 60 × 1000 ms, one minute. With AutoReset the timer keeps firing, and
            // each Elapsed runs on a thread-pool thread and requests the same date.
            hsgtdata_timer = new System.Timers.Timer(60 * 1000);
            hsgtdata_timer.Elapsed += async (object sender, ElapsedEventArgs e) =>
            {
                await async_requestAsync(str_date);
            };
            hsgtdata_timer.AutoReset = true;
            hsgtdata_timer.Enabled = true;
            // Setting Enabled already starts the timer. The Stop/Start pair restarts its interval
            // count.
            hsgtdata_timer.Stop();
            hsgtdata_timer.Start();
            // One request is made at once, so the chart fills without waiting for the first timer
            // tick.
            await async_requestAsync(str_date);
        }


        /// <summary>
        /// Fetches the file for the given date, wraps the raw result into InfoServerFileReplyData
        /// on a worker task, and hands the wrapped result to handle_hsgt_reponse.
        /// </summary>
        private async Task async_requestAsync(string str_date)
        {
            var t = await NewProtocol.DataCenter.RequestInfoServerFileV2("/zx/freeclient/homepage/hsgtdata/" + str_date + ".json");
            var reply = await Task.Run<InfoServerFileReplyData>(() =>
            {
                return new InfoServerFileReplyData(t);
            });
            handle_hsgt_reponse(reply);
        }
        /// <summary>
        /// Can be called repeatedly; it does nothing once the timer is null.
        /// </summary>
        public void stop_data_service()
        {
            if (hsgtdata_timer != null)
            {
                hsgtdata_timer.Stop();
                hsgtdata_timer = null;
            }
        }

        public event del_update_data update_data;
        public delegate void del_update_data();

        private void deal_data()
        {

            // Both extremes start at 0, so the y range always includes zero. If every point lies
            // between 12.3 and 45.6, the range becomes 0 to 46.
            double data_hgt_avg_max = 0;
            double data_hgt_avg_min = 0;
            lock (lock_obj)
            {
            // A reply without "sgt" is not parsed. The previous series data stay, and the axes
            // below are still recomputed from them.
            if (!string.IsNullOrEmpty(str_data) && str_data.IndexOf("sgt") >= 0)
            {
                trend_series_data = new polyline_series_data();
                fall_series_data = new polyline_series_data();
                list_hgt_time_value = new List<time_value_struct>();
                list_sgt_time_value = new List<time_value_struct>();

                // Points are added only after both lists are fully parsed. Any exception therefore
                // leaves both new series data objects empty, and the exception is swallowed.
                try
                {
                    using JsonDocument document = JsonDocument.Parse(str_data);
                    JsonElement root = document.RootElement;
                    JsonElement result_element = root.GetProperty("hgt");
                    JsonElement data_element = result_element.GetProperty("data");
                    // "data" is read as a JSON object. Each property value must carry "time" and
                    // "value"; the property names themselves are ignored.
                    foreach (var timePoint in data_element.EnumerateObject())
                    {
                        var time_value = new time_value_struct();
                        result_element = timePoint.Value;
                        JsonElement time_element = result_element.GetProperty("time");
                        result_element = timePoint.Value;
                        JsonElement value_element = result_element.GetProperty("value");

                        string str_date_temp = time_element.ToString();
                        // An "HH:mm" string with no date part parses to that time on the current
                        // date. This lines up with the session times built from DateTime.Today
                        // below.
                        time_value._time = DateTime.ParseExact(str_date_temp, "HH:mm", System.Globalization.CultureInfo.CurrentCulture);
                        // A value that is not numeric becomes NaN and is left out of the series.
                        time_value.value = double.TryParse(value_element.ToString(), out double parsed_value) ? parsed_value : double.NaN;

                        list_hgt_time_value.Add(time_value);
                    }
                    result_element = root.GetProperty("sgt");
                    data_element = result_element.GetProperty("data");
                    foreach (var timePoint in data_element.EnumerateObject())
                    {
                        var time_value = new time_value_struct();
                        result_element = timePoint.Value;
                        JsonElement time_element = result_element.GetProperty("time");
                        result_element = timePoint.Value;
                        JsonElement value_element = result_element.GetProperty("value");

                        string str_date_temp = time_element.ToString();
                        time_value._time = DateTime.ParseExact(str_date_temp, "HH:mm", System.Globalization.CultureInfo.CurrentCulture);
                        time_value.value = double.TryParse(value_element.ToString(), out double parsed_value) ? parsed_value : double.NaN;

                        list_sgt_time_value.Add(time_value);
                    }

                    foreach (var time_value in list_hgt_time_value)
                    {
                        if (!double.IsNaN(time_value.value))
                        {
                            trend_series_data.points.Add(new polyline_point(time_value.value, time_value._time));
                        }
                    }

                    foreach (var time_value in list_sgt_time_value)
                    {
                        if (!double.IsNaN(time_value.value))
                        {
                            fall_series_data.points.Add(new polyline_point(time_value.value, time_value._time));
                        }
                    }
                }
                catch (Exception e)
                {

                }

            }
            // The min and max are taken over the points of both series together, so both lines
            // share one y scale.
            foreach (var point in trend_series_data.points.Concat(fall_series_data.points))
            {
                data_hgt_avg_max = Math.Max(data_hgt_avg_max, point.value);
                data_hgt_avg_min = Math.Min(data_hgt_avg_min, point.value);
            }
            }
      
            // The x axis sessions are built from today's date joined with four hhmm strings. They
            // are fixed and do not depend on the reply.
            var str_date = DateTime.Today.ToString("yyyyMMdd");
            var scale_times = TradeTimeSpanCollectionHelper.FromFieldStrings(new string[]
            {
                str_date+"0910",
                str_date+"1130",
                str_date+"1300",
                str_date+"1500",
            });
            parent_canvas.axis_x.set_trading_session_collection(scale_times);
            parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());


            // The extremes are widened to whole numbers: a min of -3.2 and a max of 45.6 give a
            // range of -4 to 46.
            var ymin = Math.Floor(data_hgt_avg_min);
            var ymax = Math.Ceiling(data_hgt_avg_max);
            parent_canvas.axis_y.set_single_range(ymin, ymax);
            // Invoke with Send priority blocks the timer thread until update_data has run on the
            // UI thread.
            parent_chart_navi.Dispatcher.Invoke(DispatcherPriority.Send, update_data);
        }

        /// <summary>
        /// Stopping first ensures the old timer is gone before the new date lookup starts.
        /// </summary>
        public override void StartDataFeed()
        {
            stop_data_service();
            Task.Factory.StartNew(start_data_service);
        }
        /// <summary>
        /// Halves the plot height, counts whole 30-pixel bands in that half, and doubles the count,
        /// so the result is even. A height of 200 gives 100 / 30 → 3 → 6. Any height under 60 gives
        /// 0, which is raised to 1.
        /// </summary>
        public uint get_y_ratios()
        {
            uint ratio = (uint)Math.Floor((parent_canvas.plot_area.Height / 2) / 30) * 2;
            if (ratio < 1)
            {
                ratio = 1;
            }
            return ratio;
        }

        /// <summary>
        /// Polling always stops. Points are cleared only when the chart is hidden, so a visible
        /// chart keeps its last lines.
        /// </summary>
        public override void StopDataFeed()
        {
            stop_data_service();
            if (!parent_chart_navi.IsVisible)
            {
                lock (lock_obj)
                {
                trend_series_data.points.Clear();
                fall_series_data.points.Clear();
                list_hgt_time_value.Clear();
                list_sgt_time_value.Clear();
                }
            }

        }

        public void on_replied(ReplyData replied)
        {

        }

        /// <summary>
        /// Returns the last rise and down values as "rise|down". It returns "-1|-1" when either
        /// series has no points or its data is not polyline_series_data.
        /// </summary>
        public string get_last_point_value()
        {
            polyline_series_data pl_data = rise_series.series_data as polyline_series_data;
            polyline_series_data fall_data = down_series.series_data as polyline_series_data;
            if (pl_data != null && fall_data != null && pl_data.points.Count > 0 && fall_data.points.Count > 0)
            {
                try
                {
                    var v_item = pl_data.points.Last();
                    var v_fall = fall_data.points.Last();
                    return v_item.value.ToString() + "|" + v_fall.value.ToString();
                }
                catch (Exception e) { }
            }
            return "-1|-1";
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {            
            return null;
        }
        public override List<KeyValuePair<string, Sdk.summary_value>> summary_from_position(DateTime date_time, DateTime date_time_before)
        {
            return null;
        }
        public  void on_pre_replied(ReplyData pre_replied)
        {
            
        }
    }
}
