/*
 * Subscribes to level-2 buy or sell order-rank pushes for each requested security and turns each
 * V2 push into an OrderSubscribeData list of order items. DoSubScribe walks every parameter and
 * every security in it, and calls SubscribeLevel2Rank once per security. That method picks the buy
 * or sell packet id, asks the DataCenter for a push job and hooks the job's Pushed event. Each
 * push is parsed by BuildOrderSubscribeData and re-raised on the same job only when it yields at
 * least one item. GetRequestModel passes the parameter through unchanged as a requested model.
 */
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
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Weldalio.DataModel.Business;

namespace Dispatching
{
    internal class OrderLevel2RankDispatcher : IOrderSubscribeDispatcher
    {
        //----------------------------------------------------
        #region << ----- IApiInterface<IOrderQuoteParameter> ----- >> public--implement

        public bool IsEnable { get; set; }

        public Guid OwenerUId { get; set; }

        public string Name { get; set; }

        //----------------------------------------------------

        public OrderLevel2RankDispatcher()
        {
            this.IsEnable = true;
            // Shares ApiGuids.SubscribeL2Order with OrderTradeHistoryDispatcher; the two
            // dispatchers differ in Name, which is Text03 here and Text04 there.
            this.OwenerUId = ApiGuids.SubscribeL2Order;
            this.Name = UiStrings.Text03;
        }

        protected DataPushJob SubscribeLevel2Rank(DataCenter dataCenter, Security security, List<QuoteField> fields, OrderType orderType)
        {
            DataPushJob job;
            // OrderType.Buy maps to the buy-order packet id; every other OrderType value, not only
            // Sell, gets the sell-order packet id.
            Level2SubscribeId id = (orderType == OrderType.Buy ? Level2SubscribeId.PACKET_ID_PUSH_LEV2_BUYORDER : Level2SubscribeId.PACKET_ID_PUSH_LEV2_SELLORDER);
            job = dataCenter.SubscribeLevel2RankV2((int)id, security);
            // The handler captures job and security, so each push is parsed against the security
            // this job was created for and re-raised on this same job.
            job.Pushed += delegate (DataPushJob sender, DataResponse pushedData)
            {
                // Only DataResponseV2 pushes are handled; a push of any other response type fails
                // the cast and is ignored.
                var data = pushedData as DataResponseV2;
                if (data != null)
                {
                    var iData = BuildOrderSubscribeData(data, security);
                    if (iData.Data.Count > 0)   //此处免得刷屏
                        job.RaisePushedEvent(iData);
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
            // No filtering is done here: the parameter is added to RequstModels as is, so every
            // security in it is requested.
            var protocol = new OrderSubscribeParam();
            protocol.RequstModels.Add(dataModel);
            return protocol;
        }

        /// <summary>
        /// Produces one job per (parameter, security) pair, so two parameters naming the same
        /// security give two separate jobs, and a parameter with no securities adds none.
        /// </summary>
        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<IOrderQuoteParameter> dataModelList)
        {
            List<DataPushJob> jobs = new List<DataPushJob>();
            foreach (IOrderQuoteParameter item in dataModelList)
            {
                foreach (Security security in item.Securities)
                {
                    // 请求
                    DataPushJob job = SubscribeLevel2Rank(dataCenter, security, item.Fields.ToList(), item.OrderType);
                    jobs.Add(job);
                }
            }
            return jobs;
        }
        #endregion

        /// <summary>
        /// 将数据解析成对应的数据模型(OrderSubscribeData)
        /// </summary>
        public IOrderSubscribeData BuildOrderSubscribeData(DataResponseV2 dataResponse, Security security)
        {
            var result = new OrderSubscribeData()
            {
                Data = new List<IOrderReplyItem>()
            };
            // A null or empty order list returns the empty result, which the push handler then
            // discards because its Data.Count is 0.
            var orderDatas = dataResponse.AsStockOrderDataList();
            if (orderDatas == null || orderDatas.Count <= 0)
            {
                return result;
            }

            // Push responses apply Direction.Ascending to price and count; any other response uses
            // Direction.Descending.
            var rounding = Direction.Descending;
            if (dataResponse.IsPushResponse)
            {
                rounding = Direction.Ascending;
            }

            foreach (var data in orderDatas)
            {
                // Code and market are taken from each parsed entry, not from the subscribed
                // security. OrderOptions is filled from m_nOrderLength.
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
