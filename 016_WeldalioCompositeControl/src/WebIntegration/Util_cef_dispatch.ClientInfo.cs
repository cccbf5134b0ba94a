/*
 * Exposes client information and window commands to pages hosted in the embedded Chromium browser.
 * Each method takes a dynamic argument bag from page script. It reads values and JavaScript
 * callbacks from that bag, either through the cefWebCenter.instance helpers or by casting it to
 * IDictionary<string, object>. It replies by executing the "success" callback and, when a try
 * block fails, the "error" callback with the exception message. getHxVer, isGuestAccount and
 * getSkinName also return their value directly, so a caller without callbacks still gets a result.
 * Window work is queued onto the WPF application dispatcher, and openURL2 routes browser title
 * changes to setTitleAction on that dispatcher.
 */
using CefSharp;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Jalsavan.Sdk;
using Weldalio.Sdk;
using System.Windows.Interop;
using ICSharpCode.AvalonEdit;
using Weldalio.Interface;
using System.Threading.Tasks;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;
namespace Weldalio.CompositeControl.WebIntegration
{
    public partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// 发送命令
        /// </summary>
        /// <param name="dictionary"></param>
        public async void sendCommand(dynamic dictionary = null)
        {
            // The success callback is fetched before any work and executed at the end for every
            // cefparams value, not only for the value that triggers a login.
            IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dictionary, "success");
            // getProperty<int> reads "cefparams" from the bag, but the result is held as dynamic,
            // so the comparison below is bound at run time.
            dynamic cefparams = cefWebCenter.instance.getProperty<int>(dictionary, "cefparams");
            if (cefparams == 30992)
            {
                // This await returns only when login finishes, so the callback below runs after the
                // token is replaced.
                try
                {
                    // Task.Run moves the login call off the calling thread, and the outer await
                    // keeps this method suspended until that task completes or throws.
                    await Task.Run(async () =>
                    {
                        // The stored user name and password are exchanged through
                        // AuthCenter.AuthAsync for a new token, which replaces
                        // NewProtocol.CurrentToken.
                        Weldalio.Sdk.NewProtocol.CurrentToken = await Weldalio.Core.AuthCenter.AuthAsync(new Weldalio.Core.Auth.V1.AuthLoginTokenV1 { Account = Weldalio.Sdk.NewProtocol.UserName, AccountToken = Weldalio.Sdk.NewProtocol.Password });
                    });
                }
                catch (Exception)
                {
                    // A login that throws leaves the current token in place.
                }
            }
            // This line is reached whether the login branch was skipped, succeeded or threw, so
            // the page always gets its reply after any token change.
            await callback.ExecuteAsync();
        }

        /// <summary>
        /// Opens the window tagged "level2send" only when cefparams is 0; any other value makes the
        /// call do nothing.
        /// </summary>
        public void setHKLevel2Flag(dynamic dictionary = null)
        {
            dynamic cefparams = cefWebCenter.instance.getProperty<int>(dictionary, "cefparams");
            if (cefparams == 0)
            {
                CefWPFBrowser cefWPF = null;
                string tag = "level2send";
                // GetWebWindow receives the tag and the dispatch types the hosted page may call,
                // and its result may be null.
                Weldalio.UI.Controls.WeldalioWindow dialog = CefWindowHelper.GetWebWindow(tag, new DispatchType[] { DispatchType.WeldalioCef, DispatchType.CefExternal, DispatchType.Quote, DispatchType.WindowOperation, DispatchType.Cache, DispatchType.external, DispatchType.fileReader, DispatchType.fileWriter, DispatchType.Passport, DispatchType.Util });
                if (dialog != null)
                {
                        // Content that is not a CefWPFBrowser yields null through the as cast,
                        // which stops the navigation and show steps below.
                        cefWPF = (dialog.Content as CefWPFBrowser);
                }
                 if (cefWPF != null)
                {
                     // Navigation starts before the window is shown, so the page loads while the
                     // window is made draggable and centred on its owner.
                     cefWPF.nagevite("http://client.example/html/level2send/index.html");
                     dialog.EnableDragging();
                     dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                     dialog.Show();
                }
            }
        }

        /// <summary>
        /// 获取版本号
        /// </summary>
        /// <param name="dictionary"></param>
        public async void getVer(dynamic dictionary = null)
        {
            // The executable version is read before the callback check, so it is computed even
            // when no callback will receive it.
            string version = ApplicationHelper.GetExeVersion();
            IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dictionary, "success");
            // A missing or disposed callback means no reply is sent, and the method then ends
            // without any other output.
            if (callback != null && callback.IsDisposed == false)
            {
                await callback?.ExecuteAsync(version);
            }

        }
        /// <summary>
        /// 获取行情版本号
        /// </summary>
        /// <param name="dictionary"></param>
        public string getHxVer(dynamic dictionary = null)
        {
            // Every path returns this fixed string, while the success callback below is given the
            // executable version instead.
            string version = "E028.80.90.0000";
            if (dictionary == null)
            {
                // With no argument bag, the caller receives only the return value.
                return version;
            }
            // A bag that is not a string-keyed dictionary skips both callbacks but still returns
            // the fixed string.
            if (dictionary is IDictionary<String, Object>)
            {
                try
                {
                    IDictionary<string, object> params_obj = (dictionary as IDictionary<string, object>);
                    if (params_obj.ContainsKey("success"))
                    {
                        IJavascriptCallback success = params_obj["success"] as IJavascriptCallback;
                        if (success != null && success.IsDisposed == false)
                        {
                            // ExecuteAsync is not awaited, so the method returns without waiting
                            // for the page to receive the value.
                            success.ExecuteAsync(ApplicationHelper.GetExeVersion());
                        }
                    }
                }
                catch (Exception exp)
                {
                    // The catch casts the bag again and looks for an "error" callback to pass the
                    // exception message to; if there is none, the failure produces no reply.
                    IDictionary<string, object> params_obj = (dictionary as IDictionary<string, object>);
                    if (params_obj != null && params_obj.ContainsKey("error"))
                    {
                        IJavascriptCallback error = params_obj["error"] as IJavascriptCallback;
                        if (error != null && error.IsDisposed == false)
                        {
                            error?.ExecuteAsync(exp.Message);
                        }
                    }
                }
            }
            return version;
        }

        /// <summary>
        /// 是否是游客账户
        /// </summary>
        /// <param name="dictionary"></param>
        public bool isGuestAccount(dynamic dictionary = null)
        {
            // Guest detection depends only on the stored user name, never on the argument bag.
            string userName = NewProtocol.UserName;
            Boolean flag = false;
            // The compared prefix is nine characters long, so a name must be longer than nine
            // characters to count as a guest; a name equal to the prefix alone gives false.
            if (userName.Length <= 9)
            {
                flag = false;
            }
            else
            {
                // string.Equals is ordinal and case-sensitive, so a prefix that differs only in
                // letter case does not match.
                if (userName.Substring(0, 9).Equals("thsguest_"))
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            // Dictionary bags are read directly. Any other bag, including null, goes to the else
            // branch, which looks up the callback through the shared helper.
            if (dictionary is IDictionary<String, Object>)
            {
                try
                {
                    IDictionary<string, object> params_obj = (dictionary as IDictionary<string, object>);
                    if (params_obj.ContainsKey("success"))
                    {
                        IJavascriptCallback success = params_obj["success"] as IJavascriptCallback;
                        if (success != null && success.IsDisposed == false)
                        {
                            success.ExecuteAsync(flag);
                        }
                    }
                }
                catch (Exception exp)
                {
                    IDictionary<string, object> params_obj = (dictionary as IDictionary<string, object>);
                    if (params_obj != null && params_obj.ContainsKey("error"))
                    {
                        IJavascriptCallback error = params_obj["error"] as IJavascriptCallback;
                        if (error != null && error.IsDisposed == false)
                        {
                            error?.ExecuteAsync(exp.Message);
                        }
                    }
                }
            }
            else
            {
                // The callback found by the helper is used only when it is non-null and not
                // disposed.
                IJavascriptCallback success = cefWebCenter.instance.GetCallbackProperty(dictionary, "success");
                if (success != null && success.IsDisposed == false)
                {
                    success.ExecuteAsync(flag);
                }
            }

            // The flag is returned in every path, so callers can rely on the return value whether
            // or not a callback was supplied.
            return flag;

        }
        /// <summary>
        /// 显示注册对话框
        /// </summary>
        /// <param name="dictionary"></param>
        public void showGuestRegisterDlg(dynamic dictionary = null)
        {
            // BeginInvoke queues the registration call on the application dispatcher, so this
            // method returns before that call runs and can be invoked from any thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                //用户注册
                Weldalio.Sdk.Helpers.wechart_reg();
            }), System.Array.Empty<object>());
        }

        /// <summary>
        /// 获取皮肤名
        /// </summary>
        /// <param name="dictionary"></param>
        public string getSkinName(dynamic dictionary = null)
        {
            string themename = ResourcesManager.Current.ThemeName;
            // The dark theme, the classic theme and an empty theme name map to the first label;
            // every other theme name maps to the white-style label.
            if (themename.Equals("ThemeDark") || themename.Equals("ThemeClassic") || ResourcesManager.Current.ThemeName.Length == 0)
            {
                themename = "核新风格";
            }
            else
            {
                // 白色风格
                themename = "白色风格";
            }
            // The theme mapping runs before this null check, so a null bag still gets the mapped
            // label as the return value.
            if (dictionary == null)
            {
                return themename;
            }
            if (dictionary is IDictionary<String, Object>)
            {
                try
                {
                    IDictionary<string, object> params_obj = (dictionary as IDictionary<string, object>);
                    if (params_obj.ContainsKey("success"))
                    {
                        IJavascriptCallback success = params_obj["success"] as IJavascriptCallback;
                        if (success != null && success.IsDisposed == false)
                        {
                            success.ExecuteAsync(themename);
                        }
                    }
                }
                catch (Exception exp)
                {
                    IDictionary<string, object> params_obj = (dictionary as IDictionary<string, object>);
                    if (params_obj != null && params_obj.ContainsKey("error"))
                    {
                        IJavascriptCallback error = params_obj["error"] as IJavascriptCallback;
                        if (error != null && error.IsDisposed == false)
                        {
                            error?.ExecuteAsync(exp.Message);
                        }
                    }
                }
            }

            return themename;
        }


        /// <summary>
        /// 打开URL
        /// </summary>
        /// <param name="dic"></param>
        public void openURL2(dynamic dic)
        {
            // Any exception thrown while reading the arguments or queuing the window is caught and
            // dropped, so the page then receives neither success nor error.
            try
            {
                string url = string.Empty;
                IJavascriptCallback success = null;
                string mode = string.Empty;
                string action = string.Empty;
                // A window of 950 by 700 is used when the bag has no "width" or "height" key.
                int newWindowWidth = 950;
                int newWindowHeight = 700;
                if (dic is IDictionary<String, Object>)
                {
                    IDictionary<string, object> params_obj = (dic as IDictionary<string, object>);
                    if (params_obj.ContainsKey("url"))
                    {
                        url = params_obj["url"].ToString();
                    }

                    if (params_obj.ContainsKey("success"))
                    {
                        success = params_obj["success"] as IJavascriptCallback;
                    }
                    if (params_obj.ContainsKey("action"))
                    {
                        action = params_obj["action"].ToString();
                    }
                    if (params_obj.ContainsKey("width"))
                    {
                        // Convert.ToInt32 accepts script numbers or numeric strings. A value it
                        // cannot convert throws into the outer catch, and then no window opens.
                        newWindowWidth = Convert.ToInt32(params_obj["width"]);
                    }
                    if (params_obj.ContainsKey("height"))
                    {
                        newWindowHeight = Convert.ToInt32(params_obj["height"]);
                    }
                    // A window is created only when a "mode" key is present; without that key, the
                    // url and size are read and then unused.
                    if (params_obj.ContainsKey("mode"))
                    {
                        mode = params_obj["mode"].ToString();
                        // DispatcherPriority.Send places window creation ahead of other queued UI
                        // work, and the lambda captures the url, mode and size read above.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                        {
                            //打开一个新窗体
                            WeldalioWindow web_window = new WeldalioWindow(true, false);

                            // Pressing Escape closes the new window.
                            WeldalioWindowExtension.EnableEscapeQuit(web_window);
                            // This browser exposes only the four dispatch types listed, fewer than
                            // the level2send window grants.
                            CefWPFBrowser mCefWPFBrowser = new CefWPFBrowser(
                         new DispatchType[] { DispatchType.WeldalioCef, DispatchType.Quote, DispatchType.Util, DispatchType.external })
                            {
                                Url = url,
                                Background = Brushes.White
                            };
                            // Mode "24" hides the caption bar, and any other mode value keeps it.
                            if ("24".Equals(mode))
                            {
                                web_window.HideCaptionBar();
                            }

                            web_window.Content = mCefWPFBrowser;
                            web_window.Width = newWindowWidth;
                            web_window.Height = newWindowHeight;
                            web_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            // The title handler attaches to whichever browser implementation
                            // UseHwnd selects. Both handlers marshal the new title through the
                            // dispatcher to setTitleAction, because CefSharp raises this event off
                            // the UI thread.
                            if (CefWPFBrowser.UseHwnd)
                            {
                                mCefWPFBrowser.CefWebBrowserHwnd.TitleChanged += (sender, e) =>
                                {
                                    Application.Current.Dispatcher.BeginInvoke(new Action<WeldalioWindow, String>(setTitleAction), web_window, e.NewValue.ToString());
                                };
                            }
                            else
                            {
                                mCefWPFBrowser.CefWebBrowser.TitleChanged += (sender, e) =>
                                {
                                    Application.Current.Dispatcher.BeginInvoke(new Action<WeldalioWindow, String>(setTitleAction), web_window, e.NewValue.ToString());
                                };
                            }
                            // On close, the owner is reactivated and the browser is released
                            // through CefDisposed; clearing the captured locals drops the
                            // closure's references to them.
                            web_window.Closed += (object sender3, EventArgs e3) =>
                            {

                                if (web_window.Owner != null)
                                {
                                    web_window.Owner.Activate();
                                }
                                mCefWPFBrowser?.CefDisposed();
                                mCefWPFBrowser = null;
                                web_window = null;
                            };
                            // Topmost keeps the page window above other windows.
                            web_window.Topmost = true;
                            web_window.Show();

                        }));

                        // Success is executed right after the window work is queued, so the page
                        // is answered before the window has been created or shown.
                        if (success != null && success.IsDisposed == false)
                        {
                            success.ExecuteAsync();
                        }
                    }

                }

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Runs on the dispatcher from the title-changed handlers. It ignores a null window, an
        /// empty title and a window that has not finished loading, and it swallows any exception.
        /// </summary>
        public void setTitleAction(WeldalioWindow web_window, String title)
        {
            try
            {
                if (web_window == null)
                {
                    return;
                }
                if (!String.IsNullOrEmpty(title) && web_window.IsLoaded)
                {
                    // The title first passes through GetLimitedTitle, and that result is written
                    // to both the caption content and Window.Title, so the two always match.
                    title = WebBrowserExtension.GetLimitedTitle(title);

                    web_window.SetTitleContent(title);
                    web_window.Title = title;

                }
            }
            catch
            {

            }
        }
    }
}
