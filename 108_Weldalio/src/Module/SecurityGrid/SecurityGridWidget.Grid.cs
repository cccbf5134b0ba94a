/*
 * Configures a sortable security quote grid for the selected block and keeps its rows in step with
 * live events. set_list_head and SetFavoriteBoardType map a block id or favourite type to a board
 * type, sort field, sort order and frozen columns. They then build the column field list from the
 * list-head scheme, at once or through a polling timer when a cloud-started self-stock board must
 * wait for its layout. The data feed methods subscribe and unsubscribe self-stock change handlers,
 * which refresh security names in existing rows. Name labels found in the grid's visual tree are
 * cached by row index in SecurityNameLabelsDic, which alert notifications reuse. Resize spreads
 * widths over the columns, and scroll linkage replies either reset the sort header or load the
 * returned securities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Core;
using System.Windows.Interactivity;
using Weldalio.Sdk;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Data;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Module.SecurityGrid.Properties;
using static Weldalio.Sdk.NewProtocol;
using System.Runtime.CompilerServices;
using ReplyData = Weldalio.Sdk.ReplyData;

namespace Module.SecurityGrid
{
    /// <summary>
    /// 创建排序后的报价列表
    /// </summary>
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventListenerNode, IFutureProductSetable, ISendMessageToProcess
    {
        /// <summary>
        /// Picks the board type through several chains in sequence, so later chains override
        /// earlier ones. For example, famous_usa_stock first gets board_type.market in the else
        /// branch, then the UsaZGG/famous_usa_stock/UsaETF branch below replaces it with
        /// ChineseConcept and freezes 3 columns. The is_special_grid checks run last and override
        /// both. Column creation at the end always uses whatever m_board_type is left.
        /// </summary>
        public void set_list_head(Weldalio.Core.Block id)
        {
            // Blocks that carry a check-name marker are treated as favourites grids: the board
            // type comes from the scheme manager, or is fixed for the mini app.
            if (IsHasCheckNameBlock)
            {
                // The mini app shows a compact grid: one frozen column, no horizontal scrolling,
                // fixed row and column sizes, no side scroll bar and no grid lines.
                if (IsMiniApp)
                {
                    this.data_grid.FrozenColumnCount = 1;
                    this.data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    this.data_grid.CanUserResizeRows = false;
                    this.data_grid.CanUserResizeColumns = false;
                    this.scroll_bar.Visibility = System.Windows.Visibility.Collapsed;
                    frozencolumncount = 1;
                    this.data_grid.GridLinesVisibility = DataGridGridLinesVisibility.None;
                    this.m_board_type = Weldalio.Sdk.board_type.MiniAppIndex;
                }
                if (!IsMiniApp)
                {
                    // Both branches assign the favourite type. The only difference is that
                    // isNeed_get_board_type is raised when the type was still Undefined and cloud
                    // start is on.
                    if (this.m_board_type == Weldalio.Sdk.board_type.Undefined && list_head_scheme_manager.instance.isStartClound)
                    {
                        this.m_board_type = list_head_scheme_manager.instance.favorite_type;
                        isNeed_get_board_type = true;
                    }
                    else
                    {
                        this.m_board_type = list_head_scheme_manager.instance.favorite_type;
                    }
                }
                this.sort_field = QuoteFields.zero;
                this.defaultFiled = QuoteFields.zero;
                // Dragbehavor doubles as a first-call flag, so row drag-and-drop is attached and
                // the self-stock handler is subscribed only once per widget, even if the head is
                // set again.
                if (Dragbehavor == null)
                {
                    Dragbehavor = new RowDragDropBehavior(this);
                    Dragbehavor.Attach(data_grid);
                    SelfStock.SelfStockChanged += (sender, e) =>
                    {
                        //判断是否需要重新发送
                        if (IsMiniApp)
                        {
                            //判断自选股列表是否为0，如果为0时，
                            if (SelfStock.SelfSecuities.Count == 0)
                            {
                                // When the mini app's self-selected list becomes empty, a fixed
                                // index security is sent through MiniAppEvent instead.
                                MiniAppEvent?.Invoke(MiniAppType.SelfProductCode, new Security("USHI", new Code("1A0001")), "上证指数");
                            }
                        }
                        // Unlike the handler in SetFavoriteBoardType, this refreshes when either
                        // condition holds, so the favourites block reloads even while the widget
                        // is hidden.
                        if (this.IsVisible || _block.Equals(Blocks.my_favourite))
                            request_securites();
                    };
                }
            }
            else
            {
                // Block-stock ids reuse the favourite layout and reset the sort to
                // QuoteFields.zero, like the check-name case.
                if (id.isBlockStockId)
                {
                    this.m_board_type = list_head_scheme_manager.instance.favorite_type;
                    this.sort_field = QuoteFields.zero;
                    this.defaultFiled = QuoteFields.zero;
                }
                else if (id == Blocks.local_securities)
                {
                    // RelatedStock is the default for local securities. The first flag that is
                    // true, checked in the order auto-set, strategy, futures link, main contract,
                    // replaces it. The auto-set, futures-link and main-contract cases also sort by
                    // full code ascending.
                    this.m_board_type = Weldalio.Sdk.board_type.RelatedStock;
                    if (is_auto_set_head_list)
                    {
                        this.m_board_type = Weldalio.Sdk.board_type.MyRecentSetList;
                        this.sort_field = QuoteFields.full_code;
                        this.sort_order_type = SortOrder.Ascendent;
                    }
                    else if (is_strategy_mode)
                    {
                        this.m_board_type = Weldalio.Sdk.board_type.MyStrategickOrder;
                    }
                    else if (is_futures_stock_link)
                    {
                        sort_order_type = SortOrder.Ascendent;
                        sort_field = QuoteFields.full_code; ;
                        this.m_board_type = Weldalio.Sdk.board_type.FuturesStockLink;
                    }
                    else if (is_main_contract)
                    {
                        sort_order_type = SortOrder.Ascendent;
                        sort_field = QuoteFields.full_code;
                        this.m_board_type = Weldalio.Sdk.board_type.FuturesStockLink_MainContract;
                    }
                }
                else if (id == Blocks.shang_futures || id == Blocks.da_shang_futures || id == Blocks.zheng_shang_futures)
                {
                    // Exchange futures blocks share the main-contract layout sorted by code, the
                    // same as the night-session blocks further down.
                    this.m_board_type = Weldalio.Sdk.board_type.FuturesStockLink_MainContract;
                    sort_order_type = SortOrder.Ascendent;
                    sort_field = QuoteFields.full_code;
                }
                else if (id.TotalilyEquals(Blocks.basic_foregin_exchange))
                {
                    this.m_board_type = Weldalio.Sdk.board_type.MyRecentSetList;
                    this.sort_field = QuoteFields.full_code;
                    sort_order_type = SortOrder.Ascendent;
                }
                else if (id == Blocks.sh_sz_index || id == Blocks.sz_index || id == Blocks.shxl_index || id == Blocks.szxl_index || id == Blocks.zzxl_index)
                {
                    this.m_board_type = Weldalio.Sdk.board_type.INDEX;
                }
                else if (id == Blocks.important_index)
                {
                    this.m_board_type = Weldalio.Sdk.board_type.Important_Index_1;
                    // A special grid sorts important indexes by rise percentage, highest first.
                    // Otherwise they are sorted by code ascending. The board type set here is
                    // replaced with jcsj_dpzs by the is_special_grid check below.
                    this.sort_field = is_special_grid ? QuoteFields.rise_percentage : QuoteFields.full_code;
                    this.sort_order_type = is_special_grid ? SortOrder.Descendent : SortOrder.Ascendent;
                }
                else if (id == Blocks.hk_all || id == Blocks.hk_through || id == Blocks.hk_sz)
                {
                    this.m_board_type = board_type.HK;
                }
                else if (id == Blocks.all_usa || id == Blocks.famous_usa_stock)
                {
                    this.m_board_type = board_type.market;
                }
                else if (id == Blocks.china_hongkong_compare)
                {
                    this.m_board_type = Weldalio.Sdk.board_type.china_hongkong_compare;
                    // Removing the handler before adding it keeps exactly one subscription when
                    // this block is selected repeatedly.
                    china_hongkong_compare_data.instance.receive_data_changed -= on_china_hongkong_compare_changed;
                    china_hongkong_compare_data.instance.receive_data_changed += on_china_hongkong_compare_changed;
                }
                else if (id == Blocks.my_recent)
                {
                    this.m_board_type = Weldalio.Sdk.board_type.recent_visist;//最近浏览
                    this.sort_field = QuoteFields.zero;
                }
                //板块数据
                else if (id == Blocks.jalsavan_hs_bk || id == Blocks.hy_index_bk || id == Blocks.dy_index_bk || id == Blocks.gn_index_bk || id == Blocks.dp_fx_bk)
                {
                    this.m_board_type = board_type.sector;
                }
                else if (id == Blocks.shang_night || id == Blocks.da_shang_night || id == Blocks.zheng_shang_night)
                {
                    sort_order_type = SortOrder.Ascendent;
                    sort_field = QuoteFields.full_code;
                    this.m_board_type = board_type.FuturesStockLink_MainContract;
                }
                else if (id == Blocks.industry_type)
                {
                    // Without CastGroups, m_board_type keeps its previous value for industry_type,
                    // unless the special-grid override below applies.
                    if (CastGroups != null)
                    {
                        this.m_board_type = board_type.IndustryTypeGrid;

                    }
                }
                else if (id == Blocks.index_futures || id == Blocks.country_futures)
                {
                    this.m_board_type = Weldalio.Sdk.board_type.Warsaw_Future_Option;
                    this.sort_field = this.sort_field = QuoteFields.full_code;
                    this.sort_order_type = SortOrder.Ascendent;
                }
                else if (id == Blocks.GolbalAsia || id == Blocks.GolbalBigChina || id == Blocks.GolbalEurope || id.TotalilyEquals(Blocks.GolbalExrate) || id == Blocks.GolbalShangping || id == Blocks.GolbalUsa)
                {
                    this.m_board_type = Weldalio.Sdk.board_type.WHYM;
                    this.sort_field = this.sort_field = QuoteFields.full_code;
                    this.sort_order_type = SortOrder.Ascendent;
                    // WHYM boards keep three columns frozen and hide horizontal scrolling, so only
                    // the columns that fit are shown.
                    this.data_grid.FrozenColumnCount = 3;
                    this.frozencolumncount = 3;
                    this.data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
            }
            // This chain runs for every id, whichever branch above was taken, so its assignments
            // win over the earlier ones.
            if (id == Blocks.UsaZGG || id == Blocks.famous_usa_stock || id == Blocks.UsaETF)
            {
                if (id == Blocks.UsaETF)
                {
                    this.m_board_type = board_type.UsaETF;
                }
                else this.m_board_type = board_type.ChineseConcept;
                this.data_grid.FrozenColumnCount = 3;
                this.frozencolumncount = 3;
            }
            else if (id == Blocks.shanghai_gold_exchange)
            {
                this.m_board_type = board_type.shanghai_gold;
                this.sort_field = QuoteFields.full_code;
                this.sort_order_type = SortOrder.Ascendent;
            }
            else if (id == Blocks.huigou_bonds)
            {
                this.m_board_type = board_type.repurchase_bond;
                this.sort_field = QuoteFields.full_code;
                this.sort_order_type = SortOrder.Ascendent;
            }
            else if (id == Blocks.hushen_bonds || id == Blocks.shangzheng_bonds || id == Blocks.shenzhen_bonds || id == Blocks.guo_bonds || id == Blocks.tie_bonds || id == Blocks.difang_bonds || id == Blocks.qiye_bonds || id == Blocks.kezhuan_bonds)
            {
                this.m_board_type = Weldalio.Sdk.board_type.BK;
                this.sort_field = QuoteFields.full_code;
                this.sort_order_type = SortOrder.Ascendent;
            }
            else if (id == Blocks.xiaogongmu_bonds)
            {
                this.m_board_type = Weldalio.Sdk.board_type.BB;
                this.sort_field = QuoteFields.full_code;
                this.sort_order_type = SortOrder.Ascendent;
            }
            else if (id == Blocks.today_focus_block || id == Blocks.recent_focus_block || id == Blocks.jgc)
            {
                // jgc gets the physical variant. All three focus blocks sort by rise percentage
                // descending and show one frozen column with no scroll bars.
                this.m_board_type = id == Blocks.jgc ? Weldalio.Sdk.board_type.Decimal2ServePhysical : Weldalio.Sdk.board_type.Decimal2Serve;
                this.sort_field = QuoteFields.rise_percentage;
                this.sort_order_type = SortOrder.Descendent;
                this.data_grid.FrozenColumnCount = 1;
                this.data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                frozencolumncount = 1;
                this.scroll_bar.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (id == Blocks.sh_sz_close_fund || id == Blocks.sh_close_fund || id == Blocks.sz_close_fund || id == Blocks.lofs_fund || id == Blocks.t_zero_fund || id == Blocks.etf_fund || id == Blocks.classification_fund)
            {
                this.m_board_type = Weldalio.Sdk.board_type.fund;
                this.sort_field = QuoteFields.rise_percentage;
                this.sort_order_type = SortOrder.Descendent;
            }
            else if (id == Blocks.market_type)
            {
                // market_type changes the board type only for the UK market. Any other market
                // leaves the earlier value in place.
                if (is_uk_market)
                {
                    this.m_board_type = board_type.uk_area_grid;
                }
            }
            else if (id == Blocks.famous_uk_stock || id == Blocks.england_GDR || id == Blocks.cn_GDR)
            {
                this.m_board_type = Weldalio.Sdk.board_type.uk_area_grid;
            }
            else if (id == Blocks.ai_similiarty_type)
            {
                this.m_board_type = board_type.ai_similarty;
                this.sort_order_type = SortOrder.Descendent;
                this.sort_field = QuoteFields.AI_Similiarty;
            }
            else if (id == Blocks.ai_similarty_belong_block_type)
            {
                this.m_board_type = board_type.ai_similarty_belongto_block;
            }
            // Since && binds tighter than ||, this means "id within sh_sz_a..sz_t" or "id is cyb";
            // the range relies on the ordering operators of Block.
            if (is_special_grid)//用于基础数据窗口
            {
                if (id >= Blocks.sh_sz_a && id <= Blocks.sz_t || id == Blocks.cyb)
                {
                    this.m_board_type = Weldalio.Sdk.board_type.jcsj_a;
                }
                if (id == Blocks.important_index)
                {
                    this.m_board_type = Weldalio.Sdk.board_type.jcsj_dpzs;
                }
                if (id == Blocks.industry_type)
                {
                    this.m_board_type = Weldalio.Sdk.board_type.jcsj_hyzs;
                }
            }
            // The self-stock range check compares the underlying enum integers, so it depends on
            // SelfStockOne..SelfStockFive being numbered consecutively. With cloud start on, the
            // layout may not be loaded yet, so CreateColumns is registered with the manager and
            // also polled every 300 ms until it succeeds.
            if ((int)m_board_type >= (int)board_type.SelfStockOne && (int)m_board_type <= (int)board_type.SelfStockFive && list_head_scheme_manager.instance.isStartClound)
            {
                if (ColumnsCreateTimer == null)
                {
                    ColumnsCreateTimer = new DispatcherTimer(DispatcherPriority.Send);
                    ColumnsCreateTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
                    ColumnsCreateTimer.Tick += CreateColumns;
                }
                list_head_scheme_manager.instance.RegistorHanler(CreateColumns);
                ColumnsCreateTimer.Start();
            }
            else
            {
                // Built synchronously here; if the scheme has no definitions for the board type,
                // CreateCloumns returns and the previous fields stay in place.
                CreateCloumns();
            }
        }

        /// <summary>
        /// Reloads the list whenever new China/Hong Kong comparison data arrives, as subscribed in
        /// set_list_head.
        /// </summary>
        private void on_china_hongkong_compare_changed(object sender, EventArgs e)
        {
            request_securites();
        }

        /// <summary>
        /// Sets a favourite board type directly and mirrors the favourites part of set_list_head,
        /// including deferred column creation. Here the poll interval is 400 ms, and the first call
        /// also subscribes bai to GridChanged.
        /// </summary>
        public void SetFavoriteBoardType(Weldalio.Sdk.board_type type)
        {
            m_board_type = type;
            sort_field = QuoteFields.zero;
            defaultFiled = QuoteFields.zero;
            if (Dragbehavor == null)
            {
                Dragbehavor = new RowDragDropBehavior(this);
                Dragbehavor.Attach(data_grid);
                SelfStock.SelfStockChanged += (sender, e) =>
                {
                    // Refreshes only when the widget is visible and showing the favourites block.
                    if (this.IsVisible && _block.Equals(Blocks.my_favourite))
                        request_securites();
                };
                list_head_scheme_manager.instance.GridChanged += bai;
            }
            if ((int)m_board_type >= (int)board_type.SelfStockOne
                    && (int)m_board_type <= (int)board_type.SelfStockFive
                    && list_head_scheme_manager.instance.isStartClound)
            {
                if (ColumnsCreateTimer == null)
                {
                    ColumnsCreateTimer = new DispatcherTimer(DispatcherPriority.Send);
                    ColumnsCreateTimer.Interval = new TimeSpan(0, 0, 0, 0, 400);
                    ColumnsCreateTimer.Tick += CreateColumns;
                }
                list_head_scheme_manager.instance.RegistorHanler(CreateColumns);
                ColumnsCreateTimer.Start();
            }
            else
            {
                CreateCloumns();
            }
        }

        /// <summary>
        /// Used both as the timer tick and as the scheme manager callback. Once columns exist and
        /// the timer is not running, later calls return at the first check, so the columns are
        /// built only once per board. While the layout is not available, the timer keeps retrying.
        /// After they are built, the timer is stopped and the security list is requested again,
        /// because the request list depends on the new fields.
        /// </summary>
        private void CreateColumns(object o, EventArgs e)
        {
            if (this.data_grid.Columns.Count > 0 && (ColumnsCreateTimer == null || !ColumnsCreateTimer.IsEnabled))
            {
                return;
            }
            if (list_head_scheme_manager.instance.get_items_defs(m_board_type) == null) return;
            CreateCloumns();
            if (ColumnsCreateTimer != null)
                ColumnsCreateTimer.Stop();
            is_need_calc_request_list = true;
            request_securites();
        }

        /// <summary>
        /// Turns the scheme's head definitions for m_board_type into the grid's Field list. A
        /// definition with empty itext becomes a float QuoteField built from its numeric id and
        /// name. One with itext reuses an IwencaiField stored in related_obj, or else builds one
        /// from name and itext. For example, a definition with id 10 and empty itext yields
        /// QuoteField(10, name, Float).
        /// </summary>
        private void CreateCloumns()
        {
            var head_list = list_head_scheme_manager.instance.get_items_defs(m_board_type);
            if (head_list == null) return;

            // ToArray keeps a separate snapshot, so later changes to the manager's sequence don't
            // alter head_list.
            this.head_list = head_list.ToArray();
            List<Field> fields = new List<Field>();
            foreach (var field in this.head_list)
            {
                if (string.IsNullOrEmpty(field.itext))
                {
                    fields.Add(new QuoteField((uint)field.id, field.name, FieldDataType.Float));
                }
                else
                {
                    if (field.related_obj != null && field.related_obj is IwencaiField)
                    {
                        fields.Add(field.related_obj as IwencaiField);
                    }
                    else
                    {
                        fields.Add(IwencaiField.from_ui_text(field.name, field.itext));
                    }
                }
            }
            this.fields = fields;
        }

        /// <summary>
        /// Stops cached data first, so no earlier subscription keeps feeding rows. industry_type
        /// returns early, after only re-assigning security from _security, and does not request the
        /// list. Favourites subscribe to both self-stock change sources; StopDataFeed removes the
        /// same handlers.
        /// </summary>
        public override void StartDataFeed()
        {
            cache.StopData();
            if (this._block == Blocks.industry_type)
            {
                security = _security;
                return;
            }
            if (_block.Equals(Blocks.my_favourite))
            {
                SelfStockManager.instance.self_stock_changed += self_stock_changed;
                ini_file.self_stock_changed += self_stock_changed;
            }
            request_securites();
        }

        /// <summary>
        /// Walks _securities and data_table rows by the same index n, so row n is assumed to show
        /// the nth security. For example, with [A, B, C] and codes containing only B: A is skipped
        /// with n=1, row 1 is updated for B with n=2, and C is skipped. Only the security_name
        /// column is refreshed.
        /// </summary>
        public void self_stock_changed(object sender, EventArgs e)
        {
            var arg = e as Weldalio.Sdk.SelfStockChangedArgs;
            var replyData = new List<Field> { QuoteFields.security_name };
            if (_securities == null) return;
            int n = 0;
            foreach (Security security in _securities)
            {
                // Securities past the last row have no row to update. They are skipped without
                // advancing n, so every later one is skipped too.
                if (n >= data_table.Rows.Count)
                {
                    continue;
                }
                if (!arg.codes.Contains(security.ToString()))
                {
                    n++;
                    continue;
                }
                DataRow datarow = data_table.Rows[n];
                // BeginEdit and EndEdit group the row's field changes into one edit, so change
                // events are raised after the update rather than per field.
                datarow.BeginEdit();
                // Uses the cached label for this row if there is one. Otherwise it searches the
                // cell in Bell_ColumIndex for a SecurityNameLabel and caches it. If the cell or
                // label can't be found, the row data is still updated but nothing is cached.
                if (SecurityNameLabelsDic.Keys.Contains(n))
                {
                    SecurityNameLabelsDic[n].security = security;
                }
                else
                {
                    var dataGridCell = Warn.GetCell(data_grid, n, Bell_ColumIndex);
                    if (dataGridCell != null)
                    {
                        var securityNameLabel = Helpers.get_first_visual_child<SecurityNameLabel>(dataGridCell);
                        if (securityNameLabel != null)
                        {
                            securityNameLabel.security = security;
                            SecurityNameLabelsDic[n] = securityNameLabel;
                        }
                    }
                }
                // The cache's name data for the security is reset before the row is rewritten with
                // replyData, which lists only security_name.
                cache.reset_check_name_data(security);
                cache.UpdateTableRow(security, datarow, data_table.fields, replyData);
                n++;
                datarow.EndEdit();
            }
        }
        /// <summary>
        /// Undoes StartDataFeed: drops the timer, stops cached and pushed data, and unsubscribes
        /// the favourites handlers added there.
        /// </summary>
        public override void StopDataFeed()
        {
            _timer = null;
            cache.StopData();
            PushStop();
            if (_block.Equals(Blocks.my_favourite))
            {
                SelfStockManager.instance.self_stock_changed -= self_stock_changed;
                ini_file.self_stock_changed -= self_stock_changed;
            }
        }
        /// <summary>
        /// 预警消息通知--变角
        /// </summary>
        public void Do_ResultTriggered(object sender, AlertEventArgs e)
        {
            var _list = securities as List<Security>;
            if (_list == null) return;
            int index = _list.IndexOf(e.security);
            try
            {
                if (index >= 0)
                {
                    if (SecurityNameLabelsDic.Keys.Contains(index))
                    {
                        SecurityNameLabelsDic[index].security = e.security;
                    }
                    else
                    {
                        var dataGridCell = Warn.GetCell(data_grid, index, Bell_ColumIndex);
                        if (dataGridCell != null)
                        {
                            var securityNameLabel = Helpers.get_first_visual_child<SecurityNameLabel>(dataGridCell);
                            if (securityNameLabel != null)
                            {
                                securityNameLabel.security = e.security;
                                SecurityNameLabelsDic[index] = securityNameLabel;
                            }
                        }
                    }
                    SecurityNameLabelsDic[index].bell.Do_ResultTriggered(this, e);
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Any market change restarts the data feed through the base class.
        /// </summary>
        public override void MarketChanged(string market)
        {
            base.RestartDataFeed();
        }

        /// <summary>
        /// Rebuilds the fields for the given board type, the same way CreateCloumns does. It then
        /// adds type-specific behaviour: GridChanged handling for market-switch boards, live
        /// re-sorting when the position_increase_daily column is present, and sort and freeze
        /// settings for some futures and exchange boards.
        /// </summary>
        public void SetBoardType(board_type type)
        {
            m_board_type = type;
            var head_list = list_head_scheme_manager.instance.get_items_defs(m_board_type);
            this.head_list = head_list.ToArray();
            List<Field> fields = new List<Field>();
            foreach (var field in this.head_list)
            {
                if (string.IsNullOrEmpty(field.itext))
                {
                    fields.Add(new QuoteField((uint)field.id, field.name, FieldDataType.Float));
                }
                else
                {
                    if (field.related_obj != null && field.related_obj is IwencaiField)
                    {
                        fields.Add(field.related_obj as IwencaiField);
                    }
                    else
                    {
                        fields.Add(IwencaiField.from_ui_text(field.name, field.itext));
                    }
                }
            }
            this.fields = fields;

            if (m_board_type == Weldalio.Sdk.board_type.market_switch_orgin ||
                m_board_type == Weldalio.Sdk.board_type.market_switch_change)
            {
                Weldalio.Sdk.list_head_scheme_manager.instance.GridChanged += baj;
            }
            if (fields.Any(it => it.FieldID.Equals(QuoteFields.position_increase_daily.FieldID)))
            {
                if (is_block_custom_sorting)
                    good_future_compare_data.instance.receive_data_changed += (sender, e) =>//新增自选板块左边钻红色实时更新排序
                    {
                        // The block-sorting handler ignores updates while is_market_request is
                        // set, and the market handler below does the opposite, so only the mode in
                        // use triggers a reload.
                        if (is_market_request) return;
                        request_securites();
                    };
                if (is_market_custom_sorting)
                    market_future_compare_data.instance.receive_data_changed += (sender, e) =>//新增选择市场左边钻红色实时更新排序
                    {
                        if (!is_market_request) return;
                        request_securites();
                    };
                if (this.m_board_type == board_type.finance_future_structure)
                {
                    finance_future_compare_data.instance.receive_data_changed += (sender, e) =>
                    {
                        request_securites();
                    };
                }
            }
            //因为那边的包没有区分开
            if (this.m_board_type == Weldalio.Sdk.board_type.WHDS
                || this.m_board_type == Weldalio.Sdk.board_type.QS
                || this.m_board_type == Weldalio.Sdk.board_type.WHHQ
                || this.m_board_type == Weldalio.Sdk.board_type.SGE)
            {
                // WHDS, QS and SGE sort by futures rise percentage. WHHQ keeps its current sort
                // field. All four sort descending, with three frozen columns and no horizontal
                // scrolling.
                if (this.m_board_type == Weldalio.Sdk.board_type.WHDS ||
                    this.m_board_type == Weldalio.Sdk.board_type.QS ||
                    this.m_board_type == Weldalio.Sdk.board_type.SGE)
                {
                    sort_field = QuoteFields.futures_rise_percentage;
                }
                sort_order_type = Weldalio.Core.SortOrder.Descendent;
                data_grid.FrozenColumnCount = 3;
                frozencolumncount = 3;
                data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
            // Board types are compared by raw integer value here, so this range follows the enum
            // numbering.
            if ((int)m_board_type >= 48 && (int)m_board_type <= 51)//美洲市场和欧洲市场
            {
                data_grid.FrozenColumnCount = 3;
                frozencolumncount = 3;
            }
        }
        /// <summary>
        /// Both fields are cast with as, so a Field that isn't a QuoteField sets sort_field and
        /// defaultFiled to null, while the order is still applied.
        /// </summary>
        public void SetDefaultFields(Field field, SortOrder order)
        {
            sort_field = field as QuoteField;
            defaultFiled = field as QuoteField;
            sort_order_type = order;
        }
        #region 列表的字体设置
        /// <summary>
        /// Header and rows share row_height, and the font size comes from the given resource key
        /// rather than a fixed size.
        /// </summary>
        public void SetGrid(string fontSizeProperty)
        {
            data_grid.ColumnHeaderHeight = row_height;
            data_grid.RowHeight = row_height;
            ControlExtension.SetFontSizeKey(data_grid, fontSizeProperty);
            data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }
        #endregion

        /// <summary>
        /// Sizes the leading columns to fill newwidth. The DataGrid's template ScrollViewer is
        /// fetched through the non-public GetTemplateChild, so the vertical scroll bar width can be
        /// subtracted. Example: newwidth 500 with a 17-wide bar leaves 483. Ordered gives
        /// (int)((483-30)/80)+1 = 6 columns: the order column gets 30 and the other five get 453/5
        /// = 90.6. Unordered gives (int)(483/80) = 6 columns of 80.5.
        /// </summary>
        public void Resize(double newwidth, bool ordered, int orderindex)
        {
            ScrollViewer scrollviewer = data_grid.GetType().GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(data_grid, new object[] { "DG_ScrollViewer" }) as System.Windows.Controls.ScrollViewer;
            double vscrollbarwidth = 0;
            if (scrollviewer != null)
            {
                vscrollbarwidth = (((ScrollBar)scrollviewer.Template.FindName("PART_VerticalScrollBar", scrollviewer)).Width);
            }
            newwidth -= vscrollbarwidth;//去掉滚动条的宽度,不然会出现遮挡问题
            int columnwidth = 80;
            int ordercolumnwidth = 30;
            int visiblecolumn = 0;
            double averagewidth = 0;
            if (ordered)
            {
                visiblecolumn = (int)((newwidth - ordercolumnwidth) / columnwidth) + 1;
                averagewidth = (newwidth - ordercolumnwidth) / (visiblecolumn - 1);


            }
            else
            {
                visiblecolumn = (int)(newwidth / columnwidth);
                averagewidth = newwidth / visiblecolumn;
            }
            // With fewer grid columns than fit, the width is spread over the existing ones
            // instead. For example, 4 columns, ordered, 483 wide gives each non-order column 453/3
            // = 151.
            if (visiblecolumn > this.data_grid.Columns.Count)
            {
                visiblecolumn = this.data_grid.Columns.Count;
                if (ordered)
                {
                    averagewidth = (newwidth - ordercolumnwidth) / (visiblecolumn - 1);
                }
                else {
                    averagewidth = newwidth / visiblecolumn;
                }
            }
            // Only the first visiblecolumn columns are resized; any later ones keep their widths.
            // An orderindex outside that range leaves no column at 30.
            for (int c = 0; c < visiblecolumn; c++)
            {
                if (ordered && orderindex == c)
                {
                    data_grid.Columns[c].Width = ordercolumnwidth;
                }
                else
                {
                    data_grid.Columns[c].Width = averagewidth;
                }
            }
        }

        /// <summary>
        /// 列表联动
        /// </summary>
        /// <param name="value"></param>
        /// <param name="visible_row_count"></param>
        /// <param name="sort_Args"></param>
        /// <returns></returns>
        public async Task SetScrollToSpecifyIndex(int value, int visible_row_count, SortArgs sort_Args)
        {
            // Linked-list scrolling is handled by the same request path as the other modes, in
            // scroll mode, with the target index and visible row count.
            await handle_reverse_shengou(List_SecShengou_Request_Mode.scroll, sort_Args, value, visible_row_count);
        }

        /// <summary>
        /// 列表联动时：处理滚动请求返回的数据
        /// </summary>
        /// <param name="data"></param>
        private void handle_scroll_request(ReplyData data)
        {
            // An empty reply resets the sort header instead of loading rows. Because of lifted
            // null comparison, a null securities list makes "securities?.Count <= 0" false, so
            // such a reply goes to done_realy_data even when total is 0.
            SortedCollectionReplyData data1 = data as SortedCollectionReplyData;
            if (data1.total <= 0 && data1.securities?.Count <= 0)
            {
                //清除sort_column_header的三角
                if (this.sort_column_header != null)
                {
                    var content = this.sort_column_header.Content as TextBlock;
                    if (content != null)
                    {
                        // Removes the sort arrow by restoring the header's plain display name. A
                        // field whose name contains the marker text is given a single space
                        // instead.
                        content.Text = (this.sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记") ? " " : (this.sort_column_header.Tag as Field).GetFieldDisplayName();
                        this.sort_column_header = null;
                    }
                }
                // Favourites go back to no sort field, and every other block goes back to rise
                // percentage descending.
                if (_block.Equals(Blocks.my_favourite))
                {
                    update_header(QuoteFields.zero, SortOrder.Descendent);
                }
                else
                {
                    update_header(QuoteFields.rise_percentage, SortOrder.Descendent);
                }
                // For the sz_t block only, an empty reply also clears the security list and
                // empties the grid.
                if (_block.Equals(Blocks.sz_t))
                {
                    securities = new List<Security>();
                    empty_security_grid();
                }
                return;
            }
            done_realy_data(data1.securities);
        }
    }
}
