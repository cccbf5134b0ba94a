/*
 * Lets a page in an embedded CEF browser drive its host WeldalioWindow: open a URL in a shared web
 * window, minimise, maximise, close, and drag the window. Every window change is marshalled onto
 * the WPF dispatcher. Dragging works in two parts: startMove and stopMove are reached through
 * MoveWindowByMessage, and between those calls a DispatcherTimer moves the window on each tick by
 * how far the cursor has travelled since the last tick.
 */
using System;
using System.Collections.Generic;
using CefSharp;
using System.Windows;
using Microsoft.Win32;
using Weldalio.UI.Theming;
using Weldalio.UI.Controls;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;

namespace Weldalio.CompositeControl.WebIntegration
{
    public class window_operation_dispatch : base_cef_dispatch
    {
        private DispatcherTimer move_timer = new System.Windows.Threading.DispatcherTimer();
        public override string name => "WindowOperationExternal";
        /// <summary>
        /// Set once in the constructor from Util.OS.dpi_scale and used to convert cursor pixels
        /// into window units.
        /// </summary>
        private double screen_dpi = 1;

        public string OpenningUrl = string.Empty;
        public window_operation_dispatch(CefWPFBrowser webbrowser) : base(webbrowser) 
        {
            // TimeSpan(long) counts 100-nanosecond ticks, so this interval is 5 microseconds.
            move_timer.Interval = new TimeSpan(50); // this timer will Call Stop() when Dragging ends
            move_timer.Tick += move_timer_Tick;
            screen_dpi = Util.OS.dpi_scale;
        }

        public override bool isAsync => false;

        public void OpenUrl(object jsion_str)
        {
            IDictionary<string, object> dic = jsion_str as IDictionary<string, object>;
            // The argument must be a dictionary with a url entry; the URL is kept in OpenningUrl
            // before the UI-thread work runs.
            OpenningUrl = dic["url"] as string;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(delegate
            {
                CefWPFBrowser browser = null;
                // The window looked up under "quanzi" is reused for every URL; nothing is shown if
                // it is absent or its content is not a CefWPFBrowser.
                var winContainer = CefWindowHelper.GetWebWindow("quanzi", DispatchType.WindowOperation);
                if (winContainer != null)
                {
                    browser = winContainer.Content as CefWPFBrowser;
                
                }

                if (browser != null)
                {
                    browser.nagevite(OpenningUrl);
                    winContainer.EnableDragging();
                    winContainer.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    winContainer.Show();
                }
            }));
        }

        public void MinimizeWindow()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(delegate
            {
                WeldalioWindow host_win = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                if (host_win != null && host_win.IsVisible)
                {
                    host_win.WindowState = WindowState.Minimized;
                }
            }));
        }

        public void MaximizeWindow()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(delegate
            {
                WeldalioWindow host_win = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                if (host_win != null && host_win.IsVisible)
                {
                    host_win.WindowState = WindowState.Maximized;
                }
            }));

        }

        public void CloseWebDlg()
        {
            // BeginInvoke queues the close and returns at once, unlike the Invoke calls above;
            // when there is an owner, the owner is activated and this window hidden before Close.
            Application.Current.Dispatcher.BeginInvoke( DispatcherPriority.Send, new Action(delegate
            {
                WeldalioWindow host_win = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                if (host_win != null && host_win.IsVisible)
                {
                    if (host_win.Owner != null)
                    {
                        host_win.Owner.Activate();
                        host_win.Hide();
                    }
                    host_win.Close();
                }
            }));
        }
        
        private WinApi.POINT pt;
        bool  isDown = false;
        public void MoveWindowByMessage(object param)
        {
            if (param is int)
            {
                int hitTest = (int)param;
                // 1 starts a drag and 2 ends it; other values and non-int arguments are ignored.
                if (hitTest == 1)
                {
                    Application.Current.Dispatcher.Invoke(new Action(startMove));
                }
                else if (hitTest == 2)
                {
                    Application.Current.Dispatcher.Invoke(new Action(stopMove));
                }
            }
        }

        void move_timer_Tick(object sender, EventArgs e)
        {

            WeldalioWindow host_win = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
            if (host_win != null && host_win.IsVisible && host_win.IsActive)
            {
                WinApi.POINT current_pt = new WinApi.POINT();
                UI.Theming.WinApi.GetCursorPos(ref current_pt);
                // GetCursorPos gives physical pixels while Left and Top are device-independent
                // units, so the delta is divided by the scale: a 30-pixel move at scale 1.5 shifts
                // the window by 20.
                host_win.Left += (current_pt.x - pt.x)/ screen_dpi ;
                host_win.Top += (current_pt.y - pt.y)/ screen_dpi;
                // Storing the new position makes each tick apply only the travel since the
                // previous tick.
                pt = current_pt;
            }
        }

        private void startMove()
        {
            isDown = true;
            // The starting cursor position is captured before the timer starts, so the first tick
            // measures from the press point.
            UI.Theming.WinApi.GetCursorPos(ref pt);
            move_timer.Start();
        }

        private void stopMove()
        {
            isDown = false;
            move_timer.Stop();
        }

    }
}
