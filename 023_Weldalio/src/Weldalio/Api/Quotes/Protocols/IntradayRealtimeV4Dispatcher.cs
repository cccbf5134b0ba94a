/*
 * Defines three dispatchers for intraday realtime quotes that share one owner GUID and differ by
 * Name (MarketV4, MarketExt, MarketV2). The two V4 variants build request models through
 * ProtocolCommon.CreateRealtimeRequestParams, using the V4 security rules and their own field
 * rules. They then serialize each model and send it to the data center with HqBase and DmsCompute,
 * awaiting each send in turn. The V2 variant passes the caller's model through unchanged, and at
 * send time it merges every model into one RequestRealtimeV2 call.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Common;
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
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols
{
    /// <summary>
    /// 分钟Realtime请求处理分发器
    /// </summary>
    internal partial class IntradyRealtimeV4Dispatcher : IRealtimeRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.IntradayRealtime;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        /// <summary>
        /// Stays null until ParserOperation is first read, and the resolved parser is then reused
        /// for the life of this dispatcher.
        /// </summary>
        private IRealtimeParser _parserOperation;

        public IRealtimeParser ParserOperation
        {
            get
            {
                if (_parserOperation == null)
                {
                    _parserOperation = DataCenterService.Current.Resolve<IRealtimeV4ParserOperation>();
                }
                return _parserOperation;
            }
        }

        /// <summary>
        /// 分发前的处理
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            List<IResponseMessage> result = new List<IResponseMessage>();
            // Each model becomes its own awaited request, so the result holds one response per
            // model in list order, and an empty list gives an empty result.
            foreach (var data in dataModelList)
            {
                var serilizeData = WeldalioSerialization.ToSerializer(data);
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase, ServiceTypeV4.DmsCompute, serilizeData));
            }
            return result;
        }
        /// <summary>
        /// 获取序列化前的模型
        /// </summary>
        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            /// 创建指定格式参数
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel, CommonParseHelper.GetRequestSecuritiesV4Rules, RealtimeParseHelper.GetRequestFieldsV4Rules, (securrities, fields) =>
             {
                 // The split on security count works like this: 0 or 1 securities produce
                 // RealtimeIntradayRequestParametersV4, and 2 or more produce the multi-codes
                 // type. In both cases the lambda returns a one-element list.
                 return new List<IRealtimeQuoteParameters> { securrities.Count <= 1 ? new RealtimeIntradayRequestParametersV4(securrities, fields) as IRealtimeQuoteParameters : new RealtimeIntradayMultiCodesRequestParametersV4(securrities, fields) };
             });
        }
    }

    internal partial class IntradyRealtimeExtV4Dispatcher : IRealtimeRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.IntradayRealtime;

        /// <summary>
        /// MarketExt sets this dispatcher apart from the MarketV4 one, although both share the
        /// IntradayRealtime owner GUID and resolve the same IRealtimeV4ParserOperation.
        /// </summary>
        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketExt;

        private IRealtimeParser _parserOperation;

        public IRealtimeParser ParserOperation
        {
            get
            {
                if (_parserOperation == null)
                {
                    _parserOperation = DataCenterService.Current.Resolve<IRealtimeV4ParserOperation>();
                }
                return _parserOperation;
            }
        }

        /// <summary>
        /// 分发前的处理
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            List<IResponseMessage> result = new List<IResponseMessage>();
            foreach (var data in dataModelList)
            {
                var serilizeData = WeldalioSerialization.ToSerializer(data);
                // The send path is identical to the MarketV4 dispatcher, one sequential request
                // per model, so the two differ only in field rules and request model types.
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase, ServiceTypeV4.DmsCompute, serilizeData));
            }
            return result;
        }
        /// <summary>
        /// 获取序列化前的模型
        /// </summary>
        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            /// 创建指定格式参数
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel, CommonParseHelper.GetRequestSecuritiesV4Rules, RealtimeParseHelper.GetRequestRealtimeExtFieldsV4Rules, (securrities, fields) =>
            {
                // The condition is written the other way round from the MarketV4 dispatcher but
                // splits the same way: more than one security selects the multi model, and 0 or 1
                // selects the single model. Fields are filtered with the Ext field rules.
                return new List<IRealtimeQuoteParameters> { securrities.Count > 1 ? new RealtimeExtMultiRequestParametersV4(securrities, fields) as IRealtimeQuoteParameters : new RealtimeExtRequestParametersV4(securrities, fields) };
            });
        }
    }


    internal class IntradyRealtimeV2Dispatcher : IRealtimeRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.IntradayRealtime;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV2;

        public IRealtimeParser ParserOperation
        {
            get
            {
                // No caching here, so each read asks DataCenterService.Current to resolve the V2
                // parser again.
                return DataCenterService.Current.Resolve<Dto.Realtime.Intraday.IRealtimeV2ParseOperation>();
            }
        }

        /// <summary>
        /// 分发前的处理
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            List<IResponseMessage> result = new List<IResponseMessage>();
            List<Weldalio.Core.Security> securites = new List<Weldalio.Core.Security>();
            List<Weldalio.Core.QuoteField> fields = new List<Weldalio.Core.QuoteField>();
            // Securities and fields from every model are concatenated into one list each, and
            // duplicates across models are kept.
            foreach (var item in dataModelList)
            {
                securites.AddRange(item.Securities);
                fields.AddRange(item.Fields);
            }
            Api.ResponseMessage message = new Api.ResponseMessage();
            // The message is added before the request is awaited, so the result always holds
            // exactly one message, which is filled once the responses arrive.
            result.Add(message);
            // Relies on dataCenter being the concrete DataCenter type, whose RequestRealtimeV2
            // takes the merged lists directly instead of serialized bytes.
            var responses = await (dataCenter as DataCenter).RequestRealtimeV2(securites, fields);
            message.AddResponses(responses);
            return result;
        }

        /// <summary>
        /// 获取序列化前的模型
        /// </summary>
        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            DivideParamsTable<IRealtimeQuoteParameters> params_ = new DivideParamsTable<IRealtimeQuoteParameters>();
            // The caller's model goes in as given, with no security or field rules applied, and
            // merging happens later in GetDataAsync.
            params_.RequstModels.Add(dataModel);
            return params_;
        }
    }
}
