using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.UI.Controls;

namespace Module.SecurityGrid
{
    /// <summary>
    /// 内部这个区域比较复杂的，不建议去尝试理解,除原SecurityListWidget里需要fields的地方外
    /// </summary>
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable,
        ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, Weldalio.Sdk.Controls.ISecurityGridConfigurable,
        IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable,
        IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable,
        IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe
    {
        /// <summary>
        /// 再次构造列
        /// </summary>
        private void cg(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTextColumn column = e.Column as DataGridTextColumn;
            // Columns registered in DisableColums are left as generated. The match is by reference
            // against the generated column.
            foreach (var pair in DisableColums)
            {
                if ((pair.Value) == column)
                {
                    return;
                }
            }
            //列索引
            int index = data_grid.Columns.Count;
            // The new column's position is the count of columns already added, so the Nth
            // generated column reads head_list[N] and _fields_array[N]. For example, with three
            // columns present the new one reads entry 3.
            var head = head_list[index];
            var field = _fields_array[index];
            // Unsupported field ids are collapsed rather than skipped, so positions in the two
            // arrays and the two index dictionaries stay aligned.
            if (list_head_scheme_manager.UnSurportIds.IndexOf(field.id) >= 0)
            {
                column.Visibility = Visibility.Collapsed;
            }
            else
            {
                column.Width = new DataGridLength(head.width);
            }
            // Columns inside the frozen range are capped at 160 wide. For example, with
            // frozencolumncount 2, columns 0 and 1 get the cap.
            if (index < frozencolumncount)
            {
                column.MaxWidth = 160;
            }
            // Each column gets its own copy of the theme cell style, so the setters added below
            // affect only this column.
            Style _cell_style = Theme.MakeCellStyleCopy();


            #region 设置%1的表头.
            // A header named "排序" with id 0 marks the grid as having an index column, and that
            // column may not be dragged elsewhere.
            if (head.name == "排序" && head.id == 0)
            {
                this.is_has_index = true;
                e.Column.CanUserReorder = false;
            }
            // Records where the name column sits, in Bell_ColumIndex.
            if (head.name == "名称"
                && head.id == (long)QuoteField.security_name.id)
            {
                this.Bell_ColumIndex = index;
            }
            #endregion
            #region Add
            // Only one builder runs per column. Builders that replace e.Column must store the
            // replacement in both _column_index and _column_disply_index, because ch later sets
            // DisplayIndex on those stored objects.
            if (head.id == (long)QuoteField.JLR_NEW.id)
            {
                e.Column = add_JLR_New_column(head, head.width);
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
            }
            else if (head.id == (long)QuoteField.AISimiliartyIsOverlap.id && _block == Blocks.ai_similiarty_type)
            {
                e.Column = add_ai_similarty_column(head, head.width);
                e.Column.CanUserReorder = false;
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
                e.Column.MaxWidth = 30;
            }
            else if (index > 0 && field.Equals(QuoteField.zero))
            {
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
            }
            else if (head.id == (long)QuoteField.security_name.id && _block != Blocks.ai_similarty_belong_block_type && _block != Blocks.ai_similiarty_type)
            {
                e.Column = add_security_column(head);
                if (index < frozencolumncount)
                {
                    e.Column.MaxWidth = 160;
                }
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
            }
            else if (field is IwencaiField)
            {
                e.Column = add_iwencai_column(head, head.width);
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
            }
            else//下面的其他字段
            {
                // Every other field keeps the generated text column. A copy of its header
                // definition is stored in m_conrol_columns_defs, keyed by field.
                m_conrol_columns_defs[field] = head.Copy();
                if (head.id == (long)QuoteField.latest.id)
                {
                    // For the latest-price field, the cell background is bound to the row property
                    // named after the header and passed through background_color_converter.
                    Binding bind = new Binding(head.name.ToString());
                    background_color_converter convert = new background_color_converter();
                    bind.Converter = convert;
                    _cell_style.Setters.Add(new Setter(Label.BackgroundProperty, bind));
                }
                _cell_style.Setters.Add(get_forground_setter(head));
                _column_index[index] = column;
                _column_disply_index[index] = column;

                column.Header = add_header(field);

                // All text cells are vertically centred with 6 units of horizontal padding.
                Style textstyle = new Style(typeof(TextBlock));
                textstyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
                textstyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 0, 6, 0)));

