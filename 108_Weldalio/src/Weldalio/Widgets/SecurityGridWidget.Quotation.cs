/*
 * Builds the security list for the quotation page from the grid's selection and sort state, and
 * handles related mouse and context-menu actions. request_go_to_quotation_page is the hub: it
 * picks a source for the list by _block, sort_field and several flags, then fetches or sorts that
 * list through the data center or sort helpers. The list is then passed to
 * handle_goto_security_list or handle_go_to_quotation_page. GoToQuotationPage and
 * go_to_quotation_page_F10 only reach it after the mini app window check and with a selected index
 * inside Securities. The other handlers move selected securities to the top or bottom, extend the
 * selection on shift-click, save column widths on mouse up and forward scroll positions to sibling
 * widgets.
 */
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;
using Block = Weldalio.Core.Block;
using Security = Weldalio.Core.Security;

using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.Widgets
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, IResetColumnSettable, ISecurityGridConfig, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, IInjectMenus, ISmallWindowConfig, ILocalSecuritiesCallBackAble, INewThemeColorChangedInterface, IOverlapFunction, IStoreBlockSettable, ITimerCallBackSettable, ICellShowProvider, ICustomBusinessCast, IMcpGetDataInterface, ISealedContainerInterface, IClawContext
    {
        /// <summary>
        /// Opens the favourites list. When the sort field is the rise-limit state or type, sorting
        /// and navigation go to HandleSortedSecuritiesThanGotoPage. Otherwise SortHelper sorts the
        /// whole list with the grid's field and order, from begin 0 with a count equal to the list
        /// size, and the result goes on flagged as a sorted reply.
        /// </summary>
        async Task GoToQuotationPageFromFavorite()
        {
            var selfData = await GetSelfSecurities(_currentSelfStockShowType);
            if (sort_field.FieldID.Equals(QuoteFields.RiseLimitState.FieldID) || sort_field.Equals(QuoteFields.RiseLimitType))
            {
                await HandleSortedSecuritiesThanGotoPage(selfData);
            }
            else
            {
                var sortResult = await SortHelper.SecuriteisSortedAsync(selfData, new(0, selfData.Count, sort_order_type, sort_field, 0, null, 0), true);
                // Passing true lets handle_goto_security_list open the cached _local_securities
                // instead when the result's count differs from local_securities.
                await handle_goto_security_list(sortResult.Securities.ToList(), true).ConfigureAwait(false);

            };
        }

        /// <summary>
        /// Copies the grid's exclusion option, codes, block ids and excluded securities into the
        /// sort request, only when _block is Blocks.sh_sz_a; for any other block the args are left
        /// unchanged.
        /// </summary>
        void FilterRequestArgs(SortArgs args)
        {
            if (_block == Blocks.sh_sz_a)
            {
                args.excludeOption = excludeOption;
                args.excludeCodes = excludeCodes;
                args.excludeBlockIds = excludeBlockIds;
                args.ExcludeSecurities = _excludeSecurities;
            }
        }

        /// <summary>
        /// Chooses how to build the list for the quotation page and does nothing when the block is
        /// bad or followcode is null or bad. A multi-row selection is opened directly before any
        /// other branch is tried. The remaining branches are tested in order, so a grid matching
        /// several conditions takes the first one. For example, a stock-pool grid whose block is
        /// my_recent goes to GoToQuotationPageFromRecent, not the local-securities path.
        /// </summary>
        public async Task request_go_to_quotation_page()
        {
            if (_block.IsBad || Security.IsNullOrBad(followcode))
            {
                return;
            }
            // If more than one row is selected but get_selected_securities returns nothing,
            // control falls through to the single-selection paths below.
            if (data_grid.SelectedItems.Count > 1)
            {
                var selectedItem = get_selected_securities();
                if (selectedItem.Count > 0)
                {
                    handle_go_to_quotation_page(_block, selectedItem);
                    return;
                }
            }

            // Default request from row 0 with a count of 6002, using the grid's current order and
            // field; some branches below narrow begin and count.
            var args = new SortArgs(0, 6002, sort_order_type, sort_field, 0, null, 0);

            // In favourites with no sort field, or a TelsaTix field, the list is opened in the order
            // GetSelfSecurities returns it, with no sort request.
            if (_block == Blocks.my_favourite && (sort_field.Equals(QuoteFields.zero) || sort_field.IsBelongsToTelsaTix()))
            {
                var data = await GetSelfSecurities(_currentSelfStockShowType);
                handle_go_to_quotation_page(_block, data);
                return;
            }

            if (_block == Blocks.my_recent)
            {
                await GoToQuotationPageFromRecent();
            }
            else if (_block == Blocks.HoldStock)
            {
                await GoToQuotationPageFromPosition();
            }
            else if (_block.IsSelfBlockOrStrategyBlock())
            {
                await GoToQuotationPageFromStockBlock();
            }
            else if (_block == Blocks.local_securities || IsStockPool || sort_field.FieldID == QuoteFields.LocalSecurities.FieldID)
            {
                await GoToQuotationPageFromLocalSecurities();
            }
            else if (_block == Blocks.my_favourite)
            {
                await GoToQuotationPageFromFavorite();
            }
            else if (IsLimitUpPool)
            {
                await GoToQuotationPageFromFocusLimitUp();
            }
            else if (_block == Blocks.china_hongkong_compare)
            {
                await GoToQuotationPageFromHongkongCompare();
            }
            else if (_block == Blocks.jgc || _block == Blocks.today_focus_block || _block == Blocks.recent_focus_block)
            {
                // These focus blocks open only the locally held list, titled with the grid's Name;
                // with nothing loaded, nothing is opened.
                if (_local_securities == null || _local_securities.Count <= 0)
                {
                    return;
                }

                handle_go_to_quotation_page(new Block(_block.id, Name), _local_securities);
            }
            else if (_block == Blocks.industry_type)
            {
                await GoToQuotationPageFromIndustry();
            }
            else if (_block.isMarketBlock() && (!is_futures_mutiples_page))
            {
                // get_block_market fills market through the ref parameter, and the data center
                // returns the market list sorted by the grid's field and order.
                Market market = null;
                get_block_market(_block, ref market);

                var reply = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, sort_field,
                    sort_order_type);
                var data = new MarketListReplyData(reply);

                // For these two futures blocks, unusual_type is fetched in a realtime request for
                // the listed securities. The reply is rebuilt from the first result with the
                // block's exchange id, keeping the original total count. This step is skipped when
                // unusual_type is in NotSupportSortFields.
                if (_block == Blocks.ShanghaiEngery || _block == Blocks.shang_futures)
                {
                    if (!NotSupportSortFields.Contains(QuoteFields.unusual_type))
                    {
                        var dict = await NewProtocol.DataCenter.RequestRealtimeV2(data.securities,
                            new List<QuoteField> { QuoteFields.unusual_type });
                        data = new MarketListReplyData(dict.FirstOrDefault(), _block.GetExchangeIdByBlock(), 0,
                            data.total_count);
                    }
                }
                // false marks the list as not a sorted reply, so it is opened without the count
                // comparison against the cached list.
                await handle_goto_security_list(data.securities, false).ConfigureAwait(false);
            }
            else if (_block == Blocks.market_type)
            {
                Market market = null;
                // Only the UK market is handled; any other market_type grid leaves market null and
                // returns without navigating.
                if (is_uk_market)
                {
                    market = Markets.UKQBYG;
                }

                if (Market.IsNullOrBad(market))
                {
                    return;
                }

                var reply = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, sort_field, sort_order_type);
                var data = new MarketListReplyData(reply);

                await handle_goto_security_list(data.securities, false).ConfigureAwait(false);
            }
            else if (_block == Blocks.kezhuan_bonds && sort_field is QuoteField &&
                     (CalculatorCenter.IsSpecialCalclatorId(sort_field as QuoteField) || sort_field.Equals(QuoteFields.ZGIndustry)))
            {
                // A bad default request stops navigation before any fetch.
                if (args.IsBad)
                {
                    return;
                }

                List<Security> data;

                // ZGIndustry asks for a 200-row window starting 100 rows before the first visible
                // row. For example, visible_begin 350 gives begin 250, while visible_begin 40
                // clamps to begin 0.
                if (sort_field.Equals(QuoteFields.ZGIndustry))
                {
                    args.begin = Math.Max(0, visible_begin - 100);
                    args.count = 200;
                    data = await RequestZGIndustrySortSecuritesList(args);
                }
                else
                {
                    // Special calculator fields use the bond list request, which takes none of the
                    // prepared args.
                    data = await RequestBondsSortSecuritesList();
                }

                // Uses the default is_reply_sorted_collection of true.
                await handle_goto_security_list(data).ConfigureAwait(false);
            }
            else
            {
                if (args.IsBad)
                {
                    return;
                }

                // Iwencai and industry fields use the same 200-row window; all other fields keep
                // the 6002-row request and get the exclusion filters.
                if (sort_field is IwencaiField || sort_field.Equals(QuoteFields.industry))
                {
                    args.begin = Math.Max(0, visible_begin - 100);
                    args.count = 200;
                }
                else
                {
                    FilterRequestArgs(args);
                }

                // The block id is sent as an HTTP block sort, and navigation follows once the
                // sorted list returns.
                await HandleSortedSecuritiesThanGotoPage(_block.id, BlockSortType.HttpBlock, args)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Wrapper with a void signature for callers that cannot await; the caller does not wait
        /// for navigation to finish.
        /// </summary>
        async void HandleGotoSecurityList(List<Security> data)
        {
            await handle_goto_security_list(data).ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the page with a ready list. Industry grids whose linked security is in a
        /// JalsavanIndex market skip the caching and null check below. Otherwise a null list
        /// returns without navigating, and a non-empty list replaces _local_securities, while an
        /// empty one leaves the cache untouched.
        /// </summary>
        async Task handle_goto_security_list(List<Security> data, bool is_reply_sorted_collection = true)
        {
            // For industry rows whose linked security is in a JalsavanIndex market, the page is titled
            // with that security's realtime name instead of the grid name. The data list is passed
            // on as given and is not cached into _local_securities.
            if (_block == Blocks.industry_type && (
                    this.Security.Market.Equals(Markets.JalsavanIndex) ||
                    this.Security.Market.Equals(Markets.HongkongJalsavanIndex))
               )
            {
                List<Security> sp = new List<Security> { _security };
                List<Weldalio.Core.QuoteField> fp = new List<Core.QuoteField>() { Weldalio.Core.QuoteFields.security_name };

                // Only the security name of _security is requested, through the cached realtime
                // call.
                var cr = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(sp, fp);
                var cc = new RealtimeReplyDataWithCache(cr);
                try
                {
                    cr.RealTimeResponse.Reset();
                    string block_name = cc.Data[_security][Weldalio.Core.QuoteFields.security_name].ValueAsString();
                    handle_go_to_quotation_page(new Block(_block.id, block_name), data);
                }
                catch (Exception ex)
                {
                    // Any failure while reading the name lands here, for example a missing key in
                    // the reply. The error is logged and the page opens under a fixed fallback
                    // title.
                    Logger.Error("SecurityGridWidget -> handle_goto_security_list -> " + ex.Message);
                    handle_go_to_quotation_page(new Block(_block.id, "关联板块"), data);
                }

                return;
            }

            if (data == null)
            {
                return;
            }

            if (data.Count > 0)
            {
                _local_securities = data;
            }

            var blockid = _block;
            // Local, stock-pool, multi-tray, market_type and futures multiples grids get a block
            // with the same id but the grid's Name as title.
            if (_block == Blocks.local_securities || _block == Blocks.stock_pool || is_futures_mutiples_page || _block == Blocks.MultitrayStock_pool || _block == Blocks.market_type)
            {
                blockid = new Block(_block.id, Name);
            }

            // For a sorted reply whose count differs from local_securities, the cached
            // _local_securities is opened in place of data.
            if (is_reply_sorted_collection && local_securities != null && data.Count != local_securities.Count)
            {
                handle_go_to_quotation_page(blockid, _local_securities);
                return;
            }

            handle_go_to_quotation_page(blockid, data);
        }

        /// <summary>
        /// Decides whether navigation may go on for a mini app. With window_set equal to "only" and
        /// the main window minimized, it raises MiniAppEvent with the selected name and returns
        /// false. The event is skipped when the name is empty or "--". With any other setting it
        /// restores a minimized main window and returns true, and outside a mini app it returns
        /// true.
        /// </summary>
        private bool MiniAppCastWindow(Security security)
        {
            if (this.IsMiniApp)
            {
                if (MiniAppManager.instance.get_key_value("window_set").Equals("only"))
                {
                    if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {

                        var name = get_selected_security_name();
                        if (name != "" && name != "--")
                        {
                            MiniAppEvent?.Invoke(MiniAppType.newstock, security, name);
                        }

                        return false;
                    }
                }
                else
                {
                    if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        System.Windows.Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Navigates from the selected row. When handlers are registered in
        /// GotoSecuriyChartingHandlerList, each one receives the selected security and nothing else
        /// happens. Otherwise MiniAppCastWindow must allow it, Securities must be a
        /// List&lt;Security&gt;, and the selected index must lie inside it, so an index of -1 stops
        /// here.
        /// </summary>
        public async Task GoToQuotationPage()
        {
            int index = data_grid.SelectedIndex;
            var list = Securities as List<Security>;
            var security = get_selected_security();

            if (GotoSecuriyChartingHandlerList.Count > 0)
            {
                GotoSecuriyChartingHandlerList.ForEach(h =>
                {
                    h(this, new GotoSecuriyChartingArgs { code = security });
                });
                return;
            }

            if (!MiniAppCastWindow(security)) return;

            if (list != null && index < list.Count && index >= 0)
            {
                await request_go_to_quotation_page().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// F10 variant of GoToQuotationPage. It first stops the data feed unless the grid is
        /// already in the quotation page, is a mini app or is set to go to the main window.
        /// </summary>
        public async Task go_to_quotation_page_F10()
        {
            if (!is_in_quotation_page && !this.IsMiniApp && !this.IsgotoMainWindow)
            {
                StopDataFeed();
            }

            int index = data_grid.SelectedIndex;
            var list = Securities as List<Security>;
            var security = get_selected_security();

            if (!MiniAppCastWindow(security)) return;

            if (list != null && index < list.Count && index >= 0)
            {
                // Awaited without ConfigureAwait(false), so the keyboard elf cast command below
                // runs on the captured context once the request completes. Its target is the main
                // window for mini app or go-to-main-window grids, and the parent window otherwise.
                await request_go_to_quotation_page();
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(new KeyboardElfResultCastArgs
                {
                    from_type = where_from_type.enter
                }, this.IsMiniApp || this.IsgotoMainWindow ? System.Windows.Application.Current.MainWindow : this.ParentWindow);
            }
        }

        /// <summary>
        /// Casts the selected row to the price volume distribution view. args.index is absolute, so
        /// selected row 3 with visible_begin 200 gives 203. Nothing happens without a valid
        /// selection.
        /// </summary>
        public void go_to_price_volume_distribution_page()
        {
            int index = data_grid.SelectedIndex;
            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();

            var list = Securities as List<Security>;
            if (list != null && index < list.Count && index >= 0)
            {
                args.new_security = list[index];
                args.block = _block;
                args.index = index + visible_begin;
                args.order = sort_order_type;
                args.sort_id = sort_field;
                args.link_security = _security;

                args.from_type = where_from_type.price_volume_distribution;

                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, this.ParentWindow);
            }
        }

        /// <summary>
        /// Static context-menu handler that recovers the grid from the menu's PlacementTarget.
        /// Favourites are moved through the self-stock protocol, and self or strategy blocks
        /// through BlockStockManager. Any other block skips the move but still resets the
        /// selection, re-requests the securities and sends the page action.
        /// </summary>
        private static void on_security_change_to_top(object o, RoutedEventArgs e)
        {

            var sender = Weldalio.Sdk.Util.WindowHelpers
                .GetNearestLogicalParentWithType<ContextMenu>(o as FrameworkElement).PlacementTarget as
                SecurityGridWidget;
            var securities = sender.get_selected_securities();

            if (securities.Count <= 0)
            {
                return;
            }

            if (sender._block.Equals(Blocks.my_favourite))
            {
                NewProtocol.SelfStock.MoveSecuritiesToBegin(securities);
            }
            else if (sender._block.IsSelfBlockOrStrategyBlock())
            {
                BlockStockManager.current.ChangeSecuritiesToTop(sender._block.id, securities);
            }

            sender.set_defaut_selectItem();
            sender.request_securites();

            WeldalioBratenor.Current.SendActionInPage(24905, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.yes,
                new string[] { "置顶", "右键" });
        }

        /// <summary>
        /// Mirror of on_security_change_to_top that moves the selected securities to the end and
        /// sends its own action id.
        /// </summary>
        private static void on_security_change_to_down(object o, RoutedEventArgs e)
        {
            var sender = Weldalio.Sdk.Util.WindowHelpers
                .GetNearestLogicalParentWithType<ContextMenu>(o as FrameworkElement).PlacementTarget as
                SecurityGridWidget;
            var securities = sender.get_selected_securities();
            if (securities.Count <= 0)
            {
                return;
            }

            if (sender._block.Equals(Blocks.my_favourite))
            {
                NewProtocol.SelfStock.MoveSecuritiesToEnd(securities);
            }
            else if (sender._block.IsSelfBlockOrStrategyBlock())
            {
                BlockStockManager.current.ChangeSecuritiesToDown(sender._block.id, securities);
            }

            sender.set_defaut_selectItem();
            sender.request_securites();
            WeldalioBratenor.Current.SendActionInPage(24971, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.yes,
                new string[] { "置底", "右键" });
        }

        /// <summary>
        /// Before the grid handles a press, the hit element is resolved to its enclosing
        /// DataGridRow. A Run is first replaced by its parent TextBlock, and row stays null when
        /// nothing is hit.
        /// </summary>
        public void on_preview_mouse_down(object o, MouseButtonEventArgs e)
        {
            var el = data_grid.InputHitTest(e.GetPosition(data_grid));

            DataGridRow row = null;
            if (el != null)
            {
                if (el is Run)
                {
                    el = (el as Run).Parent as TextBlock;
                }

                row = Helpers.get_nearest_parent_with_type<DataGridRow>(el as DependencyObject);
            }

            //当选择多只股票在资金流向m1/m5*10000不出图bug41997
            if (weldalio_func == weldalio_function.MoneyFlow)
            {
                // MoneyFlow grids recast the selected security on every press.
                var mSecurity = get_selected_security();
                if (!Security.IsNullOrBad(mSecurity))
                {
                    cast_security(mSecurity);
                }
            }

            // Grids that support reselection also recast the selected security on each press, when
            // it is not null or bad.
            if (is_support_reselect_security)
            {
                var security = get_selected_security();
                if (!Security.IsNullOrBad(security))
                {
                    cast_security(security);
                }
            }

            var interactiveGridItem = data_grid.SelectedItem;
            if (interactiveGridItem != null && (data_grid as ItemsControl).Items.Count > 0)
            {
                // After the grid takes focus, handling stops if _securities is null or the
                // selected item's index is past its end.
                data_grid.Focus();
                int row_index = (data_grid as ItemsControl).Items.IndexOf(interactiveGridItem);
                if (_securities == null || row_index >= _securities.Count)
                {
                    return;
                }

                // Shift-click adds every row from the current selected item to the clicked row,
                // inclusive, without removing any. For example, selected item 2 and a click on row
                // 5 add rows 2 to 5. The batch is then published and the event marked handled, so
                // the grid applies no click selection of its own.
                if (Keyboard.IsKeyDown(Key.LeftShift) && row != null)
                {
                    object lastRowItem = row.DataContext;
                    var lastRowIndex = (data_grid as ItemsControl).Items.IndexOf(lastRowItem);

                    if (lastRowIndex != row_index)
                    {
                        for (int i = Math.Min(lastRowIndex, row_index); i <= Math.Max(lastRowIndex, row_index); i++)
                        {
                            if (data_grid.SelectedItems.IndexOf((data_grid as ItemsControl).Items[i]) == -1)
                            {
                                data_grid.SelectedItems.Add((data_grid as ItemsControl).Items[i]);
                            }
                        }

                        ProcessBatchDataGrid();
                        e.Handled = true;
                        return;
                    }
                }

                // When Helpers._Security is not in Securities and a row was hit, get_security runs
                // with that row's index.
                if (!Securities.Contains(Helpers._Security) && row != null)
                {
                    get_security(row.GetIndex());
                }
            }
        }

        /// <summary>
        /// Ends a column resize on mouse up. A left release in a SecurityHqbGrid board with header
        /// settings and a SotreBlock saves the column layout from get_real_array for that block and
        /// clears the flag. The save runs synchronously through Dispatcher.Invoke at Send priority.
        /// A right release only clears the flag, and any other release with the flag still set
        /// calls OnHeaderSizeChangedMousUp.
        /// </summary>
        public void MouseLeftButtonUpHandle(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (CurrentGridBoardType.BoardType == GridBoardTypes.SecurityHqbGrid && _isColumnSizeChange &&
                    is_support_head_setting && SotreBlock != null)
                {
                    Logger.Info("Grid MouseLeftButtonUpHandle");
                    base.Dispatcher.Invoke((Action)(() =>
                    {
                        list_head_scheme_manager.instance.SetBlockItems(SotreBlock.id, get_real_array().ToList());
                    }), System.Windows.Threading.DispatcherPriority.Send);
                    _isColumnSizeChange = false;
                    return;
                }
            }

            if (e.ChangedButton == MouseButton.Right)
            {
                _isColumnSizeChange = false;
                return;
            }

            if (_isColumnSizeChange)
            {
                OnHeaderSizeChangedMousUp();
            }
        }

        /// <summary>
        /// Publishes the multi-selection to the StarSkyPictureManager singleton's Securities.
        /// </summary>
        void ProcessBatchDataGrid()
        {
            StarSkyChart.StarSkyPictureManager.Instance.Securities = GetSelectedSecuritiesWithMuitlSelect();
        }

        /// <summary>
        /// Replots the previous selection as unselected, refreshes SelectedSecurities from the
        /// grid, then replots the new selection plus the hovered security as selected.
        /// </summary>
        private void ProcessBatchVisualDataGrid()
        {
            ReplotRowVisualData(SelectedSecurities.ToList(), false);
            SelectedSecurities = get_selected_securities();
            if (SelectedSecurities.Count > 0)
            {
                ReplotRowVisualData(GetSelectedSecurities(), true);
            }
        }

        /// <summary>
        /// Puts MouseMoveSecurity first when it is not already selected, so selection [A, B] with
        /// hover C gives [C, A, B]. When it is already selected, the SelectedSecurities instance
        /// itself is returned.
        /// </summary>
        public List<Security> GetSelectedSecurities()
        {
            if (!SelectedSecurities.Contains(MouseMoveSecurity))
            {
                var secList = new List<Security> { MouseMoveSecurity };
                secList.AddRange(SelectedSecurities);
                return secList;
            }

            return SelectedSecurities;
        }

        /// <summary>
        /// Sets the width of the first column in _column_index whose header Tag has the same field
        /// id.
        /// </summary>
        public void SetGridColumnWidthByField(Field field, double width)
        {
            var column = _column_index.FirstOrDefault(item =>
            {
                var tag = (item.Value.Header as DataGridColumnHeader)?.Tag as Field;
                return field.FieldID == tag.FieldID;
            });
            column.Value.Width = width;
        }

        /// <summary>
        /// Only MoneyFlow grids act on this. The scroll index, along with GetSortArgs, goes to
        /// every other IScollToVisible among the parent module group's logical children.
        /// </summary>
        private void SetScrollIndexByValue(int value)
        {
            if (weldalio_func == weldalio_function.MoneyFlow)
            {
                var chartWidgets = base.ParentModuleGroupObject.FindLogicChildren<IScollToVisible>();
                foreach (var item in chartWidgets)
                {
                    if (item != this)
                        item.SetScrollIndex(this, value, GetSortArgs);
                }
            }
        }
    }
}
