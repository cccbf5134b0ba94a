/*
 * Updates intraday candle subscriptions over protocol v4 by diffing the securities the push jobs
 * want against the server's current subscription. Each added security yields an add item and each
 * removed one a cancel item, all built from the changed subscription's request. The items go out
 * in one subscribe message, and only when there is at least one. A missing or bad response is
 * logged and null is returned; otherwise a slot holding the new server-side state is returned.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Candle;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Quote;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.DataModel.Business;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Candle
{
    /// <summary>
    ///     K线协议
    /// </summary>
    internal class IntradaySubscribeCandleV4Operation : ISubscribeOperation
    {
        public ISerializer CreateInstance()
        {
            var subscriber = new CandleIntradaySubscribeParametersV4();
            return subscriber;
        }

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession,
            List<DataPushJob> pushJobs,
            DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            var serverDataSubscription = new CandleIntradaySubscribeParametersV4();

            // Only the securities list from the helper's result is kept, and it is the full target
            // set.
            var toSubscribeSecurities = CommonParseHelper.GetSecuritiesToSubscribe(pushJobs, true).ToSubscribeSecurities;
            // 推送任务看看有没有要改变的股票，有的话从订阅的添加或者减少这个股票
            var changedInfo = CommonParseHelper.GetSecuritiesChangedInfo(serverSubscribe, toSubscribeSecurities);

            var protocol = new QuoteSubscribeSerializerV4();

            foreach (var sec in changedInfo.AddedSecurities)
            {
                protocol.Items.Add(CandleParseHelper.GetSecurityInfo(sec,
                SuscribeMethodDefinition.Add,
                changedSubscription.Subscribe));
            }

            foreach (var sec in changedInfo.RemovedSecurities)
            {
                protocol.Items.Add(CandleParseHelper.GetSecurityInfo(sec,
                    SuscribeMethodDefinition.Cancel,
                    changedSubscription.Subscribe));
            }

            // The new server state stores the whole target list, not just the delta, so a later
            // call diffs against it.
            serverDataSubscription.Securities = toSubscribeSecurities;

            var subscribe = changedSubscription.Subscribe;
            // Period, adjust type and fields are copied only for candle parameters; otherwise they
            // keep their defaults.
            if (subscribe is ICandleQuoteParameters candleQuoteParameters)
            {
                serverDataSubscription.TimePeriod = candleQuoteParameters.TimePeriod;
                serverDataSubscription.AdjustTtype = candleQuoteParameters.AdjustTtype;
                serverDataSubscription.Fields = candleQuoteParameters.Fields;
            }

            // 协议不为空
            if (protocol.Items.Any())
            {
                var response = await CommonParseHelper.SendSubscribeV4(dataSession, protocol,
                    ProtocolV4TagsDefines.HqSubscribe, ServiceTypeV4.Candle);
                // 订阅突然失败了，打印日志
                if (response == null || response.IsBad)
                {
                    ResponseHelpser.PrintResponseError(response, "Candle Subscribe");
                    // Null takes the place of a new subscription state when the server rejects or
                    // does not answer.
                    return null;
                }
            }

            // This is also reached when nothing changed, so the refreshed state is returned
            // without a server round trip.
            return new DataSubscriptionSlot() { Subscribe = serverDataSubscription };
        }

        /// <summary>
        /// Returns true when any share key of the push key starts with the K-line data class; the
        /// subscribe argument is not read.
        /// </summary>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            // 过滤下数据
            if (key.ShareKeys.Any(a => a.StartsWith(DataClassDefinition.KLine)))
                return true;

            return false;
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData,
            DataResponse sourceData)
        {
            // Returns the pre-parsed data unchanged; pushJob and sourceData are not read.
            return prePaseData;
        }
    }
}
