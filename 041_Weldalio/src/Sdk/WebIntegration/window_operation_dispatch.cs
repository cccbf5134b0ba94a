/*
 * Script-callable window operations exposed to a CEF page as WindowOperationExternal: opening a
 * URL in a shared web window, minimizing, maximizing, closing and dragging the hosting window.
 * Each operation runs on the WPF dispatcher at Send priority, and all but the close wait for it to
 * finish. Dragging works in steps: the page sends 1 on mouse down and 2 on mouse up to
 * MoveWindowByMessage, and in between a DispatcherTimer polls the cursor. Each tick shifts the
 * parent window by the cursor movement since the previous tick, divided by the DPI scale. The pt,
 * isDown and timer fields are shared between these calls and the tick handler.
 */
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Util;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using static Weldalio.UI.Theming.WinApi;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using OS = Weldalio.Util.OS;

namespace Weldalio.Sdk.WebIntegration
{

    class window_operation_dispatch : base_cef_dispatch
    {
        #region Fields

        /// <summary>
        /// Last cursor position in screen pixels; it is set on mouse down and advanced on every
        /// tick.
        /// </summary>
        private POINT pt;
        private bool isDown;
        private DispatcherTimer move_timer = new DispatcherTimer();
        /// <summary>
        /// DPI scale factor that turns pixel deltas into WPF device-independent units.
        /// </summary>
        private double screen_dpi = 1;
        public string OpenningUrl = string.Empty;

        #endregion

        #region Ctor

        public window_operation_dispatch(CefWinformBrowser webbrowser) : base(webbrowser)
        {
            // new TimeSpan(50L) is 50 ticks of 100 ns, so the timer fires about as often as the
            // dispatcher can run it.
            move_timer.Interval = new TimeSpan(50L);
            move_timer.Tick += Move_timer_Tick;
            screen_dpi = OS.dpi_scale;
        }

        #endregion

        public override bool isAsync
        {
            get
            {
                return false;
            }
        }

        public override string name
        {
            get
            {
                return "WindowOperationExternal";
            }
        }

        /// <summary>
        /// 打开URL
        /// </summary>
        /// <param name="jsion_str"></param>
        public void OpenUrl(object jsion_str)
        {
            // If the argument is not a dictionary, dic is null and the indexer throws; a missing
            // "url" key throws KeyNotFoundException.
            var dic = jsion_str as IDictionary<string, object>;
            OpenningUrl = dic["url"] as string;

            // Invoke blocks the calling thread until the UI work below has finished.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                CefWinformBrowser webbrowser = null;

                WeldalioWindow window = null;
                // Nothing is opened unless the main window is an InstanceWindow that yields a web
                // window whose content is a CefWinformBrowser.
                if (Application.Current.MainWindow is InstanceWindow main)
                {
                    window = main.GetWebWindow("quanzi", DispatchType.WindowOperation);
                }

                if (window != null)
                {
                    webbrowser = window.Content as CefWinformBrowser;
                }

                if (webbrowser != null)
                {
                    webbrowser.Url = OpenningUrl;
                    window.EnableDragging(false);
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                    window.ShowPrimaryCompatible();
                }
            }));
        }

        public void MinimizeWindow()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                WindowHelpers.SetParentWindowState(m_CefWinformBrowser, WindowState.Minimized);
            }));
        }

        public void MaximizeWindow()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                WindowHelpers.SetParentWindowState(m_CefWinformBrowser, WindowState.Maximized);
            }));
        }


        public void CloseWebDlg()
        {
            // Unlike the other operations, the close is only queued, so this returns before the
            // window is closed.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {
                // Close webpage
                WindowHelpers.CloseCurrentWindow(m_CefWinformBrowser);
            }));
        }

        public void MoveWindowByMessage(object param)
        {
            // Arguments that are not int, and codes other than 1 and 2, are ignored.
            if (param is int)
            {
                int mouseType = (int)param;

                if (mouseType == 1) //mouse down
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                    {
                        isDown = true;
                        // Records the cursor position when the drag starts, which is the baseline
                        // for the first tick.
                        WinApi.GetCursorPos(ref pt);
                        move_timer.Start();
                    }));
                }
                else if (mouseType == 2) //mouse up
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                    {
                        isDown = false;
                        move_timer.Stop();
                    }));
                }
            }
        }

        private void Move_timer_Tick(object sender, EventArgs e)
        {
            var weldalioWin = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
            // The window moves only while it is visible and active; otherwise the tick does
            // nothing, and the timer keeps running until mouse up.
            if (weldalioWin != null && weldalioWin.IsVisible && weldalioWin.IsActive)
            {
                POINT nPoint = default(POINT);
                GetCursorPos(ref nPoint);
                // Example: with screen_dpi 1.5 and the cursor 30 px to the right of pt, Left grows
                // by 20 units.
                weldalioWin.Left += (nPoint.x - pt.x) / screen_dpi;
                weldalioWin.Top += (nPoint.y - pt.y) / screen_dpi;
                // Resetting the baseline makes each tick move the window only by the movement
                // since the last tick.
                pt = nPoint;
            }
        }
    }
}
