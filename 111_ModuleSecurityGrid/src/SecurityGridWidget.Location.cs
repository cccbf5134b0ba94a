/*
 * Refreshes the security grid's rows from cached quote data, finds a security chosen in search and
 * scrolls to it, reacts to selection changes, and builds several kinds of template column.
 * DealLocation picks a source for the chosen security's list, depending on the block. Some sources
 * reply asynchronously, through handle_dealLocation, handle_dealLocation_market_block or a
 * plate-block callback, and favourites are read at once. Every path ends in locate_by_sercurities.
 * That method sets followcode, moves the scrollbar and passes a visible slice to done_realy_data.
 * CacheReply then writes cached values into DataTable rows that line up by index with _securities,
 * blanks leftover rows and resubscribes. These steps share visible_begin, the sort field and
 * order, followcode and tempArgs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using logger=Weldalio.Sdk.logger;
using native=Weldalio.Sdk.native;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using System.Windows.Media;
using Weldalio.Sdk.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Documents;
using BelongsWindow = Weldalio.Sdk.Controls.BelongsWindow;
using Module.SecurityGrid;
using Microsoft.Win32;
using System.Data;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Core;

namespace Module.SecurityGrid
{
    public   partial class SecurityGridWidget:Weldalio.Sdk.ModuleModel.Widget,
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
        IFavoriteSchemeSettable,
        IBoardTypeSettable,
        IBelongsLocation,
        IConstituentStock,
        IGridConf,
        IMiniAppConfig,
        ISecondCastGroup,
        Weldalio.Sdk.ModuleModel.IIndexSettable,
    IScollToSpecifyIndex,
    IMainAndFollow,
    ISecuritySearchConfig,
    ISetStockPoolDataSettable,
    IShanghaiFuturesGettabe
    {
        /// <summary>
        /// Its portview_size is read by locate_by_sercurities as the number of rows visible on one
        /// screen.
        /// </summary>
        public scroll_bar_manager manager;
        Dictionary<int, DataGridColumn> _column_index;
        Dictionary<int, DataGridColumn> _column_disply_index;
        /// <summary>
        /// Maps each field to a copy of the definition its template column was built from; each
        /// add_*_column builder overwrites the entry for its own field.
        /// </summary>
        Dictionary<Field, RelatedQuotationDefinition> m_conrol_columns_defs;
        public Dictionary<Field, CodeFieldFormat> CodeFieldDic;
        /// <summary>
        /// Maps a row index to the bell label found in that row's warning cell; CacheReply clears
        /// it and rebuilds it on every refresh.
        /// </summary>
        Dictionary<int, SecurityNameLabel> SecurityNameLabelsDic;
        /// <summary>
        /// RevertColumns restarts this timer, so a burst of calls produces a single tick.
        /// </summary>
        readonly DispatcherTimer RevertColumnTimer;
        Label DrageColumnLabel;
        sort_order sort_order_type;
        public int frozencolumncount;
        Dictionary<IwencaiField, TextBlock> Iwencai_update_headers;
        ContextMenu DropContextMenu;
        MenuItem add_stock_menu_item;
        MenuItem check_item;
        MenuItem modify_scheme_menu_item;
        Label lb_search;
        TopMostPopup popup_search;
        WeldalioIcon sort_setting;
        DockPanel root_layout_panel;
        MenuItem set_top_item;
        MenuItem set_down_item;
        MenuItem stock_warning_item;
        MenuItem multi_stock_page;
        MenuItem multi_BlockSameCol;
        MenuItem StockBlockMenu;
        MenuItem StockDelMenu;
        readonly DispatcherTimer updatelayout_rows_timer;
        readonly DispatcherTimer delay_request_timer;
        Popup source_popup;
        Popup extrend_cell_popup;
        StackPanel PopNamePanel;
        Popup PopName;
        List<Requestor> list_pre_requestor;
        DispatcherTimer source_popup_timer;
        DispatcherTimer extrend_popup_timer;
        TextBlock extrend_tip;
        string source_url;
        string hover_field;
        /// <summary>
        /// Emptied by DataGridSelectionChanged whenever neither left Shift nor left Ctrl is held.
        /// </summary>
        HashSet<Security> MultiSelectSecurities;
        public Field _sort_field;
        public bool is_first_requset;
        public bool is_first_requset_selected_first;
        Label price;
        object thisLock;
        /// <summary>
        /// Column index passed to Warn.GetCell when CacheReply looks for a row's bell label.
        /// </summary>
        int Bell_ColumIndex;
        DataGrid data_grid;
        ScrollBar scroll_bar;
        public security_table data_table;
        List<Field> _request_list;
        public bool is_need_calc_request_list;
        bool is_first_change;
        List<Security> reqList_current;
        List<Security> reqList_main;
        List<Security> reqList_same;
        bool is_releted_page_linkage;
        protected WidgetGroup _SecondCastGroup;
        bool is_mouse_click_checked;
        public Dictionary<Field, DataGridColumn> DisableColums;


        /// <summary>
        /// Bells are cleared before the null check on _securities, so stale labels are always
        /// released, even when there is no data to show.
        /// </summary>
        public void CacheReply()
        {

            foreach (var pair in SecurityNameLabelsDic)
            {
                pair.Value.bell.Clear();
            }
            SecurityNameLabelsDic.Clear();


            if (_securities == null)
                return;

            // Covers only non-local quote fields; CacheIwencaiReply fills the other fields
            // separately.
            List<Field> request_list = fields.Where(item => item is QuoteField && !item.IsLocal()).ToList();
            List<Security> WarnSecurites = Warn.WarnSeccurityList;
            logger.output("WarnSecurites.Count=" + WarnSecurites.Count); 
            // i pairs the nth security with the nth DataRow. If there are more securities than
            // rows, the method returns early and skips the stock-pool overlay, the blanking and
            // the resubscribe.
            int i = 0;
            foreach (Security security in _securities)
            {
                if (i >= data_table.Rows.Count)
                    return;

                DataRow row = data_table.Rows[i];
                row.BeginEdit();
                // Column 0 shows the absolute row number. For example, visible_begin 20 and i 0
                // give "21".
                if (is_has_index)
                {
                    row[0] = new CellData((visible_begin + 1 + i).ToString(), "Brush.Text", ImageType.LabelImage);
                }
                // Only rows whose security is on the warning list get their bell label recorded.
                if (WarnSecurites.IndexOf(security) >= 0)
                {
                    DataGridCell cell = Warn.GetCell(data_grid, i, Bell_ColumIndex);
                    // A cell or label is found only if the grid has created that row's visuals;
                    // otherwise the row simply has no entry.
                    if (cell != null)
                    {
                        SecurityNameLabel bell = cell.get_first_visual_child<SecurityNameLabel>();
                        if (bell != null)
                        {
                            SecurityNameLabelsDic[i] = bell;
                            SecurityNameLabelsDic[i].security = security;
                        }
                    }

                }
               
               
                // The cached values are written between BeginEdit and EndEdit, so the row's edit
                // is committed once rather than once per cell.
                cache.UpdateTableRow(security, row, data_table.fields, request_list);
                ++i;

                row.EndEdit();
            }
            // The stock-pool reply is applied after the cached values, so its data overrides them
            // for the securities it covers.
            if (IsStockPool && StockPoolData != null)
            {
                NagativeStockReply(StockPoolData);
            }
            // Rows past the last security are blanked. For example, 8 securities in a 20-item grid
            // clear rows 8 to 19. Only cells with non-empty CellData text are replaced. This step
            // relies on the table having a row for every grid item.
            for (int index = _securities.Count; index < data_grid.Items.Count; index++)
            {
                DataRow row = data_table.Rows[index];
                for (int j = 0; j < data_table.Columns.Count; j++)
                {
                    Weldalio.Sdk.CellData cell_data = row[j] as Weldalio.Sdk.CellData;
                    if (cell_data != null && !string.IsNullOrEmpty(cell_data.ToString()))
                    {
                        row[j] = new CellData(string.Empty, "Brush.Plain", ImageType.LabelImage); ;
                    }
                }
            }


            // For this block, the name in the selected row's security_name column becomes the
            // block that is cast to the linked widgets.
            if (_block == Blocks.dp_fx_bk)
            {
                int selected_index = data_grid.SelectedIndex;
                if (selected_index < 0)
                    return;
                Security security = choosed_security();
                string name = "";
                if (_block == Blocks.dp_fx_bk)
                {
                    // If security_name is not a column, name stays empty and SetBlockIDToGrid
                    // falls back to the selected security's name.
                    int index = (data_table.fields as List<Field>).IndexOf(QuoteField.security_name);
                    if (index >= 0)
                        name = data_table.Rows[selected_index][index].ToString();
                }
                SetBlockIDToGrid(name);
            }
            // Resubscription runs only after every row has been filled.
            do_sub_subscribe();
            // In mini-app mode the grid takes focus and reports the current selection, but only
            // when it has a non-empty name.
            if (IsMiniApp)
            {
                data_grid.Focus();
                Security security = get_selected_security();
                string StockName = get_selected_security_name();
                if (StockName != "")
                    MiniAppEvent?.Invoke(MiniAppType.GridSelectedChanged, security, StockName);
            }
        }
        /// <summary>
        /// Applies each security's data from the reply through update_single_security_data, after
        /// InitRadioEvent has run.
        /// </summary>
        public void NagativeStockReply(RealtimeReplyData reply)
        {
            InitRadioEvent();
            foreach (var pair in reply.data)
            {
                update_single_security_data(pair.Key, pair.Value);
            }

            // All radios are shown first, then those from index 4 down to the reply count are
            // hidden. With 3 entries, indexes 4 and 3 are hidden and 0 to 2 stay visible. With 0
            // entries, indexes 0 to 4 are all hidden. With 5 or more, none are hidden.
            if (_block == Blocks.ai_similiarty_type)
            {
                if (list_radio.Count > 0)
                {
                    foreach (var item in list_radio)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                    for (int i = 4; i > reply.data.Count - 1; i--)
                    {
                        if (i < list_radio.Count)
                            list_radio[i].Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// The results are ORed, so the header scheme is saved once if any header changed, and not
        /// at all otherwise.
        /// </summary>
        void IwencaiHeadUpdate(List<IwencaiField> changed_field)
        {
            bool changed = false;
            foreach (var field in changed_field)
            {
                changed |= update_Iwencai_header(field);
            }
            if (changed)
                list_head_scheme_manager.instance.save();
        }

        /// <summary>
        /// Fills the non-quote fields with the same row-by-index pairing as CacheReply, but does no
        /// blanking and no resubscribe. It returns if there are no such fields.
        /// </summary>
        void CacheIwencaiReply()
        {
            List<Field> request_list = fields.Where(item => !(item is QuoteField)).ToList();
            if (request_list.Count == 0)
                return;

            int i = 0;
            if (_securities == null)
                return;

            foreach (Security security in _securities)
            {
                if (i >= data_table.Rows.Count)
                    return;

                DataRow row = data_table.Rows[i];
                row.BeginEdit();
                cache.UpdateTableRow(security, row, data_table.fields, request_list);
                ++i;
                row.EndEdit();
            }
        }

        /// <summary>
        /// True only when the cast came from the keyboard elf.
        /// </summary>
        bool can_locate(KeyboardElfResultCastArgs args)
        {
            return args.from_type == where_from_type.keyboard_elf;
        }

        /// <summary>
        /// Recovers the search arguments stored in user_data and clears that reference before it
        /// stops the feed. It hands the requestor to the GC timer and then locates the security in
        /// the returned sorted list.
        /// </summary>
        public void handle_dealLocation(Requestor requestor, ReplyData data)
        {
            SortedCollectionRequestArgs req_args = requestor.request_args as SortedCollectionRequestArgs;
            KeyboardElfResultCastArgs args = req_args.user_data as KeyboardElfResultCastArgs;
            req_args.user_data = null;
            StopDataFeed();
            GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
            List<Security> securities = (data as SortedCollectionReplyData).securities;
            locate_by_sercurities(securities, args, false);
            // A screen-result search closes its search popup once the target has been located.
            if (args.from_type == where_from_type.screen_result_search && popup_search != null && popup_search.IsOpen)
                popup_search.IsOpen = false;
        }

        /// <summary>
        /// Same flow for market-list replies, except that this handler cancels the requestor itself
        /// instead of passing it to the GC timer.
        /// </summary>
        public void handle_dealLocation_market_block(Requestor requestor, ReplyData data)
        {
            MarketListRequestArgs req_args = requestor.request_args as MarketListRequestArgs;
            KeyboardElfResultCastArgs args = req_args.user_data as KeyboardElfResultCastArgs;
            req_args.user_data = null;
            StopDataFeed();
            locate_by_sercurities((data as SortedCollectionReplyData).securities, args, false);
            requestor?.Cancel();
        }
     
        /// <summary>
        /// Stores e in tempArgs and ignores a null argument or a bad security. It switches _block
        /// to the argument's block before choosing a path. The three paths are: a sorted-collection
        /// request for this block when the search is a full or screen-result search; a market list
        /// or a plate-block security list for any other non-favourite block; and a synchronous
        /// self-stock query for favourites.
        /// </summary>
        public void DealLocation(KeyboardElfResultCastArgs e)
        {


            tempArgs = e;
            if (tempArgs == null)
            {
                return;
            }
            var args = this.tempArgs;
            if (args == null) return;
            if (args.new_security.IsBad)
                return;

            _block = args.block;
            is_first_requset = false;
            Focus();
            if (args.block == Blocks.jalsavan_hs_bk)
            {

                if (args.from_type == where_from_type.full_search || args.from_type == where_from_type.screen_result_search)
                {
                    StopDataFeed();
                    // Uses the grid's current sort order and field, so the returned list matches
                    // the grid's ordering.
                    var req_args = sort_args.make_sort_args(0, 0, sort_order_type, sort_field);
                    SortedCollectionRequestArgs hs_nh_args = new SortedCollectionRequestArgs((uint)args.block.id, req_args);
                    hs_nh_args.user_data = tempArgs;

                    DataService.Current.Provider.SendRequest(hs_nh_args).DoneUI(handle_dealLocation);
                    return;
                }

            }
            if (args.block != Blocks.my_favourite)
            {

                StopDataFeed();
                // A market block is requested sorted by full_code. locate_by_sercurities then
                // resets the header to full_code, so the list and the grid agree.
                if (args.block.isMarketBlock)
                {
                    Market market;
                    get_block_market(args.block, out market);

                    var req_args = sort_args.make_sort_args<Field>(0, 0, 0, QuoteField.full_code);
                    var args_hs = new MarketListRequestArgs(market, req_args, market_list_func_type.securitylist);
                    args_hs.user_data = args;
                    DataService.Current.Provider.SendRequest(args_hs).DoneUI(handle_dealLocation_market_block);
                    return;
                }
                var security_args = new requestSecuritiesArgs(args.block.id.ToString(), RequestType.plateblock);
                InitTransXml.Instance.GetSecurity(security_args).RequestNewMarketIni((init_req, data) =>
                {
                    StopDataFeed();
                    locate_by_sercurities((data as MarketSecurities).securities, args, false);
                }); //规避盘集合竞价行没有初始化完毕

            }
            else
            {

                // Favourites are read synchronously and located with isfavorite true, which keeps
                // the current sort. The selection is then set to followcode and the securities are
                // requested.
                List<Security> securities = DataService.Current.Provider.selfstock.query();
                locate_by_sercurities(securities, args, true);
                data_grid.SelectedIndex = find_security_index(followcode);
                request_securites();
            }


        }

        /// <summary>
        /// Does nothing for a null or empty list. The chosen security is cast before the membership
        /// check, so it is broadcast even when it is not in q; the rest runs only if its code is in
        /// q.
        /// </summary>
        private void locate_by_sercurities(List<Security> q, KeyboardElfResultCastArgs args, bool isfavorite)
        {
            if (q == null || q.Count == 0) return;
            cast_security(args.new_security);
            if (q.Any((it) => { return it.code.Equals(args.new_security.code); }))
            {
                int replaced_index = q.FindIndex((it) => { return it.code.Equals(args.new_security.code); });

                // Except for favourites and this block, the sort is reset to full_code with no
                // order, so the rows follow q's order.
                if (!isfavorite && !(args.block == Blocks.jalsavan_hs_bk))
                {
                    update_header(QuoteField.full_code, sort_order.none);
                    sort_order_type = sort_order.none;
                    sort_field = QuoteField.full_code;
                }

                short show_count = (short)manager.portview_size;
                followcode = args.new_security;
                // In a screen-result search, if the target is already loaded, the method only
                // selects it. It does not reload rows or change the scrollbar maximum.
                if (this.securities != null && args.from_type == where_from_type.screen_result_search && this.securities.Any((it) => { return it.code.Equals(args.new_security.code); }))
                {
                    data_grid.SelectedIndex = find_security_index(followcode);
                    return;
                }
                else
                {
                    // If the whole list fits on one screen, the grid scrolls to the top and loads
                    // min(q.Count - visible_begin, show_count) items, clamped at zero. For
                    // example, q of 12 with show_count 20 and visible_begin 0 loads 12 rows.
                    if (q.Count <= show_count)
                    {
                        // pull back
                        set__scrollbar_value_unselected(0);

                        done_realy_data(q.GetRange(0, Math.Max(0, Math.Min(q.Count - visible_begin, show_count))));
                    }
                    else if (q.Count - replaced_index < show_count)
                    {
                        visible_begin = show_count - (q.Count - replaced_index);
                        set__scrollbar_value_unselected(q.Count - show_count);


                        done_realy_data(q.GetRange(visible_begin, show_count));
                    }
                    else
                    {
                        set__scrollbar_value_unselected(replaced_index);

                        done_realy_data(q.GetRange(visible_begin, Math.Min(q.Count - visible_begin, show_count)));
                    }
                }
                // The scrollbar maximum tracks the full list length, not just the loaded slice.
                set__scrollbar_maxvalue(q.Count);
            }
        }

        void BelongsSelected(int relatedIndex)
        {
        }

        /// <summary>
        /// With the one-screen scroll setting, a scroll step moves a full page (the current row
        /// count); otherwise it uses the system step count.
        /// </summary>
        void on_applied()
        {
            if (personal_center.instance.GetValue("basic_set/scroll/one_screem") == "true")
            {
                step_count = data_grid.Items.Count;
            }
            else
                step_count = system_step_count;
        }

        /// <summary>
        /// The flag is raised before the timer restarts, so display-index changes made while
        /// reverting are ignored. Stopping and then starting resets the interval.
        /// </summary>
        void RevertColumns()
        {
            ColumnDisplayIndexChangedStop = true;
            RevertColumnTimer.Stop();
            RevertColumnTimer.Start();
        }
        /// <summary>
        /// A null securities list does not return here, because null &lt;= 0 is false. An empty
        /// name falls back to the selection; without a name, the method stops unless futures-stock
        /// linkage is on. Otherwise the name is mapped to a block id and that block is cast.
        /// </summary>
        void SetBlockIDToGrid(string first_name)
        {
            string securityName = "";
            if (securities?.Count <= 0)
            {
                return;
            }

            if (first_name == "")
            {
                securityName = get_selected_security_name();
                if (securityName == "" && !is_futures_stock_link)
                {
                    return;
                }
            }
            else
                securityName = first_name;

            if (securityName == "" && _block == Blocks.dp_fx_bk)
                return;

            // With linkage on and no name, every other groupable block-settable widget in the
            // parent layout gets an empty security list, and the count text shows "0".
            if (securityName == "" && is_futures_stock_link)
            {
                foreach (IBlockSettable related in Helpers.find_visual_Wiget_children<IBlockSettable>(base.ParentLayout))
                {
                    if (related is IGroupable && (related as IGroupable) != this)
                        (related as ISecuritiesSettable).securities = new List<Security>();
                }
                replacecounttext("0");
                return;
            }
            int blockID = InitTransXml.Instance.GetBlockIdByBlockName(securityName);
            Weldalio.Sdk.Block blcok = new Weldalio.Sdk.Block(blockID, securityName);
            cast_block_id(blcok);
        }



        /// <summary>
        /// Adds a handler to a shared command binding, so each call attaches one more handler. The
        /// handler takes focus only for the "search_function" parameter and only while the widget
        /// is visible.
        /// </summary>
        public void app_set_focus_cast_command()
        {
            Weldalio.Sdk.ConsoleCommands.app_set_foucs_command.command_binding.Executed += (sender, e) =>
            {
                if (e.Parameter.ToString() == "search_function")
                {
                    if (!this.IsVisible)
                        return;
                    Focusable = true;
                    Focus();
                    e.Handled = true;

                }
            };
        }
        /// <summary>
        /// Shows a modal tip that a column cannot be placed before the row-number column. The
        /// scheme save is queued at Send priority before ShowDialog; because ShowDialog runs a
        /// nested dispatcher loop, the save executes while the dialog is open.
        /// </summary>
        void ShowColumnChangeTip()
        {
            var area = new MessageBoxControl("当前列不可排在序号之前", Weldalio.Sdk.Controls.message_box_button_type.ok);
            var module_window = new WeldalioWindow(false, false) { Content = area, Width = 310, Height = 170, WindowStartupLocation = WindowStartupLocation.CenterScreen };

            module_window.Focus();
            module_window.Loaded += (sender1, e1) =>
            {
                module_window.SetTitleContent("提示");
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                module_window.MinimizeButton.Visibility = Visibility.Collapsed;

            };
            base.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                save_scheme(true);
            }), System.Windows.Threading.DispatcherPriority.Send);

            module_window.ShowDialog();

        }
        /// <summary>
        /// Wraps child in a vertically centred Label. Padding is 6 on the aligned side for Left or
        /// Right and 0 for Center; Stretch gets no padding set.
        /// </summary>
        FrameworkElementFactory add_label(FrameworkElementFactory child, HorizontalAlignment type)
        {
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Label));
            factory.AppendChild(child);
            factory.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
            factory.SetValue(Control.HorizontalContentAlignmentProperty, type);
            if (type == HorizontalAlignment.Left)
                factory.SetValue(Control.PaddingProperty, new Thickness(6, 0, 0, 0));
            else if (type == HorizontalAlignment.Center)
                factory.SetValue(Control.PaddingProperty, new Thickness(0));
            else if (type == HorizontalAlignment.Right)
                factory.SetValue(Control.PaddingProperty, new Thickness(0, 0, 6, 0));
            return factory;
        }


        /// <summary>
        /// The main-focus flag ends up true only if the secondary-focus flag is not already set.
        /// </summary>
        void set_grid_focus()
        {
            is_set_main_focus_control = true;
            if (is_set_secondary_focus_control == true)
                is_set_main_focus_control = false;
        }

        /// <summary>
        /// The multi-selection is cleared only when neither left Shift nor left Ctrl is held. The
        /// belongs header is refreshed before the UnNeedSelectedChanged check, so it updates even
        /// when that flag suppresses the rest.
        /// </summary>
        void DataGridSelectionChanged(object obj, SelectionChangedEventArgs e)
            {
            if (Keyboard.IsKeyUp(Key.LeftShift) && Keyboard.IsKeyUp(Key.LeftCtrl))
            {
                MultiSelectSecurities.Clear();
            }
            
            if (belongs_window_factory.b_window.CanEidt() && is_releted_page_linkage)
            {
               
                set_belongs_header(false);
            }
            if (UnNeedSelectedChanged)
                return;

            // A bad security is not cast, but mini-app mode still reports the selection if the
            // name is non-empty.
            Security security = get_selected_security();
            if (!security.IsBad)
            {
                cast_security(security);

            }



            if (IsMiniApp)
            {
                string StockName = get_selected_security_name();
                if (StockName != "")
                    MiniAppEvent?.Invoke(MiniAppType.GridSelectedChanged, security, StockName);
                return;
            }
            else
            {
                // For this block or with futures linkage, the selected row's name drives the block
                // cast.
                if (_block == Blocks.dp_fx_bk || is_futures_stock_link)
                {
                    SetBlockIDToGrid("");
                }
            }


            // The event is marked handled on the quotation page and for the AI-similarity blocks,
            // so it stops there instead of reaching further handlers.
            if (is_in_quotation_page)
                e.Handled = true;
            if (_block == Blocks.ai_similiarty_type || _block == Blocks.ai_similarty_belong_block_type)
                e.Handled = true;
        }

        /// <summary>
        /// All three bindings read the same column, item.name, through different converters: one
        /// for the text, one for the image source and one for a size used as both width and height,
        /// which keeps the image square. LastChildFill lets the image, appended last, fill the
        /// space after the text.
        /// </summary>
        DataGridTemplateColumn add_JLR_New_column(RelatedQuotationDefinition item, double width)
        {
            QuoteField field = QuoteField.FromID((uint)item.id);

            m_conrol_columns_defs[field] = item.Copy();

            DataTemplate template = new DataTemplate();
            FrameworkElementFactory JLRTextBlockElement = new FrameworkElementFactory(typeof(RefrenceTextBlock));
            FrameworkElementFactory StateElement = new FrameworkElementFactory(typeof(Image));

            Binding bindText = new Binding(item.name.ToString()) { Converter = new cell_jlr_celldata_converter() };
            JLRTextBlockElement.SetValue(TextBlock.TextProperty, bindText);
            JLRTextBlockElement.SetValue(MarginProperty, new Thickness(0, 0, 3, 0));

            Binding bindSize = new Binding(item.name.ToString()) { Converter = new cell_jlr_cell_size_converter() };
            StateElement.SetValue(Image.WidthProperty, bindSize);
            StateElement.SetValue(Image.HeightProperty, bindSize);


            Binding bindimage = new Binding(item.name.ToString()) { Converter = new cell_jlr_cell_image_converter() };
            StateElement.SetValue(Image.SourceProperty, bindimage);

            DataGridTemplateColumn colum_bk_jlr = new DataGridTemplateColumn() { Width = width };
            DataGridColumnHeader headerNameJLR = add_header(field);

            colum_bk_jlr.Header = headerNameJLR;

            
            FrameworkElementFactory factoryJLRContainer = new FrameworkElementFactory(typeof(DockPanel));
            factoryJLRContainer.SetValue(DockPanel.LastChildFillProperty, true);
            factoryJLRContainer.SetValue(DockPanel.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            factoryJLRContainer.AppendChild(JLRTextBlockElement);
            factoryJLRContainer.AppendChild(StateElement);

            template.VisualTree = factoryJLRContainer;

            colum_bk_jlr.CellTemplate = template;
            return colum_bk_jlr;
        }
        /// <summary>
        /// The check box in this column has no binding, so its state is not tied to the row data.
        /// </summary>
        DataGridTemplateColumn add_ai_similarty_column(RelatedQuotationDefinition item, double width)
        {
            QuoteField field = QuoteField.FromID((uint)item.id);

            m_conrol_columns_defs[field] = item.Copy();

            DataTemplate template = new DataTemplate();
            FrameworkElementFactory factory_check_box = new FrameworkElementFactory(typeof(CheckBox));
            DataGridTemplateColumn colum = new DataGridTemplateColumn() { Width = width };
            DataGridColumnHeader headerName = add_header(field);
            colum.Header = headerName;
            FrameworkElementFactory factory_content = new FrameworkElementFactory(typeof(DockPanel));
            factory_content.SetValue(DockPanel.LastChildFillProperty, true);
            factory_content.AppendChild(factory_check_box);
            template.VisualTree = factory_content;
            colum.CellTemplate = template;

            return colum;
        }
        /// <summary>
        /// The cell is a SecurityNameLabel whose text is bound to the row's data. CacheReply looks
        /// up this label type in each warning row to attach that row's security.
        /// </summary>
        DataGridTemplateColumn add_security_column_StockWarn(RelatedQuotationDefinition item, double width)
        {
            QuoteField field = QuoteField.FromID((uint)item.id);

            m_conrol_columns_defs[field] = item.Copy();

            DataTemplate template = new DataTemplate();
            Binding bindText = new Binding(item.name.ToString()) { Converter = new cell_textCellData_converter() };
            DataGridTemplateColumn colum = new DataGridTemplateColumn() { Width = width };
            DataGridColumnHeader headerName = add_header(field);
            colum.Header = headerName;


            FrameworkElementFactory factoryName = new FrameworkElementFactory(typeof(SecurityNameLabel), "SecurityNameLabe");
            factoryName.SetValue(SecurityNameLabel.CellDataTextProperty, bindText);
            template.VisualTree = factoryName;

            colum.CellTemplate = template;
            return colum;
        }

    }
}
