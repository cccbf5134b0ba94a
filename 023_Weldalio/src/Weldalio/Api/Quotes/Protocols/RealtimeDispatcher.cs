/*
 * Three realtime dispatchers. The two V4 ones turn a query into request models through
 * ProtocolCommon.CreateRealtimeRequestParams, picking a single-code or multi-code parameter type,
 * and send each model in turn through CommonParseHelper.QueryDataV4Async. The V2 one leaves the
 * query as one model and merges all models into a single RequestRealtimeV2 call. Each dispatcher
 * gets its parser from DataCenterService.Current.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using Weldalio.Gms.Protocolton.Channel;


namespace Weldalio.Api.Quotes.Protocols
{
    internal partial class IntradyRealtimeV4Dispatcher : IRealtimeRequestDispatcher
    {
        #region Implementation of IDataDispatcher
        /// <summary>
        /// The V4 parser is resolved on first access and then reused from _parserOperation.
        /// </summary>
        public IRealtimeParser ParserOperation => _parserOperation ?? (_parserOperation = DataCenterService.Current.Resolve<IRealtimeV4ParserOperation>());
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<IRealtimeQuoteParameters> dataModelList)
        {
            var result = new List<IResponseMessage>();
            foreach (var data in dataModelList)
            {
                // Each model is awaited before the next one is sent, so responses follow the order
                // of dataModelList.
                result.AddRange(await CommonParseHelper.QueryDataV4Async(dataCenter,
                    ServiceTypeV4.Trend,
                    ProtocolV4TagsDefines.HqBase,
                    data));
            }

            return result;
        }

        #endregion

        #region Implementation of IDispatcherParameters<IRealtimeQuoteParameters>

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            // The securities and fields rules are passed to CreateRealtimeRequestParams together
            // with a factory lambda. The lambda gets a securities list and a fields list and
            // returns the request models for them.
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel, CommonParseHelper.GetRequestSecuritiesV4Rules, RealtimeParseHelper.GetRequestFieldsV4Rules, (securrities, fields) =>
            {
                var requestModels = new List<IRealtimeQuoteParameters>();
                // More than one security selects the multi-code type; one or zero securities
                // select the single-code type.
                if (securrities.Count >1)
                {
                    requestModels.Add(new RealtimeIntradayMultiCodesRequestParametersV4(securrities, fields));
                }
                else
                {
                    requestModels.Add(new RealtimeIntradayRequestParametersV4(securrities, fields));
                }

                return requestModels;
            });
        }
        #endregion
    }
    internal partial class IntradyRealtimeExtV4Dispatcher : IRealtimeRequestDispatcher
    {
        #region Implementation of IDataDispatcher
        /// <summary>
        /// Same cached resolution as the intraday V4 dispatcher, using the same V4 parser service.
        /// </summary>
        public IRealtimeParser ParserOperation => _parserOperation ?? (_parserOperation = DataCenterService.Current.Resolve<IRealtimeV4ParserOperation>());
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<IRealtimeQuoteParameters> dataModelList)
        {
            var result = new List<IResponseMessage>();
            foreach (var data in dataModelList)
            {
                result.AddRange(await CommonParseHelper.QueryDataV4Async(dataCenter,
                    ServiceTypeV4.Trend,
                    ProtocolV4TagsDefines.HqBase,
                    data));
            }

            return result;
        }

        #endregion

        #region Implementation of IDispatcherParameters<IRealtimeQuoteParameters>

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            // Same flow as the intraday V4 dispatcher, but with the extended fields rules and the
            // Ext parameter types.
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel, CommonParseHelper.GetRequestSecuritiesV4Rules, RealtimeParseHelper.GetRequestRealtimeExtFieldsV4Rules, (securrities, fields) =>
            {
                var requestModels = new List<IRealtimeQuoteParameters>();
                if (securrities.Count > 1)
                {
                    requestModels.Add(new RealtimeExtMultiRequestParametersV4(securrities, fields));
                }
                else
                {
                    requestModels.Add(new RealtimeExtRequestParametersV4(securrities, fields));
                }

                return requestModels;
            });
        }
        #endregion
    }

    internal class IntradyRealtimeV2Dispatcher : IRealtimeRequestDispatcher
    {
        #region Implementation of IDataDispatcher

        /// <summary>
        /// Unlike the V4 dispatchers, the parser is resolved again on every access.
        /// </summary>
        public IRealtimeParser ParserOperation => DataCenterService.Current.Resolve<IRealtimeV2ParseOperation>();

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<IRealtimeQuoteParameters> dataModelList)
        {
            var result = new List<IResponseMessage>();

            // Securities and fields from all models are joined without removing duplicates. For
            // example, models with securities [A, B] and [A] give [A, B, A].
            var securites = new List<Security>();
            var fields = new List<QuoteField>();
            foreach (var item in dataModelList)
            {
                securites.AddRange(item.Securities);
                fields.AddRange(item.Fields);
            }


            // The result always holds exactly one ResponseMessage, even when dataModelList is
            // empty, and all V2 responses go into it.
            var message = new ResponseMessage();
            result.Add(message);
            // dataCenter must be a DataCenter instance, because the as-cast gives null for any
            // other IDataCenter and the call would then throw.
            var responses = await (dataCenter as DataCenter).RequestRealtimeV2(securites, fields, "", null, "");
            message.AddResponses(responses);
            return result;
        }

        #endregion

        #region Implementation of IDispatcherParameters<IRealtimeQuoteParameters>

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            // The model is passed through unsplit, because GetDataAsync combines all models into
            // one V2 request anyway.
            var dataModelList = new DivideParamsTable<IRealtimeQuoteParameters>();
            dataModelList.RequstModels.Add(dataModel);

            return dataModelList;
        }
        #endregion
    }
}
