/*
 * Extension methods that bind font size, background and foreground to resource keys with
 * SetResourceReference, so these values follow changes to the resources. The TextBlock overloads
 * exist because TextBlock is not a Control and has its own FontSize and Foreground properties.
 */
using System.Windows.Controls;

namespace QuaviRa
{
    public static class UserControlExtension
    {
        /// <summary>
        /// Works for any Control, including the buttons that MakeCloseButton sizes with it.
        /// </summary>
        public static void SetFontSizeKey(this Control control,string font_size_key)
        {
            control.SetResourceReference(Control.FontSizeProperty,font_size_key);
        }
        public static void SetBackgroundKey(this UserControl user_control,string background_key)
        {
            user_control.SetResourceReference(UserControl.BackgroundProperty,background_key);
        }
        /// <summary>
        /// Accepts any ContentControl but sets the Foreground property that Control defines.
        /// </summary>
        public static void SetForegroundKey(this ContentControl content_control, string foreground_key)
        {
            content_control.SetResourceReference(Control.ForegroundProperty, foreground_key);
        }
        public static void SetFontSizeKey(this TextBlock text_block, string font_size_key)
        {
            text_block.SetResourceReference(TextBlock.FontSizeProperty, font_size_key);
        }
        public static void SetForegroundKey(this TextBlock text_block, string foreground_key)
        {
            text_block.SetResourceReference(TextBlock.ForegroundProperty, foreground_key);
        }
    }
}
