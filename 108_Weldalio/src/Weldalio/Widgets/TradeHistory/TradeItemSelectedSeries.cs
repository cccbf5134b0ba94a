using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets.TradeHistory
{
    class TradeItemSelectedSeries: DrawingVisual
    {
        /// <summary>
        /// Index -1 clears the selection layer, because RenderOpen replaces any earlier content.
        /// </summary>
        public void Plot(int Index, Rect rect,double rowHeight)
        {
            var dc = RenderOpen();
            if (Index < 0 || rect.Height< rowHeight)
            {
                dc.Close();
                return;
            }
			Brush brush = Theme.Brushes[BrushKeys.T2];

			// Index is counted from the top, and TradeSeries places its rows on the same whole
			// multiples of rowHeight.
			dc.DrawRectangle(brush, null, new Rect(0, (Index * rowHeight).fix_delta_value(), rect.Width, rowHeight));
            dc.Close();
        }
    }
}
