/*
 * Draws a cumulative line in a chart pane and takes its data only through a write-only property.
 * Each assignment rebuilds the line. Values are summed in list order into a running total divided
 * by 10000. The x axis gets a two-session day built from the last point's date, and the y axis
 * gets a range symmetric about zero. Size and theme changes only re-plot what is already there,
 * and the feed, reply and summary members do nothing or return fixed values.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Sdk.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using ReplyData = Weldalio.Core.ReplyData;

namespace Weldalio.Widgets
{
    public class BigTradePack : SecuritySeriesPack
    {
        public BigTradePack(ChartWidget chart_navi)
        :base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            // The field initializer has already created big_trade_series before this body runs, so
            // this adds that instance to the canvas.
            parent_canvas.add_series(big_trade_series,false);

            parent_canvas.MinWidth = 200;
            parent_canvas.plot_margin_x = 37;
            parent_canvas.plot_margin_y = 0;
            // grid_lines_y_ratios is already 2 here, because field initializers run before the
            // constructor body, so the pane gets the same two-way split on both axes.
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(grid_lines_y_ratios);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(2);
            parent_canvas.axis_ya_area_type = AxisAreaLayoutType.hide_axis_ya;

            parent_canvas.SizeChanged += (sender, e) =>
            {
                parent_canvas.re_plot_all_serieses();
            };
        }

        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();

            parent_canvas.re_plot_all_serieses();
        }

        private object lock_obj = new object();
        public List<KeyValuePair<DateTime, double>> big_trade_series_data
        {
            set
            {
                big_trade_polyline_series_data big_trade_series_data = new big_trade_polyline_series_data();
                if (big_trade_series == null)
                {
                    big_trade_series = new polyline_series();
                }

                // An empty list clears the line by assigning empty data and leaves both axes as
                // they were.
                if (value.Count <= 0)
                {
                    big_trade_series.series_data = big_trade_series_data;
                    return;
                }

                // Keyed by time, so a later entry with the same time overwrites an earlier one
                // before the summing.
                Dictionary<DateTime, double> temp_dic = new Dictionary<DateTime, double>();

                if (big_trade_series == null)
                {
                    big_trade_series = new polyline_series();
                    parent_canvas.add_series(big_trade_series,false);
                    big_trade_series.series_pen = Pens.MakePen(IndexedPalette.IndexToBrushKey(8));
                    big_trade_series.ColorIndex = "8";
                }

                foreach (var item in value)
                {
                    temp_dic[item.Key] = item.Value;
                }

                // min_v and max_v start at zero, so zero always stays inside the range. For
                // example, values 20000 then -50000 give totals 2 and -3, so max_v is 2 and min_v
                // is -3.
                double result = 0;
                double min_v = 0;
                double max_v = 0;
                foreach (var item in temp_dic)
                {
                    result += item.Value / 10000;
                    if (result > max_v) {
                        max_v = result;
                    }
                    if (result < min_v) {
                        min_v = result;
                    }
                    big_trade_series_data.points.Add(new polyline_point(result, item.Key));
                }

                // The sessions come only from the last entry's date: a point on day D gives D
                // 09:30–11:30 and D 13:00–15:00.
                string date_str = value.Last().Key.ToString("yyyyMMdd");
                var jh = TradeTimeSpanCollectionHelper.FromFieldStrings(date_str + "0930", date_str + "1130", date_str + "1300", date_str + "1500");
                parent_canvas.axis_x.set_trading_session_collection(jh);

                // The larger magnitude sets both ends. In the example above, |-3| exceeds 2, so
                // the axis runs from -3 to 3.
                if (Math.Abs(max_v) >= Math.Abs(min_v))
                {
                    parent_canvas.axis_y.set_single_range(-Math.Abs(max_v), Math.Abs(max_v));
                }
                else
                {
                    parent_canvas.axis_y.set_single_range(-Math.Abs(min_v), Math.Abs(min_v));
                }

                big_trade_series.series_data = big_trade_series_data;

            }
        }

        public override string pack_name { get => "大单资金"; set {} }
        public override string display_name { get => "大单资金"; set {} }

        public override void StartDataFeed()
        {
        }

        public uint axes_y_ratios = 2;
        public uint axes_x_ratios = 4;
        public uint grid_lines_y_ratios = 2;
        public uint grid_lines_x_ratios = 4;

        /// <summary>
        /// Returns an even band count, one pair per 60 pixels of plot height and never below 1. A
        /// 130-pixel area gives floor(130/60)=2, times 2 = 4. A 50-pixel area gives 0, which is
        /// raised to 1.
        /// </summary>
        public uint get_y_ratios()
        {
            uint r = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (r < 1) r = 1;
            return r;
        }

        private polyline_series big_trade_series = new polyline_series();

        /// <summary>
        /// Keeps the points while the chart is shown and empties the series data only when it is
        /// hidden.
        /// </summary>
        public override void StopDataFeed()
        {
            if (!parent_chart_navi.IsVisible)
            {
                big_trade_series.OnlyClearSeries_data();
            }

        }

        public void on_replied(ReplyData replied)
        {

        }

        public void on_pre_replied(ReplyData pre_replied)
        {

        }

        /// <summary>
        /// Always returns the fixed text "-1|-1".
        /// </summary>
        public string get_last_point_value()
        {
            return "-1|-1";
        }

        /// <summary>
        /// Both summary overloads return null, so callers get no title data from this pack.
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
