/*
 * Keeps the security grid in step with the block it shows, the function mode it runs in, the local
 * securities handed to it and the sort arrows in its column headers. Assigning block stops pushes
 * first. It resets selection and scroll when the block changes, adjusts the search label, the
 * header list and the name-column text, and requests securities only while the grid is visible.
 * Assigning weldalio_func turns the mode into flags and handlers that later code reads. Assigning
 * local_securities either empties the grid or requests data. update_header and
 * update_headerByLinkTable keep one arrowed header: the new sort column gets the arrow and the old
 * column gets its plain text back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Battlefield.Engine;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Nano;
using System.Collections;
using System.Windows.Threading;

namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable,IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged, IWeakEventListener, IPythonGroupEventHandleAble
    {
        /// <summary>
        /// One-shot request read by the block setter on its next visible assignment. If the new
        /// block is sh_sz_a, sh_a or sz_a, the grid is sorted by rise_percentage descending. The
        /// flag is then cleared whatever the block, so it is spent even when no sort was applied.
        /// </summary>
        public bool is_sort_default_header { get; set; } = false;
        /// <summary>
        /// Handler for block-stock changes. It looks up the current block by id in the manager's
        /// block list and re-requests securities only when a match exists; a block that is no
        /// longer listed leaves the grid untouched.
        /// </summary>
        void BloclStockChangeds(object sender, EventArgs args)
        {
            var value = BlockStockManager.current.GetBlockList().FirstOrDefault(a => { return a.id.Equals(_block.id); });
            if (value == null) return;
            var t = _block;
            if (t.id.Equals(value.id))
            {
                request_securites();
            }
        }

        public Block block
        {
            set
            {
                // Pushes are stopped before any state changes, so updates for the previous block
                // cannot arrive while the grid switches over.
                PushStop(); //按最新的数据处理
                // Clears rows, selection, followed code and scroll position only when the block
                // actually differs. Re-assigning the same block keeps the user's place.
                if (!_block.Equals(value))
                {
                    _securities?.Clear();
                    data_grid.SelectedIndex = 0;
                    followcode = Security.BadSecurity;
                    set_scrollbar_value(0);
                }
                if (!_block.Equals(value))
                {
                    followcode = Security.BadSecurity;
                }
                // While visible, the block-stock handler is switched off before _block changes. It
                // is switched back on further down only when the new block is a block-stock id.
                if(IsVisible)
                {
                    //临时修复
                    EnableBindBlockStockChangedHandle = false;
                    
                }
                _block = value;
                // The search label shows only for the jalsavan_hs_bk block outside the quotation page
                // and outside the draggable list. Every other case collapses it. It is skipped
                // entirely while lb_search is null.
                if (_block.Equals(Blocks.jalsavan_hs_bk)&& !is_in_quotation_page && weldalio_func != weldalio_function.dragable_list_display && lb_search !=null)
                {
                    lb_search.Visibility = System.Windows.Visibility.Visible;
                }
                else if (lb_search != null)
                {
                    lb_search.Visibility = System.Windows.Visibility.Collapsed;
                }

                // The header list is built only once: when none exists yet and the incoming block
                // is not bad. Later block changes reuse the columns already built.
                if (head_list == null && !value.IsBad)
                {
                    set_list_head(value);
                }
                if (IsHasCheckNameBlock && IsVisible)
                {
                    EnableBindSelfStockChangedHandle = true;
                }
                // block here reads the value stored above, so the handler is bound for the new
                // block rather than the previous one.
                if (block.isBlockStockId && IsVisible)
                {
                    EnableBindBlockStockChangedHandle = true;
                }
                if (weldalio_func == weldalio_function.dragable_list_display && name_restore_head_text != null)
                {
                    // In the draggable list, favourites and block-stock blocks that are not
                    // strategy blocks show the name-column text; every other block hides it. When
                    // sort_field is zero the text keeps whatever it held before.
                    if (_block.Equals(Blocks.my_favourite) || (_block.isBlockStockId && !BlockStockManager.current.GetStragyBlockList().Any(q => q.id == _block.id)))
                    {
                        if (sort_field != QuoteFields.zero)
                        {
                            name_restore_head_text.Text = "恢复";
                        }
                        name_restore_head_text.Visibility = Visibility.Visible;

                    }
                    else
                    {
                        name_restore_head_text.Visibility = Visibility.Collapsed;
                    }
                }



                // Every block except UnlistedStockPool rebuilds the context menu.
                if (!value.Equals(Blocks.UnlistedStockPool))
                {
                    init_context_menu();
                }


                if (IsHasCheckNameBlock)
                {
                    cache.IsHasCheckNameBlock = true;
                }

                // A hidden grid only hides its scroll bar and makes no request; securities are
                // fetched on a later assignment made while the grid is visible.
                if (!IsVisible)
                {
                    set_scroll_bar_visibility(false);
                }
                else
                {
                    if (is_sort_default_header)
                    {
                        if (_block == Blocks.sh_sz_a || _block == Blocks.sh_a || _block == Blocks.sz_a)
                        {
                            update_header(QuoteFields.rise_percentage, SortOrder.descending);
                        }
                        is_sort_default_header = false;
                    }
                    request_securites();
                }
            }
            get
            {
                return _block;
            }
        }

        public bool is_special_grid { get; set; }

        public bool IsMiniApp { get { return _is_mini_app; } set { _is_mini_app = value; } }
        /// <summary>
        /// True for favourites, recent stocks and block-stock ids, but false when m_board_type is
        /// the 自定义板块数据_深度界面 board type or when the block's id is in the strategy block list. Other
        /// code uses it to keep the name column's text and to bind self-stock changes.
        /// </summary>
        public bool IsHasCheckNameBlock
        {
            get
            {
                if (_block.Equals(Blocks.my_favourite) || _block.isBlockStockId || _block.Equals(Blocks.my_recent))
                {
                    if (m_board_type != board_type.自定义板块数据_深度界面)
                        return !BlockStockManager.current.GetStragyBlockList().Any(q => q.id.Equals(block.id));
                }
                return false;

            }
        }

        /// <summary>
        /// True when _block equals any of the listed pool or screening blocks; any other block
        /// returns false.
        /// </summary>
        public bool IsStockPool { get { return _block.Equals(Blocks.AchievementStock_pool) ||_block.Equals(Blocks.MultitrayStock_pool) || _block.Equals(Blocks.stock_pool) || _block.Equals(Blocks.ai_similiarty_type) || _block.Equals(Blocks.ai_similarty_belong_block_type) || _block.Equals(Blocks.SecondaryStockPool) || _block.Equals(Blocks.UnlistedStockPool) || _block.Equals(Blocks.MarketView_ZTGG) || _block.Equals(Blocks.MarketView_ZBGG) || _block.Equals(Blocks.BetterSelectLayer); } }

        public List<Market> support_markets { get; set; }

        #region IFunctionSettable
        /// <summary>
        /// Each recognised mode sets one flag or attaches one handler before the value is stored.
        /// Flags are only ever set here and never cleared, so assigning several modes in turn
        /// leaves all of their flags in effect. Values with no branch are stored with no side
        /// effect.
        /// </summary>
        public weldalio_function weldalio_func
        {
            set
            {
                if (value == weldalio_function.block_head_setting)
                {
                    is_support_head_setting= true;
                }
                else if (value == weldalio_function.port_view)
                {
                    is_set_main_focus_control = true;
                }
                else if (value == weldalio_function.dragable_list_display)
                {
                    is_set_main_focus_control = true;
                    data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
                else if (value == weldalio_function.Cast_topper_parent_layout)
                {
                    is_Cast_topper_parent_layout = true;
                }
                else if (value == weldalio_function.port_view_secondary)
                {
                    is_set_secondary_focus_control = true;
                }
                else if (value == weldalio_function.option_view_underlying)
                {
                    is_first_requset_selected_first = false;
                }
                else if (value == weldalio_function.strategy_mode)//select widget
                {
                    is_strategy_mode = true;
                }
                else if (value == weldalio_function.position_security)
                {
                    // In position mode, leaving the grid drops the followed security and the
                    // selection.
                    data_grid.LostFocus += (object sender, RoutedEventArgs e) =>
                    {
                        followcode = Security.BadSecurity;
                        data_grid.UnselectAll();
                    };
                }
                else if (value == weldalio_function.unlisted_company)
                {
                    empty_security_grid();
                }
                else if (value == weldalio_function.auto_set_head_list)
                {
                    is_auto_set_head_list = true;
                }
                else if (value == weldalio_function.futures_stock_link)
                {
                    is_futures_stock_link = true;
                }
                else if (value == weldalio_function.second_futures_stock_link)
                {
                    is_second_futures_stock_link = true;
                }
                else if (value == weldalio_function.MainContractorKind)
                {
                    is_MainContractorKind = true;
                }
                else if (value == weldalio_function.link_table)
                {
                    is_releted_page_linkage = false;
                }
                else if (value == weldalio_function.quotation_page)
                {
                    is_in_quotation_page = true;
                }
                else if (value == weldalio_function.quotation_page_selfstock)
                {
                    is_new_three_self = true;
                }
                else if (value == weldalio_function.quotation_page_newstock)
                {
                    is_new_three_new = true;
                }
                else if (value == weldalio_function.quotation_page_mystock)
                {
                    is_new_three_add = true;
                }
                else if (value == weldalio_function.quotation_page_shbond) //适用大A页面新增的上海债券
                {
                    is_sh_bond = true;
                }
                else if (value == weldalio_function.quotation_page_szbond) //适用大A页面新增的深圳债券
                {
                    is_sz_bond = true;
                }
                else if (value == weldalio_function.quotation_industry_page)
                {
                    is_industry_in_quotion_page = true;
                }
                else if (value == weldalio_function.quotation_horizontal_scrollbar)
                {
                    is_float_horizontal_scrollbar = true;
                    data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
                else if (value==weldalio_function.FuturesMutiplesPage)
                {
                    is_futures_mutiples_page = true;
                }
				else if (value == weldalio_function.FuturesMain)
                {
                    is_futures_main = true;
                }
				else if (value == weldalio_function.blockCustomSorting)
                {
                    is_block_custom_sorting = true;
                }
                else if (value == weldalio_function.marketCustomSorting)
                {
                    is_market_custom_sorting = true;
                }
                else if (value == weldalio_function.uk_market)
                {
                    is_uk_market = true;
                }
                else if (value == weldalio_function.option_second)//这是个hack，把solution中限制的widget提前类型设置为widget，而不跑到下面else中调用target.secondaryDataGrid，target为限制类型代码会报错
                {
                    is_option_second = true;
                }
                else if (value == weldalio_function.port_view_minitrend)//mini_trend修改，2018.1.12
                {
                    is_show_mini_trend = true;
                    // In mini-trend mode, moving the mouse off the grid closes the popup and stops
                    // its timer, if the popup exists.
                    data_grid.MouseLeave += (sender, e) => {

                        if (mini_trend_pop != null)
                        {
                            mini_trend_pop.IsOpen = false;
                            MiniTrendPopupTimer.Stop();
                        }
                    };
                }
                else if (value == weldalio_function.quamevik_for_option)
                {
                    is_quamevik_for_option = true;
                }
                else if (value == weldalio_function.calloption)
                {
                    is_calloption = true;
                    // Call and put modes create a 2000 ms timer and wire up its Elapsed handler
                    // but do not start it here. The timer raises Elapsed on a pool thread, not the
                    // UI thread.
                    _requestOptionArgTimer = new System.Timers.Timer();
                    _requestOptionArgTimer.Interval = 2000;
                    _requestOptionArgTimer.Elapsed += _requestOptionArgTimer_Elapsed;
                }
                else if (value == weldalio_function.putoption)
                {
                    is_putoption = true;
                    _requestOptionArgTimer = new System.Timers.Timer();
                    _requestOptionArgTimer.Interval = 2000;
                    _requestOptionArgTimer.Elapsed += _requestOptionArgTimer_Elapsed;
                }
                else if (value == weldalio_function.optionexeprice)
                {
                    is_optionexeprice = true;
                }//期权合约分月列表显示特色需求 只显示自选
                else if (value == weldalio_function.filter_selfstock_futures)
                {
                    _currentSelfStockShowType = SelfStockShowType.Futures;
                }
                else if (value == weldalio_function.filter_selfstock_unfutures)
                {
                    _currentSelfStockShowType = SelfStockShowType.UnFutures;
                }
                _weldalio_func = value;
            }
            get
            {
                return _weldalio_func;
            }
        }
        #endregion
        #region ILocalSecuritiesSettable
        public ICollection<Security> local_securities
        {
            get
            {
                return _local_securities;
            }
            set
            {
                // Only a List<Security> is kept in the field; any other collection type is stored
                // as null, while the checks below still run on value.
                _local_securities = value as List<Security>;
                // Null or empty input stops pushes, clears securities and empties the grid, then
                // returns without a request.
                if (value == null || value.Count <= 0)
                {
                    PushStop(); //不再更新数据
                    securities = null;
                    empty_security_grid();
                    return;
                }

                data_grid.UnselectAll();
                set_scrollbar_value(0);

                // Because stock_pool differs from both of the other pool blocks, this is true for
                // every block except stock_pool. For example, MultitrayStock_pool sets
                // is_first_requset and stock_pool leaves it alone.
                if (block != Blocks.stock_pool || _block == Blocks.MultitrayStock_pool || _block== Blocks.AchievementStock_pool)
                {
                    is_first_requset = true;//一个securitygrid来回切换期权时，需要重复查找默认值
                }

                if (is_quamevik_for_option)
                {
                    _isLocateQuamevikForOption = false;
                }

                // 修复 当模块内栏目为2时，切换标的不刷新数据的问题
                if (m_board_type == board_type.option_view_underlying)
                {
                    is_first_requset = false;
                    is_first_requset_selected_first = false;
                }
                request_securites();

            }
        }

        /// <summary>
        /// Same empty handling as local_securities, but it keeps the selection, scroll position and
        /// first-request flags as they are before requesting.
        /// </summary>
        public void OnlySetSecurities(ICollection<Security> reply_securities)
        {
            _local_securities = reply_securities as List<Security>;
            if (reply_securities == null || reply_securities.Count <= 0)
            {
                PushStop(); //不再更新数据
                securities = null;
                empty_security_grid();
                return;
            }
            request_securites();
        }
        #endregion
        #region ISecondCastGroup
        public WidgetGroup SecondCastGroup
        {
            get { return _SecondCastGroup; }
            set { _SecondCastGroup = value; }
        }
        #endregion
        #region IScollToSpecifyIndex
        public int index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }
        #endregion
        #region IMainAndFollow
        public Tuple<bool, bool> MainAndFollow
        {
            get
            {
                return _MainAndFollow;
            }
            set
            {
                _MainAndFollow = value;
            }
        }
        #endregion
        #region IChangeCodeNotify
        /// <summary>
        /// The getter is computed from visible_begin plus the portview size cast to short; the
        /// value stored by the setter is not read back. For example, visible_begin 40 with
        /// portview_size 20 returns 60.
        /// </summary>
        public int GetVisibleBegin
        {
            get
            {
                return visible_begin + (short)manager.portview_size;
            }

            set
            {
                _GetVisibleBegin = value;
            }
        }

        /// <summary>
        /// Built fresh on each read from the same shifted start, the total count and the current
        /// sort order and field. The setter's stored value does not affect what is returned.
        /// </summary>
        public SortArgs GetSortArgs
        {
            get
            {
                return new SortArgs(visible_begin + (short)manager.portview_size, total_count, sort_order_type, sort_field);
            }

            set
            {
                _GetSortArgs = value;
            }
        }
        #endregion
        #region quotation card table
        public RelatedQuotationDefinition[] CurrentHeadList
        {
            get { return head_list; }
        }
        #endregion

        #region update_header
        /// <summary>
        /// Favourites and non-strategy block-stock blocks reset headers through the link-table
        /// path, and only in the draggable list; elsewhere such blocks leave the headers unchanged.
        /// Every other block goes back to rise_percentage descending.
        /// </summary>
        public void UpdateHeader(Block block)
        {
            if (block.Equals(Blocks.my_favourite) || (block.isBlockStockId && 
                !BlockStockManager.current.GetStragyBlockList().Any(q => q.id == block.id)))
            {
                if (weldalio_func == weldalio_function.dragable_list_display)
                {
                    // Passing zero as the old field makes the zero-field column show the fixed
                    // text, unless sort_field is itself zero.
                    update_headerByLinkTable(sort_field, SortOrder.descending, QuoteFields.zero);
                }
            }
            else
            {
                update_header(QuoteFields.rise_percentage, SortOrder.descending);
            }
        }
        #endregion

        #region 设置列表的表头

        /// <summary>
        /// Records the new sort field and order, then walks every column header, whose Tag holds
        /// its Field and whose Content is a TextBlock. The new field's header gets its display name
        /// plus ↓ for descending or ↑ otherwise. The old field's header goes back to plain text.
        /// Any exception is swallowed, so a header without that Tag or Content ends the loop
        /// partway and leaves earlier headers updated.
        /// </summary>
        public void update_header(QuoteField new_sort_field, SortOrder new_sort_order_type)
        {
            try
            {
                // Captured before the assignment because the loop needs both fields. Sorting
                // rise_percentage descending and then volume ascending arrows the volume column
                // and restores the rise_percentage column.
                var old_sort_field = sort_field;
                
                sort_field = new_sort_field;
                sort_order_type = new_sort_order_type;

                foreach (KeyValuePair<int, System.Windows.Controls.DataGridColumn> pair in _column_index)
                {
                    var dataGridColumnHeader = pair.Value.Header as DataGridColumnHeader;

                    Field field = dataGridColumnHeader.Tag as Field;

                    // The zero-field column is left alone in check-name blocks, and in jalsavan_hs_bk
                    // outside the quotation page unless the list is draggable, so that its text is
                    // not overwritten.
                    if (IsHasCheckNameBlock && field.Equals(QuoteFields.zero))
                    {
                        continue;
                    }
                    if (!is_in_quotation_page && _block.Equals(Blocks.jalsavan_hs_bk))
                    {
                        if (field.Equals(QuoteFields.zero) && weldalio_func != weldalio_function.dragable_list_display)
                        {
                            continue;
                        }
                    }

                    var textBlock = dataGridColumnHeader.Content as TextBlock;

                    if (field.Equals(new_sort_field))
                    {
                        // The zero field never gets an arrow or becomes sort_column_header, so
                        // choosing it only clears the old column's arrow.
                        if (!new_sort_field.Equals(QuoteFields.zero))
                        {
                            textBlock.Text = new_sort_field.GetFieldDisplayName() + (new_sort_order_type == SortOrder.descending ? "↓" : "↑");
                            sort_column_header = dataGridColumnHeader;
                        }
                    }

                    if (field.Equals(old_sort_field))
                    {
                        // Re-sorting the same field with the other order only flips the arrow; the
                        // old-field branch would otherwise overwrite it with the bare name.
                        if (old_sort_field != new_sort_field)
                        {
                            // A display name containing 股票分类标记 is shown as a single space instead
                            // of its name.
                            textBlock.Text = old_sort_field.GetFieldDisplayName().Contains("股票分类标记") ? " " : old_sort_field.GetFieldDisplayName();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// 设置关联表表头
        /// </summary>
        /// <param name="new_sort_field"></param>
        /// <param name="new_sort_order_type"></param>
        /// <param name="OldField"></param>
        public void update_headerByLinkTable(Field new_sort_field, SortOrder new_sort_order_type,Field OldField)
        {
            // Unlike update_header, the old field comes from the caller and sort_field is not
            // changed; only the order and header texts are. No exception handling here, so a
            // malformed header throws to the caller.
            var old_sort_field = OldField;
            sort_order_type = new_sort_order_type;
            //当unsubscribe 会调用update_header，恢复原来的排序。这个判断意义在于确定是否是否修改了排序类型
            if (new_sort_field == QuoteFields.zero)
            {
                // A zero new field means no column is arrowed, so the stored sort header is
                // dropped.
                sort_column_header = null;
            }
            foreach (KeyValuePair<int, System.Windows.Controls.DataGridColumn> pair in _column_index)
            {
                var dataGridColumnHeader = pair.Value.Header as DataGridColumnHeader;

                Field field = dataGridColumnHeader.Tag as Field;

                var textBlock = dataGridColumnHeader.Content as TextBlock;

                if (field.Equals(new_sort_field))
                {
                    if (!new_sort_field.Equals(QuoteFields.zero))
                    {
                        textBlock.Text = new_sort_field.GetFieldDisplayName() + (new_sort_order_type == SortOrder.descending ? "↓" : "↑");
                        sort_column_header = dataGridColumnHeader;
                    }
                }

                if (field.Equals(old_sort_field))
                {
                    if (old_sort_field != new_sort_field)
                    {
                        // When the zero field is the old field, its header gets the fixed text
                        // instead of its display name, matching what the block setter shows in the
                        // draggable list.
                        if (old_sort_field == QuoteFields.zero)
                        {
                            textBlock.Text = "恢复";
                        }
                        else
                        {
                            textBlock.Text = old_sort_field.GetFieldDisplayName().Contains("股票分类标记") ? " " : old_sort_field.GetFieldDisplayName();
                        }
                    }
                }
            }
        }

        #endregion
    }
}
