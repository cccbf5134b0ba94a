/*
 * Gives ListBoxItem an extension that ties its Background to a resource key, resolved dynamically
 * so resource changes apply.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public static class ListBoxItemExtension
    {
        public static void SetBackgroundKey(this ListBoxItem list_box_item, string background_key)
        {
            list_box_item.SetResourceReference(ListBoxItem.BackgroundProperty, background_key);
        }
    }
}
