/*
 * Manages a pinned chart window that sits against the right edge of a security grid and shows a
 * web chart page for the grid's current page block. A button made by CreateFixedCefChartBtn
 * toggles the window. LoadFixedCefChart and ReloadCefWindow point the one shared browser at the
 * current table id and reload it, and UpdataFixedCefWindowPosition keeps the window aligned with
 * the grid rectangle from IGridFixedChartPosition. SetWindowVisible attaches the manager to, or
 * detaches it from, ChartCefManager events and the host window's moves. The _isClickShow flag
 * records whether the user wants the window shown, and the reload path reshows the window only
 * while that flag is set.
 */
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.DataToChart;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using CefSharp;
using Weldalio.UI.Attach;

namespace Weldalio.Widgets.DataToChart
{
    class GridFixedChartManager : IGridFixedCefChart
    {
        private IRequestChartData _requestChartInterface;
        private IGridFixedChartPosition _fixedChartPosition { get; set; }
        /// <summary>
        /// Set when a window is created or opened by a click, and cleared when the window is
        /// closing or hidden by a click. ReloadCefWindow checks it before reshowing the window.
        /// </summary>
        private bool _isClickShow = false;
        private WeldalioIconButton _cefChartBtn;
        private WeldalioWindow _chartCefWindow;
        /// <summary>
        /// One browser is shared by every window this manager creates. Its user_data tag holds the
        /// table id plus FixedCefWindowId, which lets IsUpdataCefChart tell which table the browser
        /// is showing.
        /// </summary>
        private CefWinformBrowser _recommendCefWinform;

        public GridFixedChartManager(IRequestChartData requestChartData, IGridFixedChartPosition fixedChartPosition)
        {
            this._requestChartInterface = requestChartData;
            this._fixedChartPosition = fixedChartPosition;
        }

        /// <summary>
        /// Builds the chart page address by appending the table id to a fixed address. The window
        /// id parameter is always 0.
        /// </summary>
        private string GetUrl(string tableId)
        {
            return "http://charts.example/platform/datatochartfront/index.html#/mycharts?tableId=" + tableId + "&windowId=0";
        }
        /// <summary>
        /// Each call builds a new window that is owned by the main window, cannot be resized, hides
        /// its maximize and minimize buttons and has no taskbar entry.
        /// </summary>
        public WeldalioWindow CreateFixedCefChart(string tableId)
        {
            var cefChartWindow = new WeldalioWindow(false, false);
            // The browser and its web_call_event handler are set up only while no browser exists,
            // so RequestSecurityData is subscribed once. A later call returns a window that does
            // not get the browser as its content.
            if (this._recommendCefWinform == null)
            {
                var dataToChartCef = new DataToChartCef(tableId, GetUrl(tableId));
                this._recommendCefWinform = dataToChartCef.GetCefWinformBrowser();
                this._recommendCefWinform.user_data = tableId + ChartCefManager.FixedCefWindowId;
                this._recommendCefWinform.web_call_event += _requestChartInterface.RequestSecurityData;
                cefChartWindow.Content = dataToChartCef;
            }
            cefChartWindow.UnEnableClosing();
            cefChartWindow.HideMaxAndMinBtn();
            cefChartWindow.ShowInTaskbar = false;
            cefChartWindow.Closing += ChartWindow_Closing;
            cefChartWindow.Loaded += CefWindow_Loaded;
            cefChartWindow.ResizeMode = ResizeMode.NoResize;
            cefChartWindow.Owner = Application.Current.MainWindow;
            // Manual placement leaves positioning to UpdataFixedCefWindowPosition, which
            // ShowChartCefWindow runs before each Show.
            cefChartWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            this.SetCefWindowTitle(cefChartWindow);
            _isClickShow = true;
            // When ChartCefManager reports IsFileExit as false, a timed tip bubble is shown on the
            // chart button. This needs CreateFixedCefChartBtn to have run first.
            if (!ChartCefManager.Instance.IsFileExit)
            {
                CreateBubbleWrapper();
            }
            return cefChartWindow;
        }

        private void ChartWindow_Closing(object sender, EventArgs e)
        {
            _isClickShow = false ;
        }
        private void CefWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A zero caption height and no drag move stop the user from dragging the window away
            // from its pinned place beside the grid.
            System.Windows.Shell.WindowChrome.GetWindowChrome(sender as WeldalioWindow).CaptionHeight = 0;
            (sender as WeldalioWindow).CaptionBar.IsDragMove = false;
        }

