using Weldalio.Sdk;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using Weldalio.Core;

namespace Module.Charting
{
    /// <summary>
    /// Rebuilds the nine-point wave line. The public time and price fields are not read by
    /// CreateGraphics.
    /// </summary>
    public class PropertiesGraphics8LangLine : PropertiesGraphicsBase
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

        public PropertiesGraphics8LangLine() { }

        /// <summary>
        /// The nine points are stored in order. Index 0 is the reference anchor, and indexes 1 to 8
        /// map to p2 to p9.
        /// </summary>
        public PropertiesGraphics8LangLine(Graphics8LangLine line)
        {
            List<Point> point_list = new List<Point>();
            point_list.Add(line.point1);
            point_list.Add(line.point2);
            point_list.Add(line.point3);
            point_list.Add(line.point4);
            point_list.Add(line.point5);
            point_list.Add(line.point6);
            point_list.Add(line.point7);
            point_list.Add(line.point8);
            point_list.Add(line.point9);
            init_param(line, point_list);
        }

        //创建图形
        public override GraphicsBase CreateGraphics()
        {
            int index = 0;
            var p1 = new Point(-1, -1);
            var p2 = new Point(-1, -1);
            var p3 = new Point(-1, -1);
            var p4 = new Point(-1, -1);
            var p5 = new Point(-1, -1);
            var p6 = new Point(-1, -1);
            var p7 = new Point(-1, -1);
            var p8 = new Point(-1, -1);
            var p9 = new Point(-1, -1);

            bool show_day_chart = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;

            int candle_group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double point_interval = -1;
            if (show_day_chart) { point_interval = (info.point_width + info.interval_width); }
            else { point_interval = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240; }
            
            DateTime first_time = new DateTime();
            int first_index = -1;
            double right_value = 0;
            foreach (struct_time_price time_with_price in list_time_with_price)
            {
                DateTime garvitia_time = new DateTime();
                if (index == 0)
                {
                    if (show_day_chart) { garvitia_time = TryParseExactDateTime(time_with_price.time.ToString()); }
                    else { garvitia_time = Helpers.from_garvitia_time(time_with_price.time); }
                    first_time = garvitia_time;
                    double time_x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(garvitia_time);
                    first_index = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.value_to_index(garvitia_time);
                    right_value = get_right_value(garvitia_time, time_with_price.open_price, index);
                    double price_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price * right_value);
                    p1 = new Point(time_x, price_y);
                }
                else
                {
                    double x = 0;
                    double y;
                    if (time_with_price.time > 100000000)
                    {
                        garvitia_time = Helpers.from_garvitia_time(time_with_price.time);
                    }
                    else
                    {
                        garvitia_time = this.long_distance_to_time(time_with_price.time, first_time, point_interval);
                    }
                    if (time_with_price.time <= 100000000 && ((first_index >= 0 && first_index + time_with_price.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count) || time_with_price.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count))
                    {
                        x = p1.X + point_interval * time_with_price.time;
                    }
                    else if (time_with_price.time <= 100000000 && garvitia_time.Year == 1)
                    {
                        x = p1.X + point_interval * time_with_price.time;
                    }
                    else
                    {
                        x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(garvitia_time);
                    }
                    y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price * right_value);
                    if (index == 1)
                    {
                        p2 = new Point(x, y);
                    }
                    else if (index == 2)
                    {
                        p3 = new Point(x, y);
                    }
                    else if (index == 3)
                    {
                        p4 = new Point(x, y);
                    }
                    else if (index == 4)
                    {
                        p5 = new Point(x, y);
                    }
                    else if (index == 5)
                    {
                        p6 = new Point(x, y);
                    }
                    else if (index == 6)
                    {
                        p7 = new Point(x, y);
                    }
                    else if (index == 7)
                    {
                        p8 = new Point(x, y);
                    }
                    else if (index == 8)
                    {
                        p9 = new Point(x, y);
                    }
                }

                index++;
            }
            GraphicsBase g = new Graphics8LangLine(p1, p2, p3, p4, p5, p6, p7, p8, p9, lineWidth, objectColor, fuquan_state, version, false);
            if (ID != 0) { g.Id = ID; }
            return g;
        }

        public double LineWidth
        {
            get { return this.lineWidth; }
            set { this.lineWidth = value; }
        }

        public System.Windows.Media.Color ObjectColor
        {
            get { return this.objectColor; }
            set { this.objectColor = value; }
        }
    }
}
