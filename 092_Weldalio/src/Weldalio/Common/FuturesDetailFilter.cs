/*
 * Shows a single futures detail-filter window around one widget that lives as long as the shared
 * instance. SingletonWindow creates that instance lazily, and the constructor builds the widget
 * once. ShowWindow reports a click, builds a window when none is open, passes the optional
 * security and date range to the widget and shows it. Closing the window detaches the widget,
 * drops the window and resets the widget's sort state, so the next ShowWindow builds a fresh
 * window around the same widget.
 */
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.Windows;

namespace Weldalio.Common
{
    public class FuturesDetailFilter
    {
        private static readonly string FilterWindowTitle = "明细筛选";
        private static FuturesDetailFilter _futuresDetailFilterWindow;
        private static readonly object SyncLock = new object();
        private WeldalioWindow _window;

        private Widget _widget;
        /// <summary>
        /// Double-checked locking: the lock is taken only while the instance is still null.
        /// </summary>
        public static FuturesDetailFilter SingletonWindow
        {
            get
            {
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

        public FuturesDetailFilter()
        {
            _widget = ModuleHost.CreateWidget(WidgetKeys.FuturesFilterWindow);
        }

        private void CreateWindow(Window ownerWindow = null)
        {
            _window = new WeldalioWindow(false, false)
            {
                Height = 560,
                Width = 870,
                Title = FilterWindowTitle,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                Owner = (ownerWindow == null ? Application.Current.MainWindow : ownerWindow)
            };
            _window.HideMaxAndMinBtn();
            _window.EnableEscapeQuit();
            _window.Loaded += FilterWindow_Loaded;
            _window.Content = _widget;
            _window.Closed += _window_Closed;
        }

        void _window_Closed(object sender, EventArgs e)
        {
            // The widget is detached so that the next window created can host it, since a WPF
            // element can have only one parent.
            _window.Content = null;
            _window = null;
            (_widget as IFutureDetailFilter).ResetDataGridHeaderSortState();
        }

        void FilterWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _window.SetTitleContent(FilterWindowTitle);
        }

        /// <summary>
        /// A null security keeps the widget's current one. The time slider is set only when both
        /// dates differ from DateTime.MinValue, so passing just one date changes nothing.
        /// </summary>
        public void ShowWindow(Security security = null, DateTime startDate = default(DateTime), DateTime endDate = default(DateTime), Window ownerWindow = null)
        {
            // The click is reported on every call, whether or not a window is already open.
            BratenorControl.SendActionInPage(25122, BratenorBurying.Click, "期货通大单筛选明细");
            if (null == _window)
            {
                CreateWindow(ownerWindow);
            }

            if (null != security)
            {
                (_widget as ISecuritySettable).Security = security;
            }

            if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
            {
                (_widget as IFutureDetailFilter).SetTimeSliderValue(startDate, endDate);
            }

            _window.Show();
        }
    }
}
