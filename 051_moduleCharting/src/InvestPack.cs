/*
 * Fetches one snapshot of comma-separated counts over HTTP and draws it as nine columns on a
 * volume-family canvas. StartDataFeed starts request_volumn_data on a pool thread only while
 * is_thread_finish is true, so a call made during a running fetch is skipped. The reply text is
 * cut between its wrapper markers and split on commas. Fields 0 to 20 are folded into nine column
 * values and three totals, and the new series data is handed to replot_canvas through the
 * dispatcher. The other request, subscription and summary overrides return null or do nothing.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Quotes;
using System;
using System.Threading.Tasks;
using System.Windows;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;
using System.Collections.Concurrent;
using System.Windows.Controls;
using System.Collections.Generic;

namespace Module.Charting
{
    public class InvestPack : SecuritySeriesPack
    {
        /// <summary>
        /// Sum of columns 5 to 8 from the last successful parse, truncated to int. It is reported
        /// first by get_last_point_value.
        /// </summary>
        public int total_rise_count = 0;
        /// <summary>
        /// Column 4 alone, which is field 10. It is reported last by get_last_point_value.
        /// </summary>
        public int total_ping_count = 0;
        /// <summary>
        /// Sum of columns 0 to 3. It is reported between the rise and ping counts.
        /// </summary>
        public int total_down_count = 0;
        /// <summary>
        /// The setter discards any value, so the name stays fixed.
        /// </summary>
        public override string pack_name
        {
            get { return "投资风向"; }
            set { }
        }
        public override string display_name
        {
            get { return "投资风向"; }
            set { }
        }
        /// <summary>
        /// The only series in the pane. It holds all nine columns, and its data is replaced whole
        /// on each successful parse.
        /// </summary>
        column_series volume_series = new column_series();
        /// <summary>
        /// 请求数据是否已经完成
        /// </summary>
        bool is_thread_finish = true;
    
        /// <summary>
        /// Sets a fixed layout before any data arrives: a hidden y axis with the empty range 0..0,
        /// eight x slots, and a replot on every resize.
        /// </summary>
        public InvestPack(ChartWidget chart_navi)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(volume_series, false);
            parent_canvas.axis_x.clear();
            parent_canvas.MinWidth = 200;
            parent_canvas.plot_margin_x = 37;
            parent_canvas.plot_margin_y = 0;
            parent_canvas.axis_ya_area_type = Weldalio.Sdk.AxisAreaLayoutType.hide_axis_ya;
            // Stays 0..0 until a reply sets the real range in request_volumn_data.
            parent_canvas.axis_y.set_single_range(0, 0);
            parent_canvas.axes.y_ratios = Misc.average_layout(2);
            parent_canvas.axis_y.format_string = "F0";
            parent_canvas.axis_y.unit_scale = 1;

            // Eight x divisions match the 00:00 to 00:08 span set per reply, giving one division
            // per minute gap between the nine columns.
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(2);
            parent_canvas.axis_x.family = chart_family.volume;
            volume_series.family = Weldalio.Sdk.chart_family.volume;
            parent_canvas.SizeChanged += delegate
            {
                parent_canvas.re_plot_all_serieses();
            };

        }

        /// <summary>
        /// No pre-request is made, and the reply hooks below are empty, so data comes only through
        /// StartDataFeed.
        /// </summary>
        public override Requestor pre_request()
        {
            return null;
        }

        public override void on_pre_replied(ReplyData pre_replied)
        {

        }
        /// <summary>
        /// Gives an even division count, one pair per 60 pixels of plot height, with a floor of 1.
        /// Example: a height of 150 gives floor(150/2/30) = 2, times 2 = 4, and a height under 60
        /// gives 0, raised to 1.
        /// </summary>
        public uint get_y_ratios()
        {
            uint y_count = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30.0) * 2;
            if (y_count < 1)
                y_count = 1;
            return y_count;
        }
        public override void on_replied(ReplyData replied)
        {

        }
        /// <summary>
        /// Joins the totals as rise|down|ping, e.g. 1200|800|50. They are 0 until a reply has
        /// parsed.
        /// </summary>
        public string get_last_point_value()
        {
            return total_rise_count.ToString() + "|" + total_down_count.ToString()+ "|" + total_ping_count.ToString();
        }
        public override Subscriptor subscribe()
        {
            return null;
        }
        /// <summary>
        /// A call made while the previous fetch has not reset is_thread_finish does nothing.
        /// </summary>
        public override void StartDataFeed()
        {
            if (is_thread_finish)
            {
                is_thread_finish = false;
                Task.Factory.StartNew(request_volumn_data);
            }
        }
        /// <summary>
        /// 请求各种涨跌数量数据
        /// </summary>
        public void request_volumn_data()
        {
            string url_volume = @"http://hqstats.10jqka.com.cn/?market=USHA;USZA&datatype=zhangfustats_detail&callback=zhangfustats&date=0";
            var cmd = new Weldalio.Sdk.Quotes.http_RequestArgs(url_volume);
            var requestor = Weldalio.Sdk.DataService.Current.Provider.SendRequest(cmd);
            requestor.DoneUI((r, e) =>
            {
                string data = (e as http_ReplyData).data;
                // The requestor is handed to the GC_Timer_Instance singleton before any check, so
                // it is passed on even when the data is rejected.
                GC_Timer_Instance.GetInstance().AddNewRequest(r);
                // Each early return resets the flag so that the next StartDataFeed can fetch
                // again.
                if (string.IsNullOrEmpty(data) || data.Length < 12)
                {
                    is_thread_finish = true;
                    return;
                }
                // IndexOf returns -1 when the marker is missing, which makes begin_index 13; the
                // check below treats anything under 14 as a missing "zhangfustats([" prefix.
                int begin_index = data.IndexOf("zhangfustats([") + 14;
                // This is the first "])" anywhere in the text. If it lies before the opening
                // marker, the length is not positive and the reply is dropped.
                int end_index = data.IndexOf("])");
                if (end_index < 0 || begin_index < 14 || (end_index - begin_index) <= 0)
                {
                    is_thread_finish = true;
                    return;
                }
                // Keeps only the comma list inside the brackets, e.g. zhangfustats([3,5,7]) yields
                // 3,5,7.
                data = data.Substring(begin_index, end_index - begin_index);
                string[] datas = data.Split(',');
                // Any conversion failure in the fold below, including a missing field, ends in the
                // catch, which also resets the flag.
                if (datas.Length < 20)
                {
                    is_thread_finish = true;
                    return;
                }
                column_series_data volume_series_data = new column_series_data();

                try
                {
                    double[] double_datas = new double[9];
                    // Folds the raw fields into nine columns in reverse order. Column 0 takes
                    // fields 18 to 20, column 8 takes fields 0 to 2, and field 10 alone is the
                    // middle column 4.
                    double_datas[0] = Convert.ToDouble(datas[20]) + Convert.ToDouble(datas[18])+ Convert.ToDouble(datas[19]);
                    double_datas[1] = Convert.ToDouble(datas[17]) + Convert.ToDouble(datas[16]);
                    double_datas[2] = Convert.ToDouble(datas[15]) + Convert.ToDouble(datas[14]);
                    double_datas[3] = Convert.ToDouble(datas[13]) + Convert.ToDouble(datas[11]) + Convert.ToDouble(datas[12]);
                    double_datas[4] = Convert.ToDouble(datas[10]);
                    double_datas[5] = Convert.ToDouble(datas[7]) + Convert.ToDouble(datas[8]) + Convert.ToDouble(datas[9]);
                    double_datas[6] = Convert.ToDouble(datas[5]) + Convert.ToDouble(datas[6]);
                    double_datas[7] = Convert.ToDouble(datas[3]) + Convert.ToDouble(datas[4]);
                    double_datas[8] = Convert.ToDouble(datas[0]) + Convert.ToDouble(datas[1]) + Convert.ToDouble(datas[2]);
                    // The totals split at the middle column: 5..8 go to rise, 0..3 to down and 4
                    // to ping. The casts drop any fraction.
                    total_rise_count = (int)(double_datas[5]+ double_datas[6]+ double_datas[7]+ double_datas[8]);
                    total_down_count = (int)(double_datas[0]+ double_datas[1]+ double_datas[2]+ double_datas[3]);
                    total_ping_count = (int)(double_datas[4]);
                    // Because max starts at 0, an all-zero reply still gets a range of 0 to 200.
                    double max = 0;
                    int date_index = 0;
                    volume_series_data.points.Clear();
                    foreach (double volumeItem in double_datas)
                    {
                        // Each column is keyed by a DateTime of date_index minutes. The x axis below
                        // spans eight minutes from 00:00 so that the nine columns get evenly
                        // spaced slots.
                        DateTime time = new DateTime(date_index * TimeSpan.TicksPerMinute);
                        volume_series_data.points.Add(new Weldalio.Sdk.column_point(0, volumeItem, time, "1"));
                        if (volumeItem > max)
                        {
                            max = volumeItem;
                        }
                        date_index++;
                    }
                    DateTime DateTimeBegin = new DateTime(1, 1, 1, 0, 0, 0);
                    DateTime DateTimeEnd = new DateTime(1, 1, 1, 0, 8, 0);
                    parent_canvas.axis_x.clear();
                    parent_canvas.axis_x.add_continous_range_by_minute(DateTimeBegin, DateTimeEnd);
                    parent_canvas.axis_y.show_base_zero = false;
                    // Pads the top and rounds to a multiple of 100: (max + 249) / 100, truncated,
                    // times 100. Example: max 1234 gives 1483 / 100 = 14, so 1400, and max 0 gives
                    // 200. The top is always at least 150 above max.
                    int axis_y_max = (int)((max + 200 - 1 + 50) / 100) * 100;
                    parent_canvas.axis_y.set_single_range(0, axis_y_max);

                    // Only the series swap runs on the UI thread. replot_canvas sets the flag too,
                    // before the handler's own reset below.
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        replot_canvas(volume_series_data);
                    }));

                }
                catch (Exception)
                {
                    is_thread_finish = true;
                    return;
                }

                is_thread_finish = true;
            });
            // Resets the flag on failure so a later StartDataFeed can try again.
            requestor.FailUI((r, e) =>
            {
                //偶尔会出现recv fail,做个处理
                is_thread_finish = true;
            });


        }

        /// <summary>
        /// Swaps in the whole new data set and marks the fetch finished. It runs on the dispatcher
        /// from request_volumn_data.
        /// </summary>
        void replot_canvas(column_series_data volume_series_data)
        {
            volume_series.series_data = volume_series_data;
            is_thread_finish = true;
        }

        public override void StopDataFeed()
        {

        }

        public override void on_pushed(PushData replied)
        {

        }

        public override Requestor request()
        {
            return null;
        }

        /// <summary>
        /// Hover summaries are not provided, and both overloads return null.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            return null;
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime date_time_before)
        {
            return null;
        }
    }
}
