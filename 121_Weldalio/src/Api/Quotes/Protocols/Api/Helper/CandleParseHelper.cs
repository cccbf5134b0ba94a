/*
 * Builds the candle (K-line) entries of a V4 market-data subscription request. GetSecurityInfo
 * combines a security with the subscription's trade class, adjustment type and period. When the
 * subscription carries no candle parameters, it falls back to defaults. Each entry is keyed by
 * parent market, code and the subscription's shared key.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Newtonsoft.Json;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Serialization;
using Weldalio.Gms.Protocolton.Channel;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper
{
    static class CandleParseHelper
    {
        internal static readonly string ActualType = "actual";
        internal static readonly string ForwardType = "forward";
        internal static readonly string Backward = "backward";
    
        internal static readonly string TrendPeriod = "min_1";

        /// <summary>
        /// Maps the adjustment status to its wire string; any value other than the three listed is
        /// sent as actual.
        /// </summary>
        public static string GetRightStringV4(RightStatus status)
        {
            return status switch
            {
                RightStatus.Actual => ActualType,
                RightStatus.Forward => ForwardType,
                RightStatus.Backward=>Backward,
                _ => ActualType,
            };
        }

        /// <summary>
        /// Returns null rather than a default string when the subscription has no candle
        /// parameters, so such entries carry a null adjust type.
        /// </summary>
        public static string GetAdjustTypeV4(this ISubscribe subscribe)
        {
            if (subscribe is ICandleQuoteParameters candle)
            {
                return GetRightStringV4(candle.AdjustTtype);
            }
            return null;
        }

        /// <summary>
        /// Without candle parameters the period falls back to daily.
        /// </summary>
        public static Period GetPeriod(this ISubscribe subscribe)
        {
            if (subscribe is ICandleQuoteParameters candle)
            {
                return candle.TimePeriod;
            }
            return Periods.day;
        }

        public static NormalSubscribeSubSerializerV4 GetSecurityInfo(Security sec, string action,ISubscribe subscribe)
        {
            var tradeClass    = CommonParseHelper.GetTradeClass(subscribe);
            var securityScribeObj = new CandleSecurityScribeSerializerV4
            {
                Market = sec.Market.OldIdOrNewMarket,
                Code   = sec.Code.ToString(),
                DataClass = DataClassDefinition.KLine,
                TradeClass = tradeClass,
                AdjustType = GetAdjustTypeV4(subscribe),                
                TimePeriod = GetPeriod(subscribe)
            };

            return new NormalSubscribeSubSerializerV4
            {
                GroupName = sec.Market.ParentMarket.OldIdOrNewMarket,
                Method = action,
                ObjectKey = GetObjectKey(sec, subscribe.SharedKey),
                Obj = securityScribeObj
            };
        }
        /// <summary>
        /// Example: parent market id M, code 600000 and shared key s1 give "M:600000:s1", so two
        /// subscriptions of one security with different shared keys get different object keys.
        /// </summary>
        private static string GetObjectKey(Security security, string shareKey)
        {
            return $"{security.Market.ParentMarket.OldIdOrNewMarket}:{security.Code}:{shareKey}";
        }
    }
}