                // Name and selection text is trimmed with an ellipsis. Code, name and LKYY are
                // left-aligned, and every other field is right-aligned.
                if (field.Equals(QuoteField.security_name) || field.Equals(QuoteField.security_selection))
                    textstyle.Setters.Add(new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis));
                if (field.Equals(QuoteField.full_code) || field.Equals(QuoteField.security_name) || field.Equals(QuoteField.LKYY))
                {
                    textstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                }
                else
                {
                    textstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                }
                column.ElementStyle = textstyle;
                column.CellStyle = _cell_style;
            }
            #endregion
        }

        //改变view的列的时候，grid的列的change事件也会被触发
        //这时_column_disply_index的key和value会不匹配
        //_column_index除了初始化列的时候用到外，就是为了配合_column_disply_index来
        private void ch(object sender, EventArgs e)
        {
            // Each key in _column_disply_index is the intended position, so reapplying it undoes
            // any order the grid took when the view's columns changed.
            foreach (var pair in _column_disply_index)
            {
                pair.Value.DisplayIndex = pair.Key;
            }
            // Clears the change flag, shows the tip and stops RevertColumnTimer, so the reordering
            // is not reverted a second time.
            ColumnDisplayIndexChangedStop = false;
            ShowColumnChangeTip();
            RevertColumnTimer.Stop();
        }

        #region  New Methods

        /// <summary>
        /// 隐藏搜索框.
        /// </summary>
        private void cl()
        {
            // Reuses the popup-hiding handler with the search input box as sender.
            hide_search_popup(security_search.search_input_box, null);
        }

        /// <summary>
        /// 左键搜索
        /// </summary>
        private void cm(object sender, MouseButtonEventArgs e)
        {
            // Hit-tests inside lb_search. The flag is set only when the click landed on the
            // related-search label or image, matched by element name.
            IInputElement element = lb_search.InputHitTest(e.GetPosition(lb_search));
            bool flag = false;
            if (element != null)
            {
                if (element is Label && (element as Label).Name == "hotpage_search_lb" || element is Image && (element as Image).Name == "hotpage_search_image")//点击的还是相关搜索的label
                {
                    flag = true;
                }
            }
            // While the search box or its list has focus, a click anywhere except those two
            // elements closes the popup.
            if (security_search.search_input_box.IsFocused || security_search.listBox.IsFocused)
            {
                if (!flag)//搜索框获得焦点,或者列表获得焦点时触发的单击事件
                {
                    hide_search_popup(sender, null);
                    return;
                }
            }
        }

        /// <summary>
        /// 右键菜单
        /// </summary>
        private void cr(object sender, MouseButtonEventArgs e)
        {
            // The check item is enabled only when the user has checked something. Marking the
            // event handled stops it from routing further once the drop menu opens.
            check_item.IsEnabled = SelfStockManager.instance.IsUserHaschecked();
            DropContextMenu.IsOpen = true;
            e.Handled = true;
        }

        /// <summary>
        /// 清除恢复按钮的背景
        /// </summary>
        private void cs(object sender, MouseEventArgs e)
        {
            restore_combo.Background = Brushes.Transparent;
        }

        /// <summary>
        /// 恢复处理
        /// </summary>
        private void ct(object sender, MouseButtonEventArgs e)
        {
            // When the restore combo is not showing, this performs the restore. Otherwise the
            // click opens the drop menu below restore_head_text.
            if (restore_combo == null || !restore_combo.IsVisible)
            {
                sort_field = QuoteField.zero;
                // The favourites sort type is reset only in the favourites block. cu resets it in
                // every block.
                if (_block.Equals(Blocks.my_favourite))
                {
                    SelfStockManager.instance.sort_type = SelfStockSortType.nothing;
                }
                restore_combo.Visibility = Visibility.Visible;
                restore_head_text.Visibility = Visibility.Collapsed;
                if (sort_column_header != null && sort_column_header.Content is TextBlock)
                {
                    (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).UniqueName.Contains("股票分类标记") ? (" ") : (sort_column_header.Tag as Field).UniqueName;
                    sort_column_header = null;
                }

                // Scrolls to the top, marks the next request as a first request, clears the
                // selection and reloads.
                set_scrollbar_value(0);

                is_first_requset = true;
                data_grid.UnselectAll();
                request_securites();
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.description, BratenorBurying.action, "排序", "恢复");
            }
            else
            {
                DropContextMenu.PlacementTarget = restore_head_text;
                DropContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                DropContextMenu.IsOpen = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// 恢复按钮
        /// </summary>
        private void cu(object sender, MouseButtonEventArgs e)
        {
            // Unconditional restore: clears sort_field and the self-stock sort type, then restores
            // the header text without the classification-marker special case.
            sort_field = QuoteField.zero;
            SelfStockManager.instance.sort_type = SelfStockSortType.nothing;
            if (sort_column_header != null && sort_column_header.Content is TextBlock)
            {
                (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).UniqueName;
                sort_column_header = null;
            }

            set_scrollbar_value(0);

            is_first_requset = true;
            data_grid.UnselectAll();
            request_securites();
        }

        /// <summary>
        /// 是否为当前板块
        /// </summary>
        private bool cv(BlockStockItem q)
        {
            // Predicate that matches a block item to the current block by id.
            return q.id == _block.id;
        }

        /// <summary>
        /// 普通的点击事件，里面有恢复功能
        /// </summary>
        private void cw(object sender, MouseButtonEventArgs e)
        {
            // sort_field and the self-stock sort type are always cleared. The header text,
            // scrolling and reload happen only when a sorted header is recorded.
            sort_field = QuoteField.zero;
            SelfStockManager.instance.sort_type = SelfStockSortType.nothing;
            if (sort_column_header != null && sort_column_header.Content is TextBlock)
            {
                (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).UniqueName.Contains("股票分类标记") ? string.Empty : (sort_column_header.Tag as Field).UniqueName;
                sort_column_header = null;//这样就把恢复按键给drop了.
                //以下为关注跟主力合约同列
                if (MainAndFollow != null && weldalio_func == weldalio_function.financial_portrait)
                {
                    //当前页面的股票显示数量，关注跟主力合约同列
                    short count = (short)manager.portview_size;
                    //传入排序参数
                    if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                    {
                        SetScrollToSpecifyIndex(visible_begin, count, new sort_args<Field>(visible_begin - 1, 0, sort_order_type, sort_field));
                        SetScrollIndexByValue(visible_begin - count);
                    }
                    else if (MainAndFollow.Item1 && MainAndFollow.Item2)
                    {
                        SetScrollToSpecifyIndex(visible_begin, count, new sort_args<Field>(visible_begin - 1, 0, sort_order_type, sort_field));
                        SetScrollIndexByValue(visible_begin + count);
                    }
                }
                else
                {
                    // Default restore path: top of list, first-request flag, no selection, reload.
                    set_scrollbar_value(0);

                    is_first_requset = true;
                    data_grid.UnselectAll();
                    request_securites();
                }
            }
        }

        /// <summary>
        /// 关闭所有弹窗
        /// </summary>
        private void cx(object sender, MouseEventArgs e)
        {
            // Closes each open popup and stops its timer. mini_trend_pop is checked for null
            // because it may not exist.
            if (source_popup.IsOpen)
            {
                source_popup.IsOpen = false;
                source_popup_timer.Stop();
            }

            if (extrend_cell_popup.IsOpen)
            {
                extrend_cell_popup.IsOpen = false;
                extrend_popup_timer.Stop();
            }

            if (mini_trend_pop != null && mini_trend_pop.IsOpen)
            {
                mini_trend_pop.IsOpen = false;
                mini_trend_popup_timer.Stop();
            }
        }

        /// <summary>
        /// 将一条或多条股票加入自选股表格
        /// </summary>
        private void cy(object sender, RoutedEventArgs e)
        {
            // Uses the multi-select aware selection.
            List<Security> selected = GetSelectedSecuritiesWithMuitlSelect();
            if (selected.Count > 0)
            {
                // When the personal setting "function_set/myfavourte/up" is "true", each security
                // is inserted at position 0, so the selection ends up in reverse order at the top.
                // For example, A, B, C becomes C, B, A, followed by the old list. Otherwise they
                // are appended in range order.
                if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
                {
                    foreach (Security security in selected)
                    {
                        DataService.Current.Provider.selfstock.insert_at(0,security);
                    }
                }
                else
                {
                    DataService.Current.Provider.selfstock.range += selected;
                }
                // Listeners get the new favourites count and the current block.
                if (UpdateSecurityLabel != null && UpdateSecurityLabel.GetInvocationList().Count() != 0)
                {
                    UpdateSecurityLabel(DataService.Current.Provider.selfstock.query().Count(), this._block);
                }
            }
            // The selection reset and reload run even when nothing was selected.
            set_defaut_selectItem();
            request_securites();

            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.description, BratenorBurying.action, "加入自选股", "右键");
        }

        /// <summary>
        /// 将股票从自选股表格中减去
        /// </summary>
        private void cz(object sender, RoutedEventArgs e)
        {
            // Unlike cy, nothing is removed, refreshed or recorded when the selection is empty.
            List<Security> selected = GetSelectedSecuritiesWithMuitlSelect();
            if (selected.Count > 0)
            {
                DataService.Current.Provider.selfstock.removes(selected);
                if (UpdateSecurityLabel != null && UpdateSecurityLabel.GetInvocationList().Count() != 0)
                {
                    UpdateSecurityLabel(DataService.Current.Provider.selfstock.query().Count(), this._block);
                }
                set_defaut_selectItem();
                request_securites();

                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.description, BratenorBurying.action, "删除自选股", "右键");
            }
        }

        /// <summary>
        /// 从当前板块中删除
        /// </summary>
        private void da(object sender, RoutedEventArgs e)
        {
            // Removes the selected securities from the current block by its id. The reset and
            // reload run only when more than one row was selected.
            BlockStockManager.current.DelSecurityToBlock(_block.id, GetSelectedSecuritiesWithMuitlSelect());
            if (this.data_grid.SelectedItems.Count > 1)
            {
                set_defaut_selectItem();
                request_securites();
            }
        }

        private void db(object sender, RoutedEventArgs e)
        {
            // Fills the first MaxCount items of StockBlockMenu with one block each, with the tag
            // holding the block item. The loop stops at MaxCount even if more blocks exist.
            int index = 0;
            foreach (BlockStockItem item in BlockStockManager.current.GetBlockList())
            {
                if (index >= BlockStockManager.current.MaxCount)
                {
                    break;
                }
                var menuitem = StockBlockMenu.Items[index] as MenuItem;
                menuitem.Visibility = Visibility.Visible;
                menuitem.Header = item.name;
                menuitem.Tag = item;
                index++;
            }

            // The separator is taken as the second-to-last menu item. It is shown only when at
            // least one block was listed.
            var separator = StockBlockMenu.Items[StockBlockMenu.Items.Count - 2] as Separator;
            if (separator != null)
            {
                if (index == 0)
                {
                    separator.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    separator.Visibility = System.Windows.Visibility.Visible;
                }
            }
            // Hides the unused block slots. For example, with MaxCount 10 and 3 blocks, items 0 to
            // 2 show and items 3 to 9 collapse.
            while (index < BlockStockManager.current.MaxCount)
            {
                var menuitem2 = StockBlockMenu.Items[index] as MenuItem;
                menuitem2.Visibility = Visibility.Collapsed;
                index++;
            }
        }

        /// <summary>
        /// 股市便签
        /// </summary>
        private void dc(object sender, RoutedEventArgs e)
        {
            ShowStickyWindow();
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.description, BratenorBurying.action, "股市便签", "右键");
        }
        private void dd(object sender, MouseButtonEventArgs e)
        {
            // Forwards to the shared check-menu click handler.
            on_click_check_menu(sender, e);
        }

        private void de(object sender, RoutedEventArgs e)
        {
            // Forwards to the shared check context-menu handler.
            on_check_context_menu(sender, e);
        }

        /// <summary>
        /// 所属板块
        /// </summary>
        private void df(object sender, RoutedEventArgs e)
        {
            // Shows the window and sets its header at once.
            var window = belongs_window_factory.b_window.getWindow();
            window.Visibility = Visibility.Visible;
            set_belongs_header(true);
            //第一次loaded后就会取消事件，第二次打开的时候用刚才序号取相关的数据
            window.Loaded -= set_belongs_header;
            window.Loaded += set_belongs_header;
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.description, BratenorBurying.action, "所属板块", "右键");
        }
        /// <summary>
        /// 股票预警
        /// </summary>
        private void dg(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.description, BratenorBurying.action, "股票预警", "右键");
            // Requests realtime data for the Warn.list_fields of the single selected security. The
            // warning dialog opens in the completion callback with that reply, and the requestor
            // is then handed to GC_Timer_Instance.
            var select_security = get_selected_security();
            var reqargs = new RealtimeRequestArgs(new List<Security>() { select_security }, Warn.list_fields);
            var request = DataService.Current.Provider.SendRequest(reqargs);
            request.DoneUI((Requestor, data) =>
            {
                var reply_data = data as RealtimeReplyData;
                Weldalio.Sdk.StockWarn.GetInstance.AddWarnDialog(select_security, reply_data, true);


                GC_Timer_Instance.GetInstance().AddNewRequest(Requestor);

            });

        }

        /// <summary>
        /// 多股同列
        /// </summary>
        private void dh(object sender, RoutedEventArgs e)
        {
            // Navigates to the multi-stock page before preparing it, then records the action
            // through both tracking APIs.
            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.MultiStockPage, null);
            goto_multi_stock_page();
            Bratenor.Current.SendAction(string.Empty, string.Empty, "列表.多股同列", Bratenor.input_mode_type.mouse__left_button_down, "多股同列", "多股同列", string.Empty);
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.description, BratenorBurying.action, "多股同列", "右键");
        }

        /// <summary>
        /// 板块股分享：多选时分享选中的股票，否则取当前列表和板块内的股票，最多50支
        /// </summary>
        private void di(object sender, RoutedEventArgs e)
        {
            // The share dialog is modal, owned by the main window, centred on screen and not
            // resizable. The current block is passed in.
            BlockShareWindow blockShareWindow = new BlockShareWindow() { Owner = System.Windows.Application.Current.MainWindow, WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen, ResizeMode = ResizeMode.NoResize, BorderThickness = new Thickness(1), block = this._block };
            // With more than one row selected, exactly the selected securities are shared.
            if (data_grid.SelectedItems.Count > 1)
            {
                blockShareWindow.securities = get_selected_securities();
            }
            else
            {
                var securities_sharing = new List<Security>();

                // The loaded list is copied only when it holds fewer than 50. With 50 or more, the
                // list starts empty and is filled from the source alone.
                if (this._securities != null && this._securities.Count < 50)
                {
                    securities_sharing.AddRange(this._securities);
                }

                if (securities_sharing.Count < 50)
                {
                    var remain_securities = default(List<Security>);

                    // Favourites use the provider's order while unsorted and the manager's sorted
                    // query otherwise. Other blocks use their stored securities, excluding entries
                    // marked IsBad.
                    if (_block == Blocks.my_favourite)
                    {
                        remain_securities = SelfStockManager.instance.sort_type == SelfStockSortType.nothing ? DataService.Current.Provider.selfstock.query() : SelfStockManager.instance.query();
                    }
                    else
                    {
                        remain_securities = BlockStockManager.current.GetBlockSecurities(_block.id);
                        remain_securities = remain_securities.Where(code => !code.IsBad).ToList();
                    }

                    // Adds securities not already present until 50 is reached. For example, 30
                    // loaded plus a 40-stock block that overlaps by 25 gives 30 + 15 = 45.
                    foreach (var security in remain_securities)
                    {
                        if (securities_sharing.IndexOf(security) < 0)
                        {
                            securities_sharing.Add(security);
                            if (securities_sharing.Count >= 50)
                            {
                                break;
                            }
                        }
                    }
                }

                blockShareWindow.securities = securities_sharing;
            }

            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.description, BratenorBurying.action, "板块股分享", "右键");

            blockShareWindow.EnableEscapeQuit();
            blockShareWindow.ShowDialog();
        }
        /// <summary>
        /// 新建板块
        /// </summary>
        private void dl(object sender, RoutedEventArgs e)
        {
            // At the block limit, only the limit tip is shown.
            if (BlockStockManager.current.GetBlockList().Count >= BlockStockManager.current.MaxCount)
            {
                Helpers.ShowMaxBlockTip(Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
                return;
            }

            // A new block is registered only when the dialog's result is not IsBad. Any selected
            // securities are then added to it, and only then is the action recorded.
            var block = Helpers.ShowCreateNewBlockWindow(Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
            if (!block.IsBad)
            {
                BlockStockManager.current.AddBlock(block.name, block.id);
                var selecteds = GetSelectedSecuritiesWithMuitlSelect();
                if (selecteds.Count > 0)
                {
                    BlockStockManager.current.AddSecurityToBlock(block.id, selecteds);
                }
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.description, BratenorBurying.action, "新建板块", "右键");
            }
        }

        /// <summary>
        /// 名称弹窗的计时处理，鼠标不在单元格上时关闭弹窗
        /// </summary>
        private void dm(object sender, EventArgs e)
        {
            // On each tick, hit-tests the pointer over the grid. The name popup closes and the
            // timer stops when nothing is hit, the hit is outside any cell, or that cell is not
            // under the mouse. Otherwise the timer keeps ticking.
            Point p = Mouse.GetPosition(data_grid);
            IInputElement obj = data_grid.InputHitTest(p);
            if (obj != null)
            {
                DataGridCell cell = Helpers.get_nearest_parent_with_type<DataGridCell>(obj as DependencyObject);
                int index = Helpers.get_nearest_parent_with_type<DataGridRow>(cell).GetIndex();
                if (cell == null)
                {
                    PopName.IsOpen = false;
                    PopName_popup_timer.Stop();
                    return;
                }

                if (!cell.IsMouseOver)
                {
                    PopName.IsOpen = false;
                    PopName_popup_timer.Stop();
                    return;
                }
            }
            else
            {
                PopName.IsOpen = false;
                PopName_popup_timer.Stop();
                return;
            }
        }

        /// <summary>
        /// 打开迷你趋势图
        /// </summary>
        private void dq(object sender, EventArgs e)
        {
            //不会有提前触发mouseleave,mouseover的情况，针对pad用户3秒的逻辑，只会在pc端用户移动快操作时有影响
            //有些用户习惯鼠标移动较快到目标位置，这时，没有停稳且没到目标位置之前，趋势图弹出来了，焦点在原界面，导致键盘控制异常
            if (!this.IsMouseOver)
            {
                // The mini trend popup opens only while the pointer is over the widget and the
                // owning window is active.
                return;
            }
            // The owning window is looked up once and cached in the window field.
            if (window == null)
            {
                window = Helpers.get_nearest_parent_with_type<WeldalioWindow>(data_grid);
            }
            if (window != null)
            {
                if (!window.IsActive)
                {
                    return;
                }
            }
            // Stopping the timer after opening means each start of the timer opens the popup at
            // most once.
            mini_trend_pop.IsOpen = true;
            mini_trend_popup_timer.Stop();
        }

        /// <summary>
        /// 将当前光标置空
        /// </summary>
        private void dr(object sender, EventArgs e)
        {
            // Resets precell to null.
            precell = null;
        }

        /// <summary>
        /// escape推出趋势
        /// </summary>
        private void ds(object sender, ExecutedRoutedEventArgs e)
        {
            // Closes the extended trend popup and stops its timer, if it is open.
            if (extrend_cell_popup.IsOpen)
            {
                extrend_popup_timer.Stop();
                extrend_cell_popup.IsOpen = false;
            }

        }

        /// <summary>
        /// 有趋势的事件处理
        /// </summary>
        private void dt(object sender, EventArgs e)
        {
            //不会有提前触发mouseleave,mouseover的情况，针对pad用户3秒的逻辑，只会在pc端用户移动快操作时有影响
            //有些用户习惯鼠标移动较快到目标位置，这时，没有停稳且没到目标位置之前，趋势图弹出来了，焦点在原界面，导致键盘控制异常
            if (window == null)
            {
                window = Helpers.get_nearest_parent_with_type<WeldalioWindow>(data_grid);
            }
            if (window != null)
            {
                if (!window.IsActive)
                {
                    return;
                }
            }

            // Opens the extended trend popup, then stops its timer so it does not reopen on the
            // next tick.
            extrend_cell_popup.IsOpen = true;
            extrend_popup_timer.Stop();
        }

        /// <summary>
        /// 清空趋势图
        /// </summary>
        private void du(object sender, EventArgs e)
        {
            // Resets precell to null, the same as dr.
            precell = null;
        }

        /// <summary>
        /// 关闭来源弹窗和迷你趋势图
        /// </summary>
        private void dv(object sender, ExecutedRoutedEventArgs e)
        {
            // Closes the source popup and the mini trend popup, stopping each timer. The null
            // check covers a mini trend popup that was never created.
            if (source_popup.IsOpen)
            {
                source_popup_timer.Stop();
                source_popup.IsOpen = false;
            }
            if (mini_trend_pop != null && mini_trend_pop.IsOpen)
            {
                mini_trend_popup_timer.Stop();
                mini_trend_pop.IsOpen = false;
            }
        }

        #endregion
    }

}
