/*
 * Shared entry point that opens the publish dialog modally over the main window. It keeps a
 * reference to the dialog so CloseWindow can close it.
 */
using Weldalio.UI.Controls;
using System;
using System.Windows;
using Weldalio.UI;
using Weldalio.Interface;
using CefSharp.Wpf;
using CefSharp;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Util;
using Weldalio.Sdk;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using CefSharp.Wpf.HwndHost;

namespace Weldalio.CompositeControl
{
    public class IndicatorSquarePublishWindowManager
    {
        private static readonly Lazy<IndicatorSquarePublishWindowManager> lazyInstance
           = new Lazy<IndicatorSquarePublishWindowManager>(() =>
           {
               return new IndicatorSquarePublishWindowManager();
           });

        public static IndicatorSquarePublishWindowManager Instance => lazyInstance.Value;

        private IndicatorPublishWindow _indicatorSquarePublishWindow;
        IndicatorSquarePublishWindowManager()
        {

        }
        /// <summary>
        /// 展示发布指标到指标广场窗口
        /// </summary>
        /// <param name="type"></param>
        /// <param name="indicatorId"></param>
        /// <param name="titleName"></param>
        public void ShowWindow(string type, string indicatorId, string titleName)
        {
            if (string.IsNullOrEmpty(titleName))
            {
                // An empty or null titleName is replaced by a default title.
                titleName = "发布指标";
            }
            _indicatorSquarePublishWindow = new IndicatorPublishWindow(type, indicatorId);
            _indicatorSquarePublishWindow.Owner = Application.Current.MainWindow;
            _indicatorSquarePublishWindow.Title = titleName;
            // Navigates before showing the dialog; the window's own Loaded handler then navigates
            // again with the same arguments.
            _indicatorSquarePublishWindow.NavigateToWeb(type, indicatorId);
            _indicatorSquarePublishWindow.Topmost = true;
            // ShowDialog blocks until the window closes, so CloseWindow only takes effect if it is
            // called while the dialog is still open.
            _indicatorSquarePublishWindow.ShowDialog();
        }

        public void CloseWindow()
        {
            if (_indicatorSquarePublishWindow != null)
            {
                _indicatorSquarePublishWindow.Close();
                // Clearing the field makes a second CloseWindow call do nothing.
                _indicatorSquarePublishWindow = null;
            }
        }

    }
}
