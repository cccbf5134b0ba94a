/*
 * Manages one shared hover popup that shows a browser control sized to the page it loads.
 * PopupShow arms a 600 ms timer. When the timer fires, the popup is opened on the UI thread only
 * if the mouse is still over the placement target or the browser. While the popup is open,
 * MouseMove on the window that contains the target closes it once the pointer leaves both areas.
 * Closing unhooks that handler and stops the timers. After each main-frame load the page HTML is
 * measured, and the popup and browser are resized to it.
 */
using Flight.Base;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using CefSharp;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.WebIntegration;
using System.Windows.Interop;
using CefSharp.WinForms;

namespace Weldalio.CompositeControl
{
    public partial class SourcePopupHelper
    {
        static Weldalio.Sdk.Controls.WeldalioPopUp _source_popup;
        private static Timer DelayTimer;
        /// <summary>
        /// Created on first access, and later reads return the same instance. StaysOpen keeps the
        /// popup open until code closes it. The Opened and Closed handlers are attached only at
        /// creation, and create_pop_broser_control is called at that point.
        /// </summary>
        public static Weldalio.Sdk.Controls.WeldalioPopUp source_popup
        {
            get
            {
                {
                    if (_source_popup == null)
                    {
                        _source_popup = new Weldalio.Sdk.Controls.WeldalioPopUp(true);
                        _source_popup.StaysOpen = true;
                        _source_popup.Opened += HandleSourceOpend;
                        _source_popup.Closed += HandleSourceClosed;
                        create_pop_broser_control();
                    }

                    return _source_popup;
                }
            }
        }
        public static string hover_field { get; set; } = string.Empty;

        /// <summary>
        /// Has effect only once PopupShow has created the timer. Stopping and then starting
        /// restarts the full 600 ms delay rather than resuming it.
        /// </summary>
        public static void RestartTimer()
        {
            if (DelayTimer != null)
            {
                DelayTimer.Stop();
                DelayTimer.Start();
            }
        }
        /// <summary>
        /// Stopping the delay timer first keeps a pending show from reopening the popup afterwards.
        /// Reading source_popup here creates the popup if none exists yet.
        /// </summary>
        public static void PopupHide()
        {
            if(DelayTimer != null)
            {
                DelayTimer.Stop();
            }
            _tipDelayTimer?.Stop();
            if (HoldingTip != null) HoldingTip.IsOpen = false;

            source_popup.IsOpen = false;
            LogHelper.Quote.LogInfo($"隐藏溯源");
        }
        private static Timer GetDelayTimer()
        {
            if (DelayTimer == null)
            {
                DelayTimer = new Timer();
                // Elapsed is raised on a thread-pool thread, so the popup is touched only through
                // the dispatcher. Stopping the timer at once makes each Start lead to at most one
                // show.
                DelayTimer.Elapsed += (sender, e) =>
                {
                    DelayTimer.Stop();
                    Application.Current?.Dispatcher.Invoke(() =>
                    {
                        // Acts when the popup is closed, or open but still zero width. The show is
                        // skipped if the pointer left both the target and the popup during the
                        // delay.
                        if (!source_popup.IsOpen || source_popup.Width == 0)
                        {
                            if (SourcePopupHelper.IsInCellOrInPopup())
                            {
                                LogHelper.Quote.LogInfo($"溯源显示");
                                source_popup.IsOpen = false;//wpf bug, 第一次打开的时候，高度为零，导致会显示内容的极小区域，这里先关闭，然后强制打开，以便测量
                                source_popup.IsOpen = true;
                            }
                        }
                    });
                };
                // Interval is in milliseconds, so the popup appears only after a hover lasting 600
                // ms.
                DelayTimer.Interval = 600;
            }
            return DelayTimer;
        }
        public static void PopupShow()
        {
            GetDelayTimer().Start();
        }

        public static string Url
        {
            get
            {
                return _Url;
            }
            set
            {
                _Url = value;
                // Assigning the browser's Url is what starts navigation. The getter returns the
                // stored value unchanged.
                pop_browser_control.Url = _Url;
            }
        }

        static string _Url;

