/*
 * Turns quote rows from a watch-assist reply into item records, sorts them into per-filter lists,
 * and rebuilds the set of securities for the blocks a user has picked. init_data sends each row
 * through CreateWatchAssistItem and then getItemData. Under _sync it adds each surviving item to
 * _orginalDataList and to the one list that matches _currentFilter, re-sorting after every insert.
 * EliminateDate checks an item against the checked boxes of the first watch-assist config entry.
 * GetBlockSecurity refills blockStockSecurity from a per-user JSON file, handling each entry by
 * its type code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Cache;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Widgets.WatchAssist;
using Newtonsoft.Json;

namespace Weldalio.Widgets
{
    public partial class WatchAssistWidget : Widget, ISecuritySettable, ISummaryRankAndWatchAssistConfigurable, IMiniAppConfig, IWatchAssittoRank
    {
        /// <summary>
        /// Builds one item from a row, or returns null at the first check that fails. The checks
        /// run in order: code, amount, unusual type, price (for volume ids), type name, then
        /// security name. Only the last check needs an awaited lookup.
        /// </summary>
        private async Task<WatchAssistItemData> CreateWatchAssistItem(Dictionary<Field, object> item)
        {
            // NUL characters are removed before the checks, so a code made only of NULs becomes
            // empty and is rejected.
            var full_code = item[QuoteFields.full_code].ValueAsString().Replace("\0", String.Empty);
            if (full_code == "--"  || full_code.Length <= 0) return null;

            var float_number = item[QuoteFields.transaction_amount].ValueAsDouble();
            if (double.IsNaN((float_number).ValueAsDouble())) return null;

            var float_gains = item[QuoteFields.transaction_count].ValueAsDouble();
            var float_price = item[QuoteFields.open_vol].ValueAsDouble();

            var unusual = item[QuoteFields.unusual_type].ValueAsString();
            // The unusual type must parse to a nonzero number; "--", zero or a non-numeric value
            // drops the row.
            if (unusual == "--" || unusual.ValueAsInt32() == 0 || double.IsNaN(unusual.ValueAsDouble())) return null;
            var id = unusual.ValueAsInt32();
            // For ids in _volumeIdList the amount is scaled down by 100 (12345 becomes 123.45),
            // and open_vol must be a real number. For other ids a NaN price is still accepted.
            if (_volumeIdList.Contains(id))
            {
                float_number /= 100;
                if (double.IsNaN(float_price.ValueAsDouble())) return null;
            }

            var unusual_name = string.Empty;
            // TryGetValue leaves unusual_name null when the id has no entry, so the IsNullOrEmpty
            // test also rejects unmapped ids.
            _dictIdName.TryGetValue(unusual.ValueAsInt32(), out unusual_name);
            if (string.IsNullOrEmpty(unusual_name)) return null;

            var timeStamp = item[QuoteFields.time_stamp].ValueAsInt64();

            var fullCode = new Security(full_code.Replace("\0", ""));

            var sreturn = "";
            try
            {
                // The name lookup asks for this single code only; an empty result drops the row.
                var dict = await CurrentQuoteFieldCache.Instance.GetQuoteFieldAsync(NewProtocol.DataCenter, fullCode.Market, QuoteFields.security_name, new List<Code> { fullCode.Code });
                if (dict.Count == 0)
                {
                    return null;
                }

                sreturn = dict[fullCode].ValueAsString().GetCurrentLanguageText();
                if (sreturn == "" || sreturn == "--" || sreturn.Length <= 0) return null;
            }
            catch (Exception ex)
            {
                // Any exception from the lookup is logged and reported to APM, and the row is
                // dropped instead of the exception being rethrown.
                Logger.Info("短线精灵代码表缓存bug" + ex, true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = "WatchAssistWidget",
                    Business = "CreateWatchAssistItem",
                    Message = "短线精灵代码表缓存bug"
                }, ex);
                return null;
            }
            return new WatchAssistItemData
            {
                Security = fullCode,
                TimeStamp = timeStamp,
                Number = float_number,
                Price = float_price,
                Gains = float_gains,
                Name = sreturn,
                UnusualName = unusual_name,
                FullCode = full_code,
                ID = id.ToString(),
            };
        }


        #region Block Security


        /// <summary>
        /// 获取板块信息并添加股票代码
        /// </summary>
        private async Task init_data(WatchAssistDataV3 reply)
        {
            // An empty reply returns before the prompt is hidden or any counter changes.
            if (reply.data.Count == 0)
            {
                return;
            }

            // _screenCount starts at the row count and goes down once for each rejected row.
            _screenCount = reply.data.Count;

            // The prompt is hidden as soon as the reply has rows, even if every row is later
            // rejected.
            PromatText.Visibility = System.Windows.Visibility.Collapsed;
            foreach (var item in reply.data)
            {
                var itemData = await CreateWatchAssistItem(item);
                // The null check below applies to the result of getItemData, so a rejection from
                // either step lowers _screenCount.
                itemData = getItemData(itemData);
                if (itemData == null)
                {
                    _screenCount--;
                    continue;
                }

                // _requestCount is not reset here, so it keeps counting accepted rows across
                // calls.
                _requestCount++;
                lock (_sync)
                {
                    // The duplicate check uses the equality of WatchAssistItemData, and the whole
                    // list is sorted again after each add.
                    if (!_orginalDataList.Contains(itemData))
                    {
                        _orginalDataList.Add(itemData);
                        Sort(_orginalDataList);
                    }
                }
                lock (_sync)
                {
                    // Only the list for the current filter gets the item. The other filter lists
                    // keep their old contents until the filter matching them is active.
                    switch (_currentFilter)
                    {
                        case DisplayFilter.AllMarket:
                            if (!_allDataList.Contains(itemData))
                            {
                                _allDataList.Add(itemData);
                                Sort(_allDataList);
                            }

                            break;
                        case DisplayFilter.FavourteStock:
                            if (!_favourteDataList.Contains(itemData))
                            {
                                _favourteDataList.Add(itemData);
                                Sort(_favourteDataList);
                            }

                            break;
                        case DisplayFilter.CurrentStcok:
                            if (!_singleDataList.Contains(itemData))
                            {
                                _singleDataList.Add(itemData);
                                Sort(_singleDataList);
                            }

                            break;
                        case DisplayFilter.Index:
                            if (!_indexDataList.Contains(itemData))
                            {
                                _indexDataList.Add(itemData);
                                Sort(_indexDataList);
                            }

                            break;
                        case DisplayFilter.Block:
                            if (!_blockDataList.Contains(itemData))
                            {
                                _blockDataList.Add(itemData);
                                Sort(_blockDataList);
                            }

                            break;
                    }//切换
                }
            }//foreach

            // When every row was rejected, the first row is built again without getItemData and
            // kept as _firstItem. It can still be null if CreateWatchAssistItem rejects it.
            if (_screenCount == 0)
            {
                var item = reply.data.FirstOrDefault();
                var itemData = await CreateWatchAssistItem(item);
                _firstItem = itemData;
            }

        }

        /// <summary>
        /// Returns true when the item should be left out. This can happen only under the AllMarket
        /// filter.
        /// </summary>
        private bool EliminateDate(WatchAssistItemData item)
        {
            var config = UserConfig.Instance.WatchAssistsConfig;
            // The filter is compared by its enum name, so any other filter value means nothing is
            // excluded.
            if (_currentFilter.ToString() != "AllMarket")
            {
                return false;
            }
            // Only the first config entry's checkboxes are read. Unchecked boxes are skipped, and
            // the first box whose rule matches returns true.
            foreach (var checkbox in config.WatchAssistItemes[0].Checkboxes)
            {
                if (!checkbox.IsChecked)
                {
                    continue;
                }

                switch (checkbox.Identity)
                {
                    case "Scitec":
                        if (SecurityToBlock.instance.IsKCBSecurity(item.Security)) return true;
                        break;
                    case "Entre":
                        if (SecurityToBlock.instance.IsCYBSecurity(item.Security)) return true;
                        break;
                    case "ST":
                        // For ST, either of the two ST tests is enough to exclude the item.
                        if (item.Security.IsSzt() || item.Security.IsStBlock())
                            return true;
                        break;
                    case "NewStock":
                        // For NewStock, exclusion depends only on whether the item's security is
                        // in newStockSecurity.
                        if (newStockSecurity.Contains(item.Security)) return true;
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// 根据选择的板块来获取行情
        /// </summary>
        /// <returns></returns>
        public async Task GetBlockSecurity()
        {
            // Sort request from position 0 for up to 9999 rows, ordered by rise percentage
            // descending. It is used only for type "2" entries.
            var args = new SortArgs(0, 9999, SortOrder.Desending, QuoteFields.rise_percentage);
            var userName = NewProtocol.CurrentToken.Info.Account;
            // The file sits in a per-account folder under the application base directory. Despite
            // the .ini name, its content is parsed as a JSON list of Config.
            var filePath = AppDomain.CurrentDomain.BaseDirectory + @"users\" + userName + "\\watchAssist_plateEdit.ini";

            // The set is cleared before the file check, so a missing file or a null list leaves it
            // empty.
            blockStockSecurity.Clear();

            if (File.Exists(filePath))
            {
                var list = JsonConvert.DeserializeObject<List<Config>>(File.ReadAllText(filePath));
                if (list is null)
                {
                    return;
                }

                foreach (var c in list)
                {
                    // Type "0" entries list a local block's securities. BlockId is converted to
                    // Int16, and this conversion is not inside a try block.
                    if (c.Type.Equals("0"))
                    {
                        var securityList = BlockStockManager.current.GetBlockSecurities(Convert.ToInt16(c.BlockId));
                        foreach (var s in securityList)
                        {
                            if (!blockStockSecurity.Contains(s))
                            {
                                blockStockSecurity.Add(s);
                            }
                        }
                    }
                    else if (c.Type.Equals("2"))
                    {
                        // Type "2" entries hold the block id in hexadecimal, so "1A" becomes 26
                        // before the sorted-collection request.
                        var gn = Convert.ToInt32(c.BlockId, 16);
                        var securities = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(gn, args), args).securities;
                        if (securities.Count != 0)
                        {
                            foreach (var security in securities)
                            {
                                if (!blockStockSecurity.Contains(security))
                                {
                                    blockStockSecurity.Add(security);
                                }
                            }

                        }
                    }
                    else if (c.Type.Equals("3"))
                    {
                        try
                        {
                            var sname = "";
                            // Type "3" entries look for a strategy block whose id text equals
                            // BlockId. If several match, the last one wins. If none match, sname
                            // stays empty and the query still runs with it.
                            var list1 = BlockStockManager.current.GetStragyBlockList();
                            foreach (var pair1 in list1)
                            {
                                if (pair1.id.ToString().Equals(c.BlockId.ToString()))
                                {
                                    sname = pair1.xn;
                                }
                            }
                            // The query asks for at most 3000 securities, and each one is added
                            // only if it is not already in the set.
                            var list2 = await WenCaiHttpQuery.GetInstance().GetQuerySecuritiesAsync(sname, 3000, true);
                            foreach (var t in list2)
                            {
                                if (!blockStockSecurity.Contains(t))
                                {
                                    blockStockSecurity.Add(t);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure here is logged and reported, and the loop goes on with the
                            // next entry. Securities already added from this entry stay in the
                            // set. Entries of any other type are ignored.
                            Logger.Info("策略板块的成分股数据失败",true);
                            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                            {
                                WidgetName = "WatchAssistWidget",
                                Business = "GetBlockSecurity",
                                Message = "策略板块的成分股数据失败"
                            }, ex);
                        }
                    }
                }
            }
        }
        #endregion

    }
}
