using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Sets a control's text from the UI string resource under a key. The property holds a
    /// resource reference, so the text follows the resource when the language changes. An empty
    /// or null key leaves the control untouched and answers false.
    /// </summary>
    public static class UiTextExtension
    {
        public static bool set_ui_text(this TextBlock text_block, string key)
        {
            return set_key(text_block, TextBlock.TextProperty, key);
        }

        public static bool set_ui_text(this ContentControl content_control, string key)
        {
            return set_key(content_control, ContentControl.ContentProperty, key);
        }

        /// <summary>The same as set_ui_text, under the name the stock warn and palette views call.</summary>
        public static bool SetUIText(this TextBlock text_block, string key)
        {
            return set_ui_text(text_block, key);
        }

        /// <summary>The same as set_ui_text, under the name the stock warn and palette views call.</summary>
        public static bool SetUIText(this ContentControl content_control, string key)
        {
            return set_ui_text(content_control, key);
        }

        public static bool set_header_text(this HeaderedContentControl control, string key)
        {
            return set_key(control, HeaderedContentControl.HeaderProperty, key);
        }

        public static bool set_header_text(this HeaderedItemsControl control, string key)
        {
            return set_key(control, HeaderedItemsControl.HeaderProperty, key);
        }

        /// <summary>The same as set_header_text, under the name the menu items call.</summary>
        public static bool SetHeaderText(this HeaderedItemsControl control, string key)
        {
            return set_header_text(control, key);
        }

        public static bool set_text_tooltip(this FrameworkElement element, string key)
        {
            return set_key(element, FrameworkElement.ToolTipProperty, key);
        }

        /// <summary>A label for a top tag (WeldalioTopTag) whose text is the resource under the key.</summary>
        public static Label make_weldalio_top_tag_label(string key)
        {
            Label label = new Label();
            label.set_ui_text(key);
            return label;
        }

        private static bool set_key(FrameworkElement element, DependencyProperty property, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            element.SetResourceReference(property, key);
            return true;
        }
    }
}
