/*
 * Runs the commands that pages in the embedded Chromium browser call on the host, and sends
 * results back through JavaScript callbacks. Most public methods read a "cefparams" value and a
 * "success" callback from the passed dictionary, act on the value, then fire the callback. One
 * numeric command logs in again with the stored credentials and swaps the shared current token.
 * Others open a web popup or a window for a URL on the UI thread, or report the executable
 * version. Two private helpers act on a numeric sid: one shows a prompt to guest users, the other
 * refreshes passport data and then publishes purchase events.
 */
using CefSharp;
using Weldalio.Core.Auth.V1;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.Sdk.WebIntegration
{
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// Only the id 30992 triggers a new login. Any other id skips straight to the callback.
        /// </summary>
        public async void sendCommand(dynamic dictionary = null)
        {
            var callback = (IJavascriptCallback)cefWebCenter.instance.getCallbackProperty(dictionary, "success");
            int id = cefWebCenter.instance.getProperty<int>(dictionary, "cefparams");
            if (id == 30992)
            {
                // This await returns only when login finishes, so the success callback below runs
                // after the token is replaced.
                try
                {
                // Task.Run moves the auth call off the calling thread. An exception thrown inside
                // it comes back out at this await and is caught below.
                await Task.Run(async () =>
                { 
                // The login replays the account, password and login mode kept in the current
                // token's info, so no new input is asked for.
                var token = await Weldalio.Core.AuthCenter.AuthAsync.Invoke(new AuthLoginTokenV1
                {
                    Account = NewProtocol.CurrentToken.Info.InputUserName,
                    AccountToken = NewProtocol.CurrentToken.Info.InputPassword,
                    LoginMode = NewProtocol.CurrentToken.Info.GetAuthRequestType()
                });
                // A login result that is not OK is dropped, so the old token stays, just as it
                // does when an exception is thrown.
                if(token.IsTokenOk())
                {
                        NewProtocol.CurrentToken = token;
                }
                });
                }
                catch (Exception)
                {
                    // A failed login leaves the current token in place.
                }
            }
            // The callback fires for every id, whether the login ran, failed or was skipped.
            if (callback != null && !callback.IsDisposed)
                await callback.ExecuteAsync();
        }

        private void OnNotifyShowGuestWindow(int sid)
        {
            // Only guest tokens go on to the prompt. Signed-in users get nothing.
            if (!NewProtocol.CurrentToken.IsGuest)
            {
                return;
            }
            string message = string.Empty;
            List<string> listText = new List<string>();
            // The sid picks the message and the words to highlight. An unknown sid gets the themed
            // greeting and an empty highlight list.
            switch (sid)
            {
                case 297:
                    message = "AI分时顶底在您注册登录后方可购买使用哦~";
                    listText.Add("AI分时顶底");
                    break;
                case 327:
                    message = "主力密码在您注册登录后方可购买使用哦~";
                    listText.Add("主力密码");
                    break;
                case 115:
                    message = "神奇电波在您注册登录后方可购买使用哦~";
                    listText.Add("神奇电波");
                    break;
                case 221:
                    message = "L2云端版在您注册登录后方可购买使用哦~";
                    listText.Add("L2云端版");
                    break;
                default:
                    message = Theme.Strings["Common.Greeting"];
                    break;
            }
            // The box is UI, so it is built on the application dispatcher. Invoke blocks the
            // caller until the delegate returns.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Helpers.ShowGuestUserMessageBox(518d, 516d, new GuestUserPushBox.MessageInfo
                {
                    Message = message,
                    HighLightTexts = listText,
                    HighLightForeground = Application.Current.TryFindResource(BrushKeys.DataRise) as Brush
                });
            }));
        }

        private async Task OnUpdatePassport(int sid)
        {
            // Events are published only after the passport refresh completes. sid 221 and any
            // other value only refresh.
            await NewProtocol.DataCenter.UpdatePassPort();
            switch (sid)
            {
                case 297:
                    AggregatorInstance.EventAggregator.GetEvent<AiTopBottomBuyEvent>().Publish();
                    break;
                case 327:
                    AggregatorInstance.EventAggregator.GetEvent<MainCapitalBuyEvent>().Publish();
                    break;
                case 115:
                    AggregatorInstance.EventAggregator.Publisher(new MagicWaveBuyEvent { IsOpen = true });
                    break;
            }
        }

		public void setHKLevel2Flag(dynamic dictionary = null)
		{
            var callback = (IJavascriptCallback)cefWebCenter.instance.getCallbackProperty(dictionary, "success");
			// Only a cefparams of 0 opens the popup. Any other value just fires the callback.
			if (cefWebCenter.instance.getProperty<int>(dictionary, "cefparams") == 0)
			{
                CefWinformBrowser csharpBrowser = null;
                WeldalioWindow Level2PopupView = null;
                var mainWindow = Application.Current.MainWindow as InstanceWindow;
                if (mainWindow != null)
                {
                    // The array lists the dispatch types the popup page is given for calling back
                    // into the host.
                    Level2PopupView = mainWindow.GetWebWindow("level2send", new DispatchType[]
                    {
                        DispatchType.WeldalioCef,
                        DispatchType.CefExternal,
                        DispatchType.Quote,
                        DispatchType.WindowOperation,
                        DispatchType.Cache,
                        DispatchType.external,
                        DispatchType.fileReader,
                        DispatchType.fileWriter,
                        DispatchType.Passport,
                        DispatchType.Util
                    });
                }
                if (Level2PopupView != null)
                {
                    csharpBrowser = Level2PopupView.Content as CefWinformBrowser;
                }
                // Each step is null-checked. If the main window is not an InstanceWindow, or the
                // window content is not a CefWinformBrowser, nothing is shown, but the callback
                // still runs.
                if (csharpBrowser != null)
                {
                    // The URL is set before the window is shown, so it opens on that page.
                    csharpBrowser.Url = "http://client.example/html/level2send/index.html";
                    Level2PopupView.EnableDragging(false);
                    Level2PopupView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    Level2PopupView.ShowPrimaryCompatible();
                }
            }
            if (callback != null && !callback.IsDisposed)
                callback.ExecuteAsync();
            
        }
        public void showWndByGlt(dynamic dictionary = null)
        {
            var version = AppHelpers.GetExeVersion();
            var callback = (IJavascriptCallback)cefWebCenter.instance.getCallbackProperty(dictionary, "success");
            string url = cefWebCenter.instance.getProperty<string>(dictionary, "cefparams");
            // BeginInvoke queues the window on the UI thread without waiting, so the callback
            // below may fire before the window appears.
            Application.Current.Dispatcher.BeginInvoke((Action)delegate ()
            {
                LGTInstance.get_instance().ShowLgtWindow(url);
            });
            if (callback != null && !callback.IsDisposed)
                callback.ExecuteAsync();
        }
        public async void getVer(dynamic dictionary = null)
        {
            string result = AppHelpers.GetExeVersion();
            var callback = (IJavascriptCallback)cefWebCenter.instance.getCallbackProperty(dictionary, "success");
            // The version string is passed as the callback's argument.
            if (callback != null && !callback.IsDisposed)
                await callback.ExecuteAsync(result);
            
        }
        public string getHxVer(dynamic dictionary = null)
        {
            // This fixed string is the method's return value in every case. The real executable
            // version goes back only through CallSuccess.
            String result = "E028.80.90.0000";

            // Null input, or input that is not a string-keyed dictionary, returns the fixed string
            // and calls no callback.
            if (dictionary == null)
            {
                return result;
            }

            IDictionary<string, object> param = dictionary as IDictionary<string, object>;
            if (param == null)
            {
                return result;
            }

            try
            {
                cefWebCenter.CallSuccess(param, AppHelpers.GetExeVersion());
            }
            catch (Exception e)
            {
                // If the success call throws, its message is sent to the page's error callback,
                // and the fixed string is still returned.
                cefWebCenter.CallError(param, e.Message);
            }
            return result;
        }
    }

}
