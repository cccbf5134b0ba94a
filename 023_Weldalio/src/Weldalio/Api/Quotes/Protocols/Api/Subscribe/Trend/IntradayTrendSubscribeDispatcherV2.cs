/*
 * Subscribes to intraday trend pushes one security at a time on the "trend_push" V2 channel. The
 * base class's DoSubScribe calls this override for each security, and ConvertToTrendData turns
 * each push into trend data keyed by the caller's security. Only data for that security is
 * re-raised on the job.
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
    /// 【日内9：30】解析盘中的趋势推送数据；
    /// </summary>
    internal class IntradayTrendSubscribeDispatcherV2 : TrendSubscribeDispatcherV2Base
    {
        public IntradayTrendSubscribeDispatcherV2()
        {
            OwenerUId = ApiGuids.SubscribeIntradayTrend;
            // 【日内】不需要调整市场代码；
            NeedConvertMarket = false;
        }

        protected override DataPushJob SubscribeTrendV2Implement(DataCenter dataCenter, Security security, List<QuoteField> fields)
        {
            // Market codes are not normalized for intraday, so the caller's security is sent to
            // the server as is.
            var pushJob = dataCenter.SubscribeTrendV2("trend_push", security, fields);
            pushJob.Pushed += (pushJob, response) => // 注册到服务层，返回的时候转义
            {
                var newData = ConvertToTrendData(response as DataResponseV2, security);
                // ConvertToTrendData returns an empty result when full_code is missing or does not
                // match. The ContainsKey check filters those out, so only matching data is
                // re-raised.
                if (newData != null && newData.Data.ContainsKey(security))
                    pushJob.RaisePushedEvent(newData);
            };

            return pushJob;
        }
    }
}
