/*
 * Sends realtime quote parameter models as a V2 request with no filtering. GetRequestModel accepts
 * every model as-is. GetDataAsync joins the securities and fields of all models into one
 * RequestRealtimeV2 call and puts the results into one ResponseMessage. The parser operation is
 * resolved again on each access to ParserOperation.
 */
namespace App.Dispatchers
{
    using Api.Quotes.OrdersLevel;
    using App.Parsing;
    using App.Text;
    using Weldalio.Api.Quotes.Protocols;
    using Weldalio.Api.Quotes.Protocols.Api;
    using Weldalio.Api.Quotes.Protocols.Api.Define;
    using Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;
    using Weldalio.Core;
    using Weldalio.Core.Interfaces;
    using Weldalio.Core.Interfaces.DataCenter;
    using Weldalio.Core.Interfaces.Dispatcher;
    using Weldalio.Core.Interfaces.Dto;
    using Weldalio.Core.Interfaces.Interface.Param;
    using Weldalio.Core.Interfaces.Model;
    using Weldalio.Core.Interfaces.Parser;
    using Weldalio.Core.Protocols;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading.Channels;
    using System.Threading.Tasks;

    internal class RealtimeV2Dispatcher : IRealtimeRequestDispatcher
    {
        public bool IsEnable { get; set; } = true;
        public IRealtimeParser ParserOperation => DataCenterService.Current.Resolve<IRealtimeV2ParseOperation>();
        public string Name { get; set; } = UiStrings.Text03;
        public Guid OwenerUId { get; set; } = ApiGuids.IntradayRealtime;

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var responseMessages = new List<IResponseMessage>();

            var securities = new List<Security>();
            var fields = new List<QuoteField>();

            // Lists are appended in model order with duplicates kept; models [A] and [A,B] send
            // A,A,B.
            foreach (var dataModel in dataModelList)
            {
                securities.AddRange(dataModel.Securities);
                fields.AddRange(dataModel.Fields);
            }

            // One ResponseMessage is returned even when no models were passed.
            var responseMessage = new ResponseMessage();
            responseMessages.Add(responseMessage);
            // Needs dataCenter to be a DataCenter; with any other type the as cast yields null and
            // this line throws. The same StringTable.Text64 value is passed in both the first and
            // last string positions.
            var responses = await (dataCenter as DataCenter).RequestRealtimeV2(securities, fields, StringTable.Text64(), default, StringTable.Text64());
            responseMessage.AddResponses(responses);

            return responseMessages;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            var paramsTable = new ParamsTable<IRealtimeQuoteParameters>();
            // Unlike the V1 dispatcher, there is no support check, so UnRequstModels always stays
            // empty.
            paramsTable.RequstModels.Add(dataModel);
            return paramsTable;
        }
    }
}
