/*
 * Sets up realtime subscriptions for calculated fields over V4. GetRequestModel keeps only fields
 * already registered in CalcFields and securities allowed by the V4 rules, and wraps them in a
 * parameter object resolved from the data center. DoSubScribe then starts one push job for each
 * model that implements ISubscribeV4. Setting RequestInterval also updates the static IntervalSpan
 * that the timers read, so every instance shares the last interval set.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Api.Quotes.Protocols
{
    internal partial class RealtimeClacSubscribeDispatcherV4 : ISubscribeRealtimeCalcFieldsDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.SubscribeRealtime;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketCalc;

        /// <summary>
        /// Exposes the same bag that other code fills; GetRequestFields treats only fields found in
        /// it as supported.
        /// </summary>
        public IProducerConsumerCollection<Weldalio.Core.QuoteField> CalcFields => _calcFields;

        private readonly IProducerConsumerCollection<Weldalio.Core.QuoteField> _calcFields = new ConcurrentBag<Weldalio.Core.QuoteField>();

        /// <summary>
        /// Per-instance default of 3000 ms, which differs from IntervalSpan's default until
        /// RequestInterval is assigned.
        /// </summary>
        private int _requestInterval = 3000;

        /// <summary>
        /// Timer interval in milliseconds of the calc subscribe operations, shared by every instance;
        /// 5000 until a RequestInterval is set (the defaults of the app's realtime calc dispatcher).
        /// </summary>
        internal static int IntervalSpan { get; private set; } = 5000;

        public int RequestInterval
        {
            get => _requestInterval;
            set
            {
                // Values below one second are raised to it: setting 500 stores 1000, while 2000
                // stays 2000.
                _requestInterval = Math.Max(value, 1000);
                // Each set overwrites the shared static, so the most recent assignment on any
                // instance applies to all of them.
                IntervalSpan = _requestInterval;
            }
        }

        public IList<DataPushJob> DoSubScribe(Core.DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var result = new List<DataPushJob>();
            foreach (var item in dataModelList)
            {
                // Models that do not implement ISubscribeV4 are skipped, so the job list can be
                // shorter than the input.
                if (item is ISubscribeV4 v4)
                {
                    result.Add(dataCenter.SubscribeDataV4Async(v4));
                }
            }
            return result;
        }

        private QuoteFieldsParam GetRequestFields(IEnumerable<Core.QuoteField> fields)
        {
            var requestParams = new QuoteFieldsParam();
            foreach (var item in fields)
            {
                // Membership is tested by QuoteField equality against the bag's current contents,
                // so fields added to the bag later are not picked up by earlier splits.
                if (CalcFields.Contains(item))
                {
                    requestParams.SupportedFields.Add(item);
                }
                else
                {
                    requestParams.UnSupportedFields.Add(item);
                }
            }
            return requestParams;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel, CommonParseHelper.GetRequestSecuritiesV4Rules, GetRequestFields, (securrities, fields) =>
            {
                // The parameter object comes from the data center's resolver, so its concrete type
                // depends on what is registered there.
                var src = DataCenterService.Current.Resolve<IRealtimeCalcSubscribeParametersV4>();
                src.Securities = securrities;
                src.Fields = fields;
                return  new List<IRealtimeQuoteParameters>{src };
            });
        }
    }
}
