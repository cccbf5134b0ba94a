/*
 * Draws a series' coordinates as one open, unfilled polyline clipped to the plot area, stroked
 * with LinePen.
 */
using System;
using System.Windows.Media;
using System.Linq;

namespace GalvoLin
{
    public class StraightLineSeriesVisual : LineSeriesVisual
    {
        public override void PlotToDc(DrawingContext dc)
        {
            var crood = Croods;
            // An empty series draws nothing, because the figure needs a first point to start from.
            if (crood.Count == 0)
            {
                return;
            }

            var lineGeo = new StreamGeometry();
            {
                using (var geoContext = lineGeo.Open())
                {
                    geoContext.BeginFigure(crood[0].Point, false, false);
                    // Skip(0) keeps every point, so the first segment runs from the start point
                    // back to itself before the line goes on.
                    geoContext.PolyLineTo(crood.Skip(0).Select(it => it.Point).ToList(), true,
                        true);
                }
            }

            var pltRect = PlotArea;
            // The clip is pushed before drawing and popped after it, so only this geometry is
            // confined to PlotArea.
            dc.PushClip(new RectangleGeometry {Rect = pltRect});
            dc.DrawGeometry(Brushes.Transparent, LinePen, lineGeo);
            dc.Pop();
        }

        public Pen LinePen { get; set; } = new Pen(Brushes.Blue, 1);
    }
}
