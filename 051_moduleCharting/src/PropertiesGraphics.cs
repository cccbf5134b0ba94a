/*
 * Rebuilds chart drawings at the current chart scale from stored anchors of time and price. Each
 * Properties class is built from a live graphic, whose points it hands to init_param. Later its
 * CreateGraphics walks list_time_with_price by position and turns each anchor into screen
 * coordinates through the objects returned by drawline_instance.get_instance() and
 * candle_instance.get_instance(). It then builds a new graphic of the matching type. The channel
 * line, wave ruler, ellipse and Fibonacci line take x from the first anchor's date and from dates
 * or slot offsets for later anchors, while the price-only shapes pin every point to the middle of
 * the plot area.
 */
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

namespace Weldalio.Widgets
{
    /// <summary>
    /// Holds the anchors of a three-point channel line; CreateGraphics turns them back into a
    /// GraphicsChannelLine at the current chart scale.
    /// </summary>
    public class PropertiesGraphicsChannelLine : PropertiesGraphicsBase
    {
        public PropertiesGraphicsChannelLine() { }

        /// <summary>
        /// Hands the three points to init_param in the order first, second, third, which is the
        /// order in which CreateGraphics assigns anchors to point1, point2 and point3.
        /// </summary>
        public PropertiesGraphicsChannelLine(GraphicsChannelLine line)
        {
            List<Point> point_list = new List<Point>();
            point_list.Add(line.first_point);
            point_list.Add(line.second_point);
            point_list.Add(line.third_point);
            init_param(line, point_list);
        }

