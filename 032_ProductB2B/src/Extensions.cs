/*
 * Adds rounded, inset styling to a TabItem's template borders the first time the tab loads; the
 * extension hooks Loaded, and the handler unhooks itself once styling succeeds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    public static class Extensions
    {
        public static void add_corner(this TabItem item)
        {
            item.Loaded += loadedChaned;
        }
        public static void loadedChaned(object sender,RoutedEventArgs e)
        {
            var item = sender as TabItem;
            // Tag doubles as the already-styled marker, so any non-null Tag skips the work.
            if (item.Tag == null)
            {
                // GetTemplateChild is not public, so it is found through non-public instance
                // reflection and invoked on the sender.
                var mi = typeof(WidgetContainer).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                Border border = mi.Invoke(sender, new Object[] { "mainBorder" }) as Border;
                Border innerBorder = mi.Invoke(sender, new Object[] { "innerBorder" }) as Border;
                // If either part is missing, nothing changes and the handler stays attached, so
                // the next Loaded retries.
                if (border != null && innerBorder != null)
                {
                    border.CornerRadius = new CornerRadius(5);
                    border.Margin = new Thickness(12, 3, 12, 3);
                    border.SetBackgroundKey("LiveShowTabItem.Static.Background");
                    innerBorder.CornerRadius = new CornerRadius(5);
                    item.Tag = true;
                    item.Loaded -= loadedChaned;
                }
            }
        }
    }
}
