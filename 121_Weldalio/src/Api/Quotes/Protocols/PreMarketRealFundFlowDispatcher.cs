/*
 * Pre-market fund-flow requests go through the V4 quote protocol. GetRequestModel passes the
 * caller's parameters to CreateRealtimeRequestParams with the V4 security rules and the fund-flow
 * field rules. It wraps each resulting group in a pre-market fund-flow request object.
 * GetDataAsync serializes each request and sends it with the HqBase tag under the Quote service.
 * The V4 parser is resolved lazily and cached.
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
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols
{
    partial class PreMarketRealFundFlowDispatcher : IRealtimeRequestDispatcher
    {
        public IRealtimeParser ParserOperation
        {
            get
            {
                // The parser is resolved once on first use and then reused from _parserOperation.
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
                // The sets are sent one after another, and each is awaited before the next. The
                // result holds one response per parameter set, in input order.
                var requestStr = item.ToSerializer();
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase, ServiceTypeV4.Quote, requestStr));
            }
            return result;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel, CommonParseHelper.GetRequestSecuritiesV4Rules, RealtimeParseHelper.GetRequestFieldsRealFundFlow, (securritie, fields) =>
            {
                // Every security and field group from the V4 rules yields exactly one pre-market
                // request object. No distinction is made between single-code and multi-code
                // requests.
                var resVelue = new List<IRealtimeQuoteParameters>
                {
                    //盘前资金流
                    new RealFundFlowPreMarketRequestParametersV4(securritie,fields),

                };
                return resVelue;
            });
        }
    }
}
