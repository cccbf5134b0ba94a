/*
 * Serializes one stock watch subscription entry for a market. Both sub_type and code are fixed,
 * with code always "@ALL", so only Market varies.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe
{
    [ProtocolJsonGMSSubAttribute]
    class StockWatchScribeMode : ISerializer
    {
        [ProtocolNormalV4("market")]
        public string Market { get; set; }
        [ProtocolNormalV4("sub_type")]
        public string SubType { get; } = DataClassDefinition.StockWatch;
        [ProtocolNormalV4("code")]
        public string Code { get; } = "@ALL";
    }
}
