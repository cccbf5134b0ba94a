using Weldalio.Core.Protocols;
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Core.Common.Extensions;

namespace Weldalio.Sdk.Util
{
    /// <summary>
    ///  这是一种全新的方式来处理 Json 数据，使用到微软的 System.Text.Json
    /// 
    /// 使用该方式解析 Json 数据的话，需要先解析至一个 Json 的节点 —— JsonElement，
    /// 然后则可以从 JsonElement 中获取，如果一个 Json 中包含 数组，
    /// 那么需要先将数组解析出来放置到 JsonElement.enumerate，然后才能遍历
    /// </summary>
    public static class JsonHelper
    {

        /// <summary>
        ///  请求 http 接口数据，对于 http 解析类似 json 文件
        ///  按照 Json 该方法解析 web 请求数据
        /// </summary>
        /// <param name="url">web 请求地址信息</param>
        /// <returns>返回json解析根节点</returns>
        public static async Task<JsonElement> GetWebJsonResult(this HttpClient client, string url)
        {
            try
            {
                string result = string.Empty;
                result = await client.GetStringAsyncWithLog(url);

                if (string.IsNullOrEmpty(result))
                {
                    Logger.Error($"web request【{url}】 data empty", true);
                    // A default JsonElement has ValueKind Undefined, and accessing members on it
                    // throws.
                    return default;
                }

                // Json 解析 result 数据，并请求 web 接口数据
                using JsonDocument document = JsonDocument.Parse(result);
                JsonElement root = document.RootElement;

                // 返回正确数据
                if (root.TryGetProperty("errorcode", out JsonElement errorCode) && errorCode.GetInt16() == 0
                    || root.TryGetProperty("error_code", out JsonElement error_Code) && error_Code.GetInt32() == 0)
                {
                    // On success only the "result" member is returned. If it is absent, control
                    // falls through to return default.
                    if (root.TryGetProperty("result", out JsonElement jsonResult))
                        return jsonResult.Clone();
                }
                else
                {
                    // 请求出错误信息 error_code:1234  ,error_msg
                    if (root.TryGetProperty("errormsg", out JsonElement errorMsg))
                    {
                        Logger.Error($"web request【{url}】 error:{errorMsg.ToString()}", true);
                    }
                    else if (root.TryGetProperty("error_msg", out JsonElement error_msg))
                    {
                        Logger.Error($"web request【{url}】 error:{error_msg.ToString()}", true);
                    }
                    // 返回根节点 Json 数据
                    return root.Clone();
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"web request【{url}】 error:{ex.Message}", true);
            }

            // 默认返回空的 json element 数据
            return default;

        }



    }

}
