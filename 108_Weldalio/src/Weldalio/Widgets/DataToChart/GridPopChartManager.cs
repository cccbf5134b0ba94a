/*
 * Manages a reusable pop-up window, 650 by 450 and centered on the screen, that shows the pop
 * chart web page for the grid's current page block. LoadPopCefChart creates and shows the window
 * on first use; after that it points the existing browser at the current table and title. When the
 * window closes, CloseWindow disposes the browser and clears both fields, so the next load builds
 * a new window and browser.
 */
using System;
using Weldalio.Sdk.DataToChart;
using Weldalio.Widgets.LineUp;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Threading;
using CefSharp;
using Application = System.Windows.Application;

namespace Weldalio.Widgets.DataToChart
{
    class GridPopChartManager : IGridPopCefChart
    {
        private IRequestChartData _requestChartInterface;
        private IGridManagerFunc _gridManagerFunc;
        private CefWinformBrowser _cefChartWinform;
        private WeldalioWindow _cefChartPopWindow;

        public GridPopChartManager(IRequestChartData requestChartInterface, IGridManagerFunc gridManagerFunc)
        {
            this._requestChartInterface = requestChartInterface;
            this._gridManagerFunc = gridManagerFunc;
        }
        
        public void LoadPopCefChart(string titleText)
        {
            // Queued on the application dispatcher because it creates and shows WPF windows. The
            // table id is read inside the queued action, so it reflects the page block at the time
            // the action runs.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                var tableId = _requestChartInterface.PageBlock.id.ToString();
                if (this._cefChartPopWindow == null)
                {
                    this._cefChartPopWindow = CreatePopCefChart(tableId, titleText);
                    this._cefChartPopWindow.Show();
                }
                else
                {
                    ReloadCefWindow(tableId, titleText);
                }
            });
        }

        public void ReloadCefWindow(string tableId, string titleText)
        {
            // Does nothing while either the browser or the window is missing.
            if (_cefChartWinform != null && _cefChartPopWindow != null)
            {
                this._cefChartWinform.Url = GetUrl(tableId);
                this._cefChartWinform.user_data = tableId + ChartCefManager.PopCefWindowId;
                this._cefChartWinform.webBrowser.Reload();
                this._cefChartPopWindow.SetTitleContent(titleText);
                this._cefChartPopWindow.Show();
            }
        }

        /// <summary>
        /// Builds the page address by appending the table id. The window id parameter is always 0.
        /// </summary>
        private string GetUrl(string tableId)
        {
            return "http://charts.example/platform/datatochartfront/index.html#/popchart?tableId=" + tableId + "&windowId=0";
        }
        public WeldalioWindow CreatePopCefChart(string tableId, string titleText)
        {
            var cefChartPopWindow = new WeldalioWindow(false, false);
            // After CloseWindow sets the browser to null, a new browser is built here. Each fresh
            // window therefore gets its own browser with a single web_call_event subscription.
            if (this._cefChartWinform == null)
            {
                var dataToChartCef = new DataToChartCef(tableId, GetUrl(tableId));
                this._cefChartWinform = dataToChartCef.GetCefWinformBrowser();
                this._cefChartWinform.user_data = tableId + ChartCefManager.PopCefWindowId;
                this._cefChartWinform.web_call_event += _requestChartInterface.RequestSecurityData;
                cefChartPopWindow.Content = dataToChartCef;
            }
            cefChartPopWindow.HideMInBtn();
            cefChartPopWindow.HideMaxBtn();
            cefChartPopWindow.ShowInTaskbar = false;
            cefChartPopWindow.ResizeMode = ResizeMode.NoResize;
            cefChartPopWindow.Owner = Application.Current.MainWindow;
            cefChartPopWindow.Height = 450;
            cefChartPopWindow.Width = 650;
            // Escape closes the window, which raises Closed and so runs the same cleanup as the
            // title bar close button.
            cefChartPopWindow.EnableEscapeQuit();
            // Cleanup is tied to Closed, not Closing, so the browser is disposed only after the
            // window has closed.
            cefChartPopWindow.Closed += _cefChartPopWindow_Closed;
            cefChartPopWindow.SetTitleContent(titleText);
            cefChartPopWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            return cefChartPopWindow;
        }

        private void _cefChartPopWindow_Closed(object sender, EventArgs e)
        {
            this.CloseWindow();
        }

        /// <summary>
        /// Each step is null-guarded, so calling CloseWindow when nothing is open just leaves both
        /// fields null.
        /// </summary>
        public void CloseWindow()
        {
            _cefChartPopWindow?.Close();
            _cefChartPopWindow = null;
            _cefChartWinform?.CefDisposed();
            _cefChartWinform = null;
        }
    }
}
