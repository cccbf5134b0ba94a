/*
 * Describes one stock watch subscription entry per market, tagged market, sub_type and code.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

[ProtocolJsonGMSSubAttribute]
internal class StockWatchScribeMode : ISerializer
{
    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("market")]    
    public string Market { get; set; }

    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("sub_type")]
    public string SubType { get; } = DataClassDefinition.StockWatch;

    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("code")]
    public string Code { get; } = "@ALL";
}
