/*
 * Exposes window, image and session operations to page script running in a CefSharp browser hosted
 * in WPF, registered under the name "external". Each public method receives the page's argument
 * object, reads its fields through cefWebCenter, does its work on the WPF dispatcher, and answers
 * through the "success" or "error" JavaScript callbacks it finds there. registerEvent stores
 * callbacks in cefWebCenter's sessionid_dic, keyed by browser control and session id. The
 * visibility handler later reads those entries, and a frame load start clears them. Window
 * dragging is driven by the page calling moveWindowByMessage with 1 on press and 2 on release; in
 * between, a timer moves the window along with the cursor.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Threading;
using Weldalio.Util;
using CefSharp;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk;
using Jalsavan.Sdk;
using System.IO;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using System.Windows.Controls.Primitives;
using System.Net.Http.Json;
using System.Text.Json;
using System.Dynamic;
using System.Runtime.Serialization.Json;




namespace Weldalio.CompositeControl.WebIntegration
{
	public class cefexternal_dispacth : base_cef_dispatch
	{
        /// <summary>
        /// Holds the _sessionId from the latest registerEvent call. The visibility handler looks up
        /// only this key, so each new registration decides which session gets notified, even while
        /// older entries stay in the dictionary.
        /// </summary>
        string sessionId = string.Empty;

        /// <summary>
        /// Sets up the drag timer and the DPI factor. It also hooks frame load start on whichever
        /// browser object is live, so that a navigation drops this browser's sessions.
        /// </summary>
        public cefexternal_dispacth(CefWPFBrowser webbrowser) : base(webbrowser)
        {
            // TimeSpan(long) counts 100-nanosecond ticks, so this interval is 5 microseconds, far
            // shorter than a display frame.
            move_timer.Interval = new TimeSpan(50);
            move_timer.Tick += move_timer_Tick;
            // Read once here and used in move_timer_Tick to turn physical cursor pixels into WPF
            // units.
            screen_dpi = Weldalio.Util.OS.dpi_scale;
            // Only the browser object selected by UseHwnd gets the subscription.
            if (CefWPFBrowser.UseHwnd)
            {
                m_CefWinformBrowser.CefWebBrowserHwnd.FrameLoadStart += CefWebBrowserHwnd_FrameLoadStart;
            }
            else
            {
                m_CefWinformBrowser.CefWebBrowser.FrameLoadStart += CefWebBrowserHwnd_FrameLoadStart;
            }
        }

        /// <summary>
        /// On any frame load start, the visibility handler is detached and every session registered
        /// for this browser is removed. Callbacks that belonged to the previous page are then no
        /// longer invoked.
        /// </summary>
        private void CefWebBrowserHwnd_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            // Removing a handler that was never added has no effect, so this line runs
            // unconditionally.
            m_CefWinformBrowser.IsVisibleChanged -= M_CefWinformBrowser_IsVisibleChanged;
            if (cefWebCenter.get_instance().sessionid_dic.ContainsKey(m_CefWinformBrowser))
            {

                cefWebCenter.get_instance().sessionid_dic.Remove(m_CefWinformBrowser);
            }
        }

        public override string name
		{
			get { return "external"; }
		}
        /// <summary>
        /// Downloads url, requires the bytes to decode as an image, saves it under TEMP with the
        /// given name, and sends the full saved path to success. An empty or null download ends the
        /// method with no callback at all.
        /// </summary>
        public async void downloadFile(object param)
        {
            string url = cefWebCenter.get_instance().getStringProperty(param, "url");
            string urlName = cefWebCenter.get_instance().getStringProperty(param, "name");
            try
            {
                // The combined path is resolved and must stay inside TEMP. Example: with TEMP
                // C:\T, name "a.png" gives C:\T\a.png and passes, while "..\a.png" gives C:\a.png
                // and the method returns without any callback.
                var tempDir = System.IO.Path.GetFullPath(Environment.GetEnvironmentVariable("TEMP"));
                var saveimagePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(tempDir, urlName));
                // The trailing separator keeps a sibling folder such as C:\T2 from matching the
                // prefix C:\T.
                var tempPrefix = tempDir.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                if (!saveimagePath.StartsWith(tempPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                var byteArray = await HttpHelper.HttpByteArrayAsync(url, 4000);
                if (byteArray != null && byteArray.Length > 0)
                {
                    // GDI+ needs the stream to stay open for as long as the image is alive, so the
                    // image's using block sits inside the stream's. Bytes that are not an image
                    // throw here, and the error callback gets the message.
                    using (var stream = new MemoryStream(byteArray))
                    {
                        using System.Drawing.Image image = System.Drawing.Image.FromStream(stream);

                        IJavascriptCallback successCallback = cefWebCenter.get_instance().GetCallbackProperty(param, "success");

                        // An existing file of that name counts as already downloaded. Success
                        // receives its path, and the newly fetched bytes are not written.
                        if (File.Exists(saveimagePath))
                        {
                            await successCallback.ExecuteAsync(new[] { saveimagePath });
                            return;
                        }
                        // The decoded image is written, not the raw downloaded bytes.
                        image.Save(saveimagePath);

                        Weldalio.Util.LogHelper.Quote.LogInfo("下载文件");
                        Weldalio.Util.LogHelper.Quote.LogInfo(saveimagePath);




                        await successCallback.ExecuteAsync(new[] { saveimagePath });
                    }
                }

            }
            catch (Exception ex)
            {
                IJavascriptCallback errorCallback = cefWebCenter.get_instance().GetCallbackProperty(param, "error");
                if (errorCallback != null && !errorCallback.IsDisposed)
                    await errorCallback.ExecuteAsync(ex.Message);
            }
        }
        /// <summary>
        /// Opens the local image file named by cefparams in a non-resizable preview window owned by
        /// the browser's window. The method returns before that window appears.
        /// </summary>
        public void viewImage(dynamic param)
        {
            string path = cefWebCenter.get_instance().getStringProperty(param, "cefparams");
            
            if (!string.IsNullOrEmpty(path))
            {
                Weldalio.Util.LogHelper.Quote.LogInfo("浏览大图");
                Weldalio.Util.LogHelper.Quote.LogInfo(path);

                // Window and image-source creation are queued on the UI thread. If there is no
                // dispatcher, nothing happens.
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    
                    System.Drawing.Image image;
                    // A file that cannot be opened is only logged. In no case does this method
                    // call back to the page.
                    try { image = System.Drawing.Image.FromFile(path); }
                    catch (Exception ex) { Weldalio.Util.LogHelper.Quote.LogInfo(ex.Message); return; }
                    using System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(image);

                    System.Windows.Controls.Image wpfImage = new System.Windows.Controls.Image();
                    // GetHbitmap creates a GDI object that the garbage collector does not free. It
                    // is deleted only after the WPF source has been created from it, and that
                    // order is required.
                    IntPtr hBitmap = bitmap.GetHbitmap();

                    ImageSource imageSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(image.Width, image.Height));

                    WinApi.DeleteObject(hBitmap);

                    wpfImage.Source = imageSource;
                    wpfImage.Stretch = Stretch.Uniform;
                    // The starting size equals the image's pixel size. Both values are read before
                    // the image is disposed below.
                    wpfImage.Width = image.Width;
                    wpfImage.Height = image.Height;

                    WeldalioWindow image_window = new WeldalioWindow(false,false);
                    image_window.Title = "浏览大图";
                    image_window.Owner = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                    image_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    image_window.ResizeMode = ResizeMode.NoResize;
                    image_window.SetShowInTaskbar(false);
                    image.Dispose();
                    // With SizeToContent, the window takes its size from the image instead of a
                    // fixed size.
                    image_window.SizeToContent = SizeToContent.WidthAndHeight;
                    image_window.EnableEscapeQuit();

                    image_window.Content = wpfImage;
                    image_window.HideMaxAndMinBtn();

                    image_window.Loaded += (sender1, e1) => { 
                        image_window.SetTitleContent("浏览");
                    };

                    // Each wheel event multiplies or divides both sides by 1.1. Example: 400x300
                    // becomes 440x330 on scroll up, and the next scroll down returns it to
                    // 400x300.
                    image_window.PreviewMouseWheel += (sender, e) =>
                    {
                        var img = ((WeldalioWindow)sender).Content as System.Windows.Controls.Image;
                        var currentWidth = img.Width;
                        var currentHeight = img.Height;
                        if (e.Delta > 0)
                        {
                            img.Width = currentWidth * 1.1;
                            img.Height = currentHeight * 1.1;
                        }
                        else
                        {

                            img.Width = currentWidth / 1.1;
                            img.Height = currentHeight / 1.1;
                        }

                    };
                    image_window.Show();
                }));
            }
        }
        public void screenCapture2(dynamic param)
        {
        }

        /// <summary>
        /// Stores the page's success and error callbacks for this browser under _sessionId. When
        /// _persistent is false, the entry is used once: the visibility handler removes it on its
        /// first notification.
        /// </summary>
        public async void registerEvent(dynamic dic = null)
        {
            Weldalio.Util.LogHelper.Quote.LogInfo("registerEvent: START");
            IJavascriptCallback error = cefWebCenter.get_instance().GetCallbackProperty(dic, "error");
            try
            {
                string cefparams = cefWebCenter.get_instance().getStringProperty(dic, "cefparams");
                if(cefparams == "onshow")
                {
                    // The handler is detached before it is attached again, so repeated "onshow"
                    // registrations do not subscribe it twice.
                    m_CefWinformBrowser.IsVisibleChanged -= M_CefWinformBrowser_IsVisibleChanged;
                }
                var _persistent = cefWebCenter.get_instance().getProperty<bool>(dic, "_persistent");
                sessionId = cefWebCenter.get_instance().getStringProperty(dic, "_sessionId");
                IJavascriptCallback success = cefWebCenter.get_instance().GetCallbackProperty(dic, "success");


                // The outer dictionary is keyed by browser control, the inner one by session id.
                if (!cefWebCenter.get_instance().sessionid_dic.ContainsKey(m_CefWinformBrowser))
                {
                    cefWebCenter.get_instance().sessionid_dic.Add(m_CefWinformBrowser, new Dictionary<string, SessionContent>()
                {
                    { sessionId,new SessionContent(){IsPersistent=_persistent,SessionId=sessionId,Success=success,Error=error} }
                });
                }
                else
                {
                    // Dictionary.Add throws on a _sessionId already registered for this browser.
                    // The catch below then passes the message to the error callback.
                    cefWebCenter.get_instance().sessionid_dic[m_CefWinformBrowser].Add(sessionId, new SessionContent()
                {
                        IsPersistent=_persistent, SessionId = sessionId, Success = success, Error = error
                });
                }
                // Only "onshow" attaches the visibility handler. Other cefparams values store
                // their callbacks, but nothing here triggers them.
                if (cefparams == "onshow")
                {
                    Weldalio.Util.LogHelper.Quote.LogInfo("registerEvent:ONSHOW EVENT BANGDING");
                    m_CefWinformBrowser.IsVisibleChanged += M_CefWinformBrowser_IsVisibleChanged;
                }
            }
            catch (Exception ex)
            {
                if(error!=null && !error.IsDisposed)
                    await error.ExecuteAsync(ex.Message);
            }
        }
        /// <summary>
        /// Handles op values close, min, restore and setsize; any other op does nothing and calls
        /// nothing back. For close, restore and setsize, success is sent right after the work is
        /// queued, before the window changes. For min, success is sent from the UI thread, and only
        /// if the window was visible.
        /// </summary>
        public void handleWindow(object json_str)
        {
            //{op:'restore',success:function(){}}
            string op = cefWebCenter.get_instance().getStringProperty(json_str, "op");
            IJavascriptCallback callback = cefWebCenter.get_instance().GetCallbackProperty(json_str, "success");
            if ("close" == op)
            {
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    
                    WeldalioWindow window = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                    if (window != null && window.IsVisible)
                    {
                        // When the window has an owner, the owner is activated and the window
                        // hidden first. Close runs in both cases.
                        if (window.Owner != null)
                        {
                            window.Owner.Activate();
                            window.Hide();
                        }
                        window.Close();
                    }
                }));
                if (callback != null)
                {
                    callback.ExecuteAsync(true);
                }
            }
            else if ("min" == op)
            {
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    WeldalioWindow window = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                    if (window != null && window.IsVisible)
                    {
                        window.WindowState = System.Windows.WindowState.Minimized;
                        if (callback != null)
                        {
                            callback.ExecuteAsync(true);
                        }
                    }
                }));
            }
            else if ("restore" == op)
            {
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    WeldalioWindow window = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                    if (window != null && window.IsVisible)
                    {
                        window.WindowState = System.Windows.WindowState.Normal;
                    }
                }));
                if (callback != null)
                {
                    callback.ExecuteAsync(true);
                }
            }
            else if ("setsize" == op)
            {
                // cx and cy are read on the calling thread and captured by the queued action. They
                // are applied as WPF units, with no DPI conversion.
                int cx = cefWebCenter.get_instance().getProperty<int>(json_str, "cx");
                int cy = cefWebCenter.get_instance().getProperty<int>(json_str, "cy");
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    WeldalioWindow window = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                    if (window != null && window.IsVisible)
                    {
                        window.Width = cx;
                        window.Height = cy;
                    }
                }));
                if (callback != null)
                {
                    callback.ExecuteAsync(true);
                }
            }
            
        }


        /// <summary>
        /// Finds this browser's entry for the latest sessionId. A non-persistent entry is removed
        /// before its callback runs, so it fires at most once. success gets 1 when the browser
        /// becomes visible and 0 when it becomes hidden. If the success callback is missing or
        /// disposed, the entry is removed.
        /// </summary>
        private async void M_CefWinformBrowser_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Weldalio.Util.LogHelper.Quote.LogInfo("registerEvent:ONSHOW EVENT CALL");
            Dictionary<string, SessionContent> dic = null;
            SessionContent content;
            if (cefWebCenter.get_instance().sessionid_dic.TryGetValue(m_CefWinformBrowser, out dic) && dic.TryGetValue(sessionId, out content))
            {
                try
                {
                    if (!content.IsPersistent)
                    {
                        dic.Remove(sessionId);
                    }
                    if (content.Success != null && !content.Success.IsDisposed)
                    {
                        await content.Success.ExecuteAsync((bool)e.NewValue?1:0);
                    }
                    else
                    {
                        dic.Remove(sessionId);
                    }
                }
                catch (Exception ex)
                {
                    if (content.Error != null && !content.Error.IsDisposed)
                        await content.Error.ExecuteAsync(ex.Message);
                }
            }
        }
		
		
		/// <summary>
		/// Closes the nearest container, trying in order: an enclosing Popup is closed; otherwise a
		/// direct WeldalioWindow parent is closed; otherwise the window from GetParentWindow is
		/// closed. It must run on the UI thread. Callbacks are read only when the argument
		/// implements IDictionary&lt;string, object&gt;.
		/// </summary>
		public void internalCloseWebDlg(dynamic dic = null)
        {
            try
            {
                var p = Weldalio.Sdk.Helpers.GetNearestLogicalParentWithType<System.Windows.Controls.Primitives.Popup>(m_CefWinformBrowser);
                if (p != null)
                {
                    p.IsOpen = false;
                }
                else if (m_CefWinformBrowser.Parent != null && m_CefWinformBrowser.Parent is WeldalioWindow)
                {
                    ((WeldalioWindow)(m_CefWinformBrowser.Parent as WeldalioWindow)).Close();
                }
                else
                {
                    WeldalioWindow w = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                    if (w != null)
                    {
                        w?.Close();
                    }
                }
                if (dic != null && dic is IDictionary<string, object>)
                {
                    IDictionary<string, object> _d = dic as IDictionary<string, object>;
                    if (_d.ContainsKey("success"))
                    {
                        IJavascriptCallback success = _d["success"] as IJavascriptCallback;
                        if (success != null && !success.IsDisposed)
                        {
                            success.ExecuteAsync();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                if (dic != null && dic is IDictionary<string, object>)
                {
                    IDictionary<string, object> _d = dic as IDictionary<string, object>;
                    if (_d.ContainsKey("error"))
                    {
                        IJavascriptCallback error = _d["error"] as IJavascriptCallback;
                        if (error != null && !error.IsDisposed)
                        {
                            error.ExecuteAsync(ex.Message);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Queues the close with BeginInvoke, so control returns to script before the dialog
        /// actually closes.
        /// </summary>
        public void closeWebDlg(dynamic dic = null)
        {
            
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                internalCloseWebDlg(dic);
                Weldalio.Util.LogHelper.Quote.LogInfo("cefexternal_dispathc closeWebDlg");
            }));
        }
        /// <summary>
        /// Runs on the UI thread with Invoke, so the calling thread waits. width and height are
        /// unboxed as int. A missing key, a string or a double throws, and the error callback gets
        /// the message.
        /// </summary>
        public void setControlRect(dynamic dic = null)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (dic != null && dic is IDictionary<string, object>)
                    {
                        var cx = string.Empty;
                        var cy = string.Empty;
                        IDictionary<string, object> _d = dic as IDictionary<string, object>;
                        if (_d.ContainsKey("width"))
                        {
                            cx = _d["width"].ToString();
                        }
                        if (_d.ContainsKey("height"))
                        {
                            cy = _d["height"].ToString();
                        }
                        if (m_CefWinformBrowser != null)
                        {
                            m_CefWinformBrowser.Width = (int)_d["width"];
                            m_CefWinformBrowser.Height = (int)_d["height"];
                        }
                        if (_d.ContainsKey("success"))
                        {
                            IJavascriptCallback success = _d["success"] as IJavascriptCallback;
                            if (success != null && !success.IsDisposed)
                            {
                                success.ExecuteAsync();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (dic != null && dic is IDictionary<string, object>)
                    {
                        IDictionary<string, object> _d = dic as IDictionary<string, object>;
                        if (_d.ContainsKey("error"))
                        {
                            IJavascriptCallback error = _d["error"] as IJavascriptCallback;
                            if (error != null && !error.IsDisposed)
                            {
                                error.ExecuteAsync(ex.Message);
                            }
                        }
                    }
                }

            }));
        }

        /// <summary>
        /// Must run on the UI thread. If a Popup encloses the browser, the popup is resized to
        /// width+2 by height+2. Otherwise the parent window, if visible, gets the same size and is
        /// centered on the screen under the cursor. Success fires after either path.
        /// </summary>
        public void internalSetWindowRect(dynamic dic = null)
        {
            try
            {
                if (dic != null && dic is IDictionary<string, object>)
                {
                    var cx = string.Empty;
                    var cy = string.Empty;
                    IDictionary<string, object> _d = dic as IDictionary<string, object>;
                    if (_d.ContainsKey("width"))
                    {
                        cx = _d["width"].ToString();
                    }
                    if (_d.ContainsKey("height"))
                    {
                        cy = _d["height"].ToString();
                    }
                    Popup p = Weldalio.Sdk.Helpers.GetNearestLogicalParentWithType<System.Windows.Controls.Primitives.Popup>(m_CefWinformBrowser);

                    if (p != null)
                    {
                        Weldalio.Util.LogHelper.Quote.LogInfo("宽度" + _d["width"].ToString()+" 高度"+ _d["height"].ToString());


                        // Only width's type is checked. height is then unboxed as int as well, so
                        // an int width with a non-int height throws and goes to the error
                        // callback.
                        if (_d["width"] is int)
                        {
                            Weldalio.Util.LogHelper.Quote.LogInfo("数字");
                            if (p != null)
                            {
                                // The popup is reopened after resizing even if it was closed on
                                // entry; setWindowRect closes it before calling this method.
                                p.IsOpen = false;
                                p.Width = (int)_d["width"] + 2;
                                p.Height = (int)_d["height"] + 2;
                                p.IsOpen = true;
                            }
                        }
                        else
                        {
                            Weldalio.Util.LogHelper.Quote.LogInfo("字符串");
                            int width = 0;
                            int height = 0;

                            // Example: "300" and "200" give a 302x202 popup. If either value fails
                            // to parse, such as "30.5", the size stays unchanged, but success
                            // still fires.
                            if (int.TryParse(_d["width"].ToString(), out width) && int.TryParse(_d["height"].ToString(), out height))
                            {
                                if (p != null)
                                {
                                    p.IsOpen = false;
                                    p.Width = width + 2;
                                    p.Height = height + 2;
                                    p.IsOpen = true;
                                }
                            }
                            
                        }

                    }
                    else
                    {
                        WeldalioWindow w = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                        if (w != null && w.IsVisible )
                        {
                            // Convert.ToInt32 accepts ints, numeric strings and doubles, and it
                            // rounds doubles.
                            w.Width = Convert.ToInt32(_d["width"]) + 2;
                            w.Height = Convert.ToInt32(_d["height"]) + 2;

                            var current_screen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                            int window_x = current_screen.WorkingArea.X;
                            int window_y = current_screen.WorkingArea.Y;
                            // WorkingArea is in physical pixels, so it is divided by dpi_scale to
                            // get WPF units before centering. Example: dpi_scale 1.5 and a working
                            // area at X 0 that is 2880 wide give 1920 units, so a window 602 wide
                            // gets Left (1920-602)/2 = 659.
                            w.Left = window_x / OS.dpi_scale + (current_screen.WorkingArea.Width / OS.dpi_scale - w.Width) / 2;
                            w.Top = window_y / OS.dpi_scale + (current_screen.WorkingArea.Height / OS.dpi_scale - w.Height) / 2;
                        }
                    }

                    if (_d.ContainsKey("success"))
                    {
                        IJavascriptCallback success = _d["success"] as IJavascriptCallback;
                        if (success != null && !success.IsDisposed)
                        {
                            success.ExecuteAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (dic != null && dic is IDictionary<string, object>)
                {
                    IDictionary<string, object> _d = dic as IDictionary<string, object>;
                    if (_d.ContainsKey("error"))
                    {
                        IJavascriptCallback error = _d["error"] as IJavascriptCallback;
                        if (error != null && !error.IsDisposed)
                        {
                            error.ExecuteAsync(ex.Message);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// With an enclosing popup, the popup is closed first and the resize is queued as a second
        /// dispatcher item at the same priority. The close is therefore handled before the popup is
        /// resized and reopened. Without a popup, the resize runs inside the first queued item.
        /// </summary>
        public void setWindowRect(dynamic dic = null)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Popup p = Weldalio.Sdk.Helpers.GetNearestLogicalParentWithType<System.Windows.Controls.Primitives.Popup>(m_CefWinformBrowser);
                if (p != null)
                {
                    p.IsOpen = false;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        internalSetWindowRect(dic);
                    }));
                }
                else
                {
                    internalSetWindowRect(dic);
                }
            }));
        }

        

        /// <summary>
        /// Runs on the UI thread with Invoke. If there is no parent window, the exception is caught
        /// and the error callback gets the message.
        /// </summary>
        public void minimizeWindow(dynamic dic = null)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    //设置窗口并通过任务栏切换
                    WeldalioWindow w = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                    // The window is shown in the taskbar before it is minimized.
                    w.SetShowInTaskbar(true);
                    w.WindowState = WindowState.Minimized;
                    if (dic != null && dic is IDictionary<string, object>)
                    {
                        IDictionary<string, object> _d = dic as IDictionary<string, object>;
                        if (_d.ContainsKey("success"))
                        {
                            IJavascriptCallback success = _d["success"] as IJavascriptCallback;
                            if (success != null && !success.IsDisposed)
                            {
                                success.ExecuteAsync();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (dic != null && dic is IDictionary<string, object>)
                    {
                        IDictionary<string, object> _d = dic as IDictionary<string, object>;
                        if (_d.ContainsKey("error"))
                        {
                            IJavascriptCallback error = _d["error"] as IJavascriptCallback;
                            if (error != null && !error.IsDisposed)
                            {
                                error.ExecuteAsync(ex.Message);
                            }
                        }
                    }
                }

            }));
        }

        /// <summary>
        /// Pair of int coordinates with the field order of a Win32 POINT.
        /// </summary>
        public struct POINT//声明Win32结构
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }
        bool _IsInDragingState;
        /// <summary>
        /// Entering the drag state focuses the parent window, captures the mouse to it, and listens
        /// for PreviewMouseUp, so a release in WPF also ends the drag. Leaving releases the capture
        /// and removes the handler. Only real changes act, so setting the same value twice never
        /// adds a second handler.
        /// </summary>
        private bool IsInDragingState
        {
            get { return _IsInDragingState; }
            set
            {
                if (_IsInDragingState != value)
                {
                    _IsInDragingState = value;
                    if (_IsInDragingState)
                    {
                        WeldalioWindow w = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                        if (w != null && w.IsVisible)
                        {
                            w.Focus();
                            w.CaptureMouse();
                            w.PreviewMouseUp += HandleMouseUp;
                        }
                    }
                    else
                    {
                        WeldalioWindow w = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                        if (w != null && w.IsVisible)
                        {
                            w.ReleaseMouseCapture();
                            w.PreviewMouseUp -= HandleMouseUp;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends the drag from the WPF side. isDown keeps its value, but the timer is stopped, so
        /// the window stops moving.
        /// </summary>
        public void HandleMouseUp(object obj, EventArgs e)
        {
            IsInDragingState = false;
            move_timer.Stop();
        }


        /// <summary>
        /// Type 1 starts a drag and type 2 ends it; any other value does nothing. A boxed int is
        /// used as is; otherwise the type comes from cefparams. Invoke at Send priority runs ahead
        /// of queued dispatcher work and blocks the caller until it finishes.
        /// </summary>
        public void moveWindowByMessage(object obj)
        {
            int type = 0;
            if (obj is int)
            {
                type = (int)obj;
            }
            else
            {
                type = cefWebCenter.get_instance().getProperty<int>(obj, "cefparams");
            }

            if (type == 1)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(Window_MouseDown));
            }
            else if (type == 2)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(Window_MouseUp));
            }
        }


        /// <summary>
        /// Runs only between Window_MouseDown and a mouse-up path. pt holds the last cursor
        /// position in physical pixels.
        /// </summary>
        DispatcherTimer move_timer = new DispatcherTimer();
        bool isDown;
        double screen_dpi = 1.0;
        WinApi.POINT pt;

        /// <summary>
        /// Moves the parent window by the cursor's movement since the last tick, divided by the DPI
        /// factor, then makes the new position the base for the next tick. Example: at 1.25, a
        /// 10-pixel move to the right adds 8 to Left. The window moves only while it is active and
        /// isDown is set.
        /// </summary>
        void move_timer_Tick(object sender, EventArgs e)
        {
            WeldalioWindow w = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
            if (w != null && w.IsVisible)
            {
                if (w.IsActive && isDown)
                {
                    WinApi.POINT pt0;
                    pt0 = new WinApi.POINT();
                    WinApi.GetCursorPos(ref pt0);
                    w.Left += (pt0.x - pt.x) / screen_dpi;
                    w.Top += (pt0.y - pt.y) / screen_dpi;
                    pt = pt0;
                }
            }

        }

        /// <summary>
        /// The drag state is entered first, and the start point is captured before the timer
        /// starts, so the first tick measures from the press position.
        /// </summary>
        void Window_MouseDown()
        {
            IsInDragingState = true;
            isDown = true;
            WinApi.GetCursorPos(ref pt);
            move_timer.Start();
        }

        /// <summary>
        /// Clears the drag state, isDown and the timer together, so a later tick cannot move the
        /// window.
        /// </summary>
        void Window_MouseUp()
        {
            IsInDragingState = false;
            isDown = false;
            move_timer.Stop();
        }

        /// <summary>
        /// Builds BaseDirectory + "users\" + account + "\" and passes that path to success. The
        /// folder is neither checked nor created here.
        /// </summary>
        public void getUserPath(dynamic dic)
        {
            var account = Weldalio.Sdk.NewProtocol.CurrentToken.Info.Account;

            var usrPath = AppDomain.CurrentDomain.BaseDirectory + "users" + "\\" + account;

            
            cefWebCenter.get_instance().GetCallbackProperty(dic, "success").ExecuteAsync(usrPath+"\\");
        }
    }
}
