/*
 * A panel that shows a security grid under a one-line header, and fills that header with a
 * twelve-month backtest summary for the current selection. The constructor builds the title row
 * and the grid inside a right-bordered container. set_securities passes the list to the grid,
 * stores the query text and sends an HTTP backtest request, and the reply is handled on the UI
 * thread to write the header text. The title's lookup button builds a results-page address from
 * the stored query and the same date window, then opens it through popup_news_window.
 * backtest_request numbers each set_securities call so that only the newest reply can change the
 * header.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.UI;

namespace Module.TorteLio
{
    public class selected_grid : UserControl
    {
        protected ViewableModule parent_module;

        WebBrowser m_browser;
        /// <summary>
        /// Built once on first use and reused by every later popup, so it must be detached from its
        /// previous window before it is shown again.
        /// </summary>
        Image ie6_image;

        Widget favourite_grid;
        /// <summary>
        /// Kept so the reply handler can put the selection size into the header text.
        /// </summary>
        List<Security> securities;
        Label grid_label = new Label() { Height = 25, Margin = new Thickness(2, 2, 0, 0), Padding = new Thickness(6, 0, 0, 0), FontSize = 14, VerticalContentAlignment = VerticalAlignment.Center};
        Button lookup = new Button() { Background = Brushes.Transparent,BorderThickness = new Thickness(0) };
        /// <summary>
        /// Stays empty until set_securities receives a non-empty list, then holds the last query
        /// text for the lookup address.
        /// </summary>
        string selection_param = string.Empty;
        /// <summary>
        /// Raised on every set_securities call, including empty ones, so an empty selection also
        /// makes any pending reply stale.
        /// </summary>
        int backtest_request;
        public selected_grid(ViewableModule module)
        {
            grid_label.SetBackgroundKey("Brush.Module");

            parent_module = module;

            Border border = new Border() { BorderThickness = new Thickness(0, 0, 2, 0)};
            // The grid is bound to the local-securities block, which set_securities later fills
            // through ILocalSecuritiesSettable.
            DockPanel panel = create_selected_grid(Blocks.local_securities);
            border.Child = panel;
            this.Content = border;
        }

        private DockPanel create_title()
        {
            // The label is added first and takes the default left dock. LastChildFill is false, so
            // the lookup button keeps its natural size instead of filling the rest of the row.
            DockPanel root = new DockPanel()
            {
                Children = {grid_label},
                LastChildFill = false
            };

            TextBlock hyperlink = new TextBlock() { Text = "查看详情" };
            hyperlink.SetForegroundKey("Brush.SecurityCode");
            lookup.Content = hyperlink;
            lookup.Visibility = Visibility.Collapsed;
            lookup.Click += (sender, e) =>
            {
                DateTime now = DateTime.Now;
                // The window runs from twelve months before now up to now, and both ends are
                // formatted as yyyyMMdd. AddMonths moves the day back to the month's last day when
                // the earlier month is shorter.
                DateTime year = now.AddMonths(-12);
                // The fragment carries the query, the 3-day holding period, and the start and end
                // dates, matching the parameters that set_securities sends.
                string url = string.Format("http://www.Iwencai.com/regression/result-normal?qs=pc_~client~stock~backtest~all~xbclienthcjg#{0}/3/{1}/{2}/0.001&source=client", selection_param,year.ToString("yyyyMMdd"),now.ToString("yyyyMMdd"));
                popup_news_window(url);
            };

            root.Children.Add(lookup);

            DockPanel.SetDock(root, Dock.Top);
            return root;
        }

        void popup_news_window(string url)
        {
            // Close any window opened earlier from this panel before opening a new one. Each call
            // replaces m_browser, so only the most recent browser window is tracked.
            if (m_browser != null)
            {
                WeldalioWindow owner = m_browser.get_nearest_parent_with_type<WeldalioWindow>();
                if (owner != null && owner.IsVisible)
                    owner.Close();
                m_browser.Dispose();
                m_browser = null;
            }

            if (ie6_image != null)
            {
                WeldalioWindow owner = ie6_image.get_nearest_parent_with_type<WeldalioWindow>();
                if (owner != null && owner.IsVisible)
                    owner.Close();
                // A WPF element can have only one parent, so the reused image is removed from the
                // old window before the new window takes it.
                if (owner != null)
                    owner.Content = null;
            }

            WeldalioWindow window = new WeldalioWindow(false, false)
            {
                Title = "问财选股"
            };

            // On the IE6 path, the panel shows a static image in place of the page, and m_browser
            // stays null.
            if (WebControlInstance.instance.is_ie6())
            {
                try
                {
                    if (ie6_image == null)
                    {
                        ie6_image = new Image();
                        // The image is loaded from a res folder under the application base
                        // directory.
                        Uri uri = new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/ie6_tip.png");
                        BitmapImage bitmapImage = new BitmapImage(uri);
                        ie6_image.Height = 218;
                        ie6_image.Width = 329;
                        ie6_image.Source = bitmapImage;
                        ie6_image.Stretch = Stretch.None;
                    }
                    window.Content = ie6_image;
                    this.SetBackgroundKey("Brush.Module");
                }
                catch (Exception)
                {
                    // This runs if building or loading the image throws, and shows a centered text
                    // message in its place.
                    window.Content = new Label() { Content = "您的IE版本过低，无法打开该页面。\r\n请升级至IE8及以上", VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center };
                }

            }
            else
            {
                m_browser = new WebBrowser();
                window.Content = m_browser;
                m_browser.Navigate(url);
            }
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The title content and the hidden maximize button are applied once the window has
            // loaded.
            window.Loaded += (sender1, e1) =>
            {
                WeldalioWindow weldalioWindow = sender1 as WeldalioWindow;
                if (weldalioWindow != null)
                {
                    weldalioWindow.SetTitleContent("问财选股");
                    weldalioWindow.MaximizeButton.Visibility = Visibility.Collapsed;
                }
            };
            window.Show();
        }

        DockPanel create_selected_grid(Block id)
        {
            DockPanel panel = new DockPanel()
            {
                Children = {create_title()}
            };

            // The widget comes from the SecurityGrid module, and the casts below expect it to
            // implement IBlockSettable and, later, ILocalSecuritiesSettable.
            favourite_grid = ModuleHost.GetViewableModule(InternalKeys.SecurityGrid).CreateWidget();
            (favourite_grid as IBlockSettable).block = id;
            favourite_grid.CastGroup = WidgetGroups.Number01;
            favourite_grid.Margin = new Thickness(2, 0, 0, 2);
            favourite_grid.Name = "智能选股";
            favourite_grid.BorderThickness = new Thickness(1, 0, 1, 1);
            DockPanel.SetDock(favourite_grid, Dock.Top);
            panel.Children.Add(favourite_grid);

            return panel;
        }

        public void set_securities(List<Security> securities,string msg)
        {
            (favourite_grid as ILocalSecuritiesSettable).local_securities = securities;
            this.securities = securities;
            // The counter is taken before the empty check, so a reply still in flight for an
            // earlier call is ignored after this.
            int request_id = ++backtest_request;

            if (securities == null || securities.Count <= 0)
            {
                // An empty or null list clears the header at once and sends no request.
                grid_label.Content = string.Empty;
            }
            else
            {
                selection_param = msg;
                DateTime now = DateTime.Now;
                DateTime year = now.AddMonths(-12);
                // The query is escaped for the URL, and null is treated as an empty string. The
                // holding-period and date parameters match those in the lookup address.
                http_RequestArgs request = new http_RequestArgs("http://www.Iwencai.com/backtest/statisticyieldbacktestapi?query=" + Uri.EscapeDataString(msg ?? string.Empty) + "&daysForSaleStrategy=3&startDate=" + year.ToString("yyyyMMdd") + "&endDate=" + now.ToString("yyyyMMdd"));
                // The header keeps its earlier text until this reply arrives.
                DataService.Current.Provider.SendRequest(request).DoneUI((req, rpy) =>
                    {
                        http_ReplyData data = rpy as http_ReplyData;
                        // Any parse or lookup failure is swallowed here, leaving the header
                        // empty. A reply to an earlier selection is dropped.
                        try
                        {
                            // The request is registered with the timer before the staleness check,
                            // so stale replies are also handed over.
                            GC_Timer_Instance.GetInstance().AddNewRequest(req);
                            if (request_id != backtest_request)
                                return;
                            grid_label.Content = string.Empty;
                            JObject jObj = JObject.Parse(data.data);

                            // Only the first entry of "data" is read. If either figure fails to
                            // parse, the loop stops and the header stays empty.
                            foreach (var item in jObj["data"].Children())
                            {
                                string earnings = item["averageIncome"].ToString();
                                string registrationfees = item["winRate"].ToString();

                                double earningsrate, registrationrate;
                                if (!double.TryParse(earnings, out earningsrate))
                                    break;
                                if (!double.TryParse(registrationfees, out registrationrate))
                                    break;

                                // The "P" and "p" formats multiply by 100 and add a percent sign
                                // in the current culture. For example, a winRate of 0.6 shows as
                                // about 60.00%, and an averageIncome of 0.0125 as about 1.25%.
                                // Because of the request check above, the count here belongs to
                                // the same call.
                                string msg1 = string.Format("共选出{0}只股票。回测结果：近十二个月，持股3天最大上涨概率{1},平均涨幅{2}", this.securities.Count, registrationrate.ToString("P"), earningsrate.ToString("p"));
                                grid_label.Content = msg1;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    });
            }
        }
    }
}
