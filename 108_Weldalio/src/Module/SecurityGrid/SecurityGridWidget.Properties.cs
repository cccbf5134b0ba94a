/*
 * Holds the state-bearing properties and sort-header logic of the security grid widget. Setting
 * block, security or local_securities resets selection and scroll position and then calls
 * request_securites, but block and security stop early while the widget is hidden. The
 * weldalio_func setter turns on mode flags such as is_in_quotation_page and is_option_second,
 * which the block, security and header code read later. update_header and update_headerByLinkTable
 * rewrite column header text so the sort column shows an arrow and the previous sort column gets
 * its plain name back. GetSelectBlock parses a block-list string and keeps only the entries of
 * reqList_current found in it.
 */
namespace Module.SecurityGrid {
    using Weldalio.Core;
    using Weldalio.Core.Helpers;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.Misc;
    using Weldalio.Sdk.ModuleModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Interactivity;
    
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, Weldalio.Sdk.Controls.ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventListenerNode, IFutureProductSetable, ISendMessageToProcess {
        
        /// <summary>
        /// Parses a list like "id,name,indexCode,num;..." into reqList_main, intersects it with
        /// reqList_current, and hands the result to securitySettable as local_securities.
        /// AiSimilartyCollapsedEvent is raised with 0 when there is a match and 1 when there is
        /// none.
        /// </summary>
        private void GetSelectBlock(ISecuritySettable securitySettable, string block_names_ini) {
            // reqList_main is rebuilt from scratch on each call, so entries from an earlier string
            // never survive.
            reqList_main.Clear();
            string[] block_names = block_names_ini.Split(new char[]    
                  {';'});
            List<BlockTable> BlockCodelist = new List<BlockTable>();
            for (int i = 0; i < block_names.Length; i++) {
                // Entries equal to "0,,,0" and empty pieces, such as the one after a trailing ';',
                // are skipped. Every other entry must split into at least four comma parts with an
                // integer fourth part, or the indexing or int.Parse throws.
                if (block_names[i] != "0,,,0" && !string.IsNullOrEmpty(block_names[i])) {
                    string[] elments = block_names[i].Split(new char[]    
                                {','});
                    BlockTable table = new BlockTable();
                    // An entry with an empty name part is dropped even if its other parts are
                    // filled.
                    if (!string.IsNullOrEmpty(elments[1])) {
                        table.BlockId = elments[0];
                        table.name = elments[1].Trim();
                        table.IndexCode = elments[2];
                        table.num = int.Parse(elments[3]);
                        BlockCodelist.Add(table);
                    }
                }
            }
            foreach (BlockTable table in BlockCodelist) {
                string blockcode = table.IndexCode;
                // Only index codes containing "URFI" become securities. The first four characters
                // are taken as the market wherever "URFI" occurs, so "URFIABC " gives market
                // "URFI" and code "ABC".
                if (blockcode.Contains("URFI")) {
                    string market = blockcode.Substring(0, 4);
                    string code = blockcode.Substring(4).Trim();
                    reqList_main.Add(new Security(market, new Weldalio.Core.Code(code)));
                }
            }
            // reqList_same keeps the order of reqList_current and holds only items that Contains
            // finds in reqList_main, which relies on Security equality.
            reqList_same.Clear();
            foreach (var item in reqList_current) {
                if (reqList_main.Contains(item)) {
                    reqList_same.Add(item);
                }
            }
            // The list object reqList_same itself is passed, not a copy. The next call's Clear
            // therefore empties whatever the receiver still holds by reference.
            if (reqList_same.Count > 0) {
                if (AiSimilartyCollapsedEvent != null) {
                    AiSimilartyCollapsedEvent(0);
                }     
                (securitySettable as Weldalio.Sdk.ModuleModel.ILocalSecuritiesSettable).local_securities = reqList_same;
            }
            if (reqList_same.Count == 0) {
                if (AiSimilartyCollapsedEvent != null) {
                    AiSimilartyCollapsedEvent(1);
                }   
            }
        }
        
        /// <summary>
        /// Pushes the block to every IBlockSettable widget under ParentLayout that is also
        /// IGroupable, skipping this widget. Widgets that are not IGroupable are left unchanged.
        /// </summary>
        public void cast_block_id(Block block_id) {
            var arr = Weldalio.Sdk.Helpers.find_visual_Wiget_children<IBlockSettable>(ParentLayout);
            foreach (var item in arr) {
                if (item is IGroupable && (item as IGroupable) != this) {
                    item.block = block_id;
                }
            }
        }
        
        public Security security {
            get {
                return _security;
            }
            // The value is stored even while hidden, but the reload below runs only when the
            // widget is visible.
            set {
                _security = value;
                if (!this.IsVisible)
                    return;
                // A new security reloads the grid only on the industry_type block or in
                // option-second mode. Any other block just records it.
                if (_block == Blocks.industry_type || is_option_second) {
                    // A null support_markets accepts every market. Otherwise a security whose
                    // market is not in the list is stored without a reload.
                    if (support_markets != null && !(this.support_markets.IndexOf(value.Market) >= 0))
                        return;
                    // Clearing followcode and the selection and scrolling to the top before
                    // request_securites makes the reload start from the first row.
                    is_first_requset = true;
                    followcode = Security.BadSecurity;
                    data_grid.UnselectAll();
                    set_scrollbar_value(0);
                    request_securites();
                }
            }
        }
        
        public bool is_sort_default_header {
            get;
            set;
        }
        
        public Weldalio.Core.Block block {
            get {
                return _block;
            }
            set {
                // PushStop runs on every assignment, even when the block is unchanged, before any
                // reload is issued.
                PushStop();
                // Only a real change clears the old securities and moves the selection and scroll
                // position back to the top. Reassigning the same block keeps them.
                if (!_block.Equals(value)) {
                    if (_securities != null) {
                        _securities.Clear();
                    }
                    data_grid.SelectedIndex = 0;
                    followcode = Security.BadSecurity;
                    set_scrollbar_value(0);
                }
                if (!_block.Equals(value)) {
                    followcode = Security.BadSecurity;
                }
                // _block must be assigned before the checks below, because IsHasCheckNameBlock and
                // the header tests read _block rather than value.
                _block = value;
                // The search box shows only for jalsavan_hs_bk outside the quotation page and outside
                // QUOTATION_MAINLANDI_INDUSTRY.
                if (_block.Equals(Weldalio.Core.Blocks.jalsavan_hs_bk) && !is_in_quotation_page && this.weldalio_func != weldalio_function.QUOTATION_MAINLANDI_INDUSTRY) {
                    if (lb_search != null) {
                        this.lb_search.Visibility = System.Windows.Visibility.Visible;
                    }
                } else if (lb_search != null) {
                    this.lb_search.Visibility = System.Windows.Visibility.Collapsed;
                }
                // The column head list is built only once, on the first block that is not bad.
                // Later block changes reuse it.
                if(head_list == null && !value.IsBad) {
                    this.set_list_head(value);
                }
                //这里要分下情况，如果进入板块，如果板块中含有自选股的取消排序
                if (weldalio_func == weldalio_function.QUOTATION_MAINLANDI_INDUSTRY && name_restore_head_text != null) {
                    // Favourites and block-stock blocks that are not strategy blocks show the
                    // extra name-restore header in this mode. Its text becomes "恢复" only when a
                    // sort field other than zero is active.
                    if (_block.Equals(Weldalio.Core.Blocks.my_favourite) || (_block.isBlockStockId && !Weldalio.Sdk.BlockStockManager.current.GetStragyBlockList().Any(q => q.id == _block.id))) {
                        if (sort_field != QuoteFields.zero) {
                            name_restore_head_text.Text = "恢复";
                        }

                        name_restore_head_text.Visibility = System.Windows.Visibility.Visible;
                    } else {
                        name_restore_head_text.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                // The context menu is rebuilt for every block except UnlistedStockPool, which
                // keeps the menu from the previous block.
                if (!value.Equals(Weldalio.Core.Blocks.UnlistedStockPool)) {
                    init_context_menu();//上下文菜单刷新
                }
                // The cache flag is only ever set to true here, so moving to a block without check
                // names does not clear it.
                if (IsHasCheckNameBlock) {
                    cache.IsHasCheckNameBlock = true;
                }
                // 如果窗体没有显示
                if (!this.IsVisible) {
                    // While hidden, the scrollbar is hidden and no request is sent. The new block
                    // is still stored for later.
                    set_scroll_bar_visibility(false);
                    return;
                }
                // The default sort is a one-shot: only the three A-share blocks get
                // rise_percentage descending. The flag is cleared even when the block is none of
                // them.
                if (this.is_sort_default_header) {// 如果是需要设置为默认排序的header(现在只有沪深a股默认根据涨跌幅倒排序)
                    if (_block == Blocks.sh_sz_a || _block == Blocks.sh_a || _block == Blocks.sz_a) {
                        this.update_header(QuoteFields.rise_percentage, SortOrder.DE);
                    }
                    this.is_sort_default_header = false;
                }
                request_securites();
            }
        }
        
        public bool is_special_grid {
            get;
            set;
        }
        
        public bool IsMiniApp {
            get {
                return _is_mini_app;
            }
            set {
                _is_mini_app = value;
            }
        }
        
        /// <summary>
        /// True only for favourites, recent or block-stock blocks that are not strategy blocks, and
        /// never on the weldalio board type.
        /// </summary>
        public bool IsHasCheckNameBlock {
            // BlockStockManager's strategy list is queried on each read, and update_header reads
            // this property once per column.
            get {
                if (_block.Equals(Blocks.my_favourite) || _block.isBlockStockId || _block.Equals(Blocks.my_recent)) {
                    if (this.m_board_type!=Weldalio.Sdk.board_type.weldalio)
                    return !Weldalio.Sdk.BlockStockManager.current.GetStragyBlockList().Any(q => q.id.Equals(block.id));
                }
                return false;
            }
        }

        /// <summary>
        /// True for seven stock-pool style blocks, each compared with Equals. Every other block
        /// returns false.
        /// </summary>
        public bool IsStockPool {
            get {
                if (_block.Equals(Blocks.AchievementStock_pool) || _block.Equals(Blocks.MultitrayStock_pool) || _block.Equals(Blocks.stock_pool) || _block.Equals(Blocks.ai_similiarty_type)
                    || _block.Equals(Blocks.ai_similarty_belong_block_type) || _block.Equals(Blocks.SecondaryStockPool) || _block.Equals(Blocks.UnlistedStockPool)) {
                    return true;
                }
                return false;
            }
        }
        
        /// <summary>
        /// When this is null, the security setter applies no market filter.
        /// </summary>
        public System.Collections.Generic.List<Weldalio.Core.Market> support_markets {
            get;
            set;
        }
        
        /// <summary>
        /// The first matching value turns on one mode flag or hooks one handler. Flags are never
        /// set back to false when a different value is assigned later.
        /// </summary>
        public weldalio_function weldalio_func {
            get {
                return _weldalio_func;
            }
            set {
                // For INNERWEB_QUOTATION, header settings are enabled only outside B2B products.
                // Otherwise the flag keeps its previous value.
                if(value == weldalio_function.INNERWEB_QUOTATION) {
                    if (!Weldalio.Sdk.Helpers.IsB2BProduct())
                        this.is_support_head_setting = true;
                } else if (value == weldalio_function.QUOTATION_FOR_POTATO) {
                    this.is_set_main_focus_control = true;
                } else if(value == weldalio_function.QUOTATION_MAINLANDI_INDUSTRY) {
                    data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    this.is_set_main_focus_control = true;
                } else if (value == weldalio_function.OCX_QUOTE_OTHER) {
                    is_Cast_topper_parent_layout = true;
                } else if (value == weldalio_function.ANDROID_QUOTE_INDUSTRY) {
                    is_set_secondary_focus_control = true;
                } else if (value == weldalio_function.QUOTATION_HOME_IDX) {
                    is_first_requset_selected_first = false;
                } else if (value == weldalio_function.ForAStrategyPage) {
                    is_strategy_mode = true;
                } else if (value == weldalio_function.android_quoation_sector) {
                    // Each assignment of this value adds another LostFocus handler. Leaving the
                    // grid then clears followcode and the selection.
                    data_grid.LostFocus += (s, e) => {
                        followcode = Security.BadSecurity;
                        data_grid.UnselectAll();
                    };
                } else if (value == weldalio_function.SECURITIES_DETAIL_SYSTEM_SECURITIES_SEARCH) {
                    empty_security_grid();
                } else if (value == weldalio_function.OCX_QUOTE_REALTIME_MARKET) {
                    this.is_auto_set_head_list = true;
                } else if (value == weldalio_function.OCX_QUOTE_FUTURES_INDUSTRY) {
                    this.is_futures_stock_link = true;
                } else if (value == weldalio_function.OCX_QUOTE_FUTURES_INDUSTRY_SECOND) {
                    is_second_futures_stock_link = true;
                } else if (value == weldalio_function.OCX_QUOTE_FUTURES_INDUSTRY_MAIN) {
                    this.is_main_contract = true;
                } else if (value == weldalio_function.QUOTATION_STEP_OTHER) {
                    this.is_releted_page_linkage = false;
                } else if (value == weldalio_function.QUOTATION_FOR_WEB_ROLLSETTING) {
                    this.is_in_quotation_page = true;
                } else if (value == weldalio_function.ColumnCombination) {
                    is_new_three_self = true;
                } else if (value == weldalio_function.OTCBidSummaryPage) {
                    is_new_three_new = true;
                } else if (value == weldalio_function.FromNewToNewThreeMarketPage) {
                    is_new_three_add = true;
                } else if (value == weldalio_function.ShanghaiExchangeBond) {
                    is_sh_bond = true;
                } else if (value == weldalio_function.SZConvertibleBond) {
                    is_sz_bond = true;
                } else if (value == weldalio_function.QUOTATION_FOR_MAINLANDI_INDUSTRY) {
                    is_industry_in_quotion_page = true;
                } else if (value == weldalio_function.DesktopQuoteMarketPage_2019) {
                    this.is_float_horizontal_scrollbar = true;
                    data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                } else if(value == weldalio_function.futures_mutiples_page) {
                    this.is_futures_mutiples_page = true;
                }else if( value == weldalio_function.ProductAndVariety) {
                    this.is_futures_main = true;
                }
                else if (value == weldalio_function.IndexTemporaryCustomSorting) {
                    is_block_custom_sorting = true;
                } else if (value == weldalio_function.IndexMarketCustomSorting) {
                    is_market_custom_sorting = true;
                } else if (value == weldalio_function.ExperimentalProduct) {
                    is_uk_market = true;
                } else if (value == weldalio_function.OptionSecondMarketNav) {
                    is_option_second = true;
                } else if (value == weldalio_function.AndroidShowMiniTrend) {
                    is_show_mini_trend = true;
                    // Moving the mouse out of the grid closes an open mini-trend popup and stops
                    // its timer. The handler is added again on each assignment of this value.
                    this.data_grid.MouseLeave+= (s,e)=> {
                        if (mini_trend_pop != null) {
                            mini_trend_pop.IsOpen = false;
                            MiniTrendPopupTimer.Stop();
                        }
                    };
                } else if (value == weldalio_function.android_mini_hotnow) {
                    // Rows alternate backgrounds by index, for example row 3 uses
                    // datagrid.changeRowColor and row 4 uses MiniApp.DataGrid.Row. MouseLeave
                    // restores that colour after MouseEnter applies the hover colour.
                    data_grid.LoadingRow += (sender, e) => {
                        var index = e.Row.GetIndex();
                        if (index % 2 == 1) { // 下标为奇数
                            e.Row.SetBackgroundKey("datagrid.changeRowColor");// 改变底色
                            e.Row.MouseLeave += (sender2, e2) => { e.Row.SetBackgroundKey("datagrid.changeRowColor"); };
                        } else if (index % 2 == 0) {
                            e.Row.SetBackgroundKey("MiniApp.DataGrid.Row");// 改变底色
                            e.Row.MouseLeave += (sender2, e2) => { e.Row.SetBackgroundKey("MiniApp.DataGrid.Row"); };
                        }
                        e.Row.MouseEnter += (sender1, e1) => { e.Row.SetBackgroundKey("DataGridRow.MouseOver.Background"); };
                    };
                }
                // The field is written last, so code run inside the branches above, such as
                // empty_security_grid, still sees the previous function value.
                this._weldalio_func = value;
            }
        }
        
        public System.Collections.Generic.ICollection<Security> local_securities {
            get {
                return _local_securities;
            }
            set {
                // Only a List is kept in the field. Another ICollection type leaves the field
                // null, although the count check and reload below still use value.
                _local_securities = value as System.Collections.Generic.List<Security>;
                // A null or empty collection stops pushing, drops the current securities and
                // empties the grid without requesting anything.
                if (value == null || value.Count <= 0) {
                    PushStop();
                    this.securities = null;
                    this.empty_security_grid();
                    return;
                }
                data_grid.UnselectAll();
                set_scrollbar_value(0);
                // Because MultitrayStock_pool and AchievementStock_pool are themselves not
                // stock_pool, the test is true for every block except stock_pool. Only stock_pool
                // keeps is_first_requset unchanged.
                if (this.block != Blocks.stock_pool || _block == Blocks.MultitrayStock_pool || _block == Blocks.AchievementStock_pool) {//板块为市场范围，其他情况都要求请求行情，要么没有数据，要么数据就不能用了
                    is_first_requset = true;
                }
                request_securites();
            }
        }
        
        public Weldalio.Sdk.ModuleModel.WidgetGroup SecondCastGroup {
            get {
                return _SecondCastGroup;
            }
            set {
                _SecondCastGroup = value;
            }
        }
        
        public int index {
            get {
                return _index;
            }
            set {
                _index = value;
            }
        }

        public Tuple<bool, bool> MainAndFollow {
            get {
                return _MainAndFollow;
            }
            set {
                _MainAndFollow = value;
            }
        }
        
        /// <summary>
        /// The getter returns the row index just past the visible window: visible_begin 20 with
        /// portview_size 30 gives 50. The setter stores a field the getter never reads.
        /// </summary>
        public int GetVisibleBegin {
            get {
                return this.visible_begin + (short)this.manager.portview_size;
            }
            set {
                _GetVisibleBegin = value;
            }
        }
        
        /// <summary>
        /// A new SortArgs is built on each read from the current scroll end, total_count, sort
        /// order and sort field. The setter's stored value is never returned.
        /// </summary>
        public Weldalio.Core.SortArgs GetSortArgs {
            get {
                return new Weldalio.Core.SortArgs(this.visible_begin + (short)this.manager.portview_size, this.total_count, this.sort_order_type, this.sort_field);
            }
            set {
                _GetSortArgs = value;
            }
        }
        
        /// <summary>
        /// Blocks other than favourites and non-strategy block-stock blocks get rise_percentage
        /// descending. The excluded blocks only have their headers relinked in
        /// QUOTATION_MAINLANDI_INDUSTRY, with zero as the column to reset.
        /// </summary>
        public void UpdateHeader(Weldalio.Core.Block block) {
            if (!(block.Equals(Blocks.my_favourite) || (block.isBlockStockId && !Weldalio.Sdk.BlockStockManager.current.GetStragyBlockList().Any(q => q.id == block.id)))) {
                this.update_header(QuoteFields.rise_percentage, SortOrder.DE);
            } else if (this.weldalio_func == weldalio_function.QUOTATION_MAINLANDI_INDUSTRY) {
                update_headerByLinkTable(sort_field, SortOrder.DE, QuoteFields.zero);
            }
        }
        
        /// <summary>
        /// Records the new sort field and order, then walks every column header whose Tag holds its
        /// Field. The new sort column gets an arrow and the old sort column gets its plain name
        /// back.
        /// </summary>
        public void update_header(Weldalio.Core.QuoteField new_sort_field, Weldalio.Core.SortOrder new_sort_order_type) {
            // Any exception, such as a header that is not a DataGridColumnHeader, silently ends
            // the pass. sort_field and sort_order_type are already updated by then, so headers can
            // be left partly relabelled.
            try {
                Weldalio.Core.Field sy_sort_field = this.sort_field;
                this.sort_field = new_sort_field;
                this.sort_order_type = new_sort_order_type;
                foreach (var column_index in this._column_index) {
                    var column_header = column_index.Value.Header as System.Windows.Controls.Primitives.DataGridColumnHeader;
                    var field = column_header.Tag as Weldalio.Core.Field;
                    // On check-name blocks the zero column is never relabelled, which leaves the
                    // name-restore header text alone.
                    if (IsHasCheckNameBlock && field.Equals(Weldalio.Core.QuoteFields.zero)) {
                        continue;
                    }
                    // On jalsavan_hs_bk, the zero column is left alone unless on the quotation page or
                    // QUOTATION_MAINLANDI_INDUSTRY.
                    if(is_in_quotation_page || (!_block.Equals(Weldalio.Core.Blocks.jalsavan_hs_bk) || !field.Equals(Weldalio.Core.QuoteFields.zero) || this.weldalio_func == weldalio_function.QUOTATION_MAINLANDI_INDUSTRY)) {
                        // Sorting by zero puts no arrow on any column and leaves
                        // sort_column_header pointing at its previous header. For example,
                        // rise_percentage with DE shows its name followed by "↓".
                        if (field.Equals(new_sort_field) && !new_sort_field.Equals(Weldalio.Core.QuoteFields.zero)) {
                            (column_header.Content as System.Windows.Controls.TextBlock).Text = Weldalio.Core.FieldEx.GetFieldDisplayName(new_sort_field) + (new_sort_order_type == Weldalio.Core.SortOrder.DE ? "↓" : "↑");
                            this.sort_column_header = column_header;
                        }
                        // The old column loses its arrow only when the field actually changed. A
                        // name containing "股票分类标记" is shown as a single space.
                        if (field.Equals(sy_sort_field) && sy_sort_field != new_sort_field) {
                            (column_header.Content as System.Windows.Controls.TextBlock).Text = Weldalio.Core.FieldEx.GetFieldDisplayName(sy_sort_field).Contains("股票分类标记") ? " " : Weldalio.Core.FieldEx.GetFieldDisplayName(sy_sort_field);
                        }
                    }
                }
            } catch (Exception) {
            }
        }
        
        /// <summary>
        /// Unlike update_header, sort_field is not changed, and the column to reset is OldField
        /// rather than the current sort field. Called from UpdateHeader with sort_field and zero,
        /// the sort column gets "↓" and the zero column gets "恢复".
        /// </summary>
        public void update_headerByLinkTable(Weldalio.Core.Field new_sort_field, Weldalio.Core.SortOrder new_sort_order_type, Weldalio.Core.Field OldField) {
            Weldalio.Core.Field sy_sort_field = OldField;
            this.sort_order_type = new_sort_order_type;
            // With zero as the new field no column is marked, so the remembered sort header is
            // cleared.
            if (new_sort_field == QuoteFields.zero)
                sort_column_header = null;
            foreach (var column_index in this._column_index) {
                var column_header = column_index.Value.Header as System.Windows.Controls.Primitives.DataGridColumnHeader;
                var field = column_header.Tag as Weldalio.Core.Field;
                if (field.Equals(new_sort_field) && !new_sort_field.Equals(Weldalio.Core.QuoteFields.zero)) {
                    (column_header.Content as System.Windows.Controls.TextBlock).Text = Weldalio.Core.FieldEx.GetFieldDisplayName(new_sort_field) + (new_sort_order_type == Weldalio.Core.SortOrder.DE ? "↓" : "↑");
                    this.sort_column_header = column_header;
                }
                if (field.Equals(sy_sort_field) && sy_sort_field != new_sort_field) {
                    // The zero column's reset text is "恢复" instead of a field name, so users see
                    // the restore label once another column sorts.
                    if (sy_sort_field == QuoteFields.zero) {
                        (column_header.Content as System.Windows.Controls.TextBlock).Text = "恢复";
                    } else {
                        (column_header.Content as System.Windows.Controls.TextBlock).Text = Weldalio.Core.FieldEx.GetFieldDisplayName(sy_sort_field).Contains("股票分类标记") ? " " : Weldalio.Core.FieldEx.GetFieldDisplayName(sy_sort_field);
                    }
                }
            }
        }
    }
}
