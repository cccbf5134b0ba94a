/*
 * Intraday trend subscription operation. It creates TrendIntradaySubscribeParametersV4 as the
 * request serializer and hands subscription changes to TrendParseHelper with itself as the
 * operation. It accepts pushes whose shared keys start with the Trend prefix. Before returning
 * trend data, it passes the data to HandleTrendLatest together with the intraday latest and close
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
    class IntradaySubscribeTrendV4Operation : ISubscribeOperation
    {
        public ISerializer CreateInstance() => new Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend.TrendIntradaySubscribeParametersV4();

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            return await TrendParseHelper.ChangeSubscribeToServer(dataSession, this, pushJobs, changedSubscription, serverSubscribe);
        }

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            // Any shared key with the Trend prefix is enough; the subscribe argument plays no
            // part.
            if (key.ShareKeys.Any(a => a.StartsWith(Define.DataClassDefinition.Trend)))
            {
                return true;
            }

            return false;
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            // Only TrendSubScribeData reaches HandleTrendLatest; data of any other type, or null,
            // is returned unchanged.
            if (prePaseData is TrendSubScribeData result)
            {
                // The intraday variants of the latest and close fields are looked up by field ID,
                // and HandleTrendLatest receives the close field as its backward field.
                QuoteField latestProrperty = DataModelConstants.GetQuoteField(QuoteFields.latest.FieldID, TradeClass.Intraday);
                QuoteField backwardProperty = DataModelConstants.GetQuoteField(QuoteFields.close.FieldID, TradeClass.Intraday);

                TrendParseHelper.HandleTrendLatest(result, latestProrperty, backwardProperty);
            }

            return prePaseData;
        }
    }
}
