/*
 * Provides one lazily created, reusable window that shows the hot-key instructions panel. Closing
 * the window and pressing Esc both hide it and never destroy it, so the same instance and its
 * content stay alive for the next call. The Visible flag tracks whether the window was last shown
 * or hidden. Callers get the window through GetInstance and call ShowDialogWithLayer, which
 * records the action and then shows the window without blocking.
 */
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System;
using System.ComponentModel;
using System.Windows;

namespace Weldalio.CompositeControl.SystemSetting
{
    public class HotKeyInstructionsWindow
    {
        /// <summary>
        /// The hosting window, built once in the constructor and kept for the lifetime of the
        /// singleton.
        /// </summary>
        WeldalioWindow _weldalioWindow;
        HotKeyInstructionsControl _hotKeyInstructionsControl;
        bool visible;
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        /// <summary>
        /// The single cached instance; GetInstance creates it on first use.
        /// </summary>
        private static HotKeyInstructionsWindow _hotKeyInstructionsWindow = null;
        /// <summary>
        /// Application.Current.MainWindow must exist before this runs because it becomes the owner.
        /// The application's resources are merged in so the panel's styles resolve inside this
        /// window.
        /// </summary>
        private HotKeyInstructionsWindow()
        {
            _weldalioWindow = new WeldalioWindow(false, false)
            {
                Height = 395,
                Width = 527,
                Title = "快捷键使用说明",
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
            };
            _weldalioWindow.SetShowInTaskbar(false);
            _hotKeyInstructionsControl = new HotKeyInstructionsControl();
            _weldalioWindow.Content = _hotKeyInstructionsControl;
            _weldalioWindow.EnableEscapeQuit();
            _weldalioWindow.Loaded += SystemSettingWindow_Loaded;
            _weldalioWindow.Resources.MergedDictionaries.Add(Application.Current.Resources);
            _weldalioWindow.EscCloseWindowEvent += EscCloseWindow_Event;
            _weldalioWindow.Closing += WeldalioWindow_Closing;
        }

        public static HotKeyInstructionsWindow GetInstance()
        {
            if (_hotKeyInstructionsWindow == null)
            {
                _hotKeyInstructionsWindow = new HotKeyInstructionsWindow();
            }
            return _hotKeyInstructionsWindow;
        }

        /// <summary>
        /// The close is cancelled and the window only hidden, so the cached window is never closed
        /// and can be shown again.
        /// </summary>
        private void WeldalioWindow_Closing(object sender, CancelEventArgs e)
        {
            this.visible = false;
            this._weldalioWindow.Visibility = Visibility.Hidden;
            e.Cancel = true;
        }

        /// <summary>
        /// The title and the removal of the minimize and maximize buttons are applied on Loaded,
        /// after the window's template parts exist.
        /// </summary>
        private void SystemSettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _weldalioWindow.SetTitleContent("快捷键使用说明");
            _weldalioWindow.MinimizeButton.Visibility = Visibility.Collapsed;
            _weldalioWindow.MaximizeButton.Visibility = Visibility.Collapsed;
        }

        private void EscCloseWindow_Event(object sender, EventArgs e)
        {
            this.visible = false;
            this._weldalioWindow.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Uses Show, not ShowDialog, so the call returns at once and the owner window stays
        /// usable.
        /// </summary>
        public void ShowDialogWithLayer()
        {
            BratenorControl.SendActionAnywhere(25109, "Product.SystemSetting"
                , Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown
                , Bratenor.BratenorBurying.None, null, new string[] { "快捷键设置_使用说明" });
            visible = true;
            _weldalioWindow.Show();
        }
    }
}
