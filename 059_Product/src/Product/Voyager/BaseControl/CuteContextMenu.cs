/*
 * Context menu that, when built, takes its text color from the resource key
 * BaseBrush.TextHighLight and otherwise keeps the stock ContextMenu behavior.
 */
using System.Windows.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// デザイン設定済みのコンテキストメニュー
    /// </summary>
    public class CuteContextMenu : ContextMenu
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CuteContextMenu()
        {
            this.SetForegroundKey("BaseBrush.TextHighLight");
        }
    }
}
