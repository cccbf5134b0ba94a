/*
 * Three dispatchers fetch tick data for a security over a time range through a DataCenter, and
 * each records its own API identifier in its constructor. The pre-market and post-market requests
 * first resolve the security with GetActualSecurityV2. They then build a request from key-value
 * strings joined in a fixed order, and send it together with a log expression. The intraday
 * dispatcher instead passes the security as given to DataCenter.RequestTradeHistoryV2.
 */
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Request.SellWithdraw;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Snapshots;
using Define = Weldalio.Api.Quotes.Protocols.Api.Define;

namespace QuoteDispatchers
{
    class PreMarketTickRequestV2 : BaseTradeDayDispatcher
    {
        internal PreMarketTickRequestV2()
        {
            // The inherited OwenerUId ties this dispatcher to the pre-market tick API identifier.
            OwenerUId = Define.ApiGuids.PreMarketTick;
        }

        protected async override Task<DataResponseV2> RequestDataV2(DataCenter dataCenter, Security security, int beginTime, int endTime, List<QuoteField> fieldIDs)
        {
            // Market and code are read from the resolved security, not from the one passed in.
            var actualSecurity = security.GetActualSecurityV2();

            return await RequestDataV2Core(dataCenter, actualSecurity, beginTime, endTime, fieldIDs);
        }

        /// <summary>
        /// 請求 PreMarket 的分時資料（點）
        /// </summary>
        /// <param name="beginTime">開始時間</param>
        /// <param name="endTime">結束時間</param>
        async Task<DataResponseV2> RequestDataV2Core(DataCenter dataCenter, Security security, int beginTime, int endTime, ICollection<QuoteField> fieldIDs, string tradeIndex = null)
        {
            // The pre-market and post-market builders differ only in this transaction-code entry;
            // every other key is built the same way.
            var transactionCode = StringTable.MJ();
            // The end time is negated before formatting. For example, an endTime of 5 is written
            // as -5.
            var endTimeString = string.Format(StringTable.CachedString1096(), -endTime);
            var beginTimeString = string.Format(StringTable.CachedString1134(), beginTime);
            var marketString = string.Format(StringTable.GetString437(), security.Market);
            var codeString = string.Format(StringTable.GetString793(), security.Code);
            // Each field ID is turned into a string and grouped under a single key.
            var fieldsString = DataCenterExtension.MakeKeyValues(StringTable.GetString439(), fieldIDs.Select(o => o.FieldID.ToString()));

            // The pairs are joined in array order: transaction code, market, code, end time, then
            // begin time and fields.
            var sendData = DataCenterExtension.JoinKeyValuesV2(new[] { transactionCode, marketString, codeString, endTimeString, beginTimeString, fieldsString });
            // The log expression is built from the same sendData, so the log matches the payload
            // that is sent.
            var sendExpression = DataCenterExtension.AddRequestLog(sendData, StringTable.Text64(), null, StringTable.Text64());
            return await dataCenter.RequestDataV2Async(sendData, sendExpression);
        }
    }

    class PostMarketTickRequestV2 : BaseTradeDayDispatcher
    {
        internal PostMarketTickRequestV2()
        {
            // This class mirrors the pre-market dispatcher but registers the post-market tick
            // identifier.
            OwenerUId = Define.ApiGuids.PostMarketTick;
        }

        protected async override Task<DataResponseV2> RequestDataV2(DataCenter dataCenter, Security security, int beginTime, int endTime, List<QuoteField> fieldIDs)
        {
            var actualSecurity = security.GetActualSecurityV2();

            return await RequestDataV2Core(dataCenter, actualSecurity, beginTime, endTime, fieldIDs);
        }

        /// <summary>
        /// 請求 PostMarket 的分時資料（點）
        /// </summary>
        /// <param name="beginTime">開始時間</param>
        /// <param name="endTime">結束時間</param>
        async Task<DataResponseV2> RequestDataV2Core(DataCenter dataCenter, Security security, int beginTime, int endTime, ICollection<QuoteField> fieldIDs, string tradeIndex = null)
        {
            // This uses a different string-table entry from the pre-market builder, which selects
            // the post-market transaction.
            var transactionCode = StringTable.Mj();
            var endTimeString = string.Format(StringTable.CachedString1096(), -endTime);
            var beginTimeString = string.Format(StringTable.CachedString1134(), beginTime);
            var marketString = string.Format(StringTable.GetString437(), security.Market);
            var codeString = string.Format(StringTable.GetString793(), security.Code);
            var fieldsString = DataCenterExtension.MakeKeyValues(StringTable.GetString439(), fieldIDs.Select(o => o.FieldID.ToString()));

            var sendData = DataCenterExtension.JoinKeyValuesV2(new[] { transactionCode, marketString, codeString, endTimeString, beginTimeString, fieldsString });
            var sendExpression = DataCenterExtension.AddRequestLog(sendData, StringTable.Text64(), null, StringTable.Text64());
            return await dataCenter.RequestDataV2Async(sendData, sendExpression);
        }
    }

    /// <summary>
    /// This dispatcher overrides the trade-history hook rather than RequestDataV2.
    /// </summary>
    class IntradayTradeHistoryV2 : BaseTradeDayDispatcher
    {
        internal IntradayTradeHistoryV2()
        {
            OwenerUId = Define.ApiGuids.IntradayTick;
        }

        protected async override Task<DataResponseV2> RequestTradeHistoryV2(DataCenter dataCenter, Security security, int beginTime, int endTime, List<QuoteField> fieldIDs)
        {
            // The fixed trailing arguments use the same log text entry as the other requests' log
            // expressions.
            return await dataCenter.RequestTradeHistoryV2(security, beginTime, endTime, fieldIDs, null, false, null, StringTable.Text64(), null);
        }
    }
}

#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
