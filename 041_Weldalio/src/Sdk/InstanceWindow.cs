/*
 * Keeps a string-keyed cache of child browser windows owned by this window and hands them out
 * through two factory methods. Each factory reuses a cached window only when it is loaded, its
 * embedded browser is initialized and both sides exceed 10 pixels. Otherwise it closes the stale
 * window and builds a fresh one under the same key. Every created window has its Closed event
 * wired to RemoveSubWindow, which disposes its browsers and drops the cache entry, found by Name
 * for back-button windows or by Tag for plain web windows. The arrange pass is also timed when
 * debug logging is on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Sdk.Util;
using System.Linq;
using System.Windows.Controls;
using Weldalio.UI;
using System.Windows.Media;
using System.Windows.Threading;
using CefSharp;

namespace Weldalio.Sdk
{
    public class InstanceWindow : WeldalioWindow
    {
        /// <summary>
        /// webbrowser 类型的窗体
        /// </summary>
        public Dictionary<string, WeldalioWindow> webWindows = new Dictionary<string, WeldalioWindow>();

        public InstanceWindow(bool is_need_resize_border = false) : base(is_need_resize_border, false)
        {
            // WPF looks up implicit styles by exact type, so this derived window points at the
            // WeldalioWindow style to get the base look.
            this.SetResourceReference(StyleProperty, typeof(WeldalioWindow));
        }

        /// <summary>
        /// 获取WEB窗体
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public WeldalioWindow FindWindow(string Key)
        {
            // Returns null for an unknown key and does none of the loaded or initialized checks
            // the factory methods do; a null key throws from the dictionary.
            WeldalioWindow window = null;
            if (webWindows.TryGetValue(Key,out window))
            {
                bool IsLoaded=window.IsLoaded;
                return window;
            }
            return window;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Logger.EnableDebugLog)
            {
                // The stopwatch is shared through BenchMarkManager.Current and started on the
                // first timed arrange; it is not reset here, so only differences between readings
                // mean anything.
                if (!BenchMarkManager.Current.PerformanceStopwatch.IsRunning)
                {
                    BenchMarkManager.Current.PerformanceStopwatch.Start();
                }

                long ts = BenchMarkManager.Current.PerformanceStopwatch.ElapsedMilliseconds;


                var size = base.ArrangeOverride(finalSize);

                // Cost is the difference of two readings, e.g. 1200 ms before and 1215 ms after
                // gives a logged cost of 15ms.
                long tc = BenchMarkManager.Current.PerformanceStopwatch.ElapsedMilliseconds - ts;

                Logger.PerformanceOutput(string.Format("WeldalioWindow ArrangeCost:{0}ms", tc));

                return size;
            }
            else
            {
                return base.ArrangeOverride(finalSize);
            }
        }

        public WeldalioWindow GetEnableBackWindow(string browserKey, out CefWinformBrowser browser, params DispatchType[] dispatchList)
        {
            if (webWindows.TryGetValue(browserKey, out var window))
            {
                var cefWinform = window.FindLogicChildren<CefWinformBrowser>()?.FirstOrDefault();

                // The browser sits inside a grid, hence the logical-tree search; a window of 10
                // pixels or less on either side, such as 0×0, counts as failed.
                if (cefWinform != null && window.IsLoaded && cefWinform.webBrowser != null && cefWinform.webBrowser.IsBrowserInitialized && window.ActualHeight > 10 && window.ActualWidth > 10)
                {
                    browser = cefWinform;
                    return window;
                }
                else
                {
                    // Closing raises Closed, which runs RemoveSubWindow for this window; the key
                    // is then reassigned to the new window below.
                    window.Close();
                    Logger.Info($"当前CEF窗口初始化失败，已关闭，[宽:{window.ActualWidth},高:{window.ActualHeight}],开始新建......", true);
                }
            }

            //自己加cef，为了共享cookie，这里传的参数是false
            CefWinformBrowser modifySchemeCefWinform = new CefWinformBrowser(false, dispatchList);

            // Name carries the key so RemoveSubWindow can find the cache entry; the size is fixed
            // at 375 by 770 with resizing off.
            window = new WeldalioWindow(true)
            {
                Name = browserKey,
                Height = 770,
                Width = 375,
                ResizeMode = ResizeMode.NoResize
            };

            window.HideCaptionBar();
            window.SetBackgroundKey(BrushKeys.F1);

            //back button
            WeldalioIconButton backButton = new WeldalioIconButton
            {
                GeometryKey = "DrawingGroup.Back",
                Margin = new Thickness(8)
            };

            WindowCaptionBar windowCaptionBar = new WindowCaptionBar(backButton);
            windowCaptionBar.SystemButtons.MaximizeButtonVisibility = Visibility.Collapsed;
            backButton.Click += (sender, e) =>
            {
                // Stays disabled until the LoadingStateChanged handler sees loading finish, so
                // repeated clicks cannot issue several GoBack calls during one navigation.
                backButton.IsEnabled = false;
                if (modifySchemeCefWinform != null && modifySchemeCefWinform.webBrowser.CanGoBack)
                {
                    modifySchemeCefWinform.webBrowser.GetBrowser().GoBack();
                }
            };

            Action<bool> updateButtonVisibileAction = (flag) =>
            {
                // CEF events can arrive off the UI thread, so visibility changes are marshalled
                // onto this window's dispatcher.
                this.Dispatcher.Invoke(() =>
                {
                    backButton.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
                    //根据初始化过程，按钮只会显示出来，因此这里只需要更新窗口即可，不用更新标题
                    windowCaptionBar.UpdateLayout();
                });
            };

            modifySchemeCefWinform.webBrowser.LoadingStateChanged += (sender, e) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (e.IsLoading == false)
                    {
                        backButton.IsEnabled = true;
                    }
                });
            };

            modifySchemeCefWinform.webBrowser.TitleChanged += (sender, e) =>
            {
                if (modifySchemeCefWinform.webBrowser.CanGoBack)
                {
                    // When the browser reports back history, the action is passed to
                    // CanGoBackVisitor to decide visibility; with no history the button is hidden
                    // directly.
                    modifySchemeCefWinform.webBrowser.GetBrowser().GetHost().GetNavigationEntries(new CanGoBackVisitor(updateButtonVisibileAction), false);
                }
                else
                {
                    updateButtonVisibileAction(false);
                }
            };

            modifySchemeCefWinform.WebBrowserTitleChanged += (sender, e) =>
            {
                windowCaptionBar.SetContent(e.Title);
                this.Dispatcher.Invoke(() =>
                {
                    windowCaptionBar.UpdateLayout();
                });
            };

            var grid = new Grid();
            // Row 0 is a fixed 30-pixel caption bar, and row 1 gives the browser the remaining
            // height.
            grid.AddRows(new GridLength(30, GridUnitType.Pixel), new GridLength(1, GridUnitType.Star));
            grid.AddChild(windowCaptionBar, 0, 0);
            grid.AddChild(modifySchemeCefWinform, 0, 1);

            window.Content = grid;
            window.Owner = this;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Indexer assignment replaces any stale entry for the key instead of throwing as Add
            // would.
            webWindows[browserKey] = window;
            BindCloseWebWindow(window);
            browser = modifySchemeCefWinform;
            return window;
        }

        /// <summary>
        /// 获取WEB窗体
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public WeldalioWindow GetWebWindow(string key, params DispatchType[] dispatchList)
        {
            if (webWindows.TryGetValue(key, out var window))
            {
                if (window.IsLoaded)
                {
                    // Here the browser is the window's direct Content, unlike the grid layout in
                    // GetEnableBackWindow; changing either layout means changing its matching
                    // check.
                    var cefWinform = window.Content as CefWinformBrowser;

                    if (cefWinform != null && cefWinform.webBrowser != null && cefWinform.webBrowser.IsBrowserInitialized && window.ActualHeight > 10 && window.ActualWidth > 10)
                    {
                        return window;
                    }
                }

                //不可用窗体，重新创建
                window.Close();
                Logger.Info($"当前CEF窗口初始化失败，已关闭，[宽:{window.ActualWidth},高:{window.ActualHeight}],开始新建......", true);
            }

            // The key goes in Tag, not Name, so RemoveSubWindow falls back to Tag for these
            // windows.
            window = new WeldalioWindow(true) { Tag = key };
            window.EnableEscapeQuit();

            var newCefWinform = new CefWinformBrowser(dispatchList) { Background = Brushes.White };
            newCefWinform.AddLoadErrorHandler();

            window.Content = newCefWinform;
            window.EnableDragging(false);
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Owner = this;

            webWindows[key] = window;

            BindCloseWebWindow(window);

            return window;
        }

        private void BindCloseWebWindow(WeldalioWindow weldalioWindow)
        {
            weldalioWindow.Closed += OnCloseHandle;
        }

        private void OnCloseHandle(object sender, EventArgs e)
        {
            RemoveSubWindow(sender as WeldalioWindow);
        }

        public void RemoveSubWindow(WeldalioWindow window)
        {
            if (window == null)
            {
                return;
            }

            // Detaching first means a window removed by a direct call is not processed again when
            // it later closes.
            window.Closed -= OnCloseHandle;
            var owner = window.Owner;
            if (owner != null)
            {
                // Reactivates the owner so focus returns to it once the child goes away.
                owner.Activate();
            }

            // Browsers are disposed before the entry is removed; if the search returns null,
            // nothing is disposed.
            window.FindLogicChildren<CefWinformBrowser>()?.ToList().ForEach(item => item?.CefDisposed());

            // Example: a back-button window created with key "pay" is removed under "pay" taken
            // from Name, while a GetWebWindow window with an empty Name is removed under its Tag;
            // Remove ignores a key that is not present.
            webWindows.Remove(string.IsNullOrEmpty(window.Name) ? (window.Tag as string ?? string.Empty) : window.Name);
        }
    }
}
