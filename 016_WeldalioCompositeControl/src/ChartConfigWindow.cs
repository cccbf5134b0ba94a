/*
 * Shows a single, reused chart-settings window that hosts ChartSettingControl. GetInstance creates
 * the wrapper on first use. ShowDialogWithLayer logs an open action, resets the control's
 * trade-setting state and shows the window modelessly. Closing and Esc only hide the window, so
 * the same window and control are shown again on the next call. The Visible flag follows these
 * show and hide paths.
 */
using Weldalio.Bratenor;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{
    public class ChartConfigWindow
    {
        private WeldalioWindow weldalioWindow;
        private ChartSettingControl chartSettingControl;
        /// <summary>
        /// This flag is true after ShowDialogWithLayer and false after a close or Esc; the setter
        /// changes only the flag, not the window.
        /// </summary>
        private bool visible;
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }

        /// <summary>
        /// The instance is created lazily by GetInstance and is never replaced, because closing
        /// only hides its window.
        /// </summary>
        private static ChartConfigWindow chartConfigWindow;
        private ChartConfigWindow()
        {
            weldalioWindow = new WeldalioWindow(false, false)
            {
                Height = 560,
                Width = 600,
                Title = "图表设置",
                Owner = LayoutWindowManager.PrimaryWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize
            };
            weldalioWindow.SetShowInTaskbar(false);
            weldalioWindow.EnableEscapeQuit();
            weldalioWindow.Loaded += new RoutedEventHandler(ChartConfigWindow_Loaded);
            // Merging the application resources lets the hosted control resolve the app's theme
            // and style keys.
            weldalioWindow.Resources.MergedDictionaries.Add(Application.Current.Resources);
            chartSettingControl = new ChartSettingControl();
            weldalioWindow.Content = chartSettingControl;
            weldalioWindow.EscCloseWindowEvent += EscCloseWindow_Event;
            weldalioWindow.Closing += WeldalioWindow_Closing;
        }

        /// <summary>
        /// Cancelling the close keeps the window alive for reuse; a WPF window cannot be shown
        /// again after it has really closed.
        /// </summary>
        private void WeldalioWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            visible = false;
            weldalioWindow.Visibility = System.Windows.Visibility.Hidden;
            e.Cancel = true;
        }

        public static ChartConfigWindow GetInstance()
        {
            if (chartConfigWindow == null)
            {
                chartConfigWindow = new ChartConfigWindow();
            }
            return chartConfigWindow;
        }

        /// <summary>
        /// Caption buttons are changed on Loaded, when the window template has been applied and
        /// those parts exist.
        /// </summary>
        private void ChartConfigWindow_Loaded(object sender, RoutedEventArgs e)
        {
            weldalioWindow.SetTitleContent("图表设置");
            weldalioWindow.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;
            weldalioWindow.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
            weldalioWindow.CaptionBar.PreviewMouseDoubleClick += new MouseButtonEventHandler(CaptionBar_PreviewMouseDoubleClick);
        }

        /// <summary>
        /// Marking the double click as handled keeps it from reaching the caption bar's own
        /// double-click handling.
        /// </summary>
        private void CaptionBar_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The Esc path hides the window without going through Closing, so it repeats the same flag
        /// and visibility update.
        /// </summary>
        private void EscCloseWindow_Event(object sender, EventArgs e)
        {
            visible = false;
            weldalioWindow.Visibility = System.Windows.Visibility.Hidden;
        }

        public void ShowDialogWithLayer()
        {
            BratenorControl.SendActionInPage(25031, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "图表设置", "打开");
            visible = true;
            // Passing null resets the control's trade-setting state each time the window is
            // opened.
            chartSettingControl.SetTradeSettingEnable(null);
            weldalioWindow.Show();
        }

        public void SetSelectIndex(int index)
        {
            chartSettingControl.SetSelectIndex(index);
        }
    }
}
