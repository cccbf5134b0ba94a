/*
 * Standard button with a one-pixel border, a border brush and background taken from resource keys,
 * and small padding.
 */
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// デザイン設定済みの標準ボタン
    /// </summary>
    public class NormalBtn : Button
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NormalBtn()
        {
            this.BorderThickness = new Thickness(1);
            // SetResourceReference looks the key up dynamically, so the border follows later
            // changes to the ToggleButton.Down resource.
            this.SetResourceReference(BorderBrushProperty, "ToggleButton.Down");
            this.SetBackgroundKey("BaseBrush.Background");
            this.Padding = new Thickness(2, 1, 2, 1);
        }
    }
}
