/*
 * Rebuilds a time ruler from two stored time and price entries, and exposes its width and color. A
 * live GraphicsTimeRuler's Start and End are handed to init_param by the constructor.
 * CreateGraphics turns the first stored entry into a start pixel. It turns the second into an end
 * pixel, placed by absolute time or by candle count past the start. The end price is scaled by a
 * factor computed at the end time rather than reusing the start's factor.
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
    public class PropertiesGraphicsTimeRuler : PropertiesGraphicsBase
    {
        public PropertiesGraphicsTimeRuler() { }

        /// <summary>
        /// The two points are listed start then end.
        /// </summary>
        public PropertiesGraphicsTimeRuler(GraphicsTimeRuler line)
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
        /// Returns a new GraphicsTimeRuler; anchors missing from the stored list remain (-1, -1).
        /// </summary>
        public override GraphicsBase CreateGraphics()
        {
            int step_time_index = 0;
            Point AnchorStart = new Point(-1, -1);
            Point AnchorEnd = new Point(-1, -1);

            // Canvas visibility picks the candle width source and the decoder for the first time.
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
                // Example: a 240-pixel axis area with no visible candles gives exactly 1.0 pixel
                // per candle.
                per_candle_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240.0;
            }
            DateTime startTime = DateTime.MinValue;
            int xIndex = -1;
            double fq_right = 0.0;

            // Index 0 gives the start and index 1 the end; later entries are ignored.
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
                    // This start-time factor is applied to the start price only.
                    fq_right = get_right_value(curTime, tmp.open_price, step_time_index);
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(tmp.price * fq_right);
                    AnchorStart = new Point(x, y);
                }
                else if (step_time_index == 1)
                {
                    double x2 = 0.0;
                    // Values above 100000000 are decoded as times; smaller ones are candle counts
                    // from startTime.
                    if (tmp.time > 100000000)
                    {
                        curTime = Helpers.from_garvitia_time(tmp.time);
                    }
                    else
                    {
                        curTime = long_distance_to_time(tmp.time, startTime, per_candle_width);
                    }

                    // With && binding before ||, a candle count is placed by offset when it
                    // overruns the scale count from xIndex or by itself. Example: xIndex 239, 2
                    // candles and 240 scales gives 241 > 240, so x2 = start X + per-candle width *
                    // 2.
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
                    // The end price is scaled by get_right_value at the end time with index 1, not
                    // by fq_right.
                    double y2 = drawline_instance.get_instance()._Widget.get_point_y_from_price(tmp.price * get_right_value(curTime, tmp.open_price, step_time_index));
                    AnchorEnd = new Point(x2, y2);
                }
                step_time_index++;
            }
            GraphicsBase gx = new GraphicsTimeRuler(AnchorStart, AnchorEnd, lineWidth, objectColor, fuquan_state, version, false);

            // The new graphic takes the stored ID only when it is nonzero.
            if (ID != 0)
                gx.Id = ID;
            return gx;
        }
    }
}
