/*
 * Draws one grid line clipped to DrawingArea, placed from the area's left edge minus the grid's
 * horizontal scroll. HideVisual clears the drawing and clears IsVisible, so later DoPlot calls
 * draw nothing until that flag is set again.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets.NewSecurityGrid
{
    public class ColumnDragLineVisual : GridLineBaseVisual
    {
        /// <summary>
        /// For example, Left 100 and HorizontalOffset 30 give 70, so the line follows scrolled
        /// content.
        /// </summary>
        private double _startX { get { return DrawingArea.Left - _dataProvider.HorizontalOffset; } }

        public ColumnDragLineVisual(GridDataProvider gridDataProvider)
                    :base(gridDataProvider)
                    {
                    }

        public override void DoPlot()
        {
            using (var dc = RenderOpen())
            {
                if (IsVisible)
                {
                    // The clip keeps the line inside DrawingArea; the Pop that follows balances
                    // it.
                    dc.PushClip(new RectangleGeometry(DrawingArea));
                    DrawGridLine(dc, _startX, false, true);
                    dc.Pop();
                }
                dc.Close();
            }
        }

        public void HideVisual()
        {
            IsVisible = false;
            using (var dc = this.RenderOpen())
            {
                dc.Close();
            }
        }
    }
}
