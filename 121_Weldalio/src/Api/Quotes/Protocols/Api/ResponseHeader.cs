using System.Collections.Generic;

using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.ELK;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// 每个服务器的统一格式自定义实现，可以自定义当前服务器的响应格式
    /// </summary>
    public class ResponseHeader : IResponseHeader
    {
        /// <summary>
        /// 封装
        /// </summary>
        public IList<IElkTraceInfo> Infos { get; } = new List<IElkTraceInfo>();
    }
}
