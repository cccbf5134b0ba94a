/*
 * Builds and sends intraday fund-flow realtime requests. GetRequestModel passes the caller's
 * parameters to the shared realtime helper, along with the V4 securities rules, the fund-flow
 * field rules and a factory for intraday request objects. GetDataAsync serializes each resulting
 * parameter object and sends it to the data center. ParserOperation supplies the V4 realtime
 * parser.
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
    /// 盘中资金流向
    /// </summary>
    internal partial class IntradyRealFundFlowDispatcher :
        IRealtimeRequestDispatcher, IDataDispatcher, IRealtimeDivideParameters, IDivideParamters<IRealtimeQuoteParameters>
    {
        public bool IsEnable { get; set; } = true;

        /// <summary>
        /// OwenerUId and Name, together with the request type built below, are all that set this
        /// dispatcher apart from the pre-market and post-market ones.
        /// </summary>
        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.IntradayRealtime;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.RealFundFlowIntrady;

        private IRealtimeParser _parserOperation;

        public IRealtimeParser ParserOperation
        {
            get
            {
                // The parser is resolved on the first read and kept in the field, so later reads
                // return the same instance.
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
            // Each request is awaited before the next is sent, so responses keep the input order;
            // an empty list gives an empty result.
            foreach (IRealtimeQuoteParameters data in dataModelList)
            {
                // The cast throws InvalidCastException when a parameter object does not implement
                // ISerializer.
                string serilizeData = WeldalioSerialization.ToSerializer((ISerializer)data);
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase,
                    ServiceTypeV4.Realtime, serilizeData));
            }
            return result;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            IParamsTable < IRealtimeQuoteParameters > paramsTable = ProtocolCommon.CreateRealtimeRequestParams(dataModel,
            CommonParseHelper.GetRequestSecuritiesV4Rules, RealtimeParseHelper.GetRequestFieldsRealFundFlow,
           (securritie, fields) =>
            {
                // Each securities/fields pair the helper hands over becomes exactly one intraday
                // request object.
                List<IRealtimeQuoteParameters> result = new List<IRealtimeQuoteParameters>
                {
                    new RealFundFlowIntradayRequestParametersV4(securritie, fields)
                };
                return result;
            });
            return paramsTable;
        }
    }
}
