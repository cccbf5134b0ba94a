/*
 * Sends intraday candle requests over the V4 market protocol. GetRequestModel wraps one V4
 * parameter object in a DivideParamsTable, and the concrete type of that object depends on how
 * many securities are asked for. GetDataAsync then passes each parameter to
 * CommonParseHelper.QueryDataV4Async and collects every response, which the CandleV4 parser
 * operation decodes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Candle;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.DataModel.Business;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using ICandleQuoteParameters = Weldalio.Core.Interfaces.Model.ICandleQuoteParameters;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Candle.Intraday
{
    class IntradayCandleV4Dispatcher : ICandleRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.IntradayCandle;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        public Weldalio.Core.Interfaces.Parser.ICandleParser ParserOperation { get; set; } = new Weldalio.Api.Quotes.Protocols.Dto.Candle.CandleV4ParserOperation();

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<ICandleQuoteParameters> dataModelList)
        {
            List<IResponseMessage> result = new List<IResponseMessage>();
            foreach (var candleParameters in dataModelList)
            {
                // AddRange is used because the helper returns a collection, so one parameter
                // object can contribute several responses; entries are processed one at a time and
                // the results stay grouped in input order.
                result.AddRange(await CommonParseHelper.QueryDataV4Async(dataCenter, ServiceTypeV4.CandleV4,
                    ProtocolV4TagsDefines.HqBase, candleParameters));              
            }

            return result;
        }

        public static ICandleQuoteParameters CreateParameters(ICandleQuoteParameters dataModel)
        {
            ICandleQuoteParameters  result;

            // Zero or one security selects the single-security request type and anything more
            // selects the multi-security type. For example, a count of 1 gives
            // CandleIntradaySingleRequestParametersV4 and a count of 3 gives
            // CandleIntradayMultiRequestParametersV4. A null Securities list throws
            // NullReferenceException here.
            if (dataModel.Securities.Count <= 1)
                result = new CandleIntradaySingleRequestParametersV4();
            else
                result = new CandleIntradayMultiRequestParametersV4();

            // Both concrete types are filled through the interface with the same four values,
            // taken unchanged from the caller's model.
            result.Securities = dataModel.Securities;
            result.TimeRange = dataModel.TimeRange;
            result.TimePeriod = dataModel.TimePeriod;
            result.AdjustTtype = dataModel.AdjustTtype;

            return result;
        }
        public IParamsTable<ICandleQuoteParameters> GetRequestModel(ICandleQuoteParameters dataModel)
        {
            var result = new DivideParamsTable<ICandleQuoteParameters>();
            // Only one request model is added, so the table never splits the caller's securities
            // into several requests.
            result.RequstModels.Add(CreateParameters(dataModel));

            return result;
        }
    }
}
