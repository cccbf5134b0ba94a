/*
 * Drives the intraday securities grid: it builds the column set for a board type, sizes and tints
 * the grid, mirrors horizontal scrolling between option grids, and fetches the visible page of
 * sorted securities. SetScrollToSpecifyIndex is the central paging path. It records the first
 * visible row and the sort choice, then routes by block kind to local lists, favourites, self or
 * strategy blocks, or a server-side sorted collection, and passes the page to done_realy_data
 * directly or through handle_scroll_request. The column add, delete and reorder commands share
 * m_conrol_columns_defs, DisableColums and _column_disply_index. A deleted column is hidden at
 * zero width and parked in DisableColums so a later add can revive it. All three end by flagging
 * the request list for recalculation and restarting the data feed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets.B2B
{
    public partial class IntradeGridWidget:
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
        /// <summary>
        /// Applies a board type: rebuilds head_list and fields from that board's column
        /// definitions, in definition order. Each call removes this widget's compare-data handlers
        /// and subscribes them again only when the position_increase_daily column is shown.
        /// </summary>
        public void SetBoardType(intrade_board_type type)
        {
            // The board type is stored first because add_column_by_command and the ReloadedType
            // fallbacks read m_b2b_board_type later.
            m_b2b_board_type = type;
            var items_defs = list_head_scheme_manager.instance.get_items_defs(m_b2b_board_type);
            head_list = items_defs.ToArray();
            var flist = new List<Field>();
            foreach (var def in head_list)
            {
                // A definition without itext is a plain quote column keyed by its numeric id.
                // Otherwise a field already held in related_obj is reused. Failing that, one is
                // built from text, and intradeid takes precedence over itext.
                if (String.IsNullOrEmpty(def.itext))
                {
                    flist.Add(new QuoteField((uint)def.id, def.name));
                }
                else
                {
                    var wf = def.related_obj as IwencaiField;
                    if (wf != null)
                    {
                        flist.Add(wf);
                        continue;
                    }
                    var intradefield = def.related_obj as IntradeField;
                    if (intradefield != null)
                    {
                        flist.Add(intradefield);
                        continue;
                    }
                    if (!string.IsNullOrWhiteSpace(def.intradeid))
                    {
                        flist.Add(IntradeField.from_ui_text(def.name, def.intradeid));
                    }
                    else
                    {
                        flist.Add(IwencaiField.from_ui_text(def.name, def.itext));
                    }
                }
            }
            fields = flist;
            // Removing before any re-adding keeps repeated SetBoardType calls from attaching the
            // same handler twice. Removing a delegate that is not attached does nothing.
            good_future_compare_data.instance.receive_data_changed -= on_good_future_compare_data_changed;
            market_future_compare_data.instance.receive_data_changed -= on_market_future_compare_data_changed;
            // The compare-data feeds only matter when the position_increase_daily column is
            // present. Each feed is attached only for the custom sorting mode it serves.
            if (flist.Any(it => it.FieldID.Equals(QuoteFields.position_increase_daily.FieldID)))
            {
                if (is_block_custom_sorting)
                {
                    good_future_compare_data.instance.receive_data_changed += on_good_future_compare_data_changed;
                }
                if (is_market_custom_sorting)
                {
                    market_future_compare_data.instance.receive_data_changed += on_market_future_compare_data_changed;
                }
            }
        }

        /// <summary>
        /// This handler acts only outside market request mode, and the market handler below acts
        /// only inside it. So for a given value of is_market_request, at most one of the two
        /// triggers request_securites.
        /// </summary>
        private void on_good_future_compare_data_changed(object sender, stocklist_changed_args e)
        {
            if (is_market_request)
                return;
            request_securites();
        }

        private void on_market_future_compare_data_changed(object sender, stocklist_changed_args e)
        {
            if (!is_market_request)
                return;
            request_securites();
        }

        /// <summary>
        /// The header, the current sort and the default sort all take the same field. A field that
        /// is not a QuoteField becomes null in all three.
        /// </summary>
        public void SetDefaultFields(Field field, SortOrder order)
        {
            update_header(field as QuoteField, order);
            sort_field = field as QuoteField;
            defaultFiled = field as QuoteField;
            sort_order_type = order;
        }

        public void SetGrid(string fontSizeProperty)
        {
            // Header and rows share row_height so they line up. The horizontal scroll bar is
            // hidden here, so sideways movement relies on the scroll methods below.
            data_grid.ColumnHeaderHeight = row_height;
            data_grid.RowHeight = row_height;
            data_grid.SetFontSizeKey(fontSizeProperty);
            data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }

        public void Resize(double newwidth, bool ordered, int orderindex)
        {
            try
            {
                // GetTemplateChild is protected, so it is called through reflection to reach the
                // grid's template scroll viewer. The vertical scroll bar width is then taken off
                // the space to share.
                var scrollviewer = typeof(DataGrid).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(data_grid, new object[] { "DG_ScrollViewer" }) as ScrollViewer;
                double width = 0;
                if (scrollviewer != null)
                {
                    var scroll = scrollviewer.Template.FindName("PART_VerticalScrollBar", scrollviewer) as ScrollBar;
                    width = scroll.Width;
                }
                // Columns are sized at 80 units each, and an ordered grid reserves 30 for its
                // order column. Example: 500 left, ordered gives count = (470/80)+1 = 6 and
                // eachWidth = 470/5 = 94, so one column is 30 and five are 94. Unordered gives
                // 500/80 = 6 columns of 83.33.
                newwidth -= width;
                int WIDTH = 80;
                int orderWidth = 30;
                int count = 0;
                double eachWidth = 0;
                if (ordered)
                {
                    count = (int)((newwidth - orderWidth) / WIDTH) + 1;
                    eachWidth = (newwidth - orderWidth) / (count - 1);
                }
                else
                {
                    count = (int)newwidth / WIDTH; ;
                    eachWidth = newwidth / count;
                }

                // When fewer columns exist than would fit, the width is spread over the existing
                // columns, so each becomes wider than 80. Columns past count keep their previous
                // width.
                if (count > data_grid.Columns.Count)
                {
                    count = data_grid.Columns.Count;
                    if (ordered)
                    {
                        eachWidth = (newwidth - orderWidth) / (count - 1);
                    }
                    else
                    {
                        eachWidth = newwidth / count;

                    }
                }
                for (int i = 0; i < count; i++)
                {
                    if (ordered && orderindex == i)
                    {
                        data_grid.Columns[i].Width = orderWidth;
                    }
                    else
                    {
                        data_grid.Columns[i].Width = eachWidth;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so any widths assigned before the failure stay as they
                // are.
                Logger.Error("IntradeGridWidget.Resize:" + ex.Message);
            }
        }
        public void SetBackgroundColor(Dictionary<Security, string> backgroundDic, bool refreshNow)
        {
            // The map is stored even when no repaint is requested, so a later call with refreshNow
            // paints with it.
            _backgroundDic = backgroundDic;
            if (!refreshNow)
                return;
            // The work is queued on the UI thread, and UpdateLayout runs first so row containers
            // exist. ContainerFromIndex returns null for rows without a generated container, and
            // those rows are skipped.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                data_grid.UpdateLayout();
                var dataitems = securities?.ToList();
                if (dataitems == null || _backgroundDic == null)
                    return;
                // Every row is reset to transparent first, so a security that left the map does
                // not keep its old colour.
                for (int i = 0; i < this.data_grid.Items.Count; i++)
                {
                    var raw = (DataGridRow)this.data_grid.ItemContainerGenerator.ContainerFromIndex(i);
                    if (raw != null)
                        raw.SetBackgroundKey(BrushKeys.Transparent);
                }

                // Row i is matched to the i-th entry of securities, so that list and the table
                // rows must stay in the same order. The loop stops at data_table's row count.
                int index = 0;
                foreach (var security in dataitems)
                {
                    if (index >= data_table.Rows.Count)
                    {
                        break;
                    }
                    if (_backgroundDic.ContainsKey(security))
                    {
                        var raw = (DataGridRow)this.data_grid.ItemContainerGenerator.ContainerFromIndex(index);
                        if (raw != null)
                            raw.SetBackgroundKey(_backgroundDic[security]);
                    }
                    index++;
                }
            }));
        }

        void scrollView_ValueChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only call and put option grids react, and only while the pointer is over this grid.
            // An offset set through OptionMoveHScroll while the pointer is elsewhere is therefore
            // not broadcast back to its partner.
            if (this.is_calloption || is_putoption)
            {
                if (!this.IsMouseOver)
                {
                    return;
                }
                if (scrollView == null)
                    return;
                OptionHScrollMoved?.Invoke(scrollView.HorizontalOffset);
                // The tracking action is sent on the first user scroll, after which the flag is
                // cleared.
                if (_firstMoveOptionHScroll)
                {
                    WeldalioBratenor.Current.SendActionInPage(25103, BratenorInputDevice.Mouse, BratenorUserInput.PageScrolled, BratenorBurying.Slice, "横向滚动条", "期权");
                    _firstMoveOptionHScroll = false;
                }
            }
        }
        /// <summary>
        /// The offset is mirrored as Maximum minus value, so a partner scrolled right moves this
        /// grid left. Example: Maximum 300 and value 100 gives offset 200. A value of 500 is
        /// clamped to 300, giving offset 0.
        /// </summary>
        public void OptionMoveHScroll(double value)
        {
            if (scrollView == null || hScrollBar == null)
            {
                return;
            }

            if (value > hScrollBar.Maximum)
            {
                value = hScrollBar.Maximum;
            }
            this.scrollView.ScrollToHorizontalOffset(hScrollBar.Maximum - value);
        }
        public void MoveHScrollToEnd(bool moveToLeft)
        {
            // Nothing happens until columns have been indexed by reset_column_pos. The selected
            // row is kept in view while the first or last display-index column is brought into
            // view.
            if (_column_disply_index.Count == 0)
            {
                return;
            }
            if (moveToLeft)
            {
                this.data_grid.ScrollIntoView(this.data_grid.SelectedItem, this._column_disply_index[0]);
            }
            else
            {
                this.data_grid.ScrollIntoView(this.data_grid.SelectedItem, this._column_disply_index[this._column_disply_index.Count - 1]);
            }
        }
        public async Task SetScrollToSpecifyIndex(int value)
        {
            // A request for the row already at the top is skipped. Otherwise the page size comes
            // from the manager's viewport and the current sort arguments are used.
            if (this.visible_begin == value)
            {
                return;
            }
            await SetScrollToSpecifyIndex(value, -1, this.GetSortArgs);
        }

        public async Task SetScrollToSpecifyIndex(int value, int visible_row_count, SortArgs sort_Args)
        {
            try
            {
                // -1 means "use the viewport size". The overload above always passes it.
                if (visible_row_count == -1)
                {
                    visible_row_count = (int)this.manager.portview_size;
                }
                if (value < 0)
                {
                    return;
                }
                // The selection, follow code, first visible row and scroll value are reset before
                // any early return. A request refused because the widget is hidden still leaves
                // this state for the next one.
                set_defaut_selectItem();
                followcode = Security.BadSecurity;
                visible_begin = value;
                manager.scroll_value = (double)value;

                // The previous sort field is passed along before sort_field is overwritten, so the
                // header update receives both the old and the new field.
                if (sort_Args.sort_by != null)
                {
                    Field pre_sort_field = sort_field;
                    update_headerByLinkTable(sort_Args.sort_by, sort_Args.order, pre_sort_field);
                    sort_field = sort_Args.sort_by;
                    sort_order_type = sort_Args.order;
                }

                // Stopping DelayRequestTimer keeps a pending delayed request from firing after
                // this direct one.
                DelayRequestTimer.Stop();
                if (!IsLoaded || !IsVisible || ActualWidth <= 0)
                {
                    return;
                }
                // While several rows are selected, no page is fetched, so the multi-selection is
                // not replaced.
                if (this.data_grid.SelectedItems.Count > 1)
                {
                    return;
                }
                if (_block.IsBad)
                {
                    set_scroll_bar_visibility(false);
                    return;
                }

                int _left_row_count = visible_row_count;
                if (_left_row_count <= 0)
                {
                    set_scroll_bar_visibility(false);
                    return;
                }

                // Scrolling at or past the end stops the feed and empties the grid instead of
                // requesting an empty page.
                if (value >= total_count)
                {
                    StopDataFeed();
                    securities = new List<Security> { };
                    empty_security_grid();
                    return;
                }

                // The page is trimmed to the rows that remain. Example: total 105, begin 100, 20
                // visible gives 5 rows.
                if (visible_begin + (short)visible_row_count > total_count)
                {
                    visible_row_count = (short)(total_count - visible_begin) == 0 ? 1 : (short)(total_count - visible_begin);
                }
                SortArgs grid_sort_args = new SortArgs(visible_begin, (short)visible_row_count, sort_order_type, sort_field);
                // Favourites with no sort field are paged locally in stored order. With a sort
                // field they fall through to the later favourites branch, which asks the server to
                // sort.
                if (_block == Blocks.my_favourite && sort_field == QuoteFields.zero)
                {
                    var securities = await GetSelfSecurities();
                    if (securities.Count - this.visible_begin <= 0)
                    {
                        this.securities = new List<Security>();
                        empty_security_grid();
                        return;
                    }
                    // The slice is clamped to what is left. Example: 30 securities, begin 25, 10
                    // visible gives Min(5, 10) = 5, so GetRange(25, 5).
                    done_realy_data(securities.GetRange(this.visible_begin, Math.Max(0, Math.Min(securities.Count - this.visible_begin, (int)visible_row_count))));
                }
                else if (_block.IsSelfBlockOrStrategyBlock())
                {
                    // Bad codes are dropped first. An empty result stops pushing, hides the scroll
                    // bar and, when UpdateAvgHandle has subscribers, calls it with -99999.
                    var securities = BlockStockManager.current.GetBlockSecurities(_block.id);
                    securities = securities.Where(code => !code.IsNullOrBad()).ToList();
                    if (securities == null || securities.Count <= 0)
                    {
                        PushStop();
                        this.securities = securities;
                        set_scroll_bar_visibility(false);
                        if (UpdateAvgHandle != null && UpdateAvgHandle.GetInvocationList().Length != 0)
                        {
                            UpdateAvgHandle(-99999);
                        }
                        return;
                    }
                    _local_securities = securities;
                    // Without a sort field the block is paged locally. It is optionally re-sorted
                    // when SelfStockManager's sort_type selects it, and the scroll maximum is set
                    // to the list length. With a sort field the server sorts the whole list and
                    // returns the requested window.
                    if (sort_field.Equals(QuoteFields.zero))
                    {
                        if (SelfStockManager.instance.sort_type == SelfStockSortType.刷新)
                        {
                            _local_securities = SelfStockManager.instance.CheckSort(_local_securities);
                        }
                        set__scrollbar_maxvalue(_local_securities.Count);
                        done_realy_data(_local_securities.GetRange(this.visible_begin, Math.Max(0, Math.Min(_local_securities.Count - this.visible_begin, (int)visible_row_count))));
                    }
                    else
                    {
                        var _block_reply_data = new SortedCollectionReplyData((await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, grid_sort_args)), grid_sort_args, null);
                        handle_scroll_request(_block_reply_data);

                    }
                }
                else if (_block == Blocks.my_favourite)
                {
                    var securities = await GetSelfSecurities();
                    if (securities.Count <= 0)
                    {
                        StopDataFeed();
                        this.securities = new List<Security>();
                        empty_security_grid();
                        return;
                    }
                    var _block_reply_data = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, grid_sort_args), grid_sort_args);
                    handle_scroll_request(_block_reply_data);
                }
                else if (_block == Blocks.local_securities)
                {
                    // This branch pages the list held in _local_securities. The option-second path
                    // makes no sorted request here.
                    var securities = _local_securities;
                    if (securities == null || securities.Count <= 0)
                    {
                        PushStop();
                        return;
                    }
                    if (is_option_second)
                    {
                        StockLinkClass.instance.GetStockLink("");
                    }
                    else
                    {
                        var raw = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, grid_sort_args);
                        // A timed-out reply triggers DoRequestAgain instead of painting an empty
                        // page.
                        if (raw.IsTimeOutResponse())
                        {
                            DoRequestAgain();
                            return;
                        }
                        var _block_reply_data_local_securities = new SortedCollectionReplyData(raw, grid_sort_args);
                        handle_scroll_request(_block_reply_data_local_securities);
                    }
                }
                else
                {
                    // All other blocks ask the server for the sorted collection of the block id.
                    // args carries the same values as grid_sort_args.
                    if (grid_sort_args.IsBad)
                    {
                        return;
                    }
                    SortArgs args = new SortArgs(visible_begin, (short)visible_row_count, sort_order_type, sort_field);
                    SortedCollectionReplyData _block_reply_data = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id, args), args);
                    handle_scroll_request(_block_reply_data);
                }
            }
            catch
            { }
        }

        private void handle_scroll_request(ReplyData data)
        {
            // A reply is treated as empty only when total is at most 0 and securities is non-null
            // with a count of at most 0. A null securities list makes that comparison false, so it
            // still goes to done_realy_data.
            SortedCollectionReplyData _reply = data as SortedCollectionReplyData;
            if (_reply.total <= 0 && _reply.securities?.Count <= 0)
            {
                // On an empty reply the old sort header's text is restored and sorting falls back.
                // Favourites sorted by a field return to unsorted; everything else sorts by rise
                // percentage descending.
                if (_block.Equals(Blocks.my_favourite) && !sort_field.Equals(QuoteFields.zero))
                {
                    // The header text goes back to the field's display name, except that names
                    // containing the marker text shown are replaced by a single space.
                    if (sort_column_header != null && sort_column_header.Content is TextBlock)
                    {
                        (sort_column_header.Content as TextBlock).Text = ((sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记")) ? " " : ((sort_column_header.Tag as Field).GetFieldDisplayName());
                        sort_column_header = null;
                    }

                    update_header(QuoteFields.zero, SortOrder.Descend);
                }
                else
                {
                    if (sort_column_header != null && sort_column_header.Content is TextBlock)
                    {
                        (sort_column_header.Content as TextBlock).Text = ((sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记")) ? " " : ((sort_column_header.Tag as Field).GetFieldDisplayName());
                        sort_column_header = null;
                    }
                    update_header(QuoteFields.rise_percentage, SortOrder.Descend);
                }
                // Only sz_t clears the grid on an empty reply. Other blocks keep showing their
                // current rows.
                if (_block.Equals(Blocks.sz_t))
                {
                    securities = new List<Security> { };
                    empty_security_grid();
                }
                return;
            }
            done_realy_data(_reply.securities);
        }


        private void InitRadioEvent()
        {
            // This only applies to the ai_similiarty_type block, and it is wired only once. A
            // non-empty list_radio means the handlers are already attached.
            if (_block != Blocks.ai_similiarty_type)
            {
                return;
            }
            if (list_radio == null)
            {
                list_radio = new List<CheckBox>();
            }
            if (list_radio.Count != 0)
            {
                return;
            }

            // The check boxes are collected from the grid's visual tree.
            // set_ratio_list_check_status later addresses them by data_table row index, so the two
            // orders must match.
            list_radio = data_grid.find_visual_children<CheckBox>().ToList();
            if (list_radio.Count == 0)
            {
                return;
            }

            foreach (var raido in list_radio)
            {
                raido.ToolTip = "点击可以叠加该股票的分时";
                raido.PreviewMouseLeftButtonDown += (sender, e) =>
                    {
                        var loca = e.GetPosition(data_grid);
                        double row_height = data_grid.RowHeight;
                    };
                raido.Checked += (sender, e) =>
                {
                    // Checks made while is_mouse_click_checked is set are ignored.
                    // set_ratio_list_check_status sets that flag before it assigns IsChecked.
                    if (this.is_mouse_click_checked)
                    {
                        return;
                    }
                    // Column 1 of the row is taken as the security code. Convert.ToUInt32 throws
                    // if that text is not numeric.
                    var row_data = raido.CommandParameter;
                    var sele_security = (row_data as DataRowView).Row[1];
                    var se_check = Convert.ToUInt32(sele_security.ToString());
                    var token = NewProtocol.CurrentToken.Info.Account;
                    // The related codes are kept per account in users\<account>\over_lap.ini,
                    // under section Trend, keyed by this widget's Security. The value is a
                    // space-separated list: adding B to " A " gives " A  B ".
                    string path = AppDomain.CurrentDomain.BaseDirectory + $@"users\{token}\over_lap.ini";
                    var old_related_stocks = ini_file.GetPrivateProfileString("Trend", Security.ToString(), "", path);
                    if (old_related_stocks.IndexOf(sele_security.ToString()) < 0)
                    {
                        var str = old_related_stocks + " " + sele_security + " ";
                        ini_file.WritePrivateProfileString("Trend", Security.ToString(), str, path);
                        Ask_related_stock_add_to_trend?.Invoke(se_check);
                    }
                };
                raido.Unchecked += (sender, e) =>
                {
                    if (!is_mouse_click_checked)
                    {
                        return;
                    }
                    var row_data = raido.CommandParameter;
                    var sele_security = (row_data as DataRowView).Row[1];
                    var token = NewProtocol.CurrentToken.Info.Account;
                    string path = AppDomain.CurrentDomain.BaseDirectory + $@"users\{token}\over_lap.ini";
                    var old_related_stocks = ini_file.GetPrivateProfileString("Trend", Security.ToString(), "", path);
                    if (old_related_stocks.IndexOf(sele_security.ToString()) > 0)
                    {
                        // Removing "code " leaves the leading space in place, which matches the
                        // spacing the Checked handler writes.
                        old_related_stocks = old_related_stocks.Replace(sele_security.ToString() + " ", "");
                        ini_file.WritePrivateProfileString("Trend", Security.ToString(), old_related_stocks, path);
                        Ask_remove_from_trend?.Invoke((uint)sele_security);
                    }
                };
            };
        }
        public void set_ratio_list_check_status(Security se, string se_name)
        {
            // This does nothing until InitRadioEvent has collected the boxes, or while the widget
            // is hidden or showing another block.
            if (list_radio == null || list_radio.Count == 0)
            {
                return;
            }
            if (!IsLoaded || !IsVisible || block != Blocks.ai_similiarty_type)
            {
                return;
            }

            var token = NewProtocol.CurrentToken.Info.Account;
            string path = AppDomain.CurrentDomain.BaseDirectory + $@"users\{token}\over_lap.ini";
            var rows = ini_file.GetPrivateProfileString("Trend", Security.ToString(), "", path);

            // Each box is checked when its row's code appears in the stored list for this Security
            // after position 0. Every other box is unchecked.
            foreach (DataRow row in data_table.Rows)
            {
                if (rows.IndexOf(row[1].ToString()) > 0)
                {
                    is_mouse_click_checked = true;
                    list_radio[data_table.Rows.IndexOf(row)].IsChecked = true;
                }
                else
                {
                    is_mouse_click_checked = true;
                    list_radio[data_table.Rows.IndexOf(row)].IsChecked = false;
                }
            }
        }
        internal void reset_column_pos(RelatedQuotationDefinition[] column_array)
        {
            try
            {
                // ColumnDisplayIndexChangedStop is held true while DisplayIndex values are
                // assigned and cleared afterwards, including after the fallback.
                this.ColumnDisplayIndexChangedStop = true;
                var new_column_array_list = column_array.ToList();
                int column_index = this.data_grid.Columns.Count - 1;
                foreach (var column in this.data_grid.Columns)
                {
                    if (column.Header is DataGridColumnHeader)
                    {
                        DataGridColumnHeader column_header = column.Header as DataGridColumnHeader;
                        Field column_field = column_header.Tag as Field;
                        // A column whose field was parked in DisableColums is collapsed to zero
                        // width and re-tagged as the zero field, so it is handled as a placeholder
                        // below.
                        if (DisableColums.ContainsKey(column_field))
                        {
                            DisableColums[column_field] = column;
                            column_header.Tag = Weldalio.Core.QuoteFields.zero;
                            column.MinWidth = 0;
                            column.Width = 0;
                            column_field = QuoteFields.zero;
                        }
                        // Placeholder columns, meaning the zero field with no display name, are
                        // pushed to the end, counting down from the last index. Example: with 5
                        // columns, two placeholders get 4 and 3.
                        if (column_field.Equals(QuoteFields.zero) && string.IsNullOrEmpty(column_field.GetFieldDisplayName()))
                        {
                            column.DisplayIndex = column_index--;
                            _column_disply_index[column.DisplayIndex] = column;
                            continue;
                        }
                        // Every other column takes the position of its definition in column_array.
                        // A field missing from m_conrol_columns_defs throws and leads to the
                        // ReloadedType rebuild below.
                        var conrol_column = m_conrol_columns_defs[column_field];
                        column.DisplayIndex = new_column_array_list.IndexOf(conrol_column);
                        _column_disply_index[column.DisplayIndex] = column;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reordering rebuilds the board's columns from column_array
                // through ReloadedType.
                ReloadedType(m_b2b_board_type, column_array, "reset");
            }
            this.ColumnDisplayIndexChangedStop = false;
            // The column layout changed, so the requested field list is recalculated before the
            // feed restarts.
            is_need_calc_request_list = true;
            RestartDataFeed();
        }

        /// <summary>
        /// Only the first column whose definition no longer appears in column_array is removed,
        /// because the loop breaks after one. The column is hidden rather than removed from the
        /// grid and parked in DisableColums, so add_column_by_command can revive it.
        /// </summary>
        internal void delete_column_by_command(RelatedQuotationDefinition[] column_array)
        {
            try
            {
                var new_column_array_list = column_array.ToList();
                foreach (var column in this.data_grid.Columns)
                {
                    if (column.Header is DataGridColumnHeader)
                    {
                        DataGridColumnHeader column_header = column.Header as DataGridColumnHeader;
                        Field column_field = column_header.Tag as Field;
                        if (column_field.Equals(QuoteFields.zero))
                        {
                            continue;
                        }
                        var conrol_column = m_conrol_columns_defs[column_field];
                        if (new_column_array_list.IndexOf(conrol_column) < 0)
                        {
                            column_header.Tag = QuoteFields.zero;
                            column.MinWidth = 0;
                            column.Width = 0;
                            m_conrol_columns_defs.Remove(column_field);
                            DisableColums[column_field] = column;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ReloadedType(m_b2b_board_type, column_array, "reset");
            }
            is_need_calc_request_list = true;
            RestartDataFeed();
        }
        internal void add_column_by_command(RelatedQuotationDefinition[] column_array)
        {
            // The saved definitions, or the system defaults when none are saved, give the previous
            // column count. If column_array is not longer than that, nothing is added.
            var items_defs = list_head_scheme_manager.instance.get_items_defs(m_b2b_board_type);
            if (items_defs == null || items_defs.Count == 0)
            {
                items_defs = list_head_scheme_manager.instance.get_system_items_defs(m_b2b_board_type);
            }
            if (items_defs == null)
            {
                return;
            }
            int old_column_count = items_defs.Count;
            int new_column_count = column_array.Length;
            int subtract_column_count = new_column_count - old_column_count;
            if (subtract_column_count <= 0)
            {
                return;
            }
            var fields_ = new List<Field>();
            var definations_ = new List<RelatedQuotationDefinition>();
            // New columns are taken from the end of column_array, one for each extra entry.
            // Example: 10 saved and 12 in the array examines indices 11 and 10. A null entry still
            // counts toward that number.
            for (int i = column_array.Length - 1; subtract_column_count > 0; i--)
            {
                var alias = column_array[i];
                if (alias != null)
                {
                    Field field;
                    if (alias.related_obj != null)
                    {
                        field = alias.related_obj as Field;
                    }
                    else
                    {
                        field = new QuoteField((uint)alias.id, alias.name);
                    }
                    // A field parked by an earlier delete is revived in place: its width is
                    // restored, MinWidth is set to 20, and its definition is re-registered. No new
                    // table column is created for it.
                    if (DisableColums.ContainsKey(field))
                    {
                        var column = DisableColums[field];
                        column.MinWidth = 20;
                        column.Width = alias.width;
                        m_conrol_columns_defs[field] = alias;
                        (column.Header as DataGridColumnHeader).Tag = field;
                        DisableColums.Remove(field);
                        subtract_column_count--;
                        continue;
                    }
                    fields_.Add(field);
                    definations_.Add(alias);
                }
                subtract_column_count--;
            }
            // When every added column was a revived one, only the reorder is needed, and
            // reset_column_pos restarts the feed.
            if (fields_.Count <= 0)
            {
                reset_column_pos(column_array);
                return;
            }
            var new_head_list = head_list.ToList();
            foreach (var item in definations_)
            {
                new_head_list.Add(item);
            }
            head_list = new_head_list.ToArray();
            var new__fields_array = _fields_array.ToList();
            new__fields_array.AddRange(fields_);
            _fields_array = new__fields_array.ToArray();
            // ItemsSource is detached while fields and table columns are appended, then
            // re-attached to the table's DefaultView. cache.fields receives the extended field
            // list at the same time.
            this.data_grid.ItemsSource = null;
            cache.fields = new__fields_array;
            foreach (var item in fields_)
            {
                data_table.fields.Add(item);
                data_table.add_field_column(item);
            }
            this.data_grid.ItemsSource = data_table.DefaultView;
            // The final reorder places the appended columns where column_array puts them.
            reset_column_pos(column_array);
            is_need_calc_request_list = true;
            RestartDataFeed();
        }
    }
}
