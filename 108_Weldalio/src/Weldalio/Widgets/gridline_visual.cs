/*
 * Draws the chart grid: the left and bottom edges of the plot with normal_pen, then
 * grid_line_count evenly spaced horizontal and vertical lines inside it with dashed_pen. Both pens
 * share the same dash pattern and differ only in theme brush key. Spacing uses the same
 * grid_line_count+1 intervals as the axis labels, so the lines and labels line up.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    using System.Windows;
    using System.Windows.Media;
    using Weldalio.UI;

    public class gridline_visual : visual
    {
        private Pen normal_pen;
        private Pen dashed_pen;
        /// <summary>
        /// Dashes 3 on and 3 off, measured in pen thicknesses, with an offset of 1.
        /// </summary>
        private DashStyle _dash_style = new DashStyle(new List<double>() { 3, 3 }, 1);

        public gridline_visual():base()
        {
            this.normal_pen = Theme.Pens.MakePen(BrushKeys.L2, 1.0, this._dash_style);
            this.dashed_pen = Theme.Pens.MakePen(BrushKeys.L1, 1.0, this._dash_style);
        }

        /// <summary>
        /// Replots the stored data; the pens built in the constructor are not recreated here.
        /// </summary>
        public void DoThemeColorChanged()
        {
            this.plot(this.visualData);
        }

        public override void plot(visual_data data)
        {
            grid_data grid_plot_data = data as grid_data;
            DrawingContext gridline_context = null;
            try
            {
                gridline_context = this.RenderOpen();

                double x_dis = this.parent_canvas.plot_width / (grid_plot_data.grid_line_count + 1);
                double y_dis = this.parent_canvas.plot_height / (grid_plot_data.grid_line_count + 1);
                // The left edge runs from y=0 down to plot_bottom at left_width, and the bottom
                // edge runs from left_width to plot_right.
                gridline_context.DrawLine(this.normal_pen, new Point(this.parent_canvas.left_width, 0), new Point(this.parent_canvas.left_width, this.parent_canvas.plot_bottom));
                gridline_context.DrawLine(this.normal_pen, new Point(this.parent_canvas.left_width, this.parent_canvas.plot_bottom), new Point(this.parent_canvas.plot_right, this.parent_canvas.plot_bottom));
                //绘制横竖虚线
                for (int i = 1; i < grid_plot_data.grid_line_count + 1; i++)
                {
                    // The loop starts at 1 so the edges already drawn are skipped; e.g. 3 lines
                    // over a height of 300 with plot_top 0 puts horizontal lines at 75, 150 and
                    // 225.
                    var x_pos = this.parent_canvas.left_width + x_dis * i;
                    var y_pos = this.parent_canvas.plot_top + y_dis * i;

                    gridline_context.DrawLine(this.dashed_pen, new Point(this.parent_canvas.left_width, y_pos),
                        new Point(this.parent_canvas.plot_right, y_pos));
                    // Vertical lines start at y=0 rather than plot_top.
                    gridline_context.DrawLine(this.dashed_pen, new Point(x_pos, 0), new Point(x_pos, this.parent_canvas.plot_bottom));
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // Closing the context commits the drawing, even after a swallowed exception.
                if (gridline_context != null)
                    gridline_context.Close();
            }
        }
    }
}
