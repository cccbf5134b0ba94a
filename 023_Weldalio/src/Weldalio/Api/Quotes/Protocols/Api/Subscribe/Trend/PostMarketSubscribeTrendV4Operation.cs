/*
 * Post-market trend subscription operation on the V4 path. It uses
 * TrendPostMarketSubscribeParametersV4 as the request serializer and delegates subscription
 * changes to TrendParseHelper. It filters pushes by the Trend prefix on their shared keys. Trend
 * data is handed to HandleTrendLatest with the post-market versions of the latest and close
 * fields.
 */
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Weldalio.Api.Quotes.Protocols.Api.Define.DataClassDefinition;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    class PostMarketSubscribeTrendV4Operation : ISubscribeOperation
    {
        public ISerializer CreateInstance() => new Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend.TrendPostMarketSubscribeParametersV4();

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            return await TrendParseHelper.ChangeSubscribeToServer(dataSession, this, pushJobs, changedSubscription, serverSubscribe);
        }

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            // The check uses only the push key's shared keys, never the subscribe argument.
            if (key.ShareKeys.Any(a => a.StartsWith(Define.DataClassDefinition.Trend)))
            {
                return true;
            }

            return false;
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            // Only trend data is handled; other types, or null, pass straight through.
            if (prePaseData is TrendSubScribeData result)
            {
                // Field lookup uses TradeClass.PostMarket, so the latest and close fields differ
                // from those used by the intraday operation.
                QuoteField latestProrperty = DataModelConstants.GetQuoteField(QuoteFields.latest.FieldID, TradeClass.PostMarket);
                QuoteField backwardProperty = DataModelConstants.GetQuoteField(QuoteFields.close.FieldID, TradeClass.PostMarket);
                // result and prePaseData are the same object, so whatever HandleTrendLatest does
                // to result is visible in the returned value.
                TrendParseHelper.HandleTrendLatest(result, latestProrperty, backwardProperty);
            }

            return prePaseData;
        }
    }
}
