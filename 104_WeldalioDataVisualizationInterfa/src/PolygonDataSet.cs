/*
 * Holds polygons drawn with one shared pen and brush, closed and filled by default. Clear removes
 * the polygons but keeps these settings.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    public class PolygonDataSet : SeriesDataSet
    {
        public Pen pen;
        public Brush Brush;
        public bool IsClosed = true;
        public bool IsFill = true;
        public List<PolygonParameter> Polygons = new List<PolygonParameter>();
        public override void Clear()
        {
            Polygons.Clear();
        }
    }
}
