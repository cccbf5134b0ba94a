/*
 * Two realtime quote dispatchers that turn quote parameters into protocol requests and send them
 * through the data center. The V2 dispatcher merges the securities and fields of every parameter
 * set into one combined request and returns a single response message. The V4 dispatcher splits
 * each parameter set into single-code or multi-code requests through the shared V4 rules and sends
 * them one by one. Each dispatcher exposes its parser through ParserOperation. The V4 one resolves
 * its parser once and reuses it.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Gms.Protocolton.Channel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols;

class IntradyRealtimeV2Dispatcher : IRealtimeRequestDispatcher
{
    /// <summary>
    /// The parser is resolved from the service container on every access, with no caching, unlike
    /// the V4 dispatcher below.
    /// </summary>
    public IRealtimeParser ParserOperation => DataCenterService.Current.Resolve<IRealtimeV2ParseOperation>();

    public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
    {
        var result = new List<IResponseMessage>();
        var securities = new List<Security>();
        var fields = new List<QuoteField>();
        // Merging keeps input order and does not remove duplicates. Two sets holding [A] and [A,
        // B] produce securities [A, A, B] in one request. An empty list still sends a request with
        // empty lists.
        foreach (var item in dataModelList)
        {
            securities.AddRange(item.Securities);
            fields.AddRange(item.Fields);
        }
        // The result always holds exactly one ResponseMessage, whatever the number of parameter
        // sets. It is added before the await, so the returned list keeps that single message and
        // the V2 responses are attached to it.
        var rsp = new ResponseMessage();
        result.Add(rsp);

        var respons = await (dataCenter as DataCenter).RequestRealtimeV2(securities, fields, "");
        rsp.AddResponses(respons);
        return result;
    }


    public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
    {
        // The model is wrapped unchanged as the only entry, so V2 does no splitting by security or
        // field.
        var param = new DivideParamsTable<IRealtimeQuoteParameters>
        {
            RequstModels = { dataModel }
        };
        return param;
    }
}

partial class IntradyRealtimeV4Dispatcher : IRealtimeRequestDispatcher
    {
        public IRealtimeParser ParserOperation
        {
            get
            {
                // The parser is resolved on first access and stored in _parserOperation, so later
                // reads reuse the same instance.
                if (_parserOperation == null)
                {
                    _parserOperation = DataCenterService.Current.Resolve<IRealtimeV4ParserOperation>();
                }
                return _parserOperation;
            }
        }
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var result = new List<IResponseMessage>();
            foreach (var item in dataModelList)
            {
                // Each parameter set is queried in turn and awaited before the next starts. The
                // responses are appended in input order.
                result.AddRange(await CommonParseHelper.QueryDataV4Async(dataCenter, ServiceTypeV4.Quote, ProtocolV4TagsDefines.HqBase, item));
            }
            return result;
        }
        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel, CommonParseHelper.GetRequestSecuritiesV4Rules, RealtimeParseHelper.GetRequestFieldsV4Rules, (securrities, fields) =>
            {
                var resVelue = new List<IRealtimeQuoteParameters>();
                // The security count picks the parameter type. Three securities give one
                // multi-code request. One security, or none, takes the single-code branch.
                if (securrities.Count > 1)
                {
                    //多股票请求
                    resVelue.Add(new global::Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime.RealtimeIntradayMultiCodesRequestParametersV4(securrities, fields));
                }
                else
                {
                    //单股票请求
                    resVelue.Add(new global::Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime.RealtimeIntradayRequestParametersV4(securrities, fields));
                }

                return resVelue;
            });
        }
    }
