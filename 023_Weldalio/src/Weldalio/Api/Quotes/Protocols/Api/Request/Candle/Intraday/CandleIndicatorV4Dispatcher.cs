/*
 * Sends intraday candle-indicator requests over the V4 market protocol. GetRequestModel turns a
 * caller's parameters into one V4 request object inside a DivideParamsTable. GetDataAsync later
 * takes the parameter list, serializes each entry and sends it through the data center, and the
 * attached parser operation is there to decode the replies. The dispatcher keeps no state between
 * calls beyond its settable properties.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Candle;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using ICandleIndicatorQuoteParameters = Weldalio.Core.Interfaces.Model.ICandleIndicatorQuoteParameters;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Candle.Intraday
{
    class CandleIndicatorV4Dispatcher : ICandleIndicatorRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.IntradyCandleIndicator;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        public Weldalio.Core.Interfaces.Parser.ICandleIndicatorParser ParserOperation { get; set; } = new Weldalio.Api.Quotes.Protocols.Dto.Candle.CandleIndicatorParserOperation();

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter,
            IList<ICandleIndicatorQuoteParameters> dataModelList)
        {
            List<IResponseMessage> result = new List<IResponseMessage>();
            foreach (var data in dataModelList)
            {
                // The cast requires each entry to implement ISerializer; an entry that does not
                // throws InvalidCastException and aborts the whole batch.
                var serilizeData = ((ISerializer)data).ToSerializer();
                // Requests run one after another, so the result holds exactly one response per
                // parameter, in input order; an empty list returns an empty result without
                // contacting the data center.
                result.Add(await dataCenter.RequestDataV4Async(ProtocolV4TagsDefines.HqBase,
                   ServiceTypeV4.CandleIndicatorV4,serilizeData));
            }

            return result;
        }

        public static ICandleIndicatorQuoteParameters CreateParameters(ICandleIndicatorQuoteParameters dataModel)
        {
            // The five request values are copied across unchanged, with no validation or
            // transformation at this step.
            var result = new CandleIndicatorRequestParametersV4
            {
                Securities = dataModel.Securities,
                TimeRange = dataModel.TimeRange,
                TimePeriod = dataModel.TimePeriod,
                AdjustTtype = dataModel.AdjustTtype,
                CalcFields  = dataModel.CalcFields
            };

            return result;
        }
        public IParamsTable<ICandleIndicatorQuoteParameters> GetRequestModel(ICandleIndicatorQuoteParameters dataModel)
        {
            // The table holds a single request model, so the caller's input is never split across
            // several requests here.
            var result = new DivideParamsTable<ICandleIndicatorQuoteParameters>();
            result.RequstModels.Add(CreateParameters(dataModel));

            return result;
        }
    }
}
