/*
 * Attached properties that set how many columns or rows a Grid has. Changing a count clears that
 * grid's definitions and adds that many new ones. Columns are tied to numbered shared size groups
 * so that separate grids can line up.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
	public class GridManager
	{
		/// <summary>
		/// The default of 1 never triggers the callback, so a Grid that is never given a value
		/// keeps the definitions it already has.
		/// </summary>
		public static readonly DependencyProperty ColumnsCountProperty = DependencyProperty.RegisterAttached(
			"ColumnsCount", typeof(int), typeof(GridManager), new PropertyMetadata(1, ColumnsCountPropertyChangedCallback));
		public static readonly DependencyProperty RowsCountProperty = DependencyProperty.RegisterAttached(
			"RowsCount", typeof(int), typeof(GridManager), new PropertyMetadata(1, RowsCountPropertyChangedCallback));

		public static void SetColumnsCount(UIElement element, int value)
		{
			element.SetValue(ColumnsCountProperty, value);
		}

		public static int GetColumnsCount(UIElement elemnet)
		{
			return (int)elemnet.GetValue(ColumnsCountProperty);
		}

		public static void SetRowsCount(UIElement element, int value)
		{
			element.SetValue(RowsCountProperty, value);
		}

		public static int GetRowsCount(UIElement elemnet)
		{
			return (int)elemnet.GetValue(RowsCountProperty);
		}

		private static void ColumnsCountPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var columnsCount = Convert.ToInt32(e.NewValue);
			// Zero, negative values and elements that are not a Grid are ignored, leaving the
			// current definitions in place.
			if (d is Grid grid && columnsCount > default(int))
			{
				grid.ColumnDefinitions.Clear();
				for (int i = default; i < columnsCount; i++)
				{
					// Column i joins size group "group" plus i. Inside a Grid.IsSharedSizeScope,
					// column 2 of every grid using these columns can then share one width.
					grid.ColumnDefinitions.Add(new ColumnDefinition() { SharedSizeGroup = "group" + i.ToString() });
				}
			}
		}
		private static void RowsCountPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var rowsCount = Convert.ToInt32(e.NewValue);
			if (d is Grid grid && rowsCount > default(int))
			{
				grid.RowDefinitions.Clear();
				// Rows get no size group, so row heights are not shared between grids.
				for (int i = default; i < rowsCount; i++)
					grid.RowDefinitions.Add(new RowDefinition());
			}
		}
	}
}
