/*
 * Shows counts grouped by price-change range as nine columns, fetched over HTTP rather than
 * through quote replies. StartDataFeed starts request_volumn_data on a background task only while
 * is_thread_finish is set, and that method sets the flag again when it finishes or gives up. The
 * fetch strips the callback wrapper from the response, sums comma-separated fields into nine
 * buckets from limit-down to limit-up, updates the rise, down and flat totals, and sets the axes.
 * It then hands the bars to the UI thread through replot_canvas.
 */
using System;
using System.Collections.Generic;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Windows.Threading;
using System.Windows;
using System.Collections.Concurrent;
using System.Windows.Controls;

using System.Threading.Tasks;

using ReplyData = Weldalio.Core.ReplyData;

namespace Weldalio.Widgets
{
    public class InvestPack : SecuritySeriesPack
    {
        /// <summary>
        /// Totals from the last fetch that reached the sums; a fetch that fails earlier leaves the
        /// old values.
        /// </summary>
        public int total_rise_count;
        public int total_ping_count;
        public int total_down_count;

       
        public override string pack_name
        {
            get => "投资风向";
            set { }
        }

        public override string display_name
        {
            get => "投资风向";
            set { }
        }


        column_series volume_series = new column_series();
        bool is_thread_finish = true;

        /// <summary>
        /// Sets a fixed layout: a hidden secondary axis, a 0..0 y range until data arrives, two y
        /// divisions, and eight x divisions, one for each gap between the nine bars.
        /// </summary>
        public InvestPack(ChartWidget chart_navi)
            : base(chart_navi)
        {
            this.parent_chart_navi = chart_navi;
            parent_canvas.add_series(volume_series);

            parent_canvas.axis_x.clear();

            parent_canvas.MinWidth = 200;
            parent_canvas.plot_margin_x = 37;
            parent_canvas.plot_margin_y = 0;

            parent_canvas.axis_ya_area_type = AxisAreaLayoutType.hide_axis_ya;

            parent_canvas.axis_y.set_single_range(0, 0);

            parent_canvas.axes.y_ratios = Misc.average_layout(2);

            parent_canvas.axis_y.format_string = "F0";
            parent_canvas.axis_y.unit_scale = 1;

            parent_canvas.axes.x_ratios = Misc.average_layout(8);

            parent_canvas.grid_lines.y_ratios = Misc.average_layout(2);

            parent_canvas.axis_x.family = chart_family.INVEST;
            volume_series.family = chart_family.INVEST;

            parent_canvas.SizeChanged += (object sender, SizeChangedEventArgs e) =>
            {
                parent_canvas.re_plot_all_serieses();
            };
        }

        public override void DoThemeColorChanged()
        {
            volume_series.DoThemeColorChanged();
        }

        /// <summary>
        /// Does nothing with the reply; the bars come only from request_volumn_data.
        /// </summary>
        public void on_pre_replied(ReplyData pre_replied)
        {

        }

        /// <summary>
        /// Even division count at about one per 30 pixels, at least 1: a 250-pixel plot gives
        /// floor(250/60)*2 = 8.
        /// </summary>
        public uint get_y_ratios()
        {
            uint val = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (val < 1) val = 1; 
            return val;
        }

        public void on_replied(ReplyData replied)
        {

        }

        /// <summary>
        /// The order is rise, down, flat, for example 1200|800|50.
        /// </summary>
        public string get_last_point_value()
        {
            return total_rise_count.ToString() + "|" + total_down_count.ToString() + "|" + total_ping_count.ToString();
        }

        public override void StartDataFeed()
        {
            // A call made while a fetch is running is ignored; the flag is cleared again when that
            // fetch ends.
            if (is_thread_finish)
            {
                is_thread_finish = false;
                Task.Factory.StartNew(request_volumn_data);
            }
        }

