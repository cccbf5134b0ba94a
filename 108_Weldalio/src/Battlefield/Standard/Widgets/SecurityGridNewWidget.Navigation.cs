/*
 * Opens the quotation page from the security grid, and also handles row clicks, range selection
 * and the context-menu commands that move securities to the top or bottom.
 * request_go_to_quotation_page checks the current block and chooses how to build the list to hand
 * over. That list is either the grid's own list, or a list sorted again by the data center using
 * the grid's sort_field and sort_order_type. Every path ends in handle_go_to_quotation_page, often
 * through handle_goto_security_list. That method fills KeyboardElfResultCastArgs, switches the
 * main widget to the quotation page and runs the keyboard_elf_result_cast command. These methods
 * share _block, sort_field, sort_order_type, followcode and _local_securities, and
 * handle_goto_security_list replaces _local_securities with any non-empty list it receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;

using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Battlefield.Engine;

namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable,
                                                    IFieldsSettable,
                                                    ISecurityCastable,
                                                    IBlockSettable,
                                                    INewSecuritySettable,
                                                    ISpecialTemp,
                                                    ISecurityGridConfigurable,
                                                    IMarketSupportable,
                                                    IFunctionSettable,
                                                    ILocalSecuritiesSettable,
                                                    IFavoriteSchemeSettable,
                                                    IBoardTypeSettable,
                                                    IBoardTypeSettable2,
                                                    IBelongsLocation,
                                                    IConstituentStock,
                                                    IGridConf,
                                                    IMiniAppConfig,
                                                    ISecondCastGroup,
                                                    IIndexSettable,
                                                    IScollToSpecifyIndex,
                                                    IMainAndFollow,
                                                    ISecuritySearchConfig,
                                                    ISetStockPoolDataSettable,
                                                    IShanghaiFuturesGettabe,
                                                    IChangeCodeNotify,
                                                    ILocalDataSettable,
                                                    INotSupportSortFieldsSettable,
                                                    IMarketChanged,
                                                    IWeakEventListener, IPythonGroupEventHandleAble
    {
        // Hands a list of securities to the quotation page, opened at the given code or, if none
        // is given, at followcode. The jump happens only when that security is in the list;
        // otherwise nothing is sent. The cast args carry the whole list, the position in it, the
        // sort settings, the linked security and the block. Any exception is only logged at info
        // level and swallowed, so callers never see a failure.
        public void handle_go_to_quotation_page(Block OnBlock, List<Security> codes, Security code = default(Security))
        {
            try
            {
                // A null list ends the call quietly, before any lookup or page switch.
                if (codes == null)
                    return;
                // With no code given, the followed security is looked up. IndexOf returns -1
                // when it is not in the list, and the range check below then skips the jump.
                var index = codes.IndexOf(code ?? followcode);
                var elf_cast_args = new KeyboardElfResultCastArgs();
                if (codes != null && index < codes.Count && index >= 0)
                {
                    elf_cast_args.new_security = codes[index];

                    elf_cast_args.index = index;
                    elf_cast_args.order = this.sort_order_type;
                    // && binds tighter than ||, so this reads (QuoteField with negative FieldID)
                    // or AH_PREMIUM. In either case the quotation page receives QuoteFields.zero
                    // as its sort id instead of the grid's field.
                    if (this.sort_field is QuoteField && this.sort_field.FieldID < 0 || this.sort_field.Equals(QuoteFields.AH_PREMIUM))
                    {
                        elf_cast_args.sort_id = QuoteFields.zero;
                    }
                    else
                    {
                        elf_cast_args.sort_id = this.sort_field;
                    }
                    elf_cast_args.link_security = this._security;
                    elf_cast_args.from_type = where_from_type.block_data_grid;
                    elf_cast_args.source = this;
                    elf_cast_args.total_count = this.total_count;
                    elf_cast_args.block = OnBlock;
                    elf_cast_args.securities = codes;
                    // The self-stock view that hides futures replaces the from_type set a few
                    // lines above, so the target page can tell the two sources apart.
                    if (this._currentSelfStockShowType.Equals(SelfStockShowType.UnFutures))
                    {
                        elf_cast_args.from_type = where_from_type.selfstock_unfutures;
                    }
                    // 跳转至个股页
                    var MainWidget = ModuleHost.Product.MainWidget;
                    // The page switch comes before the command runs, so the quotation page is
                    // already the active page when the cast args arrive.
                    MainWidget.GotoPage(PageNames.QuotationPage, null);
                    // The command target is the main window when the widget has no parent window
                    // or runs as a mini app; otherwise it is the widget's own parent window.
                    if (ParentWindow == null)
                    {
                        ConsoleCommands.keyboard_elf_result_cast.command.Execute(elf_cast_args, Application.Current.MainWindow);
                    }
                    else
                    {
                        ConsoleCommands.keyboard_elf_result_cast.command.Execute(elf_cast_args, IsMiniApp ? Application.Current.MainWindow : ParentWindow);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Info(e.Message);
            }

        }
        // Path for the recent-securities block, which uses the list in
        // UserConfig.Current.securities. With QuoteFields.zero as the sort field the list is sent
        // in stored order. Otherwise the data center sorts the whole list: 30 recent securities
        // give SortArgs(0, 30, order, field). An empty list sends nothing.
        private async Task GoToQuotationPageFromRecent()
        {
            var securities = UserConfig.Current.securities;

            if (securities.Count > 0)
            {
                if (sort_field.Equals(QuoteFields.zero))
                {
                    handle_go_to_quotation_page(_block, securities);
                }
                else
                {
                    var sortArgs = new SortArgs(0, securities.Count, sort_order_type, sort_field);

                    var response = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, sortArgs);
                    var revertArgs = new SortedCollectionReplyData(response, sortArgs);

                    handle_goto_security_list(revertArgs.securities);
                }
            }
        }
        // Path for local securities and stock pools. With no sort field, or a field that IsLocal
        // reports as local, _local_securities is sent unchanged. Any other field asks the data
        // center to sort with begin 0 and count 0, unlike the recent path, which passes the list
        // size.
        private async Task GoToQuotationPageFromLocalSecurities()
        {
            List<Security> data = _local_securities;
            if (data != null && data.Count > 0)
            {
                if (this.sort_field == null || this.sort_field.IsLocal())
                {
                    handle_go_to_quotation_page(_block, _local_securities);
                }
                else
                {
                    var sortArgs = new SortArgs(0, 0, sort_order_type, sort_field);

                    var response = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(data, sortArgs);
                    var revertArgs = new SortedCollectionReplyData(response, sortArgs);

                    handle_goto_security_list(revertArgs.securities);
                }   
            }
        }

        // Path for stock blocks (isBlockStockId). The unsorted case is checked against
        // QuoteFields.zero rather than null. An Iwencai field requests as many rows as the block
        // holds; any other field uses begin 0 and count 0.
        private async Task GoToQuotationPageFromStockBlock()
        {
            List<Security> data = _local_securities;
            if (data != null && data.Count > 0)
            {
                if (this.sort_field.Equals(QuoteFields.zero))
                {
                    handle_go_to_quotation_page(_block, _local_securities);
                }
                else
                {
                    SortArgs sortArgs;

                    if (this.sort_field is IwencaiField)
                    {
                        //问财自己分页，这里把所有数据发送至个股页，个股页不需要在做排序请求
                        sortArgs = new SortArgs(0, data.Count, sort_order_type, sort_field);
                    }
                    else
                    {
                        sortArgs = new SortArgs(0, 0, sort_order_type, sort_field);
                    }

                    var response = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(data, sortArgs);
                    var revertArgs = new SortedCollectionReplyData(response, sortArgs);

                    handle_goto_security_list(revertArgs.securities);
                }
            }
        }
        // Path for the related-block (industry) view, which asks for the securities related to
        // _security, sorted by sort_field. The grid's current securities are used instead whenever
        // _security or sort_field is bad, the response is bad, or the request throws. If there is
        // no current list either, the bad-argument case only logs and the other cases send
        // nothing.
        private async Task GoToQuotationPageFromIndustry()
        {
            if (_security.IsBad || sort_field == null || sort_field.IsBad)
            {
                if (securities != null)
                    handle_go_to_quotation_page(_block, securities.ToList());
                else
                    Logger.Info("请求参数异常");
                return;
            }
            try
            {
                var sortArgs = new SortArgs(0, 0, sort_order_type, sort_field);

                // sort_field is passed with an as-cast, so a field that is not a QuoteField
                // reaches the request as null.
                var response = await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(_security, 0, 0, sort_field as QuoteField, sort_order_type);
                if (response.IsBad)
                {
                    if (securities != null)
                        handle_go_to_quotation_page(_block, securities.ToList());
                    return;
                }
                // Unlike the other sorted paths, this reply is read without SortArgs.
                var revertArgs = new SortedCollectionReplyData(response);

                handle_goto_security_list(revertArgs.securities);
            }
            catch (Exception)
            {
                if (securities != null)
                    handle_go_to_quotation_page(_block, securities.ToList());
                Logger.Info("");
            }
        }
        // Path for the favourites block when a sort field is set. The self-stock list for the
        // current show type is fetched and always sorted server-side over its full length. The
        // Iwencai branch reads the reply with the same args it sent. The other branch reads the
        // reply with separate args of begin 0 and count 0.
        private async Task GoToQuotationPageFromFavorite()
        {
            var selfStocks = await GetSelfSecurities(this._currentSelfStockShowType);

            if (this.sort_field is IwencaiField)
            {
                //问财自己分页，这里把所有数据发送至个股页，个股页不需要在做排序请求
                SortArgs sortArgs = new SortArgs(0, selfStocks.Count, sort_order_type,
                    sort_field);

                var response = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(selfStocks, sortArgs);
                var revertArgs = new SortedCollectionReplyData(response, sortArgs);

                handle_goto_security_list(revertArgs.securities);
            }
            else
            {
                var firstArgs = new SortArgs(0, selfStocks.Count, sort_order_type, sort_field);
                var response = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(selfStocks, firstArgs);
                var secondArgs = new SortArgs(0, 0, sort_order_type, sort_field);
                var revertArgs = new SortedCollectionReplyData(response, secondArgs);

                handle_goto_security_list(revertArgs.securities);
            }
        }

        // Entry point that picks a source for the quotation-page list. It does nothing while the
        // block or followcode is bad. A multi-row selection is sent on its own first. The if/else
        // chain then dispatches on the block kind, and the first match wins. So stock blocks are
        // tested before local securities, and favourites with no sort are handled before the chain
        // is reached.
        public async Task request_go_to_quotation_page()
        {
            if (_block.IsBad || this.followcode.IsBad)
                return;

            // With two or more rows selected, only those securities are sent. If none of them can
            // be resolved, the code falls through to the normal block-based list.
            if (this.data_grid.SelectedItems.Count > 1)
            {
                var nullableSecurities = this.get_selected_securities();

                if (nullableSecurities.Count > 0)
                {
                    handle_go_to_quotation_page(_block, nullableSecurities);
                    return;
                }
            }
            // Only the final generic branch reads these args; the named block branches build their
            // own requests.
            var sortArgs = new SortArgs(0, 0, sort_order_type, sort_field);
            if (_block == Blocks.my_favourite && this.sort_field.Equals(QuoteFields.zero))
            {
                var selfStocks = await GetSelfSecurities(this._currentSelfStockShowType);
                handle_go_to_quotation_page(_block, selfStocks);
            }
            else
            {
                if (_block == Blocks.my_recent)
                {
                    await GoToQuotationPageFromRecent();
                }
                else if (_block.isBlockStockId)
                {
                    await GoToQuotationPageFromStockBlock();
                }
                else if (_block == Blocks.local_securities || IsStockPool)
                {
                    await GoToQuotationPageFromLocalSecurities();
                }
                else if (_block == Blocks.my_favourite)
                {
                    await GoToQuotationPageFromFavorite();
                }
                else if (_block == Blocks.china_hongkong_compare)
                {
                    await GoToQuotationPageFromHongkongCompare();
                }
                else if (_block == Blocks.jgc || _block == Blocks.today_focus_block || _block == Blocks.recent_focus_block)
                {
                    // These focus-style blocks always use the list already held by the widget,
                    // under a Block copy that carries the widget's Name. An empty or missing list
                    // aborts the jump.
                    if (_local_securities == null || _local_securities.Count <= 0)
                        return;
                    handle_go_to_quotation_page(new Block(_block.id, this.Name), _local_securities);
                }
                else if (_block == Blocks.industry_type)
                {
                    await GoToQuotationPageFromIndustry();
                }
                else if (_block.isMarketBlock && !is_futures_mutiples_page)
                {
                    // Market blocks on pages other than the futures-multiples page request the
                    // market list from the resolved market, with begin 0 and count 0 and the
                    // grid's sort.
                    Market market;
                    get_block_market(_block, out market);
                    var response = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, sort_field, sort_order_type);
                    var revertArgs = new MarketListReplyData(response);

                    // For these two futures blocks the list is enriched with unusual_type, unless
                    // that field is listed as not sortable. The reply is then rebuilt from the
                    // realtime answer, using the exchange id derived from the block and the
                    // total_count of the first reply.
                    if (_block == Blocks.ShanghaiEngery || _block == Blocks.shang_futures)
                    {
                        if (!this.NotSupportSortFields.Contains(QuoteFields.unusual_type))
                        {
                            var realtimeResponse = await NewProtocol.DataCenter.RequestRealtimeV2(revertArgs.securities, new List<QuoteField>() {QuoteFields.unusual_type});
                            revertArgs = new MarketListReplyData(realtimeResponse.FirstOrDefault(), Security.GetExchangeIdByBlock(_block), 0, revertArgs.total_count);
                        }
                    }

                    // false skips the length check in handle_goto_security_list, so a market list
                    // is sent even when its size differs from the local list.
                    handle_goto_security_list(revertArgs.securities, false);
                }
                else if (_block == Blocks.market_type)
                {
                    // Only the UK market is mapped here. For any other market_type widget, market
                    // stays default(Market), and the IsBad test decides whether the request goes
                    // ahead.
                    Market market = default(Market);
                    if (is_uk_market)
                        market = Markets.UKQBYG;

                    if (market.IsBad)
                        return;
                    var response = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, sort_field, sort_order_type);
                    var revertArgs = new MarketListReplyData(response);

                    handle_goto_security_list(revertArgs.securities, false);
                }
                else if (_block == Blocks.xiaogongmu_bonds)
                {
                    // The bond blocks pass the visible row count, cast down to short, to DealBond.
                    // A widget that is neither the SH nor the SZ bond variant reaches no branch
                    // and sends nothing.
                    short visible_row_count = (short)manager.portview_size;
                    if (is_sh_bond)
                    {
                        var local = await DealBond("L", "", visible_row_count, false);
                        handle_goto_security_list(local);
                        return;
                    }
                    if (is_sz_bond)
                    {
                        var local = await DealBond("\x1", "\x2", visible_row_count, false);
                        handle_goto_security_list(local);
                        return;
                    }
                }
                else if (_block == Blocks.jigouxiaogongmu_bonds)
                {
                    // The institutional bond block handles only the SZ variant; any other variant
                    // sends nothing.
                    short visible_row_count = (short)manager.portview_size;
                    if (is_sz_bond)
                    {
                        var local = await DealBond("\x2", "", visible_row_count, true);
                        handle_goto_security_list(local);
                        return;
                    }
                }
                else
                {
                    // Generic block path: the data center returns the sorted collection for
                    // _block.id. The method stops if the args are bad.
                    if (sortArgs.IsBad)
                        return;
                    if (this.sort_field is IwencaiField)
                    {
                        //问财自己分页，这里把所有数据发送至个股页，个股页不需要在做排序请求
                        sortArgs.begin = Math.Max(0, this.visible_begin - 100);
                        // This takes a 200-row window that starts 100 rows above the first visible
                        // row, clamped at 0. visible_begin 40 gives rows 0–199; visible_begin 350
                        // gives rows 250–449.
                        sortArgs.count = 200;
                    }
                    var response = await NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id, sortArgs);
                    var revertArgs = new SortedCollectionReplyData(response, sortArgs);
                    handle_goto_security_list(revertArgs.securities);
                }
            }
        }
        // Common end point of the sorted paths, which picks the Block and the list before calling
        // handle_go_to_quotation_page. It is async void, so callers do not wait for it, and it
        // runs on its own after its first await.
        private async void handle_goto_security_list(List<Security> data, bool is_reply_sorted_collection = true)
        {
            // For a related-block view whose security is in the JalsavanIndex market, the Block is
            // named after that security. The name is fetched through a realtime request. If that
            // lookup throws, a fixed label is used instead, and the method returns without the
            // checks below.
            if (_block == Blocks.industry_type)
            {
                var market = this.security.Market;
                if (market.Equals(Markets.JalsavanIndex))
                {
                    var response = await NewProtocol.DataCenter.RequestRealtimeV2(new List<Security> { _security }, new List<QuoteField>() { QuoteFields.security_name });
                    var revertData = new RealtimeReplyData(response);
                    try
                    {
                        response.Reset();
                        var name = (revertData.data[_security][QuoteFields.security_name].ValueAsString());
                        handle_go_to_quotation_page(new Block(_block.id, name), data);
                    }
                    catch (Exception e)
                    {
                        Logger.Info(e.Message);
                        handle_go_to_quotation_page(new Block(_block.id, "关联板块"), data);
                    }
                    return;
                }
            }
            // A non-empty list replaces the stored _local_securities. An empty reply keeps the
            // previous list.
            if (data.Count > 0)
                _local_securities = data;

            var active_block = _block;
            // For these blocks and for the futures-multiples page, the Block copy carries the
            // widget's Name, which the quotation page receives in place of the shared block.
            if (_block == Blocks.local_securities || _block == Blocks.stock_pool ||
                is_futures_mutiples_page || _block == Blocks.MultitrayStock_pool || _block == Blocks.market_type)
            {
                active_block = new Block(_block.id, this.Name);
            }
            // For sorted-collection replies, a length that differs from local_securities sends the
            // stored _local_securities instead. For example, an empty reply with 50 local rows
            // sends the 50 rows already held.
            if (is_reply_sorted_collection
                && local_securities != null &&
                data.Count != local_securities.Count)
            {
                handle_go_to_quotation_page(active_block, _local_securities);
                return;
            }
            handle_go_to_quotation_page(active_block, data);
        }




        // Decides whether a cast may go on to the main window. It returns false only for a mini
        // app set to "only" while the main window is minimized; in that case MiniAppEvent is
        // raised with the security and its name. A mini app with any other setting restores a
        // minimized main window. All other cases return true.
        bool MiniAppCastWindow(Security security)
        {
            if (IsMiniApp)
            {
                if ((MiniAppManager.instance.get_key_value("window_set").Equals("only")))
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        MiniAppEvent?.Invoke(MiniAppType.QuotationPage, security, get_selected_security_name());
                        return false;
                    }
                }
                else
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }
                }
            }
            return true;
        }

        // Opens the selected row on the quotation page. The data feed stops first unless the grid
        // is already on the quotation page or runs as a mini app. A valid selection outside the
        // related-block view first casts followcode with an empty list, so the page opens at once.
        // If the selected index is in range, request_go_to_quotation_page then sends the full
        // list; it is started without being awaited.
        public void go_to_quotation_page()
        {
            if (!is_in_quotation_page && !IsMiniApp)
            {
                this.StopDataFeed();
            }
            int index = this.data_grid.SelectedIndex;
            // The as-cast yields null when securities is not a List<Security>, and the index check
            // below then skips the follow-up request.
            List<Security> data = this.securities as List<Security>;
            var security = this.get_selected_security();
            // 根据小程序是否是单窗口模式，判断是否要唤醒主窗口
            if (!MiniAppCastWindow(security))
            {
                return;
            }
            if (!security.IsBad && !_block.Equals(Blocks.industry_type))//关联板块
            {
                var elf_cast_args = new KeyboardElfResultCastArgs();
                elf_cast_args.block = _block;
                elf_cast_args.securities = new List<Security>();
                elf_cast_args.new_security = followcode;
                elf_cast_args.from_type = where_from_type.block_data_grid_with_security;

                // 跳转至个股页
                var MainWidget = ModuleHost.Product.MainWidget;
                MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(elf_cast_args, IsMiniApp ? Application.Current.MainWindow : ParentWindow);
            }
            if (data != null && index < data.Count && index >= 0)
            {
                this.request_go_to_quotation_page();
            }

        }

        // Sends the selected row to whichever page handles the cast, without switching pages
        // first. The index is made absolute by adding visible_begin: row 3 with visible_begin 200
        // is sent as 203.
        public void go_to_price_volume_distribution_page()
        {
            int index = this.data_grid.SelectedIndex;
            KeyboardElfResultCastArgs elf_cast_args = new KeyboardElfResultCastArgs();
            List<Security> data = this.securities as List<Security>;
            if (data != null && index < data.Count && index >= 0)
            {
                elf_cast_args.new_security = data[index];
                elf_cast_args.block = _block;
                elf_cast_args.index = index + visible_begin;
                elf_cast_args.order = this.sort_order_type;
                elf_cast_args.sort_id = this.sort_field;
                elf_cast_args.link_security = this._security;
                elf_cast_args.from_type = where_from_type.block_data_grid;
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(elf_cast_args, ParentWindow);
            }

        }



        // Intercepts clicks in the jgc block on cells whose column header is tagged
        // security_selection. The row's security is looked up, and a popup opens when a URL exists
        // for it. It returns true even when no URL is found, so the click is consumed in either
        // case.
        bool is_click_handled(object target)
        {
            if (this._block == Blocks.jgc)
            {
                DataGridCell cell = (target as DependencyObject).get_nearest_parent_with_type<DataGridCell>();
                if (cell != null)
                {
                    DataGridColumnHeader header = cell.Column.Header as DataGridColumnHeader;
                    if (header != null)
                    {
                        Field tag = header.Tag as Field;
                        if (tag != null)
                        {
                            if (tag.Equals(QuoteFields.security_selection))
                            {
                                // GetIndex is the row container's index, and get_security turns it
                                // into the security shown on that row.
                                int rowIndex = cell.get_nearest_parent_with_type<DataGridRow>().GetIndex();
                                Security security = this.get_security(rowIndex);
                                if (!security.IsBad)
                                {
                                    string url = jgc_data_sevice.instance.get_selection_url(security);
                                    if (!string.IsNullOrEmpty(url))
                                    {
                                        this.popup_news_window(url);
                                    }
                                }
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        #region handle context menu events
        // Static context-menu handler: the widget is found as the PlacementTarget of the
        // ContextMenu that owns the clicked item. Favourites move through the self-stock service
        // and stock blocks through BlockStockManager. For any other block nothing moves, but the
        // selection is still reset, the list reloaded and the tracking event sent.
        static void on_security_change_to_top(object o, RoutedEventArgs e)
        {
            SecurityGridNewWidget self = (o as FrameworkElement)
                    .get_nearest_logical_parent_with_type<ContextMenu>()
                    .PlacementTarget as SecurityGridNewWidget;

            // An empty selection ends the handler before any move, refresh or tracking event.
            var selected_securities = self.get_selected_securities();
            if (selected_securities.Count <= 0)
            {
                return;
            }

            if (self._block.Equals(Blocks.my_favourite))
            {
                NewProtocol.SelfStock.MoveSecuritiesToBegin(selected_securities);
            }
            else if (self._block.isBlockStockId)
            {
                BlockStockManager.current.ChangeSecuritiesToTop(self._block.id, selected_securities);
            }

            self.set_defaut_selectItem();
            self.request_securites();

            //BRATENOR
            WeldalioBratenor.Current.SendActionInPage(24905, devType: BratenorInputDevice.Keyboard, entry: BratenorBurying.BuryingPointCodeClick, behaviors: new[] { "置顶", "右键" });
        }

        // Mirror of the move-to-top handler that moves the selected securities to the end of the
        // favourites or stock block.
        static void on_security_change_to_down(object o, RoutedEventArgs e)
        {
            SecurityGridNewWidget self = (o as FrameworkElement)
                    .get_nearest_logical_parent_with_type<ContextMenu>()
                    .PlacementTarget as SecurityGridNewWidget;

            var selected_securities = self.get_selected_securities();
            if (selected_securities.Count <= 0)
            {
                return;
            }

            if (self._block.Equals(Blocks.my_favourite))
            {
                NewProtocol.SelfStock.MoveSecuritiesToEnd(selected_securities);
            }
            else if (self._block.isBlockStockId)
            {
                BlockStockManager.current.ChangeSecuritiesToDown(self._block.id, selected_securities);
            }

            self.set_defaut_selectItem();
            self.request_securites();
            //BRATENOR
            WeldalioBratenor.Current.SendActionInPage(24971, devType: BratenorInputDevice.Keyboard, entry: BratenorBurying.BuryingPointCodeClick, behaviors: new[] { "置底", "右键" });
        }

        #endregion // handle context menu events

        // Runs before the grid handles the click. Holding LeftShift switches the grid to Extended
        // selection; anything else, including the right Shift key, switches it back to Single. It
        // then consumes jgc selection-column clicks, casts the current selection for
        // center_adviser, and performs shift range selection itself.
        public void on_preview_mouse_down(object o, MouseButtonEventArgs e)
        {
            if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift))
            {
                if (this.data_grid.SelectionMode != DataGridSelectionMode.Extended)
                {
                    this.data_grid.SelectionMode = DataGridSelectionMode.Extended;
                }
            }
            else
            {
                if (this.data_grid.SelectionMode != DataGridSelectionMode.Single)
                {
                    this.data_grid.SelectionMode = DataGridSelectionMode.Single;
                }
            }

            IInputElement item = this.data_grid.InputHitTest(e.GetPosition(data_grid));
            
            if (is_click_handled(item))
            {
                e.Handled = true;
                return;
            }

            DataGridRow target_row = null;
            if (item != null)
            {
                // A Run is a content element rather than a visual, so it is swapped for its parent
                // TextBlock before the upward search for the enclosing row.
                if (item is System.Windows.Documents.Run)
                {
                    item = (item as System.Windows.Documents.Run).Parent as System.Windows.Controls.TextBlock;
                }

                target_row = (item as DependencyObject).get_nearest_parent_with_type<DataGridRow>();
            }

            // Under center_adviser, the security selected when the event arrives is cast, before
            // the grid applies the new click.
            if (this.weldalio_func == weldalio_function.center_adviser)
            {
                Security security = this.get_selected_security();
                if (!security.IsBad)
                {
                    this.cast_security(security);
                }
            }
            var row = this.data_grid.SelectedItem;
            if (row != null && this.data_grid.Items.Count > 0)
            {
                this.data_grid.Focus();
                int index = this.data_grid.Items.IndexOf(row);
                // The selected item's index must fall inside _securities; otherwise range
                // selection is skipped.
                if (_securities == null || index >= _securities.Count)
                    return;
                if (Keyboard.IsKeyDown(Key.LeftShift) && target_row != null)
                {
                    object target_data = target_row.DataContext;
                    int indexT = this.data_grid.Items.IndexOf(target_data);
                    if (indexT != index)
                    {
                        // Every item between the current selection and the clicked row, in either
                        // direction, is added if it is not already selected. Selection at index 2
                        // and a shift-click on row 6 selects items 2 to 6. Setting Handled stops
                        // the grid from replacing that range.
                        for (int i = Math.Min(indexT, index); i <= Math.Max(indexT, index); ++i)
                        {
                            if (this.data_grid.SelectedItems.IndexOf(this.data_grid.Items[i]) == -1)
                            {
                                this.data_grid.SelectedItems.Add(this.data_grid.Items[i]);
                            }
                        }

                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        // Under center_adviser only, the scroll value is passed to each IScollToVisible logical
        // child of the parent module group, skipping this widget itself. GetSortArgs is passed
        // along as a method group so each child can read this grid's sort.
        private void SetScrollIndexByValue(int value)
        {
            if (this.weldalio_func == weldalio_function.center_adviser)
            {
                var find_children = this.ParentModuleGroupObject.find_logic_children<IScollToVisible>();
                foreach (var child in find_children)
                {
                    if (child == this)
                        continue;
                    child.SetScrollIndex(this, value, GetSortArgs);
                }
            }
        }
    }
}
