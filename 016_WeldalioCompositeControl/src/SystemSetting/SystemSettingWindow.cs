/*
 * Keeps one lazily created window hosting SystemSettingControl and hides it instead of closing it,
 * so the same window and its state are reused. Both the close path and Escape first call
 * LocalToRepeatHotKey, and while that returns true the window stays open. Visible records whether
 * a show or a hide ran last.
 */
using System;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl.SystemSetting
{
    public class SystemSettingWindow
    {
        public WeldalioWindow WeldalioWindow;

        private SystemSettingControl systemSettingControl;
        private bool visible;
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        private static SystemSettingWindow systemSettingWindow;

        private SystemSettingWindow()
        {
            // The window is owned by the main window and kept out of the taskbar. Application
            // resources are merged in below so its styles and brushes resolve.
            WeldalioWindow = new WeldalioWindow(false, false)
            {
                Height = 516,
                Width = 0x251,
                Title = "系统设置",
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
            };
            WeldalioWindow.SetShowInTaskbar(false);
            systemSettingControl = new SystemSettingControl();
            WeldalioWindow.Content = systemSettingControl;
            WeldalioWindow.EnableEscapeQuit();
            WeldalioWindow.Loaded += SystemSettingWindow_Loaded;
            WeldalioWindow.Resources.MergedDictionaries.Add(System.Windows.Application.Current.Resources);
            WeldalioWindow.EscCloseWindowEvent += EscCloseWindow_Event;
            this.WeldalioWindow.Closing += new System.ComponentModel.CancelEventHandler(this.WeldalioWindow_Closing);
        }

        /// <summary>
        /// The first call builds the window; every later call returns that same instance.
        /// </summary>
        public static SystemSettingWindow GetInstance()
        {
            if (systemSettingWindow == null)
                systemSettingWindow = new SystemSettingWindow();
            return systemSettingWindow;
        }

        public void SetTradeLockFocus()
        {
            systemSettingControl?.SetTradeLockFocus();
        }

        private void WeldalioWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var errorKeyList = systemSettingControl.LocalToRepeatHotKey();
            // A true result cancels the close and leaves the window untouched.
            if (errorKeyList)
            {
                e.Cancel = true;
                return;
            }

            this.WeldalioWindow.HideLayer();
            this.visible = false;
            this.WeldalioWindow.Visibility = Visibility.Hidden;
            // Cancel is also set on this path, so the window is only hidden, never closed, and
            // GetInstance can show it again.
            e.Cancel = true;
        }

        private void SystemSettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.WeldalioWindow.SetTitleContent("系统设置");
            this.WeldalioWindow.MinimizeButton.Visibility = Visibility.Collapsed;
            this.WeldalioWindow.MaximizeButton.Visibility = Visibility.Collapsed;
        }
        private void EscCloseWindow_Event(object sender, EventArgs e)
        {
            var errorKeyList = systemSettingControl.LocalToRepeatHotKey();
            if (errorKeyList)
                return;
            this.WeldalioWindow.HideLayer();
            this.visible = false;
            this.WeldalioWindow.Visibility = Visibility.Hidden;
        }
        public void ShowDialogWithLayer()
        {
            this.visible = true;
            // Show returns at once, so the window is not modal.
            this.WeldalioWindow.Show();
        }
    }
}
