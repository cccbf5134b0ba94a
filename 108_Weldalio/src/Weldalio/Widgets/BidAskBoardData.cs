/*
 * Supplies order-book data for a bid/ask board through two IBidAskRankBoardData sources, which
 * report results by raising OnIndexChanged with an IOrderLevel or with empty args. PriceOrderData
 * makes one merged order-levels query per StartDataFeed, reports the first level it gets back, and
 * does not support lookup by time. OneRankData requests a Level2 rank snapshot and keeps every
 * record in all_reply. It then subscribes to pushes that append further records, and
 * IndexTimeSearch later binary-searches that history by timestamp. GetDataInfo turns each raw
 * record into a SuperTradeDataInfo before it is raised, and StopDataFeed ends the subscription
 * that StartDataFeed opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.DataAccess.Business;
using System.Threading.Tasks;

namespace Weldalio.Widgets
{

    /// <summary>
    /// Order-level source with no history: Clear and StopDataFeed do nothing and IndexTimeSearch
    /// always returns false.
    /// </summary>
    internal class PriceOrderData : IBidAskRankBoardData
    {
        public bool SupportLocateExactly => true;

        public event EventHandler<IndexEventArgs> OnIndexChanged;

        public void Clear() { }

        public bool IndexTimeSearch(DateTime time)
        {
            return false;
        }

        public async Task StartDataFeed(string key, Security security)
        {
            try
            {
                // Only the exact key "sell" selects the sell side; any other key, including null,
                // queries the buy side.
                EntrustType entrust = key == "sell" ? EntrustType.Sell : EntrustType.Buy;
                IOrdersLevelParameters parameters = Weldalio.Core.DataCenter.DataAccessor.ParameterFactory.Business.CreateOrdersLevelParameters(security, entrust.GetRequestType(), "1", 200, true);
                // Merged levels are requested, and only the first level in the reply is reported.
                parameters.OrderLevelsType = OrderLevelsType.Merge;
                IOrdersLevelReplyData reply = await Weldalio.Core.DataCenter.DataAccessor.QueryOrdersLevelAsync(parameters);
                // A bad reply and an empty level list are both raised with null IndexData, so
                // listeners get the same empty state in either case.
                if (reply.IsBad)
                {
                    OnIndexChanged?.Invoke(this, new IndexEventArgs()); 
                }
                else if (reply.Data.OrderLevels.Count == 0)
                {
                    OnIndexChanged?.Invoke(this, new IndexEventArgs());
                }
                else
                {
                    OnIndexChanged?.Invoke(this, new IndexEventArgs() { IndexData = reply.Data.OrderLevels.FirstOrDefault() });
                }

            }
            catch (Exception e)
            {
                // Exceptions from the query are logged and turned into an empty event instead of
                // propagating out of the awaited task.
                Logger.Info($"{"DoLevel2Request"}.{"on_reply"} error:{e.Message}", true);
                OnIndexChanged?.Invoke(this, new IndexEventArgs());
            }
        }

        public void StopDataFeed()
        { }
    }

    /// <summary>
    /// 一档十档数据
    /// </summary>
    internal class OneRankData : IBidAskRankBoardData
    {
        /// <summary>
        /// Default request and subscription ids; StartDataFeed overwrites them for the "AllBuy",
        /// "AllSell" and "sell" keys and keeps their current values for any other key.
        /// </summary>
        private Level2RequestId requestid = Level2RequestId.Level2RankReply;
        private Level2SubscribeId subscribeid = Level2SubscribeId.Level2RankSub;
        /// <summary>
        /// Rank records in arrival order: the snapshot from StartDataFeed followed by each pushed
        /// record; IndexTimeSearch searches it and Clear replaces it.
        /// </summary>
        private AllRankOrderReplyDataV2 all_reply = new AllRankOrderReplyDataV2();
        private readonly object locker = new object(); private DataPushJob push_Rank_job;

        public event EventHandler<IndexEventArgs> OnIndexChanged;

        /// <summary>
        /// Returns null for a null record. Each Volumes entry packs a quantity in its low 24 bits
        /// and a large-order flag in bit 27. Example: entries 0x8000064 and 50 give volumes 100 and
        /// 50 with one flagged, so TotalLargeCount 1 and TotalLargeQuantity 100; if the record is
        /// complete, TotalCount 2 and TotalQuantity 150.
        /// </summary>
        private static SuperTradeDataInfo GetDataInfo(RankOrder_ReplyDataV2 reply)
        {
            if (null == reply)
            {
                return null;
            }
            SuperTradeDataInfo info = new SuperTradeDataInfo();
            double totalDiagramQty = 0;
            double totalBidDiagramQty = 0;
            int totalBigCount = 0;
            int totalCount = reply.Volumes.Count;

            // A NaN price is reported as 0, because converting NaN to decimal would throw.
            info.Price = double.IsNaN(reply.Price) ? 0 : (decimal)reply.Price;
            info.OrderQueue = new List<IOrderLevelItem>(totalCount);
            // Every queue item carries the record's single timestamp.
            DateTime orderTime = converter.to_datetime((long)reply.time,-28800,false);
            foreach (int item in reply.Volumes)
            {
                long volume = (item & 0xFFFFFFL);
                totalDiagramQty += (int)volume;
                bool isbid = false;
                if ((item & 0x8000000) > 0)
                {
                    totalBidDiagramQty += (int)volume;
                    totalBigCount++;
                    isbid = true;
                }
                info.OrderQueue.Add(new SuperTradeDataItem() { Volume = volume, IsBid = isbid,Time = orderTime});
            }
            info.TotalLargeCount = totalBigCount;
            info.TotalLargeQuantity = (int)totalBidDiagramQty;
            // When Total matches the record count, the queue is complete and the local sums are
            // used; otherwise only Total is known and TotalQuantity is reported as 0.
            if (reply.Total == reply.GetRecord())
            {
                info.TotalCount = totalCount;
                info.TotalQuantity = (int)totalDiagramQty;
            }
            else
            {
                info.TotalCount = (int)reply.Total;
                info.TotalQuantity = 0;
            }
            return info;
        }
        /// <summary>
        /// The lock serialises appends made from push callbacks; a null all_reply skips the append.
        /// </summary>
        private void on_push(RankOrder_ReplyDataV2 data)
        {
            lock (locker)
            {
                all_reply?.list.Add(data);
            } 
        }
        /// <summary>
        /// Unhooks the handler before stopping so later pushes no longer reach this instance; does
        /// nothing when no job is running.
        /// </summary>
        public void StopDataFeed()
        {
            if(null != push_Rank_job)
            {
                push_Rank_job.Pushed -= DoSubScribeRankReply;
                push_Rank_job.Stop();
                push_Rank_job = null;
            }
        }
        /// <summary>
        /// Drops all stored history and raises null IndexData so listeners can blank their display.
        /// </summary>
        public void Clear()
        {
            all_reply = new AllRankOrderReplyDataV2();
            OnIndexChanged?.Invoke(this, new IndexEventArgs());
        }
        public bool SupportLocateExactly => false;

        /// <summary>
        /// Only the first record of each push is kept. In SuperTrade mode the record is stored
        /// without raising an event.
        /// </summary>
        private void DoSubScribeRankReply(DataPushJob push_job, DataResponse rsp_v2)
        {
            var alldata = new AllRankOrderReplyDataV2(rsp_v2 as DataResponseV2);
            if(alldata.list.Count > 0)
            {
                var data = alldata.list.First();
                on_push(data);
                if (!SuperTrade)
                {
                    OnIndexChanged?.Invoke(this, new IndexEventArgs() { IndexData = GetDataInfo(data) });
                }
            }
        }

        public bool SuperTrade { get; set; }

        /// <summary>
        /// Requests a snapshot first, raises its first record, then subscribes, so all_reply holds
        /// the history before pushes append to it. The new job is hooked up before the previous one
        /// is stopped.
        /// </summary>
        public async Task StartDataFeed(string key, Security security)
        {
            if (key == "AllBuy")
            {
                requestid = Level2RequestId.Level2AllBuyRankReply;
            }
            else if (key == "AllSell")
            {
                requestid = Level2RequestId.Level2AllSellRankReply;
                subscribeid = Level2SubscribeId.Level2SuperLargeOrderSub;
            }
            else if (key == "sell")
            {
                requestid = Level2RequestId.Level2SellRankReply;
                subscribeid = Level2SubscribeId.Level2SuperLargeOrderSub;
            }

            // For ids in the AllBuy..AllSell range, the snapshot request uses a plain rank id:
            // AllSell maps to the sell id and every other id in that range to the buy id.
            // requestid itself keeps its All value.
            int subreqid = (int)requestid;
            if (requestid >= Level2RequestId.Level2AllBuyRankReply && requestid <= Level2RequestId.Level2AllSellRankReply)
            {
                subreqid = requestid == Level2RequestId.Level2AllSellRankReply ? (int)Level2RequestId.Level2SellRankReply : (int)Level2RequestId.Level2BuyRankReply;
            }
            var response = await Weldalio.Sdk.NewProtocol.DataCenter.RequestLevel2Data(subreqid, security, SuperTrade ? "0" : string.Empty);
            all_reply = new AllRankOrderReplyDataV2(response);
            OnIndexChanged?.Invoke(this, new IndexEventArgs() { IndexData = GetDataInfo(all_reply?.list?.FirstOrDefault()) });
            var job = Weldalio.Sdk.NewProtocol.DataCenter.SubscribeLevel2RankV2((int)subscribeid, security);
            job.Pushed += DoSubScribeRankReply;
            push_Rank_job?.Stop();
            push_Rank_job = job;
        }

        /// <summary>
        /// Finds the last record whose time is not after the given time and raises it; the search
        /// relies on all_reply being in ascending time order. Example with times 10, 20, 30 and a
        /// query of 25: mid 1 moves left to 2, mid 2 moves right to 1, the loop ends, and Math.Min
        /// picks index 1 (time 20). Returns false for empty history or when the lookup throws.
        /// </summary>
        public bool IndexTimeSearch(DateTime time)
        {
            if (null == all_reply || all_reply.list.Count == 0)
            {
                return false;
            }

            try
            {
                long ttime = converter.to_timestamp(time);

                var list = all_reply.list;
                int left = 0;
                int right = all_reply.list.Count - 1;
                int mid = left;

                int target = -1;
                // 边界查找
                int max_index = right;
                int min_index = left;

                // A time at or after the newest record selects the newest record without
                // searching.
                if (ttime >= (long)list[max_index].time)
                {
                    target = max_index;
                }
                else
                {
                    if (ttime >= (long)list[min_index].time)
                    {
                        while (true)
                        {
                            if (left > right) break;
                            mid = (int)(left + right) / 2;
                            if (ttime < (long)list[mid].time)
                            {
                                right = mid - 1;
                            }
                            else if (ttime > (long)list[mid].time)
                            {
                                left = mid + 1;
                            }
                            else if (ttime == (long)list[mid].time)
                            {
                                // On an exact hit, walk forward across records sharing that time
                                // so the last of them is chosen; with times 10, 20, 20, 30 and a
                                // query of 20, the hit at 1 advances to 2.
                                int index = mid;
                                for (; index < list.Count - 1; index++)
                                {
                                    var next = index + 1;
                                    if (next > list.Count - 1)
                                    {
                                        break;
                                    }
                                    if ((long)list[next].time != ttime)
                                    {
                                        break;
                                    }
                                }
                                target = index;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A time before the oldest record leaves left at 0 and right at the last
                        // index, so the fallback below resolves to index 0.
                        target = -1;
                    }
                }

                // After a miss, the loop ends with right one below left, so Math.Min yields right,
                // the closest earlier record.
                if (target == -1)
                {
                    target = Math.Min(left, right);
                }
                if (target >= 0)
                {
                    OnIndexChanged?.Invoke(this, new IndexEventArgs() { IndexData = GetDataInfo(all_reply.list[target]) });
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                // Any exception during the lookup is logged and reported as not found.
                Logger.Error("【IndexTimeSearch】: SuperTradeDataItem 未索引到", true);
                return false;
            }
        }

        /// <summary>
        /// IOrderLevel built by GetDataInfo; OrderLevelId defaults to -1 and GetDataInfo never sets
        /// it.
        /// </summary>
        private class SuperTradeDataInfo : IOrderLevel
        {
            public decimal Price { get; set; }
            public int TotalCount { get; set; }
            public int TotalQuantity { get; set; }
            public int TotalLargeCount { get; set; }
            public int TotalLargeQuantity { get; set; }
            public IList<IOrderLevelItem> OrderQueue { get; set; }
            public int OrderLevelId { get; set; } = -1;
        }

        /// <summary>
        /// Queue entry created for each Volumes value; GetDataInfo fills Volume, IsBid and Time.
        /// </summary>
        private class SuperTradeDataItem : IOrderLevelItem
        {
            public long SourceValue { get; set; }
            public long Volume { get; set; }
            public DateTime Time { get; set; }
            public bool IsBid { get; set; }
        }
    }
}
