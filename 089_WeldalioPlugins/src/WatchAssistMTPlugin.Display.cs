/*
 * Manages how the watch assistant's alert feed is displayed. It caps and trims the buffered alert
 * lists, and resets subscriptions and buffers when the market changes. It also maps a scroll
 * position onto a fixed set of row panels and formats each alert's figure as text.
 * GetCurrentDataList picks the list for the active filter; the FirstIndex setter clamps the
 * position, syncs the scroll bar and calls ShowDataToView, which fills each panel through
 * UpdatePanel and GetStringNumber. Shared state includes _dicMarketToTimeStamp, _panelesList,
 * _viewCount and the scroll bar manager.
 */
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Table;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Label = System.Windows.Controls.Label;
using Security = Weldalio.Core.Security;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 盯盘助手控件
    /// </summary>
    public partial class WatchAssistMTPlugin : MTPluginBase<WatchAssistMTOptions, WatchAssistMTGeneralSettings, WatchAssistMTSecureSettings>, ISecuritySettable, IMiniAppConfig, IWatchAssittoRank, IDisposable, IMcpGetDataInterface, IClawContext
    {
        /// <summary>
        /// 限制数据列表的最大容量，超过时从头部移除旧数据
        /// </summary>
        private static void TrimDataListToMax(List<WatchAssistItemData> list, DisplayFilters filter)
        {
            // Keeps only the newest MAX_DATA_COUNT items by removing from the front, which relies
            // on the list being ordered oldest first; if the cap is 1000 and the list holds 1200,
            // items 0 to 199 are removed.
            if (list.Count > MAX_DATA_COUNT)
            {
                int oldCount = list.Count;
                list.RemoveRange(0, list.Count - MAX_DATA_COUNT);
                int removed = oldCount - list.Count;
                Logger.Info($"[PCEXEFLY-9035] 限制容量: 模式={filter}, 列表清理前={oldCount}, 清理后={list.Count}, 移除数量={removed}", true);
            }
        }

        /// <summary>
        /// 根据源列表最早时间戳，清理目标列表中早于该时间戳的数据
        /// 目标列表始终不早于源列表
        /// </summary>
        private void TrimDataListByTimestamp(List<WatchAssistItemData> targetList, List<WatchAssistItemData> referenceList)
        {
            if (targetList == null || referenceList == null || referenceList.Count == 0)
            {
                return;
            }

            // 获取参考列表（源列表）的最早时间戳
            long minTimestamp = referenceList[0].TimeStamp;

            // 从目标列表中移除早于该时间戳的所有数据
            int oldCount = targetList.Count;
            // RemoveAll scans every item, so the target list does not need to be sorted for this
            // trim to be complete.
            targetList.RemoveAll(item => item.TimeStamp < minTimestamp);
            int removed = oldCount - targetList.Count;

            if (removed > 0)
            {
                Logger.Info($"[PCEXEFLY-9035] 清理数据: 模式={CurrentFilter}, 目标列表清理前={oldCount}, 清理后={targetList.Count}, 移除数量={removed}, 最小时间戳={minTimestamp}", true);
            }
        }

        /// <summary>
        /// 取消所有请求和订阅(市场联动的清理工作)
        /// </summary>
        private void cancle_all_request_and_subscriptor  ()
        {
            // Resets the paging, selection and pause flags so the next feed starts unscrolled and
            // running.
            _requestCount = 0;
            _suspended = false;
            suspended = false;
            IsSelectAllFlag = false;
            _isAgainRequest = false;
            _isTopToEnd = false;

            _scrollBarManger.maximum = 0;
            // Puts back the stop icon and tooltip so the label matches the cleared suspended
            // state.
            suspendOrPlayLable.Content = new WeldalioIcon("DrawingGroup.DetailsStop");
            suspendOrPlayLable.set_text_tooltip("Transaction.Stop");
            PromatText.Visibility = Visibility.Collapsed;
            _mildTip?.CloseTip();
            //清除掉订阅者
            _pushJobShas?.Stop();
            _pushJobShas?.Clear();

            _pushJobSzas?.Stop();
            _pushJobSzas?.Clear();

            _pushJobIndexs?.Stop();
            _pushJobIndexs?.Clear();

            _orginalDataList.Clear();
            _favourteDataList.Clear();
            _singleDataList.Clear();
            _indexDataList.Clear();
            _blockDataList.Clear();
            _dicMarketToTimeStamp.Clear();//(市场联动的关键)清除时间戳的位置，这样市场联动能进入TimeStamp>_maxTimeStamp的逻辑
            // 清除数据
            lock (_sync)
            {
                // This clear runs inside the _sync lock, so it is serialized with any other code
                // that locks _sync around the original list.
                _orginalDataList.Clear();

            }
        }

        /// <summary>
        /// 当事件环境的市场发生改变时调用
        /// </summary>
        public override async void MarketChanged(string market)
        {
            // Only a two-character market code found at index 1 of the current security's market
            // text clears the panels and resubscribes; any other market only refreshes the
            // new-stock set.
            if (market.Length == 2 && !Security.IsNullOrBad(_currentSecurity) && _currentSecurity.Market.ToString().IndexOf(market) == 1)
            {
                ClearAllRowData();
                RestartDataFeed();//重新订阅
            }
            // The set is emptied before the await, so it stays empty while the query runs and is
            // refilled only when the result returns.
            newStockSecurity.Clear();
            var dt = await Singleton<WenCaiHttpQuery>.GetInstance().GetNewStocks(1);
            foreach (Security item in dt)
            {
                newStockSecurity.Add(item);
            }
        }

        private void ClearAllRowData()
        {
            foreach (var item in _panelesList)
            {
                item.ClearAll();
            }
            // Zeroing the maximum keeps the scroll bar from offering rows that were just cleared.
            _scrollBarManger.maximum = 0;
        }
        private List<WatchAssistItemData> GetCurrentDataList()
        {
            var dataList = GetCurrentListRefer();
            // Filters other than the all-market one get the stored list as is.
            if (CurrentFilter != DisplayFilters.AllMarket) return dataList;

            // Takes the largest timestamp across markets, or 0 when the dictionary is empty, as it
            // is right after cancle_all_request_and_subscriptor clears it.
            var maxTimeStamp = _dicMarketToTimeStamp?.Values.DefaultIfEmpty(0).Max() ?? 0;
            if (_isTopToEnd) return dataList;
            // The binary search assumes the list is sorted in the comparer's order; on a miss it
            // returns the bitwise complement of the insertion point, which the next line turns
            // back, e.g. -4 becomes 3.
            int baseIndex = dataList.BinarySearch(new WatchAssistItemData() { TimeStamp = maxTimeStamp }, new WatchAssistItemDataCompare());
            baseIndex = baseIndex < 0 ? ~baseIndex : baseIndex;
            baseIndex = Math.Max(0, Math.Min(baseIndex, dataList.Count));//防止越界
            // GetRange builds a new list, so for this filter the caller gets a copy starting at
            // the newest per-market timestamp rather than the stored list.
            return dataList.GetRange(baseIndex, dataList.Count - baseIndex);
        }
        private int FirstIndex
        {
            get { return _FirstIndex; }
            set
            {
                var currentDataList = GetCurrentDataList();
                if (currentDataList != null)
                {
                    // Clamps the position so a full window of _viewCount rows stays in range: with
                    // 50 items and 10 rows, 45 becomes 40, a negative value becomes 0, and fewer
                    // items than rows gives 0.
                    _FirstIndex = Math.Max(0, Math.Min(value, currentDataList.Count - _viewCount));
                    // The flag is raised only while the code itself writes the scroll bar value.
                    _isSetScrollBarValue = true;
                    _scrollBarManger.maximum = currentDataList.Count;
                    _scrollBarManger.value = _FirstIndex;
                    _isSetScrollBarValue = false;
                    ShowDataToView(_FirstIndex, currentDataList);
                }
            }
        }

        private void ShowDataToView(int CacheIndex, List<WatchAssistItemData> DataList)//改变序号来改变数据显示
        {
            if (_panelesList.Count <= 0) return;
            int count = DataList.Count;
            _scrollBarManger.maximum = GetRealDataCount();
            for (int i = 0; i < _viewCount; i++)
            {
                if (i < _panelesList.Count)
                {
                    var obj = _panelesList[i];
                    if (obj != null)
                    {
                        // In reverse mode panels read from the end: with 20 items and CacheIndex
                        // 0, panel 0 shows item 19 and panel 1 shows item 18.
                        var index = IsReverse ? count - 1 - CacheIndex - i : CacheIndex + i;//排序对适配负排序，颠倒列表的正序和倒叙
                        if (index < count && index >= 0)
                        {
                            UpdatePanel(DataList[index], obj);
                        }
                        else
                        {
                            // Panels with no matching item are cleared so they do not keep rows
                            // from an earlier page.
                            obj.ClearAll();
                        }
                    }
                }
                else
                {
                    // When there are fewer panels than _viewCount, the method returns here and
                    // skips the tip check below.
                    return;
                }
            }
            int delta = GetRealDataCount() - _viewCount;
            // Closes the mild tip when the view sits on the last page, or when all data fits on
            // one screen.
            if (FirstIndex == delta || delta <= 0 || _viewCount <= 0)
            {
                _mildTip?.CloseTip();
            }
        }

        public void UpdatePanel(WatchAssistItemData data, WatchPanel watch_panel)
        {
            // The panel's Tag keeps the item it shows, so code holding the panel can get back to
            // its data.
            watch_panel.Tag = data;
            watch_panel.SetData(data, FontSize, GetStringNumber(data.UnusualName, data.Number, data.Price, data.Gains));
        }
        string UnitBoardLot
        {
            get
            {
                // The localized unit is looked up once and cached; if the resource is missing, the
                // literal fallback is returned.
                if (string.IsNullOrEmpty(_unitBoardLot))
                    _unitBoardLot = FindResource("Common.Unit.BoardLot") as string;
                return _unitBoardLot ?? "手";
            }
        }
        string UnitWan
        {
            get
            {
                if (string.IsNullOrEmpty(_unitWan))
                    _unitWan = FindResource("Common.Unit.Wan") as string;
                return _unitWan ?? "万";
            }
        }
        public string GetStringNumber(string unusualName, double number, double price, double gains)
        {
            switch (unusualName)
            {
                case "WatchAssist.BigSell":
                case "WatchAssist.BigBuy":
                case "WatchAssist.SuperBigBuyInitiative":
                case "WatchAssist.SuperBigBuyPassive":
                case "WatchAssist.SuperBigSellInitiative":
                case "WatchAssist.SuperBigSellPassive":
                case "WatchAssist.SuperBigBidPassive":
                case "WatchAssist.SuperBigAskInitiative":
                case "WatchAssist.TractorBid":
                case "WatchAssist.TractorAsk":
                case "WatchAssist.VeryLowBid":
                case "WatchAssist.VeryHighAsk":
                case "WatchAssist.UpPriceBuy":
                case "WatchAssist.UpPriceSell":
                case "WatchAssist.WithdrawSuperBigBuy":
                case "WatchAssist.WithdrawSuperBigSell":
                case "WatchAssist.WithdrawUpBuy":
                case "WatchAssist.WithdrawDownSell":

                    // In board-lot mode these alerts show the rounded lot count; otherwise they
                    // show the amount, in wan from 10000 upward, e.g. price 36000 becomes 3.6,
                    // rounded to "4" plus the wan unit.
                    if (this.CurrentDisplyType == DisplyTypes.BoardLot)//显示手数
                        return Math.Round(number) + UnitBoardLot;
                    else if (price >= 10000)
                        return Math.Round(price / 10000) + UnitWan;
                    else
                        return Math.Round(price).ToString();

                case "WatchAssist.UpMinus":
                case "WatchAssist.DownMinus":
                case "WatchAssist.StrengthLockUp":
                case "WatchAssist.StrengthLockDown":
                    // Here the fields swap roles: board-lot mode divides price by 100, e.g. 12345
                    // gives 123 lots, while the other mode shows number, in wan from 10000 upward.
                    if (this.CurrentDisplyType == DisplyTypes.BoardLot)//显示手数
                        return Math.Round(price / 100) + UnitBoardLot; ;
                    if (number >= 10000)
                        return Math.Round(number / 10000) + UnitWan;
                    else
                        return Math.Round(number).ToString();
                case "WatchAssist.SingleRushUp":
                case "WatchAssist.SingleRushDown":
                case "WatchAssist.RiseQuickly":
                case "WatchAssist.FallQuickly":
                case "WatchAssist.RapidUp":
                case "WatchAssist.RapidDown":
                    // Shown as a percentage with two decimals, e.g. 3.456 becomes "3.46%".
                    return number.ToString("F2") + "%";

                case "WatchAssist.IntervarAmountUp":
                case "WatchAssist.IntervarAmountDown":
                case "WatchAssist.IntervarAmountFlat":
                    // The value is shown as a multiple with two decimals, e.g. 1.5 becomes
                    // "1.50倍".
                    return number.ToString("F2") + "倍";

                case "WatchAssist.StocksUp":
                case "WatchAssist.StocksDown":
                    // Here price holds a stock count and is shown unrounded with the count unit.
                    return price.ToString() + "只";

                case "WatchAssist.MainIn":
                case "WatchAssist.MainOut":
                    // Divides by 100000000 and keeps one decimal, e.g. 250000000 becomes "2.5亿".
                    return (number / 100000000).ToString("F1") + "亿";
                case "WatchAssist.CageTopSell":
                case "WatchAssist.CageBottomSell":
                case "WatchAssist.CageTopBuy":
                case "WatchAssist.CageBottomBuy":
                    // Board-lot mode divides number by 100; the other mode formats price the same
                    // way as the first group.
                    if (this.CurrentDisplyType == DisplyTypes.BoardLot)//显示手数
                        return Math.Round(number / 100) + UnitBoardLot;
                    if (price >= 10000)
                        return Math.Round(price / 10000) + UnitWan;
                    else
                        return Math.Round(price).ToString();
                case "WatchAssist.RiseBreak":
                case "WatchAssist.FallBreak":
                    // These alerts read gains rather than number for their percentage.
                    return gains.ToString("F2") + "%";
                default:
                    // Any unlisted alert name shows number with two decimals and no unit.
                    return number.ToString("F2");
            }
        }
    }
}