        /// <summary>
        /// Returns true when no browser exists or its tag names a different page block from the
        /// current one. For example, a tag of "12" plus FixedCefWindowId, while the grid now shows
        /// block 15, gives true.
        /// </summary>
        public bool IsUpdataCefChart()
        {
            var windowId = _requestChartInterface.PageBlock.id.ToString() + ChartCefManager.FixedCefWindowId;

            return _recommendCefWinform == null || !(_recommendCefWinform?.user_data as string).Equals(windowId);
        }

        /// <summary>
        /// Positions the window and then shows it, so _chartCefWindow must already be created.
        /// </summary>
        public void ShowChartCefWindow()
        {
            UpdataFixedCefWindowPosition();
            _chartCefWindow.Show();
        }

        public void LoadFixedCefChart()
        {
            // Queued on the application dispatcher because it creates and shows WPF windows.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                // A window that is already visible is left alone, even if it shows another table.
                if (_chartCefWindow != null && _chartCefWindow.IsVisible)
                {
                    return;
                }
                var tableId = _requestChartInterface.PageBlock.id.ToString();
                if (this._chartCefWindow == null)
                {
                    this._chartCefWindow = CreateFixedCefChart(tableId);
                }
                else
                {
                    // For an existing window, the shared browser is retargeted to the current
                    // table and reloaded instead of building a new window.
                    SetCefWindowTitle(_chartCefWindow);
                    this._recommendCefWinform.Url = GetUrl(tableId);
                    this._recommendCefWinform.user_data = tableId + ChartCefManager.FixedCefWindowId;
                    this._recommendCefWinform.webBrowser.Reload();
                }
                _isClickShow = true;
                ShowChartCefWindow();
            });
        }

        public void UpdataFixedCefWindowPosition()
        {
            if (_chartCefWindow == null)
            {
                return;
            }
            // If the position provider returns Rect.Empty, the window keeps its current bounds.
            // For a grid rect with X=100, Y=50, Width=1000 and Height=600, the result is a 379 by
            // 600 window at Left 100+1000-379=721 and Top 50, flush with the grid's right edge.
            Rect rec = _fixedChartPosition.GetSecurityGridSize();
            if (!Rect.Empty.Equals(rec))
            {
                _chartCefWindow.Height = rec.Height;
                _chartCefWindow.Width = 379;
                _chartCefWindow.Top = rec.Y;
                _chartCefWindow.Left = rec.X + rec.Width - _chartCefWindow.Width;
            }
        }

        /// <summary>
        /// Calls should alternate between true and false. Two true calls in a row add each handler
        /// twice, and a C# event then runs it twice.
        /// </summary>
        public void SetWindowVisible(bool visible)
        {
            if (visible)
            {
                ChartCefManager.Instance.SetChartBtnVisibleEvent += this.SetCefChartBtnVisible;
                ChartCefManager.Instance.CreateChartFixedWindowEvent += this.LoadFixedCefChart;
                if (_cefChartBtn != null)
                {
                    // The host window is found through the button, so LocationChanged is hooked
                    // only after CreateFixedCefChartBtn has run and the button sits in a window.
                    var window = Window.GetWindow(_cefChartBtn);
                    if (window != null)
                    {
                        window.LocationChanged += MainWindow_LocationChanged;
                    }
                }
            }
            else
            {
                ChartCefManager.Instance.SetChartBtnVisibleEvent -= this.SetCefChartBtnVisible;
                ChartCefManager.Instance.CreateChartFixedWindowEvent -= this.LoadFixedCefChart;
                if (_cefChartBtn != null)
                {
                    var window = Window.GetWindow(_cefChartBtn);
                    if (window != null)
                    {
                        window.LocationChanged -= MainWindow_LocationChanged;
                    }
                }
            }
            if (_chartCefWindow != null)
            {
                if (visible)
                {
                    // ReloadCefWindow reshows the window only while _isClickShow is still set, so
                    // a window the user hid stays hidden.
                    ReloadCefWindow();
                }
                else
                {
                    // Collapsing leaves _isClickShow unchanged, so a later SetWindowVisible(true)
                    // brings back a window the user had open.
                    _chartCefWindow.Visibility = Visibility.Collapsed;
                }
            }
        }
        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            // Moving the host window moves the pinned chart with it, but only while the chart is
            // visible.
            if (_chartCefWindow != null && _chartCefWindow.Visibility == Visibility.Visible)
            {
                UpdataFixedCefWindowPosition();
            }
        }
        /// <summary>
        /// 触发显示展示tab
        /// </summary>
        public void SetCefChartBtnVisible()
        {
            // Shows the button only when ChartCefManager holds a chart config for this grid's
            // window id with a non-empty PageID. A missing config hides the button.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                if (_cefChartBtn == null)
                {
                    return;
                }
                var windowId = _requestChartInterface.PageBlock.id.ToString() + ChartCefManager.FixedCefWindowId;
                var chartConfig = ChartCefManager.Instance.GetWindowChart(windowId);
                _cefChartBtn.Visibility = !string.IsNullOrEmpty(chartConfig?.PageID)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            });
        }
        public void ReloadCefWindow()
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                // Does nothing unless a window and a browser both exist and the user wants the
                // window shown.
                if (_chartCefWindow != null && _recommendCefWinform != null && _isClickShow)
                {
                    SetCefWindowTitle(_chartCefWindow);
                    var tableId = _requestChartInterface.PageBlock.id.ToString();
                    _recommendCefWinform.Url = GetUrl(tableId);
                    _recommendCefWinform.user_data = tableId + ChartCefManager.FixedCefWindowId;
                    _recommendCefWinform.webBrowser.Reload();
                    ShowChartCefWindow();
                }
            });
        }

        public void SetCefWindowTitle(WeldalioWindow weldalioWindow)
        {
            // The TextBlock only resolves the localized text for the key. The title is the page
            // block name followed by that text.
            var positionTextBlock = new TextBlock();
            positionTextBlock.SetTextKey("SecurityGrid.ListAnalysis");
            weldalioWindow.SetTitleContent(_requestChartInterface.PageBlock.name + positionTextBlock.Text);
        }

        /// <summary>
        /// Must run before SetWindowVisible and CreateFixedCefChart, which both use _cefChartBtn.
        /// </summary>
        public WeldalioIconButton CreateFixedCefChartBtn()
        {
            _cefChartBtn = new WeldalioIconButton();
            this._cefChartBtn.set_text_tooltip("GridHeader.ListAnalysis");
            this._cefChartBtn.SetResourceReference(WeldalioIconElement.GeometryProperty, "SecurityGrid.Header.Drawer");
            this._cefChartBtn.SetBackgroundKey(BrushKeys.Gray2);
            this._cefChartBtn.Click += Svgbtn_Click;
            this._cefChartBtn.Width = 24;
            this._cefChartBtn.Height = 24;
            this._cefChartBtn.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            this._cefChartBtn.VerticalAlignment = VerticalAlignment.Top;
            return this._cefChartBtn;
        }

        /// <summary>
        /// A click moves through three states. With no window, it creates and shows one. A hidden
        /// window is reloaded for the current table and shown. A visible window is collapsed and
        /// _isClickShow is cleared.
        /// </summary>
        private void Svgbtn_Click(object sender, RoutedEventArgs e)
        {
            if (_chartCefWindow == null)
            {
                var tableId = _requestChartInterface.PageBlock.id.ToString();
                _chartCefWindow = CreateFixedCefChart(tableId);
                ShowChartCefWindow();
            }
            else if (!_chartCefWindow.IsVisible)
            {
                _isClickShow = true;
                ReloadCefWindow();
            }
            else
            {
                _isClickShow = false;
                _chartCefWindow.Visibility = Visibility.Collapsed;
            }
            // Every click reports an action with the grid's page name, whichever branch ran.
            WeldalioBratenor.Current.SendActionNew(24989, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown
                , new string[]
                {
                    SecurityGridWidget.GetPageName(_requestChartInterface.PageBlock),
                    "列表分析"
                });
        }

        public void CreateBubbleWrapper()
        {
            // The button is collapsed, then a bubble anchored to it is shown. With CloseType
            // TimeOut and TimeoutValue 3, the bubble closes by itself and offers no close button.
            _cefChartBtn.Visibility = Visibility.Collapsed;
            var bubbleWrapper = new BubbleWrapper(_cefChartBtn, null, PositionType.Inside, PositionType.BottomRight, true)
            {
                TimeoutValue = 3,
                CloseType = BubbleCloseType.TimeOut,
                ShowCloseButton = false
            };
            bubbleWrapper.SetTextByKey("GridHeader.FixedGridChartTips");
            bubbleWrapper.Show();
        }
    }
}
