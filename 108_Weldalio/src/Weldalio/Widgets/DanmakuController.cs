/*
 * A WPF widget that lets the user type and send a danmaku (scrolling comment) about the security
 * shown by its host widget, and also passes ad barrages into the same display command. The
 * constructor builds a bottom bar with a settings icon, an input box and a send button. It adds a
 * hover popup for picking a text color, stored under the personal-center key "danmaku/text_color",
 * and a borderless window above the input box that holds quick-send template chips. Sending checks
 * length, a five-second throttle and login, then posts form data off the UI thread; most results
 * come back through the on_reply_handle event to on_handle_reply on the dispatcher. Ad triggers
 * registered in the constructor raise SendBarrage, and that handler builds clickable ad danmaku,
 * but only for Shanghai/Shenzhen A shares.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.PPC;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Widgets.Danmaku.BarrageRules;
using static Weldalio.Sdk.Helpers;
using static Weldalio.Sdk.NewProtocol;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using Level2SettingBox = Weldalio.CompositeControl.Level2SettingBox;
using AdRequester = Weldalio.Common.AdRequester;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Widgets {
	public class DanmakuController : WidgetController {
		#region 自定义变量值定义
		/// <summary>
		/// Host widget. It is cast to ISecuritySettable to read the current security, and its
		/// visual parent is where result tips are shown.
		/// </summary>
		private Widget m_navi;
		private DockPanel panel_color = new DockPanel();
		private StackPanel panel_pop = new StackPanel();
		private Label toggltbtn_text_format = new Label { Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center };
		private DockPanel panel_bottom = new DockPanel();
		/// <summary>
		/// Icon fill is C2 while the color popup is closed and C4 while it is open; every open and
		/// close path switches it.
		/// </summary>
		private WeldalioIcon image_btn_setting = new WeldalioIcon("DrawingGroup.Danmaku.A", BrushKeys.C2, BrushKeys.C4) { SizePattern = IconSizePattern.Size16 };
		private System.Windows.Controls.Primitives.Popup popSetting = new System.Windows.Controls.Primitives.Popup();
		/// <summary>
		/// Floating template window. It is null when none exists, is replaced by each ShowPopWindow
		/// call, and is reset to null when closed on minimize or on losing focus.
		/// </summary>
		private WeldalioWindow m_pop_template_window;
		/// <summary>
		/// Stock templates keyed by the "type" field of the template JSON; ReloadTemplateItems
		/// picks one key from the day's price change.
		/// </summary>
		private Dictionary<string, List<string>> DicStockTemplet = new Dictionary<string, List<string>>();
		private List<string> DicIndexTemplet = new List<string>();
		/// <summary>
		/// LastChildFill is off so the chips line up from the left and the last chip does not
		/// stretch.
		/// </summary>
		private DockPanel panel_template = new DockPanel { LastChildFill = false };
		private const string send_message_post_url = "https://bi.stockhub.example/v1/danmu/";
		/// <summary>
		/// Form body for the send POST: market old id, code, URL-encoded content, color index 0–3,
		/// and the URL-encoded RSA device id in the sign slot.
		/// </summary>
		private const string send_message_url = "marketId={0}&code={1}&content={2}&font={3}&sign={4}";
		private const int send_success = 1;
		private const int send_error = -1;
		public Grid m_bar_panel;
		private Button button_send = new Button();
		/// <summary>
		/// Gate read by on_click_send_button; the button itself is never disabled, so a click on
		/// short text still produces the content-limit tip.
		/// </summary>
		private bool m_is_button_enable;
		private TextBox input_box = new TextBox();
		/// <summary>
		/// Five-second send throttle; its tick clears m_is_send_time_limit and stops the timer.
		/// </summary>
		private DispatcherTimer m_send_time_limit_timer = new DispatcherTimer();
		/// <summary>
		/// Polls the pointer every 100 ms while the color popup is open.
		/// </summary>
		private DispatcherTimer m_mouse_leave_timer = new DispatcherTimer();
		private bool m_is_send_time_limit;
		/// <summary>
		/// True while the placeholder text is in the box, so the placeholder never counts as
		/// sendable content.
		/// </summary>
		private bool m_is_show_limit_tip;
		#endregion
		#region 自定义函数定义
		/// <summary>
		/// msg_code is 1 for success and -1 for failure; msg is the sent text on success, else a
		/// resource key or plain message; code is the server error code, or 0/-1 for local
		/// failures.
		/// </summary>
		public delegate void reply_handle(int msg_code, string msg, int code);
		public event reply_handle on_reply_handle;
		/// <summary>
		/// Example: 4 characters gives false, and 5 characters gives true unless the placeholder
		/// flag is set. The placeholder is longer than 5, so only the flag keeps it from enabling a
		/// send.
		/// </summary>
		private void enable_send_button(string str_text) {
			var text_length = str_text.Length;
			m_is_button_enable = text_length >= 5 && !m_is_show_limit_tip;
		}
		/// <summary>
		/// Walks the DNS entries for the local host name and returns the first IPv4 address (family
		/// name "InterNetwork"). If none matches or the lookup throws, it returns the fixed
		/// default.
		/// </summary>
		public string get_ip() {
			string ip_address = "203.0.113.82";
			try {
				var host = Dns.GetHostEntry(Dns.GetHostName());
				foreach (var ip in host.AddressList) {
					if (ip.AddressFamily.ToString() == "InterNetwork") {
						ip_address = ip.ToString();
						break;
					}
				}
			}
			catch (Exception) {
				ip_address = "203.0.113.82";
			}
			return ip_address;
		}
		#endregion
		/// <summary>
		/// Builds the layout, wires every event, sets the placeholder state, and registers the ad
		/// triggers. Template data is not loaded here; it waits for the first focus of the input
		/// box.
		/// </summary>
		public DanmakuController(Widget navi) : base(navi) {
			m_navi = navi;
			m_bar_panel = new Grid();
			Content = m_bar_panel;
			TextBlock a_text = new TextBlock { Text = "A", TextDecorations = TextDecorations.Underline };
			toggltbtn_text_format.SetBackgroundKey(BrushKeys.Transparent);
			toggltbtn_text_format.Content = image_btn_setting;
			m_bar_panel.RowDefinitions.Clear();
			// One row and one column; the row is fixed to 40 px further down.
			for (int row_index = 0; row_index < 1; row_index++) {
				RowDefinition _row_definition = new RowDefinition();
				m_bar_panel.RowDefinitions.Add(_row_definition);
			}
			m_bar_panel.ColumnDefinitions.Clear();
			for (int col_index = 0; col_index < 1; col_index++) {
				ColumnDefinition _col_definition = new ColumnDefinition();
				m_bar_panel.ColumnDefinitions.Add(_col_definition);
			}
			button_send.SetContentKey("Danmaku.Send");
			input_box.Height = 30;
			button_send.Height = 30;
			button_send.Width = 110;
			InitPanelColor();
			input_box.CharacterCasing = CharacterCasing.Normal;
			m_bar_panel.Children.Add(panel_bottom);
			// Order matters in the DockPanel: the icon docks left by default, the button docks
			// right, and input_box is added last so it fills the remaining width.
			panel_bottom.Children.Add(toggltbtn_text_format);
			panel_bottom.Children.Add(button_send);
			panel_bottom.Children.Add(input_box);
			DockPanel.SetDock(button_send, Dock.Right);
			button_send.Margin = new Thickness(5, 0, 5, 0);
			Grid.SetRow(panel_bottom, 0);
			m_bar_panel.RowDefinitions[0].Height = new GridLength(40, GridUnitType.Pixel);
			m_send_time_limit_timer.Interval = new TimeSpan(0, 0, 5);
			m_send_time_limit_timer.Tick += (sender, args) => {
				m_is_send_time_limit = false;
				m_send_time_limit_timer.Stop();
			};
			m_mouse_leave_timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
			// Closes the popup once the pointer is off both the popup and the icon, even if no
			// MouseLeave fires. If the popup was already closed another way, the timer just stops
			// itself.
			m_mouse_leave_timer.Tick += (sender, args) => {
				if (this.popSetting.IsOpen) {
					if (!IsPointerOverPopupOrIcon()) {
						popSetting.IsOpen = false;
						image_btn_setting.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.C2);
						m_mouse_leave_timer.Stop();
					}
				}
				else {
					m_mouse_leave_timer.Stop();
				}
			};
			// Guests get the guest message box and the event is marked handled, so the popup never
			// opens for them.
			toggltbtn_text_format.MouseEnter += (sender, args) => {
				if (CurrentToken.IsGuest) {
					ShowGuestUserMessageBox();
					args.Handled = true;
					return;
				}
				if (!popSetting.IsOpen) {
					image_btn_setting.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.C4);
					popSetting.IsOpen = true;
					m_mouse_leave_timer.Start();
				}
			};
			panel_pop.SetBackgroundKey(Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F2, OpacityKeys.Opacity7));
			var controls = panel_pop.Children;
			TextBlock text_color = new TextBlock {
				Text = "文字颜色:",
				Margin = new Thickness(16, 11, 16, 11),
				VerticalAlignment = VerticalAlignment.Center,
			};
			controls.Add(text_color);
			panel_pop.Children.Add(panel_color);
			panel_color.Margin = new Thickness(0, 0, 0, 4);
			Border pop_border = new Border {
				BorderThickness = new Thickness(1),
				Child = panel_pop,
			};
			pop_border.SetBorderBrushKey(BrushKeys.L3);
			this.popSetting.Child = pop_border;
			// NaN width lets the popup size itself to the color panel.
			this.popSetting.Width = Double.NaN;
			this.popSetting.AllowsTransparency = true;
			// Placement Top against panel_bottom opens the popup above the whole bar rather than
			// over the icon.
			this.popSetting.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
			this.popSetting.PlacementTarget = panel_bottom; //很关键的
			this.popSetting.StaysOpen = true;
			this.popSetting.IsOpen = false;
			this.popSetting.Focusable = false; //很关键的
			// Leaving the icon does not close the popup while the pointer has moved into it; the
			// popup's own MouseLeave below applies the same test in reverse.
			toggltbtn_text_format.MouseLeave += (sender, args) => {
#pragma warning disable 618
				if (!IsPointerOverPopupOrIcon()) {
					image_btn_setting.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.C2);
					popSetting.IsOpen = false;
				}
			};
			popSetting.MouseLeave += (sender, args) => {
#pragma warning disable 618
				if (!IsPointerOverPopupOrIcon()) {
					image_btn_setting.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.C2);
					popSetting.IsOpen = false;
				}
			};

			button_send.Click += (sender, args) => {
				on_click_send_button();
			};
			// The controller subscribes its own handler, so results raised through
			// Dispatcher.Invoke from the send thread land in on_handle_reply on the UI thread.
			on_reply_handle += (args, err_msg, err_code) => {
				on_handle_reply(args, err_msg, err_code);
			};

			input_box.TextChanged += (sender, args) => {
				string text = input_box.Text;
				enable_send_button(text);
			};

			Application.Current.MainWindow.StateChanged += (sender, args) => {
				// 窗口最小化，关闭模板窗口
				if (m_pop_template_window != null && Application.Current.MainWindow.WindowState == WindowState.Minimized) {
					m_pop_template_window.Close();
					m_pop_template_window.Content = null;
					m_pop_template_window = null;
				}
			};
			// On blur, an empty box gets the placeholder back and is marked as placeholder, which
			// disables sending. The template window is closed and dropped so the next focus
			// creates a fresh one.
			input_box.LostFocus += (sender, args) => {
				if (string.IsNullOrEmpty(input_box.Text)) {
					input_box.Text = "赶快输入弹幕发射吧 biubiubiu～";
					m_is_show_limit_tip = true;
					input_box.SetForegroundKey(BrushKeys.C2);
					enable_send_button(input_box.Text);
				}
				if (m_pop_template_window != null && m_pop_template_window.IsVisible) {
					m_pop_template_window.Close();
					m_pop_template_window.Content = null;
					m_pop_template_window = null;
				}
			};
			
			// Captured flag: the first focus downloads the templates (init_templet ends by
			// building the chips), and later focuses only rebuild the chips for the current price
			// move.
			bool is_input_box_first = true;
			input_box.GotFocus += (sender, args) => {
				if (is_input_box_first) {
					init_templet();
				}
				else { // 更新模板数据
					ReloadTemplateItems();
				}
				// 判断弹框是否已经显示
				if (m_pop_template_window == null || !m_pop_template_window.IsVisible) {
					ShowPopWindow();
				}
				// Clears the placeholder so the user starts typing into an empty box.
				if (m_is_show_limit_tip) {
					input_box.Text = "";
					input_box.SetForegroundKey(BrushKeys.C2);
					m_is_show_limit_tip = false;
				}
				is_input_box_first = false;
			};
			
			input_box.MouseEnter += (sender, args) => { //有可能focus被中断掉，需要再次focus一下
				input_box.Focusable = true;
			};
			
			// Start in placeholder state; this mirrors what LostFocus does for an empty box.
			input_box.Text =  "赶快输入弹幕发射吧 biubiubiu～";
			input_box.SetForegroundKey(BrushKeys.C2);
			m_is_show_limit_tip = true;
			enable_send_button(input_box.Text);
			input_box.VerticalContentAlignment = VerticalAlignment.Center;
			// Enter anywhere inside the controller goes through the same checks as the send
			// button.
			this.PreviewKeyDown += (sender, args) => {
				if (args.Key == Key.Enter) {
					on_click_send_button();
				}
			};
            //广告接入弹幕
            InitAdBarrageRules(new AiTopBottomBarrageTrigger());
            InitAdBarrageRules(new MainStrengthCodeBarrageTrigger());
            DoSubscribeAdOperationInfo();
		}
		// True while the pointer is inside the popup panel, or in the settings icon's column from
		// the popup's top down to the icon's bottom, which spans the gap between the two.
		private bool IsPointerOverPopupOrIcon() {
			var p1 = Mouse.GetPosition(toggltbtn_text_format);
			var p2 = Mouse.GetPosition(panel_pop);
			// Mouse.GetPosition is relative to each element's top-left corner, so a point is
			// inside when 0 <= X < ActualWidth and 0 <= Y < ActualHeight.
			return (p2.X >= 0 && p2.X < panel_pop.ActualWidth && p2.Y >= 0 && p2.Y < panel_pop.ActualHeight) || (p1.X < toggltbtn_text_format.ActualWidth && p1.Y < toggltbtn_text_format.ActualHeight && p1.X >= 0 && p2.Y >= 0);
		}
		/// <summary>
		/// Replaces any existing template window with a new borderless, non-focusable window owned
		/// by the main window. It is as wide as the input box, 46 px high, and shows the shared
		/// panel_template.
		/// </summary>
		private void ShowPopWindow() {
			if (m_pop_template_window != null) {
				// panel_template can have only one parent, so the old window's Content is cleared
				// first; the new window can then take the panel.
				m_pop_template_window.Content = null;
				m_pop_template_window.Close();
			}
			m_pop_template_window = new WeldalioWindow { WindowStyle = WindowStyle.None, AllowsTransparency = true, Focusable = false };
			m_pop_template_window.Width = input_box.ActualWidth;
			m_pop_template_window.Height = 46;
			m_pop_template_window.Owner = Application.Current.MainWindow;
			m_pop_template_window.ShowInTaskbar = false;
			m_pop_template_window.WindowStartupLocation = WindowStartupLocation.Manual;
			m_pop_template_window.Content = panel_template;
			m_pop_template_window.HideCaptionBar();
			// Positioning is deferred to Render priority so the input box has been laid out.
			// Screen pixels are divided by OS.dpi_scale to get device-independent units; for
			// example, an input top at 900 px with scale 1.5 gives 600, minus the height of 46
			// gives a Top of 554.
			Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => {
				try {
					var parentWindow = Window.GetWindow(input_box) as WeldalioWindow;
					if (parentWindow != null) {
						var p1 = input_box.TransformToAncestor(parentWindow).Transform(new Point(0, 0));
						Point p = parentWindow.PointToScreen(p1);
						m_pop_template_window.Left = p.X / OS.dpi_scale;
						m_pop_template_window.Top = p.Y / OS.dpi_scale - m_pop_template_window.Height;
					}
					m_pop_template_window.Show();
					// Focus is requested again for the input box after Show so typing can continue
					// in it.
					if (input_box.IsFocused) {
						input_box.Focus();
					}
				}
				catch (Exception e) {
					// Positioning or Show failures are reported to APM and the window stays
					// unshown.
					StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(DanmakuController), Business = nameof(ShowPopWindow) }, e);
				}
			}));
			// Esc only hides the window. The next ShowPopWindow closes it and shows a new one.
			m_pop_template_window.EscCloseWindowEvent += (sender1, e1) => {
				m_pop_template_window.Hide();
			};
		}
		/// <summary>
		/// Downloads the template JSON array, in which each item has content, stockType and type.
		/// stockType "1" entries go into DicStockTemplet under their type, "2" entries go into
		/// DicIndexTemplet, and any other value is ignored. A malformed item is logged and skipped,
		/// while a malformed document is logged and leaves both collections unchanged.
		/// </summary>
		private async void init_templet() {
			string template_result = await Globals.HttpGetStringAsync("http://bi.stockhub.example/danmu/template.json");
			try {
				using JsonDocument doc = JsonDocument.Parse(template_result);
				JsonElement root = doc.RootElement;
				var array = root.EnumerateArray();
				foreach (var item in array) {
					try {
						string content = item.GetProperty("content").ToString();
						var stockType = item.GetProperty("stockType").ToString(); // 1 股票适用
						if (stockType == "1") {
							var type = item.GetProperty("type").ToString();
							// Appends to an existing bucket or starts a new one; the indexer write
							// below is what stores a new list.
							if (DicStockTemplet.TryGetValue(type, out var contentList)) {
								contentList.Add(content);
							}
							else {
								contentList = new List<string>();
								contentList.Add(content);
							}
							DicStockTemplet[type] = contentList;
						}
						else if (stockType == "2") {
							DicIndexTemplet.Add(content);
						}
					}
					catch (Exception e) {
						StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(DanmakuController), Business = nameof(init_templet) }, e);
					}
				}
			}
			catch (Exception e) {
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(DanmakuController), Business = nameof(init_templet) }, e);
			}

			
			
			panel_template.SetBackgroundKey(BrushKeys.F2);
			
			// These handlers are attached once, because this method runs only on the first focus.
			// They keep the template window's width and position locked to the input box when it
			// resizes or the main window moves, using the same DPI math as ShowPopWindow.
			WeldalioWindow main_window = Window.GetWindow(input_box) as WeldalioWindow;
			if (main_window != null) {
				input_box.SizeChanged += (sender, e) => {
					// 更新悬浮框的大小与位置
					if (input_box.ActualWidth > 0 && m_pop_template_window != null) {
						m_pop_template_window.Width = input_box.ActualWidth;
						try {
							var p1 = input_box.TransformToAncestor(main_window).Transform(new Point(0, 0));
							Point p = main_window.PointToScreen(p1);
							m_pop_template_window.Left = p.X / OS.dpi_scale;
							m_pop_template_window.Top = p.Y / OS.dpi_scale - m_pop_template_window.Height;
						} catch {
							// ignore
						}
					}
				};

				main_window.LocationChanged += (sender, e) => {
					// 更新悬浮框的位置
					if (input_box.ActualWidth > 0 && m_pop_template_window != null) {
						m_pop_template_window.Width = input_box.ActualWidth;
						try {
							var p1 = input_box.TransformToAncestor(main_window).Transform(new Point(0, 0));
							Point p = main_window.PointToScreen(p1);
							m_pop_template_window.Left = p.X / OS.dpi_scale;
							m_pop_template_window.Top = p.Y / OS.dpi_scale - m_pop_template_window.Height;
						} catch {
							// ignore
						}
					}
				};
			}

			// 加载tag
			ReloadTemplateItems();
		}
		/// <summary>
		/// Rebuilds the chips from scratch. Index markets use DicIndexTemplet, seeded with three
		/// defaults when it is empty. Other securities await a realtime quote and choose a stock
		/// bucket from the percent change against the previous close. Quote or lookup failures are
		/// logged and leave the panel empty.
		/// </summary>
		private async void ReloadTemplateItems() {
			panel_template.Children.Clear();
			Weldalio.Core.Security security = ((ISecuritySettable)m_navi).Security;
			if (security.Market == Markets.ShanghaiIndex || security.Market == Markets.ShenzhenIndex || security.Market == Markets.UZZI) {
				int i = 0;
				if (DicIndexTemplet.Count == 0) {
					DicIndexTemplet.Add("小散们，有人吗？");
					DicIndexTemplet.Add("追高毁一生，低吸富三代");
					DicIndexTemplet.Add("价值投资，风险可控");
				}
				foreach (var contentinfo in DicIndexTemplet) {
					BorderText addBorder = new BorderText {
						CornerRadius = new CornerRadius(4),
						Height = 28,
						BorderThickness = new Thickness(1),
						Margin = i == DicIndexTemplet.Count - 1 ? new Thickness(10, 8, 8, 8) : new Thickness(10, 8, 2, 8),
					};
					addBorder.SetBorderBrushKey(BrushKeys.L2);
					addBorder.SetBackgroundKey(BrushKeys.F1);
					// Chips react to hover and press; MouseDown is what sends the chip text.
					addBorder.MouseEnter += AddControlMouseEnter;
					addBorder.MouseLeave += AddControlMouseLeave;
					addBorder.MouseDown += AddControlMouseDown;
					addBorder.MouseUp += AddControlMouseUp;
					TextBlock text = new TextBlock {
						Text = contentinfo,
						Margin = new Thickness(8, 1, 8, 4),
					};
					addBorder.Child = text;
					i++;
					panel_template.Children.Add(addBorder);
				}
			}
			else {
				// 获取股票信息
				IEnumerable<Core.Protocols.DataResponseV2> responses = await NewProtocol.DataCenter.RequestRealtimeV2(security, new QuoteField[] { QuoteFields.prev_close, QuoteFields.latest });
				Core.RealtimeReplyData realtime_reply_data = new Core.RealtimeReplyData(responses);
				responses.Reset();
				try {
					double last_price = realtime_reply_data.data[security][QuoteFields.prev_close].ValueAsDouble();
					// Percent change: prev_close 10.00 and latest 10.60 give (10.60 - 10) / 10 *
					// 100 = 6, which is the bullish bucket. Above 9 is limit-up, 5 to 9 inclusive
					// is bullish, -9 or below is limit-down, above -9 up to -5 is bearish, and
					// anything else, NaN included, is normal.
					double range = (realtime_reply_data.data[security][QuoteFields.latest].ValueAsDouble() - last_price) / last_price * 100;
					string key = "常规";
					if (range > 9) {
						key = "涨停";
					}
					else if (range >= 5) {
						key = "看涨";
					}
					else if (range <= -9) {
						key = "跌停";
					}
					else if (range <= -5) {
						key = "看跌";
					}
					// A bucket missing from the downloaded data is filled with three default texts
					// and kept for later reloads.
					if (!DicStockTemplet.ContainsKey(key)) {
						DicStockTemplet.Add(key, new List<string> { "小散们，有人吗？", "追高毁一生，低吸富三代", "价值投资，风险可控" });
					}
					int i = 0;
					foreach (var contentinfo in DicStockTemplet[key]) {
						BorderText addBorder = new BorderText {
							CornerRadius = new CornerRadius(4),
							Height = 28,
							BorderThickness = new Thickness(1),
							Margin = i == DicStockTemplet[key].Count - 1 ? new Thickness(10, 8, 8, 8) : new Thickness(10, 8, 2, 8),
						};
						addBorder.SetBorderBrushKey(BrushKeys.L2);
						addBorder.SetBackgroundKey(BrushKeys.F1);
						addBorder.MouseEnter += AddControlMouseEnter;
						addBorder.MouseLeave += AddControlMouseLeave;
						addBorder.MouseDown += AddControlMouseDown;
						addBorder.MouseUp += AddControlMouseUp;
						TextBlock text = new TextBlock {
							Text = contentinfo,
							Margin = new Thickness(8, 1, 8, 4),
						};
						addBorder.Child = text;
						i++;
						panel_template.Children.Add(addBorder);
					}
				}
				catch (Exception e) {
					StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(DanmakuController), Business = nameof(ReloadTemplateItems) }, e);
				}
			}
		}
		/// <summary>
		/// Chip hover: background F3 with border L2; MouseLeave and MouseUp restore F1 and F3
		/// respectively.
		/// </summary>
		public void AddControlMouseEnter(object sender, EventArgs e) {
			(sender as BorderText).SetBorderBrushKey(BrushKeys.L2);
			(sender as BorderText).SetBackgroundKey(BrushKeys.F3);
		}
		public void AddControlMouseLeave(object sender, EventArgs e) {
			(sender as BorderText).SetBorderBrushKey(BrushKeys.L2);
			(sender as BorderText).SetBackgroundKey(BrushKeys.F1);
		}
		/// <summary>
		/// Pressed styling is T3/L3. The chip text is copied into the input box and sent through
		/// the full send path, so the 5-character minimum and the 5-second throttle also apply to
		/// chips. on_click_send_button reads the text synchronously, so clearing the box afterwards
		/// does not change what is sent.
		/// </summary>
		public void AddControlMouseDown(object sender, EventArgs e) {
			(sender as BorderText).SetBorderBrushKey(BrushKeys.L2);
			(sender as BorderText).SetBackgroundKey(BrushKeys.F3);
			(sender as BorderText).SetBorderBrushKey(BrushKeys.L3);
			(sender as BorderText).SetBackgroundKey(BrushKeys.T3);
			var textBlock = (sender as BorderText).Child as TextBlock;
			if (textBlock != null) {
				input_box.Text = textBlock.Text;
				on_click_send_button();
				string danmu_color_local_type = personal_center.instance.GetValue("danmaku/text_color");
				WeldalioBratenor.Current.SendActionInPage(24917, Weldalio.Sdk.BratenorInputDevice.None, Weldalio.Sdk.BratenorUserInput.None, Weldalio.Sdk.BratenorBurying.None, "弹幕", "模板发射", danmu_color_local_type);
				input_box.Text = "";
			}
		}
		public void AddControlMouseUp(object sender, EventArgs e) {
			(sender as BorderText).SetBorderBrushKey(BrushKeys.L2);
			(sender as BorderText).SetBackgroundKey(BrushKeys.F3);
		}
		/// <summary>
		/// Builds four color buttons with indices 0 (gray), 1 (red), 2 (green) and 3 (VIP
		/// gradient). A stored value of "1", "2" or "3" checks that button; anything else,
		/// including an empty or missing value, checks button 0. The index written back on click is
		/// the same string later sent as the font field.
		/// </summary>
		private void InitPanelColor() {
			panel_color.Children.Clear();
			string danmu_color_local_type = personal_center.instance.GetValue("danmaku/text_color");
			for (int i = 0; i < 4; i++) {
				var border_brush_key = BrushKeys.Gray8;
				if (i == 0) border_brush_key = BrushKeys.Gray8;
				else if (i == 1) border_brush_key = BrushKeys.Red6;
				else if (i == 2) border_brush_key = BrushKeys.Green6;
				else if (i == 3)
					border_brush_key = "Gradient.Danmu.VIP";
				CircleToggleButton border = new CircleToggleButton(26, border_brush_key, i) { ClipToBounds = true, Margin = new Thickness(16, 0, 16, 10), BorderThickness = ThickNessHelper.zero };
				if (danmu_color_local_type == "1") {
					if (i == 1) {
						border.IsChecked = true;
					}
				}
				else if (danmu_color_local_type == "2") {
					if (i == 2) {
						border.IsChecked = true;
					}
				}
				else if (danmu_color_local_type == "3") {
					if (i == 3) {
						border.IsChecked = true;
					}
				}
				else {
					if (i == 0) {
						border.IsChecked = true;
					}
				}
				// On the VIP button's first visibility, non-Level-2 users get a PreviewMouseDown
				// handler that opens the Level-2 dialog and marks the event handled, so the
				// selecting MouseDown never runs. The check happens only once per button.
				if (i == 3) {
					bool is_first_load = true;
					border.IsVisibleChanged += (s1, e1) => {
						if ((bool)e1.NewValue && is_first_load) {
							if (!CurrentToken.AuthPassport.IsLevel2()) {
								border.PreviewMouseDown += (s2, e2) => {
									ShowLevel2ServieceDialog(true);
									e2.Handled = true;
								};
							}
							is_first_load = false;
						}
					};
				}
				// Makes the selection exclusive: only the clicked button stays checked, and its
				// index is persisted and logged.
				border.MouseDown += (sender, e) => {
					foreach (var temp in panel_color.Children) {
						if (temp is CircleToggleButton) {
							var widget_temp = temp as CircleToggleButton;
							if ((object)widget_temp == border) {
								widget_temp.IsChecked = true;
								personal_center.instance.SetValue("danmaku/text_color", widget_temp.index.ToString(), true);
								WeldalioBratenor.Current.SendActionInPage(24924, Weldalio.Sdk.BratenorInputDevice.None, Weldalio.Sdk.BratenorUserInput.None, Weldalio.Sdk.BratenorBurying.None, "弹幕", "设置", "颜色" + widget_temp.index.ToString());
							}
							else {
								widget_temp.IsChecked = false;
							}
						}
					}
				};
				// Hover shows a 1 px border only on unchecked buttons; a checked button keeps its
				// look.
				border.MouseEnter += (sender, e) => {
					if (border.IsChecked) return;
					border.BorderThickness = new Thickness(1);
				};
				border.MouseLeave += (sender, e) => {
					if (border.IsChecked) return;
					border.BorderThickness = ThickNessHelper.zero;
				};
				panel_color.Children.Add(border);
			}
		}
		/// <summary>
		/// Guests get the guest message box instead. Others get a modal 485×398 dialog centered on
		/// the main window; when autoUpdate is set, HandleUpdateLevelPermision runs before display.
		/// ShowDialog blocks until the user closes it.
		/// </summary>
		public static void ShowLevel2ServieceDialog(bool autoUpdate = false) {
			if (CurrentToken.IsGuest) {
				ShowGuestUserMessageBox();
				return;
			}
			Level2SettingBox setting_box = new Level2SettingBox();
			WeldalioWindow level2_settings_window = new WeldalioWindow {
				Content = setting_box,
				Owner = Application.Current.MainWindow,
				Width = 485,
				Height = 398,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				ResizeMode = ResizeMode.NoResize,
				ShowInTaskbar = false,
			};
			level2_settings_window.HideMaxAndMinBtn();
			if (autoUpdate) {
				setting_box.HandleUpdateLevelPermision();
			}
			setting_box.BuyL2Button.Click += (sender, e) => {
				WeldalioBratenor.Current.SendActionAnywhere(24949, PageNames.QuotationPage, Weldalio.Sdk.BratenorInputDevice.None, Weldalio.Sdk.BratenorUserInput.None, Weldalio.Sdk.BratenorBurying.None, "弹幕", "L2购买");
			};
			level2_settings_window.Focus();
			level2_settings_window.Loaded += (sender2, e2) => {
				level2_settings_window.SetTitleContent("level-2服务");
				level2_settings_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
			};
			WeldalioBratenor.Current.SendActionAnywhere(24907, PageNames.QuotationPage, Weldalio.Sdk.BratenorInputDevice.None, Weldalio.Sdk.BratenorUserInput.None, Weldalio.Sdk.BratenorBurying.None, "弹幕", "L2弹窗");
			level2_settings_window.ShowDialog();
		}
		/// <summary>
		/// Checks run in this order: content gate, throttle, missing token, guest. Each local
		/// failure raises on_reply_handle synchronously at Send priority with a resource key. Text
		/// is cut to 200 characters, so 250 characters sends the first 200. Markets outside the
		/// listed set do nothing and do not start the throttle.
		/// </summary>
		public void on_click_send_button() {
			if (!m_is_button_enable) {
				Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, -1, "Danmaku.ContentLimit", 0);
				return;
			}
			if (m_is_send_time_limit) {
				Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, -1, "Danmaku.FrequencyLimit", 0);
				return;
			}
			if (CurrentToken == null) {
				return;
			}
			if (CurrentToken.IsGuest) {
				if (m_pop_template_window != null && m_pop_template_window.IsVisible) {
					m_pop_template_window.Hide();
				}
				ShowGuestUserMessageBox();
				return;
			}
			string str_content = input_box.Text;
			if (str_content.Length > 200) {
				str_content = str_content.Substring(0, 200);
			}
			Weldalio.Core.Security security = ((ISecuritySettable)m_navi).Security;
			if (security.Market == Markets.ShanghaiStockA || security.Market == Markets.ShenzhenStockA || security.Market == Markets.ShanghaiIndex || security.Market == Markets.ShenzhenIndex || security.Market == Markets.ShanghaiRisk || security.Market == Markets.UZZI || security.Market == Markets.QuitArrange) {
				// The worker thread stays off the UI thread only until the first await.
				// Continuations run without the dispatcher, which is why every UI step in
				// thread_send_message goes through Dispatcher.
				Thread send_thread = new Thread(new ParameterizedThreadStart(thread_send_message));
				send_thread.Start(str_content);
				// The throttle starts as soon as a send is dispatched, whatever its outcome.
				// Stopping and restarting guarantees a full 5 seconds from this send.
				m_is_send_time_limit = true;
				m_send_time_limit_timer.Stop();
				m_send_time_limit_timer.Start();
			}
		}
		/// <summary>
		/// Posts the danmaku with the official-site cookie and maps the server's errorCode to a
		/// reply. An empty cookie fails at once.
		/// </summary>
		public async void thread_send_message(object obj) {
			string str_content = obj.ToString();
			var oldSiteCookie = CookieManager.GetOfficialSiteCookie(); // 换取原站cookie
			if (string.IsNullOrEmpty(oldSiteCookie)) {
				Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, -1, "获取cookie为空", 0);
				return;
			}
			var cookie = oldSiteCookie;
			Weldalio.Core.Security security = ((ISecuritySettable)m_navi).Security;
			string danmu_color_local_type = personal_center.instance.GetValue("danmaku/text_color");
			// Any stored color other than "0" through "3" is sent as "0"; on_handle_reply uses the
			// same rule.
			if (string.IsNullOrEmpty(danmu_color_local_type) || (danmu_color_local_type != "0" && danmu_color_local_type != "1" && danmu_color_local_type != "2" && danmu_color_local_type != "3")) danmu_color_local_type = "0";
			string _content = HttpUtility.UrlEncode(str_content);
			string _imei = HttpUtility.UrlEncode(SystemInfosHelper.GetRSAiMEI());
			string sz_post_params = string.Format(send_message_url, security.Market.Info.OldID, security.Code, _content, danmu_color_local_type, _imei);
			// 判断是post请求
			var content = new ByteArrayContent(Encoding.UTF8.GetBytes(sz_post_params));
			content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
			HttpResponseMessage? response = await Globals.HttpPostStringAsync(send_message_post_url, content, cookie);
			try {
				if (response != null) {
					var responseContent = await response.Content.ReadAsStringAsync();
					if (!string.IsNullOrEmpty(responseContent)) {
						try {
							using JsonDocument doc = JsonDocument.Parse(responseContent);
							JsonElement root = doc.RootElement;
							JsonElement errorCode = root.GetProperty("errorCode");
							string strErrorCode = errorCode.ToString();
							// A non-numeric errorCode or a missing property throws here. The
							// exception is logged, and control falls through to the generic
							// failure below.
							int intStrErrorCode = Convert.ToInt32(strErrorCode);
							var errorMsg = root.GetProperty("errorMsg");
							var strErrorMsg = errorMsg.ToString() ?? "";
							// Code 0 means success; -107, -12, -89 and -101 mean non-compliant
							// content; -88 means unsupported overseas; anything else is a send
							// failure carrying the code. -16 and -99 open web windows on the UI
							// thread and raise no reply, so no tip is shown for them.
							if (strErrorCode == "0") { //成功
								Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, 1, str_content, 0);
								return;
							}
							else if (strErrorCode == "-107" || strErrorCode == "-12" || strErrorCode == "-89" || strErrorCode == "-101") { // 违规
								Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, -1, "Danmaku.NoCompliance", intStrErrorCode);
								return;
							}
							else if (strErrorCode == "-16") { // 禁言
								await Dispatcher.BeginInvoke(new Action(() => {
									WebWindowControl.OpenWebWindow(WebKeys.AccountState, "https://erup.stockhub.example/platform/stockcommentsfront/html/toast.html?type=5", "申诉解禁", 380, 200)?.Show();
								}));
								return;
							}
							else if (strErrorCode == "-88") { // web端海外用户接口调用不支持
								Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, -1, "Danmaku.OverseaNoSupport", intStrErrorCode);
								return;
							}
							else if (strErrorCode == "-99") { // 必须绑定手机号后，才能发送
								await Dispatcher.BeginInvoke(new Action(() => {
									WebWindowControl.OpenWebWindow(WebKeys.BandingPhone, "https://erup.stockhub.example/platform/stockcommentsfront/html/toast.html?type=4", "绑定手机", 380, 200)?.Show();
								}), DispatcherPriority.Send);
								return;
							}
							else {
								Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, -1, "Danmaku.SendFailure", intStrErrorCode);
								return;
							}
						}
						catch (Exception e) {
							StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(DanmakuController), Business = nameof(thread_send_message) }, e);
						}
					}
				}
				// Reached for a null response, an empty body or a parse error; the reply code is
				// -1.
				Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, -1, "Danmaku.SendFailure", -1);
			}
			finally {
				// The finally block disposes the response on every return path, including the
				// early ones inside the try.
				response?.Dispose();
			}
		}
		/// <summary>
		/// Builds a panel with the bind-phone prompt on top and an underlined link below; clicking
		/// the link opens the registration page in the browser.
		/// </summary>
		private DockPanel InitializedMessageBorder() {
			DockPanel panel = new DockPanel { Margin = new Thickness(0, 5, 0, 0) };
			TextBlock pkTextBox = new TextBlock {
				Margin = new Thickness(4), Width = 177, TextWrapping = TextWrapping.Wrap
			};
			TextBlock btnTextBox = new TextBlock() {
				TextDecorations = TextDecorations.Underline,
				Foreground = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(0, 150, 255)),
			};
			pkTextBox.Width = 200;
			panel.Children.Add(pkTextBox);
			DockPanel.SetDock(pkTextBox, Dock.Top);
			DockPanel.SetDock(btnTextBox, Dock.Bottom);
			panel.Children.Add(btnTextBox);
			string strText = "请先绑定手机号之后，才能发送";
			pkTextBox.Text = strText;
			btnTextBox.Text = "立即绑定";
			btnTextBox.HorizontalAlignment = HorizontalAlignment.Center;
			btnTextBox.MouseDown+=(sender, e) => {
				ExplorerHelper.OpenHttp("http://upass.stockhub.example/register/active");
			};
			return panel;
		}
		/// <summary>
		/// Runs on the UI thread and shows the tip on the host widget's visual parent. On success
		/// it clears the box, hands the (text, color) pair to DanmakuSendCommand for display and
		/// logs the send. On failure, str_msg is passed to ShowDefaultTip unchanged. The final call
		/// re-evaluates the gate, which is false after a successful Clear.
		/// </summary>
		public void on_handle_reply(int msg_code, string str_msg, int str_code) {
			FrameworkElement window = VisualTreeHelper.GetParent(m_navi) as FrameworkElement;
			if (msg_code == 1) {
				input_box.Clear();
				window.ShowDefaultTip(DirectionType.Up, TipIconType.Ok, "Danmaku.SendSuccess");
				// 发送命令
				string danmu_color_local_type = personal_center.instance.GetValue("danmaku/text_color");
				if (string.IsNullOrEmpty(danmu_color_local_type) || (danmu_color_local_type != "0" && danmu_color_local_type != "1" && danmu_color_local_type != "2" && danmu_color_local_type != "3")) danmu_color_local_type = "0";
				KeyValuePair<string, string> info = new KeyValuePair<string, string>(str_msg, danmu_color_local_type);
				ConsoleCommands.DanmakuSendCommand.command.Execute(info, Application.Current.MainWindow);
				WeldalioBratenor.Current.SendActionInPage(24876, Weldalio.Sdk.BratenorInputDevice.None, Weldalio.Sdk.BratenorUserInput.None, Weldalio.Sdk.BratenorBurying.None, "弹幕", "发射成功", danmu_color_local_type);
			}
			else {
				window.ShowDefaultTip(DirectionType.Up, TipIconType.Error, str_msg);
				WeldalioBratenor.Current.SendActionInPage(24903, Weldalio.Sdk.BratenorInputDevice.None, Weldalio.Sdk.BratenorUserInput.None, Weldalio.Sdk.BratenorBurying.None, "弹幕", "发射失败");
			}
			enable_send_button(input_box.Text);
		}

        // 切换股票代码 关闭弹框
        public void StopDataFeed() {
            if (m_pop_template_window != null && m_pop_template_window.IsVisible) {
                m_pop_template_window.Hide();
            }
        }
		/// <summary>
		/// Shows the template window again if the input box kept focus, then asks every ad trigger
		/// to register. The async lambdas are started without being awaited.
		/// </summary>
		public void StartDataFeed() {
			// 新建窗口会焦点丢失，需要重新获取后展示弹框
			if (input_box.IsFocused) {
				if (m_pop_template_window == null || !m_pop_template_window.IsVisible) {
					ShowPopWindow();
				}
			}
			//广告数据请求
			m_ad_barrage_triggers?.ForEach(async t => await t.RegisterBarrage());
		}

        //广告触发器集合
		private List<BaseBarrageTrigger>? m_ad_barrage_triggers = new List<BaseBarrageTrigger>();
		/// <summary>
		/// Hooks one trigger. A barrage is dropped when its business key differs from this
		/// trigger's key or when the current security is not a Shanghai/Shenzhen A share. Otherwise
		/// it becomes clickable ad danmaku sent through the same command as user danmaku. Its click
		/// callback opens the operation window for args.Url on the UI thread and logs the click
		/// with the business key and id.
		/// </summary>
		private void InitAdBarrageRules(BaseBarrageTrigger barrageTrigger) {
			barrageTrigger.SendBarrage += (args => {
				if (args == null || !args.BussinessKey.Equals(barrageTrigger.BusinessKey)) {
					return;
				}
				if(!_Security.Market.IsOneOfShanghaiShenzhenStockA()){
					return;
				}
				AdvertisingDanmuInfo danmuInfo = new AdvertisingDanmuInfo(args.Content, () => {
					Application.Current.Dispatcher.Invoke(new Action(() => {
						Logger.Debug("点击弹幕", true);
						AdRequester.show_operation_window("Danmu.Ad", args.Url, false);
						if (args.BussinessKey == "FSDD") {
							Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(24871, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", "弹幕", "AI分时顶底");
						} else if (args.BussinessKey == "ZLMIMA") {
							Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(24871, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", "弹幕", "主力密码");
						}
						Weldalio.Sdk.WeldalioBratenor.Current.SendStatWithLogmap(24871, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new Dictionary<string, string> { { "clicktype", "1" } }, new string[] { "admc", args.BussinessKey, args.Id, "click" });
					}));
				}, args.BussinessKey, args.Id);
				ConsoleCommands.DanmakuSendCommand.command.Execute(danmuInfo, Application.Current.MainWindow); // 发送广告弹幕
			});
			
			barrageTrigger.SetReady();
            m_ad_barrage_triggers.Add(barrageTrigger);
		}
		/// <summary>
		/// 广告运营位信息更新通知的通知处理
		/// </summary>
		private void DoSubscribeAdOperationInfo() {
			// On each AdOperationInfo broadcast, every trigger whose key appears in it is marked
			// ready. A visible controller registers it at once; a hidden one waits for
			// StartDataFeed. Null info or null Infos is ignored.
			PPC.PersonalizedPushChannel.Instance.PPCAggragetorEvent.Subscribe<AdOperationInfo>(info => {
				Logger.Info("运营位广播通知："+JsonSerializer.Serialize(info));
				if (info != null && info.Infos != null) {
					m_ad_barrage_triggers?.ForEach(async trigger => {
						if (info.ContainsBarrageKey(trigger.BusinessKey)) {
							trigger.SetReady(); // 因为运营位的请求有延迟，只能通知后再准备，避免非沪深A股股票数据请求
							if (IsVisible) { // 自身可见时
								Logger.Info("开始请求弹幕接口");
								await trigger.RegisterBarrage();
							}
						}
					});
				}
			});
		}
	}
}
