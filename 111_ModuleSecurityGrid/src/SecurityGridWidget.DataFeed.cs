/*
 * Maps a selected block to a board type, sort field, sort order and frozen-column layout, then
 * builds the grid's field list from the scheme manager's column definitions for that board type.
 * set_list_head and SetFavoriteBoardType either build columns at once or, when cloud schemes are
 * started and the board type lies in the scheme range, hand column creation to a timer and a
 * scheme-manager callback; CreateColumns then requests securities. StartDataFeed adds self-stock
 * and alert handlers and opens requests, and StopDataFeed removes those handlers and cancels the
 * requestors it holds. Alert and self-stock events update the name label cached per row index in
 * SecurityNameLabelsDic. Resize spreads the available width evenly over as many columns as fit a
 * minimum width.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interactivity;

using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Controls;

using Weldalio.Sdk.Quotes;

namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe
    {
        #region IBlockSettable Members
        /// <summary>
        /// Picks board type and sort settings from the block id. Only one branch of the first
        /// if/else-if chain runs, but the later chains are checked independently, so a block
        /// matched earlier can be overridden: famous_usa_stock first gets all_US_stock, then
        /// CGG_stock with three frozen columns. Every path ends by creating columns, either at once
        /// or through the deferred timer path.
        /// </summary>
        public void set_list_head(Block id)
        {
            // IsHasCheckNameBlock takes precedence over every block id test in this chain.
            if (IsHasCheckNameBlock)
            {
                // The mini-app layout freezes the first column, hides horizontal scrolling and the
                // scroll bar, blocks resizing and clears gridlines; frozencolumncount is kept
                // equal to the grid's FrozenColumnCount.
                if (IsMiniApp)
                {
                    data_grid.FrozenColumnCount = 1;
                    data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    data_grid.CanUserResizeRows = false;
                    data_grid.CanUserResizeColumns = false;
                    scroll_bar.Visibility = Visibility.Collapsed;
                    frozencolumncount = 1;
                    data_grid.GridLinesVisibility = DataGridGridLinesVisibility.None;
                    m_board_type=board_type.mini_app_stock;
                }


                // Outside the mini app the board type comes from the scheme manager's favorite
                // type in both branches; the first branch also sets isNeed_get_board_type when the
                // widget was on my_favourite with cloud schemes started.
                if (!IsMiniApp)
                {
                    if (this.m_board_type == board_type.my_favourite && list_head_scheme_manager.instance.isStartClound)
                    {
                        this.m_board_type = list_head_scheme_manager.instance.favorite_type;
                        isNeed_get_board_type = true;
                    }
                    else
                    {
                        this.m_board_type = list_head_scheme_manager.instance.favorite_type;
                    }	
                }
              

                // The same reset of sort and default field to QuoteField.zero is done in the
                // block-stock branch and in SetFavoriteBoardType.
                sort_field = QuoteField.zero;
                this.defaultFiled = QuoteField.zero;
                // Dragbehavor also serves as a once-only guard: the drag behavior and the
                // changed_ui handler are attached only on the first call, so repeated calls do not
                // stack handlers.
                if (Dragbehavor == null)
                {
                    Dragbehavor = new RowDragDropBehavior(this);
                    Dragbehavor.Attach(data_grid);
                    DataService.Current.Provider.selfstock.changed_ui += (datasource, e) =>
                    {
                        // In the mini app an empty self-stock list raises MiniAppEvent with
                        // WhenHasNullData, a fixed index security and its display name.
                        if(IsMiniApp && DataService.Current.Provider.selfstock.query().Count==0)
                        {
                            if (MiniAppEvent != null)
                                MiniAppEvent(MiniAppType.WhenHasNullData, new Security(new Market("USHI"), new Code("1A0001")), "上证指数");
                        }
                        // Rows are re-requested when the widget is visible, or when the block is
                        // my_favourite even while hidden.
                        if (this.IsVisible||_block.Equals(Blocks.my_favourite)) request_securites();
                    };
                }
            }
            else if (id.isBlockStockId)
            {
                // Block-stock ids share the favorite board type and the sort reset, but attach no
                // drag-and-drop.
                this.m_board_type = list_head_scheme_manager.instance.favorite_type;
                sort_field = QuoteField.zero;
                this.defaultFiled = QuoteField.zero;
            }
            else if (id == Blocks.local_securities)
            {
                // local_stock is the fallback; the three flags are tested in order, so
                // is_auto_set_head_list wins if several are set, and each variant sorts ascending
                // by full code.
                this.m_board_type = board_type.local_stock;
                if (is_auto_set_head_list)
                {
                    this.m_board_type = board_type.local_stock_with_weight;
                    sort_field = QuoteField.full_code;
                    sort_order_type = sort_order.ascen;
                }
                else if (is_futures_stock_link)
                {
                    sort_order_type = sort_order.ascen;
                    sort_field = QuoteField.full_code;
                    this.m_board_type = board_type.local_stock_futures_stock_link;
                }
                else if (is_main_contract)
                {
                    sort_order_type = sort_order.ascen;
                    sort_field = QuoteField.full_code;
                    this.m_board_type = board_type.futures_list;
                }
            }
            else if (id == Blocks.shang_futures || id == Blocks.da_shang_futures || id == Blocks.zheng_shang_futures)
            {
                // The three exchange futures blocks share one futures layout sorted ascending by
                // code, as do the night blocks further down.
                this.m_board_type = board_type.futures_list;
                sort_order_type = sort_order.ascen;
                sort_field = QuoteField.full_code;
            }
            else if (id.TotalilyEquals(Blocks.basic_foregin_exchange))
            {
                this.m_board_type = board_type.local_stock_with_weight;
                sort_field = QuoteField.full_code;
                sort_order_type = sort_order.ascen;
            }
            else if (id == Blocks.sh_sz_index || id == Blocks.sz_index)
            {
                this.m_board_type = board_type.index_market;
            }
            else if (id == Blocks.important_index)
            {
                this.m_board_type = board_type.international_index;
                // important_index sorts by rise percentage descending on the special grid,
                // otherwise by full code ascending; the is_special_grid block below may still
                // change its board type.
                sort_field = is_special_grid ? QuoteField.rise_percentage : QuoteField.full_code;
                sort_order_type = is_special_grid ? sort_order.descen : sort_order.ascen;
            }
            else if (id == Blocks.hk_all || id == Blocks.hk_through || id == Blocks.hk_sz)
            {
                this.m_board_type = board_type.hk_stock;
            }
            else if (id == Blocks.all_usa || id == Blocks.famous_usa_stock)
            {
                this.m_board_type = board_type.all_US_stock;
            }
            else if (id == Blocks.china_hongkong_compare)
            {
                this.m_board_type = board_type.conmpare_data;
                // This subscription is added once per widget and is never removed here.
                china_hongkong_compare_data.instance.receive_data_changed -= on_compare_data_changed;
                // Each compare-data change makes on_compare_data_changed re-request securities.
                china_hongkong_compare_data.instance.receive_data_changed += on_compare_data_changed;
            }
            else if (id == Blocks.my_recent)
            {
                this.m_board_type = board_type.my_recent;
                sort_field = QuoteField.zero;
            }
            else if (id == Blocks.jalsavan_hs_bk || id == Blocks.hy_index_bk
                || id == Blocks.dy_index_bk || id == Blocks.gn_index_bk || id == Blocks.dp_fx_bk)
            {
                this.m_board_type = board_type.hxindex_list_head;
            }
            else if (id == Blocks.shang_night || id == Blocks.da_shang_night || id == Blocks.zheng_shang_night)
            {
                sort_order_type = sort_order.ascen;
                sort_field = QuoteField.full_code;
                this.m_board_type = board_type.futures_list;
            }
            else if (id == Blocks.industry_type )
            {
                // industry_type gets industry_compare only when CastGroups is set; otherwise the
                // board type stays as it was before this call.
                if (this.CastGroups != null)
                {
                    this.m_board_type = board_type.industry_compare;
                }
            }
            else if (id == Blocks.index_futures || id == Blocks.country_futures)
            {
                this.m_board_type = board_type.futures_index_head;
                sort_field = QuoteField.full_code;
                sort_order_type = sort_order.ascen;
            }
            else if (id == Blocks.GolbalAsia || id == Blocks.GolbalBigChina || id == Blocks.GolbalEurope || id.TotalilyEquals(Blocks.GolbalExrate) || id == Blocks.GolbalShangping || id == Blocks.GolbalUsa)
            {
                // The global blocks freeze three columns and hide horizontal scrolling, like the
                // global board types in SetBoardType.
                this.m_board_type = board_type.golbal_cailianshe;
                sort_field = QuoteField.full_code;
                sort_order_type = sort_order.ascen;
                data_grid.FrozenColumnCount = 3;
                frozencolumncount = 3;
                data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }

            // This test is separate from the chain above, so its board type replaces whatever was
            // chosen there for these three blocks.
            if (id == Blocks.UsaZGG || id == Blocks.famous_usa_stock||id==Blocks.UsaETF)
            {
                if (id == Blocks.UsaETF) this.m_board_type = board_type.ETF_usa_stock;
                else this.m_board_type = board_type.CGG_stock;
                data_grid.FrozenColumnCount = 3;
                frozencolumncount = 3;
            }
            else if (id == Blocks.shanghai_gold_exchange)
            {
                this.m_board_type = board_type.gold_silver_exchange;
                sort_field = QuoteField.full_code;
                sort_order_type = sort_order.ascen;
            }
            else if (id == Blocks.hushen_bonds || id == Blocks.shangzheng_bonds
                || id == Blocks.shenzhen_bonds || id == Blocks.huigou_bonds
                || id == Blocks.guo_bonds || id == Blocks.tie_bonds
                || id == Blocks.difang_bonds || id == Blocks.qiye_bonds
                || id == Blocks.kezhuan_bonds || id == Blocks.xiaogongmu_bonds)
            {
                this.m_board_type = board_type.bonds_list;
                sort_field = QuoteField.full_code;
                sort_order_type = sort_order.ascen;
            }
            else if (id == Blocks.today_focus_block || id == Blocks.recent_focus_block || id == Blocks.jgc)
            {
                // jgc and the two focus blocks share a compact layout with one frozen column, no
                // scroll bar and a descending rise-percentage sort; only the board type differs.
                this.m_board_type = id == Blocks.jgc ? board_type.jgc_block : board_type.today_hot;
                sort_field = QuoteField.rise_percentage;
                sort_order_type = sort_order.descen;
                data_grid.FrozenColumnCount = 1;
                data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                frozencolumncount = 1;
                scroll_bar.Visibility = Visibility.Collapsed;
            }
            else if (id == Blocks.sh_sz_close_fund || id == Blocks.sh_close_fund || id == Blocks.sz_close_fund ||
                id == Blocks.lofs_fund || id == Blocks.t_zero_fund || id == Blocks.etf_fund ||
                id == Blocks.classification_fund)
            {
                this.m_board_type = board_type.fund_ETF;
                sort_field = QuoteField.rise_percentage;
                sort_order_type = sort_order.descen;
            }
            else if (id == Blocks.ai_similiarty_type)
            {
                this.m_board_type = board_type.ai_index;
                sort_order_type = sort_order.descen;
                sort_field = QuoteField.AI_Similiarty;
            }
            else if (id == Blocks.ai_similarty_belong_block_type)
            {
                this.m_board_type = board_type.ai_index_belong;
            }



            // The special grid overrides the board type for blocks from sh_sz_a to sz_t (this
            // range test depends on how Blocks values compare), for cyb, for important_index and
            // for industry_type, whatever the branches above chose.
            if (is_special_grid)
            {
                if ((id >= Blocks.sh_sz_a && id <= Blocks.sz_t) || id == Blocks.cyb)
                {
                    this.m_board_type = board_type.special_market;
                }
                if (id == Blocks.important_index)
                {
                    this.m_board_type = board_type.special_international_index;
                }
                if (id == Blocks.industry_type)
                {
                    this.m_board_type = board_type.special_industry;
                }
            }
            // Board types from zero_to_day_scheme to dpfx_scheme take their columns from cloud
            // schemes when those are started, so creation is deferred: the registered scheme
            // callback and a 300 ms Send-priority timer both call CreateColumns, which does
            // nothing once columns exist.
            if (m_board_type >= board_type.zero_to_day_scheme && m_board_type <= board_type.dpfx_scheme && list_head_scheme_manager.instance.isStartClound)
            {
                if (ColumnsCreateTimer == null)
                {
                    ColumnsCreateTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send);
                    ColumnsCreateTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
                    ColumnsCreateTimer.Tick += CreateColumns;
                }
                list_head_scheme_manager.instance.RegistorHanler(CreateColumns);
                ColumnsCreateTimer.Start();
            }
            else
            {
                // Otherwise columns are built at once from whatever definitions the scheme manager
                // has.
                CreateCloumns();
            }
        }
        #endregion

        #region ISecurityCastable Members

        /// <summary>
        /// Sets the board type directly and prepares as the check-name path does: reset sorting,
        /// attach drag-and-drop and handlers once, then build columns now or through the deferred
        /// path, here with a 400 ms timer.
        /// </summary>
        public void SetFavoriteBoardType(board_type type)
        {
            this.m_board_type = type;
            sort_field = QuoteField.zero;
            this.defaultFiled = QuoteField.zero;
            if (Dragbehavor == null)
            {
                Dragbehavor = new RowDragDropBehavior(this);
                Dragbehavor.Attach(data_grid);
                DataService.Current.Provider.selfstock.changed_ui += (obj, e) =>
                {
                    // Unlike the handler in set_list_head, this one refreshes only when the widget
                    // is visible and the block is my_favourite.
                    if (this.IsVisible && _block.Equals(Blocks.my_favourite)) request_securites();
                };
                // The GridChanged subscription sits under the same Dragbehavor guard, so it is
                // added once.
                list_head_scheme_manager.instance.GridChanged += fa;
            }
            if (m_board_type >= board_type.zero_to_day_scheme && m_board_type <= board_type.dpfx_scheme && list_head_scheme_manager.instance.isStartClound)
            {
                if (ColumnsCreateTimer == null)
                {
                    ColumnsCreateTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send);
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
        /// Tick and scheme-callback handler. The column-count check makes repeated triggers
        /// harmless: the first call that finds no columns builds them, stops the timer, flags the
        /// request list for recalculation and requests securities.
        /// </summary>
        private void CreateColumns(object o, EventArgs e)
        {
            if (this.data_grid.Columns.Count > 0) return;
            CreateCloumns();
            if (ColumnsCreateTimer != null) ColumnsCreateTimer.Stop();
            is_need_calc_request_list = true;
            request_securites();
        }

        /// <summary>
        /// Turns each column definition into a field: an empty itext gives QuoteField.FromID with
        /// the definition's id and name, for example id 10 gives QuoteField.FromID(10, name);
        /// otherwise an IwencaiField already held in related_obj is reused, or one is built from
        /// name and itext. With no definitions for the board type, head_list and fields stay
        /// unchanged.
        /// </summary>
        private void CreateCloumns()
        {
            List<RelatedQuotationDefinition> items = list_head_scheme_manager.instance.get_items_defs(m_board_type);
            if (items == null) return;
            head_list = items.ToArray();
            List<Field> fs = new List<Field>();
            foreach (RelatedQuotationDefinition d in head_list)
            {
                if (string.IsNullOrEmpty(d.itext))
                    fs.Add(QuoteField.FromID((uint)d.id, d.name));
                else if (d.related_obj != null && d.related_obj is IwencaiField)
                {
                    fs.Add(d.related_obj as IwencaiField);                    
                }
                else
                    fs.Add(IwencaiField.from_ui_text(d.name, d.itext));
            }
            this.fields = fs;
        }

        #endregion

        #region ISubscriber Members
        /// <summary>
        /// Stops the cache's current data before anything else, so each start begins from a stopped
        /// cache.
        /// </summary>
        public override void StartDataFeed()
        {
            cache.StopData();
            // For industry_type, reassigning security from _security is the whole start: no
            // requests, alert handler or self-stock handlers are added.
            if(_block==Blocks.industry_type)
            {
                security = _security;
                return; 
            }
            if (_block.Equals(Blocks.jinrong_futures) )
            {
                // jinrong_futures asks for prev_close and latest on three fixed securities, both
                // as a one-off realtime request and as a subscription; an earlier realtime
                // requestor is cancelled first.
                Security[] relatedStocks = new Security[]
                {
		            Security.FromString("USHI" + "1B0016"),
                    Security.FromString("USHI" + "1B0905"),
                    Security.FromString("USZI" + "399300"),
                };
                QuoteField[] fields = new QuoteField[] {
                    QuoteField.prev_close,
                    QuoteField.latest
                };
                if (jinrong_futures_requestor != null)
                {
                    jinrong_futures_requestor.Cancel();
                    jinrong_futures_requestor = null;
                }
                jinrong_futures_requestor = DataService.Current.Provider.SendRequest(new RealtimeRequestArgs(relatedStocks, fields));
                jinrong_futures_subscriptor = DataService.Current.Provider.SendSubscription(new GenericSubscriptionArgs("finance_grid.start", relatedStocks, fields));
            }
            // Self-stock events are subscribed only for my_favourite, matching the removals in
            // StopDataFeed.
            if (_block.Equals(Blocks.my_favourite)) 
            {
                SelfStockManager.instance.self_stock_changed += this.self_stock_changed;
                ini_file.self_stock_changed += this.self_stock_changed;
            }

            // The alert handler is added on every start and removed in StopDataFeed, so starts and
            // stops must stay paired or alerts are handled more than once.
            Warn.ResultTriggered += Do_ResultTriggered;
            request_securites();
        }

        /// <summary>
        /// Walks _securities and data_table rows in step, taking row i to show security i. Only
        /// rows whose security string is in args.codes are edited: the name label gets the security
        /// again, cached name-check data is reset and only security_name is rewritten. With
        /// securities A, B, C and codes holding B, only row 1 changes. e must be a
        /// SelfStockChangedArgs.
        /// </summary>
        public void self_stock_changed(Object sender, EventArgs e)
        {
            var args = e as SelfStockChangedArgs;
            List<Field> fields = new List<Field>() { QuoteField.security_name };
            int sort_index = 0;
            if (_securities == null) return;
            List<Security> securities_tmp = Warn.WarnSeccurityList;
            foreach (var item in _securities)
            {
                if (sort_index < data_table.Rows.Count)
                {
                    if (args.codes.Contains(item.ToString()))
                    {
                        var dr = data_table.Rows[sort_index];
                        dr.BeginEdit();
                       // A label found once is cached per row index; otherwise it is looked up in
                       // the visual tree of the row's Bell_ColumIndex cell, and nothing is cached
                       // when the cell or label is not realized.
                       if(SecurityNameLabelsDic.Keys.Contains<int>(sort_index))
                       {
                           SecurityNameLabelsDic[sort_index].security = item;
                       }
                       else
                       {
                           //找到带有warn标志的那一列的单元格
                           DataGridCell headCell = Warn.GetCell(data_grid, sort_index, Bell_ColumIndex);
                           if (headCell != null)
                           {
                               SecurityNameLabel sn = Weldalio.Sdk.Helpers.get_first_visual_child<SecurityNameLabel>(headCell);
                               if (sn != null)
                               {
                                   sn.security = item;
                                   SecurityNameLabelsDic[sort_index] = sn;
                               }
                           }
                       }
                        // BeginEdit and EndEdit bracket the reset and update so the row's changes
                        // are committed together.
                        cache.reset_check_name_data(item);
                        cache.UpdateTableRow(item, dr, data_table.fields, fields);
                        sort_index++;
                        dr.EndEdit();
                    }
                    else
                    {
                        sort_index++;
                    }
                }
            }
        }

        /// <summary>
        /// Clears _timer and cancels each requestor and subscription held, setting each to null so
        /// a later start or stop does not cancel it again.
        /// </summary>
        public override void StopDataFeed()
        {
            _timer = null;
            cache.StopData();
            if (data_subscriptor != null)
            {
                data_subscriptor.Cancel();
                data_subscriptor = null;
            }
            if (dpfx_requestor != null)
            {
                dpfx_requestor.Cancel();
                dpfx_requestor = null;
            }
            if (data_requestor != null)
            {
                data_requestor.Cancel();
                data_requestor = null;
            }
            if (jinrong_futures_requestor != null)
            {
                jinrong_futures_requestor.Cancel();
                jinrong_futures_requestor = null;
            }
            if(jinrong_futures_subscriptor!=null)
            {
                jinrong_futures_subscriptor.Cancel();
                jinrong_futures_subscriptor = null;
            }

            if(security_list_requestor!=null)
            {
                security_list_requestor.Cancel();
                security_list_requestor = null;
            }
            // Mirrors the my_favourite subscription in StartDataFeed; _block must be the same at
            // stop as at start or these handlers stay attached.
            if (_block.Equals(Blocks.my_favourite)) 
            {
                SelfStockManager.instance.self_stock_changed -= this.self_stock_changed;
                ini_file.self_stock_changed -= this.self_stock_changed;
            }
            Warn.ResultTriggered -= Do_ResultTriggered;
        }

        /// <summary>
        /// Passes an alert to the bell of the row showing the alerted security, found by its index
        /// in securities, which must be a List&lt;Security&gt; or nothing happens. The label lookup
        /// matches self_stock_changed; if the label is neither cached nor found, the dictionary
        /// indexer throws and the empty catch ends the handling for that alert.
        /// </summary>
        public void Do_ResultTriggered(object sender, AlertEventArgs e)
        {
            List<Security> secs = this.securities as List<Security>;
            if (secs == null) return;
            int index=secs.IndexOf(e.security);
            try
            {
                if (index >= 0)
                {
                    if (SecurityNameLabelsDic.Keys.Contains<int>(index))
                    {
                        SecurityNameLabelsDic[index].security = e.security;
                    }
                    else
                    {
                        //找到带有warn标志的那一列的单元格
                        DataGridCell headCell = Warn.GetCell(data_grid, index, Bell_ColumIndex);
                        if (headCell != null)
                        {
                            SecurityNameLabel sn = Weldalio.Sdk.Helpers.get_first_visual_child<SecurityNameLabel>(headCell);
                            if (sn != null)
                            {
                                sn.security = e.security;
                                SecurityNameLabelsDic[index] = sn;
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
        #endregion

        #region IMarketSupportable Members

        /// <summary>
        /// Any market change restarts the whole data feed; the market argument is not read.
        /// </summary>
        public override void MarketChanged(string market)
        {

            RestartDataFeed();
        }

        #endregion
        #region IBoardTypeSettable Members

        /// <summary>
        /// Sets the board type and rebuilds fields as CreateCloumns does, with no deferred path,
        /// then wires compare-data events and, for global board types, the layout.
        /// </summary>
        public void SetBoardType(board_type type)
        {
            this.m_board_type = type;
            List<RelatedQuotationDefinition> items = list_head_scheme_manager.instance.get_items_defs(m_board_type);
            // As in CreateCloumns, a board type with no definitions yet leaves the fields as they
            // are.
            if (items == null) return;
            head_list = items.ToArray();
            List<Field> fs = new List<Field>();
            foreach (RelatedQuotationDefinition d in head_list)
            {
                if (string.IsNullOrEmpty(d.itext))
                    fs.Add(QuoteField.FromID((uint)d.id, d.name));
                else if (d.related_obj != null && d.related_obj is IwencaiField)
                {
                    fs.Add(d.related_obj as IwencaiField);
                }
                else
                    fs.Add(IwencaiField.from_ui_text(d.name, d.itext));
            }
            this.fields = fs;
            // Only one GridChanged handler is kept for these board types.
            if (m_board_type == board_type.storage_mechanism || m_board_type == board_type.jijin_jinzhi)
            {
                list_head_scheme_manager.instance.GridChanged -= fb;
                list_head_scheme_manager.instance.GridChanged += fb;
            }
            // Compare-data sources are subscribed only when the fields include
            // position_increase_daily; each source removes before adding, so repeated calls keep
            // one handler. The block and market handlers filter on is_market_request.
            if (fs.Any(it=>it.id.Equals(QuoteField.position_increase_daily.id)))
            {
                if(is_block_custom_sorting)
                {
                    Weldalio.Sdk.good_future_compare_data.instance.receive_data_changed -= on_block_compare_data_changed;
                    Weldalio.Sdk.good_future_compare_data.instance.receive_data_changed += on_block_compare_data_changed;
                }
                if (is_market_custom_sorting)
                {
                    Weldalio.Sdk.market_future_compare_data.instance.receive_data_changed -= on_market_compare_data_changed;
                    Weldalio.Sdk.market_future_compare_data.instance.receive_data_changed += on_market_compare_data_changed;
                }

                if (m_board_type == board_type.finance_futures)
                {
                    Weldalio.Sdk.finance_future_compare_data.instance.receive_data_changed -= on_compare_data_changed;
                    Weldalio.Sdk.finance_future_compare_data.instance.receive_data_changed += on_compare_data_changed;
                }
            }
            // These global board types sort descending and freeze three columns; golbal_shangping
            // keeps its current sort field, while the other three sort by futures_rise_percentage.
            if (m_board_type == board_type.golbal_stock_exchang||m_board_type==board_type.finance_futures||m_board_type==board_type.golbal_shangping
                || m_board_type == board_type.global_bond_rates)
            {
                if (m_board_type == board_type.golbal_stock_exchang||m_board_type == board_type.finance_futures|| m_board_type == board_type.global_bond_rates)
                {
                    sort_field = QuoteField.futures_rise_percentage;
                }
                sort_order_type = sort_order.descen;
                data_grid.FrozenColumnCount = 3;
                frozencolumncount = 3;
                data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
        }



        #endregion

        /// <summary>
        /// Ignores events while in market request mode, so block compare data refreshes rows only
        /// in block mode.
        /// </summary>
        private void on_block_compare_data_changed(object sender, stocklist_changed_args e)
        {
            if (is_market_request) return;
            request_securites();
        }

        /// <summary>
        /// The opposite of the block handler: market compare data refreshes rows only in market
        /// request mode.
        /// </summary>
        private void on_market_compare_data_changed(object sender, stocklist_changed_args e)
        {
            if (!is_market_request) return;
            request_securites();
        }

        private void on_compare_data_changed(object sender, stocklist_changed_args e)
        {
            request_securites();
        }

        #region IFunctionSettable Members
        /// <summary>
        /// defaultFiled becomes null when field is not a QuoteField, while sort_field still takes
        /// it.
        /// </summary>
        public void SetDefaultFields(Field field, sort_order order)
        {
            this.sort_field = field;
            this.defaultFiled = field as QuoteField;
            sort_order_type = order;
        }
        #endregion
        #region IGridConf Members

        /// <summary>
        /// Header and rows share row_height, and the font size is set through a resource key by
        /// ControlExtension.
        /// </summary>
        public void SetGrid(string fontSizeProperty)
        {
            this.data_grid.ColumnHeaderHeight = row_height;
            this.data_grid.RowHeight = row_height;
            ControlExtension.SetFontSizeKey(this.data_grid, fontSizeProperty);
            data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }
        public void Resize(double newwidth, bool ordered, int orderindex)
        {
            //新方案:
            //1.根据新宽度，既定最小列宽，算出可容纳的列数column(如果通过OutOfRange传值的方式来算出列数，既简单，又没有多线程问题；
            //但是用户滚动了水平滚动条后，会造成显示列错乱，所以不能用。只能计算）
            //2.如果column大于实际列数，那么column取实际列数
            //3.每列的宽度为(新宽度)/column;
            //最小列宽层数
            int min_width = 80;
            // order_width is the fixed width of the order-number column; min_width is the smallest
            // width any other column gets.
            int order_width = 30;
            //获滚动条的宽度
            ScrollViewer scroll_viewer = typeof(DataGrid).GetMethod("GetTemplateChild",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(data_grid, new object[] { "DG_ScrollViewer" }) as ScrollViewer;
            double scroll_bar_width = 0;
            if (scroll_viewer != null)
                scroll_bar_width = ((ScrollViewer)scroll_viewer).Template.FindName("PART_VerticalScrollBar",scroll_viewer as FrameworkElement as ScrollViewer) is ScrollBar 
                    ?((ScrollBar)((ScrollViewer)scroll_viewer).Template.FindName("PART_VerticalScrollBar",scroll_viewer as FrameworkElement as ScrollViewer)).Width:0;
            // GetTemplateChild is protected, so the template's DG_ScrollViewer is reached by
            // reflection, and the width of its vertical scroll bar, if there is one, is taken off
            // the available width.
            newwidth -= scroll_bar_width;
            int columncount = 0;
            double width_per_column = 0;
            if (ordered)
            {
                // One order column plus as many min-width columns as fit: for 500 after the scroll
                // bar, (500 - 30) / 80 = 5.875 truncates to 5, plus 1 gives 6 columns, and the
                // five others get 470 / 5 = 94 each.
                columncount = (int)((newwidth - order_width) / min_width) + 1;
                width_per_column = (newwidth - order_width) / (columncount - 1);//这个1是序号列
            }
            else
            {
                // Without an order column, 500 / 80 gives 6 columns of 83.33 each. Below 80 the
                // count is 0, and the loop below then sets no widths.
                columncount = (int)(newwidth / min_width);
                width_per_column = newwidth / columncount;
            }
            // When fewer columns exist, the width is spread over the real count: with ordering, 3
            // columns on 500 give 470 / 2 = 235 for each column other than the order column.
            if (columncount > data_grid.Columns.Count)
            {
                columncount = data_grid.Columns.Count;
                if (ordered)
                {
                    width_per_column = (newwidth - order_width) / (columncount - 1);
                }
                else
                {
                    width_per_column = newwidth / columncount;
                }
            }
            for (int i = 0; i < columncount; i++)
            {
                // The column at orderindex gets order_width only if it lies within the first
                // columncount columns; columns past columncount keep their current width.
                if (ordered && orderindex == i)
                {
                    data_grid.Columns[i].Width = order_width;
                    continue;
                }
                data_grid.Columns[i].Width = width_per_column;
            }
        }
        #endregion
    }
}
