/*
 * Serializable market and code pair whose attributes name the protocol fields "market" and "code".
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Snapshots
{
    [ProtocolJsonGMSSub]
    internal class MarketCodeSerializer : ISerializer
    {
        [ProtocolNormalV4("market")]
        public string Market { get; set; }
        [ProtocolNormalV4("code")]
        public string Code { get; set; }
    }
}
