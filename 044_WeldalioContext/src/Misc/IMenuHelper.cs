/*
 * Adds a WPF menu item with a header and a click handler to a context menu.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Context.Misc
{
    public interface IMenuHelper
    {
        MenuItem AddItem(ContextMenu menu, object header, RoutedEventHandler clickHandler);
    }
}
