/*
 * Provides a proxy and quote-server settings form for a login dialog. init wires every handler and
 * the timer, and Render lays out the form rows only the first time the control becomes visible.
 * Every time the control becomes visible, it rebuilds the server menu from DataCenter and reloads
 * the fields from ProxyManager.Current through InitSetting. Opening the server list pings the
 * listed hosts, at most once per 6-second timer window, and PingCompletedCallback writes times or
 * a no-response mark into per-server labels on the dispatcher. The test button and Save both write
 * the form into ProxyManager.Current, and Save then raises ReturnToMain, as the cancel button
 * does.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Weldalio.Core;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Net.NetworkInformation;
using System.Timers;
using Weldalio.UI.Controls;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.Sdk.HttpProxyHelper;
using Product.B2B.BaseControl;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Media;
using System.Windows.Threading;

using CancelButton = Product.B2B.BaseControl.CancelButton;
using OkButton = Product.B2B.BaseControl.OkButton;

namespace Product.B2B
{
    public class LoginSettingControl : UserControl
    {
        /// <summary>
        /// The quote server groups of DataCenter; those on port 443 are left out. Each read builds
        /// a new list.
        /// </summary>
        public List<DataServerGroup> list
        {
            get
            {
                return DataCenter.Current.ServerGroupsV2.Where(it => it.Port != 443).ToList();
            }
        }

        /// <summary>
        /// Gate for pinging when the server menu opens: it is cleared after each opening and set
        /// again by ping_timer, so repeated clicks within one timer interval keep the labels from
        /// the last ping.
        /// </summary>
        private bool is_can_ping = true;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, and its handler only sets
        /// is_can_ping.
        /// </summary>
        private System.Timers.Timer ping_timer = new System.Timers.Timer();
        #region 成员变量
        public CancelButton RightButton = new CancelButton("LoginBox.DialogCancel");

        public OkButton LeftButton = new OkButton("LoginBox.DialogOK")
        {
            Margin = new Thickness(0, 0, 10, 0),

            VerticalAlignment = VerticalAlignment.Center
        };

        /// <summary>
        /// Supplies MakeLoginWindow for both the test result and the empty-address message, so it
        /// must be set before either runs.
        /// </summary>
        public ILoginable Loginable;
        /// <summary>
        /// A subscriber must be attached before the cancel button or Save runs, since both invoke
        /// this event directly.
        /// </summary>
        public event ShowHandler ReturnToMain;
        
        StackPanel
            main_stack = new StackPanel
            {
                Orientation = Orientation.Vertical,
            };
        DockPanel
            dock_button = new DockPanel { LastChildFill = false };

        /// <summary>
        /// Makes Render run only the first time the control becomes visible.
        /// </summary>
        bool is_first_init = true;

        private const string reg_number = "^\\d{n}$";

        //现有控件
        TextBox
            tb_Address = new TextBox()
            {
                Name = "address",
                Tag = ""
            },
            tb_Port = new TextBox()
            {

                Name = "port",
                Tag = ""
            },
            tb_Username = new TextBox(),
            tb_Domain = new TextBox();
        PasswordBox tb_Password = new PasswordBox();
        //目前使用
        CuteComboBox ProxyTypeComboBox = new CuteComboBox();
        /// <summary>
        /// Holds a single item whose text mirrors the header of the clicked cm_ServerInfo entry;
        /// the mouse handler opens cm_ServerInfo in place of the normal drop-down.
        /// </summary>
        CuteComboBox ServerInfoComboBox = new CuteComboBox();
        ContextMenu cm_ServerInfo = new CuteContextMenu();

        CuteCheckBox cb_Green = new BaseControl.CuteCheckBox();
        TextBlock tb_green_tip;

        NormalBtn btn_Test = new NormalBtn()
        {
            Content = "测试代理",
            Margin = new Thickness(0, 0, 0, 12),
        };

        /// <summary>
        /// Hidden flag read by the test button, which enables the proxy only when this text is "1";
        /// choosing proxy index 0, 1 or 2 resets it to "-1".
        /// </summary>
        TextBox tb_True_Option = new TextBox() { Visibility = Visibility.Collapsed, Text = "-1", };

        //各区选项字典
        Dictionary<ProxyCategory, string> dic_proxy_type = new Dictionary<ProxyCategory, string> { { ProxyCategory.None, "不使用代理" }, { ProxyCategory.Socks5, "SOCKS5代理" }, { ProxyCategory.Http, "HTTP代理" }, };

        #endregion
        public LoginSettingControl(ILoginable loginable)
        {
            Loginable = loginable;
            this.init();
        }

        /// <summary>
        /// Joins the path to the application base directory by plain concatenation, so it must be
        /// relative to that directory.
        /// </summary>
        public static Image GetResImage(string path)
        {
            BitmapImage img = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + path));
            return new Image { Source = img, };
        }

        void Render()
        {

            // Grids from an earlier call still hold the field controls, and WPF allows each
            // element only one parent, so emptying them first lets those controls be added again.
            foreach (var it in main_stack.Children)
            {
                if (it is Panel)
                {
                    (it as Panel).Children.Clear();
                }
            }
            main_stack.Children.Clear();
            main_stack.Children.Add(make_item("代理类型", ProxyTypeComboBox));
            main_stack.Children.Add(make_item("地址", tb_Address));
            main_stack.Children.Add(make_item("端口", tb_Port));

            main_stack.Children.Add(make_item("用户名", tb_Username));
                          
            main_stack.Children.Add(make_item("密码", tb_Password));            

            // The flag box sits in the tree but is collapsed, so it takes no space.
            main_stack.Children.Add(tb_True_Option);
          
            var go = make_item("登录服务器", ServerInfoComboBox);
            main_stack.Children.Add(go);

            main_stack.Children.Add(btn_Test);
            main_stack.Children.Add(cb_Green);
            main_stack.Children.Add(tb_green_tip);


            // Both buttons dock right, and each later right-docked child sits left of the one
            // before, so LeftButton ends up left of RightButton.
            dock_button.Children.Clear();
            dock_button.AddChild(RightButton, Dock.Right);
            dock_button.AddChild(LeftButton, Dock.Right);
            main_stack.Children.Add(dock_button);

        }

        public void init()
        {

            // Both boxes share one length guard, which depends on the Name and Tag set in the
            // field initializers.
            tb_Address.TextChanged += over_length_textchanged;
            tb_Port.TextChanged += over_length_textchanged;

            foreach (var it in dic_proxy_type)
            {
                ProxyTypeComboBox.Items.Add(
                    make_proxytype_comboitem(it.Value, it.Key)
                    );
            }


            cb_Green.Content = "使用绿色通道（网络受阻专用）";
            // The tip is created here, so Render, which adds it, must run after init, as the
            // first-visible handler does; starting Hidden keeps its space reserved.
            tb_green_tip = new TextBlock()
            {
                Text = "温馨提示：仅当您的上网端口被限制时，才适合启用绿色通道。不建议在正常的网络环境下，启用该服务。\r\n 若直接连接绿色通道依然不能正常使用软件请尝试设置代理。",
                Visibility = Visibility.Hidden
            };
            cb_Green.Checked += (object sender, RoutedEventArgs e) =>
            {
                tb_green_tip.Visibility = Visibility.Visible;
            };
            cb_Green.Unchecked += (object sender, RoutedEventArgs e) =>
            {
                tb_green_tip.Visibility = Visibility.Hidden;
            };

            btn_Test.Width = 68;

            // The test writes the form into the shared ProxyManager.Current, so those values stay
            // there even if the dialog is cancelled. The port must parse as Int16: empty text or a
            // value above 32767 ends the test without running it.
            btn_Test.Click += (object sender, RoutedEventArgs e) =>
            {
                // Set on the worker thread and read when the dispatcher call's arguments are
                // built, after IsAvailable has returned.
                bool IsSuccess = false;
                // The whole control stays disabled until the result dialog closes, or until the
                // port text is rejected.
                this.IsEnabled = false;
                // Each click gets its own source, kept in test_task_list so holders of that list
                // can cancel a pending test; the token is checked before and after the
                // availability check and inside the dispatcher call.
                CancellationTokenSource cts = new CancellationTokenSource();
                CancellationToken token = cts.Token;

                // The item Tag is the ProxyCategory stored by make_proxytype_comboitem, so a proxy
                // item must be selected.
                ProxyManager.Current.Category = (ProxyCategory)(ProxyTypeComboBox.SelectedItem as ComboBoxItem).Tag;
                ProxyManager.Current.Host = tb_Address.Text;
                short test_port;
                if (!short.TryParse(tb_Port.Text, out test_port))
                {
                    this.IsEnabled = true;
                    return;
                }
                ProxyManager.Current.Port = test_port;
                ProxyManager.Current.UserName = tb_Username.Text;
                ProxyManager.Current.Password = tb_Password.Password;
                // tb_True_Option.Text must parse as a short; "-1" turns the proxy off for the test
                // and "1" turns it on.
                ProxyManager.Current.IsEnabled = Convert.ToInt16(tb_True_Option.Text) == 1 ? true : false;

                // The availability check runs inside this task, and its result reaches the UI only
                // through the Dispatcher.Invoke below; the state argument is passed but the body
                // reads ProxyManager.Current directly.
                Task.Factory.StartNew((p) =>
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    if (ProxyManager.Current.IsAvailable)
                    {
                        IsSuccess = true;
                    }

                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    // Invoke is synchronous, so the task waits until the UI thread has shown and
                    // closed the modal dialog that ShowDialog opens inside the delegate.
                    this.Dispatcher.Invoke(DispatcherPriority.Send, new Action<bool,CancellationToken>((bool success, CancellationToken inner_token) =>
                    {

                        if (inner_token.IsCancellationRequested)
                        {
                            return;
                        }

                        // Both the message suffix and the icon key follow success; for example, a
                        // failed check uses "DrawingGroup.LoginError.Big".
                        var msg = Loginable.MakeLoginWindow("代理服务器测试" + (success ? "成功！" : "失败！"), success ? "DrawingGroup.LoginOk" : "DrawingGroup.LoginError.Big", "提示", true, false);

                        msg.message_textblock.VerticalAlignment = VerticalAlignment.Center;

                        msg.text_dock_panel.VerticalAlignment = VerticalAlignment.Center;

                        // These layout settings match the empty-address message in Save: a 38-unit
                        // body with vertically centred text.
                        msg.body_dock_panel.Height = 38;

                        msg.body_dock_panel.VerticalAlignment = VerticalAlignment.Top;


                        if (inner_token.IsCancellationRequested)
                        {
                            return;
                        }


                        if (inner_token.IsCancellationRequested)
                        {
                            return;
                        }

                        msg.ShowDialog();

                        // The form is re-enabled only after ShowDialog returns; a cancelled token
                        // ends the task before this line, leaving IsEnabled as it is.
                        this.IsEnabled = true;

                    }), IsSuccess, token);

                }, ProxyManager.Current, token);

                // One source is added for each click that passes the port check.
                test_task_list.Add(cts);
            };
            btn_Test.HorizontalAlignment = HorizontalAlignment.Right;
            btn_Test.SetResourceReference(Control.ForegroundProperty, "BaseBrush.TextHighLight");
            btn_Test.SetResourceReference(Control.BorderBrushProperty, "BaseBrush.Text");

            cb_Green.Margin = new Thickness(0, 0, 0, 21);

            LeftButton.Click += (object sender, RoutedEventArgs e) =>
            {
                Save();
            };

            RightButton.Click += (object sender, RoutedEventArgs e) =>
            {
                ReturnToMain();
            };

            ProxyTypeComboBox.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
            {
                // Index 0 (no proxy) disables the address, port, credential and test controls but
                // leaves their text; indexes 1 and 2 enable them all.
                if (ProxyTypeComboBox.SelectedIndex == 0)
                {
                    tb_Address.IsEnabled = false;
                    tb_Port.IsEnabled = false;
                    tb_Username.IsEnabled = false;
                    tb_Password.IsEnabled = false;
                    btn_Test.IsEnabled = false;
                    tb_True_Option.Text = "-1";
                }

                else if (ProxyTypeComboBox.SelectedIndex == 1 || ProxyTypeComboBox.SelectedIndex == 2)
                {
                    tb_Address.IsEnabled = true;
                    tb_Port.IsEnabled = true;
                    tb_Username.IsEnabled = true;
                    tb_Password.IsEnabled = true;
                    btn_Test.IsEnabled = true;
                    tb_True_Option.Text = "-1";
                }

                else if (ProxyTypeComboBox.SelectedIndex == 3)
                {
                    tb_Address.IsEnabled = false;
                    tb_Port.IsEnabled = false;
                    tb_Username.IsEnabled = true;
                    tb_Password.IsEnabled = true;
                    btn_Test.IsEnabled = true;
                }
            };
            // Setting index 0 raises SelectionChanged, so the form starts with those controls
            // disabled until InitSetting applies the stored category.
            ProxyTypeComboBox.SelectedIndex = 0;

            this.Content = main_stack;
            this.SetResourceReference(Control.BackgroundProperty, "BaseBrush.Background");
            // The combo border follows the menu: highlighted while cm_ServerInfo is open and
            // restored when it closes.
            cm_ServerInfo.Opened += (object sender, RoutedEventArgs e) =>
            {
                ServerInfoComboBox.SetResourceReference(Control.BorderBrushProperty, "BaseBrush.Main");
            };
            cm_ServerInfo.Closed += (object sender, RoutedEventArgs e) =>
            {
                ServerInfoComboBox.SetResourceReference(Control.BorderBrushProperty, "BaseBrush.Border");
            };
            ServerInfoComboBox.PreviewMouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                cm_ServerInfo.PlacementTarget = sender as UIElement;
                cm_ServerInfo.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                cm_ServerInfo.IsOpen = true;
                // Marking the press handled keeps the combo from opening its own drop-down, so
                // only cm_ServerInfo appears below it.
                e.Handled = true;
                // Entries with a Tag are servers; the automatic entry has none and is skipped.
                // Example: with two servers and is_can_ping true, two pings start; a second click
                // within the same timer interval starts none.
                foreach (var i in cm_ServerInfo.Items)
                {
                    if (i is MenuItem && (i as MenuItem).Tag != null)
                    {
                        var x = (i as MenuItem).Tag as DataServerGroup;
                        if (is_can_ping)
                        {
                            this.GetPingTime(x);
                        }
                    }
                }
                is_can_ping = false;
            };

            this.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
                bool is_visible;
                // Only the change to visible does work; hiding the control does nothing.
                if (e.NewValue is bool && (is_visible = (bool)e.NewValue))
                {
                    if (is_first_init)
                    {
                        Render();
                        is_first_init = false;
                    }
                    // Each show rebuilds the combo, the menu and both label lists, which resets
                    // the combo text to the automatic choice and drops any earlier check mark.
                    ServerInfoComboBox.Items.Clear();
                    cm_ServerInfo.Items.Clear();
                    PingListLabel.Clear();
                    IpListLabel.Clear();
                    var auto_combo = new ComboBoxItem { Content = "自动选择" };
                    ServerInfoComboBox.Items.Add(auto_combo);
                    ServerInfoComboBox.SelectedIndex = 0;

                    // The list is read again from DataCenter here, so servers on port 443 never
                    // appear.
                    foreach (var item in list)
                    {

                        var ping_label = new Label
                        {
                            Margin = new Thickness(10, 0, 0, 0),
                            Tag = item,
                            VerticalAlignment = VerticalAlignment.Center,
                        };
                        // The same text labels the menu row and is stored as the DockPanel Tag,
                        // where set_cb_server_info reads it back for the combo.
                        var ip_str = "行情服务器" + WebTools.GetIpLastString(item.HostOrIp);
                        TextBlock ip_label = new TextBlock()
                        {
                            Text = ip_str,
                            VerticalAlignment = VerticalAlignment.Center
                    };
                        var dock_layout = new DockPanel()
                        {
                            Tag = ip_str,
                        };
                        // Ping results find this label through its Tag's HostOrIp, so groups with
                        // the same host show the same result.
                        PingListLabel.Add(ping_label);
                        IpListLabel.Add(ip_label);
                        dock_layout.AddChild(ip_label, Dock.Left);
                        dock_layout.AddChild(ping_label, Dock.Left);
                        var CuteMenu = new CuteMenuItem
                        {
                            Header = dock_layout,
                            Tag = item,
                        };
                        (CuteMenu).Click += Menu_item_Click;
                        cm_ServerInfo.Items.Add(CuteMenu);
                    }
                    var sp = new CuteMenuItem
                    {
                        Header = new TextBlock { Text = "自动选择" },
                    };
                    (sp).Click += Menu_item_Click;

                    // The automatic entry goes first and carries no Tag, so checking it makes
                    // get_selected_server return null.
                    cm_ServerInfo.Items.Insert(0, sp);

                    // Runs after the menu is built and reloads every proxy field from
                    // ProxyManager.Current, replacing edits left from an earlier show.
                    InitSetting();

                }
            };
            // Starts the timer that reopens the ping gate every 6 seconds.
            ping_timer.Interval = 6000;
            ping_timer.Elapsed += ping_timer_elapsed;
            ping_timer.Enabled = true;
        }

        private void Menu_item_Click(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            // Every entry is unchecked first so at most one stays checked, which
            // get_selected_server relies on.
            foreach (var it in cm_ServerInfo.Items)
            {
                (it as MenuItem).IsChecked = false;
            }
            menu.IsChecked = true;
            var content = menu.Header;
            set_cb_server_info(content);
        }

        /// <summary>
        /// Server rows keep their display text in the DockPanel Tag and the automatic row in its
        /// TextBlock; any other header type leaves the combo unchanged.
        /// </summary>
        private void set_cb_server_info(object content)
        {
            DockPanel tmp;
            if ((tmp = content as DockPanel) != null)
            {
                (ServerInfoComboBox.SelectedItem as ComboBoxItem).Content = tmp.Tag.ToString();
                return;
            }
            TextBlock tb;
            if ((tb = content as TextBlock) != null)
            {
                (ServerInfoComboBox.SelectedItem as ComboBoxItem).Content = tb.Text;
            }
        }

        /// <summary>
        /// Limits length by reverting to the last accepted text kept in Tag. Example for the port
        /// box (limit 6): "123456" is stored, a seventh digit gives "1234567", which exceeds 6, so
        /// the text is set back to "123456".
        /// </summary>
        void over_length_textchanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            e.Handled = true;
            // Boxes with any other Name keep int.MaxValue and so are never trimmed.
            int max_length = int.MaxValue;

            switch (tb.Name)
            {
                case "address":
                    max_length = 15;
                    break;
                case "port":
                    max_length = 6;
                    break;
            }
            tb.SelectionStart = tb.Text.Length;
            if (tb.Text.Length > max_length)
            {
                // Assigning Text raises this handler again; the restored value is within the
                // limit, so that second pass only stores it back in Tag.
                tb.Text = tb.Tag.ToString();

                return;
            }
            if (tb.Text.Length == max_length)
            {

                tb.Tag = tb.Text;

                tb.SelectionStart = tb.Text.Length;
                return;
            }

            tb.Tag = tb.Text;
        }

        void ping_timer_elapsed(object sender, ElapsedEventArgs e)
        {
            is_can_ping = true;
        }



        /// <summary>
        /// Starts a ping, then puts a busy indicator on each label whose server has the same
        /// HostOrIp until PingCompletedCallback writes the result. An exception from creating or
        /// sending the ping is swallowed before the labels change.
        /// </summary>
        public void GetPingTime(DataServerGroup sInfo)
        {
            try
            {
                PingEx ping = new PingEx(sInfo.HostOrIp) { ServerInfo = sInfo };
                ping.PingCompleted += new PingCompletedEventHandler(PingCompletedCallback);
                ping.Send();
                foreach (var i in PingListLabel)
                {
                    if (i.Tag is DataServerGroup && (i.Tag as DataServerGroup).HostOrIp.Equals(sInfo.HostOrIp))
                    {
                        var bb = new BusyBox
                        {
                            Margin = new Thickness(20, 0, 0, 0),
                            Width = 14,
                            Height = 14,
                            Content = new WeldalioIcon("Wait"),
                        };
                        i.Content = bb;
                    }
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Builds one form row: a right-aligned caption ending in a colon in the first column and
        /// the input in the second, split 0.33 to 0.67 star in a row 26 units high; the input's
        /// margin and foreground are overwritten here.
        /// </summary>
        private Grid make_item(string value, Control input)
        {
            var grid = new Grid();

            grid.AddColumns(new GridLength(0.33, GridUnitType.Star), new GridLength(0.67, GridUnitType.Star));

            grid.AddRow(new GridLength(26));

            var tb_label = new TextBlock()
            {
                Text = value + ":",

                TextWrapping = TextWrapping.Wrap,
            };

            tb_label.HorizontalAlignment = HorizontalAlignment.Right;
            tb_label.VerticalAlignment = VerticalAlignment.Center;
            grid.VerticalAlignment = VerticalAlignment.Center;
            tb_label.SetResourceReference(TextBlock.FontSizeProperty, "FontSize.Small");
            

            grid.AddElement(tb_label, 0, 0);
            input.Margin = new Thickness(7, 0, 0, 0);
            input.SetResourceReference(Control.ForegroundProperty, "BaseBrush.TextHighLight");
            grid.AddElement(input, 1, 0);

            grid.Margin = new Thickness(0, 0, 0, 12);

            return grid;
        }

        /// <summary>
        /// The category is stored on both the item and its TextBlock; the test and Save handlers
        /// read the item's Tag.
        /// </summary>
        private ComboBoxItem make_proxytype_comboitem(string text, ProxyCategory proxyType)
        {
            return new CuteComboBoxItem
            {
                Content = new TextBlock
                {
                    Text = text,
                    Tag = proxyType,
                },
                Tag = proxyType,
            };
        }

        /// <summary>
        /// Handles a finished PingEx by keeping FastTime as the lowest successful round-trip seen
        /// so far, posting a label update to the dispatcher and signalling the AutoResetEvent
        /// passed as e.UserState. Example: replies of 40 ms and then 25 ms leave FastTime at 25.
        /// </summary>
        private void PingCompletedCallback(object sender, PingCompletedEventArgs e)
        {
            PingReply reply = e.Reply;
            string ip = (sender as PingEx).ip;
            string time = reply != null ? reply.RoundtripTime.ToString() : null;
            // Only successful replies faster than FastTime lower it; the return for a missing
            // server record happens after FastTime has already changed.
            if (e.Cancelled == false && e.Error == null && reply != null && reply.Status != IPStatus.TimedOut && FastTime > reply.RoundtripTime)
            {
                FastTime = reply.RoundtripTime;
                var ser = (sender as PingEx).ServerInfo;
                if (ser == null || string.IsNullOrEmpty(ser.HostOrIp))
                {
                    return;
                }
            }
            if (e.Cancelled)
            {
                ((AutoResetEvent)e.UserState).Set();

            }
            // Errors, missing replies and timeouts mark every matching label as not responding and
            // stop here; other statuses fall through and show their round-trip time.
            if (e.Error != null || reply == null || reply.Status == IPStatus.TimedOut)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                {
                    foreach (var i in PingListLabel)
                    {
                        // On failure, as on success, the label is matched by the pinged host.
                        if (i.Tag is DataServerGroup && (i.Tag as DataServerGroup).HostOrIp.Equals((sender as PingEx).ip))
                        {
                            i.Content = "未响应";
                        }
                    }
                }));
                ((AutoResetEvent)e.UserState).Set();
                return;
            }
            // BeginInvoke queues the update on the UI thread without waiting; the time text was
            // taken from the reply before queuing.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {
                foreach (var i in PingListLabel)
                {
                    if (i.Tag is DataServerGroup && (i.Tag as DataServerGroup).HostOrIp.Equals(ip))
                    {
                        i.Content = "(" + time + "ms)";
                    }
                }

            }));
            ((AutoResetEvent)e.UserState).Set();
        }

        /// <summary>
        /// Returns the Tag of the first checked entry; this is null when nothing is checked or when
        /// the automatic entry is checked.
        /// </summary>
        DataServerGroup get_selected_server()
        {
            foreach (MenuItem it in cm_ServerInfo.Items)
            {
                if (it.IsChecked == true)
                {
                    return it.Tag as DataServerGroup;
                }
            }
            return null;
        }

        /// <summary>
        /// The proxy index is a cast of the category enum, relying on the combo order noted at
        /// dic_proxy_type. Setting the text boxes runs the length guard, which stores their text in
        /// Tag, and tb_Port's Tag is then replaced with the port number.
        /// </summary>
        void InitSetting()
        {

            ProxyTypeComboBox.SelectedIndex = (int)ProxyManager.Current.Category;
            tb_Address.Text = ProxyManager.Current.Host;
            tb_Address.Tag = ProxyManager.Current.Host;
            tb_Port.Text = ProxyManager.Current.Port.ToString();
            tb_Port.Tag = ProxyManager.Current.Port;
            tb_Username.Text = ProxyManager.Current.UserName;
            tb_Password.Password = ProxyManager.Current.Password;
        }


        List<Label> PingListLabel = new List<Label>();
        List<TextBlock> IpListLabel = new List<TextBlock>();

        /// <summary>
        /// long.MaxValue means no successful ping yet, and Save checks for that value.
        /// </summary>
        long FastTime = long.MaxValue;
        public List<CancellationTokenSource> test_task_list = new List<CancellationTokenSource>();
        List<ProxyManager> IEpInfo;
        /// <summary>
        /// The address is required only while its box is enabled, that is, for a proxy index other
        /// than 0; if it is empty, a message is shown and nothing is saved.
        /// </summary>
        public void Save()
        {
            if (string.IsNullOrWhiteSpace(tb_Address.Text) && tb_Address.IsEnabled == true)
            {
                var msg = Loginable.MakeLoginWindow("代理服务器地址不能为空！", "DrawingGroup.LoginError.Big", "提示", true, false);

                msg.message_textblock.VerticalAlignment = VerticalAlignment.Center;

                msg.text_dock_panel.VerticalAlignment = VerticalAlignment.Center;

                msg.body_dock_panel.Height = 38;

                msg.body_dock_panel.VerticalAlignment = VerticalAlignment.Top;

                msg.ShowDialog();


                return;
            }

            // An empty or blank port saves as 0.
            string port = "0";
            if (!string.IsNullOrWhiteSpace(tb_Port.Text))
            {
                port = tb_Port.Text;
            }

            // IsEnabled here depends only on the combo index (false for index 0, true otherwise),
            // unlike the test button, which reads tb_True_Option.
            ProxyManager.Current.IsEnabled = ProxyTypeComboBox.SelectedIndex == 0 ? false : true;
            ProxyManager.Current.Category = (ProxyCategory)(ProxyTypeComboBox.SelectedItem as ComboBoxItem).Tag;
            ProxyManager.Current.Host = tb_Address.Text;
            ProxyManager.Current.Port = Convert.ToInt16(port);
            ProxyManager.Current.UserName = tb_Username.Text;
            ProxyManager.Current.Password = tb_Password.Password;
            ProxyManager.Current.Host = tb_Address.Text;

            // When no server entry is checked and no ping has succeeded yet, every listed server
            // is pinged again; ReturnToMain runs without waiting for the replies.
            if (get_selected_server() == null && FastTime == long.MaxValue)
            {
                PingListLabel.Clear();
                foreach (var it in list)
                {
                    GetPingTime(it);
                }
            }
            ReturnToMain();
        }
    }
}
