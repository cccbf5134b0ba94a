/*
 * Fetches short-term event data for a watch-assist view and passes each reply to ParseData.
 * Request picks what to query from CurrentFilter: favourite or block securities are grouped by
 * supported submarket, the current security is queried alone, and the all-market and index views
 * query whole markets. When a timestamp is passed, the helpers look in _orginalDataList, under
 * _sync, for a row in the same market and ask only for data older than it. DoStockARequest first
 * builds the data types from the user config for the current filter, and GetIndex places a value
 * on the sorted _scale.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using CommonServiceLocator;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.Table.BaseModel;
using Weldalio.Util;
using Weldalio.Core.Common;
using Weldalio.UI.Controls;
using Microsoft.CSharp.RuntimeBinder;
using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;
using Weldalio.UI;
using System.Windows.Media;
using Weldalio.Sdk;
using Color = System.Windows.Media.Color;
using System.Collections.Concurrent;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Input;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Plugins
{
    public partial class WatchAssistMTPlugin : MTPluginBase<WatchAssistMTOptions, WatchAssistMTGeneralSettings, WatchAssistMTSecureSettings>, ISecuritySettable, IMiniAppConfig, IWatchAssittoRank, IDisposable, IMcpGetDataInterface, IClawContext
    {
        /// <summary>
        /// The count argument only gates the call when it is zero or less, and the amount requested
        /// is derived from _viewCount instead; once _isTopToEnd is set, every later call returns at
        /// once.
        /// </summary>
        public async Task Request(int count, long? timeStamp = null)
        {
            if (count <= 0 || _isTopToEnd)
            {
                return;
            }

            // Twice the visible row count is asked for each market, e.g. _viewCount 20 gives 40.
            int countNew = _viewCount * 2;
            if (CurrentFilter == DisplayFilters.FavourteStock || CurrentFilter == DisplayFilters.Block)
            {
                List<Security> securities = CurrentFilter == DisplayFilters.FavourteStock ? _myFavouriteSet.ToList() : blockStockSecurity;
                if (securities == null)
                {
                    Logger.Error("My favourite or Block list is null", true);
                    return;
                }
                // Securities in markets outside SurportedSubMarkets are dropped; if none remain,
                // the block data and rows are cleared and the prompt text is shown instead of
                // sending a request.
                List<IGrouping<Market, Security>> groupMarket = securities.GroupBy(s => s.Market).Where(g => this.SurportedSubMarkets.Contains(g.Key)).ToList();
                if (groupMarket.Count == 0)
                {
                    _blockDataList.Clear();
                    ClearAllRowData();
                    PromatText.Visibility = Visibility.Visible;
                    return;
                }
                List<Task> tasks = new List<Task>();
                foreach (IGrouping<Market, Security> group in groupMarket)
                {
                    MarketRequestInfo mriInfo = GetSubmarketTimestamp(group.Key, timeStamp);
                    // One request per submarket, limited to that group's codes, and all of them
                    // run concurrently before Request completes.
                    tasks.Add(DoStockARequest(group.Key, countNew, mriInfo?.Timestamp, group.Select(s => s.Code).ToList()));
                }
                if (tasks.Any())
                {
                    await Task.WhenAll(tasks);
                }
            }
            else if (CurrentFilter == DisplayFilters.CurrentStcok)
            {
                if (!Security.IsNullOrBad(_currentSecurity))
                {
                    MarketRequestInfo mriInfo = GetSubmarketTimestamp(_currentSecurity.Market, timeStamp);//当前股票
                    await DoStockARequest(_currentSecurity.Market, countNew, mriInfo?.Timestamp, new List<Code> { _currentSecurity.Code });
                };
            }
            else if (CurrentFilter == DisplayFilters.AllMarket)
            {
                var taskList = new List<Task<bool>>();
                List<Market> marketList = new List<Market>()
                {
                    Markets.ShanghaiIndex,
                    Markets.ShenzhenIndex,
                    Markets.NewThreeBoardIndex
                };
                foreach (Market market in marketList)
                {
                    MarketRequestInfo mriInfo = GetMainmarketTimestamp(market, timeStamp);
                    taskList.Add(DoStockARequest(market, countNew, mriInfo?.Timestamp));
                }

                if (taskList.Any())
                {
                    var results = await Task.WhenAll(taskList);
                    // DoStockARequest returns false when a market sends no data or when no data
                    // type is selected, so _isTopToEnd is set only if all three markets report
                    // false.
                    bool isRequestAll = results.Any(result => result == true);
                    if (!isRequestAll)
                    {
                        _isTopToEnd = true;
                    }
                }
            }
            else if (CurrentFilter == DisplayFilters.Index)
            {
                var market = Markets.JalsavanIndex;
                MarketRequestInfo mriInfo = GetMainmarketTimestamp(market, timeStamp);
                await DoStockARequest(market, countNew, mriInfo?.Timestamp);
            }
        }

        /// <summary>
        /// A null timestamp makes this return null, so the request asks for the newest data;
        /// otherwise only whether it is null matters, and the first row in list order whose market
        /// string matches supplies the paging point.
        /// </summary>
        private MarketRequestInfo GetMarketTimestamp(Market market, long? timestamp, Func<string, bool> marketMatcher)
        {
            if (timestamp != null)
            {
                lock (_sync)
                {
                    for (int i = 0; i < _orginalDataList.Count; i++)
                    {
                        var item = _orginalDataList[i];
                        if (marketMatcher(item.Security.Market.ToString()))
                        {
                            // Subtracting one from the row's TimeStamp asks for data strictly
                            // older than that row. AdditionalCount is the row's index capped at
                            // AddtionalLimitCount. If no row matches, null is returned.
                            return new MarketRequestInfo()
                            {
                                Market = market,
                                AdditionalCount = Math.Min(i, AddtionalLimitCount),
                                Timestamp = item.TimeStamp - 1
                            };
                        }
                    }
                }
            }
            return null;
        }

        private MarketRequestInfo GetSubmarketTimestamp(Market market, long? timestamp)
        {
            // A submarket matches only rows whose market string equals its own string exactly.
            return GetMarketTimestamp(market, timestamp, m => m.Equals(market.ToString()));
        }

        private MarketRequestInfo GetMainmarketTimestamp(Market market, long? timestamp)
        {
            // The first three characters of the market string act as a prefix, so rows from any
            // market sharing it match. Substring throws if the string is shorter than three
            // characters.
            string mainMarketFlag = market.ToString().Substring(0, 3);
            return GetMarketTimestamp(market, timestamp, m => m.StartsWith(mainMarketFlag));
        }

        private async Task<bool> DoStockARequest(Market m_market, int max_count, long? timeStamp = null, IEnumerable<Code> codes = null)
        {
            bool returnResult = true;
            List<string> dataTypeList = await CreateDataType();
            IsSelectAllFlag = false;
            // With no data types selected nothing is requested: rows are cleared, the prompt is
            // shown, the scroll maximum is zeroed and false is returned.
            if (dataTypeList.Count == 0)//全部取消选择
            {
                IsSelectAllFlag = true;
                ClearAllRowData();
                PromatText.Visibility = Visibility.Visible;
                _scrollBarManger.maximum = 0;
                return false;
            }
            WatchAssistDataV3 dataNew = new WatchAssistDataV3(await Weldalio.Sdk.NewProtocol.DataCenter.RequestShortTermEventsV3Async(m_market, max_count, timeStamp, codes, dataTypeList));
            // An empty reply still goes through ParseData; the false result only tells Request
            // that this market has no more data.
            if (dataNew.data.Count == 0)
            {
                returnResult = false;
            }
            await ParseData(dataNew, m_market);
            return returnResult;
        }

        private Task<List<string>> CreateDataType()
        {
            // Runs on the thread pool. It clears the shared ListWatchAssistItemParam while holding
            // its lock, then lets RequestScreen fill the list from every config item whose
            // Identity equals the name of CurrentFilter.
            return Task.Run(() =>
            {
                List<string> dataTypeList = new List<string>();
                var _config = Weldalio.Sdk.WatchAssistsUserConfig.Instance.WatchAssistsConfig;
                lock (Weldalio.Sdk.WatchAssistItemData.LockParam)
                {
                    Weldalio.Sdk.WatchAssistItemData.ListWatchAssistItemParam.Clear();
                }
                foreach (var item in _config.WatchAssistItemes) //根据面板创建数据类型列表
                {
                    if (item.Identity == CurrentFilter.ToString())
                    {
                        RequestScreen(dataTypeList, item);
                    }
                }
                return dataTypeList;
            });
        }

        private int GetIndex(double value)
        {
            // BinarySearch returns the index of an exact match, or the bitwise complement of the
            // insertion point; for _scale {0, 10, 20}, 10 gives 1, 15 gives ~2 and so returns 1,
            // 25 returns 2, and -5 gives ~0 and returns -1.
            int index = _scale.BinarySearch(value);
            if (index >= 0)
            {
                return index;
            }
            else
            {
                index = ~index;
                if (index == 0)//第一个刻度
                {
                    return -1;
                }
                else
                {
                    return index - 1;
                }
            }
        }
    }
}
