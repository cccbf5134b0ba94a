/*
 * Shared entry point that opens the indicator square window non-modally. It keeps at most one
 * visible instance by closing a visible previous window before creating a fresh one.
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
    public class IndicatorSquareWindowManager
    {
        private static readonly Lazy<IndicatorSquareWindowManager> lazyInstance = new Lazy<IndicatorSquareWindowManager>(() =>
        {
            return new IndicatorSquareWindowManager();
        });

        public static IndicatorSquareWindowManager Instance => lazyInstance.Value;

        private IndicatorSquareWindow _indicatorSquareWindow;

        IndicatorSquareWindowManager()
        {

        }

        public void ShowWindow(Window owner)
        {
            // A previous window that is hidden or already closed is simply replaced. A visible one
            // is closed first, which also disposes its browser through its Closed handler.
            if (_indicatorSquareWindow != null && _indicatorSquareWindow.IsVisible)
            {
                _indicatorSquareWindow.Close();
            }
            _indicatorSquareWindow = new IndicatorSquareWindow();
            _indicatorSquareWindow.Owner = owner;
            _indicatorSquareWindow.Show();
            _indicatorSquareWindow.Activate();
            // After activation, a minimized window is restored to its normal state.
            if (_indicatorSquareWindow.WindowState == WindowState.Minimized)
                _indicatorSquareWindow.WindowState = WindowState.Normal;
        }


    }
}
