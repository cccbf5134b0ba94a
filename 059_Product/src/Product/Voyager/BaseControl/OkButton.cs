/*
 * Dialog OK button set up like CancelButton, with the same font size key, caption key parameter
 * and padding, but with its text color from the background brush key.
 */
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System.Windows.Controls;
using System.Windows;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// 一般的対話ダイアグラム「OK」ボタン
    /// </summary>
    public class OkButton : Button
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="contentKey">表示文字列文字リソースキー</param>
        public OkButton(string contentKey)
        {
            this.SetFontSizeKey("FontSize.Normal");
            this.SetContentKey(contentKey);
            this.SetForegroundKey("BaseBrush.Background");
            // This padding matches CancelButton: 30 left and right, 4 top and bottom.
            this.Padding = new Thickness(30, 4, 30, 4);
        }
    }
}
