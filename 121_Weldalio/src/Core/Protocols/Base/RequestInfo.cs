/*
 * Describes one request to the session pickers. DataSessionDispatcherSlot matches Key against each
 * session's service tags. DataSessionDispatcherV2 parses RequestString as key-value parameters to
 * route by request id and market.
 */
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.Protocols.Model;
using System.Collections.Generic;

namespace Weldalio.Core.Protocols.Base
{
    /// <summary>
    /// The class is an adapter for DataPushSession.PickSession
    /// </summary>
    public class RequestInfo
    {
        public ProtocolType RequestType { get; set; }

        public string Key { get; set; }

        public ISubscribe Subscribe { get; set; }

        //使用於 請求類型的區分 
        public string RequestString { get; set; }

        public Dictionary<string, object> ExtraParams { get; set; } = null;

        public HqStatisticTraceInfo TraceInfo { get; set; } = null;
    }
}
