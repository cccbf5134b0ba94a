using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    /// <summary>
    /// The V1 (legacy quotes) side of the data center: its setting, its server groups and the ids of
    /// its requests. 023's copy of this class held the V1 session router; this one, the one built, had
    /// none, so the V1 members its callers (023's DataCenterExtension V1 requests and dispatchers,
    /// 041's StockNameSqlite) name are written here from them.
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
