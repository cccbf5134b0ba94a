/*
 * Draws one full-width band in the T1 theme brush over the hovered row, with its top at Index
 * times rowHeight. Plot with a negative index or a control shorter than one row, and Clear, all
 * leave the layer empty.
 */
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Widgets.TradeHistory
{
    class TradeHoverSeries : DrawingVisual
    {
        public void Plot(int Index, Rect rect, double rowHeight)
        {
            var dc = RenderOpen();
            if (Index < 0 || rect.Height < rowHeight)
            {
                dc.Close();
                return;
            }
			Brush brush = Theme.Brushes[BrushKeys.T1];

			var topY = (Index * rowHeight).fix_delta_value();
            dc.DrawRectangle(brush, null, new Rect(0,topY,rect.Width,rowHeight));
            dc.Close();
        }

        public void Clear()
        {
            var dc = RenderOpen();
            dc.Close();
        }
    }
}
