/*
 * Draws the arrows in DataParameter.points as vector shapes into this DrawingVisual. DoPlot opens
 * one drawing context and, for each arrow, builds a triangle for the head and a rectangle for the
 * body. Both shapes are filled and outlined (1 pixel) with the arrow's brush. The direction
 * decides which way the shape extends from the tip: for Up the head and body lie below the tip in
 * screen coordinates, so the arrow points up, and for Down they lie above it. The context is
 * closed only after every arrow has been recorded.
 */
using System.Windows;
using System.Windows.Media;
using GalvoLin.Interface;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Interface
{
    public class ArrowHeadVisual : DrawingVisual, IArrowHeadVisual, IPaintDrawingVisual
    {
        public ArrowHeadDataSet DataParameter { get; set; } = new ArrowHeadDataSet();

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            // RenderOpen replaces whatever the visual held before, so each DoPlot call redraws all
            // arrows from scratch.
            DrawingContext dc = RenderOpen();
            foreach (ArrowHeadParameter arrow in DataParameter.points)
            {
                StreamGeometry geometry = new StreamGeometry();
                StreamGeometry bodyGeometry = new StreamGeometry();
                using (StreamGeometryContext ctx = geometry.Open())
                {
                    Point arrowPoint = arrow.arrowPoint;
                    switch (arrow.arrowDirection)
                    {
                        // Screen Y grows downward, so a base at Y + arrowHeight puts the tip on
                        // top: with the tip at (10,20) and the 4x4 defaults, the base corners are
                        // (8,24) and (12,24).
                        case ArrowDirection.Up:
                            ctx.BeginFigure(arrowPoint, true, true);
                            ctx.LineTo(new Point(arrowPoint.X - arrow.arrowWidth / 2, arrowPoint.Y + arrow.arrowHeight),
                                true, false);
                            ctx.LineTo(new Point(arrowPoint.X + arrow.arrowWidth / 2, arrowPoint.Y + arrow.arrowHeight),
                                true, false);
                            break;
                        case ArrowDirection.Down:
                            ctx.BeginFigure(arrowPoint, true, true);
                            ctx.LineTo(new Point(arrowPoint.X - arrow.arrowWidth / 2, arrowPoint.Y - arrow.arrowHeight),
                                true, false);
                            ctx.LineTo(new Point(arrowPoint.X + arrow.arrowWidth / 2, arrowPoint.Y - arrow.arrowHeight),
                                true, false);
                            break;
                        // Any other direction starts no figure, so both geometries stay empty and
                        // nothing is drawn for that arrow.
                        default:
                            break;
                    }

                    dc.DrawGeometry(arrow.arrowBrush, new Pen(arrow.arrowBrush, 1.0), geometry);
                    ctx.Close();
                }

                using (StreamGeometryContext ctx = bodyGeometry.Open())
                {
                    Point arrowPoint = arrow.arrowPoint;
                    Point B_left_top = new Point(0, 0);
                    Point B_right_buttom = new Point(0, 0);
                    switch (arrow.arrowDirection)
                    {
                        case ArrowDirection.Up:
                            // The body starts where the head's base ends. With the tip at (10,20)
                            // and the defaults, the rectangle spans x 9 to 11 and y 24 to 30.
                            B_left_top = new Point(arrowPoint.X - arrow.bodyWidth / 2, arrowPoint.Y + arrow.arrowHeight);
                            B_right_buttom = new Point(arrowPoint.X + arrow.bodyWidth / 2,
                                arrowPoint.Y + arrow.arrowHeight + arrow.bodyHeight);
                            ctx.BeginFigure(B_left_top, true, true);
                            ctx.LineTo(new Point(B_right_buttom.X, B_left_top.Y), true, false);
                            ctx.LineTo(new Point(B_right_buttom.X, B_right_buttom.Y), true, false);
                            ctx.LineTo(new Point(B_left_top.X, B_right_buttom.Y), true, false);
                            ctx.LineTo(B_left_top, true, false);
                            break;
                        case ArrowDirection.Down:
                            B_left_top = new Point(arrowPoint.X - arrow.bodyWidth / 2, arrowPoint.Y - arrow.arrowHeight);
                            B_right_buttom = new Point(arrowPoint.X + arrow.bodyWidth / 2,
                                arrowPoint.Y - arrow.arrowHeight - arrow.bodyHeight);
                            ctx.BeginFigure(B_left_top, true, true);
                            ctx.LineTo(new Point(B_right_buttom.X, B_left_top.Y), true, false);
                            ctx.LineTo(new Point(B_right_buttom.X, B_right_buttom.Y), true, false);
                            ctx.LineTo(new Point(B_left_top.X, B_right_buttom.Y), true, false);
                            ctx.LineTo(B_left_top, true, false);
                            break;
                    }

                    dc.DrawGeometry(arrow.arrowBrush, new Pen(arrow.arrowBrush, 1.0), bodyGeometry);
                    ctx.Close();
                }
            }

            // Closing the context commits the recorded drawing to the visual.
            dc.Close();
        }
    }
}
