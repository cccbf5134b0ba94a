/*
 * Implements the interface members through which other code points this quote grid at a block, a
 * single security or a caller-supplied list of securities, and reacts to changes in those sources.
 * The setters for block, Security and local_securities reset selection, scroll position and follow
 * state, and then call request_securites, but only while the widget is visible. Event
 * subscriptions for self-stock, block-stock and compare-data changes are attached and detached
 * from those setters and from StartDataFeed and StopDataFeed. The header methods mark the sort
 * column with an arrow. set_list_head picks a default sort and frozen-column layout per block and
 * then calls CreateCloumns, which turns the current board type's definitions into the field list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System;
using Weldalio.Core;
using System.Linq;
using System.Collections;
using Weldalio.UI;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Misc;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using Weldalio.Sdk.Controls;
using System.Data;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets.B2B
{
    public partial class IntradeGridWidget :
        Widget,
        ISecuritiesSettable,
        IFieldsSettable,
        ISecurityCastable,
        IBlockSettable,
        ISecuritySettable,
        ISpecialTemp,
        ISecurityGridConfigurable,
        IMarketSupportable,
        IFunctionSettable,
        ILocalSecuritiesSettable,
        IIntradeBoardTypeSettable,
        IBelongsLocation,
        IConstituentStock,
        IGridConf,
        ISecondCastGroup,
        IIndexSettable,
        IScollToSpecifyIndex,
        IMainAndFollow,
        ISetStockPoolDataSettable,
        IShanghaiFuturesGettabe,
        IWeekEventLanguage,
        IIntradeLocalDataSettable,
        ISecuritiesChangedable,
        IGotoMainWindow,
        IFrozenColumnCountSettable,
        ILocalDataChanged,
        IIntradeQueryCountSettable,
        ISecurityGridVScrollPositionChanged,
        IIntradeGridMenuItems,
        IIntradeRequestFields,
        ISecurityGridConfig,
        ISetSecurityGridUI,
        IIntradeGridMouseEvents
    {
        #region ISecuritySettable
        /// <summary>
        /// The setter always stores the value first, so StartDataFeed can replay it later with
        /// Security = _security. A reload happens only when the grid is visible and shows the
        /// industry_type block or is_option_second is set.
        /// </summary>
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;
                if (!IsVisible)
                {
                    return;
                }

                if (_block == Blocks.industry_type || is_option_second)
                {
                    // A null support_markets accepts every market. Otherwise a security whose
                    // market is missing from the list is stored but causes no reload.
                    if (support_markets != null && support_markets.IndexOf(value.Market) < 0)
                    {
                        return;
                    }
                    // Before the reload, the follow code is cleared, the selection is dropped and
                    // the scroll bar goes back to the top, so the new list opens at its first row
                    // with is_first_requset set.
                    is_first_requset = true;
                    followcode = Security.BadSecurity;
                    data_grid.UnselectAll();
                    set_scrollbar_value(0, true);
                    request_securites();
                }
            }
        }
        #endregion ISecuritySettable

        #region ISecurityGridConfigurable

        /// <summary>
        /// Subscribing or unsubscribing happens only when the flag actually changes, so repeated
        /// true assignments cannot attach SelfStockChanged more than once through this property.
        /// </summary>
        public bool EnableBindSelfStockChangedHandle
        {
            get { return _EnableBindSelfStockChangedHandle; }
            set
            {
               
                if (_EnableBindSelfStockChangedHandle != value)
                {
                    _EnableBindSelfStockChangedHandle = value;
                    if (_EnableBindSelfStockChangedHandle)
                        SelfStock.SelfStockChanged += SelfStockChanged;
                    else
                        SelfStock.SelfStockChanged -= SelfStockChanged;
                }
            }
        }
        /// <summary>
        /// The flag changes only for a self or strategy block that BlockStockManager still lists.
        /// For any other block the assignment is ignored and the flag keeps its old value. The
        /// block setter assigns false before it replaces _block, so that check tests the block
        /// being left.
        /// </summary>
        public bool EnableBindBlockStockChangedHandle
        {
            get { return _EnableBindBlockStockChangedHandle; }
            set
            {
               
                if (_EnableBindBlockStockChangedHandle != value)
                {
                    if (this.block.IsSelfBlockOrStrategyBlock())
                    {
                        if (BlockStockManager.current.GetBlockList().FirstOrDefault(a => a.id.Equals(this.block.id)) == null)
                        {
                            return;
                        }
                        _EnableBindBlockStockChangedHandle = value;
                        if (_EnableBindBlockStockChangedHandle)
                            BlockStockManager.current.RegistorBlockSecurities(BloclStockChanged);
                        else
                            BlockStockManager.current.UnregistorBlockSecurities(BloclStockChanged);
                    }

                }
            }
        }
        
       
        /// <summary>
        /// Reloads the list when the grid is visible, or even while hidden if it shows
        /// my_favourite. Call and put option grids never reload from this event.
        /// </summary>
        private void SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            if (IsVisible || block.Equals(Blocks.my_favourite))
            {
                if (!is_calloption && !is_putoption)
                {
                    request_securites();
                }
            }
        }
        /// <summary>
        /// Only BlockSecuritiesChangedReplyData replies whose blockid matches the current block
        /// trigger a reload. Other reply types and other blocks are ignored.
        /// </summary>
        private void BloclStockChanged(ReplyData e)
        {
            BlockSecuritiesChangedReplyData args = e as BlockSecuritiesChangedReplyData;
            if (args != null)
            {
                if (block.id.Equals(args.blockid))
                {
                    // The check-table state is cleared before the request, so the reload rebuilds
                    // it for the changed membership.
                    isHasCheckTable = false;
                    request_securites();
                }
            }
        }
        /// <summary>
        /// A one-shot flag that the block setter consumes: it applies the default rise-percentage
        /// sort for A-share blocks and then turns it off.
        /// </summary>
        public bool is_sort_default_header { get; set; }
        #endregion ISecurityGridConfigurable

        #region IBlockSettable
        /// <summary>
        /// Order matters here. The push stops first, and block-stock tracking is unbound while
        /// _block is still the old block. Only after the new block is stored are handlers re-bound
        /// for it. A hidden grid stores the block and subscriptions but hides its scroll bar and
        /// requests nothing.
        /// </summary>
        public Block block
        {
            get
            {
                return _block;
            }
            set
            {
                PushStop();
                // Position and selection reset only on a real change. Reassigning the same block
                // keeps the user's scroll position and current row.
                if (!_block.Equals(value))
                {
                    _securities?.Clear();
                    data_grid.SelectedIndex = 0;
                    followcode = Security.BadSecurity;
                    set_scrollbar_value(0, true);
                }
                if (!_block.Equals(value))
                {
                    followcode = Security.BadSecurity;
                }
                if (IsVisible)
                {
                    this.EnableBindBlockStockChangedHandle = false;
                }
                _block = value;
                // The compare-data handler is removed unconditionally and re-added only for a
                // visible china_hongkong_compare block, so this setter leaves at most one such
                // subscription from itself.
                china_hongkong_compare_data.instance.receive_data_changed -= china_hongkong_compare_data_changed;
                if (_block == Blocks.china_hongkong_compare && IsVisible)
                {
                    china_hongkong_compare_data.instance.receive_data_changed += china_hongkong_compare_data_changed;
                }
                // Column layout is built only once, while head_list is still null. Later block
                // changes keep the existing header scheme unless set_list_head or
                // SetFavoriteBoardType is called again.
                if (head_list == null && !value.IsBad)
                {
                    set_list_head(value);
                }
                if (this.IsHasCheckNameBlock && IsVisible)
                {
                    this.EnableBindSelfStockChangedHandle = true;
                }
                if (block.IsSelfBlockOrStrategyBlock() && IsVisible)
                {
                    this.EnableBindBlockStockChangedHandle = true;
                }

                if (this.IsHasCheckNameBlock)
                {
                    cache.IsHasCheckNameBlock = true;
                }
                if (!IsVisible)
                {
                    set_scroll_bar_visibility(false);
                    return;
                }

                // For example, if the flag is set and the new block is sh_a, the header switches
                // to rise_percentage descending before the request. For any other block the flag
                // is simply cleared.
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
        #endregion IBlockSettable

        #region IFunctionSettable
        public bool is_special_grid { get; set; }
        public bool is_new_row_height_rull { get; set; }
        #endregion IFunctionSettable

        #region ISecuritiesSettable
        public bool IsgotoMainWindow
        {
            get
            {
                return _IsgotoMainWindow;
            }
            set
            {
                _IsgotoMainWindow = value;
            }
        }
        /// <summary>
        /// True for my_favourite, my_recent and self or strategy blocks, but false for any block
        /// whose id appears in the strategy block list. In practice this means self blocks qualify
        /// and strategy blocks do not.
        /// </summary>
        public bool IsHasCheckNameBlock
        {
            get { return (_block == Blocks.my_favourite ||
                _block.IsSelfBlockOrStrategyBlock() || _block == Blocks.my_recent) && !BlockStockManager.current.GetStragyBlockList().Any(q => q.id.Equals(this.block.id)); }
        }
        /// <summary>
        /// Groups the pool-style and market-view blocks, compared with Equals against each listed
        /// Blocks entry.
        /// </summary>
        public bool IsStockPool
        {
            get
            {
                return _block.Equals(Blocks.AchievementStock_pool) ||
                    _block.Equals(Blocks.MultitrayStock_pool) ||
                    _block.Equals(Blocks.stock_pool) ||
                    _block.Equals(Blocks.ai_similiarty_type) || 
                    _block.Equals(Blocks.ai_similarty_belong_block_type) ||
                    _block.Equals(Blocks.SecondaryStockPool) ||
                    _block.Equals(Blocks.UnlistedStockPool)
                    || _block.Equals(Blocks.MarketView_ZTGG)
                    || _block.Equals(Blocks.MarketView_ZBGG)
                    || _block.Equals(Blocks.full_screen_type_history_highest)
                     || _block.Equals(Blocks.full_screen_type_lgt)
                     || _block.Equals(Blocks.full_screen_type_zc);
            }

        }
        #endregion ISecuritiesSettable

        #region IMarketSupportable
        public List<Market> support_markets { get; set; }
        #endregion IMarketSupportable

        #region ILocalSecuritiesSettable
        /// <summary>
        /// The backing field keeps the value only when it is a List&lt;Security&gt;; other
        /// collection types leave it null. A null or empty value stops the push and empties the
        /// grid without sending any request.
        /// </summary>
        public ICollection<Security> local_securities
        {
            get { return _local_securities; }
            set
            {
                _local_securities = value as List<Security>;
                if (value == null || value.Count <= 0)
                {
                    PushStop();
                    securities = null;
                    empty_security_grid();
                    return;
                }
                data_grid.UnselectAll();
                set_scrollbar_value(0, true);
                is_first_requset = true;
                // Clearing the locate flag lets an option grid locate its row again for the new
                // list.
                if (is_quamevik_for_option)
                {
                    _isLocateQuamevikForOption = false;
                }
                request_securites();
            }
        }
        /// <summary>
        /// Unlike the local_securities setter, this keeps the selection and scroll position.
        /// Dispatcher.Invoke runs the body synchronously on the UI thread, so the caller waits
        /// until the grid is emptied or the request is issued.
        /// </summary>
        public void OnlySetSecurities(ICollection<Security> reply_securities)
        {
            _local_securities = reply_securities as List<Security>;
            this.Dispatcher.Invoke(() =>
            {
                if (reply_securities == null || reply_securities.Count <= 0)
                {
                    PushStop();
                    securities = null;
                    empty_security_grid();
                    return;
                }
                request_securites();
            });
        }
        #endregion ILocalSecuritiesSettable
        #region ISecondCastGroup
        public WidgetGroup SecondCastGroup
        {
            get
            {
                return _SecondCastGroup;
            }
            set
            {
                _SecondCastGroup = value;
            }
        }
        #endregion ISecondCastGroup
        #region IIndexSettable
        public int Index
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
        #endregion IIndexSettable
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
        #endregion IMainAndFollow
        #region ISendAllLeftCountSettable
        /// <summary>
        /// The getter returns the index just past the visible window, not its start. For example,
        /// visible_begin 20 with portview_size 15 gives 35. The setter only writes its own backing
        /// field.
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
        /// Builds a fresh SortArgs on each read, with the past-the-window index (visible_begin plus
        /// portview_size) and total_count as the first two arguments. The setter does not affect
        /// what the getter returns.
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
        #endregion ISendAllLeftCountSettable

        #region IGetterCacheSecturities

        /// <summary>
        /// Unlike GetSortArgs, this passes the visible window itself: start visible_begin and
        /// portview_size rows, with the current sort order and field.
        /// </summary>
        public SortArgs RealSortArgs
        {
            get
            {
                return new SortArgs(visible_begin, (short)manager.portview_size, sort_order_type, sort_field);
            }
        }
        #endregion IGetterCacheSecturities

        #region IIntradeGridHeadGettable

        public RelatedQuotationDefinition[] CurrentHeadList
        {
            get { return head_list; }
        }

        /// <summary>
        /// Favourites and self blocks keep their own header. Every other block resets to
        /// rise_percentage descending.
        /// </summary>
        public void UpdateHeader(Block block)
        {
            if (!block.Equals(Blocks.my_favourite) && !block.IsSelfBlock())
            {
                update_header(QuoteFields.rise_percentage, SortOrder.descending);
            }
        }

        #endregion IIntradeGridHeadGettable

        #region IIntradeGridHeadSettable
        /// <summary>
        /// The header Tag holds each column's Field. The new sort column gets its display name plus
        /// ↓ or ↑ and becomes sort_column_header. The previous sort column gets its plain name
        /// back. For example, moving from rise_percentage to full_code descending shows full_code
        /// with ↓ and rise_percentage without an arrow.
        /// </summary>
        public void update_header(QuoteField new_sort_field, SortOrder new_sort_order_type)
        {
            // Any exception ends the loop silently. sort_field and sort_order_type are already
            // changed at that point, so some headers may keep stale text.
            try
            {
                Field old_sort_field = sort_field;

                sort_field = new_sort_field;
                sort_order_type = new_sort_order_type;
                foreach (KeyValuePair<int, DataGridColumn> dataGridColumnKeyValuePair in _column_index)
                {
                    DataGridColumnHeader header = dataGridColumnKeyValuePair.Value.Header as DataGridColumnHeader;

                    Field field = header.Tag as Field;

                    // On check-name blocks the zero-field column is skipped, so its header text is
                    // never rewritten.
                    if (IsHasCheckNameBlock && field.Equals(QuoteFields.zero))
                    {
                        continue;
                    }
                    if (field.Equals(new_sort_field) && !new_sort_field.Equals(QuoteFields.zero))
                    {
                        (header.Content as TextBlock).Text = new_sort_field.GetFieldDisplayName() + (new_sort_order_type == SortOrder.descending ? "↓" : "↑");
                        sort_column_header = header;
                    }

                    // When the same field is chosen again, only the arrow above is rewritten, for
                    // example ↑ to ↓. Old headers whose display name contains the 股票分类标记 text are
                    // shown as a single space instead of their name.
                    if (field.Equals(old_sort_field) && old_sort_field != new_sort_field)
                    {
                        (header.Content as TextBlock).Text =
                            old_sort_field.GetFieldDisplayName().Contains("股票分类标记") ? " " : old_sort_field.GetFieldDisplayName();
                    }


                }
            }
            catch (Exception)
            {
                return;
            }

        }
        /// <summary>
        /// Same logic as update_header, but it accepts any Field, not only a QuoteField, and it
        /// restores the old column's text before marking the new one.
        /// </summary>
        public void update_header2(Field new_sort_field, SortOrder new_sort_order_type)
        {
            try
            {
                Field old_sort_field = sort_field;

                sort_field = new_sort_field;
                sort_order_type = new_sort_order_type;
                foreach (KeyValuePair<int, DataGridColumn> dataGridColumnKeyValuePair in _column_index)
                {
                    DataGridColumnHeader header = dataGridColumnKeyValuePair.Value.Header as DataGridColumnHeader;

                    Field field = header.Tag as Field;

                    if (IsHasCheckNameBlock && field.Equals(QuoteFields.zero))
                    {
                        continue;
                    }

                    if (field.Equals(old_sort_field) && old_sort_field != new_sort_field)
                    {
                        (header.Content as TextBlock).Text =
                            old_sort_field.GetFieldDisplayName().Contains("股票分类标记") ? " " : old_sort_field.GetFieldDisplayName();
                    }
                    if (field.Equals(new_sort_field) && !new_sort_field.Equals(QuoteFields.zero))
                    {
                        (header.Content as TextBlock).Text = new_sort_field.GetFieldDisplayName() + (new_sort_order_type == SortOrder.descending ? "↓" : "↑");
                        sort_column_header = header;
                    }
                }
            }
            catch (Exception)
            {
                return;
            }

        }
        /// <summary>
        /// The previous field comes from the caller instead of sort_field, and sort_field itself is
        /// left unchanged. There is no try/catch here, so exceptions reach the caller. A zero new
        /// field clears sort_column_header, so no column stays marked.
        /// </summary>
        public void update_headerByLinkTable(Field new_sort_field, SortOrder new_sort_order_type, Field OldField)
        {
            Field old_sort_field = OldField;
            sort_order_type = new_sort_order_type;
            if (new_sort_field == QuoteFields.zero)
            {
                sort_column_header = null;
            }
            foreach (KeyValuePair<int, DataGridColumn> dataGridColumnKeyValuePair in _column_index)
            {
                DataGridColumnHeader header = dataGridColumnKeyValuePair.Value.Header as DataGridColumnHeader;

                Field field = header.Tag as Field;

                if (field.Equals(new_sort_field) && !new_sort_field.Equals(QuoteFields.zero))
                {
                    (header.Content as TextBlock).Text = new_sort_field.GetFieldDisplayName() + (new_sort_order_type == SortOrder.descending ? "↓" : "↑");
                    sort_column_header = header;
                }
                if (field.Equals(old_sort_field) && old_sort_field != new_sort_field)
                {
                    // Leaving the zero sort puts the fixed text "恢复" on the zero-field column
                    // instead of a field name.
                    if (old_sort_field == QuoteFields.zero)
                    {
                        (header.Content as TextBlock).Text = "恢复";
                    }
                    else
                    {
                        (header.Content as TextBlock).Text =
                            old_sort_field.GetFieldDisplayName().Contains("股票分类标记") ? " " : old_sort_field.GetFieldDisplayName();
                    }
                }
            }
        }
        #endregion IIntradeGridHeadSettable

        #region IIntradeDataFeed
        /// <summary>
        /// These three events are raised after the grid's own start, stop and market-change
        /// handling has run.
        /// </summary>
        public event Action StartDataFeedDelegate;
        public event Action StopDataFeedDelegate;
        public event Action<string> MarketChangedDelegate;
        /// <summary>
        /// The cache is stopped before anything else. For industry_type, replaying the Security
        /// setter does the reload and the method returns early, so StartDataFeedDelegate is not
        /// raised for that block.
        /// </summary>
        public override void StartDataFeed()
        {
            cache.StopData();
            if (_block == Blocks.industry_type)
            {
                Security = _security;
                return;
            }
            if (_block.Equals(Blocks.my_favourite))
            {
                // These subscriptions are removed in StopDataFeed, whatever the block is by then.
                SelfStockManager.instance.self_stock_changed += self_stock_changed;
                ini_file.self_stock_changed += self_stock_changed;
             
            }
            if (_block == Blocks.china_hongkong_compare)
            {
                // Removing before adding keeps the compare-data handler from being attached twice
                // when the block setter has already subscribed it.
                china_hongkong_compare_data.instance.receive_data_changed -= china_hongkong_compare_data_changed;
                china_hongkong_compare_data.instance.receive_data_changed += china_hongkong_compare_data_changed;
            }
            request_securites();
            if (StartDataFeedDelegate != null)
            {
                StartDataFeedDelegate();
            }
        }
        private void china_hongkong_compare_data_changed(object sender, stocklist_changed_args e)
        {
            request_securites();
        }
        /// <summary>
        /// Refreshes only the name column of rows whose security, as a string, is listed in the
        /// event's codes. Row positions are assumed to match the order of securities. For example,
        /// with securities [A, B, C] and codes containing B, only row 1 is updated.
        /// </summary>
        public void self_stock_changed(object sender, EventArgs e)
        {
            SelfStockChangedArgs arg = e as SelfStockChangedArgs;
            List<Field> filds = new List<Field>() { QuoteFields.security_name};
            int row_index = 0;
            List<Security> security_list = securities?.ToList();
            if (security_list == null) return;
            foreach (Security item in security_list)
            {
                // Once the row index passes the table size it stops advancing, so every remaining
                // security is skipped.
                if (row_index >= data_table.Rows.Count)
                {
                    continue;
                }
                if (!arg.codes.Contains(item.ToString()))
                {
                    row_index++;
                    continue;
                }
                DataRow row = data_table.Rows[row_index];
                row.BeginEdit();
                try
                {
                    // A failure to reset the check-name data is logged, and the row is still
                    // rewritten and closed with EndEdit.
                    cache.reset_check_name_data(item);
                }
                catch (Exception error)
                {
                    Logger.Error("error:"+error.Message, true);
                }
              
                UpdateTableRow(item, row, data_table.fields, filds,false);
                row_index++;
                row.EndEdit();
            }

        }

        /// <summary>
        /// Clearing _timer, stopping the cache and the push, and removing all three change handlers
        /// happen before StopDataFeedDelegate runs.
        /// </summary>
        public override void StopDataFeed()
        {
            _timer = null;
            cache.StopData();
            PushStop();
            SelfStockManager.instance.self_stock_changed -= self_stock_changed;
            ini_file.self_stock_changed -= self_stock_changed;
            china_hongkong_compare_data.instance.receive_data_changed -= china_hongkong_compare_data_changed;
            if (StopDataFeedDelegate != null)
            {
                StopDataFeedDelegate();
            }
        }

        /// <summary>
        /// Option grids (quamevik, call and put) ignore market switches entirely. For all other
        /// grids the base restart runs before listeners are told the new market.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (is_quamevik_for_option)
            {
                return;
            }
            if (is_calloption || is_putoption)
            {
                return;
            }
            base.RestartDataFeed();
            if (MarketChangedDelegate != null)
            {
                MarketChangedDelegate(market);
            }
        }
        #endregion IIntradeDataFeed

        #region ISetStockPoolDataSettable
        /// <summary>
        /// IsHasCheckNameBlock reads _block, not id. The block setter stores _block before calling
        /// this, so the two agree there. Branches that do not touch sort_field keep its previous
        /// value.
        /// </summary>
        public void set_list_head(Block id)
        {
            if (IsHasCheckNameBlock)
            {
                sort_field = QuoteFields.zero;
                defaultFiled = QuoteFields.zero;
            }
            else if (id.IsSelfBlockOrStrategyBlock())
            {
                // Self and strategy blocks take their column scheme from the favourite board type,
                // and CreateCloumns below reads it.
                m_b2b_board_type = list_head_scheme_manager.instance.get_favorite_type();
                sort_field = QuoteFields.zero;
                defaultFiled = QuoteFields.zero;
            }
            else if (id == Blocks.local_securities)
            {

                // For local securities, the mode flags are tested in this order and only the first
                // one that is set applies.
                if (is_auto_set_head_list)
                {
                    sort_field = QuoteFields.full_code;
                    sort_order_type = SortOrder.ascending;
                }
                else if (is_futures_stock_link)
                {
                    sort_order_type = SortOrder.ascending;
                    sort_field = QuoteFields.full_code;
                }
                else if (is_MainContractorKind)
                {
                    sort_field = QuoteFields.zero;
                }
                else if (is_quamevik_for_option)
                {
                    sort_order_type = SortOrder.ascending;
                    sort_field = QuoteFields.full_code;
                }
                else if (is_calloption)
                {
                    // Call and put option grids fix their sort on exercise price ascending, freeze
                    // no columns and lock sorting, resizing and reordering.
                    sort_order_type = SortOrder.ascending;
                    sort_field = QuoteFields.option_exercise_price;
                    data_grid.FrozenColumnCount = 0;
                    frozencolumncount = 0;
                    data_grid.CanUserSortColumns = false;
                    data_grid.CanUserResizeColumns = false;
                    data_grid.CanUserReorderColumns = false;
                }
                else if (is_putoption)
                {
                    sort_order_type = SortOrder.ascending;
                    sort_field = QuoteFields.option_exercise_price;
                    data_grid.FrozenColumnCount = 0;
                    frozencolumncount = 0;
                    data_grid.CanUserSortColumns = false;
                    data_grid.CanUserResizeColumns = false;
                    data_grid.CanUserReorderColumns = false;
                    // The put grid also gets a copy of the theme cell style with focus disabled,
                    // so its cells cannot take keyboard focus.
                    Style style = Theme.MakeCellStyleCopy();
                    style.Setters.Add(new Setter() { Property = DataGridCell.FocusableProperty, Value = false });
                    data_grid.CellStyle = style;
                }
                else if (is_optionexeprice)
                {
                    sort_order_type = SortOrder.ascending;
                    data_grid.FrozenColumnCount = 0;
                    frozencolumncount = 0;
                    data_grid.CanUserSortColumns = false;
                    data_grid.CanUserResizeColumns = false;
                    data_grid.CanUserReorderColumns = false;
                    // The exercise-price grid ignores all mouse input.
                    data_grid.IsHitTestVisible = false;
                }
            }
            else if (id == Blocks.shang_futures || id == Blocks.da_shang_futures || id == Blocks.zheng_shang_futures)
            {
                sort_order_type = SortOrder.ascending;
                sort_field = QuoteFields.full_code;
            }
            else if (id.TotalilyEquals(Blocks.basic_foregin_exchange))
            {
                sort_field = QuoteFields.full_code;
                sort_order_type = SortOrder.ascending;
            }
            else if (id == Blocks.important_index)
            {
                sort_field = is_special_grid ? QuoteFields.rise_percentage : QuoteFields.full_code;
                sort_order_type = is_special_grid ? SortOrder.descending : SortOrder.ascending;
            }
            else if (id == Blocks.china_hongkong_compare)
            {
                // The compare-data handler is attached by the block setter and StartDataFeed.
            }
            else if (id == Blocks.full_screen_type_lgt)
            {
                sort_field = QuoteFields.zero;
            }
            else if (id == new Block(52820, "融资融券"))
            {
                sort_field = QuoteFields.zero;
            }
            else if (id == Blocks.my_recent)
            {
                sort_field = QuoteFields.zero;
            }
            else if (id == Blocks.shang_night || id == Blocks.da_shang_night || id == Blocks.zheng_shang_night)
            {
                sort_order_type = SortOrder.ascending;
                sort_field = QuoteFields.full_code;
            }
            else if (id == Blocks.index_futures || id == Blocks.country_futures)
            {
                sort_field = QuoteFields.full_code;
                sort_order_type = SortOrder.ascending;
            }
            else if (id == Blocks.GolbalAsia || id == Blocks.GolbalBigChina || id == Blocks.GolbalEurope || id.TotalilyEquals(Blocks.GolbalExrate) || id == Blocks.GolbalShangping || id == Blocks.GolbalUsa)
            {
                sort_field = QuoteFields.full_code;
                sort_order_type = SortOrder.ascending;
                // Global market lists freeze three columns and hide the horizontal scroll bar.
                data_grid.FrozenColumnCount = 3;
                frozencolumncount = 3;
                data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
            // This chain starts a new if, so it is evaluated for every id, including ones already
            // handled above.
            if (id == Blocks.UsaZGG || id == Blocks.famous_usa_stock || id == Blocks.UsaETF)
            {
                data_grid.FrozenColumnCount = 3;
                frozencolumncount = 3;
            }
            else if (id == Blocks.shanghai_gold_exchange)
            {
                sort_field = QuoteFields.full_code;
                sort_order_type = SortOrder.ascending;
            }
            else if (id == Blocks.MarketView_ZTGG)
            {
                data_grid.FrozenColumnCount = 3;
                frozencolumncount = 3;
            }
            else if (id == Blocks.MarketView_ZBGG)
            {
                data_grid.FrozenColumnCount = 3;
                frozencolumncount = 3;
            }
            else if (id == Blocks.huigou_bonds)
            {
                sort_field = QuoteFields.full_code;
                sort_order_type = SortOrder.ascending;
            }
            else if (id == Blocks.hushen_bonds || id == Blocks.shangzheng_bonds || id == Blocks.shenzhen_bonds || id == Blocks.guo_bonds || id == Blocks.tie_bonds || id == Blocks.difang_bonds || id == Blocks.qiye_bonds || id == Blocks.kezhuan_bonds)
            {
                sort_field = QuoteFields.full_code;
                sort_order_type = SortOrder.ascending;
            }
            else if (id == Blocks.xiaogongmu_bonds)
            {
                sort_field = QuoteFields.full_code;
                sort_order_type = SortOrder.ascending;
            }
            else if (id == Blocks.today_focus_block || id == Blocks.recent_focus_block || id == Blocks.jgc)
            {
                sort_field = QuoteFields.rise_percentage;
                sort_order_type = SortOrder.descending;
                // Focus blocks freeze one column and hide both scroll bars, while defaulting to
                // rise_percentage descending.
                data_grid.FrozenColumnCount = 1;
                data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                frozencolumncount = 1;
                scroll_bar.Visibility = Visibility.Collapsed;
            }
            else if (id == Blocks.sh_sz_close_fund || id == Blocks.sh_close_fund || id == Blocks.sz_close_fund || id == Blocks.lofs_fund || id == Blocks.t_zero_fund || id == Blocks.etf_fund || id == Blocks.LGTETF || id == Blocks.LGTXTJJ || id == Blocks.classification_fund)
            {
                sort_field = QuoteFields.rise_percentage;
                sort_order_type = SortOrder.descending;
            }
            else if (id == Blocks.ai_similiarty_type)
            {
                sort_order_type = SortOrder.descending;
                sort_field = QuoteFields.AI_Similiarty;
            }
            // Columns are rebuilt on every call from whatever board type is current, which only
            // the self and strategy branch changes here.
            CreateCloumns();
        }
        #endregion ISetStockPoolDataSettable
        #region IIntradeBoardTypeSettable
        /// <summary>
        /// Switching the board type drops the sort to the zero field and rebuilds the field list
        /// from the new scheme.
        /// </summary>
        public void SetFavoriteBoardType(intrade_board_type type)
        {
            m_b2b_board_type = type;
            sort_field = QuoteFields.zero;
            defaultFiled = QuoteFields.zero;
            CreateCloumns();
        }
        #endregion IIntradeBoardTypeSettable
        /// <summary>
        /// A null definition list leaves head_list and fields untouched. Otherwise fields follows
        /// the definition order, one entry per definition.
        /// </summary>
        private void CreateCloumns()
        {
            List<RelatedQuotationDefinition> defs = list_head_scheme_manager.instance.get_items_defs(m_b2b_board_type);
            if (defs == null) { return; }
            head_list = defs.ToArray();

            List<Field> filds = new List<Field>();

            foreach (RelatedQuotationDefinition h in head_list)
            {
                // No itext means a plain quote field built from the definition's id and name.
                // Otherwise an attached IwencaiField is reused, or one is built from the name and
                // itext.
                if (string.IsNullOrEmpty(h.itext))
                {
                    filds.Add(new QuoteField((uint)h.id, h.name));
                }
                else if (h.related_obj != null && h.related_obj is IwencaiField)
                {
                    filds.Add(h.related_obj as IwencaiField);
                }
                else
                {
                    filds.Add(IwencaiField.from_ui_text(h.name, h.itext));
                }
            }
            fields = filds;
        }
    }
}
