/*
 * Partial widget code that keeps a security grid in step with what it is told to show. Assigning a
 * security, block or local security list cancels the requestors and subscriptions it replaces,
 * resets selection and scroll, and calls request_securites. Assigning the function mode sets
 * one-way flags or attaches grid handlers. The header methods move the sort arrow between column
 * headers through _column_index. GetSelectBlock turns a block-server reply into a security list,
 * keeps only those also in reqList_current, and pushes them to the widget carried in the request's
 * user data.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using static Weldalio.Sdk.FrameworkInfoQuery;

namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget : Weldalio.Sdk.ModuleModel.Widget, ISecuritiesSettable, IFieldsSettable
        , ISecurityCastable, IBlockSettable, ISecuritySettable, Weldalio.Sdk.ModuleModel.ISpecialTemp
        , Weldalio.Sdk.Controls.ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable
        , IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig
        , ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe
    {
        #region 属性
        /// <summary>
        /// Stores every value, but only reloads while the widget is visible and the current block
        /// is industry_type.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set
            {
                _security = value;
                if (!this.IsVisible)
                {
                    return;
                }

                if (_block == Blocks.industry_type)
                {
                    // A null support_markets means no market filter. Otherwise a security whose
                    // market is not in the list is stored but triggers no reload.
                    if (support_markets != null && support_markets.IndexOf(value.market) < 0)
                    {
                        return;
                    }
                    // Marks the coming reply as a first request and clears selection and scroll,
                    // so the reloaded list starts at the top.
                    is_first_requset = true;
                    data_grid.UnselectAll();
                    set_scrollbar_value(0);
                    request_securites();
                }
            }
        }

        /// <summary>
        /// The old subscription and dpfx requestor are cancelled first, before any state changes,
        /// so nothing is still tied to the previous block when the new request goes out.
        /// </summary>
        public Block block
        {
            get { return _block; }
            set
            {
                //先取消订阅之前的数据
                if (this.data_subscriptor != null)
                {
                    this.data_subscriptor.Cancel();
                    this.data_subscriptor = null;
                }


                if (this.dpfx_requestor != null)
                {
                    this.dpfx_requestor.Cancel();
                    this.dpfx_requestor = null;
                }

                // Selection, scroll and followcode are reset only when the block really changes.
                // Reassigning the same block keeps the user's position.
                if (!_block.Equals(value))
                {
                    if (_securities != null)
                        _securities.Clear();
                    data_grid.SelectedIndex = 0;
                    followcode = Security.BadSecurity;
                    set_scrollbar_value(0);
                }

                if (!_block.Equals(value))
                {
                    followcode = Security.BadSecurity;
                }

                // The old _block has to stay in place until here, because the comparisons above
                // need it.
                _block = value;
                // The search label shows only for jalsavan_hs_bk, and only when the grid is
                // neither in the quotation page nor in quot_main mode.
                if (_block.Equals(Blocks.jalsavan_hs_bk) && !is_in_quotation_page && this.weldalio_func != weldalio_function.quot_main)
                {
                    this.lb_search.Visibility = Visibility.Visible;
                }
                else
                {

                    this.lb_search.Visibility = Visibility.Collapsed;
                }

                // The column head list is built once, from the first valid block. Later blocks
                // keep that head.
                if (this.head_list == null && !value.IsBad)
                {
                    this.set_list_head(value);
                }

                if (weldalio_func == weldalio_function.quot_main)
                {
                    if (this.name_restore_head_text != null)
                    {
                        // The restore header appears for favourites and for custom block-stock ids
                        // that are not strategy blocks. Its text is set to "恢复" only while a sort
                        // field other than zero is active.
                        if (_block.Equals(Blocks.my_favourite) || (_block.isBlockStockId && !(BlockStockManager.current.GetStragyBlockList().Any(q => q.id == _block.id))))
                        {
                            if (this.sort_field != QuoteField.zero)
                            {
                                this.name_restore_head_text.Text = "恢复";
                            }
                            this.name_restore_head_text.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.name_restore_head_text.Visibility = Visibility.Collapsed;
                        }
                    }
                }

                // The context menu is rebuilt on every block assignment except UnlistedStockPool.
                if (!value.Equals(Blocks.UnlistedStockPool))
                {
                    init_context_menu();
                }

                // This only ever raises the cache flag; nothing here lowers it when the block
                // changes.
                if (this.IsHasCheckNameBlock)
                {
                    cache.IsHasCheckNameBlock = true;
                }

                // An invisible grid keeps the new block but hides the scroll bar and sends no
                // request.
                if (!this.IsVisible)
                {
                    this.set_scroll_bar_visibility(false);
                    return;
                }

                // This is a one-shot default sort. The flag is cleared on the first visible
                // assignment whatever the block is, so the rise_percentage descending sort applies
                // only when that block is sh_sz_a, sh_a or sz_a.
                if (this.is_sort_default_header)
                {
                    if (_block == Blocks.sh_sz_a || _block == Blocks.sh_a || _block == Blocks.sz_a)
                    {
                        this.update_header(QuoteField.rise_percentage, sort_order.desc);
                    }
                    this.is_sort_default_header = false;
                }
                request_securites();
            }
        }

        
        

        public bool is_special_grid { get; set; }
        /// <summary>
        /// Read and cleared by the block setter, so it takes effect at most once per time it is
        /// set.
        /// </summary>
        public bool is_sort_default_header { get; set; }

        public bool IsMiniApp
        {
            get
            {
                return _is_mini_app;
            }
            set
            {
                _is_mini_app = value;
            }
        }

        /// <summary>
        /// True for favourites, recent items and block-stock ids, except under the SHGQ board type
        /// or when the block is one of the strategy blocks.
        /// </summary>
        public bool IsHasCheckNameBlock
        {
            get
            {
                if (_block.Equals(Blocks.my_favourite) || _block.isBlockStockId || _block.Equals(Blocks.my_recent))
                {
                    if (m_board_type != board_type.SHGQ)
                    {
                        return !(BlockStockManager.current.GetStragyBlockList().Any(q => q.id.Equals(this.block.id)));
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True for exactly seven pool-type blocks.
        /// </summary>
        public bool IsStockPool
        {
            get { return _block.Equals(Blocks.AchievementStock_pool) || _block.Equals(Blocks.MultitrayStock_pool) || _block.Equals(Blocks.stock_pool) || _block.Equals(Blocks.ai_similiarty_type)|| _block.Equals(Blocks.ai_similarty_belong_block_type) || _block.Equals(Blocks.SecondaryStockPool) || _block.Equals(Blocks.UnlistedStockPool); }
        }

        /// <summary>
        /// Used by the security setter as a market filter; null accepts every market.
        /// </summary>
        public List<Market> support_markets { get; set; }

        /// <summary>
        /// Each mode either raises its own flag or changes the grid. Flags are only ever set here,
        /// so switching to another mode keeps the earlier flags. The value is stored last.
        /// </summary>
        public weldalio_function weldalio_func
        {
            get { return _weldalio_func; }
            set
            {
                if (value == weldalio_function.hanyi_setting_select_mk)
                {
                    this.is_support_head_setting = true;
                }
                else if (value == weldalio_function.guanlian_quote)
                {
                    this.is_set_main_focus_control = true;
                }
                else if (value == weldalio_function.quot_main)
                {
                    this.is_set_main_focus_control = true;
                    this.data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
                else if(value == weldalio_function.Cast_topper_parent_layout)
                {
                    this.is_Cast_topper_parent_layout = true;
                }
                else if (value == weldalio_function.quot_secondary)
                {

                    this.is_set_secondary_focus_control = true;
                }
                else if (value == weldalio_function.quot_related)
                {
                    // Unlike most branches, this mode and quot_related_page_linkage turn a flag
                    // off rather than on.
                    this.is_first_requset_selected_first = false;
                }
                else if (value == weldalio_function.news)
                {
                    // Each assignment of the news mode adds one more LostFocus handler. The
                    // handler clears followcode and the selection whenever the grid loses focus.
                    this.data_grid.LostFocus += (sender, e) =>
                    {
                        this.followcode = Weldalio.Sdk.Security.BadSecurity;
                        this.data_grid.UnselectAll();
                    };
                }
                else if (value == weldalio_function.quot_icon)
                {
                    this.empty_security_grid();

                }
                else if (value == weldalio_function.risk_switch_page)
                {

                    this.is_auto_set_head_list = true;
                }
                else if (value == weldalio_function.px_stock_link)
                {
                    is_futures_stock_link = true;
                }
                else if (value == weldalio_function.second_futures_stock_link)
                {
                    is_second_futures_stock_link = true;
                }
                else if (value == weldalio_function.second_futures_dp_fx)
                {
                    is_second_futures_dp_fx = true;
                }
                else if (value == weldalio_function.main_link)
                {
                    is_main_contract = true;
                }
                else if (value == weldalio_function.quot_related_page_linkage)
                {
                    is_releted_page_linkage = false;
                }
                else if (value == weldalio_function.quot_FocusTopicReport)
                {
                    is_in_quotation_page = true;
                }
                else if (value == weldalio_function.industry_in_related)
                {
                    is_industry_in_quotion_page = true;
                }
                else if(value == weldalio_function.float_horizontal_scrollbar)
                {
                    is_float_horizontal_scrollbar = true;
                    this.data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
                else if (value == weldalio_function.futures_mutiples_page)
                {
                    is_futures_mutiples_page = true;
                }
                else if (value == weldalio_function.BlockCustomSorting)
                {
                    is_block_custom_sorting = true;
                }
                else if (value == weldalio_function.MarketCustomSorting)
                {
                    is_market_custom_sorting = true;
                }
                else if (value == weldalio_function.mini_trend_popup)
                {
                    is_show_mini_trend = true;
                    // Closing the popup also stops its timer, so leaving the grid does not leave a
                    // pending popup.
                    this.data_grid.MouseLeave += (_, __) =>
                    {
                        if (mini_trend_pop != null)
                        {
                            mini_trend_pop.IsOpen = false;
                            this.mini_trend_popup_timer.Stop();
                        }
                    };

                }
                else if (value == weldalio_function.grid_mini_app_model)
                {
                    // Stripes the rows by index. For example, row 3 is odd and gets
                    // datagrid.changeRowColor, while row 4 gets MiniApp.DataGrid.Row. Mouse enter
                    // switches a row to the hover brush, and mouse leave puts back that row's own
                    // stripe.
                    this.data_grid.LoadingRow += (sender, e) =>
                    {
                        int index = e.Row.GetIndex();

                        if (index % 2 == 1)
                        {
                            e.Row.SetBackgroundKey("datagrid.changeRowColor");
                            e.Row.MouseLeave += (sender2, e2) => { e.Row.SetBackgroundKey("datagrid.changeRowColor"); };
                        }
                        else if (index % 2 == 0)
                        {
                            e.Row.SetBackgroundKey("MiniApp.DataGrid.Row");
                            e.Row.MouseLeave += (sender2, e2) => { e.Row.SetBackgroundKey("MiniApp.DataGrid.Row"); };
                        }
                       e.Row.MouseEnter += (sender1, e1) => { e.Row.SetBackgroundKey("DataGridRow.MouseOver.Background"); };
                    };
                }
                _weldalio_func = value;
            }
        }

        /// <summary>
        /// Only a List&lt;Security&gt; is kept in the field; for any other collection type the cast
        /// gives null. The rest of the setter still tests the value that was passed in.
        /// </summary>
        public ICollection<Security> local_securities
        {
            get
            {
                return _local_securities;
            }
            set
            {
                _local_securities = value as List<Security>;

                // For null or an empty collection, all three requestors are cancelled, the
                // securities are cleared and the grid is emptied. No new request is made.
                if (value == null || value.Count <= 0)
                {
                    if (this.security_list_requestor != null)
                    {
                        this.security_list_requestor.Cancel();
                        this.security_list_requestor = null;
                    }

                    if (this.data_requestor != null)
                    {
                        this.data_requestor.Cancel();
                        this.data_requestor = null;
                    }

                    //先取消订阅之前的数据
                    if (this.data_subscriptor != null)
                    {
                        this.data_subscriptor.Cancel();
                        this.data_subscriptor = null;
                    }
                    this.securities = null;
                    this.empty_security_grid();
                    return;
                }
                data_grid.UnselectAll();
                set_scrollbar_value(0);
                // Block and _block are the same value here, so when the block is stock_pool the
                // other two tests are false. The flag is therefore raised for every block except
                // stock_pool.
                if (block != Blocks.stock_pool || _block == Blocks.MultitrayStock_pool || _block == Blocks.AchievementStock_pool)
                {
                    is_first_requset = true;
                }
                this.request_securites();
            }
        }

        
        


        public int index
        {
            get { return _index; }
            set { _index = value; }
        }

        public Tuple<bool, bool> MainAndFollow
        {
            get { return _MainAndFollow; }
            set { _MainAndFollow = value; }
        }



        /// <summary>
        /// Computed from live scroll state on each read. For example, visible_begin 20 with
        /// portview_size 30 gives 50, the index just past the visible window.
        /// </summary>
        public int GetVisibleBegin
        {
            get
            {
                return visible_begin + manager.portview_size;
            }
            set
            {
                _GetVisibleBegin = value;
            }
        }

        #endregion


        /// <summary>
        /// Built new on each read from the current window end, total_count, sort order and sort
        /// field.
        /// </summary>
        public Weldalio.Sdk.Misc.sort_args<Field> GetSortArgs
        {
            get
            {
                return new Weldalio.Sdk.Misc.sort_args<Field>(visible_begin + manager.portview_size, total_count, sort_order_type, sort_field);
            }
            set
            {
                _GetSortArgs = value;
            }
        }

        /// <summary>
        /// 如果视图列改变了，需要更改此表头
        /// </summary>
        /// <param name="block"></param>
        public void UpdateHeader(Block block)
        {
            // Ordinary blocks fall back to rise_percentage descending. Favourites and non-strategy
            // block-stock ids keep their current sort field, and only in quot_main mode. Passing
            // QuoteField.zero as the old field puts "恢复" on a column whose tag is zero, if there
            // is one.
            if (!block.Equals(Blocks.my_favourite)&&!(block.isBlockStockId && !(BlockStockManager.current.GetStragyBlockList().Any(q => q.id == block.id))))
            {
                this.update_header(QuoteField.rise_percentage, Weldalio.Sdk.Misc.sort_order.desc);

            }
            else
            {
                if (weldalio_func == weldalio_function.quot_main)
                {
                    update_headerByLinkTable(sort_field,  Weldalio.Sdk.Misc.sort_order.desc, QuoteField.zero);
                }
            }
        }


        /// <summary>
        /// Expects each column's Header to be a DataGridColumnHeader whose Tag is a Field and whose
        /// Content is a TextBlock. For example, moving from rise_percentage to volume descending
        /// gives the volume header its name plus "↓" and restores the rise header to its plain
        /// name.
        /// </summary>
        public void update_header(QuoteField new_sort_field, sort_order new_sort_order_type)
        {
            Field old_field = this.sort_field;
            this.sort_field = new_sort_field;
            this.sort_order_type = new_sort_order_type;
            foreach (var pair in this._column_index)
            {
                var header = pair.Value.Header as System.Windows.Controls.Primitives.DataGridColumnHeader;
                var column_field = header.Tag as Field;

                // A zero sort field draws no arrow, so the grid shows no sorted column.
                if ((column_field.Equals(new_sort_field) && !new_sort_field.Equals(QuoteField.zero)))
                {
                    (header.Content as System.Windows.Controls.TextBlock).Text = this.sort_field.UniqueName + (new_sort_order_type == sort_order.desc ? "↓" : "↑");
                    this.sort_column_header = header;
                }

                // The old column is restored only when the field really changed. Toggling the
                // order on the same column just swaps the arrow above. Names containing the
                // classification marker are blanked to a single space.
                if (column_field.Equals(old_field) && old_field != new_sort_field)
                {
                    (header.Content as System.Windows.Controls.TextBlock).Text = old_field.UniqueName.Contains("股票分类标记") ? " " : old_field.UniqueName;
                }
            }
        }


        /// <summary>
        /// 只针对 行情首页中的关联表专用方法
        /// </summary>
        public void update_headerByLinkTable(Field new_sort_field, sort_order new_sort_order_type,Field OldField)
        {
            // Unlike update_header, this leaves sort_field unchanged. It sets only the order and
            // the header text, and the caller supplies the old field.
            Field old_field = OldField;
            this.sort_order_type = new_sort_order_type;
            if (new_sort_field == QuoteField.zero)
            {
                this.sort_column_header = null;
            }
            foreach (var pair in this._column_index)
            {
                var header = pair.Value.Header as System.Windows.Controls.Primitives.DataGridColumnHeader;
                var column_field = header.Tag as Field;

                if ((column_field.Equals(new_sort_field) && !new_sort_field.Equals(QuoteField.zero)))
                {
                    (header.Content as System.Windows.Controls.TextBlock).Text = new_sort_field.UniqueName + (new_sort_order_type == sort_order.desc ? "↓" : "↑");
                    this.sort_column_header = header;
                }

                if (column_field.Equals(old_field) && old_field != new_sort_field)
                {
                    // A zero old field means the restore column, so its header reads "恢复" instead
                    // of a field name.
                    if (old_field == QuoteField.zero)
                    {
                        (header.Content as System.Windows.Controls.TextBlock).Text = "恢复";
                    }
                    else 
                    {
                        (header.Content as System.Windows.Controls.TextBlock).Text = old_field.UniqueName.Contains("股票分类标记") ? " " : old_field.UniqueName;
                    }
                    
                }
            }
        }




        /// <summary>
        /// Assigning the block runs each sibling's block setter, which cancels that sibling's data
        /// and requests it again. Only IGroupable widgets other than this one are changed.
        /// </summary>
        public void cast_block_id(Block block_id)
        {
            var users = Helpers.find_visual_Wiget_children<IBlockSettable>(this.ParentLayout);
            foreach (var user in users)
            {
                if (user is IGroupable && ((user as IGroupable) != this))
                {
                    user.block = block_id;
                }
            }
        }

        /// <summary>
        /// Runs as the reply handler for the related-block request. reqList_main is rebuilt from
        /// scratch on every reply.
        /// </summary>
        private void GetSelectBlock(Requestor select_req, ReplyData selectdata)
        {
            reqList_main.Clear();

            var BlockServerIndustyReplyData = selectdata as BlockServerIndustyReplyData;
            // Rows are separated by ';' and fields by ','. Rows that are empty or exactly "0,,,0"
            // are skipped.
            string[] blockRows = BlockServerIndustyReplyData._data.Split(new char[] { ';' });

            List<BlockTable> blockDataList = new List<BlockTable>();
            for (int i = 0; i < blockRows.Length; i++)
            {
                if (blockRows[i] != "0,,,0" && !string.IsNullOrEmpty(blockRows[i]))
                {
                    string[] blockInfoArray=blockRows[i].Split(new char[] { ',' }); ;                                    //获取一条板块数据 行情id0代码1指数代码2股票数量3                  
                    BlockTable blockInfo = new BlockTable();
                    // A row with an empty name is dropped. int.Parse throws if the count field is
                    // not numeric, and a row with fewer than four fields throws on indexing.
                    if (!string.IsNullOrEmpty(blockInfoArray[1]))
                    {
                        blockInfo.BlockId = blockInfoArray[0];
                        blockInfo.name = blockInfoArray[1].Trim();                        
                        blockInfo.IndexCode = blockInfoArray[2];
                        blockInfo.num = int.Parse(blockInfoArray[3]);               
                        blockDataList.Add(blockInfo);
                    }
                  
                }
            }

            foreach (var item in blockDataList)
            {
                string IndexCode = item.IndexCode;
                // Only index codes containing "URFI" become securities. The first four characters
                // are the market and the trimmed remainder is the code; for example, a
                // ten-character code gives a four-character market and a six-character code.
                if (IndexCode.Contains("URFI"))
                {
                    string market = IndexCode.Substring(0, 4);
                    string code =IndexCode.Substring(4).Trim();
                    reqList_main.Add(new Security(new Market(market), new Code(code)));
                }
            }

            // Keeps the securities in reqList_current that also appear in the reply, in
            // reqList_current order.
            reqList_same.Clear();
            foreach (var item in reqList_current)
            {
                if (reqList_main.Contains(item))
                {
                    reqList_same.Add(item);
                }
            }

            // With a match, the event gets 0 and the matches go, as a copy, to the
            // ILocalSecuritiesSettable stored as the request's user data. That runs its
            // local_securities setter and triggers its reload.
            if (reqList_same.Count > 0)
            {
               if (this.AiSimilartyCollapsedEvent != null)
                {
                    this.AiSimilartyCollapsedEvent(0);
                }

                (((select_req.request_args as Weldalio.Sdk.Quotes.BlockServerRequestReleatedBlockIdArgs).User_data) as ILocalSecuritiesSettable).local_securities = reqList_same.ToList();
            }
            // With no match, the event gets 1 and no securities are pushed, so the target keeps
            // its previous list.
            if (reqList_same.Count == 0)
            {
                if (this.AiSimilartyCollapsedEvent != null)
                {
                    this.AiSimilartyCollapsedEvent(1);
                }
            }
            // The requestor is handed to the GC timer in both cases, after the reply has been
            // used.
            Weldalio.Sdk.GC_Timer_Instance.GetInstance().AddNewRequest(select_req);
        }

        public WidgetGroup SecondCastGroup
        {
            get { return _SecondCastGroup; }
            set { _SecondCastGroup = value; }
        }

    }
}
