/*
 * Extension helpers that build WPF Grid layouts: creating a grid of auto-sized rows and columns,
 * appending row and column definitions by explicit size or by count, and placing an element in a
 * cell with spans.
 */
namespace Weldalio.Sdk
{
    using System.Windows;
    using System.Windows.Controls;

    public static class GridExtension
    {
        /// <summary>
        /// Every column and row is Auto-sized; for example (2, 3) gives two Auto columns and three
        /// Auto rows, and zeros leave both collections empty.
        /// </summary>
        public static Grid init_blank_grid(uint column_count, uint row_count)
        {
            Grid grid = new Grid();
            for (int i = 0; i < column_count; i++)
            {
                ColumnDefinition item = new ColumnDefinition {
                    Width = GridLength.Auto
                };
                grid.ColumnDefinitions.Add(item);
            }
            for (int j = 0; j < row_count; j++)
            {
                RowDefinition definition2 = new RowDefinition {
                    Height = GridLength.Auto
                };
                grid.RowDefinitions.Add(definition2);
            }
            return grid;
        }

        /// <summary>
        /// The extension form the module grids call: ControlsHelper.set_grid_column_row.
        /// </summary>
        public static void set_grid_column_row(this Grid grid, int column_count, int row_count)
        {
            Controls.ControlsHelper.set_grid_column_row(grid, column_count, row_count);
        }

        /// <summary>
        /// Returns the new definition so the caller can adjust it further after it has been added.
        /// </summary>
        public static RowDefinition AddRow(this Grid grid, GridLength height)
        {
            RowDefinition item = new RowDefinition {
                Height = height
            };
            grid.RowDefinitions.Add(item);
            return item;
        }

        /// <summary>
        /// Rows are appended after any existing ones in argument order; an empty call adds none.
        /// </summary>
        public static void AddRows(this Grid grid, params GridLength[] heights)
        {
            foreach (GridLength length in heights)
            {
                grid.AddRow(length);
            }
        }

        public static ColumnDefinition AddColumn(this Grid grid, GridLength width)
        {
            ColumnDefinition item = new ColumnDefinition {
                Width = width
            };
            grid.ColumnDefinitions.Add(item);
            return item;
        }

        /// <summary>
        /// Columns are appended after any existing ones in argument order.
        /// </summary>
        public static void AddColumns(this Grid grid, params GridLength[] widths)
        {
            foreach (GridLength length in widths)
            {
                grid.AddColumn(length);
            }
        }

        /// <summary>
        /// Appends count rows of the default height (equal star shares), as the KYC result grids ask
        /// for their one row.
        /// </summary>
        public static void AddRows(this Grid grid, int count)
        {
            // A count of zero or less adds nothing.
            for (int i = 0; i < count; i++)
                grid.RowDefinitions.Add(new RowDefinition());
        }

        /// <summary>
        /// Appends count columns of the default width (equal star shares), as the chart settings'
        /// colour grid asks for its two columns.
        /// </summary>
        public static void AddColumns(this Grid grid, int count)
        {
            for (int i = 0; i < count; i++)
                grid.ColumnDefinitions.Add(new ColumnDefinition());
        }

        /// <summary>
        /// Adds the element to Children and sets the attached cell properties; for example column
        /// 1, row 0 with column_span 2 covers columns 1 and 2 of the first row.
        /// </summary>
        public static void AddElement(this Grid grid, UIElement element, int column, int row, int column_span = 1, int row_span = 1)
        {
            grid.Children.Add(element);
            Grid.SetColumn(element, column);
            Grid.SetColumnSpan(element, column_span);
            Grid.SetRow(element, row);
            Grid.SetRowSpan(element, row_span);
        }
    }
}