        /// <summary>
        /// The first anchor fixes point1, its slot index first_index and the price factor
        /// right_value, and the second and third anchors are placed relative to it. Anchors past
        /// the third are skipped, and a missing anchor leaves its point at (-1, -1).
        /// </summary>
        public override GraphicsBase CreateGraphics()
        {
            // index counts anchors as the foreach walks them, because the branches below choose
            // each anchor's role by its position.
            int index = 0;
            var point1 = new Point(-1, -1);
            var point2 = new Point(-1, -1);
            var point3 = new Point(-1, -1);

            // The visibility of the candle canvas selects daily-chart mode, which decides both how
            // the first anchor's time is read and how wide one slot is.
            bool show_day_chart = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;

            int candle_group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double point_interval = -1;
            // point_interval is the width in pixels of one slot. On the daily chart it is a candle
            // plus its gap, so point_width 6 and interval_width 2 give 8; otherwise the x-axis
            // area is split into 240 equal slots, so a width of 960 gives 4.
            if (show_day_chart) { point_interval = (info.point_width + info.interval_width); }
            else { point_interval = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240; }
            
            // first_time, first_index and right_value are written only by the first anchor and
            // read by the later ones, so the list has to start with that anchor; an empty list
            // returns a line whose points are all (-1, -1).
            DateTime first_time = new DateTime();
            int first_index = -1;
            double right_value = 0;
            foreach (struct_time_price time_with_price in list_time_with_price)
            {
                DateTime garvitia_time = new DateTime();
                if (index == 0)
                {
                    // On the daily chart the first anchor's time is read as a date string. On the
                    // intraday chart it goes through from_garvitia_time. Later anchors do not switch
                    // on show_day_chart; they use the 100000000 threshold instead.
                    if (show_day_chart) { garvitia_time = TryParseExactDateTime(time_with_price.time.ToString()); }
                    else { garvitia_time = Helpers.from_garvitia_time(time_with_price.time); }
                    first_time = garvitia_time;
                    // x comes straight from the date, while first_index is the date's slot on the
                    // x axis and is used only by the overflow test for later anchors.
                    double time_x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(garvitia_time);
                    first_index = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.value_to_index(garvitia_time);
                    // right_value is worked out once, from the first anchor's date and open price,
                    // and then multiplies the price of every anchor, so all three points share one
                    // factor.
                    right_value = get_right_value(garvitia_time, time_with_price.open_price, index);
                    double price_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price * right_value);
                    point1 = new Point(time_x, price_y);
                }
                else if (index == 1)
                {
                    double x = 0;
                    double y;
                    // Time values above 100000000 are absolute times for from_garvitia_time. Values
                    // at or below it are a count of slots after the first anchor. The same
                    // threshold has to hold in the x branches below.
                    if (time_with_price.time > 100000000)
                    {
                        garvitia_time = Helpers.from_garvitia_time(time_with_price.time);
                    }
                    else
                    {
                        // An offset goes to long_distance_to_time together with the first anchor's
                        // date and the slot width, to get the date it would fall on.
                        garvitia_time = this.long_distance_to_time(time_with_price.time, first_time, point_interval);
                    }
                    // An offset that runs past the axis is extrapolated in pixels from point1.
                    // Example: first_index 200, offset 50 and 240 scales give 250 > 240, so x =
                    // point1.X + 50 * point_interval. When first_index is negative, only the
                    // offset itself is compared with the scale count.
                    if (time_with_price.time <= 100000000 && ((first_index >= 0 && first_index + time_with_price.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count) || time_with_price.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count))
                    {
                        x = point1.X + point_interval * time_with_price.time;
                    }
                    else if (time_with_price.time <= 100000000 && garvitia_time.Year == 1)
                    {
                        // Year 1 is the DateTime default, so there is no real date to look up and
                        // the offset is extrapolated from point1 the same way.
                        x = point1.X + point_interval * time_with_price.time;
                    }
                    else
                    {
                        // Absolute times, and offsets that land inside the axis with a real date,
                        // take x from the date lookup.
                        x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(garvitia_time);
                    }
                    // The price is scaled by the first anchor's right_value, not by a factor of
                    // its own.
                    y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price * right_value);
                    point2 = new Point(x, y);
                }
                else if (index == 2)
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
                    // Like the second anchor, the third has a Year == 1 fallback. A default
                    // date from long_distance_to_time is placed by extrapolation.
                    if (time_with_price.time <= 100000000 && ((first_index >= 0 && first_index + time_with_price.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count) || time_with_price.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count))
                    {
                        x = point1.X + point_interval * time_with_price.time;
                    }
                    else if (time_with_price.time <= 100000000 && garvitia_time.Year == 1)
                    {
                        x = point1.X + point_interval * time_with_price.time;
                    }
                    else
                    {
                        x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(garvitia_time);
                    }
                    y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price * right_value);
                    point3 = new Point(x, y);
                }
                index++;
            }
            // A missing anchor reaches the constructor as (-1, -1) rather than causing an error.
            GraphicsBase g = new GraphicsChannelLine(point1,point2,point3,lineWidth, objectColor, fuquan_state, version, false);
            // A zero ID leaves g.Id as the constructor set it; any other stored ID is carried over
            // to the rebuilt line.
            if (ID != 0) { g.Id = ID; }
            return g;
        }

        /// <summary>
        /// Wraps the inherited lineWidth field that CreateGraphics passes to the new graphic.
        /// </summary>
        public double LineWidth
        {
            get { return this.lineWidth; }
            set { this.lineWidth = value; }
        }

        /// <summary>
        /// Wraps the inherited objectColor field that CreateGraphics passes to the new graphic.
        /// </summary>
        public System.Windows.Media.Color ObjectColor
        {
            get { return this.objectColor; }
            set { this.objectColor = value; }
        }
    }

    /// <summary>
    /// Holds three anchors of a wave ruler and rebuilds a GraphicsWaveRuler from them.
    /// </summary>
    public class PropertiesGraphicsWaveRuler : PropertiesGraphicsBase
    {
        public PropertiesGraphicsWaveRuler() { }

        /// <summary>
        /// The points go to init_param in the order first, second, third, matching point1, point2
        /// and point3 in CreateGraphics.
        /// </summary>
        public PropertiesGraphicsWaveRuler(GraphicsWaveRuler line)
        {
            List<Point> point_list = new List<Point>();
            point_list.Add(line.first_point);
            point_list.Add(line.second_point);
            point_list.Add(line.third_point);
            init_param(line, point_list);
        }

        /// <summary>
        /// Places points exactly as PropertiesGraphicsChannelLine.CreateGraphics does. A change to
        /// the 100000000 threshold, to the slot width or to the overflow tests has to be made in
        /// every class here that repeats them, or the shapes will disagree.
        /// </summary>
        public override GraphicsBase CreateGraphics()
        {
            int index = 0;
            var point1 = new Point(-1, -1);
            var point2 = new Point(-1, -1);
            var point3 = new Point(-1, -1);

            bool show_day_chart = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;

            int candle_group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double point_interval = -1;
            // The slot width is one candle plus its gap on the daily chart, or a 240th of the
            // x-axis area otherwise.
            if (show_day_chart) { point_interval = (info.point_width + info.interval_width); }
            else { point_interval = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240; }

            DateTime first_time = new DateTime();
            int first_index = -1;
            double right_value = 0;
            foreach (struct_time_price time_with_price in list_time_with_price)
            {
                // garvitia_time is reset on each pass, so a third anchor never sees the second
                // anchor's date.
                DateTime garvitia_time = new DateTime();
                if (index == 0)
                {
                    if (show_day_chart) { garvitia_time = TryParseExactDateTime(time_with_price.time.ToString()); }
                    else { garvitia_time = Helpers.from_garvitia_time(time_with_price.time); }
                    first_time = garvitia_time;
                    double time_x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(garvitia_time);
                    first_index = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.value_to_index(garvitia_time);
                    // The factor comes only from the first anchor and scales the prices of all
                    // three points.
                    right_value = get_right_value(garvitia_time, time_with_price.open_price, index);
                    double price_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price * right_value);
                    point1 = new Point(time_x, price_y);
                }
                else if (index == 1)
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
                    // Past the end of the axis, x = point1.X + offset * point_interval; with
                    // first_index 100, offset 20 and 100 scales, 120 > 100 selects this branch.
                    if (time_with_price.time <= 100000000 && ((first_index >= 0 && first_index + time_with_price.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count) || time_with_price.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count))
                    {
                        x = point1.X + point_interval * time_with_price.time;
                    }
                    else if (time_with_price.time <= 100000000 && garvitia_time.Year == 1)
                    {
                        // A default date (Year 1) from the offset conversion also falls back to
                        // pixel extrapolation.
                        x = point1.X + point_interval * time_with_price.time;
                    }
                    else
                    {
                        x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(garvitia_time);
                    }
                    y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price * right_value);
                    point2 = new Point(x, y);
                }
                else if (index == 2)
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
                    // The third anchor runs the same tests against point1, not against point2, so
                    // its offset counts from the first anchor.
                    if (time_with_price.time <= 100000000 && ((first_index >= 0 && first_index + time_with_price.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count) || time_with_price.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count))
                    {
                        x = point1.X + point_interval * time_with_price.time;
                    }
                    else if (time_with_price.time <= 100000000 && garvitia_time.Year == 1)
                    {
                        x = point1.X + point_interval * time_with_price.time;
                    }
                    else
                    {
                        x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(garvitia_time);
                    }
                    y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price * right_value);
                    point3 = new Point(x, y);
                }
                index++;
            }
            // All three points and the shared style fields go to the new wave ruler; missing
            // anchors stay at (-1, -1).
            GraphicsBase g = new GraphicsWaveRuler(point1, point2, point3, lineWidth, objectColor, fuquan_state, version, false);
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

    /// <summary>
    /// Rebuilds a position line from one anchored price and a second price value.
    /// </summary>
    public class PropertiesGraphicsPisitionLine : PropertiesGraphicsBase
    {
        public PropertiesGraphicsPisitionLine() { }

        public PropertiesGraphicsPisitionLine(GraphicsPositionLine line)
        {

        }

        //创建图形
        public override GraphicsBase CreateGraphics()
        {
            // Only prices are read: the first anchor gives point1's y and first_price, the second
            // gives second_price, and later anchors are skipped. No right_value factor is applied
            // here, unlike the time-based shapes.
            int index = 0;
            var point1 = new Point(-1, -1);
            
            // x is the horizontal middle of the plot area, so Left 50 and Right 850 give 450;
            // stored times play no part in placement.
            Rect plot_aera = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            double x_center_y = (plot_aera.Left + plot_aera.Right) / 2;

            double second_price = 0;
            double first_price = 0;
            foreach (struct_time_price time_with_price in list_time_with_price)
            {
                if(index ==0)
                {
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price);
                    first_price = time_with_price.price;
                    point1 = new Point(x_center_y, y);
                }
                if (index == 1)
                {
                    // second_price stays a raw price and reaches the constructor as a value, not
                    // as a screen point.
                    second_price = time_with_price.price;
                }
                index++;
            }


            // _price is assigned after construction from the first anchor's raw price; with an
            // empty list both prices stay 0 and point1 stays (-1, -1).
            GraphicsBase g = new GraphicsPositionLine(point1, second_price, lineWidth, objectColor, fuquan_state, version, false, false);
            (g as GraphicsPositionLine)._price = first_price;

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

    /// <summary>
    /// Rebuilds a two-price analysis graphic whose two points both sit at the middle of the plot
    /// area.
    /// </summary>
    public class PropertiesGraphicsChengYaAnalysis : PropertiesGraphicsBase
    {
        public PropertiesGraphicsChengYaAnalysis() { }

        /// <summary>
        /// Start and End go to init_param in that order, and CreateGraphics maps anchor 0 to point1
        /// and anchor 1 to point2.
        /// </summary>
        public PropertiesGraphicsChengYaAnalysis(GraphicsChengYaAnalysis line)
        {
            List<Point> point_list = new List<Point>();
            point_list.Add(line.Start);
            point_list.Add(line.End);
            init_param(line, point_list);
        }

        //创建图形
        public override GraphicsBase CreateGraphics()
        {
            // Each of the first two anchors yields only a y taken from its raw price; the time and
            // open price are never read.
            int index = 0;
            var point1 = new Point(-1, -1);
            var point2 = new Point(-1, -1);

            Rect plot_aera = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // The shared x is the midpoint of the plot area's left and right edges.
            double x_center_y = (plot_aera.Left + plot_aera.Right) / 2;

            foreach (struct_time_price time_with_price in list_time_with_price)
            {
                if (index == 0)
                {
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price);
                    point1 = new Point(x_center_y, y);
                }
                else if (index == 1)
                {
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price);
                    point2 = new Point(x_center_y, y);
                }
                index++;
            }

            // After construction, the user-changed flag is copied onto the new graphic from
            // _is_uesr_change_drawline.
            GraphicsBase g = new GraphicsChengYaAnalysis(point1, point2, lineWidth, objectColor, fuquan_state, version, false, false);
            (g as GraphicsChengYaAnalysis).is_user_changed_drawline = _is_uesr_change_drawline;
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

    /// <summary>
    /// Rebuilds an ellipse from two corner anchors placed against the time axis.
    /// </summary>
    public class PropertiesGraphicsEllipse : PropertiesGraphicsBase
    {
        public PropertiesGraphicsEllipse() { }

        /// <summary>
        /// The bounding box's top-left and bottom-right corners become the first and second
        /// anchors.
        /// </summary>
        public PropertiesGraphicsEllipse(GraphicsEllipse ellipse)
        {
            List<Point> point_list = new List<Point>();
            point_list.Add(new Point(ellipse.Left,ellipse.Top));
            point_list.Add(new Point(ellipse.Right, ellipse.Bottom));
            init_param(ellipse, point_list);
        }

        //创建图形
        public override GraphicsBase CreateGraphics()
        {
            // Uses the channel line's placement for two anchors: anchor 0 becomes point1 and fixes
            // the slot index and price factor, anchor 1 becomes point2, and any further anchor is
            // ignored.
            int index = 0;
            var point1 = new Point(-1, -1);
            var point2 = new Point(-1, -1);

            bool show_day_chart = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;

            int candle_group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double point_interval = -1;
            // The slot width feeds both long_distance_to_time and the pixel extrapolation below.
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
                    // The first anchor's factor also scales the second corner's price.
                    right_value = get_right_value(garvitia_time, time_with_price.open_price, index);
                    double price_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price * right_value);
                    point1 = new Point(time_x, price_y);
                }
                else if (index == 1)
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
                    // A corner whose offset overruns the axis gets x = point1.X + offset *
                    // point_interval.
                    if (time_with_price.time <= 100000000 && ((first_index >= 0 && first_index + time_with_price.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count) || time_with_price.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count))
                    {
                        x = point1.X + point_interval * time_with_price.time;
                    }
                    else if (time_with_price.time <= 100000000 && garvitia_time.Year == 1)
                    {
                        // A default date from the offset conversion falls back to the same
                        // extrapolation.
                        x = point1.X + point_interval * time_with_price.time;
                    }
                    else
                    {
                        x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(garvitia_time);
                    }
                    y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price * right_value);
                    point2 = new Point(x, y);
                }
                index++;
            }
            // Coordinates are passed as left, top, right, bottom straight from point1 and point2,
            // with no reordering, so a second anchor left of or above the first is passed
            // unchanged.
            GraphicsBase g = new GraphicsEllipse(point1.X, point1.Y, point2.X, point2.Y, lineWidth, objectColor, fuquan_state, version, false);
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


    /// <summary>
    /// Rebuilds a Fibonacci line from a start anchor and an end anchor, plus five level points
    /// between their prices.
    /// </summary>
    public class PropertiesGraphicsFibonacciLine : PropertiesGraphicsBase
    {
        public PropertiesGraphicsFibonacciLine() { }
        /// <summary>
        /// point_1 and then point_base go to init_param; CreateGraphics makes the first the start
        /// point and the second the end point.
        /// </summary>
        public PropertiesGraphicsFibonacciLine(GraphicsFibonacciLine line)
        {
            List<Point> point_list = new List<Point>();
            point_list.Add(line.point_1);
            point_list.Add(line.point_base);
            init_param(line, point_list);
        }

        //创建图形
        public override GraphicsBase CreateGraphics()
        {
            // Places start_point and end_point as the channel line places its first two anchors,
            // then derives five level prices from the two anchor prices and puts every level at
            // start_point's x.
            int index = 0;
            var start_point = new Point(-1, -1);
            var end_point = new Point(-1, -1);

            var point_tens_32 = new Point(-1, -1);
            var point_five_00 = new Point(-1, -1);
            var point_six_18 = new Point(-1, -1);

            var point_tens_191 = new Point(-1, -1);
            var point_tens_809 = new Point(-1, -1);

            // price_1 and price_2 keep the raw anchor prices without right_one_value, and every
            // level price is computed from them.
            double price_1 = 0;
            double price_2 = 0;

            bool show_day_chart = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
            int candle_group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double point_interval = -1;
            if (show_day_chart) { point_interval = (info.point_width + info.interval_width); }
            else { point_interval = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240; }

            int first_index = -1;
            DateTime first_time = new DateTime();

            // right_one_value comes from the first anchor and scales only the y of start_point and
            // end_point.
            double right_one_value = 0;

            foreach (struct_time_price time_with_price in list_time_with_price)
            {
                DateTime garvitia_time = new DateTime();
                if (index == 0)
                {
                    // On the daily chart the numeric time is parsed as a date string; otherwise it
                    // goes through from_garvitia_time.
                    if (show_day_chart) { garvitia_time = TryParseExactDateTime(time_with_price.time.ToString()); }
                    else { garvitia_time = Helpers.from_garvitia_time(time_with_price.time); }
                    first_time = garvitia_time;
                    right_one_value = get_right_value(garvitia_time, time_with_price.open_price, index);
                    double price_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price* right_one_value);
                    first_index = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.value_to_index(garvitia_time);
                    double time_x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(garvitia_time);
                    start_point = new Point(time_x, price_y);
                    price_1 = time_with_price.price;
                }
                else if (index == 1)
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
                    // An overrunning offset is extrapolated from start_point's x.
                    if (time_with_price.time <= 100000000 && ((first_index >= 0 && first_index + time_with_price.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count) || time_with_price.time > drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_scales().Count))
                    {
                        x = start_point.X + point_interval * time_with_price.time;
                    }
                    else if (time_with_price.time <= 100000000 && garvitia_time.Year == 1)
                    {
                        // A default date (Year 1) is also extrapolated from start_point.
                        x = start_point.X + point_interval * time_with_price.time;
                    }
                    else
                    {
                        x = drawline_instance.get_instance()._Widget.get_point_x_from_datetime(garvitia_time);
                    }
                    y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price * right_one_value);
                    end_point = new Point(x, y);
                    price_2 = time_with_price.price;
                }
                index++;
            }
            // Each level is price_1 plus a fraction of the signed difference, so the levels follow
            // the direction from start to end. Example: price_1 10 and price_2 20 give 11.91,
            // 13.82, 15, 16.18 and 18.09 for 0.191, 0.382, 0.5, 0.618 and 0.809.
            double price_difference = price_2 - price_1;

            double price_tens_191 = price_1 + price_difference * 0.191;
            double price_tens_809 = price_1 + price_difference * 0.809;
            double price_tens_382 = price_1 + price_difference * 0.382;
            double price_tens_500 = price_1 + price_difference * 0.5;
            double price_tens_618 = price_1 + price_difference * 0.618;


            // Go by the argument, not the variable name: these five y values are computed from the
            // 0.809, 0.618, 0.5, 0.382 and 0.191 prices in turn.
            double y_price_tens_191 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_tens_809);
            double y_price_tens_809 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_tens_618);
            double y_price_tens_382 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_tens_500);
            double y_price_tens_500 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_tens_382);
            double y_price_tens_618 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_tens_191);


            // Every level point shares start_point's x. In constructor order they sit at the
            // 0.809, 0.618, 0.5, 0.382 and 0.191 levels, which for the example prices is 18.09
            // down to 11.91.
            point_tens_32 = new Point(start_point.X, y_price_tens_191);
            point_five_00 = new Point(start_point.X, y_price_tens_809);
            point_six_18 = new Point(start_point.X, y_price_tens_382);
            point_tens_191 = new Point(start_point.X, y_price_tens_500);
            point_tens_809 = new Point(start_point.X, y_price_tens_618);

            // end_point is passed before start_point, followed by the five level points.
            GraphicsFibonacciLine g = new GraphicsFibonacciLine(end_point, start_point, point_tens_32, point_five_00, point_six_18, point_tens_191, point_tens_809, lineWidth, objectColor, fuquan_state, version, false, false);

            // The d_ fields take prices under their own ratio names, with price_1 as d_1 and
            // price_2 as d_base; no 0.809 price is stored here.
            g.d_1 = price_1;
            g.d_618 = price_tens_618;
            g.d_500 = price_tens_500;
            g.d_382 = price_tens_382;
            g.d_191 = price_tens_191;
            g.d_base = price_2;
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

    /// <summary>
    /// Rebuilds a golden-section graphic from two price anchors, with five level points, all placed
    /// at the middle of the plot area.
    /// </summary>
    public class PropertiesGraphicsGoldenAnalysis : PropertiesGraphicsBase
    {
        public PropertiesGraphicsGoldenAnalysis() { }

        /// <summary>
        /// Start and End go to init_param in that order; CreateGraphics treats anchor 0 as the base
        /// and anchor 1 as the other end.
        /// </summary>
        public PropertiesGraphicsGoldenAnalysis(GraphicsGoldenAnalysis line)
        {
            List<Point> point_list = new List<Point>();
            point_list.Add(line.Start);
            point_list.Add(line.End);
            init_param(line, point_list);
        }

        //创建图形
        public override GraphicsBase CreateGraphics()
        {
            // Any point whose anchor is missing reaches the constructor as (-1, -1).
            var point_base = new Point(-1, -1);
            var point_1 = new Point(-1, -1);
            var point_0809 = new Point(-1, -1);
            var point_0618 = new Point(-1, -1);
            var point_0500 = new Point(-1, -1);
            var point_0382 = new Point(-1, -1);
            var point_0191 = new Point(-1, -1);
            GraphicsBase g = null;

            int index = 0;
            double price_1 = 0;
            double price_2 = 0;

            // The shared x is the midpoint of the plot area, so stored times play no part.
            Rect plot_aera = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            double x_center_y = (plot_aera.Left + plot_aera.Right) / 2;

            foreach (struct_time_price time_with_price in list_time_with_price)
            {
                if (index == 0)
                {
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price);
                    point_base = new Point(x_center_y, y);
                    // The first anchor's price becomes price_2, the base, and the second anchor's
                    // price becomes price_1, so the numbering is the reverse of anchor order.
                    price_2 = time_with_price.price;
                }
                else if (index == 1)
                {
                    double y = drawline_instance.get_instance()._Widget.get_point_y_from_price(time_with_price.price);
                    point_1 = new Point(x_center_y, y);
                    price_1 = time_with_price.price;
                }
                index++;
            }
            // Because the gap is absolute, every level is price_2 plus a fraction of it, so the
            // levels always lie at or above the base price. Example: base 20 and other anchor 10
            // give a gap of 10 and levels 21.91, 23.82, 25, 26.18 and 28.09, none of them between
            // the two anchors.
            double price_difference = Math.Abs(price_1 - price_2);

            double price_tens_809 = price_2 + price_difference * 0.809;
            double price_tens_618 = price_2 + price_difference * 0.618;
            double price_tens_500 = price_2 + price_difference * 0.5;
            double price_tens_382 = price_2 + price_difference * 0.382;
            double price_tens_191 = price_2 + price_difference * 0.191;
            
            // Here each y is computed from the level its name gives, unlike in
            // PropertiesGraphicsFibonacciLine.
            double y_price_tens_809 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_tens_809);
            double y_price_tens_618 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_tens_618);
            double y_price_tens_500 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_tens_500);
            double y_price_tens_382 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_tens_382);
            double y_price_tens_191 = drawline_instance.get_instance()._Widget.get_point_y_from_price(price_tens_191);


            // The level points are stored in descending ratio order, 0.809 first, which is the
            // order the constructor receives them.
            point_0809 = new Point(x_center_y, y_price_tens_809);
            point_0618 = new Point(x_center_y, y_price_tens_618);
            point_0500 = new Point(x_center_y, y_price_tens_500);
            point_0382 = new Point(x_center_y, y_price_tens_382);
            point_0191 = new Point(x_center_y, y_price_tens_191);


            // The level prices and the user-changed flag are set on the graphic after
            // construction, as fields.
            g = new GraphicsGoldenAnalysis(point_base, point_1, point_0809, point_0618, point_0500, point_0382, point_0191, lineWidth, objectColor, fuquan_state, version, false, false);
            
            (g as GraphicsGoldenAnalysis).d_1 = price_1;
            (g as GraphicsGoldenAnalysis).d_base = price_2;
            (g as GraphicsGoldenAnalysis).d_0809 = price_tens_809;
            (g as GraphicsGoldenAnalysis).d_618 = price_tens_618;
            (g as GraphicsGoldenAnalysis).d_500 = price_tens_500;
            (g as GraphicsGoldenAnalysis).d_382 = price_tens_382;
            (g as GraphicsGoldenAnalysis).d_191 = price_tens_191;
            (g as GraphicsGoldenAnalysis).is_user_changed_drawline = _is_uesr_change_drawline;
            // RefreshDrawing runs only after every field above has been assigned, and the ID is
            // set after it.
            g.RefreshDrawing();
            // A nonzero stored ID replaces the ID the new graphic was constructed with.
            if (ID != 0) { g.Id = ID; }
            return g;
        }

        /// <summary>
        /// Wraps the inherited lineWidth field passed to the GraphicsGoldenAnalysis constructor.
        /// </summary>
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
