/*
 * Abstract base for V4 candle request parameters, whose attributes name the request keys used in
 * serialization. Begin time, end time and trade date are not stored on the object; they are read
 * from TimeRange. A caller sets TimeRange once, and all three serialized values follow from it.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Helper;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Candle;

internal abstract class BaseCandleRequestQuoteParametersV4 : ICandleQuoteParameters
{
    [ProtocolCodeListV4("code_list")]
    public IReadOnlyCollection<Security> Securities { get; set; }

    public IReadOnlyCollection<QuoteField> Fields { get; set; }

    [ProtocolNormalNumberV4("begin_time", "req")]
    public long BeginTime => TimeRange?.BeginTime ?? 0;

    [ProtocolNormalNumberV4("end_time", "req")]
    public long EndTime => TimeRange?.EndTime ?? 0;

    /// <summary>
    /// With no TimeRange set, begin and end time serialize as 0 and the trade date as -1.
    /// </summary>
    [ProtocolNormalNumberV4("trade_date", "req")]
    public int TradeDate => TimeRange?.TradeDate ?? -1;
    public IBaseTimeRange TimeRange { get; set; }

    [ProtocolPeriodV4("time_period", "req")]
    public Period TimePeriod { get; set; }

    [ProtocoAdjustTtypeV4("adjust_type", "req", true)]
    public RightStatus AdjustTtype { get; set; }
    public bool IsExcludeAdjustVolume { get; set; }
}
