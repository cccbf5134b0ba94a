/*
 * Menu item that takes its text color from BaseBrush.TextHighLight, the same key CuteContextMenu
 * uses, and otherwise keeps MenuItem behavior.
 */
using System.Windows.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// デザイン設定済みのメニューアイテム
    /// </summary>
    public class CuteMenuItem : MenuItem
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CuteMenuItem()
        {
            this.SetForegroundKey("BaseBrush.TextHighLight");
        }
    }
}
