/*
 * Static helpers that build padded, aligned labels and reset a Grid to a given number of default
 * rows and columns. MessageBoxControl calls the grid helper and then sizes single rows and columns
 * by index.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 控件提供服务
    /// </summary>
	public class ControlsHelper
    {
        /// <summary>
        /// 补全标签
        /// </summary>
        public static Label CreateQuickLabel(object content, double height, Thickness th, HorizontalAlignment hor_type, VerticalAlignment ver_type)
        {
            var label = new Label();
            // A height of zero or less leaves Height unset, so the label sizes itself to its
            // content.
            if (height > 0)
            {
                label.Height = height;
            }
            label.Padding = th;
            label.HorizontalContentAlignment = hor_type;
            label.VerticalContentAlignment = ver_type;
            label.Content = content;
            return label;
        }

        /// <summary>
        /// 补全标签
        /// </summary>
        public static Label CreateResourceLabel(string resource_key, double height, Thickness th, HorizontalAlignment hor_type, VerticalAlignment ver_type)
        {
            var label = new Label();
            if (height > 0)
            {
                label.Height = height;
            }
            label.Padding = th;
            label.HorizontalContentAlignment = hor_type;
            label.VerticalContentAlignment = ver_type;
            // Unlike CreateQuickLabel, the content is assigned through the resource key rather
            // than as a direct value.
            label.SetContentKey(resource_key);
            return label;
        }

        /// <summary>
        /// 补全网格
        /// </summary>
        public static void set_grid_column_row(Grid grid, int column_count, int row_count)
        {
            // Existing definitions are cleared first, so repeated calls replace them instead of
            // appending. Each new definition keeps the default star size, and a count of zero
            // leaves the grid as a single cell.
            grid.RowDefinitions.Clear();

            for (int i = 0; i < row_count; i++)
            {
                var row = new RowDefinition();
                grid.RowDefinitions.Add(row);
            }

            grid.ColumnDefinitions.Clear();

            for (int i = 0; i < column_count; i++)
            {
                var col = new ColumnDefinition();
                grid.ColumnDefinitions.Add(col);
            }
        }
    }
}
