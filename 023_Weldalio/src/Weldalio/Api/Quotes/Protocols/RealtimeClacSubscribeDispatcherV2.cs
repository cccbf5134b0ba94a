/*
 * Subscribes realtime calculated fields over V2. GetRequestModel calls ProtocolCommon with two
 * rules: a securities rule that marks every security supported, and a fields rule that accepts a
 * field only when it is in CalcFields or is a DataApiField. The supported part becomes one
 * IRealtimeCalcSubscribeParametersV2 resolved from the data center service. DoSubScribe sends each
 * model that implements ISubscribeV2 as one V2 subscription job.
 */
#region using directives
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Api.Quotes.DataModel.Protocols.V2.Realtime;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;

#endregion using directives

namespace Weldalio.Api.Quotes.Protocols
{
    internal partial class RealtimeClacSubscribeDispatcherV2 : ISubscribeRealtimeCalcFieldsDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.SubscribeRealtime;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketCalcV2;

        /// <summary>
        /// Concurrent collection of the calculated fields this dispatcher accepts. GetRequestFields
        /// checks each field against it, so adding a field here makes it requestable.
        /// </summary>
        public IProducerConsumerCollection<QuoteField> CalcFields { get; } = new ConcurrentBag<QuoteField>();

        /// <summary>
        /// Timer interval in milliseconds of the calc subscribe operation, shared by every instance;
        /// 5000 until a RequestInterval is set (the default of the app's realtime calc dispatcher).
        /// </summary>
        internal static int IntervalSpan { get; private set; } = 5000;

        private int _requestInterval;
        public int RequestInterval {
            get => _requestInterval; set
            {
                // Values below 1000 are raised to 1000: setting 200 stores 1000, and setting 7000
                // stores 7000. The same value overwrites the static IntervalSpan, so the last
                // setter called on any instance decides it for all instances.
                _requestInterval = Math.Max(value, 1000);
                IntervalSpan = _requestInterval;
            }
        }

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            var jobList = new List<DataPushJob>();
            foreach (var subscribeData in dataModelList)
            {
                // A model that does not implement ISubscribeV2 produces no job.
                if (subscribeData is not ISubscribeV2 realtimeParam)
                {
                    continue;
                }
                jobList.Add(dataCenter.SubscribeDataV2Async(realtimeParam));
            }
            return jobList;
        }
        private QuoteFieldsParam GetRequestFields(IEnumerable<QuoteField> fields)
        {
            var quoteFields = new QuoteFieldsParam();
            foreach (var field in fields)
            {
                // A DataApiField is accepted even when it is not in CalcFields. Any other field
                // that is not listed goes to UnSupportedFields.
                if (CalcFields.Contains(field) || field is DataApiField)
                {
                    quoteFields.SupportedFields.Add(field);
                }
                else
                {
                    quoteFields.UnSupportedFields.Add(field);
                }
            }
            return quoteFields;
        }

        internal static SecuritiesParam GetRequestSecurities(IEnumerable<Security> securities)
        {
            var requestSecs = new SecuritiesParam();
            // No security is rejected here, so UnSupportedSecurities stays empty.
            requestSecs.SupportedSecurities.AddRange(securities);
            return requestSecs;
        }

        public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
        {
            return ProtocolCommon.CreateRealtimeRequestParams(dataModel, GetRequestSecurities, GetRequestFields, (securrities, fields) =>
            {
                // Each call of this builder resolves one parameter object and gives it all
                // supported securities and fields. The supported part therefore becomes a single
                // request model.
                var realtimeParam = DataCenterService.Current.Resolve<IRealtimeCalcSubscribeParametersV2>();
                realtimeParam.Securities = securrities;
                realtimeParam.Fields = fields;
                return new List<IRealtimeQuoteParameters> { realtimeParam };
            });
        }
    }
}
