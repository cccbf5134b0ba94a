/*
 * Describes an intraday candle subscription for the V4 subscribe channel, holding codes, fields,
 * period, adjust type and time range, and handing out a new IntradaySubscribeCandleV4Operation on
 * each read of SubscribeOperation.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Candle;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization.Helper;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Candle;

internal class CandleIntradaySubscribeParametersV4 : ICandleQuoteParameters, ISubscribeV4, ITradeClassHolder
{
    public IReadOnlyCollection<Security> Securities { get; set; }
    public IReadOnlyCollection<QuoteField> Fields { get; set; }
    /// <summary>
    /// Joins kline class, period global name, intraday trade class and adjust type string with
    /// colons, so subscriptions differing in period or adjust type get different keys.
    /// </summary>
    public string SharedKey => DataClassDefinition.KLine + ":" + PeriodHelper.GetGlobalName(TimePeriod) + ":" + TradeClass + ":" + CandleParseHelper.GetRightStringV4(AdjustTtype);

    public string TradeClass => TradeClassDefinition.Intraday;

    public int ServiceType => 10;

    public ISubscribeOperation SubscribeOperation => new IntradaySubscribeCandleV4Operation();

    public Period TimePeriod { get; set; }
    public RightStatus AdjustTtype { get; set; }
    public IBaseTimeRange TimeRange { get; set; }
    public string ServerTag { get; set; } = ProtocolV4TagsDefines.HqSubscribe;
}
