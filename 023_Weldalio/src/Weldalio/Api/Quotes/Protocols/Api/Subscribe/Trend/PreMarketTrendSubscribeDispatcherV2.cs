/*
 * Subscribes to pre-market trend pushes one security at a time on the "trend_push_pre" V2 channel.
 * The security is normalized before subscribing, and NeedConvertMarket tells the base conversion
 * to normalize the original code the same way before comparing it with the code carried by each
 * push. Converted data stays keyed by the caller's original security.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    /// <summary>
    /// 【盘前8:00-9:25】趋势推送；
    /// </summary>
    internal class PreMarketTrendSubscribeDispatcherV2 : TrendSubscribeDispatcherV2Base
    {
        public PreMarketTrendSubscribeDispatcherV2()
        {
            OwenerUId = ApiGuids.PreMarketTrend;
            NeedConvertMarket = true;
        }

        /// <summary>
        /// 规范代码后订阅盘前趋势；
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="security"></param>
        /// <param name="fields"></param>
        /// <returns></returns> 
        protected override DataPushJob SubscribeTrendV2Implement(DataCenter dataCenter, Security security, List<QuoteField> fields)
        {
            // The server is asked for the normalized code, not the caller's own.
            var actualSecurity = security.GetActualSecurityV2();
            var pushJob = dataCenter.SubscribeTrendV2("trend_push_pre", actualSecurity, fields);
            pushJob.Pushed += (pushJob, response) => 
            {
                // The original security is passed in, not actualSecurity, so the result is keyed
                // by what the caller asked for. Unlike the intraday version, an empty result
                // (missing or mismatched full_code) is still re-raised, because only null is
                // filtered.
                var newData = ConvertToTrendData(response as DataResponseV2, security);
                if (newData != null)
                    pushJob.RaisePushedEvent(newData);
            };

            return pushJob;
        }
    }
}
