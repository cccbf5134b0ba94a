/*
 * Holds triangle markers, each tied to a time and a direction with its own brush. TrianglePosition
 * is not set by the constructor and stays (0,0) until assigned.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Interface
{
    public class TriangleDataSet : SeriesDataSet
    {
        public List<TrianglePoint> Triangles = new List<TrianglePoint>();

        public override void Clear()
        {
            Triangles.Clear();
        }
    }

    public class TrianglePoint
    {
        public Point TrianglePosition;
        public DateTime PositionDateTime;
        public ArrowDirection TriangleDirection;

        /// <summary>
        /// The constructor always overwrites this theme default with its argument, so passing null
        /// leaves no brush.
        /// </summary>
        public Brush TriangleBrush { get; set; } = Weldalio.UI.Theme.Brushes[BrushKeys.DataRise];

        public TrianglePoint(DateTime positionDateTime, ArrowDirection triangleDirection, Brush triangleBrush)
        {
            PositionDateTime = positionDateTime;
            TriangleDirection = triangleDirection;
            TriangleBrush = triangleBrush;
        }
    }
}
