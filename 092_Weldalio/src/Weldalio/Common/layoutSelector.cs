/*
 * A square grid of cells for choosing a row-by-column layout. Hovering a cell sets the layout to
 * that many rows and columns, and the layout setter highlights the covered cells and writes the
 * text "rows*cols" into the tip. Clicking a cell raises layoutchanged, so subscribers read the
 * choice from the layout property. A hint line under the tip also shows the global hotkey for the
 * 2x2, 3x3 or 4x4 layouts when one is enabled.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

using Weldalio.CompositeControl;
using Weldalio.Sdk;
using Weldalio.Interface;
using Weldalio.Sdk.Controls;

namespace Weldalio.Common
{
    /// <summary>
    /// Row and column counts, starting at 1; 2x3 means two rows of three columns.
    /// </summary>
    public class layoutInfo
    {
        public int row;
        public int col;

        public layoutInfo(int _row, int _col)
        {
            row = _row;
            col = _col;
        }
    }

    public class layoutSelector : UserControl
    {
        public event EventHandler layoutchanged;

        /// <summary>
        /// Both the row and column count of the grid; the layout setter uses it to turn a child
        /// index back into a row and column.
        /// </summary>
        private int _total_row_count = 4;
        private Grid grid;
        private layoutInfo _layout;

        private readonly Label tip;
        private readonly Label Manutip;
        private readonly TextBlock txtBlock;

        /// <summary>
        /// The hint line is hidden only when isVisible is false; null or true shows it.
        /// total_row_count is used for both rows and columns.
        /// </summary>
        public layoutSelector(bool? isVisible = true, int total_row_count = 4)
        {
            grid = new Grid()
            {
                Margin = new Thickness(7, 3, 7, 3)
            };
            _layout = new layoutInfo(2, 2);

            tip = new Label
            {
                BorderThickness = new Thickness(0, 1, 0, 0),
                Margin = new Thickness(0, 3, 0, 0),
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            Manutip = new Label
            {
                BorderThickness = new Thickness(0, 1, 0, 0),
                Margin = new Thickness(0, 3, 0, 0),
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            txtBlock = new TextBlock()
            {
                Text = "提示:拖动可选择行列\n",
                Width = 120,
                TextWrapping = TextWrapping.Wrap
            };

            Border border = new Border { BorderThickness = new Thickness(1) };
            border.SetBorderBrushKey(BrushKeys.L2);

            DockPanel d = new DockPanel();
            d.SetBackgroundKey(BrushKeys.F2);

            controls_helper.set_grid_column_row(grid, total_row_count, total_row_count);

            border.Child = d;

            _total_row_count = total_row_count;
            // Cells are added row by row, with the index in Tag. With 4 per row, index 6 lands at
            // row 1, column 2.
            for (int i = 0; i < total_row_count * total_row_count; i++)
            {
                Label label = new Label
                {
                    Width = 20,
                    Height = 20,
                    Margin = new Thickness(3, 3, 3, 3)
                };
                label.Tag = i;

                int row = i / total_row_count;
                int col = i % total_row_count;

                Grid.SetColumn(label, col);
                Grid.SetRow(label, row);

                grid.Children.Add(label);

                // Hovering turns the cell's position into counts starting at 1. For example, row
                // 2, column 1 (counting from 0) gives 3 rows and 2 columns.
                label.MouseEnter += (sender, e) =>
                {
                    Label senderLabel = sender as Label;
                    int d_col = Grid.GetColumn(senderLabel) + 1;
                    int d_row = Grid.GetRow(senderLabel) + 1;
                    if (d_col == 1 && d_row == 1)
                    {
                        // The top-left cell returns before the layout is set, so hovering can
                        // never pick 1x1.
                        return;
                    }
                    else if (d_row == 2 && d_col == 2)
                    {
                        // Finds the enabled global hotkey entry for this layout; SingleOrDefault
                        // throws if more than one enabled entry has the same enum. A missing value
                        // or "无" leaves the hint empty; otherwise the value gets "可快速调用" appended.
                        string hotKeyGlobalValue = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.global_activity_layout_2x2)?.GlobalHotKeyValue;
                        hotKeyGlobalValue = hotKeyGlobalValue == "无" || hotKeyGlobalValue == null ? string.Empty : hotKeyGlobalValue + "可快速调用";

                        txtBlock.Text = "提示:拖动可选择行列\n" + hotKeyGlobalValue;
                    }
                    else if (d_row == 3 && d_col == 3)
                    {
                        string hotKeyGlobalValue = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.global_activity_layout_3x3)?.GlobalHotKeyValue;
                        hotKeyGlobalValue = hotKeyGlobalValue == "无" || hotKeyGlobalValue == null ? string.Empty : hotKeyGlobalValue + "可快速调用";

                        txtBlock.Text = "提示:拖动可选择行列\n" + hotKeyGlobalValue;

                    }
                    else if (d_row == 4 && d_col == 4)
                    {
                        string hotKeyGlobalValue = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.global_activity_layout_4x4)?.GlobalHotKeyValue;
                        hotKeyGlobalValue = hotKeyGlobalValue == "无" || hotKeyGlobalValue == null ? string.Empty : hotKeyGlobalValue + "可快速调用";

                        txtBlock.Text = "提示:拖动可选择行列\n" + hotKeyGlobalValue;
                    }
                    else
                    {
                        txtBlock.Text = "提示:拖动可选择行列\n";
                    }
                    layout = new layoutInfo(d_row, d_col);
                };

                // The event carries the clicked label and the mouse arguments, not the layout; the
                // layout was already set by the MouseEnter that came before.
                label.MouseDown += (sender, e) =>
                {
                    if (null != layoutchanged)
                    {
                        layoutchanged(sender, e);
                    }
                };
            }

            d.Children.Add(grid);
            // The grid, tip and hint are each docked to the top in the order they were added, so
            // they stack downward.
            DockPanel.SetDock(grid, Dock.Top);

            tip.SetBorderBrushKey(BrushKeys.L2);
            d.Children.Add(tip);
            tip.SetFontSizeKey(FontKeys.Smaller);
            DockPanel.SetDock(tip, Dock.Top);

            Manutip.Content = txtBlock;
            d.Children.Add(Manutip);

            if (isVisible == false)
            {
                Manutip.Visibility = Visibility.Collapsed;
            }

            Manutip.SetBorderBrushKey(BrushKeys.L2);
            Manutip.SetFontSizeKey(FontKeys.Smaller);
            DockPanel.SetDock(Manutip, Dock.Top);

            // Set through the property this time, after the cells and tip exist, because the
            // setter colours every cell and writes tip.Content. The field was set directly earlier
            // while the grid was still empty.
            layout = new layoutInfo(2, 2);

            Content = border;
        }

        /// <summary>
        /// value must not be null. Every grid child is treated as a Label, and a cell is
        /// highlighted with C4 when its row is below layout.row and its column below layout.col. On
        /// a 4-wide grid, 2x3 highlights indices 0,1,2 and 4,5,6, and every other cell gets F3.
        /// </summary>
        public layoutInfo layout
        {
            set
            {
                _layout = value;
                int i = 0;
                foreach (var item in grid.Children)
                {
                    int row = i / _total_row_count;
                    int col = i % _total_row_count;

                    Label label = item as Label;
                    if (row < _layout.row && col < _layout.col)
                    {
                        label.SetBackgroundKey(BrushKeys.C4);
                    }
                    else
                    {
                        label.SetBackgroundKey(BrushKeys.F3);
                    }

                    ++i;
                }

                tip.Content = string.Format("显示{0}行*{1}列", value.row, value.col);
            }
            get
            {
                return _layout;
            }
        }
    }
}
