/*
 * A bordered label that shows one strategy statistic as a formatted title, a signed percentage
 * value, a busy indicator and a link button. Callers move it between states with SetDefaultValue
 * (waiting), SetFlowerNotActiveValue (blank), SetNullValue (dashes), SetValue (percentage) and
 * SetDay (title number). Each of these rewrites the title or the visibility of the value and the
 * busy indicator. Clicking the link opens a dialog with a one-year backtest page for IwencaiQuery.
 * The dialog's browser or fallback image is kept in fields, so the next click can close the
 * earlier window before opening a new one.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.WebIntegration;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Weldalio.Core;

namespace Module.TorteLio
{
    class StrategyLabel : System.Windows.Controls.Label
    {
        /// <summary>
        /// Browser of the most recent popup, kept so the next click can close its window and
        /// dispose it.
        /// </summary>
        WebBrowser m_browser;
        /// <summary>
        /// Created on the first IE6 popup and reused by every later one instead of being rebuilt.
        /// </summary>
        Image ie6_image;
        /// <summary>
        /// Its {0} slot receives "--" in the reset states, or the day count passed to SetDay.
        /// </summary>
        public string DefaultFomat = string.Empty;
        /// <summary>
        /// Escaped and placed into the backtest request when the link is clicked; when left empty,
        /// the query parameter is empty.
        /// </summary>
        public string IwencaiQuery = string.Empty;

        /// <summary>
        /// Visible only in the SetDefaultValue state; every other state setter hides it.
        /// </summary>
        private BusyBox wait = new BusyBox()
        {
            Margin = new Thickness(30,0,20,0),
            Width = 12,
            Height = 12,
            Content = new WeldalioIcon("Wait")
        };

        private System.Windows.Controls.Button lookup = new System.Windows.Controls.Button()
        {
            Background = Brushes.Transparent,
            BorderThickness = ThickNessHelper.zero,
        };
        public System.Windows.Controls.TextBlock title = new System.Windows.Controls.TextBlock();
        TextBlock value = new TextBlock() { Padding = new Thickness(0, 0, 6, 0) };

        /// <summary>
        /// Title, value and busy indicator dock left in that order and the link docks right.
        /// LastChildFill is false, so the link keeps its own size instead of filling the gap.
        /// </summary>
        public StrategyLabel(string format)
        {
            this.DefaultFomat = format;
            DockPanel panel = new DockPanel()
            {
                LastChildFill = false
            };
            
            panel.Children.Add(title);
            title.Text = string.Format(format, "--");
            title.SetForegroundKey(BrushKeys.Text);
            this.BorderThickness = new Thickness(1, 0, 0, 0);
            
            panel.Children.Add(value);
            var textBlock = new TextBlock() { Text = "查看详情" };

            panel.Children.Add(wait);
            panel.Children.Add(lookup);
            textBlock.SetForegroundKey(BrushKeys.ImageBlue);
            lookup.Content = textBlock;

            // Starts in the blank state, with value and busy indicator both hidden.
            SetFlowerNotActiveValue();
            lookup.Click += (sender, e) =>
            {
                    // The range runs from the same calendar day one year back up to today, both
                    // written as yyyyMMdd.
                    DateTime now = DateTime.Now;
                    DateTime DayBefor ;
                    DayBefor = now.AddYears(-1);
                    // EscapeDataString keeps spaces, ampersands and non-ASCII query text from
                    // breaking the parameter list.
                    string url = string.Format(@"http://www.Iwencai.com/regression/result-normal?qs=pc_~client~stock~backtest~all~xbclienthcjg&query={0}&daysForSaleStrategy=1,2,3,4,5,6,7,8,9,10&startDate={1}&endDate={2}&source=client", Uri.EscapeDataString(IwencaiQuery), DayBefor.ToString("yyyyMMdd"), now.ToString("yyyyMMdd"));
                    popup_news_window(url);
            };
            DockPanel.SetDock(title, Dock.Left);
            DockPanel.SetDock(value, Dock.Left);
            DockPanel.SetDock(wait, Dock.Left);
            DockPanel.SetDock(lookup, Dock.Right);
            lookup.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            panel.Width = 330;
            this.SetBorderBrushKey(BrushKeys.ContainerBorder);
            this.Content = panel;
        }

        public void SetDefaultValue()
        {
            title.Text = string.Format(DefaultFomat, "--");
            value.Visibility = System.Windows.Visibility.Collapsed;
            wait.Visibility = System.Windows.Visibility.Visible;
        }

        public void SetFlowerNotActiveValue()
        {
            title.Text = string.Format(DefaultFomat, "--");
            value.Visibility = System.Windows.Visibility.Collapsed;
            wait.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void SetNullValue()
        {
            title.Text = string.Format(DefaultFomat, "--");
            value.Visibility = System.Windows.Visibility.Visible;
            wait.Visibility = System.Windows.Visibility.Collapsed;
            value.Text = "--";
            value.SetForegroundKey(BrushKeys.Text);
        }
        /// <summary>
        /// Closes any earlier popup, then builds a new dialog. On IE6 it shows a cached tip image,
        /// and otherwise a fresh WebBrowser navigated to url.
        /// </summary>
        private void popup_news_window(string url)
        {
            // Any window left from an earlier popup is closed first, so only the newest backtest
            // window stays on screen.
            if (m_browser != null)
            {
                WeldalioWindow window = WeldalioWindow.GetParentWindow(m_browser);
                if (window != null && window.IsVisible)
                {
                    window.Close();
                }
                m_browser.Dispose();
            }
            if (ie6_image != null)
            {
                WeldalioWindow window = WeldalioWindow.GetParentWindow(ie6_image);
                if (window != null)
                {
                    // The cached image is detached from its old window because it is set as
                    // content of the new dialog below, and a WPF element can have only one parent.
                    window.Content = null;
                    if (window.IsVisible)
                    {
                        window.Close();
                    }
                }
            }
            WeldalioWindow dialog = new WeldalioWindow(false, false) { Title = "问财选股" };

            if (WebControlInstance.instance.is_ie6())
            {
                // Any exception while building the image switches the dialog to a text label
                // instead.
                try
                {
                    if (ie6_image == null)
                    {
                        ie6_image = new Image();
                        // The tip image is loaded from res/ie6_tip.png under the application's
                        // base directory.
                        var bmpImage = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/ie6_tip.png"));
                        ie6_image.Height = 218;
                        ie6_image.Width = 329;
                        ie6_image.Source = bmpImage;
                        ie6_image.Stretch = Stretch.None;
                    }
                    dialog.Content = ie6_image;
                    this.SetBackgroundKey(BrushKeys.Module);
                }
                catch (Exception)
                {
                    dialog.Content = new Label()
                    {
                        Content = "您的IE版本过低，无法打开该页面。\r\n请升级至IE8及以上",
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    };
                }
            }
            else
            {
                m_browser = new WebBrowser();
                dialog.Content = m_browser;
                m_browser.Navigate(url);
            }
            dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // The title and the hidden maximize button are applied once the window has loaded.
            dialog.Loaded += (sender1, e1) =>
            {
                WeldalioWindow our_dialog = sender1 as WeldalioWindow;
                if (our_dialog != null)
                {
                    our_dialog.SetTitleContent("问财选股");
                    our_dialog.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
                }
            };
            dialog.Show();

        }

        /// <summary>
        /// Values within ±0.000001 show as 0.00% in the plain colour. Positive values get an
        /// explicit "+" and the rise colour, and negative values the fall colour. "p" multiplies by
        /// 100, so 0.0345 becomes "+3.45%", with spacing following the current culture.
        /// </summary>
        public void SetValue(double data)
        {
            if ((data) > (-0.000001) &&( data) < (0.000001))
            {
                value.Text = "0.00%";
                value.SetForegroundKey(BrushKeys.DataPlain);
            }
            else if ((data) > (0))
            {
                value.Text = "+" + data.ToString("p");
                value.SetForegroundKey(BrushKeys.DataRise);
            }
            else
            {
                value.Text = data.ToString("p");
                value.SetForegroundKey(BrushKeys.DataFall);
            }
            value.Visibility = System.Windows.Visibility.Visible;
            wait.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Changes only the title; value and busy indicator keep their current state.
        /// </summary>
        public void SetDay(int data)
        {
            this.title.Text = string.Format(this.DefaultFomat, data.ToString());
        }

        /// <summary>
        /// Write-only; it fixes the title width from outside.
        /// </summary>
        public double title_width
        {
            set
            {
                title.Width = value;
            }
        }
    }
}
