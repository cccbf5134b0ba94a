/*
 * Rounds the corners of a TabItem's template borders once the item has loaded. add_corner hooks
 * Loaded, and the handler uses reflection to fetch two named template parts, restyles them, marks
 * the item through Tag and unhooks itself.
 */
namespace Product.Voyager
{
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Weldalio.UI.Controls;
    using Weldalio.Sdk.ModuleModel;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public static class Extensions
    {
        public static void add_corner(this TabItem item)
        {
            item.Loaded += new RoutedEventHandler(Extensions.loadedChaned);
        }

        public static void loadedChaned(object sender, RoutedEventArgs e)
        {
            TabItem item = sender as TabItem;
            // A non-null Tag means the item is already styled. This also skips items whose Tag was
            // set by other code.
            if (item.Tag == null)
            {
                MethodInfo method = typeof(WidgetContainer).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance);
                Border mainBorder = method.Invoke(sender, new object[] { "mainBorder" }) as Border;
                Border innerBorder = method.Invoke(sender, new object[] { "innerBorder" }) as Border;
                // If either border is missing, nothing changes and the handler stays hooked, so
                // the next Loaded tries again.
                if ((mainBorder != null) && (innerBorder != null))
                {
                    mainBorder.CornerRadius = new CornerRadius(5.0);
                    mainBorder.Margin = new Thickness(12.0, 3.0, 12.0, 3.0);
                    mainBorder.SetBackgroundKey("LiveShowTabItem.Static.Background");
                    innerBorder.CornerRadius = new CornerRadius(5.0);
                    item.Tag = true;
                    // A fresh delegate still unhooks, because delegate equality compares the
                    // target and the method.
                    item.Loaded -= new RoutedEventHandler(Extensions.loadedChaned);
                }
            }
        }
    }
}
