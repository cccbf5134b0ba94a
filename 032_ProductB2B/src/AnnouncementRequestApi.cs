/*
 * Fetches announcements from the middle server over HTTP and turns the JSON replies into typed
 * data. The constructor starts SetUrls, which builds the request and link URLs from the passport's
 * middle-server info and stores them in AnnouncementUrls. It is not awaited, so each request uses
 * whatever AnnouncementUrls.RequestUrl holds when it runs. Each public method pairs a private GET
 * with DeserializeResponse: the GET logs any exception and returns null, and DeserializeResponse
 * unwraps the reply envelope, so callers get null or a default value instead of an exception.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Product.B2B
{
    public class AnnouncementRequestApi
    {
        /// <summary>
        /// All requests share this client; a reply slower than three seconds throws inside the
        /// request method and ends as a null result.
        /// </summary>
        HttpClient Client { get; } = new HttpClient() { Timeout = TimeSpan.FromMilliseconds(3000) };
        public AnnouncementRequestApi()
        {
            SetUrls();
        }
        async Task SetUrls()
        {
            var middleServerInfo = PassportParser.Current.MiddleServer;
            if (middleServerInfo == null)
            {
                // Without middle-server info, or with an empty URL, the stored URLs are left
                // unchanged.
                return;
            }
            var url = middleServerInfo.URL;
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            // The defaults apply only when the passport value is null, not when it is empty; base
            // and path are joined by plain concatenation with no separator added.
            var requstpath = middleServerInfo.AnnouncementRequestUrl ?? "hexinifs/rs/cms/announcement/";
            var linkpath = middleServerInfo.AnnouncementLinkUrl ?? "pcNotice/#/";
            // Both URLs pass through DomainNameParser.Instance.GetIpPortByUrl before they are
            // stored.
            AnnouncementUrls.RequestUrl = await DomainNameParser.Instance.GetIpPortByUrl(url + requstpath, false);
            AnnouncementUrls.LinkUrl = await DomainNameParser.Instance.GetIpPortByUrl(url + linkpath, false);
        }
        public async Task<AnnouncementConciseList> RequestHistoryList(int begin, int count)
        {
            var responseStr = await RequestAnnouncementHistory(begin, count);
            return DeserializeResponse<AnnouncementConciseList>(responseStr);
        }

        public async Task<AnnouncementContentItem> RequestContentById(int id)
        {
            var replyStr = await RequestAnnouncementDetail(id);
            return DeserializeResponse<AnnouncementContentItem>(replyStr);
        }
        public async Task<List<AnnouncementContentItem>> RequestEffectiveList()
        {
            var replyStr = await RequestEffectiveAnnouncementList();
            return DeserializeResponse<List<AnnouncementContentItem>>(replyStr);
        }
        T DeserializeResponse<T>(string replyStr)
        {
            try
            {
                if (string.IsNullOrEmpty(replyStr))
                {
                    return default(T);
                }
                // Replies are wrapped in AnnouncementMsg, which carries Flag, Msg and Data.
                var json = JsonParser.Instanse.DeserializeToStr<AnnouncementMsg<T>>(replyStr);
                if (json == null)
                {
                    return default(T);
                }
                // A non-zero Flag is only logged, and Data is still returned to the caller.
                if (json.Flag != 0)
                {
                    Logger.Error($"AnnouncementMsg Flag:{json.Flag} Msg:{json.Msg}", true);
                }
                return json.Data;
            }
            catch (Exception ex)
            {
                Logger.Error("DeserializeResponse Error " + ex.ToString(), true);
            }
            return default(T);
        }

        /// <summary>
        /// Read on every request, so a value that SetUrls stores after construction applies to
        /// later calls.
        /// </summary>
        string BaseUrl => AnnouncementUrls.RequestUrl;

        async Task<string> RequestAnnouncementHistory(int start, int size)
        {
            string responseValue = null;
            try
            {
                // Paging uses the start offset and page.size, and the running executable's version
                // is sent along with them.
                var keyValues = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "appType", "1" },
                    { "start", start.ToString() },
                    { "page.size", size.ToString() },
                    { "version", Helpers.GetExeVersion() }
                };
                var params1 = Utility.Instance.MakeQueryString(keyValues);
                var url = BaseUrl + "queryConciseList?" + params1;
                responseValue = await Client.GetStringAsync(url);
            }
            catch (Exception ex)
            {
                Logger.Error("RequestAnnouncementHistory 获取消息详情失败:" + ex.ToString(), true);
            }
            return responseValue;
        }
        async Task<string> RequestAnnouncementDetail(int id)
        {
            string responseValue = null;
            try
            {
                var keyValues = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "appType", "1" },
                    { "id", id.ToString() },
                };
                var params1 = Utility.Instance.MakeQueryString(keyValues);
                var url = BaseUrl + "findById?" + params1;
                responseValue = await Client.GetStringAsync(url);
            }
            catch (Exception ex)
            {
                Logger.Error("RequestAnnouncementHistory 获取消息详情失败:" + ex.ToString(), true);
            }
            return responseValue;
        }
        async Task<string> RequestEffectiveAnnouncementList()
        { 
            string responseValue = null;
            try
            {
                var keyValues = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "appType", "1" }
                };
                var params1 = Utility.Instance.MakeQueryString(keyValues);
                var url = BaseUrl + "queryAnnounceList?" + params1;
                responseValue = await Client.GetStringAsync(url);
            }
            catch (Exception ex)
            {
                Logger.Error("RequestEffectiveAnnouncementList 获取消息详情失败:" + ex.ToString(), true);
            }
            return responseValue;
        }
    }
    
}
