/*
 * Subscribes to V2 realtime quotes and reshapes each push into quote data keyed by security.
 * DoSubScribe handles each parameter set in turn: it asks the data center for push jobs and hooks
 * a Pushed handler onto every job. The handler wraps the raw response with that set's field list,
 * then converts it through ConvertToRealtimeData. Finally it re-raises the converted data on the
 * same job. Handlers are attached before the jobs are returned to the caller. GetRequestModel
 * passes each parameter set through unsplit.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.DataModel.Realtime;



namespace Weldalio.Api.Quotes.Protocols
{
    internal class IntradayRealtimeV2SubscribeDispatcher : IRealtimeSubscribeDispatcher
    {
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var result = new List<DataPushJob>();
            foreach (var data in dataModelList)
            {
                //为回调处理创建数据
                var newFields = data.Fields.ToList();
                // The lists are copied here so that each closure below keeps the field and
                // security lists of its own parameter set, not those of a later iteration.
                var newSecurities = data.Securities.ToList();
                var dataOperationList = dataCenter.SubscribeRealtimeV2(data.Securities, data.Fields);//直接调这个API
                foreach (var operation in dataOperationList)
                {
                    operation.Pushed += (DataPushJob pushJob, DataResponse response) =>
                    {
                        // The push data is built against this subscription's field list so that
                        // raw values can be matched to the fields that were requested.
                        var data = new GenericSubscribePushData(response as DataResponseV2, newFields);
                        pushJob.RaisePushedEvent(ConvertToRealtimeData(data, newSecurities));
                    };
                }
                result.AddRange(dataOperationList);
            }
            return result;
        }

        /// <summary>
        /// Walks the requested securities in their given order and asks the push data for each one.
        /// A security with no data gets no key, so the result can hold fewer entries than were
        /// requested. A security listed twice is written twice through the indexer, and the later
        /// value replaces the earlier one without an exception.
        /// </summary>
        private IRealtimeSubScribeData ConvertToRealtimeData(GenericSubscribePushData data, List<Security> securities)
        {
            var realtimeData = new RealtimeSubScribeData
            {
                Data = new Dictionary<Security, IDictionary<QuoteField, object>>()
            };

            securities.ForEach(sec =>
            {
                var fieldValues = data.find_data_by_security(sec);
                if (fieldValues != null)
                {
                    // Each raw key is cast to QuoteField. If two raw keys cast to the same
                    // QuoteField, ToDictionary throws an ArgumentException.
                    realtimeData.Data[sec] = fieldValues.ToDictionary(
                        kvp =>(QuoteField)kvp.Key,    // 刻意的类型转换
                        kvp => kvp.Value
                    );
                }
            });

            return realtimeData;
        }

        /// <summary>
        /// The given model is added as the only request model, with no splitting by security or
        /// field count.
        /// </summary>
        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            IParamsTable<IRealtimeQuoteParameters> tables = new DivideParamsTable<IRealtimeQuoteParameters>();
            tables.RequstModels.Add(dataModel);
            return tables;
        }
    }
}
