/*
 * Holds ready-made formatted text items, each drawn at its own point, plus an optional clip
 * geometry shared by all of them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    public class FormattedTextDataSet : SeriesDataSet
    {
        public List<FormattedTextPoint> points = new List<FormattedTextPoint>();
        /// <summary>
        /// Clip for the text; null draws unclipped.
        /// </summary>
        public Geometry ClipRectangle;
        public override void Clear()
        {
            points.Clear();
        }
    }
    public class FormattedTextPoint
    {
        public Point drawPoint;
        public FormattedText formattedText;

        /// <summary>
        /// Leaves drawPoint at (0,0) and formattedText null until they are assigned.
        /// </summary>
        public FormattedTextPoint()
        { }

        public FormattedTextPoint(Point _drawPoint, FormattedText _formattedText)
        {
            this.drawPoint = _drawPoint;
            this.formattedText = _formattedText;
        }
    }
}
