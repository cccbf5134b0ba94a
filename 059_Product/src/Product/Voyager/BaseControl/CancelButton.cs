/*
 * Builds a dialog Cancel button whose font size and caption come from resource keys, with its
 * caption key passed in by the caller.
 */
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System.Windows.Controls;
using System.Windows;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// 一般的対話ダイアグラム「Cancel」ボタン
    /// </summary>
    public class CancelButton : Button
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="contentKey">表示文字列文字リソースキー</param>
        public CancelButton(string contentKey)
        {
            this.SetFontSizeKey("FontSize.Normal");
            this.SetContentKey(contentKey);
            // Thickness is left, top, right, bottom, so the caption gets 30 on each side and 4
            // above and below.
            this.Padding = new Thickness(30, 4, 30, 4);
        }
    }
}
