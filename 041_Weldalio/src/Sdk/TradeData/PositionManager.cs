/*
 * Holds the account's stock positions in a shared static list guarded by a lock on that list.
 * Parse turns a trading XML reply into PositionData records, repairs bad market codes through
 * CodeMatcher, appends the results and raises PositionChanged on the UI dispatcher. Clear empties
 * the list and also runs when the login state changes to not logged in. FindPositionData picks one
 * position for a chart security using PositionSecurityMatcher, and IsNeedHighlight builds on it.
 * ToSecurities refreshes each position's Security through a fuzzy server lookup once after each
 * Parse.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;

namespace Weldalio.Sdk.TradeData
{
    public static class PositionManager
    {
        /// <summary>
        /// The methods below lock this list for their reads and writes, and no lock is held across
        /// an await.
        /// </summary>
        private static List<PositionData> _positionDatas = new List<PositionData>();
        /// <summary>
        /// Set after each Parse and cleared by Clear. ToSecurities runs its server lookup only
        /// while this is true, then clears it.
        /// </summary>
        private static bool _isNeedRequestMarket = false;
        public static bool _isEnableHighlight = true;
        private static string _highlightColorKey = BrushKeys.DarkBlue7;

        public static int Count => _positionDatas.Count;

        static PositionManager()
        {
            // Runs once, on first use of PositionManager, so positions are only dropped on logout
            // after the class has been touched.
            trader_instance.IsLoginChanged += () =>
            {
                if (!trader_instance.get_instance().is_loging)
                {
                    PositionManager.Clear();
                }
            };
        }

        /// <summary>
        /// 加载或取消红色高亮。不要在PositionManager里关联本属性到模块的Setting.Current，这是Warn模块的特殊实现。
        /// </summary>
        public static bool IsEnableHighlight{
            get => _isEnableHighlight;
            set
            {
                if (_isEnableHighlight != value)
                {
                    _isEnableHighlight = value;
                    IsEnableHighlightChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        public static string HighlightColorKey
        {
            get => _highlightColorKey;
            set
            {
                if (_highlightColorKey != value)
                {
                    _highlightColorKey = value;
                    // A colour change reuses IsEnableHighlightChanged, so listeners refresh for
                    // either setting.
                    IsEnableHighlightChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        public static event EventHandler IsEnableHighlightChanged;
        public static event EventHandler PositionChanged;

        /// <summary>
        /// 给定一个股票，返回满足一定优先级排序后的持仓数据
        /// </summary>
        /// <param name="security">股票</param>
        public static PositionData FindPositionData(Security security)
        {
            lock (_positionDatas)
            {
                // 自动匹配的做法
                PositionData resultData = null;
                bool isResultNeedClear = false;
                // The chart security's Hong Kong status and parent market id drive both the
                // matching and the ranking below.
                var isChartHk = security.Market.IsOneOfHongkong();
                var stockParentOldId = security.Market.ParentOldId;

                foreach (var positionData in _positionDatas)
                {
                    // Only positions with the same code are candidates. IsMatch then pairs Hong
                    // Kong only with Hong Kong and otherwise demands the same parent id.
                    if (positionData.Security.Code != security.Code)
                        continue;

                    if (!PositionSecurityMatcher.IsMatch(isChartHk, positionData.Security.Market.IsOneOfHongkong(),
                            stockParentOldId, positionData.Security.Market.ParentOldId))
                    {
                        continue;
                    }

                    // The first match is taken as the result.
                    if (resultData == null)
                    {
                        resultData = positionData;
                        isResultNeedClear = false;
                        continue;
                    }

                    var incumbentParentOldId = positionData.Security.Market.ParentOldId;
                    var candidateParentOldId = resultData.Security.Market.ParentOldId;

                    // This position replaces the held result when its parent id equals the chart's
                    // and the held result's does not. For a non-Hong Kong chart this never
                    // happens, so the first match stays.
                    if (PositionSecurityMatcher.IsPreferredOver(isChartHk, stockParentOldId,
                            incumbentParentOldId, candidateParentOldId))
                    {
                        resultData = positionData;
                        isResultNeedClear = false;
                        continue;
                    }

                    // For a Hong Kong chart, two matches of equal rank make the result ambiguous,
                    // so null is returned unless a later position outranks the held one. For
                    // example, with chart parent P, positions with parents Q then R tie and set
                    // the flag; a third with parent P then replaces the result and clears the
                    // flag.
                    if (isChartHk &&
                        PositionSecurityMatcher.HasSamePriority(true, stockParentOldId, incumbentParentOldId,
                            candidateParentOldId))
                    {
                        isResultNeedClear = true;
                    }
                }

                return isResultNeedClear ? null : resultData;
            }
        }

        public static bool IsNeedHighlight(Security security)
        {
            if (!IsEnableHighlight)
                return false;

            return FindPositionData(security) != null;
        }

        public static async Task<List<Security>> ToSecurities()
        {
            // The lookup runs once per Parse. The flag is cleared first, so calls arriving during
            // the await skip the lookup and get the current securities. It is restored on failure,
            // so the next call retries, and the exception still reaches the caller.
            if (_isNeedRequestMarket)
            {
                _isNeedRequestMarket = false;
                List<string> codes;
                lock (_positionDatas)
                {
                    // 没查出股票， 同标的算法会丢弃HK01，配置00700.HK.UQ，但持仓是HK01可以查询出来，所以全都查一遍
                    codes = _positionDatas.Select(positionData => $"{positionData.Security.Code}").ToList();
                }
                SearchLikeSecurityReplyData queryRst;
                try
                {
                    // The request is sent outside the lock, so the list stays usable while
                    // awaiting.
                    queryRst = new SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(codes));
                }
                catch
                {
                    _isNeedRequestMarket = true;
                    throw;
                }
                lock (_positionDatas)
                {
                    //根据查出的数据，逐个在持仓中查
                    foreach (var positionData in _positionDatas)
                    {
                        //只取第一个匹配的值
                        var key = queryRst.securities.FirstOrDefault(se =>
                            se.Market.ParentMarket == positionData.Security.Market.ParentMarket && se.Code == positionData.Security.Code);
                        // A position is only updated when a returned security has the same parent
                        // market and code; otherwise it keeps the Security built by Parse.
                        if (!Security.IsNullOrBad(key))
                        {
                            positionData.Security = key;
                        }
                    }
                }
            }

            lock (_positionDatas)
            {
                // Returns a new list of the securities, so callers can enumerate it without the
                // lock.
                return _positionDatas.Select(positionData => positionData.Security).ToList();
            }
        }

        ///必须在UI线程调用。
        public static void Clear()
        {
            int count = 0;
            lock (_positionDatas)
            {
                count = _positionDatas.Count;
                _positionDatas.Clear();
            }
            _isNeedRequestMarket = false;

            // PositionChanged fires synchronously here, and only when something was removed.
            if (count != 0)
            {
                PositionChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        public static async Task Parse(XmlNode listNode)
        {
            if (listNode == null)
            {
                return;
            }

            try
            {
                bool hasMarketError = false;
                int removeCount = 0;
                List<string> badMarketCodes = new List<string>();
                List<PositionData> tempDatas = new List<PositionData>();
                foreach (XmlNode node in listNode.ChildNodes)
                {
                    // Records without the code element are skipped. Missing text fields keep
                    // PositionData's defaults because TryGetTextFromNode leaves the target
                    // untouched.
                    string code = "";
                    PositionData data = new PositionData();
                    if (TradeHelper.TryGetTextFromNode(node, "xd_2102", ref code))
                    {
                        TradeHelper.TryGetTextFromNode(node, "xd_2103", ref data.StockName);
                        TradeHelper.TryGetTextFromNode(node, "xd_2108", ref data.MarketPlace);
                        TradeHelper.TryGetTextFromNode(node, "xd_2167", ref data.TradeMarketCode);
                        TradeHelper.TryGetTextFromNode(node, "xd_21080", ref data.QuoteMarketCode);

                        var market = Market.Parse(data.QuoteMarketCode);
                        var isHkStock = code.StartsWith("HK", StringComparison.OrdinalIgnoreCase);
                        // A market that fails to parse, or a non-Hong Kong market for a code
                        // starting with "HK", is treated as wrong and repaired from CodeMatcher's
                        // current data. Codes it cannot resolve are collected for a remote lookup.
                        if (market.IsBad || (isHkStock && !market.IsOneOfHongkong()))
                        {
                            hasMarketError = true;
                            var matchedStock = CodeMatcher.Find(code, data.StockName);
                            if (!Security.IsNullOrBad(matchedStock))
                            {
                                market = matchedStock.Market;
                            }
                            else
                            {
                                badMarketCodes.Add(code);
                                Logger.Info($"[PositionManager] bad market from Xiadan. code: {code}, marketCode: {data.QuoteMarketCode}", true);
                            }
                        }

                        // When no match was found, the Security keeps the bad market and is
                        // settled in the second pass.
                        data.Security = new Security(market, code);

                        // Missing or unparsable numbers become 0.
                        TradeHelper.TryGetDoubleFromNode(node, "xd_2117", ref data.StockBalance);
                        TradeHelper.TryGetDoubleFromNode(node, "xd_2121", ref data.AvailableBalance);
                        TradeHelper.TryGetDoubleFromNode(node, "xd_2118", ref data.FrozenNumber);
                        TradeHelper.TryGetDoubleFromNode(node, "xd_2164", ref data.ActualAmount);
                        TradeHelper.TryGetDoubleFromNode(node, "xd_2122", ref data.CostPrice);
                        TradeHelper.TryGetDoubleFromNode(node, "xd_2124", ref data.MarketPrice);
                        TradeHelper.TryGetDoubleFromNode(node, "xd_2125", ref data.MarketValue);
                        TradeHelper.TryGetDoubleFromNode(node, "xd_2147", ref data.ProfitLoss);
                        TradeHelper.TryGetDoubleFromNode(node, "xd_3616", ref data.ProfitLossRatio);
                        tempDatas.Add(data);
                    }
                }

                // This second pass runs only when some codes were unresolved. After CodeMatcher
                // requests those codes, each position that still looks wrong is matched again, and
                // those whose market stays bad are removed and counted.
                if (badMarketCodes.Count != 0)
                {
                    await CodeMatcher.RequstCodeName(badMarketCodes);
                    foreach (var position in tempDatas)
                    {
                        var code = $"{position.Security.Code}";
                        if ((position.Security.Market.IsBad || (code.StartsWith("HK", StringComparison.OrdinalIgnoreCase) && !position.Security.Market.IsOneOfHongkong())))
                        {
                            var matchedStock = CodeMatcher.Find(code, position.StockName);
                            if (!Security.IsNullOrBad(matchedStock))
                            {
                                position.Security = new Security(matchedStock.Market, matchedStock.Code);
                            }
                        }
                    }
                    var countBeforeRemove = tempDatas.RemoveAll(posData => posData.Security.Market.IsBad);
                    removeCount = countBeforeRemove;
                    if (countBeforeRemove >= 0)
                    {
                        Logger.Info($"[PositionManager] after blury match, {countBeforeRemove} stocks were removed.", true);
                    }
                }

                // The parsed positions are appended to whatever the list already holds; only Clear
                // empties it.
                lock (_positionDatas)
                {
                    _positionDatas.AddRange(tempDatas);
                }

                // Logs the parsed and removed counts plus a summary of at most 30 positions.
                BsPointTraceLogHelper.Log("position_holdings_parsed", BsPointTraceLogHelper.BuildFields(
                    ("parsed_count", tempDatas.Count.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    ("removed_count", removeCount.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    ("summary", string.Join(";", tempDatas.Take(30).Select(p => $"{p.Security.Market.Info.OldID}_{p.Security.Code}|cost={p.CostPrice:0.000}|amount={p.ActualAmount:0}|balance={p.StockBalance:0}")))
                ), null, ".log");

                // Marks the securities as needing a server refresh, which the next ToSecurities
                // performs.
                _isNeedRequestMarket = true;

                NotifyPositionChanged();

                // An APM report is raised once per Parse when any record had a bad market, even if
                // that market was repaired, provided an account is selected.
                if (hasMarketError)
                {
                    var account = TradeAccountManger.instance.GetCurrentSelectedAccount();
                    if (account != null)
                    {
                        var businessMsg = new WidgetStatisticInfo
                        {
                            WidgetName = "PositionManager",
                            Business = "Parse",
                            Message = $"该券商返回了错误的市场代码，qsid={account.Qsid}"
                        };
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(businessMsg, new Exception("This Broker Returns Bad Market Code."));
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported rather than rethrown, so callers awaiting
                // Parse never see them.
                Logger.Error($"[PositionManager] Error in Parse:{ex}", true);
                var businessMsg = new WidgetStatisticInfo { WidgetName = "PositionManager", Business = "Parse" };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(businessMsg, ex);
            }
        }

        /// <summary>
        /// Unlike Clear, which raises PositionChanged directly, this posts the event to the UI
        /// dispatcher without waiting, so Parse can run off the UI thread.
        /// </summary>
        private static void NotifyPositionChanged()
        {
            // 创建委托，在主线程上调用
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                PositionChanged?.Invoke(null, EventArgs.Empty);
            }));
        }
    }
}
