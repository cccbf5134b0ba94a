/*
 * Turns server watch-assist rows into item objects and merges them into the plugin's shared lists,
 * and gathers the securities of the user's configured blocks. ParseData builds every row in
 * parallel through CreateWatchAssistItem and getItemData, then walks the results in row order to
 * update counters and the earliest timestamp per market. Each item goes into the original list and
 * the list for the current filter under _sync, and those lists are sorted afterwards.
 * EliminateDate applies the checked exclusion rules only while the favourite filter is active.
 * GetBlockSecurity reads the block configuration JSON from settings or from a per-account file,
 * then resolves each block by its Type; GetBlockSecurityAsync runs it on the thread pool.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.EventAggragetor;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Plugins;

public partial class WatchAssistMTPlugin : MTPluginBase<WatchAssistMTOptions, WatchAssistMTGeneralSettings, WatchAssistMTSecureSettings>,
    ISecuritySettable, IMiniAppConfig, IWatchAssittoRank, IDisposable, IMcpGetDataInterface, IClawContext
{
    /// <summary>
    /// 通过动态创建watchItem类创建具体每行的数值
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private WatchAssistItemData CreateWatchAssistItem(Dictionary<Field, object> item)
    {
        var watchAssistItem = WatchAssistItemData.CreateWatchAssistItem(item, null);
        // A null result here is passed straight back, and ParseData's callers must handle it.
        if (watchAssistItem is null) return null;
        // Items named "--" are still returned to the caller; only those whose security is not bad
        // are also registered with the service's null-name collection.
        if (watchAssistItem.Name == "--")
        {
            // 买入意向请求会返回证券信息全为空的股票，上证580101，具体未知，这部分股票单独过滤掉
            if (!watchAssistItem.Security.IsBad())
                WatchAssistService.Instance.AddNullNameItem(watchAssistItem);
        }

        return watchAssistItem;
    }

    private async Task ParseData(WatchAssistDataV3 reply, Market market)
    {
        // 数据全是0，标识服务器无数据
        if (reply.data.Count == 0) return;
        // _screenCount starts at the row count and loses one for each row that yields null. For
        // example, 5 rows with 2 nulls leave 3, and all nulls leave 0.
        _screenCount = reply.data.Count;
    
        // 显示了数据，取消暂无数据提醒
        PromatText.Visibility = Visibility.Collapsed;
        
        var taskList = new List<Task<WatchAssistItemData>>();
        foreach (var item in reply.data)
        {
            // The task's result is getItemData's output, which may be null even when the item
            // itself was built.
            var v = Task.Run(() =>
            {        
                var pItem = CreateWatchAssistItem(item);
                return getItemData(pItem);
            });
            taskList.Add(v);
        }

        // taskList keeps the order of reply.data, so after WhenAll the results are consumed in the
        // original row order and each await returns at once.
        await Task.WhenAll(taskList);
        foreach (var taskItem in taskList)
        {
            var pItem = await taskItem;
            if (pItem is null)
            {
                _screenCount--;
                continue;
            }

            // _requestCount is only incremented here, so it accumulates across calls.
            _requestCount++;
            
            long timeStamp = pItem.TimeStamp;
            // Keeps the smallest timestamp seen per market. For example, stored 100 and new 90
            // gives 90, while a new 120 leaves 100.
            if (_dicMarketToTimeStamp.ContainsKey(market))
            {
                if (timeStamp < _dicMarketToTimeStamp[market])
                {
                    _dicMarketToTimeStamp[market] = timeStamp;
                }
            }
            else
            {
                _dicMarketToTimeStamp[market] = timeStamp;
            } 
            
            lock (_sync)
            {
                // Every non-null item reaches the original list whatever the filter;
                // TryAddWithoutDuplicates keeps repeated rows from piling up.
                _orginalDataList.TryAddWithoutDuplicates(pItem);
            }
            lock (_sync)
            {
                // Only the list matching CurrentFilter receives the item. Any other filter value
                // adds it to the original list alone.
                switch (CurrentFilter)
                {
                    case DisplayFilters.FavourteStock:
                        _favourteDataList.TryAddWithoutDuplicates(pItem);
                        break;
                    case DisplayFilters.CurrentStcok:
                        _singleDataList.TryAddWithoutDuplicates(pItem);
                        break;
                    case DisplayFilters.Index:
                        _indexDataList.TryAddWithoutDuplicates(pItem);
                        break;
                    case DisplayFilters.Block:
                        _blockDataList.TryAddWithoutDuplicates(pItem);
                        break;
                }
            }
        }
        // Sorting happens once after all items are added, not per item, and uses the same filter
        // switch as the add step.
        lock (_sync)
        {
            Sort(_orginalDataList);
        }
        lock (_sync)
        {
            switch (CurrentFilter)
            {
                case DisplayFilters.FavourteStock:
                    Sort(_favourteDataList);
                    break;
                case DisplayFilters.CurrentStcok:
                    Sort(_singleDataList);
                    break;
                case DisplayFilters.Index:
                    Sort(_indexDataList);
                    break;
                case DisplayFilters.Block:
                    Sort(_blockDataList);
                    break;
            }
        }

        // Reached only when every row produced null; _firstItem is then rebuilt from the first raw
        // row alone.
        if (_screenCount == 0 && reply != null)
        {
            var firsItem1 = reply.data.FirstOrDefault();
            _firstItem = CreateWatchAssistItem(firsItem1);
        }
    }

    /// <summary>
    /// 剔除科创板，创业板，ST，新股，北交所股票。
    /// </summary>
    /// <param name="item">数据</param>
    private bool EliminateDate(WatchAssistItemData item)
    {
        var allconfig = WatchAssistsUserConfig.Instance.WatchAssistsConfig;

        // 剔除科创板，创业板，ST，新股，北交所股票。
        if (CurrentFilter != DisplayFilters.FavourteStock) return false;
        // Only the checkboxes of the first config entry are consulted. The first checked rule the
        // security matches returns true.
        foreach (var checkbox in allconfig.WatchAssistItemes[0].Checkboxes)
        {
            if (checkbox.IsChecked)
            {
                switch (checkbox.Identity)
                {
                    case "Scitec":
                        if (SecurityToBlock.instance.IsKCBSecurity(item.Security))
                            return true;
                        break;
                    case "Entre":
                        if (SecurityToBlock.instance.IsCYBSecurity(item.Security))
                            return true;
                        break;
                    case "ST":
                        if (item.Security.IsSzt() || item.Security.IsStBlock())
                            return true;
                        break;
                    case "NewStock":
                        if (newStockSecurity.Contains(item.Security))
                            return true;
                        break;
                    case "BeiJingStocks":
                        // The "BeiJingStocks" rule is decided purely by the security's market
                        // equalling Markets.USTM.
                        if (item.Security.Market == Markets.USTM)
                            return true;
                        break;
                }
            }
        }

        return false;
    }

    public async Task<List<Security>> GetBlockSecurityAsync()
    {
        return await Task.Run(async () => { return await GetBlockSecurity(); });
    }

    public async Task<List<Security>> GetBlockSecurity()
    {
        string filePath = string.Empty;
        string jsonString = string.Empty;
        // Text comes either from a Base64 UTF-8 setting or from
        // users\<account>\watchAssist_plateEdit.ini under the application base directory. If
        // neither yields text, the result is an empty list.
        if (MTOptions.GeneralSettings.UsePluginBlockSetting)
        {
            if (!string.IsNullOrEmpty(MTOptions.GeneralSettings.BlockEditJsonString))
            {
                byte[] bytes = Convert.FromBase64String(MTOptions.GeneralSettings.BlockEditJsonString);
                jsonString = Encoding.UTF8.GetString(bytes);
            }
        }
        else
        {
            var account = NewProtocol.CurrentToken.Info.Account;
            filePath = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + @"\watchAssist_plateEdit.ini";
            if (File.Exists(filePath))
            {
                jsonString = File.ReadAllText(filePath);
            }
        }

        List<Security> lstSecurity = new List<Security>();
        List<WatchAssistBlockConfig> lstConfig = null;
        if (string.IsNullOrEmpty(jsonString) || !JsonHelper.DeserializeObject(jsonString, ref lstConfig))
        {
            return lstSecurity;  // 返回空列表
        }

        // One SortArgs instance is shared by every type "2" request: start 0, count 9999, reverse
        // order by rise_percentage.
        SortArgs args = new SortArgs(0, 9999,
            SortOrder.REVERSE,
            (Field)QuoteFields.rise_percentage,
            ExcludeOption.None,
            null,
            ExcludeBlockIds.None);

        foreach (var block in lstConfig)
        {
            // A block with a null or empty Type ends the whole scan and returns what was collected
            // so far, skipping later blocks.
            if (string.IsNullOrEmpty(block?.Type)) return lstSecurity;
            if (block.Type.Equals("0"))
            {
                // 自选板块
                var lstSecuritys = BlockStockManager.current.GetBlockSecurities((int)Convert.ToInt16(block.BlockId));
                lstSecurity.TryAddWithoutDuplicates(lstSecuritys);
            }
            else if (block.Type.Equals("2"))
            {
                // For type "2" the BlockId is parsed as hexadecimal, for example "1A" gives 26.
                int blockMarketId = Convert.ToInt32(block.BlockId, 16);
                var reqReply = await NewProtocol.DataCenter.RequestSortedCollectionV2(blockMarketId, args, "");
                SortedCollectionReplyData replyData = new SortedCollectionReplyData(reqReply, args);
                if (replyData.securities.Count != 0)
                {
                    lstSecurity.TryAddWithoutDuplicates(replyData.securities);
                }
            }
            else if (block.Type.Equals("3"))
            {
                try
                {
                    List<BlockStockSubItem> lstStragyBlock = BlockStockManager.current.GetStragyBlockList();
                    string xn = "";
                    // The loop has no break, so when several strategy items share the id the last
                    // one's xn is used. With no match, the query runs with an empty xn.
                    foreach (BlockStockSubItem item in lstStragyBlock)
                    {
                        if (item.id.ToString().Equals(block.BlockId.ToString()))
                        {
                            xn = item.xn;
                        }
                    }
                    var lstSecuritys = await WenCaiHttpQuery.GetInstance().GetQuerySecuritiesAsync(xn, 3000, true);
                    lstSecurity.TryAddWithoutDuplicates(lstSecuritys);
                }
                catch (Exception ex)
                {
                    Weldalio.Core.Protocols.Logger.Info($"策略板块的成分股数据失败", true);

                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                        new WidgetStatisticInfo()
                        {
                            WidgetName = "WatchAssistMTPlugin",
                            Business = "GetBlockSecurity",
                            Message = $"策略板块的成分股数据失败"
                        },
                        ex);
                }
            }
        }
        // Securities appear in configuration order, with duplicates across blocks dropped.
        return lstSecurity;
    }
}
