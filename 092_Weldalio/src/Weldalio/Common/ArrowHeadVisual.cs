/*
 * Draws a set of arrows into this visual, each a filled triangle head plus a filled rectangular
 * body. DoPlot replaces the visual's whole content on every call. It reads DataParameter.points
 * and builds one StreamGeometry for the head and one for the body of each point. It draws both
 * with the point's brush as the fill and as a one-unit outline. Only the Top and Bottom directions
 * produce shapes; for any other direction both geometries stay empty.
 */
using System.Windows.Media;
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Common
{
    public class ArrowHeadVisual : DrawingVisual, IArrowHeadVisual, IPaintDrawingVisual
    {
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
        /// <summary>
        /// Example for Bottom with arrowPoint (100,50), arrowWidth 10, arrowHeight 8, bodyWidth 4
        /// and bodyHeight 12: the head's corners are (100,50), (95,58) and (105,58), and the body
        /// runs from (98,58) to (102,70). Top mirrors the same offsets above the point, because WPF
        /// y grows downward.
        /// </summary>
        public void DoPlot()
        {
            // RenderOpen discards what was drawn before, so an empty point list clears the visual.
            DrawingContext cxt = RenderOpen();

            foreach (var arrowParameter in DataParameter.points)
            {
                StreamGeometry arrowGrid = new StreamGeometry();

                StreamGeometry arrowBodyGrid = new StreamGeometry();

                using (var geoContext = arrowGrid.Open())
                {
                    var drawingPoint = arrowParameter.arrowPoint;

                    switch (arrowParameter.arrowDirection)
                    {
                        case ArrowDirection.Bottom:
                            {
                                // The tip sits on arrowPoint and the base lies arrowHeight below
                                // it. The figure is closed and filled, so two LineTo calls
                                // complete the triangle.
                                geoContext.BeginFigure(drawingPoint, true, true);

                                geoContext.LineTo(new System.Windows.Point(drawingPoint.X - arrowParameter.arrowWidth / 2, drawingPoint.Y + arrowParameter.arrowHeight), true, false);
                                geoContext.LineTo(new System.Windows.Point(drawingPoint.X + arrowParameter.arrowWidth / 2, drawingPoint.Y + arrowParameter.arrowHeight), true, false);

                                break;
                            }
                        case ArrowDirection.Top:
                            {
                                geoContext.BeginFigure(drawingPoint, true, true);

                                geoContext.LineTo(new System.Windows.Point(drawingPoint.X - arrowParameter.arrowWidth / 2, drawingPoint.Y - arrowParameter.arrowHeight), true, false);
                                geoContext.LineTo(new System.Windows.Point(drawingPoint.X + arrowParameter.arrowWidth / 2, drawingPoint.Y - arrowParameter.arrowHeight), true, false);

                                break;
                            }
                    }

                    cxt.DrawGeometry(arrowParameter.arrowBrush, new Pen(arrowParameter.arrowBrush, 1), arrowGrid);

                    geoContext.Close();
                }

                using (var geoContext = arrowBodyGrid.Open())
                {
                    var drawingPoint = arrowParameter.arrowPoint;

                    System.Windows.Point leftTopPoint = new System.Windows.Point(0, 0), rightBottomPoint = new System.Windows.Point(0, 0);

                    switch (arrowParameter.arrowDirection)
                    {
                        case ArrowDirection.Bottom:
                            {
                                // The body starts where the head's base ends (arrowHeight from the
                                // tip), extends bodyHeight further and is centered on the tip's x.
                                leftTopPoint = new System.Windows.Point(drawingPoint.X - arrowParameter.bodyWidth / 2, drawingPoint.Y + arrowParameter.arrowHeight);

                                rightBottomPoint = new System.Windows.Point(drawingPoint.X + arrowParameter.bodyWidth / 2, drawingPoint.Y + arrowParameter.arrowHeight + arrowParameter.bodyHeight);

                                geoContext.BeginFigure(leftTopPoint, true, true);

                                geoContext.LineTo(new System.Windows.Point(rightBottomPoint.X, leftTopPoint.Y), true, false);

                                geoContext.LineTo(new System.Windows.Point(rightBottomPoint.X, rightBottomPoint.Y), true, false);

                                geoContext.LineTo(new System.Windows.Point(leftTopPoint.X, rightBottomPoint.Y), true, false);

                                geoContext.LineTo(leftTopPoint, true, false);

                                break;
                            }
                        case ArrowDirection.Top:
                            {
                                // This is the same rectangle mirrored upward, so rightBottomPoint
                                // lies above leftTopPoint here. The four LineTo calls still work
                                // because they only trace the corners.
                                leftTopPoint = new System.Windows.Point(drawingPoint.X - arrowParameter.bodyWidth / 2, drawingPoint.Y - arrowParameter.arrowHeight);

                                rightBottomPoint = new System.Windows.Point(drawingPoint.X + arrowParameter.bodyWidth / 2, drawingPoint.Y - arrowParameter.arrowHeight - arrowParameter.bodyHeight);

                                geoContext.BeginFigure(leftTopPoint, true, true);

                                geoContext.LineTo(new System.Windows.Point(rightBottomPoint.X, leftTopPoint.Y), true, false);

                                geoContext.LineTo(new System.Windows.Point(rightBottomPoint.X, rightBottomPoint.Y), true, false);

                                geoContext.LineTo(new System.Windows.Point(leftTopPoint.X, rightBottomPoint.Y), true, false);

                                geoContext.LineTo(leftTopPoint, true, false);

                                break;
                            }
                    }

                    cxt.DrawGeometry(arrowParameter.arrowBrush, new Pen(arrowParameter.arrowBrush, 1), arrowBodyGrid);

                    geoContext.Close();
                }
            }
            // Closing the context commits all shapes of this call as the visual's content.
            cxt.Close();
        }
        /// <summary>
        /// Starts as an empty set, so DoPlot called before assignment draws nothing.
        /// </summary>
        public ArrowHeadDataSet DataParameter { get; set; } = new ArrowHeadDataSet();
    }
}
