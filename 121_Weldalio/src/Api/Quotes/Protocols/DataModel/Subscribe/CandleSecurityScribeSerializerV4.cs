/*
 * Describes one candle subscription entry: market, code, data class, trade class, adjust type,
 * time period and push level. Each field is tagged with its protocol key.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

[ProtocolJsonGMSSubAttribute]
internal class CandleSecurityScribeSerializerV4 : ISerializer
{
    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("market")]
    public string Market { get; set; }

    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("code")]
    public string Code { get; set; }

    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("data_class")]
    public string DataClass { get; set; }

    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("trade_class")]
    public string TradeClass { get; set; }

    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("adjust_type")]
    public string AdjustType { get; set; }

    /// <summary>
    /// The period uses a period-specific attribute, not the plain string tag that the other fields
    /// use.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolPeriodV4Attribute("time_period")]
    public Period TimePeriod { get; set; }

    /// <summary>
    /// Push level is tagged with a default of 0, which matches the int value when it is left unset.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolNormalNumberV4Attribute("push_level", 0)]
    public int PushLevel { get; set; }
}
