/*
 * Describes one snapshot subscription entry: market, code, data class, trade class, open type, an
 * order book flag and push level.
 */
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

[ProtocolJsonGMSSubAttribute]
public class SnapshotSecurityScribeObj : ISerializer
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
    /// Open type carries an extra true argument on its tag, which the other string tags here lack.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("open_type", true)]
    public string OpenType { get; set; }

    /// <summary>
    /// The order book flag is tagged with a default of false, the same as an unset bool.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolNormalBoolV4Attribute("need_order_book", false)]
    public bool NeedOrderBook { get; set; }

    [Weldalio.Serialization.Property.ProtocolNormalNumberV4Attribute("push_level", 0)]
    public int PushLevel { get; set; }
}
