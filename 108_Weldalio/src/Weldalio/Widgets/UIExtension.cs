/*
 * WPF helpers that build a themed one-pixel border, build a read-only description box that starts
 * hidden, and enumerate visual children of a given type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    public static class UIExtension
    {

        public static Border CreateBorder()
        {
            var border = new Border
            {
                BorderThickness = new Thickness(1),
            };
            // A brush key is used instead of a fixed brush, so the border follows theme changes.
            border.SetBorderBrushKey(UI.BrushKeys.L2);
            return border;
        }



        /// <summary>
        /// Wraps text and hides scrollbars; it starts collapsed, so callers must set Visibility
        /// themselves before it is shown.
        /// </summary>
        public static UIElement CreateIndexDesc(this string txt)
        {
            var desc = new TextBox
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
                VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
                Text = txt,
                TextWrapping = TextWrapping.Wrap,
            };
            desc.SetBackgroundKey(UI.BrushKeys.F1);

            desc.IsReadOnly = true;
            desc.BorderThickness = new Thickness(0);

            desc.SetFontSizeKey(UI.FontKeys.Smaller);
            desc.Visibility = Visibility.Collapsed;

            return desc;
        }

        /// <summary>
        /// An iterator, so nothing is searched until the result is enumerated; the root itself is
        /// yielded first when it is already a T.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject root_object) where T : class
        {
            if (root_object is T result)
            {
                yield return result;
            }

            foreach (var item in Weldalio.Sdk.Util.VirtualTreeHelpers.FindVisualChildren<T>(root_object))
            {
                yield return item;
            }
        }
    }
}
