/*
 * Builds an input bar that posts a short danmaku message about the widget's current security to a
 * forum web API and shows the outcome in a popup. The constructor lays out a text box and a send
 * button, keeps a placeholder hint with a flag, and wires the input events to enable_send_button,
 * which gates sending. on_click_send_button checks the user and the market, then starts a
 * background thread running thread_send_message, which trims the cookie, posts the message and
 * parses the XML reply. Outcomes are marshalled back through the dispatcher to on_reply_handle,
 * which runs on_handle_reply on the UI thread to show the tip and feed the visible danmaku views.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;

namespace Module.Danmaku
{
    public class danmaku_controller : WidgetController
    {
        /// <summary>
        /// Signature of the replies raised back on the UI thread: a code compared against
        /// send_success, plus either the sent text or an error message.
        /// </summary>
        public delegate void reply_handle(int msg_code, string msg);
        private Widget m_navi;
        private Popup m_popup = new Popup();
        private TextBlock m_tip_text_block;
        private string m_str_cookie = string.Empty;
        private Button button_send = new Button();
        private TextBox input_box = new TextBox();
        public Grid m_bar_panel;
        private Dictionary<Button, TextBlock> m_text = new Dictionary<Button, TextBlock>();
        /// <summary>
        /// Closes the tip popup two seconds after each start or restart.
        /// </summary>
        private DispatcherTimer m_tip_timer = new DispatcherTimer();
        /// <summary>
        /// Gate for sending: true only when the box holds at least five characters of real input,
        /// and never while the placeholder is shown.
        /// </summary>
        private bool m_is_button_enable;
        /// <summary>
        /// True while the box shows the placeholder hint rather than user text, so the hint is
        /// never counted as input.
        /// </summary>
        private bool m_is_show_limit_tip;
        private const string send_message_post_url = "http://t.forum.example/api.php?";
        private const string send_message_url = "method=group.addPost&code={0}&return=xml&content={1}&img={2}&from=weldalio&ip={3}&cookie={4}";
        //返回值
        private const int send_success = 1;
        private const int send_error = -1;
        private const int send_other = 0;
        /// <summary>
        /// Subscribed in the constructor to on_handle_reply; thread_send_message raises it through
        /// Dispatcher.Invoke so that the handlers run on the UI thread.
        /// </summary>
        public event reply_handle on_reply_handle;

        /// <summary>
        /// Keeps the widget in m_navi so the send path can read its security through
        /// ISecuritySettable.
        /// </summary>
        public danmaku_controller(Widget navi)
            : base(navi)
        {
            m_navi = navi;
            m_bar_panel = new Grid();
            base.Content = m_bar_panel;
            m_bar_panel.RowDefinitions.Clear();
            for (int i = 0; i < 1; i++)
            {
                RowDefinition def = new RowDefinition();
                m_bar_panel.RowDefinitions.Add(def);
            }

            m_bar_panel.ColumnDefinitions.Clear();
            // Seven columns: a 7px margin, two zero-width columns, a star column for the input box
            // (column 3), a 7px gap, a 110px column for the button (column 5) and a 7px right
            // margin.
            for (int i = 0; i < 7; i++)
            {
                ColumnDefinition def = new ColumnDefinition();
                m_bar_panel.ColumnDefinitions.Add(def);
            }

            ContentControlExtension.SetContentKey(button_send, "Danmaku.Send");
            m_bar_panel.Height = 40;
            input_box.Height = 30;
            button_send.Height = 30;
            button_send.Width = 110;

            input_box.CharacterCasing = CharacterCasing.Normal;

            m_bar_panel.Children.Add(input_box);
            m_bar_panel.Children.Add(button_send);

            Grid.SetRow(input_box, 0);
            Grid.SetColumn(input_box, 3);
            Grid.SetRow(button_send, 0);
            Grid.SetColumn(button_send, 5);


            m_bar_panel.ColumnDefinitions[0].Width = new GridLength(7, GridUnitType.Pixel);
            m_bar_panel.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);
            m_bar_panel.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Pixel);
            m_bar_panel.ColumnDefinitions[3].Width = new GridLength(100, GridUnitType.Star);
            m_bar_panel.ColumnDefinitions[4].Width = new GridLength(7, GridUnitType.Pixel);
            m_bar_panel.ColumnDefinitions[5].Width = new GridLength(110, GridUnitType.Pixel);
            m_bar_panel.ColumnDefinitions[6].Width = new GridLength(7, GridUnitType.Pixel);

            var l = new Label()
            {
                Padding = new Thickness(5, 2, 5, 2)
            };
            var m = new Border()
            {
                CornerRadius = new CornerRadius(3)
                
            };
            m.Child = l;
            BorderExtension.SetBackgroundKey(m, "Brush.Border");
            m_popup.Child = m;
            m_tip_text_block = new TextBlock { Text = "发送成功" };
            l.Content = m_tip_text_block;
            l.Width = Double.NaN;
            l.MaxWidth = 450;
            l.Height = 40;
            TextBlockExtension.SetForegroundKey(m_tip_text_block, "Brush.TextHighlight");
            TextBlockExtension.SetFontSizeKey(m_tip_text_block, "FontSize.Biggest");
            l.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            l.VerticalContentAlignment = VerticalAlignment.Center;
            m_popup.Focusable = true;
            m_popup.Width = Double.NaN;
            m_popup.Height = 42;
            m_popup.AllowsTransparency = true;
            m_popup.Placement = PlacementMode.Center;
            m_popup.StaysOpen = false;
            m_popup.IsOpen = false;
            // The tick closes the popup and stops the timer, so each Start shows the tip for about
            // two seconds.
            m_tip_timer.Interval = new TimeSpan(0, 0, 2);
            m_tip_timer.Tick += (sender, e) =>
            {
                m_popup.IsOpen = false;
                m_tip_timer.Stop();
            };
            // Hovering recolours the button only while sending is enabled, so a disabled button
            // keeps its look.
            button_send.MouseEnter += (sender, e) =>
            {
                if (!m_is_button_enable)
                {
                    return;
                }
                if (sender != null)
                {
                    Button b = (Button)sender;
                    if (b != null)
                    {
                       
                        ContentControlExtension.SetForegroundKey(b, "Brush.SecurityCode");
                    }
                }
            };
            button_send.MouseLeave += (sender, e) =>
            {
                if (!m_is_button_enable)
                {
                    return;
                }
                if (sender != null)
                {
                    Button b = (Button)sender;
                    if (b != null)
                    {

                        ContentControlExtension.SetForegroundKey(b, "login_button.Static.Foreground");
                    }
                }
            };

            button_send.Click += (sender, e) =>
            {
                on_click_send_button();
            };

            // Routes every reply raised through the dispatcher to on_handle_reply.
            on_reply_handle += (args, args1) =>
            {
                on_handle_reply(args, args1);
            };

            // Re-runs the gate on every edit, including the programmatic ones made by the focus
            // handlers and by Clear.
            input_box.TextChanged += (sender, e) =>
            {
                string str_text = input_box.Text;
                enable_send_button(str_text);
            };

            // When the box is left empty, the placeholder hint is put back and sending is
            // disabled.
            input_box.LostFocus += (sender, e) =>
            {
                if (string.IsNullOrEmpty(input_box.Text))
                {
                    input_box.Text = "请输入至少5个字符";
                    // Setting the hint above raised TextChanged while the flag was still false,
                    // which enabled the button for the nine-character hint; the flag is set and
                    // the gate is re-run to disable it again.
                    m_is_show_limit_tip = true;
                    enable_send_button(input_box.Text);
                }
            };

            // Clearing the hint raises TextChanged with empty text, which leaves the button
            // disabled until five characters are typed.
            input_box.GotFocus += (sender, e) =>
            {
                if (m_is_show_limit_tip)
                {
                    input_box.Text = "";
                    TextBoxExtension.SetForegroundKey(input_box, "Data.axis_label");
                    m_is_show_limit_tip = false;
                }
            };
            input_box.MouseEnter += (sender, e) =>
            {
                input_box.Focusable = true;
            };

            // Starts in the placeholder state; as in LostFocus, the gate is re-run after the flag
            // is set so the hint text cannot enable sending.
            input_box.Text = "请输入至少5个字符";
            m_is_show_limit_tip = true;
            enable_send_button(input_box.Text);

            input_box.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;

            // Return pressed anywhere inside the controller sends through the same path as a
            // click, so the same checks apply.
            this.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Return)
                {
                    on_click_send_button();
                }
            };
        }

        /// <summary>
        /// Runs on the UI thread. Validation failures are reported synchronously, while the actual
        /// post goes to a background thread.
        /// </summary>
        public void on_click_send_button()
        {
            if (!m_is_button_enable)
            {
                // Reports too-short input through the normal reply path, so the user sees the
                // failure popup carrying the hint text.
                this.Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, -1, "请输入至少5个字符");
                return;
            }
            UserInfo userInfo = Weldalio.Core.UserManagement.CurrentUser;
            // A null or bad user returns silently; a guest gets a popup tip and a cleared box
            // instead of a post.
            if (userInfo != null && !userInfo.is_bad())
            {
                if (userInfo.is_guest())
                {
                    m_tip_text_block.Text = "游客状态下只能浏览,暂不能发帖!";
                    if (DanmakuInstance.instance.target_element != null)
                    {
                        m_popup.PlacementTarget = DanmakuInstance.instance.target_element;
                    }
                    m_popup.IsOpen = true;
                    m_tip_timer.Start();
                    input_box.Clear();
                    return;
                }

            }
            else
            {
                return;
            }
            string str_text = input_box.Text;
            Security security = (m_navi as ISecuritySettable).Security;
            // Only these markets start a post; for any other market the click does nothing and the
            // input stays as typed.
            if (security.Market == Markets.ShanghaiStockA ||
                security.Market == Markets.ShenzhenStockA ||
                security.Market == Markets.ShanghaiIndex ||
                security.Market == Markets.ShenzhenIndex ||
                security.Market == Markets.ShanghaiRisk ||
                security.Market == Markets.QuitArrange)
            {
                // The post runs off the UI thread so the network call does not block the
                // interface; the text is read here and passed in as the thread argument.
                Thread t = new Thread(new ParameterizedThreadStart(thread_send_message));
                t.Start(str_text);
            }
        }

        /// <summary>
        /// Example: "abcd" (4 characters) disables sending; "abcde" enables it unless the
        /// placeholder flag is set.
        /// </summary>
        private void enable_send_button(string str_text)
        {
            if (str_text.Length < 5 || m_is_show_limit_tip)
            {
                m_is_button_enable = false;
            }
            else
            {
                m_is_button_enable = true;
            }
        }

        /// <summary>
        /// Returns the first IPv4 address listed for the local host name; if none is listed or the
        /// DNS lookup throws, the fixed fallback address is returned.
        /// </summary>
        public string get_ip()
        {
            string ip = "203.0.113.82";
            try
            {
                IPHostEntry ipe = Dns.GetHostEntry(Dns.GetHostName());
                foreach (IPAddress addr in ipe.AddressList)
                {
                    if (addr.AddressFamily.ToString() == "InterNetwork")
                    {
                        ip = addr.ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ip = "203.0.113.82";//default 
            }

            return ip;
        }

        /// <summary>
        /// Reads the cookie value from the "hxcookie" section of the current account's glt.ini
        /// under the application folder and caches it once it is non-empty; later calls return the
        /// cached value without reading the file again.
        /// </summary>
        public string get_cookie()
        {
            if (string.IsNullOrEmpty(m_str_cookie))
            {
                if (UserManagement.CurrentUser != null)
                {
                    string str_name = DataService.Current.auth_info.UserAccount;
                    string filename = System.AppDomain.CurrentDomain.BaseDirectory + "users/" + str_name + "/glt_cfg/glt.ini";
                    if (System.IO.File.Exists(filename))
                    {
                        StringBuilder writable_buf = new StringBuilder(2048);
                        // If the read with a 2048-character buffer reports a negative result, it
                        // is repeated with a 4096-character buffer.
                        if (ini_file.GetPrivateProfileString("hxcookie", "cookie", "", writable_buf, 2048,
                            filename) < 0)
                        {
                            writable_buf = new StringBuilder(4096);
                            ini_file.GetPrivateProfileString("hxcookie", "cookie", "", writable_buf, 4096,
                                   filename);
                        }
                        string str_cookie = writable_buf.ToString();
                        if (!string.IsNullOrEmpty(str_cookie))
                        {
                            m_str_cookie = str_cookie;
                            return str_cookie;
                        }
                    }
                }
            }

            return m_str_cookie;
        }

        /// <summary>
        /// Runs on the worker thread started by on_click_send_button, with the message text as obj;
        /// outcomes are reported by raising on_reply_handle through the dispatcher.
        /// </summary>
        public void thread_send_message(Object obj)
        {
            string _item_string = obj.ToString();
            string img = "";
            string ip = get_ip();
            string cookie = http_request.current_cookie;
            if (string.IsNullOrEmpty(cookie))
            {
                this.Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, -1, "获取cookie为空");
                return;
            }
            //HttpRequest的current_cookie只过滤掉了timestamp和HevoSessionID,这里需要过滤多余的字段
            string source = cookie;
            string s1User = string.Empty;
            string s2Ticket = string.Empty;
            int ixFound = 0;
            // Keeps only the "user=" and "ticket=" pairs, each with its trailing semicolon; e.g.
            // "a=1;user=u1;ticket=t9;b=2" gives ixAppend 4 and ixFound 11, so the length is
            // 11-4+1=8 and "user=u1;" is kept, and the final result is "user=u1;ticket=t9;". A
            // ticket with no following semicolon keeps the rest of the string.
            int ixAppend = source.IndexOf("user=");
            if (ixAppend >= 0)
            {
                ixFound = source.IndexOf(";", ixAppend);
                if (ixFound >= 0)
                {
                    s1User = source.Substring(ixAppend, ixFound - ixAppend + 1);
                }
                else
                {
                    s1User = source;
                }
            }

            ixAppend = source.IndexOf("ticket=");
            if (ixAppend >= 0)
            {
                ixFound = source.IndexOf(";", ixAppend);
                if (ixFound > 0)
                {
                    s2Ticket = source.Substring(ixAppend, ixFound - ixAppend + 1);
                }
                else
                {
                    s2Ticket = source.Substring(ixAppend);
                }
            }

            source = s1User + s2Ticket;
            Security security = (m_navi as ISecuritySettable).Security;
            // The placeholders take the security code, the message, an empty image, the local IP
            // and the trimmed cookie, in that order.
            string send_message_post_param = string.Format(send_message_url, security.Code.ToString(), _item_string, img, ip, source);
            http_request request = new http_request();
            request.set_header("charset", "UTF-8\r\n");
            request.set_user_agent("Cookie Session");

            // The formatted parameter string is passed as the post data.
            http_response send_message_response = request.post("http://t.forum.example/api.php", send_message_post_param, null);
            if (send_message_response != null)
            {
                string str_response = send_message_response.get_string(Encoding.UTF8);
                if (!string.IsNullOrEmpty(str_response))
                {
                    XmlDocument xml = new XmlDocument();
                    try
                    {
                        xml.LoadXml(str_response);
                        XmlElement rootElement = xml.DocumentElement;
                        // The reply root must carry errorCode and errorMsg children. An errorCode
                        // of 0 means success, and any other value is a failure reported with
                        // errorMsg. Missing elements or malformed XML throw, are caught below and
                        // end in the generic failure reply.
                        if (!rootElement.IsEmpty)
                        {
                            int errorCode = Convert.ToInt32(rootElement["errorCode"].InnerText);
                            string errorMsg = rootElement["errorMsg"].InnerText;
                            if (errorCode == 0)
                            {
                                // On success the posted text itself, not the server message, is
                                // passed on, so on_handle_reply can add it to the visible danmaku
                                // views.
                                this.Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, send_success, _item_string);
                                try
                                {
                                    // Failures of this action report are swallowed so they cannot
                                    // change the reply already raised.
                                    Bratenor.Current.SendAction(security.Market.ToString(), security.Code.ToString(), "弹幕条.发帖成功", Weldalio.Sdk.Bratenor.input_mode_type.GuiAuto, "");
                                }
                                catch (Exception ex)
                                {

                                }
                                
                                return;
                            }
                            else
                            {
                                try
                                {
                                    Bratenor.Current.SendAction(security.Market.ToString(), security.Code.ToString(), "弹幕条.发帖失败", Weldalio.Sdk.Bratenor.input_mode_type.GuiAuto, errorMsg);
                                }
                                catch (Exception ex)
                                {

                                }
                                this.Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, -1, errorMsg);
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            // Reached when there is no response, an empty body, an empty root element or any parse
            // error; a generic failure is reported.
            this.Dispatcher.Invoke(DispatcherPriority.Send, on_reply_handle, -1, "异常");
            try
            {
                Bratenor.Current.SendAction(security.Market.ToString(), security.Code.ToString(), "弹幕条.异常", Weldalio.Sdk.Bratenor.input_mode_type.GuiAuto, "");
            }
            catch (Exception ex)
            {

            }
        }
        //返回参数 -1 细节需要从str_msg中提取
        public void on_handle_reply(int msg_code, string str_msg)
        {
            // Clearing raises TextChanged with empty text. Both branches show the popup at the
            // shared target element when one is set, and the method ends by disabling the send
            // button.
            input_box.Clear();
            if (msg_code == send_success)
            {
                if (DanmakuInstance.instance.target_element != null)
                {
                    m_popup.PlacementTarget = DanmakuInstance.instance.target_element;
                }
                m_tip_text_block.Text = "发送成功";
                m_popup.IsOpen = true;
                // Adds the sent text with += to one_uesr_message of each view whose key element is
                // visible, so hidden views do not receive it.
                foreach (var obj in DanmakuInstance.instance.dic_wid_to_danmaku_view)
                {
                    if (obj.Key.IsVisible)
                    {
                        obj.Value.one_uesr_message += str_msg;
                    }
                }
                // Stopping before starting restarts the two-second countdown if an earlier tip is
                // still showing.
                m_tip_timer.Stop();
                m_tip_timer.Start();
            }
            else
            {
                //发送失败
                if (DanmakuInstance.instance.target_element != null)
                {
                    m_popup.PlacementTarget = DanmakuInstance.instance.target_element;
                }
                string str_tip = string.Empty;
                str_tip = string.Format("发送失败:{0}", str_msg);
                m_tip_text_block.Text = str_tip;
                m_popup.IsOpen = true;
                m_tip_timer.Stop();
                m_tip_timer.Start();
            }
            // Empty text is below five characters, so the button stays disabled until the user
            // types again.
            enable_send_button("");
        }
    } //class danmaku_controller
}
