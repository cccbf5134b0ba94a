/*
 * Defines the GUID identifiers for quote API requests and subscriptions. Each is parsed from
 * StringTable text when the class is first initialized. Guid.Parse throws FormatException on text
 * that is not in GUID form. Because the parse runs in the static initializer, such a failure
 * appears as TypeInitializationException on the first access to any member of the class.
 */
using System;
using App.Text;

namespace Weldalio.Api.Quotes.Protocols.Api.Define
{
    /// <summary>
    /// Many identifiers come in session triples: Intraday, PreMarket and PostMarket variants for
    /// realtime, trend and tick data, each with matching Subscribe entries further down.
    /// </summary>
    public static class ApiGuids
    {
        /// <summary>
        /// These one-shot request identifiers run from here through OrdersLevel and differ from the
        /// Subscribe identifiers, which are grouped below.
        /// </summary>
        public static readonly Guid IntradayRealtime = Guid.Parse(StringTable.Text186());
        public static readonly Guid PreMarketRealtime = Guid.Parse(StringTable.Text187());
        public static readonly Guid PostMarkeRealtimet = Guid.Parse(StringTable.Text188());
        public static readonly Guid IntradayCandle = Guid.Parse(StringTable.Text189());
        public static readonly Guid IntradyCandleIndicator = Guid.Parse(StringTable.Text190());
        public static readonly Guid IntradayTrend = Guid.Parse(StringTable.Text191());
        public static readonly Guid PreMarketTrend = Guid.Parse(StringTable.Text192());
        public static readonly Guid PostMarketTrend = Guid.Parse(StringTable.Text193());
        public static readonly Guid CallAuctionData = Guid.Parse(StringTable.Text194());
        public static readonly Guid IntradayTick = Guid.Parse(StringTable.Text195());
        public static readonly Guid PreMarketTick = Guid.Parse(StringTable.Text196());
        public static readonly Guid PostMarketTick = Guid.Parse(StringTable.Text197());
        /// <summary>
        /// The L2Request identifiers cover level-two tick, order, order-tick, withdrawal and
        /// bid-ask rank requests. Several of them have a Subscribe twin among the identifiers
        /// below.
        /// </summary>
        public static readonly Guid L2RequestTick = Guid.Parse(StringTable.Text198());
        public static readonly Guid L2RequestOrder = Guid.Parse(StringTable.Text199());
        public static readonly Guid CodeStatus = Guid.Parse(StringTable.Text200());
        public static readonly Guid Sort = Guid.Parse(StringTable.Text201());
        public static readonly Guid Telsatix = Guid.Parse(StringTable.Text202());
        public static readonly Guid OrdersLevel = Guid.Parse(StringTable.Text203());
        /// <summary>
        /// These L2Request entries come after OrdersLevel even though they belong with the
        /// level-two requests above, so member order shows no grouping that code can rely on.
        /// </summary>
        public static readonly Guid L2RequestOrderTick = Guid.Parse(StringTable.Text204());
        public static readonly Guid L2RequestBuyWithdraw = Guid.Parse(StringTable.Text205());
        public static readonly Guid L2RequestSellWithdraw = Guid.Parse(StringTable.Text206());
        public static readonly Guid L2RequestBidAsk500Rank = Guid.Parse(StringTable.Text207());
        /// <summary>
        /// The Subscribe identifiers run from here to the end of the list except for Indicator,
        /// which has no Subscribe form.
        /// </summary>
        public static readonly Guid SubscribeCodeStatus = Guid.Parse(StringTable.Text208());
        public static readonly Guid SubscribeRealtime = Guid.Parse(StringTable.Text209());
        public static readonly Guid SubscribeRealtimePreMarket = Guid.Parse(StringTable.Text210());
        public static readonly Guid SubscribeRealtimePostMarket = Guid.Parse(StringTable.Text211());
        public static readonly Guid SubscribeStockPersonalMessage = Guid.Parse(StringTable.Text212());
        public static readonly Guid SubscribePreMarketTick = Guid.Parse(StringTable.Text213());
        public static readonly Guid SubscribePostMarketTick = Guid.Parse(StringTable.Text214());
        public static readonly Guid SubscribeIntradayTick = Guid.Parse(StringTable.Text215());
        public static readonly Guid SubscribeL2Order = Guid.Parse(StringTable.Text216());
        public static readonly Guid SubscribeL2Tick = Guid.Parse(StringTable.Text217());
        public static readonly Guid SubscribeL2OrderTick = Guid.Parse(StringTable.Text218());
        public static readonly Guid SubscribeL2BuyWithdraw = Guid.Parse(StringTable.Text219());
        public static readonly Guid SubscribeL2SellWithdraw = Guid.Parse(StringTable.Text220());
        public static readonly Guid SubscribeL2BidAsk500Rank = Guid.Parse(StringTable.Text221());
        public static readonly Guid SubscribePreMarketTrend = Guid.Parse(StringTable.Text222());
        public static readonly Guid SubscribePostMarketTrend = Guid.Parse(StringTable.Text223());
        public static readonly Guid SubscribeIntradayTrend = Guid.Parse(StringTable.Text224());
        public static readonly Guid SubscribeIntradayCandle = Guid.Parse(StringTable.Text225());
        public static readonly Guid SubscribeStockWatch = Guid.Parse(StringTable.Text226());
        public static readonly Guid SubscribeOptionBlock = Guid.Parse(StringTable.Text227());
        /// <summary>
        /// Indicator stands by itself and is not one of the session triples.
        /// </summary>
        public static readonly Guid Indicator = Guid.Parse(StringTable.Text228());
    }
}
