/*
 * Shows a theme icon, looked up by its key, as the content of a label with 2 units of padding,
 * 4-unit side margins and vertically centred content, so it sits in line with neighbouring
 * controls.
 */
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Core.Protocols;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.StockWarn.UI
{
    /// <summary>
    /// 带图标的标签,条件之间的连接“且”/或者”或“针对这种形式
    /// </summary>
    class StockWarnIconLabel : Label
    {
        internal StockWarnIconLabel(string iconKey, bool isConst=false)
        {
            this.Padding = new Thickness(2);
            this.Margin = new Thickness(4, 0, 4, 0);
            this.VerticalContentAlignment = VerticalAlignment.Center;
            // isConst picks WeldalioIconConst over WeldalioIcon for the same key.
            if (!isConst)
                this.Content = new WeldalioIcon(iconKey);
            else
        
                this.Content = new WeldalioIconConst(iconKey);

        }
    }

}
