/*
 * StrategyLabel is a bordered label that shows one strategy figure: a title built from a format
 * string, a signed percentage coloured by its sign, a busy spinner while the figure is pending,
 * and a right-docked link that opens a window with a one-year backtest page for IwencaiQuery. The
 * public Set methods switch between the pending, inactive, empty and filled states by toggling the
 * value text and the spinner. The constructor leaves the label in the inactive state. Each click
 * on the link closes the window opened by the previous click before it opens a new one.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Weldalio.UI.Controls;

namespace Module.TorteLio
{
    class StrategyLabel : Label
    {
        /// <summary>
        /// Browser hosted by the most recent popup. It is kept so that the next click can close
        /// that window and dispose the browser.
        /// </summary>
        WebBrowser m_browser;
        /// <summary>
        /// Tip image created on the first IE6 popup and reused afterwards. Its old window is closed
        /// and its Content cleared before reuse, because a WPF element can belong to only one
        /// logical parent at a time.
        /// </summary>
        Image ie6_image;

        /// <summary>
        /// Composite format with a {0} slot. Every state method rebuilds the title from it: with
        /// "Hold {0} days", SetDay(5) gives "Hold 5 days" and the other states give "Hold -- days".
        /// </summary>
        public string DefaultFomat = string.Empty;
        /// <summary>
        /// Visible only in the pending state set by SetDefaultValue. Every other state method hides
        /// it.
        /// </summary>
        BusyBox wait = new BusyBox
        {
            Margin = new Thickness(30, 0, 20, 0),
            Width = 12,
            Height = 12,
            Content = new WeldalioIcon("Wait"),
        };

        Button lookup = new Button
        {
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(0)
        };

        /// <summary>
        /// Escaped and inserted into the backtest URL as its query.
        /// </summary>
        public string IwencaiQuery = string.Empty;

        public TextBlock title = new TextBlock();
        TextBlock value = new TextBlock
        {
            Padding = new Thickness(0, 0, 6, 0),
        };
        /// <summary>
        /// The title, the value and the spinner dock left in that order. Because LastChildFill is
        /// false, the lookup button, added last, keeps its own size at the right edge instead of
        /// filling the remaining width.
        /// </summary>
        public StrategyLabel(string format)
        {
            DefaultFomat = format;
            DockPanel container = new DockPanel
            {
                LastChildFill = false,
            };

            container.Children.Add(title);
            title.Text = string.Format(format, "--");
            title.SetForegroundKey("Brush.Text");
            this.BorderThickness = new Thickness(1, 0, 0, 0);
            

            container.Children.Add(value);

            TextBlock tb = new TextBlock
            {
                Text = "查看详情",
            };

            container.Children.Add(wait);
            container.Children.Add(lookup);

            tb.SetForegroundKey("Brush.ImageBlue");
            lookup.Content = tb;

            // The label starts with both the value and the spinner hidden and "--" in the title.
            SetFlowerNotActiveValue();

            lookup.Click += (sender, e) =>
            {
                // endDate is today and startDate is the same calendar day one year earlier, both
                // written as yyyyMMdd. The query is percent-encoded so spaces and non-ASCII text
                // survive in the URL.
                DateTime time_now = DateTime.Now;
                DateTime time_befor = time_now.AddYears(-1);
                string url = string.Format("http://www.Iwencai.com/regression/result-normal?qs=pc_~client~stock~backtest~all~xbclienthcjg&query={0}&daysForSaleStrategy=1,2,3,4,5,6,7,8,9,10&startDate={1}&endDate={2}&source=client", Uri.EscapeDataString(IwencaiQuery), time_befor.ToString("yyyyMMdd"), time_now.ToString("yyyyMMdd"));
                popup_news_window(url);
            };

            DockPanel.SetDock(title, Dock.Left);
            DockPanel.SetDock(value, Dock.Left);
            DockPanel.SetDock(wait, Dock.Left);
            DockPanel.SetDock(lookup, Dock.Right);

            lookup.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // Fixed width, so the dock layout pushes the link to a constant position.
            container.Width = 330;

            this.SetBorderBrushKey("Brush.ContainerBorder");
            this.Content = container;
        }

        /// <summary>
        /// Pending state: the value is hidden but keeps its layout slot, and the spinner shows in
        /// its place.
        /// </summary>
        public void SetDefaultValue()
        {
            title.Text = string.Format(DefaultFomat, "--");
            value.Visibility = Visibility.Hidden;
            wait.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Inactive state: neither the value nor the spinner is visible.
        /// </summary>
        public void SetFlowerNotActiveValue()
        {
            title.Text = string.Format(DefaultFomat, "--");
            value.Visibility = Visibility.Hidden;
            wait.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Empty state: the value shows "--" in the plain text brush instead of a rise or fall
        /// colour.
        /// </summary>
        public void SetNullValue()
        {
            title.Text = string.Format(DefaultFomat, "--");
            value.Visibility = Visibility.Visible;
            wait.Visibility = Visibility.Hidden;
            value.Text = "--";
            value.SetForegroundKey("Brush.Text");
        }

        /// <summary>
        /// Closes any window opened earlier by this label before opening a new one, so only its
        /// latest backtest window is open.
        /// </summary>
        void popup_news_window(string url)
        {
            
            if (m_browser != null)
            {
                WeldalioWindow sg_parent = Helpers.get_nearest_parent_with_type<WeldalioWindow>(m_browser);

                // The window is closed only while it is still shown. The browser is disposed
                // either way.
                if (sg_parent != null && sg_parent.IsVisible)
                    sg_parent.Close();
                m_browser.Dispose();
            }

            if (ie6_image != null)
            {
                WeldalioWindow sg_parent = Helpers.get_nearest_parent_with_type<WeldalioWindow>(ie6_image);

                if (sg_parent != null && sg_parent.IsVisible)
                    sg_parent.Close();
                // Detaching the image here lets the block below place it in the new window.
                if (sg_parent != null)
                    sg_parent.Content = null;
            }

            WeldalioWindow weldalio_window = new WeldalioWindow(false, false)
            {
                Title = "问财选股",
            };

            // When the web control reports IE6, the window shows the tip image instead of a
            // browser. If building the image throws, a text label takes its place.
            if (WebControlInstance.instance.is_ie6())
            {
                try
                {
                    if (ie6_image == null)
                    {
                        ie6_image = new Image();
                        BitmapImage bi = new BitmapImage
                        (new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/ie6_tip.png"));
                        ie6_image.Height = 218;
                        ie6_image.Width = 329;
                        ie6_image.Source = bi;
                        ie6_image.Stretch = Stretch.None;
                    }

                    weldalio_window.Content = ie6_image;
                    this.SetBackgroundKey("Brush.Module");

                }
                catch (Exception)
                {
                    weldalio_window.Content = new Label
                    {
                        Content = "您的IE版本过低，无法打开该页面。\r\n请升级至IE8及以上",
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                    };
                }
            }
            else
            {
                // Each popup gets a fresh browser, which becomes the one closed by the next click.
                m_browser = new WebBrowser();
                weldalio_window.Content = m_browser;
                m_browser.Navigate(url);
            }

          
            weldalio_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // The title and the hidden maximize button are set on Loaded; this handler expects
            // sender to be the WeldalioWindow.
            weldalio_window.Loaded += (sender1, e1) =>
            {
                WeldalioWindow sg_parent = sender1 as WeldalioWindow;

                if (sg_parent != null)
                {
                    sg_parent.SetTitleContent("问财选股");
                    sg_parent.MaximizeButton.Visibility = Visibility.Hidden;
                }
            };

            weldalio_window.Show();
        }

        /// <summary>
        /// Values within one millionth of zero count as zero and show "0.00%" in the plain brush.
        /// The "p" format multiplies by 100, so 0.0123 shows as +1.23 and -0.05 as -5.00, each with
        /// the culture's percent sign. Positive values get an explicit "+".
        /// </summary>
        public void SetValue(double data)
        {
            if (data > -0.000001 && data < 0.000001)
            {
                value.Text = "0.00%";
                value.SetForegroundKey("Brush.Plain");
            }
            else if (data > 0)
            {
                value.Text = "+" + data.ToString("p");
                value.SetForegroundKey("Brush.Rise");
            }
            else
            {
                value.Text = data.ToString("p");
                value.SetForegroundKey("Brush.Fall");
            }

            value.Visibility = Visibility.Visible;
            wait.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Changes only the title and leaves the visibility of the value and the spinner unchanged.
        /// </summary>
        public void SetDay(int data)
        {
            title.Text = string.Format(DefaultFomat, data.ToString());
        }

        /// <summary>
        /// Write-only; it fixes the width of the title text block.
        /// </summary>
        public double title_width
        {
            set {
                title.Width = value;
            }
        }
    }
}
