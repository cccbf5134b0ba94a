/*
 * Prepares intraday candle subscriptions for the V4 protocol and starts them. GetRequestModel
 * splits each model's securities with CommonRules.GetRequestSecuritiesV4Rules. Supported
 * securities go into a CandleIntradaySubscribeModelV4 in RequstModels and the rest into
 * UnRequstModels, both keeping the original Fields. DoSubScribe then starts one
 * DataCenter.SubscribeDataV4Async job for each model that implements ISubscribeV4.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Realtime;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Api.Quotes.Protocols.DataModel.Request.Candle.Intraday;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Api.Quotes.Protocols.Api.Candle
{
    /// <summary>
    /// intraday Kline请求
    /// 美股Bar数据支持的基准时间:主要以当前时间为基准.11/22(当天)
    ///     get Bar
    ///         栗: .US 1 2020-11-22
    ///     get Bar基准先锋信息
    /// 
    /// FrequentDataInterface   9020  Equities.intraday.kline
    /// </summary>
    public class IntradayCandleV4SubscribeDistractor : ICandleSubscribeDistractor
    {
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable { get; set; } = true;
        /// <summary>
        /// 插件唯一标识
        /// </summary>
        public Guid OwenerUId { get; set; } = ApiUidDefine.SubscribeIntradayCandle;
        /// <summary>
        /// 插件名称
        /// </summary>
        public string Name { get; set; } = DistractorDefine.MarketV4;


        /// <summary>
        /// A model that does not implement ISubscribeV4 produces no job and no error, so the
        /// returned list can be shorter than the input.
        /// </summary>
        public List<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ICandleMarketSubscribeModel> dataModelList)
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

        /// <summary>
        /// Unlike the V2 variant, every input model yields exactly one param, even when nothing in
        /// it can be requested.
        /// </summary>
        public List<ICandleSubscribeParam> GetRequestParam(IList<ICandleMarketSubscribeModel> dataModelList)
        {
            return dataModelList.Select(param => GetRequestModel(param)).ToList();
        }

        public ICandleSubscribeParam GetRequestModel(ICandleMarketSubscribeModel dataModel)
        {
            var ret = new CandleSubscribeParam();
            // Example: for securities A, B and C, where the rule reports A and B as supported and
            // C as not, RequstModels gets a V4 model with A and B. UnRequstModels gets a
            // CandleSubscribeModel with C, and both carry the input Fields.
            var v4Param = CommonRules.GetRequestSecuritiesV4Rules(dataModel.Securities);
            if (v4Param.SupportedSecurities.Any())
            {
                if (v4Param.UnSupportedSecurities.Any())
                {
                    ret.UnRequstModels.Add(new CandleSubscribeModel()
                    {
                        Securities = v4Param.UnSupportedSecurities,
                        Fields = dataModel.Fields
                    });
                }
                ret.RequstModels.Add(new CandleIntradaySubscribeModelV4()
                {
                    Securities = v4Param.SupportedSecurities,
                    Fields = dataModel.Fields
                });
            }
            else
            {
                // When no security is supported, the original model object is passed through
                // unchanged rather than copied into a new CandleSubscribeModel.
                ret.UnRequstModels.Add(dataModel);
            }
            return ret;
        }
    }
}
