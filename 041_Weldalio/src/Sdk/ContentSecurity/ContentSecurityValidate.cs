/*
 * Sends text or media items to remote content-check endpoints and maps each reply to a
 * ContentSecurityResult: Success, Fail, or Error for a timeout or an unusable reply. Both methods
 * post JSON with Globals.HttpPostAsync and race it against a delay of TimeHelper.RETRY_DELAY_TIME,
 * returning Error if the delay ends first. ValidateContentAsync also keeps its last parsed reply
 * in static fields and answers a repeat of the same app id and text from them without a request.
 * The internal response classes and the Aime models only map property names to the JSON fields of
 * each endpoint.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Helpers;
using Weldalio.Sdk.Util;
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using JsonHelper = Weldalio.Util.JsonHelper;
using TimeHelper = Weldalio.Util.TimeHelper;

namespace Weldalio.Sdk.ContentSecurity
{
    /// <summary>
    /// Reply shape read by ValidateContentAsync; only data.result decides the outcome there.
    /// </summary>
    internal class ContentSecurityResponse
    {
        [JsonPropertyName("data")]
        public Data Data { get; set; }
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }
    }
    internal class Data
    {
        [JsonPropertyName("result")]
        public bool Result { get; set; }
    }

    public class RequestAimeModel
    {
        [JsonPropertyName("content")]
        public string Content { get; set; }
        [JsonPropertyName("qa_type")]
        public string QAType { get; set; }
        [JsonPropertyName("user_id")]
        public string UserId { get; set; }
        [JsonPropertyName("source")]
        public string Source { get; set; }
        [JsonPropertyName("media_type")]
        public string MediaType { get; set; }
    }

    public class ResponseAimeData
    {
        [JsonPropertyName("result")]
        public long? Result { get; set; }
    }

    public class ResponseAimeModel
    {
        [JsonPropertyName("status_code")]
        public long? StatusCode { get; set; }
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }
        [JsonPropertyName("status_message")]
        public string StatusMessage { get; set; }
        [JsonPropertyName("response")]
        public ResponseAimeData Response { get; set; }
    }

    public class ContentSecurityValidate
    {
        /// <summary>
        /// Endpoint posted to by ValidateImageAsync.
        /// </summary>
        private static readonly string _aimeUrl = "https://risk.contentcheck.example/gateway/risk/sensitive/check";
        /// <summary>
        /// Endpoint posted to by ValidateContentAsync.
        /// </summary>
        private static readonly string _url = "https://apigate.contentcheck.example/d/proxy/gw/openapi/post/v3/pre_check";

        #region 审查内容缓存
        /// <summary>
        /// Only one entry is kept: the last text whose reply could be parsed, with its app id and
        /// result; all three fields are static and shared by every caller.
        /// </summary>
        private static string _lastContent;
        private static ContentSecurityResult _lastResult;
        private static SecurityAppId? _lastAppId;
        #endregion


        /// <summary>
        /// 语义安全专用审核方法
        /// </summary>
        public static async Task<ContentSecurityResult> ValidateContentAsync(SecurityAppId appID, string content)
        {
            // Null or empty text passes without a request and leaves the cache unchanged.
            if (string.IsNullOrEmpty(content))
            {
                return ContentSecurityResult.Success;
            }

            // A cache hit needs both the same text and the same app id; Error results are never
            // stored, so a failed check is requested again on the next call.
            if (content.Equals(_lastContent) && _lastAppId == appID)
            {
                return _lastResult;
            }

            var jsonRequest = JsonSerializer.Serialize(new { app_id = (int)appID, content = content });
            using var stringContent = new StringContent(jsonRequest, Encoding.UTF8, "application/json");
            var timeOutTask = Task.Delay(TimeHelper.RETRY_DELAY_TIME);
            var responseTask = Globals.HttpPostAsync(_url, stringContent);
            // When the delay wins, the post is not cancelled; its task keeps running and its reply
            // is never read.
            if (await Task.WhenAny(timeOutTask, responseTask) == timeOutTask)
            {
                return ContentSecurityResult.Error;
            }

            using var responseMessage = await responseTask;
            // A null reply or one with no content gives an empty string, which skips parsing and
            // ends in Error.
            var jsonString = responseMessage?.Content == null ? string.Empty : await responseMessage.Content.ReadAsStringAsync();
            var result = string.IsNullOrEmpty(jsonString) ? null : JsonHelper.DeserializeObjectByString<ContentSecurityResponse>(jsonString);
            // Only a reply with a data object counts, and status_code is not checked here:
            // data.result true maps to Success and false to Fail.
            if (result?.Data != null)
            {
                // The result is set before the content, so a reader that sees the new content can
                // get the previous content's result. Writes are not locked, and concurrent calls
                // can mix the three fields.
                _lastResult = result.Data.Result ? ContentSecurityResult.Success : ContentSecurityResult.Fail;
                _lastAppId = appID;
                _lastContent = content;
                return _lastResult;
            }
            return ContentSecurityResult.Error;
        }

        /// <summary>
        /// 天机专用审核方法
        /// </summary>
        /// <param name="requestAimeModel"></param>
        public static async Task<ContentSecurityResult> ValidateImageAsync(RequestAimeModel requestAimeModel)
        {
            // The request body is the RequestAimeModel properties under their JSON names; this
            // method reads and writes no cache.
            var jsonRequest = JsonSerializer.Serialize(requestAimeModel);
            using var stringContent = new StringContent(jsonRequest, Encoding.UTF8, "application/json");
            var timeOutTask = Task.Delay(TimeHelper.RETRY_DELAY_TIME);
            var responseTask = Globals.HttpPostAsync(_aimeUrl, stringContent);
            if (await Task.WhenAny(timeOutTask, responseTask) == timeOutTask)
            {
                return ContentSecurityResult.Error;
            }

            using var responseMessage = await responseTask;
            var jsonString = responseMessage?.Content == null ? string.Empty : await responseMessage.Content.ReadAsStringAsync();
            // Unlike ValidateContentAsync, an empty reply string is passed to
            // NewDeserializeObjectByString rather than skipped.
            var result = JsonHelper.NewDeserializeObjectByString<ResponseAimeModel>(jsonString);
            if (result != null)
            {
                // Status code 0 is the only accepted status; a null StatusCode compares unequal to
                // 0, so that reply falls through to Error.
                if (result.StatusCode == 0)
                {
                    // Only a response result of exactly 2 is Success; any other value, or a
                    // missing response or result, is Fail.
                    var contentSecurityResult = result?.Response?.Result == 2 ? ContentSecurityResult.Success : ContentSecurityResult.Fail;
                    return contentSecurityResult;
                }
            }
            return ContentSecurityResult.Error;
        }
    }
}
