/*
 * Hosts a local HTML trading front end in embedded browser windows and passes host events into it
 * as JavaScript calls. OpenTrade creates or re-shows a single main trading window on demand, and
 * closing it clears the window and its browser. While it is shown, focus-security changes are
 * forwarded through CallCEFFunction. OpenQuickTrade fetches a realtime quote, picks one field's
 * price and opens a separate quick-order window whose URL carries the security, price and
 * direction. The JavaScript helpers only target the main browser, and they return silently until
 * it is fully initialized.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;
using ZenveFen.NET.SDK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Product.B2B
{
    class WebTradeService : IBrowserService
    {
         /// <summary>
         /// Main trading window and its browser; both stay null until OpenTrade and are reset to
         /// null when the window closes.
         /// </summary>
         WeldalioWindow weldalioWindow { get; set; }

        CefWinformBrowser _cefWinformBrowser { get; set; }

        /// <summary>
        /// Quick-order window and browser, kept apart from the main pair so both can be open at
        /// once.
        /// </summary>
        WeldalioWindow _quickWeldalioWindow { get; set; }

        CefWinformBrowser _quickCefWinformBrowser { get; set; }

        /// <summary>
        /// Invoked after the main trading window closes, following the unsubscribe and reset.
        /// </summary>
        public Action BrowserClosed { get; set; }

        /// <summary>
        /// Defaults to index.html in a transaction folder one level above the application base
        /// directory; the constructor may replace it.
        /// </summary>
        public string WebTradePath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\transaction\", "index.html");

        /// <summary>
        /// A transaction.txt beside the page replaces the default page path with its contents,
        /// trimmed of surrounding whitespace.
        /// </summary>
        public WebTradeService()
        {
            // The override file is read once at construction; later file changes have no effect on
            // this instance.
            string tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\transaction\", "transaction.txt");
            if (File.Exists(tempPath))
            {
                WebTradePath = File.ReadAllText(tempPath).Trim();
            }
        }

        public void OpenTrade()
        {
            // The browser is created even when the page file is missing; that case is only logged.
            if (_cefWinformBrowser == null)
            {
                if (!File.Exists(WebTradePath))
                {
                    Logger.Error($"未找到前端交易文件在： {WebTradePath}");
                }
                _cefWinformBrowser = new CefWinformBrowser(DispatchType.HxTransaction)
                {
                    EnableHttps = false,
                    Url = WebTradePath
                };
                _cefWinformBrowser.Background = Brushes.White;
            }
            if (weldalioWindow == null)
            {
                weldalioWindow = new WeldalioWindow();
                weldalioWindow.BorderThickness = new Thickness(2);
                weldalioWindow.Content = _cefWinformBrowser;
                weldalioWindow.Width = 950;
                weldalioWindow.Height = 700;
                weldalioWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                weldalioWindow.Owner = Application.Current.MainWindow;
                // Closing unsubscribes from focus-security changes and drops both references, so
                // the next OpenTrade builds a fresh window and browser.
                weldalioWindow.Closed += (sender, e) =>
                {
                    Helpers.FocusSecurityChanged -= Helpers_FocusSecurityChanged;
                    weldalioWindow = null;
                    _cefWinformBrowser = null;
                    BrowserClosed?.Invoke();
                };
            }

            // Re-subscribing by removing first keeps one handler attached across repeated
            // OpenTrade calls.
            if (weldalioWindow.IsActive == false)
            {
                Helpers.FocusSecurityChanged -= Helpers_FocusSecurityChanged;
                Helpers.FocusSecurityChanged += Helpers_FocusSecurityChanged;
                weldalioWindow.Show();
            }
            // Calling OpenTrade on a minimized window restores it.
            if (weldalioWindow.WindowState == WindowState.Minimized)
            {
                weldalioWindow.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// The buffer is wrapped in double quotes so the script receives it as a string argument;
        /// for example abc becomes OnNotification("abc").
        /// </summary>
        public void NotifyCEF(string buffer)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("\"");
            sb.Append(buffer);
            sb.Append("\"");
            CallCEFFunction("OnNotification", sb.ToString());
        }

        /// <summary>
        /// Quote fields requested for the quick-order security; OpenQuickTrade looks up the
        /// requested fieldId among these results.
        /// </summary>
        List<QuoteField> _requestList { get; } = new List<QuoteField>()
        {
            QuoteFields.buy_in,
            QuoteFields.bid_price_1,
            QuoteFields.bid_price_2,
            QuoteFields.bid_price_3,
            QuoteFields.bid_price_4,
            QuoteFields.bid_price_5,
            QuoteFields.bid_price_6,
            QuoteFields.bid_price_7,
            QuoteFields.bid_price_8,
            QuoteFields.bid_price_9,
            QuoteFields.bid_price_10,
            QuoteFields.bid_count,
            QuoteFields.bid_count_1,
            QuoteFields.bid_count_2,
            QuoteFields.bid_count_3,
            QuoteFields.bid_count_4,
            QuoteFields.bid_count_5,
            QuoteFields.bid_count_6,
            QuoteFields.bid_count_7,
            QuoteFields.bid_count_8,
            QuoteFields.bid_count_9,
            QuoteFields.bid_count_10,
            QuoteFields.buy_out,
            QuoteFields.upperlim,
            QuoteFields.ask_price_1,
            QuoteFields.ask_price_2,
            QuoteFields.ask_price_3,
            QuoteFields.ask_price_4,
            QuoteFields.ask_price_5,
            QuoteFields.ask_price_6,
            QuoteFields.ask_price_7,
            QuoteFields.ask_price_8,
            QuoteFields.ask_price_9,
            QuoteFields.ask_price_10,
            QuoteFields.ask_count,
            QuoteFields.ask_count_1,
            QuoteFields.ask_count_2,
            QuoteFields.ask_count_3,
            QuoteFields.ask_count_4,
            QuoteFields.ask_count_5,
            QuoteFields.ask_count_6,
            QuoteFields.ask_count_7,
            QuoteFields.ask_count_8,
            QuoteFields.ask_count_9,
            QuoteFields.ask_count_10,
            QuoteFields.lowerlim,
            QuoteFields.latest,
        };



        /// <summary>
        /// Modal: it blocks until the window closes, with the product's login window as owner.
        /// </summary>
        public void OpenVerifyWindow(string message, Func<string, Task> beginVerify, Func<Task> sendVerifyCode)
        {
            var wnd = new SmsVerificationWindow()
            {
                Owner = (Window)(Weldalio.Sdk.ModuleModel.ModuleHost.Product as B2BProduct).LoginWindow
            };
            wnd.SetMessage(message);
            wnd.HandleBeginVerify = beginVerify;
            wnd.HandleGetVerifyCode = sendVerifyCode;
            wnd.ShowDialog();
        }


        public async Task OpenQuickTrade(Security security, uint fieldId, bool isBuy)
        {
            RealtimeReplyDataWithCache replyData = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security>() { security }, _requestList));
            // Returns without opening anything when the reply has no entry for the requested
            // security.
            if (replyData.Data.Count <= 0 || replyData.Data.ContainsKey(security) == false)
            {
                return;
            }
            // The price is taken from the returned field whose FieldID equals fieldId, for example
            // one of the bid or ask price levels.
            var fieldValueKV = replyData.Data[security].FirstOrDefault(item => item.Key.FieldID == fieldId);
            fieldValueKV.Value.TryValueAsDouble(out double directionPrice);
            // Direction is "0" for buy and "1" for sell.
            var direction = isBuy ? "0" : "1";
            // Produces a URL such as index.html?func=/express&security=X&price=10.5&direction=0,
            // where X is the security's string form.
            string tradeUrl = string.Format(WebTradePath + "?func=/express&security=" + security + "&price=" + directionPrice + "&direction=" + direction);
            if (_quickCefWinformBrowser == null)
            {
                _quickCefWinformBrowser = new CefWinformBrowser(DispatchType.HxTransaction)
                {
                    EnableHttps = false,
                    Url = tradeUrl
                };
                _quickCefWinformBrowser.Background = Brushes.White;
            }
            if (_quickWeldalioWindow == null)
            {
                _quickWeldalioWindow = new WeldalioWindow();
                _quickWeldalioWindow.HideMaxAndMinBtn();
                _quickWeldalioWindow.BorderThickness = new Thickness(2);
                _quickWeldalioWindow.Content = _quickCefWinformBrowser;
                _quickWeldalioWindow.Width = 950;
                _quickWeldalioWindow.Height = 700;
                _quickWeldalioWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _quickWeldalioWindow.Owner = Application.Current.MainWindow;
                // Closing clears both the window and its browser, so the next call builds fresh
                // ones.
                _quickWeldalioWindow.Closed += (sender, e) =>
                {
                    _quickWeldalioWindow = null;
                    _quickCefWinformBrowser = null;
                };
            }

            // The new URL is applied only when the window is not active; an active quick window
            // keeps the page it already shows.
            if (_quickWeldalioWindow.IsActive == false)
            {
                _quickCefWinformBrowser.Url = tradeUrl;
                _quickWeldalioWindow.Show();
            }
            if (_quickWeldalioWindow.WindowState == WindowState.Minimized)
            {
                _quickWeldalioWindow.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Serializes a SecurityChanged notice holding the code and market as strings, then passes
        /// it to the page through OnHostNotification.
        /// </summary>
        public void SecurityChangedNotifyCEF(Security security)
        {
            NotificationData data = new NotificationData();
            data.Code = security.Code.ToString();
            data.Market = security.Market.ToString();

            HostNotificationData jsonData = new HostNotificationData()
            {
                Type = ZenveFen.NET.SDK.HostNoticationType.SecurityChanged,
                Data = data
            };
            string jsonStr = JsonSerializer.Serialize(jsonData);
            HostNotifyCEF(jsonStr);
        }

        private void Helpers_FocusSecurityChanged(Security code)
        {
            // Forwards the change only when it differs from Helpers._Security.
            if (Helpers._Security != code)
            {
                SecurityChangedNotifyCEF(code);
            }
        }

        private void HostNotifyCEF(string jsonStr)
        {
            // Single quotes make the JSON a string literal argument for the page function.
            StringBuilder sb = new StringBuilder();
            sb.Append("'");
            sb.Append(jsonStr);
            sb.Append("'");
            CallCEFFunction("OnHostNotification", sb.ToString());
        }

        /// <summary>
        /// Only the main trading browser is targeted. Each guard returns quietly, so calls made
        /// before the page is initialized or after the window closes are dropped.
        /// </summary>
        private void CallCEFFunction(string functionName, string param)
        {
            if (_cefWinformBrowser == null)
            {
                return;
            }
            var webBrowser = _cefWinformBrowser.webBrowser;
            if (webBrowser?.IsBrowserInitialized != true)
            {
                return;
            }
            var browser = webBrowser.GetBrowser();
            if (browser == null)
            {
                return;
            }
            var frame = browser.MainFrame;
            if (frame == null)
            {
                return;
            }
            try
            {
                // Runs the script in the main frame; a failure is logged and not rethrown to the
                // caller.
                frame.ExecuteJavaScriptAsync(functionName + "(" + param + ")", "about:blank", 1);
            }
            catch (Exception e)
            {
                Logger.Error("Blazer交易调用JavaScript异常" + e);
            }

        }

        public void OpenSSLManager()
        {

        }
    }
}
