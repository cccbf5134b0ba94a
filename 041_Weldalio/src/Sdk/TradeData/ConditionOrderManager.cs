/*
 * Turns a reply's data/list XML into condition-order records and holds them in one static list
 * shared by the whole process, with every access made under a lock. Parse empties the list first,
 * so each reply replaces the whole set. Records whose quote market cannot be resolved are still
 * added with a bad market. After one async name lookup for those codes they are matched again, and
 * any that are still bad are dropped. Each parse, and each deletion that removes a record, ends by
 * queuing a replot event on the UI dispatcher, and the lookup and delete methods read the same
 * locked list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.EventAggragetor;
using Weldalio.Sdk.Config;
using System.Xml;
using Weldalio.Sdk.TradeData;
using Weldalio.Sdk.TradeProtocol;

namespace Weldalio.Sdk.TradeData
{
    /// <summary>
    /// 条件单管理类
    /// </summary>
    public class ConditionOrderManager
    {
        /// <summary>
        /// Shared store of condition orders, touched only inside lock(_aync) so the parse, lookup
        /// and delete paths never see a list that is half changed.
        /// </summary>
        private static List<ConditionOrderData> _conditionOrderDatas = new List<ConditionOrderData>();
        private static object _aync = new object();
        /// <summary>
        /// 云管家条件按金额下单
        /// </summary>
        public const string MoneyConditionType = "3";

        public static ConditionOrderWndType ConditionOrderWndType { get; set; } = ConditionOrderWndType.Unknown;

        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="rootElement">消息头</param>
        public static async Task Parse(XmlElement rootElement)
        {
            // Clearing before anything else means that a reply with no data/list still empties the
            // set, and the early notification below tells subscribers about that empty state.
            ClearData();
            var dataNode = rootElement.SelectSingleNode("data");
            var listNode = dataNode?.SelectSingleNode("list");
            if (listNode == null)
            {
                NotifyChangedEvent();
                return;
            }

            // Records are parsed into a local list outside the lock and then added in one
            // AddRange, so readers see either none or all of this reply's records.
            List<ConditionOrderData> parsedData = new List<ConditionOrderData>();
            HashSet<string> failedMarketCodes = ParseConditionData(listNode, parsedData);

            lock (_aync)
            {
                _conditionOrderDatas.AddRange(parsedData);
            }

            if (failedMarketCodes.Count > 0)
            {
                // The await sits outside any lock, since C# does not allow await inside a lock
                // statement. Until it completes, FindConditionOrder can return records whose
                // market is still bad.
                await CodeMatcher.RequstCodeName(failedMarketCodes.ToList());

                lock (_aync)
                {
                    // Every record with a bad market is tried again, not only the codes sent in
                    // the request, using the same code-plus-stock-name lookup as the first pass.
                    foreach (var condiData in _conditionOrderDatas)
                    {
                        if (condiData.Security.Market.IsBad)
                        {
                            var result = CodeMatcher.Find(condiData.Security.Code.ToString(), condiData.StockName);
                            if (!Security.IsNullOrBad(result))
                            {
                                // A new Security is built from the match's own market and code,
                                // which replaces the bad-market one stored during parsing.
                                condiData.Security = new Security(result.Market, result.Code);
                            }
                        }
                    }

                    // 删除得不到结果的数据
                    int removed = _conditionOrderDatas.RemoveAll(posData => posData.Security.Market.IsBad);
                    if (removed >= 0)
                    {
                        Logger.Info($"[ConditionOrderManager] after blury match, {removed} stocks were removed.", true);
                    }
                }
            }

            // Subscribers hear about the set only after all mutation for this reply is done,
            // including the removal of unresolved records.
            NotifyChangedEvent();
        }

        /// <summary>
        /// Fills parsedData and returns the distinct codes whose market could not be resolved. The
        /// HashSet means a code that appears in several nodes is requested once.
        /// </summary>
        private static HashSet<string> ParseConditionData(XmlNode listNode, List<ConditionOrderData> parsedData)
        {
            var failedMarketCodes = new HashSet<string>();
            foreach (XmlNode node in listNode.ChildNodes)
            {
                string code = "";
                // Nodes without an xd_2102 code are skipped entirely. Every other field is read
                // with a Try helper, so a missing tag there does not drop the record.
                if (TradeHelper.TryGetTextFromNode(node, "xd_2102", ref code))
                {
                    ConditionOrderData parsed = new ConditionOrderData();
                    TradeHelper.TryGetTextFromNode(node, "xd_2103", ref parsed.StockName);
                    TradeHelper.TryGetTextFromNode(node, "xd_2109", ref parsed.Operation);
                    TradeHelper.TryGetTextFromNode(node, "xd_2011", ref parsed.Batch);
                    TradeHelper.TryGetDoubleFromNode(node, "xd_2003", ref parsed.TriggerPrice);
                    TradeHelper.TryGetTextFromNode(node, "xd_2167", ref parsed.TradeMarket);
                    TradeHelper.TryGetTextFromNode(node, "xd_21080", ref parsed.QuoteMarket);
                    TradeHelper.TryGetTextFromNode(node, "xd_2007", ref parsed.ConditionCallWay);
                    // Exactly one amount field is read. A ConditionCallWay of "3" reads xd_2014
                    // into EntrustMoney, and any other value, null included, reads xd_2008 into
                    // EntrustAmount. The unread field keeps its default of 0.
                    if (parsed.ConditionCallWay == MoneyConditionType)
                    {
                        TradeHelper.TryGetDoubleFromNode(node, "xd_2014", ref parsed.EntrustMoney);
                    }
                    else // 委托数量类型的
                    {
                        TradeHelper.TryGetDoubleFromNode(node, "xd_2008", ref parsed.EntrustAmount);
                    }

                    // The market comes from the quote-market text. If that is bad, a local match
                    // on code and stock name is tried, and only when that also fails does the code
                    // go into the set for the async lookup in Parse.
                    Market market = Market.Parse(parsed.QuoteMarket);
                    if (market.IsBad)
                    {
                        var posSecurity = CodeMatcher.Find(code, parsed.StockName);
                        if (!Security.IsNullOrBad(posSecurity))
                        {
                            market = posSecurity.Market;
                        }
                        else
                        {
                            failedMarketCodes.Add(code);
                            Logger.Info("[ConditionOrderManager] bad market from Xiadan. code: " + code + ", marketCode: " + parsed.QuoteMarket, true);
                        }
                    }

                    // The record is added even when its market is still bad, so that Parse can
                    // retry it after the batch lookup or remove it afterwards.
                    parsed.Security = new Security(market, code);
                    parsedData.Add(parsed);
                }
            }

            return failedMarketCodes;
        }

        private static void ClearData()
        {
            lock (_aync)
            {
                _conditionOrderDatas.Clear();
            }
        }

        private static void NotifyChangedEvent()
        {
            // BeginInvoke returns at once, and the event is published later on the UI thread at
            // ApplicationIdle priority. Several quick calls each queue their own event.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(
                () =>
                {
                    AggregatorInstance.EventAggregator.Publisher(new ConditionOrderReplotEvent());
                }));
        }

        /// <summary>
        /// 根据证券代码查找条件单数据
        /// </summary>
        /// <param name="security">证券</param>
        /// <returns></returns>
        public static List<ConditionOrderData> FindConditionOrder(Security security)
        {
            // ToList copies the matches while the lock is held, so callers can iterate without the
            // lock. The record objects are still the shared ones.
            lock (_aync)
            {
                return _conditionOrderDatas.Where((data) =>
                {
                    // The market test compares ParentMarket rather than the exact market, so a
                    // query security and a record under the same parent market match each other.
                    return data.Security.Code == security.Code &&
                    data.Security.Market.ParentMarket == security.Market.ParentMarket;
                }).ToList();
            }
        }

        /// <summary>
        /// 根据唯一码删除对应的条件单数据
        /// </summary>
        public static void DeleteConditionOrder(string orderBatch)
        {
            // Only the first record with a matching Batch is removed. The notification is sent
            // after the lock is released, and only when something was actually removed.
            ConditionOrderData deletingData = null;
            lock (_aync)
            {
                deletingData = _conditionOrderDatas.FirstOrDefault(d => d.Batch == orderBatch);
                if (deletingData != null)
                {
                    _conditionOrderDatas.Remove(deletingData);
                }
            }

            if (deletingData != null)
            {
                NotifyChangedEvent();
            }
        }
    }

    /// <summary>
    /// 条件数据
    /// </summary>
    public class ConditionOrderData
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public Security Security;

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName;

        /// <summary>
        /// 条件买卖方向
        /// </summary>
        public string Operation;

        /// <summary>
        /// 触发价格
        /// </summary>
        public double TriggerPrice;

        /// <summary>
        /// 委托数量
        /// </summary>
        public double EntrustAmount;

        /// <summary>
        /// 委托金额
        /// </summary>
        public double EntrustMoney;

        /// <summary>
        /// 唯一码，对每笔条件单唯一
        /// </summary>
        public string Batch;

        /// <summary>
        /// 对应的交易市场代码
        /// </summary>
        public string TradeMarket;

        /// <summary>
        /// 条件调用方式
        /// </summary>
        public string ConditionCallWay;

        /// <summary>
        /// 对应的行情市场代码
        /// </summary>
        public string QuoteMarket;
    }

    /// <summary>
    /// 持仓数据
    /// </summary>
    public class PositionData
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public Security Security;

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName = "";

        /// <summary>
        /// 持仓总数
        /// </summary>
        public double StockBalance;

        /// <summary>
        /// 可用余额
        /// </summary>
        public double AvailableBalance;

        /// <summary>
        /// 冻结数量
        /// </summary>
        public double FrozenNumber;

        /// <summary>
        /// 实际盈利金额
        /// </summary>
        public double ActualAmount;

        /// <summary>
        /// 成本
        /// </summary>
        public double CostPrice;

        /// <summary>
        /// 当前一买  一卖价，在持仓中，也表示市值，有待考证。
        /// </summary>
        public double MarketPrice;

        /// <summary>
        /// 点击市值，显示当前一买  一卖价.在持仓中，成本  市值   且市值为当前价
        /// </summary>
        public double MarketValue;

        /// <summary>
        /// 点击盈亏    盈亏比例   ，显示参考盈亏
        /// </summary>
        public double ProfitLoss;

        /// <summary>
        /// 盈亏比例
        /// </summary>
        public double ProfitLossRatio;

        public double RedeemNumber;

        /// <summary>
        /// 币种
        /// </summary>
        public string CurrencyUnit = "";

        /// <summary>
        /// 点击接口设置  ，显示＂接口设置＂
        /// </summary>
        public string InterfaceSettings = "";

        /// <summary>
        /// 市场
        /// </summary>
        public string MarketPlace = "";

        /// <summary>
        /// 交易市场代码
        /// </summary>
        public string TradeMarketCode = "";

        /// <summary>
        /// 行情市场代码
        /// </summary>
        public string QuoteMarketCode = "";

        /// <summary>
        /// 股东帐号
        /// </summary>
        public string ShareholderAccount = "";

        /// <summary>
        /// 返回是否是竞价撤单的标志  字母 Y/N为撤单标志分割，条件单需要，交易信号的条件单需要单独取，需要颜色,条件单的颜色
        /// </summary>
        public string FColor = "";

        /// <summary>
        /// 返回是否是竞价撤单的标志  字母 Y/N为撤单标志分割，条件单需要，交易信号的条件单需要单独取，需要颜色，背景色
        /// </summary>
        public string BColor = "";
    }
}
