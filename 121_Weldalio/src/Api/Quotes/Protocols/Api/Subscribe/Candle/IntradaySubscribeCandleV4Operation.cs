/*
 * Keeps the server's version-4 intraday candle subscription in line with the local push jobs.
 * ChangeSubscribeToServer gathers every security the jobs need and compares that set with the
 * current server subscription. When anything differs it sends one subscribe message of add and
 * cancel items. It returns a subscription describing the full set and the candle parameters, or
 * null when the send fails; IsFilter selects pushes by share key and ParseData passes earlier
 * parsed data through.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Candle;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Quote;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Candle;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Candle
{
    internal class IntradaySubscribeCandleV4Operation : ISubscribeOperation
    {
        public ISerializer CreateInstance()
        {
            return new CandleIntradaySubscribeParametersV4();
        }
        public async Task<DataSubscription?> ChangeSubscribeToServer(IDataSession dataSession,
            List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription? serverSubscribe)
        {
            CandleIntradaySubscribeParametersV4? serverDataSubscription = new CandleIntradaySubscribeParametersV4();

            HashSet<Security> allServerSecurities = CommonParseHelper.GetSecuritiesToSubscribe(pushJobs, true).ToSubscribeSecurities;

            var subChangedInfo = CommonParseHelper.GetSecuritiesChangedInfo(serverSubscribe, allServerSecurities);

            var serverRequest = new QuoteSubscribeSerializerV4();
            // Items carry the changed subscription's parameters, using Add for new securities and
            // Cancel for dropped ones.
            foreach (var sec in subChangedInfo.AddedSecurities)
            {
                serverRequest.Items.Add(CandleParseHelper.GetSecurityInfo(sec, SuscribeMethodDefinition.Add, changedSubscription.Subscribe));
            }
            foreach (var sec in subChangedInfo.RemovedSecurities)
            {
                serverRequest.Items.Add(CandleParseHelper.GetSecurityInfo(sec, SuscribeMethodDefinition.Cancel, changedSubscription.Subscribe));
            }
            // The result records the full wanted set, not just the change.
            serverDataSubscription.Securities = allServerSecurities;

            // When the subscription is not an ICandleQuoteParameters, period, adjust type and
            // fields stay as the new object leaves them.
            if (changedSubscription.Subscribe is ICandleQuoteParameters candleQuote)
            {
                serverDataSubscription.TimePeriod = candleQuote.TimePeriod;
                serverDataSubscription.AdjustTtype = candleQuote.AdjustTtype;
                serverDataSubscription.Fields = candleQuote.Fields;
            }

            // With nothing added or removed, no message is sent, yet a fresh subscription is still
            // returned.
            if (serverRequest.Items.Any())
            {
                var response = await CommonParseHelper.SendSubscribeV4(dataSession,
                serverRequest,
                ProtocolV4TagsDefines.HqSubscribe,
                ServiceTypeV4Define.HqSubscribeReply);
                if ((response == null) || (response.IsBad))
                {
                    // A missing or bad reply is printed, and the method returns null instead of a
                    // subscription.
                    ResponseHelpser.PrintResponseError(response, "Candle Subscribe");
                    return null;
                }
            }

            DataSubscription serverSubscribeResult = new DataSubscriptionSlot
            {
                Subscribe = serverDataSubscription
            };
            return serverSubscribeResult;
        }

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {      
            // 只接收KLINE推送
            if (key.ShareKeys.Any(c => c.StartsWith(DataClassDefinition.KLine)))
            {
                return true;
            }
            return false;
        }

        public ISubscribeDataBase? ParseData(DataPushJob pushJob, ISubscribeDataBase? prePaseData, DataResponse sourceData)
        {
            // sourceData and pushJob are ignored, and the earlier parsed data is returned as is.
            return prePaseData;
        }
    }

}
