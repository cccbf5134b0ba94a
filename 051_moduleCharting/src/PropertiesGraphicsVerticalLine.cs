/*
 * Rebuilds a vertical line from a single stored time and price anchor, and exposes its width and
 * color. The constructor passes only the line's Start point to init_param. CreateGraphics turns
 * the first entry of list_time_with_price into a pixel point, using the current widget's time and
 * price mapping, and builds a new GraphicsVerticalLine from it.
 */
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Weldalio.Widgets
{
    [Serializable]
    public class PropertiesGraphicsVerticalLine : PropertiesGraphicsBase
    {
        public PropertiesGraphicsVerticalLine() { }

        /// <summary>
        /// A vertical line keeps one point, so only Start is listed.
        /// </summary>
        public PropertiesGraphicsVerticalLine(GraphicsVerticalLine line)
        {
            List<Point> list = new List<Point>();
            list.Add(line.Start);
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
        /// Builds a new graphic from the first stored entry; if there is none, the anchor stays
        /// (-1, -1).
        /// </summary>
        public override GraphicsBase CreateGraphics()
        {
            int step_time_index = 0;
            Point AnchorStart = new Point(-1, -1);

            // When the candle canvas is visible, the stored number is parsed from its text as a
            // date; otherwise it is decoded with from_garvitia_time.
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
                per_candle_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240.0;
            }
            // Only the first entry is used, and any further entries are skipped.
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
                    double x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(curTime);
                    // The price is scaled by the factor for this point's time with index 0.
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(tmp.price * get_right_value(curTime, tmp.open_price, step_time_index));
                    AnchorStart = new Point(x, y);
                }
                step_time_index++;
            }
            GraphicsBase gx = new GraphicsVerticalLine(AnchorStart, lineWidth, objectColor, fuquan_state, version, false);

            // A nonzero stored ID replaces the new graphic's Id; zero leaves it as it was.
            if (ID != 0)
                gx.Id = ID;
            return gx;
        }
    }
}
