/*
 * Hosts several kinds of pop-up windows, each owned by a static `web_windows_show` instance that
 * keeps its own window, browser control and last URL. The URL-based `show_*` methods reuse one
 * window per instance: the first call builds the window and browser, and later calls only navigate
 * it. The `Closed` handlers reset the instance so the next call builds a new window. The
 * data-grid, tab and detail variants host a caller-supplied element instead, and detach it when
 * their window closes. `ShowDetialWindow` only builds its window; `SetPosition` then places and
 * shows it.
 */
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Proxy;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Serilog;
using Jalsavan.Sdk;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace Weldalio.Common
{
    public class web_windows_show
    {
        /// <summary>
        /// Each static instance has separate window, browser and `current_url` state, so windows
        /// opened through different instances never replace or block each other.
        /// </summary>
        static web_windows_show _limit_instance = new web_windows_show();
        static web_windows_show _important_instance = new web_windows_show();
        static web_windows_show _view_instance = new web_windows_show();
        static web_windows_show _trend_informine_instance = new web_windows_show();
        static web_windows_show _candel_bang_zhang_instance = new web_windows_show();
        static web_windows_show _candel_cai_instance = new web_windows_show();
        static web_windows_show _candel_Q_instance = new web_windows_show();
        static web_windows_show _OfflinedWarnInstance = new web_windows_show();
        /// <summary>
        /// A single widget shared by the whole process rather than one per instance.
        /// </summary>
        public static OfflinedWarnWidget OfflinedPanel = new OfflinedWarnWidget();
        /// <summary>
        /// Browser used by `show_window` and `show_bang_zhang_window`; it is null whenever no such
        /// window is open, and that null is what triggers a rebuild.
        /// </summary>
        private CefWinformBrowser browser_control;
        public WeldalioWindow web_window;
        /// <summary>
        /// Browser used only by `show_cef_window`, kept apart from `browser_control` so the two
        /// paths have separate lifetimes.
        /// </summary>
        private CefWinformBrowser cefWinform;
        private Brush background_brush = Theme.Brushes[BrushKeys.L1];
        /// <summary>
        /// Last URL shown by this instance. A repeated request for the same URL is ignored, and it
        /// is reset to empty on close so the same URL can be opened again.
        /// </summary>
        private string current_url = string.Empty;

        public static web_windows_show limit_instance { get => _limit_instance; }
        public static web_windows_show important_instance { get => _important_instance; }
        public static web_windows_show view_instance { get => _view_instance; }
        public static web_windows_show trend_informine_instance { get => _trend_informine_instance; }
        public static web_windows_show candel_bang_zhang_instance { get => _candel_bang_zhang_instance; }
        public static web_windows_show candel_cai_instance { get => _candel_cai_instance; }
        public static web_windows_show candel_Q_instance { get => _candel_Q_instance; }
        public static web_windows_show OfflinedWarnInstance { get => _OfflinedWarnInstance; }
        /// <summary>
        /// Opens the URL in a child window titled from the first `Label` found in the caller's
        /// `DockPanel`, or navigates the already open browser. The window is held in a local
        /// variable captured by the handlers, not in the `web_window` field.
        /// </summary>
        public void show_cef_window(UserControl cn, string url, double width = 900, double height = 620)
        {
            WeldalioWindow web_window;
            // An empty URL, or the URL already on screen, is a no-op.
            if (url.Length == 0 || current_url == url)
            {
                return;
            }
            // The title stays empty unless the content is a `DockPanel` with a `Label` whose
            // `Content` is a string.
            var name = string.Empty;
            if (cn.Content != null)
            {
                if (cn.Content is DockPanel dockPanel)
                {
                    if (Helpers.FindVisualChildren<Label>(dockPanel).FirstOrDefault()?.Content is string str)
                    {
                        name = str;
                    }
                }
            }
            // A null `cefWinform` means no window exists for this path, so the whole window is
            // built; otherwise only navigation happens below.
            if (cefWinform == null)
            {
                web_window = new WeldalioWindow(true);
                web_window.EnableEscapeQuit();
                cefWinform = new CefWinformBrowser(new[] {
                        DispatchType.CefWinformBrowserTick,
                        DispatchType.BrowserControlTick,
                        DispatchType.SetTickFrequency
                        })
                { Url = url, Background = Brushes.White };
                web_window.Content = cefWinform;
                web_window.Width = width;
                web_window.Height = height;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // The owner is whatever window contains the caller, which keeps the pop-up above
                // it.
                web_window.Owner = Window.GetWindow(cn);
                web_window.Focusable = true;
                web_window.Loaded += (sender2, e2) =>
                {
                    //Switch context in most cases restores keyboard focus, but not for child window
                    FocusManager.SetFocusedElement(web_window, cefWinform);
                    web_window.BorderThickness = new Thickness(1);
                    web_window.SetTitleContent(name);
                    web_window.Title = name;
                };
                // Disposes the browser and clears the state so the next call recreates everything
                // instead of navigating a dead control.
                web_window.Closed += (sender3, e3) =>
                {
                    cefWinform?.CefDisposed();
                    cefWinform = null;
                    web_window = null;
                    current_url = string.Empty;
                };
                web_window.Show();
            }
            else
            {
                // The window is still open, so the existing browser is reused with the new URL.
                cefWinform.nagevite(url);
            }
            // Recorded on both paths so that an identical later call returns early.
            current_url = url;
        }
        /// <summary>
        /// Like `show_cef_window`, but it stores the window in the field and takes its title from
        /// the page's title instead of from a label.
        /// </summary>
        public void show_window(FrameworkElement cn, string url, double width = 900, double height = 620)
        {
            if (url.Length == 0 || current_url == url)
            {
                return;
            }
            if (browser_control == null)
            {
                web_window = new WeldalioWindow(true);
                web_window.EnableEscapeQuit();
                browser_control = new CefWinformBrowser(CefWinformBrowser.DefaultType)
                { Url = url, Background = Brushes.White };
                web_window.Content = browser_control;
                // Navigates once the control has loaded, in addition to the initial `Url` setting.
                browser_control.Loaded += (sender1, e1) => { browser_control.nagevite(url); };
                // Empty titles are skipped so that an already shown title is not blanked.
                browser_control.webBrowser.TitleChanged += (sender1, e1) =>
                {
                    var title = e1.Title.ToString();
                    if (string.IsNullOrEmpty(title))
                        return;

                    // The update is marshalled to the application dispatcher, because the window
                    // is a WPF object that must be changed on its own thread.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<string>(t =>
                    {
                        // The window may have closed between the event and the dispatch, which
                        // would leave `web_window` null.
                        if (web_window == null)
                        {
                            return;
                        }
                        if (web_window.IsLoaded)
                        {
                            web_window.SetTitleContent(t);
                            web_window.Title = t;
                        }
                    }), title);
                };
                web_window.Width = width;
                web_window.Height = height;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                web_window.Owner = Window.GetWindow(cn);
                web_window.Focusable = true;
                web_window.Loaded += (sender2, e2) =>
                {
                    //Switch context in most cases restores keyboard focus, but not for child window
                    FocusManager.SetFocusedElement(web_window, browser_control);
                    web_window.BorderThickness = new Thickness(1);
                };
                // Clearing `current_url` here lets the same URL open again after the user closes
                // the window.
                web_window.Closed += (sender3, e3) =>
                {
                    current_url = string.Empty;
                    browser_control?.CefDisposed();
                    browser_control = null;
                    web_window = null;
                };
                web_window.Show();
            }
            else
            {
                browser_control.nagevite(url);
            }
            current_url = url;
        }
        /// <summary>
        /// A browser window without a taskbar entry, a max button, a min button or a title. When it
        /// is already open, it is resized and recentred to the requested size before navigating.
        /// </summary>
        public void show_bang_zhang_window(UserControl cn, string url, double width = 900, double height = 620)
        {
            if (url.Length == 0 || current_url == url)
            {
                return;
            }
            // Only an existing window is adjusted here; a new one gets the same size further down.
            if (web_window != null)
            {
                web_window.Width = width;
                web_window.Height = height;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            if (browser_control == null)
            {
                web_window = new WeldalioWindow(true);
                web_window.EnableEscapeQuit();
                web_window.Focus();
                browser_control = new CefWinformBrowser(CefWinformBrowser.DefaultType)
                { Url = url, Background = Brushes.White };
                web_window.Content = browser_control;
                browser_control.Loaded += (sender1, e1) => { browser_control.nagevite(url); };

                web_window.Width = width;
                web_window.Height = height;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                web_window.Owner = Window.GetWindow(cn);
                web_window.SetShowInTaskbar(false);
                web_window.HideMaxAndMinBtn();

                web_window.Loaded += (sender2, e2) =>
                {
                    web_window.SetTitleContent(string.Empty);
                    web_window.BorderThickness = new Thickness(1);
                };
                web_window.Closed += (sender3, e3) =>
                {
                    current_url = string.Empty;
                    browser_control?.CefDisposed();
                    browser_control = null;
                    web_window = null;
                };
                web_window.Show();
            }
            else
            {
                browser_control.nagevite(url);
            }
            current_url = url;
        }
        /// <summary>
        /// Shows the given `DataGrid` in a small fixed window with a fixed caption. The call does
        /// nothing while a window from this instance is still open.
        /// </summary>
        public void show_cai_window(UserControl cn, DataGrid datagrid, double width = 355, double height = 255)
        {
            if (web_window == null)
            {
                web_window = new WeldalioWindow(true) { BorderThickness = new Thickness(1) };
                web_window.EnableEscapeQuit();
                web_window.Focus();
                web_window.Content = datagrid;
                web_window.Width = width;
                web_window.Height = height;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                web_window.Owner = Window.GetWindow(cn);
                web_window.SetShowInTaskbar(false);
                web_window.HideMaxAndMinBtn();

                web_window.Loaded += (sender2, e2) =>
                {
                    web_window.SetTitleContent("财报分析");
                };
                web_window.Closed += (sender, e) =>
                {
                    // Detaching the content frees the `DataGrid` from this window, because a WPF
                    // element can have only one parent and the caller may host it again later.
                    web_window.Content = null;
                    web_window = null;
                };
                web_window.Show();
            }
        }
        /// <summary>
        /// Shows the given control in a small window whose caption follows the control's `Tag`. The
        /// call does nothing while a window is already open.
        /// </summary>
        public void show_Q_window(UserControl cn, Control tabcontrol, double width = 360, double height = 340)
        {
            if (web_window == null)
            {
                // Two-way binding: the caption displays `Tag`, and any change to the caption
                // content is written back to `Tag`, on every change.
                Binding binding = new Binding
                {
                    Source = tabcontrol,
                    Path = new PropertyPath("Tag"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                web_window = new WeldalioWindow(true);
                web_window.EnableEscapeQuit();
                web_window.Focus();
                web_window.Content = tabcontrol;
                web_window.Width = width;
                web_window.Height = height;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                web_window.Owner = Window.GetWindow(cn);
                web_window.SetShowInTaskbar(false);
                web_window.HideMaxAndMinBtn();

                web_window.Loaded += (sender2, e2) =>
                {
                    // The binding is applied once the window has loaded, on the caption bar's
                    // title object.
                    BindingOperations.SetBinding(web_window.CaptionBar.Title as DependencyObject, ContentControl.ContentProperty, binding);
                    web_window.BorderThickness = new Thickness(1);
                };
                web_window.Closed += (sender, e) =>
                {
                    // Detaches the control so that it can be placed in another window after this
                    // one closes.
                    web_window.Content = null;
                    web_window = null;
                };
                web_window.Show();
            }
        }

        /// <summary>
        /// Builds a captionless detail window but does not show it; `SetPosition` places and shows
        /// it later. The `height` argument is not used, because the height is taken from the
        /// content.
        /// </summary>
        public void ShowDetialWindow(FrameworkElement cn, UserControl content, double width = 355, double height = 255, bool noResize=false)
        {
            if (web_window == null)
            {
                web_window = new WeldalioWindow(true);
                web_window.EnableEscapeQuit();
                web_window.Focus();
                web_window.Content = content;
                web_window.Width = width;
                // Manual placement, because `SetPosition` sets `Left` and `Top` explicitly.
                web_window.WindowStartupLocation = WindowStartupLocation.Manual;
                web_window.Owner = Window.GetWindow(cn);
                web_window.SetShowInTaskbar(false);
                web_window.HideCaptionBar();
                if (noResize)
                {
                    web_window.ResizeMode = ResizeMode.NoResize;
                }

                web_window.Loaded += (sender2, e2) =>
                {
                    web_window.BorderThickness = new Thickness(1);
                    // The height fits the content, while the width stays at the width given.
                    web_window.SizeToContent = SizeToContent.Height;
                };
                web_window.Closed += (sender3, e3) =>
                {
                    web_window.Content = null;
                    web_window = null;
                };
            }
        }
        /// <summary>
        /// pt is in physical pixels, while Left and Top are in device-independent units, hence the
        /// division by dpi_scale. The screen size and the window size are scaled the other way, so
        /// the edge tests compare pixel values. Example: at dpi_scale 1.5 and pt.X 2700 on a
        /// 1920-unit-wide screen (2880 px), 2700 + 264 * 1.5 &gt; 2880, so the window goes to
        /// 2700/1.5 - 274 = 1526.
        /// </summary>
        public void SetPosition(Point pt)
        {
            // Nothing happens before `ShowDetialWindow` has created the window.
            if (web_window == null)
            {
                return;
            }
            // The window content is expected to be a `RankControl`, because its `MinHeight` sizes
            // the vertical check below.
            RankControl control = web_window.Content as RankControl;
            Point point = new Point(pt.X / OS.dpi_scale, pt.Y / OS.dpi_scale);
            double w = (SystemParameters.PrimaryScreenWidth * OS.dpi_scale);
            double h = (SystemParameters.PrimaryScreenHeight * OS.dpi_scale);
            // Example: `MinHeight` 198 gives `wh` 200. At `dpi_scale` 1.25 and a 1080-unit screen
            // height (1350 px), `pt.Y` 1200 gives 1200 + 250 > 1350, so `Top` becomes 960 − 200 =
            // 760.
            double wh = control.MinHeight + 2;

            if (pt.X + 264 * OS.dpi_scale > w)
            {
                double lx = point.X - 264 - 10;
                point.X = lx;
            }

            // Near the bottom edge the window is flipped above the point instead of below it.
            if (pt.Y + wh * OS.dpi_scale > h)
            {
                double ty = point.Y - wh;
                point.Y = ty;
            }

            web_window.Left = point.X;
            web_window.Top = point.Y;

            // `Show` is called only while the window is not visible, so repeated positioning just
            // moves a window that is already shown.
            if (web_window.Visibility != Visibility.Visible)
                web_window.Show();
        }


        /// <summary>
        /// A closing handler that hides the window and cancels the close, so the same window object
        /// stays alive and can be shown again.
        /// </summary>
        void Web_window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            (sender as WeldalioWindow).Visibility = Visibility.Hidden;
            e.Cancel = true; //不执行窗口关闭的方法
        }
        /// <summary>
        /// Closes this instance's browser window first, and only then rebuilds the proxy provider
        /// and switches on the global HTTP proxy.
        /// </summary>
        private void OfflinedPanel_IEApplying(object sender, RoutedEventArgs e)
        {
            //关闭浏览器
            web_window?.Close();

            //重建代理提供者
            NetworkManager.Current.CreateProxyProvider();

            //启用新代理
            ProxyProvider.Current.HttpGlobalProxy();
        }

        /// <summary>
        /// Closes the window and resets the state, so that the next `show_*` call builds a fresh
        /// window even for the same URL.
        /// </summary>
        public void Window_Close()
        {
            if (web_window != null)
            {
                web_window.Close();
                web_window = null;
            }
            // The window's `Closed` handler usually disposes and clears the browser already; this
            // covers the case where it has not run.
            if (browser_control != null)
            {
                browser_control.CefDisposed();
                browser_control = null;
            }
            // Cleared last so that the duplicate-URL guard does not block reopening.
            current_url = string.Empty;
        }
    }
}
