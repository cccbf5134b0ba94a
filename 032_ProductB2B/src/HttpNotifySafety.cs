/*
 * Client for the security gateway form of the notify service. Every call first obtains a token:
 * GetUserToken registers the user with a JSON post and caches the value from the msg-token
 * response header. Later requests send that token in a token header on a fresh HttpClient with a 3
 * second timeout. Each reply is an envelope whose r field must be "0"; otherwise its flag may
 * clear the cached token so the next call registers again. Failures are logged and yield null or
 * nothing instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Util;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json.Serialization;
using Weldalio.Common;

namespace Product.B2B
{
    class HttpNotifySafety : HttpNotifyBase, IHttpNotify
    {
        private string _appCode;
        public string AppCode
        {
            get
            {
                // Resolved once and cached; falls back to "jalsavan" when the passport has no app code.
                // An empty result is looked up again on the next read.
                if (string.IsNullOrEmpty(_appCode))
                {
                    var temp = PassportParser.Current?.TcpClientServer?.AppCode;
                    _appCode = string.IsNullOrEmpty(temp) ? "jalsavan" : temp;
                }

                return _appCode;
            }
        }

        private string _stationType;
        /// <summary>
        /// Follows the AppCode pattern with "HQ" as fallback. Since the fallback is never empty,
        /// the passport is read only on first access.
        /// </summary>
        public string StationType
        {
            get
            {
                if (string.IsNullOrEmpty(_stationType))
                {
                    var temp = PassportParser.Current?.TcpClientServer?.StationType;
                    _stationType = string.IsNullOrEmpty(temp) ? "HQ" : temp;
                }

                return _stationType;
            }
        }
        /// <summary>
        /// Null until the first successful registration; TryClearToken empties it so GetUserToken
        /// fetches a new one.
        /// </summary>
        private string UserToken { get; set; }

        /// <summary>
        /// A flag that is empty or "0" keeps the token, and any other value drops it. For example,
        /// flag "1" makes the next call register again.
        /// </summary>
        private void TryClearToken(string flag)
        {
            if (!string.IsNullOrEmpty(flag) && flag !="0")
            {
                Logger.Info("TryClearToken Token已失效 " + flag);
                UserToken = "";
            }
        }

        /// <summary>
        /// Gateway routes are set before InitHttpClient, so passport settings can still replace
        /// these v3 paths.
        /// </summary>
        public HttpNotifySafety(string serverAddress) : base(serverAddress)
        {
            //安全网关路由与激光的路由存在差异
            SetHttpServerUrl(PushForumUrl, "msgs/v3/forum/infolist");
            SetHttpServerUrl(PushMessageReadedUrl, "msgs/v3/read");
            SetHttpServerUrl(PushMessageContentUrl, "msgs/v3/content");

            InitHttpClient();
        }

        public void SetUserId(string userId)
        {
            this.UserId = userId;
        }

        /// <summary>
        /// Returns the cached token when present. Otherwise it posts loginStr (UserId) and
        /// stationtype as JSON and, when r is "0", takes the first msg-token header value. A failed
        /// registration leaves UserToken null or empty, which callers treat as having no token.
        /// </summary>
        async Task<string> GetUserToken()
        {
            if (UserToken.IsNotNullAndNotEmpty())
            {
                return UserToken;
            }

            var requestUrl = GetHttpServerUrl(PushRegisterrTokenUrl);//极光是获取id CID
            try
            {
                //传递的参数：{"loginStr":"123123","stationtype":"HQ"}
                //返回的参数：
                //{
                //    "act":"pushRegister",
                //    "cost":"0ms",
                //    "msg":"注册成功",
                //    "r":"0"
                //}
                using (var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(3) })
                {
                    var param = new Dictionary<string, string>
                        {
                            {"loginStr", this.UserId},
                            {"stationtype", this.StationType},
                        };
                    StringContent stringContent = new StringContent(JsonParser.Instanse.Serialize(param));
                    stringContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    var response = await httpClient.PostAsync(requestUrl, stringContent);
                    if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        var responseMsg = await response.Content.ReadAsStringAsync();
                        var jsonValue = JsonParser.Instanse.DeserializeToStr<HttpSafetyResponseData>(responseMsg);
                        if (jsonValue.Code == "0")
                        {
                            //备注：安全网关获取token，要从header msg-token里获取
                            UserToken = response.Headers.GetValues("msg-token").FirstOrDefault();
                        }
                        else
                        {
                            TryClearToken(jsonValue.Flag);
                            Logger.Error("GetUserToken Request : " + requestUrl + " Response : " + responseMsg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"GetUserToken ERROR : {ex.ToString()}");
            }

            return UserToken;
        }

        /// <summary>
        /// Requests only once a token is available, and returns the raw JSON body only when the
        /// envelope's r is "0"; every other outcome returns null.
        /// </summary>
        public async Task<string> GetInfoList()
        {
            string token = await GetUserToken();
            if (string.IsNullOrEmpty(token)) return null;
            var jsonParams = new Dictionary<string, string>
                {
                    {"stationtype", StationType},
                    {"msgtype", "I"},//I 消息， Z 处置
                    {"appcode", AppCode},//不传返回空
                };
            string queryParams = Utility.Instance.MakeQueryString(jsonParams);
            var requestUrl = GetHttpServerUrl(PushForumUrl) + "?" + queryParams;
            try
            {
                using (var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(3) })
                {
                    // The header goes on the per-call client, so each request carries the token
                    // obtained for that call.
                    httpClient.DefaultRequestHeaders.Add("token", token);                    
                    var response = await httpClient.GetAsync(requestUrl);
                    if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        var responseData = await response.Content.ReadAsStringAsync();
                        var jsonData = JsonParser.Instanse.DeserializeToStr<HttpSafetyResponseData>(responseData);
                        //返回 响应码 数据获取成功
                        if (jsonData.Code == "0")
                        {
                            return responseData;
                        }
                        else
                        {
                            TryClearToken(jsonData.Flag);
                            Logger.Error("GetInfoList Request : " + requestUrl + " Response : " + responseData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"GetInfoList Request : {requestUrl} ERROR : {ex.ToString()}");
            }

            return null;
        }

        /// <summary>
        /// Follows the same token, envelope and null-on-failure rules as GetInfoList; msgId goes
        /// into the query unescaped.
        /// </summary>
        public async Task<string> GetMessageContent(string msgId)
        {
            string token = await GetUserToken();
            if (string.IsNullOrEmpty(token)) return null;

            //直接拼接URL传递
            var requestUrl = GetHttpServerUrl(PushMessageContentUrl) + "?msgid=" + msgId;

            try
            {
                using (var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(3) })
                {
                    httpClient.DefaultRequestHeaders.Add("token", token);
                    var response = await httpClient.GetAsync(requestUrl);
                    if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        var responseData = await response.Content.ReadAsStringAsync();

                        var jsonData = JsonParser.Instanse.DeserializeToStr<HttpSafetyResponseData>(responseData);
                        if (jsonData.Code == "0")
                        {
                            return responseData;
                        }
                        else
                        {
                            TryClearToken(jsonData.Flag);
                            Logger.Error("GetMessageContent Request : " + requestUrl + " Response : " + responseData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"GetMessageContent Request : {requestUrl} ERROR :  {ex.ToString()}");
            }

            return null;
        }

        /**
         * 服务器进行消息已读操作
         */

        public async Task SetMessageRead(List<string> msgIds)
        {
            // Without a token nothing is sent, but an empty id list is still posted with msgids
            // empty.
            var token = await GetUserToken();
            if (string.IsNullOrEmpty(token)) return;

            var requestUrl = GetHttpServerUrl(PushMessageReadedUrl);

            try
            {
                using (var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(3) })
                {
                    httpClient.DefaultRequestHeaders.Add("token", token);

                    //消息已读请求数据
                    //参数为:msgids=3,4,&stationtype=HQ
                    var msgString = HttpClientUtility.CombineMsgIds(msgIds, true);
                    // Ids are joined with a trailing comma, so ["3","4"] gives "3,4,".
                    // SortedDictionary orders the keys, putting msgids before stationtype.
                    var postData = new SortedDictionary<string, string>()
                        {
                            {"msgids", msgString},
                            {"stationtype", StationType},
                        };
                    string param = Utility.Instance.MakeQueryString(postData);
                    var content = new StringContent(param);
                    // Set explicitly because StringContent otherwise labels the body text/plain.
                    content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");

                    //返回JSON数据
                    var response = await httpClient.PostAsync(requestUrl, content);

                    if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        var responseData = await response.Content.ReadAsStringAsync();
                        var jsonData = JsonParser.Instanse.DeserializeToStr<HttpSafetyResponseData>(responseData);
                        // Success is silent; only a non-zero r is logged and may clear the token.
                        if (jsonData.Code != "0")
                        {
                            TryClearToken(jsonData.Flag);
                            Logger.Error("SetMessageRead Request : " + requestUrl + " Response : " + responseData);
                        }
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                Logger.Error("SetMessageRead Request : " + requestUrl + "  ERROR : " + ex.ToString());
            }
        }
    }

    /// <summary>
    /// Envelope of every gateway reply: r is the result code, with "0" meaning success, and flag is
    /// passed to TryClearToken when r is not "0".
    /// </summary>
    public class HttpSafetyResponseData
    {
        [JsonPropertyName("msg")]
        public string Msg { get; set; }

        [JsonPropertyName("r")]
        public string Code { get; set; }

        [JsonPropertyName("flag")]
        public string Flag { get; set; }
    }
}
