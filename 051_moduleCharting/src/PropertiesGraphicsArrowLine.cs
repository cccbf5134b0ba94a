/*
 * Rebuilds an arrow line from stored time and price anchors, and exposes its width and color for
 * editing. The constructor hands the live graphic's Start and End points to init_param.
 * CreateGraphics reads list_time_with_price back: the first entry becomes a pixel point, and the
 * second is placed either at an absolute time or at a number of candles past the first. Pixel
 * mapping goes through whatever widget and main chart drawline_instance currently holds, so the
 * same stored data can land on different pixels after the chart changes.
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
    public class PropertiesGraphicsArrowLine : PropertiesGraphicsBase
    {
        public PropertiesGraphicsArrowLine() { }

        /// <summary>
        /// Passes the line to init_param as a two-point list, start first and end second.
        /// </summary>
        public PropertiesGraphicsArrowLine(GraphicsArrowLine line)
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
        /// Returns a new GraphicsArrowLine on each call; an anchor with no matching stored entry
        /// stays at (-1, -1).
        /// </summary>
        public override GraphicsBase CreateGraphics()
        {
            int step_time_index = 0;
            Point AnchorStart = new Point(-1, -1);
            Point AnchorEnd = new Point(-1, -1);

            // Whether the candle canvas is visible decides both where the per-candle width comes
            // from and how the first stored time is decoded.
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
                // With no visible candles, the axis width is split into 240 equal slots, so a
                // 480-pixel axis gives 2.0 pixels per candle.
                per_candle_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240.0;
            }
            DateTime startTime = DateTime.MinValue;
            int xIndex = -1;
            double fq_right = 0.0;

            // Only the first two entries are used and later ones are skipped; an empty list leaves
            // both anchors at (-1, -1).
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
                    // The adjustment factor is computed once from the first point and reused for
                    // the end point's price.
                    fq_right = get_right_value(curTime, tmp.open_price, step_time_index);
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(tmp.price * fq_right);
                    AnchorStart = new Point(x, y);
                }
                else if (step_time_index == 1)
                {
                    double x2 = 0.0;
                    // A value above 100000000 is decoded as an absolute time whatever the canvas
                    // state; a smaller value counts candles after the first point.
                    if (tmp.time > 100000000)
                    {
                        curTime = Helpers.from_garvitia_time(tmp.time);
                    }
                    else
                    {
                        curTime = long_distance_to_time(tmp.time, startTime, per_candle_width);
                    }

                    // Since && binds tighter than ||, this means a candle count that runs past the
                    // axis scale count from xIndex, or exceeds that count by itself. Example:
                    // xIndex 230 plus 20 candles is 250, more than 240 scales, so with start X 100
                    // and 4 pixels per candle, x2 = 100 + 4 * 20 = 180.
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
            GraphicsBase gx = new GraphicsArrowLine(AnchorStart, AnchorEnd, lineWidth, objectColor, fuquan_state, version, false);

            // A nonzero stored ID is copied onto the new graphic; zero leaves the graphic's own Id
            // unchanged.
            if (ID != 0)
                gx.Id = ID;

            return gx;
        }
    }
}
