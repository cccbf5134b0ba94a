/*
 * Shows summary values of the chip distribution as eight label–value rows and lets the user drag
 * the panel vertically over the chart. set_result rebuilds every row from the jeton_control values
 * and the cost results stored in the ChipCanvas, so it must run after the canvas has plotted.
 * Dragging captures the mouse and measures movement against the nearest Grid ancestor. It shifts
 * the top and bottom margins in opposite directions, each clamped between zero and margin_max.
 */
using System;
using System.Linq;
using Weldalio.Sdk;
using System.Windows.Media;
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk.Misc;
using static Weldalio.Sdk.Misc.formulas;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;

namespace Module.ChipsDistribution
{
    class chips_security_grid : UserControl
    {
        public static Brush macro_brush = QuickBrushes.DataMacro;
        public static Brush rise_brush = QuickBrushes.DataRise;
        public static Brush fall_brush = QuickBrushes.DataFall;
        public static Brush security_brush = QuickBrushes.DataSecurityName;

        /// <summary>
        /// Upper limit for both margins during a drag; the widget sets it to the parent's height
        /// minus 200, and never below zero.
        /// </summary>
        public double margin_max;
        /// <summary>
        /// Pointer position from the previous drag step, in the parent Grid's coordinates, so each
        /// move applies only the new offset.
        /// </summary>
        private Point last_position;
        private bool mouse_down;
        private Grid main_grid;
        public Security _security;

        public chips_security_grid()
        {
            main_grid = new Grid();
            _security = new Security(Markets.ShanghaiStockA, new Code("600000"));
            Border brd = new Border()
            {
                Child = main_grid,
                BorderThickness = new Thickness(0, 1, 0, 1),
            };
            brd.SetBorderBrushKey("Brush.ContainerBorder");
            main_grid.Height = 200;
            this.Content = brd;
            // set_result places its panels in rows 0 to 7 of column 0.
            controls_helper.set_grid_column_row(main_grid, 1, 8);
            this.MouseEnter += (sender, e) =>
                {
                    this.Cursor = WeldalioCours.Hand;
                };
            this.MouseLeave += (sender, e) =>
            {
                this.Cursor = Cursors.Arrow;
            };
            // Hiding the grid ends any drag in progress, so it does not keep moving when shown
            // again with the button up.
            this.IsVisibleChanged += (sender, e) =>
            {
                if (!(bool)e.NewValue)
                { mouse_down = false; this.ReleaseMouseCapture(); }
            };
            this.PreviewMouseDown += (sender, e) =>
            {
                // A drag starts only when a Grid ancestor exists to measure positions against.
                var parent_panel = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<Grid>(this);
                if (parent_panel != null)
                {
                    var cp = e.GetPosition(parent_panel);
                    last_position = cp;
                    mouse_down = true;
                    this.CaptureMouse();
                }
            };
            this.PreviewMouseMove += (sender, e) =>
            {
                if (!mouse_down)
                    return;
                var parent_panel = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<Grid>(this);
                if (parent_panel != null)
                {
                    var cp = e.GetPosition(parent_panel);
                    if (cp.Equals(last_position))
                        return;
                    double offsetY = cp.Y - last_position.Y;
                    last_position = cp;
                    Thickness margin = this.Margin;
                    // Top grows and bottom shrinks by the same offset, each clamped to
                    // 0..margin_max: top 300, bottom 0, margin_max 300 and a drag 50 pixels up
                    // give top 250 and bottom 50.
                    this.Margin = new Thickness(0, Math.Min(Math.Max(0, margin.Top + offsetY), margin_max), 0, Math.Min(Math.Max(0, margin.Bottom - offsetY), margin_max));
                }
            };
            this.PreviewMouseUp += (sender, e) =>
            {
                mouse_down = false;
                this.ReleaseMouseCapture();
            };
        }

        /// <summary>
        /// Clears and rebuilds all rows on each call. Index markets pass 0 decimal places to
        /// formulas.Winner and other markets pass 2. The results print as percentages with two
        /// decimals, and a NaN close or cursor close shows "--".
        /// </summary>
        public void set_result(string timer, ChipCanvas canvas, jeton_control data_control)
        {
            int decimal_places = 2;
            if (security.Market == Markets.ShanghaiIndex || security.Market == Markets.ShenzhenIndex)
                decimal_places = 0;
            CCloudDataList main_series_data = formulas._cloud_data_list;

            main_grid.Children.Clear();
            main_grid.Children.Add(create_panel("ChipsDistribution.Time", string.IsNullOrEmpty(timer) ? "--" : timer, "Brush.Text", 0, 0));
            main_grid.Children.Add(create_panel("ChipsDistribution.EndMoney", double.IsNaN(data_control.Close) ? "--" : formulas.Winner(data_control.Close, decimal_places).ToString("P2"), "Brush.Text", 1, 0));
            main_grid.Children.Add(create_panel("ChipsDistribution.CursorMoney", double.IsNaN(data_control.cursor_close) ? "--" : formulas.Winner(data_control.cursor_close, decimal_places).ToString("P2"), "Brush.Text", 2, 0));
            // Average cost appears with two decimals, or "--" until plot has found it.
            main_grid.Children.Add(create_panel("ChipsDistribution.AverageCost", double.IsNaN(canvas.averige_price) ? "--" : canvas.averige_price.ToString("F2"), "Brush.Text", 3, 0));
            // The bounds print unformatted. A NaN bound, as set when the data is cleared, shows
            // "--" instead of the range.
            main_grid.Children.Add(create_panel("ChipsDistribution.90Cost", double.IsNaN(canvas.cost_5_price) || double.IsNaN(canvas.cost_95_price) ? "--" : string.Format("{0}--{1}元之间", canvas.cost_5_price, canvas.cost_95_price), "Brush.Text", 4, 0));
            main_grid.Children.Add(create_panel("ChipsDistribution.90Focus", canvas.focust_90_percent.ToString("P2"), "Brush.Text", 5, 0));
            main_grid.Children.Add(create_panel("ChipsDistribution.70Cost", double.IsNaN(canvas.cost_15_price) || double.IsNaN(canvas.cost_85_price) ? "--" : string.Format("{0}--{1}元之间", canvas.cost_15_price, canvas.cost_85_price), "Brush.Text", 6, 0));
            main_grid.Children.Add(create_panel("ChipsDistribution.70Focus", canvas.focust_70_percent.ToString("P2"), "Brush.Text", 7, 0));
        }

        /// <summary>
        /// Builds one row: a localized title docked left, then a value label that fills the
        /// remaining width and right-aligns the text in the given brush and the smaller font size.
        /// </summary>
        private DockPanel create_panel(string content_key, string value, string brushKey, int row, int column)
        {
            DockPanel panel = new DockPanel()
            {
                Margin = new Thickness(0, 0, 3, 0),
                LastChildFill = true
            };

            Label title = new Label()
            {
                Name = "title",
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left
            };

            title.SetContentKey(content_key);
            DockPanel.SetDock(title, Dock.Left);
            panel.Children.Add(title);

            TextBlock blk = new TextBlock() { Text = value };
            Label value_lbl = new Label()
            {
                Name = "value",
                Content = blk,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
            };
            blk.SetForegroundKey(brushKey);
            value_lbl.SetFontSizeKey("FontSize.Smaller");
            DockPanel.SetDock(value_lbl, Dock.Left);
            panel.Children.Add(value_lbl);
            Grid.SetColumn(panel, column);
            Grid.SetRow(panel, row);
            return panel;
        }

        /// <summary>
        /// Replaced through the widget's security setter; set_result reads only its Market.
        /// </summary>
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
    }
}
