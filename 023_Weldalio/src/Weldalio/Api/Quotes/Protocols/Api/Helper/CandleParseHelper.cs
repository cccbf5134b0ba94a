/*
 * Builds the v4 candle (K-line) subscription items sent to the quote server. A security and a
 * subscribe request become an inner item with the market, code, trade class, adjust type and
 * period. That item is wrapped with a group name, a method and an object key. Adjust type and
 * period come from the request only when it is candle quote parameters. Otherwise the adjust type
 * is null and the period falls back to day.
 */
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Interfaces.Interface.Models;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper
{
    /// <summary>
    /// Map from a string key to subscribed data; it adds no members of its own.
    /// </summary>
    internal class SubscribeDataBaseDic : Dictionary<string, ISubscribeDataBase>
    {
    }

    /// <summary>
    /// K线的接口
    /// </summary>
    static class CandleParseHelper
    {
        internal static readonly string ActualType = "actual";
        internal static readonly string ForwardType = "forward";
        internal static readonly string Backward = "backward";

        internal static readonly string TrendPeriod = "min_1";

        /// <summary>
        /// 协议v4用的
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static string GetRightStringV4(RightStatus status)
        {
            switch (status)
            {
                case RightStatus.Actual: return ActualType;
                case RightStatus.Forward: return ForwardType;
                case RightStatus.Backward: return Backward;
                // Any status not matched above, including a value outside the enum, maps to the
                // actual string.
                default:
                    return ActualType;
            }
        }

        /// <summary>
        /// v4用的
        /// </summary>
        /// <param name="subscribe"></param>
        /// <returns></returns>
        public static string GetAdjustTypeV4(this ISubscribe subscribe)
        {
            if (subscribe is ICandleQuoteParameters p)
                return GetRightStringV4(p.AdjustTtype);
            // Non-candle requests get null, so the item carries no adjust type.
            return null;
        }

        public static Period GetPeriod(this ISubscribe subscribe)
        {
            if (subscribe is ICandleQuoteParameters p)
                return p.TimePeriod;

            // Non-candle requests default to the daily period.
            return Core.Periods.day;
        }


        /// <summary>
        /// v4 的订阅协议
        /// </summary>
        /// <param name="sec"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static NormalSubscribeSubSerializerV4 GetSecurityInfo(Security sec, string action, ISubscribe subscribe)
        {
            var tClass = CommonParseHelper.GetTradeClass(subscribe);
            var securityScribeSerializerV4 = new CandleSecurityScribeSerializerV4()
            {
                Market = sec.Market.OldIdOrNewMarket,
                Code = sec.Code.ToString(),
                DataClass = DataClassDefinition.KLine,
                TradeClass = tClass,
                AdjustType = GetAdjustTypeV4(subscribe),
                TimePeriod = GetPeriod(subscribe)
            };

            // The group name uses the parent market, while the inner item uses the security's own
            // market.
            var items = new NormalSubscribeSubSerializerV4()
            {
                GroupName = sec.Market.ParentMarket.OldIdOrNewMarket,
                Method = action,
                ObjectKey = GetObjectKey(sec, subscribe.SharedKey),
                Obj = securityScribeSerializerV4
            };

            return items;
        }

        private static string GetObjectKey(Security security, string shareKey)
        {
            // Example: parent market M, code 600000 and share key K give "M:600000:K". The same
            // security under a different share key gets a distinct key.
            return $"{security.Market.ParentMarket.OldIdOrNewMarket}:{security.Code}:{shareKey}";
        }
    }
}
