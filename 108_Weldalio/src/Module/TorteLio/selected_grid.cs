/*
 * Shows a screened list of securities in a grid widget taken from the host's security-grid module.
 * Above the grid sit a label with the count and backtest figures and a button for a detail page.
 * set_securitiesAsync pushes a new list into the grid, writes a placeholder label, then asks a
 * remote backtest API for twelve-month, three-day-holding statistics on the query msg and fills
 * the label from the reply. A request counter shared across calls lets only the latest call write
 * the label. The detail button opens a popup with a browser on a page built from the same stored
 * query, or a hint image when the embedded browser reports IE6.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Newtonsoft.Json.Linq;
using System.Windows.Media.Imaging;

namespace Module.TorteLio
{
    public class selected_grid : UserControl
    {
        protected ViewableModule parent_module;
        private WebBrowser m_browser;
        private Image ie6_image;

        private Widget favourite_grid;
        private List<Security> securities;
        /// <summary>
        /// Holds the count and backtest summary; set_securitiesAsync rewrites it on every call.
        /// </summary>
        private Label grid_label = new Label() { Height = 25, Margin = new Thickness(2, 2, 0, 0), Padding = new Thickness(6, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center };
        private Button lookup = new Button() { Background = Brushes.Transparent, BorderThickness = ThickNessHelper.zero };


        /// <summary>
        /// The last query passed to set_securitiesAsync. It is stored even when no backtest runs,
        /// and the detail button reads it later.
        /// </summary>
        private string selection_param = string.Empty;
        /// <summary>
        /// Bumped once per set_securitiesAsync call; each call keeps its own number and drops its
        /// reply if a newer call has bumped the counter since.
        /// </summary>
        private int backtest_request;
        /// <summary>
        /// The grid is bound to Blocks.local_securities before any list is supplied.
        /// </summary>
        public selected_grid(ViewableModule module)
        {
            ContentControlExtension.SetBackgroundKey(grid_label, BrushKeys.Module);
            this.parent_module = module;
            Border pad = new Border() { BorderThickness = new Thickness(0, 0, 2, 0) };
            DockPanel dp = this.create_selected_grid(Blocks.local_securities);
            pad.Child = dp;
            this.Content = pad;
        }


        private DockPanel create_title()
        {
            // LastChildFill is false so the detail button keeps its own width instead of
            // stretching over the rest of the row.
            DockPanel p = new DockPanel { Children = { grid_label },  LastChildFill = false };
            TextBlock tb = new TextBlock() { Text = "查看详情" };
            TextBlockExtension.SetForegroundKey(tb, BrushKeys.SecurityCode);
            lookup.Content = tb;
            lookup.Visibility = Visibility.Collapsed;
            lookup.Click += (sender, e) =>
            {
                // The date window is rebuilt at click time. The start is twelve months before now
                // and the end is now, both as yyyyMMdd, and they go into the fragment with the
                // stored query and a holding period of 3, the same period the API request uses.
                DateTime dt = System.DateTime.Now;
                DateTime last = dt.AddMonths(-12);
                string iwencai_url = string.Format(@"http://www.Iwencai.com/regression/result-normal?qs=pc_~client~stock~backtest~all~xbclienthcjg#{0}/3/{1}/{2}/0.001&source=client", selection_param, last.ToString("yyyyMMdd"), dt.ToString("yyyyMMdd"));
                popup_news_window(iwencai_url);
            };
            p.Children.Add(lookup);
            DockPanel.SetDock(p, Dock.Top);
            return p;
        }

        private void popup_news_window(string url)
        {
            // Only one popup is kept visible: any window that still holds the previous browser or
            // hint image is closed before a new one opens.
            if (m_browser != null)
            {
                WeldalioWindow win = WeldalioWindow.GetParentWindow(m_browser);
                if (win != null && win.IsVisible)
                {
                    win.Close();
                }
                // The browser is disposed after its window is closed, and the field is cleared, so
                // the non-IE6 branch below always starts from a null browser.
                m_browser.Dispose();
                m_browser = null;
            }

            // The hint image is not disposed but kept for reuse in the next popup, so only its old
            // window is closed.
            if (ie6_image != null)
            {
                WeldalioWindow win = WeldalioWindow.GetParentWindow(ie6_image);
                if (win != null && win.IsVisible)
                {
                    win.Close();
                }
            }
            WeldalioWindow wnd = new WeldalioWindow(false, false) { Title = "问财选股" };
            // When the embedded browser engine reports IE6 no page is loaded, and the window shows
            // a fixed-size hint image instead.
            if (WebControlInstance.instance.is_ie6())
            {
                try
                {
                    if (ie6_image == null)
                    {
                        ie6_image = new Image();
                        BitmapImage bi = new BitmapImage(new Uri(System.AppDomain.CurrentDomain.BaseDirectory + "res/ie6_tip.png"));
                        ie6_image.Height = 218;
                        ie6_image.Width = 329;
                        ie6_image.Source = bi;
                        ie6_image.Stretch = System.Windows.Media.Stretch.None;
                    }
                    // A WPF element can have only one logical parent, so the image is detached
                    // from the window that last held it before it becomes this window's content.
                    ContentControl owner = ie6_image.Parent as ContentControl;
                    if (owner != null)
                    {
                        owner.Content = null;
                    }
                    wnd.Content = ie6_image;
                    UserControlExtension.SetBackgroundKey(this, BrushKeys.Module);
                }
                catch (Exception ex)
                {
                    // Any exception while loading or placing the image falls back to a plain text
                    // label in the same window.
                    wnd.Content = new Label() { Content = "您的IE版本过低，无法打开该页面。\r\n请升级至IE8及以上", VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center };
                }
            }
            else
            {
                // A new WebBrowser is made for each popup, and m_browser then points only at the
                // newest, so only that one's window gets closed next time.
                m_browser = new WebBrowser();
                wnd.Content = m_browser;
                m_browser.Navigate(url);
            }
            wnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            wnd.Loaded += (sender1, e1) =>
            {
                WeldalioWindow win = sender1 as WeldalioWindow;
                if (win != null)
                {
                    win.SetTitleContent("问财选股");
                    win.MaximizeButton.Visibility = Visibility.Collapsed;
                }
            };
            wnd.Show();
        }

        /// <summary>
        /// The as-casts assume the widget from the security-grid module implements IBlockSettable
        /// and, later, ILocalSecuritiesSettable; otherwise the property set throws
        /// NullReferenceException.
        /// </summary>
        private DockPanel create_selected_grid(Block id)
        {
            DockPanel container = new DockPanel { Children = { create_title() } };

            favourite_grid = ModuleHost.GetViewableModule(InternalKeys.SecurityGrid).CreateWidget();
            (favourite_grid as IBlockSettable).block = id;
            favourite_grid.CastGroup = WidgetGroups.Number01;
            favourite_grid.Margin = new Thickness(2, 0, 0, 2);
            favourite_grid.Name = "智能选股";
            favourite_grid.BorderThickness = new Thickness(1, 0, 1, 1);
            DockPanel.SetDock(favourite_grid, Dock.Top);
            container.Children.Add(favourite_grid);
            return container;

        }
             
        /// <summary>
        /// The order matters: the grid and counter are updated first, then a placeholder label with
        /// -- values stays until a reply fills it. With an empty msg or a null or empty list, the
        /// query is still stored but no request is made.
        /// </summary>
        public async Task set_securitiesAsync(List<Security> new_securities, string msg)
        {
            (favourite_grid as ILocalSecuritiesSettable).local_securities = new_securities;
            securities = new_securities;
            int request = ++backtest_request;

            // The count shows 0 when the list is null.
            grid_label.Content = string.Format("共选出{0}只股票。回测结果：近十二个月，持股3天最大上涨概率--,平均涨幅--", securities == null ? 0 : securities.Count);
            if (string.IsNullOrEmpty(msg) || securities == null || securities.Count <= 0)
            {
                selection_param = msg;
                return;
            }
            selection_param = msg;
            DateTime dt = System.DateTime.Now;
            DateTime last = dt.AddMonths(-12);

            // msg is escaped before it is appended to the query string, and holding for 3 days matches
            // the 3 in the detail URL.
            string resultStr = await Globals.HttpGetStringAsync("http://www.Iwencai.com/backtest/statisticyieldbacktestapi?query=" + Uri.EscapeDataString(msg) + "&daysForSaleStrategy=3&startDate=" + last.ToString("yyyyMMdd") + "&endDate=" + dt.ToString("yyyyMMdd"));
            // Example: calls A and B take numbers 1 and 2; if A's reply arrives after B has
            // started, 1 differs from 2 and A returns without touching the label.
            if (request != backtest_request)
            {
                return;
            }
            // A reply that is not JSON, or that lacks data, ends in the catch below and leaves the
            // placeholder label in place.
            try
            {
                // Only the first element of the data array is read, since the loop breaks after it
                // either way; if either value fails to parse as a double, the placeholder stays.
                JObject jdata = JObject.Parse(resultStr);
                IEnumerable<JToken> results = jdata["data"].Children();
                foreach (var result in results)
                {
                    string averageIncome = result["averageIncome"].ToString();
                    string winRate = result["winRate"].ToString();
                    double averageIncomedb, winRatedb;
                    bool bo1 = double.TryParse(averageIncome, out averageIncomedb);
                    bool bo2 = double.TryParse(winRate, out winRatedb);
                    if (!bo1 || !bo2)
                    {
                        break;
                    }
                    // P multiplies by 100 and adds a percent sign, so a winRate of 0.55 reads
                    // 55.00% under en-US formatting; the lowercase p behaves the same.
                    string str3 = String.Format("共选出{0}只股票。回测结果：近十二个月，持股3天最大上涨概率{1},平均涨幅{2}", securities.Count, winRatedb.ToString("P"), averageIncomedb.ToString("p"));
                    grid_label.Content = str3;
                    break;
                }
            }
            catch (Exception ex)
            {
                
            }
        }
    }
}
