/*
 * Handles stock-watch subscriptions over the V4 protocol. GetRequestParam maps each model through
 * GetRequestModel, which splits the model's markets into those the V4 rules support and those they
 * don't. DoSubScribe registers each V4-capable model with the data center and collects the push
 * jobs it gets back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.StockWatch;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.StockWatch
{
    public class StockWatchV4SubscribeDistractor : IStockWatchSubscribeDistractor
    {
        public bool IsEnable { get; set; } = true;

        public IList<DataPushJob> DoSubScribe(Core.DataCenter dataCenter, IList<IStockWatchMarketSubscribeModel> dataModelList)
        {
            var dataPushJobs = new List<DataPushJob>();

            foreach (var item in dataModelList)
            {
                // Models that don't implement ISubscribeV4 are skipped without notice, so the list
                // can be shorter than the input.
                if (item is ISubscribeV4 subscribeV4)
                {
                    dataPushJobs.Add(dataCenter.SubscribeDataV4Async(subscribeV4));
                }
            }
            return dataPushJobs;
        }

        public IList<IStockWatchSubscribeParam> GetRequestParam(IList<IStockWatchMarketSubscribeModel> dataModelList)
        {
            // Produces one parameter per model, in input order.
            return dataModelList.Select(param => GetRequestModel(param)).ToList();
        }

        public IStockWatchSubscribeParam GetRequestModel(IStockWatchMarketSubscribeModel dataModel)
        {
            var stockWatchParam = new StockWatchSubscribeParam();

            //证券过滤
            var supporMarketsParam = CommonRules.GetRequestSecuritiesV4Rules(dataModel.Markets);

            // Example: markets {A,B} with only A supported puts {A} in RequstModels and {B} in
            // UnRequstModels. If none are supported, the original model goes to UnRequstModels
            // unchanged.
            if (supporMarketsParam.SupportedMarkets.Any())
            {
                if (supporMarketsParam.UnSupportedMarkets.Any())
                {
                    //添加不支持的证券，用来返回响应消息
                    stockWatchParam.UnRequstModels.Add(new StockWatchSubscribeModel
                    { Markets = supporMarketsParam.UnSupportedMarkets, });
                }

                stockWatchParam.RequstModels.Add(new StockWatchSubscribeModelV4
                {
                    Markets = supporMarketsParam.SupportedMarkets,
                });
            }
            else
            {
                stockWatchParam.UnRequstModels.Add(dataModel);
            }

            return stockWatchParam;
        }

        public Guid OwenerUId { get; set; } = ApiUidDefine.SubscribeStockWatch;
        public string Name { get; set; } = DistractorDefine.MarketV4;
    }
}
