/*
 * Handles calls that web pages hosted in CefSharp make into the desktop client. Parameters arrive
 * as dictionaries or JSON elements, and results go back through cefWebCenter callbacks or a
 * JavaScript "success" callback. Most handlers move UI work onto the WPF dispatcher, either queued
 * with BeginInvoke or run synchronously with Invoke, and then create or reuse a WeldalioWindow
 * whose content is a CefWinformBrowser. The opened windows follow one lifecycle: the window title
 * tracks the page title through setTitleAction, and closing the window reactivates its owner and
 * disposes the browser. Other handlers report guest status and the web theme, forward script
 * problems to AdapterConfig, resize the hosting window, and pass a question to the sidebar
 * assistant.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.MarketData;
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.Sdk.WebIntegration
{
    partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// Decides guest status from the user name prefix, reports it to the page and also returns
        /// it to a native caller. The optional dictionary identifies the JavaScript callback to
        /// answer.
        /// </summary>
        public bool isGuestAccount(dynamic dictionary = null)
        {
            string user_name = NewProtocol.UserName;
            bool isGuest = false;
            // The name must be longer than the nine-character prefix, so a name that is exactly
            // "thsguest_" is not treated as a guest. "thsguest_abc" is treated as a guest.
            if (user_name.Length > 9)
            {
                if (user_name.Substring(0, 9) == "thsguest_")
                {
                    isGuest = true;
                }
                else
                {
                    isGuest = false;
                }
            }
            else
            {
                isGuest = false;
            }
            // For a dictionary argument, a failure inside CallSuccess is turned into a CallError
            // on the same callback data. Any other argument, including null, goes to CallSuccess
            // without that guard.
            if (dictionary is IDictionary<string, object> data_dic)
            {
                try
                {
                    cefWebCenter.CallSuccess(data_dic, isGuest);
                }
                catch (Exception e)
                {
                    cefWebCenter.CallError(data_dic, e.Message);
                }
            } else
            {
                cefWebCenter.CallSuccess(dictionary, isGuest);
            }
            return isGuest;
        }

        /// <summary>
        /// Only a System.Text.Json JsonElement is forwarded to AdapterConfig. Any other payload
        /// type is dropped without a reply.
        /// </summary>
        public void reportWebException( object response)
        {
            if (response is JsonElement jObject)
            {
                Singleton<AdapterConfig>.GetInstance().ReportWebException(jObject);
            }
        }


        /// <summary>
        /// Uses the same filter as reportWebException: only a JsonElement payload reaches
        /// AdapterConfig.
        /// </summary>
        public void reportUnsupportedJs(object response)
        {
            if (response is JsonElement jObject)
            {
                Singleton<AdapterConfig>.GetInstance().ReportUnsupportedJs(jObject);
            }
        }

        /// <summary>
        /// Opens the registration flow without checking the account. The lower-case
        /// showGuestRegisterDlg below does the same thing only for guest tokens.
        /// </summary>
        public void ShowGuestRegisterDlg(dynamic dictionary = null)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Helpers.wechart_reg();
            }));
        }

        /// <summary>
        /// The guest test here reads NewProtocol.CurrentToken.IsGuest, not the user-name prefix
        /// that isGuestAccount uses.
        /// </summary>
        public void showGuestRegisterDlg(dynamic dictionary = null)
        {

            if (NewProtocol.CurrentToken.IsGuest)
            {
                // The call is queued on the UI dispatcher because it can arrive on a CEF thread,
                // and Helpers.wechart_reg works with UI elements.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Helpers.wechart_reg();
                }));
            }

        }

        /// <summary>
        /// Queues LoadLastUrl on this dispatcher's own browser control. Nothing is reported back to
        /// the page.
        /// </summary>
        public async void GetBrowserLastUrl(dynamic dictionary = null)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.m_CefWinformBrowser.LoadLastUrl();
            }));
        }

        public void getSkinName(dynamic dictionary = null)
        {
            String skinValue = ThemeHelpers.GetWebTheme();
            
            // The theme is read before this check, but with no dictionary there is no callback to
            // answer, so the value is discarded.
            if (dictionary == null)
            {
                return;
            }
            try
            {
                cefWebCenter.CallSuccess(dictionary, skinValue);

            }
            catch (Exception e)
            {
                cefWebCenter.CallError(dictionary, e.Message);
            }
        }

        /// <summary>
        /// Opens the sidebar assistant and hands it a question. Both settings are written first,
        /// then the sidebar command runs with UpdateSetting and OpenAime set, and finally the
        /// browser-change command carries the question text.
        /// </summary>
        private void AIE01RobotQuestion(string  aimiQuestion)
        {
            personal_center.instance.SetValue("LeftSideBar/EnableTable", "true", true);
            personal_center.instance.SetValue("LeftSideBar/EnableQuotation", "true", true);

            LeftSideBarChangeEventArgs leftSideBarChangeEventArgs = new LeftSideBarChangeEventArgs();
            leftSideBarChangeEventArgs.UpdateSetting = true;
            leftSideBarChangeEventArgs.OpenAime = true;
            RoutedCommand leftSideCommand = ConsoleCommands.LeftSideBarChangeCommand.command;
            // Both routed commands target Application.Current.MainWindow, so they only take effect
            // when the main window handles them.
            leftSideCommand.Execute(leftSideBarChangeEventArgs, Application.Current.MainWindow);

            WebBrowserChangeEventArgs eventArgs = new WebBrowserChangeEventArgs();
            eventArgs.AimeQuestion = aimiQuestion;
            RoutedCommand myCommand = ConsoleCommands.WebBrowserChangeCommand.command;
            myCommand.Execute(eventArgs, Application.Current.MainWindow);
        }

        /// <summary>
        /// Opens a page in a new or shared window. Optional keys are "url", "success", "action",
        /// "height", "mode" and the key named by _width; width and height default to 950 by 700.
        /// Nothing happens unless "mode" is present. The mode value selects caption hiding, fixed
        /// web size, the assistant hand-off, or redirection to the shared adapter browser.
        /// </summary>
        public void openURL2(object dic)
        {
            try
            {
                string url = string.Empty;
                CefSharp.IJavascriptCallback success = null;
                string mode = string.Empty;
                string action = string.Empty;
                int newWindowWidth = 950;
                int newWindowHeight = 700;
                Logger.Info("进入openURL2成功！", true);
                if (dic is IDictionary<string, object> data_dic)
                {
                    if (data_dic.ContainsKey("url"))
                    {
                        url = data_dic["url"].ToString();
                    }
                    if (data_dic.ContainsKey("success"))
                        success = (data_dic["success"]) as CefSharp.IJavascriptCallback;
                    if (data_dic.ContainsKey("action"))
                        action = (data_dic["action"].ToString());

                    // Convert.ToInt32 throws on a non-numeric value. Such an error is caught below
                    // and reported to APM, and no window opens.
                    if (data_dic.ContainsKey(_width))
                        newWindowWidth = Convert.ToInt32(data_dic[_width]);
                    if (data_dic.ContainsKey("height"))
                        newWindowHeight = Convert.ToInt32(data_dic["height"]);


                    if (data_dic.ContainsKey("mode"))
                    {
                        mode = data_dic["mode"].ToString();
                        Logger.Info("进入openURL2成功！" + mode);

                        // This is queued at Send priority and runs later on the UI thread, so
                        // exceptions thrown inside it are not caught by this method's try block.
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, (Action)(() =>
                        {
                            WeldalioWindow web_window = new WeldalioWindow(shrink_title: true);
                            web_window.EnableEscapeQuit();
                            CefWinformBrowser cefWinform = new CefWinformBrowser
                            (
                                DispatchType.WeldalioCef,
                                DispatchType.Quote,
                                DispatchType.Util,
                                DispatchType.external
                            );
                            cefWinform.Url = url;
                            cefWinform.Background = Brushes.White;
                            // Modes "24" and "8" hide the caption bar. Mode "8" also falls into
                            // the next check, so it gets both behaviours.
                            if (mode == "24" || mode == "8")
                            {
                                web_window.HideCaptionBar();
                            }
                            if (mode == "8" || mode == "6")
                            {
                                Logger.Info(string.Format("openURL2  cefWinform.webBrowser！宽：{0}  高：{1}", cefWinform.webBrowser.Width, cefWinform.webBrowser.Height));
                                // For modes "8" and "6", isSetWebSize is set on the browser. The
                                // log line records the browser's current size at that moment.
                                cefWinform.isSetWebSize = true;
                            }
                            if (mode == "9")//舆情AI小助手
                            {
                                string questionKey = "question"; 
                                string aimiQuestion = "";
                                // The URL is decoded before matching, so an encoded path still
                                // yields a readable question. For example, ".../question/abc/next"
                                // gives "abc". A URL without "question/" leaves the question
                                // empty.
                                string decodedUrl = System.Web.HttpUtility.UrlDecode(url);
                                if (!string.IsNullOrEmpty(decodedUrl))
                                {
                                    Regex regex = new Regex($"{questionKey}/([^/]*)");//提取问题参数值
                                    Match match = regex.Match(decodedUrl);
                                    if (match.Success)
                                    {
                                        aimiQuestion = match.Groups[1].Value; 
                                    }
                                }
                                AIE01RobotQuestion(aimiQuestion);
                                // In mode 9 no window is shown. The browser and window built above
                                // are disposed and closed after the question is sent to the
                                // sidebar.
                                cefWinform.CefDisposed();
                                web_window.Close();
                                return;
                            }

 
                            web_window.Content = cefWinform;
                            web_window.Width = newWindowWidth;
                            web_window.Height = newWindowHeight;
                            // Mode "29", or a URL that AdapterConfig says to intercept, loads into
                            // the reusable "AdapterBrowser" window from the main window instead of
                            // the new window.
                            if (mode == "29"|| Singleton<AdapterConfig>.GetInstance().ShouldBeInterCept(url))
                            {

                                // This runs on the UI thread already, so Invoke executes
                                // immediately. It assumes the main window is an InstanceWindow.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    var window = Application.Current.MainWindow as InstanceWindow;
                                    var adapterBrowser = window.GetEnableBackWindow("AdapterBrowser",out CefWinformBrowser adapterBrowserCefWinformBrowser, new DispatchType[]
                                   {
                                    DispatchType.WeldalioCef,
                                    DispatchType.CefExternal,
                                    DispatchType.Quote,
                                    DispatchType.WindowOperation,
                                    DispatchType.external, });
                                    adapterBrowserCefWinformBrowser.Url = url;
                                    PrimaryNativeWindowDpi.ShowPrimaryCompatible(adapterBrowser);
                                });

                                // The new browser and window are discarded because the adapter
                                // browser now shows the URL.
                                cefWinform.CefDisposed();
                                web_window.Close();
                                return;
                            }
                            web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            // Page title changes are sent back to the dispatcher, and
                            // setTitleAction ignores them until the window is loaded.
                            cefWinform.webBrowser.TitleChanged += (sender, e) =>
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action<WeldalioWindow, string>(this.setTitleAction), web_window, e.Title.ToString());
                            };
                            // On close, the owner gets focus back and the browser is disposed. The
                            // captured locals are then cleared, so the handlers no longer keep
                            // them alive.
                            web_window.Closed += (sender3, e3) =>
                            {
                                web_window.Owner?.Activate();
                                cefWinform?.CefDisposed();
                                cefWinform = null;
                                web_window = null;
                            };
                            // Setting Topmost before showing and clearing it after activation
                            // brings the window to the front once without keeping it above other
                            // windows.
                            web_window.Topmost = true;
                            web_window.Owner = System.Windows.Application.Current.MainWindow;
                            PrimaryNativeWindowDpi.ShowPrimaryCompatible(web_window);
                            web_window.Activate();
                            web_window.Topmost = false;
                        }));

                        // This runs as soon as the window work is queued, not when the window is
                        // shown. It runs even when mode 9 or the adapter path closes the new
                        // window.
                        if (success != null && !success.IsDisposed)
                        {
                            success.ExecuteAsync();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are only reported to APM with this widget and method name. The page
                // receives no error callback.
                var statisticInfo = new WidgetStatisticInfo
                {
                    WidgetName = nameof(Util_cef_dispatch),
                    Business = nameof(openURL2),
                    Message = "Js"
                };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(statisticInfo, e);
            }
        }

        /// <summary>
        /// Resizes the window that hosts this dispatcher's browser. The default size is 300 by 490.
        /// "horizontal" and "vertical" choose which edge is anchored. The work runs synchronously
        /// on the UI thread.
        /// </summary>
        public void ResizeClientPopWnd(object dic)
        {
            int width = 300;
            int height = 490;
            int horizontal = 0;
            int vertical = 0;
            if (dic is IDictionary<string, object> data_dic)
            {
                Logger.Info(data_dic.ToString());
                if (data_dic.ContainsKey("width"))
                    width = Convert.ToInt32(data_dic["width"]);
                if (data_dic.ContainsKey("height"))
                    height = Convert.ToInt32(data_dic["height"]);
                if (data_dic.ContainsKey("horizontal"))
                    horizontal = Convert.ToInt32(data_dic["horizontal"].ToString());
                if (data_dic.ContainsKey("vertical"))
                    vertical = Convert.ToInt32(data_dic["vertical"].ToString());
                Logger.Info($"width:{width}, height:{height}, hroizontal:{horizontal}, vertical:{vertical}");
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                var window = Window.GetWindow(m_CefWinformBrowser);
                // If the browser is not inside a window, for example while it is being detached,
                // nothing is resized.
                if (window == null)
                    return;
                // The deltas are the target size minus the current size. They are positive when
                // the window grows.
                var plusWidth = width - window.ActualWidth;
                var plusHeight = height - window.ActualHeight;
                var left = window.Left;
                var top = window.Top;
                ResizeWindow(ref left, horizontal, plusWidth);
                // The position is clamped to 0 or more. The size is capped at the primary screen
                // size, with 24 pixels of height reserved as the existing comment notes.
                window.Left = Math.Max(0, left);
                window.Width = Math.Min(width, SystemParameters.PrimaryScreenWidth);
                ResizeWindow(ref top, vertical, plusHeight);
                window.Top = Math.Max(0, top);
                window.Height = Math.Min(height, SystemParameters.PrimaryScreenHeight - 24/* 减去任务栏的高度 */);
            });
        }

        /// <summary>
        /// Moves one edge coordinate by a size delta. For example, take a 200-wide window at Left
        /// 100 and a target width of 300, so changeLength is 100. Flag 0 gives 200, flag 1 gives 0,
        /// and any other flag gives 50.
        /// </summary>
        private void ResizeWindow(ref double start, int flag, double changeLength)
        {
            if (flag == 0)
            {
                start += changeLength;
            }
            else if (flag == 1)
            {
                start -= changeLength;
            }
            else
            {
                start -= changeLength / 2;
            }
        }

        /// <summary>
        /// Opens or reuses a popup keyed by "businessid", which defaults to "OpenClientPopWnd". It
        /// reads "url", "width", "height", "title" and "success", and the size defaults to 950 by
        /// 700. Reuse means repeated calls with the same id bring back one window instead of
        /// creating more.
        /// </summary>
        public void OpenClientPopWnd(object dic)
        {
            try
            {
                Logger.Info("进入OpenClientPopWnd成功！", true);
                string url = string.Empty;
                CefSharp.IJavascriptCallback success = null;
                string mode = string.Empty;
                string action = string.Empty;
                int newWindowWidth = 950;
                int newWindowHeight = 700;
                string title = "";

                if (dic is IDictionary<string, object> data_dic)
                {
                    if (data_dic.ContainsKey("url"))
                    {
                        url = data_dic["url"].ToString();
                    }

                    if (data_dic.ContainsKey("width"))
                        newWindowWidth = Convert.ToInt32(data_dic["width"]);
                    if (data_dic.ContainsKey("height"))
                        newWindowHeight = Convert.ToInt32(data_dic["height"]);
                    if (data_dic.ContainsKey("title"))
                        title = Convert.ToString(data_dic["title"]);
                    if (data_dic.ContainsKey("success"))
                        success = (data_dic["success"]) as CefSharp.IJavascriptCallback;
                    string businessID = string.Empty;
                    if (data_dic.ContainsKey("businessid"))
                        businessID = data_dic["businessid"].ToString();
                    if (string.IsNullOrEmpty(businessID))
                    { businessID = "OpenClientPopWnd"; }

                    Logger.Info("OpenClientPopWnd解析数据成功！地址：" + url);

                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, (Action)(() =>
                    {
                        var window = System.Windows.Application.Current.MainWindow as InstanceWindow;
                        // GetWebWindow returns the window for this id with its browser as Content.
                        // With the same id, later calls get the existing window back.
                        var webWindow = window?.GetWebWindow(businessID,
                            new DispatchType[]
                            {
                                DispatchType.WeldalioCef,
                                DispatchType.Quote,
                                DispatchType.Util,
                                DispatchType.external
                            });
                        var cefWinform = webWindow?.Content as CefWinformBrowser;
                        // Setting Url only when it differs keeps a reused popup from reloading a
                        // page it is already showing.
                        if (cefWinform != null && cefWinform.Url != url)
                        {
                            cefWinform.Url = url;
                        }
                        // The title argument is applied only for this business id. For other
                        // popups the title comes from the page title handler.
                        if (businessID == "pcweb-lgt-appeal")
                        {
                            //此弹窗需要调整宽高比例，宽和高分别增加 8 px, 12px
                            newWindowWidth = newWindowWidth + 8;
                            newWindowHeight = newWindowHeight + 12;
                            webWindow.SetTitleContent(title);
                        }

                        webWindow.Width = newWindowWidth;
                        webWindow.Height = newWindowHeight;

                        // Handlers are attached only before the window first loads, so a reused,
                        // already loaded popup does not get a second set of title and close
                        // handlers.
                        if (!webWindow.IsLoaded)
                        {
                        cefWinform.webBrowser.TitleChanged += (sender, e) =>
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action<WeldalioWindow, string>(this.setTitleAction), webWindow, e.Title.ToString());
                        };
                        webWindow.Closed += (sender3, e3) =>
                        {
                            webWindow.Owner?.Activate();
                            cefWinform?.CefDisposed();
                            // Closing also clears the shared _cefWinform field, along with the
                            // captured locals.
                            _cefWinform = null;
                            cefWinform = null;
                            webWindow = null;
                        };
                        }

                        // Each call shows the window again, restores it from minimized, centers it
                        // and activates it, even when it is reused.
                        PrimaryNativeWindowDpi.ShowPrimaryCompatible(webWindow);
                        webWindow.WindowState = WindowState.Normal;
                        webWindow.CenterScreen();
                        webWindow.Activate();
                    }));

                    // As in openURL2, the success callback fires once the UI work is queued. It
                    // does not wait for the popup to appear.
                    if (success != null && !success.IsDisposed)
                    {
                        success.ExecuteAsync();
                    }

                }
            }
            catch (Exception ex)
            {
                var statisticInfo = new WidgetStatisticInfo
                {
                    WidgetName = nameof(Util_cef_dispatch),
                    Business = nameof(OpenClientPopWnd)
                };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(statisticInfo, ex);
            }
        }

        /// <summary>
        /// 更新窗体标题栏
        /// </summary>
        /// <param name="web_window"></param>
        /// <param name="title"></param>
        public void setTitleAction(WeldalioWindow web_window, string title)
        {
            // Titles are applied only to a loaded window, so title events that arrive before
            // loading, or with an empty title, are ignored.
            if (web_window == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(title) && web_window.IsLoaded)
            {
                // The limited title is written both to the custom title bar content and to
                // Window.Title, so the two stay in step.
                title = title.get_limited_title();
                web_window.SetTitleContent(title);
                web_window.Title = title;
            }
        }


        /// <summary>
        /// 打开Url页面
        /// </summary>
        /// <param name="dic"></param>
        public void openURL(dynamic dic = null)
        {
            // The "cefparams" array supplies the URL at index 0 and a mode at index 1. It is
            // passed to the delegate as its argument.
            List<object> urlArr = cefWebCenter.get_instance().getArrayProperty(dic, "cefparams"); //转为list
            Application.Current?.Dispatcher?.Invoke(DispatcherPriority.Send, (Action<List<object>>)(arr =>
            {
                string url = arr[0].ToString();
                // Equals(0) is true only for a boxed int zero. Any other value opens the in-app
                // window instead of the system browser.
                if (arr[1].Equals(0))
                    ExplorerHelper.OpenHttp(url);
                else
                {
                    WeldalioWindow web_window = new WeldalioWindow(shrink_title: true);
                    web_window.EnableEscapeQuit();
                    CefWinformBrowser cefWinform = new CefWinformBrowser
                    (
                      DispatchType.WeldalioCef,
                      DispatchType.Quote,
                      DispatchType.Util,
                      DispatchType.external
                    );
                    cefWinform.Url = url;
                    cefWinform.Background = Brushes.White;
                    web_window.Content = cefWinform;
                    web_window.Width = 950;
                    web_window.Height = 700;
                    web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // The owner is the nearest WeldalioWindow above this dispatcher's own browser,
                    // not the main window as in openURL2. The new window therefore reactivates
                    // that window when it closes.
                    web_window.Owner = m_CefWinformBrowser.GetNearestLogicalParentWithType<WeldalioWindow>();
                    cefWinform.webBrowser.TitleChanged += (sender, e) =>
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action<WeldalioWindow, string>(this.setTitleAction), web_window, e.Title);
                    };

                    web_window.Closed += (sender3, e3) =>
                    {
                        web_window.Owner?.Activate();
                        cefWinform?.CefDisposed();
                        cefWinform = null;
                        web_window = null;
                    };
                    web_window.Topmost = true;
                    PrimaryNativeWindowDpi.ShowPrimaryCompatible(web_window);
                    web_window.Activate();
                    web_window.Topmost = false;
                }
            }), urlArr);
        }

        /// <summary>
        /// Native overload that opens the URL in a fixed 950 by 700 in-app window. It runs
        /// synchronously on the UI thread and uses the same title and close handling as the
        /// dictionary version.
        /// </summary>
        public void openURL(string url, int mode)
        {
            Application.Current?.Dispatcher?.Invoke(DispatcherPriority.Send, (Action)(() =>
                {
                    WeldalioWindow web_window = new WeldalioWindow(shrink_title: true);
                    web_window.EnableEscapeQuit();
                    CefWinformBrowser cefWinform = new CefWinformBrowser
                    (
                        DispatchType.WeldalioCef,
                        DispatchType.Quote,
                        DispatchType.Util,
                        DispatchType.external
                    );
                    cefWinform.Url = url;
                    cefWinform.Background = Brushes.White;
                    web_window.Content = cefWinform;
                    web_window.Width = 950;
                    web_window.Height = 700;
                    web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    web_window.Owner = m_CefWinformBrowser.GetNearestLogicalParentWithType<WeldalioWindow>();
                    cefWinform.webBrowser.TitleChanged += (sender, e) =>
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action<WeldalioWindow, string>(this.setTitleAction), web_window, e.Title);
                    };

                    web_window.Closed += (sender3, e3) =>
                    {
                        web_window.Owner?.Activate();
                        cefWinform?.CefDisposed();
                        cefWinform = null;
                        web_window = null;
                    };
                    web_window.Topmost = true;
                    PrimaryNativeWindowDpi.ShowPrimaryCompatible(web_window);
                    web_window.Activate();
                    web_window.Topmost = false;
                }
            ));
        }

        /// <summary>
        /// Asks BlockStockManager.current whether a block with this block's id exists.
        /// </summary>
        private bool IsHasBlock(Block block)
        {
            return BlockStockManager.current.IsBlockExsis(block.id);
        }

    }
}
