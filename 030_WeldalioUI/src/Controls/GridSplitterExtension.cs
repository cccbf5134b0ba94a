/*
 * Gives GridSplitter an extension that ties its Background to a resource key, looked up
 * dynamically so later resource changes apply.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public static class GridSplitterExtension
    {
        public static void SetBackgroundKey(this GridSplitter grid_splitter, string background_key)
        {
            grid_splitter.SetResourceReference(GridSplitter.BackgroundProperty, background_key);
        }
    }
}