        public async void request_volumn_data()
        {
            string html_from_url = await Core.Globals.HttpGetStringAsync(@"http://hqstats.10jqka.com.cn/?market=USHA;USZA&datatype=zhangfustats_detail&callback=zhangfustats&date=0", false);
            // Each early exit resets is_thread_finish so that the next StartDataFeed can fetch
            // again.
            if (string.IsNullOrEmpty(html_from_url) || html_from_url.Length < 12)
            {
                is_thread_finish = true;
                return;
            }

            // 14 is the length of the callback prefix "zhangfustats([", so a missing prefix gives
            // 13. The start_indext < 14 check rejects exactly that case.
            var start_indext = html_from_url.IndexOf("zhangfustats([") + 14;
            var end_indext = html_from_url.IndexOf("])");
            // The payload must contain both markers with some text between them.
            if (end_indext < 0 || start_indext < 14 || ((end_indext - start_indext) <= 0))
            {
                is_thread_finish = true;
                return;
            }
            

            var need_html = html_from_url.Substring(start_indext, end_indext - start_indext);

            var all = need_html.Split(',');
            // Fewer than 20 comma-separated fields abandon the fetch before any bucket is summed.
            if (all.Length < 20)
            {
                is_thread_finish = true;
                return;
            }
            column_series_data volume_series_data = new column_series_data();
            try
            {
                // Bucket 0 is limit-down and bucket 8 is limit-up; each bucket sums adjacent
                // fields, read from the end of the list towards the start.
                double[] list_nums = new double[9];
                // 跌停
                list_nums[0] = Convert.ToDouble(all[20]) + Convert.ToDouble(all[18]) + Convert.ToDouble(all[19]);
                //“跌停至 3% 以下区间”
                list_nums[1] = Convert.ToDouble(all[17]) + Convert.ToDouble(all[16]);
                //“-3%至 -2% 区间”
                list_nums[2] = Convert.ToDouble(all[15]) + Convert.ToDouble(all[14]);
                //“-2%至 -1% 区间”
                list_nums[3] = Convert.ToDouble(all[13]) + Convert.ToDouble(all[11]) + Convert.ToDouble(all[12]);
                //平盘
                list_nums[4] = Convert.ToDouble(all[10]);
                //“1%至 2% 区间”
                list_nums[5] = Convert.ToDouble(all[7]) + Convert.ToDouble(all[8]) + Convert.ToDouble(all[9]);
                //“2%至 3% 区间”
                list_nums[6] = Convert.ToDouble(all[5]) + Convert.ToDouble(all[6]);
                //“3%以上至 涨停 区间”
                list_nums[7] = Convert.ToDouble(all[3]) + Convert.ToDouble(all[4]);
                //涨停
                list_nums[8] = Convert.ToDouble(all[0]) + Convert.ToDouble(all[1]) + Convert.ToDouble(all[2]);

                // Example: if buckets 5 to 8 hold 300, 200, 150 and 50, 700 are rising; bucket 4
                // alone counts as flat.
                total_rise_count = (int)(list_nums[5] + list_nums[6] + list_nums[7] + list_nums[8]);
                total_down_count = (int)(list_nums[0] + list_nums[1] + list_nums[2] + list_nums[3]);
                total_ping_count = (int)list_nums[4];

                double max_value = 0;

                int max_index = 0;

                volume_series_data.points.Clear();

                foreach (var one_double in list_nums)
                {

                    // Bucket index becomes a minute, so the bars land on the minute slots of the
                    // axis below, which spans minutes 0 to 8 of year 1.
                    DateTime update_time = new DateTime(max_index * TimeSpan.TicksPerMinute);
                    volume_series_data.points.Add(new column_point(0, one_double, update_time, "1"));
                    if (one_double > max_value) max_value = one_double;

                    max_index ++;
                }

                
                DateTime min_date = new DateTime(1,1,1,0,0,0);
                DateTime max_date = new DateTime(1,1,1,0,8,0);

                parent_canvas.axis_x.clear();
                parent_canvas.axis_x.add_continous_range_by_minute(min_date, max_date);

                parent_canvas.axis_y.show_base_zero = false;
                // Rounds the y top to a whole hundred at least about 150 above the tallest bar: a
                // maximum of 1234 gives (1234+249)/100 = 14, so 1400, and a maximum of 0 gives
                // 200.
                int mod = (int)(max_value + 199 + 50) / 100;
                int show_max_int = mod * 100;
                parent_canvas.axis_y.set_single_range(0, show_max_int);
                // Series data is assigned on the UI thread, and Invoke waits until that is done.
                Application.Current.Dispatcher.Invoke(() => { replot_canvas(volume_series_data); });
            }
            catch (System.Exception)
            {
                // A field that does not parse as a number lands here: no bars are assigned, and
                // the flag is reset.
                is_thread_finish = true;
                return;
            }
            is_thread_finish = true;
        }

        /// <summary>
        /// Applies the bars and also clears the busy flag.
        /// </summary>
        void replot_canvas(column_series_data volume_series_data)
        {
            this.volume_series.series_data = volume_series_data;

            is_thread_finish = true;
        }

        /// <summary>
        /// No hover summary: both overloads return null rather than a list.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            return null;
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime date_time_before)
        {
            return null;
        }

        public override void StopDataFeed()
        {
            // Bars are dropped only when the chart is hidden, so a visible chart keeps the last
            // fetched bars.
            if (!this.parent_chart_navi.IsVisible)
            {
                volume_series.OnlyClearSeries_data();
            }
        }
    }
}
