/*
 * Draws each polygon of DataParameter as a path figure built from its start point and point list,
 * stroked with the data set's pen (or else the polygon's own) and filled with the data set's brush
 * (or else that pen's brush), then writes one short text label near the first polygon's start
 * point. The figure is rebuilt in the shared pthGeometry field on every pass, so after DoPlot that
 * geometry holds only the last polygon, while each drawn shape is a separate clone. Exceptions are
 * swallowed, including the one First() throws on an empty polygon list, and the context is still
 * closed.
 */
using GalvoLin.Interface;
using Weldalio.UI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 多边形图
    /// </summary>
    public class FillVisual : DrawingVisual, IPolygonVisual, IPaintDrawingVisual
    {
        /// <summary>
        /// Polygon
        /// </summary>
        private PathGeometry pthGeometry = new PathGeometry();


        public PolygonDataSet DataParameter { get; set; } = new PolygonDataSet();

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public PathGeometry GetPathGeometry()
        {
            return pthGeometry;
        }

        public void DoPlot()
        {
            DrawingContext dc = base.RenderOpen();
            // Emptied once before the loop; each iteration then replaces Figures wholesale with a
            // one-figure collection.
            pthGeometry.Figures.Clear();
            try
            {
                foreach (var polygon in DataParameter.Polygons)
                {
                    PointCollection pc = new PointCollection();
                    PathFigure pf = new PathFigure();
                    PolyLineSegment pls = new PolyLineSegment();

                    pf.IsClosed = DataParameter.IsClosed;
                    pf.IsFilled = DataParameter.IsFill;
                    pc.Add(polygon.StartPoint);
                    foreach (var currentData in polygon.points)
                    {
                        pls.Points.Add(currentData);
                    }

                    pf.StartPoint = pc[0];
                    var pathSeg = new PathSegmentCollection();
                    pathSeg.Add(pls);
                    pf.Segments = pathSeg;
                    var pathFigureCollection = new PathFigureCollection();
                    pathFigureCollection.Add(pf);
                    pthGeometry.Figures = pathFigureCollection;

                    var pen = DataParameter.pen != null ? DataParameter.pen : polygon.pen;
                    var brush = DataParameter.Brush == null ? polygon.pen?.Brush : DataParameter.Brush;
                    // Drawing a clone keeps the recorded shape apart from pthGeometry, whose
                    // Figures the next iteration replaces and which GetPathGeometry hands out.
                    dc.DrawGeometry(brush, pen, pthGeometry.Clone());
                }

                var ft = ChartHelpers.GetFormattedText(Math.Abs(9).ToString(), DataParameter.Brush == null
                    ? Theme.Brushes[BrushKeys.F1] : DataParameter.Brush, Theme.Fonts.Smallest + 1);
                // The label sits 2 units right of and 1 unit above the first polygon's start
                // point, in the data set's brush or the theme brush when none is set.
                dc.DrawText(ft, new Point(DataParameter.Polygons.First().StartPoint.X + 2,
                    DataParameter.Polygons.First().StartPoint.Y - 1));
            }
            catch (Exception err)
            {
            }
            dc.Close();
        }
    }
}
