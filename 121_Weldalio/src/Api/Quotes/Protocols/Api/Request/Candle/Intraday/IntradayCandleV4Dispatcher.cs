/*
 * Builds and runs intraday candle requests over the V4 protocol. GetRequestModel converts an
 * incoming parameter set into a V4 single- or multi-security request through CreateParameters.
 * GetDataAsync then queries the data center once per request and joins the responses into one
 * list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Candle;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;


namespace Weldalio.Api.Quotes.Protocols.Api.Request.Candle.Intraday;

internal class IntradayCandleV4Dispatcher : ICandleRequestDispatcher
{
    public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ICandleQuoteParameters> dataModelList)
    {
        var result = new List<IResponseMessage>();

        // Each query is awaited before the next starts, so responses come back in the same order
        // as dataModelList.
        foreach (var model in dataModelList)
        {
            result.AddRange(await CommonParseHelper.QueryDataV4Async(dataCenter, DataPushConstant.ServiceType,ProtocolV4TagsDefines.HqBase,model));
        }

        return result;
    }
    
    public static ICandleQuoteParameters CreateParameters(ICandleQuoteParameters dataModel)
    {
        ICandleQuoteParameters res;
        // Zero or one security selects the single-security request type, and two or more select
        // the multi-security type.
        if (dataModel.Securities.Count <= 1)
        {
            res = new CandleIntradaySingleRequestParametersV4();
        }
        else
        {
            res = new CandleIntradayMultiRequestParametersV4();
        }

        // Only these four values carry over to the new request object: securities, time range,
        // time period and adjustment type.
        res.Securities = dataModel.Securities;
        res.TimeRange = dataModel.TimeRange;
        res.TimePeriod = dataModel.TimePeriod;
        res.AdjustTtype = dataModel.AdjustTtype;
        return res;
    }

    /// <summary>
    /// The table always holds exactly one request, the V4 object built from the given model.
    /// </summary>
    public IParamsTable<ICandleQuoteParameters> GetRequestModel(ICandleQuoteParameters dataModel)
    {
        return new DivideParamsTable<ICandleQuoteParameters>()
        {
            RequstModels = { CreateParameters(dataModel) }
        };
    }
}
