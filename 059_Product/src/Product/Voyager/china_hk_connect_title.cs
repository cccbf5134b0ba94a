/*
 * Shows a title bar of four market panels, each with three capital figures, and refreshes them
 * from a server XML file while the bar is visible. The title class lays the four
 * sub_item_info_control panels side by side, opens a timed subscription when it becomes visible
 * and cancels it when hidden. Each pushed reply is handled on the UI thread: every /result/record
 * is routed by the text of its first child to one panel. That panel's update picks values by item
 * id and shows each one divided by 100000000, with two decimals.
 */
using System;
using System.Xml;
using System.Windows.Interactivity;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Media;
using Weldalio.Sdk.Quotes;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
    class china_hk_connect_title : WidgetLayout
    {
        /// <summary>
        /// Holds the one live subscription, or null when none is running; start and stop both
        /// cancel it first, so at most one runs at a time.
        /// </summary>
        private Subscriptor sub_timer;
        /// <summary>
        /// Each panel gets a localisation key for its caption and a fixed width of 220.
        /// </summary>
        private sub_item_info_control sh_hk = new sub_item_info_control("Product.ShanghaiStockExchange2") { Width = 220 };
        private sub_item_info_control sz_hk = new sub_item_info_control("Product.ShenStockExchange2") { Width = 220 };
        private sub_item_info_control hk_sh = new sub_item_info_control("Product.HkExchangeShanghai2") { Width = 220 };
        private sub_item_info_control hk_sz = new sub_item_info_control("Product.HkExchangeShen2") { Width = 220 };

        public china_hk_connect_title()
        {
            //系统标题栏
            Border bd = new Border() { BorderThickness = new Thickness(0, 0, 0, 0) };
            bd.SetBorderBrushKey("Brush.Border");
            // With LastChildFill off, the last panel keeps its fixed width instead of stretching
            // over the rest of the bar.
            DockPanel dock = new DockPanel() { LastChildFill = false };
            dock.Children.Add(sh_hk);
            dock.Children.Add(sz_hk);
            dock.Children.Add(hk_sh);
            dock.Children.Add(hk_sz);
            dock.SetBackgroundKey("Brush.Module");
            bd.Child = dock;
            Content = bd;
            // Visibility alone drives polling, so a hidden bar sends no requests.
            IsVisibleChanged += this.TittleVisibleChanged;
        }
        private void TittleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                start_data_service();
            }
            else
            {
                stop_data_service();
            }
        }

        private void handle_request_data(Subscriptor sender, dynamic data)
        {
            // Any exception ends the whole reply silently; panels updated earlier in the loop keep
            // the new values and the rest keep their old ones.
            try
            {
                // The payload is dynamic, so a missing member throws at run time and lands in the
                // catch below.
                string xmlString = data.data.request_ReplyData;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlString);
                string path = "/result/record";
                foreach (XmlNode node in doc.SelectNodes(path))
                {
                    // The first child's text picks the panel; a record with no children throws
                    // here and stops the loop. Codes other than the four below are ignored.
                    string code = node.FirstChild.InnerText;
                    if (code == "sh")
                    {
                        sh_hk.update(node);
                    }
                    else if (code == "hk")
                    {
                        hk_sh.update(node);
                    }
                    else if (code == "sz")
                    {
                        sz_hk.update(node);
                    }
                    else if (code == "sg")
                    {
                        hk_sz.update(node);
                    }
                }

            }
            catch (Exception)
            {
               
            }
        }


        public override void start_data_service()
        {

                // Cancelling first keeps repeated visibility changes from stacking subscriptions.
                if (sub_timer != null)
                {
                    sub_timer.Cancel();
                    sub_timer = null;
                }

                InfoServerFileRequestArgs args = new InfoServerFileRequestArgs("/zx/shhk.xml");
                // Requests the file /zx/shhk.xml on a timer, with an interval argument of 1000*30.
                TimingRequestSubscriptionArgs param = new TimingRequestSubscriptionArgs("沪港通定时器",args,1000*30);
                sub_timer = DataService.Current.Provider.SendSubscription(param);
                // Pushes arrive on the UI thread, so the handler can set label contents directly.
                sub_timer.SetPushHandlerByUiThread(handle_request_data);
      
        }

        public override void stop_data_service()
        {
            if (sub_timer != null)
            {
                sub_timer.Cancel();
                sub_timer = null;
            }
        }
    }

    class sub_item_info_control : UserControl
    {
        Label flow_in_capital;//流进资金
        Label today_remain_capital;//今日余额
        Label total_capital;//累计买入
        Label title;
        /// <summary>
        /// Static, so every panel shares this one brush for its value labels.
        /// </summary>
        public static Brush gray_blue = QuickBrushes.DataMacro;

        public sub_item_info_control(string nameKey)
        {
            // Values start as "--" until the first reply fills them in.
            flow_in_capital = new Label()
            {
                Content = "--",
                Foreground = gray_blue,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Padding = new Thickness(6, 0, 0, 0)
            };
            today_remain_capital = new Label()
            {
                Content = "--",
                Foreground = gray_blue,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Padding = new Thickness(0)
            };
            total_capital = new Label()
            {
                Content = "--",
                Foreground = gray_blue,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Padding = new Thickness(0)
            };
            title = new Label()
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                Padding = new Thickness(6, 0, 0, 0)
            };

            Border border = new Border()
            {
                BorderThickness = new Thickness(1),
                Margin = new Thickness(24, 12, 0, 12)
            };
            border.SetBorderBrushKey("Brush.Border");
            DockPanel dock = new DockPanel();
            border.Child = dock;

            dock.Children.Add(title);
            title.SetFontSizeKey("FontSize.Smaller");
            title.set_ui_text(nameKey);
            DockPanel.SetDock(title, Dock.Top);
            title.SetBackgroundKey("Brush.Bar");

            // The placements below use columns 0 to 2 and rows 0 and 1: captions go in row 0,
            // values in row 1, and column 0 is fixed at 80 pixels.
            Grid grid = new Grid() { Height = 52 };
            grid.set_grid_column_row(3, 2);
            Label other_text = new Label() { Padding = new Thickness(6, 3, 0, 0) };
            other_text.set_ui_text("Product.InflowOftheDay");
            grid.Children.Add(other_text);
            grid.ColumnDefinitions[0].Width = new GridLength(80, GridUnitType.Pixel);

            Label key_text = new Label() { Padding = new Thickness(0, 3, 0, 0) };
            key_text.set_ui_text("Product.Remain");
            grid.Children.Add(key_text);
            Grid.SetColumn(key_text, 1);

            Label huli_text = new Label() { Padding = new Thickness(0, 3, 0, 0) };
            huli_text.set_ui_text("Product.AccumulativeUse");
            Grid.SetColumn(huli_text, 2);
            grid.Children.Add(huli_text);

            grid.Children.Add(flow_in_capital);
            Grid.SetRow(flow_in_capital, 1);
            grid.Children.Add(today_remain_capital);
            Grid.SetRow(today_remain_capital, 1);
            Grid.SetColumn(today_remain_capital, 1);
            grid.Children.Add(total_capital);
            Grid.SetRow(total_capital, 1);
            Grid.SetColumn(total_capital, 2);
            dock.Children.Add(grid);
            DockPanel.SetDock(grid, Dock.Top);

            other_text.SetFontSizeKey("FontSize.Smallest");
            key_text.SetFontSizeKey("FontSize.Smallest");
            huli_text.SetFontSizeKey("FontSize.Smallest");
            flow_in_capital.SetFontSizeKey("FontSize.Smaller");
            today_remain_capital.SetFontSizeKey("FontSize.Smaller");
            total_capital.SetFontSizeKey("FontSize.Smaller");
            Content = border;
        }
        /// <summary>
        /// Only child elements named item are read. Ids 290, 920360 and 3446 set the remain, inflow
        /// and accumulated labels, and other ids are skipped. A label whose id is absent from the
        /// record keeps its earlier value. An item without an id attribute throws, and the caller's
        /// catch handles it.
        /// </summary>
        public void update(XmlNode record)
        {
            foreach (XmlNode item in record)
            {
                if (item.Name == "item")
                {
                    string id = item.Attributes["id"].Value;
                    if (id.CompareTo("290") == 0)
                    {
                        today_remain_capital.Content = get_number(item.InnerText);
                        continue;
                    }
                    else if (id.CompareTo("920360") == 0)
                    {
                        flow_in_capital.Content = get_number(item.InnerText);
                        continue;
                    }
                    else if (id.CompareTo("3446") == 0)
                    {
                        total_capital.Content = get_number(item.InnerText);
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Turns raw text into a display string scaled down by 100000000, or returns "--" when the
        /// text does not parse. Parsing uses the current culture's number format.
        /// </summary>
        string get_number(string data)
        {
            double d = 0.0d;

            string res = "--";
            if(!double.TryParse(data,out d))
            {
                return res;
            }
            bool positive = true;
            // The sign is taken off before scaling and put back afterwards. For example,
            // "-250000000" gives d = 250000000, which divides to 2.5 and formats as "2.50", so the
            // result is "-2.50".
            if (d < 0)
            {
                d = Math.Abs(d);
                positive = false;
            }
            res = (d / 100000000).ToString("F2");
            if (!positive)
                res = "-" + res;
           
            return res;
        }
    }
}
