/*
 * Adjusts pushed trend data for the pre-market trade class inside the subscription dispatcher.
 * ParseData edits an already parsed trend payload in place and returns it. CreateInstance supplies
 * the serializer for this stream, and IsFilter decides which share keys are dropped.
 * ChangeSubscribeToServer hands the subscription change to the shared trend helper, passing this
 * operation along.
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
    /// 盘前数据订阅器
    /// </summary>
    internal class DefaultSubscribeOperation : ISubscribeOperation
    {
        public ISubscribeDataBase ParseData(DataPushJob pushJob,
            ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
           // Both lookups use the pre-market trade class, so the copy works on the pre-market
           // variants of latest and close, not the regular stock ones.
           var latestField = DataModelConstants.GetQuoteField(Weldalio.Core.QuoteFields.latest.FieldID, TradeClass.PreMarket);
           var closeField = DataModelConstants.GetQuoteField(Weldalio.Core.QuoteFields.close.FieldID, TradeClass.PreMarket);


            if (prePaseData is TrendSubScribeData trend)
            {

                // Copies the latest price into close using the pre-market (TradeClass.PreMarket) fields.
                TrendSubscriptions.CopyFieldValue(trend, latestField, closeField);
            }
            // A payload that is not trend data passes through unchanged. A trend payload comes
            // back as the same instance, already modified.
            return prePaseData;
        }

        public ISerializer CreateInstance()
        {
            return new TrendPreMarketSubscription();
        }

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            // One share key starting with KeyFive is enough to filter the whole key. An empty
            // ShareKeys collection returns false.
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
            return await TrendSubscriptions.SubscribeTrendsAsync(dataSession, this, pushJobs, changedSubscription, serverSubscribe);
        }
    }
}
