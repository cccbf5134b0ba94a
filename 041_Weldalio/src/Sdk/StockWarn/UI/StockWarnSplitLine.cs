/*
 * Draws a short vertical divider: a Border 12 units tall, centred both ways, with 4-unit side
 * gaps.
 */
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.StockWarn.UI
{
    /// <summary>
    /// 条件区块间的分割线
    /// </summary>
    class StockWarnSplitLine : Border
    {
        //适用于布局的常量 Brush.L2
        internal StockWarnSplitLine()
        {
            this.Margin = new System.Windows.Thickness(4,0,4,0);
            this.VerticalAlignment = VerticalAlignment.Center;
            this.HorizontalAlignment = HorizontalAlignment.Center;
            this.Height = 12;
            // Only the left edge has width, so the border renders as a single 1-unit line.
            this.BorderThickness = new System.Windows.Thickness(1, 0, 0, 0);
            this.SetBorderBrushKey("Brush.L2");
        }
    }


}
