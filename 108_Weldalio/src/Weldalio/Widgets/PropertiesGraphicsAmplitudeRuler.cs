/*
 * Rebuilds a GraphicsAmplitudeRuler from stored anchor data. The constructor sends the ruler's
 * Start and End points to init_param. CreateGraphics maps the first two entries of
 * list_time_with_price back to screen points on the current chart. The start entry is an absolute
 * time that also fixes the price factor. The end entry is either an absolute time or a distance
 * from the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;


namespace Weldalio.Widgets
{
    public class PropertiesGraphicsAmplitudeRuler : PropertiesGraphicsBase
    {
        public PropertiesGraphicsAmplitudeRuler() { }

        /// <summary>
        /// Passes Start then End, in that order, with the ruler to init_param.
        /// </summary>
        public PropertiesGraphicsAmplitudeRuler(GraphicsAmplitudeRuler line)
        {
            List<Point> list = new List<Point>();
            list.Add(line.Start);
            list.Add(line.End);
            init_param(line, list);
        }

        public override GraphicsBase CreateGraphics()
        {
            int k = 0;

            //k==0, start
            //k==1,end
            Point start_point = new Point(-1.0, -1.0);
            // Both points default to (-1, -1). A missing entry leaves its point there, and entries
            // beyond the second are ignored.
            Point end_point = new Point(-1.0, -1.0);

            bool is_candle = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
            int candle_group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double point_width = -1.0;
            if (is_candle)
            {
                // One step is the candle width plus the gap on the candle page (e.g. 4 + 2 = 6).
                // Elsewhere it is the axis area width / 240 (e.g. 480 / 240 = 2).
                point_width = info.point_width + info.interval_width;
            }
            else
            {
                point_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240.0;
            }

            DateTime first_time = new DateTime();
            int cur_start_index = -1;
            double right_value = 0.0;

            foreach (var stru in list_time_with_price)
            {
                DateTime time_temp = new DateTime();
                if (k == 0)
                {
                    if (is_candle)
                    {
                        time_temp = TryParseExactDateTime(stru.time.ToString());
                    }
                    else
                    {
                        time_temp = Helpers.from_garvitia_time(stru.time);
                    }
                    first_time = time_temp;

                    double x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(time_temp);
                    cur_start_index = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.value_to_index(time_temp);
                    // The start entry's right_value is kept and also scales the end price.
                    right_value = get_right_value(time_temp, stru.open_price, k);
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(stru.price * right_value);

                    start_point = new Point(x, y);
                }
                else if (k == 1)
                {
                    double x = 0.0;
                    // End times above 100000000 are absolute. Others are a distance that
                    // long_distance_to_time applies to first_time.
                    if (stru.time > 100000000)
                    {
                        time_temp = Helpers.from_garvitia_time(stru.time);
                    }
                    else //返回的天数差
                    {
                        long day_distance = stru.time;

                        time_temp = long_distance_to_time(day_distance, first_time, point_width);   //从第一个点的时间增加差值赋值
                    }

                    // A distance end is extrapolated when the start index plus the distance passes
                    // the scale count, when the distance alone passes it, or when the derived time
                    // has year 1, a default DateTime. E.g. start x 40, point_width 6 and distance
                    // 10 give x = 100.
                    if (stru.time <= 100000000 &&
                        ((cur_start_index >= 0 && cur_start_index + stru.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count)
                        || stru.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count
                        || time_temp.Year == 1))
                    {
                        x = start_point.X + point_width * stru.time;
                    }
                    else
                    {
                        x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(time_temp);
                    }
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(stru.price * right_value);

                    end_point = new Point(x, y);
                }
                k = k + 1;
            }

            GraphicsBase Cur_traitslinesegm =
            new GraphicsAmplitudeRuler(start_point, end_point,
            LineWidth, ObjectColor, fuquan_state,version,false);

            // Only a nonzero ID overrides the Id set by the ruler's constructor.
            if (this.ID != 0)
            {
                Cur_traitslinesegm.Id = this.ID;
            }
            return Cur_traitslinesegm;
        }

        /// <summary>
        /// Exposes the base lineWidth field that is given to the rebuilt ruler.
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
        /// Exposes the base objectColor field that is given to the rebuilt ruler.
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
