/*
 * Tracks, for each window or custom widget, which market filter indices are selected, the union of
 * the markets those indices map to, and a set of individually added codes. Ordinary windows are
 * keyed by ownerWindow.ID, and their selected indices are saved as a comma-separated string under
 * "FuturesWatchListFilterSelectTagList" in the window's QuotationPageConfig. Custom widgets are
 * keyed by a grid hash code and are not saved here. FuturesListHashCodeToSecurityGridHashCodeDic
 * lets a list hash code reach its grid's entries. The getters fall back to index 0's market set,
 * the set {0} or an empty set, and they return stored sets themselves rather than copies.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    public class FuturesWatchListFilterManager
    {
        #region 单例

        /// <summary>
        /// Created once by GetInstance and shared by all callers; the dictionaries below are used
        /// without a lock.
        /// </summary>
        private static FuturesWatchListFilterManager _candleInstance = null;

        /// <summary>
        /// Maps a list's hash code to its security grid's hash code, so that lookups by a list's
        /// hash code can reach filters stored under the grid.
        /// </summary>
        public Dictionary<string, string> FuturesListHashCodeToSecurityGridHashCodeDic = new Dictionary<string, string>();
        private static object _objLock = new object();

        /// <summary>
        /// Fixed at construction. Index 0 holds exactly the union of indices 2 through 8, and there
        /// is no index 1, so methods given 1 or any other undefined index do nothing.
        /// </summary>
        private readonly Dictionary<int, HashSet<Market>> FilterIndexToMarketSetDic = new Dictionary<int, HashSet<Market>>();

        /// <summary>
        /// Filters of ordinary windows, keyed by window ID: the market union, the selected indices
        /// and the specific codes.
        /// </summary>
        private readonly Dictionary<string, HashSet<Market>> _filterMarketMultipleWindowMap = new Dictionary<string, HashSet<Market>>();
        private readonly Dictionary<string, HashSet<int>> _filterCategoryIndexMap = new Dictionary<string, HashSet<int>>();
        private readonly Dictionary<string, HashSet<string>> _filterSpecificCodeMap = new Dictionary<string, HashSet<string>>();


        /// <summary>
        /// The same three maps for custom widgets, keyed by the grid hash code.
        /// </summary>
        private readonly Dictionary<string, HashSet<Market>> _diyFilterMarketMultipleWindowMap = new Dictionary<string, HashSet<Market>>();
        private readonly Dictionary<string, HashSet<int>> _diyFilterCategoryIndexMap = new Dictionary<string, HashSet<int>>();
        private readonly Dictionary<string, HashSet<string>> _diyFilterSpecificCodeMap = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Private so that GetInstance is the only way to build one. Overlapping sets matter here:
        /// for example, ForeignFutures is in both index 0 and index 5.
        /// </summary>
        private FuturesWatchListFilterManager()
        {
            FilterIndexToMarketSetDic[0] = new HashSet<Market>
                {
                    Markets.IndexFuture,
                    Markets.ShangHaiFutures,
                    Markets.DaLianFutures,
                    Markets.ZhengZhouFutures,
                    Markets.CommodityIndex,
                    Markets.GuangZhouFutures,
                    Markets.ShenWanIndex,

                    Markets.DLOption,
                    Markets.SHANGFOption,
                    Markets.SHOption,
                    Markets.ZZOption,
                    Markets.IndexOption,
                    Markets.SHENFOption,
                    Markets.GZOption,


                    Markets.UDFM,
                    Markets.UZFM,
                    Markets.UGAM,

                    Markets.ForeignFutures,
                    Markets.LondonIce,
                    Markets.SpecialFutures,
                    Markets.HongKongFutures,
                    Markets.HongKongFuturesStock,
                    Markets.HongKongFuturesIndex,
                    Markets.HongKongFuturesInterestRate,
                    Markets.HongKongFuturesOtherMarket,
                    Markets.YYLXFuture,


                    Markets.BasicForeignExchange,
                    Markets.ReverseForeignExchange,
                    Markets.CrossForeignExchange,


                    Markets.PreciousMetal,
                    Markets.ShangHaiGold,



                    Markets.ShanghaiIndex,
                    Markets.ShenzhenIndex,
                    Markets.UZZI,
                    Markets.HongkongIndex,
                    Markets.UsaIndex,
                    Markets.ShanghaiFund,
                    Markets.ShenzhenFund,
                    Markets.UCTF,
                    Markets.UCXF,
                    Markets.UMEF,
                    Markets.UNXF
                };
            this.FilterIndexToMarketSetDic[2] = new HashSet<Market>
                {
                    Markets.IndexFuture,
                    Markets.ShangHaiFutures,
                    Markets.DaLianFutures,
                    Markets.ZhengZhouFutures,
                    Markets.CommodityIndex,
                    Markets.GuangZhouFutures,
                    Markets.ShenWanIndex
                };

            this.FilterIndexToMarketSetDic[3] = new HashSet<Market>
                {
                    Markets.DLOption,
                    Markets.SHANGFOption,
                    Markets.SHOption,
                    Markets.ZZOption,
                    Markets.IndexOption,
                    Markets.SHENFOption,
                    Markets.GZOption
                };

            this.FilterIndexToMarketSetDic[4] = new HashSet<Market>
                {
                    Markets.UDFM,
                    Markets.UZFM,
                    Markets.UGAM
                };

            this.FilterIndexToMarketSetDic[5] = new HashSet<Market>
                {
                    Markets.ForeignFutures,
                    Markets.LondonIce,
                    Markets.SpecialFutures,
                    Markets.HongKongFutures,
                    Markets.HongKongFuturesStock,
                    Markets.HongKongFuturesIndex,
                    Markets.HongKongFuturesInterestRate,
                    Markets.HongKongFuturesOtherMarket,
                    Markets.YYLXFuture,
                    Markets.UCTF,
                    Markets.UCXF,
                    Markets.UMEF,
                    Markets.UNXF
                };

            this.FilterIndexToMarketSetDic[6] = new HashSet<Market>
                {
                    Markets.BasicForeignExchange,
                    Markets.ReverseForeignExchange,
                    Markets.CrossForeignExchange
                };

            this.FilterIndexToMarketSetDic[7] = new HashSet<Market>
                {
                    Markets.PreciousMetal,
                    Markets.ShangHaiGold
                };

            this.FilterIndexToMarketSetDic[8] = new HashSet<Market>
                {
                    Markets.ShanghaiIndex,
                    Markets.ShenzhenIndex,
                    Markets.UZZI,
                    Markets.HongkongIndex,
                    Markets.UsaIndex,
                    Markets.ShanghaiFund,
                    Markets.ShenzhenFund
                };
        }

        /// <summary>
        /// Uses double-checked locking, so only the first creation takes the lock.
        /// </summary>
        public static FuturesWatchListFilterManager GetInstance()
        {
            if (_candleInstance == null)
            {
                lock (_objLock)
                {
                    if (_candleInstance == null)
                    {
                        _candleInstance = new FuturesWatchListFilterManager();
                    }
                }
            }
            return _candleInstance;
        }
        #endregion 单例

        /// <summary>
        /// Adds the markets of one index to the target's union and records the index. Other
        /// selected indices are never removed, so selecting 2 and then 5 gives the union of both.
        /// For custom widgets isNeedSave is ignored and ownerWindow is not used.
        /// </summary>
        public void AddFilterMarketList(LayoutWindow ownerWindow, int menuItemIndex, bool isDiyWidget, bool isNeedSave, string securityGridHashCode)
        {

            if (!this.FilterIndexToMarketSetDic.ContainsKey(menuItemIndex))
            {
                return;
            }
            if (isDiyWidget)
            {
                if (!this._diyFilterMarketMultipleWindowMap.TryGetValue(securityGridHashCode, out HashSet<Market> marketSet))
                {
                    this._diyFilterMarketMultipleWindowMap[securityGridHashCode] = new HashSet<Market>();
                }
                foreach (var market in this.FilterIndexToMarketSetDic[menuItemIndex])
                {
                    this._diyFilterMarketMultipleWindowMap[securityGridHashCode].Add(market);
                }
                if (!this._diyFilterCategoryIndexMap.ContainsKey(securityGridHashCode))
                {
                    this._diyFilterCategoryIndexMap[securityGridHashCode] = new HashSet<int>();
                }
                this._diyFilterCategoryIndexMap[securityGridHashCode].Add(menuItemIndex);
                return;
            }
            if (ownerWindow == null)
            {
                return;
            }
            var key = ownerWindow.ID;
            if (!this._filterMarketMultipleWindowMap.TryGetValue(key, out HashSet<Market> marketSet2))
            {
                this._filterMarketMultipleWindowMap[key] = new HashSet<Market>();
            }
            foreach (var market in this.FilterIndexToMarketSetDic[menuItemIndex])
            {
                this._filterMarketMultipleWindowMap[key].Add(market);
            }
            if (!this._filterCategoryIndexMap.ContainsKey(key))
            {
                this._filterCategoryIndexMap[key] = new HashSet<int>();
            }
            this._filterCategoryIndexMap[key].Add(menuItemIndex);
            if (isNeedSave)
            {
                // Saves the full selected set in the set's enumeration order; with indices 2 and 5
                // selected the string is like "2,5".
                ownerWindow.QuotationPageConfig.SetValue("FuturesWatchListFilterSelectTagList", String.Join(",", this._filterCategoryIndexMap[key]));
            }

        }

        /// <summary>
        /// Removing an index strips its markets, then the markets of the indices that stay selected
        /// are added back. For example, removing 0 when 0 and 2 are both selected leaves index 2's
        /// markets.
        /// </summary>
        public void RemoveFilterMarketSets(LayoutWindow ownerWindow, int menuItemIndex, bool isDiyWidget, string securityGridHashCode)
        {
            if (!this.FilterIndexToMarketSetDic.ContainsKey(menuItemIndex))
            {
                return;
            }

            if (isDiyWidget)
            {
                if (!this._diyFilterMarketMultipleWindowMap.TryGetValue(securityGridHashCode, out HashSet<Market> marketSet))
                {
                    return;
                }
                foreach (var market in this.FilterIndexToMarketSetDic[menuItemIndex])
                {
                    marketSet.Remove(market);
                }
                if (!this._diyFilterCategoryIndexMap.TryGetValue(securityGridHashCode, out HashSet<int> categoryIndexSet))
                {
                    return;
                }
                categoryIndexSet.Remove(menuItemIndex);
                // Re-adds the markets of the indices still selected, because index sets overlap.
                // For example, removing 5 while 0 stays selected first strips ForeignFutures,
                // which index 0 then puts back.
                foreach (var index in categoryIndexSet)
                {
                    marketSet.UnionWith(this.FilterIndexToMarketSetDic[index]);
                }
                // The custom-widget branch never saves the selection.
                return;
            }
            if (ownerWindow == null)
            {
                return;
            }
            var key = ownerWindow.ID;

            if (!this._filterMarketMultipleWindowMap.TryGetValue(key, out HashSet<Market> marketSet2))
            {
                return;
            }
            foreach (var market in this.FilterIndexToMarketSetDic[menuItemIndex])
            {
                marketSet2.Remove(market);
            }

            if (!this._filterCategoryIndexMap.TryGetValue(key, out HashSet<int> categoryIndexSet2))
            {
                return;
            }
            categoryIndexSet2.Remove(menuItemIndex);
            foreach (var index in categoryIndexSet2)
            {
                marketSet2.UnionWith(this.FilterIndexToMarketSetDic[index]);
            }
            // This branch always saves. An empty selection saves an empty string, and the stored
            // market set, now empty, is what GetFilterMarketSets returns for this window.
            ownerWindow.QuotationPageConfig.SetValue("FuturesWatchListFilterSelectTagList", String.Join(",", categoryIndexSet2));
        }

        /// <summary>
        /// A small window always gets index 0's shared set. Otherwise the stored set is looked up
        /// by widget hash, then through the list-to-grid map for custom widgets, or by window ID,
        /// falling back to index 0.
        /// </summary>
        public HashSet<Market> GetFilterMarketSets(LayoutWindow ownerWindow, bool isDiyWidget, string widgetHashCode, bool isSmallWindow)
        {
            if (isSmallWindow)
            {
                // This is the dictionary's own set for index 0, so a caller that changes it
                // changes index 0 for every window.
                return this.FilterIndexToMarketSetDic[0];
            }
            else
            {
                if (isDiyWidget)
                {
                    if (this._diyFilterMarketMultipleWindowMap.ContainsKey(widgetHashCode))
                    {
                        return this._diyFilterMarketMultipleWindowMap[widgetHashCode];
                    }
                    if (this.FuturesListHashCodeToSecurityGridHashCodeDic.TryGetValue(widgetHashCode, out string securityListHashCode))
                    {
                        if (this._diyFilterMarketMultipleWindowMap.ContainsKey(securityListHashCode))
                        {
                            return this._diyFilterMarketMultipleWindowMap[securityListHashCode];
                        }
                    }
                }
                else
                {
                    if (ownerWindow == null)
                    {
                        return this.FilterIndexToMarketSetDic[0];
                    }
                    var key = ownerWindow.ID;
                    if (this._filterMarketMultipleWindowMap.ContainsKey(key))
                    {
                        return this._filterMarketMultipleWindowMap[key];
                    }
                }
            }
            return this.FilterIndexToMarketSetDic[0];
        }
        /// <summary>
        /// Null or empty codes are ignored, and removing a code that is absent does nothing.
        /// </summary>
        public void RemoveFilterSpecialCode(LayoutWindow ownerWindow, string code, bool isDiyWidget, string widgetHashCode)
        {
            if (string.IsNullOrEmpty(code))
            {
                return;
            }
            if (isDiyWidget)
            {
                if (this._diyFilterSpecificCodeMap.ContainsKey(widgetHashCode))
                {
                    this._diyFilterSpecificCodeMap[widgetHashCode].Remove(code);
                }
            }
            else
            {
                if (ownerWindow == null)
                {
                    return;
                }
                var key = ownerWindow.ID;
                if (this._filterSpecificCodeMap.ContainsKey(key))
                {
                    this._filterSpecificCodeMap[key].Remove(code);
                }
            }

        }
        /// <summary>
        /// Codes are kept only in memory; nothing here saves them.
        /// </summary>
        public void AddFilterSpecialCode(LayoutWindow ownerWindow, string code, bool isDiyWidget, string widgetHashCode)
        {
            if (string.IsNullOrEmpty(code))
            {
                return;
            }
            if (isDiyWidget)
            {
                if (!this._diyFilterSpecificCodeMap.ContainsKey(widgetHashCode))
                {
                    this._diyFilterSpecificCodeMap[widgetHashCode] = new HashSet<string>();
                }
                this._diyFilterSpecificCodeMap[widgetHashCode].Add(code);

            }
            else
            {
                if (ownerWindow == null)
                {
                    return;
                }
                var key = ownerWindow.ID;
                if (!this._filterSpecificCodeMap.ContainsKey(key))
                {
                    this._filterSpecificCodeMap[key] = new HashSet<string>();
                }
                this._filterSpecificCodeMap[key].Add(code);
            }
        }
        /// <summary>
        /// When no set is stored, a new empty set is returned, so codes added to that set by the
        /// caller are not kept.
        /// </summary>
        public HashSet<string> GetSpecialCodeSet(LayoutWindow ownerWindow, bool isDiyWidget, string widgetHashCode, bool isSmallWindow)
        {
            if (isSmallWindow)
            {
                return new HashSet<string>();
            }
            if (isDiyWidget)
            {

                if (this._diyFilterSpecificCodeMap.ContainsKey(widgetHashCode))
                {
                    return this._diyFilterSpecificCodeMap[widgetHashCode];
                }
                if (this.FuturesListHashCodeToSecurityGridHashCodeDic.TryGetValue(widgetHashCode, out string securityGridHashCode))
                {
                    if (this._diyFilterSpecificCodeMap.ContainsKey(securityGridHashCode))
                    {
                        return this._diyFilterSpecificCodeMap[securityGridHashCode];
                    }
                }
            }
            else
            {
                if (ownerWindow == null)
                {
                    return new HashSet<string>();
                }
                var key = ownerWindow.ID;
                if (this._filterSpecificCodeMap.ContainsKey(key))
                {
                    return this._filterSpecificCodeMap[key];
                }
            }
            return new HashSet<string>();
        }

        /// <summary>
        /// Unlike the other getters, the custom-widget lookup here does not go through the
        /// list-to-grid map. A miss returns a new set containing only 0, which matches the default
        /// that LoadFilterConfig reads.
        /// </summary>
        public HashSet<int> GetFilterTagSet(LayoutWindow ownerWindow, bool isDiyWidget, string securityGridHashCode)
        {
            if (isDiyWidget)
            {
                if (this._diyFilterCategoryIndexMap.ContainsKey(securityGridHashCode))
                {
                    return this._diyFilterCategoryIndexMap[securityGridHashCode];
                }
            }
            else
            {
                if (ownerWindow == null)
                {
                    return new HashSet<int>
                ()
                {
                    0
                };
                }
                var key = ownerWindow.ID;
                if (this._filterCategoryIndexMap.ContainsKey(key))
                {
                    return this._filterCategoryIndexMap[key];
                }
            }
            return new HashSet<int>
                ()
                {
                    0
                }; ;
        }

        /// <summary>
        /// Rebuilds the filters from saved or supplied indices by calling AddFilterMarketList with
        /// isNeedSave false, so loading does not rewrite the config. Existing sets are not cleared
        /// first, so the loaded indices are added to any already present.
        /// </summary>
        public void LoadFilterConfig(LayoutWindow ownerWindow, bool isDiyWidget, HashSet<int> diyFilterTagSet, string widgetHashCode)
        {
            if (!isDiyWidget)
            {
                if (ownerWindow == null)
                {
                    return;
                }
                // Defaults to "0" so that a window without saved state starts with the full market
                // set. A string like "0,2,x,9" adds indices 0 and 2, because "x" does not parse
                // and 9 is not defined.
                var categoryIndexsJson = ownerWindow.QuotationPageConfig.GetValue("FuturesWatchListFilterSelectTagList", "0");
                foreach (var categoryIndex in categoryIndexsJson.Split(new char[] { ','}, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (Int32.TryParse(categoryIndex, out int index) && this.FilterIndexToMarketSetDic.ContainsKey(index))
                    {
                        this.AddFilterMarketList(ownerWindow, index, false, false, String.Empty);
                    }
                }
                return;
            }
            foreach (var index in diyFilterTagSet)
            {
                if (this.FilterIndexToMarketSetDic.ContainsKey(index))
                {
                    // The key resolves through the list-to-grid map when the widget hash code is a
                    // list's hash code.
                    var key = widgetHashCode;
                    if (this.FuturesListHashCodeToSecurityGridHashCodeDic.ContainsKey(widgetHashCode))
                    {
                        key = this.FuturesListHashCodeToSecurityGridHashCodeDic[widgetHashCode];
                    }
                    // An empty key stops the whole loop, not just this index.
                    if (String.IsNullOrEmpty(key))
                    {
                        return;
                    }
                    this.AddFilterMarketList(ownerWindow, index, true, false, key);
                }
            }
        }
    }
}
