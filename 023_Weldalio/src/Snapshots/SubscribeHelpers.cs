/*
 * Turns a security and a subscribe object into a GmsSubscribeRequest. BuildRequest fills an inner
 * SecuritySubscribeRequest with market, code, the KeySix data class, trade class, adjust-type text
 * and period. It wraps that with the parent market as group, the caller's method and a key built
 * from parent market, code and shared key. Adjust type and period come from ICandleQuoteParameters
 * when the subscribe implements it.
 */
using Api.Quotes.OrdersLevel;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;

namespace Snapshots
{
    internal static class SubscribeHelpers
    {
        /// <summary>
        /// Unknown enum values fall back to the no-right text, the same as None.
        /// </summary>
        public static string RightStatusText(RightStatus rightStatus) => rightStatus switch
        {
            RightStatus.None => NoRightText,
            RightStatus.Pre => PartialRightText,
            RightStatus.Back => FullRightText,
            _ => NoRightText
        };

        internal static readonly string ExtraText = StringTable.Text160();

        internal static readonly string NoRightText = StringTable.Text116();

        internal static readonly string PartialRightText = StringTable.Text158();

        internal static readonly string FullRightText = StringTable.Text159();

        public static string GetAdjustType(this ISubscribe subscribe)
        {
            if (subscribe is ICandleQuoteParameters candleQuoteParameters)
            {
                return RightStatusText(candleQuoteParameters.AdjustTtype);
            }

            // Non-candle subscribes get a null adjust type, while GetPeriod below falls back to
            // Periods.day instead.
            return default;
        }

        public static Period GetPeriod(this ISubscribe subscribe)
        {
            if (subscribe is ICandleQuoteParameters candleQuoteParameters)
            {
                return candleQuoteParameters.TimePeriod;
            }

            return Periods.day;
        }

        public static GmsSubscribeRequest BuildRequest(Security security, string gmsqqt, ISubscribe subscribe)
        {
            var msg = SubscriptionUtils.GetTradeClass(subscribe);

            var gt = new SecuritySubscribeRequest
            {
                Market = security.Market.OldIdOrNewMarket,
                Code = security.Code.ToString(),
                DataClass = ResponseLookupKeys.KeySix,
                TradeClass = msg,
                AdjustType = GetAdjustType(subscribe),
                TimePeriod = GetPeriod(subscribe)
            };
            var item = new GmsSubscribeRequest
            {
                Group = security.Market.ParentMarket.OldIdOrNewMarket,
                Method = gmsqqt,
                ObjKey = BuildKey(security, subscribe.SharedKey),
                Obj = gt
            };
            return item;
        }

        static string BuildKey(Security security, string shareKey)
        {
            // Parent market, code and shared key are passed as format arguments 0, 1 and 2 to the
            // StringTable format string.
            return string.Format(StringTable.Text157(), security.Market.ParentMarket.OldIdOrNewMarket, security.Code, shareKey);
        }
    }
}
