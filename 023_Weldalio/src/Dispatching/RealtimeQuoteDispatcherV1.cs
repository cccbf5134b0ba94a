/*
 * Subscribes realtime quotes through the DataCenter's V1 path and maps each V1 push to a
 * per-security field dictionary that also carries the push's extra data. GetRequestModel first
 * decides which parameters this dispatcher takes: those whose securities pass
 * DataCenter.IsHqSupportV1Dispather, converted with ToRealtimeParameters. Others go to
 * UnRequstModels. DoSubScribe opens jobs per parameter, tags each job's subscription with the
 * parameter, and re-raises every push after Fun has mapped it.
 */
using Api.Quotes.OrdersLevel;
using App.Quotes.Realtime;
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Protocols;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Snapshots;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dispatching
{
    class RealtimeQuoteDispatcherV1 : IRealtimeSubscribeDispatcher, IDataDispatcher
        , IRealtimeDivideParameters,
        IDivideParamters<Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters>
    {
        public bool IsEnable { get; set; } = true;

        public Guid OwenerUId { get; set; } = ApiGuids.SubscribeRealtime;
        public string Name { get; set; } = global::App.Parsing.UiStrings.Text04;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            List<Weldalio.Core.Protocols.DataPushJob> result = new List<DataPushJob>();
            foreach (var model in dataModelList)
            {
                var fields = model.Fields.ToList();
                // The security list is copied once and captured by the handler, so every later
                // push on these jobs is matched against this copy.
                var securites = model.Securities.ToList();
                var dsps = dataCenter.SubscribeSecuritiesV1(model.Securities, fields, false);
                foreach (var dsp in dsps)
                {
                    // The as cast leaves Subscribe null when the parameter does not implement
                    // ISubscribe.
                    dsp.Subscription.Subscribe = model as ISubscribe;

                    dsp.Pushed += (package, rsp) =>
                    {
                        var g = new GenericSubscribePushData(rsp as DataResponseV1);
                        package.RaisePushedEvent(Fun(g, securites));
                    };
                }
                result.AddRange(dsps);
            }

            return result;
        }
        /// <summary>
        /// Walks the subscribed securities, not the push contents: a security absent from the push
        /// is skipped, so Data can end up empty. Values are copied as they are, with keys cast to
        /// QuoteField. ExtraData is the push-wide ExtraDictionary, shared by all securities.
        /// </summary>
        private IRealtimeSubScribeData Fun(GenericSubscribePushData subScribeGenericData, List<Security> securities)
        {
            RealtimeExtraDataModel result = new RealtimeExtraDataModel()
            {
                Data = new Dictionary<Security, IDictionary<QuoteField, object>>()
                ,
                ExtraData = subScribeGenericData.ExtraDictionary
            };
            securities.ForEach(security =>
            {
                var data = subScribeGenericData.find_data_by_security(security);
                if (data == null) return;
                result.Data[security] = data.ToDictionary(h => (QuoteField)h.Key, h => h.Value);
            });
            return result;
        }
        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            var result = new ParamsTable<IRealtimeQuoteParameters>();

            // Routing depends on all of the parameter's securities at once; a rejected parameter
            // is returned unchanged in UnRequstModels.
            if (DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
            {
                result.RequstModels.Add(RealtimeParametersExtensions.ToRealtimeParameters(dataModel));
            }
            else
            {
                result.UnRequstModels.Add(dataModel);
            }
            return result;
        }
    }
}
