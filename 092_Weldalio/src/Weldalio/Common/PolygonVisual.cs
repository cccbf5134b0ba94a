/*
 * Draws a set of polygons, each as one path figure that starts at its start point and runs
 * straight segments through its listed points. One pen strokes the figure and also supplies the
 * fill brush. A pen set on the data set replaces every polygon's own pen.
 */
using Weldalio.Common;
using Weldalio.Interface;
using Weldalio.UI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Common
{
    public class PolygonVisual : DrawingVisual, IPolygonVisual, IPaintDrawingVisual
    {

        public DrawingVisual AsDrawingVisual()
        {
            return this as DrawingVisual;
        }

        public void DoPlot()
        {
            // With no polygons the context is opened and closed empty, which clears the earlier
            // drawing.
            if (DataParameter.Polygons.Count < 1)
            {
                RenderOpen().Close();
                return;
            }else
            {
                DrawingContext dc = RenderOpen();
                try
                {
                    foreach(var polygon in DataParameter.Polygons)
                    {
                        // A new PathFigure is filled but not closed by default, so the fill covers
                        // the shape while the stroke leaves out the edge back to the start.
                        var figure = new PathFigure();
                        figure.StartPoint = polygon.StartPoint;
                        foreach (var pt in polygon.points)
                        { 
                            var segment = new LineSegment( pt,true);
                            figure.Segments.Add(segment);
                        }

                        var streamGeometry = new PathGeometry();
                        streamGeometry.Figures.Add(figure);
                        Pen pen;
                        if (DataParameter.pen != null)
                        {
                            pen = DataParameter.pen;
                        }
                        else
                        {
                            pen = polygon.pen;
                        }
                        // A null pen gives neither a brush nor a stroke, so that polygon draws
                        // nothing.
                        dc.DrawGeometry(pen?.Brush, pen, streamGeometry);
                    }


                }
                catch(Exception)
                {
                }
                // The context closes after the try block, so polygons drawn before an exception
                // still appear.
                dc.Close();
            }
            
        }

        public PolygonDataSet DataParameter { get; set; } = new PolygonDataSet();

    }
}
