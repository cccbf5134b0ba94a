/*
 * Subscribes realtime quotes through the DataCenter's V2 path and maps each V2 push to a
 * per-security field dictionary. GetRequestModel accepts every parameter. DoSubScribe opens jobs
 * per parameter and parses each push with that parameter's field list. Fun then builds the
 * per-security dictionaries and re-raises them on the receiving job. Unlike the V1 mapping, extra
 * data is merged into each security's own dictionary.
 */
using Api.Quotes.OrdersLevel;
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Protocols;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Util;

namespace Dispatching
{
    class RealtimeQuoteDispatcherV2 : IRealtimeSubscribeDispatcher, IDataDispatcher
        , IRealtimeDivideParameters,
        IDivideParamters<Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters>
    {
        public bool IsEnable { get; set; } = true;

        public Guid OwenerUId { get; set; } = ApiGuids.SubscribeRealtime;

        public string Name { get; set; } = global::App.Parsing.UiStrings.Text03;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            List<Weldalio.Core.Protocols.DataPushJob> result = new List<DataPushJob>();
            foreach (var model in dataModelList)
            {
                var fields = model.Fields.ToList();
                // Both copies are captured by the handler, so parsing and matching use the fields
                // and securities as they were at subscription time.
                var securites = model.Securities.ToList();
                var dsps = dataCenter.SubscribeRealtimeV2(model.Securities, model.Fields);
                foreach (var dsp in dsps)
                {
                    dsp.Pushed += (package, rsp) =>
                    {
                        // The parser receives the requested field list together with the response;
                        // a push that is not a DataResponseV2 reaches it as null.
                        var g = new GenericSubscribePushData(rsp as DataResponseV2, fields);
                        package.RaisePushedEvent( Fun(g, securites));
                    };
                }

                result.AddRange(dsps);
            }

            return result;
        }

        private IRealtimeSubScribeData Fun(GenericSubscribePushData subScribeGenericData, List<Security> securities)
        {
            QuoteDataStore result = new QuoteDataStore()
            {
                Data = new Dictionary<Security, IDictionary<QuoteField, object>>()
            };

            securities.ForEach(security =>
            {
                var data = subScribeGenericData.find_data_by_security(security);
                // Securities missing from the push get no entry, so a push covering none of them
                // yields empty Data.
                if (data == null) return;
                result.Data[security] = data.ToDictionary(h => (QuoteField)h.Key, h => h.Value);
                if (subScribeGenericData.ExtraData != null)
                {
                    foreach (var extra in subScribeGenericData.ExtraData)
                    {
                        // Fields already present win over extra entries with the same key. If the
                        // security has a price field and ExtraData holds that key plus one more,
                        // only the other key is added. Each extra entry contributes its value
                        // member.
                        if (!result.Data[security].ContainsKey(extra.Key))
                        {
                            result.Data[security].TryAdd(extra.Key, extra.Value.value);
                        }
                    }
                }
            });
            return result;
        }

        /// <summary>
        /// There is no support check here, so every parameter goes to RequstModels and
        /// UnRequstModels stays empty.
        /// </summary>
        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            var result = new ParamsTable<IRealtimeQuoteParameters>();
            result.RequstModels.Add(dataModel);
            return result;
        }
    }
}
