/*
 * Shows the securities chosen by a stock-selection strategy in a security grid widget, under a
 * header label that summarises how many were chosen and a twelve-month, 3-day holding backtest.
 * set_securitiesAsync pushes the list into the grid and writes the header with "--" placeholders.
 * When a selection message and at least one security are present, it then requests backtest
 * statistics over HTTP and rewrites the header with the first result's win rate and average
 * income. The message is also stored in selection_param, which the details button places into a
 * report URL opened in a new window. KeyboardElfModule is a separate viewable module that creates
 * a KeyboardElfWidget.
 */
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.EventAggragetor;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace Weldalio.Widgets
{
    // 策略选股结果；

    #region selected_grid

    public class selected_grid : UserControl
    {
        protected ViewableModule parent_module;
        private Label grid_label;
        private Button lookup;
        public selected_grid(ViewableModule module)
        {
            // grid_label and lookup must exist before create_selected_grid runs, because
            // create_title adds both to the header it builds.
            this.grid_label = new Label { Height = 25, Margin = new Thickness(2, 2, 0, 0), Padding = new Thickness(6, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center };
            this.lookup = new Button()
            {
                Background = Brushes.Transparent,
                BorderThickness = ThickNessHelper.zero,
            };
            selection_param = string.Empty;
            this.grid_label.SetBackgroundKey(BrushKeys.F1);
            this.parent_module = module;
            Border content = new Border { BorderThickness = new Thickness(0, 0, 2, 0) };
            DockPanel panel = this.create_selected_grid(Blocks.local_securities);
            content.Child = panel;
            this.Content = content;
        }

        private DockPanel create_title()
        {
            
            // LastChildFill is off, so the details button placed after the label is not stretched
            // across the rest of the header.
            DockPanel dock = new DockPanel { Children = { this.grid_label }, LastChildFill = false };
            
            var lookup_mask = new TextBlock() { Text = "查看详情" };
            lookup_mask.SetForegroundKey(BrushKeys.SecurityName);
            this.lookup.Content = lookup_mask;
            // The button starts collapsed. When clicked, it opens a report URL built from
            // selection_param and a twelve-month date range.
            this.lookup.Visibility = Visibility.Collapsed;
            this.lookup.Click += (sender, e) =>
            {
                DateTime endTime = DateTime.Now;
                DateTime startTime = endTime.AddMonths(-12);
                // selection_param fills {0} unescaped inside the URL fragment, followed by 3 and
                // then the yyyyMMdd start and end dates, twelve months apart.
                string url = "http://www.Iwencai.com/regression/result-normal?qs=pc_~client~stock~backtest~all~xbclienthcjg#{0}/3/{1}/{2}/0.001&source=client";
                string url2 = string.Format(url, this.selection_param, startTime.ToString("yyyyMMdd"), endTime.ToString("yyyyMMdd"));
                popup_news_window(url2);
            };
            dock.Children.Add(this.lookup);
            DockPanel.SetDock(dock, Dock.Top);
            return dock;
        }

        private WebBrowser m_browser;
        private Image ie6_image;
        /// <summary>
        /// The last message passed to set_securitiesAsync, possibly empty, kept for the details
        /// URL.
        /// </summary>
        string selection_param;
        private void popup_news_window(string url)
        {
            // Windows opened earlier by this control are hidden, not closed, before a new window
            // is created.
            if (m_browser != null) {
                var w = WeldalioWindow.GetParentWindow(m_browser);
                if (w != null && w.IsVisible) {
                    w.Hide();
                }
            }

            if (ie6_image != null)
            {
                var w = WeldalioWindow.GetParentWindow(ie6_image);
                if (w != null && w.IsVisible)
                {
                    w.Hide();
                }
            }

            var win = new WeldalioWindow(false, false) { Title = "问财选股" };

            // On IE6 a bundled tip image is shown instead of loading the page; if building or
            // showing it throws, a text message takes its place.
            if (WebControlInstance.instance.is_ie6())
            {
                try
                {
                    if (ie6_image == null)
                    {
                        ie6_image = new Image();
                        var image = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/ie6_tip.png"));
                        ie6_image.Height = 218;
                        ie6_image.Width = 329;
                        ie6_image.Source = image;
                        ie6_image.Stretch = Stretch.None;
                    }
                    win.Content = ie6_image;
                    this.SetBackgroundKey(BrushKeys.F1);
                }
                catch (Exception)
                {
                    win.Content = new Label { Content = "您的IE版本过低，无法打开该页面。\r\n请升级至IE8及以上", VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center };
                }
            }
            else
            {
                // A new browser is created for each click, and m_browser points at the newest one,
                // so only that window is hidden on the next click.
                m_browser = new WebBrowser();
                win.Content = m_browser;
                m_browser.Navigate(url);
            }



            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.Loaded += (sender1, e1) =>
            {
                var wnd = sender1 as WeldalioWindow;
                if (wnd != null)
                {
                    wnd.SetTitleContent("问财选股");
                    wnd.MaximizeButton.Visibility = Visibility.Collapsed;
                }
            };
            win.Show();
        }
        private Widget favourite_grid;
        /// <summary>
        /// The header dock is the first child and the grid the last; with LastChildFill left at its
        /// default of true, the grid fills the space below the header.
        /// </summary>
        private DockPanel create_selected_grid(Block id)
        {
            DockPanel result = new DockPanel { Children = { this.create_title() } };

            this.favourite_grid = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            (this.favourite_grid as IBlockSettable).block = id;
            this.favourite_grid.CastGroup = WidgetGroups.Number01;
            this.favourite_grid.Margin = new Thickness(2, 0, 0, 2);
            this.favourite_grid.Name = "智能选股";
            this.favourite_grid.BorderThickness = new Thickness(1, 0, 1, 1);
            DockPanel.SetDock(this.favourite_grid, Dock.Top);
            result.Children.Add(this.favourite_grid);
            return result;
        }
        private List<Security> securities; // 选出来的股票
        /// <summary>
        /// A null list shows a count of 0 and skips the backtest request, just as an empty list or
        /// an empty message does.
        /// </summary>
        public async Task set_securitiesAsync(List<Security> new_securities, string msg)
        {
            (this.favourite_grid as ILocalSecuritiesSettable).local_securities = new_securities;
            this.securities = new_securities;
            // The placeholder header stays if the request is skipped, reports an error, or cannot
            // be parsed.
            string title_v = $"共选出{this.securities?.Count ?? 0}只股票。回测结果：近十二个月，持股3天最大上涨概率--,平均涨幅--";
            this.grid_label.Content = Languages.GetCurrentLanguageText(title_v);
            // 这里须请求回测数据
            if (!string.IsNullOrEmpty(msg) && this.securities != null && this.securities.Count > 0)
            {
                this.selection_param = msg;
                DateTime endTime = DateTime.Now;
                DateTime startTime = endTime.AddMonths(-12);
                // msg is escaped before concatenation. daysForSaleStrategy=3 asks for the 3-day holding
                // figures that the label describes.
                string url = "http://www.Iwencai.com/backtest/statisticyieldbacktestapi?query=" + Uri.EscapeDataString(msg) + "&daysForSaleStrategy=3&startDate=" + startTime.ToString("yyyyMMdd")+"&endDate="+endTime.ToString("yyyyMMdd");
                // The HTTP call sits outside the try block, so its exceptions reach the caller.
                // When this runs on the UI thread, the await resumes there, so the header updates
                // below also run on that thread.
                string result = await Globals.HttpGetStringAsync(url);
                // Any exception from parsing is swallowed and leaves the placeholder header.
                // Examples are malformed JSON, a missing data, averageIncome or winRate property,
                // or a data value that is not an array.
                try 
                {
                    using JsonDocument document = JsonDocument.Parse(result);
                    JsonElement root = document.RootElement;
                    // Success rule: if errorcode exists it must read "0"; otherwise, if error
                    // exists, it must read "False". With neither property the response counts as
                    // successful.
                    bool success = true;
                    JsonElement errorcode;
                    JsonElement error;
                    if (root.TryGetProperty("errorcode", out errorcode))
                    {
                        success = errorcode.ToString() == "0";
                    }
                    else if (root.TryGetProperty("error", out error))
                    {
                        success = error.ToString() == "False";
                    }
                    if (success)
                    {
                        // Only the first element of data is used: the loop stops after one header
                        // update, or at once if either field fails to parse as a double. For
                        // winRate 0.625 and averageIncome 0.0123 the header reads 62.50% and
                        // 1.23%.
                        foreach (var item in root.GetProperty("data").EnumerateArray())
                        {
                            string spwlv = item.GetProperty("averageIncome").ToString();
                            string spowv = item.GetProperty("winRate").ToString();
                            double spwl;
                            double spow; 

                            if (!double.TryParse(spwlv, out spwl) || !double.TryParse(spowv, out spow))
                            {
                                break;
                            }
                            string newtitle = $"共选出{this.securities.Count}只股票。回测结果：近十二个月，持股3天最大上涨概率{spow.ToString("P")},平均涨幅{spwl.ToString("p")}";
                            this.grid_label.Content = Languages.GetCurrentLanguageText(newtitle);
                            break;
                        }
                    }
                }
                catch (Exception) { }

            }
            else
            {
                // The message is stored even when no request is made, so the details URL always
                // uses the latest call's message.
                this.selection_param = msg;
            }
        }
    }





    #endregion

    /// <summary>
    /// Supplies a KeyboardElfWidget under the KeyboardElf widget key, passing this module to the
    /// widget's constructor.
    /// </summary>
    public class KeyboardElfModule : ViewableModule
    {
        public KeyboardElfModule() : base()
        {
        }
        public override string WidgetKey => WidgetKeys.KeyboardElf;
        public override Widget CreateWidget()
        {
            return new KeyboardElfWidget(this);
        }
    }
}
