/*
 * Maps intraday candle subscription models onto the older V2 path. GetRequestParam wraps each
 * model that has at least one security, unchanged, in its own CandleSubscribeParam. DoSubScribe
 * then turns each security of each model into a separate push job through
 * DataCenter.SubscribeTradeHistoryV2, passing the model's Fields along.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Rules;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Api.Quotes.Protocols.Api.Candle
{
    /// <summary>
    /// 兼容v2协议
    /// intraday Kline请求
    /// 美股Bar数据支持的基准时间:主要以当前时间为基准.11/22(当天)
    ///     get Bar
    ///         栗: .US 1 2020-11-22
    ///     get Bar基准先锋信息
    /// 
    /// FrequentDataInterface   9020  Equities.intraday.kline
    /// </summary>
    public class IntradayCandleV2SubscribeDistractor : ICandleSubscribeDistractor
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
        public string Name { get; set; } = DistractorDefine.MarketV2;


        /// <summary>
        /// Jobs are created per security, not per model: two models with 3 and 2 securities give 5
        /// jobs. An empty input list, or models without securities, give an empty list.
        /// </summary>
        public List<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ICandleMarketSubscribeModel> dataModelList)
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
        /// Models whose Securities is empty are dropped, so the result can be shorter than the
        /// input; a null Securities makes Any throw. Each kept model gets its own param, with the
        /// model in RequstModels and nothing in UnRequstModels.
        /// </summary>
        public List<ICandleSubscribeParam> GetRequestParam(IList<ICandleMarketSubscribeModel> dataModelList)
        {
            var retList = new List<ICandleSubscribeParam>();
            foreach (var dataModel in dataModelList)
            {
                if (dataModel.Securities.Any())
                {
                    var dataModelParam = new CandleSubscribeParam();
                    dataModelParam.RequstModels.Add(dataModel);
                    retList.Add(dataModelParam);
                }
            }
            return retList;
        }
    }
}
