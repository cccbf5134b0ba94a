/*
 * Turns a four-point drawn line into a list of time and price entries that do not depend on the
 * chart, and rebuilds it from that list. The constructor collects the line's four points and
 * passes them to the base init_param. init_param stores one absolute anchor time, then a bar
 * offset for each of the other points. CreateGraphics reads that list in order and rebuilds the
 * screen points. Entry 0 becomes point1, and each later entry gets its x either from a mapped time
 * or from point1.X plus an offset in pixels. Every price is scaled by a ratio taken from the
 * anchor. The result is a new Graphics3LangLine that carries this object's width, colour,
 * adjustment state, version and ID.
 */
using Weldalio.Sdk;
using Module.Charting;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Module.Charting
{
    public class PropertiesGraphics3LangLine : PropertiesGraphicsBase
    {
        public DateTime point_1_time;
        public double point_1_price;

        public DateTime point_2_time;
        public double point_2_price;

        public DateTime point_3_time;
        public double point_3_price;

        public DateTime point_4_time;
        public double point_4_price;

        public DateTime point_5_time;
        public double point_5_price;

        public DateTime point_6_time;
        public double point_6_price;

        public DateTime point_7_time;
        public double point_7_price;

        public DateTime point_8_time;
        public double point_8_price;

        public DateTime point_9_time;
        public double point_9_price;
        /// <summary>
        /// list_time_with_price is left empty here, so CreateGraphics on a freshly built object
        /// returns a line whose four points are all (-1, -1) unless the list is filled first.
        /// </summary>
        public PropertiesGraphics3LangLine()
            : base()
        {
        }
        /// <summary>
        /// Point order matters. init_param takes the first point that lies horizontally inside the
        /// plot area as the anchor and stores the rest, in their original order, as offsets from
        /// it.
        /// </summary>
        public PropertiesGraphics3LangLine(Graphics3LangLine line)
        {
            List<Point> list_point = new List<Point>();
            list_point.Add(line.point1);
            list_point.Add(line.point2);
            list_point.Add(line.point3);
            list_point.Add(line.point4);

            init_param(line, list_point);
        }
        /// <summary>
        /// Rebuilds screen points for whatever chart is current at call time. Any point without a
        /// matching entry keeps its (-1, -1) start value.
        /// </summary>
        public override GraphicsBase CreateGraphics()
        {
            int start_point_count = 0;//是鼠标拖拽开始坐标，还是相对于开始坐标的距离值
            Point point1 = new Point(-1, -1);
            Point point2 = new Point(-1, -1);
            Point point3 = new Point(-1, -1);
            Point point4 = new Point(-1, -1);
            // This flag decides how entry 0's time is decoded: a yyyyMMddHHmm number when the
            // candle canvas is visible, otherwise the format read by Helpers.from_garvitia_time.
            // It must match the choice init_param made when it wrote the entry.
            bool horizon_style = drawline_instance.get_instance().
                              get_cur_page_candle_DrawingCanvas().IsVisible;//true 横坐标刻度不会节约,k线详情
            //在分时界面获取api数据，需要设定点宽度和刻度数
            int group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info candleinfo = candle_instance.get_instance().get_candle_info(group_id);

            double per_line_distance = -1;
            //画线在k线详情和分时上两种不同坐标系进行转化
            if (horizon_style)
            {
                // In candle view one bar step is the candle width plus the gap between candles,
                // e.g. 6 + 2 = 8 pixels. Bar offsets are multiplied by this step to get pixels.
                per_line_distance = candleinfo.point_width + candleinfo.interval_width;
            }
            else
            {
                // Other views split the x-axis area width into 240 equal steps, e.g. 960 px / 240
                // = 4 px per step.
                per_line_distance = drawline_instance.get_instance().
                    get_cur_main_chart().canvas.axis_x_area.Width / 240;
            }


            DateTime start_time = new DateTime();

            // start_index stays -1 when the anchor time is not on the current axis. The overflow
            // test below then compares only the raw offset with the scale count.
            int start_index = -1;
            // Holds the ratio from get_right_value. It is 1 when the anchor's stored open price
            // matches the current one, and it is applied to every point's price, not just the
            // anchor's.
            double start_open_price = 0;

            // Entry 0 is the anchor and entries 1 to 3 fill point2 to point4. Any further entries
            // only advance the counter.
            foreach (var time_price in list_time_with_price)
            {
                DateTime draw_line_time = new DateTime();


                if (start_point_count == 0)
                {
                    if (horizon_style)
                    {
                        // A time that parses in neither accepted format comes back as DateTime's
                        // default, with year 1.
                        draw_line_time = TryParseExactDateTime(time_price.time.ToString());
                    }
                    else
                    {
                        draw_line_time = Helpers.from_garvitia_time(time_price.time);
                    }
                    start_time = draw_line_time;

                    start_index = drawline_instance.get_instance().
                        get_cur_main_chart().canvas.axis_x.value_to_index(draw_line_time);

                    double x = drawline_instance.get_instance()._Widget.
                        get_point_x_from_datetime(draw_line_time);


                    // This must be computed while handling entry 0, because every later y value
                    // reuses it. Example: a stored open of 10 and a current open of 5 give 5 / 10
                    // = 0.5, so a stored price of 12 is drawn at 6.
                    start_open_price = get_right_value(draw_line_time, time_price.open_price, start_point_count);

                    double y = drawline_instance.get_instance()._Widget.
                        get_point_y_from_price(time_price.price * start_open_price);
                    point1 = new Point(x, y);
                }
                else if (start_point_count == 1)
                {
                    double x = 0;
                    double y = 0;

                    // Values above 100000000 are absolute times. Smaller values, including
                    // negative ones, are bar offsets from the anchor.
                    if (time_price.time > 100000000)
                    {
                        draw_line_time = Helpers.from_garvitia_time(time_price.time);
                    }
                    else
                    {
                        draw_line_time = long_distance_to_time(time_price.time, start_time,
                      per_line_distance);
                    }


                    // Offsets that run past the axis end are placed by pixel arithmetic from
                    // point1. Example: start_index 10, offset 5 and 12 scales give 15 > 12; with
                    // an 8 px step and point1.X of 100, x becomes 140.
                    if (time_price.time <= 100000000
                        && ((start_index >= 0 && start_index + time_price.time >
                      drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count)
                      || time_price.time > drawline_instance.get_instance().
                      get_cur_main_chart().canvas.axis_x.get_scales().Count))
                    {//按偏移量定点

                        x = point1.X + per_line_distance * time_price.time;
                    }
                    else if (time_price.time <= 100000000 && draw_line_time.Year == 1)
                    {//按偏移量定点
                        x = point1.X + per_line_distance * time_price.time;
                    }
                    else
                    {
                        // Absolute times, and offsets that resolved to a real axis time, are
                        // placed by the chart's own time-to-x mapping.
                        x = drawline_instance.get_instance()._Widget.
                        get_point_x_from_datetime(draw_line_time);
                    }

                    // The stored price is multiplied by the anchor's ratio, not by a ratio of this
                    // point's own.
                    y = drawline_instance.get_instance()._Widget.
                    get_point_y_from_price(time_price.price * start_open_price);

                    point2 = new Point(x, y);
                }
                else if (start_point_count == 2)
                {
                    double x = 0;
                    double y = 0;

                    if (time_price.time > 100000000)
                    {
                        draw_line_time = Helpers.from_garvitia_time(time_price.time);
                    }
                    else
                    {
                        draw_line_time = long_distance_to_time(time_price.time, start_time,
                      per_line_distance);
                    }

                    if (time_price.time <= 100000000
                        && ((start_index >= 0 && start_index + time_price.time >
                      drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count)
                      || time_price.time > drawline_instance.get_instance().
                      get_cur_main_chart().canvas.axis_x.get_scales().Count))
                    {//按偏移量定点

                        x = point1.X + per_line_distance * time_price.time;

                    }
                    else if (time_price.time <= 100000000 && draw_line_time.Year == 1)
                    {//按偏移量定点

                        x = point1.X + per_line_distance * time_price.time;
                    }
                    else
                    {
                        x = drawline_instance.get_instance()._Widget.
                    get_point_x_from_datetime(draw_line_time);
                    }

                    y = drawline_instance.get_instance()._Widget.get_point_y_from_price
                    (time_price.price * start_open_price);

                    point3 = new Point(x, y);
                }
                else if (start_point_count == 3)
                {
                    double x = 0;
                    double y = 0;

                    if (time_price.time > 100000000)
                    {
                        draw_line_time = Helpers.from_garvitia_time(time_price.time);
                    }
                    else
                    {
                        draw_line_time = long_distance_to_time(time_price.time, start_time,
                      per_line_distance);
                    }

                    if (time_price.time <= 100000000
                        && ((start_index >= 0 && start_index + time_price.time >
                      drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count)
                      || time_price.time > drawline_instance.get_instance().
                      get_cur_main_chart().canvas.axis_x.get_scales().Count))
                    {//按偏移量定点

                        x = point1.X + per_line_distance * time_price.time;

                    }
                    else if (time_price.time <= 100000000 && draw_line_time.Year == 1)
                    {//按偏移量定点

                        x = point1.X + per_line_distance * time_price.time;
                    }
                    else
                    {
                        x = drawline_instance.get_instance()._Widget.
                    get_point_x_from_datetime(draw_line_time);
                    }

                    y = drawline_instance.get_instance()._Widget.get_point_y_from_price
                    (time_price.price * start_open_price);

                    point4 = new Point(x, y);
                }
                // The counter advances for every entry, so the branch index always equals the
                // entry's position in the list.
                start_point_count++;
            }

            // Points that received no entry are passed on as (-1, -1).
            GraphicsBase g = new Graphics3LangLine(point1, point2, point3, point4,
                this.lineWidth,
                this.objectColor, fuquan_state, version, false);
            // An ID of 0 counts as unset, so the new graphic keeps whatever Id its constructor
            // gave it.
            if (this.ID != 0)
            {
                g.Id = this.ID;
            }
            return g;

        }


        /// <summary>
        /// These properties wrap the base fields that CreateGraphics passes to the rebuilt line.
        /// </summary>
        public double LineWidth { get => lineWidth; set => lineWidth = value; }
        public Color ObjectColor { get => objectColor; set => objectColor = value; }
    }
}