        static Security _security;
        public static Security security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;
            }
        }

        /// <summary>
        /// Window whose MouseMove is hooked while the popup is open. It is null when the popup is
        /// closed or when no WeldalioWindow encloses the target.
        /// </summary>
        public static Weldalio.UI.Controls.WeldalioWindow CurrentWindow = null;
        /// <summary>
        /// Unhooks the previous window first, so reopening over a different target never leaves two
        /// windows calling ResetPopupState.
        /// </summary>
        public static void HandleSourceOpend(Object obj, EventArgs e)
        {
            if (SourcePopupHelper.CurrentWindow != null)
            {
                SourcePopupHelper.CurrentWindow.MouseMove -= HandleMouseMove;
            }
            // Yields null when the target has no WeldalioWindow ancestor, and then no mouse
            // tracking is attached.
            SourcePopupHelper.CurrentWindow = _source_popup.PlacementTarget.GetNearestParentWithType<WeldalioWindow>();
            if (SourcePopupHelper.CurrentWindow != null)
            {
                SourcePopupHelper.CurrentWindow.MouseMove += HandleMouseMove;
            }
        }

        /// <summary>
        /// Also reached when ResetPopupState closes the popup, so every close ends in PopupHide
        /// stopping the pending timers.
        /// </summary>
        public static void HandleSourceClosed(Object obj, EventArgs e)
        {
            if (SourcePopupHelper.CurrentWindow != null)
            {
                SourcePopupHelper.CurrentWindow.MouseMove -= HandleMouseMove;
            }
            SourcePopupHelper.CurrentWindow = null;
            PopupHide();
        }

        /// <summary>
        /// Tests each area with Rect.Contains, which includes the edges, after shifting the pointer
        /// by one pixel. For a 100x20 target, a pointer at (99,10) becomes (100,11) and counts as
        /// inside, while (99.5,10) becomes (100.5,11) and is outside. The browser area is checked
        /// only while the popup is open.
        /// </summary>
        static private bool IsInCellOrInPopup()
        {
            if (source_popup.PlacementTarget != null)
            {
                Point mousePt = Mouse.GetPosition(source_popup.PlacementTarget);
                mousePt = new Point(mousePt.X + 1, mousePt.Y + 1); //Add padding to compensate for windows snapping to side of screen
                var inPT = new Rect(0, 0, (source_popup.PlacementTarget as FrameworkElement).ActualWidth, (source_popup.PlacementTarget as FrameworkElement).ActualHeight);

                if (inPT.Contains(mousePt))
                {
                    return true;
                }
            }


            if (source_popup.IsOpen)
            {
                Point mousePt = Mouse.GetPosition(pop_browser_control);
                mousePt = new Point(mousePt.X + 1, mousePt.Y + 1); //Add padding to compensate for windows snapping to side of screen
                var inPT = new Rect(0, 0, pop_browser_control.ActualWidth, pop_browser_control.ActualHeight);

                if (inPT.Contains(mousePt))
                {
                    return true;
                }
            }

            return false;
        }

        static void ResetPopupState()
        {
            if (IsInCellOrInPopup())
            {
                return;
            }
            source_popup.IsOpen = false;
        }

        public static void HandleMouseMove(object sender, MouseEventArgs e)
        {
            ResetPopupState();
        }

        /// <summary>
        /// Blank pages and subframes are ignored, so only a real main document resizes the popup.
        /// </summary>
        static void WebBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (e.Url.Equals("about:blank"))
            {
                return;
            }
            if (e.Frame.IsMain)
            {
                // The source arrives in a background continuation, so the size is applied through
                // the control's dispatcher. The popup and the browser get the same width and
                // height so that they match.
                pop_browser_control.webBrowser.GetSourceAsync().ContinueWith(taskHtml =>
                {
                    string html = taskHtml.Result;
                    pop_browser_control.Dispatcher.Invoke(() =>
                    {
                        var size = pop_browser_control.GetHtmlSize(html);
                        _source_popup.Width = size.Width;
                        _source_popup.Height = size.Height;
                        pop_browser_control.Width = size.Width;
                        pop_browser_control.Height = size.Height;
                    });
                });
            }
        }

        public static bool PopupIsVisible()
        {
            // && binds tighter than ||, so this is true when either the popup or the browser is
            // visible. The backing field is read here, so no popup is created.
            if (_source_popup != null && _source_popup.IsVisible || pop_browser_control != null && pop_browser_control.IsVisible)
            {
                return true;
            }
            return false;
        }

        public static CefWinformBrowser pop_browser_control;
    }
}
