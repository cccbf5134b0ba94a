/*
 * Builds a WPF panel that shows inflow and outflow amounts for four size tiers, plus a small
 * blurred-background text tip tied to that panel. ArcChart holds eight value text blocks, one per
 * tier and direction. MakeMoneyGrid places them in a labelled grid with a colour swatch beside
 * each. SetMoneyData rewrites only their Text, so it can be called repeatedly once the grid
 * exists. SetLableFontSize applies one font-size key and one row height across the header labels
 * and docks. txt_panel_tip stacks a blurred layer under a bordered text row and points the blur at
 * the owning ArcChart.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
namespace Weldalio.Plugins
{
    /// <summary>
    /// A themed user control whose tier values live in the readonly text block fields below; the
    /// public properties hold header labels, docks and layout values that are set from outside.
    /// </summary>
    public class ArcChart : WeakEventUserControl
    {
        readonly DockPanel out_dock;
        readonly DockPanel only_in_dock;
        readonly Label lb_in;
        readonly Label lb_out;
        readonly Label lb_only_in;
        readonly Label unit_label;
        readonly TextBlock bigger_in;
        readonly TextBlock bigger_out;
        readonly TextBlock big_in;
        readonly TextBlock big_out;
        readonly TextBlock mid_in;
        readonly TextBlock mid_out;
        readonly TextBlock small_in;
        readonly TextBlock small_out;
        public Grid main_panel { get; set; }
        public DockPanel in_dock { get; set; }

        public DockPanel dock { get; set; }
        public Label in_lb { get; set; }
        public Label out_lb { get; set; }
        public Label only_in_lb { get; set; }
        public string header_fontsize { get; set; }
        /// <summary>
        /// Height in device-independent pixels that SetLableFontSize gives to the unit label and to
        /// each of the three docks; the default of 0 would collapse them if it is not set first.
        /// </summary>
        public int row_height { get; set; }
        /// <summary>
        /// Pushes header_fontsize and row_height onto the labels and docks in one pass. Every
        /// target is dereferenced without a null check, so in_lb, out_lb, only_in_lb and in_dock
        /// must be assigned before the call. Changing either value later has no effect until this
        /// is called again.
        /// </summary>
        public void SetLableFontSize()
        {
            lb_in.SetFontSizeKey(header_fontsize);
            this.lb_out.SetFontSizeKey(header_fontsize);
            this.lb_only_in.SetFontSizeKey(header_fontsize);
            this.in_lb.SetFontSizeKey(header_fontsize);
            this.out_lb.SetFontSizeKey(header_fontsize);
            this.unit_label.SetFontSizeKey(header_fontsize);
            this.only_in_lb.SetFontSizeKey(header_fontsize);
            this.unit_label.Height = row_height;
            this.in_dock.Height = row_height;
            this.out_dock.Height = row_height;
            this.only_in_dock.Height = row_height;
        }

        public Grid money_grid { get; set; }
        public Separator sep1 { get; set; }
        public Separator sep2 { get; set; }
        /// <summary>
        /// Converts each raw amount by dividing by 10000 and formatting with no decimals, so
        /// 1234567 becomes 123.4567 and shows as "123". Arguments come in a fixed order: inflow
        /// then outflow for each tier, from the largest tier to the smallest.
        /// </summary>
        public void SetMoneyData(double biggerin, double biggerout, double bigin, double bigout, double midin, double midout, double smallin, double smallout)
        {

            bigger_in.Text = (biggerin / 10000.0).ToString("F0");
            bigger_out.Text = (biggerout / 10000.0).ToString("F0");
            this.big_in.Text = (bigin / 10000.0).ToString("F0");
            this.big_out.Text = (bigout / 10000.0).ToString("F0");
            this.mid_in.Text = (midin / 10000.0).ToString("F0");
            this.mid_out.Text = (midout / 10000.0).ToString("F0");
            // Only the two smallest-tier values are checked for NaN; a NaN here shows as "0",
            // while the other arguments are formatted exactly as passed.
            if (double.IsNaN(smallin)) smallin = 0;
            if (double.IsNaN(smallout)) smallout = 0;
            small_in.Text = (smallin / 10000.0).ToString("F0");
            small_out.Text = (smallout / 10000.0).ToString("F0");
        }



        /// <summary>
        /// Builds a five-row, three-column table. Row 0 holds the two column titles and rows 1 to 4
        /// hold one tier each. Column 0 is a fixed 55-pixel label column, and columns 1 and 2 share
        /// the remaining width equally. It adds the eight value text block fields as children, and
        /// a WPF element can have only one parent, so it should be called once per instance.
        /// </summary>
        Grid MakeMoneyGrid()
        {
            Grid grid = new Grid();
            grid.AddRows(GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto);
            grid.AddColumns(new GridLength(55, GridUnitType.Pixel), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));

            TextBlock r_1 = new TextBlock() { Text = "特大单", Margin = new Thickness() { Left = 4, Right = 0, Bottom = 0, Top = 0 } };
            TextBlock r_2 = new TextBlock() { Text = "大单", Margin = new Thickness() { Left = 4, Right = 0, Bottom = 0, Top = 0 } };
            TextBlock r_3 = new TextBlock() { Text = "中单", Margin = new Thickness() { Left = 4, Right = 0, Bottom = 0, Top = 0 } };
            TextBlock r_4 = new TextBlock() { Text = "小单", Margin = new Thickness() { Left = 4, Right = 0, Bottom = 0, Top = 0 } };
            grid.Children.Add(r_1);
            grid.Children.Add(r_2);
            grid.Children.Add(r_3);
            grid.Children.Add(r_4);
            // Tier labels start at row 1 because row 0 is reserved for the column titles added
            // next.
            Grid.SetRow(r_1, 1);
            Grid.SetRow(r_2, 2);
            Grid.SetRow(r_3, 3);
            Grid.SetRow(r_4, 4);
            Grid.SetColumn(r_1, 0);
            Grid.SetColumn(r_2, 0);
            Grid.SetColumn(r_3, 0);
            Grid.SetColumn(r_4, 0);
            var i_title = new TextBlock() { Text = "流入（万元）", HorizontalAlignment = HorizontalAlignment.Center };
            var o_title = new TextBlock() { Text = "流出（万元）", HorizontalAlignment = HorizontalAlignment.Center };
            grid.Children.Add(i_title);
            grid.Children.Add(o_title);
            Grid.SetRow(i_title, 0);
            Grid.SetColumn(i_title, 1);
            Grid.SetRow(o_title, 0);
            Grid.SetColumn(o_title, 2);




            // Each value cell is a DockPanel with a 12 by 12 swatch docked right and the text
            // docked left. DockPanel fills its last child by default, so the text block, added
            // second, takes all the width the swatch leaves.
            DockPanel dock = new DockPanel();
            Rectangle frame = new Rectangle() { Width = 12, Height = 12, Margin = new Thickness(0, 0, 10, 0) };
            dock.Children.Add(frame);
            dock.Children.Add(this.bigger_in);
            // SetResourceReference binds the fill to a theme resource key rather than a fixed
            // brush, so the swatch follows theme changes; inflow cells use Red4 to Red7 and
            // outflow cells Green4 to Green7, one shade per tier.
            frame.SetResourceReference(Shape.FillProperty, BrushKeys.Red4);
            DockPanel.SetDock(this.bigger_in, Dock.Left);
            DockPanel.SetDock(frame, Dock.Right);
            Grid.SetRow(dock, 1);
            Grid.SetColumn(dock, 1);
            grid.Children.Add(dock);


            dock = new DockPanel();
            frame = new Rectangle() { Width = 12, Height = 12, Margin = new Thickness(0, 0, 10, 0) };
            dock.Children.Add(frame);
            dock.Children.Add(this.bigger_out);
            frame.SetResourceReference(Shape.FillProperty, BrushKeys.Green4);
            DockPanel.SetDock(this.bigger_out, Dock.Left);
            DockPanel.SetDock(frame, Dock.Right);
            Grid.SetRow(dock, 1);
            Grid.SetColumn(dock, 2);
            grid.Children.Add(dock);

            dock = new DockPanel();
            frame = new Rectangle() { Width = 12, Height = 12, Margin = new Thickness(0, 0, 10, 0) };
            dock.Children.Add(frame);
            dock.Children.Add(this.big_in);
            frame.SetResourceReference(Shape.FillProperty, BrushKeys.Red5);
            DockPanel.SetDock(this.big_in, Dock.Left);
            DockPanel.SetDock(frame, Dock.Right);
            Grid.SetRow(dock, 2);
            Grid.SetColumn(dock, 1);
            grid.Children.Add(dock);


            dock = new DockPanel();
            frame = new Rectangle() { Width = 12, Height = 12, Margin = new Thickness(0, 0, 10, 0) };
            dock.Children.Add(frame);
            dock.Children.Add(this.big_out);
            frame.SetResourceReference(Shape.FillProperty, BrushKeys.Green5);
            DockPanel.SetDock(this.big_out, Dock.Left);
            DockPanel.SetDock(frame, Dock.Right);
            Grid.SetRow(dock, 2);
            Grid.SetColumn(dock, 2);
            grid.Children.Add(dock);

            dock = new DockPanel();
            frame = new Rectangle() { Width = 12, Height = 12, Margin = new Thickness(0, 0, 10, 0) };
            dock.Children.Add(frame);
            dock.Children.Add(this.mid_in);
            frame.SetResourceReference(Shape.FillProperty, BrushKeys.Red6);
            DockPanel.SetDock(this.mid_in, Dock.Left);
            DockPanel.SetDock(frame, Dock.Right);
            Grid.SetRow(dock, 3);
            Grid.SetColumn(dock, 1);
            grid.Children.Add(dock);


            dock = new DockPanel();
            frame = new Rectangle() { Width = 12, Height = 12, Margin = new Thickness(0, 0, 10, 0) };
            dock.Children.Add(frame);
            dock.Children.Add(this.mid_out);
            frame.SetResourceReference(Shape.FillProperty, BrushKeys.Green6);
            DockPanel.SetDock(this.mid_out, Dock.Left);
            DockPanel.SetDock(frame, Dock.Right);
            Grid.SetRow(dock, 3);
            Grid.SetColumn(dock, 2);
            grid.Children.Add(dock);

            dock = new DockPanel();
            frame = new Rectangle() { Width = 12, Height = 12, Margin = new Thickness(0, 0, 10, 0) };
            dock.Children.Add(frame);
            dock.Children.Add(this.small_in);
            frame.SetResourceReference(Shape.FillProperty, BrushKeys.Red7);
            DockPanel.SetDock(this.small_in, Dock.Left);
            DockPanel.SetDock(frame, Dock.Right);
            Grid.SetRow(dock, 4);
            Grid.SetColumn(dock, 1);
            grid.Children.Add(dock);


            dock = new DockPanel();
            frame = new Rectangle() { Width = 12, Height = 12, Margin = new Thickness(0, 0, 10, 0) };
            dock.Children.Add(frame);
            dock.Children.Add(this.small_out);
            frame.SetResourceReference(Shape.FillProperty, BrushKeys.Green7);
            DockPanel.SetDock(this.small_out, Dock.Left);
            DockPanel.SetDock(frame, Dock.Right);
            Grid.SetRow(dock, 4);
            Grid.SetColumn(dock, 2);
            grid.Children.Add(dock);

            // Text colour follows the same split: every inflow value uses the rising-data brush
            // and every outflow value uses the falling-data brush.
            this.bigger_in.SetForegroundKey(BrushKeys.DataRise);
            this.bigger_out.SetForegroundKey(BrushKeys.DataFall);
            this.big_in.SetForegroundKey(BrushKeys.DataRise);
            this.big_out.SetForegroundKey(BrushKeys.DataFall);
            this.mid_in.SetForegroundKey(BrushKeys.DataRise);
            this.mid_out.SetForegroundKey(BrushKeys.DataFall);
            this.small_in.SetForegroundKey(BrushKeys.DataRise);
            this.small_out.SetForegroundKey(BrushKeys.DataFall);
            return grid;
        }
    }

    /// <summary>
    /// A small tip panel: a row of title, value and unit text inside a 1-pixel black rounded
    /// border, drawn over a blurred, semi-transparent backdrop.
    /// </summary>
    class txt_panel_tip : UserControl
    {
        public DockPanel txt_panel = new DockPanel();
        public TextBlock m_title = new TextBlock();
        public TextBlock m_text = new TextBlock();
        public TextBlock m_unit = new TextBlock();
        Border border = new Border() { BorderBrush = Brushes.Black, BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(3) };
        readonly ArcChart _container;
        /// <summary>
        /// Rejects a null container with ArgumentNullException before building anything. The three
        /// text blocks are all docked left in order, and since LastChildFill is true, the unit
        /// block, added last, stretches over the leftover space.
        /// </summary>
        public txt_panel_tip(ArcChart container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
            this.m_title.Text = "";
            this.m_title.SetFontSizeKey(Weldalio.UI.FontKeys.Normal);
            this.m_title.Margin = new Thickness(4, 2, 0, 2);
            this.m_title.SetForegroundKey(BrushKeys.C1);
            this.m_title.TextAlignment = TextAlignment.Center;
            this.m_text.SetFontSizeKey(FontKeys.Normal);
            this.m_text.TextAlignment = TextAlignment.Center;
            this.m_text.Margin = new Thickness(0, 2, 4, 2);
            this.txt_panel.LastChildFill = true;
            this.txt_panel.Children.Add(m_title);
            DockPanel.SetDock(this.m_title, Dock.Left);
            this.txt_panel.Children.Add(this.m_text);
            DockPanel.SetDock(this.m_text, Dock.Left);
            this.txt_panel.Children.Add(this.m_unit);
            DockPanel.SetDock(this.m_unit, Dock.Left);
            this.border.Child = txt_panel;
            // Both layers share the grid's single cell; the blurred layer is added first so the
            // bordered text is drawn on top of it.
            Grid grid = new();
            grid.Children.Add(MakeBlurry(_container));
            grid.Children.Add(border);
            this.Content = grid;
        }

        /// <summary>
        /// Creates the backdrop layer, using the theme F3 brush at Opacity7 as its background and
        /// taking the given container as the blur source. The parameter shadows the field of the
        /// same name; the constructor passes that field in.
        /// </summary>
        BlurryUserControl MakeBlurry(ArcChart _container)
        {
            BlurryUserControl Blurry = new BlurryUserControl();
            Blurry.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            Blurry.BorderThickness = new Thickness(0);
            Blurry.Magnification = 0.25;
            Blurry.BlurRadius = 5;
            // The backdrop is given no fixed size here, so it copies the text panel's new size
            // each time the panel resizes; the handler stays attached for as long as the text
            // panel holds it.
            txt_panel.SizeChanged += new SizeChangedEventHandler((sender, e) =>
            {
                Blurry.Width = e.NewSize.Width;
                Blurry.Height = e.NewSize.Height;
            });
            Blurry.Margin = new Thickness(0);
            Blurry.BlurContainer = _container;
            return Blurry;
        }
    }
}
