/*
 * Subscribes every security of every tick parameter to level-2 order pushes and turns each pushed
 * response into tick data keyed by that one security. DoSubScribe calls SubscribeSecurity once per
 * security, which opens a push job on the DataCenter and attaches a handler. The handler hands
 * each DataResponseV2 to BuildTickData and re-raises the result on the same job. BuildTickData
 * re-keys each row by QuoteField and converts trade_time to a DateTime.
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
    class Level2TickOrderDispatcher : ITickOrderSubscribeDispatcher
        , IDataDispatcher
        , IDivideParamters<ITickQuoteParameter>
    {
        public bool IsEnable { get; set; } = true;

        public Guid OwenerUId { get; set; } = ApiGuids.SubscribeL2OrderTick;

        public string Name { get; set; } = global::App.Parsing.UiStrings.Text03;

        /// <summary>
        /// No check is made here, so every parameter lands in RequstModels and none is moved to
        /// UnRequstModels.
        /// </summary>
        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter parameter)
        {
            var result = new TickSubscribeParam();
            result.RequstModels.Add(parameter);
            return result;
        }

        /// <summary>
        /// The handler closes over this one security, so every row pushed on this job is filed
        /// under it.
        /// </summary>
        protected DataPushJob SubscribeSecurity(DataCenter dataCenter, Security security, List<QuoteField> fields)
        {
            Level2SubscribeId packetId = Level2SubscribeId.PACKET_ID_PUSH_REQUEST_LEV2_ORDER;
            DataPushJob job = dataCenter.SubscribeLevel2Order((int)packetId, security, fields);
            job.Pushed += (sender, response) =>
            {
                DataResponseV2 responseV2;
                // Responses that are not DataResponseV2 are dropped without raising anything.
                if ((responseV2 = response as DataResponseV2) != null)
                {
                    var data = this.BuildTickData(responseV2, security);
                    // Listeners only see pushes that carry data; an empty or null row list from
                    // BuildTickData is swallowed here.
                    if (data.Data.Count > 0) job.RaisePushedEvent(data);
                }
            };
            return job;
        }
        /// <summary>
        /// Jobs are created per security, not per parameter, so two parameters with 3 and 2
        /// securities give 5 jobs in that order; each job gets its own copy of the field list.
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

        public IQuoteSubscribeData BuildTickData(DataResponseV2 data, Security security)
        {
            TickSubScribeData result = new TickSubScribeData();
            var ms = data.AsListDictionary();
            // A push with no rows still returns an empty result, whose empty Data the handler then
            // filters out.
            if (ms == null || ms.Count == 0)
            {
                return result;
            }
            var quoteSecuritySubscribeData = new QuoteSecuritySubscribeData(ms.Count);
            foreach (var rsp in ms)
            {
                // Each row is rebuilt with its keys cast to QuoteField and each entry unwrapped to
                // its value member.
                Dictionary<QuoteField, object> v2 = rsp.ToDictionary(h => (QuoteField)h.Key, h => h.Value.value);

                if (v2.TryGetValue(Weldalio.Core.QuoteFields.trade_time, out var time1))
                {
                    // The raw integer Unix timestamp is replaced in place with a DateTime, so
                    // consumers read trade_time as a date rather than a number.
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
