/*
 * Bridges calls from an embedded web page to the desktop application's windows and managers. Most
 * methods read named properties from a dynamic argument through cefWebCenter, then hand the work
 * to the WPF dispatcher. Community and login dialogs run synchronously at Send priority, while
 * account-analysis and trade actions are queued with InvokeAsync. Login prompts raise
 * ConsoleEvent.InvokeChangeAccout only when the user confirms. getDrawLineConfigInfo answers
 * through a JavaScript callback, using a request-source string cached in shared fields.
 */
using CefSharp;
using Weldalio.Sdk;
using Weldalio.Sdk.Community;
using Weldalio.UI.StandardWindows;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.AppService;
using System.IO;

namespace Weldalio.CompositeControl.WebIntegration
{
    public partial class Util_cef_dispatch : base_cef_dispatch
    {
        public override string name { get { return "Util"; } }

        /// <summary>
        /// Invoke at Send priority blocks the calling thread until the UI thread has finished. Any
        /// exception from reading the properties or opening the window is logged and swallowed, so
        /// the page receives no error.
        /// </summary>
        public void showCommunityWindow(dynamic dic = null)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                new Action(() =>
                {
                    try
                    {
                        string title = cefWebCenter.instance.getProperty<string>(dic, "title");
                        string windowType = cefWebCenter.instance.getProperty<string>(dic, "windowtype");
                        string url = cefWebCenter.instance.getProperty<string>(dic, "url");

                        CommunityManager.CommunityInstance.ShowCommunityWindow(title, url, windowType);
                    }
                    catch (Exception e)
                    {
                        LogHelper.Quote.LogError("ShowCommunityWindow Error,Msg="+e.Message);

                    }
                }));
        }

        public void closePostWindowRightNow(dynamic dic = null)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                new Action(() =>
                {
                    // Hide keeps the post window object alive instead of closing it.
                    CommunityManager.CommunityInstance.PostWindow.Hide();
                }));
        }

        public void showReLoginWindow()
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                new Action(() =>
                {
                    try
                    {
                        DialogWindow loginWindow = new DialogWindow() { ContentText = "游客账户不支持发布，请先登录账户。" ,Title="登录账户",LeftButtonText="登录"};
                        loginWindow.Owner = System.Windows.Application.Current.MainWindow;
                        // The dialog is owned by the main window. Only a Yes result leads to the
                        // account change; any other outcome leaves the session as it is.
                        if (loginWindow.ShowDialog() == StandardDialogResult.Yes)
                        {
                            ConsoleEvent.InvokeChangeAccout();
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.Quote.LogError("showReLoginWindow Error,Msg=" + e.Message);

                    }
                }));
        }
        public void ReLoginAndShowSmsLogin(string showText)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                new Action(() =>
                {
                    try
                    {
                        DialogWindow loginWindow = new DialogWindow();
                        loginWindow.ContentText = showText;
                        loginWindow.Title = "请使用短信重新登录";
                        loginWindow.LeftButtonText = "去登录";

                        // When a post window exists, it becomes the owner and its Topmost is
                        // cleared so that a topmost owner cannot sit above the modal login dialog.
                        if (CommunityManager.CommunityInstance.PostWindow != null)
                        {
                            CommunityManager.CommunityInstance.PostWindow.Topmost = false;
                            loginWindow.Owner = CommunityManager.CommunityInstance.PostWindow;
                        }
                        else
                        {
                            loginWindow.Owner = System.Windows.Application.Current.MainWindow;
                        }

                        if (loginWindow.ShowDialog() == StandardDialogResult.Yes)
                        {
                            //游客短信方式标记
                            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReLoginAndShowSmsLogin.txt");
                            // Only the presence of the empty file in the application folder
                            // matters, and it is created just once. A failure to create it is
                            // logged without stopping the account change below.
                            if (!File.Exists(path))
                            {
                                try
                                {
                                    // File.Create returns an open stream. Disposing it at once
                                    // releases the handle and leaves a zero-length file.
                                    File.Create(path).Dispose();
                                }
                                catch (Exception ex)
                                {
                                    APMLogger.AddQuoteExceptionAndLocal(ex, "Util_cef_dispatch.ReLoginAndShowSmsLogin", "");
                                }
                            }
                            ConsoleEvent.InvokeChangeAccout();
                        }
                        // Restores Topmost after the dialog, whatever the answer. An exception
                        // earlier in the block skips this and leaves the post window non-topmost.
                        if (CommunityManager.CommunityInstance.PostWindow != null)
                        {
                            CommunityManager.CommunityInstance.PostWindow.Topmost = true;
                        }

                    }
                    catch (Exception e)
                    {
                        APMLogger.AddQuoteExceptionAndLocal(e, "Util_cef_dispatch.ReLoginAndShowSmsLogin", "");

                    }
                }));
        }
        public void openBindMobilePhoneNumberUrl()
        {
            ExplorerHelper.OpenHttp(HttpManager.GetReplaceUrl(UrlType.GlobalsettingBindTelephoneUrl));
        }
        public string getUserInfo()
        {
            // Blocks on the task's Result until the user info is ready. When no GetUserInfo
            // delegate is set, or the delegate yields null, the page gets an empty string.
            return AccountAnalyzeManager.Instance.GetUserInfo?.Invoke().Result ?? "";
        }
        public void showAuthWindow()
        {
            // InvokeAsync queues the call and returns at once, so the page is not held while the
            // auth window opens. A null delegate makes the call a no-op.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                AccountAnalyzeManager.Instance.ShowAuthWindow?.Invoke();
            });
        }
        public void reStartCalculate(dynamic dic = null)
        {
            // The dates are read on the calling thread before the work is queued, so the lambda
            // captures plain strings rather than the dynamic argument.
            string startdate = cefWebCenter.instance.getProperty<string>(dic, "startdate");
            string enddate = cefWebCenter.instance.getProperty<string>(dic, "enddate");

            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                AccountAnalyzeManager.Instance.ReStartCalculate?.Invoke(startdate, enddate);
            });
        }

        /// <summary>
        /// 展示交易详情
        /// </summary>
        /// <param name="dic"></param>
        public void showTradeDetailWindow(dynamic dic = null)
        {
            string url = cefWebCenter.instance.getProperty<string>(dic, "url");
            // needopen is read as a bool and, together with the url, is passed unchanged to the
            // handler on the UI thread.
            bool needopen = cefWebCenter.instance.getProperty<bool>(dic, "needopen");
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                AccountAnalyzeManager.Instance.ShowTradeDetailWindow?.Invoke(url, needopen);
            });
        }
        /// <summary>
        /// 退出账户分析界面
        /// </summary>
        public void exitAccountAnalyze()
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                AccountAnalyzeManager.Instance.ExitAccountAnalyze?.Invoke();
            });
        }

        /// <summary>
        /// 开始模拟交易
        /// </summary>
        /// <param name="dic"></param>
        public void openTradeMainWindow(dynamic dic = null)
        {
            // The company entry is read as a list of objects and passed whole to the trade handler
            // once the dispatcher runs the queued call.
            List<object> array = cefWebCenter.instance.GetArrayProperty(dic, "company");
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                TradeInvokeManager.Instance.OpenTradeMainWindow.Invoke(array);
            });
        }
        public async void getDrawLineConfigInfo(dynamic o = null)
        {
            // Builds the request source lazily. When either cached field is empty, the executable
            // version is fetched and joined to the product name with an underscore; for example,
            // product "X" and version "1.2.0" give "X_1.2.0".
            if (string.IsNullOrEmpty(_requestSource) || string.IsNullOrEmpty(_version))
            {
                _version = ApplicationHelper.GetExeVersion();
                if (string.IsNullOrEmpty(_version))
                {
                    _version = ApplicationHelper.GetExeVersion();
                }

                _requestSource = _productName + "_" + _version;
            }

            IJavascriptCallback success = cefWebCenter.instance.GetCallbackProperty(o, "success");
            // The callback runs only when the page supplied one that CefSharp has not disposed;
            // otherwise the method ends without answering.
            if (success != null && !success.IsDisposed)
            {
                // The literal builds {"requestSource":"_requestSource"}, and the placeholder text
                // is then replaced, so a source of "X_1.2.0" yields {"requestSource":"X_1.2.0"}.
                var result = "{\"" + "requestSource" + "\":\"_requestSource\"}";
                await success.ExecuteAsync(result.Replace("_requestSource", _requestSource));
            }

        }
    }
}
