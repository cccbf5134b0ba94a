/*
 * Handles pre-market trend subscriptions. CreateInstance supplies a
 * TrendPreMarketSubscribeParametersV4, and subscription changes are delegated to
 * TrendParseHelper.ChangeSubscribeToServer. IsFilter accepts pushes keyed by the Trend class, and
 * ParseData adjusts trend data before returning the same object.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    internal class PreMarketSubscribeTrendV4Operation : ISubscribeOperation
    {
        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            return await TrendParseHelper.ChangeSubscribeToServer(dataSession, this, pushJobs, changedSubscription, serverSubscribe);
        }

        /// <summary>
        /// Returns true when any share key starts with the DataClassDefinition.Trend prefix; an
        /// empty key list, or keys of other classes, give false.
        /// </summary>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            //分时图数据过滤
            if (key.ShareKeys.Any(c => c.StartsWith(DataClassDefinition.Trend)))
            {
                return true;
            }

            return false;
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            // The fields are resolved for TradeClass.PreMarket before the type check, so the
            // lookup runs even when the data is not TrendSubScribeData.
            var latest = DataModelConstants.GetQuoteField(QuoteFields.latest.FieldID, TradeClass.PreMarket);
            var close = DataModelConstants.GetQuoteField(QuoteFields.close.FieldID, TradeClass.PreMarket);
            // Only TrendSubScribeData is changed; data of any other type, or null, is returned as
            // it came.
            if (prePaseData is TrendSubScribeData trendData)
            {
                TrendParseHelper.HandleTrendLatest(trendData, latest, close);
            }
            return prePaseData;
        }

        public ISerializer CreateInstance()
        {
            return new TrendPreMarketSubscribeParametersV4();
        }
    }
}
