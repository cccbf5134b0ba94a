/*
 * Builds and starts real-time V4 quote subscriptions. GetRequestModel hands the parameter model to
 * QuoteParamsHelper. For the securities it keeps, the lambda groups them by a shared key resolved
 * from each market and builds one V4 parameter object per group, tagged with that key. DoSubScribe
 * then starts one asynchronous V4 subscription for each parameter that implements ISubscribeV4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Api.Quotes.OrdersLevel;
using Snapshots;
using App.Parsing;
using App.Text;

namespace Dispatching
{
    class RealtimeSubscribeDispatcher : IRealtimeSubscribeDispatcher
    {
        #region Implements IDataDispatcher

        public bool IsEnable { get; set; } = true;

        public Guid OwenerUId { get; set; } = ApiGuids.SubscribeRealtime;
        
        public string Name { get; set; } = UiStrings.Text01;

        /// <summary>
        /// Items that do not implement ISubscribeV4 are skipped silently, so the returned list can
        /// be shorter than the input, and an empty input gives an empty list.
        /// </summary>
        public virtual IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
        {
            List<DataPushJob> ret = new List<DataPushJob>();
            foreach (var item in dataModelList)
            {
                var subscribe = item as ISubscribeV4;
                if (subscribe != null)
                {
                    ret.Add(dataCenter.SubscribeDataV4Async(subscribe));
                }

            }
            return ret;
        }
        #endregion
        public IParamsTable<Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters> GetRequestModel(Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters dataModel)
        {
            // Securities and fields are split into the ones the V4 subscription serves before the
            // lambda builds the requests.
            return QuoteParamsHelper.GetRealtimeParams(dataModel, SubscriptionUtils.BuildMarketsParam, FieldSelector.SplitByHqFinance, (secs, fields) =>
            {
                List<IRealtimeQuoteParameters> ret = new List<IRealtimeQuoteParameters>();
                // Securities that resolve to the same key share one request; for example, five
                // securities spread over two keys yield two parameter objects.
                var groups = secs.GroupBy(s => SubscriptionUtils.ResolveSharedKey(s.Market, StringTable.Text162()));
                foreach (var group in groups)
                {
                    // Each group's parameter object is obtained from DataCenterService.Current and
                    // then filled in, and every group gets the same fields collection.
                    IRealtimeSubscribeParametersV4 a = DataCenterService.Current.Resolve<IRealtimeSubscribeParametersV4>();
                    a.Securities = group.ToList();
                    a.Fields = fields;
                    // The group key becomes ServerTag, so each request carries the key its
                    // securities were grouped by.
                    a.ServerTag = group.Key;
                    ret.Add(a);
                }
                return ret;
            }
            );
        }
    }
}
