using IPaintDrawingVisual = GalvoLin.Interface.IPaintDrawingVisual;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets.NewSecurityGrid
{
    /// <summary>
    /// The paint grid's lines: the header's bottom line and each column's right edge. Frozen columns
    /// stand from the left of the drawing area; the others from startX (the area's left less the
    /// horizontal scroll) and are not drawn over the frozen part.
    /// </summary>
    public class GridLineBaseVisual : DrawingVisual, IPaintDrawingVisual
    {
        protected GridDataProvider _dataProvider;

        public Rect DrawingArea { get; set; }

        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// The width of the frozen columns, which scrolled columns' lines stay right of.
        /// </summary>
        public double FixedWidth { get; set; }

        public GridLineBaseVisual(GridDataProvider gridDataProvider)
        {
            _dataProvider = gridDataProvider;
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public virtual void DoPlot()
        {
            using (var dc = RenderOpen())
            {
                if (IsVisible)
                {
                    DrawGridLine(dc, DrawingArea.Left - _dataProvider.HorizontalOffset, true, true);
                }
            }
        }

        protected void DrawGridLine(DrawingContext dc, double startX, bool drawHeaderLine, bool drawColumnLines)
        {
            Pen pen = Theme.Pens.MakePen(BrushKeys.L2, 1, null);
            double headerHeight = _dataProvider.HeaderHeight;
            if (drawHeaderLine && headerHeight > 0)
            {
                dc.DrawLine(pen, new Point(DrawingArea.Left, headerHeight - 0.5), new Point(DrawingArea.Right, headerHeight - 0.5));
            }
            if (!drawColumnLines)
            {
                return;
            }
            foreach (var column in GridColumnLayout.Columns(_dataProvider, startX + _dataProvider.HorizontalOffset, FixedWidth))
            {
                double lineX = column.Right;
                if ((!column.IsFixed && lineX <= DrawingArea.Left + FixedWidth) || lineX > DrawingArea.Right)
                {
                    continue;
                }
                dc.DrawLine(pen, new Point(lineX - 0.5, 0), new Point(lineX - 0.5, DrawingArea.Bottom));
            }
        }
    }
}
