/*
 * Sorts realtime quote parameter models by V1 support and sends them as one grouped request.
 * GetRequestModel runs first for each model and puts the whole model in RequstModels or
 * UnRequstModels, depending on what DataCenter.IsHqSupportV1Dispather returns for its securities.
 * GetDataAsync then merges the securities and fields of every model it receives into one
 * RequestGroupedRealtimeV1 call, and puts all the responses into a single ResponseMessage.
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

    internal class RealtimeV1Dispatcher : IRealtimeRequestDispatcher

    {
        public bool IsEnable { get; set; } = true;
        /// <summary>
        /// Resolved from DataCenterService.Current on every read, so nothing is cached in this
        /// dispatcher.
        /// </summary>
        public IRealtimeParser ParserOperation => DataCenterService.Current.Resolve<IRealtimeV1ParseOperation>();
        public string Name { get; set; } = UiStrings.Text04;
        public Guid OwenerUId { get; set; } = ApiGuids.IntradayRealtime;

        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var responseMessages = new List<IResponseMessage>();

            var securities = new List<Security>();
            var fields = new List<QuoteField>();

            // Plain concatenation with no de-duplication: models [A,B] and [B,C] give securities
            // A,B,B,C, and the field lists are joined the same way.
            foreach (var dataModel in dataModelList)
            {
                securities.AddRange(dataModel.Securities);
                fields.AddRange(dataModel.Fields);
            }

            // Even an empty dataModelList still produces one ResponseMessage and one request with
            // empty lists.
            var responseMessage = new ResponseMessage();
            responseMessages.Add(responseMessage);
            // The as cast needs a DataCenter instance; any other IDataCenter gives null here and
            // the call throws NullReferenceException.
            var responses = await (dataCenter as DataCenter).RequestGroupedRealtimeV1(securities, fields, StringTable.Text379(), StringTable.Text62(), default, StringTable.Text64());
            responseMessage.AddResponses(responses);

            return responseMessages;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            var paramsTable = new ParamsTable<IRealtimeQuoteParameters>();
            //不支持 V1 的直接放到 UnRequstModels
            if (DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
            {
                // A model is never split; all its securities go to one side together.
                paramsTable.RequstModels.Add(dataModel);
            }
            else
            {
                paramsTable.UnRequstModels.Add(dataModel);
            }

            return paramsTable;
        }
    }
}
