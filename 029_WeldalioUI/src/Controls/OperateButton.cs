/*
 * A button whose font size follows the Normal font resource key, with a fixed height of 24 units
 * and a minimum width of 64.
 */
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class OperateButton:Button
    {
        public OperateButton()
        {
            this.SetFontSizeKey(FontKeys.Normal);
            this.MinWidth = 64;
            this.Height = 24;
        }
    }

}
