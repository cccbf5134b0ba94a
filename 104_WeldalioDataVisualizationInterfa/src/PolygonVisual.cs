/*
 * Fills each polygon of DataParameter with the brush of the data set's pen, or of the polygon's
 * own pen when the data set has none, and draws no outline. Each polygon gets its own freshly
 * built PathGeometry from its start point and point list, with the data set's IsClosed and IsFill
 * applied to every figure. Any exception stops the loop silently, but the context is still closed,
 * so polygons drawn before it remain.
 */
using GalvoLin.Interface;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Polygon
    /// </summary>
    public class PolygonVisual : DrawingVisual, IPolygonVisual, IPaintDrawingVisual
    {

        public PolygonDataSet DataParameter { get; set; } = new PolygonDataSet();


        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            DrawingContext dc = base.RenderOpen();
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

                    // pc holds only the start point, so pc[0] is polygon.StartPoint.
                    pf.StartPoint = pc[0];
                    var pathSeg = new PathSegmentCollection();
                    pathSeg.Add(pls);
                    pf.Segments = pathSeg;
                    var pathFigureCollection = new PathFigureCollection();
                    pathFigureCollection.Add(pf);
                    PathGeometry pthGeometry = new PathGeometry { Figures = pathFigureCollection };

                    // With a null pen in both places the polygon gets no brush, so nothing is drawn for it.
                    var pen = DataParameter.pen != null ? DataParameter.pen : polygon.pen;
                    // The pen only supplies a brush; passing null as the pen draws no outline.
                    dc.DrawGeometry(pen?.Brush, null, pthGeometry);
                }
            }
            catch (Exception err)
            {
            }
            dc.Close();
        }


    }
}
