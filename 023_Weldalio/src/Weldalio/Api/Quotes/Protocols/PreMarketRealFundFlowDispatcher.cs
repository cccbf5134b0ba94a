/*
 * Builds and sends pre-market fund-flow realtime requests. GetRequestModel lets the shared
 * realtime helper split the caller's parameters using the V4 securities rules and the fund-flow
 * field rules, then uses a factory that wraps each pair in a pre-market request object.
 * GetDataAsync serializes every resulting parameter object and sends it to the data center one at
 * a time. ParserOperation exposes the V4 realtime parser.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Api.Quotes.Protocols.Api.Helper;

namespace Weldalio.Api.Quotes.Protocols
{
    /// <summary>
    /// 盘前资金流向
    /// </summary>
    internal partial class PreMarketRealFundFlowDispatcher :
        IRealtimeRequestDispatcher, IDataDispatcher, IRealtimeDivideParameters, IDivideParamters<IRealtimeQuoteParameters>
    {
        public bool IsEnable { get; set; } = true;

        /// <summary>
        /// These values identify the pre-market variant; the request type below is the only other
        /// difference from the sibling dispatchers.
        /// </summary>
        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.PreMarketRealtime;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.RealFundFlowPreMarket;

        private IRealtimeParser _parserOperation;

        public IRealtimeParser ParserOperation
        {
            get
            {
                // The parser is fetched once, on the first get, and reused after that.
                if (_parserOperation == null)
                {
                    _parserOperation = DataCenterService.Current.Resolve<IRealtimeV4ParserOperation>();
                }
                return _parserOperation;
            }
        }

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            IList<IResponseMessage> result = new List<IResponseMessage>();
            // Each call is awaited in turn, so response order follows input order; an empty input
            // list returns an empty list.
            foreach (IRealtimeQuoteParameters data in dataModelList)
            {
                // An InvalidCastException is thrown here if a parameter object is not an
                // ISerializer.
                string serilizeData = WeldalioSerialization.ToSerializer((ISerializer)data);
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase,
                    ServiceTypeV4.Realtime, serilizeData));
            }
            return result;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            IParamsTable<IRealtimeQuoteParameters> paramsTable = ProtocolCommon.CreateRealtimeRequestParams(dataModel,
            CommonParseHelper.GetRequestSecuritiesV4Rules, RealtimeParseHelper.GetRequestFieldsRealFundFlow,
            (securritie, fields) =>
            {
                // Exactly one pre-market request object is produced for each securities/fields
                // pair.
                List<IRealtimeQuoteParameters> result = new List<IRealtimeQuoteParameters>
                {
                    new RealFundFlowPreMarketRequestParametersV4(securritie, fields)
                };
                return result;
            });
            return paramsTable;
        }
    }
}
