/*
 * Prepares and sends pre-market realtime quote requests over the V4 protocol. GetRequestModel
 * passes the input, together with the V4 security and field rules, to
 * ProtocolCommon.CreateRealtimeRequestParams. It also passes a callback that builds the pre-market
 * request from the securities and fields it receives. GetDataAsync later queries the data center
 * once for each request and concatenates the replies.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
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


namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Intraday;

internal partial class PreMarketRealtimeV4Dispatcher : IRealtimeRequestDispatcher
{
    public IRealtimeParser ParserOperation
    {
        get
        {
            // The parser is resolved on the first read and kept in _parserOperation, so later
            // reads return that cached instance.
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
        
        // Requests are awaited one at a time, which keeps the response order aligned with the
        // input.
        foreach (var model in dataModelList)
        {
            result.AddRange(await CommonParseHelper.QueryDataV4Async(dataCenter, DataPushConstant.ServiceType, ProtocolV4TagsDefines.HqBase, model));
        }

        return result;
    }
    
    public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
    {
        return ProtocolCommon.CreateRealtimeRequestParams(dataModel, CommonParseHelper.GetRequestSecuritiesV4Rules, RealtimeParseHelper.GetRequestFieldsV4Rules, (securrities, fields) =>
        {
            var res = new List<IRealtimeQuoteParameters>();
            // Two or more securities choose the multi-code request type. One security, or none,
            // chooses the single-code type.
            if (securrities.Count > 1)
            {
                res.Add(new RealtimePreMarketMultiCodesRequestParametersV4(securrities, fields));
            }
            else
            {
                res.Add(new RealtimePreMarketRequestParametersV4(securrities, fields));
            }

            return res;
        });
    }
}
