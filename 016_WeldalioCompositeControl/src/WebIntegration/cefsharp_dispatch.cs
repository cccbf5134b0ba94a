/*
 * Two bridge classes expose methods to script running in a CefSharp WPF browser, and each reports
 * its own name value. The first returns the current user id and server timestamp, both as a return
 * value and through an optional "success" callback in a dictionary argument. It also minimizes the
 * hosting window. For the paid-result calls it stores an order id and hooks the parent window's
 * Closed event, so the matching result opens once that window closes. The second lets script open
 * a file under the temp folder, read it whole and close it, through one static reader, so calls
 * must go open, then read, then close.
 */
using CefSharp;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using static Weldalio.Sdk.NewProtocol;

namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>
    /// CefSharp 给HTML 桥接
    /// </summary>
    public class cefsharp_dispacth : base_cef_dispatch
    {
        public cefsharp_dispacth(CefWPFBrowser webbrowser) : base(webbrowser)
        {

        }
        public override string name { get { return "CefExternal"; } }

        /// <summary>
        /// 创建本地CEF对象（当前不支持，始终返回 null）
        /// </summary>
        /// <param name="name">对象名称</param>
        /// <param name="extern_name">扩展参数</param>
        /// <returns>null</returns>
        public object createCefObject(string name, string extern_name)
        {
            return null;
        }

        /// <summary>
        /// 设置窗口位置（不做处理）
        /// </summary>
        /// <param name="params1"></param>
        public void setWindowRect(object params1)
        {

        }

        /// <summary>
        /// 带回调的获取当前登录用户Id
        /// </summary>
        public string GetCurrentUserId(object e)
        {
            // The id is read first so it is returned even when e is not a dictionary or carries no
            // callback.
            string userid = CurrentToken.Info.UserID;
            IDictionary<string, object> param = e as IDictionary<string, object>;
            if (param is not null)
            {
                if (param.ContainsKey("success"))
                {
                    // The as cast yields null when "success" holds something other than a
                    // callback, so a wrong type is skipped instead of throwing.
                    IJavascriptCallback s = param["success"] as IJavascriptCallback;
                    if (s is not null && !s.IsDisposed)
                    {
                        // Not awaited: the method returns the id without waiting for the script
                        // callback to finish.
                        s.ExecuteAsync(userid);
                    }
                }
            }
            return userid;
        }

        /// <summary>
        /// 带回调的获取当前HEVO服务器时间
        /// </summary>
        public long GetWeldalioServerTime(object e)
        {
            // Computed once, so the callback and the return value always carry the same timestamp.
            long serverTime = DateTimeService.ServerTime.to_timestamp();
            IDictionary<string, object> param = e as IDictionary<string, object>;
            if (param is not null)
            {
                if (param.ContainsKey("success"))
                {
                    IJavascriptCallback s = param["success"] as IJavascriptCallback;
                    if (s is not null && !s.IsDisposed)
                    {
                        s.ExecuteAsync(serverTime);
                    }
                }
            }
            return serverTime;
        }

        /// <summary>
        /// 最小化window 窗口
        /// </summary>
        public void minimizeWindow()
        {
            // Runs through the application dispatcher with a synchronous Invoke at Send priority,
            // so the window is touched on the UI thread and the caller blocks until it is done.
            Action action = delegate
            {
                var window = WeldalioWindow.GetParentWindow(this.m_CefWinformBrowser);
                // A window that is not visible is left in its current state.
                if (window != null && window.IsVisible)
                {
                    window.WindowState = WindowState.Minimized;
                }
            };
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, action);
        }

        /// <summary>
        /// 打开二级付费结果界面
        /// </summary>
        public void OpenL2PaidResultWindow(object e)
        {
            IDictionary<string, object> inObject = e as IDictionary<string, object>;
            if (inObject is not null)
            {
                if (inObject.ContainsKey("orderid"))
                {
                    // Stored under the L2 key; L2Window_Closed later asks the manager to open the
                    // result for this same key.
                    WebCallBackBusinessManager.Instance.SetOrderId(inObject["orderid"].ValueAsString(), WebCallBackBusinessKey.L2PaidResultWindow);
                }
            }
            Action action = delegate
            {
                var window = WeldalioWindow.GetParentWindow(this.m_CefWinformBrowser);
                if (window != null)
                {
                    // Removing before adding keeps one subscription, so repeated calls for the
                    // same window still run the handler once on close, not once per call.
                    window.Closed -= L2Window_Closed;
                    window.Closed += L2Window_Closed;
                }
            };
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, action);
        }

        /// <summary>
        /// 打开CME高清实时付费结果界面
        /// </summary>
        public void OpenCMERealtimePaidResultWindow(object e)
        {
            IDictionary<string, object> inObject = e as IDictionary<string, object>;
            if (inObject is not null)
            {
                if (inObject.ContainsKey("orderid"))
                {
                    // Counterpart of the L2 path, stored under the CME key that CMEWindow_Closed
                    // reads back.
                    WebCallBackBusinessManager.Instance.SetOrderId(inObject["orderid"].ValueAsString(), WebCallBackBusinessKey.CMERealtimePaidResultWindow);
                }
            }
            Action action = delegate
            {
                var window = WeldalioWindow.GetParentWindow(this.m_CefWinformBrowser);
                if (window != null)
                {
                    // Same unsubscribe-then-subscribe step as the L2 path, for the CME handler.
                    window.Closed -= CMEWindow_Closed;
                    window.Closed += CMEWindow_Closed;
                }
            };
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, action);
        }

        /// <summary>
        /// Fires when the parent window closes and opens the result recorded for the CME key; if no
        /// order id was given, whatever the manager already holds for that key is used.
        /// </summary>
        private void CMEWindow_Closed(object sender, EventArgs e)
        {
            WebCallBackBusinessManager.Instance.OpenPaidResult(WebCallBackBusinessKey.CMERealtimePaidResultWindow);
        }

        /// <summary>
        /// L2 counterpart of CMEWindow_Closed.
        /// </summary>
        private void L2Window_Closed(object sender, EventArgs e)
        {
            WebCallBackBusinessManager.Instance.OpenPaidResult(WebCallBackBusinessKey.L2PaidResultWindow);
        }
    }

    /// <summary>
    /// 本地文件操作
    /// </summary>
    public class fileReader_cef_dispatch : base_cef_dispatch
    {
        public fileReader_cef_dispatch(CefWPFBrowser webbrowser) : base(webbrowser)
        {

        }
        public override string name { get { return "fileReader"; } }
        /// <summary>
        /// Static, so every instance shares one reader and at most one open file; an open from any
        /// instance replaces the file for all.
        /// </summary>
        static StreamReader default_writer;

        /// <summary>
        /// 打开文件 open file 
        /// </summary>
        /// <sample lang="js">
        /// //javascript demo
        /// super_obj.open({'cefparams':'demo.txt'});
        /// </sample>
        /// <param name="success">打开结果回调</param>
        /// <param name="cefparams">临时文件夹内的文件，如文件名 'demo.txt'；文件夹外的路径回调 0</param>
        public async void open(dynamic dic = null)
        {
            // The callback may be null; every callback call below is guarded against null and
            // disposal.
            IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
            dynamic cefparams = cefWebCenter.instance.getStringProperty(dic, "cefparams");
            // Missing or empty cefparams makes the call do nothing, with no callback.
            if (!string.IsNullOrEmpty(cefparams))
            {
                // The returned temp path ends with a directory separator, which the prefix test
                // below relies on.
                string folder = Path.GetTempPath();
                try
                {
                    // GetFullPath resolves "..", so "demo.txt" becomes the temp folder plus
                    // demo.txt, while "..\x.txt" resolves to the parent folder and then fails the
                    // prefix test. Any path error resets the value to empty, which also fails that
                    // test.
                    cefparams = Path.GetFullPath(Path.Combine(folder, cefparams));
                }
                catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is IOException)
                {
                    cefparams = string.Empty;
                }
                // Only files that exist and sit under the temp folder are opened; anything else
                // reports 0 to the callback.
                if (cefparams.StartsWith(folder, StringComparison.OrdinalIgnoreCase) && File.Exists(cefparams))
                {
                    StreamReader reader;
                    try
                    {
                        // The new reader is created before the old one is closed, so a failed open
                        // reports 0 and leaves the earlier file readable.
                        reader = new StreamReader(cefparams);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        if (callback is not null && !callback.IsDisposed)
                        {
                            await callback.ExecuteAsync(0);
                        }
                        return;
                    }
                    // Replaces the previously opened file only after the new one opened
                    // successfully.
                    if (default_writer != null)
                    {
                        default_writer.Close();
                    }
                    default_writer = reader;
                    if (callback is not null && !callback.IsDisposed)
                    {
                        // 1 tells the script the file is now open.
                        await callback.ExecuteAsync(1);
                    }
                }
                else
                {
                    if (callback is not null && !callback.IsDisposed)
                    {
                        await callback.ExecuteAsync(0);
                    }
                }
            }
        }



        /// <summary>
        /// 关闭文件
        /// </summary>
        /// <sample lang="js">
        /// //javascript demo
        /// super_obj.close();
        /// </sample>
        public async void close(dynamic dic = null)
        {
            IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
            // Without an open file this does nothing and the callback is not called.
            if (default_writer != null)
            {
                default_writer.Close();
                // Cleared so a later read does nothing until open succeeds again.
                default_writer = null;
                if (callback is not null && !callback.IsDisposed)
                {
                    await callback.ExecuteAsync(1);
                }
            }

        }

        /// <summary>
        /// 读取字符串
        /// </summary>
        /// <sample lang="js">
        /// //javascript demo
        /// super_obj.read();
        /// </sample>
        public async void read(dynamic dic = null)
        {
            IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
            // A read before any open, or after close, does nothing and fires no callback.
            if (default_writer != null)
            {
                // Reads from the current position to the end and leaves the reader open there, so
                // a second read without reopening returns an empty string.
                string data = default_writer.ReadToEnd();
                if (callback is not null && !callback.IsDisposed)
                {
                    await callback.ExecuteAsync(data);
                }
            }
        }
    }

}
