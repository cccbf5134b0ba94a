/*
 * Builds and starts intraday candle subscriptions over V4. The explicitly implemented
 * GetRequestModel splits a request's securities into those the V4 rules support and those they
 * don't. It groups the supported ones by their subscribe server tag. DoSubScribe passes each V4
 * subscribe model to the data center and collects the push jobs it returns.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Candle;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Candle;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Gms.Protocolton.Channel;

namespace Weldalio.Api.Quotes.Protocols.Api.Candle
{
    internal class IntradayCandleV4SubscribeDispatcher : ICandleSubscribeDispatcher, IDivideParamters<ICandleQuoteParameters>
    {
        public List<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ICandleQuoteParameters> dataModelList)
        {
            var result = new List<DataPushJob>();
            foreach (ICandleQuoteParameters parameters in dataModelList)
            {
                // Models that don't implement ISubscribeV4 are skipped without any entry, so the
                // result can be shorter than dataModelList.
                ISubscribeV4? parmeters = parameters as ISubscribeV4;
                if (parmeters != null)
                {
                    result.Add(dataCenter.SubscribeDataV4Async(parmeters));
                }
            }
            return result;
        }

        IParamsTable<ICandleQuoteParameters> IDivideParamters<ICandleQuoteParameters>.GetRequestModel(ICandleQuoteParameters dataModel)
        {
            var paramTable = new DivideParamsTable<ICandleQuoteParameters>();
            var paramRes = CommonParseHelper.GetRequestSecuritiesV4Rules(dataModel.Securities);
            // When no security is supported, the original model goes unchanged into UnRequstModels
            // and no V4 request model is built.
            if (paramRes.SupportedSecurities.Any())
            {
                if (paramRes.UnSupportedSecurities.Any())
                {
                    // The leftover request for unsupported securities keeps the caller's fields,
                    // adjust type and time period, so it carries the same settings as the
                    // original.
                    var unRequstModel = new CandleQuoteParameters() { Securities = paramRes.UnSupportedSecurities, Fields = dataModel.Fields, AdjustTtype =dataModel.AdjustTtype, TimePeriod =dataModel.TimePeriod };
                    paramTable.UnRequstModels.Add(unRequstModel);
                }
                // The market's subscribe server tag groups the securities, giving one model per
                // tag; for example, two securities on one market and one on another yield two
                // models, holding two and one securities.
                var modelGroup = paramRes.SupportedSecurities.GroupBy(s => CommonParseHelper.GetTagKey(s.Market, ProtocolV4TagsDefines.HqSubscribe));
                foreach (var securityList in modelGroup)
                {
                    var requstModel = new CandleIntradaySubscribeParametersV4
                    {
                        Securities = securityList.ToList(),
                        ServerTag = securityList.Key,
                        Fields = dataModel.Fields,
                        AdjustTtype = dataModel.AdjustTtype,
                        TimePeriod = dataModel.TimePeriod
                    };
                    paramTable.RequstModels.Add(requstModel); 
                }
            }
            else
            {
                paramTable.UnRequstModels.Add(dataModel);
            }
            return paramTable;
        }
    }
}
