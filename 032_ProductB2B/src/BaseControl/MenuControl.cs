using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Product.B2B.BaseControl
{
    /// <summary>
    /// CuteContextMenu菜单控件
    /// </summary>
    public class CuteContextMenu : ContextMenu
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CuteContextMenu"/> class.
        /// </summary>
        public CuteContextMenu()
        {
            // The foreground is bound by resource key so it follows theme switches. Menu items set
            // the same key.
            this.SetForegroundKey("BaseBrush.TextHighLight");
        }
    }

    /// <summary>
    /// CuteMenuItem菜单项
    /// </summary>
    public class CuteMenuItem : MenuItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CuteMenuItem"/> class.
        /// </summary>
        public CuteMenuItem()
        {
            // Set explicitly, in the same way as the menu, so that items use the highlight color.
            this.SetForegroundKey("BaseBrush.TextHighLight");
        }
    }
}
