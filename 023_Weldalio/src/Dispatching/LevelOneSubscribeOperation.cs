/*
 * Adjusts pushed trend data for the regular stock trade class. ParseData overwrites close with
 * latest on a trend payload and returns the same object. CreateInstance supplies the intraday
 * serializer, and IsFilter drops keys by share-key prefix. Subscription changes go to the shared
 * trend helper, which receives this operation together with the push jobs and both subscription
 * states.
 */
using App.Parsing;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using PackLayouts;
using Snapshots;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dispatching
{
    internal class LevelOneSubscribeOperation : ISubscribeOperation
    {
        public ISubscribeDataBase ParseData(DataPushJob pushJob,
            ISubscribeDataBase prePaseData, DataResponse sourceData)
        {

            if (prePaseData is TrendSubScribeData trend)
            {
                // These lookups use TradeClass.Stock and run only when the payload is trend data.
                var latestField = DataModelConstants.GetQuoteField(Weldalio.Core.QuoteFields.latest.FieldID, TradeClass.Stock);
                var closeField = DataModelConstants.GetQuoteField(Weldalio.Core.QuoteFields.close.FieldID, TradeClass.Stock);

                // The write goes to the same trend object, so callers see the change through the
                // returned reference.
                TrendSubscriptions.CopyFieldValue(trend, latestField, closeField);
            }

            return prePaseData;
        }

        public ISerializer CreateInstance()
        {
            // Each call builds a new serializer object.
            return new TrendIntradaySubscription();
        }

        /// <summary>
        /// 过滤quotefield分享键  返回True被过滤掉  返回False不过滤掉
        /// </summary>
        /// <param name="subscribe"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            // For example, if ShareKeys holds one entry starting with KeyFive and others that do
            // not, the result is still true.
            if (key.ShareKeys.Any(l => l.StartsWith(ResponseLookupKeys.KeyFive)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 发送订阅请求
        /// </summary>
        /// <param name="dataSession"></param>
        /// <param name="pushJobs"></param>
        /// <param name="changedSubscription"></param>
        /// <returns></returns>
        public async Task<DataSubscription> ChangeSubscribeToServer(
            IDataSession dataSession, List<DataPushJob> pushJobs,
            DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            // Whatever subscription the shared helper produces is returned unchanged to the
            // dispatcher.
            return await TrendSubscriptions.SubscribeTrendsAsync(dataSession, this, pushJobs, changedSubscription, serverSubscribe);
        }

    }
}
