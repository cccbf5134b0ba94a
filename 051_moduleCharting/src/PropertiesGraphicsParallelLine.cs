/*
 * Rebuilds a three-point parallel-line drawing from stored time and price entries, and exposes its
 * width and color. The constructor hands first_point, second_point and third_point, in that order,
 * to init_param. CreateGraphics maps entry 0 to a start pixel and an adjustment factor. Entries 1
 * and 2 each become a pixel point, either from a decoded absolute time or from a candle count. The
 * candle count is measured from the first point in both cases. All mapping uses the chart and
 * widget current in drawline_instance.
 */
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Weldalio.Widgets
{
    [Serializable]
    public class PropertiesGraphicsParallelLine : PropertiesGraphicsBase
    {
        public PropertiesGraphicsParallelLine() { }

        /// <summary>
        /// Three points are recorded, unlike the two-point drawings, and their order decides which
        /// becomes start, end and third.
        /// </summary>
        public PropertiesGraphicsParallelLine(GraphicsParallelLine line)
        {
            List<Point> list = new List<Point>();
            list.Add(line.first_point);
            list.Add(line.second_point);
            list.Add(line.third_point);
            init_param(line, list);      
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

        /// <summary>
        /// Any of the three anchors left unfilled by the stored list is passed on as (-1, -1).
        /// </summary>
        public override GraphicsBase CreateGraphics()
        {
            int step_time_index = 0;
            Point AnchorStart = new Point(-1, -1);
            Point AnchorEnd = new Point(-1, -1);
            Point AnchorThird = new Point(-1, -1);

            // Candle-canvas visibility decides the per-candle width and how the first time is
            // decoded.
            bool state = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
            int group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info info = candle_instance.get_instance().get_candle_info(group_id);
            double per_candle_width = -1;
            if (state)
            {
                per_candle_width = info.point_width + info.interval_width;
            }
            else
            {
                // Without visible candles: for example, a 960-pixel axis divided by 240 gives 4.0
                // pixels per candle.
                per_candle_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240.0;
            }
            DateTime startTime = DateTime.MinValue;
            int xIndex = -1;
            double fq_right = 0.0;

            // Index 0 is the start, 1 is the second point, 2 is the third, and anything after that
            // is ignored.
            foreach (struct_time_price tmp in list_time_with_price)
            {
                DateTime curTime = new DateTime();
                if (step_time_index == 0)
                {
                    if (state)
                    {
                        curTime = TryParseExactDateTime(tmp.time.ToString());
                    }
                    else
                    {
                        curTime = Helpers.from_garvitia_time(tmp.time);
                    }
                    startTime = curTime;
                    double x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(curTime);
                    xIndex = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.value_to_index(curTime);
                    // This factor, taken at the first point, scales the prices of all three
                    // points.
                    fq_right = get_right_value(curTime, tmp.open_price, step_time_index);
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(tmp.price * fq_right);
                    AnchorStart = new Point(x, y);
                }
                else if (step_time_index == 1)
                {
                    double x2 = 0.0;
                    // The 100000000 threshold splits absolute times from candle counts after
                    // startTime.
                    if (tmp.time > 100000000)
                    {
                        curTime = Helpers.from_garvitia_time(tmp.time);
                    }
                    else
                    {
                        curTime = long_distance_to_time(tmp.time, startTime, per_candle_width);
                    }

                    // && binds tighter than ||, so the offset path needs a candle count that
                    // passes the axis scale count, measured from xIndex or alone. Example: xIndex
                    // 200, 60 candles and 240 scales gives 260 > 240, so x2 = start X + per-candle
                    // width * 60.
                    if (tmp.time <= 100000000
                        && (xIndex >= 0 && xIndex + tmp.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count
                        || tmp.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count))
                    {
                        x2 = AnchorStart.X + per_candle_width * tmp.time;
                    }
                    else if (tmp.time <= 100000000 && curTime.Year == 1)
                    {
                        x2 = AnchorStart.X + per_candle_width * tmp.time;
                    }
                    else
                    {
                        x2 = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(curTime);
                    }
                    double y2 = drawline_instance.get_instance()._Widget.get_point_y_from_price(tmp.price * fq_right);
                    AnchorEnd = new Point(x2, y2);
                }
                else if (step_time_index == 2)
                {
                    // The third point repeats the second point's logic, but its candle count is
                    // measured from the first point, not from the second.
                    double x2 = 0.0;
                    if (tmp.time > 100000000)
                    {
                        curTime = Helpers.from_garvitia_time(tmp.time);
                    }
                    else
                    {
                        curTime = long_distance_to_time(tmp.time, startTime, per_candle_width);
                    }

                    // Example: start X 50, 5 pixels per candle, 70 candles past a 240-scale axis
                    // at xIndex 180 gives x = 50 + 5 * 70 = 400.
                    if (tmp.time <= 100000000
                        && (xIndex >= 0 && xIndex + tmp.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count
                        || tmp.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count))
                    {
                        x2 = AnchorStart.X + per_candle_width * tmp.time;
                    }
                    else if (tmp.time <= 100000000 && curTime.Year == 1)
                    {
                        x2 = AnchorStart.X + per_candle_width * tmp.time;
                    }
                    else
                    {
                        x2 = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(curTime);
                    }
                    double y2 = drawline_instance.get_instance()._Widget.get_point_y_from_price(tmp.price * fq_right);
                    AnchorThird = new Point(x2, y2);
                }
                step_time_index++;
            }
            GraphicsBase gx = new GraphicsParallelLine(AnchorStart, AnchorEnd,AnchorThird, lineWidth, objectColor, fuquan_state, version, false);
            // The Id is taken from the stored ID only when that ID is nonzero.
            if (ID != 0)
                gx.Id = ID;
            return gx;
        }
    }
}
