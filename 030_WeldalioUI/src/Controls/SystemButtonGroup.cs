/*
 * Builds the minimize, maximize and close buttons for a custom window title bar. Each click finds
 * the hosting Window at that moment through Window.GetWindow. On Loaded, the maximize button hooks
 * the window's StateChanged, so its icon, resize border, border and margin follow maximize and
 * restore. MaximizeButtonVisibility forwards its value to that button. The static tray icon and
 * the *_mainwindow helpers act on Application.Current.MainWindow rather than on the hosting
 * window.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Weldalio.UI.Controls
{
    public class SystemButtonGroup : UserControl
    {
        /// <summary>
        /// Static, so all instances share one tray icon; nothing here assigns it.
        /// </summary>
        public static System.Windows.Forms.NotifyIcon notifyicon { get; set; }//托盘

        public readonly StackPanel panel;
        public SystemButtonGroup()
        {
            MinimizeButton = MakeMinimizeButton();
            MaximizeButton = MakeMaximizeButton();
            CloseButton = MakeCloseButton();

            // The order in Children is the order on screen from left to right: minimize, maximize,
            // close.
            panel = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Children =
                {
                    MinimizeButton,
                    MaximizeButton,
                    CloseButton
                }
            };

            Content = panel;
        }

        public SystemButton MinimizeButton { get; }
        public SystemButton MaximizeButton { get; }
        public SystemButton CloseButton { get; }

        public void show_mainwindow()
        {
            // Brings the main window back maximized rather than normal, and puts it back in the
            // taskbar, undoing hide_mainwindow.
            Application.Current.MainWindow.WindowState = WindowState.Maximized;
            Application.Current.MainWindow.ShowInTaskbar = true;
            Application.Current.MainWindow.Activate();
        }

        private void hide_mainwindow()
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
            Application.Current.MainWindow.ShowInTaskbar = false;
        }

        /// <summary>
        /// The signature fits an EventHandler. While the window registered under that name is
        /// visible, the close request is dropped; otherwise the main window closes.
        /// </summary>
        public void close_mainwindow(object sender, EventArgs e)
        {
            var w = WindowsControlCenter.Instance.GetWindow("退出窗");
            if (w != null && w.IsVisible)
            {
                return;
            }
            else
            {
                Application.Current.MainWindow.Close();
            }
        }


        //用于控制窗口最大化的时候的样式。窗口的最大化与还原是同一个按钮的操作
        private static void RefreshWeldalioWindowMaximized(WeldalioWindow weldalioWindow, bool isBorderHidden = true)
        {
            // Maximized: no resize grip and no border. Restored: a 6-pixel resize grip and a
            // 1-pixel border.
            var chrome = System.Windows.Shell.WindowChrome.GetWindowChrome(weldalioWindow);
            chrome.ResizeBorderThickness = new Thickness(0);
            weldalioWindow.BorderThickness = new Thickness(0);
        }

        //用于控制窗口非最大化的时候的样式。窗口的最大化与还原是同一个按钮的操作
        private static void RefreshWeldalioWindowRestored(WeldalioWindow weldalioWindow)
        {
            var chrome = System.Windows.Shell.WindowChrome.GetWindowChrome(weldalioWindow);
            chrome.ResizeBorderThickness = new Thickness(6);
            weldalioWindow.BorderThickness = new Thickness(1);
        }

        private SystemButton MakeMaximizeButton()
        {
            // Content0 (the maximize icon) is shown while the window is Normal; Content1 (the
            // restore icon) is shown in any other state.
            var button = new SystemButton(TitleButtonContent.Maximize, TitleButtonContent.Restore);

            // Deferred to Loaded because the host window is only reachable once the group is in
            // the tree. Hosts that are not a WeldalioWindow get no maximize button.
            EventHandler stateChangedHandler = null;
            // Loaded can fire again each time the group re-enters a tree, so the handler and
            // window from the previous load are kept here and unhooked first. Without this, one
            // window would collect duplicate handlers, or a former host would go on driving this
            // button.
            Window hookedWindow = null;
            button.Loaded += (sender, e) =>
            {
                if (hookedWindow != null)
                {
                    hookedWindow.StateChanged -= stateChangedHandler;
                    hookedWindow = null;
                }
                if (Window.GetWindow(this) is not WeldalioWindow weldalioWindow)
                {
                    button.Visibility = Visibility.Collapsed;
                    return;
                }

                // Normal uses margin 0 and a minimized or maximized state uses margin 8 on all
                // sides; only this handler changes Margin, so the first-load branch below leaves
                // it as it is.
                stateChangedHandler = (sender, e) =>
                {
                    if (weldalioWindow.WindowState == WindowState.Normal)
                    {
                        weldalioWindow.Margin = new Thickness(0);
                        RefreshWeldalioWindowRestored(weldalioWindow);
                        button.Content = button.Content0;
                    }
                    else
                    {
                        weldalioWindow.Margin = new Thickness(8);
                        RefreshWeldalioWindowMaximized(weldalioWindow);
                        button.Content = button.Content1;
                    }
                };
                hookedWindow = weldalioWindow;
                weldalioWindow.StateChanged += stateChangedHandler;

                //首次加载是也要处理
                if (weldalioWindow.WindowState == WindowState.Normal)
                {
                    RefreshWeldalioWindowRestored(weldalioWindow);
                    button.Content = button.Content0;
                }
                else
                {
                    RefreshWeldalioWindowMaximized(weldalioWindow);
                    button.Content = button.Content1;
                }
            };

            button.Click += (sender, e) =>
            {
                var wnd = Window.GetWindow(this);
                // Minimized counts as not Normal, so a click then restores to Normal rather than
                // maximizing.
                if (wnd.WindowState == WindowState.Normal)
                {
                    wnd.WindowState = WindowState.Maximized;
                }
                else
                {
                    wnd.WindowState = WindowState.Normal;
                }
            };
            return button;
        }

        private SystemButton MakeMinimizeButton()
        {
            // No second icon key is given, so Content1 gets the default key "".
            var button = new SystemButton(TitleButtonContent.Minimize);

            button.Click += (sender, e) =>
            {
                var wnd = Window.GetWindow(this);
                wnd.WindowState = WindowState.Minimized;
            };
            return button;
        }

        private SystemButton MakeCloseButton()
        {
            var button = new SystemButton(TitleButtonContent.Close);

            button.SetResourceReference(StyleProperty, "CloseButton");
            button.Click += (sender, e) =>
            {
                var wnd = Window.GetWindow(this);
                wnd?.Close();
            };

            // The preview press comes before Click, which fires on release, so a visible owner is
            // activated before this window closes.
            button.PreviewMouseLeftButtonDown += delegate
            {
                var wnd = Window.GetWindow(this);
                
                if (wnd != null && wnd.Owner != null && wnd.Owner.IsVisible)
                {
                    wnd.Owner.Activate();
                }
            };

            return button;
        }


        //以下是维护最大化按钮的依赖性属性
        private static void MaximizeButtonVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SystemButtonGroup group)
            {
                if (e.NewValue is Visibility visibility)
                {
                    group.MaximizeButton.Visibility = visibility;
                }
            }
        }

        /// <summary>
        /// Default Visible. Loaded may also collapse the button for non-WeldalioWindow hosts, and
        /// whichever runs last decides.
        /// </summary>
        public static readonly DependencyProperty MaximizeButtonVisibilityProperty =
            DependencyProperty.Register("MaximizeButtonVisibility", typeof(Visibility), typeof(SystemButtonGroup),
                new FrameworkPropertyMetadata(Visibility.Visible, MaximizeButtonVisibilityChanged));

        /// <summary>
        /// 设置最大化按钮显示模式
        /// </summary>
        public Visibility MaximizeButtonVisibility
        {
            get { return (Visibility)GetValue(MaximizeButtonVisibilityProperty); }
            set { SetValue(MaximizeButtonVisibilityProperty, value); }
        }
    }
}
