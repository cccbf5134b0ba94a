/*
 * Carries what a session router needs to choose a session: the protocol type, the subscription,
 * the raw request string, extra parameters and trace info.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols.Model;
using System.Collections.Generic;

namespace Weldalio.Core.Protocols.Base
{
    public class RequestInfo
    {
        public ProtocolType RequestType { get; set; }
        /// <summary>
        /// A non-empty Key makes SessionRouter match ServiceTags directly and skip parsing
        /// RequestString.
        /// </summary>
        public string Key { get; set; }
        public ISubscribe Subscribe { get; set; }
        //XApi请求字符串，XApi协议由于功能复杂度太大，无法正确使用ExtraParams扩展，所以用字符串直接传入。
        public string RequestString { get; set; }
        public Dictionary<string, object> ExtraParams { get; set; }

        public HqStatisticTraceInfo TraceInfo { get; set; }
    }
}
