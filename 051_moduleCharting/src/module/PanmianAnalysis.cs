/*
 * Builds a framed dashboard panel that pairs an embedded chart-group widget with a title bar
 * holding a caption, a help icon and a legend of live counters; the panmian_type given to the
 * constructor decides which legend is built and what the chart shows. The constructor lays out the
 * grids and calls one init_ method to fill the legend and configure the chart. It then wires the
 * visibility, size, timer and theme handlers. While the panel is visible, a UI timer reads the
 * chart's series_last_point_value string and writes its '|'-separated fields into the counter text
 * blocks, and for two types a one-minute timer restarts the chart data feeds. Theme changes arrive
 * as weak events and reapply palette brushes to the same legend elements the init_ methods
 * created.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Module.Charting;
using Weldalio.UI.Controls;
using Weldalio.Core;

namespace module
{
	/// <summary>
	/// Implements IWeakEventListener so the constructor can register it with
	/// ThemeColorEventMananger; ReceiveWeakEvent forwards each delivered event to
	/// HandleColorProfileChanged.
	/// </summary>
	public class PanmianAnalysis : UserControl, IWeakEventListener
	{
		/// <summary>
		/// type is stored in m_type for the theme handler and is also captured by the closures
		/// below, so both always see the same value. A value that matches no branch, such as bad,
		/// runs no init_ method, so the legend stays empty and no chart family is set.
		/// </summary>
		public PanmianAnalysis(panmian_type type)
		{
			// Scrollbars stay hidden because the text wraps and its width is set by the
			// SizeChanged handler further down.
			m_help_text.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
			m_help_text.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
			// These are only defaults. The init_ methods overwrite the foreground of the counters
			// they use, and HandleColorProfileChanged overwrites m_text_up and m_text_down again,
			// so in practice only the caption keeps this key.
			this.m_label_left.SetForegroundKey("Brush.TextHighlight");
			this.m_text_down.SetForegroundKey("Brush.TextHighlight");
			this.m_text_ping.SetForegroundKey("Brush.TextHighlight");
			this.m_text_up.SetForegroundKey("Brush.TextHighlight");
			this.m_type = type;

			// The scroll viewer wraps the whole layout grid, and the 1-pixel border below frames
			// the scroll viewer.
			this.scroll_view.Content = this.m_grid;
			this.scroll_view.SetBackgroundKey("Brush.Module");
			this.scroll_view.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
			this.scroll_view.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

			var border_second = new Border { BorderThickness = new Thickness(1), Margin = new Thickness(1) };
			border_second.SetBorderBrushKey("Brush.Border");
			border_second.Child = this.scroll_view;
			this.Content = border_second;

			// One row and two columns: column 0 holds the title and chart, and column 1 holds
			// right_border, whose width is forced to zero further down.
			this.set_grid_column_row(this.m_grid, 2, 1);

			// The Auto horizontal scrollbar of scroll_view appears when the panel is narrower than
			// this minimum, so the chart area is not squeezed below 250 pixels.
			var middle_grid = new Grid() { MinWidth = 250 };
			m_grid.Children.Add(middle_grid);
			Grid.SetColumn(middle_grid, 0);

			// Three rows: row 0 is the 22-pixel title bar, row 1 keeps its default star height and
			// takes all remaining space for the chart, and row 2 is fixed at 1 pixel.
			set_grid_column_row(middle_grid, 1,3);

			var title_border = new Border { Child = title_panel };
			title_panel.Margin = new Thickness(0, 0, 3, 0);
			title_border.BorderThickness = new Thickness(0, 0, 0, 1);
			title_border.SetBorderBrushKey("Brush.Border");

			middle_grid.Children.Add(title_border);
			middle_grid.Children.Add(m_chart);
			// No row is set for the help text, so it starts in row 0. The first click on the help
			// icon moves it into row 1, where it replaces the chart. It is collapsed further down
			// so that it never covers the title before that click.
			middle_grid.Children.Add(m_help_text);
			Grid.SetRow(title_border, 0);
			Grid.SetRow(m_chart, 1);

			middle_grid.RowDefinitions[0].Height = new GridLength(22, GridUnitType.Pixel);
			middle_grid.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Pixel);
			var right_border = new Border();
			m_grid.Children.Add(right_border);
			Grid.SetColumn(right_border, 1);
			// A zero width together with zero border thickness means this column takes no space at
			// all.
			m_grid.ColumnDefinitions[1].Width = new GridLength(0);
			right_border.BorderThickness = new Thickness(0, 0, 0, 0);
			right_border.SetBorderBrushKey("bk_label_ground_brush");

			DockPanel.SetDock(right_border, Dock.Right);

			this.title_panel.Height = 22;
			// This must exist before the init_ call below, because each init_ method adds its
			// legend DockPanel into m_panel_right.
			this.m_panel_right = new DockPanel();

			var label_help = new Label { Focusable = false, Width = 17, Height = 17 };
			label_help.Content = new WeldalioIcon("DrawingGroup.About");
			this.m_help_text.TextWrapping = TextWrapping.Wrap;
			this.m_help_text.SetBackgroundKey("bk_label_ground_brush");
			this.m_help_text.IsReadOnly = true;
			this.m_help_text.BorderThickness = new Thickness(0, 0, 0, 0);
			// Each click toggles between the help text and the chart in the same row, and it
			// always collapses one of them so the two are never shown together.
			label_help.MouseLeftButtonDown += (sender, e) =>
			{
				Grid.SetRow(this.m_help_text, 1);
				if (m_help_text.Visibility != Visibility.Visible)
				{
					// UpdateLayout forces a synchronous layout pass before the help text is made
					// visible.
					this.UpdateLayout();
					m_help_text.Visibility = Visibility.Visible;
					m_chart.Visibility = Visibility.Collapsed;
				}
				else
				{
					m_help_text.Visibility = Visibility.Collapsed;
					m_chart.Visibility = Visibility.Visible;
				}
			};
			m_help_text.Visibility = Visibility.Collapsed;

			// Exactly one init_ method runs. It fills m_label_left, m_help_text and the legend,
			// and sets the chart's family, security and group.
			if (type == panmian_type.strength)
				this.init_strength();
			else if (type == panmian_type.invest)
				this.init_invest();
			else if (type == panmian_type.money_effect)
				this.init_money_effect();
			else if (type == panmian_type.offshore_funds)
				this.init_offshore_funds();

			// Insertion order sets the docking order: caption, then help icon on the left, then
			// the legend on the right. LastChildFill is false, so the legend keeps its natural
			// width instead of stretching across the gap.
			this.title_panel.Children.Add(m_label_left);
			title_panel.Children.Add(label_help);
			title_panel.Children.Add(m_panel_right);
			DockPanel.SetDock(m_label_left, Dock.Left);
			DockPanel.SetDock(label_help, Dock.Left);

			DockPanel.SetDock(m_panel_right, Dock.Right);
			this.title_panel.LastChildFill = false;
			this.m_label_left.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			this.m_panel_right.VerticalAlignment = System.Windows.VerticalAlignment.Center;

			// From here on, theme changes call ReceiveWeakEvent on this instance.
			ThemeColorEventMananger.AddListener(Theme.current, this);

			// Counts the fast ticks since the panel last became visible. It is shared by the
			// visibility handler, which resets it, and the tick handler, which advances it.
			int ui_count = 0;
			// The four-argument TimeSpan is days, hours, minutes, seconds, so the UI timer starts
			// at 1 second and the request timer at 1 minute.
			update_ui_timer.Interval = new TimeSpan(0,0,0,1);
			request_timer.Interval = new TimeSpan(0,0,1,0);
			// On show, both timers are stopped and restarted with a fresh back-off, and the
			// counters are filled at once rather than after the first tick. The request timer is
			// started only for strength and invest, so the other two types rely on the UI timer
			// alone.
			this.IsVisibleChanged += (sender, e) =>
			{
				if ((bool)e.NewValue)
				{
					update_ui_timer.Stop();
					request_timer.Stop();
					ui_count = 0;
					update_ui_timer.Interval = new TimeSpan(0, 0, 0, 1);
					update_ui_timer.Start();
					if (type == panmian_type.strength)
					{
						request_timer.Start();
						// Expects at least three fields, for example "35|4|12", which shows 35 up,
						// 4 down and 12 in m_text_white. Unlike update_ui, the -1 and empty-field
						// cases are not special here.
						var data = (m_chart as IChartGroupConfigurable).series_last_point_value;
						var strings = data.Split('|');
						this.m_text_up.Text = strings[0];
						this.m_text_down.Text = strings[1];
						this.m_text_white.Text = strings[2];
					}
					else if (type == panmian_type.offshore_funds)
					{
						var data = (m_chart as IChartGroupConfigurable).series_last_point_value;
						var strings = data.Split('|');
						// Two fields with the 亿 unit appended, for example "12.5|-3.2", which
						// becomes "12.5亿" and "-3.2亿".
						this.m_text_up.Text = strings[0] + "亿";
						this.m_text_down.Text = strings[1] + "亿";
					}
					else if (type == panmian_type.invest)
					{
						request_timer.Start();
						var data = (m_chart as IChartGroupConfigurable).series_last_point_value;
						var strings = data.Split('|');
						// With fewer than three fields the handler returns and the previous
						// counter text stays. The timers have already been started by this point.
						if (strings.Length < 3) return;
						this.m_text_up.Text = strings[0];
						this.m_text_down.Text = strings[1];
						this.m_text_ping.Text = strings[2];
					}
					else if (type == panmian_type.money_effect)
					{
						var data = (m_chart as IChartGroupConfigurable).series_last_point_value;
						var number = Convert.ToDouble(data);
						if (number <= -1000)
						{
							this.m_text_down.Text = "0%";
						}
						else this.m_text_down.Text = (number * 100).ToString("F2") + "%";
					}
				}
				else
				{
					// Resetting the count and the interval here means the next show starts again
					// at one-second ticks.
					ui_count = 0;
					update_ui_timer.Interval = new TimeSpan(0, 0, 0, 1);
					update_ui_timer.Stop();
					request_timer.Stop();
				}

			};

			this.SizeChanged += (sender, e) =>
			{
				// The 30-pixel offset leaves room for the border and margins. A panel narrower
				// than 30 pixels gives the help text no width.
				this.m_help_text.Width = Math.Max(0, e.NewSize.Width - 30);
			};
			// Back-off: the first six ticks raise ui_count from 0 to 6 at one-second spacing. The
			// seventh tick sees 6 > 5 and switches to 10 seconds, and later ticks keep 10 seconds.
			// Every tick, fast or slow, calls update_ui.
			update_ui_timer.Tick += (sender, e) =>
			{
				if (ui_count > 5)
				{
					update_ui_timer.Interval = new TimeSpan(0, 0, 0, 10);
				}
				else
				{
					ui_count++;
				}
				update_ui(type);
			};
			// Once a minute, restarts the data feeds of the chart group's visible charts through
			// start_chart.
			request_timer.Tick += (sender, e) =>
			{
				this.start_chart(m_chart as chart_group_Widget);
			};
		}

		/// <summary>
		/// Reads the chart's latest point string and formats it for the type. Each branch leaves
		/// the previous text unchanged when its guard rejects the data.
		/// </summary>
		private void update_ui(panmian_type type)
		{
			if (type == panmian_type.strength)
			{
				var data = (m_chart as IChartGroupConfigurable).series_last_point_value;
				var strings = data.Split('|');
				// "-1|-1|-1" is shown as three zeros. Otherwise all three fields must be
				// non-empty, so "35||12" leaves every counter at its old value.
				if (strings[0] == "-1" && strings[1] == "-1" && strings[2] == "-1")
				{
					this.m_text_up.Text = "0";
					this.m_text_down.Text = "0";
					this.m_text_white.Text = "0";
					return;
				}
				if(!string.IsNullOrEmpty(strings[0]) && !string.IsNullOrEmpty(strings[1]) && !string.IsNullOrEmpty(strings[2]))
				{
					this.m_text_up.Text = strings[0];
					this.m_text_down.Text = strings[1];
					this.m_text_white.Text = strings[2];
				}
			}
			else if (type == panmian_type.invest)
			{
				var data = (m_chart as IChartGroupConfigurable).series_last_point_value;
				var strings = data.Split('|');
				// Same three-field rule as on show: with fewer fields nothing is updated.
				if (strings.Length < 3) return;
				this.m_text_up.Text = strings[0];
				this.m_text_down.Text = strings[1];
				this.m_text_ping.Text = strings[2];
			}
			else if (type == panmian_type.money_effect)
			{
				var data = (m_chart as IChartGroupConfigurable).series_last_point_value;
				var number = Convert.ToDouble(data);
				// Same conversion as on show. For example, "-0.012" shows "-1.20%".
				if (number <= -1000)
				{
					this.m_text_down.Text = "0%";
				}
				else this.m_text_down.Text = (number * 100).ToString("F2") + "%";
			}
			else if (type == panmian_type.offshore_funds)
			{
				var data = (m_chart as IChartGroupConfigurable).series_last_point_value;
				var strings = data.Split('|');
				// "-1|-1" shows "0亿" twice. If either field is empty, both counters keep their old
				// text.
				if (strings[0] == "-1" && strings[1] == "-1")
				{
					this.m_text_up.Text = "0亿";
					this.m_text_down.Text = "0亿";
					return;
				}
				if (!string.IsNullOrEmpty(strings[0]) && !string.IsNullOrEmpty(strings[1]))
				{
					this.m_text_up.Text = strings[0] + "亿";
					this.m_text_down.Text = strings[1] + "亿";
				}
			}
		}

		/// <summary>
		/// Discards any existing definitions and adds new ones with the default star sizes, so
		/// callers must set explicit heights or widths only after calling this. With a zero count
		/// the grid is left with no definitions of that kind.
		/// </summary>
		public void set_grid_column_row(Grid grid,int column_count,int row_count)
		{
			grid.RowDefinitions.Clear();
			for (int i = 0; i < row_count; i++)
			{
				RowDefinition rowDefinition = new RowDefinition();
				grid.RowDefinitions.Add(rowDefinition);
			}
			grid.ColumnDefinitions.Clear();
			for (int i = 0; i < column_count; i++)
			{
				ColumnDefinition rowDefinition = new ColumnDefinition();
				grid.ColumnDefinitions.Add(rowDefinition);
			}
		}
		/// <summary>
		/// Reports every event as handled and does not look at managerType, so any manager this
		/// listener is registered with triggers a full brush refresh.
		/// </summary>
		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
		{
			HandleColorProfileChanged(source, e);
			return true;
		}
		/// <summary>
		/// Reapplies palette brushes after a theme change. Everything is first reset to index 15,
		/// then offshore_funds gets indices 4 and 6 again for its two series, and strength and
		/// invest get their fixed red and green counts again.
		/// </summary>
		public void HandleColorProfileChanged(object sender, EventArgs e)
		{
			// The reset covers every legend element any init_ method may use, including ones the
			// current type never adds to the tree, so it does not depend on m_type. m_text_ping is
			// not in the list, so the Orange set by init_invest survives a theme change.
			this.white_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			this.m_text_white.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			this.white_text_right.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			this.up_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			this.up_text_right.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			this.down_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			this.down_text_right.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			this.ping_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			this.ping_text_right.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			// Fill receives a brush object looked up now, not a resource key, so the ellipses only
			// follow a theme change because this handler assigns them again.
			this.ellipse_white.Fill = Theme.ResourceBrush(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			this.m_text_down.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			this.m_text_up.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			this.ellipse_red.Fill = Theme.ResourceBrush(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			this.ellipse_green.Fill = Theme.ResourceBrush(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));

			// Restores the palette indices 4 and 6 that init_offshore_funds gave to the two
			// series, undoing the reset to 15 above.
			if (m_type == panmian_type.offshore_funds)
			{
				ellipse_red.Fill = Theme.ResourceBrush(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(4));
				this.up_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(4));
				this.m_text_up.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(4));
				this.up_text_right.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(4));
				ellipse_green.Fill = Theme.ResourceBrush(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(6));
				this.down_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(6));
				this.m_text_down.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(6));
				this.down_text_right.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(6));
			}
			else if (m_type == panmian_type.strength || m_type == panmian_type.invest)
			{
				// These are fixed brushes, as set in init_strength and init_invest, so they do not
				// change with the theme.
				this.m_text_up.Foreground = Brushes.Red;
				this.m_text_down.Foreground = Brushes.Green;
			}
		}
		/// <summary>
		/// Builds three legend groups docked left in order: white, up, down. Each group is a dot, a
		/// label ending in "(", a counter and ")". The up and down dots are local ellipses with
		/// fixed Red and Green fills, not the ellipse_red and ellipse_green fields.
		/// </summary>
		private void init_strength()
		{
			this.m_label_left.Text = " 强弱评级 ";
			this.m_help_text.Text = "实时提示两市个股涨跌停的数量。涨跌停的数量反应了短期市场的强弱，涨停个股越多，市场越强；反之需警惕市场走弱。";
			this.m_help_text.SetFontSizeKey("FontSize.Smaller");
			var right = new DockPanel();
			m_panel_right.Children.Add(right);
			DockPanel.SetDock(right, Dock.Right);

			// The white dot uses the ellipse_white field so that HandleColorProfileChanged can
			// repaint it.
			ellipse_white.Width = 10;
			ellipse_white.Height = 10;
			ellipse_white.Fill = Theme.ResourceBrush(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			white_text_left.Text = "非一字涨停(";
			white_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			white_text_left.SetFontSizeKey("FontSize.Smallest");

			m_text_white.Text = "0";
			m_text_white.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			m_text_white.SetFontSizeKey("FontSize.Smallest");

			white_text_right.Text = ")";
			white_text_right.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			white_text_right.SetFontSizeKey("FontSize.Smallest");

			right.Children.Add(ellipse_white);
			right.Children.Add(white_text_left);
			right.Children.Add(m_text_white);
			right.Children.Add(white_text_right);

			DockPanel.SetDock(ellipse_white, Dock.Left);
			DockPanel.SetDock(white_text_left, Dock.Left);
			DockPanel.SetDock(m_text_white, Dock.Left);
			DockPanel.SetDock(white_text_right, Dock.Left);

			// Fixed Red fill that no theme change affects.
			var ellipse = new Ellipse { Width = 10, Height = 10 ,Fill = Brushes.Red};
			up_text_left.Text = "涨停(";
			up_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			up_text_left.SetFontSizeKey("FontSize.Smallest");

			m_text_up.Text = "0";
			m_text_up.Foreground = Brushes.Red;
			m_text_up.SetFontSizeKey("FontSize.Smallest");

			up_text_right.Text = ")";
			up_text_right.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			up_text_right.SetFontSizeKey("FontSize.Smallest");
			right.Children.Add(ellipse);
			right.Children.Add(up_text_left);
			right.Children.Add(m_text_up);
			right.Children.Add(up_text_right);

			DockPanel.SetDock(ellipse, Dock.Left);
			DockPanel.SetDock(up_text_left, Dock.Left);
			DockPanel.SetDock(m_text_up, Dock.Left);
			DockPanel.SetDock(up_text_right, Dock.Left);

			// Fixed Green fill, centered in its slot.
			var ellipse2 = new Ellipse { Width = 10, Height = 10, Fill = Brushes.Green, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

			down_text_left.Text = "跌停(";
			down_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			down_text_left.SetFontSizeKey("FontSize.Smallest");

			m_text_down.Text = "0";
			m_text_down.Foreground = Brushes.Green;
			m_text_down.SetFontSizeKey("FontSize.Smallest");

			down_text_right.Text = ")";
			down_text_right.SetFontSizeKey("FontSize.Smallest");
			down_text_right.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			right.Children.Add(ellipse2);
			right.Children.Add(down_text_left);
			right.Children.Add(m_text_down);
			right.Children.Add(down_text_right);

			DockPanel.SetDock(ellipse2, Dock.Left);
			DockPanel.SetDock(down_text_left, Dock.Left);
			DockPanel.SetDock(m_text_down, Dock.Left);
			DockPanel.SetDock(down_text_right, Dock.Left);

			(m_chart as IChartFamilySettable).family = chart_family.广度;
			(m_chart as ISecuritySettable).security = new Weldalio.Sdk.Security(new Market("USHI"), new Code("1A0001"));
			(m_chart as chart_group_Widget).CastGroup = WidgetGroups.Number04;
			// The widget comes from ModuleHost and is configured through interfaces it is expected
			// to implement. A failed as cast yields null, so each of these property sets depends
			// on that cast succeeding.
			m_chart.BorderThickness = new Thickness(0);
			(m_chart as IChartGroupConfigurable).show_tag = false;
			(m_chart as IChartGroupConfigurable).menu_is_show_cross_line = true;
		}
		/// <summary>
		/// Builds two legend groups without brackets, one per connect channel. They use the
		/// ellipse_red and ellipse_green fields with palette indices 4 and 6, the same indices
		/// HandleColorProfileChanged reapplies for this type. The counters show the two
		/// '|'-separated fields with the 亿 unit appended.
		/// </summary>
		private void init_offshore_funds()
		{
			this.m_label_left.Text = " 境外资金 ";
			this.m_help_text.Text = "沪深港通资金流向表明外资对A股的青睐程度。若资金大幅流入，表明外资进场吸纳筹码；反之则表示外资出逃，需保持谨慎。";
			// Only offshore_funds, invest and money_effect set the smallest font key on the
			// caption; strength keeps the initializer's size of 12.
			this.m_label_left.SetFontSizeKey("FontSize.Smallest");
			this.m_help_text.SetFontSizeKey("FontSize.Smaller");
			var right = new DockPanel();
			m_panel_right.Children.Add(right);
			DockPanel.SetDock(right, Dock.Right);

			this.ellipse_red.Width = 10;
			this.ellipse_red.Height = 10;
			this.ellipse_red.Fill = Theme.ResourceBrush(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(4));
			up_text_left.Text = "沪股通 ";
			up_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(4));
			up_text_left.SetFontSizeKey("FontSize.Smallest");

			m_text_up.Text = "0";
			m_text_up.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(4));
			m_text_up.SetFontSizeKey("FontSize.Smallest");
			right.Children.Add(ellipse_red);
			right.Children.Add(up_text_left);
			right.Children.Add(m_text_up);

			DockPanel.SetDock(ellipse_red, Dock.Left);
			DockPanel.SetDock(up_text_left, Dock.Left);
			DockPanel.SetDock(m_text_up, Dock.Left);

			this.ellipse_green.Width = 10;
			this.ellipse_green.Height = 10;
			this.ellipse_green.Fill = Theme.ResourceBrush(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(6));
			this.ellipse_green.HorizontalAlignment = HorizontalAlignment.Center;
			this.ellipse_green.VerticalAlignment = VerticalAlignment.Center;

			down_text_left.Text = "深股通";
			down_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(6));
			down_text_left.SetFontSizeKey("FontSize.Smallest");

			m_text_down.Text = "0";
			m_text_down.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(6));
			m_text_down.SetFontSizeKey("FontSize.Smallest");
			right.Children.Add(ellipse_green);
			right.Children.Add(down_text_left);
			right.Children.Add(m_text_down);

			DockPanel.SetDock(ellipse_green, Dock.Left);
			DockPanel.SetDock(down_text_left, Dock.Left);
			DockPanel.SetDock(m_text_down, Dock.Left);

			(m_chart as IChartFamilySettable).family = chart_family.外资;
			(m_chart as ISecuritySettable).security = new Weldalio.Sdk.Security(new Market("USHI"), new Code("1A0001"));
			(m_chart as chart_group_Widget).CastGroup = WidgetGroups.Number04;
			m_chart.BorderThickness = new Thickness(0);
			(m_chart as IChartGroupConfigurable).show_tag = false;
			(m_chart as IChartGroupConfigurable).menu_is_show_cross_line = true;
		}
		/// <summary>
		/// Builds three legend groups: up, flat and down. The flat group uses a local Orange dot
		/// and an Orange counter, m_text_ping, which receives the third field of the chart value.
		/// Unlike the other types, it does not set menu_is_show_cross_line.
		/// </summary>
		private void init_invest()
		{
			this.m_label_left.Text = " 涨跌统计 ";
			this.m_label_left.SetFontSizeKey("FontSize.Smallest");
			this.m_help_text.Text = "实时提示两市个股涨跌，涨幅大于+5%的数量对于判断市场当日风向有重要作用，涨幅超过5%的数量越多，大盘越安全；反之需谨慎。";
			this.m_help_text.SetFontSizeKey("FontSize.Smaller");
			var right = new DockPanel();
			m_panel_right.Children.Add(right);
			DockPanel.SetDock(right, Dock.Right);

			// Fixed Red fill, as in init_strength.
			var ellipse = new Ellipse { Width = 10, Height = 10, Fill = Brushes.Red };
			up_text_left.Text = "涨(";
			up_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			up_text_left.SetFontSizeKey("FontSize.Smallest");
			m_text_up.Text = "0";
			m_text_up.Foreground = Brushes.Red;
			m_text_up.SetFontSizeKey("FontSize.Smallest");
			up_text_right.Text = ")";
			up_text_right.SetFontSizeKey("FontSize.Smallest");
			up_text_right.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			right.Children.Add(ellipse);
			right.Children.Add(up_text_left);
			right.Children.Add(m_text_up);
			right.Children.Add(up_text_right);

			DockPanel.SetDock(ellipse, Dock.Left);
			DockPanel.SetDock(up_text_left, Dock.Left);
			DockPanel.SetDock(m_text_up, Dock.Left);
			DockPanel.SetDock(up_text_right, Dock.Left);

			// The Orange dot is a local ellipse with no field behind it, so no theme change
			// touches it.
			var ellipse3 = new Ellipse { Width = 10, Height = 10, Fill = Brushes.Orange};
			ping_text_left.Text = "平(";
			ping_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			ping_text_left.SetFontSizeKey("FontSize.Smallest");
			m_text_ping.Text = "0";
			m_text_ping.Foreground = Brushes.Orange;
			m_text_ping.SetFontSizeKey("FontSize.Smallest");
			ping_text_right.Text = ")";
			ping_text_right.SetFontSizeKey("FontSize.Smallest");
			ping_text_right.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			right.Children.Add(ellipse3);
			right.Children.Add(ping_text_left);
			right.Children.Add(m_text_ping);
			right.Children.Add(ping_text_right);

			DockPanel.SetDock(ellipse3, Dock.Left);
			DockPanel.SetDock(ping_text_left, Dock.Left);
			DockPanel.SetDock(m_text_ping, Dock.Left);
			DockPanel.SetDock(ping_text_right, Dock.Left);

			var ellipse2 = new Ellipse { Width = 10, Height = 10, Fill = Brushes.Green,HorizontalAlignment=HorizontalAlignment.Center,VerticalAlignment =  VerticalAlignment.Center};
			down_text_left.Text = "跌(";
			down_text_left.SetFontSizeKey("FontSize.Smallest");
			down_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			m_text_down.Text = "0";
			m_text_down.Foreground = Brushes.Green;
			m_text_down.SetFontSizeKey("FontSize.Smallest");
			down_text_right.Text = ")";
			down_text_right.SetFontSizeKey("FontSize.Smallest");
			down_text_right.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			right.Children.Add(ellipse2);
			right.Children.Add(down_text_left);
			right.Children.Add(m_text_down);
			right.Children.Add(down_text_right);

			DockPanel.SetDock(ellipse2, Dock.Left);
			DockPanel.SetDock(down_text_left, Dock.Left);
			DockPanel.SetDock(m_text_down, Dock.Left);
			DockPanel.SetDock(down_text_right, Dock.Left);

			(m_chart as IChartFamilySettable).family = chart_family.量能;
			(m_chart as ISecuritySettable).security = new Weldalio.Sdk.Security(new Market("USHI"), new Code("1A0001"));
			(m_chart as chart_group_Widget).CastGroup = WidgetGroups.Number04;
			m_chart.BorderThickness = new Thickness(0);
			(m_chart as IChartGroupConfigurable).show_tag = false;
		}
		/// <summary>
		/// Builds a single legend group. m_text_down receives the percentage computed by the
		/// handlers, and m_text_up is not used. The chart gets its own family and a different
		/// security from the other three types.
		/// </summary>
		private void init_money_effect()
		{
			this.m_chart.BorderThickness = new Thickness(0);
			(m_chart as IChartGroupConfigurable).show_tag = false;
			this.m_label_left.Text = " 赚钱效应 ";
			this.m_label_left.SetFontSizeKey("FontSize.Smallest");
			ellipse_white.Width = 10;
			ellipse_white.Height = 10;
			this.ellipse_white.Fill = Theme.ResourceBrush(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			this.ellipse_white.HorizontalAlignment = HorizontalAlignment.Center;
			ellipse_white.VerticalAlignment = VerticalAlignment.Center;
			var right = new DockPanel();
			m_panel_right.Children.Add(right);
			DockPanel.SetDock(right, Dock.Right);

			down_text_left.Text = "昨日涨停表现 ";
			down_text_left.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			down_text_left.SetFontSizeKey("FontSize.Smallest");
			// No font-size key is set on this counter, so it keeps the size of 12 from its field
			// initializer.
			m_text_down.Text = "0";
			m_text_down.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			// Empty, so nothing follows the percentage.
			down_text_right.Text = "";
			down_text_right.SetForegroundKey(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15));
			right.Children.Add(ellipse_white);
			right.Children.Add(down_text_left);
			right.Children.Add(m_text_down);
			right.Children.Add(down_text_right);

			DockPanel.SetDock(ellipse_white, Dock.Left);
			DockPanel.SetDock(down_text_left, Dock.Left);
			DockPanel.SetDock(m_text_down, Dock.Left);
			DockPanel.SetDock(down_text_right, Dock.Left);

			this.m_help_text.Text = "统计昨日涨停股（剔除新股）今日表现。指标反应短期资金追涨后次日收益，当活跃资金短期获得较大收益时，能刺激市场吸引资金；反之则交投下降，市场趋于弱势。";
			this.m_help_text.SetFontSizeKey("FontSize.Smaller");
			(m_chart as IChartFamilySettable).family = chart_family.赚钱效应;
			(m_chart as ISecuritySettable).security = new Weldalio.Sdk.Security(new Market("URFI"), new Code("883900"));
			(m_chart as chart_group_Widget).CastGroup = WidgetGroups.Number04;
			(m_chart as IChartGroupConfigurable).menu_is_show_cross_line = true;
		}

		/// <summary>
		/// For each chart in the group's grid that is currently visible, stops and then restarts
		/// its data feed, which forces a fresh request. Hidden charts are skipped. Every child must
		/// be a ChartWidget for the casts to hold.
		/// </summary>
		public void start_chart(chart_group_Widget chart_group)
		{
			foreach (var chart_Widget in chart_group.chart_grid.Children)
			{
				if (((UIElement)chart_Widget).IsVisible)
				{
					((ChartWidget)chart_Widget).series_pack.StopDataFeed();
					((ChartWidget)chart_Widget).series_pack.StartDataFeed();
				}
			}
		}

		/// <summary>
		/// Stops the feed of every child, visible or not. The typed foreach variable casts each
		/// child to ChartWidget.
		/// </summary>
		public void stop_chart(chart_group_Widget chart_group)
		{

			foreach (ChartWidget chart_Widget in chart_group.chart_grid.Children)
			{
				chart_Widget.series_pack.StopDataFeed();
			}
		}
		/// <summary>
		/// Created in the constructor before the init_ call, which fills it with the legend.
		/// </summary>
		private DockPanel m_panel_right;
		/// <summary>
		/// The title-bar caption, set by each init_ method.
		/// </summary>
		private TextBlock m_label_left = new TextBlock{ FontSize = 12};
		/// <summary>
		/// The counter text blocks. Which field of the chart value each one shows depends on the
		/// type: m_text_up and m_text_down take the first two fields, m_text_white is used only by
		/// strength and m_text_ping only by invest.
		/// </summary>
		private TextBlock m_text_down = new TextBlock { FontSize = 12 };
		private TextBlock m_text_ping = new TextBlock { FontSize = 12 };
		private TextBlock m_text_up = new TextBlock { FontSize = 12 };
		private TextBlock m_text_white = new TextBlock { FontSize = 12 };
		private Grid m_grid = new Grid();
		/// <summary>
		/// Shares row 1 of the chart area with m_chart; the help icon toggles which of the two is
		/// visible.
		/// </summary>
		private TextBox m_help_text = new TextBox { FontSize = 13 };
		private DockPanel title_panel = new DockPanel();

		/// <summary>
		/// Created during field initialization, which runs before the constructor body, so the
		/// init_ methods can configure it.
		/// </summary>
		public Widget m_chart = ModuleHost.GetViewableModule(Weldalio.Sdk.ModuleModel.InternalKeys.ChartGroup).CreateWidget();

		/// <summary>
		/// Stays at bad until the constructor assigns the real type; HandleColorProfileChanged
		/// branches on it.
		/// </summary>
		private panmian_type m_type = panmian_type.bad;
		/// <summary>
		/// DispatcherTimer raises Tick on the dispatcher thread, so both tick handlers can update
		/// the controls directly.
		/// </summary>
		DispatcherTimer request_timer = new DispatcherTimer();
		DispatcherTimer update_ui_timer = new DispatcherTimer();
		/// <summary>
		/// Root scrollable container for the layout grid, placed inside the outer border.
		/// </summary>
		public ScrollViewer scroll_view = new ScrollViewer();
		Object _lock = new object();
		/// <summary>
		/// Legend parts shared by the init_ methods. Their text and colors differ by type; for
		/// example, up_text_left carries a bracketed label for strength and invest but a plain
		/// channel name for offshore_funds.
		/// </summary>
		TextBlock white_text_left = new TextBlock();
		TextBlock white_text_right = new TextBlock();
		TextBlock up_text_left = new TextBlock();
		TextBlock up_text_right = new TextBlock();
		TextBlock down_text_left = new TextBlock();
		TextBlock down_text_right = new TextBlock();
		/// <summary>
		/// Dots kept as fields so HandleColorProfileChanged can repaint them; init_strength and
		/// init_invest use local ellipses instead for their red and green dots.
		/// </summary>
		Ellipse ellipse_white = new Ellipse();
		Ellipse ellipse_red = new Ellipse();
		Ellipse ellipse_green = new Ellipse();
		/// <summary>
		/// Used only by init_invest for the flat group's label and closing bracket.
		/// </summary>
		TextBlock ping_text_left = new TextBlock();
		TextBlock ping_text_right = new TextBlock();
	}
}
