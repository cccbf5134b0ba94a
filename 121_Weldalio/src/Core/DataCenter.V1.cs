using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using App.Text;
using DataProtocolHandlers;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Model;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    /// <summary>
    /// The V1 (legacy quotes) side of the data center: its setting, its sessions and server groups,
    /// its requests and subscriptions and their ids. It holds the V1 members that
    /// 023's DataCenterExtension V1 requests and dispatchers and 041's StockNameSqlite call, as 023's
    /// copy of this class held the V1 session router.
    /// </summary>
    public partial class DataCenter
    {
        private readonly List<DataServerGroup> _serverGroupsV1 = new List<DataServerGroup>();

        /// <summary>
        /// The V1 server groups: the QuoteV1 setting's endpoints when it names any, else the signed-in
        /// passport's V1 groups (taken when the V1 sessions start).
        /// </summary>
        public IList<DataServerGroup> ServerGroupsV1 => _serverGroupsV1;

        /// <summary>Whether the QuoteV1 setting named its own endpoints in place of the passport's.</summary>
        public bool IsV1Overwritten { get; set; }

        /// <summary>
        /// The operation code of a one-off V1 request's head (a subscription's is 256, its cancel 768).
        /// </summary>
        public static ushort q1() => 1;

        /// <summary>A new V1 request id: the next instance id in the id bits of a UTID.</summary>
        public static uint UTID() => HdV1Const.UTID_REALID((uint)((short)Weldalio.New.Internals.InstanceIDProvider.GetNext() << 16));

        /// <summary>The id of a V1 request sent now (a new UTID).</summary>
        public uint SendRealtimeUTID() => UTID();

        /// <summary>
        /// Whether the V1 dispatchers take these securities: only while the quotes server takes V1, and
        /// only Hong Kong securities (a null list: no).
        /// </summary>
        public static bool IsHqSupportV1Dispather(IEnumerable<Security> securities)
        {
            if (!Current.IsHqSupportV1)
            {
                return false;
            }
            return securities != null && securities.All(security => security.Market.IsOneOfHongkong());
        }

        /// <summary>
        /// The fields the distributed cache answers (DistributeCacheService's cache fields), by name:
        /// a request of only these asks nothing live, and a V1 realtime request asks them apart from the rest.
        /// </summary>
        public static IReadOnlyDictionary<string, QuoteField> Availables => _availables.Value;

        private static readonly Lazy<Dictionary<string, QuoteField>> _availables = new Lazy<Dictionary<string, QuoteField>>(
            () => Weldalio.Api.Quotes.Cache.DistributeCacheService.cacheFileds.ToDictionary(field => field.Name));

        /// <summary>The V1 sessions, one a V1 server group, routed by 023's DataSessionRouter.</summary>
        internal DataSessionRouter SessionDispatcherV1 { get; } = new DataSessionRouter();

        /// <summary>
        /// Starts the V1 sessions when the quotes server takes V1: on the QuoteV1 setting's groups, or
        /// else the signed-in passport's V1 groups. False when V1 is off or no session came up.
        /// </summary>
        internal async Task<bool> TryStartV1SessionsAsync()
        {
            if (!IsHqSupportV1)
            {
                return false;
            }
            if (_serverGroupsV1.Count == 0 && UserToken?.AuthPassport is Core.Auth.V1.AuthPassportV1 passport && passport.ServerGroupsV1 != null)
            {
                _serverGroupsV1.AddRange(passport.ServerGroupsV1);
            }
            SessionDispatcherV1.DataServerGroups = _serverGroupsV1;
            return await SessionDispatcherV1.TryStartAllSessionsAsync(UserToken);
        }

        /// <summary>Forwards the V1 sessions' events to the data center's, as the V2 ones are.</summary>
        private void SubscribeV1Events()
        {
            SessionDispatcherV1.Requesting += request => Requesting?.Invoke(request);
            SessionDispatcherV1.Requested += request => Requested?.Invoke(request);
            SessionDispatcherV1.Responsed += response => Responsed?.Invoke(response);
            SessionDispatcherV1.Pushed += response => Pushed?.Invoke(response);
            SessionDispatcherV1.MarketInitialed += response => MarketInitial?.Invoke(response);
            SessionDispatcherV1.KickUsers += (session, response) => KickUsers?.Invoke(session, response);
            SessionDispatcherV1.LoginSuccessed += serverTags => LoginSuccessed?.Invoke(serverTags);
        }

        /// <summary>Sends a V1 request (its text and head) on the V1 session its text routes to.</summary>
        public Task<DataResponseV1> RequestDataV1Async(string request_string, UltiDataHead head, HqStatisticTraceInfo traceInfo = null)
        {
            return SessionDispatcherV1.DispatchRequestAsync(CreateV1RequestInfo(request_string, head, traceInfo));
        }

        /// <summary>Sends a V1 request built as its values (023's UltiDataSession): their text with the head.</summary>
        public Task<DataResponseV1> RequestDataV1Async(UltiDataSession session, UltiDataHead head)
        {
            return RequestDataV1Async(session.RequestString, head);
        }

        /// <summary>
        /// Asks a V1 session for the server's market code table (the reply of subtype 1, the one the
        /// server also pushes unasked), for the session to merge into the local table.
        /// </summary>
        internal Task<DataResponseV1> RequestServerDataAsync(DataSessionV1 session, HqStatisticTraceInfo traceInfo, string caller)
        {
            uint id = UTID();
            Logger.Info("V1 market table requested by " + caller, true);
            return session.RequestDataAsync(CreateV1RequestInfo(string.Format(StringTable.GetString447(), id), new UltiDataHead(id, 1, q1(), 0u), traceInfo));
        }

        /// <summary>
        /// Subscribes a V1 push given as its text; extraParams carry its head (under the key the V1
        /// requests file it under).
        /// </summary>
        public DataPushJob SubscribeDataV1Async(string request_string, Dictionary<string, object> extraParams = null)
        {
            return SessionDispatcherV1.DispatchSubscriptionAsync(new RequestInfo
            {
                RequestString = request_string,
                RequestType = ProtocolType.V1,
                ExtraParams = extraParams
            });
        }

        /// <summary>
        /// Subscribes a V1 push given as a subscribe model, on a V1 session of its server tag, with the
        /// plain subscription head (operation 2, options 8192).
        /// </summary>
        public DataPushJob SubscribeDataV1Async(ISubscribeV1 subscribeData)
        {
            return SessionDispatcherV1.DispatchSubscriptionAsync(new RequestInfo
            {
                Subscribe = subscribeData,
                RequestType = ProtocolType.V1,
                Key = subscribeData.ServerTag,
                ExtraParams = new Dictionary<string, object> { { StringTable.Text322(), new UltiDataHead(0, 2, 0, 8192, 0) } }
            });
        }

        private static RequestInfo CreateV1RequestInfo(string request_string, UltiDataHead head, HqStatisticTraceInfo traceInfo)
        {
            return new RequestInfo
            {
                RequestString = request_string,
                TraceInfo = traceInfo,
                RequestType = ProtocolType.V1,
                ExtraParams = new Dictionary<string, object> { { StringTable.Text322(), head } }
            };
        }

        /// <summary>
        /// Reads the QuoteV1 element of the config: enable="true" turns the V1 protocol on, and its
        /// EndPoint elements (IpOrUrl, Port, Tags, as the QuoteV2 ones) replace the passport's V1 groups.
        /// </summary>
        private void ImportV1Config(XElement xe)
        {
            var v1Node = xe.Element("QuoteV1");
            if (v1Node == null)
            {
                return;
            }

            IsHqSupportV1 = v1Node.Attribute("enable")?.Value == "true";
            var endpoints = v1Node.Elements("EndPoint")
                .Select(ep_node => new DataServerGroup()
                {
                    HostOrIp = ep_node.Attribute("IpOrUrl").Value,
                    Port = Convert.ToUInt16(ep_node.Attribute("Port").Value),
                    ServiceTags = (ep_node.Attribute("Tags")?.Value ?? string.Empty).Split(',')
                }).ToList();
            if (endpoints.Count > 0)
            {
                _serverGroupsV1.Clear();
                _serverGroupsV1.AddRange(endpoints);
                IsV1Overwritten = true;
            }
        }
    }
}
