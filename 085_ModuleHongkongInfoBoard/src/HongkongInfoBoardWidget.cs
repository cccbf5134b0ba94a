/*
 * Shows a one-row board of quota figures for the cross-border trading channel chosen through the
 * block property, refreshed by a timed subscription to an XML file. Setting block picks the title,
 * shows or hides the figures depending on the Hong Kong Level-2 access cached at construction, and
 * restarts the feed when the widget is visible. StartDataFeed cancels any existing subscription
 * before request_data opens a new one. Each push reaches handle_request_data on the UI thread,
 * which picks the record for the current block and formats its item values through get_number into
 * the TextBlocks. A button can open a single reused web window that is torn down when it closes.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Weldalio.Sdk.Quotes;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Module.HongkongInfoBoard
{
    public class HongkongInfoBoardWidget : Widget, IBlockSettable
    {
        /// <summary>
        /// Channel title at the left of the row; its text comes from a resource key chosen in the
        /// block setter.
        /// </summary>
        TextBlock first_title = new TextBlock();

        /// <summary>
        /// Value fields start as "--", the same text get_number returns for unparsable input, so
        /// they show it until the first matching push arrives.
        /// </summary>
        TextBlock used_totol = new TextBlock()
        {
            Text = "--",
            MinWidth = 50,
            Padding = new Thickness(6, 0, 6, 0)
        };
        TextBlock totol = new TextBlock()
        {
            Text = "--",
            MinWidth = 50,
            Padding = new Thickness(6, 0, 6, 0),
        };
        TextBlock today_used = new TextBlock()
        {
            Text = "--",
            MinWidth = 50,
            Padding = new Thickness(6, 0, 6, 0),
        };
        TextBlock today_balance = new TextBlock()
        {
            Text = "--",
            MinWidth = 50,
            Padding = new Thickness(6, 0, 6, 0),
        };

        /// <summary>
        /// Caption blocks whose resource texts are set in CreateDefaultLayout, where each caption
        /// is placed directly before a value field.
        /// </summary>
        TextBlock DRZJLR = new TextBlock();
        TextBlock DRYE = new TextBlock();
        TextBlock LJSY = new TextBlock();

        /// <summary>
        /// Holds the browser of the one open web window; null means no window is open, which
        /// on_show_web_dialog uses to decide whether to create one.
        /// </summary>
        WebControl _browser_control;

        private Block _block;

        public HongkongInfoBoardWidget(ViewableModule parent_module) : base(parent_module)
        {
            // Level-2 access is read once here; the block setter relies on this cached value and
            // never reads it again.
            IsHongKongLevel2 = Helpers.IsHongKongLevel2();
        }

        /// <summary>
        /// Builds a right-docked button (LastChildFill is off, so it keeps its own width) whose
        /// click opens the Level-2 web window.
        /// </summary>
        DockPanel GetYunYingButton()
        {
            Button button = new Button
            {
                Width = 79,
                Height = 28,
                Content = "立即领取",
            };
            button.Click += UserGetLevel2Event;
            button.SetBackgroundKey("Brush.Rise");
            DockPanel dock = new DockPanel();
            dock.LastChildFill = false;
            dock.Children.Add(button);
            DockPanel.SetDock(button, Dock.Right);
            return dock;
        }

        private void UserGetLevel2Event(object sender, RoutedEventArgs e)
        {
            ShowWebWindow();
        }

        private void ShowWebWindow()
        {
            on_show_web_dialog("http://client.example/html/level2send/indexPop.html", "免费领取LEVEL-2权限");
        }

        void on_show_web_dialog(string url, string name)
        {
            var web_window = new WeldalioWindow(true, false);
            web_window.EnableEscapeQuit();
            // Only one web window exists at a time: if a browser is already open, creation is
            // skipped and the open browser is just navigated to the new url.
            if (_browser_control == null)
            {
                _browser_control = new WebControl(ModuleHost.GetViewableModule(InternalKeys.HkSeats));

                web_window.Content = _browser_control;
                // Navigation waits for Loaded, so it starts only once the control is in the
                // window's visual tree.
                _browser_control.Loaded += (sender1, e1) => _browser_control.navigate(url);

                web_window.Width = 750;
                web_window.Height = 570;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                web_window.Owner = Window.GetWindow(this) as WeldalioWindow;

                web_window.Loaded += (sender2, e2) =>
                {
                    // An empty or null name leaves the window's default title.
                    if (!string.IsNullOrEmpty(name))
                    {
                        var title_content = name;
                        web_window.SetTitleContent(title_content);
                        web_window.Title = title_content;
                    }
                };

                // Disposing the browser and clearing the field on close lets the next call build a
                // fresh window instead of navigating a closed one.
                web_window.Closed += (sender3, e3) =>
                {
                    // GC WebBrowser refrence
                    _browser_control?._webbrowser.Dispose();
                    _browser_control = null;
                    web_window = null;
                };

                web_window.Show();
                return;
            }

            _browser_control.navigate(url);

        }

        /// <summary>
        /// Formats a numeric string with Chinese magnitude units and keeps the sign: "250000000"
        /// gives i = 2.5 and "2.50亿", "-56789" gives i = 5.6789 and "-5.68万", "500" stays "500",
        /// and unparsable text gives "--".
        /// </summary>
        private string get_number(string data)
        {
            double number = 0;
            string return_string = "--";
            if (double.TryParse(data, out number))
            {
                bool isPositive = true;
                if (number < 0)
                {
                    number = Math.Abs(number);
                    isPositive = false;
                }
                double i = number / 100000000;

                // The test is strictly greater than 1, so exactly 100000000 falls through to the 万
                // branch and shows "10000万".
                if (i > 1)
                {
                    // At 10000 亿 or more the decimals are dropped (F0); below that two are kept
                    // (F2).
                    return_string = (i >= 10000) ? i.ToString("F0") + "亿" : i.ToString("F2") + "亿";
                    if (!isPositive)
                        return_string = "-" + return_string;
                    return return_string;
                }
                i = number / 10000;
                return_string = (i > 1) ? Math.Round(i, 2) + "万" : number.ToString();
                if (!isPositive)
                    return_string = "-" + return_string;

            }
            return return_string;
        }

        /// <summary>
        /// Selects the channel the board shows and reconfigures the row; value must be non-null
        /// because Equals is called on it, and label must already exist, so CreateDefaultLayout has
        /// to run first.
        /// </summary>
        public Block block
        {
            get
            {

                return _block;
            }
            set
            {
                _block = value;

                // The hk_all block without Level-2 access shows only a left-aligned prompt in
                // first_title, hides every figure and caption, and returns before the feed is
                // restarted.
                if ((value.Equals(Blocks.hk_all)) && (IsHongKongLevel2.Equals(false)))
                {
                    first_title.set_ui_text("Product.HongkongL2.ToolTip");
                    label.Margin = new Thickness(5, 0, 0, 0);
                    label.HorizontalContentAlignment = HorizontalAlignment.Left;
                    label.VerticalContentAlignment = VerticalAlignment.Center;


                    used_totol.Visibility = Visibility.Collapsed;
                    totol.Visibility = Visibility.Collapsed;
                    today_used.Visibility = Visibility.Collapsed;
                    today_balance.Visibility = Visibility.Collapsed;
                    DRZJLR.Visibility = Visibility.Collapsed;
                    DRYE.Visibility = Visibility.Collapsed;
                    LJSY.Visibility = Visibility.Collapsed;
                    return;
                }
                else
                {
                    // used_totol serves as the marker for the collapsed state set above; when it
                    // is collapsed, all seven blocks are made visible again.
                    if (used_totol.Visibility == Visibility.Collapsed)
                    {
                        used_totol.Visibility = Visibility.Visible;
                        totol.Visibility = Visibility.Visible;
                        today_used.Visibility = Visibility.Visible;
                        today_balance.Visibility = Visibility.Visible;

                        DRZJLR.Visibility = Visibility.Visible;
                        DRYE.Visibility = Visibility.Visible;
                        LJSY.Visibility = Visibility.Visible;
                    }
                    // Left alignment likewise marks the prompt layout, so the margin and centering
                    // are restored only when coming from it.
                    if ((label.HorizontalContentAlignment.Equals(HorizontalAlignment.Left)))
                    {
                        label.Margin = new Thickness(0, 0, 0, 0);
                        label.HorizontalContentAlignment = HorizontalAlignment.Center;

                    }

                    // With Level-2 access, the hk_all block hides the whole row.
                    if ((value == Blocks.hk_all) && (IsHongKongLevel2 == true))
                    {
                        label.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        label.Visibility = Visibility.Visible;
                    }
                }
                // Only the four channel blocks get a title here; other blocks keep whatever text
                // first_title already has.
                if (value == Blocks.sh_through)
                    first_title.set_ui_text("Product.ShanghaiStockExchange3");
                else if (value == Blocks.hk_through)
                    first_title.set_ui_text("Product.HkExchangeShanghai3");
                else if (value == Blocks.sz_hk)
                    first_title.set_ui_text("Product.SHkExchange3");
                else if (value == Blocks.hk_sz)
                    first_title.set_ui_text("Product.HkExchangeShen3");
                // A visible widget resubscribes at once so the new block's record is shown;
                // request_data would skip a hidden one anyway.
                if (IsVisible)
                {
                    StopDataFeed();
                    StartDataFeed();
                }
            }
        }

        public bool is_sort_default_header
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        System.Windows.Controls.Label label;

        bool IsHongKongLevel2;
        /// <summary>
        /// In a DockPanel, children dock left by default, and because LastChildFill is true by
        /// default, the final child, totol, takes the remaining width.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();
            label = new System.Windows.Controls.Label
            {
                MinHeight = 26,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            used_totol.SetForegroundKey("Brush.Macro");
            totol.SetForegroundKey("Brush.Macro");
            today_used.SetForegroundKey("Brush.Macro");
            today_balance.SetForegroundKey("Brush.Macro");
            layout.SetBackgroundKey("TabItem.Static.Background");
            layout.Content = label;
            DockPanel dock_panel = new DockPanel();
            dock_panel.Children.Add(first_title);
            dock_panel.Children.Add(DRZJLR);
            DRZJLR.set_ui_text("Product.InflowOftheDay2");
            dock_panel.Children.Add(today_used);
            DRYE.set_ui_text("Product.Remain2");
            dock_panel.Children.Add(DRYE);
            LJSY.set_ui_text("Product.AccumulativeUse2");
            dock_panel.Children.Add(today_balance);
            dock_panel.Children.Add(LJSY);
            dock_panel.Children.Add(totol);
            label.Content = dock_panel;
            return layout;
        }

        Subscriptor sub_timer;

        /// <summary>
        /// Registered through SetPushHandlerByUiThread, so it can write TextBlock.Text directly.
        /// </summary>
        void handle_request_data(Subscriptor sender, PushData data)
        {
            // Any failure, such as bad XML, a missing id attribute or a payload without
            // request_ReplyData.data read through dynamic, is swallowed, and the fields keep their
            // previous text.
            try
            {
                string data_string = ((dynamic)data).request_ReplyData.data;

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(data_string);
                string xpath = "/result/record";
                foreach (XmlNode xmlnode in doc.SelectNodes(xpath))
                {
                    string type = xmlnode.FirstChild.InnerText;//sh是表示沪股通，hk表示港股通
                    // && binds tighter than ||, so each pair ties one block to its record type;
                    // for hk_sz the record type is "sg".
                    if ((_block == Blocks.sh_through) && (type == "sh") || (_block == Blocks.hk_through) && (type == "hk") ||
                        (_block == Blocks.sz_hk && type == "sz") || (_block == Blocks.hk_sz) && (type == "sg"))
                    {
                        foreach (XmlNode node in xmlnode)
                        {
                            if (node.Name == "item")
                            {
                                //290:额度合计 920360:已使用 920425:余额(现在都只用于沪股通) 3446:成交额
                                string id = node.Attributes["id"].Value;
                                // Item ids map to fields: 290 to today_balance, 920360 to
                                // today_used, 920425 to used_totol and 3446 to totol; any other id
                                // is ignored.
                                if (id.CompareTo("290") == 0)
                                    today_balance.Text = get_number(node.InnerText);
                                else if (id.CompareTo("920360") == 0)
                                    today_used.Text = get_number(node.InnerText);
                                else if (id.CompareTo("920425") == 0)
                                    used_totol.Text = get_number(node.InnerText);
                                else if (id.CompareTo("3446") == 0)
                                    totol.Text = get_number(node.InnerText);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing while hidden; otherwise it subscribes to a timed fetch of /zx/shhk.xml with
        /// a period argument of 5000 and keeps the Subscriptor in sub_timer so it can be cancelled.
        /// </summary>
        void request_data()
        {
            if (IsVisible == false)
                return;
            InfoServerFileRequestArgs xml_request_args = new InfoServerFileRequestArgs("/zx/shhk.xml");
            var sub_request_args = new TimingRequestSubscriptionArgs("沪港通定时器", xml_request_args, 5000);
            sub_timer = DataService.Current.Provider.SendSubscription(sub_request_args);
            sub_timer.SetPushHandlerByUiThread(handle_request_data);
        }

        public override void StartDataFeed()
        {
            // Cancelling first keeps a restart from leaving two timers pushing into the same
            // handler.
            sub_timer?.Cancel();
            request_data();
        }

        public override void StopDataFeed()
        {
            sub_timer?.Cancel();
        }

        /// <summary>
        /// Only SH and HK market changes restart the feed; any other market leaves it running.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market == "SH" || market == "HK")
                RestartDataFeed();
        }
    }
}
