/*
 * Binds a Grid's Background to a resource key through SetResourceReference, so replacing the
 * resource under that key repaints the grid.
 */
using System.Windows.Controls;
using System.Windows;

namespace QuaviRa
{
    public static class GridExtension
    {
        public static void SetBackgroundKey(this Grid grid, string background_key)
        {
            grid.SetResourceReference(Grid.BackgroundProperty, background_key);
        }
    }

}
