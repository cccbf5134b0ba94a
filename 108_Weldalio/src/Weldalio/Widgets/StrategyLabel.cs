/*
 * A bordered label that shows a strategy title, a signed percentage with rise or fall colouring, a
 * busy indicator while the value is pending, and a details button. The title is built from
 * DefaultFomat, with {0} filled by "--" or by the day count given to SetDay. SetDefaultValue,
 * SetFlowerNotActiveValue, SetNullValue and SetValue switch between pending, idle, empty and
 * filled states by choosing which of the value text and the busy indicator is visible. Clicking
 * the details button builds a report URL from IwencaiQuery and a one-year date range, then opens
 * it in a new window, closing the window this label opened before.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    // 策略5日收益率，涨跌幅TextBlockHeader；
    internal class StrategyLabel : Label
    {
        /// <summary>
        /// Composite format string whose {0} receives either "--" or the day count; for a format of
        /// "{0} days", SetDay(5) makes the title "5 days". A placeholder beyond {0} makes
        /// string.Format throw a FormatException.
        /// </summary>
        public string DefaultFomat = string.Empty;
        /// <summary>
        /// Escaped and inserted as the query parameter of the report URL.
        /// </summary>
        public string IwencaiQuery = string.Empty;
        /// <summary>
        /// Shown only in the pending state set by SetDefaultValue; SetValue, SetNullValue and
        /// SetFlowerNotActiveValue hide it again.
        /// </summary>
        private BusyBox wait;
        public StrategyLabel(string format)
        {
            this.wait = new BusyBox { Margin = new Thickness(30, 0, 20, 0), Width = 12, Height = 12, Content = new WeldalioIcon("Wait") };
            this.lookup = new Button()
            {
                Background = System.Windows.Media.Brushes.Transparent,
                BorderThickness = ThickNessHelper.zero,
            };
            this.title = new TextBlock();
            this.value = new TextBlock() { Padding = new Thickness(0, 0, 6, 0) };
            this.DefaultFomat = format;
            // LastChildFill is off so the right-docked details button keeps its own size instead
            // of stretching over the gap. Title, value and busy indicator stack from the left in
            // the order they are added (see the SetDock calls below).
            var panel = new DockPanel { LastChildFill = false };
            panel.Children.Add(this.title);
            this.title.Text = string.Format(format, "--");
            this.title.SetForegroundKey(BrushKeys.C2);
            this.BorderThickness = new Thickness(1, 0, 0, 0);
            panel.Children.Add(this.value);

            var lookup_mask = new TextBlock() { Text = "查看详情" };
            panel.Children.Add(wait);
            panel.Children.Add(this.lookup);
            lookup_mask.SetForegroundKey(BrushKeys.C4);
            this.lookup.Content = lookup_mask;
            // Starts idle: placeholder title, with neither value nor busy indicator shown.
            this.SetFlowerNotActiveValue();
            this.lookup.Click += (sender, e) =>
            {
                // The report range runs from exactly one year before now up to now, and both ends
                // are sent as yyyyMMdd strings.
                DateTime endTime = DateTime.Now;
                DateTime startTime = endTime.AddYears(-1);
                string url = "http://www.Iwencai.com/regression/result-normal?qs=pc_~client~stock~backtest~all~xbclienthcjg&query={0}&daysForSaleStrategy=1,2,3,4,5,6,7,8,9,10&startDate={1}&endDate={2}&source=client";
                // EscapeDataString percent-encodes the query, so spaces, ampersands and non-ASCII
                // text in IwencaiQuery cannot split the query string.
                string url2 = string.Format(url, Uri.EscapeDataString(IwencaiQuery), startTime.ToString("yyyyMMdd"), endTime.ToString("yyyyMMdd"));
                popup_news_window(url2);
            };
            DockPanel.SetDock(this.title, Dock.Left);
            DockPanel.SetDock(this.value, Dock.Left);
            DockPanel.SetDock(this.wait, Dock.Left);
            DockPanel.SetDock(this.lookup, Dock.Right);
            this.lookup.VerticalAlignment = VerticalAlignment.Top;
            panel.Width = 330;
            this.SetBorderBrushKey(BrushKeys.L2);
            this.Content = panel;
        }
        /// <summary>
        /// Pending state: the value is hidden and the busy indicator shows until SetValue or
        /// SetNullValue is called.
        /// </summary>
        public void SetDefaultValue()
        {
            this.title.Text = string.Format(this.DefaultFomat, "--");
            this.value.Visibility = Visibility.Collapsed;
            this.wait.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Idle state: the same as pending, except that the busy indicator is hidden too.
        /// </summary>
        public void SetFlowerNotActiveValue()
        {
            this.title.Text = string.Format(this.DefaultFomat, "--");
            this.value.Visibility = Visibility.Collapsed;
            this.wait.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Empty state: the value area shows "--" in the neutral C2 colour instead of a percentage.
        /// </summary>
        public void SetNullValue()
        {
            this.title.Text = string.Format(this.DefaultFomat, "--");
            this.value.Visibility = Visibility.Visible;
            this.wait.Visibility = Visibility.Collapsed;
            this.value.Text = "--";
            this.value.SetForegroundKey(BrushKeys.C2);
        }
        private WebBrowser m_browser;
        private Image ie6_image;
        private Button lookup;
        /// <summary>
        /// Closes any window opened earlier by this label before creating a new one, so only one
        /// report window stays open at a time.
        /// </summary>
        private void popup_news_window(string url)
        {
            if (m_browser != null)
            {
                var w = WeldalioWindow.GetParentWindow(m_browser);
                if (w != null && w.IsVisible)
                {
                    w.Close();
                }
                // The old browser is disposed once its window is closed; m_browser is reassigned
                // only on the non-IE6 path below.
                m_browser.Dispose();
            }

            if (ie6_image != null)
            {
                var w = WeldalioWindow.GetParentWindow(ie6_image);
                if (w != null)
                {
                    if (w.IsVisible)
                        w.Close();
                    // Clearing the old window's content detaches the cached image, so it can
                    // become the content of the new window, because an element can have only one
                    // logical parent.
                    w.Content = null;
                }
            }

            var win = new WeldalioWindow(false, false) { Title = "问财选股" };

            // On IE6 the page is never loaded; a bundled tip image is shown instead. If building
            // or assigning that image throws, a text message takes its place.
            if (WebControlInstance.instance.is_ie6())
            {
                try
                {
                    // The image is built on first use and cached in ie6_image for later clicks.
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
                m_browser = new WebBrowser();
                win.Content = m_browser;
                m_browser.Navigate(url);
            }



            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The title content and the hidden maximize button are set once the window has loaded.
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
        /// <summary>
        /// Values within 0.000001 of zero show as "0.00%" in the unchanged colour. Positive values
        /// get an explicit plus sign and the rise colour; negative ones keep the minus sign from
        /// ToString and get the fall colour. With "p" (value times 100, two decimals), 0.0523 shows
        /// as "+5.23%" and -0.012 as "-1.20%", though the percent layout follows the current
        /// culture.
        /// </summary>
        public void SetValue(double data)
        {
            if (data is > -0.000001 and < 0.000001)
            {
                this.value.Text = "0.00%";
                this.value.SetForegroundKey(BrushKeys.DataUnchanged);
            }
            else if (data > 0)
            {
                this.value.Text = "+" + data.ToString("p");
                this.value.SetForegroundKey(BrushKeys.DataRise);
            }
            else
            {
                this.value.Text = data.ToString("p");
                this.value.SetForegroundKey(BrushKeys.DataFall);
            }
            this.value.Visibility = Visibility.Visible;
            this.wait.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Only the title changes; the value and the busy indicator keep their current state.
        /// </summary>
        public void SetDay(int data)
        {
            this.title.Text = string.Format(this.DefaultFomat, data.ToString());
        }

        /// <summary>
        /// Write-only; it gives the title a fixed width so the value starts at the same offset
        /// whatever the title's length.
        /// </summary>
        public double title_width
        {
            set
            {
                this.title.Width = value;
            }
        }

        public TextBlock title;
        private TextBlock value;

        private void on_lookup_click(object sender, System.Windows.RoutedEventArgs e)
        {
            DateTime endTime = DateTime.Now;
            DateTime startTime = endTime.AddYears(-1);
            string url = "http://www.Iwencai.com/regression/result-normal?qs=pc_~client~stock~backtest~all~xbclienthcjg&query={0}&daysForSaleStrategy=1,2,3,4,5,6,7,8,9,10&startDate={1}&endDate={2}&source=client";
            string url2 = string.Format(url, Uri.EscapeDataString(IwencaiQuery), startTime.ToString("yyyyMMdd"), endTime.ToString("yyyyMMdd"));
            popup_news_window(url2);
        }
    }
}
