/*
 * Styles a Label as a bordered, hand-cursor text button whose border and text colours come from
 * theme keys: Brush.L2 and Brush.C2 at rest, switched to Brush.T4 and Brush.C4 while the pointer
 * is over it.
 */
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Core.Protocols;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Sdk.StockWarn.UI
{
    /// <summary>
    /// 文字按钮
    /// </summary>
    class StockWarnButton : Label
    {
        internal StockWarnButton()
        {
            this.VerticalAlignment = VerticalAlignment.Center;
            this.Margin = new Thickness(0, 0, 20, 0);
            this.BorderThickness = new Thickness(1);
            this.Padding = new Thickness(8, 2, 8, 2);
            this.SetBorderBrushKey("Brush.L2");
            this.SetForegroundKey("Brush.C2");
            //设置鼠标经过时控件的颜色
            this.MouseEnter += (object sender, MouseEventArgs e) =>
            {
                this.SetBorderBrushKey("Brush.T4");
                this.SetForegroundKey("Brush.C4");
            };
            this.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                // Restores exactly the resting keys set above, so the two places must be changed
                // together.
                this.SetBorderBrushKey("Brush.L2");
                this.SetForegroundKey("Brush.C2");
            };
            this.Cursor = Cursors.Hand;
            this.SetFontSizeKey("FontSize.Smaller");
        }
    }

}
