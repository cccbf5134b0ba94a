/*
 * Pre-market trend subscription operation. It delegates subscription changes to TrendParseHelper
 * and accepts pushes by the Trend prefix on their shared keys. Trend data is handed to
 * HandleTrendLatest with the pre-market latest and close fields, and
 * TrendPreMarketSubscribeParametersV4 serves as its request serializer.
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
    class PreMarketSubscribeTrendV4Operation : ISubscribeOperation
    {
        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            return await TrendParseHelper.ChangeSubscribeToServer(dataSession, this, pushJobs, changedSubscription, serverSubscribe);
        }

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            // A push passes on the first shared key with the Trend prefix; the subscribe argument
            // is not consulted.
            if (key.ShareKeys.Any(a => a.StartsWith(Define.DataClassDefinition.Trend)))
            {
                return true;
            }

            return false;
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            // Both fields are looked up on every call with TradeClass.PreMarket, even when the
            // data turns out not to be trend data.
            QuoteField latestProrperty = DataModelConstants.GetQuoteField(QuoteFields.latest.FieldID, TradeClass.PreMarket);
            QuoteField backwardProperty = DataModelConstants.GetQuoteField(QuoteFields.close.FieldID, TradeClass.PreMarket);

            // Non-trend data, or null, is returned as is; for trend data, the close field acts as
            // the backward field.
            if (prePaseData is TrendSubScribeData result)
            {
                TrendParseHelper.HandleTrendLatest(result, latestProrperty, backwardProperty);
            }

            return prePaseData;
        }

        public ISerializer CreateInstance() => new Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend.TrendPreMarketSubscribeParametersV4();
    }
}
