using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The menus the chart packs build item by item (108's SecuritySeriesPack settings menus).
    /// </summary>
    public static class ContextMenuExtension
    {
        /// <summary>Adds an item with this header that runs click when chosen, and returns it.</summary>
        public static MenuItem AddItem(this ItemsControl menu, string header, RoutedEventHandler click)
        {
            var item = new MenuItem { Header = header };
            item.Click += click;
            menu.Items.Add(item);
            return item;
        }
    }
}
