/*
 * Subscribes each security of each tick parameter to trade-history pushes through the DataCenter's
 * V1 path and turns matching pushes into tick data keyed by that security. GetRequestModel first
 * keeps only parameters whose securities pass DataCenter.IsHqSupportV1Dispather. DoSubScribe then
 * calls SubscribeSecurity once per security. The handler filters the pushes, builds rows with
 * BuildTickData and re-raises them on the same job only when data is present. BuildTickData copies
 * each row and converts trade_time to a DateTime.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.L2TickOrder;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dispatching
{
    class TradeHistoryTickDispatcher : ITickOrderSubscribeDispatcher
        , IDataDispatcher
        , IDivideParamters<ITickQuoteParameter>
    {
        public bool IsEnable { get; set; } = true;

        public Guid OwenerUId { get; set; } = ApiGuids.SubscribeL2OrderTick;

        public string Name { get; set; }= global::App.Parsing.UiStrings.Text04;

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter parameter)
        {
            var result = new TickSubscribeParam();

            // The check covers the parameter's whole security list; a rejected parameter is
            // returned unchanged in UnRequstModels for another dispatcher to take.
            if (DataCenter.IsHqSupportV1Dispather(parameter.Securities))
            {
                result.RequstModels.Add(parameter);
            }
            else
            {
                result.UnRequstModels.Add(parameter);
            }
            return result;
        }
        /// <summary>
        /// The handler closes over this security, so all rows from this job are filed under it.
        /// </summary>
        protected DataPushJob SubscribeSecurity(DataCenter dataCenter, Security security,List<QuoteField> fields)
        {
            DataPushJob job = dataCenter.SubscribeTradeHistoryV1(security, fields, 225);

            job.Pushed += (sender, response) =>
            {
                DataResponseV1 responseV1;
                // A push passes only if it is a DataResponseV1 whose packet exists and whose first
                // head has nPeriod 7175. A null packet makes the ?. chain yield null, and null !=
                // 7175 is true, so that push returns early.
                if ((responseV1 = response as DataResponseV1) == null || responseV1.GetPacket()?.FirstHead().nPeriod != 7175) return;

                var data = this.BuildTickData(responseV1, security);

                // Empty results are not raised, so listeners never see a push without rows.
                if (data.Data.Count > 0) job.RaisePushedEvent(data);
            };
            return job;
        }
        /// <summary>
        /// One job per security: parameters with 3 and 2 securities give 5 jobs, each with its own
        /// copy of the field list.
        /// </summary>
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
        {
            List<Weldalio.Core.Protocols.DataPushJob> result = new List<DataPushJob>();
            foreach (var model in dataModelList)
            {
                foreach (var security in model.Securities)
                {
                    var dsps = SubscribeSecurity(dataCenter, security, model.Fields.ToList());
                    result.Add(dsps);
                }
            }
            return result;
        }

        public IQuoteSubscribeData BuildTickData(DataResponseV1 data, Security security)
        {
            TickSubScribeData result = new TickSubScribeData();
            var ms = data.AsListDictionary();
            // A response without rows gives an empty result, which the handler then drops.
            if (ms == null || ms.Count == 0)
            {
                return result;
            }
            var quoteSecuritySubscribeData = new QuoteSecuritySubscribeData(ms.Count);
            // The explicit element type casts each row from AsListDictionary to
            // Dictionary<QuoteField, object>.
            foreach (Dictionary<QuoteField, object> rsp in ms)
            {
                // The rows are already keyed by QuoteField, so this only copies them; the
                // trade_time rewrite below changes the copy, not the response's own row.
                Dictionary<QuoteField, object> v2 = rsp.ToDictionary(h => h.Key, h => h.Value);

                if (v2.TryGetValue(Weldalio.Core.QuoteFields.trade_time, out var time1))
                {
                    // The integer Unix timestamp becomes a DateTime, matching what the level-2
                    // order dispatcher produces for the same field.
                    v2[Weldalio.Core.QuoteFields.trade_time] = Weldalio.Core.Protocols.WeldalioHelper.UnixTimeStampToDateTime(time1.ValueAsInt32());
                }

                quoteSecuritySubscribeData.Add(v2);
            }
            if (quoteSecuritySubscribeData.Count > 0)
            {
                result.Data.Add(security, quoteSecuritySubscribeData);
            }
            return result;
        }
    }
}
