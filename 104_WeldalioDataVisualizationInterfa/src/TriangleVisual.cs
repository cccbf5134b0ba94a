/*
 * Draws each triangle point as a filled triangle whose base lies on the vertical centre of the
 * plot area, at its bar's x position, pointing up or down according to its direction. The base is
 * three bar widths wide and the height is just under half the plot height, so up and down
 * triangles share the centre line. The using block closes the drawing context, which commits the
 * content. A null data set returns before RenderOpen, so the earlier drawing stays in place.
 */
using System.Windows;
using System.Windows.Media;
using GalvoLin.Interface;

namespace Weldalio.DataVisualization.Interface
{
    public class TriangleVisual : DrawingVisual, IPaintDrawingVisual
    {
        public TriangleParameter TriangleParameter { get; set; } = new TriangleParameter();

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            if (this.TriangleParameter.SeriesData == null)
            {
                return;
            }

            using (DrawingContext dc = this.RenderOpen())
            {
                Rect rect = TriangleParameter.plot_area;
                Point offset_point = rect.TopLeft;
                foreach (TrianglePoint ppt in TriangleParameter.SeriesData.Triangles)
                {
                    StreamGeometry diamond = new StreamGeometry();
                    using (StreamGeometryContext ctx_diamond = diamond.Open())
                    {
                        // Uses the same bar-centre formula as the candle case in StepLineVisual:
                        // index 3, width 5 and gap 2 give 21 + offset + margin + 2.
                        double x = this.TriangleParameter.axis_x.value_to_index(ppt.PositionDateTime, false) * (this.TriangleParameter.stickWidth + this.TriangleParameter.stickInterval) + offset_point.X + this.TriangleParameter.leftDefaultMargin + (this.TriangleParameter.stickWidth - 1) / 2;
                        // Vertical centre of the plot area; for example, top 20 and bottom 120
                        // give 70.
                        Point draw_point = new Point(x, (rect.BottomLeft.Y - rect.TopLeft.Y) / 2 + rect.TopLeft.Y);

                        double length;
                        double height;
                        // For bars of width 5 the base is 15 across, 7.5 on each side. The height
                        // is half the plot height less 2, for example 48 for an area 100 tall.
                        length = (this.TriangleParameter.stickWidth) * 3;
                        height = rect.Height / 2 - 2;

                        // A direction other than Up or Down leaves the figure empty, so nothing
                        // visible is drawn for that point.
                        switch (ppt.TriangleDirection)
                        {
                            case ArrowDirection.Up:
                                ctx_diamond.BeginFigure(draw_point, true, true);
                                ctx_diamond.LineTo(new Point(draw_point.X - length / 2, draw_point.Y), true, false);
                                ctx_diamond.LineTo(new Point(draw_point.X, draw_point.Y - height), true, false);
                                ctx_diamond.LineTo(new Point(draw_point.X + length / 2, draw_point.Y), true, false);
                                break;
                            case ArrowDirection.Down:
                                ctx_diamond.BeginFigure(draw_point, true, true);
                                ctx_diamond.LineTo(new Point(draw_point.X - length / 2, draw_point.Y), true, false);
                                ctx_diamond.LineTo(new Point(draw_point.X, draw_point.Y + height), true, false);
                                ctx_diamond.LineTo(new Point(draw_point.X + length / 2, draw_point.Y), true, false);
                                break;
                        }

                        // Filled with the point's brush; the zero-width pen adds no visible
                        // outline.
                        dc.DrawGeometry(ppt.TriangleBrush, new Pen(ppt.TriangleBrush, 0), diamond);
                    }
                }
            }

        }

    }
}
