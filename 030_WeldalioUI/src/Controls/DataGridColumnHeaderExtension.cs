/*
 * Adds an extension that ties a column header's Background to a resource key as a dynamic
 * reference, so the brush follows later changes to that resource.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Weldalio.UI.Controls
{
    public static class DataGridColumnHeaderExtension
    {
        public static void SetBackgroundKey(this DataGridColumnHeader data_grid_column_header, string background_key)
        {
            data_grid_column_header.SetResourceReference(DataGridColumnHeader.BackgroundProperty, background_key);
        }
    }
}
