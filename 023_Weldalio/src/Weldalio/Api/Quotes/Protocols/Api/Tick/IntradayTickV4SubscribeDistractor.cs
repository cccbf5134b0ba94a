/*
 * Prepares intraday tick subscriptions for the V4 protocol and starts them. GetRequestModel splits
 * each model's securities with CommonRules.GetRequestSecuritiesV4Rules into a
 * TickIntradaySubscribeModelV4 in RequstModels and a TickSubscribeModel in UnRequstModels, both
 * keeping the original Fields. DoSubScribe starts one SubscribeDataV4Async job for each model that
 * implements ISubscribeV4.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Realtime;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Api.Quotes.Protocols.DataModel.Request.Tick.Intraday;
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
    /// 实时Tick行情 
    /// FrequentDataInterface   9030   Equities.intraday.trade
    /// </summary>
    public class IntradayTickV4SubscribeDistractor : ITickSubscribeDistractor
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
        public string Name { get; set; } = DistractorDefine.MarketV4;

        /// <summary>
        /// A model that does not implement ISubscribeV4 is skipped silently, so fewer jobs than
        /// models can come back.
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
            // Each input model yields exactly one param, even when none of its securities can be
            // requested.
            return dataModelList.Select(param => GetRequestModel(param)).ToList();
        }

        public ITickSubscribeParam GetRequestModel(ITickMarketSubscribeModel dataModel)
        {
            var ret = new TickSubscribeParam();
            // Example: if A and B are supported and C is not, RequstModels holds a V4 model with A
            // and B, and UnRequstModels holds a TickSubscribeModel with C. If every security is
            // supported, UnRequstModels stays empty.
            var v4Param = CommonRules.GetRequestSecuritiesV4Rules(dataModel.Securities);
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
                ret.RequstModels.Add(new TickIntradaySubscribeModelV4()
                {
                    Securities = v4Param.SupportedSecurities,
                    Fields = dataModel.Fields
                });
            }
            else
            {
                // When no security is supported, the input model itself is passed on as
                // unrequested.
                ret.UnRequstModels.Add(dataModel);
            }
            return ret;
        }
    }
}
