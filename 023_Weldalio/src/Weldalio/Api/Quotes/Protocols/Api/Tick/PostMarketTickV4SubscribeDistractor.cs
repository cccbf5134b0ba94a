/*
 * Prepares post-market tick subscriptions for the V4 protocol and starts them. GetRequestModel
 * splits each model's securities with RealtimeRules.GetRequestSecuritiesV4Rules, whereas the
 * intraday and pre-market tick classes use CommonRules. Supported securities go into a
 * TickPostMarketSubscribeModelV4 and the rest into a TickSubscribeModel. DoSubScribe starts one
 * SubscribeDataV4Async job for each model that implements ISubscribeV4.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Realtime;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Api.Quotes.Protocols.DataModel.Request.Tick.Intraday;
using Weldalio.Api.Quotes.Protocols.DataModel.Request.Tick.PostMarket;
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
    /// 盘后Tick行情 request
    /// FrequentDataInterface     9040    Equities.posMkt.trade
    /// </summary>
    public class PostMarketTickV4SubscribeDistractor : ITickSubscribeDistractor
    {
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable { get; set; } = true;
        /// <summary>
        /// 插件唯一标识
        /// </summary>
        public Guid OwenerUId { get; set; } = ApiUidDefine.SubscribePostMarketTick;
        /// <summary>
        /// 插件名称
        /// </summary>
        public string Name { get; set; } = DistractorDefine.MarketV4;

        /// <summary>
        /// Models that do not implement ISubscribeV4 yield no job, and an empty input list yields
        /// an empty result.
        /// </summary>
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickMarketSubscribeModel> dataModelList)
        {
            var retList = new List<DataPushJob>();
            foreach (var dataModel in dataModelList)
            {
                if (dataModel is ISubscribeV4 v4)
                {
                    retList.Add(dataCenter.SubscribeDataV4Async(v4));
                }
            }
            return retList;
        }

        public IList<ITickSubscribeParam> GetRequestParam(IList<ITickMarketSubscribeModel> dataModelList)
        {
            // The mapping is one-to-one: each input model gives exactly one param.
            return dataModelList.Select(param => GetRequestModel(param)).ToList();
        }

        public ITickSubscribeParam GetRequestModel(ITickMarketSubscribeModel dataModel)
        {
            var ret = new TickSubscribeParam();
            // Example: if A and B are supported and C is not, A and B go into the post-market V4
            // model in RequstModels and C into a TickSubscribeModel in UnRequstModels, with Fields
            // copied to both.
            var v4Param = RealtimeRules.GetRequestSecuritiesV4Rules(dataModel.Securities);
            if (v4Param.SupportedSecurities.Any())
            {
                if (v4Param.UnSupportedSecurities.Any())
                {
                    ret.UnRequstModels.Add(new TickSubscribeModel()
                    {
                        Securities = v4Param.UnSupportedSecurities,
                        Fields = dataModel.Fields
                    });
                }
                ret.RequstModels.Add(new TickPostMarketSubscribeModelV4()
                {
                    Securities = v4Param.SupportedSecurities,
                    Fields = dataModel.Fields
                });
            }
            else
            {
                // When nothing is supported, the original model goes into UnRequstModels unchanged
                // and RequstModels stays empty.
                ret.UnRequstModels.Add(dataModel);
            }
            return ret;
        }
    }
}
