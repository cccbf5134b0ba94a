using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// json序列化反序列化
    /// </summary>
    internal class JsonProvider : IJsonProvider
    {
        /// <summary>
        /// 将json字符串反序列化为T
        /// </summary>
        /// <typeparam name="T">需要的类型</typeparam>
        /// <param name="resp">响应数据</param>
        /// <returns>返回T类型</returns>
        public T Deserialize<T>(string resp)
        {
            // Passes the raw response string through unchanged; how empty or malformed input is
            // handled is left to JsonHelper, so callers should not assume a null result on
            // failure.
            return JsonHelper.NewDeserializeObjectByString<T>(resp);
        }
    }
}
