/*
 * Handles CME market data permissions for the signed-in user, using HTTP calls made with the
 * official-site cookie. It asks whether the free trial has been used, builds the page address for
 * claiming or renewing access, and fetches per-market expiry times into two dictionaries.
 * GetLeftDays and GetDueTime read those dictionaries by market, through the market-to-sid table.
 * After a payment, OrderID is set and VerifyOrderStatus polls the order status a few times,
 * showing the outcome in a dialog on the UI dispatcher. Instance is a lazily created process-wide
 * singleton, so every caller shares the cached expiry data.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Auth;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Helpers;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Newtonsoft.Json;
using JsonHelper = Weldalio.Util.JsonHelper;

namespace Weldalio.Sdk.CMEBusiness
{
    public class CMEAccess
    {
        private static readonly object _lock = new object();
        private static CMEAccess _instance;

        /// <summary>
        /// Double-checked locking: the lock is taken only while _instance is still null, and the
        /// second check stops two racing threads from both constructing it.
        /// </summary>
        public static CMEAccess Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new CMEAccess();
                        }
                    }
                }
                return _instance;
            }
        }

        public readonly Dictionary<Market, string> CME_DUE_CONFIGKEY_DIC = new()
        {
            {Markets.UMEF, "CME/CME_DUE_TIPS" },
            {Markets.UCTF, "CME/CBOT_DUE_TIPS" },
            {Markets.UNXF, "CME/NYMEX_DUE_TIPS" },
            {Markets.UCXF, "CME/COMEX_DUE_TIPS" },
        };

        public readonly Dictionary<Market, string> CME_DUE_TIME_CONFIGKEY_DIC = new()
        {
            {Markets.UMEF, "CME/CME_DUE_TIME_TIPS" },
            {Markets.UCTF, "CME/CBOT_DUE_TIME_TIPS" },
            {Markets.UNXF, "CME/NYMEX_DUE_TIME_TIPS" },
            {Markets.UCXF, "CME/COMEX_DUE_TIME_TIPS" },
        };

        public readonly Dictionary<Market, string> CME_LEFT7DAYS_CONFIGKEY_DIC = new()
        {
            {Markets.UMEF, "CME/CME_LEFT7DAYS" },
            {Markets.UCTF, "CME/CBOT_LEFT7DAYS" },
            {Markets.UNXF, "CME/NYMEX_LEFT7DAYS" },
            {Markets.UCXF, "CME/COMEX_LEFT7DAYS" },
        };

        /// <summary>
        /// Keyed by sid, and filled only by UpdateCMELeftTime. The value is fractional days from
        /// the server's current time to expiry, and it is negative once the date has passed.
        /// </summary>
        private readonly Dictionary<string, double> CME_PERMISSION_LEFTDAYS_DIC = new();
        /// <summary>
        /// Keyed by sid. The value is the raw server expiry timestamp in milliseconds.
        /// </summary>
        private readonly Dictionary<string, long> CME_PERMISSION_DUETIME_DIC = new();

        /// <summary>
        /// Links each of the four markets to the service id used in page addresses and in the
        /// expiry response. A market missing here gets no expiry data and no renewal page.
        /// </summary>
        public readonly Dictionary<Market, string> CME_MARKET_TO_SID = new()
        {
            {Markets.UCTF, "501" },
            {Markets.UNXF, "503" },
            {Markets.UCXF, "502" },
            {Markets.UMEF, "500" }
        };
        private readonly string CME_TRIALED_URL = "https://ftapi.futures.example/futgwapi/api/account/vas/v2/cme/trial/is_trialed";
        private readonly string CME_PERMISSION_RECEIVE_URL = "https://fupage.futures.example/small-payment/cme-pc-introduce.html?";
        private readonly string CME_PERMISSION_LEFTDAY_URL = "https://ftapi.futures.example/futgwapi/api/account/v1/valueaddedservice/authenticate";
        private readonly string CME_ORDER_VERIFY_URL = "https://pay.futures.example/unifiedorder/index.php?op=queryOrderStatus";

        private CMEAccess()
        {

        }
        /// <summary>
        /// An empty reply or a non-zero code gives Error. With code 0, Data true maps to Untrialed
        /// and false maps to Trialed.
        /// </summary>
        public async Task<CMETrialType> IsTrialedFreeCMEAccessAsync()
        {
            var result = CMETrialType.Error;
            var resultStr = await Globals.HttpGetStringAsync(CME_TRIALED_URL, CookieManager.GetOfficialSiteCookie());
            if (string.IsNullOrEmpty(resultStr))
            {
                return result;
            }
            var response = JsonHelper.DeserializeObjectByString<CMETrialResponse>(resultStr);
            if (response.Code == 0)
            {
                result = response.Data ? CMETrialType.Untrialed : CMETrialType.Trialed;
            }
            return result;
        }

        /// <summary>
        /// The base address already ends in "?", so the first parameter follows it directly. The
        /// theme is "white" only for ThemeLight, and any other theme gives "grey". The renew flag
        /// is added only when renewing.
        /// </summary>
        public string GetCMEReceiveUrl(bool renew, string source, string sid)
        {
            var url = new StringBuilder(this.CME_PERMISSION_RECEIVE_URL);
            url.Append("url=").Append(NewProtocol.CurrentToken.Info.GetUserAvatarUrl());
            url.Append("&source=").Append(source);
            url.Append("&sid=").Append(sid);
            url.Append("&theme=").Append(Theme.LastThemeName.Equals("ThemeLight") ? "white" : "grey");
            if (renew)
            {
                url.Append("&renew=").Append('y');
            }
            url.Append("&purchaseSource=500500");
            return url.ToString();
        }

        /// <summary>
        /// Checks the four realtime permissions in a fixed order and returns the sid of the first
        /// one the user lacks: COMEX 502, CBOT 501, NYMEX 503, then CME 500. For example, a user
        /// with COMEX but not CBOT gets "501". It returns an empty string when all four are held.
        /// </summary>
        public static string GetSid()
        {
            if (!NewProtocol.CurrentToken.AuthPassport.IsCOMEXRealtime())
            {
                return "502";
            }
            if (!NewProtocol.CurrentToken.AuthPassport.IsCBOTRealtime())
            {
                return "501";
            }
            if (!NewProtocol.CurrentToken.AuthPassport.IsNYMEXRealtime())
            {
                return "503";
            }
            if (!NewProtocol.CurrentToken.AuthPassport.IsCMERealtime())
            {
                return "500";
            }
            return "";
        }

        /// <summary>
        /// Both caches are cleared before the request. A failed or empty reply leaves them empty,
        /// and the getters then return null or "".
        /// </summary>
        public async Task UpdateCMELeftTime()
        {
            this.CME_PERMISSION_LEFTDAYS_DIC.Clear();
            this.CME_PERMISSION_DUETIME_DIC.Clear();
            var response = await this.RequestCMELeftDay();
            if (response?.Data != null)
            {
                // Server timestamps are in milliseconds and are divided by 1000 to get the seconds
                // the helper converts. Expiry is measured against the server's clock, not the
                // local one.
                var nowData = WeldalioHelper.UnixTimeStampToDateTime(response.Data.CurrentTimestamp / 1000);
                if (response.Data.Products != null)
                {
                    foreach (var product in response.Data.Products)
                    {
                        // Products with a zero or negative timestamp are skipped, so those sids
                        // read as unknown.
                        if (product.DeadTimestamp > 0)
                        {
                            // Example: an expiry 60 hours after the server's current time stores
                            // 2.5.
                            this.CME_PERMISSION_LEFTDAYS_DIC[product.Sid] = (WeldalioHelper.UnixTimeStampToDateTime(product.DeadTimestamp / 1000) - nowData).TotalDays;
                            this.CME_PERMISSION_DUETIME_DIC[product.Sid] = product.DeadTimestamp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the market has no sid or no expiry has been loaded for it.
        /// </summary>
        public double? GetLeftDays(Market market)
        {
            if (this.CME_MARKET_TO_SID.TryGetValue(market, out var sid) && this.CME_PERMISSION_LEFTDAYS_DIC.TryGetValue(sid, out var v))
            {
                return v;
            }
            return null;
        }



        /// <summary>
        /// Gives the millisecond expiry timestamp as text, or an empty string when unknown.
        /// </summary>
        public string GetDueTime(Market market)
        {
            if (this.CME_MARKET_TO_SID.TryGetValue(market, out var sid) && this.CME_PERMISSION_DUETIME_DIC.TryGetValue(sid, out var v))
            {
                return v.ToString();
            }
            return "";
        }
        private async Task<CMELeftDayResponse> RequestCMELeftDay()
        {
            var user = "";
            var ticket = "";
            // The cookie header is split on separators into name=value tokens. The user and ticket
            // values are picked out to send as form fields.
            var cookieStrs = CookieManager.GetOfficialSiteCookie().Split(new char[] { ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var cookieStr in cookieStrs)
            {
                var str = cookieStr.Split('=');
                if (str[0] == "user")
                {
                    // The user value is URL-decoded here before it goes into the form body, which
                    // encodes it again.
                    user = WebUtility.UrlDecode(str[1]);
                }
                else if (str[0] == "ticket")
                {
                    ticket = str[1];
                }
            }
            var param = new Dictionary<string, string>
            {
                {"user" ,user },
                {"ticket", ticket },
                {"userid" ,NewProtocol.CurrentToken.Info.UserID },
                {"sidList" ,"500,501,502,503" },
                {"operateSystem",3.ToString() },
                {"forceUpdate", "false" }
            };
            var content = new FormUrlEncodedContent(param);
            using var response = await Globals.HttpPostAsync(this.CME_PERMISSION_LEFTDAY_URL, content);
            return JsonHelper.DeserializeObjectByString<CMELeftDayResponse>(await response.Content.ReadAsStringAsync());
        }
        public string OrderID { get; set; }
        /// <summary>
        /// The id is read and cleared before verifying, so each id set is checked once even if this
        /// is called again. The work runs on the thread pool.
        /// </summary>
        public void VerifyOrderStatus()
        {
            Task.Run(() =>
            {
                if (!string.IsNullOrEmpty(this.OrderID))
                {
                    var orderId = this.OrderID;
                    this.OrderID = string.Empty;
                    DoVerifyOrderId(GetVerifyOrderUrl(orderId), 1);
                }
            });
        }

        private string GetVerifyOrderUrl(string orderId)
        {
            var user = "";
            var ticket = "";
            var cookieStrs = CookieManager.GetOfficialSiteCookie().Split(new char[] { ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var cookieStr in cookieStrs)
            {
                var str = cookieStr.Split('=');
                if (str[0] == "user")
                {
                    // Unlike RequestCMELeftDay, the raw cookie value is placed in the query string
                    // here.
                    user = str[1];
                }
                else if (str[0] == "ticket")
                {
                    ticket = str[1];
                }
            }
            return $"{this.CME_ORDER_VERIFY_URL}&orderid={orderId}&cookie_ticket={ticket}&cookie_user={user}";
        }

        /// <summary>
        /// Polls the order status. Status 1 offers a restart, status 0 waits a second and polls
        /// again, and anything else, or no data, shows the failure tip. Dialogs go through the
        /// dispatcher because this runs off the UI thread.
        /// </summary>
        private static async void DoVerifyOrderId(string url, int count)
        {
            var response = JsonHelper.DeserializeObjectByString<PaymentStatusResponse>(await Globals.HttpGetStringAsync(url, CookieManager.GetOfficialSiteCookie()));
            if (response?.Data == null || (response.Data.Status != 0 && response.Data.Status != 1))
            {
                Application.Current.Dispatcher.BeginInvoke(new Action<string>(NotifyBoxNoRestart), "CME.PayFailure");
                return;
            }
            if (response.Data.Status == 1)
            {
                Application.Current.Dispatcher.BeginInvoke(NotifyBoxRestart);
            }
            else
            {
                await Task.Delay(1000);
                // Counting from 1, a payment still pending after the sixth reply (count 6) shows
                // the still-paying tip, so at most six requests are made.
                if (count > 5)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action<string>(NotifyBoxNoRestart), "CME.Paying");
                }
                else
                {
                    DoVerifyOrderId(url, count + 1);
                }
            }
        }
        private static void NotifyBoxNoRestart(string tipKey)
        {
            _ = IndexCombinationNotify.ShowMsg(Theme.Strings[tipKey], "提示", "", "Common.DialogOK");
        }

        /// <summary>
        /// A restart is requested only when the dialog result is true.
        /// </summary>
        private static void NotifyBoxRestart()
        {
            var result = IndexCombinationNotify.ShowMsg(Theme.Strings["CME.PaySucces"], "提示", "Common.ReLogin", "CheckVersion.Later");
            if (result.Value)
            {
                AppHelpers.NotifyRestart(false);
            }
        }
    }

    /// <summary>
    /// Reply from the expiry request. Data carries the server's current time and a list of per-sid
    /// expiry timestamps, both in milliseconds.
    /// </summary>
    public class CMELeftDayResponse
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("data")]
        public Data Data { get; set; }
    }

    public class Data
    {
        [JsonProperty("currentTimestamp")]
        public long CurrentTimestamp { get; set; }

        [JsonProperty("products")]
        public List<Product> Products { get; set; }
    }

    public class Product
    {
        [JsonProperty("sid")]
        public string Sid { get; set; }

        [JsonProperty("deadTimestamp")]
        public long DeadTimestamp { get; set; }
    }

    /// <summary>
    /// Reply from the order-status query. Only Data.Status is read, where 1 means paid, 0 means
    /// still pending, and other values mean failure.
    /// </summary>
    public class PaymentStatusResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("errorcode")]
        public int ErrorCode { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("data")]
        public PaymentStatusData Data { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("msg")]
        public string Msg { get; set; }
    }
    public class PaymentStatusData
    {
        [System.Text.Json.Serialization.JsonPropertyName("status")]
        public int Status { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("status_str")]
        public string StatusStr { get; set; }
    }
}
