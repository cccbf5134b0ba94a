/*
 * Shows eight rows of chip-distribution figures in a bordered 210-pixel grid that the user can
 * drag up and down over the chart. set_result clears and rebuilds every row from a jeton_control
 * and a ChipCanvas. Each row comes from create_panel as a localized title with a right-aligned
 * value, and shows "--" where the source value is NaN or the time is empty. On mouse press, the
 * drag records the pointer position relative to the nearest parent Grid. On each move it shifts
 * the top margin by the vertical delta and the bottom margin by the opposite amount, both clamped
 * between zero and margin_max, which the owning widget sets.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    internal class chips_security_grid : UserControl
    {
        /// <summary>
        /// This is the upper bound for both margins while dragging. It stays 0 until the owner sets
        /// it, and while it is 0 the grid cannot move.
        /// </summary>
        public double margin_max = 0d;
        /// <summary>
        /// This position is in the coordinates of the parent Grid, not of this control.
        /// </summary>
        private Point last_position = default(Point);
        private bool mouse_down = false;
        private Grid main_grid = new Grid();
        public Security _security = new Security(Markets.ShanghaiStockA, "600000");
        public chips_security_grid()
        {
            Border border = new Border
            {
                Child = main_grid,
                BorderThickness = new Thickness(0.0, 1.0, 0.0, 1.0)
            };
            BorderExtension.SetBorderBrushKey(border, BrushKeys.L2);
            // This height matches the 210-pixel offset the widget uses to place the grid at the
            // bottom.
            main_grid.Height = 210.0;
            controls_helper.set_grid_column_row(main_grid, 1, 8);
            Content = border;
            base.MouseEnter += delegate
            {
                Cursor = WeldalioCours.Hand;
            };
            base.MouseLeave += delegate
            {
                Cursor = Cursors.Arrow;
            };
            // If the grid is hidden during a drag, the drag state and mouse capture are dropped,
            // so the drag does not resume when the grid is shown again.
            this.IsVisibleChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
            {
                if (!(bool)e.NewValue)
                {
                    mouse_down = false;
                    this.ReleaseMouseCapture();
                }
            };
            this.PreviewMouseDown += new MouseButtonEventHandler(on_preview_mouse_down);
            this.PreviewMouseMove += new MouseEventHandler(on_preview_mouse_move);
            this.PreviewMouseUp += delegate
            {
                mouse_down = false;
                this.ReleaseMouseCapture();
            };
        }

        public void set_result(string timer, ChipCanvas canvas, jeton_control data_control)
        {
            int decimals = 2;
            // Index markets use zero decimals and all other markets use two; the count is passed
            // to formulas.Winner.
            if (security.Market == Markets.ShanghaiIndex || security.Market == Markets.ShenzhenIndex || security.Market == Markets.UZZI)
            {
                decimals = 0;
            }
            // This localized suffix is appended to both cost ranges.
            string currentLanguageText = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("元之间", false);
            // The rows are rebuilt from scratch on each call, so repeated calls replace the panels
            // rather than adding to them.
            main_grid.Children.Clear();
            int row = 0;
            main_grid.Children.Add(create_panel("ChipsDistribution.Time", string.IsNullOrEmpty(timer) ? "--" : timer, BrushKeys.C2, row, 0));
            main_grid.Children.Add(create_panel("ChipsDistribution.EndMoney", double.IsNaN(data_control.Close) ? "--" : formulas.Winner(data_control.Close, decimals).ToString("P2"), BrushKeys.C2, 1, 0));
            main_grid.Children.Add(create_panel("ChipsDistribution.CursorMoney", double.IsNaN(data_control.cursor_close) ? "--" : formulas.Winner(data_control.cursor_close, decimals).ToString("P2"), BrushKeys.C2, 2, 0));
            main_grid.Children.Add(create_panel("ChipsDistribution.AverageCost", double.IsNaN(canvas.averige_price) ? "--" : canvas.averige_price.ToString("F2"), BrushKeys.C2, 3, 0));
            // A NaN bound, as set when the data is cleared, shows "--" instead of the cost range.
            main_grid.Children.Add(create_panel("ChipsDistribution.90Cost", (double.IsNaN(canvas.cost_5_price) || double.IsNaN(canvas.cost_95_price)) ? "--" : $"{canvas.cost_5_price}--{canvas.cost_95_price}{currentLanguageText}", BrushKeys.C2, 4, 0));
            // The ratio from the canvas is formatted with P2; for example, 0.0909 becomes 9.09%.
            main_grid.Children.Add(create_panel("ChipsDistribution.90Focus", canvas.focust_90_percent.ToString("P2"), BrushKeys.C2, 5, 0));
            main_grid.Children.Add(create_panel("ChipsDistribution.70Cost", (double.IsNaN(canvas.cost_15_price) || double.IsNaN(canvas.cost_85_price)) ? "--" : $"{canvas.cost_15_price}--{canvas.cost_85_price}{currentLanguageText}", BrushKeys.C2, 6, 0));
            main_grid.Children.Add(create_panel("ChipsDistribution.70Focus", canvas.focust_70_percent.ToString("P2"), BrushKeys.C2, 7, 0));
        }

        private DockPanel create_panel(string content_key, string value, string brushKey, int row, int column)
        {
            // LastChildFill lets the value label take up the remaining width, so its right
            // alignment pushes the value to the panel's right edge.
            DockPanel panel = new DockPanel
            {
                Margin = new Thickness(0.0, 0.0, 3.0, 0.0),
                LastChildFill = true
            };
            Label title_label = new Label
            {
                Name = "title",
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Left
            };
            // The title text is looked up from the content key rather than set as a fixed string.
            ContentControlExtension.SetContentKey(title_label, content_key);
            DockPanel.SetDock(title_label, Dock.Left);
            panel.Children.Add(title_label);
            TextBlock value_text = new TextBlock
            {
                Text = value
            };
            Label value_label = new Label
            {
                Name = "value",
                Content = value_text,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            TextBlockExtension.SetForegroundKey(value_text, brushKey);
            ControlExtension.SetFontSizeKey(value_label, FontKeys.Smaller);
            DockPanel.SetDock(value_label, Dock.Left);
            panel.Children.Add(value_label);
            Grid.SetColumn(panel, column);
            Grid.SetRow(panel, row);
            return panel;
        }

        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;
            }
        }

        private void on_preview_mouse_down(object sender, MouseButtonEventArgs e)
        {
            // Positions are taken relative to the parent Grid because this control moves as its
            // margin changes; measuring against itself would shift the reference point on every
            // move. Capturing the mouse keeps move events arriving when the pointer leaves the
            // grid.
            Grid parent_grid = Helpers.get_nearest_parent_with_type<Grid>(this);
            if (parent_grid != null)
            {
                Point position = e.GetPosition(parent_grid);
                last_position = position;
                mouse_down = true;
                this.CaptureMouse();
            }
        }

        private void on_preview_mouse_move(object sender, MouseEventArgs e)
        {
            if (mouse_down)
            {
                Grid parent_grid = Helpers.get_nearest_parent_with_type<Grid>(this);
                if (parent_grid != null)
                {
                    Point position = e.GetPosition(parent_grid);
                    // An unchanged position is skipped, so no zero-length margin update is made.
                    if (!position.Equals(last_position))
                    {
                        double delta_y = position.Y - last_position.Y;
                        last_position = position;
                        Thickness margin = Margin;
                        // For example, with margin_max 290 and a margin of (0, 290, 0, 0), moving
                        // the pointer up 30 pixels gives a top of 260 and a bottom of 30. Dragging
                        // below a top of 290 stays clamped at 290.
                        double top = margin.Top + delta_y;
                        double bottom = margin.Bottom - delta_y;
                        double clamped_top = Math.Min(Math.Max(0.0, top), margin_max);
                        double clamped_bottom = Math.Min(Math.Max(0.0, bottom), margin_max);
                        Margin = new Thickness(0.0, clamped_top, 0.0, clamped_bottom);
                    }
                }
            }
        }
    }
}
