/*
 * Rebuilds a Graphics8LangLine from stored anchor data. The constructor gives init_param the nine
 * points point1 to point9. CreateGraphics maps each entry of list_time_with_price back to screen
 * space on the current chart. The entry at position 0 is decoded as an absolute time and sets the
 * anchor point, axis index and price factor. Entries 1 to 8 are placed either from their own
 * absolute time or as a distance from the anchor. All nine points are then passed, with the width,
 * color, fuquan_state and version, to a new Graphics8LangLine, and a nonzero ID is carried over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;

namespace  Weldalio.Widgets
{
    public class PropertiesGraphics8LangLine : PropertiesGraphicsBase
    {
        public PropertiesGraphics8LangLine() { }

        /// <summary>
        /// Builds the list from point1 up to point9 in fixed order before calling init_param with
        /// the source line.
        /// </summary>
        public PropertiesGraphics8LangLine(Graphics8LangLine line)
        {
            List<Point> list = new List<Point>();
            list.Add(line.point1);
            list.Add(line.point2);
            list.Add(line.point3);
            list.Add(line.point4);
            list.Add(line.point5);
            list.Add(line.point6);
            list.Add(line.point7);
            list.Add(line.point8);
            list.Add(line.point9);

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
        /// Iterates list_time_with_price with k counting positions. The anchor at position 0 must
        /// precede the rest, because first_time, cur_start_index, right_value and first_point are
        /// all set there and read by every later position.
        /// </summary>
        public override GraphicsBase CreateGraphics()
        {
            int k = 0;

            // All nine points default to (-1, -1). A short or empty list leaves the unfilled
            // points at that value in the rebuilt line.
            Point first_point = new Point(-1.0, -1.0);
            Point second_point = new Point(-1.0, -1.0);
            Point third_point = new Point(-1.0, -1.0);
            Point fourth_point = new Point(-1.0, -1.0);
            Point fifth_point = new Point(-1.0, -1.0);
            Point sixth_point = new Point(-1.0, -1.0);
            Point seventh_point = new Point(-1.0, -1.0);
            Point eighth_point = new Point(-1.0, -1.0);
            Point ninth_point = new Point(-1.0, -1.0);

            bool is_candle = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
            int candle_group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double point_width = -1.0;
            // point_width is the x step used both for distances and for extrapolation. On the
            // candle page it is the candle width plus the interval, e.g. 7 + 1 = 8. Elsewhere it
            // is the axis area width over 240, e.g. 720 / 240 = 3.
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
            // right_value is set once from the anchor. Until then it is 0.0, and it scales the
            // price of every point.
            double right_value = 0.0;

            //点迭加
            foreach (var stru in list_time_with_price)
            {
                DateTime time_temp = new DateTime();
                if (k == 0)
                {
                    if (is_candle)
                    {
                        // Only the first anchor depends on the page. The candle page parses its
                        // digits as a date, and elsewhere it goes through from_garvitia_time.
                        time_temp = TryParseExactDateTime(stru.time.ToString());
                    }
                    else
                    {
                        time_temp = Helpers.from_garvitia_time(stru.time);
                    }
                    first_time = time_temp;

                    double x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(time_temp);
                    // The anchor's index on the x axis is used later only to test whether a
                    // distance runs past the end of the scales.
                    cur_start_index = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.value_to_index(time_temp);
                    right_value = get_right_value(time_temp, stru.open_price, k);
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(stru.price * right_value);

                    first_point = new Point(x, y);

                }
                else
                {
                    double x = 0.0;
                    // Times above 100000000 are decoded directly. Smaller values are distances,
                    // and long_distance_to_time adds them to first_time with point_width.
                    if (stru.time > 100000000)
                    {
                        time_temp = Helpers.from_garvitia_time(stru.time);
                    }
                    else //返回的天数差
                    {
                        long day_distance = stru.time;

                        time_temp = long_distance_to_time(day_distance, first_time, point_width);   //从第一个点的时间增加差值赋值
                    }

                    // Only distance values can be extrapolated. This happens when the anchor index
                    // (if non-negative) plus the distance exceeds the scale count, when the
                    // distance alone exceeds it, or when the computed time is in year 1, as a
                    // default DateTime is. Example: 240 scales, anchor index 235, distance 10,
                    // point_width 3 and anchor x 50 give 245 > 240, so x = 50 + 3 * 10 = 80
                    // instead of an axis lookup.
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
                    // Every point reuses the anchor's right_value, so all nine prices are scaled
                    // by the same factor.
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(stru.price * right_value);

                    // Positions 1 to 8 map to the second through ninth points. Any later position
                    // is computed but not stored.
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
                    else if (k == 4)
                    {
                        fifth_point = new Point(x, y);
                    }
                    else if (k == 5)
                    {
                        sixth_point = new Point(x, y);
                    }
                    else if (k == 6)
                    {
                        seventh_point = new Point(x, y);
                    }
                    else if (k == 7)
                    {
                        eighth_point = new Point(x, y);
                    }
                    else if (k == 8)
                    {
                        ninth_point = new Point(x, y);
                    }
                }
                k = k + 1;

            }

            GraphicsBase Cur_traitslinesegm =
            new Graphics8LangLine(first_point, second_point, third_point, fourth_point,
            fifth_point, sixth_point, seventh_point, eighth_point, ninth_point,
            LineWidth, ObjectColor, fuquan_state,version,false);

            // The Id from this object replaces the new line's own Id only when it is nonzero.
            if (this.ID != 0)
            {
                Cur_traitslinesegm.Id = this.ID;
            }
            return Cur_traitslinesegm;
        }

        /// <summary>
        /// Passes through to the base lineWidth field that CreateGraphics forwards.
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
        /// Passes through to the base objectColor field that CreateGraphics forwards.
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
