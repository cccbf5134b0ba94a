/*
 * Gives ScrollViewer an extension that takes its Background from a resource key, resolved
 * dynamically so later changes to the resource apply.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public static class ScrollViewerExtension
    {
        public static void SetBackgroundKey(this ScrollViewer scroll_viewer, string background_key)
        {
            scroll_viewer.SetResourceReference(ScrollViewer.BackgroundProperty, background_key);
        }
    }
}
