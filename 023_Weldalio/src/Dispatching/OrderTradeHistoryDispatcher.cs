/*
 * Subscribes to V1 trade-history pushes per security and forwards, as OrderSubscribeData lists,
 * only the order packets that match the requested side. GetRequestModel first checks whether the
 * securities support the V1 protocol. If they don't, the parameter goes into UnRequstModels;
 * otherwise it is copied into an OrderQuoteSubscription and requested. DoSubScribe then creates
 * one job per security through SubscribeTradeHistory and attaches the parameter as the job's
 * subscription. The job's Pushed handler filters by packet period and OrderType, parses with
 * BuildOrderSubscribeData and re-raises only non-empty results on the same job.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using App.Parsing;
using DataProtocolHandlers;
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;

namespace Dispatching
{
    internal class OrderTradeHistoryDispatcher : IOrderSubscribeDispatcher
    {
        //----------------------------------------------------
        #region << ----- IApiInterface<IOrderQuoteParameter> ----- >> public--implement

        public bool IsEnable { get; set; }

        public Guid OwenerUId { get; set; }

        public string Name { get; set; }

        //----------------------------------------------------

        public OrderTradeHistoryDispatcher()
        {
            this.IsEnable = true;
            // Same OwenerUId as OrderLevel2RankDispatcher, with Name set to Text04.
            this.OwenerUId = ApiGuids.SubscribeL2Order;
            this.Name = UiStrings.Text04;
        }

        protected DataPushJob SubscribeTradeHistory(DataCenter dataCenter, Security security, List<QuoteField> fields, OrderType orderType)
        {
            DataPushJob job;
            // The fields list and the constant 252 go straight to SubscribeTradeHistoryV1;
            // orderType does not change the request here, it only drives the filter inside the
            // handler.
            job = dataCenter.SubscribeTradeHistoryV1(security, fields, 252);
            job.Pushed += delegate (DataPushJob sender, DataResponse pushedData)
            {
                var data = pushedData as DataResponseV1;
                if (data != null)
                {
                    //过滤掉 按笔订单数据 (按笔委托需要订阅独立接口 科创板（688）的逐笔挂单才能收到 科创板最新服务端没有在该协议推送 ，这样的订阅模式对科创板来讲，会浪费带宽)
                    if ((orderType == OrderType.Buy && data.GetPacket()?.FirstHead().nPeriod == 7173) ||
                        (orderType == OrderType.Sell && data.GetPacket()?.FirstHead().nPeriod == 7174)
                        )
                    {
                        var iData = BuildOrderSubscribeData(data, security);
                        if (iData.Data.Count > 0)   //此处免得刷屏
                            job.RaisePushedEvent(iData);
                    }
                }
            };
            return job;
        }

        #endregion

        #region << ----- IDataDispatcher<IOrderQuoteParameter> ----- >> public--implement

        /// <summary>
        /// 每个分发器要订阅股票的时候需要构建数据模型,数据模型由具体的产品确定这里提供泛型，为数据模型变更
        /// 提供灵活性
        /// </summary>
        public IParamsTable<IOrderQuoteParameter> GetRequestModel(IOrderQuoteParameter dataModel)
        {
            var protocol = new OrderSubscribeParam();

            //逻辑：如果该股票不支持 v1 协议，需要特殊处理(会抛弃部分栏位)，转换为 v0 协议
            if (!DataCenter.IsHqSupportV1Dispather(dataModel.Securities))
            {
                protocol.UnRequstModels.Add(dataModel);
                return protocol;
            }

            // Only Securities, Fields, SuperTrade and OrderType are carried from the incoming
            // parameter into the new request model.
            var protocolModel = new OrderQuoteSubscription()
            {
                Securities = dataModel.Securities,
                Fields = dataModel.Fields,
                SuperTrade = dataModel.SuperTrade,
                OrderType = dataModel.OrderType,
            };

            protocol.RequstModels.Add(protocolModel);

            return protocol;
        }

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IOrderQuoteParameter> dataModelList)
        {
            List<DataPushJob> jobs = new List<DataPushJob>();
            foreach (IOrderQuoteParameter item in dataModelList)
            {
                foreach (Security security in item.Securities)
                {
                    // 请求
                    DataPushJob job = SubscribeTradeHistory(dataCenter, security, item.Fields.ToList(), item.OrderType);
                    // 订阅
                    job.Subscription.Subscribe = item as ISubscribe;
                    jobs.Add(job);
                }
            }
            return jobs;
        }
        #endregion

        /// <summary>
        /// 将数据解析成对应的数据模型(OrderSubscribeData)
        /// </summary>
        public IOrderSubscribeData BuildOrderSubscribeData(DataResponseV1 dataResponse, Security security)
        {

            var result = new OrderSubscribeData()
            {
                Data = new List<IOrderReplyItem>(),
            };
            // A null or empty list returns an empty result, which the push handler then drops
            // because its Data.Count is 0.
            var orderDatas = dataResponse.AsStockOrderDataList();
            if (orderDatas == null || orderDatas.Count <= 0)
            {
                return result;
            }

            // Push responses use Ascending and all others Descending, the same rule as the level-2
            // rank parser.
            var rounding = Direction.Descending;
            if (dataResponse.IsPushResponse)
            {
                rounding = Direction.Ascending;
            }

            foreach (var data in orderDatas)
            {
                // Each parsed entry maps to one reply item in the same order. Numeric info fields
                // are cast to uint, and code, market and volumes are copied from the entry.
                var itemData = new OrderReplyItem()
                {
                    Time = (uint)data.info.m_lTime,
                    Price = data.info.m_hxPrice.Apply(rounding),
                    Count = data.info.m_hxCount.Apply(rounding),
                    Record = (uint)data.info.m_nRecord,
                    Total = (uint)data.info.m_nTotal,
                    Oldcode = data.code,
                    OldMarket = data.Market,
                    OrderOptions = (uint)data.info.m_nOrderLength,
                    Volumes = data.volumes,
                };
                result.Data.Add(itemData);
            }

            return result;
        }

    }

}
