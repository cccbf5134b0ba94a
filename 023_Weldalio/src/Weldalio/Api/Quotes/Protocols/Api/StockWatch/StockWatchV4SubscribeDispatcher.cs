/*
 * Turns stock watch subscription models into V4 subscriptions. GetRequestParam splits each model's
 * markets into a part to request and a part to leave out, and DoSubScribe subscribes through
 * DataCenter each model that implements the V4 interface and returns the resulting push jobs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Parsing;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.StockWatch;

using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using RealtimeCalcFields;
using Snapshots;

namespace Weldalio.Api.Quotes.Protocols.Api.StockWatch
{
    public class StockWatchV4SubscribeDispatcher : IStockWatchSubscribeDispatcher
    {
        public bool IsEnable
        {
            get;
            set;
        } = true;
        /// <summary>
        /// Identifies this dispatcher by a fixed API GUID; its display name comes from UiStrings.
        /// </summary>
        public Guid OwenerUId { get; set; } = ApiGuids.SubscribeStockWatch;

        public string Name { get; set; } = UiStrings.Text01;

        /// <summary>
        /// 发起订阅
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="dataModelList"></param>
        /// <returns></returns>
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter,
            IList<IStockWatchMarketSubscribeModel> dataModelList)
        {
            var resultList = new List<DataPushJob>();
            // One push job per qualifying model, in input order; models that don't implement
            // ISubscribeV4 are skipped silently, so the result can be shorter than the input.
            foreach (IStockWatchMarketSubscribeModel model in dataModelList)
            {
                ISubscribeV4 subscribeModel = model as ISubscribeV4;
                if (subscribeModel != null)
                {
                    var pushJob = dataCenter.SubscribeDataV4Async(subscribeModel);
                    resultList.Add(pushJob);
                }
            }
            return resultList;
        }

        public IList<IStockWatchSubscribeParam> GetRequestParam(
            IList<IStockWatchMarketSubscribeModel> dataModelList)
        {
            // Builds one parameter object per input model, keeping the input order.
            return dataModelList.Select(v => GetRequestModel(v)).ToList();
        }

        public IStockWatchSubscribeParam GetRequestModel(
            IStockWatchMarketSubscribeModel dataModel)
        {
            StockWatchSubscribeParam temp = new StockWatchSubscribeParam();
            MarketsParam markets = SubscriptionUtils.BuildMarketsParam(dataModel.Markets);
            // Example: markets A and B with only A supported give a request for [A] plus an
            // unrequested model for [B]; if every market is supported, only the request is added.
            if (markets.SupportedMarkets.Any())
            {
                if (markets.UnSupportedMarkets.Any())
                {
                    temp.UnRequstModels.Add(new StockWatchSubscribeModel
                    {
                        Markets = markets.UnSupportedMarkets
                    });
                }

                temp.RequstModels.Add(new StockWatchSubscribeRequest
                {
                    Markets = markets.SupportedMarkets
                });
            }
            else
            {
                // With no supported market at all, the original model is kept unchanged as
                // unrequested.
                temp.UnRequstModels.Add(dataModel);
            }
            return temp;
        }
    }
}
