/*
 * Defines the V4 candle request parameters, whose attributes map properties to request keys. The
 * two subclasses differ only in the request name, multi_kline or single_kline, and both add
 * trade_class intraday.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Base;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Candle;

internal abstract class BaseCandleRequestQuoteParametersV4 : ICandleQuoteParameters
{
    [ProtocolCodeListV4("code_list")]
    public IReadOnlyCollection<Security> Securities { get; set; }

    public IReadOnlyCollection<QuoteField> Fields { get; set; }

    /// <summary>
    /// Both time bounds are read through TimeRange, so with no TimeRange the request carries 0 for
    /// begin and end.
    /// </summary>
    [ProtocolNormalNumberV4("begin_time", "req")]
    public long BeginTime => TimeRange?.BeginTime ?? 0;

    [ProtocolNormalNumberV4("end_time", "req")]
    public long EndTime => TimeRange?.EndTime ?? 0;

    /// <summary>
    /// Trade date falls back to -1, not 0, when TimeRange is null.
    /// </summary>
    [ProtocolNormalNumberV4("trade_date", "req")]
    public int TradeDate => TimeRange?.TradeDate ?? -1;

    public IBaseTimeRange TimeRange { get; set; }

    [ProtocolPeriodV4("time_period", "req")]
    public Period TimePeriod { get; set; }

    [ProtocoAdjustTtypeV4("adjust_type", "req", true)]
    public RightStatus AdjustTtype { get; set; }

}

[Protocol("V4")]
[ProtocolJsonGMSReq("multi_kline")]
[ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
internal class CandleIntradayMultiRequestParametersV4 : BaseCandleRequestQuoteParametersV4
{
}

[Protocol("V4")]
[ProtocolJsonGMSReq("single_kline")]
[ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
internal class CandleIntradaySingleRequestParametersV4 : BaseCandleRequestQuoteParametersV4
{
}
