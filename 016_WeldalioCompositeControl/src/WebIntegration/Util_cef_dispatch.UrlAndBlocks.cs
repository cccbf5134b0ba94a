/*
 * Handles calls from page script that open web pages in popup windows and that create or look up
 * custom stock blocks. The dynamic openURL reads a "cefparams" array: index 0 is the URL and index
 * 1 is the mode. Mode 0 hands the URL to ExplorerHelper.OpenHttp, "NoRepeat" reuses one shared
 * window kept in _weldalioWindow and _cefBrowser across calls, and any other value opens a new
 * window. Window work runs synchronously on the WPF dispatcher. Both addCustomBlock overloads look
 * for the first free default block slot and register it through AddIwencaiBlock; the async one
 * answers through script callbacks, and the other returns the new id or 0.
 */
using CefSharp;
using CefSharp.DevTools.Debugger;
using CefSharp.Wpf;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Microsoft.Win32;
using System;
using CefSharp.Wpf.HwndHost;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Text.Json;
using Weldalio.Api.Quotes;
using Weldalio.DataModel.Business;

namespace Weldalio.CompositeControl.WebIntegration;
using Block = Weldalio.Core.Block;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;

public partial class Util_cef_dispatch : base_cef_dispatch
{
    public void openURL(dynamic dic = null)
    {
        // Read outside the try, so an exception raised here is not caught by the catches below.
        List<object> arr = cefWebCenter.instance.GetArrayProperty(dic, "cefparams");
        try
        {
            // Invoke at Send priority blocks the calling thread until the window is built. An
            // exception inside the delegate, such as a missing or null arr[1], is rethrown by
            // Invoke and swallowed by the outer catch.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action<List<object>>((arr)=>
            {
                string url = arr[0].ToString();
                // Boxed equality against the int 0, so only an int-typed 0 selects the external
                // browser.
                if(arr[1].Equals(0))
                {
                    Weldalio.Sdk.ExplorerHelper.OpenHttp(url);
                }
                else if (arr[1] != null && arr[1].ToString().Equals("NoRepeat"))//判断是否使用独享
                {
                    // The first "NoRepeat" call creates the shared window and hooks Closing once.
                    // Later calls keep that window and dispose the previous browser before a new
                    // one replaces the window's content.
                    if (_weldalioWindow == null)
                    {
                        _weldalioWindow = new WeldalioWindow();
                        _weldalioWindow.Closing += WeldalioWindow_Closing;
                    }
                    else
                    {
                        _cefBrowser?.CefDisposed();
                    }
                    _cefBrowser = new(new DispatchType[] { DispatchType.WeldalioCef, DispatchType.Quote, DispatchType.Util, DispatchType.external }) { Url = url, Background = Brushes.White };
                    _weldalioWindow.EnableEscapeQuit();
                    _weldalioWindow.Width = 950;
                    _weldalioWindow.Height = 700;
                    _weldalioWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // The owner is the nearest WeldalioWindow above the hosting browser, so
                    // CenterOwner centers the popup on it.
                    _weldalioWindow.Owner = m_CefWinformBrowser.GetNearestLogicalParentWithType<WeldalioWindow>();

                    // UseHwnd picks which inner browser control exists, and the title handler is
                    // attached to that one.
                    if (CefWPFBrowser.UseHwnd)
                    {
                        _cefBrowser.CefWebBrowserHwnd.TitleChanged += WebBrowser_TitleChanged;
                    }
                    else
                    {
                        _cefBrowser.CefWebBrowser.TitleChanged += WebBrowser_TitleChanged;
                    }
                    _weldalioWindow.Content = _cefBrowser;
                    _weldalioWindow.Show();
                    _weldalioWindow.Activate();
                }
                else
                {
                    try
                    {
                        // Each call here builds its own window and browser, which the Closed
                        // handler below releases.
                        WeldalioWindow web_window = new WeldalioWindow();
                        web_window.EnableEscapeQuit();
                        CefWPFBrowser cefWinform = new(new DispatchType[] { DispatchType.WeldalioCef, DispatchType.Quote, DispatchType.Util, DispatchType.external }) { Url = url, Background = Brushes.White };
                        web_window.Content = cefWinform;
                        web_window.Width = 950;
                        web_window.Height = 700;
                        web_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        web_window.Owner = m_CefWinformBrowser.GetNearestLogicalParentWithType<WeldalioWindow>();
                        // On close the owner is reactivated, the browser is disposed, and the
                        // captured locals are cleared so the closure holds neither object.
                        web_window.Closed += (object sender3, EventArgs e3) => 
                        {
                            web_window.Owner?.Activate();
                            cefWinform?.CefDisposed();
                            cefWinform = null;
                            web_window = null;
                        };
                        // With a third element, its text becomes a fixed title set once after
                        // Show, and page title changes are not followed. Without it, the window
                        // title tracks the page title.
                        if (arr.Count > 2 && arr[2] != null)
                        {
                            object titledic = arr[2];
                            web_window.Show();
                            web_window.Activate();
                            setTitleAction(web_window, titledic.ToString());
                        }
                        else
                        {
                            if (CefWPFBrowser.UseHwnd)
                            {
                                cefWinform.CefWebBrowserHwnd.TitleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
                                {
                                    // Title updates are queued with BeginInvoke rather than
                                    // applied inside the change event.
                                    Application.Current.Dispatcher.BeginInvoke(new Action<WeldalioWindow, string>(setTitleAction), web_window, e.NewValue.ToString());
                                };
                            }
                            else
                            {
                                cefWinform.CefWebBrowser.TitleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
                                {
                                    Application.Current.Dispatcher.BeginInvoke(new Action<WeldalioWindow, string>(setTitleAction), web_window, e.NewValue.ToString());
                                };
                            }
                            // Setting Topmost true and then false brings the new window in front
                            // of others without leaving it always on top.
                            web_window.Topmost = true;
                            web_window.Show();
                            web_window.Activate();
                            web_window.Topmost = false;
                        }
                    }
                    catch
                    {

                    }
                }
            }), arr);
        }
        catch
        {

        }
    }

    /// <summary>
    /// Keeps the shared "NoRepeat" window's title in step with its page. Only a sender of type
    /// CefSharp.Wpf.ChromiumWebBrowser is applied, and any other sender is ignored.
    /// </summary>
    private void WebBrowser_TitleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is CefSharp.Wpf.ChromiumWebBrowser)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action<WeldalioWindow, string>(setTitleAction), _weldalioWindow, e.NewValue.ToString());
        }
    }

    /// <summary>
    /// Always opens a new 950x700 window whose title follows the page, the same path as the default
    /// branch above.
    /// </summary>
    public void openURL(string url, int mode)
    {
        try
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(()=> 
            {
                try
                {
                    WeldalioWindow web_window = new WeldalioWindow();
                    web_window.EnableEscapeQuit();
                    CefWPFBrowser cefWinform = new(new DispatchType[] { DispatchType.WeldalioCef, DispatchType.Quote, DispatchType .Util, DispatchType.external}) { Url = url, Background = Brushes.White };
                    web_window.Content = cefWinform;
                    web_window.Width = 950;
                    web_window.Height = 700;
                    web_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    web_window.Owner = m_CefWinformBrowser.GetNearestLogicalParentWithType<WeldalioWindow>();
                    if (CefWPFBrowser.UseHwnd)
                    {
                        cefWinform.CefWebBrowserHwnd.TitleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action<WeldalioWindow, string>(setTitleAction), web_window, e.NewValue.ToString());
                        };
                    }
                    else
                    {
                        cefWinform.CefWebBrowser.TitleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action<WeldalioWindow, string>(setTitleAction), web_window, e.NewValue.ToString());
                        };
                    }
                    // Same cleanup as the dynamic overload: reactivate the owner, dispose the
                    // browser, drop the references.
                    web_window.Closed += (object sender3, EventArgs e3) => 
                    {
                        web_window.Owner?.Activate();
                        cefWinform?.CefDisposed();
                        cefWinform = null;
                        web_window = null;
                    };
                    web_window.Topmost = true;
                    web_window.Show();
                    web_window.Activate();
                    web_window.Topmost = false;
                }
                catch
                {

                }
            }));
        }
        catch
        {
        }
    }

    /// <summary>
    /// Presence is checked by block id only.
    /// </summary>
    private bool IsHasBlock(Block block)
    {
        return BlockStockManager.current.IsBlockExsis(block.id);
    }

    /// <summary>
    /// async void, so callers cannot await it. Results reach script only through the "success"
    /// callback (the new id) or the "error" callback (a message).
    /// </summary>
    public async void addCustomBlock(dynamic dic = null)
    {
        
        IJavascriptCallback errorCallback = cefWebCenter.instance.GetCallbackProperty(dic, "error");
        IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
        // At 100 or more blocks nothing is searched and the limit message is sent to the error
        // callback.
        if (BlockStockManager.current.GetAllBlockListCount() >= 100)
        {
            if (errorCallback != null && !errorCallback.IsDisposed)
            {
                await errorCallback.ExecuteAsync("超出最大板块数量");
            }
            return;
        }
        // Blocks.bad is a sentinel. If no slot qualifies it remains, and the else branch reports
        // the same limit message.
        Block new_Block = Blocks.bad;

        // Scans default slots 35 through 323 in order and stops at the first stock block with id
        // at least 232 that is not already present. For example, if slot 35 yields id 232 and 232
        // already exists, the scan moves on to slot 36.
        for (int i = 35; i <= 323; i++)
        {
            var block = BlockStockManager.current.GetDefaultBlock(i);

            if (block.isBlockStockId && block.id >= 232 && !IsHasBlock(block))
            {
                new_Block = block;
                break;
            }
        }
        //最后根据id, 决定是否提交的空板块
        if (!new_Block.IsBad)
        {
            // Element 0 is the block name and element 1 the condition. The slot is chosen before
            // this check, but nothing is added when fewer than two elements are given.
            List<object> cefparams = cefWebCenter.instance.GetArrayProperty(dic, "cefparams");
            if (cefparams.Count < 2)
            {
                if (errorCallback != null && !errorCallback.IsDisposed)
                {
                    await errorCallback.ExecuteAsync("cefparams ARGUMENTS ERROR");
                }
                return;
            }
            // Registration happens before the success callback, so the id sent to script already
            // exists.
            BlockStockManager.current.AddIwencaiBlock(cefparams[0].ToString(), new_Block.id, cefparams[1].ToString());
            if (callback != null && !callback.IsDisposed)
            {
                await callback.ExecuteAsync(new_Block.id);
            }
        }
        else
        {
            if (errorCallback != null && !errorCallback.IsDisposed)
            {
                await errorCallback.ExecuteAsync("超出最大板块数量");
            }
        }
    }

    /// <summary>
    /// Same slot search as the callback overload. It returns 0 both when the 100-block limit is
    /// reached and when no free slot is found, so 0 means nothing was added.
    /// </summary>
    public long addCustomBlock(string strName, string lpszConditon)
    {
        if (BlockStockManager.current.GetAllBlockListCount() >= 100)
        {
            return 0;
        }
        Block new_Block = Blocks.bad;

        for (int i = 35; i <= 323; i++)
        {
            var block = BlockStockManager.current.GetDefaultBlock(i);

            if (block.isBlockStockId && block.id >= 232 && !IsHasBlock(block))
            {
                new_Block = block;
                break;
            }
        }
        //最后根据id, 决定是否提交的空板块
        if (!new_Block.IsBad)
        {
            BlockStockManager.current.AddIwencaiBlock(strName, new_Block.id, lpszConditon);
            return new_Block.id;
        }
        return 0;
    }

    /// <summary>
    /// Accepts either a bare query string or a dictionary with "lpszQuery" and callbacks. With a
    /// bare string there is no callback, so the lookup result is not sent anywhere.
    /// </summary>
    public void getCustomBlockIDByQuery(dynamic dic = null)
    {
        try
        {
            string lpszQuery = string.Empty;
            IJavascriptCallback errorcallback = null;
            if (dic is string)
            {
                lpszQuery = dic as string;
            }
            else if (dic is IDictionary<string, object> @params)
            {
                if (@params.ContainsKey("lpszQuery"))
                {
                    lpszQuery = @params["lpszQuery"].ToString();
                }
                if (@params.ContainsKey("success"))
                {
                    // The "success" callback is held in the variable errorcallback and receives
                    // the lookup result.
                    errorcallback = @params["success"] as IJavascriptCallback;
                }
            }
            if (!string.IsNullOrEmpty(lpszQuery))
            {
                // A result of 0 sends nothing, so the caller gets no reply when no block matches.
                int result = BlockStockManager.current.IsBlockExsis(lpszQuery);
                if (result != 0 && errorcallback != null && !errorcallback.IsDisposed)
                {
                    // ExecuteAsync is not awaited; the call returns without waiting for the script
                    // side.
                    errorcallback.ExecuteAsync(result);
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception is reported through the dictionary's "error" callback with its
            // message. A string argument has no callback, so the error is dropped.
            if (dic != null && dic is IDictionary<string, object>)
            {
                var errmsg = dic as IDictionary<string, object>;
                if (errmsg.ContainsKey("error"))
                {
                    var errorCallback = errmsg["error"] as IJavascriptCallback;
                    if (errorCallback != null && !errorCallback.IsDisposed)
                    {
                        errorCallback.ExecuteAsync(ex.Message);
                    }
                }
            }
        }
    }

    public void addStockToBlock(dynamic dic = null)
    {
        // Runs addStockToBlockDoneUi synchronously on the UI dispatcher and passes the argument
        // unchanged, so the caller blocks until it finishes.
        Application.Current.Dispatcher.Invoke(new Action<object>(addStockToBlockDoneUi), dic);
    }
}
