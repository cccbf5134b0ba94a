/*
 * Shows chip-distribution figures for one security in a small floating panel that the user can
 * drag up and down, and that a close button hides. The constructor builds a seven-row grid inside
 * a border and wires the mouse handlers. Each call to set_result clears that grid and fills it
 * again: the close button, four label/value rows from create_panel and createPanelJiZhongDu, and a
 * range bar from CreateCHD. The Decimal field sets the digits used by most of the number formats.
 * Setting security refreshes it, so the security should be set before set_result runs.
 */
namespace Weldalio.DataVisualization.Component
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    using Weldalio.Core;
    using Weldalio.DataModel.Business;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.Misc;
    using Weldalio.UI;
    using Weldalio.UI.Controls;

    public static class DoubleExtensions
    {
        /// <summary>
        /// True only when the value is neither NaN nor positive or negative infinity; for example,
        /// 1.0 / 0 gives false.
        /// </summary>
        public static bool IsFinite(this double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }
    }

    class ChipsSecurityGrid : UserControl
    {
        public ChipsSecurityGrid()
        {
            // set_result adds this button back into row 0 on every call, because clearing the grid
            // removes it.
            closeButton = new TransparentButton()
            {
                MinWidth = 23,
                Content = new WeldalioIcon(@"DrawingGroup.Window.Close")
                {
                    SizePattern = IconSizePattern.Promoted,
                },
                Height = 18,
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            // Digit count used in "F" and "P" format strings, so "2" gives "F2" and "P2". It stays
            // "2" until the security setter replaces it.
            Decimal = "2";

            main_grid = new Grid();
            // Assigns the backing field directly, so the default security does not update Decimal.
            _security = new Security(Markets.ShanghaiStockA, "600000");
            Border border = new Border()
            {
                Child = main_grid,
                BorderThickness = new Thickness(0),
                Opacity = 0.9,
            };
            
            BorderExtension.SetBackgroundKey(border, BrushKeys.Gray2);
            main_grid.Height = 184;
            // The row indexing below needs this call to leave at least seven row definitions. Six
            // 20px rows plus one 60px row total 180px inside the 184px grid.
            main_grid.set_grid_column_row(1, 7);
            main_grid.RowDefinitions[0].Height = new GridLength(20, GridUnitType.Pixel);
            main_grid.RowDefinitions[1].Height = new GridLength(20, GridUnitType.Pixel);
            main_grid.RowDefinitions[2].Height = new GridLength(20, GridUnitType.Pixel);
            main_grid.RowDefinitions[3].Height = new GridLength(20, GridUnitType.Pixel);
            main_grid.RowDefinitions[4].Height = new GridLength(20, GridUnitType.Pixel);
            main_grid.RowDefinitions[5].Height = new GridLength(20, GridUnitType.Pixel);
            // Row 6 holds the CreateCHD canvas, whose labels sit from y 0 down to y 40.
            main_grid.RowDefinitions[6].Height = new GridLength(60, GridUnitType.Pixel);
            this.Content = border;
            this.MouseEnter += (sender, e) =>
                {
                    this.Cursor = Cursors.Hand;
                };
            this.MouseLeave += (sender, e) =>
                {
                    this.Cursor = Cursors.Arrow;
                };
            // Hiding the panel during a drag clears the drag state, so a later move event cannot
            // shift a hidden panel.
            this.IsVisibleChanged += (sender, e) =>
                {
                    if(!(bool)e.NewValue)
                    {
                        mouse_down = false;
                        this.ReleaseMouseCapture();
                    }
                };
            // Presses on the close button are skipped so that closing does not start a drag.
            // Positions are measured against the nearest parent Grid, which is the same reference
            // used while moving, so offsets stay consistent while this control's own margin
            // changes. With no parent Grid, no drag starts.
            this.PreviewMouseDown += (sender, e) =>
                {
                    if(closeButton.IsMouseOver)
                        return;
                    Grid grid = Helpers.get_nearest_parent_with_type<Grid>(this);
                    if(grid != null)
                    {
                        Point position = e.GetPosition(grid);
                        last_position = position;
                        mouse_down = true;
                        this.CaptureMouse();
                    }
                };
            closeButton.Click += (sender, e) =>
                {
                    this.Visibility = Visibility.Collapsed;
                    // Stores "false" under this settings key when the panel is closed.
                    personal_center.instance.SetValue(@"function_set/chips/open_detail", "false", true);
                };
            closeButton.MouseEnter += (sender, e) =>
                {
                    this.Cursor = Cursors.Hand;
                };
            this.PreviewMouseMove += (sender, e) =>
                {
                    if(!this.mouse_down)
                        return;
                    Grid grid = Helpers.get_nearest_parent_with_type<Grid>(this);
                    if(grid != null)
                    {
                        Point position = e.GetPosition(grid);
                        // Skips unchanged positions so that no zero-offset margin update is made.
                        if(position.Equals(last_position))
                            return;
                        double offset = position.Y - last_position.Y;
                        last_position = position;
                        Thickness thickness = this.Margin;
                        // The top margin grows by the offset and the bottom shrinks by it, each
                        // clamped to 0..margin_max. Left and right margins are reset to 0. For
                        // example, with Top 10, Bottom 50 and margin_max 100, a 5px drag down
                        // gives Top 15 and Bottom 45.
                        this.Margin = new Thickness(0, Math.Min(Math.Max(0, thickness.Top + offset), margin_max), 0, Math.Min(Math.Max(0, thickness.Bottom - offset), margin_max));
                    }
                };
            this.PreviewMouseUp += (sender, e) =>
                {
                    this.mouse_down = false;
                    this.ReleaseMouseCapture();
                };
        }
        /// <summary>
        /// Estimates a label's pixel width from its character count: 5 gives 32, 6 gives 38, 7
        /// gives 46, and any other length, including 8 or more, gives 25.
        /// </summary>
        private int GetTextWidth(TextBlock textBlock)
        {
            int res = 25;
            if (textBlock.Text.Length == 5)
            {
                res = 32;
            }
            else if (textBlock.Text.Length == 6)
            {
                res = 38;
            }
            else if (textBlock.Text.Length == 7)
            {
                res = 46;
            }
            return res;
        }
        public void set_result(string timer, ChipCanvasV2 canvas, jeton_control data_control,
            double Price90Min, double Price90Max, double Price70Max, double Price70Min)
        {
            // Index markets use 0 decimals and Hong Kong stocks keep 2; any other market asks the
            // profile for the code's decimals. This value feeds only formulas.Winner, while the
            // displayed formats use Decimal.
            long decimal_data = 2;
            if (this.security.Market == Markets.ShanghaiIndex || this.security.Market == Markets.ShenzhenIndex || this.security.Market == Markets.UZZI)
                decimal_data = 0;
            else if (this.security.Market != Markets.HongkongStock)
                decimal_data = Core.collection_profile.GetCodeDecimal(this.security);

            
            // Clearing first keeps repeated calls from stacking duplicate rows.
            this.main_grid.Children.Clear();
            this.main_grid.Children.Add(this.closeButton);
            Grid.SetColumn(this.closeButton, 0);
            Grid.SetRow(this.closeButton, 0);
            // A null or empty timer shows "--".
            this.main_grid.Children.Add(create_panel(@"ChipsDistribution.Time", string.IsNullOrEmpty(timer) ? @"--" : timer, BrushKeys.C2, 1, 0));

            // Shows the formulas.Winner result at the close price as a percentage with Decimal
            // digits; with "2", 0.1234 is shown as "12.34 %". A NaN close shows "--".
            this.main_grid.Children.Add(create_panel(@"ChipsDistribution.EndMoney", (double.IsNaN(data_control.Close)) ? @"--" : (formulas.Winner(data_control.Close, (int)decimal_data, 0)).ToString("P" + Decimal), BrushKeys.C2, 2, 0));
            // Only the NaN check reads canvas.averige_price. The value shown comes from
            // formulas.Cost(50, 0), formatted with "F" plus Decimal.
            this.main_grid.Children.Add(create_panel(@"ChipsDistribution.AverageCost", (double.IsNaN(canvas.averige_price)) ? @"--" : (formulas.Cost(50, 0)).ToString("F" + Decimal), BrushKeys.C2, 3, 0));
            // Concentration values always use "P2", whatever Decimal is. The Gray3 and Gold6
            // swatches match the bar colors used in CreateCHD.
            this.main_grid.Children.Add(createPanelJiZhongDu(@"ChipsDistribution.90Cost", (double.IsNaN(canvas.focust_90_percent)) ? @"--" : canvas.focust_90_percent.ToString("P2"), BrushKeys.C2, 4, 0, BrushKeys.Gray3));
            this.main_grid.Children.Add(createPanelJiZhongDu(@"ChipsDistribution.70Cost", (double.IsNaN(canvas.focust_70_percent)) ? @"--" : canvas.focust_70_percent.ToString("P2"), BrushKeys.C2, 5, 0, BrushKeys.Gold6));
            this.main_grid.Children.Add(CreateCHD(Price90Min, Price90Max, Price70Max, Price70Min));
        }

        public Security security
        {
            get
            {
                return this._security;
            }
            // Writing the public _security field directly skips this Decimal refresh.
            set
            {
                this._security = value;
                this.Decimal = Core.collection_profile.GetCodeDecimal(value).ToString();
            }
        }


        /// <summary>
        /// These brushes are read from Theme.Brushes once, when the class is first used, rather
        /// than through resource references.
        /// </summary>
        public static Brush macro_brush = Theme.Brushes[BrushKeys.Cyan6];
        public static Brush rise_brush = Theme.Brushes[BrushKeys.DataRise];
        public static Brush fall_brush = Theme.Brushes[BrushKeys.DataFall];
        public static Brush security_brush = Theme.Brushes[BrushKeys.Gray8];

        /// <summary>
        /// Draws the 90% price range as a 161px bar and overlays the 70% range, placed by its
        /// fraction of the 90% span. If the 90% max equals the min, the divisor is zero and the
        /// widths and positions become infinite or NaN.
        /// </summary>
        private Canvas CreateCHD(double Price90Min, double Price90Max, double Price70Max, double Price70Min)
        {
            int col = 0;
            int row = 6;
            Canvas vessel = new Canvas();
            Grid.SetColumn(vessel, col);
            Grid.SetRow(vessel, row);

            var rect1 = new Rectangle { Width = 161, Height =18 };
            rect1.SetResourceReference(Shape.FillProperty, BrushKeys.Gray3);
            Canvas.SetTop(rect1, 20);
            Canvas.SetLeft(rect1, 6);
            vessel.Children.Add(rect1);

            // Example: with a 90% range of 10 to 20 and a 70% range of 12 to 16, the width is
            // 161*4/10 = 64.4 and the left edge is 2/10*161 = 32.2.
            var rect2 = new Rectangle { Width = 161*(Price70Max-Price70Min)/(Price90Max-Price90Min), Height =18 };
            rect2.SetResourceReference(Shape.FillProperty, BrushKeys.Gold6);
            Canvas.SetTop(rect2, 20);
            Canvas.SetLeft(rect2, (Price70Min-Price90Min)/(Price90Max-Price90Min)*161);
            vessel.Children.Add(rect2);

            // Tick marks are 22px tall from y 16, so they stand 4px above the bar, which starts at
            // y 20.
            var rect3 = new Rectangle { Width = 1, Height = 22 };
            rect3.SetResourceReference(Shape.FillProperty, BrushKeys.Gold6);
            Canvas.SetTop(rect3, 16);
            Canvas.SetLeft(rect3, (Price70Min - Price90Min) / (Price90Max - Price90Min) * 161);
            vessel.Children.Add(rect3);
            var rect4 = new Rectangle { Width = 1, Height = 22 };
            rect4.SetResourceReference(Shape.FillProperty, BrushKeys.Gold6);
            Canvas.SetTop(rect4, 16);
            // In the example, the right tick sits at 161*6/10 - 1 = 95.6.
            Canvas.SetLeft(rect4, 161*(Price70Max - Price90Min)/(Price90Max - Price90Min) -1);
            vessel.Children.Add(rect4);
            // The 90% bounds are drawn below the bar at y 40. The minimum sits at x 6, and the
            // maximum is right-aligned to 166 using the estimated width.
            var block1 = new TextBlock { Text = double.IsNaN(Price90Min) ? "--" : Price90Min.ToString("F"+Decimal), FontSize = Theme.Fonts.Smaller };
            block1.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Gray8);
            vessel.Children.Add(block1);
            Canvas.SetTop(block1, 40);
            Canvas.SetLeft(block1, 6);

            var block2 = new TextBlock { Text = double.IsNaN(Price90Max) ? "--" : Price90Max.ToString("F" + Decimal), FontSize = Theme.Fonts.Smaller };
            block2.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Gray8);
            int width2 = GetTextWidth(block2);
            vessel.Children.Add(block2);
            Canvas.SetTop(block2, 40);
            Canvas.SetLeft(block2, 166 - width2);


            var block3 = new TextBlock { Text = double.IsNaN(Price70Min) ? "--" : Price70Min.ToString("F"+Decimal), FontSize = Theme.Fonts.Smaller };
            block3.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Gray8);
            vessel.Children.Add(block3);
            // The 70% bounds are drawn above the bar at y 0, near the two ticks.
            Canvas.SetTop(block3,0);

            var block4 = new TextBlock { Text = double.IsNaN(Price70Max) ? "--" : Price70Max.ToString("F" + Decimal), FontSize = Theme.Fonts.Smaller };
            block4.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Gray8);
            vessel.Children.Add(block4);
            Canvas.SetTop(block4, 0);
            int width3 = GetTextWidth(block3);
            int width4 = GetTextWidth(block4);
            // These repeat the x positions of the two ticks so that the labels can be laid out
            // around them.
            double left2echelon = (Price70Min - Price90Min) / (Price90Max - Price90Min) * 161;
            double right2echelon = 161 * (Price70Max - Price90Min) / (Price90Max - Price90Min) - 1;
            //适配两个数字靠的太近的情况，重新排版
            double left3 = left2echelon;
            // By default the max label ends 2px before the right tick, and the min label starts at
            // the left tick.
            double right3 = right2echelon-width4-2;
            
            Canvas.SetLeft(block3, left3);
            Canvas.SetLeft(block4, right3);
            // Overlap case: the min label plus a 4px gap runs past the max label. In the example,
            // both labels are 5 characters (32px). The min label would end at 32.2+32+4 = 68.2,
            // past the max label's start of 95.6-32-2 = 61.6, so this branch runs.
            if (left3 + width3+4 > right3)
            {
                right3 = right2echelon;
                // If the max label placed at the right tick would pass x 175, it is pinned to end
                // 2px before 175, and the min label is moved to sit 3px to its left.
                if(right3+width4>165+10)
                {
                    right3 = (165+10) - width4-2;
                    Canvas.SetLeft(block4, right3);
                    left3 = right3-width3-3;
                    Canvas.SetLeft(block3, left3);
                }
                else
                {
                    // The gap is at least 4. In the example it is 95.6-68.2 = 27.4, so the min
                    // label moves left to 18.5 and the max label moves right to 109.3.
                    double space3 = right2echelon - (left3 + width3 + 4) < 4 ? 4 : right2echelon -(left3 + width3 + 4);
                    left3 = left3 - space3 / 2;
                    right3 = right3 + space3 / 2;
                    Canvas.SetLeft(block3, left3);
                    // The min label is clamped at x 0. The max label then goes back to the tick
                    // when the min label no longer reaches it.
                    if (left3<0)
                    {
                        left3 = 0;
                        Canvas.SetLeft(block3, left3);
                        if(left3+width3+4<right2echelon)
                        {
                            right3 = right2echelon;
                        }
                    }
                    
                    // Keeps the max label plus half the gap within x 175. In the example,
                    // 109.3+13.7+32 = 155, so no clamp is needed.
                    if (right3 + space3 / 2 + width4 > 165 + 10)
                    {
                        right3 = (165 + 10) - space3 / 2 - width4;
                        Canvas.SetLeft(block4, right3);
                    }
                    Canvas.SetLeft(block4, right3);
                }
            }
            else if(right3 - left3 - width3 >= 0 && right3 - left3 - width3 <= 4)
            {
                Canvas.SetLeft(block3, left3-2);
                Canvas.SetLeft(block4, right2echelon + 2);
            }

            string s ;
            // The localized prefix is added only when the highlighted span is wider than 75px;
            // otherwise only the percentage is shown.
            if(right2echelon-left2echelon<= 75)
            {
                s = "";
            }
            else
            {
                s = Theme.Languages.GetCurrentLanguageText("重合度",false,false);
            }
            // The ratio of the 70% span to the 90% span, so 4/10 shows as "40.00 %". Only a NaN
            // ratio becomes "--".
            string s1 = double.IsNaN((Price70Max - Price70Min) / (Price90Max - Price90Min)) ? "--" : ((Price70Max - Price70Min) / (Price90Max - Price90Min)).ToString("P2");
            var block5 = new TextBlock { Text = s + s1, FontSize = Theme.Fonts.Smallest };
            block5.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Gold1);
            vessel.Children.Add(block5);
            Canvas.SetTop(block5, 20);
            // Centers the text over the highlighted span using assumed widths of 42px without the
            // prefix and 72px with it. In the example, the span is 63.4, so the left edge is
            // 32.2+(63.4-42)/2+2 = 44.9.
            if (s == "")
            {
                Canvas.SetLeft(block5, left2echelon + (right2echelon - left2echelon - 42) / 2 + 2);
            }
            else
            {
                Canvas.SetLeft(block5, left2echelon + (right2echelon - left2echelon - 72) / 2);
            }
            return vessel;
        }
        /// <summary>
        /// Builds one row: a title label docked left, whose text comes from a content key, and a
        /// value label that fills the rest with its text right-aligned. The row is then placed in
        /// the given grid cell.
        /// </summary>
        private DockPanel create_panel(string content_key, string value, string brushKey, int row, int column)
        {
            DockPanel panel = new DockPanel();
            panel.Margin = new Thickness(4, 0, 8, 0);
            panel.LastChildFill = true;

            Label titleLabel = new Label
            {
                Name = @"title",
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                FontSize = Theme.Fonts.Smaller,
            };

            titleLabel.SetContentKey(content_key);
            DockPanel.SetDock(titleLabel, Dock.Left);
            panel.Children.Add(titleLabel);

            TextBlock content = new TextBlock
            {
                Text = value,
                FontSize = Theme.Fonts.Smaller
            };

            Label valueLabel = new Label
            {
                Name = @"value",
                Content = content,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };

            content.SetForegroundKey(brushKey);
            valueLabel.SetFontSizeKey(FontKeys.Smaller);
            DockPanel.SetDock(valueLabel, Dock.Left);
            panel.Children.Add(valueLabel);
            Grid.SetColumn(panel, column);
            Grid.SetRow(panel, row);
            return panel;
        }
        /// <summary>
        /// Same layout as create_panel, with a 10x10 color swatch first. The value gets a fixed
        /// literal prefix rather than a localized key, and the swatch brush is assigned once from
        /// Theme.Brushes.
        /// </summary>
        private DockPanel createPanelJiZhongDu(string content_key, string value, string brushKey, int row, int column, string brushKey2)
        {
            DockPanel panel = new DockPanel();
            panel.Margin = new Thickness(4, 0, 8, 0);
            panel.LastChildFill = true;
            Rectangle ellipse = new Rectangle
            {
                Margin = new Thickness(0, 0, 5, 0),
                Height = 10,
                Width = 10,
                Fill = Theme.Brushes[brushKey2]
            };
            panel.Children.Add(ellipse);
            Label titleLabel = new Label
            {
                Name = @"title",
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                FontSize = Theme.Fonts.Smaller,
            };

            titleLabel.SetContentKey(content_key);
            DockPanel.SetDock(titleLabel, Dock.Left);
            panel.Children.Add(titleLabel);

            TextBlock content = new TextBlock
            {
                Text = "集中度"+value,
                FontSize = Theme.Fonts.Smaller
            };

            Label valueLabel = new Label
            {
                Name = @"value",
                Content = content,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };

            content.SetForegroundKey(brushKey);
            valueLabel.SetFontSizeKey(FontKeys.Smaller);
            panel.AddChild(valueLabel, Dock.Left);
            Grid.SetColumn(panel, column);
            Grid.SetRow(panel, row);
            return panel;
        }

        /// <summary>
        /// Upper limit for the top and bottom margins while dragging. As a field it starts at 0, so
        /// dragging has no effect until it is set.
        /// </summary>
        public double margin_max;
        /// <summary>
        /// Last pointer position relative to the parent Grid; each move computes its offset from
        /// it.
        /// </summary>
        private Point last_position;
        /// <summary>
        /// Set on press and cleared on release or hide; move events are ignored while it is false.
        /// </summary>
        private bool mouse_down;

        private TransparentButton closeButton;
        /// <summary>
        /// Stored as a string so that it can be appended directly to "F" and "P" format specifiers.
        /// </summary>
        private string Decimal;
        private Grid main_grid;
        /// <summary>
        /// Public backing field for security; writing it directly leaves Decimal unchanged.
        /// </summary>
        public Security _security;
    }
}
