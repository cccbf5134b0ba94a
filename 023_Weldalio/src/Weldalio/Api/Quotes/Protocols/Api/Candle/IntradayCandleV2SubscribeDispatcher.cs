/*
 * Subscribes intraday candles over the V2 market protocol. GetRequestModel turns a parameter set
 * into a single request model without changing it. DoSubScribe then opens one trade-history push
 * job for each security of every parameter set it receives.
 */
#region using directives
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;

#endregion using directives

namespace Weldalio.Api.Quotes.Protocols.Api.Candle
{
    internal class IntradayCandleV2SubscribeDispatcher : ICandleSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.SubscribeIntradayCandle;

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV2;

        public List<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ICandleQuoteParameters> dataModelList)
        {
            var jobList = new List<DataPushJob>();
            foreach (var subscribeData in dataModelList)
            {
                foreach (var secuirty in subscribeData.Securities)
                {
                    // Each security gets its own job, so a parameter set with three securities
                    // adds three jobs, and all of them use that set's Fields.
                    jobList.Add(dataCenter.SubscribeTradeHistoryV2(secuirty, subscribeData.Fields));
                }
            }
            return jobList;
        }

        public IParamsTable<ICandleQuoteParameters> GetRequestModel(ICandleQuoteParameters dataModel)
        {
            var requestTable = new DivideParamsTable<ICandleQuoteParameters>();
            // Nothing is split or filtered here: the whole model goes to RequstModels and
            // UnRequstModels stays empty, even when the model has no securities.
            requestTable.RequstModels.Add(dataModel);
            return requestTable;
        }
    }
}
