/*
 * Event handlers for the security grid widget. As WPF auto-generates each DataGrid column, the
 * column-generation handler looks up that column's head definition and field by position. It then
 * either swaps in a custom column or styles the generated text column. Either way it records the
 * result in _column_index and _column_disply_index, and the revert timer later uses the latter map
 * to put columns back in their generated order. The other handlers reset sorting and re-request
 * securities, close hover popups and stop their timers, or rebuild the columns when the head
 * scheme for this grid's board type changes.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Weldalio.Core;
using Module.SecurityGrid.uc;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Threading;
using System.Windows.Media;
using Weldalio.Sdk.Controls;
using System.Windows.Input;
using FONTPRINT;
using Module.SecurityGrid.Quotes;
using Module.SecurityGrid.Interface;
using System.Windows.Media.Effects;
using System.Windows.Interactivity;
using System.Timers;


namespace Module.SecurityGrid {
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventListenerNode, IFutureProductSetable, ISendMessageToProcess {
        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e) {
            DataGridTextColumn col = e.Column as DataGridTextColumn;
            // Columns listed in DisableColums are matched by reference and left completely
            // unconfigured: they get no width, style or index mapping.
            foreach (var kk in DisableColums) {
                if (object.ReferenceEquals(col, kk.Value)) {
                    return;
                }
            }
            // In the wencai block list, columns in DisableWencaiColumnList are skipped in the same
            // way.
            if(m_board_type == board_type.wencai_block_list&&DisableWencaiColumnList.IndexOf(col) >= 0) {
                return;
            }
                    // WPF raises this event before adding the column, so the current column count
                    // is this column's position. For example, the third generated column sees a
                    // count of 2 and reads head_list[2] and _fields_array[2]. Both lists must
                    // therefore line up with generation order.
                    var column_index = data_grid.Columns.Count;
            var head = head_list[column_index];

            var field = _fields_array[column_index];

            // A field whose id the head scheme cannot support is collapsed instead of sized, so
            // its head width is never applied.
            if (list_head_scheme_manager.UnSurportIds.IndexOf(field.FieldID) >= 0) {
                col.Visibility = Visibility.Collapsed;
            }else{
            col.Width = head.width;
            }
            // Columns inside the frozen range are capped at 160 wide so they cannot crowd out the
            // scrolling part of the grid.
            if (column_index < frozencolumncount)
            {
                col.MaxWidth = 160;
            }
            var cell_style = Theme.MakeCellStyleCopy();
            // The sort-index column is flagged through is_has_index and is pinned so the user
            // cannot drag it elsewhere.
            if (head.name == "排序" && head.id == 0) {
                is_has_index = true;
                e.Column.CanUserReorder = false;
            }
            // Bell_ColumIndex remembers where the name column sits.
            if (head.name == "名称" && head.id == QuoteFields.security_name.FieldID) {
                Bell_ColumIndex = column_index;
            }
                // Each custom-column branch below replaces e.Column and records the replacement in
                // both maps. It then returns, skipping the default text styling at the end of this
                // method.
                if (head.id == QuoteFields.JLR_NEW.FieldID) {
                e.Column = add_JLR_New_column(head, head.width);
                _column_index[column_index] = e.Column;
                _column_disply_index[column_index] = e.Column;
                return;
            }
            // The overlap marker column only exists in the AI similarity block. It is pinned in
            // place and limited to 30 wide.
            if (head.id == QuoteFields.AISimiliartyIsOverlap.FieldID && _block == Blocks.ai_similiarty_type)
            {
                e.Column = add_ai_similarty_column(head, head.width);
                e.Column.CanUserReorder = false;
                _column_index[column_index] = e.Column;
                _column_disply_index[column_index] = e.Column;
                e.Column.MaxWidth = 30;
                return;
            }
            // Past the first column, a zero field keeps the generated column unstyled. It is still
            // mapped so that sorting and display-order restoring can find it.
            if (column_index > 0 && field.Equals(QuoteFields.zero)) {
                _column_index[column_index] = e.Column; // still need to keep a mapping for sorting
                _column_disply_index[column_index] = e.Column;
                return;
            }
            // In the two AI blocks, the name column is not replaced here. It falls through to the
            // default text column path below.
            if (head.id == QuoteFields.security_name.FieldID && _block != Blocks.ai_similarty_belong_block_type && _block != Blocks.ai_similiarty_type) {
                e.Column = add_security_column(head);
                if (column_index < frozencolumncount) {
                    e.Column.MaxWidth = 160;
                }
                _column_index[column_index] = e.Column;
                _column_disply_index[column_index] = e.Column;
                return;
            }
            else if (field is IwencaiField) {
                e.Column = add_iwencai_column(head, head.width);
                _column_index[column_index] = e.Column;
                _column_disply_index[column_index] = e.Column;
                return;
            }

            // A copy of the head is stored per field, so later edits to the head list do not alter
            // this stored definition.
            m_conrol_columns_defs[field] = head.Copy();
            // Only the latest-price column gets a background bound to the row property named after
            // the head, with the converter supplying the colour.
            if (head.id == QuoteFields.latest.FieldID) {
                Binding bind = new Binding(head.name.ToString());
                background_color_converter latest_color_converter = new background_color_converter();
                bind.Converter = latest_color_converter;
                cell_style.Setters.Add(new Setter(Control.BackgroundProperty, bind));
            }
            cell_style.Setters.Add(get_forground_setter(head));

            // From here the generated column itself is kept and only its header and styles are
            // changed.
            _column_index[column_index] = col;
            _column_disply_index[column_index] = col;
            col.Header = add_header(field);

            Style text_style = new Style(typeof(TextBlock));
            text_style.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
            text_style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 0, 6, 0)));
            // Name and selection text is cut with an ellipsis rather than wrapped or clipped.
            if (field.Equals(QuoteFields.security_name)||field.Equals(QuoteFields.security_selection)) {
                text_style.Setters.Add(new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis));
            }
            // Code, name and LKYY are left-aligned, while every other default column is
            // right-aligned, as suits numeric values.
            if (field.Equals(QuoteFields.full_code) || field.Equals(QuoteFields.security_name) || field.Equals(QuoteFields.LKYY)) {
                text_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
            }
            else {
                text_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
            }

            col.ElementStyle = text_style;
            col.CellStyle = cell_style;
        }
        
        /// <summary>
        /// While a message box is shown the tick does nothing and the timer keeps running, so the
        /// revert is retried on the next tick.
        /// </summary>
        private void RevertColumnTimer_Tick(object sender, EventArgs e) {
            if (isMessageBoxControlShow) {
                return;
            }
            try {
                // Each column's DisplayIndex is set back to the position it was generated at,
                // undoing any reordering the user made.
                foreach (var kv in _column_disply_index) {
                    kv.Value.DisplayIndex = kv.Key;
                }
                this.ColumnDisplayIndexChangedStop = false;
                ShowColumnChangeTip();
            }
            catch (Exception) {
                // On an exception the timer is not stopped, so the next tick tries again.
                return;
            }
            RevertColumnTimer.Stop();
        }

        private void Restore_Combo_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            ContextMenu menu = GetDropContextMenu();
            // The check item is enabled only when the user has checked stocks.
            this.check_item.IsEnabled = SelfStockManager.instance.IsUserHaschecked();
            menu.PlacementTarget = (UIElement)this.restore_combo;
            menu.Placement = PlacementMode.Bottom;
            menu.IsOpen = true;
            e.Handled = true;
        }

        private void Restore_Combo_MouseLeave(object sender, MouseEventArgs e) {
            restore_combo.Background = Brushes.Transparent;
        }

        private void Restore_Combo_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            // When the restore combo is hidden, a press clears the current sort and reloads.
            // Otherwise the press opens the drop menu below the combo.
            if ((this.restore_combo == null) || ((this.restore_combo != null) && (!this.restore_combo.IsVisible))) {
                this.sort_field = QuoteFields.zero;
                if (_block.Equals(Blocks.my_favourite))
                    SelfStockManager.instance.sort_type = SelfStockSortType.None;
                this.restore_combo.Visibility = Visibility.Visible;
                this.restore_head_text.Visibility = Visibility.Collapsed;
                // The sorted header's text is put back to the field's display name. A display name
                // containing the classification-marker text is shown as a blank instead.
                if (sort_column_header != null && sort_column_header.Content is TextBlock)
                {
                    (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记")
                        ? " "
                        : (sort_column_header.Tag as Field).GetFieldDisplayName();
                    this.sort_column_header = null;
                }
                // The grid scrolls to the top and is_first_requset is set before
                // request_securites, so the reload starts from the first rows with no selection.
                this.set_scrollbar_value(0);
                this.is_first_requset = true;
                data_grid.UnselectAll();
                request_securites();
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Unknown, new string[] {"排序","恢复"});
                return;
            }
            else {
                ContextMenu menu = GetDropContextMenu();
                menu.PlacementTarget = (UIElement)this.restore_combo;
                menu.Placement = PlacementMode.Bottom;
                menu.IsOpen = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// 恢复为原始显示状态
        /// </summary>
        private void restore_default_head(object sender, MouseButtonEventArgs e) {
            this.sort_field = QuoteFields.zero;
            if (_block.Equals(Blocks.my_favourite))
                SelfStockManager.instance.sort_type = SelfStockSortType.None;
            if (sort_column_header != null && sort_column_header.Content is TextBlock) {
                (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).GetFieldDisplayName();
                this.sort_column_header = null;
            }
            this.set_scrollbar_value(0);
            this.is_first_requset = true;
            data_grid.UnselectAll();
            request_securites();

        }

        private void SecurityGridWidget_MM_Block_Remove(object sender, Weldalio.Sdk.stocklist_changed_args e) {
            // A removal is ignored while is_market_request is set.
            if (is_market_request)
            {
                return;
            }
            request_securites();
        }

        private void SecurityGridWidget_MM_Block_Add(object sender, Weldalio.Sdk.stocklist_changed_args e) {
            // An addition re-requests only while is_market_request is set, the opposite of the
            // removal handler.
            if (!is_market_request)
            {
                return;
            }
            request_securites();
        }

        /// <summary>
        /// Any update re-requests unconditionally.
        /// </summary>
        private void SecurityGridWidget_MM_Block_Update(object sender, Weldalio.Sdk.stocklist_changed_args e) {
            request_securites();
        }
        #region MINI K线使用
        /// <summary>
        /// Moving over a cell closes any open hover popup and stops its timer together with it.
        /// mini_trend_pop is checked for null because it may not exist.
        /// </summary>
        private void DataGrid_CellPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (source_popup.IsOpen is true)
            {
                source_popup.IsOpen = false;
                SourcePopupTimer.Stop();
            }

            if (extrend_cell_popup.IsOpen is true)
            {
                extrend_cell_popup.IsOpen = false;
                ExtrendPopupTimer.Stop();
            }

            if (mini_trend_pop != null && mini_trend_pop.IsOpen == true) {
                mini_trend_pop.IsOpen = false;
                MiniTrendPopupTimer.Stop();
            }
        }
        #endregion

        #region 表格横向滚动条
        /// <summary>
        /// precell is cleared whenever a row is loaded or unloaded, so it never refers to a row the
        /// grid has released.
        /// </summary>
        private void grid_LoadingRow(object sender, EventArgs e)
        {
            precell = null;
        }

        private void grid_UnloadingRow(object sender, EventArgs e)
        {
            precell = null;
        }

        /// <summary>
        /// The key command closes the source and mini trend popups with their timers. The extrend
        /// popup is left as it is here.
        /// </summary>
        private void SystemKeyDownCommandHanler(object sender, ExecutedRoutedEventArgs e)
        {
            if (source_popup.IsOpen is true)
            {
                SourcePopupTimer.Stop();
                source_popup.IsOpen = false;
            }

            if (mini_trend_pop != null && mini_trend_pop.IsOpen == true)
            {
                MiniTrendPopupTimer.Stop();
                mini_trend_pop.IsOpen = false;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Reacts only to changes for this grid's own board type. It reloads the head definitions,
        /// rebuilds the columns and requests data again, with is_need_calc_request_list set so the
        /// request list is recalculated.
        /// </summary>
        private void SecurityGridWidget_OnBlockHeadChange(Weldalio.Sdk.board_type GridType)
        {
            if (GridType == m_board_type)
            {
                is_need_calc_request_list = true;
                is_head_modifed = false;
                var head = list_head_scheme_manager.instance.get_items_defs(this.m_board_type);
                this.re_create_colums(this.m_board_type, head.ToArray());
                request_securites();
            }
        }
        /// <summary>
        /// Same steps as the on-change handler, for the off notification.
        /// </summary>
        private void SecurityGridWidget_OnBlockHeadChange_Off(Weldalio.Sdk.board_type GridType)
        {
            if (GridType == m_board_type)
            {
                is_need_calc_request_list = true;
                is_head_modifed = false;
                var head = list_head_scheme_manager.instance.get_items_defs(this.m_board_type);
                this.re_create_colums(this.m_board_type, head.ToArray());
                request_securites();
            }
        }
        #endregion

    }
}
