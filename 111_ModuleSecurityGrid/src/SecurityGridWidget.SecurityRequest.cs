/*
 * Builds the page of securities the grid shows, from the current block, the sort field and the
 * visible window (visible_begin plus the manager's portview size). Some sources are cut into a
 * page locally and handed straight to done_realy_data: my_favourite and my_recent with no sort
 * field, custom block-stock lists with no sort field, and stock pools sorted on a local field. The
 * other sources send a sorted list request through DataService.Current.Provider and keep the
 * requestor in security_list_requestor. One shared DoneUI handler then updates the count label,
 * the scroll range, the sort header and the grid rows from the reply. A few block and field pairs
 * are handed off to their own request_* methods, which return before that handler is attached.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Quotes;
using Module.SecurityGrid.ScrollBarization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OT = System.Tuple<object, System.Action<object, Weldalio.Sdk.Controls.DataGrid.WeldalioDataGridRowEventArgs>>;

namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, Weldalio.Sdk.ModuleModel.IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe
    {
        #region public methods

        /// <summary>
        /// 从服务端请求row_size范围内的证券数据
        /// </summary>
        public void request_securites()
        {
            // Stopping the delay timer first means a call made while a delayed request is pending
            // replaces that request rather than adding a second one.
            delay_request_timer.Stop();
            // Nothing is requested until the control is loaded, visible, has columns and a
            // positive width, because the page size and columns cannot be sized before then.
            if (!this.IsLoaded || !this.IsVisible || this.data_grid.Columns.Count == 0 || this.ActualWidth <= 0)
                return;

            // 多选情况下，不进行重排序，否则会有bug
            if (data_grid.SelectedItems.Count > 1) return;

            // A bad block hides the scroll bar and returns before any earlier requestor is
            // cancelled.
            if (_block.IsBad)
            {
                set_scroll_bar_visibility(false);
                return;
            }

            // Any request still in flight is cancelled before a new one may be issued, so an older
            // reply is not handled after the newer one.
            if (this.security_list_requestor != null)
                this.security_list_requestor.Cancel();

            if (this.Visibility != System.Windows.Visibility.Visible)
                return;

            //如果不是按住shift键和Ctrl，清空选中标记
            if (Keyboard.IsKeyUp(Key.LeftShift) && Keyboard.IsKeyUp(Key.LeftCtrl))
                MultiSelectSecurities.Clear();

            // The page size is the number of rows the viewport holds, narrowed to short for the
            // sort arguments; zero or less means there is nothing to show.
            short row_size = (short)manager.portview_size;

            if (row_size <= 0)
            {
                set_scroll_bar_visibility(false);
                return;
            }

            // The sort arguments describe the window to fetch: start at visible_begin, take
            // row_size rows, ordered by sort_field in sort_order_type.
            sort_args<Field> grid_sort_args = sort_args.make_sort_args<Field>(visible_begin, row_size, sort_order_type, sort_field);

            // Favourites with no sort field are paged locally, in publish-time order or in the
            // SelfStockManager's own order depending on sort_type.
            if (this._block == Blocks.my_favourite && sort_field == QuoteField.zero)
            {
                var self_stock = SelfStockManager.instance.sort_type == SelfStockSortType.发布时间
                ? DataService.Current.Provider.selfstock.query() : SelfStockManager.instance.query();
                // The scroll range follows the full list length, even when the current window is
                // past its end.
                set__scrollbar_maxvalue(self_stock.Count());
                // If the window starts at or after the end of the list, the grid is emptied
                // instead of calling GetRange, which would throw for such a start index.
                if ((self_stock.Count() - visible_begin) <= 0)
                {
                    securities = new List<Security>();
                    empty_security_grid();
                    return;
                }
                UpdateSecurityLabel?.Invoke(self_stock.Count(), _block);
                if (weldalio_func == weldalio_function.RisePercentBar)
                {
                    GetRisePercentage(true);

                }
                // The window is clamped to what remains. With 25 favourites, visible_begin 20 and
                // row_size 10, the count is Min(5, 10) = 5, so GetRange(20, 5) is used.
                done_realy_data(self_stock.GetRange(visible_begin, Math.Max(0, Math.Min(self_stock.Count() - visible_begin, row_size))));

                return;
            }
            //本地股排序
            if (_block == Blocks.my_recent && sort_field == QuoteField.zero)
            {
                // Recent securities come from the user config; with the 时间倒序 sort type they are
                // reordered by CheckSort before paging.
                var recent = UserConfig.Current.securities;
                if (SelfStockManager.instance.sort_type == SelfStockSortType.时间倒序)
                {
                    recent = SelfStockManager.instance.CheckSort(recent);
                }
                set__scrollbar_maxvalue(recent.Count());
                if ((recent.Count() - visible_begin) <= 0)
                {
                    securities = new List<Security>();
                    empty_security_grid();
                    return;
                }
                // The clamping rule is the same as for favourites: GetRange(visible_begin,
                // Min(remaining, row_size)).
                this.done_realy_data(recent.GetRange(visible_begin, Math.Max(0, Math.Min(recent.Count() - visible_begin, row_size))));

                return;
            }

            // Recent securities with a real sort field are sent to the server as an explicit list
            // to be sorted and windowed.
            if (this._block == Blocks.my_recent)
            {
                var recent = UserConfig.Current.securities;
                if (recent.Count() <= 0)
                {
                    securities = new List<Security>();
                    empty_security_grid();
                    return;
                }
                SortedSecurityListRequestArgs header = new SortedSecurityListRequestArgs(recent, grid_sort_args);
                this.security_list_requestor = DataService.Current.Provider.SendRequest(header);
            }
            else if (_block.isBlockStockId)
            {
                // Members of a custom block come from BlockStockManager, with bad codes filtered
                // out before anything else uses them.
                var securities = BlockStockManager.current.GetBlockSecurities(_block.id);
                securities = securities.Where(code => !code.IsBad).ToList();

                // An empty block cancels the data subscription, hides the scroll bar, reports zero
                // to the label and sends -99999 to UpdateAvgHandle.
                if (securities == null || securities.Count <= 0)
                {
                    data_subscriptor?.Cancel();
                    this.data_subscriptor = null;
                    this.securities = securities;
                    this.set_scroll_bar_visibility(false);
                    UpdateAvgHandle?.Invoke(-99999);
                    UpdateSecurityLabel?.Invoke(0, _block);
                    return;
                }
                // The filtered list is kept in _local_securities so later local operations on this
                // block work on the same members.
                _local_securities = securities;
                if (sort_field.Equals(QuoteField.zero))
                {
                    //我的板块——排序方式为个性排序时，即调用本地排序方法
                    if (SelfStockManager.instance.sort_type == SelfStockSortType.时间倒序)
                    {
                        // Only the 时间倒序 sort type reorders locally; otherwise the block's stored
                        // order is kept.
                        _local_securities = SelfStockManager.instance.CheckSort(_local_securities);
                    }
                    set__scrollbar_maxvalue(_local_securities.Count());
                    UpdateSecurityLabel?.Invoke(_local_securities.Count, _block);
                    //涨幅进度条传值方式有问题，先临时处理
                    if (weldalio_func == weldalio_function.RisePercentBar)
                    {
                        GetRisePercentage(true);

                    }
                    if ((_local_securities.Count - visible_begin) <= 0)
                    {
                        this.securities = new List<Security>();
                        empty_security_grid();
                        return;
                    }
                    // As with the other local sources, the page is the clamped slice starting at
                    // visible_begin.
                    done_realy_data(_local_securities.GetRange(visible_begin, Math.Max(0, Math.Min(_local_securities.Count - visible_begin, row_size))));

                    return;
                }
                // When a sort field is set, the whole member list goes to the server, which sorts
                // it and returns only the requested window.
                SortedSecurityListRequestArgs header = new SortedSecurityListRequestArgs(securities, grid_sort_args);
                this.security_list_requestor = DataService.Current.Provider.SendRequest(header);
            }
            else if (_block == Blocks.local_securities)
            {
                // For local securities, _local_securities must already have been filled elsewhere;
                // when it is empty the subscription is cancelled and nothing is requested.
                var securities = _local_securities;
                if (securities == null || securities.Count <= 0)
                {
                    data_subscriptor?.Cancel();
                    this.data_subscriptor = null;
                    return;
                }
                SortedSecurityListRequestArgs header = new SortedSecurityListRequestArgs(securities, grid_sort_args);
                this.security_list_requestor = DataService.Current.Provider.SendRequest(header);
            }
            else if (this.IsStockPool)
            {
                //排除无效数据
                Dictionary<Security, Dictionary<Field, FieldValue>> NoEffectiveSecurity = null;
                // For a local sort field, stock pool rows are split into those whose sort value
                // prints as "--" and all the rest, and only the rest are ordered.
                if (grid_sort_args.sort_by.IsLocal() && this.StockPoolData != null)
                {
                    NoEffectiveSecurity = this.StockPoolData.data.Where(q => q.Value[grid_sort_args.sort_by].value.ToString() == "--")?.ToDictionary(q => q.Key, q => q.Value);
                    var EffectiveSecurity = this.StockPoolData.data.Where(q => !NoEffectiveSecurity.Keys.Contains(q.Key))?.ToDictionary(q => q.Key, q => q.Value);
                    if (grid_sort_args.order == sort_order.ascending)
                    {
                        //难点的代码格式需要特殊处理，转成数值，将来可能会有特殊的格式
                        if (this.CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.ShortDate)
                        {
                            // The sort key depends on the field's CodeFieldFormat. Formats not
                            // handled below leave _local_securities in its previous order.
                            _local_securities = EffectiveSecurity.OrderBy(q => q.Value[grid_sort_args.sort_by].value).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (this.CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.Double)
                        {
                            _local_securities = EffectiveSecurity.OrderBy(q => Convert.ToDouble(q.Value[grid_sort_args.sort_by].value)).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (this.CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.ShortDate_yyyyMMdd)
                        {
                            // A value that does not match "yyyyMMdd" makes ParseExact throw a
                            // FormatException.
                            _local_securities = EffectiveSecurity.OrderBy(q => DateTime.ParseExact(q.Value[grid_sort_args.sort_by].value.ToString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture)).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (this.CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.ShortDate_yyyyMMdd_HHmmss)
                        {
                            // A value that does not match "yyyy-MM-dd HH:mm:ss" makes ParseExact
                            // throw a FormatException.
                            _local_securities = EffectiveSecurity.OrderBy(q => DateTime.ParseExact(q.Value[grid_sort_args.sort_by].value.ToString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture)).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                    }
                    else
                    {
                        if (this.CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.ShortDate)
                        {
                            // The descending branch uses the same four formats with
                            // OrderByDescending.
                            _local_securities = EffectiveSecurity.OrderByDescending(q => q.Value[grid_sort_args.sort_by].value).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (this.CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.Double)
                        {
                            _local_securities = EffectiveSecurity.OrderByDescending(q => Convert.ToDouble(q.Value[grid_sort_args.sort_by].value)).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (this.CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.ShortDate_yyyyMMdd)
                        {
                            _local_securities = EffectiveSecurity.OrderByDescending(q => DateTime.ParseExact(q.Value[grid_sort_args.sort_by].value.ToString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture)).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (this.CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.ShortDate_yyyyMMdd_HHmmss)
                        {
                            _local_securities = EffectiveSecurity.OrderByDescending(q => DateTime.ParseExact(q.Value[grid_sort_args.sort_by].value.ToString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture)).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                    }
                }
                // securities refers to the same List object as _local_securities, so rows added
                // below also appear in securities.
                var securities = _local_securities;
                // Rows whose value is "--" are appended after the sorted ones in both directions.
                // A row is skipped when a security with the same ToString text is already present.
                if (NoEffectiveSecurity != null)
                {
                    foreach (var item in NoEffectiveSecurity.Keys)
                    {
                        if (!_local_securities.Any(q => q.ToString() == item.ToString()))
                        {
                            _local_securities.Add(item);
                        }
                    }
                }
                // An empty or missing pool cancels the data subscription and shows nothing new.
                if (securities == null || securities.Count <= 0)
                {
                    data_subscriptor?.Cancel();
                    this.data_subscriptor = null;
                    return;
                }
                // A pool sorted on a local field is paged here and never sent to the server. The
                // scroll range is set from the full pool count.
                if (grid_sort_args.sort_by.IsLocal()) //本地排序
                {
                    if ((securities.Count - visible_begin) <= 0)
                    {
                        this.set__scrollbar_maxvalue(securities.Count);
                        this.securities = new List<Security>();
                        empty_security_grid();
                        return;
                    }
                    // The window is clamped the same way as the other local lists, and the range
                    // is then set to securities.Count.
                    this.done_realy_data(securities.GetRange(visible_begin, Math.Max(0, Math.Min(securities.Count - visible_begin, row_size))));
                    this.set__scrollbar_maxvalue(securities.Count);
                    return;
                }
                // A pool sorted on a non-local field is sent as a list for the server to sort.
                SortedSecurityListRequestArgs header = new SortedSecurityListRequestArgs(securities, grid_sort_args);
                this.security_list_requestor = DataService.Current.Provider.SendRequest(header);
            }
            else if (this._block.Equals(Blocks.market_type))
            {
                // Market-type blocks request the market of the current _security; a bad market or
                // bad request arguments end the call without a request.
                if (_security.market.IsBad)
                    return;

                MarketListRequestArgs market_list_request_args = new MarketListRequestArgs(_security.market, grid_sort_args);
                if (market_list_request_args.IsBad)
                    return;

                security_list_requestor = DataService.Current.Provider.SendRequest(market_list_request_args);
            }
            else if (this._block == Blocks.my_favourite)
            {
                // Favourites with a sort field are sent to the server; an empty list stops the
                // data feed and clears the grid.
                var self_stock = DataService.Current.Provider.selfstock.query();
                if (self_stock.Count <= 0)
                {
                    StopDataFeed();
                    securities = new List<Security>();
                    empty_security_grid();
                    return;
                }
                SortedSecurityListRequestArgs self_args = new SortedSecurityListRequestArgs(self_stock, grid_sort_args);
                this.security_list_requestor = DataService.Current.Provider.SendRequest(self_args);
            }
            else if (this._block == Blocks.china_hongkong_compare && sort_field.Equals(QuoteField.AH_PREMIUM))
            {
                // These four block cases run their own request methods and return, so the reply
                // handler below is not attached for them.
                request_compare_exchange_rate_sort_securites();
                return;
            }
            else if (this._block == Blocks.jgc)
            {
                request_jgc_securites();
                return;
            }
            else if (this._block == Blocks.today_focus_block)
            {
                request_today_focus_securites();
                return;
            }
            else if (this._block == Blocks.recent_focus_block)
            {
                request_recent_block_securites();
                return;
            }
            else if (this._block == Blocks.china_hongkong_compare && sort_field.id > 0)
            {
                // For the China–Hong Kong comparison with a positive field id, the comparison
                // data's stock list is cached in _local_securities and sorted on the server.
                List<Security> securities = china_hongkong_compare_data.instance.stock_list;
                if (securities == null)
                    return;
                _local_securities = securities;
                SortedSecurityListRequestArgs header = new SortedSecurityListRequestArgs(securities, grid_sort_args);
                security_list_requestor = DataService.Current.Provider.SendRequest(header);
            }
            else if (this._block == Blocks.jinrong_futures && sort_field.Equals(QuoteField.futures_price_diff))
            {
                // For the finance futures block sorted by futures price difference, the list comes
                // from finance_future_compare_data; a null list means no request.
                List<Security> securities = finance_future_compare_data.instance.stock_list;
                if (securities == null)
                    return;
                SortedSecurityListRequestArgs header = new SortedSecurityListRequestArgs(securities, grid_sort_args);
                security_list_requestor = DataService.Current.Provider.SendRequest(header);
            }
            else if (sort_field.id.Equals(QuoteField.position_increase_daily.id))
            {
                // For daily position increase, the list depends on the flags: a block-custom list
                // when the request is not market based, or a list for the block's market when
                // market custom sorting applies.
                List<Security> securities = new List<Security>();
                if (is_block_custom_sorting && !is_market_request)
                {
                    securities = good_future_compare_data.instance.get_stock_list(this._block);
                }
                else if (is_market_custom_sorting && _block.isMarketBlock)
                {
                    // The new Market is overwritten through the out parameter of get_block_market.
                    var market  = new Market();
                    get_block_market(_block, out market);
                    securities = market_future_compare_data.instance.get_stock_list(market);
                }
                // When neither flag case yields any securities, no request is sent.
                if (securities.Any())
                {
                    SortedSecurityListRequestArgs header = new SortedSecurityListRequestArgs(securities, grid_sort_args);
                    security_list_requestor = DataService.Current.Provider.SendRequest(header);
                }
                else
                    return;
            }
            else if (this._block == Blocks.china_hongkong_compare && sort_field.id < 0)
            {
                // Negative field ids for the China–Hong Kong comparison go to a separate method
                // and return.
                request_compare_hk_sort_securites();
                return;

            }
            else if (this._block == Blocks.industry_type)
            {
                // An industry block lists securities related to the current _security. It returns
                // without a request when the security or sort arguments are bad, or when
                // is_second_futures_stock_link is set.
                if (_security.IsBad || grid_sort_args.IsBad||is_second_futures_stock_link)
                    return;
                SortedRelatedSecuritiesRequestArgs header = new SortedRelatedSecuritiesRequestArgs(_security, grid_sort_args);
                security_list_requestor = DataService.Current.Provider.SendRequest(header);
            }
            else
            {
                // Market-based sub-blocks are requested by market through
                // ResquestSecurityByMarket, which returns before the shared reply handler is
                // attached.
                if (is_market_request)
                {
                    //市场交易子板块：用市场接口，让前置直接根据市场加其他条件做过滤
                    this.ResquestSecurityByMarket(this._block);
                    return;
                }

                if (grid_sort_args.IsBad)
                    return;

                // Other blocks are requested by numeric block id, sorted and windowed by the
                // server.
                SortedCollectionRequestArgs header = new SortedCollectionRequestArgs((uint)this._block.id, grid_sort_args);
                security_list_requestor = DataService.Current.Provider.SendRequest(header);
            }
            // Every branch that reaches this point has assigned security_list_requestor, so one
            // handler serves all server-sorted sources.
            security_list_requestor.DoneUI((Requestor _, ReplyData data) =>
            {
                SortedCollectionReplyData reply = data as SortedCollectionReplyData;
                // The label receives the server's total for the whole list, not the page size.
                UpdateSecurityLabel?.Invoke(reply.total, _block);
                // For block-stock and favourite lists, the rise-percent bar is recomputed when
                // that function is active, just as in the local paths above.
                if (_block.isBlockStockId || _block == Blocks.my_favourite)
                {
                    if (weldalio_func == weldalio_function.RisePercentBar)
                    {
                        GetRisePercentage(true);

                    }
                }
                // An empty reply resets the sort header. A null securities list makes the lifted
                // comparison false, so such a reply is not treated as empty.
                if (reply.total <= 0 && reply.securities?.Count <= 0)
                {
                    // Favourites revert to no sort field. Other blocks fall back to rise
                    // percentage descending. Either way the old header caption is restored first.
                    if (_block.Equals(Blocks.my_favourite) && !sort_field.Equals(QuoteField.zero))
                    {
                        if (sort_column_header != null && sort_column_header.Content is TextBlock)
                        {
                            (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).UniqueName.Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).UniqueName;
                            sort_column_header = null;
                        }
                        update_header(QuoteField.zero, sort_order.descending);
                    }
                    else
                    {
                        if (sort_column_header != null && sort_column_header.Content is TextBlock)
                        {
                            (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).UniqueName.Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).UniqueName;
                            sort_column_header = null;
                        }
                        update_header(QuoteField.rise_percentage, sort_order.descending);
                    }
                    // Industry and the second-futures link cases also receive the total as count
                    // text.
                    if (_block == Blocks.industry_type || is_second_futures_stock_link||is_second_futures_dp_fx)
                    {
                        //替换股票数据
                        replacecounttext(reply.total.ToString());
                    }
                    // Favourites keep their current rows on an empty reply; every other block is
                    // cleared with an empty list.
                    if (_block.Equals(Blocks.my_favourite))
                        return;
                    done_realy_data(new List<Security>());
                    return;
                }
                // The count text is replaced for these cases on a non-empty reply as well.
                if (_block == Blocks.industry_type || is_second_futures_stock_link || is_second_futures_dp_fx)
                {
                    //替换股票数据
                    replacecounttext(reply.total.ToString());
                }
                // For IwencaiField sorts the scroll range is not changed from the reply total.
                if (!(sort_field is IwencaiField))
                {
                    set__scrollbar_maxvalue(reply.total);
                }
                // The reply holds only the requested window, which is shown first;
                // add_dp_fx_security_to_list then receives the same list.
                this.done_realy_data(reply.securities);
                add_dp_fx_security_to_list(reply.securities);

            });
        }
        #endregion
    }
}
