/*
 * Describes one trend subscription entry: market, code, data class, trade class, push level,
 * period and adjust type. Only the period and adjust type have initial values.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

[ProtocolJsonGMSSubAttribute]
public class TrendSecurityScribeMode : ISerializer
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
    /// Push level is tagged with a default of 0.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolNormalNumberV4Attribute("push_level", 0)]
    public int PushLevel { get; set; }

    /// <summary>
    /// The period defaults to one minute unless the caller sets another.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolPeriodV4Attribute("time_period")]
    public Period TimePeriod { get; set; } = Periods.one_min;

    /// <summary>
    /// Adjust type starts as "actual" rather than null when the caller leaves it unset.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("adjust_type")]
    public string AdjustType { get; set; } = "actual";
}
