/*
 * Adjusts pushed trend data for the post-market trade class. A trend payload has its close field
 * overwritten by latest and is returned as the same object. CreateInstance supplies the
 * post-market serializer, and IsFilter drops share keys with the KeyFive prefix. Subscription
 * changes are delegated to the shared trend helper, with this operation passed along.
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
    /// <summary>
    /// 后盘数据订阅
    /// </summary>
    internal class LevelTwoSubscribeOperation : ISubscribeOperation
    {
        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            // The lookups sit inside the type check, so a payload that is not trend data skips
            // them and comes back untouched.
            if (prePaseData is TrendSubScribeData trend)
            {
                var latestField = DataModelConstants.GetQuoteField(Weldalio.Core.QuoteFields.latest.FieldID, TradeClass.PostMarket);
                var closeField = DataModelConstants.GetQuoteField(Weldalio.Core.QuoteFields.close.FieldID, TradeClass.PostMarket);

                // After-hours (TradeClass.PostMarket) latest price is copied into close for subscribers.
                TrendSubscriptions.CopyFieldValue(trend, latestField, closeField);
            }

            return prePaseData;
        }

        public ISerializer CreateInstance()
        {
            return new TrendPostMarketSubscription();
        }

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            // A match on any single share key filters the key. No shares, or no matching prefix,
            // returns false.
            if (key.ShareKeys.Any(l => l.StartsWith(ResponseLookupKeys.KeyFive)))
            {
                return true;
            }

            return false;
        }

        public async Task<DataSubscription> ChangeSubscribeToServer(
            IDataSession dataSession, List<DataPushJob> pushJobs,
            DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            // The shared helper gets this operation together with the jobs and both subscription
            // states, and its result is returned unchanged.
            return await TrendSubscriptions.SubscribeTrendsAsync(dataSession, this, pushJobs, changedSubscription, serverSubscribe);
        }
    }
}
