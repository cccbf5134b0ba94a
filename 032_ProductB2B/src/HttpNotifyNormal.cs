/*
 * Plain HTTP client for the notify server. It fetches the forum list and message details as raw
 * response text and posts read receipts, using one shared HttpClient with a 3000 ms timeout and no
 * token. Routes come from the base table after passport overrides. Failures are logged rather than
 * thrown, and the fetch methods return null on any error or non-200 status.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;
using System.Net.Http;

namespace Product.B2B
{
    /// <summary>
    /// Default query values for the forum-list request. Every property is a string so
    /// HttpClientUtility.ToMap can read them, and saleid defaults to the literal text "null".
    /// </summary>
    public class forumRequestParam
    {
        public string imid { get; set; } = "";
        public string saleid { get; set; } = "null";
        public string phone { get; set; } = "80_8_88889999";
        public string stationtype { get; set; } = "HQ";
        public string appcode { get; set; } = "";
        public string fundsaccount { get; set; } = "";
    }

    class HttpNotifyNormal : HttpNotifyBase,IHttpNotify
    {
        /// <summary>
        /// Created once per instance and reused for every request, so the timeout applies to each
        /// call.
        /// </summary>
        HttpClient http_client { get; } = new HttpClient { Timeout = TimeSpan.FromMilliseconds(3000) };

        public HttpNotifyNormal(string serverAddress) : base(serverAddress)
        {
            InitHttpClient();
        }

        public void SetUserId(string userId)
        {
            this.UserId = userId;
        }

        public async Task<string> GetInfoList()
        {
            string responseValue = null;
            try
            {
                // The defaults become a name/value map by reflection, then the query string
                // appended after '?'.
                var jsonParams = HttpClientUtility.ToMap(new forumRequestParam());

                string queryParams = Utility.Instance.MakeQueryString(jsonParams);
                string url = GetHttpServerUrl(PushForumUrl) + "?" + queryParams;
                using (var response = await http_client.GetAsync(url))
                {
                    if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK)
                        responseValue = await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("GetInfoList 获取B2B消息类型失败 : " + ex.ToString());
            }

            return responseValue;
        }

        public async Task<string> GetMessageContent(string msgId)
        {
            string responseValue = null;
            try
            {
                // msgId is appended as given, with no escaping.
                string url = GetHttpServerUrl(PushMessageContentUrl) + "?msgid=" + msgId;
                using (var response = await http_client.GetAsync(url))
                {
                    if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK)
                        responseValue = await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("GetMessageContent 获取消息详情失败:" + ex.ToString());
            }
            return responseValue;
        }

        public async Task SetMessageRead(List<string> msgIds)
        {
            // A null or empty list produces "", and then no request is sent.
            string msg = HttpClientUtility.CombineMsgIds(msgIds);
            if (string.IsNullOrEmpty(msg)) return;

            var pairs = new Dictionary<string, string>();
            pairs.Add("addcode", "jalsavan");
            pairs.Add("phone", this.UserId);
            pairs.Add("msgids", msg);
            pairs.Add("stationtype", "HQ");

            try
            {
                // Posted as form-encoded fields. The reply body is only logged, and a non-200
                // status passes without a log entry.
                using (var response = await http_client.PostAsync(GetHttpServerUrl(PushMessageReadedUrl), new FormUrlEncodedContent(pairs)))
                {
                    if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        Logger.Debug("SetMessageRead " + await response.Content.ReadAsStringAsync());
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                Logger.Error("SetMessageRead 返回消息已读失败:" + ex.ToString());
            }
        }
    }
}
