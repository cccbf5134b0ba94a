/*
 * Prepares and sends post-market realtime quote requests over the V4 protocol, matching the
 * pre-market dispatcher except for the request types it builds. GetRequestParam maps each input
 * parameter set through GetRequestModel. GetRequestModel hands the set, with the V4 security and
 * field rules, to ProtocolCommon.CreateRealtimeRequestParams along with a callback that picks a
 * post-market request type. GetDataAsync queries the data center once per built request and
 * concatenates the replies. ParserOperation resolves the V4 realtime parser lazily.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Gms.Protocolton.Channel;


namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.PostMarket;

internal partial class PostMarketRealtimeDispatcher : IRealtimeRequestDispatcher
{
    public IRealtimeParser ParserOperation
    {
        get
        {
            // The parser is cached after it is first resolved, so only the first read goes through
            // DataCenterService.Current.
            if (_parserOperation is null)
            {
                _parserOperation = DataCenterService.Current.Resolve<IRealtimeV4ParserOperation>();
            }

            return _parserOperation;
        }
    }
    
    public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
    {
        var result = new List<IResponseMessage>();
        
        foreach (var model in dataModelList)
        {
            result.AddRange(await CommonParseHelper.QueryDataV4Async(dataCenter, DataPushConstant.ServiceType, ProtocolV4TagsDefines.HqBase, model));
        }

        return result;
    }
    
    /// <summary>
    /// 获取请求参数
    /// </summary>
    public IList<IParamsTable<IRealtimeQuoteParameters>> GetRequestParam(IList<IRealtimeQuoteParameters> dataModelList)
    {
        // Produces one table for each input item, in the same order, and an empty input gives an
        // empty list.
        return dataModelList.Select(param => GetRequestModel(param)).ToList();
    }
    
    public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
    {
        return ProtocolCommon.CreateRealtimeRequestParams(dataModel, CommonParseHelper.GetRequestSecuritiesV4Rules, RealtimeParseHelper.GetRequestFieldsV4Rules, (securrities, fields) =>
        {
            var res = new List<IRealtimeQuoteParameters>();
            // For example, three securities build a multi-code request, while a single security
            // builds the single-code one.
            if (securrities.Count > 1)
            {
                res.Add(new RealtimePostMarketMultiCodesRequestParametersV4(securrities, fields));
            }
            else
            {
                res.Add(new RealtimePostMarketRequestParametersV4(securrities, fields));
            }

            return res;
        });
    }
}
