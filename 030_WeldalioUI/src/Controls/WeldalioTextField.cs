/*
 * A TextBox with a placeholder and a size setting, both stored in attached properties; the
 * placeholder comes either from a resource key through PreviewTextKey or as fixed text through
 * PreviewText, whichever was set last.
 */
using Weldalio.UI.Attach;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 输入框
    /// </summary>
    public class WeldalioTextField : TextBox
    {
        private string _previewTextKey=string.Empty;

        public WeldalioTextField()
        {
        }

        /// <summary>
        /// 文本框的键值
        /// </summary>
        public string PreviewTextKey
        {
            get => _previewTextKey;
            set
            {
                _previewTextKey = value;

                // SetResourceReference keeps the placeholder tied to the keyed resource, following
                // it if the resource is replaced.
                this.SetResourceReference(WeldalioInfoElement.PlaceholderProperty, value);
            }
        }

        /// <summary>
        /// 展示文本
        /// </summary>
        public string PreviewText
        {
            get => (string)GetValue(WeldalioInfoElement.PlaceholderProperty);
            set => SetValue(WeldalioInfoElement.PlaceholderProperty, value);
        }

        /// <summary>
        /// 大小
        /// </summary>
        public WidgetSize Size
        {
            get => (WidgetSize)GetValue(WeldalioInfoElement.WidgetSizeProperty);
            set => SetValue(WeldalioInfoElement.WidgetSizeProperty, value);
        }
    }
}
