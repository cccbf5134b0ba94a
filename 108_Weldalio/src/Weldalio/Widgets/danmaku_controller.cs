/*
 * Builds a WPF send bar for danmaku messages about the widget's current security. The bar has a
 * text box, a send button, a hover-opened colour picker and a borderless phrase window floated
 * above the text box. Typing, Return, the button or a phrase chip all lead to
 * on_click_send_button, which checks a length flag, a 5-second throttle and the guest restriction,
 * then starts a thread running thread_send_message. That method posts a URL-encoded form and hands
 * the result back through Dispatcher.Invoke to on_reply_handle, whose handler on_handle_reply
 * shows a 2-second tip and adds the text to visible danmaku views. Phrases are downloaded once on
 * first focus and rebuilt on later focuses, and the colour index is kept in personal_center under
 * "danmaku/text_color".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Threading;

using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;

using System.Windows.Threading;
using System.Net.Http.Headers;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets {
    /// <summary>
    /// Controller for the send bar. Template reloading and sending both cast the passed widget to
    /// ISecuritySettable and read its Security, so the widget must provide one.
    /// </summary>
    public class danmaku_controller : WidgetController {
        /// <summary>
        /// Kept so that each send and each template rebuild reads the security that is current at
        /// that moment.
        /// </summary>
        private Widget m_navi;

        #region
        /// <summary>
        /// msg_code is send_success (1) or send_error (-1). msg is either the sent text or a
        /// failure text. code is the server error code, -1 on exceptions, or 0 for local checks.
        /// </summary>
        public delegate void reply_handle(int msg_code, string msg, int code);
        public event reply_handle on_reply_handle;
        /// <summary>
        /// Result tip bubble. on_handle_reply opens it and m_tip_timer closes it.
        /// </summary>
        Popup m_popup = new Popup();
        TextBlock m_tip_text_block;
        //模板窗口
        private WeldalioWindow m_pop_template_window;
        /// <summary>
        /// The form body for the POST to send_message_post_url. thread_send_message fills it with
        /// the market id, security code, URL-encoded text, a colour index from 0 to 3 and the
        /// URL-encoded encrypted device id.
        /// </summary>
        private const string send_message_post_url = @"https://bi.quotes.example/v1/danmu/";
        private const string send_message_url = @"marketId={0}&code={1}&content={2}&font={3}&sign={4}";
        /// <summary>
        /// on_handle_reply treats only send_success as success, so any other first argument shows
        /// the failure tip.
        /// </summary>
        const int send_success = 1;
        const int send_error = -1;
        const int send_other = 0;
        //发送弹出弹出框
        DockPanel panel_color = new DockPanel();
        /// <summary>
        /// Content of popSetting: a caption line above panel_color, with a semi-transparent
        /// background.
        /// </summary>
        StackPanel panel_pop = new StackPanel();
        public Grid m_bar_panel; //工具条面板
        /// <summary>
        /// Hover target that opens popSetting. Its content is image_btn_setting, whose fill
        /// switches between C2 (closed) and C4 (open).
        /// </summary>
        private Label toggltbtn_text_format = new Label
        {
            Margin = new Thickness(5, 0, 5, 0),
            VerticalAlignment = System.Windows.VerticalAlignment.Center
        };
        /// <summary>
        /// Single-row bar holding the hover label, the send button and the input box.
        /// </summary>
        DockPanel panel_bottom = new DockPanel();
        private WeldalioIcon image_btn_setting = new WeldalioIcon("DrawingGroup.Danmaku.A", BrushKeys.C2, BrushKeys.C4)
        {
            SizePattern = IconSizePattern.Size16
        };
        /// <summary>
        /// Colour picker popup placed above panel_bottom. It stays open while the pointer is over
        /// the label or panel_pop, and closes otherwise.
        /// </summary>
        private Popup popSetting = new Popup();
        /// <summary>
        /// True only when the box holds at least 5 characters and is not showing the placeholder.
        /// on_click_send_button checks it first.
        /// </summary>
        bool m_is_button_enable;
        /// <summary>
        /// Set when a send starts. m_send_time_limit_timer clears it 5 seconds later, which allows
        /// at most one send per 5 seconds.
        /// </summary>
        bool m_is_send_time_limit;
        /// <summary>
        /// True while input_box shows the placeholder hint instead of user text. It keeps sending
        /// disabled and tells GotFocus to empty the box.
        /// </summary>
        bool m_is_show_limit_tip;

        //模板框
        Dictionary<string, List<string>> DicStockTemplet = new Dictionary<string, List<string>>();
        /// <summary>
        /// Phrases for index markets, filled from the download by items with stockType "2".
        /// ReloadTemplateItems adds three defaults if the list is still empty.
        /// </summary>
        List<string> DicIndexTemplet = new List<string>();
        /// <summary>
        /// Phrase chips laid out left to right. With LastChildFill false, each chip keeps its
        /// natural width.
        /// </summary>
        DockPanel panel_template = new DockPanel() { LastChildFill = false };
        DockPanel panel_test = new DockPanel() { LastChildFill = false };
        string m_str_cookie = string.Empty;

        Button button_send = new Button();
        TextBox input_box = new TextBox();
        Dictionary<Button, TextBlock> m_text = new Dictionary<Button,TextBlock>();
        private DispatcherTimer m_tip_timer = new DispatcherTimer();
        private DispatcherTimer m_send_time_limit_timer = new DispatcherTimer();

        #endregion

        //鼠标移动判断
        private DispatcherTimer m_mouse_leave_timer = new DispatcherTimer();
        /// <summary>
        /// Builds a 1x1 grid, the tip popup, the colour popup and all event wiring, then puts the
        /// input box into its placeholder state so sending starts disabled.
        /// </summary>
        public danmaku_controller(Widget navi)
            : base(navi) {
            m_navi = navi;

            //初始化画布
            m_bar_panel = new Grid();
            this.Content = m_bar_panel;

            var text_test = new TextBlock();
            text_test.Text = "A";
            text_test.TextDecorations = TextDecorations.Underline;
            toggltbtn_text_format.SetBackgroundKey(BrushKeys.Transparent);
            toggltbtn_text_format.Content = image_btn_setting;

            // One 40-pixel row and one column, both filled by panel_bottom.
            m_bar_panel.RowDefinitions.Clear();
            for (var i = 0; i < 1; i++) {
                var rowDefinition = new RowDefinition();
                m_bar_panel.RowDefinitions.Add(rowDefinition);
            }
            m_bar_panel.ColumnDefinitions.Clear();
            for (var i = 0; i < 1; i++) {
                var columnDefinition = new ColumnDefinition();
                m_bar_panel.ColumnDefinitions.Add(columnDefinition);
            }

            //按钮
            button_send.SetContentKey("Danmaku.Send");
            input_box.Height = 30;
            button_send.Height = 30;
            button_send.Width = 110;

            // The four colour buttons are built before panel_pop takes panel_color further down.
            InitPanelColor();
            input_box.CharacterCasing = CharacterCasing.Normal;
            // In this DockPanel the label docks left by default and the button is docked right.
            // input_box, added last, fills the remaining width because LastChildFill is true by
            // default.
            m_bar_panel.Children.Add(panel_bottom);
            panel_bottom.Children.Add(toggltbtn_text_format);
            panel_bottom.Children.Add(button_send);
            panel_bottom.Children.Add(input_box);
            DockPanel.SetDock(button_send, Dock.Right);
            button_send.Margin = new Thickness(5, 0, 5, 0);
            Grid.SetRow(panel_bottom, 0);
            m_bar_panel.RowDefinitions[0].Height = new GridLength(40, GridUnitType.Pixel);

            //弹出框
            Label label_content = new Label { Padding = new Thickness(0.0) };
            // Tip bubble: a rounded T2 border around a label whose TextBlock on_handle_reply
            // rewrites with success or failure text.
            var rounded_content = new Border { CornerRadius = new CornerRadius(13) };
            rounded_content.Child = label_content;
            rounded_content.SetBackgroundKey(BrushKeys.T2);
            m_popup.Child = rounded_content;
            m_tip_text_block = new TextBlock { Text = "发送成功", Padding = new Thickness(13, 2, 13, 2) };
            m_tip_text_block.SetFontSizeKey(FontKeys.Normal);
            label_content.Content = m_tip_text_block;
            m_tip_text_block.SetForegroundKey(BrushKeys.C2);
            label_content.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            label_content.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            m_popup.Focusable = true;
            m_popup.Width = double.NaN;
            m_popup.AllowsTransparency = true;
            // Centred on its PlacementTarget, which on_handle_reply sets to DanmakuInstance's
            // target element when one exists.
            m_popup.Placement = PlacementMode.Center;
            m_popup.StaysOpen = true;

            m_popup.IsOpen = false;

            // Every result restarts this timer, so the tip stays open two seconds after the latest
            // result.
            m_tip_timer.Interval = new TimeSpan(0, 0, 2);
            m_tip_timer.Tick += delegate (object sender, EventArgs e) {
                m_popup.IsOpen = false;
                m_tip_timer.Stop();
            };

            // Throttle release. on_click_send_button restarts this timer after each send it
            // starts.
            m_send_time_limit_timer.Interval = new TimeSpan(0, 0, 5);
            m_send_time_limit_timer.Tick += delegate (object sender, EventArgs e) {
                m_is_send_time_limit = false;
                m_send_time_limit_timer.Stop();
            };

            // While popSetting is open, this polls every 100 ms in addition to the MouseLeave
            // handlers. It closes the popup once the pointer is over neither element, and stops
            // itself when the popup is already closed.
            m_mouse_leave_timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            m_mouse_leave_timer.Tick += delegate (object sender, EventArgs e) {
                // Bounds are tested in each element's own coordinates, from 0 up to ActualWidth
                // and ActualHeight. Inside either element keeps the popup open; otherwise the icon
                // returns to C2 and polling ends.
                if (popSetting.IsOpen) {
                    var mp = Mouse.GetPosition(toggltbtn_text_format);
                    var mp1 = Mouse.GetPosition(panel_pop);
                    if (mp1.X >= 0 && mp1.X < panel_pop.ActualWidth && mp1.Y >= 0 && mp1.Y < panel_pop.ActualHeight) {
                        return;
                    } else if (mp.X < toggltbtn_text_format.ActualWidth && mp.Y < toggltbtn_text_format.ActualHeight && mp.X >= 0 && mp.Y >= 0) {
                        return;
                    }
                    popSetting.IsOpen = false;
                    image_btn_setting.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.C2);
                    m_mouse_leave_timer.Stop();
                } else
                    m_mouse_leave_timer.Stop();

            };
            // When the GuestRestraint config is on and the token is a guest, hovering shows the
            // registration notice instead of the picker, and the event is marked handled.
            toggltbtn_text_format.MouseEnter += delegate (object sender, MouseEventArgs e) {
                if (Helpers.GetSpecialConfig(Functions.GuestRestraint, true) && NewProtocol.CurrentToken.IsGuest) {
                    var message = new List<string> { "尊敬的用户：", "    您好，星河小秘提醒您正式注册登录之后可获得更多看盘特权，提升看盘体验\r\n", "用户特权：", "1.毫秒级的行情数据传输速度",
                    "2.星河深一度特色指标牛熊线、神奇九转等",  "3.新增核心功能抢先体验。", "......"};
                    Weldalio.Sdk.Helpers.ShowGuestUserMessageBox(message, 518, 516);
                    e.Handled = true;
                    return;
                }
                // Opening switches the icon fill to C4 and starts the poll timer. Every close path
                // puts C2 back.
                if (!popSetting.IsOpen) {
                    image_btn_setting.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.C4);
                    popSetting.IsOpen = true;
                    m_mouse_leave_timer.Start();
                }
            }
;
            // Popup background is F2 at opacity level 7.
            panel_pop.SetBackgroundKey(Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F2, OpacityKeys.Opacity7));
            panel_pop.Children.Add(new TextBlock { Text = "文字颜色:", Margin = new Thickness(16, 11, 16, 11), VerticalAlignment = System.Windows.VerticalAlignment.Center });
            panel_pop.Children.Add(panel_color);
            panel_color.Margin = new Thickness(0, 0, 0, 4);
            var rect_panel_pop = new Border { BorderThickness = new Thickness(1) };
            rect_panel_pop.Child = panel_pop;
            rect_panel_pop.SetBorderBrushKey(BrushKeys.L3);
            popSetting.Child = rect_panel_pop;
            popSetting.Width = Double.NaN;
            popSetting.AllowsTransparency = true;
            popSetting.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            popSetting.PlacementTarget = panel_bottom;
            popSetting.StaysOpen = true;
            popSetting.IsOpen = false;
            popSetting.Focusable = false;


            // Uses the same two-element bounds test as the poll timer, so moving from the label
            // onto panel_pop keeps the popup open.
            toggltbtn_text_format.MouseLeave += delegate (object sender, MouseEventArgs e) {
                var mp = Mouse.GetPosition(toggltbtn_text_format);
                var mp1 = Mouse.GetPosition(panel_pop);
                if (mp1.X >= 0 && mp1.X < panel_pop.ActualWidth && mp1.Y >= 0 && mp1.Y < panel_pop.ActualHeight) {
                    return;
                } else if (mp.X < toggltbtn_text_format.ActualWidth && mp.Y < toggltbtn_text_format.ActualHeight && mp.X >= 0 && mp.Y >= 0) {
                    return;
                }
                image_btn_setting.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.C2);
                popSetting.IsOpen = false;
            };

            // Mirror of the label handler: moving from the popup back onto the label keeps it
            // open.
            popSetting.MouseLeave += delegate (object sender, MouseEventArgs e) {
                var mp = Mouse.GetPosition(toggltbtn_text_format);
                var mp1 = Mouse.GetPosition(panel_pop);
                if (mp1.X >= 0 && mp1.X < panel_pop.ActualWidth && mp1.Y >= 0 && mp1.Y < panel_pop.ActualHeight) {
                    return;
                } else if (mp.X < toggltbtn_text_format.ActualWidth && mp.Y < toggltbtn_text_format.ActualHeight && mp.X >= 0 && mp.Y >= 0) {
                    return;
                }
                image_btn_setting.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.C2);
                popSetting.IsOpen = false;
            };
            // For one fixed user name, text containing "rate" is parsed as a number once that word
            // is removed, and the result sets DanmakuInstance's damaku_rate. For example, "rate30"
            // gives 30. The text is then sent like any other.
            button_send.Click += delegate (object sender, RoutedEventArgs e) {
                if (NewProtocol.UserName == "test_user01" && input_box.Text.IndexOf("rate") >= 0) {
                    string s = input_box.Text.Replace("rate", "");
                    int rate;
                    if (int.TryParse(s, out rate)) {
                        DanmakuInstance.instance.damaku_rate = rate;
                    }
                }
                on_click_send_button();
            };
            // Every result reaches this handler through Dispatcher.Invoke, so on_handle_reply runs
            // on the UI thread.
            this.on_reply_handle += delegate (int args, string err_msg, int err_code) {
                on_handle_reply(args, err_msg, err_code);
            };
            // Recomputes the send flag on every edit. Because the placeholder flag is also read
            // there, placeholder text never enables sending.
            input_box.TextChanged += delegate (object sender, TextChangedEventArgs e) {
                string content = input_box.Text;
                enable_send_button(content);
            };

            (Application.Current.MainWindow as Window).StateChanged += delegate (object sender, EventArgs e) {
                // On minimise the phrase window is closed, detached from panel_template and
                // dropped, so the next focus builds a new one through ShowPopWindow.
                if (m_pop_template_window != null && Application.Current.MainWindow.WindowState == WindowState.Minimized) {
                    m_pop_template_window.Close();
                    m_pop_template_window.Content = null;
                    m_pop_template_window = null;
                }
            };
            // An empty box gets the placeholder back, with the flag set before enable_send_button
            // so sending stays disabled. Any visible phrase window is then closed and dropped.
            input_box.LostFocus += delegate (object sender, RoutedEventArgs e) {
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
            // Captured by the GotFocus handler. The first focus downloads phrases through
            // init_templet, which builds the chips itself; later focuses only rebuild the chips.
            bool is_input_box_first = true;

            input_box.GotFocus += delegate (object sender, RoutedEventArgs e) {
                if (is_input_box_first) {
                    init_templet();
                } else {
                    ReloadTemplateItems();
                }
                // Shows the window when none exists or when it was hidden by Esc or StopDataFeed.
                if (m_pop_template_window == null || !m_pop_template_window.IsVisible) {
                    ShowPopWindow();
                }
                // Setting Text fires TextChanged while the flag is still true, so sending stays
                // disabled until the user types 5 or more characters.
                if (m_is_show_limit_tip) {
                    input_box.Text = "";
                    input_box.SetForegroundKey(BrushKeys.C2);
                    m_is_show_limit_tip = false;
                }
                is_input_box_first = false;
            };

            input_box.MouseEnter += delegate (object sender, MouseEventArgs e) {
                input_box.Focusable = true;

            };
            // Initial placeholder. With m_is_show_limit_tip set, enable_send_button keeps sending
            // off even though the hint is longer than 5 characters.
            input_box.Text = "赶快输入弹幕发射吧 biubiubiu～";
            input_box.SetForegroundKey(BrushKeys.C2);

            m_is_show_limit_tip = true;
            enable_send_button(input_box.Text);

            input_box.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            // PreviewKeyDown tunnels from the widget down, so Return pressed anywhere inside the
            // widget sends, subject to the same checks as the button.
            this.PreviewKeyDown += delegate (object sender, KeyEventArgs e) {
                if (e.Key == Key.Return) {
                    on_click_send_button();
                }
            };

        }

        /// <summary>
        /// Replaces the phrase window with a new borderless 46-pixel-high window, as wide as the
        /// input box and owned by the main window. Positioning and Show are deferred through the
        /// dispatcher at Render priority.
        /// </summary>
        private void ShowPopWindow() {
            // Clearing Content detaches panel_template, which a WPF element needs before the new
            // window can take it as content.
            if (m_pop_template_window != null) {
                m_pop_template_window.Close();
                m_pop_template_window.Content = null;
            }
            m_pop_template_window = new WeldalioWindow(false, false) {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Focusable = false
            };

            m_pop_template_window.Width = input_box.ActualWidth;
            m_pop_template_window.Height = 46;

            m_pop_template_window.Owner = Application.Current.MainWindow;

            m_pop_template_window.ShowInTaskbar = false;
            m_pop_template_window.WindowStartupLocation = WindowStartupLocation.Manual;
            m_pop_template_window.Content = panel_template;
            m_pop_template_window.HideCaptionBar();

            Dispatcher.BeginInvoke(
                DispatcherPriority.Render,
                new Action(() => {

                    try {
                        var main_window = System.Windows.Window.GetWindow(input_box) as WeldalioWindow;
                        if (main_window != null) {
                            // Converts the box's top-left corner to screen pixels, then divides by
                            // OS.dpi_scale to get window units. Top subtracts the height so the
                            // window sits directly above the box. Example: screen point (300, 900)
                            // at scale 1.5 gives Left 200 and Top 600 - 46 = 554.
                            Point point1 = input_box.TransformToAncestor(main_window).Transform(new Point(0, 0));

                            Point p0 = main_window.PointToScreen(point1);

                            m_pop_template_window.Left = p0.X / OS.dpi_scale;
                            m_pop_template_window.Top = p0.Y / OS.dpi_scale - m_pop_template_window.Height;

                        }
                        // Shown even when the box has no WeldalioWindow ancestor, in which case
                        // Left and Top are not set here. Exceptions from the transform are
                        // swallowed.
                        m_pop_template_window.Show();
                    } catch (Exception) {
                    }
                })
                );
            // Esc only hides the window. GotFocus or StartDataFeed shows a new one later.
            m_pop_template_window.EscCloseWindowEvent += delegate (object sender1, EventArgs e1) {
                m_pop_template_window.Hide();
            };
        }

        /// <summary>
        /// Downloads the phrase list on first focus. Stock items (stockType "1") go into
        /// DicStockTemplet under their type, and index items ("2") go into DicIndexTemplet.
        /// Malformed items are skipped one at a time; a body that fails to parse as a JSON array
        /// leaves both collections unchanged.
        /// </summary>
        private async void init_templet() {
            var result = await Globals.HttpGetStringAsync("http://bi.quotes.example/danmu/template.json");
            try {
                // Expects an array of objects with content and stockType; stock items also carry
                // type.
                dynamic json = Newtonsoft.Json.JsonConvert.DeserializeObject(result);
                foreach (var item in (JArray)json) {
                    try {
                        string content = item["content"].Value<string>();
                        string stockType = item["stockType"].Value<string>();
                        if (stockType == "1") {
                            string type = item["type"].Value<string>();
                            List<string> items;
                            // Appends to the existing list for this type or starts a new one. The
                            // assignment below stores new lists and rewrites existing ones with
                            // the same reference.
                            if (DicStockTemplet.TryGetValue(type, out items)) {
                                items.Add(content);
                            } else {
                                items = new List<string>();
                                items.Add(content);
                            }

                            DicStockTemplet[type] = items;

                        } else if (stockType == "2") {
                            DicIndexTemplet.Add(content);
                        }
                    } catch (Exception) {
                    }

                }
            } catch (Exception) {
            }
            // Runs after the download whether or not it succeeded.
            panel_template.SetBackgroundKey(BrushKeys.F2);
            var main_window = System.Windows.Window.GetWindow(input_box) as WeldalioWindow;

            if (main_window != null) {
                // These handlers are attached only on the first focus, and only when the widget
                // sits inside a WeldalioWindow. They keep the phrase window the same width as the
                // input box and directly above it.
                input_box.SizeChanged += delegate (object sender, SizeChangedEventArgs e) {
                    // Skips while the box has no width or no phrase window exists. Positioning
                    // uses the same screen-to-window-unit maths as ShowPopWindow.
                    if (input_box.ActualWidth > 0 && m_pop_template_window != null) {
                        m_pop_template_window.Width = input_box.ActualWidth;
                        try {
                            Point point1 = input_box.TransformToAncestor(main_window).Transform(new Point(0, 0));
                            Point p0 = main_window.PointToScreen(point1);
                            m_pop_template_window.Left = p0.X / OS.dpi_scale;
                            m_pop_template_window.Top = p0.Y / OS.dpi_scale - m_pop_template_window.Height;
                        } catch {
                        }
                    }
                };
                main_window.LocationChanged += delegate (object sender, EventArgs e) {
                    if (input_box.ActualWidth > 0 && m_pop_template_window != null) {
                        m_pop_template_window.Width = input_box.ActualWidth;
                        try {
                            Point point1 = input_box.TransformToAncestor(main_window).Transform(new Point(0, 0));
                            Point p0 = main_window.PointToScreen(point1);
                            m_pop_template_window.Left = p0.X / OS.dpi_scale;
                            m_pop_template_window.Top = p0.Y / OS.dpi_scale - m_pop_template_window.Height;
                        } catch {
                        }
                    }
                };
            }
            // First chip build, after the lists have been filled.
            ReloadTemplateItems();

        }
        /// <summary>
        /// 每次不是首次进模板框，检测股票涨跌幅刷新
        /// </summary>
        private async void ReloadTemplateItems() {
            // Rebuilds the chips from scratch. Shanghai index, Shenzhen index and UZZI securities
            // use DicIndexTemplet. Other securities request previous close and latest price, then
            // choose a DicStockTemplet key by percentage change.
            panel_template.Children.Clear();
            var security = ((m_navi as ISecuritySettable).Security as Security);
            if (security.Market == Markets.ShanghaiIndex
                || security.Market == Markets.ShenzhenIndex
                || security.Market == Markets.UZZI) {

                int template_count = 0;
                // Defaults are added to the list itself, so they persist for later rebuilds.
                if (DicIndexTemplet.Count == 0) {
                    DicIndexTemplet.Add("小散们，有人吗？");
                    DicIndexTemplet.Add("追高毁一生，低吸富三代");
                    DicIndexTemplet.Add("价值投资，风险可控");
                }
                foreach (var item in DicIndexTemplet) {
                    BorderText bd = new BorderText { CornerRadius = new CornerRadius(10), Height = 28 };
                    bd.BorderThickness = new Thickness(1);

                    // The last chip gets an 8-pixel right margin; the others get 2.
                    if (template_count == DicIndexTemplet.Count - 1) {
                        bd.Margin = new Thickness(10, 8, 8, 8);
                    } else {

                        bd.Margin = new Thickness(10, 8, 2, 8);
                    }
                    // The later settings win: each chip ends with corner radius 4, an L2 border
                    // and an F1 background, and the hover handlers swap F1 and F3.
                    bd.SetBackgroundKey(BrushKeys.F3);
                    bd.CornerRadius = new CornerRadius(4);
                    bd.BorderThickness = new Thickness(1);
                    bd.SetBorderBrushKey(BrushKeys.L2);
                    bd.SetBackgroundKey(BrushKeys.F1);
                    // Pressing a chip sends its text at once through AddControlMouseDown.
                    bd.MouseEnter += AddControlMouseEnter;
                    bd.MouseLeave += AddControlMouseLeave;
                    bd.MouseDown += AddControlMouseDown;
                    bd.MouseUp += AddControlMouseUp;

                    TextBlock tb = new TextBlock();
                    tb.Text = item;

                    tb.Margin = new Thickness(8, 1, 8, 4);

                    bd.Child = tb;


                    template_count++;
                    panel_template.Children.Add(bd);
                }


            } else {
                // Awaited on the UI thread. d is built from components before Reset is called on
                // it.
                var components = await NewProtocol.DataCenter.RequestRealtimeV2(security, new QuoteField[] { QuoteFields.prev_close, QuoteFields.latest });
                var d = new RealtimeReplyData(components);
                components.Reset();
                // Any failure in the lookup or the price maths leaves the panel empty, since it
                // was cleared at the start.
                try {

                    double preclose = d.data[security][QuoteFields.prev_close].ValueAsDouble();
                    // Percentage change from previous close. Example: previous close 10.00 and
                    // latest 10.60 give 6.0, which falls in the 5-to-9 band.
                    double change_per = (d.data[security][QuoteFields.latest].ValueAsDouble() - preclose) / preclose * 100;

                    // Bands: above 9 gives 涨停, 5 to 9 inclusive gives 看涨, -9 or lower gives 跌停,
                    // and -9 to -5 gives 看跌. Anything else uses 常规. Exactly 9 lands in 看涨, and
                    // exactly -9 lands in 跌停 because that test comes first.
                    string key = "常规";
                    if (change_per > 9) {
                        key = "涨停";
                    } else if (change_per >= 5 && change_per <= 9) {
                        key = "看涨";
                    } else if (change_per <= -9) {
                        key = "跌停";
                    } else if (change_per <= -5 && change_per >= -9) {
                        key = "看跌";
                    }

                    // Stock phrases are keyed by the server's type value. A band the download did
                    // not supply gets three default phrases, stored so later rebuilds reuse them.
                    if (!DicStockTemplet.ContainsKey(key)) {
                        DicStockTemplet.Add(key, new List<string>() { "小散们，有人吗？", "追高毁一生，低吸富三代", "价值投资，风险可控" });
                    }
                    int template_count = 0;
                    foreach (var item in DicStockTemplet[key]) {
                        BorderText bd = new BorderText { CornerRadius = new CornerRadius(10), Height = 28 };
                        bd.BorderThickness = new Thickness(1);
                        if (template_count == DicStockTemplet[key].Count - 1) {
                            bd.Margin = new Thickness(10, 8, 8, 8);
                        } else {

                            bd.Margin = new Thickness(10, 8, 2, 8);
                        }
                        bd.SetBackgroundKey(BrushKeys.F3);
                        bd.CornerRadius = new CornerRadius(4);
                        bd.BorderThickness = new Thickness(1);
                        bd.SetBorderBrushKey(BrushKeys.L2);
                        bd.SetBackgroundKey(BrushKeys.F1);
                        bd.MouseEnter += AddControlMouseEnter;
                        bd.MouseLeave += AddControlMouseLeave;
                        bd.MouseDown += AddControlMouseDown;
                        bd.MouseUp += AddControlMouseUp;
                        TextBlock tb = new TextBlock();
                        tb.Text = item;
                        bd.Child = tb;
                        tb.Margin = new Thickness(8, 1, 8, 4);
                        panel_template.Children.Add(bd);
                        template_count++;
                    }
                } catch (Exception) {
                }

            }
        }

        /// <summary>
        /// Hover shows the F3 background, and MouseLeave restores F1. All four chip handlers cast
        /// sender to BorderText.
        /// </summary>
        public void AddControlMouseEnter(object sender, EventArgs e) {
            (sender as BorderText).SetBorderBrushKey(BrushKeys.L2);
            (sender as BorderText).SetBackgroundKey(BrushKeys.F3);
        }
        public void AddControlMouseLeave(object sender, EventArgs e) {
            //鼠标离开事件
            (sender as BorderText).SetBorderBrushKey(BrushKeys.L2);
            (sender as BorderText).SetBackgroundKey(BrushKeys.F1);
        }
        /// <summary>
        /// Shows the pressed colours (L3 border, T3 background), copies the chip text into
        /// input_box and runs on_click_send_button with all its checks. The box is cleared right
        /// after; a started send already holds the text as its thread argument.
        /// </summary>
        public void AddControlMouseDown(object sender, EventArgs e) {//鼠标按下事件

            (sender as BorderText).SetBorderBrushKey(BrushKeys.L2);
            (sender as BorderText).SetBackgroundKey(BrushKeys.F3);

            (sender as BorderText).SetBorderBrushKey(BrushKeys.L3);
            (sender as BorderText).SetBackgroundKey(BrushKeys.T3);
            var tb = ((sender as BorderText).Child as TextBlock);
            if (tb != null) {
                input_box.Text = tb.Text;
                on_click_send_button();
                // The stored colour index is passed as a tracking event value. It may be empty or
                // any stored string.
                string color = personal_center.instance.GetValue("danmaku/text_color");
                WeldalioBratenor.Current.SendActionInPage(24917, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying)
                   , new string[] { "弹幕", "模板发射", color });
                input_box.Text = "";
            }
        }
        /// <summary>
        /// Release returns the chip to the hover colours.
        /// </summary>
        public void AddControlMouseUp(object sender, EventArgs e) {//鼠标弹起事件

            (sender as BorderText).SetBorderBrushKey(BrushKeys.L2);
            (sender as BorderText).SetBackgroundKey(BrushKeys.F3);

        }


        /// <summary>
        /// Builds four round toggle buttons with indexes 0 to 3 (gray, red, green, VIP gradient)
        /// and checks the one matching the saved "danmaku/text_color". An empty or unknown value
        /// checks index 0.
        /// </summary>
        private void InitPanelColor() {
            panel_color.Children.Clear();
            string color = personal_center.instance.GetValue("danmaku/text_color");

            for (int num = 0; num < 4; num++) {
                string ss = BrushKeys.Gray8;
                if (num == 0) {
                    ss = BrushKeys.Gray8;
                } else if (num == 1) {
                    ss = BrushKeys.Red6;
                } else if (num == 2) {
                    ss = BrushKeys.Green6;
                } else if (num == 3) {
                    ss = "Gradient.Danmu.VIP";
                }

                // The index passed here is read back as item.index when the button is clicked and
                // saved.
                CircleToggleButton border = new CircleToggleButton(26, ss, num) { ClipToBounds = true, Margin = new Thickness(16, 0, 16, 10) };

                border.BorderThickness = new Thickness(0);

                if (color == "1") {
                    if (num == 1) {
                        border.IsChecked = true;
                    }
                } else if (color == "2") {
                    if (num == 2) {
                        border.IsChecked = true;
                    }
                } else if (color == "3") {
                    if (num == 3) {
                        border.IsChecked = true;
                    }
                } else {
                    if (num == 0) {
                        border.IsChecked = true;
                    }
                }

                // Only index 3 gets the Level-2 adorner, set up the first time it becomes visible.
                // Without Level-2 rights, its PreviewMouseDown is marked handled after opening the
                // Level-2 dialog, so the MouseDown handler that would select it does not run.
                if (num == 3) {
                    var is_first_load = true;

                    border.IsVisibleChanged += (s1, e1) => {
                        // is_first_load belongs to this one button through the closure, so the
                        // adorner and the handler are added only once.
                        if ((bool)e1.NewValue && is_first_load) {

                            if (NewProtocol.CurrentToken.AuthPassport.IsLevel2) {
                                AdornerHelper.SetL2Adorner(border, true, true);
                            } else {
                                AdornerHelper.SetL2Adorner(border, true, false);
                                border.PreviewMouseDown += delegate (object s2, MouseButtonEventArgs e2) {
                                    ShowLevel2ServieceDialog(true);
                                    e2.Handled = true;
                                };
                            }
                            AdornerHelper.SetIsShowAdorner(border, true);

                            is_first_load = false;
                        }
                    };
                }

                // Selection is exclusive: every CircleToggleButton in panel_color is unchecked
                // except the clicked one.
                border.MouseDown += delegate (object sender, MouseButtonEventArgs e) {
                    foreach (UIElement child in panel_color.Children) {
                        if (child is CircleToggleButton) {
                            CircleToggleButton item = child as CircleToggleButton;
                            if (item == border) {
                                item.IsChecked = true;
                                // Saving the index makes it the font value for thread_send_message
                                // and on_handle_reply.
                                personal_center.instance.SetValue("danmaku/text_color", item.index.ToString(), true);
                                WeldalioBratenor.Current.SendActionInPage(24924, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying)
                                    , new string[] { "弹幕", "设置", "颜色" + item.index });
                            } else {
                                item.IsChecked = false;
                            }
                        }
                    }

                };
                // Unchecked buttons show a 1-pixel border on hover and lose it on leave; checked
                // buttons are left unchanged.
                border.MouseEnter += delegate (object sender, MouseEventArgs e) {
                    if (border.IsChecked) {
                        return;
                    }
                    border.BorderThickness = new Thickness(1);
                };
                border.MouseLeave += delegate (object sender, MouseEventArgs e) {
                    if (border.IsChecked) {
                        return;
                    }
                    border.BorderThickness = ThickNessHelper.zero;
                };
                panel_color.Children.Add(border);
            }
        }

        /// <summary>
        /// Opens the modal Level-2 service dialog, 485x398 and centred on the main window, or the
        /// guest notice instead when the guest restriction applies. autoUpdate makes the box run
        /// HandleUpdateLevelPermision before it is shown.
        /// </summary>
        public static void ShowLevel2ServieceDialog(bool autoUpdate = false) {
            if (Helpers.GetSpecialConfig(Functions.GuestRestraint, true) && NewProtocol.CurrentToken.IsGuest) {
                var message = new List<string> { "尊敬的用户：", "    您好，星河小秘提醒您正式注册登录之后可获得更多看盘特权，提升看盘体验\r\n", "用户特权：", "1.毫秒级的行情数据传输速度",
                "2.星河深一度特色指标牛熊线、神奇九转等",  "3.新增核心功能抢先体验。", "......"};
                Helpers.ShowGuestUserMessageBox(message, 518, 516);
                return;
            }
            Level2SettingBox level2box = new Level2SettingBox();
            WeldalioWindow level2_settings_window = new WeldalioWindow(false, false) {
                Content = level2box,
                Owner = Application.Current.MainWindow,
                Width = 485,
                Height = 398,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = System.Windows.ResizeMode.NoResize,
                ShowInTaskbar = false
            };
            level2_settings_window.HideMaxAndMinBtn();
            if (autoUpdate)
                level2box.HandleUpdateLevelPermision();

            // Tracks purchase clicks; the event below tracks each time the dialog opens.
            level2box.BuyL2Button.Click += (sender, e) => {
                WeldalioBratenor.Current.SendActionAnywhere(24949, PageNames.QuotationPage, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying)
            , new string[] { "弹幕", "L2购买" });
            };
            level2_settings_window.Focus();
            level2_settings_window.Loaded += delegate (object sender2, RoutedEventArgs e2) {
                level2_settings_window.SetTitleContent("level-2服务");
                level2_settings_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            };
            WeldalioBratenor.Current.SendActionAnywhere(24907, PageNames.QuotationPage, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying)
                           , new string[] { "弹幕", "L2弹窗" });
            // ShowDialog blocks until the dialog closes, which is why the handlers above are
            // attached first.
            level2_settings_window.ShowDialog();
        }

        /// <summary>
        /// Checks run in order: the send flag, the 5-second throttle, a missing token, then the
        /// guest restriction. Each failure stops the send, and only the first two report a failure
        /// through on_reply_handle. Only the listed markets start a send; any other market does
        /// nothing and reports nothing.
        /// </summary>
        public void on_click_send_button() {
            if (!m_is_button_enable) {
                // Invoke at Send priority from the UI thread runs the handler synchronously, so
                // the failure tip shows before this returns.
                this.Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, -1, "请输入至少5个字符", 0);
                return;
            }
            if (m_is_send_time_limit) {
                this.Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, -1, "过于频繁", 0);
                return;
            }
            if (NewProtocol.CurrentToken == null) {
                return;
            }
            if (Helpers.GetSpecialConfig(Functions.GuestRestraint, true) && NewProtocol.CurrentToken.IsGuest) {
                if (m_pop_template_window != null && m_pop_template_window.IsVisible) {
                    m_pop_template_window.Hide();
                }
                var message = new List<string> { "尊敬的用户：", "    您好，星河小秘提醒您正式注册登录之后可获得更多看盘特权，提升看盘体验\r\n", "用户特权：", "1.毫秒级的行情数据传输速度",
                "2.星河深一度特色指标牛熊线、神奇九转等",  "3.新增核心功能抢先体验。", "......"};
                Helpers.ShowGuestUserMessageBox(message, 518, 516);
                return;
            }
            // Text longer than 200 characters is cut to its first 200.
            string send_words = input_box.Text;
            if (send_words.Length > 200) {
                send_words = send_words.Substring(0, 200);
            }
            var security = ((m_navi as ISecuritySettable).Security as Security);

            if (security.Market == Markets.ShanghaiStockA
                || security.Market == Markets.ShenzhenStockA
                || security.Market == Markets.ShanghaiIndex
                || security.Market == Markets.ShenzhenIndex
                || security.Market == Markets.ShanghaiRisk
                || security.Market == Markets.UZZI
                || security.Market == Markets.QuitArrange) {

                // Sending runs on a new thread that receives the trimmed text. The throttle is set
                // immediately, without waiting for the reply, and the timer restart makes the 5
                // seconds count from this send.
                Thread th = new Thread(thread_send_message);
                th.Start(send_words);
                m_is_send_time_limit = true;
                m_send_time_limit_timer.Stop();
                m_send_time_limit_timer.Start();
            }
        }

        /// <summary>
        /// Example: "hello" (5 characters) enables sending and "hi!" does not. The placeholder
        /// never enables it because m_is_show_limit_tip wins.
        /// </summary>
        private void enable_send_button(string str_text) {
            if (str_text.Length < 5 || m_is_show_limit_tip) {
                m_is_button_enable = false;
            } else
                m_is_button_enable = true;
        }

        /// <summary>
        /// Returns the first address whose family name is "InterNetwork" (IPv4) among the host's
        /// DNS entries. It returns the fixed default when none is found or the lookup throws.
        /// </summary>
        public string get_ip() {
            string ip = "203.0.113.82";
            try {
                string hostname = Dns.GetHostName();
                IPHostEntry hostInfo = Dns.GetHostEntry(hostname);

                foreach (IPAddress ipalocal in hostInfo.AddressList) {
                    if (ipalocal.AddressFamily.ToString() == "InterNetwork") {
                        ip = ipalocal.ToString();
                        break;
                    }
                }
            } catch (Exception) {
                ip = "203.0.113.82";
            }
            return ip;
        }
        /// <summary>
        /// Cached encrypted device id; empty until the first successful encryption.
        /// </summary>
        string RsaImei = "";
        /// <summary>
        /// Encrypts the ASCII bytes of AuthCenter's device id with the PEM public key and
        /// Base64-encodes the result once. If encryption throws, the empty string is returned and
        /// the next call tries again.
        /// </summary>
        private string GetRSAiMEI() {
            if (string.IsNullOrEmpty(RsaImei)) {
                try {
                    string m_strpublicKey = "-----BEGIN PUBLIC KEY-----\r\n<RSA_PUBLIC_KEY_PLACEHOLDER>\r\n-----END PUBLIC KEY-----";
                    byte[] signForByte = Utility.EncryptPEM(Encoding.ASCII.GetBytes(AuthCenter.GetImeiForAuth()),
                               m_strpublicKey, false);
                    RsaImei = Convert.ToBase64String(signForByte);
                } catch (Exception) {
                }
            }
            return RsaImei;
        }
        //发表弹幕
        public async void thread_send_message(object obj) {
            // Runs on the thread started by on_click_send_button. Posts the form with the site
            // cookie and returns every outcome to the UI thread through on_reply_handle, except
            // errorCode -99, which opens a phone-binding prompt instead.
            string str_content = obj.ToString();
            string str_cookie = CookieManager.GetOfficialSiteCookie();
            // Without a cookie nothing is posted, and the failure is reported at once.
            if (string.IsNullOrEmpty(str_cookie)) {
                this.Dispatcher.Invoke(DispatcherPriority.Send,on_reply_handle, -1, "获取cookie为空", 0);
                return;
            }

            string str_header_cookie = str_cookie;
            var security = ((m_navi as ISecuritySettable).Security as Security);
            string color = personal_center.instance.GetValue("danmaku/text_color");
            // Only 0 to 3 are sent; any other stored value falls back to 0.
            if (string.IsNullOrEmpty(color) || (color != "0" && color != "1" && color != "2" && color != "3")) {
                color = "0";
            }
            // Both values go into a form body, so they are URL-encoded. Base64 may contain + / and
            // =, which would otherwise be read as form syntax.
            string encode = System.Web.HttpUtility.UrlEncode(str_content);
            var RSA_Imei = System.Web.HttpUtility.UrlEncode(GetRSAiMEI());
            // Example: market id 1, code 600000, text "hello" and colour 2 give
            // "marketId=1&code=600000&content=hello&font=2&sign=" followed by the encoded id.
            string s1 = string.Format(send_message_url, security.Market.Info.OldID, security.Code.ToString(), encode, color, RSA_Imei);
            var stringContent = new ByteArrayContent(Encoding.UTF8.GetBytes(s1));
            stringContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
            var response = await Globals.HttpPostStringAsync(send_message_post_url, stringContent, str_header_cookie);
            // A null response or an empty body falls through to the generic failure with code -1.
            if (response != null) {
                var result = await response.Content.ReadAsStringAsync();
                if (!string.IsNullOrEmpty(result)) {
                    try {
                        dynamic json = Newtonsoft.Json.JsonConvert.DeserializeObject(result);
                        // errorCode is read as text. A non-numeric value throws in Convert.ToInt32
                        // and is reported as the generic failure by the catch.
                        string return_code = ((JValue)json["errorCode"]).ToString();
                        int int_return_code = Convert.ToInt32(return_code);
                        var errmsg = ((JValue)json["errorMsg"]).ToString();
                        // On success the sent text travels as msg, so on_handle_reply can add it
                        // to the views. Other codes pass the code itself as the message, which the
                        // failure tip then shows.
                        if (return_code == "0") {
                            this.Dispatcher.Invoke(DispatcherPriority.Send,
                                on_reply_handle, send_success, str_content, 0);
                        } else if (return_code == "-99") {
                            // For -99 the prompt is built and shown modally on the UI thread. No
                            // result reaches on_reply_handle, so no tip is shown.
                            await Dispatcher.BeginInvoke(
                            new Action(() => {
                                DockPanel panel_only_one = InitializedMessageBorder();
                                var m_classification_controller = new WeldalioWindow(false, false);
                                System.Windows.Extensions.EnableEscapeQuit(m_classification_controller);
                                m_classification_controller.Title = "提示";
                                m_classification_controller.Content = panel_only_one;
                                m_classification_controller.Owner = Application.Current.MainWindow;

                                m_classification_controller.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                m_classification_controller.Loaded += delegate (object sender, RoutedEventArgs e) {

                                    m_classification_controller.SetTitleContent("提示");
                                    m_classification_controller.MinimizeButton.Visibility = Visibility.Collapsed;

                                };

                                m_classification_controller.Width = 240;
                                m_classification_controller.Height = 110;
                                m_classification_controller.ShowDialog();
                            }),
                            DispatcherPriority.Send);
                        } else {
                            // The failure tip will read the prefix followed by the numeric code
                            // string.
                            this.Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, send_error, return_code, int_return_code);
                        }
                    } catch (Exception) {
                        this.Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, send_error, "异常", -1);
                    }
                    return;
                }
            }
            this.Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, send_error, "异常", -1);
        }
        /// <summary>
        /// Builds the content for the -99 prompt: wrapped text docked at the top and an underlined
        /// blue link docked at the bottom.
        /// </summary>
        private DockPanel InitializedMessageBorder() {
            TextBlock content_message = new TextBlock {
                Margin = new Thickness(4),
                Width = 177,
                TextWrapping = TextWrapping.Wrap,
            };
            DockPanel first_panel = new DockPanel {
                Margin = new Thickness(0, 5, 0, 0)
            };

            TextBlock BindInformation = new TextBlock {
                TextDecorations = TextDecorations.Underline,
            };
            BindInformation.Foreground = Factory.CreateFrozenSolidColorBrush(Color.FromRgb(0, 150, 255));
            content_message.Width = 200;
            first_panel.Children.Add(content_message);
            DockPanel.SetDock(content_message, Dock.Top);
            DockPanel.SetDock(BindInformation, Dock.Bottom);
            first_panel.Children.Add(BindInformation);
            string Tips1 = "请先绑定手机号之后，才能发送";
            content_message.Text = Tips1;
            BindInformation.Text = "立即绑定";

            BindInformation.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            // Clicking the link opens the binding page in the browser.
            BindInformation.MouseDown += delegate (object sender, MouseButtonEventArgs e) {
                ExplorerHelper.OpenHttp("http://upass.quotes.example/register/active");
            };
            return first_panel;
        }
        /// <summary>
        /// Runs on the UI thread. Success clears the box, shows the success tip and adds str_msg to
        /// each danmaku view whose key element is visible, tagged "talk" with the colour index.
        /// Failure shows the prefixed failure text instead.
        /// </summary>
        public void on_handle_reply(int msg_code, string str_msg, int str_code) {
            if (msg_code == send_success) {
                input_box.Clear();
                if (DanmakuInstance.instance.target_element != null) {
                    m_popup.PlacementTarget = DanmakuInstance.instance.target_element;
                }
                m_tip_text_block.Text = "发送成功";
                m_popup.IsOpen = true;
                string font_tuple = personal_center.instance.GetValue("danmaku/text_color");
                if (string.IsNullOrEmpty(font_tuple) || (font_tuple != "0" && font_tuple != "1" && font_tuple != "2" && font_tuple != "3")) {
                    font_tuple = "0";
                }
                // Each visible view receives the message directly through add_one_uesr_message.
                foreach (var temp in DanmakuInstance.instance.dic_wid_to_danmaku_view) {
                    if (temp.Key.IsVisible) {
                        DanmakuItem info = new DanmakuItem {
                            type = "talk",
                            font_obj = font_tuple,
                        };

                        temp.Value.add_one_uesr_message(str_msg, info, true);
                    }
                }
                // Restarting the timer keeps the tip open for two seconds after this result, even
                // when an earlier tip was still showing.
                m_tip_timer.Stop();
                m_tip_timer.Start();
                WeldalioBratenor.Current.SendActionInPage(24876, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new string[] { "弹幕", "发射成功", font_tuple });
            } else {//发送的内容不合法（包含屏蔽词，包含垃圾信息，其他失败返回码）
                if (DanmakuInstance.instance.target_element != null) {
                    m_popup.PlacementTarget = DanmakuInstance.instance.target_element;
                }
                string mess_content = string.Empty;
                mess_content = string.Format("发送失败:{0}", str_msg);
                m_tip_text_block.Text = mess_content;
                m_popup.IsOpen = true;
                m_tip_timer.Stop();
                m_tip_timer.Start();
                WeldalioBratenor.Current.SendActionInPage(24903, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new string[] { "弹幕", "发射失败" });
            }
            // After a success the box is empty, so this disables sending until new text of 5 or
            // more characters is typed.
            enable_send_button(input_box.Text);
        }

        /// <summary>
        /// Hides the phrase window without closing it. StartDataFeed shows a replacement only if
        /// the input box still has focus.
        /// </summary>
        public void StopDataFeed() {

            if (m_pop_template_window != null && m_pop_template_window.IsVisible) {
                m_pop_template_window.Hide();
            }
        }

        /// <summary>
        /// Restores the phrase window only for a focused input box, and only when none is visible.
        /// </summary>
        public void StartDataFeed() {
            if (input_box.IsFocused) {
                if (m_pop_template_window == null || !m_pop_template_window.IsVisible) {
                    ShowPopWindow();
                }
            }
        }
    }
}
