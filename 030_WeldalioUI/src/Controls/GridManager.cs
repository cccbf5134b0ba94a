/*
 * Attached properties that size a Grid from code or XAML. Setting ColumnsCount or RowsCount on a
 * Grid replaces its column or row definitions with that many new ones. Columns get SharedSizeGroup
 * names group0, group1 and so on, so grids under a common shared-size scope keep matching column
 * widths by index. Both counts default to 1. Callbacks run only when a value actually changes, so
 * the default alone adds no definitions. Non-Grid targets and counts of zero or less are ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// Grid 面板高度宽度管理类
    /// </summary>
    public class GridManager
    {
        public static readonly DependencyProperty ColumnsCountProperty =
            DependencyProperty.RegisterAttached("ColumnsCount", typeof(int), typeof(GridManager), new PropertyMetadata(1, new PropertyChangedCallback(ColumnsCountPropertyChangedCallback)));

        public static void SetColumnsCount(UIElement element, int value)
        {
            element.SetValue(ColumnsCountProperty, value);
        }

        public static int GetColumnsCount(UIElement elemnet)
        {
            return (int)elemnet.GetValue(ColumnsCountProperty);
        }

        public static readonly DependencyProperty RowsCountProperty =
                   DependencyProperty.RegisterAttached("RowsCount", typeof(int), typeof(GridManager), new PropertyMetadata(1, new PropertyChangedCallback(RowsCountPropertyChangedCallback)));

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
            int count = Convert.ToInt32(e.NewValue);
            var gridElement = d as Grid;
            // A count of zero or less leaves the existing definitions untouched.
            if (gridElement is not null && count > 0)
            {
                gridElement.ColumnDefinitions.Clear();
                for (int i = 0; i < count; i++)
                {
                    // Example: a count of 3 gives groups group0, group1 and group2, each sized
                    // together with same-named columns in sibling grids.
                    gridElement.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        SharedSizeGroup = string.Concat("group", i.ToString())
                    });
                }

            }
        }

        private static void RowsCountPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            int count = Convert.ToInt32(e.NewValue);
            var gridElement = d as Grid;
            if (gridElement != null && count > 0)
            {
                gridElement.RowDefinitions.Clear();
                for (int i = 0; i < count; i++)
                {
                    gridElement.RowDefinitions.Add(new RowDefinition());
                }

            }
        }
    }
}
