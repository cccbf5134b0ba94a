/*
 * Handles buying and activating Level2 access. GetL2EnableConfigAsync reads an operation config
 * and sets three button flags. ActiveLevel2 either prompts a guest to log in again or builds a
 * purchase URL and shows it in a modal embedded-browser window. After that window closes, a
 * non-empty OrderID starts polling of the payment status, which ends in a notice, an optional
 * restart and the UpdateDayLeftsEventHandler event. Separate static members, guarded by an async
 * lock, record whether the index-futures Level2 activation check has already run.
 * DoFurtureLeftDaysInfo posts cookie-derived credentials to fetch remaining days.
 */
#region

using Weldalio.Api.Quotes;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Drawing = System.Drawing;

#endregion

namespace Weldalio.Common
{
    /// <summary>
    /// Plain property holder pairing an sid string with a long timestamp; it has no behavior of its
    /// own.
    /// </summary>
    public class productsItem
    {
        #region productsItem
        public string sid { get; set; }
        public long deadTimestamp { get; set; }
        #endregion
    }
    /// <summary>
    /// Instance state covers the three button flags and one browser control. OrderID, the
    /// activation flags, _hadRequested, the lock and the event are static, so they are shared by
    /// every instance.
    /// </summary>
    public class Level2OnlinePaymentService
    {
        #region Level2OnlinePaymentService
        /// <summary>
        /// Set only after the activation_required endpoint answers with code 0. Once it is true,
        /// GetLevel2SourceAsync returns at once for the rest of the process.
        /// </summary>
        private static bool _hadRequested;
        /// <summary>
        /// Serializes GetLevel2SourceAsync so that two concurrent callers cannot both send the
        /// platform request; the second caller re-checks the flags after acquiring the lock.
        /// </summary>
        private static readonly AsyncLock _asyncLock = new AsyncLock();
        /// <summary>
        /// A non-null value means this instance's purchase window is open, so ShowWebDialog
        /// navigates it instead of opening a second one. It is reset to null when that window
        /// closes or when opening it fails.
        /// </summary>
        private CefWinformBrowser cefWinform;
        public bool DLL2Enable { get; set; }
        public bool ZZL2Enable { get; set; }
        public bool GoldL2Enable { get; set; }
        /// <summary>
        /// Cleared every time a new purchase window opens. It is the first format argument of the
        /// pay-check URL, and a non-empty value after the window closes is what triggers status
        /// polling.
        /// </summary>
        public static string OrderID { get; set; }
        /// <summary>
        /// Raised after a successful payment and by ForceUpdateDaylefts.
        /// </summary>
        public static event Action UpdateDayLeftsEventHandler;
        /// <summary>
        /// Expects the config Url to be a comma list of key:value pairs, e.g. "DL:1, ZZ:0" sets
        /// DLL2Enable true and ZZL2Enable false, while GoldL2Enable keeps its current value. Any
        /// value other than "1" clears a flag. If the config is missing, IsAvailable is not 1 or
        /// the Url is empty, no flag changes. Exceptions are logged and not rethrown.
        /// </summary>
        public async Task GetL2EnableConfigAsync()
        {
            try
            {
                var bottomlevel2 = await OperationClass.Getinstance().GetOperationConfig("Level2ButtonEnable");//PC级底部按钮
                var url = bottomlevel2?.Url ?? null;
                if (bottomlevel2 != null && bottomlevel2.IsAvailable == 1 && !string.IsNullOrEmpty(url))
                {
                    var data = url.Split(',');
                    foreach (var item in data.ToList())
                    {
                        var urls = item.Split(':');
                        // A pair such as "DL:1:2" splits into three parts and is skipped, as is
                        // any key other than DL, ZZ or Gold.
                        if (urls.Length == 2)
                        {
                            if (urls[0].Trim() == "DL")
                            {
                                if (urls[1].Trim() == "1")
                                {
                                    DLL2Enable = true;
                                }
                                else
                                {
                                    DLL2Enable = false;
                                }
                            }
                            else if (urls[0].Trim() == "ZZ")
                            {
                                if (urls[1].Trim() == "1")
                                {
                                    ZZL2Enable = true;
                                }
                                else
                                {
                                    ZZL2Enable = false;
                                }
                            }
                            else if (urls[0].Trim() == "Gold")
                            {
                                if (urls[1].Trim() == "1")
                                {
                                    GoldL2Enable = true;
                                }
                                else
                                {
                                    GoldL2Enable = false;
                                }
                            }
                        }
                    }
                }

                var test = await OperationClass.Getinstance().GetOperationConfig("L2TestAddressEnable");//获取接口测试
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "Level2OnlinePaymentService.GetL2EnableConfigAsync", "获得L2按钮是否可用出错，错误:" + ex.ToString());
            }


        }
        /// <summary>
        /// Appends query pairs to the base URL returned for GetLevel2ChangeUrl. No separator is
        /// added before "url=", so that base string must already end where a parameter can follow.
        /// Values are appended as they are, without encoding. Example: sid "A", fromPanKou true,
        /// renew false gives base + "url=&lt;avatar&gt;&amp;sid=A&amp;source=PCpanKou&amp;renew=n".
        /// </summary>
        private string GetUrl(string sid, bool fromPanKou, bool renew)
        {
            try
            {
                var strBuilder = new StringBuilder(Jalsavan.Sdk.HttpManager.GetReplaceUrl(Jalsavan.Sdk.UrlType.GetLevel2ChangeUrl));
                // The url parameter carries the current token's UserAvatarUrl value.
                var cookieToken = Weldalio.Sdk.NewProtocol.CurrentToken.Info.UserAvatarUrl;
                strBuilder.Append("url=" + cookieToken);
                strBuilder.Append("&sid=" + sid);
                if (fromPanKou == true)
                {
                    strBuilder.Append("&source=" + "PCpanKou");
                }
                else
                {
                    strBuilder.Append("&source=" + "PCaddService");
                }
                if (renew == true)
                {
                    strBuilder.Append("&renew=" + "y");
                }
                else
                {
                    strBuilder.Append("&renew=" + "n");
                }

                var url = strBuilder.ToString();
                return url;
            }
            catch
            {
                throw;
            }
        }
        private void ShowWebDialog(string url, Window ownerWindow, bool loadHtmlFirst = false)
        {
            try
            {
                // Cleared first so that an order id left over from an earlier purchase window is
                // not polled again when this one closes.
                OrderID = "";
                // Only a fresh window reaches ShowDialog and the payment check. When a window is
                // already open, the else branch just navigates it and returns immediately.
                if (cefWinform == null)
                {
                    WeldalioWindow web_window = new WeldalioWindow();
                    web_window.EnableEscapeQuit();                 
                    cefWinform = new CefWinformBrowser(DispatchType.Continue, DispatchType.CallExternalBrowser)
                    {
                        Url = url,
                        Background = System.Windows.Media.Brushes.White
                    };
                    web_window.Content = cefWinform;
                    double Windowsheight = 700.0;
                    double Windowswifht = 1300.0;
                    // Size is taken from the work area of the monitor nearest the current
                    // foreground window, and that same handle supplies the DPI.
                    var hwnd = WinApi.GetForegroundWindow();
                    var monitor = WinApi.MonitorFromWindow(hwnd, WinApi.MONITOR.MONITOR_NEAREST);
                    var mi = new WinApi.MONITORINFO { cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.MONITORINFO)) };
                    WinApi.GetMonitorInfo(monitor, ref mi);
                    // Height is 88% of the work area's bottom coordinate. Width is 70% of the
                    // work-area width with a 1300 px floor, and both are then divided by the DPI
                    // factor. Example: a 1920x1040 work area at 144 dpi gives 1344/1.5 = 896 wide
                    // and 915.2/1.5 ≈ 610 high. The floor is applied before scaling, so at 150% it
                    // becomes about 867.
                    Windowsheight = (mi.rcWork.bottom) * 0.88;
                    Windowswifht = (mi.rcWork.right - mi.rcWork.left) * 0.7;
                    if (Windowswifht < 1300)
                    {
                        Windowswifht = 1300;
                    }
                    var factor = SystemDpiScaling(hwnd);
                    Windowswifht = Windowswifht / factor;
                    Windowsheight = Windowsheight / factor;
                    web_window.Height = Windowsheight;
                    web_window.Width = Windowswifht;
                    web_window.HideMInBtn();
                    web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    web_window.title = "Level2权限购买"; web_window.Title = "Level2权限购买";
                    web_window.Owner = ownerWindow;
                    // When set, the same string is also handed to loadHtml before the window is
                    // shown; ActiveLevel2 always passes false.
                    if (loadHtmlFirst)
                        cefWinform.loadHtml(url);

                    // Disposes the browser and clears the field so that the next ShowWebDialog
                    // call builds a new window instead of navigating a closed one.
                    web_window.Closed += (sender, e) =>
                    {
                        cefWinform?.CefDisposed();
                        cefWinform = null;
                        web_window = null;
                    };
                    // Blocks until the window closes. By the time it returns, the Closed handler
                    // has already run, so Web_window_Closed sees the final OrderID.
                    web_window.ShowDialog();
                    //支付成功则去查询iten接口支付结果
                    Web_window_Closed();
                }
                else
                {
                    cefWinform.nagevite(url);
                }
            }
            catch (Exception ex)
            {
                // On any failure the browser is disposed and the field is cleared so that a later
                // call starts over; the error is logged, not rethrown.
                cefWinform?.CefDisposed();
                cefWinform = null;
                APMLogger.AddQuoteExceptionAndLocal(ex, "Level2OnlinePaymentService.ShowWebDialog", "打开level2购买页面出错，错误:" + ex.ToString());
            }

        }
        /// <summary>
        /// Maps the window's horizontal DPI to a scale factor in steps of 24 dpi: 96 gives 1.0, 120
        /// gives 1.25, up to 288 giving 3.0. Any other value, such as 108, falls back to 1.0, which
        /// leaves sizes unscaled.
        /// </summary>
        private double SystemDpiScaling(IntPtr hwnd)
        {
            using (var graphics = Graphics.FromHwnd(hwnd))
            {
                var dpiX = graphics.DpiX;

                //当前缩放大小 兼容对应为100% 125% 150% 200% 250% 
                switch (dpiX)
                {
                    case 96: //100%
                        return 1.0;
                    case 120://125%
                        return 1.25;
                    case 144://150%
                        return 1.5;
                    case 168:
                        return 1.75;
                    case 192: //200%
                        return 2;
                    case 216:
                        return 2.25;
                    case 240://250%
                        return 2.5;
                    case 264:
                        return 2.75;
                    case 288:
                        return 3;
                    default:
                        return 1.0;
                }
            }
        }
        /// <summary>
        /// Runs on the UI thread after the modal window closes. With an empty OrderID it does
        /// nothing.
        /// </summary>
        private void Web_window_Closed()
        {
            //支付成功则去查询iten接口支付结果
            if (!string.IsNullOrEmpty(OrderID))
            {
                CheckOrderPaidSuccessedAsync();
            }
        }

        /// <summary>
        /// Gets the site cookie, forcing a fetch when none is cached. It pulls user and ticket out
        /// of it and formats the pay-check URL with OrderID, ticket and user as arguments 0, 1 and
        /// 2. Polling then starts with count 0.
        /// </summary>
        private async void CheckOrderPaidSuccessedAsync()
        {
            string cookie = Weldalio.Sdk.CookieManager.GetOfficialSiteCookie();
            if (string.IsNullOrEmpty(cookie))
            {
                cookie = await Weldalio.Sdk.CookieManager.ForceGetCookie();
            }
            var user = "";
            var ticket = "";
            // Splitting on ';', spaces and line breaks turns "user=u; ticket=t" into "user=u" and
            // "ticket=t". The text after the first '=' becomes the value, and a later duplicate
            // key overwrites an earlier one.
            string[] cookies = cookie.Split(new char[] { ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string c in cookies)
            {
                var temp = c.Split('=');
                var key = temp[0];
                if (key == "user")
                {
                    user = temp[1];
                }

                if (key == "ticket")
                {
                    ticket = temp[1];
                }
            }

            var url = string.Format(Jalsavan.Sdk.HttpManager.GetReplaceUrl(Jalsavan.Sdk.UrlType.GetLevel2PayCheckUrl), OrderID, ticket, user);
            GetPaidSuccessAsync(url, cookie, 0);
        }
        /// <summary>
        /// Status 1 shows the success flow, status 0 retries and any other status shows the failure
        /// notice. Recursion stops once count exceeds 5: calls run with count 0 through 5, so at
        /// most six requests go out about one second apart, and a status still pending after the
        /// last one ends silently. The GET runs outside the try, so only parsing and handling
        /// errors are logged here.
        /// </summary>
        private async void GetPaidSuccessAsync(string url, string cookie, int count)
        {
            string strHtml = await HttpHelper.HttpGetStringAsync(url, "application/x-www-form-urlencoded", 4000, null, null, cookie);
            try
            {
                var p = JsonHelper.GetJObjectByString(strHtml);
                var obj = p["data"]["status"];
                // A response with data but no status value shows the same failure notice as an
                // explicit failure.
                if (obj != null)
                {
                    var code = int.Parse(obj.ToString());
                    // 0——等待支付；1——支付成功；2——支付失败；
                    if (code == 1)
                    {
                        SuccessfulPayment();
                    }
                    else if (code == 0)
                    {
                        count++;
                        await Task.Delay(1000);
                        if (count <= 5)
                        {
                            GetPaidSuccessAsync(url, cookie, count);
                        }
                    }
                    else
                    {
                        ShowNotifiedWindow("购买失败\r\n您可稍后手动刷新权限，或与我们联系\r\n联系电话：400-000-0000", "Common.DialogOK","", false);
                    }
                }
                else
                {
                    ShowNotifiedWindow("购买失败\r\n您可稍后手动刷新权限，或与我们联系\r\n联系电话：400-000-0000", "Common.DialogOK", "", false);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "Level2OnlinePaymentService.GetPaidSuccessAsync", "查询订单支付成功请求出错，错误:" + ex.ToString());
            }
        }

        /// <summary>
        /// Asks the user to log in again. The left button restarts the application, while the right
        /// button only dismisses the notice. After the dialog, the day-count event is raised
        /// whichever button was pressed.
        /// </summary>
        private void SuccessfulPayment()
        {
            try
            {
                var result = ShowNotifiedWindow("恭喜您购买成功，请重新登录客户端更新权限", "Common.ReLogin", "Common.TryLater", true);
                if (result == Sdk.NotifyBox.NotifyBoxResultType.Left)
                {

                    System.Windows.Forms.Application.Restart();
                    System.Windows.Application.Current.Shutdown();
                    LoginManager.instance.SetAutoValue(false);
                }
                if (UpdateDayLeftsEventHandler != null)
                {
                    UpdateDayLeftsEventHandler();
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "Level2OnlinePaymentService.SuccessfulPayment", "Level2支付成功，刷新出错，错误:" + ex.ToString());
            }
        }

        /// <summary>
        /// An empty button key hides that button, and the title is always hidden. With
        /// showImageLabel the warning image is shown; otherwise the text is centered in a 256-wide
        /// box. The 310x150 dialog is modal over the main window. A null dialog result is reported
        /// as Cancel, otherwise the box's own result is returned.
        /// </summary>
        private Sdk.NotifyBox.NotifyBoxResultType ShowNotifiedWindow(string text, string leftButtonText, string rightButtonText, bool showImageLabel)
        {
            var notify = new NotifyBox(); //弹窗
            notify.Mode = Sdk.NotifyType.TwoButtons;
            notify.MessageContent.Text = text;
            if (!string.IsNullOrEmpty(leftButtonText))
            {
                notify.LeftButton.SetContentKey(leftButtonText);
            }
            else
            {
                notify.LeftButton.Visibility = Visibility.Collapsed;
            }
            if (!string.IsNullOrEmpty(rightButtonText))
            {
                notify.RightButton.SetContentKey(rightButtonText);
            }
            else
            {
                notify.RightButton.Visibility = Visibility.Collapsed;
            }
            notify.MessageTitle.Visibility = Visibility.Collapsed;

            if (showImageLabel)
            {
                var Image = notify.GetResImage(@"res/warning_normal.png");
                notify.ImageLabel.Content = Image;
            }
            else
            {
                notify.ImageLabel.Visibility = Visibility.Collapsed;
                notify.MessageContent.TextAlignment = TextAlignment.Center;
                notify.MessageContent.Width = 256;
            }

            if (notify.MakeNotifyWindow(notify, 310, 150, WindowStartupLocation.CenterScreen, Application.Current.MainWindow, "提示").ShowDialog() is var ndResult)
            {
                if (ndResult != null)
                {
                    return notify.NotifyBoxResult;
                }
            }
            return Sdk.NotifyBox.NotifyBoxResultType.Cancel;
        }

        #region  level2 按钮显示

        public static async Task GetLevel2SourceAsync()
        {
            // First check done without the lock so that the common case avoids waiting. It is
            // repeated inside the lock because another caller may have finished the request in
            // between.
            if (!Weldalio.Sdk.NewProtocol.CurrentToken.AuthPassport.IsIndexFutureLevel2 || HadActivated || _hadRequested)
            {
                return;
            }
            using (await _asyncLock.LockAsync())
            {
                if (HadActivated || _hadRequested)
                {
                    return;
                }
                try
                {
                    var cookie = Weldalio.Sdk.CookieManager.GetOfficialSiteCookie();
                    if (string.IsNullOrEmpty(cookie))
                    {
                        cookie = await Weldalio.Sdk.CookieManager.ForceGetCookie();
                    }
                    var getSource_message_url = "userid=" + Weldalio.Sdk.NewProtocol.CurrentToken.UserId;
                    var result = await HttpHelper.HttpPostStringAsync("https://authapp.quotes.example/ext/crm/cloud-software/productInfo/push/v1/judge_level2_platform",
                                       getSource_message_url, "application/x-www-form-urlencoded", 4000, null, null, cookie);
                    if (!string.IsNullOrEmpty(result))
                    {
                        var json = JObject.Parse(result);
                        var sourceToken = json["data"];
                        // A data value of 1 leads to the activation check. Any other integer means
                        // no activation is needed, so the flags are set and the activate event
                        // fires. Missing or non-numeric data changes nothing, so a later call
                        // sends the request again.
                        if (sourceToken != null && int.TryParse(sourceToken.ToString(), out var source))
                        {
                            if (source == 1)
                            {
                                await GetIndexLevel2Activated();
                            }
                            else
                            {
                                HadActivated = true;
                                NeedActivate = false;
                                Jalsavan.Sdk.ConsoleEvents.InvokeActivateIndexL2Event();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError("Request Level2 source error=" + ex);
                }
            }
        }

        /// <summary>
        /// Only code 0 updates state: _hadRequested becomes true and NeedActivate takes the boolean
        /// data. When no activation is needed, HadActivated is set and the event fires. A non-zero
        /// code leaves every flag unchanged so that a later GetLevel2SourceAsync call retries. A
        /// missing code or data field throws and is only logged.
        /// </summary>
        private static async Task GetIndexLevel2Activated()
        {
            try
            {
                //cookie
                var cookie = Weldalio.Sdk.CookieManager.GetOfficialSiteCookie();
                if (string.IsNullOrEmpty(cookie))
                {
                    cookie = await Weldalio.Sdk.CookieManager.ForceGetCookie();
                }
                var result = await HttpHelper.
                    HttpGetStringAsync("https://ftapi.quotes.example/futgwapi/api/account/cffe_level2/v1/activation_required",
                    "application/x-www-form-urlencoded", 4000, null, null, cookie);
                if (!string.IsNullOrEmpty(result))
                {
                    var json = JObject.Parse(result);
                    if ((int)json["code"] == 0)
                    {
                        _hadRequested = true;
                        NeedActivate = (bool)json["data"];
                        if (!NeedActivate)
                        {
                            HadActivated = true;
                            Jalsavan.Sdk.ConsoleEvents.InvokeActivateIndexL2Event();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("Request Level2 Is Need Activated error=" + ex);
            }
        }

        public static bool HadActivated { get; set; }

        public static bool NeedActivate { get; set; }

        /// <summary>
        /// Lets other code trigger a day-count refresh without a purchase; it does nothing when
        /// there are no subscribers.
        /// </summary>
        public static void ForceUpdateDaylefts()
        {
            UpdateDayLeftsEventHandler?.Invoke();
        }

        #endregion

        /// <summary>
        /// A guest gets a prompt, where OK restarts the application for a new login and Cancel does
        /// nothing. Otherwise the purchase URL is built and shown. This call blocks until the
        /// window closes whenever a new window is created.
        /// </summary>
        public void ActiveLevel2(string sid, bool fromPanKou, bool isRenew, Window ownerWindow)
        {

            if (Weldalio.Sdk.NewProtocol.CurrentToken.IsGuest)
            {
                var result = ShowNotifiedWindow("当前为游客账号，是否切换登录后购买？", "Common.DialogOK", "Common.DialogCancel", true);
                if (result == Sdk.NotifyBox.NotifyBoxResultType.Left)
                {
                    System.Windows.Forms.Application.Restart();
                    System.Windows.Application.Current.Shutdown();
                    LoginManager.instance.SetAutoValue(false);
                }
            }
            else
            {
                var url = GetUrl(sid, fromPanKou, isRenew);
                ShowWebDialog(url, ownerWindow, false);
            }
        }

        #region 获取各个天数上面的剩余时间信息

        /// <summary>
        /// 获取剩余天数
        /// </summary>
        /// <param name="sidlist"></param>
        /// <returns></returns>
        public async Task<Level2AuthenticationModel> DoFurtureLeftDaysInfo(string sidlist)
        {
            try
            {
                var url = Jalsavan.Sdk.HttpManager.GetReplaceUrl(Jalsavan.Sdk.UrlType.GetLevel2FurtureRefreshLeftDaysUrl);
                // operateSystem is filled with "3", which the inline comment marks as the PC
                // client, and forceUpdate is fixed as true in the template.
                var send_message_url = "user={0}&ticket={1}&userid={2}&sidList={3}&operateSystem={4}&forceUpdate=true";//3:pc客户端
                string cookie = Weldalio.Sdk.CookieManager.GetOfficialSiteCookie();
                if (string.IsNullOrEmpty(cookie))
                {
                    cookie = await Weldalio.Sdk.CookieManager.ForceGetCookie();
                }
                var user = "";
                var ticket = "";
                var userId = "";
                // Same cookie parsing as CheckOrderPaidSuccessedAsync, with userid also read. If a
                // key is absent, its value stays an empty string in the posted body.
                string[] cookies = cookie.Split(new char[] { ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string c in cookies)
                {
                    var temp = c.Split('=');
                    var key = temp[0];
                    if (key == "user")
                    {
                        user = temp[1];
                    }

                    if (key == "ticket")
                    {
                        ticket = temp[1];
                    }

                    if (key == "userid")
                    {
                        userId = temp[1];
                    }
                }
                // Example: user u, ticket t, userid 9 and sidlist "a,b" give
                // "user=u&ticket=t&userid=9&sidList=a,b&operateSystem=3&forceUpdate=true".
                var result_message = string.Format(send_message_url, user, ticket, userId, sidlist, "3", "false");

                var response = await HttpHelper.HttpPostStringAsync(url, result_message, "application/x-www-form-urlencoded", 4000, null, null, cookie);
                // A null response returns null. Unlike the other request methods, errors here
                // propagate to the caller instead of being logged.
                if (response != null)
                {
                    Level2AuthenticationModel result = JsonConvert.DeserializeObject<Level2AuthenticationModel>(response);
                    return result;
                }

                return null;
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #endregion
    }
}
