/*
 * Builds the security list shown in the grid for the current block, sort field and scroll
 * position, then hands the page to done_realy_data or handle_security_list_request.
 * RequestSecurityList first checks guard conditions, then picks one branch from the block and sort
 * field. Some branches page a locally held list. Others ask NewProtocol.DataCenter to sort, or
 * hand off to dedicated request helpers. The visible window is always visible_begin plus the
 * port-view size. The branches read and write shared fields such as securities, _local_securities
 * and the scrollbar maximum. order_stock_pool supplies the local ordering used for stock-pool
 * data.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget
    {
        /// <summary>
        /// Chooses exactly one data source per call and returns right after it. Branch order
        /// matters: the narrower cases (my_favourite or my_recent sorted by QuoteFields.zero,
        /// china_hongkong_compare sorted by AH_PREMIUM) are tested before the general branches for
        /// the same block, which would otherwise take them.
        /// </summary>
        async Task RequestSecurityList()
        {
            // The timer is stopped before any guard, so every call cancels the pending
            // DelayRequestTimer tick, including calls that return early.
            DelayRequestTimer.Stop();
            // Nothing is requested until the grid is loaded, visible, has columns and has a
            // positive width, because the page size depends on the laid-out grid.
            if (!IsLoaded || !IsVisible || data_grid.Columns.Count == 0 || ActualWidth <= 0d)
                return;
            // While more than one row is selected the list is left unchanged, so the selection is
            // not lost under a refresh.
            if (data_grid.SelectedItems.Count > 1)
                return;
            if (_block.IsBad)
            {
                set_scroll_bar_visibility(false);
                return;
            }
            if (Visibility != Visibility.Visible)
                return;
            // The multi-selection is cleared unless LeftShift or LeftCtrl is held, so a refresh
            // during shift/ctrl selection keeps the selected set.
            if (Keyboard.IsKeyUp(Key.LeftShift) && Keyboard.IsKeyUp(Key.LeftCtrl))
                MultiSelectSecurities.Clear();

            // count is the number of rows the view can show; a page is always [visible_begin,
            // visible_begin + count).
            short count = (short)manager.portview_size;
            if (count <= 0)
            {
                set_scroll_bar_visibility(false);
                return;
            }
            // grid_sort_args carries the same window and sort as the grid, and most server
            // branches reuse it.
            var grid_sort_args = new SortArgs(visible_begin, count, sort_order_type, sort_field);
            if (sort_field == null)
                return;

            // With QuoteFields.zero as the sort field, favourites are paged in the order the
            // helper returns, with no sort request.
            if (_block == Blocks.my_favourite && sort_field.Equals(QuoteFields.zero))
            {
                var favorites = await Weldalio.Sdk.Helpers.GetFavoriteSecuritiesWhenQuoteFieldIsZero();
                if (is_new_three_self)
                {
                    favorites = favorites.Where(it => it.Market == Markets.NewThreeBoardA || it.Market == Markets.NewThreeBoardT || it.Market == Markets.NewThreeBoardB || it.Market == Markets.NewThreeBoardIndex).ToList();
                }
                set__scrollbar_maxvalue(favorites.Count);
                // This guard ensures visible_begin < Count before GetRange. Example: 25
                // favourites, visible_begin 20, count 10 gives GetRange(20, min(5, 10)) = rows 20
                // to 24. With visible_begin 25 the grid is emptied instead.
                if (favorites.Count - visible_begin <= 0)
                {
                    securities = new List<Security>();
                    empty_security_grid();
                    return;
                }
                UpdateSecurityLabel?.Invoke(favorites.Count, _block);
                if (weldalio_func == weldalio_function.RISE_STATISTICS)
                    GetRisePercentage(true);
                done_realy_data(favorites.GetRange(visible_begin, Math.Max(0, Math.Min(favorites.Count - visible_begin, count))));
                return;
            }

            // Recent securities come from UserConfig and are reordered only when the self-stock
            // sort type is Custom, then paged locally like favourites.
            if (_block == Blocks.my_recent && sort_field == QuoteFields.zero)
            {
                var recent = UserConfig.Current.securities;
                if (SelfStockManager.instance.sort_type == SelfStockSortType.Custom)
                    recent = SelfStockManager.instance.CheckSort(recent);
                set__scrollbar_maxvalue(recent.Count);
                if (recent.Count - visible_begin <= 0)
                {
                    securities = new List<Security>();
                    empty_security_grid();
                    return;
                }
                done_realy_data(recent.GetRange(visible_begin, Math.Max(0, Math.Min(recent.Count - visible_begin, count))));
                return;
            }

            // When a real sort field is set, recent securities are sent to the server for sorting
            // and paging. An empty list clears the grid without a request.
            if (_block == Blocks.my_recent)
            {
                var recent = UserConfig.Current.securities;
                if (recent.Count <= 0)
                {
                    securities = new List<Security>();
                    empty_security_grid();
                    return;
                }
                var recent_reply = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(recent, grid_sort_args);
                handle_security_list_request(new SortedCollectionReplyData(recent_reply, grid_sort_args));
                return;
            }

            // Block-stock blocks use member lists held by BlockStockManager, with IsBad codes
            // dropped.
            if (_block.isBlockStockId)
            {
                var block_securities = BlockStockManager.current.GetBlockSecurities(_block.id).Where(code => !code.IsBad).ToList();
                if (block_securities.Count == 0)
                {
                    // If the block has no stored members, its xn text, when present, is resolved
                    // into securities through HandleSecuritiesFromWencaiAsync.
                    var xn = BlockStockManager.current.GetBlockXn(_block.id);
                    if (!string.IsNullOrEmpty(xn))
                        block_securities = await HandleSecuritiesFromWencaiAsync(xn);
                }
                // An empty or null result stops the push feed, hides the scrollbar and reports a
                // count of 0 to the label.
                if (block_securities == null || block_securities.Count <= 0)
                {
                    PushStop();
                    securities = block_securities;
                    set_scroll_bar_visibility(false);
                    UpdateAvgHandle?.Invoke(-99999d);
                    UpdateSecurityLabel?.Invoke(0, _block);
                    return;
                }
                // The unsorted block list is kept in _local_securities; with QuoteFields.zero it
                // is paged locally, otherwise the server sorts block_securities.
                _local_securities = block_securities;
                if (sort_field.Equals(QuoteFields.zero))
                {
                    if (SelfStockManager.instance.sort_type == SelfStockSortType.Custom)
                        _local_securities = SelfStockManager.instance.CheckSort(_local_securities);
                    set__scrollbar_maxvalue(_local_securities.Count);
                    UpdateSecurityLabel?.Invoke(_local_securities.Count, _block);
                    if (weldalio_func == weldalio_function.RISE_STATISTICS)
                        GetRisePercentage(true);
                    // The start index is clamped to Count, so a scroll position past the end
                    // yields an empty page rather than an exception. Example: 8 members,
                    // visible_begin 10 gives GetRange(8, 0).
                    done_realy_data(_local_securities.GetRange(Math.Min(visible_begin, _local_securities.Count), Math.Max(0, Math.Min(_local_securities.Count - visible_begin, count))));
                    return;
                }
                var block_reply = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(block_securities, grid_sort_args);
                handle_security_list_request(new SortedCollectionReplyData(block_reply, grid_sort_args));
                return;
            }

            // local_securities pages whatever _local_securities currently holds through a server
            // sort, unless the option-second mode hands off to StockLinkClass instead.
            if (_block == Blocks.local_securities)
            {
                var local = _local_securities;
                if (local == null || local.Count <= 0)
                {
                    PushStop();
                    return;
                }
                if (is_option_second)
                {
                    StockLinkClass.instance.GetStockLink("");
                    return;
                }
                var local_reply = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(local, grid_sort_args);
                handle_security_list_request(new SortedCollectionReplyData(local_reply, grid_sort_args));
                return;
            }

            // Stock pools sort locally when the sort field IsLocal. Otherwise the pool is sent to
            // the server for sorting.
            if (IsStockPool)
            {
                Dictionary<Security, Dictionary<Field, FieldValue>> no_effective = null;
                if (grid_sort_args.sort_by.IsLocal() && StockPoolData != null)
                {
                    // Entries with no data, or no value for the sort field, are split off so the
                    // typed casts below only see entries that have the value.
                    no_effective = StockPoolData.data
                        .Where(kv => kv.Value == null || !kv.Value.ContainsKey(grid_sort_args.sort_by))
                        .ToDictionary(q => q.Key, o => o.Value);
                    var effective = StockPoolData.data
                        .Where(q => !no_effective.Keys.Contains(q.Key))
                        .ToDictionary(q => q.Key, o => o.Value);

                    var format = CodeFieldDic[grid_sort_args.sort_by];
                    bool ascending = grid_sort_args.order == SortOrder.Ascending;
                    // The CodeFieldDic format decides the key type. Text compares strings, Number
                    // compares doubles, and Date and Time compare DateTime values.
                    if (format == CodeFieldFormat.Text)
                        _local_securities = order_stock_pool(effective, kv => (object)kv.Value[grid_sort_args.sort_by].ToString(), ascending);
                    else if (format == CodeFieldFormat.Number)
                        _local_securities = order_stock_pool(effective, kv => (double)kv.Value[grid_sort_args.sort_by], ascending);
                    else if (format == CodeFieldFormat.Date)
                        _local_securities = order_stock_pool(effective, kv => (DateTime)kv.Value[grid_sort_args.sort_by], ascending);
                    else if (format == CodeFieldFormat.Time)
                        _local_securities = order_stock_pool(effective, kv => (DateTime)kv.Value[grid_sort_args.sort_by], ascending);
                }

                // pool refers to the same list as _local_securities, so the entries without a
                // value appended below also end up at the end of pool. Entries already present by
                // ToString are skipped.
                var pool = _local_securities;
                if (no_effective != null)
                {
                    foreach (var item in no_effective.Keys)
                    {
                        if (!_local_securities.Any(q => q.ToString() == item.ToString()))
                            _local_securities.Add(item);
                    }
                }
                if (pool == null || pool.Count <= 0)
                {
                    PushStop();
                    return;
                }
                // A locally sorted pool is paged here with the same clamped GetRange as block
                // stocks, and the scrollbar maximum is set from the full pool size.
                if (grid_sort_args.sort_by.IsLocal())
                {
                    done_realy_data(pool.GetRange(Math.Min(visible_begin, pool.Count), Math.Max(0, Math.Min(pool.Count - visible_begin, count))));
                    set__scrollbar_maxvalue(pool.Count);
                    return;
                }
                var pool_reply = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(pool, grid_sort_args);
                handle_security_list_request(new SortedCollectionReplyData(pool_reply, grid_sort_args));
                return;
            }

            // For the market_type block only the UK market is mapped. In any other case the
            // default Market is kept, and the method returns when that reports IsBad.
            if (_block.Equals(Blocks.market_type))
            {
                Market market = default(Market);
                if (is_uk_market)
                    market = Markets.UKQBYG;
                if (market.IsBad)
                    return;
                var market_response = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, visible_begin, count, sort_field, sort_order_type);
                var market_reply = new SortedCollectionReplyData(market_response, grid_sort_args);
                // An Iwencai sort with no UK results is ignored, leaving the current rows in
                // place.
                if (is_uk_market && grid_sort_args.sort_by is IwencaiField && market_reply.total <= 0)
                    return;
                handle_security_list_request(market_reply);
                return;
            }

            // Favourites sorted by a real field are queried from SelfStock, optionally narrowed to
            // the four new-three-board markets, then sorted by the server. An empty result at
            // either step stops the data feed and clears the grid.
            if (_block == Blocks.my_favourite)
            {
                var favorites = await NewProtocol.SelfStock.Query();
                if (favorites.Count <= 0)
                {
                    StopDataFeed();
                    securities = new List<Security>();
                    empty_security_grid();
                    return;
                }
                if (is_new_three_self)
                {
                    favorites = favorites.Where(it => it.Market == Markets.NewThreeBoardA || it.Market == Markets.NewThreeBoardT || it.Market == Markets.NewThreeBoardB || it.Market == Markets.NewThreeBoardIndex).ToList();
                    if (favorites.Count <= 0)
                    {
                        StopDataFeed();
                        securities = new List<Security>();
                        empty_security_grid();
                        return;
                    }
                }
                var favorite_reply = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(favorites, grid_sort_args);
                handle_security_list_request(new SortedCollectionReplyData(favorite_reply, grid_sort_args));
                return;
            }

            // The AH_PREMIUM sort on china_hongkong_compare, and the jgc and focus blocks, are
            // delegated to their own request methods.
            if (_block == Blocks.china_hongkong_compare && sort_field.Equals(QuoteFields.AH_PREMIUM))
            {
                request_compare_exchange_rate_sort_securites();
                return;
            }
            if (_block == Blocks.jgc)
            {
                request_jgc_securites();
                return;
            }
            if (_block == Blocks.today_focus_block)
            {
                request_today_focus_securites();
                return;
            }
            if (_block == Blocks.recent_focus_block)
            {
                request_recent_block_securites();
                return;
            }

            // A positive FieldID on china_hongkong_compare sorts the shared compare list on the
            // server, and that list also becomes _local_securities.
            if (_block == Blocks.china_hongkong_compare && (int)sort_field.FieldID > 0)
            {
                var compare_list = await china_hongkong_compare_data.instance.stock_list;
                if (compare_list == null)
                    return;
                _local_securities = compare_list;
                var compare_reply = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(compare_list, grid_sort_args);
                handle_security_list_request(new SortedCollectionReplyData(compare_reply, grid_sort_args));
                return;
            }

            // Daily position increase and futures price difference are sorted locally from
            // realtime values. Candidates come from the custom-sorting data for the block or its
            // market.
            if (sort_field.FieldID.Equals(QuoteFields.position_increase_daily.FieldID) || sort_field.Equals(QuoteFields.futures_price_diff))
            {
                var candidates = new List<Security>();
                if (is_block_custom_sorting && !is_market_request)
                {
                    candidates = good_future_compare_data.instance.get_stock_list(_block);
                }
                else if (is_market_custom_sorting && _block.isMarketBlock)
                {
                    Market block_market;
                    get_block_market(_block, out block_market);
                    candidates = market_future_compare_data.instance.get_stock_list(block_market);
                }
                if (candidates.Count == 0)
                {
                    // The fallback fetch starts at 0 and asks for visible_begin + count rows, so
                    // the slice taken after the local re-sort has all rows up to the end of the
                    // visible page.
                    var collection_args = new SortArgs(0, visible_begin + count, sort_order_type, sort_field);
                    var collection_response = await NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id, collection_args);
                    candidates = new SortedCollectionReplyData(collection_response, collection_args).securities;
                }
                if (!candidates.Any())
                    return;

                var realtime_response = await NewProtocol.DataCenter.RequestRealtimeV2(candidates, new List<QuoteField> { sort_field as QuoteField });
                Func<KeyValuePair<Security, Dictionary<Field, FieldValue>>, FieldValue> sort_value = kv => kv.Value[grid_sort_args.sort_by];
                var realtime_data = new RealtimeReplyData(realtime_response, new List<QuoteField> { sort_field as QuoteField });
                if (sort_field.Equals(QuoteFields.futures_price_diff) && realtime_data.data != null && realtime_data.data.Count > 0)
                {
                    // These three fixed securities are removed from price-difference results
                    // before ordering.
                    realtime_data.data.Remove(Security.FromString("USHI1B0016"));
                    realtime_data.data.Remove(Security.FromString("USHI1B0905"));
                    realtime_data.data.Remove(Security.FromString("USZI399300"));
                }
                var ordered = (grid_sort_args.order == SortOrder.Ascending
                    ? realtime_data.data.OrderBy(sort_value)
                    : realtime_data.data.OrderByDescending(sort_value)).ToList();
                var page_securities = new List<Security>();
                // Example: 50 ordered rows, begin 40, count 20 gives remaining 10, so rows 40 to
                // 49 are taken. If begin is at or past the end, the page stays empty.
                int remaining = ordered.Count - grid_sort_args.begin;
                if (remaining > 0)
                {
                    foreach (var kv in ordered.GetRange(grid_sort_args.begin, Math.Min(remaining, Math.Min(grid_sort_args.count, ordered.Count))))
                        page_securities.Add(kv.Key);
                }
                // The page is passed with ordered.Count as the total, not the page size.
                handle_security_list_request(new SortedCollectionReplyData(page_securities, ordered.Count));
                return;
            }

            // A negative FieldID on china_hongkong_compare goes to the dedicated HK sort request.
            // It is tested after the futures fields, which can also match this block.
            if (_block == Blocks.china_hongkong_compare && (int)sort_field.FieldID < 0)
            {
                request_compare_hk_sort_securites();
                return;
            }

            if (_block == Blocks.industry_type)
            {
                // Related securities need a valid current security and sort. The second-futures
                // stock-link mode skips this branch.
                if (_security.IsBad || grid_sort_args.IsBad || is_second_futures_stock_link)
                    return;
                if (sort_field is IwencaiField)
                {
                    // For Iwencai sorts, the full related list is fetched first with no window,
                    // then sorted and paged by the server. The total from the related query is
                    // kept on the reply.
                    var related_all = await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(_security, 0, 0, QuoteFields.full_code, sort_order_type);
                    var related = new SortedCollectionReplyData(related_all);
                    if (related.securities.Count == 0)
                    {
                        handle_security_list_request(related);
                        return;
                    }
                    var related_sorted = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(related.securities, grid_sort_args);
                    var related_reply = new SortedCollectionReplyData(related_sorted, grid_sort_args);
                    related_reply.total = related.total;
                    handle_security_list_request(related_reply);
                    return;
                }
                // The security is captured before the await. A reply that arrives after _security
                // has changed is dropped, so it cannot overwrite the newer security's list.
                var requested_security = _security;
                var related_page = await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(requested_security, visible_begin, count, sort_field as QuoteField, sort_order_type);
                if (requested_security.Equals(_security))
                    handle_security_list_request(new SortedCollectionReplyData(related_page));
                return;
            }

            if (is_market_request)
            {
                ResquestSecurityByMarket(_block);
                return;
            }
            if (grid_sort_args.IsBad)
                return;
            if (is_new_three_new)
            {
                DealNewThree("Y");
                return;
            }
            if (is_new_three_add)
            {
                DealNewThree("D");
                return;
            }
            // Bond and new-three-board blocks are delegated with fixed arguments. xiaogongmu_bonds
            // matching neither exchange flag falls through to the generic request below.
            if (_block == Blocks.xiaogongmu_bonds)
            {
                if (is_sh_bond)
                {
                    DealBond("L", "", count, false, true);
                    return;
                }
                if (is_sz_bond)
                {
                    DealBond("\u0001", "\u0002", count, false, true);
                    return;
                }
            }
            else if (_block == Blocks.jigouxiaogongmu_bonds && is_sz_bond)
            {
                DealBond("\u0002", "", count, true, true);
                return;
            }

            // The generic path asks the server for one sorted page of the block. An empty Iwencai
            // page skips handle_security_list_request and leaves the grid as it was.
            var page_args = new SortArgs(visible_begin, count, sort_order_type, sort_field);
            var page_response = await NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id, page_args);
            var page_reply = new SortedCollectionReplyData(page_response, page_args);
            if (sort_field is IwencaiField && page_reply.securities.Count == 0)
                return;
            handle_security_list_request(page_reply);
        }

        /// <summary>
        /// Orders stock-pool entries by the selector and returns only the securities. LINQ OrderBy
        /// is stable, so entries with equal keys keep the dictionary's enumeration order.
        /// </summary>
        static List<Security> order_stock_pool<TKey>(Dictionary<Security, Dictionary<Field, FieldValue>> data, Func<KeyValuePair<Security, Dictionary<Field, FieldValue>>, TKey> key, bool ascending)
        {
            var ordered = ascending ? data.OrderBy(key) : data.OrderByDescending(key);
            return ordered.Select(q => q.Key).ToList();
        }
    }
}
