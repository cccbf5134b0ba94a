/*
 * Draws a reference overlay on an InnerCanvas plot area. It finds where zero falls on each axis of
 * the grid_data ranges, draws a solid vertical and horizontal line through that point with two
 * text labels, and, when the checkbox is ticked, adds dashed rays and nested elliptical arcs
 * around it. plot is the single drawing path: the base class calls it when visualData is set or
 * report runs, and DoThemeColorChanged calls it after rebuilding pens and labels. Pens and label
 * texts are held in fields, so label setters and theme changes show only on the next plot.
 * parent_canvas and axischeckBox must both be assigned before any plot.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;



#pragma warning disable 1591

namespace Weldalio.Widgets
{
    public class support_visual : visual
    {
        /// <summary>
        /// Last computed zero position in canvas coordinates, starting at (0,0); it is kept between
        /// passes so that a plot with null data reuses it.
        /// </summary>
        Point zero_point = new Point();
        /// <summary>
        /// Read on every plot to decide whether the rays and arcs are drawn; it is assigned from
        /// outside.
        /// </summary>
        public System.Windows.Controls.CheckBox axischeckBox;
        FormattedText formatted_text_x;
        FormattedText formatted_text_y;
        /// <summary>
        /// Dashed pen (3 on, 3 off) used for both the rays and the arcs.
        /// </summary>
        Pen Red_pen;
        /// <summary>
        /// Solid pen for the two lines through the zero point.
        /// </summary>
        Pen Red_pen1;
        /// <summary>
        /// 黄金分割比列
        /// </summary>
        List<double> goldSpilt = new List<double> { 0.809, 0.618, 0.5, 0.382, 0.191 };
        public support_visual()
        {
            Red_pen = Theme.Pens.MakePen(BrushKeys.L1, 1, new DashStyle(new double[] { 3, 3 }, 1));
            Red_pen1 = Theme.Pens.MakePen(BrushKeys.L2);
            formatted_text_x = Weldalio.UI.Theme.Fonts.MakeFormattedText("10日涨幅", Weldalio.UI.Theme.Brushes[BrushKeys.C2], 12);
            formatted_text_y = Weldalio.UI.Theme.Fonts.MakeFormattedText("5日涨幅", Weldalio.UI.Theme.Brushes[BrushKeys.C2], 12);
        }
        /// <summary>
        /// Reads and replaces formatted_text_y, the label drawn at the right end of the horizontal
        /// line through the zero point.
        /// </summary>
        public string XAxisStr
        {
            get { return formatted_text_y.Text; }
            set { formatted_text_y = Weldalio.UI.Theme.Fonts.MakeFormattedText(value, Weldalio.UI.Theme.Brushes[BrushKeys.C2], 12); }
        }
        /// <summary>
        /// Reads and replaces formatted_text_x, the label drawn at the top of the vertical line
        /// through the zero point.
        /// </summary>
        public string YAxisStr
        {
            get { return formatted_text_x.Text; }
            set { formatted_text_x = Weldalio.UI.Theme.Fonts.MakeFormattedText(value, Weldalio.UI.Theme.Brushes[BrushKeys.C2], 12); }
        }

        /// <summary>
        /// Rebuilds both labels from their current text, and both pens, from the current theme
        /// brushes. It then redraws at once from the stored data, without the visibility check that
        /// report applies.
        /// </summary>
        public void DoThemeColorChanged()
        {
            formatted_text_x = Weldalio.UI.Theme.Fonts.MakeFormattedText(formatted_text_x.Text, Weldalio.UI.Theme.Brushes[BrushKeys.C2], 12);
            formatted_text_y = Weldalio.UI.Theme.Fonts.MakeFormattedText(formatted_text_y.Text, Weldalio.UI.Theme.Brushes[BrushKeys.C2], 12);
            Red_pen = Theme.Pens.MakePen(BrushKeys.L1, 1, new DashStyle(new double[] { 3, 3 }, 1));
            Red_pen1 = Theme.Pens.MakePen(BrushKeys.L2);
            this.plot(base.visualData);
        }

        public override void plot(visual_data data)
        {
            grid_data grid = data as grid_data;
            DrawingContext dc = null;
            try
            {
                // Any exception thrown after RenderOpen is swallowed; what was drawn before it is
                // kept for this pass.
                dc = this.RenderOpen();
                // With null data, zero_point keeps its previous value and the overlay is drawn
                // there again.
                if (data != null)
                {
                    this.zero_point = FindZeroPoint(grid);
                }
                // These are the four extents from the zero point to the plot edges. One is zero
                // when the zero point sits on that edge, and each pair sums to the span between
                // opposite plot edges.
                double width_left = zero_point.X - parent_canvas.plot_left;//左半部分的长度
                double width_right = parent_canvas.plot_right - zero_point.X;//右半部分的长度
                double height_top = zero_point.Y - parent_canvas.plot_top;
                double height_bottom = parent_canvas.plot_bottom - zero_point.Y;
                // Each quadrant with positive width and height gets three rays from the zero
                // point: one to its outer corner and one each to the midpoints of its two outer
                // edges.
                if (axischeckBox.IsChecked == true)
                {
                    if (width_left > 0 && height_top > 0)
                    {
                        dc.DrawLine(Red_pen, zero_point, parent_canvas.plot_area.TopLeft);
                        // This is the midpoint of the top edge between plot_left and the zero X;
                        // for example, plot_left 40 and width_left 200 give X 140.
                        dc.DrawLine(Red_pen, zero_point, new Point(parent_canvas.plot_left + width_left / 2 ,parent_canvas.plot_top));
                        dc.DrawLine(Red_pen, zero_point, new Point(parent_canvas.plot_left, zero_point.Y - height_top / 2));
                    }
                    if (width_right > 0 && height_top > 0)
                    {
                        dc.DrawLine(Red_pen, zero_point, parent_canvas.plot_area.TopRight);
                        dc.DrawLine(Red_pen, zero_point, new Point(zero_point.X + width_right / 2, parent_canvas.plot_top));
                        dc.DrawLine(Red_pen, zero_point, new Point(parent_canvas.plot_right, zero_point.Y - height_top / 2));
                    }
                    if (width_right > 0 && height_bottom > 0)
                    {
                        dc.DrawLine(Red_pen, zero_point, parent_canvas.plot_area.BottomRight);
                        dc.DrawLine(Red_pen, zero_point, new Point(parent_canvas.plot_right - width_right / 2, parent_canvas.plot_bottom));
                        dc.DrawLine(Red_pen, zero_point, new Point(parent_canvas.plot_right, parent_canvas.plot_bottom - height_bottom / 2));
                    }
                    if (width_left > 0 && height_bottom > 0)
                    {
                        dc.DrawLine(Red_pen, zero_point, parent_canvas.plot_area.BottomLeft);
                        dc.DrawLine(Red_pen, zero_point, new Point(parent_canvas.plot_left + width_left / 2, parent_canvas.plot_bottom));
                        dc.DrawLine(Red_pen, zero_point, new Point(parent_canvas.plot_left, parent_canvas.plot_bottom - height_bottom / 2));
                    }
                }
                // The vertical line needs room on both sides. When the zero point lies exactly on
                // the left or right edge, only the label is drawn.
                if (width_left > 0 && width_right > 0)
                {
                    dc.DrawLine(Red_pen1, new Point(zero_point.X, parent_canvas.plot_top), new Point(zero_point.X, parent_canvas.plot_bottom));
                    dc.DrawText(formatted_text_x, new Point(zero_point.X,parent_canvas.plot_top+2));
                }
                else if (width_left == 0 || width_right == 0)
                {
                    // A zero left extent puts the label's left edge at the zero X. Otherwise the
                    // label is shifted left by its own width, so it ends at the right edge.
                    dc.DrawText(formatted_text_x, new Point(width_left == 0 ? zero_point.X : zero_point.X - formatted_text_x.Width, parent_canvas.plot_top+2));
                }
                if (height_bottom > 0 && height_top > 0)
                {
                    dc.DrawLine(Red_pen1, new Point(parent_canvas.plot_left, zero_point.Y ), new Point(parent_canvas.plot_right, zero_point.Y ));
                    // The label is right-aligned 2 units inside plot_right and centred 8 units
                    // above the line.
                    dc.DrawText(formatted_text_y, new Point(parent_canvas.plot_right - formatted_text_y.Width - 2, zero_point.Y- formatted_text_y.Height / 2-8));                   
                }
                else if (height_bottom == 0 || height_top == 0)
                {
                    // When height_top is zero, the label's top sits at the zero Y, below the top
                    // edge, instead of above the line.
                    dc.DrawText(formatted_text_y, new Point(parent_canvas.plot_right - formatted_text_y.Width - 2, height_bottom == 0 ?  zero_point.Y- formatted_text_y.Height / 2-8 : zero_point.Y));
                }
                // For each ratio, every quadrant with room gets a clockwise quarter ellipse whose
                // radii are (1 - ratio) of that quadrant's width and height. The quarters join
                // into one ellipse around the zero point, with radii of 19.1%, 38.2%, 50%, 61.8%
                // and 80.9% of each extent.
                if (axischeckBox.IsChecked == true)
                {
                    PathGeometry pathGeometry = new PathGeometry();

                    PathFigureCollection pathFigureCollection = new PathFigureCollection();
                    foreach (var item in goldSpilt)
                    {
                        if (width_left > 0 && height_top > 0)
                        {
                            // For example, width_left 200, height_top 100 and ratio 0.618 give
                            // radii 76.4 by 38.2, running from 76.4 left of the zero point to 38.2
                            // above it.
                            Size arcsize = new Size(width_left * (1 - item), height_top * (1 - item));
                            Point start_point = new Point(width_left * item + parent_canvas.plot_left, zero_point.Y);
                            Point end_point = new Point(zero_point.X, height_top * item + parent_canvas.plot_top);
                            PathFigure figure = makePathFigure(start_point, end_point, arcsize);
                            pathFigureCollection.Add(figure);
                        }
                        if (width_right > 0 && height_top > 0)
                        {
                            Size arcsize = new Size(width_right * (1 - item), height_top * (1 - item));
                            Point start = new Point(zero_point.X, height_top * item + parent_canvas.plot_top);
                            Point end_point = new Point(width_right * (1 - item) + zero_point.X, zero_point.Y);
                            PathFigure figure = makePathFigure(start, end_point, arcsize);
                            pathFigureCollection.Add(figure);
                        }
                        if (width_right > 0 && height_bottom > 0)
                        {
                            Size arcsize = new Size(width_right * (1 - item), height_bottom * (1 - item));
                            Point start = new Point(zero_point.X + width_right * (1 - item), zero_point.Y);
                            Point end_point = new Point(zero_point.X, height_bottom * (1 - item) + zero_point.Y);
                            PathFigure figure = makePathFigure(start, end_point, arcsize);
                            pathFigureCollection.Add(figure);
                        }
                        if (width_left > 0 && height_bottom > 0)
                        {
                            Size arcsize = new Size(width_left * (1 - item), height_bottom * (1 - item));
                            Point start = new Point(zero_point.X, height_bottom * (1 - item) + zero_point.Y);
                            Point end_point = new Point(width_left * item + parent_canvas.plot_left, zero_point.Y);
                            PathFigure figure = makePathFigure(start, end_point, arcsize);
                            pathFigureCollection.Add(figure);
                        }
                    }
                    pathGeometry.Figures = pathFigureCollection;
                    // The figures are unfilled, so the brush paints nothing and only the dashed
                    // Red_pen stroke appears.
                    dc.DrawGeometry(Weldalio.UI.Theme.Brushes[BrushKeys.DataRise], Red_pen, pathGeometry);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // Closing commits whatever was drawn; dc stays null only if RenderOpen itself
                // threw.
                if (dc != null)
                    dc.Close();
            }
        }
        /// <summary>
        /// Builds an open, unfilled figure holding one clockwise elliptical arc from start_point to
        /// end_point, using size as the two radii.
        /// </summary>
        PathFigure makePathFigure(Point start_point, Point end_point, Size size)
        {
            PathFigure figure = new PathFigure() { IsClosed = false, IsFilled = false, StartPoint = start_point };
            ArcSegment arcSegment = new ArcSegment() { Point = end_point, Size = size, SweepDirection = SweepDirection.Clockwise };
            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
            pathSegmentCollection.Add(arcSegment);
            figure.Segments = pathSegmentCollection;
            return figure;
        }
        /// <summary>
        /// Maps zero on each axis into canvas coordinates. An all non-negative range pins zero to
        /// the left or bottom edge, and an all non-positive range pins it to the right or top edge;
        /// a 0..0 range takes the non-negative branch.
        /// </summary>
        public Point FindZeroPoint(grid_data data)
        {
            double left_percent = 0;
            double top_percent = 0;
            if (data.x_range.min >= 0)
            {
                left_percent = parent_canvas.plot_left;
            }
            else if (data.x_range.max <= 0)
            {
                left_percent = parent_canvas.plot_right;
            }
            // For example, x range -10..30 with left_width 50 and plot_width 400 gives 50 + 400 ×
            // 10/40 = 150. The offset starts from left_width, not plot_left.
            if (data.x_range.min < 0 && data.x_range.max > 0)
            {
                left_percent = parent_canvas.left_width + parent_canvas.plot_width * (Math.Abs(data.x_range.min) / (data.x_range.max - data.x_range.min));
            }
            if (data.y_range.min >= 0)
            {
                top_percent = parent_canvas.plot_bottom;
            }
            else if (data.y_range.max <= 0)
            {
                top_percent = parent_canvas.plot_top;
            }
            // For example, y range -20..60 with plot_top 10 and plot_height 200 gives 10 + 200 ×
            // 60/80 = 160.
            if (data.y_range.min < 0 && data.y_range.max > 0)
            {
                // This case measures the fraction max / (max - min) of plot_height down from
                // plot_top.
                top_percent = parent_canvas.plot_top + (parent_canvas.plot_height) * (data.y_range.max / (data.y_range.max - data.y_range.min));
            }
            return new Point(left_percent, top_percent);
        }

    }
}
