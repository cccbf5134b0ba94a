/*
 * Requests realtime fund-flow data over the V4 protocol. GetRequestModel turns the caller's
 * parameters into request objects via ProtocolCommon, after applying the V4 security rules and the
 * fund-flow field rules. GetDataAsync serializes each request object to JSON and sends it with the
 * HqBase tag and the DDE provision service type. It collects one response per request, in input
 * order. ParserOperation lazily resolves the V4 realtime parser from the current data center
 * service.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Serialization;
using Weldalio.Gms.Protocolton.Channel;

namespace Weldalio.Api.Quotes.Protocols
{
    internal partial class IntradyRealFundFlowDispatcher : IRealtimeRequestDispatcher
    {

        /// <summary>
        /// Resolved on first read and cached, so later reads return the same instance. The explicit
        /// cast throws InvalidCastException if the resolved object is not an
        /// IRealtimeV4ParserOperation.
        /// </summary>
        public IRealtimeParser ParserOperation
        {
            get
            {
                if (_parserOperation == null)
                {
                    _parserOperation = (IRealtimeV4ParserOperation)DataCenterService.Current.Resolve<IRealtimeV4ParserOperation>();
                }
                return _parserOperation;
            }
        }

        /// <summary>
        /// 实时资金流向为接口
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var result = new List<IResponseMessage>();

            foreach (IRealtimeQuoteParameters item in dataModelList)
            {
                // The cast to ISerializer throws InvalidCastException for any item that does not
                // implement it.
                string jsonString = WeldalioSerialization.ToSerializer((ISerializer)item);
                // Each request is awaited before the next is sent, so responses stay in input
                // order. An exception ends the loop and discards the results gathered so far.
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase, ServiceTypeV4.RealtimeDataProvisionDDE, jsonString));
            }
            return result;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel,
                securritieParam => CommonParseHelper.GetRequestSecuritiesV4Rules(securritieParam),
                fieldParam => RealtimeParseHelper.GetRequestFieldsRealFundFlow(fieldParam), (securritie, fields) =>
                {
                    // Exactly one parameter object is built from whatever security and field lists
                    // the rules produced.
                    return new List<IRealtimeQuoteParameters>()  {
                     
                        new RealFundFlowIntradayRequestParametersV4(securritie, fields) };
                });
        }
    }
}
