/*
 * Parameters for subscribing to intraday candles on the V4 subscribe channel. The shared key joins
 * four parts with colons: the kline data class, the period's global name, the intraday trade class
 * and the adjustment string. Subscriptions that differ in any of these parts get distinct keys.
 */
using Weldalio.Gms.Protocolton.Channel;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Helper;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Candle;
using System.Diagnostics.CodeAnalysis;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Candle;

internal class CandleIntradaySubscribeParametersV4 : ICandleQuoteParameters, ISubscribeV4, ITradeClassHolder
{
    public IReadOnlyCollection<Security> Securities { get; set; }

    public IReadOnlyCollection<QuoteField> Fields { get; set; }

    [SuppressMessage("Publish Api", "PBAPI100:Check ApiGuids Existence", Justification = "<Pending>")]
    public string SharedKey => DataClassDefinition.KLine + ":" + PeriodHelper.GetGlobalName(TimePeriod) + ":" + TradeClass + ":" + CandleParseHelper.GetRightStringV4(AdjustTtype);

    public string TradeClass => TradeClassDefinition.Intraday;

    public int ServiceType => 10;

    /// <summary>
    /// Each read of this property creates a new operation object.
    /// </summary>
    public ISubscribeOperation SubscribeOperation => new IntradaySubscribeCandleV4Operation();

    [SuppressMessage("Publish Api", "PBAPI2300:Props Key Difference", Justification = "<Pending>")]
    public string ServerTag { get; set; } = ProtocolV4TagsDefines.HqSubscribe;

    public Period TimePeriod { get; set; }

    public RightStatus AdjustTtype { get; set; }
    public bool IsExcludeAdjustVolume { get; set; }
    public IBaseTimeRange TimeRange { get; set; }
}
