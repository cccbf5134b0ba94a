/*
 * Serves intraday trend requests over the V1 protocol. GetRequestModel asks the data center
 * whether V1 supports the model's securities. It then places a new request model, holding the same
 * securities, fields and time range, under either RequstModels or UnRequstModels of a ParamsTable.
 * That new model is a single or a multi request, depending on how many securities there are.
 * GetDataAsync issues one RequestTrendV1 call per security across all parameter models, runs them
 * concurrently, and wraps each response in its own ResponseMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using KlineRequests;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto.Trend;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Interfaces.Parser;

namespace App.Parsing
{
    /// <summary>
    /// V1 - IntradayTrend Provider 對象
    /// </summary>
#pragma warning disable CA1034 // Nested types should not be visible
    internal class IntradayTrendDispatcher : Weldalio.Core.Interfaces.Interface.Dispatcher.ITrendRequestDispatcher,
                                             Weldalio.Core.Interfaces.Dispatcher.IDataDispatcher,
                                             Weldalio.Core.Interfaces.Interface.Dispatcher.ITrendDivideParameters,
                                             Weldalio.Core.Interfaces.Interface.Param.IDivideParamters<ITrendQuotePamameters>
    {
        public bool IsEnable { get; set; } = true;

        public ITrendParser ParserOperation { get; set; } = new TrendV1ParserOperation();

        public Guid OwenerUId { get; set; } = ApiGuids.IntradayTrend;

        public string Name { get; set; } = UiStrings.Text04;

        public async Task<IList<IResponseMessage>> GetDataAsync(Weldalio.Core.Interfaces.DataCenter.IDataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            var list = new List<IResponseMessage>();
            var taskList = new List<Task<DataResponseV1>>();
            // A null dataCenter falls back to DataCenter.Current; a non-null one that is not a
            // DataCenter throws InvalidCastException.
            var dc = (DataCenter)dataCenter ?? DataCenter.Current;
            foreach (var dataModel in dataModelList)
            {
                // A missing time range is replaced with a new TimeRange2 on the caller's own
                // model, so the change remains after this call returns.
                if (dataModel.TimeRange == null)
                {
                    dataModel.TimeRange = new TimeRange2();
                }

                foreach (var security in dataModel.Securities)
                {
                    taskList.Add(dc.RequestTrendV1(security, dataModel.Fields, dataModel.TimeRange));
                }
            }

            // Task.WhenAll returns results in the order the tasks were added, so messages follow
            // model order and then security order; a single faulted request faults the whole call.
            var resultList = await Task.WhenAll(taskList);
            foreach (var respone in resultList)
            {
                // Each response gets its own message, so the output count equals the total number
                // of securities across all models.
                var message = new ResponseMessage();
                message.Body.DataResponses.Add(respone);
                list.Add(message);
            }

            return list;
        }

        public Weldalio.Core.Interfaces.Interface.Param.IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            var paramTable = new ParamsTable<ITrendQuotePamameters>();
            if (DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
            {
                paramTable.RequstModels.Add(CreateTrendModel(dataModel));
            }
            else
            {
                paramTable.UnRequstModels.Add(CreateTrendModel(dataModel));
            }

            return paramTable;
        }

        private static ITrendQuotePamameters CreateTrendModel(ITrendQuotePamameters dataModel)
        {
            ITrendQuotePamameters result;
            // Zero or one security gives a SingleKlineIntradayRequest; two or more, for example
            // two, give a MultiKlineIntradayRequest.
            if (dataModel.Securities.Count <= 1)
            {
                result = new SingleKlineIntradayRequest();
            }
            else
            {
                result = new MultiKlineIntradayRequest();
            }

            result.Securities = dataModel.Securities;
            result.Fields = dataModel.Fields;
            result.TimeRange = dataModel.TimeRange;
            return result;
        }
    }
#pragma warning restore CA1034 // Nested types should not be visible
}
