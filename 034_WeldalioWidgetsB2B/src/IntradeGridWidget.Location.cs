/*
 * Moves the grid to a security picked from keyboard search, copies field replies into data table
 * rows, and builds the grid's template columns. DealLocation chooses where the security list comes
 * from based on the block: a sorted collection, favourites, a market list or a block lookup.
 * locate_by_sercurities then sets the scrollbar and hands done_realy_data the slice of rows to
 * show. The reply handlers pair `securities` with `data_table.Rows` by position. Each column
 * builder stores a copy of its definition in m_conrol_columns_defs under a QuoteField and returns
 * a DataGridTemplateColumn whose cell binds the definition's name through
 * cell_textCellData_converter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core.Protocols;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Core.Common;
using CacheDictionary = System.Collections.Generic.Dictionary<string, string>;
using MultiCacheDictionary = System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>;
using CacheList = System.Collections.Generic.List<string>;
using MultiCacheList = System.Collections.Generic.List<System.Collections.Generic.List<string>>;
using Weldalio.UI.Controls;
using Weldalio.Api.Quotes;
using System.Windows.Threading;
using Weldalio.Sdk.Misc;

namespace Weldalio.Widgets.B2B
{
    public partial class IntradeGridWidget : Widget
        , ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable,
        ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IIntradeBoardTypeSettable,
        IBelongsLocation, IConstituentStock, IGridConf, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable,
        IShanghaiFuturesGettabe, IWeekEventLanguage, IIntradeLocalDataSettable, ISecuritiesChangedable, IGotoMainWindow,
        IFrozenColumnCountSettable, ILocalDataChanged, IIntradeQueryCountSettable, ISecurityGridVScrollPositionChanged,
        IIntradeGridMenuItems, IIntradeRequestFields, ISecurityGridConfig, ISetSecurityGridUI, IIntradeGridMouseEvents
    {
        #region public
        /// <summary>
        /// Applies each security in the reply to its row. On the ai_similiarty_type block it then
        /// shows every radio box and collapses those from index 4 down to the reply count. For
        /// example, 2 records collapse boxes 4, 3 and 2 and leave 0 and 1 visible. With 5 or more
        /// records the loop body never runs, so all boxes stay visible.
        /// </summary>
        public void NagativeStockReply(RealtimeReplyData reply)
        {
            InitRadioEvent();
            foreach (KeyValuePair<Security, Dictionary<Weldalio.Core.Field, object>> record in reply.data)
            {
                update_single_security_data(record.Key, record.Value, -1);
            }
            if (this._block == Blocks.ai_similiarty_type && list_radio.Count > 0)
            {
                foreach (CheckBox item in list_radio)
                {
                    item.Visibility = System.Windows.Visibility.Visible;
                }
                for (int i = 4; i > reply.data.Count - 1; i--)
                {
                    // The radio list can hold fewer than five boxes, so indexes beyond its end are
                    // skipped.
                    if (i < list_radio.Count)
                    {
                        list_radio[i].Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        private void IwencaiTypeUpdate(List<Weldalio.Core.IwencaiField> changed_field)
        {
            bool update_type = false;
            // Passes every changed field to update_Iwencai_type and ORs the results, so the flag
            // is true if any header matched.
            foreach (Weldalio.Core.IwencaiField single_changed_field in changed_field)
            {
                update_type |= update_Iwencai_type(single_changed_field);
            }
        }
        /// <summary>
        /// Finds the first header in Iwencai_update_type_headers that Equals update_field, copies
        /// its type across and returns true. Because of the break, later duplicates are left
        /// unchanged. It returns false when nothing matches.
        /// </summary>
        bool update_Iwencai_type(Weldalio.Core.IwencaiField update_field)
        {
            bool update = false;
            foreach (Weldalio.Core.IwencaiField single_field in Iwencai_update_type_headers)
            {
                if (single_field.Equals(update_field))
                {
                    // If the type setter throws, the exception is swallowed, the search goes on
                    // with the next header and the result stays false unless a later header
                    // matches.
                    try
                    {
                        single_field.type = update_field.type;
                        update = true;
                        break;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return update;
        }
        private void IwencaiHeadUpdate(List<Weldalio.Core.IwencaiField> changed_field)
        {
            bool need_request = false;
            foreach (Weldalio.Core.IwencaiField single_changed_field in changed_field)
            {
                // Every changed field goes through update_Iwencai_header; with OR, a single true
                // result makes need_request true.
                need_request |= update_Iwencai_header(single_changed_field);
            }
        }
        /// <summary>
        /// 延迟处理数据
        /// </summary>
        void HandleReplyDelayed()
        {
            // The timeout is always logged, but a retry is only sent while the widget is visible,
            // so a hidden widget does not keep requesting.
            Logger.Error("Delay timeout Response", true);
            if (IsVisible)
            {
                Logger.Info("retry request", true);
                DoRequestAgain();
            }
        }

        /// <summary>
        /// Copies the changed fields into the rows, pairing the i-th security with the i-th row. It
        /// stops at the first security missing from args.codes or when the rows run out. For
        /// example, with securities A, B, C and codes {A, C}, only A's row is updated because B
        /// ends the loop.
        /// </summary>
        void CacheSecuritiesFieldsReply(NotifyFieldsReplyArgs args)
        {
            List<Field> fields = args.fields;
            // An empty field list means there is nothing to copy, so the rows are not touched.
            if (fields.Count == 0)
                return;
            int index = 0;
            // ToList takes a snapshot, so a change to the securities collection during the loop
            // cannot break the enumeration.
            List<Security> lists = securities?.ToList();
            if (lists == null)
                return;
            foreach (Security security in lists)
            {
                if (index >= data_table.Rows.Count || !args.codes.Contains(security))
                    return;
                DataRow row = data_table.Rows[index];
                UpdateTableRow(security, row, data_table.fields, fields, false);
                index++;
            }
        }
        /// <summary>
        /// Unlike CacheSecuritiesFieldsReply, this handler ignores args.codes and updates every row
        /// by position until the rows run out.
        /// </summary>
        void CacheIwencaiReply(NotifyFieldsReplyArgs args)
        {
            // When the widget is hidden, the cache timer is stopped so no further reply cycles run
            // for it, and this reply is dropped.
            if (!this.IsVisible)
            {
                cache.StopTimer();
                return;
            }
            List<Field> fields = args.fields;
            if (fields.Count == 0)
                return;
            int index = 0;
            List<Security> lists = securities?.ToList();
            if (lists == null)
                return;
            foreach (Security security in lists)
            {
                if (index >= data_table.Rows.Count)
                    return;
                DataRow row = data_table.Rows[index];
                // The DataRow BeginEdit/EndEdit pair turns each row's field writes into one edit,
                // not one per field.
                row.BeginEdit();
                UpdateTableRow(security, row, data_table.fields, fields, false);
                index++;
                row.EndEdit();
            }
        }
        bool can_locate(KeyboardElfResultCastArgs args)
        {
            // Only a search that started in the UI counts as locatable; exchange and client
            // origins return false.
            return args.from_type == where_from_type.UI;
        }
        /// <summary>
        /// Called with a sorted collection that is already loaded. The local securities list
        /// shadows the widget's field and is used only as the list to search in.
        /// </summary>
        public void handle_dealLocation(KeyboardElfResultCastArgs ke_args, SortedCollectionReplyData data)
        {
            this.StopDataFeed();
            List<Security> securities = data.securities;

            locate_by_sercurities(securities, ke_args, false);
            // Only an exchange-originated locate closes the search popup, and only when the popup
            // exists and is open.
            if (ke_args.from_type == where_from_type.exchange && popup_search != null && popup_search.IsOpen)
            {
                popup_search.IsOpen = false;
            }

        }
        /// <summary>
        /// async void: the awaited requests finish after the caller has returned, and an exception
        /// is not passed back to the caller. The args are kept in tempArgs. Null args, a missing
        /// security or one reported bad by IsNullOrBad end the call before any state changes.
        /// </summary>
        public async void DealLocation(KeyboardElfResultCastArgs e)
        {
            tempArgs = e;
            if (tempArgs == null)
                return;
            KeyboardElfResultCastArgs keyboard_elf_args = tempArgs;
            if (keyboard_elf_args == null || keyboard_elf_args.new_security == null)
                return;
            if (Security.IsNullOrBad(keyboard_elf_args.new_security))
                return;
            // The block and first-request flag are updated before any await, so they hold the new
            // block even while the list request is still pending.
            this._block = keyboard_elf_args.block;
            is_first_requset = false;
            this.Focus();

            if (keyboard_elf_args.block == Blocks.jalsavan_hs_bk)
            {
                // For jalsavan_hs_bk, only exchange and client requests take the sorted-collection
                // path. Any other origin falls through to the generic path below.
                if (keyboard_elf_args.from_type == where_from_type.exchange || keyboard_elf_args.from_type == where_from_type.client)
                {
                    this.StopDataFeed();
                    // The request uses the grid's current sort field and order, so the returned
                    // list is ordered the same way as the grid.
                    SortArgs args = new SortArgs(0, 0, sort_order_type,
                         sort_field, default(ExcludeOption), null, default(ExcludeBlockIds));
                    SortedCollectionReplyData data = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(keyboard_elf_args.block.id, args), args);

                    handle_dealLocation(keyboard_elf_args, data);

                    return;
                }

            }
            else if(keyboard_elf_args.block == Blocks.my_favourite)
            {
                // Favourites pass isfavorite true, so the current sort is kept. The followed
                // security's row is then selected and quotes are requested for the list.
                locate_by_sercurities(await GetSelfSecurities(), keyboard_elf_args, true);
                (data_grid as Selector).SelectedIndex = find_security_index(followcode);
                this.request_securites();
                return;
            }

            this.StopDataFeed();

            // Market blocks are resolved to a Market through the ref argument, then the market's
            // list is requested with the current sort.
            if (Weldalio.Core.BlockExtension.isMarketBlock(keyboard_elf_args.block))
            {
                Market market = null;
                get_block_market(keyboard_elf_args.block, ref market);
                MarketListReplyData data = new MarketListReplyData(
                    await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, sort_field, sort_order_type));
                // For these two futures blocks, the market list is replaced by a realtime reply
                // that asks only for unusual_type on the same securities. The first reply and the
                // block's exchange id are used to build it.
                if (keyboard_elf_args.block == Blocks.ShanghaiEngery || keyboard_elf_args.block == Blocks.shang_futures)
                {
                    data = new MarketListReplyData((await NewProtocol.DataCenter.RequestRealtimeV2(data.securities, new List<QuoteField> { QuoteFields.unusual_type })).FirstOrDefault(),
                        keyboard_elf_args.block.GetExchangeIdByBlock());
                }
                this.StopDataFeed();
                locate_by_sercurities(data.securities, keyboard_elf_args, false);
            }
            else
            {
                // Any other block is looked up by its id through InitTransXml, with Blocks.bad
                // passed as the block argument.
                var temp = await InitTransXml.GetSecurity(Weldalio.Core.Blocks.bad, keyboard_elf_args.block.id.ToString(), RequestType.now_reply);
                locate_by_sercurities(temp.ToList(), keyboard_elf_args, false);
            }
        }
        #endregion

        #region private
        /// <summary>
        /// Positions the grid around args.new_security inside the list q and feeds the visible
        /// slice to done_realy_data. A null or empty list does nothing. If no item in q has the
        /// target's Code, only the cast on the next line happens.
        /// </summary>
        void locate_by_sercurities(List<Security> q, KeyboardElfResultCastArgs args, bool isfavorite)
        {
            if (q == null || q.Count == 0)
            {
                return;
            }


            // The target security is broadcast before the search, so other widgets follow it even
            // when it is not in q.
            this.cast_security_logic(args.new_security);
            if (q.Any(it => it.Code.Equals(args.new_security.Code)))
            {
                // Position of the first item whose Code matches; matching is by Code only, not by
                // the full security.
                int index = q.FindIndex(it => it.Code.Equals(args.new_security.Code));

                // Outside favourites and the jalsavan_hs_bk board, locating re-sorts by full code
                // ascending. This keeps the header, the sort field and the order in step with the
                // position index.
                if (!isfavorite && args.block != Blocks.jalsavan_hs_bk)
                {
                    update_header(QuoteFields.full_code, SortOrder.ascending);
                    sort_order_type = SortOrder.ascending;
                    sort_field = QuoteFields.full_code;
                }

                // portview_size is narrowed to short and used as the number of rows that fit in
                // the view.
                var coount = (short)manager.portview_size;
                this.followcode = args.new_security;
                // When the exchange sends a security that is already in the loaded list, only the
                // selection moves. Nothing is re-sliced and no scrollbar change is made.
                if (securities != null && args.from_type == where_from_type.exchange && securities.Any(it => it.Code.Equals(args.new_security.Code)))
                {
                    (data_grid as Selector).SelectedIndex = find_security_index(followcode);
                    return;
                }
                else
                {
                    // The whole list fits, so the scroll goes to the top. For example, 10 items
                    // with a view of 20 and visible_begin 0 give GetRange(0, 10); the Max guards
                    // against a negative count.
                    if (q.Count <= coount)
                    {
                        set__scrollbar_value_unselected(0);
                        done_realy_data(q.GetRange(0, Math.Max(0, Math.Min(q.Count - this.visible_begin, (int)coount))));
                    }
                    else if (q.Count - index < coount)
                    {
                        visible_begin = (int)coount - (q.Count - index);
                        set__scrollbar_value_unselected(q.Count - coount);
                        done_realy_data(q.GetRange(visible_begin, (int)coount));
                    }
                    else
                    {
                        // Otherwise the scrollbar goes to the target's index, and the slice starts
                        // at visible_begin as it stands after that call, capped at both the view
                        // size and the items left.
                        set__scrollbar_value_unselected(index);
                        done_realy_data(q.GetRange(this.visible_begin, Math.Min(q.Count - this.visible_begin, (int)coount)));
                    }
                    // The scrollbar maximum tracks the full list length, not the slice length.
                    this.set__scrollbar_maxvalue(q.Count);
                }
            }
        }
        void BelongsSelected(int relatedIndex)
        {

        }
        private void on_applied()
        {
            // Only the exact string "true" makes one step equal to the current row count; any
            // other value, including a missing one, uses system_step_count.
            if (Weldalio.Sdk.personal_center.instance.GetValue("basic_set/scroll/one_screem") == "true")
            {
                this.step_count = data_table.Rows.Count;
            }
            else
            {
                this.step_count =
                    this.system_step_count;
            }
        }
        void RevertColumns()
        {
            // Display-index change handling stays paused until the timer fires. Stopping before
            // starting makes the countdown begin again, so calls in quick succession lead to a
            // single tick after the last one.
            this.ColumnDisplayIndexChangedStop = true;
            RevertColumnTimer.Stop();
            RevertColumnTimer.Start();
        }
        System.Windows.Controls.Label DrageColumnLabel { get; set; }
        /// <summary>
        /// Resolves a block name, given or taken from the selected security, and casts it to linked
        /// widgets. When futures-stock linking is on and no name is found, it clears the linked
        /// widgets instead.
        /// </summary>
        void SetBlockIDToGrid(string first_name)
        {
            string name = "";

            // With null securities, the lifted comparison null <= 0 is false, so processing goes
            // on; only an empty list returns here.
            if (securities?.Count <= 0)
                return;
            if (first_name == "")
            {
                name = get_selected_security_name();
                // An empty selected name ends the call unless futures-stock linking is on, which
                // needs the empty name to clear the other widgets.
                if (name == "" && !is_futures_stock_link)
                {
                    return;
                }
            }
            else
            {
                name = first_name;
            }

            // On dp_fx_bk an empty name never clears linked widgets; the call just stops.
            if(name=="" && _block==Blocks.dp_fx_bk)
            {
                return;
            }


            Block block;
            if (name == "" && is_futures_stock_link)
            {
                //将所有对应的板块设置为空
                foreach (IBlockSettable blockwidget in Weldalio.Sdk.Helpers.find_visual_Wiget_children<IBlockSettable>(base.ParentModuleGroupObject))
                {
                    // The widget itself is excluded by comparing IGroupable references, so its own
                    // list is kept while only sibling group members are cleared.
                    if (blockwidget is IGroupable && (blockwidget as IGroupable) != this as IGroupable)
                    {
                        (blockwidget as ISecuritiesSettable).securities = new List<Security>();
                    }
                }
                // The count text is reset to "0" to match the cleared siblings, and no block is
                // cast.
                this.replacecounttext("0");
                return;
            }
            else
            {
                // The block id comes from a name lookup, so the resulting Block depends on the
                // name matching an entry InitTransXml knows.
                block = new Block(InitTransXml.GetBlockIdByBlockName(name), name);
            }
            this.cast_block_id(block);
        }
        private void on_set_focus_cast(object sender, ExecutedRoutedEventArgs e)
        {
            // Reacts only to the "search_function" parameter; other parameters pass through
            // untouched.
            if (e.Parameter.ToString() == "search_function")
            {
                // A hidden widget leaves e unhandled, so another handler on the shared command can
                // take the focus.
                if (!this.IsVisible)
                {
                    return;
                }
                this.Focusable = true;
                this.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Subscribes to a shared command binding; each call adds one more subscription, so it
        /// should run once per widget.
        /// </summary>
        public void app_set_focus_cast_command()
        {
            Weldalio.Sdk.ConsoleCommands.app_set_foucs_command.command_binding.Executed +=
                new System.Windows.Input.ExecutedRoutedEventHandler(on_set_focus_cast);
        }
        void ShowColumnChangeTip()
        {
            // The flag stays true for as long as the dialog is open, because ShowDialog blocks
            // until the window closes.
            isMessageBoxControlShow = true;
            MessageBoxControl widget = new MessageBoxControl("当前列不可排在序号之前", message_box_button_type.yes_);
            WeldalioWindow module_window = new WeldalioWindow(false, false)
            {
                Content = widget,
                Width = 310,
                Height = 170,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            module_window.HideMaxAndMinBtn();
            module_window.Focus();

            // The title text and caption margin are set only once the window has loaded.
            module_window.Loaded += delegate
            {
                module_window.SetTitleContent("提示");
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            };

            module_window.ShowDialog();
            isMessageBoxControlShow = false;
        }
        /// <summary>
        /// Wraps child in a Label factory that is vertically centred, with 6 units of padding on
        /// the aligned side and none when centred. Stretch matches no case, so no padding is set
        /// for it.
        /// </summary>
        private System.Windows.FrameworkElementFactory add_label(System.Windows.FrameworkElementFactory child, System.Windows.HorizontalAlignment type)
        {
            System.Windows.FrameworkElementFactory label = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.Label));
            label.AppendChild(child);
            label.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
            label.SetValue(Control.HorizontalContentAlignmentProperty, type);
            switch (type)
            {
                case HorizontalAlignment.Left:
                    label.SetValue(Border.PaddingProperty, new Thickness(6, 0, 0, 0));
                    break;
                case HorizontalAlignment.Center:
                    label.SetValue(Border.PaddingProperty, ThickNessHelper.zero);
                    break;
                case HorizontalAlignment.Right:
                    label.SetValue(Border.PaddingProperty, new Thickness(0, 0, 6, 0));
                    break;
            }
            return label;
        }

        /// <summary>
        /// The secondary focus flag takes priority: when it is set, the main flag ends up false, so
        /// this call never leaves both flags true.
        /// </summary>
        private void set_grid_focus()
        {
            this.is_set_main_focus_control = true;
            if (this.is_set_secondary_focus_control)
            {
                this.is_set_main_focus_control = false;
            }
        }
        private async void DataGridSelectionChanged(object obj, SelectionChangedEventArgs e)
        {
            // Handled stops the routed SelectionChanged from reaching parent handlers on the
            // quotation page and the two AI blocks; the body below still runs.
            if (is_in_quotation_page)
            {
                e.Handled = true;
            }
            if (_block == Blocks.ai_similiarty_type || _block == Blocks.ai_similarty_belong_block_type)
            {
                e.Handled = true;
            }
            // Only the left Shift and Ctrl keys are checked, and multi-selection is cleared only
            // when both are up.
            if (Keyboard.IsKeyUp(Key.LeftShift) && Keyboard.IsKeyUp(Key.LeftCtrl))
            {
                MultiSelectSecurities.Clear();
            }
            // The belongs header is refreshed before the UnNeedSelectedChanged check, so it
            // updates even when the rest of the selection handling is skipped.
            if (BelongsWindow.Current.CanEidt() && is_releted_page_linkage)
            {
                await set_belongs_header();
            }
            if (UnNeedSelectedChanged)
            {
                return;
            }
            Security security = get_selected_security();
            if (security != null)
            {
                this.cast_security(security);
            }
            // With futures-stock linking on, every selection change sends the selected security's
            // block to the linked widgets.
            if (this.is_futures_stock_link)
            {
                this.SetBlockIDToGrid("");
            }
        }

        /// <summary>
        /// JLR column: the definition's id becomes a string-typed QuoteField key, and the cell is a
        /// WeldalioGridJLRCell bound to the column named item.name. Its header is built without the
        /// item's alignment, unlike the other builders.
        /// </summary>
        private System.Windows.Controls.DataGridTemplateColumn add_JLR_New_column2(RelatedQuotationDefinition item, double width)
        {
            QuoteField field = new QuoteField((uint)item.id, "", FieldDataType.string_, 1);
            m_conrol_columns_defs[field] = item.Copy();
            DataTemplate dataTmpl = new DataTemplate();

            //setup the CellTemplate
            Binding binding = new Binding(item.name.ToString());
            binding.Converter = new cell_textCellData_converter();

            System.Windows.Controls.DataGridTemplateColumn column = new System.Windows.Controls.DataGridTemplateColumn();
            column.Width = width;

            System.Windows.Controls.Primitives.DataGridColumnHeader headerText = add_header(field);
            column.Header = headerText;


            FrameworkElementFactory label_d = new FrameworkElementFactory(typeof(Weldalio.Sdk.WeldalioGridJLRCell), "WeldalioGridJLRCell");
            label_d.SetValue(Weldalio.Sdk.WeldalioGridJLRCell.CellJLRDataTextProperty, binding);

            dataTmpl.VisualTree = label_d;
            column.CellTemplate = dataTmpl;
            return column;
        }

        /// <summary>
        /// Cell is a centred CheckBox in a DockPanel with no binding, so a box's state is not taken
        /// from the row's data. Width comes from the caller, and the header uses the item's
        /// alignment.
        /// </summary>
        private System.Windows.Controls.DataGridTemplateColumn add_ai_similarty_column(RelatedQuotationDefinition item, double width)
        {

            QuoteField field = new QuoteField((uint)item.id, "", FieldDataType.string_, 1);
            m_conrol_columns_defs[field] = item.Copy();
            DataTemplate dataTmpl = new DataTemplate();


            FrameworkElementFactory cell_checkbox = new FrameworkElementFactory(typeof(CheckBox));
            cell_checkbox.SetValue(CheckBox.VerticalAlignmentProperty, VerticalAlignment.Center);
            cell_checkbox.SetValue(CheckBox.HorizontalAlignmentProperty, HorizontalAlignment.Center);

            DataGridTemplateColumn column = new DataGridTemplateColumn();
            column.Width = width;

            System.Windows.Controls.Primitives.DataGridColumnHeader headerText = add_header(field, item.alignment);
            column.Header = headerText;

            FrameworkElementFactory dp = new FrameworkElementFactory(typeof(DockPanel));
            dp.SetValue(DockPanel.LastChildFillProperty, true);
            dp.AppendChild(cell_checkbox);

            dataTmpl.VisualTree = dp;
            column.CellTemplate = dataTmpl;
            return column;
        }

        /// <summary>
        /// Same cell as add_security_column (a SecurityNameLabel bound through the converter), but
        /// the width is supplied by the caller.
        /// </summary>
        private System.Windows.Controls.DataGridTemplateColumn add_security_column_StockWarn(RelatedQuotationDefinition item, double width)
        {

            QuoteField field = new QuoteField((uint)item.id, "", FieldDataType.string_, 1);
            m_conrol_columns_defs[field] = item.Copy();
            DataTemplate dataTmpl = new DataTemplate();

            //setup the CellTemplate
            Binding binding = new Binding(item.name.ToString());
            binding.Converter = new cell_textCellData_converter();

            System.Windows.Controls.DataGridTemplateColumn column = new System.Windows.Controls.DataGridTemplateColumn();
            column.Width = width;

            System.Windows.Controls.Primitives.DataGridColumnHeader headerText = add_header(field, item.alignment);
            column.Header = headerText;


            FrameworkElementFactory label_d = new FrameworkElementFactory(typeof(SecurityNameLabel), "SecurityNameLabe");
            label_d.SetValue(SecurityNameLabel.CellDataTextProperty, binding);

            dataTmpl.VisualTree = label_d;
            column.CellTemplate = dataTmpl;
            return column;
        }

        /// <summary>
        /// Name cell with its width from the definition. The main-contractor flag and font size key
        /// are set as plain values when the factory is built, so later changes to them do not reach
        /// columns already built.
        /// </summary>
        private System.Windows.Controls.DataGridTemplateColumn add_security_new_column(RelatedQuotationDefinition item)
        {
            QuoteField field = new QuoteField((uint)item.id, "", FieldDataType.string_, 1);
            m_conrol_columns_defs[field] = item.Copy();
            DataTemplate dataTmpl = new DataTemplate();

            //setup the CellTemplate
            Binding binding = new Binding(item.name.ToString());
            binding.Converter = new cell_textCellData_converter();


            System.Windows.Controls.DataGridTemplateColumn column = new System.Windows.Controls.DataGridTemplateColumn();
            column.Width = item.width;

            System.Windows.Controls.Primitives.DataGridColumnHeader headerText = add_header(field, item.alignment);
            column.Header = headerText;


            FrameworkElementFactory label_d = new FrameworkElementFactory(typeof(Weldalio.Sdk.WeldalioGridNameCell),"WeldalioGridNameCell");
            label_d.SetValue(Weldalio.Sdk.WeldalioGridNameCell.IsFromMainContractorListProperty, this.is_MainContractorList);
            label_d.SetValue(Weldalio.Sdk.WeldalioGridNameCell.CellNameDataTextProperty, binding);
            // The font size key is applied only when non-empty; otherwise the cell keeps its
            // default size.
            if (!string.IsNullOrEmpty(this.FixedFontSizeKey))
            {
                label_d.SetValue(BaseGridCell.GridCellFontSizeKeyProperty, this.FixedFontSizeKey);
            }

            dataTmpl.VisualTree = label_d;
            column.CellTemplate = dataTmpl;
            return column;
        }

        /// <summary>
        /// Security name column whose width comes from the definition itself, not from a caller
        /// argument.
        /// </summary>
        private System.Windows.Controls.DataGridTemplateColumn add_security_column(RelatedQuotationDefinition item)
        {
            QuoteField field = new QuoteField((uint)item.id, "", FieldDataType.string_, 1);
            m_conrol_columns_defs[field] = item.Copy();
            DataTemplate dataTmpl = new DataTemplate();

            //setup the CellTemplate
            Binding binding = new Binding(item.name.ToString());
            binding.Converter = new cell_textCellData_converter();

            double width = item.width;
            System.Windows.Controls.DataGridTemplateColumn column = new System.Windows.Controls.DataGridTemplateColumn();
            column.Width = width;

            System.Windows.Controls.Primitives.DataGridColumnHeader headerText = add_header(field, item.alignment);
            column.Header = headerText;


            FrameworkElementFactory label_d = new FrameworkElementFactory(typeof(SecurityNameLabel), "SecurityNameLabe");
            label_d.SetValue(SecurityNameLabel.CellDataTextProperty, binding);

            dataTmpl.VisualTree = label_d;
            column.CellTemplate = dataTmpl;
            return column;
        }

        /// <summary>
        /// Unlike the other builders, the key is the caller's field, not one built from item.id, so
        /// the stored definition matches the field the caller uses.
        /// </summary>
        private System.Windows.Controls.DataGridTemplateColumn add_indextext_column(RelatedQuotationDefinition item, Field field, double width)
        {
            m_conrol_columns_defs[field] = item.Copy();

            DataTemplate dataTmpl = new DataTemplate();

            //setup the CellTemplate
            Binding binding = new Binding(item.name.ToString());
            binding.Converter = new cell_textCellData_converter();

            System.Windows.Controls.DataGridTemplateColumn column = new System.Windows.Controls.DataGridTemplateColumn();
            column.Width = width;

            System.Windows.Controls.Primitives.DataGridColumnHeader headerText = add_header(field, item.alignment);
            column.Header = headerText;

            FrameworkElementFactory label_d = new FrameworkElementFactory(typeof(IndexGridCell), "IndexGridCell");
            label_d.SetValue(IndexGridCell.CellDataIndexTextProperty, binding);
            dataTmpl.VisualTree = label_d;
            column.CellTemplate = dataTmpl;
            return column;
        }


        #endregion
    }
}
