using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// The SDK's standard button (the products' BaseControl.NormalBtn): a thin border in the
    /// "ToggleButton.Down" brush on the "BaseBrush.Background" brush, both following theme changes,
    /// with a compact padding.
    /// </summary>
    public class NomalBtn : Button
    {
        public NomalBtn()
        {
            this.BorderThickness = new Thickness(1);
            this.SetResourceReference(BorderBrushProperty, "ToggleButton.Down");
            this.SetResourceReference(BackgroundProperty, "BaseBrush.Background");
            this.Padding = new Thickness(2, 1, 2, 1);
        }

        /// <summary>
        /// As the UI's buttons take it: the content follows the language key when one is given.
        /// </summary>
        public NomalBtn(string content_key) : this()
        {
            if (!string.IsNullOrEmpty(content_key))
                Weldalio.UI.Controls.ContentControlExtension.SetContentKey(this, content_key);
        }
    }
}
