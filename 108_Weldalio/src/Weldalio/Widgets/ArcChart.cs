/*
 * Builds a panel that shows money flow as text: three label/value rows for inflow, outflow and a
 * third flow figure, followed by a grid that splits inflow and outflow across four size tiers. The
 * constructor assembles everything once and stacks it top to bottom in a dock panel that becomes
 * the control's child. MakeMoneyGrid places the eight public value TextBlocks into the grid.
 * SetMoneyData later rewrites only their text, so callers must update values through that method
 * and never rebuild the grid. SetLableFontSize must be called again after header_fontsize or
 * row_height change, because their values are copied only when it runs.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Microsoft.Expression.Shapes;
using System.Windows.Media.Animation;

namespace Weldalio.Widgets {
    /// <summary>
    /// Sets its content through the base class's Child property instead of a XAML template, so the
    /// whole visual tree is built in code.
    /// </summary>
    public class ArcChart : Weldalio.Sdk.ModuleModel.WeakEventUserControl {

        Dictionary<QuoteField, Microsoft.Expression.Shapes.Arc> arc_dictionary =
            new Dictionary<QuoteField, Microsoft.Expression.Shapes.Arc>();

        /// <summary>
        /// The LastChildFill = true set here is turned off again in the constructor, so the last
        /// child stacked in this panel keeps its natural height.
        /// </summary>
        public DockPanel main_panel = new DockPanel() { LastChildFill = true };
        public DockPanel in_dock = new DockPanel() { LastChildFill = false };
        DockPanel out_dock = new DockPanel() { LastChildFill = false };
        DockPanel only_in_dock = new DockPanel() { LastChildFill = false };

        /// <summary>
        /// Value labels for the three top rows start at "--" and nothing in this class changes
        /// them, so an owner must set their Content.
        /// </summary>
        public Label in_lb = new Label() { Content = "--" };
        public Label out_lb = new Label() { Content = "--" };
        public Label only_in_lb = new Label() { Content = "--" };

        /// <summary>
        /// Holds a resource key rather than a size. Changing it or row_height has no effect until
        /// SetLableFontSize runs again.
        /// </summary>
        public string header_fontsize = FontKeys.Normal;
        public int row_height = 22;

        Label lb_in = new Label();
        Label lb_out = new Label();
        Label lb_only_in = new Label();
        Label unit_label = new Label();


        /// <summary>
        /// Returns a label whose background is a vertical gradient: solid brush colour from offset
        /// 0 to 0.2, then transparent from 0.2 to 1. The two stops at 0.2 make a hard edge, so only
        /// the top fifth shows a colour band above bottom-aligned text.
        /// </summary>
        private Label make_legend(string text, Brush brush) {
            var l = new Label() {
                Content = text,
                Height = 24,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom
            };
            // The brush must be a SolidColorBrush. With any other brush, the "as" cast yields null
            // and reading Color throws.
            var g = new GradientStopCollection();
            g.Add(new GradientStop((brush as SolidColorBrush).Color, 0.0d));
            g.Add(new GradientStop((brush as SolidColorBrush).Color, 0.2d));
            g.Add(new GradientStop(Colors.Transparent, 0.2d));
            g.Add(new GradientStop(Colors.Transparent, 1.0d));
            l.Background = new LinearGradientBrush(
                g, new Point(0.5, 0), new Point(0.5, 1));
            return l;
        }

        /// <summary>
        /// Builds a legend row: three red swatches docked left and three green swatches docked
        /// right. LastChildFill is false so the sixth swatch does not stretch across the gap.
        /// </summary>
        private DockPanel make_legend_panel() {
            var panel = new DockPanel() {
                LastChildFill = false, Children = {
                    make_legend("小单",
                          Theme.Brushes[BrushKeys.Red6]),
                    make_legend("中单",
                          Theme.Brushes[BrushKeys.Red5]),
                    make_legend("大单",
                          Theme.Brushes[BrushKeys.Red4]),
                    make_legend("大单",
                          Theme.Brushes[BrushKeys.Green4]),
                    make_legend("中单",
                          Theme.Brushes[BrushKeys.Green5]),
                    make_legend("小单",
                          Theme.Brushes[BrushKeys.Green6]) }
            };
            // Left-docked children fill inward from the left edge in child order, so Red6, Red5
            // and Red4 read left to right.
            DockPanel.SetDock(panel.Children[0], Dock.Left);
            DockPanel.SetDock(panel.Children[1], Dock.Left);
            DockPanel.SetDock(panel.Children[2], Dock.Left);
            // Right-docked children fill inward from the right edge in child order, so Green4 sits
            // at the far right and Green6 sits innermost.
            DockPanel.SetDock(panel.Children[3], Dock.Right);
            DockPanel.SetDock(panel.Children[4], Dock.Right);
            DockPanel.SetDock(panel.Children[5], Dock.Right);
            return panel;
        }

        public Separator sep1 = new Separator() { Margin = new Thickness(4, 2, 4, 2) };
        public Separator sep2 = new Separator() { Margin = new Thickness(4, 2, 4, 2) };

        /// <summary>
        /// Applies the font key to the static captions, the value labels and the unit label. It
        /// also fixes the height of the three rows and the unit label to row_height. The money grid
        /// and the header block are not touched.
        /// </summary>
        public void SetLableFontSize() {
            lb_in.SetFontSizeKey(header_fontsize);
            lb_out.SetFontSizeKey(header_fontsize);
            lb_only_in.SetFontSizeKey(header_fontsize);
            in_lb.SetFontSizeKey(header_fontsize);
            out_lb.SetFontSizeKey(header_fontsize);
            unit_label.SetFontSizeKey(header_fontsize);
            only_in_lb.SetFontSizeKey(header_fontsize);
            // Each row is held to row_height (22 by default), so a larger font key can clip the
            // text instead of growing the row.
            unit_label.Height = row_height;
            in_dock.Height = row_height;
            out_dock.Height = row_height;
            only_in_dock.Height = row_height;
        }

        /// <summary>
        /// The dock order below sets the vertical layout from the top: header, unit label, the
        /// three flow rows, separator, money grid, separator.
        /// </summary>
        public ArcChart() {
            lb_in.SetContentKey("CapitalFlow.In");
            lb_out.SetContentKey("CapitalFlow.Out");
            lb_only_in.SetContentKey("CapitalFlow.OnlyIn");
            unit_label.SetContentKey("CapitalFlow.Unit");
            // With LastChildFill off, the bottom separator keeps its margin-sized height instead
            // of taking the leftover space.
            main_panel.LastChildFill = false;
            unit_label.Padding = new Thickness(4, 2, 0, 0);
            // The header block is created and docked first so it would sit above everything, but
            // it is collapsed right away and takes no space unless an owner makes it visible.
            header_title = new ModuleBlock("资金分析");
            header_title.Set_Ui_Text("CapitalFlow.Title");
            header_title.SetFontSizeKey(FontKeys.Smaller);
            main_panel.Children.Add(header_title);
            DockPanel.SetDock(header_title, Dock.Top);
            header_title.Visibility = Visibility.Collapsed;
            DockPanel.SetDock(unit_label, Dock.Top);
            main_panel.Children.Add(unit_label);

            // In each row the caption docks left and the value docks right, pushing the value to
            // the row's right edge. The asymmetric padding gives both sides a 4-pixel inset from
            // the outer border.
            in_dock.AddChild(lb_in, Dock.Left);
            in_dock.AddChild(in_lb, Dock.Right);
            out_dock.AddChild(lb_out, Dock.Left);
            out_dock.AddChild(out_lb, Dock.Right);
            only_in_dock.AddChild(lb_only_in, Dock.Left);
            only_in_dock.AddChild(only_in_lb, Dock.Right);
            lb_in.Padding = new Thickness(4, 2, 0, 0);
            lb_out.Padding = new Thickness(4, 2, 0, 0);
            lb_only_in.Padding = new Thickness(4, 2, 0, 0);
            in_lb.Padding = new Thickness(0, 2, 4, 0);
            out_lb.Padding = new Thickness(0, 2, 4, 0);
            only_in_lb.Padding = new Thickness(0, 2, 4, 0);
            // Runs after the labels exist and before they are docked, so the row heights are
            // already set when the panel first measures them.
            SetLableFontSize();
            main_panel.AddChild(in_dock, Dock.Top);
            main_panel.AddChild(out_dock, Dock.Top);
            main_panel.AddChild(only_in_dock, Dock.Top);
            main_panel.AddChild(sep1, Dock.Top);
            // The value TextBlocks are field initializers, so they already exist here even though
            // they are declared after the constructor.
            money_grid = MakeMoneyGrid();
            main_panel.AddChild(money_grid, Dock.Top);
            main_panel.AddChild(sep2, Dock.Top);
            // The background is set by resource key, so it follows the active theme.
            this.Child = main_panel;
            this.SetBackgroundKey(BrushKeys.F1);
        }

        ModuleBlock header_title;

        public Grid money_grid;

        /// <summary>
        /// The eight value fields are shared state: MakeMoneyGrid places each one in a grid cell,
        /// and SetMoneyData replaces its Text. Each can have only one visual parent, so
        /// MakeMoneyGrid can be called only once per instance.
        /// </summary>
        public TextBlock bigger_in = new TextBlock() { Text = "", HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(0, 0, 4, 0) };
        public TextBlock bigger_out = new TextBlock() { Text = "", HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(0, 0, 4, 0) };

        public TextBlock big_in = new TextBlock() { Text = "", HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(0, 0, 4, 0) };
        public TextBlock big_out = new TextBlock() { Text = "", HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(0, 0, 4, 0) };

        public TextBlock mid_in = new TextBlock() { Text = "", HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(0, 0, 4, 0) };
        public TextBlock mid_out = new TextBlock() { Text = "", HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(0, 0, 4, 0) };

        public TextBlock small_in = new TextBlock() { Text = "", HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(0, 0, 4, 0) };
        public TextBlock small_out = new TextBlock() { Text = "", HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(0, 0, 4, 0) };

        /// <summary>
        /// Each amount is divided by 10000 and formatted with "F0", so no decimals remain. For
        /// example, 25,000,000 gives 2500.0 and shows "2500", matching the column headers that give
        /// the unit as ten-thousands.
        /// </summary>
        public void SetMoneyData(double biggerin, double biggerout, double bigin, double bigout, double midin, double midout, double smallin, double smallout) {
            bigger_in.Text = (biggerin / 10000).ToString("F0");
            bigger_out.Text = (biggerout / 10000).ToString("F0");
            big_in.Text = (bigin / 10000).ToString("F0");
            big_out.Text = (bigout / 10000).ToString("F0");
            mid_in.Text = (midin / 10000).ToString("F0");
            mid_out.Text = (midout / 10000).ToString("F0");
            // Only the last two arguments are replaced with 0 when NaN, so those cells show "0"
            // for a missing value.
            if (double.IsNaN(smallin)) smallin = 0;
            if (double.IsNaN(smallout)) smallout = 0;
            small_in.Text = (smallin / 10000).ToString("F0");
            small_out.Text = (smallout / 10000).ToString("F0");
        }

        /// <summary>
        /// Builds a 5-row by 3-column table. Row 0 holds the two column headers, rows 1 to 4 hold
        /// one tier each from top to bottom, column 0 holds the tier names, and columns 1 and 2
        /// hold inflow and outflow cells.
        /// </summary>
        private Grid MakeMoneyGrid() {
            var grid = new Grid();
            // All rows size to their content. The first column is fixed at 55 pixels and the two
            // value columns split the remaining width equally.
            grid.AddRows(GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto);
            grid.AddColumns(new GridLength(55,GridUnitType.Pixel), new GridLength(1,  GridUnitType.Star), new GridLength(1,  GridUnitType.Star));
            var tb_tejiadan = new TextBlock() {
                Text = "特大单",
                Margin = new Thickness(4, 0, 0, 0)
            };
            var tb_dadan = new TextBlock() {
                Text = "大单",
                Margin = new Thickness(4, 0, 0, 0)
            };
            var tb_zhongdan = new TextBlock() {
                Text = "中单",
                Margin = new Thickness(4, 0, 0, 0)
            };
            var tb_xiaodan = new TextBlock() {
                Text = "小单",
                Margin = new Thickness(4, 0, 0, 0)
            };
            // Tier names go in rows 1 to 4 so row 0 is left for the column headers.
            grid.Children.Add(tb_tejiadan);
            grid.Children.Add(tb_dadan);
            grid.Children.Add(tb_zhongdan);
            grid.Children.Add(tb_xiaodan);

            Grid.SetRow(tb_tejiadan, 1);
            Grid.SetRow(tb_dadan, 2);
            Grid.SetRow(tb_zhongdan, 3);
            Grid.SetRow(tb_xiaodan, 4);
            Grid.SetColumn(tb_tejiadan, 0);
            Grid.SetColumn(tb_dadan, 0);
            Grid.SetColumn(tb_zhongdan, 0);
            Grid.SetColumn(tb_xiaodan, 0);

            // The header text is right-aligned so it lines up with the numbers below it, which are
            // also pushed right.
            var tb_liuru = new TextBlock() {
                Text = "流入（万元）",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right
            };
            var tb_liuchu = new TextBlock() {
                Text = "流出（万元）",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right
            };
            grid.Children.Add(tb_liuru);
            grid.Children.Add(tb_liuchu);
            Grid.SetRow(tb_liuru, 0);
            Grid.SetColumn(tb_liuru, 1);
            Grid.SetRow(tb_liuchu, 0);
            Grid.SetColumn(tb_liuchu, 2);


            // Each value cell is a DockPanel with a 12x12 swatch docked right and the value added
            // last. Because a DockPanel fills with its last child by default, the value takes the
            // remaining width and its Left dock is ignored. Its right alignment then places the
            // number just left of the swatch.
            var panelInTejiadan = new DockPanel();
            var rectInTejiadan = new System.Windows.Shapes.Rectangle() {
                Width = 12,
                Height = 12,
                Margin = new Thickness(0, 0, 10, 0)
            };
            panelInTejiadan.Children.Add(rectInTejiadan);
            panelInTejiadan.Children.Add(bigger_in);
            // SetResourceReference links the fill to the resource key instead of copying a brush,
            // so the swatch colour changes with the theme.
            rectInTejiadan.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, BrushKeys.Red4);
            DockPanel.SetDock(bigger_in, Dock.Left);
            DockPanel.SetDock(rectInTejiadan, Dock.Right);
            Grid.SetRow(panelInTejiadan, 1);
            Grid.SetColumn(panelInTejiadan, 1);
            grid.Children.Add(panelInTejiadan);

            var panelOutTejiadan = new DockPanel();
            var rectOutTejiadan = new System.Windows.Shapes.Rectangle() {
                Width = 12,
                Height = 12,
                Margin = new Thickness(0, 0, 10, 0)
            };
            panelOutTejiadan.Children.Add(rectOutTejiadan);
            panelOutTejiadan.Children.Add(bigger_out);
            // Outflow cells mirror the inflow cells in column 2 with green swatches. In both
            // columns the shade steps from 4 in the top tier to 7 in the bottom tier.
            rectOutTejiadan.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, BrushKeys.Green4);
            DockPanel.SetDock(bigger_out, Dock.Left);
            DockPanel.SetDock(rectOutTejiadan, Dock.Right);
            Grid.SetRow(panelOutTejiadan, 1);
            Grid.SetColumn(panelOutTejiadan, 2);
            grid.Children.Add(panelOutTejiadan);


            var panelInDadan = new DockPanel();
            var rectInDadan = new System.Windows.Shapes.Rectangle() {
                Width = 12,
                Height = 12,
                Margin = new Thickness(0, 0, 10, 0)
            };
            panelInDadan.Children.Add(rectInDadan);
            panelInDadan.Children.Add(big_in);
            rectInDadan.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, BrushKeys.Red5);
            DockPanel.SetDock(big_in, Dock.Left);
            DockPanel.SetDock(rectInDadan, Dock.Right);
            Grid.SetRow(panelInDadan, 2);
            Grid.SetColumn(panelInDadan, 1);
            grid.Children.Add(panelInDadan);


            var panelOutDadan = new DockPanel();
            var rectOutDadan = new System.Windows.Shapes.Rectangle() {
                Width = 12,
                Height = 12,
                Margin = new Thickness(0, 0, 10, 0)
            };
            panelOutDadan.Children.Add(rectOutDadan);
            panelOutDadan.Children.Add(big_out);
            rectOutDadan.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, BrushKeys.Green5);
            DockPanel.SetDock(big_out, Dock.Left);
            DockPanel.SetDock(rectOutDadan, Dock.Right);
            Grid.SetRow(panelOutDadan, 2);
            Grid.SetColumn(panelOutDadan, 2);
            grid.Children.Add(panelOutDadan);


            var panelInZhongdan = new DockPanel();
            var rectInZhongdan = new System.Windows.Shapes.Rectangle() {
                Width = 12,
                Height = 12,
                Margin = new Thickness(0, 0, 10, 0)
            };
            panelInZhongdan.Children.Add(rectInZhongdan);
            panelInZhongdan.Children.Add(mid_in);
            rectInZhongdan.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, BrushKeys.Red6);
            DockPanel.SetDock(mid_in, Dock.Left);
            DockPanel.SetDock(rectInZhongdan, Dock.Right);
            Grid.SetRow(panelInZhongdan, 3);
            Grid.SetColumn(panelInZhongdan, 1);
            grid.Children.Add(panelInZhongdan);


            var panelOutZhongdan = new DockPanel();
            var rectOutZhongdan = new System.Windows.Shapes.Rectangle() {
                Width = 12,
                Height = 12,
                Margin = new Thickness(0, 0, 10, 0)
            };
            panelOutZhongdan.Children.Add(rectOutZhongdan);
            panelOutZhongdan.Children.Add(mid_out);
            rectOutZhongdan.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, BrushKeys.Green6);
            DockPanel.SetDock(mid_out, Dock.Left);
            DockPanel.SetDock(rectOutZhongdan, Dock.Right);
            Grid.SetRow(panelOutZhongdan, 3);
            Grid.SetColumn(panelOutZhongdan, 2);
            grid.Children.Add(panelOutZhongdan);


            var panelInXiaodan = new DockPanel();
            var rectInXiaodan = new System.Windows.Shapes.Rectangle() {
                Width = 12,
                Height = 12,
                Margin = new Thickness(0, 0, 10, 0)
            };
            panelInXiaodan.Children.Add(rectInXiaodan);
            panelInXiaodan.Children.Add(small_in);
            // The bottom tier uses shade 7, one step beyond the range used by the legend built in
            // make_legend_panel.
            rectInXiaodan.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, BrushKeys.Red7);
            DockPanel.SetDock(small_in, Dock.Left);
            DockPanel.SetDock(rectInXiaodan, Dock.Right);
            Grid.SetRow(panelInXiaodan, 4);
            Grid.SetColumn(panelInXiaodan, 1);
            grid.Children.Add(panelInXiaodan);


            var panelOutXiaodan = new DockPanel();
            var rectOutXiaodan = new System.Windows.Shapes.Rectangle() {
                Width = 12,
                Height = 12,
                Margin = new Thickness(0, 0, 10, 0)
            };
            panelOutXiaodan.Children.Add(rectOutXiaodan);
            panelOutXiaodan.Children.Add(small_out);
            rectOutXiaodan.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, BrushKeys.Green7);
            DockPanel.SetDock(small_out, Dock.Left);
            DockPanel.SetDock(rectOutXiaodan, Dock.Right);
            Grid.SetRow(panelOutXiaodan, 4);
            Grid.SetColumn(panelOutXiaodan, 2);
            grid.Children.Add(panelOutXiaodan);

            // Inflow numbers use the rise brush and outflow numbers use the fall brush, both by
            // key, so their colours track the theme like the swatches.
            bigger_in.SetForegroundKey(BrushKeys.DataRise);
            bigger_out.SetForegroundKey(BrushKeys.DataFall);
            big_in.SetForegroundKey(BrushKeys.DataRise);
            big_out.SetForegroundKey(BrushKeys.DataFall);
            mid_in.SetForegroundKey(BrushKeys.DataRise);
            mid_out.SetForegroundKey(BrushKeys.DataFall);
            small_in.SetForegroundKey(BrushKeys.DataRise);
            small_out.SetForegroundKey(BrushKeys.DataFall);
            return grid;
        }
    }
}
