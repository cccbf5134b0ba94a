/*
 * Describes one tick subscription entry: market, code, data class, trade class and push level,
 * each under its protocol key. The strings start null until set.
 */
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

[ProtocolJsonGMSSubAttribute]
public class TickSecurityScribeMode : ISerializer
{
    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("market")]
    public string Market { get; set; }

    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("code")]
    public string Code { get; set; }

    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("data_class")]
    public string DataClass { get; set; }

    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("trade_class")]
    public string TradeClass { get; set; }

    /// <summary>
    /// Push level is tagged with a default of 0; an unset int is also 0.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolNormalNumberV4Attribute("push_level", 0)]
    public int PushLevel { get; set; }
}
