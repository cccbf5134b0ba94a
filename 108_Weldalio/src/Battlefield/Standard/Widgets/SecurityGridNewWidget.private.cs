/*
 * Builds and wires the column headers of a security grid, the header context menu of saved column
 * schemes, and the animated search popup on one header. It also turns the grid's current selection
 * into Security objects and row views by position, which assumes data_grid.Items and the
 * securities list share one order. The row context menu is attached once, filled on its first
 * opening, and has its item visibility recomputed on every opening from the block, the sort state
 * and the selection. The static menu handlers hold no instance; each one finds its grid through
 * the owning ContextMenu's PlacementTarget and acts on that grid's selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using Weldalio.Core;
using System.Timers;
using Weldalio.Core.Extension;
using System.Windows.Media;
using System.Windows.Input;
using Weldalio.Sdk;
using System.Windows;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls.Primitives;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.Widgets;
using System.Windows.Media.Animation;
using System.Diagnostics.Eventing.Reader;
using Weldalio.UI;
using Battlefield.Engine;

namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget
    {



        private DataGridColumnHeader add_header(Field field)
        {
            // The field is kept in Tag so that later code, such as the column scan in
            // get_selected_security_name, can read it back from the header.
            DataGridColumnHeader header = new DataGridColumnHeader() { Tag = field, Cursor = Cursors.Hand };
            // Width changes are tracked only for fields that are absent from the scheme manager's
            // unsupported id list; IndexOf returning -1 means absent.
            if (list_head_scheme_manager.UnSurportIds.IndexOf(field.FieldID) < 0)
            {
                header.SizeChanged += new SizeChangedEventHandler(ColumnSizeChanged);
            }
   

            // The header's content is chosen by the first branch that matches, in this order:
            // sort-setting content for the zero column, the search icon, a mini-app name header,
            // the multi-stock restore header, and otherwise a plain text header.
            if ((IsHasCheckNameBlock) && field.Equals(QuoteFields.zero) && !is_new_three_self && !is_new_three_add && !is_new_three_new)
            {
                add_sort_settting(header, field);
            }
            else if (!is_in_quotation_page && _block.Equals(Blocks.jalsavan_hs_bk) && field.Equals(QuoteFields.zero) && weldalio_func != weldalio_function.multi_stock)
            {
                // One search label is created lazily and reused, so every rebuild of the headers
                // moves the same label into the new header and retargets the popup at it.
                if (lb_search == null)
                {
                    lb_search = new Label() { Height = 15, Width = 15, Name = "hotpage_search_lb" };
                    WeldalioIcon icon = new WeldalioIcon("DrawingGroup.Search") { Name = "hotpage_search_image" };
                    lb_search.Content = icon;

                }

                this.popup_search.PlacementTarget = header;
                header.Content = lb_search;
                // show_search_popup checks the block again, so a click does nothing once the grid
                // has moved to another block.
                header.Click += show_search_popup;
            }
            else
            {
                if (IsMiniApp && field.Equals(QuoteFields.security_name) && (_block.Equals(Blocks.my_favourite) || _block.isBlockStockId))
                {
                    // In the mini app, the name column on favourites or stock-id blocks sorts on
                    // mouse-down rather than through the header's Click event.
                    name_restore_head_text = add_header_textblock(field);
                    name_restore_head_text.PreviewMouseDown += delegate(object sender, MouseButtonEventArgs e)
                    {
                        do_sort(sender, field);
                    };
                    header.Content = name_restore_head_text;
                }
                else if (weldalio_func == weldalio_function.multi_stock && field.Equals(QuoteFields.zero))
                {
                    //add restore btn

                    name_restore_head_text = add_header_textblock(field);
                    if (name_restore_head_text != null)
                    {
                        // The restore header is shown only for favourites, or for a stock-id block
                        // that BlockStockManager does not list as a daily-strategy block.
                        if (_block.Equals(Blocks.my_favourite) || (_block.isBlockStockId && !BlockStockManager.current.GetStragyBlockList().Any(sub => (sub.blockKey == _block.id && sub.IsDailyStrategy))))
                        {
                            name_restore_head_text.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            name_restore_head_text.Visibility = Visibility.Collapsed;
                        }
                    }
                    // The text reflects the state: while another field is sorted it offers
                    // restore, and in the default zero order it shows the index label.
                    name_restore_head_text.Text = sort_field != QuoteFields.zero ? "恢复" : "序号";
                    name_restore_head_text.PreviewMouseDown += delegate(object sender, MouseButtonEventArgs e)
                    {
                        // When a sort is active, do_sort(null, null) clears it. When the grid is
                        // already in default order, the handler rebuilds the multi-stock list from
                        // scratch instead.
                        if (sort_field != QuoteFields.zero)
                        {
                            this.do_sort(null, null);
                        }
                        else
                        {
                            if (data_grid.HasItems)
                            {
                                IList list = data_grid.ItemsSource as IList;
                                if (list.Count > 0)
                                {
                                    // Order matters here: the sort head is reset to the default
                                    // ascending field, the bound list is cleared so
                                    // init_multi_securitys can refill it, the data is refreshed,
                                    // and only then is the sort info saved.
                                    set_sort_head(default_field, SortOrder.ascending);
                                    list.Clear();
                                    init_multi_securitys(_block);
                                    refresh_multi_stock_datas();
                                    multi_stock_sort_info.Save();
                                }
                            }

                        }
                    };
                    header.Content = name_restore_head_text;
                }
                else
                {
                    TextBlock head_text = add_header_textblock(field);
                    // The current sort column gets an arrow suffix and becomes sort_column_header.
                    // For example, field "X" sorted descending shows "X↓". A display name
                    // containing the classification-marker text shows only the arrow.
                    if (field.Equals(sort_field) && !field.Equals(QuoteFields.zero))
                    {
                        head_text.Text = (field.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : field.GetFieldDisplayName()) + (sort_order_type == SortOrder.descending ? "↓" : "↑");
                        sort_column_header = header;
                    }
                    // Iwencai fields that carry a timestamp are mapped to their header text block,
                    // so that text can be updated later by field.
                    if (field is IwencaiField)
                    {
                        IwencaiField _field = field as IwencaiField;
                        if (!string.IsNullOrEmpty(_field.timestamp))
                        {
                            Iwencai_update_headers[_field] = head_text;
                        }
                    }
                    header.Content = head_text;
                    if (is_support_head_setting)
                    {

                        if (field is IwencaiField)
                        {
                            // Iwencai headers get a tooltip with the full display name only when
                            // that name is 7 or more characters; every other field gets the
                            // right-click editing hint instead.
                            if (field.DisplayName.Length >= 7)
                            {
                                header.ToolTip = field.DisplayName;
                            }
                        }
                        else
                        {
                            header.ToolTip = "右键可以编辑表头项";
                        }
                    }

                    // Headers on the bonds block get no sort click and no double-click handler.
                    if (!block.Equals(Blocks.xiaogongmu_bonds))
                    {
                        header.Click +=(  sender,  e)=>
                        {
                            do_sort(sender, field);
                        };
                        // A double-click empties the header text and replaces the header content
                        // with the sort-setting control for this field.
                        header.PreviewMouseDoubleClick += delegate (object sender, MouseButtonEventArgs e)
                        {
                            if (e.ClickCount == 2)
                            {
                                head_text.Text = "";
                                add_sort_settting(header, field);
                            }
                        };
                    }
                    if (is_support_head_setting)
                    {
                        // A single header menu is built lazily and shared by all headers;
                        // on_scheme_menu runs on every opening of it.
                        if (Header_menu == null)
                        {
                            Header_menu = this.CreateHeaderMenu();
                        }
                        header.ContextMenu = Header_menu;
                        header.ContextMenuOpening += on_scheme_menu;
                    }
                }
            }
            // This handler is attached to every header, whatever branch built it. Only a third
            // click (ClickCount of 3 or more) reacts, showing the explanation dialog when the
            // config flag is on and the function, board and mini-app checks pass, and the upgrade
            // popup otherwise.
            header.PreviewMouseDoubleClick += delegate (object sender, MouseButtonEventArgs e)
            {
                DataGridColumnHeader header_ = sender as DataGridColumnHeader;

                if (e.ClickCount >= 3)
                {
                    if (Weldalio.Sdk.Helpers.GetSpecialConfig(Functions.new_three_brand, true) && this.weldalio_func != Weldalio.Sdk.ModuleModel.weldalio_function.iwencai_q && this.weldalio_func != Weldalio.Sdk.ModuleModel.weldalio_function.sdk && !this.is_custom_board && !this.IsMiniApp)
                    {
                        NewLabelExplanationDialog my_dialog = new NewLabelExplanationDialog();
                        my_dialog.Owner = MainWindow.GetCurrentMainWindow().OwnerWindow;
                        my_dialog.ShowDialog();
                    }
                    else
                    {
                        this.Popup(header_, false, "更多的文本属性关联功能，请使用专业版金融终端", "查看详情", "http://terminal.example/app/pro/");
                    }
                }
            };

            // With the same conditions as the dialog branch above, dragging over a header with the
            // left button held raises the upgrade popup on each move event.
            header.PreviewMouseMove += delegate (object sender, MouseEventArgs e)
            {
                DataGridColumnHeader header_ = sender as DataGridColumnHeader;

                if (Weldalio.Sdk.Helpers.GetSpecialConfig(Functions.new_three_brand, true) && this.weldalio_func != Weldalio.Sdk.ModuleModel.weldalio_function.iwencai_q && this.weldalio_func != Weldalio.Sdk.ModuleModel.weldalio_function.sdk && !this.is_custom_board && !this.IsMiniApp && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    this.Popup(header_, false, "更多的文本属性关联功能，请使用专业版金融终端", "查看详情", "http://terminal.example/app/pro/");
                }
            };

            // Code, name, LKYY and industry headers are left-aligned; every other field is
            // right-aligned.
            if (field.Equals(QuoteFields.full_code) || field.Equals(QuoteFields.security_name) || field.Equals(QuoteFields.LKYY) || field.Equals(QuoteFields.industry))
            {
                header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            }
            else
            {
                header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
            }
            return header;
        }

        /// <summary>
        /// The favourite schemes are read once here, each becoming a top-level item (Tag holds the
        /// key, Header holds the value) and also a child of the synchronise submenu. Because
        /// Header_menu is cached, later scheme changes are not reflected until the menu is rebuilt.
        /// </summary>
        private ContextMenu CreateHeaderMenu()
        {
            ContextMenu ctrl = new ContextMenu();
            var fav_schemes = list_head_scheme_manager.instance.favorite_schemes;
            foreach (var kv in fav_schemes)
            {
                MenuItem item = new MenuItem() { Tag = kv.Key };
                ctrl.Items.Add(item);
                item.Header = kv.Value;
                item.Click += on_choose_scheme;
            }
            // The synchronise submenu and the edit item are kept in fields, so other code can
            // reach them after the menu is built.
            SynCronousFavoriteHeader = GetMenuItem("SecurityGrid.SynCronousFavoriteHeader");
            foreach (var kv in fav_schemes)
            {
                MenuItem item = new MenuItem() { Tag = kv.Key };
                SynCronousFavoriteHeader.Items.Add(item);
                item.Header = kv.Value;
                item.Click += OnSynChronousFavoriteScheme;
            }
            ctrl.Items.Add(SynCronousFavoriteHeader);
            modifySchemeItem = GetMenuItem("SecurityGrid.EditHeader");
            ctrl.Items.Add(modifySchemeItem);

            modifySchemeItem.Click += on_modify_scheme;
            return ctrl;
        }

        /// <summary>
        /// Each open popup is closed together with the timer that belongs to it. The mini trend
        /// popup may never have been created, hence its null check.
        /// </summary>
        void HideAllPopups()
        {
            if (this.source_popup.IsOpen)
            {
                this.source_popup.IsOpen = false;
                SourcePopupTimer.Stop();
            }
            if (extrend_cell_popup.IsOpen)
            {
                extrend_cell_popup.IsOpen = false;
                ExtrendPopupTimer.Stop();
            }
            if (mini_trend_pop != null && mini_trend_pop.IsOpen)
            {
                mini_trend_pop.IsOpen = false;
                MiniTrendPopupTimer.Stop();
            }
        }



        /// <summary>
        /// Opening happens only from the closed state, so repeated clicks while the popup is open
        /// do not restart the animation.
        /// </summary>
        private void show_search_popup(object sender, RoutedEventArgs e)
        {
            if (!block.Equals(Blocks.jalsavan_hs_bk))
            {
                return;
            }

            if (!this.popup_search.IsOpen)
            {
                this.popup_search.IsOpen = true;

                this.security_search.show_history_data();
                // The width grows from default_width to SecuritySearch.expand_width over 200
                // units, and recent search history is shown as it opens.
                ShowSearchAnimation = Weldalio.Sdk.AnimationCacheHelper.GetDoubleAnimation(default_width, SecuritySearch.expand_width, 200d);

                // A Completed handler is added on every opening, and expand_complete removes it
                // again so handlers do not pile up across openings.
                ShowSearchAnimation.Completed += new EventHandler(expand_complete);
                this.popup_search.BeginAnimation(FrameworkElement.WidthProperty, ShowSearchAnimation);

            }
        }

        private DoubleAnimation hide_search_animation { get; set; }

        /// <summary>
        /// Hiding plays the reverse animation and clears the input at once. The popup is closed
        /// only in hide_complete, so the collapse stays visible while it runs.
        /// </summary>
        private void hide_search_popup(object sender, RoutedEventArgs e)
        {
            hide_search_animation = Weldalio.Sdk.AnimationCacheHelper.GetDoubleAnimation(SecuritySearch.expand_width, default_width, 200d);
            hide_search_animation.Completed += new EventHandler(hide_complete);
            this.popup_search.BeginAnimation(FrameworkElement.WidthProperty, hide_search_animation);
            security_search.search_input_box.Text = "";
        }

        private void expand_complete(object sender, EventArgs e)
        {
            // Removing with a new delegate instance works because delegates to the same method and
            // target compare equal.
            ShowSearchAnimation.Completed -= new EventHandler(expand_complete);

            // The input box is focused and emptied only after the expansion has finished.
            security_search.search_input_box.Focus();

            security_search.search_input_box.Text = "";
        }
        private void hide_complete(object sender, EventArgs e)
        {
            hide_search_animation.Completed -= new EventHandler(hide_complete);
            this.popup_search.IsOpen = false;
        }




        public UserControl CreateDefaultLayout()
        {
            // Each call creates a new wrapper around the same root_layout_panel.
            return new UserControl()
            {
                Content = root_layout_panel,
            };
        }
        private void BtnCollapsed_Click(object sender, RoutedEventArgs e)
        {
            // Hides every logical child of the parent module group that implements
            // ISecuritySettable and is a Widget; other implementations are skipped.
            foreach (var i in this.ParentModuleGroupObject.find_logic_Wiget__children<ISecuritySettable>())
            {
                Widget control = i as Widget;
                if (control != null)
                {
                    control.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void BtnVisable_Click(object sender, RoutedEventArgs e)
        {
            // The counterpart of BtnCollapsed_Click: it makes the same set of widgets visible
            // again.
            foreach (var i in this.ParentModuleGroupObject.find_logic_Wiget__children<ISecuritySettable>())
            {
                Widget control = i as Widget;
                if (control != null)
                {
                    control.Visibility = Visibility.Visible;
                }
            }
        }

        private Security get_selected_security()
        {
            // The grid's SelectedIndex is used as a position in securities. It returns
            // default(Security) when nothing is selected (-1), when the index is out of range, or
            // when securities is not a List.
            int index = data_grid.SelectedIndex;
            List<Security> list = securities as List<Security>;
            if (list != null && index < list.Count && index >= 0)
            {
                return list[index];
            }
            return default(Security);

        }
        List<Security> GetSelectedSecuritiesWithMuitlSelect()
        {
            // Grid selections are added into MultiSelectSecurities only when that set already
            // holds entries. The set is cleared on every call, so each call uses up the gathered
            // multi-selection.
            List<Security> ss = get_selected_securities();
            if (MultiSelectSecurities.Count > 0)
            {
                foreach (var s in ss)
                {
                    MultiSelectSecurities.Add(s);
                }
                ss = MultiSelectSecurities.ToList();
            }
            MultiSelectSecurities.Clear();
            return ss;
        }

        private string get_selected_security_name()
        {
            try
            {
                int SelectedIndex = data_grid.SelectedIndex;

                if (SelectedIndex < 0)
                {
                    return "";
                }
                else
                {
                    // Two special paths read the name from a column instead of the cache:
                    // futures-stock link grids match a QuoteField display name, and the AI
                    // similarity block matches the header Tag's text.
                    if (is_futures_stock_link || _block == Blocks.ai_similiarty_type)
                    {
                        int columnIndex = 0;
                        foreach (DataGridColumn dcol in data_grid.Columns)
                        {
                            if (is_futures_stock_link)
                            {
                                if (((dcol.Header as DataGridColumnHeader).Tag as QuoteField).DisplayName.Equals("A股关联主题"))
                                {
                                    // The cell is read from the grid. If its content is not a
                                    // TextBlock, the scan moves on to the next column.
                                    var elem = data_grid.Columns[columnIndex].GetCellContent(data_grid.Items[SelectedIndex]);
                                    if (elem is TextBlock)
                                    {
                                        return (elem as TextBlock).Text;
                                    }
                                }
                            }
                            else
                            {
                                if (_block == Blocks.ai_similiarty_type)
                                {
                                    if ((dcol.Header as DataGridColumnHeader).Tag.ToString().Equals("AI相似个股"))
                                    {
                                        // This path reads from data_table at the same row and
                                        // column positions, which assumes the table order matches
                                        // the grid's rows and columns.
                                        return data_table.Rows[SelectedIndex][columnIndex].ToString();
                                    }
                                }
                            }
                            // The counter advances for every column, so it always equals the
                            // column's position in data_grid.Columns.
                            columnIndex++;
                        }
                    }
                    else
                    {
                        // Normal grids look the name up in the quote cache; a missing or bad value
                        // shows as "--".
                        Security security = get_selected_security();
                        object name = cache.GetData(security, QuoteFields.security_name);
                        return name.IsBad() ? "--" : name.ToString();
                    }
                }
            }
            catch (Exception err)
            {
                // Any failure, such as a header whose Tag is not a QuoteField, yields an empty
                // name; so does a scan that finds no matching column.
                return string.Empty;
            }
            return string.Empty;
        }

        private string get_selected_name(DataRowView row)
        {
            try
            {
                // The name column is located by its display name within the table's fields. Its
                // position is then used as the index into ItemArray, which relies on the fields
                // and columns sharing one order.
                var fields = (row.Row.Table as security_table).fields;
                int columnIndex = 0;
                Field founnded_field = null;
                foreach (var field in fields)
                {
                    if (field.GetFieldDisplayName() == "名称")
                    {
                        founnded_field = field;
                        break;
                    }
                    columnIndex++;
                }
                if (founnded_field != null)
                {
                    string nameValue = (row.Row.ItemArray[columnIndex] as CellData).value;
                    // Returns the cell's value, or an empty string when the name column is
                    // missing, its value is empty, or anything throws.
                    return string.IsNullOrEmpty(nameValue) ? string.Empty : nameValue;
                }
            }
            catch (Exception err)
            {
                return string.Empty;
            }
            return string.Empty;
        }

        private Security get_security(int index)
        {
            // Same bounds rules as get_selected_security, but for any given row index.
            List<Security> list = securities as List<Security>;
            if (list != null && index < list.Count && index >= 0)
            {
                return list[index];
            }
            return default(Security);

        }

        private List<Security> get_selected_securities()
        {
            // Walks the grid items in display order and maps each selected row to _securities at
            // the same position. For example, with rows 0 to 4 and rows 1 and 3 selected, it
            // returns _securities[1] and _securities[3].
            List<Security> _result = new List<Security>();

            int index = 0;
            if (_securities == null)
            { return _result; }
            foreach (DataRowView row in data_grid.Items)
            {
                if (data_grid.SelectedItems.IndexOf(row) >= 0)
                {
                    // Rows beyond the end of _securities are skipped, so a grid holding more rows
                    // than securities drops the extra selections.
                    if (index < _securities.Count)
                    {
                        _result.Add((_securities as List<Security>)[index]);
                    }
                }
                index++;
            }
            return _result;
        }
        private List<DataRowView> get_selected_rows()
        {
            // Uses the same walk as get_selected_securities but returns the DataRowView objects,
            // so both results line up entry by entry.
            List<DataRowView> _result = new List<DataRowView>();
            int index = 0;
            if (_securities == null)
            { return _result; }
            foreach (DataRowView row in data_grid.Items)
            {
                if (data_grid.SelectedItems.IndexOf(row) >= 0)
                {
                    if (index < _securities.Count)
                    {
                        _result.Add(row);
                    }
                }
                index++;
            }
            return _result;
        }

        private void init_context_menu()
        {
            // The menu is attached only once, since every later call returns here.
            if (this.ContextMenu != null)
            {
                return;
            }
            if (IsMiniApp)
            {
                ///初始化右键菜单
                if (GridMiniAppMenu == null)
                {
                    // The mini-app menu is created lazily. The normal menu is used as it already
                    // stands.
                    GridMiniAppMenu = new System.Windows.Controls.ContextMenu();
                }
                this.ContextMenu = GridMiniAppMenu;
            }
            else
            {
                this.ContextMenu = GridNormalMenu;
            }
            // Items are filled on the first opening only, while the menu is still empty. Item
            // visibility is recomputed on every opening.
            this.ContextMenuOpening += new ContextMenuEventHandler(delegate (object sender, ContextMenuEventArgs e)
            {
                if (this.ContextMenu != null)
                {
                    if (ContextMenu.Items.Count == 0)
                    {
                        if (!IsMiniApp)
                        {
                            SupplyNormalContextMenu();
                        }
                        else
                        {
                            SupplyMiniAppContextMenu();
                        }
                    }
                    if (Helpers.GetSpecialConfig(Functions.share_stock_block, true))
                    {
                        var visi = Visibility.Collapsed;
                        // Block sharing is offered only on the favourites block or a stock-id
                        // block.
                        if (_block == Blocks.my_favourite || _block.isBlockStockId)
                        {
                            visi = Visibility.Visible;
                        }
                        if (IsMiniApp)
                        {
                            if (ShareStockBlockMiniMenu != null)
                            {
                                ShareStockBlockMiniMenu.Visibility = visi;
                            }
                        }
                        else
                        {
                            if (ShareStockBlockMenu != null)
                            {
                                ShareStockBlockMenu.Visibility = visi;
                            }
                        }
                    }
                    MenuItem add = IsMiniApp ? AddToMyFavouriteMiniMenu : AddToMyFavouriteMenu;
                    MenuItem delete = IsMiniApp ? DeleteMyFavouriteMiniMenu : DeleteMyFavouriteMenu;
                    // The visual tree is walked up from the click source. A click on a header
                    // leaves the header's own menu in charge and cancels opening when that header
                    // has none; a row click, or reaching the top of the tree, continues to the row
                    // logic below.
                    DependencyObject obj = e.OriginalSource as DependencyObject;
                    while (obj != null)
                    {
                        if (obj is DataGridColumnHeader)
                        {
                            if ((obj as DataGridColumnHeader).ContextMenu == null)
                            {
                                e.Handled = true;
                            }
                            return;
                        }
                        else if (obj is DataGridRow)
                        {
                            break;
                        }
                        else
                        {
                            obj = VisualTreeHelper.GetParent(obj);
                        }
                    }
                    // Move-to-top and move-to-bottom appear only on favourites or stock-id blocks
                    // that are in default order with the custom self-stock sort type.
                    var flag = Visibility.Collapsed;
                    if (_block.isBlockStockId || _block.Equals(Blocks.my_favourite))
                    {
                        if (sort_field.Equals(QuoteFields.zero) && SelfStockManager.instance.sort_type == SelfStockSortType.CUSTOM)
                        {
                            flag = Visibility.Visible;
                        }
                    }
                    if (set_down_item != null)
                    {
                        set_down_item.Visibility = set_top_item.Visibility = flag;

                    }
                    if (!IsMiniApp)
                    {
                        if (StockDelMenu != null)
                        {
                            // The delete-from-block item appears only on stock-id blocks.
                            StockDelMenu.Visibility = _block.isBlockStockId ? Visibility.Visible : Visibility.Collapsed;
                        }
                    }
                    List<Security> filter_securities = get_selected_securities();
                    if (filter_securities.Count > 0)
                    {
                        // With several selected rows on favourites, only delete is offered.
                        // Elsewhere, add is shown when any selected security is not yet a
                        // favourite, and delete is shown only when all of them already are.
                        if (filter_securities.Count > 1)
                        {
                            if (_block.Equals(Blocks.my_favourite))
                            {
                                add.Visibility = Visibility.Collapsed;
                                delete.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                var isHasUnFavorite = IsHasUnFavorieteStock(filter_securities);
                                add.Visibility = isHasUnFavorite ? Visibility.Visible : Visibility.Collapsed;
                                delete.Visibility = isHasUnFavorite ? Visibility.Collapsed : Visibility.Visible;
                            }
                            return;
                        }
                        // A single selection toggles add or delete by whether SelfStock contains
                        // it.
                        if (SelfStock.Contains(filter_securities[0]))
                        {
                            add.Visibility = Visibility.Collapsed;
                            delete.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            add.Visibility = Visibility.Visible;
                            delete.Visibility = Visibility.Collapsed;
                        }
                        return;
                    }
                    // With nothing selected, both items are hidden and the menu is kept from
                    // opening.
                    delete.Visibility = add.Visibility = Visibility.Collapsed;
                    e.Handled = true;
                }
            });
        }

        private bool IsHasUnFavorieteStock(List<Security> filter_securities)
        {
            // Returns true at the first security not held in SelfStock; an empty list returns
            // false.
            foreach (var s in filter_securities)
            {
                if (!SelfStock.Contains(s))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 迷你APP添加右键菜单
        /// </summary>
        private void SupplyMiniAppContextMenu()
        {
            // This is called only while the menu is empty. Each call creates new items and stores
            // them in the fields that init_context_menu reads. The add header uses a key resolved
            // through GetSpecialResourceKey, while the delete header uses its key as it is.
            AddToMyFavouriteMiniMenu = new MenuItem();
            GridMiniAppMenu.Items.Add(this.AddToMyFavouriteMiniMenu);
            AddToMyFavouriteMiniMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, Helpers.GetSpecialResourceKey("SecurityGrid.AddToMyFavourite"));
            AddToMyFavouriteMiniMenu.Click += AddToMyFavourite;

            DeleteMyFavouriteMiniMenu = new MenuItem();
            GridMiniAppMenu.Items.Add(this.DeleteMyFavouriteMiniMenu);
            DeleteMyFavouriteMiniMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, "SecurityGrid.RemoveFromMyFavourite");
            DeleteMyFavouriteMiniMenu.Click += DeleteMyFavourite;
            if (Helpers.GetSpecialConfig(Functions.share_stock_block, true))
            {
                ShareStockBlockMiniMenu = new MenuItem();
                GridMiniAppMenu.Items.Add(this.ShareStockBlockMiniMenu);
                ShareStockBlockMiniMenu.Header = "板块股分享";
                ShareStockBlockMiniMenu.Click += handle_ShareStockBlock_click;
            }
        }

        /// <summary>
        /// 添加到自选股
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static async void AddToMyFavourite(object obj, EventArgs e)
        {
            // The static handler recovers the grid from the menu's PlacementTarget, which is the
            // grid because init_context_menu assigns the menu to this.ContextMenu.
            var miniappmenu = (obj as MenuItem).get_nearest_logical_parent_with_type<ContextMenu>();
            var dgql = (miniappmenu.PlacementTarget as SecurityGridNewWidget);
            List<Security> cout = dgql.get_selected_securities();
            if (cout.Count > 0)
            {
                await SelfStockManager.instance.AddUniqueSecurity(cout);
                // After adding, a multi-stock add shows the advertising without a stock, and a
                // single add passes that stock along.
                if (cout.Count > 1)
                {
                    Advertising.ShowAdvertising(dgql, SelfStockManager.instance, Advertising.Advertisings);
                }
                else
                {
                    Advertising.ShowAdvertising(dgql, SelfStockManager.instance, Advertising.Advertisings, cout[0]);
                }
            }

        }

        private static async void DeleteMyFavourite(object obj, EventArgs e)
        {
            var miniappmenu = (obj as MenuItem).get_nearest_logical_parent_with_type<ContextMenu>();
            var dgql = (miniappmenu.PlacementTarget as SecurityGridNewWidget);
            // RemoveSecurityShouldAlert returns a result and a follow-up callback f. When the
            // result is true, ptr is called with LKYY and the current sort order.
            var (result, f) = await SelfStockManager.instance.RemoveSecurityShouldAlert(dgql.get_selected_securities());
            result.Then(value =>
            {
                if (value)
                {
                    dgql.ptr(QuoteFields.LKYY, dgql.sort_order_type);
                }
            });
            // The selection is read again after the await. With one stock or none, f is called
            // without arguments; otherwise it receives one FavoriteAdResult per stock with is_put
            // false, along with the block.
            var stocks = dgql.get_selected_securities();
            if (stocks.Count <= 1)
            {
                f();
                return;
            }
            var results = new List<FavoriteAdResult>();
            stocks.Foreach(s =>
            {
                results.Add(new FavoriteAdResult
                {
                    stock = s,
                    is_put = false
                });
            });
            f(results, dgql.block);
        }

        static void DeleteStockFromMyBlock(object obj, EventArgs e)
        {
            var miniappmenu = (obj as MenuItem).get_nearest_logical_parent_with_type<ContextMenu>();
            var dgql = (miniappmenu.PlacementTarget as SecurityGridNewWidget);
            // The gathered multi-selection is used up here, then removed from the current block,
            // and BlockStockManager is told to notify its listeners.
            List<Security> cout = dgql.GetSelectedSecuritiesWithMuitlSelect();

            BlockStockManager.current.DelSecurityToBlock(dgql._block.id, cout);

            BlockStockManager.current.NotifyUpdate();

            // Only when more than one row was selected is the selection reset to its default and
            // the securities requested again.
            if (dgql.data_grid.SelectedItems.Count > 1)
            {
                dgql.set_defaut_selectItem();
                dgql.request_securites();
            }
        }

        static void ShowStickyWindow(object obj, EventArgs e)
        {
            var mini_menu = (obj as MenuItem).get_nearest_logical_parent_with_type<ContextMenu>();
            var dgql = (mini_menu.PlacementTarget as SecurityGridNewWidget);
            dgql.ShowStickyWindow();
            // The sticky window is shown first, then a tracking action is sent with its labels.
            WeldalioBratenor.Current.SendActionInPage(24945, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.manual_add_point, new string[] {
                "股市便签",
                "右键"
            });
        }

        static async void handle_belongs_click(object obj, EventArgs e)
        {
            var mini_menu = (obj as MenuItem).get_nearest_logical_parent_with_type<ContextMenu>();
            var dgql = (mini_menu.PlacementTarget as SecurityGridNewWidget);
            var list = dgql.get_selected_securities();
            if (list.Count > 0)
            {
                (dgql as IWidgetCanPopup).ShowWaitAnimation();
                List<Field> fields = new List<Field>() { QuoteFields.code, QuoteFields.market_code, QuoteFields.secu_type, QuoteFields.security_name };
                var result = await AnyQuote.RequestSyns(list, fields, SubjectActivities.CreateEmptyActivity());
                result.Then(f =>
                {
                    Security ss = f.securities.First();
                    Widget dests = Helpers.find_logic_Wiget__children<ISecuritySettable, IMarketSupportable>(dgql.ParentModuleGroupObject).First(item => item.block == Blocks.security_belongs);
                    ModuleHost.Product.send_securities_from_outsider_to_preferece<ISecurityCastable>(ss, dests);
                    // When more than one security was selected, the whole selection is also sent
                    // to the same widget after the first one.
                    if (list.Count > 1)
                    {
                        ModuleHost.Product.send_securities_from_outsider_to_preferece<ISecurityCastable>(list, dests);
                    }
                });
            }
        }

        static async void handle_stock_Warn(object obj, EventArgs e)
        {
            var mini_menu = (obj as MenuItem).get_nearest_logical_parent_with_type<ContextMenu>();
            var dgql = (mini_menu.PlacementTarget as SecurityGridNewWidget);
            // The handler does nothing when there is no single selected security; otherwise every
            // selected security is added to the alert window.
            if (dgql.get_selected_security().IsEmpty())
            {
                return;
            }
            var names = await StockAlertSingletonWindow.instance.AddStocksSafe(dgql.get_selected_securities());
            WeldalioBratenor.Current.SendActionInPage(24853, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.manual_add_point, new string[] {
                "设置个股预警",
                "右键",
                "页面"
            });
        }

        static async void handle_ShareStockBlock_click(object obj, EventArgs e)
        {
            var mini_menu = (obj as MenuItem).get_nearest_logical_parent_with_type<ContextMenu>();
            var dgql = (mini_menu.PlacementTarget as SecurityGridNewWidget);
            // Task1 receives the grid's string form. When Item1 is true, the whole block is shared
            // by its id as a board; otherwise Item2 names a board file, and an empty Item2 ends
            // the handler without sharing.
            var result = await Task1(dgql.ToString());
            if (result.Item1 == true)
            {
                BlocksShare bs = new BlocksShare() { product_code = dgql.block.id, product_type = ProductType.board };
                List<BlocksShare> list = new List<BlocksShare>();
                list.Add(bs);

                Dialog.CreateDialog(list, "ShareStock", new Weldalio.UI.ShareProductDialog(), null);
                // Both share paths set the page-view flag to 1 and send the same tracking action
                // after the dialog is created.
                WeldalioBratenor.Current.DisableBlockBratenorPv=1;
                WeldalioBratenor.Current.SendActionInPage(24897, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.manual_add_point, new string[] {
                                            "板块股分享",
                                            "右键弹出",
                                            "页面"
                                        });
            }
            else
            {
                if (string.IsNullOrEmpty(result.Item2))
                {
                    return;
                }
                BlocksShare bs = new BlocksShare() { id = result.Item2, product_type = ProductType.board_file };
                List<BlocksShare> list = new List<BlocksShare>();
                list.Add(bs);

                Dialog.CreateDialog(list, "ShareStock", new Weldalio.UI.ShareProductDialog(), null);
                WeldalioBratenor.Current.DisableBlockBratenorPv=1;
                WeldalioBratenor.Current.SendActionInPage(24897, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.manual_add_point, new string[] {
                                            "板块股分享",
                                            "右键弹出",
                                            "页面"
                                        });

            }

        }
        private static void handle_multi_stock_click(object obj, EventArgs e)
        {
            // Unlike the other handlers, the sender is cast to FrameworkElement, so any framework
            // element inside the menu can raise this handler.
            var mini_menu = (obj as FrameworkElement).get_nearest_logical_parent_with_type<ContextMenu>();
            var dgql = (mini_menu.PlacementTarget as SecurityGridNewWidget);
            // The main widget switches to the multi-stock page first; only then is
            // goto_multi_stock_page called on the grid.
            ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);
            dgql.goto_multi_stock_page();
            WeldalioBratenor.Current.SendActionInPage(24985, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.manual_add_point, new string[] {
                "多股同列",
                "右键"
            });
        }
    }
}
