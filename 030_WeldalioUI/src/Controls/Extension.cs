/*
 * Extension methods that bind one property of a WPF element to a resource key through
 * SetResourceReference. The value is then looked up in the resource dictionaries and follows later
 * changes to that resource, as a DynamicResource reference does. Each method makes one or two such
 * calls and returns nothing. The same method name is declared for several element types; C# picks
 * the overload for the most specific static type of the receiver, so a TextBox uses
 * TextBoxExtension before ControlExtension.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// https://stackoverflow.com/questions/55879207/how-to-set-builtin-wpf-resource-as-value-of-dependencyproperty
    /// </summary>
    public static class TextBoxExtension
    {
        /// <summary>
        /// Binds Text to the resource, so the shown text follows it; a later local Text assignment
        /// replaces the reference.
        /// </summary>
        public static void SetTextKey(this TextBox text_box, string resource_key)
        {
            text_box.SetResourceReference(TextBox.TextProperty, resource_key);
        }

        public static void SetBackgroundKey(this TextBox text_box, string background_key)
        {
            text_box.SetResourceReference(Control.BackgroundProperty, background_key);
        }

        public static void SetForegroundKey(this TextBox text_box, string foreground_key)
        {
            text_box.SetResourceReference(Control.ForegroundProperty, foreground_key);
        }
    }

    /// <summary>
    /// A Run's Foreground and FontSize are Inline's properties, so they are set through Inline's
    /// static fields.
    /// </summary>
    public static class RunExtension
    {
        public static void SetForegroundKey(this Run run, string foreground_key)
        {
            run.SetResourceReference(Inline.ForegroundProperty, foreground_key);
        }

        public static void SetFontSizeKey(this Run run, string font_size_key)
        {
            run.SetResourceReference(Inline.FontSizeProperty, font_size_key);
        }

        public static void SetTextKey(this Run run, string text_key)
        {
            run.SetResourceReference(Run.TextProperty, text_key);
        }

    }
    /// <summary>
    /// ContentControl.ForegroundProperty and BackgroundProperty are Control's fields reached
    /// through the subclass, so these calls set the same properties as the ControlExtension
    /// overloads.
    /// </summary>
    public static class ContentControlExtension
    {
        public static void SetBorderBrushKey(this ContentControl content_control, string border_brush_key)
        {
            content_control.SetResourceReference(Control.BorderBrushProperty, border_brush_key);
        }
        /// <summary>
        /// Content becomes the resource object itself; a string resource is shown as text.
        /// </summary>
        public static void SetContentKey(this ContentControl content_control, string content_key)
        {
            content_control.SetResourceReference(ContentControl.ContentProperty, content_key);
        }
        public static void SetForegroundKey(this ContentControl content_control, string foreground_key)
        {
            content_control.SetResourceReference(ContentControl.ForegroundProperty, foreground_key);
        }
        public static void SetBackgroundKey(this ContentControl content_control, string background_key)
        {
            content_control.SetResourceReference(ContentControl.BackgroundProperty, background_key);
        }
    }
    public static class ControlExtension
    {
        public static void SetFontSizeKey(this Control control, string font_size_key)
        {
            control.SetResourceReference(Control.FontSizeProperty, font_size_key);
        }
        public static void SetBorderBrushKey(this Control control, string border_brush_key)
        {
            control.SetResourceReference(Control.BorderBrushProperty, border_brush_key);
        }
        public static void SetBackgroundKey(this Control control, string background_key)
        {
            control.SetResourceReference(Control.BackgroundProperty, background_key);
        }

        public static void SetForegroundKey(this Control control, string foreground_key)
        {
            control.SetResourceReference(Control.ForegroundProperty, foreground_key);
        }

        /// <summary>
        /// Binds two properties in one call: Foreground to the first key and FontSize to the
        /// second. It takes a ContentControl even though it sits in ControlExtension.
        /// </summary>
        public static void SetText(this ContentControl control, string foreground_key, string font_size_key)
        {
            control.SetResourceReference(Control.ForegroundProperty, foreground_key);
            control.SetResourceReference(Control.FontSizeProperty, font_size_key);
        }
    }

    /// <summary>
    /// Border is not a Control, so it has its own BorderBrush and Background properties and needs
    /// these separate overloads.
    /// </summary>
    public static class BorderExtension
    {
        public static void SetBorderBrushKey(this Border border, string border_brush_key)
        {
            border.SetResourceReference(Border.BorderBrushProperty, border_brush_key);
        }
        public static void SetBackgroundKey(this Border border, string background_key)
        {
            border.SetResourceReference(Border.BackgroundProperty, background_key);
        }
    }

    /// <summary>
    /// Panel.Background covers Grid, DockPanel, StackPanel and any other Panel subclass.
    /// </summary>
    public static class PanelExtension
    {
        public static void SetBackgroundKey(this Panel panel, string background_key)
        {
            panel.SetResourceReference(Panel.BackgroundProperty, background_key);
        }
    }
}
