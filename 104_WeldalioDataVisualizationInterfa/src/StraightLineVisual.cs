/*
 * Draws the lines of every LineParameter. By default it makes one DrawLine call per segment; when
 * IsUseDrawLine is false it builds one stream geometry per parameter and strokes that instead. The
 * geometries are kept in _geometryList and reused by position across DoPlot calls, and the list
 * grows when there are more parameters than before. Both paths adjust end points through
 * ChartHelpers.FixStraightLinePoints with the pen thickness. EdgeMode passes through to the
 * visual's edge mode.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    public class StraightLineVisual : DrawingVisual, IStraightLineVisual
    {
        public List<LineParameter> ListLineParameter { get; set; } = new List<LineParameter>();
        public bool IsUseDrawLine { get; set; } = true;

        private List<StreamGeometry> _geometryList = new List<StreamGeometry>();

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            DrawingContext dc = RenderOpen();

            if (IsUseDrawLine)
            {
                foreach (LineParameter lineParameter in ListLineParameter)
                {
                    foreach (LinePoint lineDetail in lineParameter.Lines)
                    {
                        Point[] fixedPoints = ChartHelpers.FixStraightLinePoints(lineDetail.Start, lineDetail.End, lineParameter.LinePen.Thickness);
                        // If the adjusted points come out level although the original line was
                        // not, the end point is moved down one unit so that a slightly sloped line
                        // is not drawn flat.
                        if (fixedPoints[0].Y == fixedPoints[1].Y && lineDetail.Start.Y != lineDetail.End.Y)
                        {
                            fixedPoints[1].Y += 1;
                        }
                        dc.DrawLine(lineParameter.LinePen, fixedPoints[0], fixedPoints[1]);
                    }
                }
            }
            else
            {
                int index = 0;
                foreach (LineParameter lineParameter in ListLineParameter)
                {
                    // The list grows one geometry at a time, so index equals Count exactly when a
                    // new geometry is needed. Geometries left over from a longer earlier list stay
                    // unused.
                    if (_geometryList.Count == index)
                    {
                        _geometryList.Add(new StreamGeometry());
                    }

                    _geometryList[index].Clear();

                    using (StreamGeometryContext ctx = _geometryList[index].Open())
                    {
                        foreach (LinePoint lineDetail in lineParameter.Lines)
                        {
                            Point[] fixedPoints = ChartHelpers.FixStraightLinePoints(lineDetail.Start, lineDetail.End, lineParameter.LinePen.Thickness);
                            // Each segment is its own open, unfilled figure, so segments are not
                            // joined to one another.
                            ctx.BeginFigure(fixedPoints[0], false, false);
                            ctx.LineTo(fixedPoints[1], true, false);
                        }

                        ctx.Close();
                    }
                    dc.DrawGeometry(null, lineParameter.LinePen, _geometryList[index]);
                    index++;
                }
            }

            dc.Close();
        }

        public EdgeMode EdgeMode
        {
            get { return base.VisualEdgeMode; }
            set { base.VisualEdgeMode = value; }
        }
    }
}
