/*
 * Routes intraday tick subscriptions for supported markets to V4 subscriptions, one per server
 * key. GetRequestModel splits a parameter's securities with SubscriptionUtils.BuildMarketsParam.
 * The supported ones are grouped into IntradaySubscription requests, the rest go back as an
 * unhandled TickQuoteRequest, and a parameter with no supported securities is returned whole.
 * DoSubScribe then opens one V4 job per request that implements ISubscribeV4 and skips any other.
 */
using App.Parsing;
using App.Quotes.Realtime;
using App.Text;
using Api.Quotes.OrdersLevel;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using RealtimeSubscriptions;
using Snapshots;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dispatching
{
    internal class IntradayTickV4Dispatcher : ITickSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public Guid OwenerUId { get; set; } = ApiGuids.SubscribeIntradayTick;

        public string Name { get; set; } = UiStrings.Text01;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
        {
            List<DataPushJob> jobs = new List<DataPushJob>();
            foreach (ITickQuoteParameter dataModel in dataModelList)
            {
                // A parameter that is not ISubscribeV4 gets no job, so the returned list can be
                // shorter than the input.
                ISubscribeV4 model = dataModel as ISubscribeV4;
                if (model != null)
                {
                    jobs.Add(dataCenter.SubscribeDataV4Async(model));
                }
            }
            return jobs;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            ParamsTable<ITickQuoteParameter> table = new ParamsTable<ITickQuoteParameter>();
            //分成两部分 如果有TraceRt 说明在走主推
            var division = SubscriptionUtils.BuildMarketsParam(dataModel.Securities);

            // If nothing is supported, the original parameter is passed back unchanged rather than
            // split into a partial request.
            if (division.Securities.Any())
            {
                // Example: with A and B supported and C not, C alone goes to UnRequstModels with
                // the same fields, while A and B continue to the grouping below.
                if (division.OtherSecurities.Any())
                {
                    table.UnRequstModels.Add(new App.Quotes.Realtime.TickQuoteRequest()
                    {
                        Securities = division.OtherSecurities,
                        Fields = dataModel.Fields
                    });
                }
                // One subscription is added per server key, each carrying only the group's
                // members.
                var group = from a in division.Securities
                            group a by SubscriptionUtils.ResolveSharedKey(a.Market, StringTable.Text162());

                // Every group shares the parameter's fields, so supported securities that resolve
                // to two keys yield two requests.
                foreach (var gr in group)
                {
                    table.RequstModels.Add(new IntradaySubscription()
                    {
                        Securities = gr.ToList(),
                        ServerTag = gr.Key,
                        Fields = dataModel.Fields
                    });
                }
            }
            else
            {
                table.UnRequstModels.Add(dataModel);
            }
            return table;
        }
    }
}
