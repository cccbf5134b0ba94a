/*
 * Carries a JSON response string with its instance ID; a null or empty string marks the response
 * as bad.
 */
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    public class WeldalioHttpResponseMessage : IResponse
    {
        /// <summary>
        /// JSON 格式字符串返回结果
        /// 这个方便直接抛给Http结果
        /// </summary>
        public string ResponseString { get; set; }

        public int InstanceID { get; set; }

        public bool IsBad => string.IsNullOrEmpty(ResponseString);
    }
}
