using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Response;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// 封装发送的数据
    /// </summary>
    public class ResponseBody : IResponseBody
    {
        /// <summary>
        /// 数据响应，通常是json或xml
        /// </summary>
        public IList<IResponse> DataResponses { get; } = new List<IResponse>();
    }
}
