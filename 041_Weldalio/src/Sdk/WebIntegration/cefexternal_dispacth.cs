/*
 * Lets page script in a CefSharp-hosted browser drag, resize, minimise and close its host window,
 * view or save images, take screenshots and register callbacks. Each script call passes a
 * parameter object. Fields such as "cefparams", "success", "error" and "_sessionId" are read from
 * it through the shared cefWebCenter instance, and results go back by executing the
 * IJavascriptCallback found there. Callbacks registered through registerEvent are kept in fields
 * or in cefWebCenter's per-browser session dictionary. They are fired later from WPF events:
 * parent window closing, visibility changes, theme changes and self-stock changes. Most work that
 * touches windows is posted or invoked on the application dispatcher.
 */
using CefSharp;
using Weldalio.Core.Protocols;
using Weldalio.Indicator;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using static Weldalio.Sdk.NewProtocol;

using Newtonsoft.Json;
using Syleren.Identity.Client;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Interop;
using SessionContent = Weldalio.CompositeControl.WebIntegration.SessionContent;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Window = System.Windows.Window;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using Brushes = System.Windows.Media.Brushes;
using OS = Weldalio.Util.OS;
using Weldalio.Core.Common.Extensions;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// Implements the theme-change and analysis interfaces so the host can push
    /// HandleThemeColorChanged and AimeAnalysisCallback into the page held by m_CefWinformBrowser.
    /// </summary>
    public class cefexternal_dispacth : base_cef_dispatch, INewThemeColorChangedInterface, IAimeAnalysisInterface
    {
        /// <summary>
        /// Static, so one lock is shared by every instance; it serialises updates to cefWebCenter's
        /// shared sessionid_dic, whose check-then-Add would otherwise race between browsers.
        /// </summary>
        private static readonly object _sessionLock = new object();
        /// <summary>
        /// Session id from the most recent registerEvent call that got past "beforeDestroy". The
        /// onshow handler looks up only this id, so a later registration of any kind changes which
        /// stored session receives visibility events.
        /// </summary>
        string sessionId = string.Empty;
        /// <summary>
        /// Aime 推荐的文本
        /// </summary>
        string _aimeChartText = string.Empty;
        /// <summary>
        /// Wires the drag timer to Move_timer_Tick and caches the DPI scale used to turn physical
        /// cursor deltas into window units.
        /// </summary>
        public cefexternal_dispacth(CefWinformBrowser webbrowser) : base(webbrowser)
        {
            // The single-argument TimeSpan constructor takes 100 ns ticks, so 50 is 5 µs; the real
            // tick rate is therefore bounded by the dispatcher rather than by this value.
            move_timer.Interval = new TimeSpan(50);
            move_timer.Tick += Move_timer_Tick;
            screen_dpi = OS.dpi_scale;
        }

        /// <summary>
        /// Set by registerEvent("beforeDestroy"). While it is non-null and not disposed, closing
        /// the parent window is cancelled and handed to script; closeWebDlg clears it so its own
        /// close goes through.
        /// </summary>
        private IJavascriptCallback _windowDestroyCallback;

        /// <summary>
        /// Set by registerEvent("selfStockChange") and invoked with 1 from SelfStockChanged.
        /// </summary>
        private IJavascriptCallback selfStockChangeCallBack;
        /// <summary>
        /// Backing field for the AimeAnalysisCallbackHandler setter; non-null means
        /// IsAimeEventRegistered returns true.
        /// </summary>
        IJavascriptCallback _aimeAnalysisCallbackHandler;


        /// <summary>
        /// Set by "registerThemeChange" and cleared by "unregisterThemeChange"; receives the theme
        /// JSON built in HandleThemeColorChanged.
        /// </summary>
        IJavascriptCallback themeChangeCallBack;

        /// <summary>
        /// Theme name at the time the page was last told about the theme;
        /// WebbrowserIsVisibleChanged compares against it to catch changes made while the browser
        /// was hidden.
        /// </summary>
        string lastTheme = Theme.LastThemeName;

        bool isDown;
        /// <summary>
        /// Last cursor position in physical pixels; each drag tick moves the window by the
        /// difference from this point and then advances it.
        /// </summary>
        WinApi.POINT pt;
        double screen_dpi = 1;
        DispatcherTimer move_timer = new DispatcherTimer();

        /// <summary>
        /// Runs on the dispatcher because it looks up the browser's parent window; if no parent
        /// exists yet, nothing is subscribed and the destroy callback will never fire.
        /// </summary>
        void BindBeforeDestroyWindow()
        {
            Application.Current?.Dispatcher?.BeginInvoke((Action)(() =>
            {
                var parent = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                if (parent != null)
                {
                    parent.Closing += HandleBeforeDestroyWindow;
                }
            }));


        }


        /// <summary>
        /// Cancels the close and sends true to script instead, leaving the page to decide.
        /// closeWebDlg nulls the callback before closing, so a close started from there passes
        /// through this handler uncancelled.
        /// </summary>
        private void HandleBeforeDestroyWindow(object sender, CancelEventArgs e)
        {
            if (_windowDestroyCallback != null && _windowDestroyCallback.IsDisposed == false)
            {
                this._windowDestroyCallback.ExecuteAsync(true);
                e.Cancel = true;
            }
        }


        bool _IsInDragingState = false;
        /// <summary>
        /// The setter acts only on a real change. Entering drag focuses the parent and captures the
        /// mouse, so PreviewMouseUp reaches the window even when the cursor leaves the browser.
        /// Leaving drag releases capture and unhooks the handler. If the parent is missing or
        /// hidden, only the flag changes.
        /// </summary>
        private bool IsInDragingState
        {
            get { return _IsInDragingState; }
            set
            {
                if (_IsInDragingState != value)
                {
                    _IsInDragingState = value;
                    WeldalioWindow weldalioWindow = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                    if (weldalioWindow != null && weldalioWindow.IsVisible == true)
                    {
                        if (_IsInDragingState)
                        {
                            weldalioWindow.Focus();
                            weldalioWindow.CaptureMouse();
                            weldalioWindow.PreviewMouseUp += HandleMouseUp;
                        }
                        else
                        {
                            weldalioWindow.ReleaseMouseCapture();
                            weldalioWindow.PreviewMouseUp -= HandleMouseUp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends a drag from the WPF side when the mouse is released, even when script never sends
        /// the stop message.
        /// </summary>
        public void HandleMouseUp(object obj, EventArgs e)
        {
            this.IsInDragingState = false;
            move_timer.Stop();
        }

        // JS DRAG SUPPORT

        public void moveWindowByMessage(object obj)
        {
            // Lower-case entry point for script; it behaves exactly like MoveWindowByMessage.
            this.MoveWindowByMessage(obj);
        }

        /// <summary>
        /// Accepts either a raw int or an object whose "cefparams" field is read as int: 1 starts a
        /// drag, 2 stops it, and any other value is ignored. Invoke with Send priority runs
        /// synchronously ahead of queued dispatcher work, so the drag state is in place before the
        /// call returns.
        /// </summary>
        public void MoveWindowByMessage(object obj)
        {
            int cefparams;
            if (obj is int)
            {
                cefparams = (int)obj;
            }
            else
            {
                cefparams = (int)cefWebCenter.get_instance().getProperty<int>(obj, "cefparams");
            }

            if (cefparams == 1)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, (Action)(() =>
                {
                    IsInDragingState = true;
                    isDown = true;
                    // The start point is captured before the timer starts, so the first tick's
                    // delta is measured from the press position.
                    WinApi.GetCursorPos(ref pt);

                    move_timer.Start();
                }));


            }
            else if (cefparams == 2)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, (Action)(() =>
                {
                    IsInDragingState = false;
                    isDown = false;
                    move_timer.Stop();
                }));

            }
        }

        /// <summary>
        /// Example: pt is (100,100) and the cursor is now at (130,110) with screen_dpi 1.5, so Left
        /// grows by 20 and Top by about 6.67. Ticks while the window is hidden or inactive do
        /// nothing and leave pt alone, so the whole offset is applied on the next active tick.
        /// </summary>
        private void Move_timer_Tick(object sender, EventArgs e)
        {
            WeldalioWindow weldalioWindow = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
            if (weldalioWindow != null && weldalioWindow.IsVisible == true && weldalioWindow.IsActive == true)
            {
                WinApi.POINT now;
                now = new WinApi.POINT();
                WinApi.GetCursorPos(ref now);
                weldalioWindow.Left += (now.x - pt.x) / screen_dpi;
                weldalioWindow.Top += (now.y - pt.y) / screen_dpi;
                pt = now;
            }
        }

        public override string name
        {
            get { return "external"; }
        }

        /// <summary>
        /// async void, so nothing reaches the caller; every outcome is reported through the
        /// "success" callback or CallError. The download is decoded as an image and saved into the
        /// temp directory under "name". Content that is not an image fails in FromStream and takes
        /// the error path. If the target file already exists, it is not downloaded over again; its
        /// path is returned as is.
        /// </summary>
        public async void downloadFile(object param)
        {
            string url = cefWebCenter.get_instance().getStringProperty(param, "url");
            string name = cefWebCenter.get_instance().getStringProperty(param, "name");
            using (var imgRequst = new HttpClient())
            {
                try
                {
                    string tempDir = Path.GetFullPath(Path.GetTempPath());
                    // The full path must lie under the temp directory and be longer than it. A
                    // name that resolves outside it, or to the directory itself, makes the method
                    // return silently with no callback.
                    string path = Path.GetFullPath(Path.Combine(tempDir, name));
                    if (!path.StartsWith(tempDir, StringComparison.OrdinalIgnoreCase) || path.Length <= tempDir.Length)
                    {
                        return;
                    }
                    using (var stream = await imgRequst.GetStreamAsyncWithLog(url))
                    {
                        using System.Drawing.Image image = System.Drawing.Image.FromStream(stream);
                        IJavascriptCallback execute = cefWebCenter.get_instance().getCallbackProperty(param, "success");
                        if (File.Exists(path))
                        {
                            await execute.ExecuteAsync(path);
                        }
                        else
                        {
                            image.Save(path);
                            await execute.ExecuteAsync(path);
                        }
                    }
                }
                catch (Exception e)
                {
                    cefWebCenter.CallError(param, e.Message);
                }
            }
        }

        /// <summary>
        /// Opens a non-modal, non-resizable window owned by the browser's parent, showing the image
        /// file named in "cefparams" at its pixel size. Escape closes it. Nothing happens when the
        /// path is null or empty; a missing or unreadable file throws inside the posted dispatcher
        /// action.
        /// </summary>
        public void viewImage(dynamic param)
        {
            string path = cefWebCenter.get_instance().getStringProperty(param, "cefparams");
            if (!string.IsNullOrEmpty(path))
            {
                Logger.Info("浏览大图");
                Logger.Info(path);
                Application.Current?.Dispatcher?.BeginInvoke((Action)(() =>
                {
                    Image image = new Image();
                    using (var img = System.Drawing.Image.FromFile(path))
                    {
                        using (var bmp = new System.Drawing.Bitmap(img))
                        {
                            // The GDI bitmap handle is freed with DeleteObject right after
                            // CreateBitmapSourceFromHBitmap has built the WPF source from it.
                            IntPtr hBitmap = bmp.GetHbitmap();
                            System.Windows.Media.ImageSource imgsource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(img.Width, img.Height));
                            WinApi.DeleteObject(hBitmap);
                            image.Source = imgsource;
                            image.Stretch = Stretch.Uniform;
                            image.Width = img.Width;
                            image.Height = img.Height;
                        }
                    }
                    // SizeToContent makes the window follow the Image's size, so the wheel zoom
                    // below also resizes the window.
                    var image_window = new WeldalioWindow(false, false)
                    {
                        Title = "浏览大图",
                        Owner = WeldalioWindow.GetParentWindow(m_CefWinformBrowser),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        ResizeMode = ResizeMode.NoResize,
                        ShowInTaskbar = false,
                        SizeToContent = SizeToContent.WidthAndHeight,
                        Content = image
                    };
                    image_window.EnableEscapeQuit();
                    image_window.HideMaxAndMinBtn();
                    image_window.Loaded += (sender1, e1) =>
                    {
                        image_window.SetTitleContent("浏览");
                    };
                    image_window.PreviewMouseWheel += (object sender, System.Windows.Input.MouseWheelEventArgs e) =>
                    {
                        var image = (sender as WeldalioWindow).Content as Image;
                        var width = image.Width;
                        var height = image.Height;
                        // Only the sign of Delta counts: each wheel event scales by 1.1 up or
                        // down. For example, 400×300 becomes 440×330 and returns to 400×300 after
                        // one step back.
                        if (e.Delta > 0)
                        {
                            image.Width = width * 1.1;
                            image.Height = height * 1.1;
                        }
                        else
                        {
                            image.Width = width / 1.1;
                            image.Height = height / 1.1;
                        }
                    };
                    image_window.Show();
                }));
            }
        }

        public string getAppInfo(dynamic param)
        {
            // Returned synchronously as the call's result; the parameter is ignored.
            return Weldalio.Sdk.Util.SystemInfosHelper.GetRSAiMEI();
        }

        /// <summary>
        /// Captures the screen the cursor is on as a PNG data URI, but only when that is the
        /// browser window's screen. Otherwise a warning tip is shown and the callback is never
        /// called. Exceptions are only logged, so script also gets no reply in that case.
        /// </summary>
        public void screenCapture2(object param)
        {
            IJavascriptCallback callback = (IJavascriptCallback)cefWebCenter.get_instance().getCallbackProperty(param, "success");

            Application.Current?.Dispatcher?.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    // Falls back to the main window when the browser is not inside a WPF window.
                    var window = Window.GetWindow(this.m_CefWinformBrowser) ?? Application.Current.MainWindow;

                    var screen = System.Windows.Forms.Screen.FromHandle(Weldalio.Screenshot.Helpers.Extensions.GetHandle(window));
                    var mousePosition = Weldalio.Screenshot.Helpers.Win32Helper.GetPhysicalMousePosition();
                    // Both the mouse position and the screen bounds are in physical pixels, so
                    // they are compared without DPI conversion.
                    if (!screen.Bounds.Contains(mousePosition.X, mousePosition.Y))
                    {
                        var tip = window.ShowDefaultTipByText(DirectionType.TopRight, TipIconType.WarnDarkCircleFilled, Theme.Languages.GetCurrentLanguageText("当前仅支持和浏览器同一屏幕截图，您可以移动鼠标至浏览器附近后再圈选!"), (0, 100));
                        tip.Topmost = true;
                        tip.TipOwnerWindow = window;
                        Logger.Info("screenCapture2 out of bounds Exit");
                        return;
                    }
                    var renderTargetBitmap = Weldalio.Sdk.Util.WeldalioScreenshootHelper.Instance.StartScreenshot(Weldalio.Screenshot.Helpers.WeldalioScreenMode.FullScreenMode, mousePosition).Item1;
                    // A null bitmap, or an empty encoded stream, also ends with no callback.
                    if (renderTargetBitmap is not null)
                    {
                        using (MemoryStream stream = new MemoryStream())
                        {
                            PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
                            pngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                            pngBitmapEncoder.Save(stream);
                            if (stream.Length > 0)
                            {
                                var b = Convert.ToBase64String(stream.ToArray());
                                callback?.ExecuteAsync("data:image/png;base64," + b);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    Logger.Error("cefexternal_dispacth -> screenCapture2 - > " + ex.Message);
                }
            }));
            return;
        }

        /// <summary>
        /// Only closes the dialog; dic is passed on so its success or error callback is answered by
        /// internalCloseWebDlg.
        /// </summary>
        public void SetUserInfo(dynamic dic = null)
        {
            closeWebDlg(dic);
        }

        /// <summary>
        /// Dispatches on "cefparams". "beforeDestroy" stores its callback and returns at once.
        /// Except for the theme and self-stock events, every other value, including "onshow",
        /// "onClientHook" and unknown names, is stored as a session entry under this browser and
        /// "_sessionId". The method has no await, so it runs to completion synchronously. Any
        /// exception is reported through CallError.
        /// </summary>
        public async void registerEvent(dynamic dic = null)
        {
            Logger.Info("registerEvent: START");
            IJavascriptCallback error = cefWebCenter.get_instance().getCallbackProperty(dic, "error");
            try
            {
                string cefparams = cefWebCenter.get_instance().getStringProperty(dic, "cefparams");
                if (cefparams == "beforeDestroy")
                {
                    this._windowDestroyCallback = cefWebCenter.get_instance().getCallbackProperty(dic, "success");
                    this.BindBeforeDestroyWindow();
                    return;
                }
                else if (cefparams == "onshow")
                {
                    // Unhooked here and hooked again below, so repeated onshow registrations leave
                    // exactly one subscription.
                    m_CefWinformBrowser.IsVisibleChanged -= M_CefWinformBrowser_IsVisibleChanged;
                }

                else if (cefparams == "onClientHook")
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The index is raised before injecting, so each hook call injects with a
                        // new index; Invoke keeps this synchronous on the UI thread.
                        m_CefWinformBrowser.InjectIndex++;
                        m_CefWinformBrowser.JSInjectStatus = m_CefWinformBrowser.AdapterOperation.InjectJsFile(m_CefWinformBrowser.webBrowser.GetMainFrame(), m_CefWinformBrowser.InjectIndex);
                    });
                }
                // When "_persistent" is false, the onshow handler removes the entry after it first
                // fires.
                bool isPersistent = cefWebCenter.get_instance().getProperty<bool>(dic, "_persistent");
                this.sessionId = cefWebCenter.get_instance().getStringProperty(dic, "_sessionId");
                IJavascriptCallback successCb = cefWebCenter.get_instance().getCallbackProperty(dic, "success");
                if (cefparams == "registerThemeChange")
                {
                    // Removing before adding keeps the visibility subscription single however
                    // often the page registers.
                    this.m_CefWinformBrowser.IsVisibleChanged -= WebbrowserIsVisibleChanged;
                    this.m_CefWinformBrowser.IsVisibleChanged += WebbrowserIsVisibleChanged;
                    themeChangeCallBack = successCb;
                }
                else if (cefparams == "unregisterThemeChange")
                {
                    this.m_CefWinformBrowser.IsVisibleChanged -= WebbrowserIsVisibleChanged;
                    themeChangeCallBack = null;
                }
                else if (cefparams == "selfStockChange")
                {
                    selfStockChangeCallBack = successCb;
                    // Same remove-then-add pattern, so one browser never receives duplicate
                    // self-stock notifications.
                    NewProtocol.SelfStock.SelfStockChanged -= SelfStockChanged;
                    NewProtocol.SelfStock.SelfStockChanged += SelfStockChanged;

                }
                else
                {
                    lock (_sessionLock)
                    {
                        // The first registration for a browser creates its dictionary. Later ones
                        // replace the entry with the same session id, so each id holds one
                        // success/error pair.
                        if (!cefWebCenter.get_instance().sessionid_dic.ContainsKey(m_CefWinformBrowser))
                        {
                            cefWebCenter.get_instance().sessionid_dic.Add(m_CefWinformBrowser, new Dictionary<string, SessionContent>() { { sessionId, new SessionContent() { IsPersistent = isPersistent, SessionId = sessionId, Success = successCb, Error = error } } });
                        }
                        else
                        {
                            cefWebCenter.get_instance().sessionid_dic[m_CefWinformBrowser][sessionId] = new SessionContent() { IsPersistent = isPersistent, SessionId = sessionId, Success = successCb, Error = error };
                        }
                    }
                }
                if (cefparams == "onshow")
                {
                    Logger.Info("registerEvent:ONSHOW EVENT BANGDING");
                    m_CefWinformBrowser.IsVisibleChanged += M_CefWinformBrowser_IsVisibleChanged;
                }
                else if (cefparams == "multimodalForAime")
                {
                    Logger.Info("registerEvent: multimodalForAime");
                    // Goes through the setter, which also flushes any analysis payload that
                    // arrived before the page registered.
                    this.AimeAnalysisCallbackHandler = cefWebCenter.get_instance().getCallbackProperty(dic, "success");
                }
                else if (cefparams == "externalCapabilityResults")
                {
                    LoggerAi.Info("开始注册事件: " + cefparams);
                    var success = cefWebCenter.get_instance().getCallbackProperty(dic, "success");
                    // Stored in cefWebCenter's registry under the browser's hash code string plus
                    // the event name.
                    cefWebCenter.get_instance().RegisterEventCallback(m_CefWinformBrowser.GetHashCode().ToString(), cefparams, success);
                    LoggerAi.Step("已注册事件: " + cefparams);
                }

            }
            catch (Exception ex)
            {
                LoggerAi.Step("registerEvent Exception, ex.Message=" + ex.Message);
                cefWebCenter.CallError(dic, ex.Message);
            }
        }
        /// <summary>
        /// Notifies script with 1 only while the inner browser control is visible; changes made
        /// while hidden are dropped, not queued. A null or disposed callback unsubscribes the
        /// handler on the next event.
        /// </summary>
        private void SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            if (m_CefWinformBrowser.webBrowser.Visible)
            {
                if (selfStockChangeCallBack == null || selfStockChangeCallBack.IsDisposed)
                {
                    NewProtocol.SelfStock.SelfStockChanged -= SelfStockChanged;
                    return;
                }

                this.selfStockChangeCallBack?.ExecuteAsync(1);
            }
        }





        /// <summary>
        /// Aime 设置JS回调
        /// </summary>
        IJavascriptCallback AimeAnalysisCallbackHandler
        {
            // Null values are ignored, so the handler cannot be cleared through this setter. A
            // pending payload is delivered once and then cleared.
            set
            {
                if (value != null)
                {
                    _aimeAnalysisCallbackHandler = value;
                    //事件注册成功解决AI聊天那边的问题，由于Aime推荐JS回调代码就是回调请求几个数据，所以打开聊天室这里不用到管是否是页面就绪
                    if (!string.IsNullOrEmpty(_aimeChartText))
                    {
                        _aimeAnalysisCallbackHandler.ExecuteAsync(_aimeChartText);
                        _aimeChartText = string.Empty;
                    }
                }
            }
        }

        public bool IsAimeEventRegistered()
        {
            // True after any non-null registration, even if that callback has since been disposed.
            return _aimeAnalysisCallbackHandler != null;
        }

        /// <summary>
        /// Aime 聊天室的识图 信息回调
        /// </summary>
        public void AimeAnalysisCallback(string imageUrl, string queryText, bool isCircled = true)
        {
            // Only the URI's path is used, so the query string is dropped; a path ending in
            // /a/pic.png gives "pic.png". A relative string makes new Uri throw to the caller.
            string filename = Path.GetFileName(new Uri(imageUrl).AbsolutePath);
            // isCircled is sent as 1 or 0, and WhenWritingNull drops "text" when queryText is
            // null.
            var jsonString = System.Text.Json.JsonSerializer.Serialize(
                new { content = new { url = imageUrl, type = "image", filename = filename, isCircled = isCircled ? 1 : 0 }, text = queryText },
                new JsonSerializerOptions
                {
                    WriteIndented = true,
                    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
                });
            if (_aimeAnalysisCallbackHandler != null)
            {
                _aimeAnalysisCallbackHandler.ExecuteAsync(jsonString);
                _aimeChartText = string.Empty;
            }
            else
            {
                // Holds only the latest payload until a handler registers; an earlier undelivered
                // one is overwritten.
                _aimeChartText = jsonString;
            }
        }

        public void HandleThemeColorChanged()
        {
            // lastTheme is updated even when no callback exists, so the visibility handler will
            // not push the same theme again.
            lastTheme = Weldalio.UI.Theme.LastThemeName;
            string str = ThemeHelpers.GetWebTheme();
            // Example payload: {"platform": "weldalio", "theme": "dark"} when GetWebTheme returns
            // "dark".
            themeChangeCallBack?.ExecuteAsync($"{{\"platform\": \"weldalio\", \"theme\": \"{str}\"}}");
        }

        void WebbrowserIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Fires on every visibility change but pushes only when the callback is live, the
            // inner browser is visible and the theme has changed since the last push.
            if (themeChangeCallBack?.IsDisposed == false && this.m_CefWinformBrowser.webBrowser.Visible && lastTheme != Weldalio.UI.Theme.LastThemeName)
            {
                HandleThemeColorChanged();
            }

        }

        /// <summary>
        /// Handles ops "close", "min", "restore" and "setsize"; any other op gets no callback. For
        /// close, restore and setsize the callback fires before the posted window work has run,
        /// while "min" replies after it. "setsize" skips hidden windows but still replies true.
        /// </summary>
        public void handleWindow(object json_str)
        {
            string op = cefWebCenter.get_instance().getStringProperty(json_str, "op");
            var callback = (IJavascriptCallback)cefWebCenter.get_instance().getCallbackProperty(json_str, "success");
            if (op == "close")
            {
                Application.Current?.Dispatcher?.BeginInvoke((Action)(() =>
                {
                    m_CefWinformBrowser.CloseCurrentWindow();
                }));
                callback?.ExecuteAsync(true);
            }
            else if (op == "min")
            {
                Application.Current?.Dispatcher?.BeginInvoke((Action)(() =>
                {
                    m_CefWinformBrowser.SetParentWindowState(WindowState.Minimized);
                    callback?.ExecuteAsync(true);
                }));
            }
            else if (op == "restore")
            {
                Application.Current?.Dispatcher?.BeginInvoke((Action)(() =>
                {
                    m_CefWinformBrowser.SetParentWindowState(WindowState.Normal);
                }));
                callback?.ExecuteAsync(true);
            }
            else if (op == "setsize")
            {
                // cx and cy are applied directly as WPF Width and Height.
                int width = cefWebCenter.get_instance().getProperty<int>(json_str, "cx");
                int height = cefWebCenter.get_instance().getProperty<int>(json_str, "cy");
                Application.Current?.Dispatcher?.BeginInvoke((Action)(() =>
                {
                    var window = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                    if (window != null && window.IsVisible == true)
                    {
                        window.Width = width;
                        window.Height = height;
                    }
                }));
                callback?.ExecuteAsync(true);
            }
        }

        /// <summary>
        /// Finds the entry for the current sessionId only. A non-persistent entry is removed before
        /// its callback runs, so it fires once. The page gets 1 when the browser becomes visible
        /// and 0 when it is hidden. An entry with a dead callback is dropped. Exceptions go to the
        /// entry's error callback.
        /// </summary>
        private async void M_CefWinformBrowser_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Logger.Info("registerEvent:ONSHOW EVENT CALL");
            Dictionary<string, SessionContent> cols = null;
            if (cefWebCenter.get_instance().sessionid_dic.TryGetValue(m_CefWinformBrowser, out cols))
            {
                if (cols.TryGetValue(sessionId, out SessionContent content))
                {
                    try
                    {
                        if (!content.IsPersistent)
                        {
                            cols.Remove(sessionId);
                        }
                        if (content.Success != null && content.Success.IsDisposed == false)
                        {
                            await content.Success.ExecuteAsync((bool)e.NewValue ? 1 : 0);
                        }
                        else
                        {
                            cols.Remove(sessionId);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (content.Error != null && !content.Error.IsDisposed) await content.Error.ExecuteAsync(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses what to close in order: the nearest Popup ancestor is closed via IsOpen;
        /// otherwise a direct Window parent is closed; otherwise the nearest parent window found by
        /// GetParentWindow. Success is reported after any of these, even when no parent was found.
        /// </summary>
        public void internalCloseWebDlg(dynamic dic = null)
        {
            try
            {
                var nearestParent = m_CefWinformBrowser.GetNearestLogicalParentWithType<System.Windows.Controls.Primitives.Popup>();
                if (nearestParent != null)
                {
                    nearestParent.IsOpen = false;
                }
                else
                {
                    if (m_CefWinformBrowser.Parent is Window parentWindow)
                    {
                        parentWindow.Close();
                    }
                    else
                    {
                        var popupWindow = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                        popupWindow?.Close();
                    }
                }

                cefWebCenter.CallSuccess(dic);
            }
            catch (Exception ex)
            {
                cefWebCenter.CallError(dic, ex.Message);
            }
        }

        public void closeWebDlg(dynamic dic = null)
        {
            // Cleared first so HandleBeforeDestroyWindow does not cancel the close this call
            // starts; the close itself is posted, so the caller returns before it happens.
            _windowDestroyCallback = null;
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                internalCloseWebDlg(dic);
            }));
        }

        /// <summary>
        /// Runs synchronously on the UI thread. Only IDictionary input is handled, and "width" and
        /// "height" must be boxed ints; other numeric types fail the cast and are reported through
        /// CallError. Input that is not a dictionary gets no callback at all.
        /// </summary>
        public void setControlRect(dynamic dic = null)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (dic != null && dic is IDictionary<string, Object>)
                    {
                        IDictionary<string, Object> obj = dic as IDictionary<string, Object>;
                        if (m_CefWinformBrowser != null)
                        {
                            m_CefWinformBrowser.Width = (int)obj["width"];
                            m_CefWinformBrowser.Height = (int)obj["height"];
                        }
                        cefWebCenter.CallSuccess(dic);
                    }
                }
                catch (Exception ex)
                {
                    cefWebCenter.CallError(dic, ex.Message);
                }
            });
        }

        /// <summary>
        /// Resizes whichever container holds the browser. "left" and "top" actually hold the width
        /// and height strings passed to SetSourcePopWindowRect. Popup and parent-window sizes get
        /// +2 on each side; the tooltip case does not. Success is sent with the dictionary even
        /// when no branch changed anything, and a missing key throws into CallError.
        /// </summary>
        public void InternalSetWindowRect(dynamic dic = null)
        {
            try
            {
                if (dic != null && dic is IDictionary<string, Object>)
                {
                    string left = string.Empty;
                    string top = string.Empty;
                    IDictionary<string, Object> obj = dic as IDictionary<string, Object>;
                    if (obj.ContainsKey("width"))
                    {
                        left = obj["width"].ToString();
                    }
                    if (obj.ContainsKey("height"))
                    {
                        top = obj["height"].ToString();
                    }
                    var nearestParent = m_CefWinformBrowser.GetNearestLogicalParentWithType<System.Windows.Controls.Primitives.Popup>();
                    if (nearestParent != null)
                    {
                        Logger.Info("宽度" + obj["width"].ToString() + " 高度" + obj["height"].ToString());
                        // Boxed ints are used directly; anything else is parsed as double and
                        // truncated, so "320.7" gives 322. If parsing fails the popup stays as it
                        // is, which after setWindowRect means closed.
                        if (obj["width"] is int)
                        {
                            Logger.Info("数字");
                            nearestParent.Width = (int)obj["width"] + 2;
                            nearestParent.Height = (int)obj["height"] + 2;
                            if (nearestParent.IsOpen == false)
                            {
                                nearestParent.IsOpen = true;
                            }
                        }
                        else
                        {
                            Logger.Info("字符串");
                            if (double.TryParse(obj["width"].ToString(), out var width) && double.TryParse(obj["height"].ToString(), out var height))
                            {
                                nearestParent.Width = (int)width + 2;
                                nearestParent.Height = (int)height + 2;
                                if (nearestParent.IsOpen == false)
                                {
                                    nearestParent.IsOpen = true;
                                }
                            }

                        }
                        command_delegate_class.SetSourcePopWindowRect?.Invoke(left, top, false);
                    }
                    else if (m_CefWinformBrowser != null && m_CefWinformBrowser.Parent is Weldalio.Sdk.Controls.GlobalToolTip gt)
                    {
                        // The tooltip case accepts only integer text and writes the size only when
                        // it differs, avoiding needless layout passes.
                        if (int.TryParse(obj["height"].ToString(), out var height) && int.TryParse(obj["width"].ToString(), out var width))
                        {
                            if (width != m_CefWinformBrowser.Width || m_CefWinformBrowser.Height != height)
                            {
                                m_CefWinformBrowser.Width = width;
                                m_CefWinformBrowser.Height = height;
                            }
                        }
                    }
                    else
                    {
                        var parent = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                        if (parent != null && parent.IsVisible == true && int.TryParse(obj["height"].ToString(),out int height) && int.TryParse(obj["width"].ToString(), out int width))
                        {
                            parent.Width = width + 2;
                            parent.Height = height + 2;
                            // "Center" places the window in the working area of the screen under
                            // the cursor, converted to WPF units. Example: X 0, width 1920, dpi
                            // 1.5, window width 502 gives Left = 0 + (1280 − 502) / 2 = 389.
                            if(obj.ContainsKey("moveStyle"))
                            {
                                var moveStyle = obj["moveStyle"].ToString();
                                if(moveStyle == "Center")
                                {
                                    var screen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position); // 鼠标所在的屏幕信息
                                    int screenLeft = screen.WorkingArea.X;
                                    int screenTop = screen.WorkingArea.Y;
                                    parent.Left = (screenLeft / OS.dpi_scale) + (screen.WorkingArea.Width / OS.dpi_scale - parent.Width) / 2;
                                    parent.Top = (screenTop / OS.dpi_scale) + (screen.WorkingArea.Height / OS.dpi_scale - parent.Height) / 2;
                                }
                            }
                        }
                    }
                    cefWebCenter.CallSuccess(obj);
                }
            }
            catch (Exception ex)
            {
                cefWebCenter.CallError(dic, ex.Message);
            }
        }
        /// <summary>
        /// For a popup, it first closes it and applies the size in a second posted job. The reopen
        /// in InternalSetWindowRect then shows it at the new size, but only if the values parse.
        /// </summary>
        public void setWindowRect(dynamic dic = null)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                var nearestParent = m_CefWinformBrowser.GetNearestLogicalParentWithType<System.Windows.Controls.Primitives.Popup>();
                if (nearestParent != null)
                {
                    nearestParent.IsOpen = false;
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        InternalSetWindowRect(dic);
                    }));
                }
                else
                {
                    InternalSetWindowRect(dic);
                }
            }));
        }

        public void SetWindowRect(dynamic dic = null)
        {
            // Upper-case alias of setWindowRect.
            setWindowRect(dic);

        }

        /// <summary>
        /// ShowInTaskbar is set so the minimised window can be restored from the taskbar. A missing
        /// parent throws on access and is reported through CallError.
        /// </summary>
        public void minimizeWindow(dynamic dic = null)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    var window = (Window)WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                    window.ShowInTaskbar = true;
                    window.WindowState = WindowState.Minimized;
                    cefWebCenter.CallSuccess(dic);

                }
                catch (Exception ex)
                {
                    cefWebCenter.CallError(dic, ex.Message);
                }
            });
        }

        public void getUserPath(dynamic dic)
        {
            IJavascriptCallback successCb = cefWebCenter.get_instance().getCallbackProperty(dic, "success");
            string userName = NewProtocol.CurrentToken.Info.Account;
            string path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + userName;
            successCb.ExecuteAsync(path + "\\");
        }
    }
}
