using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// Each helper below uses SetResourceReference rather than assigning a value, so the property
    /// follows later changes to the resource under that key.
    /// </summary>
    public static class TextBlockExtension
    {
        /// <summary>Attached form of <see cref="SetForegroundKey"/>.</summary>
        public static readonly DependencyProperty ForegroundKeyProperty = DependencyProperty.RegisterAttached("ForegroundKey", typeof(string), typeof(TextBlockExtension),
            new PropertyMetadata(null, (d, e) => ((TextBlock)d).SetForegroundKey((string)e.NewValue)));

        /// <summary>
        /// A null or empty key falls back to FontKeys.Normal instead of binding to an empty key.
        /// </summary>
        public static void SetFontSizeKey(this TextBlock text_block, string font_size_key)
        {
            if (string.IsNullOrEmpty(font_size_key))
            {
                text_block.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Normal);
                return;
            }
            
            // A key that is missing from every dictionary leaves the property at its default
            // value, with no error raised here.
            text_block.SetResourceReference(TextBlock.FontSizeProperty, font_size_key);
        }
        
        /// <summary>Set Text using Resource Key</summary>
        public static TextBlock SetTextKey(this TextBlock text_block, string resource_key)
        {
            text_block.SetResourceReference(TextBlock.TextProperty, resource_key);
            return text_block;
        }

        public static void SetBackgroundKey(this TextBlock text_block, string background_key)
        {
            text_block.SetResourceReference(TextBlock.BackgroundProperty, background_key);
        }

        public static TextBlock SetForegroundKey(this TextBlock text_block, string foreground_key)
        {
            text_block.SetResourceReference(TextBlock.ForegroundProperty, foreground_key);
            return text_block;
        }
    }    

    /// <summary>
    /// Same resource-reference binding as the TextBlock helpers, for TextBox.
    /// </summary>
    public static class TextBoxExtension
    {
        /// <summary>Set Text using Resource Key</summary>
        public static void SetTextKey(this TextBox text_box, string resource_key)
        {
            text_box.SetResourceReference(TextBox.TextProperty, resource_key);
        }

        public static void SetBackgroundKey(this TextBox text_box, string background_key)
        {
            text_box.SetResourceReference(TextBox.BackgroundProperty, background_key);
        }

        public static void SetForegroundKey(this TextBox text_box, string foreground_key)
        {
            text_box.SetResourceReference(TextBox.ForegroundProperty, foreground_key);
        }
    }

    /// <summary>
    /// Run is a text element inside a paragraph or TextBlock, not a control, so it gets its own
    /// helpers.
    /// </summary>
    public static class RunExtension
    {
        /// <summary>Attached form of <see cref="SetForegroundKey"/>.</summary>
        public static readonly DependencyProperty ForegroundKeyProperty = DependencyProperty.RegisterAttached("ForegroundKey", typeof(string), typeof(RunExtension),
            new PropertyMetadata(null, (d, e) => ((Run)d).SetForegroundKey((string)e.NewValue)));

        public static void SetForegroundKey(this Run run, string foreground_key)
        {
            run.SetResourceReference(Run.ForegroundProperty, foreground_key);
        }

        public static void SetFontSizeKey(this Run run, string font_size_key)
        {
            run.SetResourceReference(Run.FontSizeProperty, font_size_key);
        }

        public static void SetTextKey(this Run run, string text_key)
        {
            run.SetResourceReference(Run.TextProperty, text_key);
        }
    }
    

    /// <summary>
    /// These apply to every ContentControl, including the buttons above. For calls on a
    /// ContentControl, C# picks these over the Control overloads of the same name because the type
    /// is more specific.
    /// </summary>
    public static class ContentControlExtension
    {
        public static void SetStyleKey(this ContentControl content_control, string style_key)
        {
            content_control.SetResourceReference(ContentControl.StyleProperty, style_key);
        }
        public static void SetBorderBrushKey(this ContentControl content_control, string border_brush_key)
        {
            content_control.SetResourceReference(ContentControl.BorderBrushProperty, border_brush_key);
        }

        public static void SetContentKey(this ContentControl content_control, string content_key)
        {
            content_control.SetResourceReference(ContentControl.ContentProperty, content_key);
        }

        public static ContentControl SetForegroundKey(this ContentControl content_control, string foreground_key)
        {
            content_control.SetResourceReference(ContentControl.ForegroundProperty, foreground_key);
            return content_control;
        }

        public static void SetBackgroundKey(this ContentControl content_control,
                                            string background_key)
        {
            content_control.SetResourceReference(ContentControl.BackgroundProperty, background_key);
        }
    }

    /// <summary>
    /// Fallback helpers for any Control that has no more specific overload.
    /// </summary>
    public static class ControlExtension
    {
        public static void SetFontSizeKey(this Control control, string font_size_key)
        {
            control.SetResourceReference(Control.FontSizeProperty, font_size_key);
        }

        public static void SetBorderBrushKey(this Control control, string border_brush_key)
        {
            control.SetResourceReference(Control.BorderBrushProperty, border_brush_key);
        }

        public static void SetBackgroundKey(this Control control, string background_key)
        {
            control.SetResourceReference(Control.BackgroundProperty, background_key);
        }

        public static void SetForegroundKey(this Control control, string foreground_key)
        {
            control.SetResourceReference(Control.ForegroundProperty, foreground_key);
        }

        /// <summary>
        /// Set Foreground and FontSize (not Content)
        /// </summary>
        public static void SetText(this ContentControl control, string foreground_key, string font_size_key)
        {
            control.SetResourceReference(Control.ForegroundProperty, foreground_key);
            control.SetResourceReference(Control.FontSizeProperty, font_size_key);
        }
    }

    /// <summary>
    /// Border, Panel and DockPanel are not Controls, so they need their own Background and
    /// BorderBrush helpers.
    /// </summary>
    public static class BorderExtension
    {
        /// <summary>Attached form of <see cref="SetBorderBrushKey"/>.</summary>
        public static readonly DependencyProperty BorderBrushKeyProperty = DependencyProperty.RegisterAttached("BorderBrushKey", typeof(string), typeof(BorderExtension),
            new PropertyMetadata(null, (d, e) => ((Border)d).SetBorderBrushKey((string)e.NewValue)));

        public static Border SetBorderBrushKey(this Border border, string border_brush_key)
        {
            border.SetResourceReference(Border.BorderBrushProperty, border_brush_key);
            return border;
        }

        public static Border SetBackgroundKey(this Border border, string background_key)
        {
            border.SetResourceReference(Border.BackgroundProperty, background_key);
            return border;
        }
    }

    public static class PanelExtension
    {
        public static void SetBackgroundKey(this Panel panel, string background_key)
        {
            panel.SetResourceReference(Panel.BackgroundProperty, background_key);
        }
    }

    public static class DockPanelExtension
    {
        /// <summary>
        /// The dock value is set on the element before it is added, so the first layout pass
        /// already uses it.
        /// </summary>
        public static void AddChild(this DockPanel dock_panel, UIElement element, Dock dock)
        {
            DockPanel.SetDock(element, dock);
            dock_panel.Children.Add(element);
        }

        /// <summary>
        /// Adds the element with the dock it already carries (Left unless set).
        /// </summary>
        public static void AddChild(this DockPanel dock_panel, UIElement element)
        {
            dock_panel.Children.Add(element);
        }

        /// <summary>
        /// The name the trading controls dock their children by; the same as AddChild.
        /// </summary>
        public static void AddChildFLight(this DockPanel dock_panel, UIElement element, Dock dock)
        {
            dock_panel.AddChild(element, dock);
        }

        /// <summary>
        /// The trading controls' form without a dock: the child is stacked at the top (a title
        /// above the list that fills the rest as the panel's last child).
        /// </summary>
        public static void AddChildFLight(this DockPanel dock_panel, UIElement element)
        {
            dock_panel.AddChild(element, Dock.Top);
        }

        public static void SetBackgroundKey(this DockPanel dock_panel, string background_key)
        {
            dock_panel.SetResourceReference(DockPanel.BackgroundProperty, background_key);
        }
    }

    public static class GridExtension
    {
        /// <summary>
        /// Adds the element at a zero-based column and row, spanning one cell unless told otherwise.
        /// </summary>
        /// <summary>
        /// Adds the element at the grid's first cell.
        /// </summary>
        public static void AddChild(this Grid grid, UIElement element)
        {
            grid.Children.Add(element);
        }

        /// <summary>
        /// Adds the element at a zero-based column of the first row (108's recommendation grid puts its header so).
        /// </summary>
        public static void AddChild(this Grid grid, UIElement element, int column)
        {
            grid.AddChild(element, column, 0);
        }

        public static void AddChild(this Grid grid, UIElement element, int column, int row)
        {
            grid.AddChild(element, column, 1, row);
        }

        /// <summary>
        /// With more than a column and a row, the spans follow their place: column, column span, row, row span.
        /// </summary>
        public static void AddChild(this Grid grid, UIElement element, int column, int column_span, int row = 0, int row_span = 1)
        {
            Grid.SetColumn(element, column);
            Grid.SetRow(element, row);
            Grid.SetColumnSpan(element, column_span);
            Grid.SetRowSpan(element, row_span);
            grid.Children.Add(element);
        }

        /// <summary>
        /// Places an element (a child of the grid, or one inside such a child) at a zero-based column and row.
        /// </summary>
        public static void SetChildColumnRow(this Grid grid, UIElement element, int column, int row)
        {
            Grid.SetColumn(element, column);
            Grid.SetRow(element, row);
        }

        /// <summary>
        /// Gives the grid this many more columns and rows (default definitions), for children placed by AddChild.
        /// </summary>
        public static void AddColumnsRows(this Grid grid, int columns, int rows)
        {
            for (int i = 0; i < columns; i++)
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            for (int i = 0; i < rows; i++)
                grid.RowDefinitions.Add(new RowDefinition());
        }

        /// <summary>Sets an element's column and row spans (the courier box spans its blur layer so).</summary>
        public static void SetChildColumnRowSpan(this Grid grid, UIElement element, int column_span, int row_span)
        {
            Grid.SetColumnSpan(element, column_span);
            Grid.SetRowSpan(element, row_span);
        }

        /// <summary>
        /// Takes out the children placed at a zero-based column and row (108's order-book settings
        /// window swaps its tab's panel so).
        /// </summary>
        public static void RemoveChild(this Grid grid, int column, int row)
        {
            var children = grid.Children.OfType<UIElement>().Where(c => Grid.GetColumn(c) == column && Grid.GetRow(c) == row).ToList();
            foreach (var child in children)
                grid.Children.Remove(child);
        }

        /// <summary>The grid's row and column definitions by zero-based index (the overlay picker sizes them so).</summary>
        public static RowDefinition RowAt(this Grid grid, int row) => grid.RowDefinitions[row];

        public static ColumnDefinition ColumnAt(this Grid grid, int column) => grid.ColumnDefinitions[column];

        /// <summary>
        /// The name the trading controls add their grid children by: column, row, then the column and row spans.
        /// </summary>
        public static void AddChildFLight(this Grid grid, UIElement element, int column, int row, int column_span = 1, int row_span = 1)
        {
            grid.AddChild(element, column, column_span, row, row_span);
        }

        public static void SetBackgroundKey(this Grid grid, string background_key)
        {
            grid.SetResourceReference(Panel.BackgroundProperty, background_key);
        }
    }

    public static class UserControlExtension
    {
        public static void SetBackgroundKey(this UserControl user_control, string background_key)
        {
            user_control.SetResourceReference(UserControl.BackgroundProperty, background_key);
        }
    }

    /// <summary>
    /// The helpers from here to the end give these control types their own SetBackgroundKey
    /// overload; C# would otherwise pick the ControlExtension overload, which binds the same
    /// property.
    /// </summary>
    public static class GridSplitterExtension
    {
        public static GridSplitter SetBackgroundKey(this GridSplitter grid_splitter,
                                            string background_key)
        {
            grid_splitter.SetResourceReference(GridSplitter.BackgroundProperty, background_key);
            return grid_splitter;
        }
    }

    public static class DataGridExtension
    {
        public static void SetBackgroundKey(this DataGrid data_grid,
                                            string background_key)
        {
            data_grid.SetResourceReference(DataGrid.BackgroundProperty, background_key);
        }
    }

    public static class DataGridColumnHeaderExtension
    {
        public static void SetBackgroundKey(this DataGridColumnHeader data_grid_column_header,
                                            string background_key)
        {
            data_grid_column_header.SetResourceReference(DataGridColumnHeader.BackgroundProperty, background_key);
        }
    }

    public static class ListBoxExtension
    {
        public static void SetBackgroundKey(this ListBox list_box,
                                            string background_key)
        {
            list_box.SetResourceReference(ListBox.BackgroundProperty, background_key);
        }
    }

    public static class ListBoxItemExtension
    {
        public static void SetBackgroundKey(this ListBoxItem list_box_item,
                                            string background_key)
        {
            list_box_item.SetResourceReference(ListBoxItem.BackgroundProperty, background_key);
        }
    }

    public static class SeparatorExtension
    {
        public static void SetBackgroundKey(this Separator separator,
                                            string background_key)
        {
            separator.SetResourceReference(Separator.BackgroundProperty, background_key);
        }
    }

    public static class ScrollViewerExtension
    {
        public static void SetBackgroundKey(this ScrollViewer scroll_viewer,
                                            string background_key)
        {
            scroll_viewer.SetResourceReference(ScrollViewer.BackgroundProperty, background_key);
        }
    }
}
