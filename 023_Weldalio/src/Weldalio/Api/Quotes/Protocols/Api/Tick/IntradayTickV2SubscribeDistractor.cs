/*
 * Maps intraday tick subscription models onto the older V2 path. GetRequestParam wraps each model
 * that has securities, unchanged, in its own TickSubscribeParam. DoSubScribe starts one
 * DataCenter.SubscribeTradeHistoryV2 job for each security, passing the model's Fields.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Api.Quotes.Protocols.DataModel.Tick;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Api.Quotes.Protocols.Api.Tick
{
    /// <summary>
    /// 使用V2协议,兼容代码
    /// 实时Tick行情 
    /// FrequentDataInterface   9030   Equities.intraday.trade
    /// </summary>
    public class IntradayTickV2SubscribeDistractor : ITickSubscribeDistractor
    {

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable { get; set; } = true;
        /// <summary>
        /// 插件唯一标识
        /// </summary>
        public Guid OwenerUId { get; set; } = ApiUidDefine.SubscribeIntradayTick;
        /// <summary>
        /// 插件名称
        /// </summary>
        public string Name { get; set; } = DistractorDefine.MarketV2;

        /// <summary>
        /// Jobs are created per security, not per model: models with 3 and 2 securities give 5
        /// jobs. An empty input list gives none.
        /// </summary>
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickMarketSubscribeModel> dataModelList)
        {
            var retList = new List<DataPushJob>();
            foreach (var dataModel in dataModelList)
            {
                foreach (var securitie in dataModel.Securities)
                {
                    retList.Add(dataCenter.SubscribeTradeHistoryV2(securitie, dataModel.Fields));
                }
            }
            return retList;
        }

        /// <summary>
        /// Models with an empty Securities are dropped, so the result may be shorter than the
        /// input; a null Securities makes Any throw. Kept models go straight into RequstModels,
        /// leaving UnRequstModels empty.
        /// </summary>
        public IList<ITickSubscribeParam> GetRequestParam(IList<ITickMarketSubscribeModel> dataModelList)
        {
            var retList = new List<ITickSubscribeParam>();
            foreach (var dataModel in dataModelList)
            {
                if (dataModel.Securities.Any())
                {
                    var dataModelParam = new TickSubscribeParam();
                    dataModelParam.RequstModels.Add(dataModel);
                    retList.Add(dataModelParam);
                }
            }
            return retList;
        }
    }
}
