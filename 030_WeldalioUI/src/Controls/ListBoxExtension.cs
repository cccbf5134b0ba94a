/*
 * Gives ListBox an extension that takes its Background from a resource key through a dynamic
 * resource reference.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public static class ListBoxExtension
    {
        public static void SetBackgroundKey(this ListBox list_box, string background_key)
        {
            list_box.SetResourceReference(ListBox.BackgroundProperty, background_key);
        }
    }
}
