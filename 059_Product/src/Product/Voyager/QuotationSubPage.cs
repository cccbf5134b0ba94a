/*
 * Wraps a chart module in a quotation sub-page and adds its header buttons, bottom tab container
 * and alert bell styling. LoadControlButtonsOnce and LoadBottomButtonsOnce each remove themselves
 * from Loaded once the header panels they need exist, so a later Loaded retries until they do. The
 * left, right, bottom and full-screen buttons show or hide the right grid and bottom container.
 * Right and bottom collapse states are saved as personal_center layout values under page_name and
 * read back on first show, on load and on leaving full screen. Theme changes swap the bell border
 * brush and restart its storyboard, and CreateSubPage maps a layout key to a concrete subclass.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Weldalio.UI.Controls;

namespace Product.Voyager {
	/// <summary>
	/// Receives weak events through IWeekEventListenerNode; MakeRootLayouter registers it for theme
	/// color events, so ForwardWeakEvent gets them only after that call.
	/// </summary>
	public class QuotationSubPage : WeakEventUserControl, IWeekEventListenerNode {
		/// <summary>
		/// Bell border color: Alert when the bell image type is Default, ModuleBackground
		/// otherwise. change_theme_color replaces this instance and registers the new one as
		/// "BorderSolidBrush".
		/// </summary>
		public SolidColorBrush solidBrush = new SolidColorBrush();

		public DockPanel header_doc = new DockPanel {
			LastChildFill = true
		};

		public Widget ChartGridModule;

		public WidgetContainer BottomContainer;

		/// <summary>
		/// Key segment for every saved layout value, as in "layout_set/layout_btn_state/" +
		/// page_name + "/collapsed_button".
		/// </summary>
		public string page_name = string.Empty;

		/// <summary>
		/// Makes HandleIsVisibleChanged apply the saved right-panel collapse only the first time
		/// the page becomes visible.
		/// </summary>
		private bool first_visiable = true;

		/// <summary>
		/// Bottom tab saved while the container is collapsed or in full screen, and selected again
		/// when it is expanded.
		/// </summary>
		public int tab_index;

		public Label right_button;

		public Storyboard Bellstoryboard = new Storyboard();

		public AnimatableBell Bell = new AnimatableBell();

		private Border zx_bottom_panel_br = new Border();

		private Border zx_bottom_right_panel_br = new Border();

		public DockPanel zx_bottom_panel;

		public DockPanel zx_bottom_right_panel;

		public TransparentButton btn_lgt = new TransparentButton {
			Padding = new Thickness(7.0, -2.0, 7.0, 0.0),
			Height = 22.0,
			Content = "论股堂",
			Name = "论股堂",
			Visibility = Visibility.Visible,
			BorderThickness = new Thickness(0.0, 1.0, 0.0, 0.0),
			FontSize = 13.0,
			BorderBrush = Theme.ResourceBrush("Brush.WeldalioTag.HighLightBorder"),
			VerticalAlignment = VerticalAlignment.Stretch
		};

		public Widget security_header;

		private Label left_button;

		protected Label full_screen_button;

		public Grid right_grid = new Grid();

		private SolidColorBrush ModuleSoCoBru;

		private ColorAnimation colorAnm;

		public Label bottom_button;

		protected bool IsFullScreen;

		public List<string> trendindicator;

		public List<string> candleindicator;

		public RecursiveLayouter right_layouter;

		private Border border111 = new Border {
			Name = "border111",
			BorderThickness = new Thickness(1.0)
		};

		public double ChipTopHeight = 58.0;

		private WeldalioIcon img_fullscreen_open;

		private WeldalioIcon img_fullscreen_close;

		/// <summary>
		/// Set by FullScreen so UnFullScreen shows right_button again only if it was visible before
		/// entering full screen.
		/// </summary>
		private Visibility last_right_visibility;

		public Grid tape_grid = new Grid {
			Width = 252.0
		};

		public Grid tape_grid2 = new Grid {
			Width = 252.0
		};

		private WeldalioIcon top_drow = new WeldalioIcon("DrawingGroup.TopPanel");

		private WeldalioIcon bottom_drow = new WeldalioIcon("DrawingGroup.BottomPanel");

		protected Security _security;

		/// <summary>
		/// Besides storing the value, passes it to Bell and picks the border color from the bell's
		/// current image type, using the same rule as HandleBellImageTypeChanged.
		/// </summary>
		public virtual Security security {
			get => _security;
			set {
				_security = value;
				Bell.security = value;
				if (Bell.BellImageType == ImageType.Default) {
					solidBrush.Color = QuickSolidColorBrushes.Alert.Color;
					return;
				}
				solidBrush.Color = QuickSolidColorBrushes.ModuleBackground.Color;
			}
		}

		/// <summary>
		/// Setting true shows the container only if the chart module supports the around container
		/// and it has at least one item. Any other set collapses it, but only after zx_bottom_panel
		/// has been found. ChartGridModule must implement IQuotationChartSet, or the as-cast gives
		/// null and the access throws.
		/// </summary>
		public bool ShowBottomContainer {
			get => BottomContainer.Visibility == Visibility.Visible;
			set {
				bool isArroundContainerSupport = (ChartGridModule as IQuotationChartSet).IsArroundContainerSupport;
				if (value && isArroundContainerSupport && BottomContainer.Items.Count > 0) {
					BottomContainer.Visibility = Visibility.Visible;
					return;
				}
				if (zx_bottom_panel != null) {
					BottomContainer.Visibility = Visibility.Collapsed;
				}
			}
		}

		public QuotationSubPage() {
		}

		/// <summary>
		/// Hides when the sender's text is "true" or "True" (a boxed bool true gives "True") and
		/// shows for anything else. It is ignored in full screen so the full-screen layout stays as
		/// it is. right_layouter must already be set.
		/// </summary>
		private void HandleHideAroundChanged(object sender, EventArgs e) {
			if (!IsFullScreen) {
				if (sender.ToString() == "true" || sender.ToString() == "True") {
					ShowBottomContainer = false;
					if (right_button != null) {
						right_button.Visibility = Visibility.Collapsed;
					}
					right_layouter.Visibility = Visibility.Collapsed;
				}
				else {
					ShowBottomContainer = true;
					if (right_button != null) {
						right_button.Visibility = Visibility.Visible;
					}
					right_layouter.Visibility = Visibility.Visible;
				}
			}
		}

		private void HandleExitFullScreen(object sender, RoutedEventArgs e) {
			if (IsFullScreen) {
				UnFullScreen();
			}
		}

		/// <summary>
		/// Only a change to visible counts, and only the first one; after that the stored
		/// right-panel collapse is not applied here again.
		/// </summary>
		private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
			if ((bool)e.NewValue && first_visiable) {
				if (personal_center.instance.GetLayoutValue(page_name, "collapsed_button").Contains("quotation_page_right_button")) {
					right_grid.Visibility = Visibility.Collapsed;
				}
				first_visiable = false;
			}
		}

		/// <summary>
		/// Both header panels are fetched from BottomContainer.InnerTab only while still null. The
		/// right one gets the bordered btn_lgt on every run, and the Parent check keeps that border
		/// from being added twice.
		/// </summary>
		private void LoadBottomButtonsOnce(object o, RoutedEventArgs e) {
			if (zx_bottom_panel == null) {
				zx_bottom_panel = BottomContainer.InnerTab.GetLeftPanelFromHeader();
			}
			if (zx_bottom_right_panel == null) {
				zx_bottom_right_panel = BottomContainer.InnerTab.GetRightPanelFromHeader();
			}
			if (zx_bottom_right_panel != null) {
				btn_lgt.Height = 22d;
				DockPanel.SetDock(btn_lgt, Dock.Left);
				// With LastChildFill off, the border holding btn_lgt, added last, keeps its own
				// width instead of stretching across the panel.
				zx_bottom_right_panel.LastChildFill = false;
				zx_bottom_right_panel_br.Child = btn_lgt;
				zx_bottom_right_panel_br.BorderThickness = new Thickness(0.0, 0.0, 1.0, 1.0);
				zx_bottom_right_panel_br.BorderBrush = Theme.ResourceBrush("Brush.WeldalioTag.OtherBorder");
				if (zx_bottom_right_panel_br.Parent == null) {
					zx_bottom_right_panel.Children.Add(zx_bottom_right_panel_br);
				}
			}
			if (zx_bottom_panel != null) {
				// Unsubscribing happens only once the left header panel exists; if it is still
				// null the handler stays attached and retries on the next Loaded, but the right
				// panel part above runs again each time and adds the border only once.
				Loaded -= this.LoadBottomButtonsOnce;
				// The bottom button and its two handlers are created only here, after the handler
				// has removed itself, so they are built once.
				bottom_button = Theme.MakeBoolStatusLabel("DrawingGroup.BottomPanel", "DrawingGroup.TopPanel");
				bottom_button.Name = "Quotation_BottomButton";
				bottom_button.BorderThickness = new Thickness(0.0, 0.0, 1.0, 0.0);
				bottom_button.BorderBrush = Theme.ResourceBrush("Brush.WeldalioTag.OtherBorder");
				zx_bottom_panel_br.Child = bottom_button;
				zx_bottom_panel_br.BorderThickness = new Thickness(1.0, 0.0, 0.0, 0.0);
				zx_bottom_panel_br.BorderBrush = Theme.ResourceBrush("Brush.Border");
				zx_bottom_panel.Children.Add(zx_bottom_panel_br);
				// Expanded: saves the tab, hides content, shrinks to the header's height and
				// stores "true". Collapsed: selects the saved tab, shows content at 180 and stores
				// "false".
				bottom_button.MouseLeftButtonDown += delegate {
					if (BottomContainer.IsTagContentVisible()) {
						tab_index = BottomContainer.SelectedIndex;
						BottomContainer.HideTagContent();
						BottomContainer.Height = ((zx_bottom_panel != null) ? zx_bottom_panel.ActualHeight : 26.0);
						BottomContainer.SelectedIndex = -1;
						personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/collapsed_button", "quotation_page_bottom_button", "true");
					}
					else {
						BottomContainer.SelectedIndex = tab_index;
						BottomContainer.ShowTagContent();
						BottomContainer.Height = 180.0;
						personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/collapsed_button", "quotation_page_bottom_button", "false");
					}
				};
				// Keeps the icon in line with the content's visibility whenever the container
				// resizes: bottom_drow while content shows, top_drow while hidden. The reference
				// checks avoid setting Content again.
				BottomContainer.SizeChanged += delegate {
					if (BottomContainer.IsTagContentVisible()) {
						if (bottom_button.Content != bottom_drow) {
							bottom_button.Content = bottom_drow;
						}
					}
					else if (bottom_button.Content != top_drow) {
						bottom_button.Content = top_drow;
					}
				};
			}
			// Runs on every call, even before the bottom button exists, so a stored bottom
			// collapse is applied at load time; the null check covers that case.
			if (personal_center.instance.GetLayoutValue(page_name, "collapsed_button").Contains("quotation_page_bottom_button")) {
				BottomContainer.SelectedIndex = -1;
				BottomContainer.HideTagContent();
				BottomContainer.Height = ((zx_bottom_panel != null) ? zx_bottom_panel.ActualHeight : 26.0);
				if (bottom_button != null) {
					bottom_button.Content = top_drow;
				}
			}
		}

		/// <summary>
		/// Only theme color events do anything; true is returned for every manager type.
		/// </summary>
		bool IWeekEventListenerNode.ForwardWeakEvent(Type managerType, object source, EventArgs e) {
			if (managerType == typeof(ThemeColorEventMananger)) {
				change_theme_color();
			}
			return true;
		}

		/// <summary>
		/// "BorderSolidBrush" must already be registered and colorAnm set before this runs, because
		/// WPF's UnregisterName throws for a name that is not registered. Unregistering first lets
		/// RegisterName take the new brush without a duplicate-name error.
		/// </summary>
		public void change_theme_color() {
			zx_bottom_panel_br.BorderBrush = Theme.ResourceBrush("Brush.Border");
			zx_bottom_right_panel_br.BorderBrush = Theme.ResourceBrush("Brush.WeldalioTag.OtherBorder");
			// Stops the animation before the brush is swapped; it restarts on the new brush only
			// when the bell is in Beep state.
			Bellstoryboard.Stop(this);
			UnregisterName("BorderSolidBrush");
			ModuleSoCoBru = QuickSolidColorBrushes.ModuleBackground;
			// The new brush goes both on border111 and into the name scope, so the storyboard's
			// name target and the visible border are the same object.
			solidBrush = new SolidColorBrush {
				Color = ModuleSoCoBru.Color
			};
			border111.BorderBrush = solidBrush;
			colorAnm.From = ModuleSoCoBru.Color;
			RegisterName("BorderSolidBrush", solidBrush);
			if (Bell.BellImageType == ImageType.Beep) {
				Bellstoryboard.Begin(this, true);
			}
			if (btn_lgt != null) {
				btn_lgt.BorderBrush = Theme.ResourceBrush("Brush.WeldalioTag.HighLightBorder");
			}
			if (bottom_button != null) {
				bottom_button.BorderBrush = Theme.ResourceBrush("Brush.WeldalioTag.OtherBorder");
			}
		}

		/// <summary>
		/// Does nothing, and stays on Loaded, until the chart header has both a left and a right
		/// panel. Right-docked children stack from the right edge in the order added: the right
		/// button is outermost, then the full-screen, tool and drawline buttons going left.
		/// </summary>
		private void LoadControlButtonsOnce(object o, RoutedEventArgs e) {
			IQuotationChartSet iQuotationChartSet = ChartGridModule as IQuotationChartSet;
			DockPanel panelFromHeader = iQuotationChartSet.GetPanelFromHeader(left: true);
			DockPanel panelFromHeader2 = iQuotationChartSet.GetPanelFromHeader(left: false);
			if (panelFromHeader != null && panelFromHeader2 != null) {
				left_button = MakeControlButton_LeftPanel();
				left_button.Name = "Quotation_LeftLayoutButton";
				left_button.Height = 22.0;
				panelFromHeader.Children.Add(left_button);
				// Fixes Width at the measured ActualWidth each time the size changes; the right
				// button below does the same.
				left_button.SizeChanged += delegate {
					left_button.Width = left_button.ActualWidth;
				};
				right_button = MakeControlButton_RightPanel();
				right_button.Height = 22.0;
				right_button.Name = "Quotation_RightLayoutButton";
				panelFromHeader2.Children.Add(right_button);
				DockPanel.SetDock(right_button, Dock.Right);
				right_button.SizeChanged += delegate {
					right_button.Width = right_button.ActualWidth;
				};
				full_screen_button = iQuotationChartSet.fullscreen_button;
				panelFromHeader2.Children.Add(full_screen_button);
				DockPanel.SetDock(full_screen_button, Dock.Right);
				full_screen_button.MouseLeftButtonDown += delegate {
					OnFullScreenButtonDown();
					WeldalioBratenor.Current.SendActionInPage(Weldalio.Sdk.BratenorInputDevice.Mouse, Weldalio.Sdk.BratenorUserInput.Click, Weldalio.Sdk.BratenorBurying.AlwaysExpose, "全部展开");
				};
				// DicPageName records each page that has hooked the main window, so a later run
				// for the same instance adds no second Ctrl+W handler. Each page reacts only while
				// visible: with two pages hooked, only the shown one toggles full screen, and it
				// marks the key handled.
				if (!QuotationSubPageInstance.get_instance().DicPageName.TryGetValue(this, out string value)) {
					Application.Current.MainWindow.PreviewKeyDown += delegate (object sender, KeyEventArgs e1) {
						if (e1.IsKeyPack(Key.W, ModifierKeys.Control) && IsVisible) {
							OnFullScreenButtonDown();
							ChinaMarketL2FullHelp.ChinaMarketL2Full?.Invoke();
							e1.Handled = true;
						}
					};
					QuotationSubPageInstance.get_instance().DicPageName[this] = page_name;
				}
				Button tool_button = iQuotationChartSet.tool_button;
				panelFromHeader2.Children.Add(tool_button);
				DockPanel.SetDock(tool_button, Dock.Right);
				Label drawline_button = iQuotationChartSet.drawline_button;
				panelFromHeader2.Children.Add(drawline_button);
				DockPanel.SetDock(drawline_button, Dock.Right);
				// Off so the last child, drawline_button, is not stretched over the free space.
				panelFromHeader2.LastChildFill = false;
				Loaded -= this.LoadControlButtonsOnce;
			}
		}

		/// <summary>
		/// Each click flips right_grid, passes the new visibility to the chart title bar command,
		/// and stores "true" when the grid ends up collapsed. Example: Visible becomes Collapsed,
		/// value is true, and "true" is saved for quotation_page_right_button.
		/// </summary>
		public virtual Label MakeControlButton_RightPanel() {
			Label label = Theme.MakeBoolStatusLabel("DrawingGroup.RightPanel", "DrawingGroup.LeftPanel");
			label.MouseLeftButtonDown += delegate {
				this.EventMessageNotifyed?.Invoke(MessageType.RightLayoutButtonClick);
				right_grid.Visibility = ((right_grid.Visibility != Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed);
				(ConsoleCommands.chart_titile_bar_command as ConsoleCommand).command.Execute(right_grid.Visibility, Application.Current.MainWindow);
				Weldalio.Sdk.Bratenor.Current.SendAction("", "", "右侧收缩.content", Weldalio.Sdk.Bratenor.input_mode_type.mouse_down, "");
				bool value = right_grid.Visibility != Visibility.Visible;
				personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/collapsed_button", "quotation_page_right_button", value.ToString().ToLower());
			};
			label.Name = "ShowHideRight";
			return label;
		}

		/// <summary>
		/// Raises the same message as a right-button click without changing right_grid or the saved
		/// state.
		/// </summary>
		public void NotifyRightButtonChanged() {
			this.EventMessageNotifyed?.Invoke(MessageType.RightLayoutButtonClick);
		}

		private void OnFullScreenButtonDown() {
			if (IsFullScreen) {
				UnFullScreen();
			}
			else {
				FullScreen();
			}
		}

		/// <summary>
		/// Only raises LeftLayoutButtonClick; visibility and saved state are handled by whoever
		/// listens.
		/// </summary>
		private Label MakeControlButton_LeftPanel() {
			Label label = Theme.MakeBoolStatusLabel("DrawingGroup.LeftPanel", "DrawingGroup.RightPanel");
			label.MouseLeftButtonDown += delegate {
				this.EventMessageNotifyed?.Invoke(MessageType.LeftLayoutButtonClick);
			};
			label.Name = "ShowHideLeft";
			return label;
		}

		/// <summary>
		/// Needs LoadControlButtonsOnce to have succeeded, since left_button, right_button and
		/// full_screen_button are used without null checks. It toggles IsFullScreen rather than
		/// setting it, so callers such as OnFullScreenButtonDown check the flag first.
		/// </summary>
		public void FullScreen() {
			left_button.Visibility = Visibility.Collapsed;
			last_right_visibility = right_button.Visibility;
			right_button.Visibility = Visibility.Collapsed;
			this.EventMessageNotifyed?.Invoke(MessageType.CloseAll);
			right_grid.Visibility = Visibility.Collapsed;
			// Only an expanded container (180) saves its tab. A collapsed one at header height, 26
			// for example, keeps the tab saved when it was collapsed.
			if (BottomContainer.Height >= 100.0) {
				tab_index = BottomContainer.SelectedIndex;
				BottomContainer.SelectedIndex = -1;
			}
			BottomContainer.HideTagContent();
			BottomContainer.Height = 0.0;
			full_screen_button.ToolTip = "退出全屏(Ctrl+W)";
			if (img_fullscreen_close == null) {
				img_fullscreen_close = new WeldalioIcon("DrawingGroup.FullScreenClose") {
					Width = 14.0,
					Height = 14.0
				};
			}
			full_screen_button.Content = img_fullscreen_close;
			IsFullScreen = !IsFullScreen;
			(ConsoleCommands.chart_titile_bar_command as ConsoleCommand).command.Execute(right_grid.Visibility, Application.Current.MainWindow);
		}

		/// <summary>
		/// The left state is read from the SHSZ key, while right and bottom use page_name. A stored
		/// marker keeps its area closed, and the right grid is only ever reopened here, never
		/// collapsed.
		/// </summary>
		public void UnFullScreen() {
			left_button.Visibility = Visibility.Visible;
			if (last_right_visibility == Visibility.Visible) {
				right_button.Visibility = Visibility.Visible;
			}
			string layoutValue = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button");
			string layoutValue2 = personal_center.instance.GetLayoutValue(page_name, "collapsed_button");
			if (!layoutValue.Contains("quotation_page_left_button")) {
				this.EventMessageNotifyed?.Invoke(MessageType.OpenAll);
			}
			if (!layoutValue2.Contains("quotation_page_right_button")) {
				right_grid.Visibility = Visibility.Visible;
			}
			// No bottom marker: reopen at 180 with the saved tab. Marker present: keep only the
			// header height, or 26 if the panel was never found.
			if (!layoutValue2.Contains("quotation_page_bottom_button")) {
				BottomContainer.ShowTagContent();
				BottomContainer.Height = 180.0;
				BottomContainer.SelectedIndex = tab_index;
			}
			else {
				BottomContainer.Height = ((zx_bottom_panel != null) ? zx_bottom_panel.ActualHeight : 26.0);
			}
			full_screen_button.ToolTip = "全屏展开(Ctrl+W)";
			if (img_fullscreen_open == null) {
				img_fullscreen_open = new WeldalioIcon("DrawingGroup.FullScreenOpen") {
					Height = 14.0,
					Width = 14.0
				};
			}
			full_screen_button.Content = img_fullscreen_open;
			IsFullScreen = !IsFullScreen;
			(ConsoleCommands.chart_titile_bar_command as ConsoleCommand).command.Execute(right_grid.Visibility, Application.Current.MainWindow);
		}

		/// <summary>
		/// Besides building a non-edit layouter, sets btn_lgt's text and registers this page for
		/// theme color events, which change_theme_color depends on.
		/// </summary>
		public Weldalio.Sdk.RecursiveLayouter MakeRootLayouter() {
			var recursiveLayouter = new RecursiveLayouter();
			recursiveLayouter.IsEditMode = false;
			UiTextExtension.set_ui_text(btn_lgt, "Product.DiscussChurch");
			ThemeColorEventMananger.AddListener(Theme.current, this);
			return recursiveLayouter;
		}

		/// <summary>
		/// Keys are checked in order and the first match wins. The three NewThreeBoard keys share
		/// one class, and any other key falls through to ChinaMarketStockSubPage.
		/// </summary>
		public static QuotationSubPage CreateSubPage(string Key) {
			if (Key == QuotationLayoutKeys.INDEX) {
				return new ChinaIndexSubPage(Key);
			}
			if (Key == QuotationLayoutKeys.Block) {
				return new BlockSubPage(Key);
			}
			if (Key == QuotationLayoutKeys.YesterdayUpperBlock) {
				return new YesterdayUpperPage(Key);
			}
			if (Key == QuotationLayoutKeys.Fund) {
				return new FundSubPage(Key);
			}
			if (Key == QuotationLayoutKeys.@global) {
				return new GlobalIndexSubPage(Key);
			}
			if (Key == QuotationLayoutKeys.IndexFuture) {
				return new IndexFutureSubPage(Key);
			}
			if (Key == QuotationLayoutKeys.hongkong) {
				return new HongkongSubPage(Key);
			}
			if (Key == QuotationLayoutKeys.USA) {
				return new UsaStockSubPage(Key);
			}
			if (Key == QuotationLayoutKeys.Exchange) {
				return new ExchangeSubPage(Key);
			}
			if (Key == QuotationLayoutKeys.GoldSpot) {
				return new GoldFutureSubPage(Key);
			}
			if (Key == QuotationLayoutKeys.Bonds) {
				return new BondsSubPage(Key);
			}
			if (Key == QuotationLayoutKeys.NewThreeBoard || Key == QuotationLayoutKeys.NewThreeBoardIndex || Key == QuotationLayoutKeys.NewThreeBoardT) {
				return new NewThreeBoardSubPage(Key);
			}
			return new ChinaMarketStockSubPage(Key);
		}

		/// <summary>
		/// These three forward to the chart module and need ChartGridModule to implement
		/// IQuotationChartSet.
		/// </summary>
		public SubPageInfo get_current_page_info() {
			return new SubPageInfo {
				chart_info = (ChartGridModule as IQuotationChartSet).chart_info
			};
		}

		public void set_page_info(SubPageInfo info) {
			(ChartGridModule as IQuotationChartSet).chart_info = info.chart_info;
		}

		public void SetFloatwindowDockgrid(Grid grid) {
			(ChartGridModule as IQuotationChartSet).dock_grid = grid;
		}

		/// <summary>
		/// Expands only a collapsed container and reports whether it did. The saved tab is selected
		/// on the given tabcontrol, and "false" is stored like a bottom-button expand.
		/// </summary>
		public bool set_tag_height(WidgetContainer tabcontrol) {
			if (!BottomContainer.IsTagContentVisible()) {
				tabcontrol.SelectedIndex = tab_index;
				BottomContainer.ShowTagContent();
				BottomContainer.Height = 180.0;
				personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/collapsed_button", "quotation_page_bottom_button", "false");
				return true;
			}
			return false;
		}

		public event EventMessageNotify EventMessageNotifyed;

		/// <summary>
		/// Ignores changes for any security other than the current one, and applies the same color
		/// rule as the security setter.
		/// </summary>
		private void HandleBellImageTypeChanged(Security sec, ImageType _type) {
			if (sec == security) {
				if (_type == ImageType.Default) {
					solidBrush.Color = QuickSolidColorBrushes.Alert.Color;
				}
				else {
					solidBrush.Color = QuickSolidColorBrushes.ModuleBackground.Color;
				}
			}
		}

		/// <summary>
		/// Begun as controllable so that Stop(this), here or in change_theme_color, can halt it.
		/// </summary>
		public void BellFlashingEventHandle(object sender, bool flashing) {
			if (flashing) {
				Bellstoryboard.Begin(this, true);
			}
			else {
				Bellstoryboard.Stop(this);
			}
		}

		/// <summary>
		/// Needs security to be set, since its code is read without a null check; after that it
		/// sends one action through each of the two Bratenor APIs.
		/// </summary>
		private void OnDiscussButtonClick(object sender, RoutedEventArgs e) {
			GltInstance.instance.before_show_glt_client(security.code.ToString());
			Weldalio.Sdk.Bratenor.Current.SendAction("", "", "论股堂.open", Weldalio.Sdk.Bratenor.input_mode_type.mouse_left, "");
			WeldalioBratenor.Current.SendActionInPage(Weldalio.Sdk.BratenorInputDevice.Mouse, Weldalio.Sdk.BratenorUserInput.Click, Weldalio.Sdk.BratenorBurying.AlwaysExpose, "论股堂");
		}

		/// <summary>
		/// Assigns the header's security to itself so its setter runs again with the same value
		/// after the self-stock list changes.
		/// </summary>
		private void HandleSelfStockChanged(SelfStock sender, SelfStockSecuritiesDataPack e) {
			ISecuritySettable securitySettable = security_header as ISecuritySettable;
			securitySettable.security = securitySettable.security;
		}
	}
	/// <summary>
	/// Created on the first get_instance call and shared from then on. Its map holds every page
	/// that has hooked Ctrl+W on the main window.
	/// </summary>
	internal class QuotationSubPageInstance {
		public static QuotationSubPageInstance instance;

		public Dictionary<QuotationSubPage, string> DicPageName = new Dictionary<QuotationSubPage, string>();

		public static QuotationSubPageInstance get_instance() {
			if (instance == null) {
				instance = new QuotationSubPageInstance();
			}
			return instance;
		}
	}
}
