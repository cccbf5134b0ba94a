/*
 * Builds a bordered panel that shows one market-statistics chart, picked by panmian_type, under a
 * title row holding a label, an info icon and a legend of coloured dots with live values. The
 * constructor lays out the grids and calls one init_ method, which fills the legend and sets the
 * chart's family, security and options. It then hooks the visibility, size and timer events. While
 * the panel is visible, update_ui_timer reads the chart's '|'-separated series_last_point_value on
 * each tick and copies its parts into the legend's value text blocks. For strength and invest,
 * request_timer also restarts the chart's data feeds every minute through start_chart, and
 * HandleThemeColorChanged reapplies the legend colours.
 */
using panmian_type = module.panmian_type;
using System;
using System.Windows.Controls;
using Weldalio.UI;
using System.Windows;
using Weldalio.UI.Controls;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk;
namespace Weldalio.Widgets
{
    //盘面解析 强弱分界线
    public class PanmianAnalysis : UserControl, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Title text at the left of the title row; its text key comes from the init_ method for
        /// the current type.
        /// </summary>
        private TextBlock m_label_left = new TextBlock { FontSize = 12 };
        private DockPanel m_panel_right;
        /// <summary>
        /// m_text_down, m_text_ping, m_text_up and m_text_white hold the live values. Each init_
        /// method decides which of them joins the legend, and update_ui and the visibility handler
        /// write only to those used by the current type.
        /// </summary>
        private TextBlock m_text_down = new TextBlock { FontSize = 12 };
        private TextBlock m_text_ping = new TextBlock { FontSize = 12 };
        private TextBlock m_text_up = new TextBlock { FontSize = 12 };
        private TextBlock m_text_white = new TextBlock { FontSize = 12 };
        private Grid m_grid = new Grid();
        /// <summary>
        /// Read-only help text that swaps places with the chart in grid row 1 when the info icon is
        /// clicked.
        /// </summary>
        private TextBox m_help_text = new TextBox { FontSize = 13 };
        private DockPanel title_panel = new DockPanel();
        /// <summary>
        /// Created once when the field is initialised. The constructor and the init_ methods then
        /// cast it to IChartGroupConfigurable, IChartFamilySettable, ISecuritySettable or
        /// ChartGroupWidget to configure it and read from it.
        /// </summary>
        public Widget m_chart = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);
        /// <summary>
        /// Kept as a field because HandleThemeColorChanged runs outside the constructor, while the
        /// other handlers capture the constructor parameter instead.
        /// </summary>
        private panmian_type m_type = panmian_type.bad;
        /// <summary>
        /// Fires start_chart once a minute while visible, and only for strength and invest.
        /// </summary>
        private DispatcherTimer request_timer = new DispatcherTimer();
        /// <summary>
        /// Refreshes the legend text: once a second at first, then every ten seconds.
        /// </summary>
        private DispatcherTimer update_ui_timer = new DispatcherTimer();
        public ScrollViewer scroll_view = new ScrollViewer();
        private object _lock = new object();
        /// <summary>
        /// The legend parts are fields, not locals, so HandleThemeColorChanged can recolour them
        /// later. The init_ methods reuse the same instances for different roles, for example
        /// up_text_left is the up label in strength, offshore_funds and invest.
        /// </summary>
        private TextBlock white_text_left = new TextBlock();
        private TextBlock white_text_right = new TextBlock();
        private TextBlock up_text_left = new TextBlock();
        private TextBlock up_text_right = new TextBlock();
        private TextBlock down_text_left = new TextBlock();
        private TextBlock down_text_right = new TextBlock();
        private Ellipse ellipse_white = new Ellipse();
        private Ellipse ellipse_red = new Ellipse();
        private Ellipse ellipse_green = new Ellipse();
        private TextBlock ping_text_left = new TextBlock();
        private TextBlock ping_text_right = new TextBlock();
        /// <summary>
        /// The type picks which legend is built and which branch the visibility handler and
        /// update_ui take; a value matching none of the four branches leaves the legend empty and
        /// the chart unconfigured.
        /// </summary>
        public PanmianAnalysis(panmian_type type)
        {
            m_help_text.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            m_help_text.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            m_label_left.SetForegroundKey(BrushKeys.DataUnchanged);
            m_text_down.SetForegroundKey(BrushKeys.DataUnchanged);
            m_text_ping.SetForegroundKey(BrushKeys.DataUnchanged);
            m_text_up.SetForegroundKey(BrushKeys.DataUnchanged);
            m_type = type;
            // m_grid sits inside the scroll viewer, so the content scrolls when the control is
            // narrower than t2_grid's MinWidth of 250.
            scroll_view.Content = m_grid;
            scroll_view.SetBackgroundKey(BrushKeys.F1);
            scroll_view.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scroll_view.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            (m_chart as IChartGroupConfigurable).is_show_context_menu = false;
            Border t = new Border
            {
                BorderThickness = new Thickness(1),
                Margin = new Thickness(1),
            };
            t.SetBorderBrushKey(BrushKeys.L2);
            t.Child = scroll_view;
            Content = t;
            // Two columns and one row. Column 0 holds the title, chart and help text; column 1
            // holds an empty border whose width is set to 0 below.
            set_grid_column_row(m_grid, 2, 1);
            Grid t2_grid = new Grid { MinWidth = 250 };
            m_grid.Children.Add(t2_grid);
            Grid.SetColumn(t2_grid, 0);
            // One column and three rows: row 0 is the 22-pixel title, row 1 the chart and row 2 a
            // 1-pixel strip. These heights are set after this call because set_grid_column_row
            // would replace them.
            set_grid_column_row(t2_grid, 1, 3);

            Border titleBorder = new Border();
            titleBorder.Child = title_panel;
            title_panel.Margin = new Thickness(0, 0, 3, 0);
            titleBorder.BorderThickness = new Thickness(0, 0, 0, 1);
            titleBorder.SetBorderBrushKey(BrushKeys.L2);
            t2_grid.Children.Add(titleBorder);
            t2_grid.Children.Add(m_chart);
            // No row is set here, so the help text starts in row 0. It stays collapsed there until
            // the first click moves it into row 1.
            t2_grid.Children.Add(m_help_text);
            Grid.SetRow(titleBorder, 0);
            Grid.SetRow(m_chart, 1);
            // Row 1 keeps the default star height and so takes all space the title and the 1-pixel
            // strip leave.
            t2_grid.RowDefinitions[0].Height = new GridLength(22, GridUnitType.Pixel);
            t2_grid.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Pixel);
            Border border = new Border();
            m_grid.Children.Add(border);
            Grid.SetColumn(border, 1);
            // The border in column 1 takes no width, so column 0 fills the whole grid.
            m_grid.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);
            border.BorderThickness = new Thickness(0, 0, 0, 0);
            DockPanel.SetDock(border, Dock.Right);
            title_panel.Height = 22;
            m_panel_right = new DockPanel();
            Label Info_corner_mark1 = new Label { Focusable = false, Width = 17, Height = 17 };
            Info_corner_mark1.Content = new WeldalioIcon("DrawingGroup.About");
            m_help_text.TextWrapping = TextWrapping.Wrap;
            m_help_text.SetBackgroundKey("bk_label_ground_brush");
            m_help_text.IsReadOnly = true;
            m_help_text.BorderThickness = new Thickness(0, 0, 0, 0);
            // Each click puts the help text in the chart's row and shows exactly one of the two,
            // toggling between them.
            Info_corner_mark1.MouseLeftButtonDown += new MouseButtonEventHandler((sender, e) =>
            {
                Grid.SetRow(m_help_text, 1);
                if (m_help_text.Visibility != Visibility.Visible)
                {
                    // A layout pass runs before the help text becomes visible and the chart
                    // collapses.
                    UpdateLayout();
                    m_help_text.Visibility = Visibility.Visible;
                    m_chart.Visibility = Visibility.Collapsed;
                }
                else
                {
                    m_help_text.Visibility = Visibility.Collapsed;
                    m_chart.Visibility = Visibility.Visible;
                }
            });
            m_help_text.Visibility = Visibility.Collapsed;
            // Exactly one init_ method runs, before the title row is assembled, so m_panel_right
            // already holds its legend when it is added below.
            if (type == panmian_type.strength)
            {
                init_strength();
            }
            else if (type == panmian_type.invest)
            {
                init_invest();
            }
            else if (type == panmian_type.money_effect)
            {
                init_money_effect();
            }
            else if (type == panmian_type.offshore_funds)
            {
                init_offshore_funds();
            }
            // Label and icon dock left, and the legend docks right. With LastChildFill off,
            // m_panel_right keeps its natural width at the right edge instead of stretching over
            // the gap.
            title_panel.Children.Add(m_label_left);
            title_panel.Children.Add(Info_corner_mark1);
            title_panel.Children.Add(m_panel_right);
            DockPanel.SetDock(m_label_left, Dock.Left);
            DockPanel.SetDock(Info_corner_mark1, Dock.Left);
            DockPanel.SetDock(m_panel_right, Dock.Right);
            title_panel.LastChildFill = false;
            m_label_left.VerticalAlignment = VerticalAlignment.Center;
            m_panel_right.VerticalAlignment = VerticalAlignment.Center;
            // Captured by the visibility and tick handlers; it counts the fast one-second ticks
            // since the panel last became visible or hidden.
            int ui_count = 0;
            // Starts at one second for UI refreshes and one minute for data requests.
            update_ui_timer.Interval = new TimeSpan(0, 0, 0, 1);
            request_timer.Interval = new TimeSpan(0, 0, 1, 0);
            // Showing the panel restarts the refresh cycle and fills the legend at once. Hiding it
            // stops both timers.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler((sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    // Stopping both timers and zeroing ui_count first means every show begins
                    // again with one-second ticks.
                    update_ui_timer.Stop();
                    request_timer.Stop();
                    ui_count = 0;
                    update_ui_timer.Interval = new TimeSpan(0, 0, 0, 1);
                    update_ui_timer.Start();
                    //强弱方
                    if (type == panmian_type.strength)
                    {
                        // request_timer is started only here and for invest, so offshore_funds and
                        // money_effect get no periodic start_chart calls.
                        request_timer.Start();
                        // Fills the legend straight away rather than waiting for the first tick.
                        // For example, "12|3|45" shows up 12, down 3 and white 45.
                        string[] str_array = (m_chart as IChartGroupConfigurable).series_last_point_value.Split('|');
                        m_text_up.Text = str_array[0];
                        m_text_down.Text = str_array[1];
                        m_text_white.Text = str_array[2];
                    }
                    else if (type == panmian_type.offshore_funds)
                    {
                        string[] str_array = (m_chart as IChartGroupConfigurable).series_last_point_value.Split('|');
                        // Each part gets the 亿 unit suffix, so "1.5|-0.3" shows "1.5亿" and
                        // "-0.3亿".
                        m_text_up.Text = str_array[0] + "亿";
                        m_text_down.Text = str_array[1] + "亿";
                    }
                    else if (type == panmian_type.invest)
                    {
                        request_timer.Start();
                        string[] str_array = (m_chart as IChartGroupConfigurable).series_last_point_value.Split('|');
                        // With fewer than three parts, the previous texts are left as they are.
                        if (str_array.Length >= 3)
                        {
                            m_text_up.Text = str_array[0];
                            m_text_down.Text = str_array[1];
                            m_text_ping.Text = str_array[2];
                        }
                    }
                    else if (type == panmian_type.money_effect)
                    {
                        // The value is a single number, not a '|' list.
                        double value = Convert.ToDouble((m_chart as IChartGroupConfigurable).series_last_point_value);
                        // Any value of -1000 or below is shown as 0%.
                        if (value <= -1000)
                        {
                            m_text_down.Text = "0%";
                        }
                        else
                        {
                            // Otherwise the value is scaled by 100 and rounded to two decimals, so
                            // 0.0345 shows "3.45%".
                            m_text_down.Text = (value * 100).ToString("F2") + "%";
                        }
                    }
                }
                else
                {
                    // Resetting the interval to one second while hidden makes the next show start
                    // in the fast phase.
                    ui_count = 0;
                    update_ui_timer.Interval = new TimeSpan(0, 0, 0, 1);
                    update_ui_timer.Stop();
                    request_timer.Stop();
                }
            });
            this.SizeChanged += (sender, e) =>
            {
                // The help text tracks the control width minus 30, clamped at zero: a 200-wide
                // control gives 170, and a 20-wide one gives 0.
                m_help_text.Width = Math.Max(0, e.NewSize.Width - 30);
            };
            // Ticks one to six run at one second and raise ui_count to 6. On tick seven, ui_count
            // is above 5, so the interval becomes ten seconds and ui_count stops growing. Every
            // tick, including that one, calls update_ui.
            update_ui_timer.Tick += new EventHandler((sender, e) =>
            {
                if (ui_count > 5)
                {
                    //10s 一次ui更新
                    update_ui_timer.Interval = new TimeSpan(0, 0, 0, 10);
                }
                else
                    ui_count++;
                update_ui(type);
            });
            // Restarts the visible charts' data feeds once a minute so the chart, and through it
            // series_last_point_value, gets new data.
            request_timer.Tick += new EventHandler((sender, e) =>
            {
                start_chart(m_chart as ChartGroupWidget);
            });
        }
        /// <summary>
        /// Reads the chart's last point value and writes it into the legend for the given type.
        /// Unlike the visibility handler, it maps the all "-1" case to zeros and skips updates with
        /// empty parts.
        /// </summary>
        void update_ui(panmian_type type)
        {
            //强弱方
            if (type == panmian_type.strength)
            {
                string[] str_array = (m_chart as IChartGroupConfigurable).series_last_point_value.Split('|');
                // "-1|-1|-1" is shown as three zeros.
                if (str_array[0] == "-1" && str_array[1] == "-1" && str_array[2] == "-1")
                {
                    m_text_up.Text = "0";
                    m_text_down.Text = "0";
                    m_text_white.Text = "0";
                }
                else if (!string.IsNullOrEmpty(str_array[0]) && !string.IsNullOrEmpty(str_array[1]) && !string.IsNullOrEmpty(str_array[2]))
                {
                    m_text_up.Text = str_array[0];
                    m_text_down.Text = str_array[1];
                    m_text_white.Text = str_array[2];
                }
            }
            else if (type == panmian_type.invest)
            {
                // Same three-part handling as the visibility handler.
                string[] str_array = (m_chart as IChartGroupConfigurable).series_last_point_value.Split('|');
                if (str_array.Length >= 3)
                {
                    m_text_up.Text = str_array[0];
                    m_text_down.Text = str_array[1];
                    m_text_ping.Text = str_array[2];
                }
            }
            else if (type == panmian_type.money_effect)
            {
                // Same mapping as the visibility handler: -1000 or below shows 0%, otherwise the
                // value times 100 with two decimals.
                double value = Convert.ToDouble((m_chart as IChartGroupConfigurable).series_last_point_value);
                if (value <= -1000)
                {
                    m_text_down.Text = "0%";
                }
                else
                {
                    m_text_down.Text = (value * 100).ToString("F2") + "%";
                }
            }
            else if (type == panmian_type.offshore_funds)//陆股通净流入
            {
                string[] str_array = (m_chart as IChartGroupConfigurable).series_last_point_value.Split('|');
                // "-1|-1" is shown as "0亿" on both sides. A pair with an empty part leaves both
                // texts unchanged.
                if (str_array[0] == "-1" && str_array[1] == "-1")
                {
                    m_text_up.Text = "0亿";
                    m_text_down.Text = "0亿";
                }
                else if (!string.IsNullOrEmpty(str_array[0]) && !string.IsNullOrEmpty(str_array[1]))
                {
                    m_text_up.Text = str_array[0] + "亿";
                    m_text_down.Text = str_array[1] + "亿";
                }
            }
        }
        /// <summary>
        /// Clears all existing row and column definitions, then adds the given counts with default
        /// star sizes. Callers set any fixed heights or widths after calling this.
        /// </summary>
        public void set_grid_column_row(Grid grid, int column_count, int row_count)
        {
            grid.RowDefinitions.Clear();
            for (int i = 0; i < row_count; i++)
            {
                RowDefinition row = new RowDefinition();
                grid.RowDefinitions.Add(row);
            }

            grid.ColumnDefinitions.Clear();
            for (int i = 0; i < column_count; i++)
            {
                ColumnDefinition column = new ColumnDefinition();
                grid.ColumnDefinitions.Add(column);
            }
        }
        #region 强弱分界线盘面
        /// <summary>
        /// Builds three legend groups, white then up then down, in one DockPanel docked right. Each
        /// group is a dot, an opening text, the value and a closing text, all docked left so they
        /// read in order. It then binds the chart to the strength_rationg family and its security
        /// and options.
        /// </summary>
        void init_strength()
        {
            m_label_left.set_ui_text("PanmianAnalysis.StrengthRationg");
            m_help_text.SetTextKey("PanmianAnalysis.TipStrengthRationg");
            m_help_text.SetFontSizeKey(FontKeys.Smaller);

            DockPanel panel = new DockPanel();
            m_panel_right.Children.Add(panel);
            DockPanel.SetDock(panel, Dock.Right);

            ellipse_white.Width = 10;
            ellipse_white.Height = 10;
            // Fill gets the brush looked up once, not a key, so a theme change only updates it
            // when HandleThemeColorChanged assigns it again.
            ellipse_white.Fill = Theme.Brushes[IndexedPalette.IndexToBrushKey(15)];
            white_text_left.Text = "非一字涨停(";
            white_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            white_text_left.SetFontSizeKey("FontSize.Smaller");
            m_text_white.Text = "0";
            m_text_white.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            m_text_white.SetFontSizeKey("FontSize.Smaller");
            white_text_right.Text = ")";
            white_text_right.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            white_text_right.SetFontSizeKey("FontSize.Smaller");
            panel.Children.Add(ellipse_white);
            panel.Children.Add(white_text_left);
            panel.Children.Add(m_text_white);
            panel.Children.Add(white_text_right);
            DockPanel.SetDock(ellipse_white, Dock.Left);
            DockPanel.SetDock(white_text_left, Dock.Left);
            DockPanel.SetDock(m_text_white, Dock.Left);
            DockPanel.SetDock(white_text_right, Dock.Left);

            // red_dot and green_dot are locals with fixed colours, so HandleThemeColorChanged
            // never touches them.
            Ellipse red_dot = new Ellipse { Width = 10, Height = 10, Fill = Brushes.Red };
            up_text_left.Text = "涨停(";
            up_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            up_text_left.SetFontSizeKey("FontSize.Smaller");
            m_text_up.Text = "0";
            // A fixed red brush replaces the DataUnchanged key set in the constructor.
            // HandleThemeColorChanged sets red again after it resets the keys.
            m_text_up.Foreground = Brushes.Red;
            m_text_up.SetFontSizeKey("FontSize.Smaller");
            up_text_right.Text = ")";
            up_text_right.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            up_text_right.SetFontSizeKey("FontSize.Smaller");
            panel.Children.Add(red_dot);
            panel.Children.Add(up_text_left);
            panel.Children.Add(m_text_up);
            panel.Children.Add(up_text_right);
            DockPanel.SetDock(red_dot, Dock.Left);
            DockPanel.SetDock(up_text_left, Dock.Left);
            DockPanel.SetDock(m_text_up, Dock.Left);
            DockPanel.SetDock(up_text_right, Dock.Left);


            Ellipse green_dot = new Ellipse { Width = 10, Height = 10, Fill = Brushes.Green, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            down_text_left.Text = "跌停(";
            down_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            down_text_left.SetFontSizeKey("FontSize.Smaller");
            m_text_down.Text = "0";
            m_text_down.Foreground = Brushes.Green;
            m_text_down.SetFontSizeKey("FontSize.Smaller");
            down_text_right.Text = ")";
            down_text_right.SetFontSizeKey("FontSize.Smaller");
            down_text_right.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            panel.Children.Add(green_dot);
            panel.Children.Add(down_text_left);
            panel.Children.Add(m_text_down);
            panel.Children.Add(down_text_right);
            DockPanel.SetDock(green_dot, Dock.Left);
            DockPanel.SetDock(down_text_left, Dock.Left);
            DockPanel.SetDock(m_text_down, Dock.Left);
            DockPanel.SetDock(down_text_right, Dock.Left);

            (m_chart as IChartFamilySettable).family = chart_family.strength_rationg;
            ((ISecuritySettable)(m_chart as ChartGroupWidget)).Security = new Security("USHI", new Code("1A0001"));
            (m_chart as ChartGroupWidget).CastGroup = WidgetGroups.Number04;
            // Removes the chart's own border; the outer Border and the title's bottom line already
            // frame it.
            m_chart.BorderThickness = ThickNessHelper.zero;
            (m_chart as IChartGroupConfigurable).show_tag = false;
            (m_chart as IChartGroupConfigurable).menu_is_show_cross_line = true;
        }
        #endregion
        #region 陆股通净流入
        /// <summary>
        /// Builds two groups, up and down, in palette colours 4 and 6. They have no bracket texts,
        /// so up_text_right and down_text_right are not added. It then binds the chart to the
        /// offshore_funds family.
        /// </summary>
        private void init_offshore_funds()
        {
            m_label_left.set_ui_text("PanmianAnalysis.OffshoreFunds");
            m_help_text.SetTextKey("PanmianAnalysis.TipOffshoreFunds");
            m_label_left.SetFontSizeKey("FontSize.Smaller");
            m_help_text.SetFontSizeKey(FontKeys.Smaller);
            DockPanel panel = new DockPanel();
            m_panel_right.Children.Add(panel);
            DockPanel.SetDock(panel, Dock.Right);

            ellipse_red.Width = 10;
            ellipse_red.Height = 10;
            // ellipse_red and ellipse_green are used only in this layout, so only here do they get
            // colours other than index 15 in HandleThemeColorChanged.
            ellipse_red.Fill = Theme.Brushes[IndexedPalette.IndexToBrushKey(4)];
            up_text_left.Text = "沪股通 ";
            up_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(4));
            up_text_left.SetFontSizeKey("FontSize.Smaller");
            m_text_up.Text = "0";
            m_text_up.SetForegroundKey(IndexedPalette.IndexToBrushKey(4));
            m_text_up.SetFontSizeKey("FontSize.Smaller");
            panel.Children.Add(ellipse_red);
            panel.Children.Add(up_text_left);
            panel.Children.Add(m_text_up);
            DockPanel.SetDock(ellipse_red, Dock.Left);
            DockPanel.SetDock(up_text_left, Dock.Left);
            DockPanel.SetDock(m_text_up, Dock.Left);

            ellipse_green.Width = 10;
            ellipse_green.Height = 10;
            ellipse_green.Fill = Theme.Brushes[IndexedPalette.IndexToBrushKey(6)];
            ellipse_green.HorizontalAlignment = HorizontalAlignment.Center;
            ellipse_green.VerticalAlignment = VerticalAlignment.Center;
            down_text_left.Text = "深股通";
            down_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(6));
            down_text_left.SetFontSizeKey("FontSize.Smaller");
            m_text_down.Text = "0";
            m_text_down.SetForegroundKey(IndexedPalette.IndexToBrushKey(6));
            m_text_down.SetFontSizeKey("FontSize.Smaller");
            panel.Children.Add(ellipse_green);
            panel.Children.Add(down_text_left);
            panel.Children.Add(m_text_down);
            DockPanel.SetDock(ellipse_green, Dock.Left);
            DockPanel.SetDock(down_text_left, Dock.Left);
            DockPanel.SetDock(m_text_down, Dock.Left);
            (m_chart as IChartFamilySettable).family = chart_family.offshore_funds;
            ((ISecuritySettable)(m_chart as ChartGroupWidget)).Security = new Security("USHI", new Code("1A0001"));
            (m_chart as ChartGroupWidget).CastGroup = WidgetGroups.Number04;
            // Removes the chart's own border, as for the other types.
            m_chart.BorderThickness = ThickNessHelper.zero;
            (m_chart as IChartGroupConfigurable).show_tag = false;
            (m_chart as IChartGroupConfigurable).menu_is_show_cross_line = true;
        }
        #endregion
        #region 涨跌平
        /// <summary>
        /// Builds three groups, up, flat (ping) and down, each with a dot, bracketed value and
        /// closing text. It binds the chart to the invest family and leaves menu_is_show_cross_line
        /// unset.
        /// </summary>
        void init_invest()
        {
            m_label_left.set_ui_text("PanmianAnalysis.RaiseFallStatistic");
            m_label_left.SetFontSizeKey("FontSize.Smaller");
            m_help_text.SetTextKey("PanmianAnalysis.TipRaiseFallStatistic");
            m_help_text.SetFontSizeKey(FontKeys.Smaller);
            DockPanel panel = new DockPanel();
            m_panel_right.Children.Add(panel);
            DockPanel.SetDock(panel, Dock.Right);

            Ellipse red_dot = new Ellipse { Width = 10, Height = 10, Fill = Brushes.Red };
            up_text_left.Text = "涨(";
            up_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            up_text_left.SetFontSizeKey("FontSize.Smaller");
            m_text_up.Text = "0";
            m_text_up.Foreground = Brushes.Red;
            m_text_up.SetFontSizeKey("FontSize.Smaller");
            up_text_right.Text = ")";
            up_text_right.SetFontSizeKey("FontSize.Smaller");
            up_text_right.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            panel.Children.Add(red_dot);
            panel.Children.Add(up_text_left);
            panel.Children.Add(m_text_up);
            panel.Children.Add(up_text_right);
            DockPanel.SetDock(red_dot, Dock.Left);
            DockPanel.SetDock(up_text_left, Dock.Left);
            DockPanel.SetDock(m_text_up, Dock.Left);
            DockPanel.SetDock(up_text_right, Dock.Left);


            // This orange dot and the orange ping value use fixed brushes, and
            // HandleThemeColorChanged does not reset them.
            Ellipse ellipse_orange = new Ellipse { Width = 10, Height = 10, Fill = Brushes.Orange };
            ping_text_left.Text = "平(";
            ping_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            ping_text_left.SetFontSizeKey("FontSize.Smaller");
            m_text_ping.Text = "0";
            m_text_ping.Foreground = Brushes.Orange;
            m_text_ping.SetFontSizeKey("FontSize.Smaller");
            ping_text_right.Text = ")";
            ping_text_right.SetFontSizeKey("FontSize.Smaller");
            ping_text_right.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));

            panel.Children.Add(ellipse_orange);
            panel.Children.Add(ping_text_left);
            panel.Children.Add(m_text_ping);
            panel.Children.Add(ping_text_right);
            DockPanel.SetDock(ellipse_orange, Dock.Left);
            DockPanel.SetDock(ping_text_left, Dock.Left);
            DockPanel.SetDock(m_text_ping, Dock.Left);
            DockPanel.SetDock(ping_text_right, Dock.Left);

            Ellipse green_dot = new Ellipse { Width = 10, Height = 10, Fill = Brushes.Green, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            down_text_left.Text = "跌(";
            down_text_left.SetFontSizeKey("FontSize.Smaller");
            down_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            m_text_down.Text = "0";
            m_text_down.Foreground = Brushes.Green;
            m_text_down.SetFontSizeKey("FontSize.Smaller");
            down_text_right.Text = ")";
            down_text_right.SetFontSizeKey("FontSize.Smaller");
            down_text_right.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            panel.Children.Add(green_dot);
            panel.Children.Add(down_text_left);
            panel.Children.Add(m_text_down);
            panel.Children.Add(down_text_right);
            DockPanel.SetDock(green_dot, Dock.Left);
            DockPanel.SetDock(down_text_left, Dock.Left);
            DockPanel.SetDock(m_text_down, Dock.Left);
            DockPanel.SetDock(down_text_right, Dock.Left);

            (m_chart as IChartFamilySettable).family = chart_family.invest;
            ((ISecuritySettable)(m_chart as ChartGroupWidget)).Security = new Security("USHI", new Code("1A0001"));
            (m_chart as ChartGroupWidget).CastGroup = WidgetGroups.Number04;
            // Removes the chart's own border, as for the other types.
            m_chart.BorderThickness = ThickNessHelper.zero;
            (m_chart as IChartGroupConfigurable).show_tag = false;
        }
        #endregion
        #region 赚钱效应
        /// <summary>
        /// Builds one legend group from ellipse_white, down_text_left, m_text_down and an empty
        /// down_text_right, so the money_effect branches write only m_text_down. The chart gets its
        /// own security rather than the one used by the other three types.
        /// </summary>
        void init_money_effect()
        {
            // Chart options are set before the legend here, but none of them depend on the legend.
            m_chart.BorderThickness = ThickNessHelper.zero;
            (m_chart as IChartGroupConfigurable).show_tag = false;
            m_label_left.set_ui_text("PanmianAnalysis.MoneyEffect");
            m_label_left.SetFontSizeKey("FontSize.Smaller");

            ellipse_white.Width = 10;
            ellipse_white.Height = 10;
            ellipse_white.Fill = Theme.Brushes[IndexedPalette.IndexToBrushKey(15)];
            ellipse_white.HorizontalAlignment = HorizontalAlignment.Center;
            ellipse_white.VerticalAlignment = VerticalAlignment.Center;

            DockPanel panel = new DockPanel();
            m_panel_right.Children.Add(panel);
            DockPanel.SetDock(panel, Dock.Right);
            down_text_left.Text = "昨日涨停表现 ";
            down_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            down_text_left.SetFontSizeKey("FontSize.Smaller");

            m_text_down.Text = "0";
            m_text_down.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            // Empty text, yet it stays in the panel so HandleThemeColorChanged can colour it like
            // the other types.
            down_text_right.Text = "";
            down_text_right.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
            panel.Children.Add(ellipse_white);
            panel.Children.Add(down_text_left);
            panel.Children.Add(m_text_down);
            panel.Children.Add(down_text_right);
            DockPanel.SetDock(ellipse_white, Dock.Left);
            DockPanel.SetDock(down_text_left, Dock.Left);
            DockPanel.SetDock(m_text_down, Dock.Left);
            DockPanel.SetDock(down_text_right, Dock.Left);

            m_help_text.SetTextKey("PanmianAnalysis.TipMoneyEffect");
            m_help_text.SetFontSizeKey(FontKeys.Smaller);
            (m_chart as IChartFamilySettable).family = chart_family.money_effect;
            (m_chart as ISecuritySettable).Security = new Security("URFI", new Code("883900"));
            (m_chart as ChartGroupWidget).CastGroup = WidgetGroups.Number04;
            (m_chart as IChartGroupConfigurable).menu_is_show_cross_line = true;
        }
        #endregion
        /// <summary>
        /// Stops and then restarts the data feed of each ChartWidget in chart_grid that is
        /// currently visible. This forces a fresh data request; hidden charts are skipped.
        /// </summary>
        public void start_chart(ChartGroupWidget chart_group)
        {
            foreach (ChartWidget item in chart_group.chart_grid.Children)
            {
                if (item.IsVisible)
                {
                    item.series_pack.StopDataFeed();
                    item.series_pack.StartDataFeed();
                }
            }
        }
        /// <summary>
        /// Stops the data feed of every ChartWidget in chart_grid, whether visible or not, without
        /// restarting it.
        /// </summary>
        public void stop_chart(ChartGroupWidget chart_group)
        {
            foreach (ChartWidget item in chart_group.chart_grid.Children)
            {
                item.series_pack.StopDataFeed();
            }
        }
        /// <summary>
        /// First resets every label and ellipse to palette index 15, then reapplies the 4 and 6
        /// colours for offshore_funds, or the fixed red and green counts for strength and invest.
        /// Any exception thrown while reapplying colours is dropped.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            try
            {
                white_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
                m_text_white.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
                white_text_right.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
                up_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
                up_text_right.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
                down_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
                down_text_right.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
                ping_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
                ping_text_right.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
                ellipse_white.Fill = Theme.Brushes[IndexedPalette.IndexToBrushKey(15)];
                m_text_down.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
                m_text_up.SetForegroundKey(IndexedPalette.IndexToBrushKey(15));
                ellipse_red.Fill = Theme.Brushes[IndexedPalette.IndexToBrushKey(15)];
                ellipse_green.Fill = Theme.Brushes[IndexedPalette.IndexToBrushKey(15)];
                // money_effect has no branch, so its texts and dot stay at index 15, matching what
                // init_money_effect set.
                if (m_type == panmian_type.offshore_funds)
                {
                    ellipse_red.Fill = Theme.Brushes[IndexedPalette.IndexToBrushKey(4)];
                    up_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(4));
                    m_text_up.SetForegroundKey(IndexedPalette.IndexToBrushKey(4));
                    up_text_right.SetForegroundKey(IndexedPalette.IndexToBrushKey(4));
                    ellipse_green.Fill = Theme.Brushes[IndexedPalette.IndexToBrushKey(6)];
                    down_text_left.SetForegroundKey(IndexedPalette.IndexToBrushKey(6));
                    m_text_down.SetForegroundKey(IndexedPalette.IndexToBrushKey(6));
                    down_text_right.SetForegroundKey(IndexedPalette.IndexToBrushKey(6));
                }
                else if (m_type == panmian_type.strength || m_type == panmian_type.invest)
                {
                    // Only the two value texts get their fixed red and green back; the bracket and
                    // label texts stay at index 15, as init_strength and init_invest set them.
                    m_text_up.Foreground = Brushes.Red;
                    m_text_down.Foreground = Brushes.Green;
                }
            }
            catch (Exception){}
        }
    }
}
