/*
 * Sends batches of behaviors as a base64-encoded JSON array in a multipart form with the app key,
 * and reports whether the server accepted them. A process-wide health flag turns false after any
 * non-success HTTP status. While it is false, each send first probes HeartbreakingTestUrl and
 * gives up if the probe fails. Network exceptions are logged and return false without changing the
 * flag.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;
using System.Threading.Tasks;

namespace Product.B2B.BehaviorAnalysis
{
    internal class BehaviorNetTransport
    {
        private static volatile bool isMainServerHealthy = true;
        private static HttpClient HttpClient { get; set; } = new HttpClient();

        public static async Task<bool> HttpPostForm<T>(string url, IEnumerable<T> eventBehaviors)
        {
            var form = GetFormData(eventBehaviors);
            return await HttpPostForm(url, form);
        }

        private static Dictionary<string, string> GetFormData<T>(IEnumerable<T> eventBehaviors)
        {
            var options = new JsonSerializerOptions
            {
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault,
                Encoder = JavaScriptEncoder.Create(UnicodeRanges.All),
            };
            var jsonContent = new StringBuilder();
            // Serializing as object makes System.Text.Json use each item's runtime type, so
            // subclass members are written. WhenWritingDefault omits nulls and the default values
            // of non-nullable members, and UnicodeRanges.All leaves non-ASCII text unescaped. Two
            // items give [{...},{...}] before encoding; no items give [].
            jsonContent.Append(string.Join(",", eventBehaviors.Select(e => JsonSerializer.Serialize<object>(e, options))));
            var c = EncodingOrEncryptionUtility.ToBase64String($"[{jsonContent}]");

            //in the end of the method, we need return a Dictionary.
            return new Dictionary<string, string>
            {
                #region form
                { "content", c ?? "" },
                { "appkey", B2BProduct.PublicKeys.UserBehaviorAppKey ?? "" },

                #endregion
            };
        }
        private static async Task<bool> HttpPostForm(string url, Dictionary<string, string> form)
        {
            try
            {
                // A successful probe restores the flag for all later callers, and then the post
                // proceeds.
                if (!isMainServerHealthy)
                {
                    var heartbreaking = await HttpClient.GetAsync(BehaviorConstants.HeartbreakingTestUrl);
                    if (heartbreaking.IsSuccessStatusCode)
                        isMainServerHealthy = true;
                    else
                    {
                        LogError("心跳尝试失败");
                        return false;
                    };
                }
                var formContent = new MultipartFormDataContent();
                foreach (var keyvalue in form)
                {
                    formContent.Add(new StringContent(keyvalue.Value), keyvalue.Key);
                }
                var response = await HttpClient.PostAsync(url, formContent);
                // Only an HTTP-level failure marks the server unhealthy; a 2xx reply with a
                // non-200 body code just returns false.
                if (!response.IsSuccessStatusCode)
                {
                    isMainServerHealthy = false;
                    return false;
                }
                var contentJson = await response.Content.ReadAsStringAsync();
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

                var result = JsonSerializer.Deserialize<BehaviorTransportResult>(contentJson, options);
                // Success needs a body whose code is 200. A null result counts as failure, and
                // malformed JSON is handled by the catch below.
                var isSuccess = result?.code == BehaviorTransportResult.SuccessCode;
                if (!isSuccess)
                    LogError("服务端返回信息:" + result?.msg);
                return isSuccess;
            }
            catch (Exception ex)
            {
                LogError($"网络异常{ex}");
            }
            return false;
        }
        private static void LogError(string content)
        {
            Logger.Error($"[行为分析][网络请求]{content}", true);
        }
        public class BehaviorTransportResult
        {
            public static readonly int SuccessCode = 200;
            public int code { get; set; }
            public string msg { get; set; }

        }
    }
}
