/*
 * Draws the support overlay of the star-sky plot: two axis lines through the data origin with text
 * labels, plus dashed guide rays and nested quarter-ellipse arcs in each quadrant when the axis
 * check box is ticked. FindZeroPoint maps the x and y ranges of a grid_data onto the parent
 * canvas's plot area to find that origin. plot then measures each quadrant's extent from the
 * origin and draws only the quadrants that have room. The label texts and both pens come from the
 * current theme, and a theme change rebuilds them and replots the last data. plot reads
 * parent_canvas and axischeckBox. If either is null, the swallowed exception leaves the frame
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;

namespace Module.StarsSkyPicture
{
    public class support_visual : visual, IWeakEventListener
    {
        // Constructor

        public support_visual()
        {
            // Red_pen gets a 3-on, 3-off dash with offset 1 and strokes the guide rays and arcs.
            // Red_pen1 stays solid and strokes the two axis lines.
            Red_pen = new Pen(Theme.ResourceBrush("Brush.StarsSky.SupportLineBrush"), 1.0);
            Red_pen1 = new Pen(Theme.ResourceBrush("Brush.StarsSky.SupportLineBrush"), 1.0);
            Red_pen.DashStyle = new DashStyle(new List<double> {3.0, 3.0}, 1.0);
            // Subscribes to theme changes on the current theme, and each event reaches
            // HandleColorProfileChanged through ReceiveWeakEvent.
            ThemeColorEventMananger.AddListener(Theme.current, this);
            // formatted_text_x labels the vertical axis line and formatted_text_y the horizontal
            // one, both in the module foreground brush at size 12.
            formatted_text_x = make_formatted_text("10日涨幅", QuickBrushes.ModuleForeground, 12);
            formatted_text_y = make_formatted_text("5日涨幅", QuickBrushes.ModuleForeground, 12);
        }
            
       
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            HandleColorProfileChanged(source, e);
            // Returning true tells the weak event manager that the event was handled.
            return true;
        }

        /// <summary>
        /// Reads and replaces formatted_text_y, the label drawn at the right end of the horizontal
        /// line. Setting it does not replot, so the new text appears on the next plot.
        /// </summary>
        public string XAxisStr
        {
            get { return formatted_text_y.Text; }
            set { formatted_text_y = make_formatted_text(value, QuickBrushes.ModuleForeground, 12); }
        }

        /// <summary>
        /// Reads and replaces formatted_text_x, the label drawn near the top of the vertical line.
        /// Like XAxisStr, it takes effect only on the next plot.
        /// </summary>
        public string YAxisStr
        {
            get { return formatted_text_x.Text; }
            set { formatted_text_x = make_formatted_text(value, QuickBrushes.ModuleForeground, 12); }
        }

        /// <summary>
        /// Rebuilds both labels from their current text and both pens from the theme brush so they
        /// pick up the new colours, then replots the stored data.
        /// </summary>
        private void HandleColorProfileChanged(object sender, EventArgs e)
        {
            formatted_text_x = make_formatted_text(formatted_text_x.Text, QuickBrushes.ModuleForeground, 12);
            formatted_text_y = make_formatted_text(formatted_text_y.Text, QuickBrushes.ModuleForeground, 12);
            Red_pen = new Pen(Theme.ResourceBrush("Brush.StarsSky.SupportLineBrush"), 1.0);
            Red_pen1 = new Pen(Theme.ResourceBrush("Brush.StarsSky.SupportLineBrush"), 1.0);
            Red_pen.DashStyle = new DashStyle(new List<double> {3.0, 3.0}, 1.0);
            plot(visualData);
        }

        override public void plot(visual_data data)
        {
            // data1 is null when data is not a grid_data, and FindZeroPoint then throws on its
            // ranges, which the catch below absorbs.
            grid_data data1 = data as grid_data;
            DrawingContext dc = null;
            try
            {
                // RenderOpen replaces the visual's previous content, so every call redraws the
                // whole overlay. The finally block closes the context even when drawing throws.
                dc = RenderOpen();

                // With null data, zero_point keeps its last value, which is (0,0) before any
                // grid_data has been plotted.
                if (data != null)
                {
                    zero_point = FindZeroPoint(data1);
                }

                // Distances from the origin to the four plot edges. Each is 0 when the origin sits
                // on that edge, and a quadrant is drawn only when both of its distances are
                // positive.
                double left_width = zero_point.X - parent_canvas.plot_left;
                double right_width = parent_canvas.plot_right - zero_point.X;
                double up_width = zero_point.Y - parent_canvas.plot_top;
                double down_width = parent_canvas.plot_bottom - zero_point.Y;
                // 画象限线 上下左右都画一条线
                if (axischeckBox.IsChecked == true)
                {
                    // Drawn only when IsChecked is exactly true. Each quadrant gets three dashed
                    // rays from the origin: to its corner, to the middle of its top or bottom edge
                    // section, and to the middle of its side edge section. Example: plot_left 0,
                    // plot_top 50 and zero_point (200, 150) give rays to (0,50), (100,50) and
                    // (0,100).
                    if (left_width > 0 && up_width > 0)
                    {
                        dc.DrawLine(Red_pen, zero_point, parent_canvas.plot_area.TopLeft);
                        dc.DrawLine(Red_pen, zero_point,
                            new Point(parent_canvas.plot_left + left_width/2, parent_canvas.plot_top));
                        dc.DrawLine(Red_pen, zero_point,
                            new Point(parent_canvas.plot_left, zero_point.Y - up_width/2));
                    }
                    if (right_width > 0 && up_width > 0)
                    {
                        dc.DrawLine(Red_pen, zero_point, parent_canvas.plot_area.TopRight);
                        dc.DrawLine(Red_pen, zero_point,
                            new Point(zero_point.X + right_width/2, parent_canvas.plot_top));
                        dc.DrawLine(Red_pen, zero_point,
                            new Point(parent_canvas.plot_right, zero_point.Y - up_width/2));
                    }
                    if (right_width > 0 && down_width > 0)
                    {
                        dc.DrawLine(Red_pen, zero_point, parent_canvas.plot_area.BottomRight);
                        dc.DrawLine(Red_pen, zero_point,
                            new Point(parent_canvas.plot_right - right_width/2, parent_canvas.plot_bottom));
                        dc.DrawLine(Red_pen, zero_point,
                            new Point(parent_canvas.plot_right, parent_canvas.plot_bottom - down_width/2));
                    }
                    if (left_width > 0 && down_width > 0)
                    {
                        dc.DrawLine(Red_pen, zero_point, parent_canvas.plot_area.BottomLeft);
                        dc.DrawLine(Red_pen, zero_point,
                            new Point(parent_canvas.plot_left + left_width/2, parent_canvas.plot_bottom));
                        dc.DrawLine(Red_pen, zero_point,
                            new Point(parent_canvas.plot_left, parent_canvas.plot_bottom - down_width/2));
                    }
                }

                // The vertical axis line is drawn only when the origin lies strictly inside
                // horizontally, and its label starts at the origin's x just below plot_top.
                if (left_width > 0 && right_width > 0)
                {
                    dc.DrawLine(Red_pen1, new Point(zero_point.X, parent_canvas.plot_top),
                        new Point(zero_point.X, parent_canvas.plot_bottom));
                    dc.DrawText(formatted_text_x, new Point(zero_point.X, parent_canvas.plot_top + 2));
                }
                else if (left_width == 0 || right_width == 0)
                {
                    // With the origin on the left or right edge, no line is drawn but the label
                    // stays inside the plot: it starts at the origin on the left edge and ends at
                    // it on the right edge. Negative widths match neither branch and draw nothing.
                    dc.DrawText(formatted_text_x,
                        new Point(left_width == 0 ? zero_point.X : (zero_point.X - formatted_text_x.Width),
                            parent_canvas.plot_top + 2));
                }
                if (down_width > 0 && up_width > 0)
                {
                    // The horizontal axis line gets its label right-aligned 2 units inside
                    // plot_right and lifted above the line.
                    dc.DrawLine(Red_pen1, new Point(parent_canvas.plot_left, zero_point.Y),
                        new Point(parent_canvas.plot_right, zero_point.Y));
                    dc.DrawText(formatted_text_y,
                        new Point(parent_canvas.plot_right - formatted_text_y.Width - 2,
                            zero_point.Y - formatted_text_y.Height/2 - 8));
                }
                else if (down_width == 0 || up_width == 0)
                {
                    // With the origin on the bottom or top edge, the label is lifted above the
                    // line at the bottom edge and hangs just below it at the top edge.
                    dc.DrawText(formatted_text_y,
                        new Point(parent_canvas.plot_right - formatted_text_y.Width - 2,
                            down_width == 0 ? zero_point.Y - formatted_text_y.Height/2 - 8 : zero_point.Y));
                }
                if (axischeckBox.IsChecked == true)
                {
                    // For each fraction f in goldSpilt and each quadrant with room, one
                    // quarter-ellipse arc is centred on the origin with radii of (1 - f) times the
                    // quadrant's horizontal and vertical extents. Example: left_width 200,
                    // up_width 100 and f 0.618 give radii 76.4 and 38.2, running from (plot_left +
                    // 123.6, zero_point.Y) to (zero_point.X, plot_top + 61.8).
                    var pg = new PathGeometry();
                    var pfc = new PathFigureCollection();
                    foreach (double f_num in goldSpilt)
                    {
                        if (left_width > 0 && up_width > 0)
                        {
                            var size = new Size(left_width*(1 - f_num), up_width*(1 - f_num));
                            var p1 = new Point(left_width*f_num + parent_canvas.plot_left, zero_point.Y);
                            var p2 = new Point(zero_point.X, up_width*f_num + parent_canvas.plot_top);
                            PathFigure pf = makePathFigure(p1, p2, size);
                            pfc.Add(pf);
                        }
                        if (right_width > 0 && up_width > 0)
                        {
                            var size = new Size(right_width*(1 - f_num), up_width*(1 - f_num));
                            var p1 = new Point(zero_point.X, up_width*f_num + parent_canvas.plot_top);
                            var p2 = new Point(right_width*(1 - f_num) + zero_point.X, zero_point.Y);
                            PathFigure pf = makePathFigure(p1, p2, size);
                            pfc.Add(pf);
                        }
                        if (right_width > 0 && down_width > 0)
                        {
                            var size = new Size(right_width*(1 - f_num), down_width*(1 - f_num));
                            var p2 = new Point(zero_point.X + right_width*(1 - f_num), zero_point.Y);
                            var p1 = new Point(zero_point.X, down_width*(1 - f_num) + zero_point.Y);
                            // Here and below the points are passed as (p2, p1) so that the four
                            // quadrants run left to top, top to right, right to bottom and bottom
                            // to left. With a clockwise sweep, each arc therefore bends away from
                            // the origin.
                            PathFigure pf = makePathFigure(p2, p1, size);
                            pfc.Add(pf);
                        }
                        if (left_width > 0 && down_width > 0)
                        {
                            var size = new Size(left_width*(1 - f_num), down_width*(1 - f_num));
                            var p2 = new Point(zero_point.X, down_width*(1 - f_num) + zero_point.Y);
                            var p1 = new Point(left_width*f_num + parent_canvas.plot_left, zero_point.Y);
                            PathFigure pf = makePathFigure(p2, p1, size);
                            pfc.Add(pf);
                        }
                    }
                    pg.Figures = pfc;
                    // The figures are unfilled, so only the dashed Red_pen stroke shows even
                    // though the DataRise brush is passed.
                    dc.DrawGeometry(QuickBrushes.DataRise, Red_pen, pg);
                }
               
                // Any exception, such as parent_canvas being null, is swallowed, and the frame
                // keeps only what was drawn before it.
            }
            catch (Exception)
            {
            }
            finally
            {
                if (dc != null) dc.Close();
            }
        }

        private void DrawingEllipse(DrawingContext dc)
        {
        }

        /// <summary>
        /// Builds an open, unfilled figure holding a single clockwise ArcSegment from start_point
        /// to end_point, with size as the ellipse radii.
        /// </summary>
        private PathFigure makePathFigure(Point start_point, Point end_point, Size size)
        {
            var pf = new PathFigure
            {
                IsClosed = false,
                IsFilled = false,
                StartPoint = start_point,
            };
            var arcSegment = new ArcSegment
            {
                Point = end_point,
                Size = size,
                SweepDirection = SweepDirection.Clockwise,
            };
            var pathSegmentCollection = new PathSegmentCollection();
            pathSegmentCollection.Add(arcSegment);
            pf.Segments = pathSegmentCollection;
            return pf;
        }

        /// <summary>
        /// Maps value 0 of each range to canvas coordinates. A range that is all non-negative pins
        /// it to plot_left or plot_bottom, an all non-positive range pins it to plot_right or
        /// plot_top, and a range spanning zero interpolates. A 0 to 0 range takes the first branch.
        /// Example: x from -1 to 3 places it 1/4 of plot_width to the right of left_width.
        /// </summary>
        public Point FindZeroPoint(grid_data data)
        {
            double x = 0, y = 0;
            if (data.x_range.min >= 0)
            {
                x = parent_canvas.plot_left;
            }
            else if (data.x_range.max <= 0)
            {
                x = parent_canvas.plot_right;
            }
            if (data.x_range.min < 0 && data.x_range.max > 0)
            {
                x = parent_canvas.left_width + parent_canvas.plot_width*(Math.Abs(data.x_range.min)/
                                                                         (data.x_range.max - data.x_range.min));
            }
            if (data.y_range.min >= 0)
            {
                y = parent_canvas.plot_bottom;
            }
            else if (data.y_range.max <= 0)
            {
                y = parent_canvas.plot_top;
            }
            if (data.y_range.min < 0 && data.y_range.max > 0)
            {
                // This uses max / (max - min) of plot_height below plot_top. For y
                // between -1 and 3, the origin sits at 0.75 of plot_height.
                y = parent_canvas.plot_top + parent_canvas.plot_height*(data.y_range.max/(data.y_range.max - data.y_range.min));
            }
            return new Point(x, y);
        }

        /// <summary>
        /// Origin of the last grid_data plotted, kept across calls to plot that pass null data.
        /// </summary>
        private Point zero_point;
        /// <summary>
        /// plot reads IsChecked on every call, so this field needs to be assigned before the first
        /// plot.
        /// </summary>
        public System.Windows.Controls.CheckBox axischeckBox;

        private FormattedText formatted_text_x, formatted_text_y;
        private Pen Red_pen, Red_pen1;

        /// <summary>
        /// Each f gives arc radii of (1 - f) times the quadrant extents, so 0.809 yields the
        /// innermost arc and 0.191 the outermost.
        /// </summary>
        private List<double> goldSpilt = new List<double> {0.809, 0.618, 0.500, 0.382, 0.191};
    }
}
