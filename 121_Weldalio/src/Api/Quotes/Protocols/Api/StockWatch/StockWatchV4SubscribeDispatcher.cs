/*
 * Prepares and starts version-4 stock-watch subscriptions. GetRequestParam builds one split per
 * input model, using CommonParseHelper to divide the model's markets into supported and
 * unsupported ones. DoSubScribe then subscribes each model that implements ISubscribeV4 and
 * returns the resulting push jobs.
 */
using System;
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Api.StockWatch;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.StockWatch;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
namespace Weldalio.Api.Quotes.Protocols.Api.StockWatch
{
    public class StockWatchV4SubscribeDispatcher : IStockWatchSubscribeDispatcher
    {      
        public Guid OwenerUId { get; set; } = ApiGuids.SubscribeStockWatch;

        public string Name { get; set; } = DispatcherDefine.MarketV4;

        public bool IsEnable { get; set; } = true;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IStockWatchMarketSubscribeModel> dataModelList)
        {
            List<DataPushJob> pushJobs = new List<DataPushJob>();
            foreach (var datamodel in dataModelList)
            {
                // Models that do not implement ISubscribeV4 are skipped without a log, so fewer
                // jobs than models can come back.
                ISubscribeV4? subparam = datamodel as ISubscribeV4;
                if (subparam != null)
                {
                    pushJobs.Add(dataCenter.SubscribeDataV4Async(subparam));
                }                
            }
            return pushJobs;
        }

        public IList<IStockWatchSubscribeParam> GetRequestParam(IList<IStockWatchMarketSubscribeModel> dataModelList)
        {
            // Produces one param per model, in input order.
            return dataModelList.Select(param => GetRequestModel(param)).ToList();
        }

        public IStockWatchSubscribeParam GetRequestModel(IStockWatchMarketSubscribeModel dataModel)
        {
            StockWatchSubscribeParam param = new StockWatchSubscribeParam();
            MarketsParam marketscv = CommonParseHelper.GetRequestSecuritiesV4Rules(dataModel.Markets);
            // For markets A and B with only A supported, RequstModels gets a V4 model for A and
            // UnRequstModels gets a plain model for B.
            if (marketscv.SupportedMarkets.Any())
            {
                if (marketscv.UnSupportedMarkets.Any())
                {
                    param.UnRequstModels.Add(new StockWatchSubscribeModel()
                    {
                        Markets = marketscv.UnSupportedMarkets
                    });
                }
                param.RequstModels.Add(new StockWatchSubscribeModelV4()
                {
                    Markets = marketscv.SupportedMarkets
                });
            }
            else
            {
                // With no supported market, the original model is passed on whole as unrequested.
                param.UnRequstModels.Add(dataModel);
            }
            return param;
        }
    }
}
