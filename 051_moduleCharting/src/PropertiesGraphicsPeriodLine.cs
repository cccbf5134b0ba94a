/*
 * Rebuilds a period line from stored time and price anchors, and exposes its width and color. When
 * built from a live GraphicsPeriodLine, its Start and End go to init_param. CreateGraphics reads
 * the first stored entry as the start pixel and adjustment factor. It reads the second as an end
 * pixel placed by decoded time or by candle offset, then returns a new GraphicsPeriodLine. The
 * placement depends on the chart and widget current when it runs.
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
    public class PropertiesGraphicsPeriodLine : PropertiesGraphicsBase
    {
        public PropertiesGraphicsPeriodLine() { }

        /// <summary>
        /// The start point goes into the list before the end point.
        /// </summary>
        public PropertiesGraphicsPeriodLine(GraphicsPeriodLine line)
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
        /// A new graphic is returned on each call; a missing stored entry leaves its anchor at (-1,
        /// -1).
        /// </summary>
        public override GraphicsBase CreateGraphics()
        {
            int step_time_index = 0;
            Point AnchorStart = new Point(-1, -1);
            Point AnchorEnd = new Point(-1, -1);

            // Read once: it chooses the per-candle width source and the decoder for the first
            // time.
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
                // Fallback example: a 600-pixel axis gives 600 / 240 = 2.5 pixels per candle.
                per_candle_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240.0;
            }
            DateTime startTime = DateTime.MinValue;
            int xIndex = -1;
            double fq_right = 0.0;

            // Only indices 0 and 1 are handled, and extra entries are passed over.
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
                    // The start point's factor is kept and applied to the end price too.
                    fq_right = get_right_value(curTime, tmp.open_price, step_time_index);
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(tmp.price * fq_right);
                    AnchorStart = new Point(x, y);
                }
                else if (step_time_index == 1)
                {
                    double x2 = 0.0;
                    // A value above 100000000 is an absolute time; otherwise it is a number of
                    // candles after startTime.
                    if (tmp.time > 100000000)
                    {
                        curTime = Helpers.from_garvitia_time(tmp.time);
                    }
                    else
                    {
                        curTime = long_distance_to_time(tmp.time, startTime, per_candle_width);
                    }

                    // Since && binds before ||, a candle count takes the offset path when xIndex
                    // plus the count, or the count alone, exceeds the axis scale count. Example:
                    // xIndex 235, 10 candles and 240 scales gives 245 > 240, so x2 = start X +
                    // per-candle width * 10.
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
            GraphicsBase gx = new GraphicsPeriodLine(AnchorStart, AnchorEnd, lineWidth, objectColor, fuquan_state, version, false);

            // The stored ID is applied only when it is nonzero.
            if (ID != 0)
                gx.Id = ID;

            return gx;
        }
    }
}
