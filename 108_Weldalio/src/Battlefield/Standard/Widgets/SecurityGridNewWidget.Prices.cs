/*
 * Fetches quote prices for the grid's securities plus one fixed extra security, and loads the
 * visible page of grid rows when the grid scrolls or its sort changes. on_start_update first
 * stores the scroll position and sort state, then returns early when the widget is hidden, several
 * rows are selected, the block is bad or no rows fit. Otherwise it picks a data source by block
 * kind: favourites, a block of stock ids, the local list, or a collection the server sorts by
 * block id. Pages cut from lists in memory go to done_realy_data, server-sorted replies go to
 * handle_scroll_request, and both methods swallow exceptions.
 */
using Battlefield.Engine;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget : NewWidget
        , ISecuritiesSettable
        , IFieldsSettable
        , ISecurityCastable
        , IBlockSettable
        , INewSecuritySettable
        , ISpecialTemp
        , ISecurityGridConfigurable
        , IMarketSupportable
        , IFunctionSettable
        , ILocalSecuritiesSettable
        , IFavoriteSchemeSettable
        , IBoardTypeSettable
        , IBoardTypeSettable2
        , IBelongsLocation
        , IConstituentStock
        , IGridConf
        , IMiniAppConfig
        , ISecondCastGroup
        , IIndexSettable
        , IScollToSpecifyIndex
        , IMainAndFollow
        , ISecuritySearchConfig
        , ISetStockPoolDataSettable
        , IShanghaiFuturesGettabe
        , IChangeCodeNotify
        , ILocalDataSettable
        , INotSupportSortFieldsSettable
        , IMarketChanged
        , IWeakEventListener
        , Battlefield.Engine.IPythonGroupEventHandleAble
    {
        /// <summary>
        /// Being async void, callers cannot await this refresh or see its errors; it starts the
        /// request and returns at the first await.
        /// </summary>
        private async void update_security_prices()
        {
            // The same field list is given to the request and to RealtimeReplyData, so the parsed
            // fields match the requested ones.
            List<QuoteField> field_list = new List<QuoteField>();
            field_list.Add(QuoteFields.full_code);
            field_list.Add(QuoteFields.security_name);
            field_list.Add(QuoteFields.prev_close);
            field_list.Add(QuoteFields.latest);
            field_list.Add(QuoteFields.rise_percentage);
            field_list.Add(QuoteFields.exchange_rate);

            List<Security> securities = china_hongkong_compare_data.instance.get_all_security_list(this.securities);
            // The fixed security is requested together with the grid's own securities, using the
            // same six fields.
            securities.Add(new Security("USHI", "1A0001"));

            // Any exception from the request, from parsing or from applying the data is swallowed,
            // and the grid keeps its previous prices.
            try
            {
                var response = await NewProtocol.DataCenter.RequestRealtimeV2(securities, field_list);
                var data = new RealtimeReplyData(response, field_list);
                // Reset runs only after RealtimeReplyData has been built, so parsing reads the
                // response before it is reset.
                response.Reset();
                update_multiple_security_data_related(data.data);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// value is the index of the first visible row; a visible_row_count of -1 means the row
        /// count is taken from the manager's viewport size.
        /// </summary>
        protected async Task on_start_update(int value, SortArgs sort_Args, int visible_row_count = -1)
        {
            // Any exception, including one from an awaited request, is swallowed, so state set
            // before the failure (scroll position, sort fields) stays in place.
            try
            {
                if (visible_row_count == -1)
                {
                    visible_row_count = (int)manager.portview_size;
                }

                // A negative start index returns before any state is changed.
                if (value < 0)
                    return;

                set_defaut_selectItem();

                followcode = Security.BadSecurity;

                // The start index is stored here and on the manager before the early-return checks
                // below, so it is kept even when no data is loaded.
                visible_begin = value;

                manager.scroll_value = value;

                if (sort_Args.sort_by != null)
                {
                    Field old_sort_field = sort_field;
                    // The header update runs before sort_field is overwritten, so it receives both
                    // the new and the old sort field.
                    update_headerByLinkTable(sort_Args.sort_by, sort_Args.order, old_sort_field);
                    sort_field = sort_Args.sort_by;
                    sort_order_type = sort_Args.order;
                }

                // The delay timer is stopped before the visibility checks, so it stays stopped
                // even when the method returns early.
                DelayRequestTimer.Stop();

                if (IsLoaded == false || IsVisible == false || ActualWidth <= 0.0)
                    return;

                // While more than one row is selected, the page is not reloaded.
                if (this.data_grid.SelectedItems.Count > 1)
                    return;

                if (this._block.IsBad)
                {
                    set_scroll_bar_visibility(false);
                    return;
                }

                if (visible_row_count <= 0)
                {
                    set_scroll_bar_visibility(false);
                    return;
                }

                // A start index at or past total_count stops the feed and clears the grid instead
                // of requesting data.
                if (value >= total_count)
                {
                    this.StopDataFeed();
                    this.securities = new List<Security>();
                    this.empty_security_grid();

                    return;
                }

                // Clamps the page to the rows that remain, e.g. total_count 105, visible_begin 100
                // and 20 rows give 5 rows.
                if (visible_begin + (short)visible_row_count > total_count)
                    visible_row_count = (short)(total_count - visible_begin) == 0 ? 1 : (short)(total_count - visible_begin);

                // The sort arguments carry the clamped row count, so every request below asks only
                // for rows that exist.
                SortArgs current_sort_Args = new SortArgs(visible_begin, (short)visible_row_count, sort_order_type, sort_field);

                // Favourites with no sort field are paged locally in the order GetSelfSecurities
                // returns, e.g. 30 securities, begin 25 and 10 rows give GetRange(25, 5).
                if (this._block == Weldalio.Core.Blocks.my_favourite && sort_field == QuoteFields.zero)
                {
                    List<Security> self_securities = await this.GetSelfSecurities(this._currentSelfStockShowType);
                    // A start index beyond the favourites list clears the grid but, unlike the
                    // total_count case, does not stop the data feed.
                    if (self_securities.Count - visible_begin <= 0)
                    {
                        this.securities = new List<Security>();
                        this.empty_security_grid();
                        return;
                    }
                    done_realy_data(self_securities.GetRange(visible_begin, System.Math.Max(0, System.Math.Min(self_securities.Count - visible_begin, visible_row_count))));
                    return;
                }

                if (this._block.isBlockStockId)
                {
                    List<Security> block_securities = Weldalio.Sdk.BlockStockManager.current.GetBlockSecurities(_block.id);
                    // Bad codes are dropped before the count check, so a block holding only bad
                    // codes is treated as empty.
                    block_securities = block_securities.Where(code => !code.IsBad).ToList();
                    if (block_securities == null || block_securities.Count <= 0)
                    {
                        // For an empty block the push is stopped, the scroll bar is hidden and any
                        // UpdateAvgHandle subscribers receive -99999.
                        this.PushStop();
                        this.securities = block_securities;
                        set_scroll_bar_visibility(false);
                        if (UpdateAvgHandle != null && UpdateAvgHandle.GetInvocationList().Length != 0)
                            UpdateAvgHandle(-99999d);
                        return;
                    }
                    _local_securities = block_securities;
                    // Without a sort field the block is paged locally, reordered first when the
                    // self-stock sort type is Custom, and the scroll bar maximum is set to the
                    // full list count.
                    if (sort_field.Equals(QuoteFields.zero))
                    {
                        if (SelfStockManager.instance.sort_type == SelfStockSortType.Custom)
                            _local_securities = SelfStockManager.instance.CheckSort(_local_securities);
                        set__scrollbar_maxvalue(_local_securities.Count);
                        if (weldalio_func == weldalio_function.RisePercentage)
                            GetRisePercentage(true);
                        done_realy_data(_local_securities.GetRange(visible_begin, System.Math.Max(0, System.Math.Min(_local_securities.Count - visible_begin, visible_row_count))));
                        return;
                    }
                    // With a sort field the server sorts the filtered block list and returns the
                    // requested page.
                    var data = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(block_securities, current_sort_Args);
                    SortedCollectionReplyData collection_reply = new SortedCollectionReplyData(data, current_sort_Args);
                    handle_scroll_request(collection_reply);
                }
                else if (this._block == Weldalio.Core.Blocks.my_favourite)
                {
                    // This branch is reached only with a sort field set, because unsorted
                    // favourites were already handled above.
                    List<Security> self_securities = await this.GetSelfSecurities(this._currentSelfStockShowType);
                    if (self_securities.Count <= 0)
                    {
                        this.StopDataFeed();
                        this.securities = new List<Security>();
                        this.empty_security_grid();
                        return;
                    }
                    IEnumerable<DataResponseV2> sorted_data = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(self_securities, current_sort_Args);

                    SortedCollectionReplyData collection_reply = new SortedCollectionReplyData(sorted_data, current_sort_Args);
                    handle_scroll_request(collection_reply);
                }
                else if (_block == Weldalio.Core.Blocks.local_securities)
                {
                    // The local block reads _local_securities, which must already have been filled
                    // before this call.
                    List<Security> local_securities = _local_securities;
                    if (local_securities == null || local_securities.Count <= 0)
                    {
                        // An empty local list stops the push but leaves the grid's current rows in
                        // place.
                        this.PushStop();
                        return;
                    }
                    if (is_optionexeprice)
                    {
                        // Entries whose exercise price reads "--" are dropped before sorting, so
                        // they never appear in the paged list.
                        var local_data = LocalData.Where(q => q.Value[QuoteFields.exerciseprice].ValueAsString() != "--")?.ToDictionary(q => q.Key, o => o.Value);
                        // Any order other than Ascending sorts by exercise price descending; the
                        // sorted keys replace _local_securities.
                        _local_securities = current_sort_Args.order != SortOrder.Ascending
                            ? local_data.OrderByDescending(q => q.Value[QuoteFields.exerciseprice].ValueAsDouble())
                                ?.ToDictionary(q => q.Key, o => o.Value)
                                .Keys.ToList()
                            : local_data.OrderBy(q => q.Value[QuoteFields.exerciseprice].ValueAsDouble())
                                ?.ToDictionary(q => q.Key, o => o.Value)
                                .Keys.ToList();
                        // Paging uses _local_securities, the list produced by the reorder above,
                        // so the new order applies on this call.
                        done_realy_data(_local_securities.GetRange(visible_begin, System.Math.Max(0, System.Math.Min(_local_securities.Count - visible_begin, visible_row_count))));
                        // The scroll bar maximum uses the filtered count, so rows dropped for a
                        // "--" price are not counted.
                        set__scrollbar_maxvalue(_local_securities.Count);
                        return;
                    }
                    if (is_option_second)
                    {
                        StockLinkClass.instance.GetStockLink("");
                    }
                    else
                    {
                        var data = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(local_securities, current_sort_Args);
                        // On a timeout the request is retried through DoRequestAgain and the empty
                        // reply is not applied.
                        if (data.IsTimeOutResponse())
                        {
                            DoRequestAgain();
                            return;
                        }
                        SortedCollectionReplyData collection_reply = new SortedCollectionReplyData(data, current_sort_Args);
                        handle_scroll_request(collection_reply);
                    }
                }
                else
                {
                    // For any other block, invalid sort arguments end the call without a request.
                    if (current_sort_Args.IsBad)
                        return;
                    SortArgs new_args = new SortArgs(visible_begin, (short)visible_row_count, sort_order_type, sort_field);
                    // The server sorts the whole collection for the block id and returns only the
                    // page described by new_args.
                    var data = await NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id, new_args);
                    SortedCollectionReplyData collection_reply = new SortedCollectionReplyData(data, new_args);
                    handle_scroll_request(collection_reply);
                }
            }
            catch
            {
            }
        }
    }
}
