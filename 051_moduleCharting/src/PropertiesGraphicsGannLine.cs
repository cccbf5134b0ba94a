/*
 * Builds a Gann line again from stored time and price anchors, and exposes its line width and
 * color. Constructing from a GraphicsGannLine sends that line and its Start and End points to
 * init_param. CreateGraphics walks list_time_with_price in order. The first entry gives the start
 * pixel and an adjustment factor. The second gives the end pixel, using either a decoded time or a
 * candle count past the start. It relies on the chart and widget current in drawline_instance when
 * it runs.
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
    public class PropertiesGraphicsGannLine : PropertiesGraphicsBase
    {
        public PropertiesGraphicsGannLine() { }

        /// <summary>
        /// init_param receives the start point first and the end point second.
        /// </summary>
        public PropertiesGraphicsGannLine(GraphicsGannLine line)
        {
            List<Point> list = new List<Point>();
            list.Add(line.Start);
            list.Add(line.End);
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
        /// Produces a new GraphicsGannLine each time, with (-1, -1) for any anchor that was never
        /// filled.
        /// </summary>
        public override GraphicsBase CreateGraphics()
        {
            int step_time_index = 0;
            Point AnchorStart = new Point(-1, -1);
            Point AnchorEnd = new Point(-1, -1);

            // The candle canvas state is read once, and both the candle width and the first-time
            // decoding depend on it.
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
                // Fallback width: for example, a 720-pixel axis area divided by 240 gives 3.0
                // pixels per candle.
                per_candle_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240.0;
            }
            DateTime startTime = DateTime.MinValue;
            int xIndex = -1;
            double fq_right = 0.0;

            // The loop ignores entries after the second; with no entries both anchors remain (-1,
            // -1).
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
                    // The factor taken at the start time also scales the end price below.
                    fq_right = get_right_value(curTime, tmp.open_price, step_time_index);
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(tmp.price * fq_right);
                    AnchorStart = new Point(x, y);
                }
                else if (step_time_index == 1)
                {
                    double x2 = 0.0;
                    // Above 100000000 the value is an absolute time; at or below it, the value is
                    // a candle count from the start time.
                    if (tmp.time > 100000000)
                    {
                        curTime = Helpers.from_garvitia_time(tmp.time);
                    }
                    else
                    {
                        curTime = long_distance_to_time(tmp.time, startTime, per_candle_width);
                    }

                    // && binds before ||, so the whole test needs a candle count that goes past
                    // the axis scale count, measured from xIndex or on its own. Example: xIndex
                    // 100, 50 candles and 120 scales gives 150 > 120, so x2 = start X + per-candle
                    // width * 50.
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
                step_time_index++;
            }
            GraphicsBase gx = new GraphicsGannLine(AnchorStart, AnchorEnd, lineWidth, objectColor, fuquan_state, version, false);

            // The stored ID replaces the new graphic's Id only when it is nonzero.
            if (ID != 0)
                gx.Id = ID;

            return gx;
        }
    }
}
