/*
 * Draws a table's grid lines into one DrawingVisual. DoPlot reopens the drawing, then picks a
 * brush key for each line: the entry in customBrushKey under the line's index if there is one, or
 * else the line's own LineBrushKey. It draws the line shifted by the offsets. GetLinePen reuses a
 * cached frozen pen per key while its colour still matches the theme brush and its width matches.
 */
using Weldalio.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Table.ComparisonTable
{
    internal class GridLineVisual : DrawingVisual
    {
        private Pen GetLinePen(string linePenKey, double thickness)
        {
            if (!_linePenCache.TryGetValue(linePenKey, out Pen pen) || !pen.Brush.EqualsRGB(Theme.Brushes[linePenKey]) || pen.Thickness != thickness)
            {
                pen = new Pen(Theme.Brushes[linePenKey].CloneCurrentValue(), thickness);
                if (pen.CanFreeze)
                {
                    pen.Freeze();
                }
                _linePenCache[linePenKey] = pen;
            }
            // The cache key holds only the brush key, not the thickness, so a pen cached at one
            // width is rebuilt above when a later call asks for another width.
            return _linePenCache[linePenKey];
        }

        readonly Dictionary<string, Pen> _linePenCache = [];

        public void DoPlot(List<GridLineData> gridLines, Dictionary<int, string> customBrushKey, double lineWidth, double xOffset, double yOffset)
        {
            using DrawingContext dc = base.RenderOpen();
            // RenderOpen has already run, so a null or empty list leaves the visual blank rather
            // than keeping the old lines.
            if (gridLines != null
                && gridLines.Any())
            {
                for (int lineIndex = 0; lineIndex < gridLines.Count; lineIndex++)
                {
                    if (customBrushKey?.TryGetValue(lineIndex, out string lineBrushKey) == true)
                    {
                        dc.DrawLine(GetLinePen(lineBrushKey, lineWidth),
                        new Point(gridLines[lineIndex].Start.X - xOffset, gridLines[lineIndex].Start.Y + yOffset),
                        new Point(gridLines[lineIndex].End.X - xOffset, gridLines[lineIndex].End.Y + yOffset));
                    }
                    else
                    {
                        dc.DrawLine(GetLinePen(gridLines[lineIndex].LineBrushKey, lineWidth),
                        new Point(gridLines[lineIndex].Start.X - xOffset, gridLines[lineIndex].Start.Y + yOffset),
                        new Point(gridLines[lineIndex].End.X - xOffset, gridLines[lineIndex].End.Y + yOffset));
                    }
                }
            }
        }
    }
}
