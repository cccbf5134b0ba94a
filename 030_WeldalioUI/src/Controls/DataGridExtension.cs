/*
 * Gives DataGrid an extension that takes its Background from a resource key, resolved dynamically
 * so changes to that resource show up.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public static class DataGridExtension
    {
        public static void SetBackgroundKey(this DataGrid data_grid, string background_key)
        {
            data_grid.SetResourceReference(DataGrid.BackgroundProperty, background_key);
        }
    }
}
