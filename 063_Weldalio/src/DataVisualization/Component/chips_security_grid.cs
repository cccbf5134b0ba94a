/*
 * A user control that shows eight rows of chip distribution figures in a bordered grid and can be
 * dragged up and down by moving its margins. set_result clears and rebuilds every row from a time
 * string, a ChipCanvasV2 and a jeton_control, using formulas.Winner for the profit ratios. A drag
 * starts on mouse down, with the pointer position taken relative to the nearest parent Grid and
 * the mouse captured. Each move shifts the top margin one way and the bottom margin the other.
 * Mouse up, or the control becoming hidden, ends the drag.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Weldalio.UI;
using Weldalio.CompositeControl;
using Weldalio.Util;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Jalsavan.Sdk;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Controls;
namespace Weldalio.DataVisualization.Component 
{
    class chips_security_grid : UserControl 
    {
        /// <summary>
        /// Upper limit for both the top and bottom margin during a drag; at the default 0 both
        /// margins stay at 0, so dragging does nothing until a caller sets it.
        /// </summary>
        public double margin_max = 0d;
        /// <summary>
        /// last_position is in the parent Grid's coordinates, and mouse_down is true only between a
        /// press and a release or hide.
        /// </summary>
        Point last_position; bool mouse_down;
		Grid main_grid;
        public chips_security_grid()
        {
            main_grid = new Grid();
            // Default security, so set_result can read a Market before a caller assigns one.
            _security = new Security(Markets.ShanghaiStockA, "600000");

			Border border = new Border
			{
				Child = main_grid,
				BorderThickness = new Thickness(0, 1, 0, 1)
			};
            BorderExtension.SetBorderBrushKey(border, BrushKeys.L2);
			main_grid.Height = 210;
            // set_result places its panels in column 0, rows 0 through 7, so this layout must
            // provide those cells.
            controls_helper.set_grid_column_row(main_grid, 1, 8, true);

            this.Content = border;
            this.MouseEnter += (sender, e) => { this.Cursor = CursorManager.WeldalioHand; };
            this.MouseLeave += (sender, e) => { this.Cursor = System.Windows.Input.Cursors.Arrow; };

            this.IsVisibleChanged += (sender, e) =>
            {
                // Hiding the control in the middle of a drag clears the drag state and releases
                // capture, so the next visible move does not shift it.
                if (e.NewValue is bool)
                {
                    if ((bool)e.NewValue == false)
                    {
                        mouse_down = false;
                        this.ReleaseMouseCapture();
                    }
                }
            };

            this.PreviewMouseDown += (sender, e) =>
            {
                // Positions are measured against the parent Grid, not this control, because the
                // control itself moves as its margins change; without a parent Grid no drag
                // starts.
                Grid p_grid = this.GetNearestParentWithType<Grid>();
                if (p_grid != null)
                {
                    var pos = e.GetPosition(p_grid);
                    last_position = pos;
                    mouse_down = true;
                    this.CaptureMouse();
                }
            };

            this.PreviewMouseMove += (sender, e) =>
            {
                if (mouse_down == false) return;

                Grid p_grid = this.GetNearestParentWithType<Grid>();
                if (p_grid != null)
                {
                    var pos = e.GetPosition(p_grid);
                    // An unchanged position gives a zero delta, so the margin update is skipped.
                    if (pos.Equals(last_position)) return;

                    var deltay = pos.Y - last_position.Y;
                    last_position = pos;
                    
                    Thickness thick = this.Margin;
                    // Example with margin_max 30, Top 10 and Bottom 20: deltay 5 gives Top 15 and
                    // Bottom 15, while deltay 25 gives Top 35 clamped to 30 and Bottom -5 clamped
                    // to 0, so at the limits the total margin is not kept.
                    this.Margin = new Thickness(0, Math.Min(Math.Max(0, thick.Top + deltay), this.margin_max), 0, Math.Min(Math.Max(0, thick.Bottom - deltay), this.margin_max));
                }
            };

            this.PreviewMouseUp += (sender, e) =>
            {
                mouse_down = false;
                this.ReleaseMouseCapture();
            };

      }

        // brushes.
        public static Brush macro_brush = Theme.Brushes[BrushKeys.Cyan8];
        public static Brush rise_brush = Theme.Brushes[BrushKeys.DataRise];
        public static Brush fall_brush = Theme.Brushes[BrushKeys.DataFall];
        public static Brush security_brush = Theme.Brushes[BrushKeys.SecurityName];

        #region 属性。

        public Security _security;
        public Security security
        {
            get { return _security; }
            set
            {
                _security = value;
            }
        }

        #endregion


        #region
        /// <summary>
        /// Index markets use code 0 and all others 2 when calling formulas.Winner, which yields a
        /// ratio shown with P2. A null or empty time, a NaN close or cursor close, or a NaN average
        /// shows "--".
        /// </summary>
        public void set_result(string timer, ChipCanvasV2 canvas, jeton_control data_control)
        {
            //初始化股票状态，指数为0，否则为2
            int Market = 2;
            if(security.Market == Markets.ShanghaiIndex || security.Market == Markets.ShenzhenIndex || security.Market == Markets.UZZI)
            {
                Market = 0;
            }
            // Clearing first stops repeated calls from stacking new panels over old ones.
            main_grid.Children.Clear();
            main_grid.Children.Add(create_panel("ChipsDistribution.Time", string.IsNullOrEmpty(timer)?"--": timer, BrushKeys.C2, 0, 0));
            main_grid.Children.Add(create_panel("ChipsDistribution.EndMoney",   double.IsNaN(data_control.Close)? "--": formulas.Winner(data_control.Close, Market).ToString ("P2"), BrushKeys.C2, 1, 0));
            main_grid.Children.Add(create_panel("ChipsDistribution.CursorMoney", double.IsNaN(data_control.cursor_close) ? "--" : formulas.Winner(data_control.cursor_close, Market).ToString("P2"), BrushKeys.C2, 2, 0));
            main_grid.Children.Add(create_panel("ChipsDistribution.AverageCost", double.IsNaN(canvas.averige_price) ? "--" : canvas.averige_price.ToString("F2"), BrushKeys.C2,3,0));
            // The cost range bounds are formatted with their default ToString, unlike the average
            // cost which uses F2. A NaN bound, as set when the data is cleared, shows "--".
            main_grid.Children.Add(create_panel("ChipsDistribution.90Cost", double.IsNaN(canvas.cost_5_price) || double.IsNaN(canvas.cost_95_price) ? "--" : string.Format("{0}--{1}元之间" ,canvas.cost_5_price , canvas.cost_95_price), BrushKeys.C2,4,0));
            // The focus percentages have no NaN check, unlike the other values, so they are
            // formatted as they stand.
            main_grid.Children.Add(create_panel("ChipsDistribution.90Focus", canvas.focust_90_percent.ToString("P2"), BrushKeys.C2,5,0));
            main_grid.Children.Add(create_panel("ChipsDistribution.70Cost", double.IsNaN(canvas.cost_15_price) || double.IsNaN(canvas.cost_85_price) ? "--" : string.Format("{0}--{1}元之间" ,canvas.cost_15_price , canvas.cost_85_price), BrushKeys.C2,6,0));
            main_grid.Children.Add(create_panel("ChipsDistribution.70Focus", canvas.focust_70_percent.ToString("P2"), BrushKeys.C2,7,0));
        }
        #endregion
        #region   //单格面板。
        //content_key: title content
        //value: value content.

        private DockPanel create_panel(string content_key, String value, String brushKey, int row , int column)
        {
            // The title label docks left and takes its text from content_key. The value label
            // fills the remaining width with right-aligned text colored by brushKey.
            DockPanel p = new DockPanel() { Margin = new Thickness(0, 0, 3, 0), LastChildFill = true };

            Label content_label = new Label();
            content_label.Name = "title";
            ContentControlExtension.SetContentKey(content_label, content_key);

            content_label.VerticalContentAlignment = VerticalAlignment.Center;
            content_label.HorizontalContentAlignment = HorizontalAlignment.Left;
            DockPanel.SetDock(content_label, Dock.Left);
            p.Children.Add(content_label);

            TextBlock txt = new TextBlock { Text = value };
            Label value_label = new Label();
            value_label.Name = "value";
            value_label.Content = txt;
            TextBlockExtension.SetForegroundKey(txt, brushKey);
            ControlExtension.SetFontSizeKey(value_label, FontKeys.Smaller);
            value_label.VerticalContentAlignment = VerticalAlignment.Center;
            value_label.HorizontalContentAlignment = HorizontalAlignment.Right;
            value_label.HorizontalAlignment = HorizontalAlignment.Stretch;
            DockPanel.SetDock(value_label, Dock.Left);
            p.Children.Add(value_label);

            // The row and column come from the caller; set_result passes row 0 to 7 through the
            // column argument and 0 through the row argument.
            Grid.SetColumn(p, column);
            Grid.SetRow(p, row);
            return p;
        }
        #endregion
    }
}
