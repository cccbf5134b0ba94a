using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The saved form of a drawn line (the base of this part's saved forms, which the canvas
    /// writes and reads): tool id, name, width, colour, price adjustment and the line's
    /// points as list_time_with_price. init_param saves a line: the first point in view by its
    /// time, the others as a count of bars after it (so they keep their place when candles are
    /// added), each with its price and that bar's open price; CreateGraphics builds the line
    /// again from them, prices rescaled by get_right_value when the open price changed.
    /// </summary>
    public abstract class PropertiesGraphicsBase
    {
        /// <summary>Times above this are absolute packed times; below it, counts of bars after the first point.</summary>
        public const long absolute_time_floor = 100000000;

        public int ID;
        public string name;
        public bool selected;
        public double lineWidth;
        public Color objectColor;
        public int fuquan_state;
        public int version = 1;
        public List<struct_time_price> list_time_with_price = new List<struct_time_price>();

        /// <summary>
        /// Whether the user changed an automatic line (support/pressure, golden section) after it was drawn;
        /// saved with it and given back to the rebuilt drawing.
        /// </summary>
        public bool _is_uesr_change_drawline;

        public abstract GraphicsBase CreateGraphics();

        private static drawline_instance drawlines => drawline_instance.get_instance();

        /// <summary>The first point over the plot area, or (-1, -1) when none is.</summary>
        public Point find_first_point(List<Point> list_point)
        {
            Rect plot = drawlines.get_cur_main_chart().canvas.plot_area;
            foreach (Point point in list_point)
            {
                if (point.X >= plot.Left && point.X <= plot.Right)
                    return point;
            }
            return new Point(-1, -1);
        }

        /// <summary>
        /// Saves the line's points: the first point in view (a horizontal line keeps its first)
        /// by its time, then each point as the rounded count of bars from it (candle width and gap
        /// on candle charts, the time axis' slot elsewhere). With no point in view the points
        /// saved last are kept.
        /// </summary>
        public void init_param(GraphicsBase line, List<Point> list_point)
        {
            var points = new List<Point>(list_point);
            Point first_point = points[0];
            if (!(line is GraphicsHorizonLine))
            {
                first_point = find_first_point(points);
                points.Remove(first_point);
            }
            drawline_Widget widget = drawlines._Widget;
            candle_info info = candle_instance.get_instance().get_candle_info(widget.candle_group_id);
            bool on_candles = drawlines.get_cur_page_candle_DrawingCanvas().IsVisible;

            if (first_point.X == -1 && first_point.Y == -1 && line.last_list_time_with_price != null)
                list_time_with_price = line.last_list_time_with_price;
            else
            {
                DateTime first_time = widget.get_x_time_from_point(first_point.X, true);
                long saved_time = on_candles ? long.Parse(first_time.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) : Helpers.to_garvitia_time(first_time);
                list_time_with_price.Add(new struct_time_price(saved_time, widget.get_y_price_from_point(first_point.Y), widget.get_y_open_price_from_point(first_time)));
                var axis = drawlines.get_cur_main_chart().canvas;
                double slot = on_candles ? info.point_width + info.interval_width : axis.axis_x_area.Width / axis.axis_x.get_count();
                foreach (Point point in points)
                {
                    int bars = (int)Math.Round((point.X - first_point.X) / slot, MidpointRounding.AwayFromZero);
                    DateTime time = widget.get_x_time_from_point_ex(point.X, true, bars, first_time);
                    list_time_with_price.Add(new struct_time_price(bars, widget.get_y_price_from_point(point.Y), widget.get_y_open_price_from_point(time)));
                }
            }
            lineWidth = line.LineWidth;
            objectColor = line.ObjectColor;
            ID = line.Id;
            name = line.Name;
            selected = line.IsSelected;
            version = line.version;
            // on a candle chart the line is saved in the chart's adjustment
            fuquan_state = on_candles ? (int)info.right_opt.Status : line.fuquan_state;
        }

        /// <summary>
        /// The factor that moves the index-th saved price into the prices shown now: the bar's
        /// open price now over the saved one (1 when the saved one is not positive or unchanged).
        /// </summary>
        public double get_right_value(DateTime time, double cur_open_price, int index)
        {
            double open_now = drawlines._Widget.get_y_open_price_from_point(time);
            double saved_open = list_time_with_price[index].open_price;
            return saved_open > 0 && saved_open != open_now ? open_now / cur_open_price : 1;
        }

        /// <summary>
        /// The time distance_count bars after start_time on the chart's time axis (an absolute
        /// packed time is read as it is). Before the axis' first bar the candle cache of the main
        /// chart is counted instead; past the axis' last bar there is no time (year 1), so the
        /// caller places the point by bar width.
        /// </summary>
        public DateTime long_distance_to_time(long distance_count, DateTime start_time, double per_distance)
        {
            if (distance_count > absolute_time_floor)
                return Helpers.from_garvitia_time(distance_count);
            date_time_discrete_axis axis = drawlines.get_cur_main_chart().canvas.axis_x;
            int index = axis.value_to_index(start_time);
            if (index == -1 || index + distance_count < 0)
            {
                // the main chart's candle pack holds the candles left of the axis
                var main = Helpers.get_nearest_parent_with_type<ChartWidget>(drawlines.get_cur_main_chart());
                List<DateTime> cached = (main?.series_pack as CandlePack)?.group_main_series_cache_dic?.Keys.ToList();
                if (cached == null || cached.Count == 0)
                    return new DateTime(1, 1, 1);
                int at = cached.BinarySearch(start_time);
                at = (at < 0 ? ~at : at) + (int)distance_count;
                return cached[Math.Max(0, Math.Min(cached.Count - 1, at))];
            }
            index += (int)distance_count;
            if (index >= axis.get_scales().Count)
                return new DateTime(1, 1, 1);
            return axis.index_to_value(Math.Max(0, index));
        }

        /// <summary>A saved candle time: yyyyMMddHHmm, else yyyyMMdd, else DateTime's default.</summary>
        public DateTime TryParseExactDateTime(string time)
        {
            foreach (string format in new[] { "yyyyMMddHHmm", "yyyyMMdd" })
            {
                if (DateTime.TryParseExact(time, format, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime parsed))
                    return parsed;
            }
            return new DateTime();
        }
    }
}
