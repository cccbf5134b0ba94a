/*
 * Rebuilds a Graphics3LangLine from stored anchor data. The constructor hands the four points of
 * an existing line to init_param. CreateGraphics later walks list_time_with_price and turns each
 * entry back into screen coordinates through the current chart. Entry 0 is the anchor: it fixes
 * the start time, the axis index, the price factor and the first point, and every later entry
 * depends on them. The rebuilt line takes this object's LineWidth, ObjectColor, fuquan_state,
 * version and, when nonzero, ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Weldalio.Sdk;

namespace  Weldalio.Widgets
{
    public class PropertiesGraphics3LangLine : PropertiesGraphicsBase
    {
        public PropertiesGraphics3LangLine() { }

        /// <summary>
        /// Gathers point1 to point4 in that fixed order and passes them, together with the line
        /// itself, to init_param.
        /// </summary>
        public PropertiesGraphics3LangLine(Graphics3LangLine line )
        {
            List<Point> list = new List<Point>();
            list.Add(line.point1);
            list.Add(line.point2);
            list.Add(line.point3);
            list.Add(line.point4);
            init_param(line, list);
        }

        public DateTime point_1_time = new DateTime();
        public double point_1_price;
        public DateTime point_2_time = new DateTime();
        public double point_2_price;
        public DateTime point_3_time = new DateTime();
        public double point_3_price;
        public DateTime point_4_time = new DateTime();
        public double point_4_price;

        public DateTime point_5_time = new DateTime();
        public double point_5_price;
        public DateTime point_6_time = new DateTime();
        public double point_6_price;
        public DateTime point_7_time = new DateTime();
        public double point_7_price;
        public DateTime point_8_time = new DateTime();
        public double point_8_price;
        public DateTime point_9_time = new DateTime();
        public double point_9_price;
        /// <summary>
        /// Reads list_time_with_price by position, with k as the position. Position 0 has to come
        /// first because it sets first_time, cur_start_index, right_value and first_point, and
        /// every later position reads all four of them.
        /// </summary>
        public override GraphicsBase CreateGraphics()
        {
            int k = 0;

            // Each corner starts at (-1, -1) and keeps that value if the list has no entry for it.
            // An empty list therefore yields a line with all four corners at (-1, -1).
            Point first_point = new Point(-1.0, -1.0);
            Point second_point = new Point(-1.0, -1.0);
            Point third_point = new Point(-1.0, -1.0);
            Point fourth_point = new Point(-1.0, -1.0);

            bool is_candle = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
            int candle_group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double point_width = -1.0;
            // point_width is the x distance of one step. On the candle page it is the candle width
            // plus the gap, e.g. 6 + 2 = 8. On other pages it is the axis area width divided by
            // 240, e.g. 480 / 240 = 2.
            if (is_candle)
            {
                point_width = info.point_width + info.interval_width;
            }
            else
            {
                point_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240.0;
            }

            DateTime first_time = new DateTime();
            int cur_start_index = -1;
            // right_value stays 0.0 until position 0 sets it, and every price, the anchor's
            // included, is multiplied by it.
            double right_value = 0.0;

            foreach (var stru in list_time_with_price)
            {
                DateTime time_temp = new DateTime();
                if (k == 0)
                {
                    if (is_candle)
                    {
                        // Only the first anchor is read differently per page. The candle page
                        // parses its decimal digits as a date, and other pages decode it with
                        // from_garvitia_time.
                        time_temp = TryParseExactDateTime(stru.time.ToString());
                    }
                    else
                    {
                        time_temp = Helpers.from_garvitia_time(stru.time);
                    }
                    first_time = time_temp;
                    cur_start_index = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.value_to_index(time_temp);

                    double x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(time_temp);
                    right_value = get_right_value(time_temp, stru.open_price, k);
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(stru.price * right_value);

                    first_point = new Point(x, y);
                }
                else if (k <= 3)
                {
                    double x = 0.0;
                    // A time above 100000000 is decoded as an absolute time. A smaller value is
                    // treated as a distance, which long_distance_to_time applies to first_time
                    // using point_width.
                    if (stru.time > 100000000)
                    {
                        time_temp = Helpers.from_garvitia_time(stru.time);
                    }
                    else  //返回的天数差
                    {
                        long day_distance = stru.time;

                        time_temp = long_distance_to_time(day_distance, first_time, point_width);   //从第一个点的时间增加差值赋值
                    }

                    // For a distance value, x is extrapolated from the anchor rather than read
                    // from the axis in three cases: the anchor index plus the distance runs past
                    // the scale count, the distance alone does, or time_temp has year 1, the year
                    // of a default DateTime. For example, index 230 + 20 exceeds 240 scales, so
                    // with point_width 8 and an anchor x of 100, a distance of 20 gives x = 100 +
                    // 160 = 260.
                    if (stru.time <= 100000000 &&
                        ((cur_start_index >= 0 && cur_start_index + stru.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count)
                        || stru.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count
                        || time_temp.Year == 1))
                    {
                        x = first_point.X + point_width * stru.time;
                    }
                    else
                    {
                        x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(time_temp);
                    }
                    // The price is scaled with the anchor's right_value, not with a factor taken
                    // at this point's time.
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(stru.price * right_value);

                    if (k == 1)
                    {
                        second_point = new Point(x, y);
                    }
                    else if (k == 2)
                    {
                        third_point = new Point(x, y);
                    }
                    else if (k == 3)
                    {
                        fourth_point = new Point(x, y);
                    }
                }
                k = k + 1;

            }

            GraphicsBase Cur_traitslinesegm =
            new Graphics3LangLine(first_point, second_point, third_point, fourth_point,
            LineWidth, ObjectColor, fuquan_state,version,false);

            // Id is copied only when it is nonzero. Otherwise the new line keeps the Id its
            // constructor gave it.
            if (this.ID != 0)
            {
                Cur_traitslinesegm.Id = this.ID;
            }
            return Cur_traitslinesegm;
        }

        /// <summary>
        /// Wraps the base lineWidth field, which CreateGraphics passes to the rebuilt line.
        /// </summary>
        public double LineWidth
        {
            get
            {
                return lineWidth;
            }
            set
            {
                lineWidth = value;
            }
        }

        /// <summary>
        /// Wraps the base objectColor field, which CreateGraphics passes to the rebuilt line.
        /// </summary>
        public Color ObjectColor
        {
            get
            {
                return objectColor;
            }
            set
            {

                objectColor = value;
            }
        }
    }
}
