/*
 * Routes pre-market tick subscriptions to V4. GetRequestModel divides a parameter's securities
 * with SubscriptionUtils.BuildMarketsParam. The supported ones form one PreMarketSubscription, and
 * any others are returned in a TickQuoteRequest under UnRequstModels. DoSubScribe turns each
 * ISubscribeV4 request into a V4 job through the data center.
 */
using App.Parsing;
using App.Quotes.Realtime;
using Api.Quotes.OrdersLevel;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using RealtimeSubscriptions;
using Snapshots;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick
{
    public class PreMarketTickV4SubscribeDispatcher : ITickSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public Guid OwenerUId { get; set; } = ApiGuids.SubscribePreMarketTick;

        public string Name { get; set; } = UiStrings.Text01;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
        {
            List<DataPushJob> jobs = new List<DataPushJob>();
            foreach (ITickQuoteParameter dataModel in dataModelList)
            {
                // A parameter that is not ISubscribeV4 yields no job, so the list can be shorter
                // than the input.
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

            if (division.Securities.Any())
            {
                // Example: with A supported and B not, B alone goes back unhandled with the same
                // fields and A goes into the request below. With only A, nothing goes back.
                if (division.OtherSecurities.Any())
                {
                    table.UnRequstModels.Add(new TickQuoteRequest()
                    {
                        Securities = division.OtherSecurities,
                        Fields = dataModel.Fields
                    });
                }
                // All supported securities share this one request, with no grouping by server key.
                table.RequstModels.Add(new PreMarketSubscription()
                {
                    Securities = division.Securities,
                    Fields = dataModel.Fields
                });
            }
            else
            {
                // The parameter is returned unchanged when none of its securities is supported.
                table.UnRequstModels.Add(dataModel);
            }
            return table;
        }
    }
}
