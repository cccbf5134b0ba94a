/*
 * Keeps one filter widget and shows it in a window that is rebuilt whenever it is needed.
 * SingletonWindow creates the shared instance on first access. The constructor asks ModuleHost for
 * the widget once, so every window this object builds reuses that widget and its state. ShowWindow
 * records an action, builds a window if none is open, passes the optional security and date range
 * to the widget, and then shows the window. Closing the window detaches the widget, drops the
 * window reference and resets the grid's sort state.
 */
using System;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    public class FuturesDetailFilter
    {
        private static readonly string FilterWindowTitle = "明细筛选";
        private static readonly object SyncLock = new object();
        private static FuturesDetailFilter _futuresDetailFilterWindow;
        public static FuturesDetailFilter SingletonWindow
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both saw null from each creating an
                // instance.
                if (_futuresDetailFilterWindow == null)
                {
                    lock (SyncLock)
                    {
                        if (_futuresDetailFilterWindow == null)
                        {
                            _futuresDetailFilterWindow = new FuturesDetailFilter();
                        }
                    }
                }
                return _futuresDetailFilterWindow;
            }
        }

        private WeldalioWindow _window;
        private FuturesFilterWidget _widget;
        public FuturesDetailFilter()
        {
            // Runs once per instance, so state set on the widget, such as Security or the time
            // slider, carries over between window openings.
            _widget = ModuleHost.CreateWidget(WidgetKeys.FuturesFilterWindow) as FuturesFilterWidget;
        }
        private void CreateWindow()
        {
            // The window is owned by and centred on the application's main window and cannot be
            // resized.
            _window = new WeldalioWindow(false, false)
            {
                Height = 560,
                Width = 870,
                Title = FilterWindowTitle,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Owner = Application.Current.MainWindow
            };
            _window.HideMaxAndMinBtn();
            _window.EnableEscapeQuit();
            _window.Loaded += FilterWindow_Loaded;
            _window.Content = _widget;
            _window.Closed += _window_Closed;
        }
        private void _window_Closed(object sender, EventArgs e)
        {
            // The widget leaves the closed window, and nulling the window makes the next
            // ShowWindow build a new one around the same widget.
            _window.Content = null;
            _window = null;
            // Clears the grid header sort state so the next opening does not show the previous
            // sort.
            _widget.ResetDataGridHeaderSortState();
        }
        private void FilterWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _window.SetTitleContent(FilterWindowTitle);
        }

        /// <summary>
        /// A null security keeps the widget's current one. The default dates equal
        /// DateTime.MinValue, so the range is applied only when both dates are given; for example,
        /// passing only a startDate leaves the slider unchanged.
        /// </summary>
        public void ShowWindow(Security security = null, DateTime startDate = default(DateTime),
            DateTime endDate = default(DateTime))
        {
            // Sent on every call, including when the window is already open.
            Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(25122, BratenorInputDevice.Other,
                BratenorUserInput.Other, BratenorBurying.Visit,
                "期货通大单筛选明细点击");
            if (_window == null)
            {
                CreateWindow();
            }
            if (null != security)
            {
                _widget.Security = security;
            }
            if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
            {
                _widget.SetTimeSliderValue(startDate, endDate);
            }

            _window.Show();
        }

    }
}
