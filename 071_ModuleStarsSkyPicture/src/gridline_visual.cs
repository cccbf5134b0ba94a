/*
 * Draws a plot's frame and grid: a solid left axis and bottom axis, plus grid_line_count dashed
 * horizontal and vertical lines that split the plot into grid_line_count+1 equal bands. Both pens
 * use the theme's grid-line brush. When the weak theme event arrives they are rebuilt and
 * visualData is redrawn.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;

namespace Module.StarsSkyPicture
{
    public class gridline_visual : visual, IWeakEventListener
    {
        Pen normal_pen = new Pen(QuickBrushes.GridLine, 1);
        Pen dashed_pen = new Pen(QuickBrushes.GridLine, 1);

        public gridline_visual()
        {
            // Dashes and gaps are each 3 pen-thicknesses long, starting with an offset of 1.
            dashed_pen.DashStyle = new DashStyle(new List<double>() { 3, 3 }, 1);
            ThemeColorEventMananger.AddListener(Theme.current, this);
        }

        void HandleColorProfileChanged(object sender, EventArgs e)
        {
            normal_pen = new Pen(QuickBrushes.GridLine, 1);
            dashed_pen = new Pen(QuickBrushes.GridLine, 1);
            // The freshly built dashed pen has no dash style, so it is set again here.
            dashed_pen.DashStyle = new DashStyle(new List<double>() { 3, 3 }, 1);
            plot(visualData);
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            HandleColorProfileChanged(source, e);
            return true;
        }

        public override void plot(visual_data data)
        {
            grid_data grid_test = data as grid_data;

            DrawingContext dc = null;
            try
            {
                dc = RenderOpen();
                double grid_width = parent_canvas.plot_width / (grid_test.grid_line_count + 1);
                double grid_height = parent_canvas.plot_height / (grid_test.grid_line_count + 1);

                // The left axis and the vertical grid lines run from y = 0, not from plot_top,
                // down to plot_bottom.
                dc.DrawLine(normal_pen, new Point(parent_canvas.left_width, 0), new Point(parent_canvas.left_width, parent_canvas.plot_bottom));
                dc.DrawLine(normal_pen, new Point(parent_canvas.left_width, parent_canvas.plot_bottom), new Point(parent_canvas.plot_right, parent_canvas.plot_bottom));
                // Starting at 1 leaves the axes solid rather than dashed. With grid_line_count 3
                // and plot_width 400, the vertical lines fall 100, 200 and 300 px right of
                // left_width.
                for (int i = 1; i < grid_test.grid_line_count + 1; ++i)
                {
                    double x_pos = parent_canvas.left_width + grid_width * i;
                    double y_pos = parent_canvas.plot_top + grid_height * i;

                    dc.DrawLine(dashed_pen, new Point(parent_canvas.left_width, y_pos), new Point(parent_canvas.plot_right, y_pos));
                    dc.DrawLine(dashed_pen, new Point(x_pos, 0), new Point(x_pos, parent_canvas.plot_bottom));

                }
            }
            catch (Exception)
            { }
            finally
            {
                // The context is closed even after an exception, so the drawing made up to that
                // point is committed.
                if (dc != null)
                    dc.Close();
            }
        }
    }
}
