/*
 * Hosts FloatSettingControl in one owned, fixed-size window and reports which float settings the
 * user changed while it was open. GetInstance creates the window lazily and reuses it afterwards.
 * ShowDialogWithLayer shows the window and snapshots the four CrossFloat values. Closing by Esc or
 * by the close button goes through ReportAndHide, which compares the config with that snapshot,
 * sends one tracking action per changed value, then hides the window instead of destroying it, so
 * the next GetInstance call can show it again.
 */
using Weldalio.Bratenor;
using Weldalio.Sdk;
using Weldalio.Sdk.Managers;
using System;
using System.Windows;
using Weldalio.UI.Controls;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;

namespace Weldalio.CompositeControl.FloatSetting
{
    public class FloatSettingWindow
    {
        #region 变量定义

        public UI.Controls.WeldalioWindow WeldalioWindow;

        FloatSettingControl floatSettingControl;

        /// <summary>
        /// Style, width, opacity and brush as they were when the window was last shown; compared
        /// field by field on close.
        /// </summary>
        Tuple<int, int, double, string> _lastInfoTuple;
        #endregion

        #region 构造函数
        private FloatSettingWindow()
        {
            #region 设置窗口
            // Fixed at 500 by 404 and not resizable, centred on screen, owned by the main window
            // and kept out of the taskbar.
            WeldalioWindow = new UI.Controls.WeldalioWindow(false, false)
            {
                Height = 404,
                Width = 500,
                Title = "浮窗设置",
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize
            };
            WeldalioWindow.SetShowInTaskbar(false);
            #endregion

            #region 系统设置信息展示界面
            floatSettingControl = new FloatSettingControl();
            WeldalioWindow.Content = floatSettingControl;
            #endregion

            #region 固定样式
            // Weldalio 窗口支持 Esc 关闭
            WeldalioWindow.EnableEscapeQuit();
            WeldalioWindow.Loaded += SystemSettingWindow_Loaded;
            // weldalio 窗口要使用全局字体
            WeldalioWindow.Resources.MergedDictionaries.Add(Application.Current.Resources);
            #endregion

            #region 关闭窗口时，隐藏蒙层；
            WeldalioWindow.EscCloseWindowEvent += EscCloseWindow_Event;
            WeldalioWindow.Closing += WeldalioWindow_Closing;
            #endregion
        }

        #endregion

        #region 静态获取单例
        /// <summary>
        /// Created on first request and kept for the rest of the run, since closing only hides the
        /// window.
        /// </summary>
        static FloatSettingWindow floatSettingWindow;
        public static FloatSettingWindow GetInstance()
        {
            if (floatSettingWindow == null)
            {
                floatSettingWindow = new FloatSettingWindow();
            }
            return floatSettingWindow;
        }
        #endregion

        #region 窗口关闭事件响应
        private void WeldalioWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ReportAndHide();
            // Cancelling the close keeps the window and its control alive for reuse; ReportAndHide
            // has already collapsed it.
            e.Cancel = true;
        }
        #endregion

        #region 窗口加载事件响应
        void SystemSettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Minimise and maximise are hidden each time the window loads.
            WeldalioWindow.SetTitleContent("浮窗设置");
            WeldalioWindow.MinimizeButton.Visibility = Visibility.Hidden;
            WeldalioWindow.MaximizeButton.Visibility = Visibility.Hidden;
        }
        #endregion

        #region Esc 窗口关闭事件响应
        void EscCloseWindow_Event(object sender, EventArgs e)
        {
            // Esc takes the same path as the close button, so changes are reported either way.
            ReportAndHide();
        }

        /// <summary>
        /// Reports the changed settings, clears the overlay and collapses the window. Used by both
        /// the Esc handler and Closing.
        /// </summary>
        void ReportAndHide()
        {
            SendActionBratenorWhenClosing();
            WeldalioWindow.HideLayer();
            _visible = false;
            WeldalioWindow.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region 显示窗口
        bool _visible;
        /// <summary>
        /// The snapshot is taken after Show, so it captures the config as it is when the dialog
        /// appears. That snapshot is the baseline for SendActionBratenorWhenClosing.
        /// </summary>
        public void ShowDialogWithLayer()
        {
            _visible = true;
            WeldalioWindow.Show();
            RecordBeforeOpenInfo();
        }
        #endregion

        #region 记录打开窗口前的设置
        void RecordBeforeOpenInfo()
        {
            _lastInfoTuple = new Tuple<int, int, double, string>(
                ChartConfigManager.ChartShowConfig.CrossFloat.CrossFloatStyle,
                ChartConfigManager.ChartShowConfig.CrossFloat.FloatWidth,
                ChartConfigManager.ChartShowConfig.CrossFloat.FloatOpacoty,
                ChartConfigManager.ChartShowConfig.CrossFloat.FloatBrush);
        }
        #endregion

        #region 关闭窗口时的埋点
        void SendActionBratenorWhenClosing()
        {
            string content;
            // Relies on _lastInfoTuple having been recorded by ShowDialogWithLayer. The four
            // checks are independent, so changing style and colour in one session sends two
            // actions, all with id 25030.
            if (_lastInfoTuple.Item1 != ChartConfigManager.ChartShowConfig.CrossFloat.CrossFloatStyle)
            {
                // The label names the new value: style 0 gives the first label and any other style
                // the second.
                if (ChartConfigManager.ChartShowConfig.CrossFloat.CrossFloatStyle == 0)
                {
                    content = "常规";
                }
                else
                {
                    content = "浮窗拖动";
                }

                BratenorControl.SendActionInPage(25030, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "浮窗设置", "浮窗交互", content });
            }
            if (_lastInfoTuple.Item2 != ChartConfigManager.ChartShowConfig.CrossFloat.FloatWidth)
            {
                // Width 1 maps to the single-column label and any other width to the double-column
                // label.
                if (ChartConfigManager.ChartShowConfig.CrossFloat.FloatWidth == 1)
                {
                    content = "单列";
                }
                else
                {
                    content = "双列";
                }
                BratenorControl.SendActionInPage(25030, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "浮窗设置", "浮窗样式", content });
            }
            // Opacity is compared exactly, so moving the slider away and back to the same value
            // sends nothing.
            if (_lastInfoTuple.Item3 != ChartConfigManager.ChartShowConfig.CrossFloat.FloatOpacoty)
            {
                BratenorControl.SendActionInPage(25030, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "浮窗设置", "浮窗样式", "透明度" });
            }
            // Compared by string value, so a colour re-picked to the same string sends nothing.
            if (_lastInfoTuple.Item4 != ChartConfigManager.ChartShowConfig.CrossFloat.FloatBrush)
            {
                BratenorControl.SendActionInPage(25030, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "浮窗设置", "浮窗样式", "颜色" });
            }
        }
        #endregion
    }
}
