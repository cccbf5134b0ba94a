/*
 * Opens the quotation page and related pages from the security grid, and handles mouse clicks and
 * mouse-wheel paging for the grid. For a full-list hand-off, request_go_to_quotation_page picks a
 * source that depends on the current block and sort field. It either opens the page at once with a
 * list it already holds, or sends a data request whose DoneUI callback opens the page. The wheel
 * handler moves the visible window by changing the scrollbar value and then re-requests rows. In
 * security-cast mode it also pushes matching scroll positions to the other grids in the cast
 * layout. The shared state includes _block, sort_field, _local_securities, visible_begin,
 * total_count and goto_security_list_requestor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Weldalio.Sdk.Internals;
using Newtonsoft.Json;
using Weldalio.Sdk.ModuleModel;
using System.Data;
using System.Reflection;
using Weldalio.Core;

namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe
    {
        /// <summary>
        /// Hands the quotation page the list it should page through and the block it came from.
        /// Branches that already hold the final list call handle_go_to_quotation_page and return.
        /// Branches that need server sorting store their request in goto_security_list_requestor
        /// and fall through to the shared DoneUI callback at goto_to.
        /// </summary>
        public void request_go_to_quotation_page()
        {
            // Nothing is sent when the block or the follow code is bad, so every later branch may
            // assume both are usable.
            if (_block.IsBad || followcode.IsBad) return;
            // With more than one row selected, only those rows are handed over. If that selection
            // turns out empty, control falls through to the block-based logic below.
            if (data_grid.SelectedItems.Count > 1)
            {
                var selected_securities = get_selected_securities();
                if (selected_securities.Count > 0)
                {
                    handle_go_to_quotation_page(_block, selected_securities);
                    return;
                }
            }

            // Default sort window with begin 0 and count 0. Several branches below replace it with
            // one whose count is the length of their own list.
            var sort_args = Misc.sort_args.make_sort_args(0, 0, sort_order_type, sort_field);
            // An unsorted favourites list is read locally. When the self-stock manager has a
            // non-default sort type, its own ordering is used instead of the provider's stored
            // order.
            if (_block == Blocks.my_favourite && sort_field == QuoteField.zero)
            {
                List<Security> selected = SelfStockManager.instance.sort_type == SelfStockSortType.DEFAULT ?
                                        DataService.Current.Provider.selfstock.query() :
                                        SelfStockManager.instance.query();
                handle_go_to_quotation_page(_block, selected);
                return;
            }
            else if (_block == Blocks.my_recent && sort_field == QuoteField.zero)
            {
                // Unsorted recent securities come from the user config in their stored order.
                var recents = UserConfig.Current.securities;
                handle_go_to_quotation_page(_block, recents);
                return;
            }
            else if (_block == Blocks.my_recent)
            {
                var recents = UserConfig.Current.securities;
                if (recents.Count <= 0) return;
                // A sorted recents request must cover the whole list. For example, 12 recent
                // securities give a count of 12, so every one comes back sorted.
                sort_args.count = recents.Count;
                var request_args = new SortedSecurityListRequestArgs(recents, sort_args);
                goto_security_list_requestor = DataService.Current.Provider.SendRequest(request_args);
            }
            else if (_block.isBlockStockId)
            {
                // Custom blocks with no local securities open nothing.
                if (_local_securities == null || _local_securities.Count <= 0) return;
                if (sort_field.Equals(QuoteField.zero))//未排序 取整个板块
                {
                    handle_go_to_quotation_page(_block, _local_securities);
                    return;
                }
                else if (sort_field is IwencaiField)
                {
                    // Iwencai sort fields are rebuilt with a count equal to the full local list.
                    // Other fields keep the count-0 arguments from above.
                    sort_args = Misc.sort_args.make_sort_args(0, _local_securities.Count, sort_order_type, sort_field);
                }
                var request_args = new SortedSecurityListRequestArgs(_local_securities, sort_args);
                goto_security_list_requestor = DataService.Current.Provider.SendRequest(request_args);
            }
            else if (_block == Blocks.local_securities || IsStockPool)
            {
                // Local-security and stock-pool grids need their local list, and open nothing when
                // it is empty.
                if (_local_securities == null || _local_securities.Count <= 0) return;
                var request_args = new SortedSecurityListRequestArgs(_local_securities, sort_args);
                // When the sort field is a local one, the local list is opened as it stands and no
                // request is sent.
                if (request_args.sort_args.sort_by.IsLocal())
                {
                    handle_go_to_quotation_page(_block, _local_securities);
                    return;
                }
                goto_security_list_requestor = DataService.Current.Provider.SendRequest(request_args);
            }
            else if (_block == Blocks.my_favourite)
            {
                // Favourites sorted by a real field are sent to the server in full, with the count
                // set to the favourites list length.
                var selected = DataService.Current.Provider.selfstock.query();
                var sort_arg = Misc.sort_args.make_sort_args(0, selected.Count, sort_order_type, sort_field);
                var request_args = new SortedSecurityListRequestArgs(selected, sort_arg);
                goto_security_list_requestor = DataService.Current.Provider.SendRequest(request_args);
            }
            else if (_block == Blocks.china_hongkong_compare && sort_field.Equals(QuoteField.AH_PREMIUM))
            {
                if (_local_securities != null)
                {
                    var count = _local_securities.Count;
                    return;
                }
                return;
            }
            else if (_block == Blocks.jgc || _block == Blocks.today_focus_block || _block == Blocks.recent_focus_block)
            {
                if (_local_securities == null || _local_securities.Count <= 0) return;
                // These blocks keep their id but take the widget's Name as the block title, and
                // open with the local list directly.
                handle_go_to_quotation_page(new Block(_block.id, this.Name), _local_securities);
                return;
            }
            else if (_block == Blocks.china_hongkong_compare && (int)sort_field.id > 0)
            {
                // A positive sort field id sorts the shared compare stock list in full. That list
                // is also stored in _local_securities, so the reply-size check in the callback
                // compares against it.
                var local_securities = china_hongkong_compare_data.instance.stock_list;
                if (local_securities == null) return;
                _local_securities = local_securities;                
                var hk_sort_args = Misc.sort_args.make_sort_args(0, local_securities.Count, sort_order_type, sort_field);
                var request_args = new SortedSecurityListRequestArgs(local_securities, hk_sort_args);
                goto_security_list_requestor = DataService.Current.Provider.SendRequest(request_args);
            }
            else if (_block == Blocks.china_hongkong_compare && (int)sort_field.id < 0)
            {
                // A negative sort field id stands for a Hong Kong-side column. The shared stock
                // list is first narrowed to its Hong Kong counterparts and then sorted by the
                // matching positive field.
                var security = china_hongkong_compare_data.instance.stock_list;
                security = china_hongkong_compare_data.instance.get_hk_security_list(security);//先通过股票代码分类
                var field = sort_field;  //通过港股市场请求数据 
                // Only the negated latest-price id maps to latest. Any other negative id sorts by
                // rise_percentage. For example, if latest has id 10, a field with id -10 requests
                // latest.
                if (field.id == 0 - QuoteField.latest.id)
                {
                    field = QuoteField.latest;  //请求价格  排序完后找回的对应数据
                }
                else
                {
                    field = QuoteField.rise_percentage;   //请求涨幅 排序完后找回的对应数据  
                }
                // Unlike the other compare branch, only the visible window is requested: it starts
                // at visible_begin and is one viewport long.
                var hk_sort_args = Misc.sort_args.make_sort_args(visible_begin, (short)manager.portview_size, sort_order_type, field);
                var request_args = new SortedSecurityListRequestArgs(security, hk_sort_args);
                goto_security_list_requestor = DataService.Current.Provider.SendRequest(request_args);
            }
            else if (_block == Blocks.industry_type)
            {
                // Industry listings sort the securities related to the current security, and need
                // both that security and the sort arguments to be valid.
                if (_security.IsBad || sort_args.IsBad) return;
                var request_args = new SortedRelatedSecuritiesRequestArgs(_security, sort_args);
                goto_security_list_requestor = DataService.Current.Provider.SendRequest(request_args);
            }
            else
            {
                // On a single-exchange futures page, the listed contracts of that exchange's
                // market are requested. Multi-exchange futures pages skip this and use the
                // collection request further down.
                if (_block == Blocks.shang_futures || _block == Blocks.da_shang_futures || _block == Blocks.zheng_shang_futures)
                {
                    if (!is_futures_mutiples_page)
                    {
                        Market market = null;
                        if (_block == Blocks.shang_futures)
                            market = Markets.ShangHaiFutures;
                        if (_block == Blocks.da_shang_futures)
                            market = Markets.DaLianFutures;
                        if (_block == Blocks.zheng_shang_futures)
                            market = Markets.ZhengZhouFutures;
                        var request_args = new MarketListRequestArgs(market, sort_args, market_list_func_type.listed_futures_contract);
                        goto_security_list_requestor = DataService.Current.Provider.SendRequest(request_args);
                        // Jumps straight to the callback setup, skipping the collection request
                        // that would otherwise overwrite goto_security_list_requestor.
                        goto goto_to;
                    }
                }

                // Any remaining block is requested as a sorted collection by its numeric id.
                if (sort_args.IsBad) return;
                if (sort_field is IwencaiField)
                {
                    // Iwencai fields fetch a 200-row window centred on the visible rows, clamped
                    // at 0. For example, visible_begin 30 gives begin 0, and visible_begin 250
                    // gives begin 150.
                    sort_args.begin = Math.Max(0, visible_begin - 100);
                    sort_args.count = 200;
                }
                var sort_collection_request_args = new SortedCollectionRequestArgs((uint)_block.id, sort_args);
                goto_security_list_requestor = DataService.Current.Provider.SendRequest(sort_collection_request_args);
            }

        // Every branch that sends a request reaches this point with goto_security_list_requestor
        // set. The DoneUI callback runs when the reply arrives.
        goto_to:
            goto_security_list_requestor.DoneUI((d, data) =>
            {
                // The reply is read as a SortedCollectionReplyData, and its securities feed the
                // page opened below.
                var reply = data as SortedCollectionReplyData;

                // For industry_type with a JalsavanIndex security, the sorted reply is not used
                // directly. The security name is fetched first and becomes the block title, and
                // the reply's securities are opened under that name.
                if (_block == Blocks.industry_type)
                {
                    if (security.market.Equals(Markets.JalsavanIndex))
                    {
                        // The first request is cancelled and replaced by a realtime request for
                        // the security's name alone. The outer reply stays captured, and the inner
                        // callback uses its securities.
                        d?.Cancel();
                        List<Security> list = new List<Security>();
                        list.Add(_security);
                        List<Field> fieldFilter = new List<Field>() { (Field)QuoteField.security_name };
                        var args = new RealtimeRequestArgs(list, fieldFilter);
                        goto_security_list_requestor = DataService.Current.Provider.SendRequest(args);
                        goto_security_list_requestor.DoneUI((_2, data2) =>
                        {
                            try
                            {
                                // If the name cannot be read (the cast fails or the security or
                                // field is missing from the data), the exception is swallowed and
                                // no page opens.
                                var new_name = (data2 as RealtimeReplyData).data[_security][(Field)QuoteField.security_name].ValueAs<string>();
                                handle_go_to_quotation_page(new Block(_block.id, new_name), reply.securities);
                                _2?.Cancel();
                            }
                            catch (Exception)
                            {
                            }
                        });
                        return;
                    }
                }

                // Local, stock-pool, multi-tray pool and multi-exchange futures grids are opened
                // under a block titled with the widget's Name. All other blocks pass _block
                // unchanged.
                var block = _block;
                if (_block == Blocks.local_securities 
                    || _block == Blocks.stock_pool
                    || is_futures_mutiples_page
                    || _block == Blocks.MultitrayStock_pool)
                {
                    block = new Block(_block.id, this.Name);
                }

                // If a collection reply has a different number of securities than the local list,
                // the page opens with the local list rather than the sorted reply.
                if (reply is SortedCollectionReplyData && local_securities != null && (reply as SortedCollectionReplyData).securities.Count != local_securities.Count)
                {
                    handle_go_to_quotation_page(block, _local_securities);
                    return;
                }
                // The server-sorted list is opened. After that, the requestor is cancelled and
                // cleared on this path, so the next hand-off starts with no pending request.
                handle_go_to_quotation_page(block, reply.securities);

                goto_security_list_requestor?.Cancel();
                goto_security_list_requestor = null;
            });
        }

        /// <summary>
        /// Decides whether the quotation page should open in this window. It returns false only for
        /// a mini app whose window setting is "only" while the main window is minimized. In that
        /// case the quote is sent through MiniAppEvent instead.
        /// </summary>
        private bool MiniAppCastWindow(Security security)
        {
            if (IsMiniApp)
            {
                if (MiniAppManager.instance.get_key_value("window_set").Equals("only"))
                {
                    if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        MiniAppEvent?.Invoke(MiniAppType.QUOTE, security, get_selected_security_name());
                        return false;
                    }
                }
                else
                {
                    // For other mini-app settings, a minimized main window is restored so the
                    // quotation page is visible.
                    if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        System.Windows.Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Opens the quotation page for the selected row. It first casts the follow code to the
        /// page, then sends the full list for paging.
        /// </summary>
        public void go_to_quotation_page()
        {
            // The grid's data feed is stopped only when leaving it for the quotation page, and not
            // for a mini app.
            if (!is_in_quotation_page && !IsMiniApp)
            {
                StopDataFeed();
            }
            int count = data_grid.SelectedIndex;
  
            var list = securities as List<Security>;
            var new_security_tmp = get_selected_security();

            // When the mini app takes the quote itself, no navigation or list hand-off happens.
            if (!MiniAppCastWindow(new_security_tmp))
            {
                return;
            }

            // The industry block skips the cast here. Its list is handled by the name lookup in
            // request_go_to_quotation_page.
            if (!new_security_tmp.IsBad && !_block.Equals(Blocks.industry_type))//行业
            {
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                args.block = _block;
                args.securities = new List<Security>();
                // The cast carries followcode and an empty list. The actual list arrives later
                // through request_go_to_quotation_page.
                args.new_security = followcode;
                args.from_type = where_from_type.MAIN_WINDOW;

                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, IsMiniApp ? System.Windows.Application.Current.MainWindow : ParentWindow);
            }
               
            // The list is sent only when the grid's selected index falls inside the current
            // securities list. A selected index of -1 sends nothing.
            if (list != null && count < list.Count && count >= 0)
            {
                request_go_to_quotation_page();
            }
        }

        /// <summary>
        /// Casts the selected row to the price-volume page, together with the block, the sort order
        /// and field, and the linked security.
        /// </summary>
        public void go_to_price_volume_distribution_page()
        {
            int selected_index = data_grid.SelectedIndex;
            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();

            var list = securities as List<Security>;
            if (list != null && selected_index < list.Count && selected_index >= 0)
            {
                args.new_security = list[selected_index];
                args.block = _block;
                // The grid holds only the visible window, so the absolute position adds
                // visible_begin. For example, row 2 with visible_begin 40 gives index 42.
                args.index = selected_index + visible_begin;
                args.order = sort_order_type;
                args.sort_id = sort_field;
                args.link_security = _security;
                args.from_type = where_from_type.PRICE_VOLUME_PAGE;

                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, ParentWindow);
            }
        }

        /// <summary>
        /// Returns true when a click has been consumed. This only happens in the jgc block, on a
        /// cell in the security-selection column of a row whose security is valid. That click opens
        /// the security's selection URL in a news popup.
        /// </summary>
        bool is_click_handled(object target)
        {
            if (_block == Blocks.jgc)
            {
                var cell = Helpers.get_nearest_parent_with_type<DataGridCell>(target as DependencyObject);
                if (cell != null)
                {
                    var ic = cell.Column.Header as DataGridColumnHeader;
                    if (ic != null)
                    {
                        var field = ic.Tag as Field;
                        if (field != null)
                        {
                            if (field.Equals(QuoteField.security_selection))
                            {
                                // The row index comes from the DataGridRow that contains the cell,
                                // and get_security turns it into the row's security.
                                int index = Helpers.get_nearest_parent_with_type<DataGridRow>(cell).GetIndex();
                                var security = get_security(index);
                                if (!security.IsBad)
                                {
                                    var url = jgc_data_sevice.instance.get_selection_url(security);
                                    if (!string.IsNullOrEmpty(url))
                                    {
                                        popup_news_window(url);
                                    }
                                    // The click counts as handled even when no URL exists, so the
                                    // grid's normal selection does not run for that cell.
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the selected securities to the top of the favourites list or of a custom block. It
        /// then resets the selection and re-requests the rows so the new order shows.
        /// </summary>
        public void on_security_change_to_top(Object o, RoutedEventArgs e)
        {
            var selected_securities = get_selected_securities();
            if (selected_securities.Count <= 0) return;
            if (_block.Equals(Blocks.my_favourite))
            {
                DataService.Current.Provider.selfstock.go_to_begin(selected_securities);
            }
            else if (_block.isBlockStockId)
            {
                BlockStockManager.current.ChangeSecuritiesToTop(_block.id, selected_securities);
            }
            set_defaut_selectItem();
            request_securites();
            // Reports the action, with its menu labels, through WeldalioBratenor.
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.MW_QUOTE_RIGHT_MOUSE, BratenorUserInput.LEFT_CLICK, BratenorBurying.COMPLETE, "置顶", "右键");
        }

        /// <summary>
        /// Mirrors on_security_change_to_top, moving the selected securities to the bottom instead.
        /// </summary>
        public void on_security_change_to_down(Object o, RoutedEventArgs e)
        {
            var selected_securities = get_selected_securities();
            if (selected_securities.Count <= 0) return;
            if (_block.Equals(Blocks.my_favourite))
            {
                DataService.Current.Provider.selfstock.go_to_end(selected_securities);
            }
            else if (_block.isBlockStockId)
            {
                BlockStockManager.current.ChangeSecuritiesToDown(_block.id, selected_securities);
            }
            set_defaut_selectItem();
            request_securites();
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.MW_QUOTE_RIGHT_MOUSE, BratenorUserInput.LEFT_CLICK, BratenorBurying.COMPLETE, new string[] { "置底", "右键" });
        }

        /// <summary>
        /// Preview handler that runs before the DataGrid's own click handling, so it can consume
        /// the click or add rows to the selection.
        /// </summary>
        public void on_preview_mouse_down(object o, MouseButtonEventArgs e)
        {
            // Hit-tests at the pointer position, so the row under the mouse is known even before
            // the grid has changed its selection.
            var target = this.data_grid.InputHitTest(e.GetPosition(this.data_grid));
            if (is_click_handled(target))
            {
                e.Handled = true; return;
            }

            DataGridRow current_row = null;
            if (target != null)
                current_row = Helpers.get_nearest_parent_with_type<DataGridRow>(target as DependencyObject);

            // In security-cast mode, the row selected before this click is cast to the linked
            // widgets.
            if (weldalio_func == weldalio_function.SecurityCast)
            {
                Security tmp_security = get_selected_security();
                if (!tmp_security.IsBad)
                    cast_security(tmp_security);
            }

            // The current SelectedItem is the anchor for a Shift range, because the grid has not
            // yet moved the selection to the clicked row.
            var item = data_grid.SelectedItem;
            if (item != null && data_grid.Items.Count > 0)
            {
                int last_index = data_grid.Items.IndexOf(item);

                // The anchor must fall inside the loaded securities. Otherwise the click is left
                // to the grid.
                if (_securities == null || last_index >= _securities.Count)
                    return;

                // Left Shift extends the selection over every row between the anchor and the
                // clicked row, inclusive. For example, anchor 3 and click on row 7 add rows 3 to
                // 7, skipping rows already selected.
                if (Keyboard.IsKeyDown(Key.LeftShift))
                {
                    if (current_row != null)
                    {
                        var data_context = current_row.DataContext;
                        int current_index = data_grid.Items.IndexOf(data_context);

                        if (current_index != last_index)
                        {
                            for (int i = Math.Min(current_index, last_index); i <= Math.Max(current_index, last_index); i++)
                            {
                                if (data_grid.SelectedItems.IndexOf(data_grid.Items[i]) == -1)
                                {
                                    data_grid.SelectedItems.Add(data_grid.Items[i]);
                                }
                            }
                            // The event is marked handled so the DataGrid does not replace the
                            // range with a single-row selection.
                            e.Handled = true; return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends a scroll position to every IScollToVisible child in the cast layout except this
        /// grid. This only happens in security-cast mode.
        /// </summary>
        void SetScrollIndexByValue(int value)
        {
            if (weldalio_func == weldalio_function.SecurityCast)
            {
                var list = Helpers.find_logic_children<IScollToVisible>(GetCastWidgetLayout());
                foreach (var i in list)
                {
                    if (i != this)
                    {
                        i.SetScrollIndex(this, value, GetSortArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Pages the grid with the mouse wheel. A negative delta pages down (Next) and a positive
        /// one pages up (Prior). The visible window moves through set_scrollbar_value, and the rows
        /// for the new position are then requested.
        /// </summary>
        public void on_preview_mouse_wheel(object sender, MouseWheelEventArgs e)
        {
            var key = (e.Delta < 0) ? Key.Next : Key.Prior;
            // The viewport size, used both as the page length and as the offset given to follower
            // grids.
            short count = (short)manager.portview_size;
            if (key == Key.Prior)
            {
                // Already at the top while scrolling up.
                if (visible_begin <= 0)
                {
                    // The personal-centre setting decides whether the wheel wraps around. In
                    // main-and-follow cast mode, wrapping is always turned off.
                    bool is_order = personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true";
                    if (MainAndFollow != null && weldalio_func == weldalio_function.SecurityCast)
                    {
                        is_order = false;
                    }

                    if (is_order && total_count > count)
                    {
                        if (MainAndFollow != null && weldalio_func == weldalio_function.SecurityCast)
                        {
                            e.Handled = true;
                            if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                            {
                                if (visible_begin - step_count < count)
                                {
                                    return;
                                }
                                this.SetScrollToSpecifyIndex(visible_begin - step_count, count, GetSortArgs);
                                if (visible_begin - count >= 0)
                                {
                                    SetScrollIndexByValue(visible_begin - count);
                                }
                                e.Handled = true;
                                return;
                            }
                            else if (MainAndFollow.Item1 && MainAndFollow.Item2)
                            {
                                set_scrollbar_value(total_count - 1);
                                SetScrollIndexByValue(total_count - 1 + count);
                                return;
                            }
                        }
                        // Wrapping from the top jumps to the last row. For example, with 50 rows
                        // and a viewport of 20, the scrollbar goes to 49.
                        set_scrollbar_value(total_count - 1);
                    }
                    else
                    {
                        // Without wrapping, or when everything fits in one viewport, the event is
                        // consumed and nothing moves.
                        e.Handled = true;
                        return;
                    }
                }

                else
                {
                    // Holding Ctrl or Shift keeps the current selection in MultiSelectSecurities
                    // before the page moves.
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftShift))
                    { AddMultiSelecties(); }

                    // Main-and-follow cast mode scrolls by explicit index instead of by the
                    // scrollbar, and returns before the shared request at the end.
                    if (MainAndFollow != null && weldalio_func == weldalio_function.SecurityCast)
                    {
                        e.Handled = true;
                        if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                        {
                            // Scrolling up in this mode stops at an index of one viewport. When a
                            // full step would go below that, the grid is placed at index count
                            // instead.
                            if (visible_begin - step_count < count)
                            {
                                this.SetScrollToSpecifyIndex(count, count, GetSortArgs);
                                if (visible_begin - count >= 0)
                                {
                                    SetScrollIndexByValue(visible_begin - count);
                                }
                                return;
                            }
                            this.SetScrollToSpecifyIndex(visible_begin - step_count, count, GetSortArgs);
                            if (visible_begin - count >= 0)
                            {
                                SetScrollIndexByValue(visible_begin - count);
                            }
                            e.Handled = true;
                            return;
                        }
                        else if (MainAndFollow.Item1 && MainAndFollow.Item2)
                        {
                            // When both flags are set, this grid steps up by step_count, clamped
                            // at 0, and the followers are placed one viewport below this grid's
                            // visible_begin.
                            set_scrollbar_value(Math.Max(0, visible_begin - step_count));
                            SetScrollIndexByValue(Math.Max(0, visible_begin) + count);
                            return;
                        }
                    }
                    // Normal scroll-up step, clamped at 0.
                    set_scrollbar_value(Math.Max(0, visible_begin - step_count));

                }
            }

            if (key == Key.Next)
            {
                // The viewport already reaches the last row while scrolling down.
                if (visible_begin + manager.portview_size > total_count - 1)
                {
                    bool is_scroll = personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true";
                    if (MainAndFollow != null && weldalio_func == weldalio_function.SecurityCast)
                    {
                        is_scroll = false;
                    }
                    if (is_scroll && total_count > count)
                    {
                        if (MainAndFollow != null && weldalio_func == weldalio_function.SecurityCast)
                        {
                            e.Handled = true;
                            if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                            {
                                if (visible_begin + count > total_count)
                                {
                                    return;
                                }
                                this.SetScrollToSpecifyIndex(visible_begin + step_count + 1, count, GetSortArgs);
                                if (visible_begin - count >= 0)
                                {
                                    SetScrollIndexByValue(visible_begin - count);
                                }
                                e.Handled = true;
                                return;
                            }
                            else if (MainAndFollow.Item1 && MainAndFollow.Item2)
                            {
                                set_scrollbar_value(0);
                                SetScrollIndexByValue(count);
                                return;
                            }
                        }
                        // Wrapping from the bottom returns to the first row.
                        set_scrollbar_value(0);
                    }
                    else
                    {
                        // Without wrapping, the event is consumed and the grid stays at the end.
                        e.Handled = true;
                        return;
                    }
                }

                else
                {
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftShift))
                    { AddMultiSelecties(); }

                    if (MainAndFollow != null && weldalio_func == weldalio_function.SecurityCast)
                    {
                        // Scrolling down by index is clamped, so the window never starts past
                        // total_count minus one viewport.
                        if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                        {
                            e.Handled = true;
                            if (visible_begin + count > total_count)
                            {
                                return;
                            }
                            // For example, with 100 rows, a viewport of 20, visible_begin 70 and
                            // step 15: 70+15+1+20 is 106, which exceeds 100, so the grid scrolls
                            // to index 80.
                            if (visible_begin + step_count + 1 + count > total_count)
                            {
                                this.SetScrollToSpecifyIndex(total_count - count, count, GetSortArgs);
                            }
                            else
                            {
                                this.SetScrollToSpecifyIndex(visible_begin + step_count + 1, count, GetSortArgs);
                            }
                            if (visible_begin - count >= 0)
                            {
                                SetScrollIndexByValue(visible_begin - count);
                            }
                            e.Handled = true;
                            return;
                        }
                        else if (MainAndFollow.Item1 && MainAndFollow.Item2)
                        {
                            // This grid stops once it and the followers' viewport below it
                            // together reach the end of the list.
                            if(visible_begin + 2 * count >= total_count)
                            {
                                e.Handled = true;
                                return;
                            }
                            // The last step is shortened to the rows that remain. For example,
                            // with 100 rows, a viewport of 20, visible_begin 50 and step 15:
                            // 100-90 is 10, which is at most 15, so the scrollbar goes to 60.
                            if(total_count - (visible_begin + 2 * count) <= step_count)
                            {
                                var test_step_count = total_count - visible_begin - 2 * count;
                                set_scrollbar_value(visible_begin + test_step_count);
                                SetScrollIndexByValue(visible_begin + count);
                            }
                            else
                            {
                                set_scrollbar_value(visible_begin + step_count);
                                SetScrollIndexByValue(visible_begin + count);
                            }
                            e.Handled = true;
                            return;
                        }
                    }
                    // Normal scroll-down step. The scrollbar is relied on to limit the upper end.
                    set_scrollbar_value(visible_begin + step_count);
                }
            }
            // A negative start is reset to 0, and the followers are moved to one viewport.
            if (visible_begin < 0)
            {
                set_scrollbar_value(0);
                SetScrollIndexByValue(count);
            }
            // All non-returning paths consume the event and request rows for the new window.
            e.Handled = true;
            request_securites();
        }

        /// <summary>
        /// Changing the sort field also updates the name-column header. It swaps between the
        /// restore combo and the restore text, and resets the self-stock sort type to DEFAULT when
        /// sorting is cleared with QuoteField.zero.
        /// </summary>
        public Field sort_field
        {
            get { return _sort_field; }
            set
            {
                _sort_field = value;
                // The restore combo shows only when the grid is unsorted and the self-stock sort
                // type is DEFAULT. In every other case the restore text shows in its place.
                if (IsHasCheckNameBlock && restore_head_text != null)
                {
                    bool visable = false;
                    if (_sort_field.Equals(QuoteField.zero) && SelfStockManager.instance.sort_type == SelfStockSortType.DEFAULT)
                    {
                        visable = true;
                        if (restore_combo != null) restore_combo.Content = sort_setting;
                    }
                    if (restore_combo != null)
                    {
                        restore_combo.Visibility = (visable) ? Visibility.Visible : Visibility.Collapsed;
                        restore_head_text.Visibility = (visable) ? Visibility.Collapsed : Visibility.Visible;
                    }
                    // Clearing the sort on favourites or a custom block also clears the self-stock
                    // sort type, so the next unsorted request uses the provider's stored order.
                    if (value.Equals(QuoteField.zero))
                    {
                        if (_block.Equals(Blocks.my_favourite) || _block.isBlockStockId)
                        {
                            SelfStockManager.instance.sort_type = SelfStockSortType.DEFAULT;
                        }
                    }
                }
                // Mini-app favourites, mini-app custom blocks, and cast stock-pool grids show the
                // sort state in the name header text instead.
                if ((IsMiniApp && _block.Equals(Blocks.my_favourite))
                    || (IsMiniApp && _block.isBlockStockId)
                    || (m_board_type == board_type.StockPool && weldalio_func == weldalio_function.SecurityCast))
                {
                    if (name_restore_head_text != null)
                    {
                        // The text depends on two things: whether the grid is sorted, and whether
                        // it is a stock pool. Stock pools get their own labels.
                        name_restore_head_text.Text = (_sort_field.Equals(QuoteField.zero) ? 
                                    ((m_board_type == board_type.StockPool )? "序号" : "名称") : 
                                    ((m_board_type == board_type.StockPool ) ? "恢复" : "取消排序"));
                        // A stock pool with no sort column header always shows its unsorted label.
                        if (sort_column_header == null && m_board_type == board_type.StockPool)
                        {
                            name_restore_head_text.Text = "序号";
                        }
                        if (value.Equals(QuoteField.zero))
                        {
                            SelfStockManager.instance.sort_type = SelfStockSortType.DEFAULT;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds each currently selected security to MultiSelectSecurities. It runs before a wheel
        /// page change while Ctrl or Shift is held.
        /// </summary>
        void AddMultiSelecties()
        {
            var securities = get_selected_securities();
            foreach (var security in securities)
            {
                MultiSelectSecurities.Add(security);
            }
        }
    }
}
