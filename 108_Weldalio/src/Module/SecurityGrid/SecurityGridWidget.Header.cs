/*
 * Handles the grid's vertical scroll bar, sorting by column header, header text and font, and the
 * menu for choosing, saving and rebuilding column schemes. The scroll bar is bound to properties
 * on `manager`, so the scroll setters write to `manager`, and the `ValueChanged` handler turns the
 * bar position into `visible_begin` and a call to `request_securites`. Header clicks update the
 * shared fields `sort_field`, `sort_order_type` and `sort_column_header`, then either reposition
 * the view (MainAndFollow mode under `stock_all_statistics`) or reset to the top and request
 * again. The static field `Header_menu_targe` is set by `on_scheme_menu`, and the static handlers
 * `on_choose_scheme` and `show_scheme_window` act on whichever widget last opened its header menu.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Weldalio.UI.Controls;
using Weldalio.UI;
namespace Module.SecurityGrid { 
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventListenerNode, IFutureProductSetable, ISendMessageToProcess {

        /// <summary>
        /// init_bar
        /// </summary>
        private void init_bar() {
            // Making `manager` the DataContext lets the bindings below resolve by property name
            // (`m_visible`, `scroll_value`, `portview_size`, `max_value`); without it none of them
            // would find a source.
            scroll_bar.DataContext = manager;
            scroll_bar.Orientation = Orientation.Vertical;    
            this.scroll_bar.SmallChange = 1;
            Binding visbind = new Binding("m_visible");
            scroll_bar.SetBinding(ScrollBar.VisibilityProperty, visbind);
            // TwoWay carries user drags back into `manager.scroll_value` and lets code that writes
            // `manager.scroll_value` move the thumb.
            Binding binding_value = new Binding("scroll_value")
            {
                Mode =  BindingMode.TwoWay
            };
            scroll_bar.SetBinding(ScrollBar.ValueProperty, binding_value);
            Binding portview_size = new Binding("portview_size");
            scroll_bar.SetBinding(ScrollBar.ViewportSizeProperty, portview_size);
            Binding max_value = new Binding("max_value");
            scroll_bar.SetBinding(ScrollBar.MaximumProperty, max_value);
            // Async lambda, so other events can run while it awaits. It acts only when the integer
            // part of the value differs from `visible_begin` and the value is not `total_count`;
            // for example, with `visible_begin` 20, a drag to 20.4 does nothing.
            this.scroll_bar.ValueChanged += async (object sender, RoutedPropertyChangedEventArgs<double> e) => {
                if (this.visible_begin != (int)this.scroll_bar.Value && this.scroll_bar.Value != this.total_count) {
                    short visible_row_count = (short)this.manager.portview_size;
                    // MainAndFollow under `stock_all_statistics` can reject or redirect a move
                    // before `visible_begin` is committed. Item1 true and Item2 false: a value
                    // below one page is pushed up to one page, so with a page of 30, a value of 12
                    // becomes `scroll_value` 30.
                    if (this.MainAndFollow != null &&  weldalio_func == weldalio_function.stock_all_statistics) {
                        if (this.MainAndFollow.Item2 == false && this.MainAndFollow.Item1 == true) {
                            if ((int)this.scroll_bar.Value < visible_row_count) {
                                this.manager.scroll_value = visible_row_count;
                                e.Handled = true;
                                return;
                            } else if (this.visible_begin > (int)this.scroll_bar.Value && this.total_count - this.visible_begin < visible_row_count) {
                                await this.SetScrollToSpecifyIndex(this.visible_begin, visible_row_count, new SortArgs(visible_begin - 1, 0, sort_order_type, sort_field));
                                e.Handled = true;
                                return;
                            }
                        } else if (this.MainAndFollow.Item2 == true && this.MainAndFollow.Item1 == true && (int)this.scroll_bar.Value + 2 * visible_row_count > this.total_count) {
                            if (this.visible_begin + 2 * visible_row_count <= this.total_count) {
                                this.manager.scroll_value = this.total_count - 2 * visible_row_count;
                                e.Handled = true;
                                return;
                            } else {
                                if (this.visible_begin > (int)this.scroll_bar.Value) {
                                    this.manager.scroll_value = (int)this.scroll_bar.Value;
                                } else {
                                    this.scroll_bar.Value = this.visible_begin;
                                    e.Handled = true;
                                    return;
                                }
                            }
                        }
                    }
                    // Commit the new first visible row; every later step reads it.
                    this.visible_begin = (int)this.scroll_bar.Value;
                    if (this.MainAndFollow != null && weldalio_func == weldalio_function.stock_all_statistics) {
                        if (this.MainAndFollow.Item1 == true && this.MainAndFollow.Item2 == false) {
                            // Item1 only: if a page from here would run past the end, nothing more
                            // happens. If at least a page of rows lies above, the view is
                            // repositioned and the scroll index set one page back. This branch
                            // always returns, so `request_securites` is never reached in this
                            // mode.
                            if (this.visible_begin + visible_row_count > this.total_count) {
                                return;
                            } else if (this.visible_begin - visible_row_count >= 0) {
                                await this.SetScrollToSpecifyIndex(this.visible_begin, visible_row_count, new SortArgs(visible_begin - 1, 0, sort_order_type, sort_field));
                                this.SetScrollIndexByValue(this.visible_begin - visible_row_count);
                            }
                            return;
                        } else if (this.MainAndFollow.Item1 == true && this.MainAndFollow.Item2 == true)
                        {
                            // Both flags set: the scroll index is placed one page ahead, and the
                            // code then falls through to the normal request.
                            this.SetScrollIndexByValue(this.visible_begin + visible_row_count);
                        }
                    }
                    // During a thumb drag with the left button held, after the first change since
                    // mouse down, pushing stops and the grid is emptied. The request is deferred
                    // through `is_need_request_after_repeat_keydown`, which `PreviewMouseUp` acts
                    // on, so a drag does not fire one request per step.
                    if (this.scroll_bar.IsMouseCaptureWithin
                        && Mouse.LeftButton == MouseButtonState.Pressed
                        && this.isScrollBarDownFirstChange == false) {
                        this.is_need_request_after_repeat_keydown = true;
                        this.PushStop();                      
                        this.empty_security_grid_with_index();
                        return;
                    }
                    // The first change after a mouse down, such as a click on the track, requests
                    // at once and clears the flag, so later changes in the same press are
                    // deferred.
                    this.isScrollBarDownFirstChange = false;
                    this.request_securites();
                }
            };
            // Marks the next value change as the first one of this press; the `ValueChanged`
            // handler reads and clears it.
            this.scroll_bar.PreviewMouseDown += (object sender, MouseButtonEventArgs e) => {
                this.isScrollBarDownFirstChange = true;
            };
            this.scroll_bar.PreviewMouseUp += (object sender, MouseButtonEventArgs e) => {
                // Sends the request that was deferred during the drag.
                if (is_need_request_after_repeat_keydown) {
                    this.request_securites();
                }
                this.isScrollBarDownFirstChange = false;
            };
        }
      

        /// <summary>
        /// One handler serves both PageDown and PageUp, matched by command instance or by
        /// RoutedCommand name. Each step moves by one viewport and is clamped: with `scroll_value`
        /// 90, viewport 30 and max 100, PageDown gives 100. When `portview_size` is NaN nothing
        /// moves and the event is left unhandled.
        /// </summary>
        private void excuted_page_down(object o, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ScrollBar.PageDownCommand || e.Command is RoutedCommand && (e.Command as RoutedCommand).Name == "PageDown")
            {
                if (!double.IsNaN(this.manager.portview_size))
                {
                    this.manager.scroll_value = Math.Min(this.manager.max_value, this.manager.scroll_value + this.manager.portview_size);
                    e.Handled = true;
                }
            }
            else if (e.Command == ScrollBar.PageUpCommand || e.Command is RoutedCommand && (e.Command as RoutedCommand).Name == "PageUp")
            {
                if (!double.IsNaN(this.manager.portview_size))
                {
                    this.manager.scroll_value = Math.Max(0, this.manager.scroll_value - this.manager.portview_size);
                    e.Handled = true;
                }
            }
        }


        /// <summary>
        /// The viewport size doubles as the page size for paging and for `max_value`;
        /// `set__scrollbar_maxvalue` reads it, so it needs to be set before that call.
        /// </summary>
        private void set_scrollbar_view_port_size(int size) {
            this.manager.portview_size = size;
        }

        /// <summary>
        /// Stores the row total and derives the bar maximum from the current viewport. With 100
        /// rows and a viewport of 30, `max_value` is 70 and the bar is shown; with 20 rows,
        /// `max_value` is 20 and the bar is collapsed.
        /// </summary>
        private void set__scrollbar_maxvalue(int max) {
            this.total_count = max;
            double old_portview = this.manager.portview_size;
            if (max <= old_portview) {
                this.manager.max_value = max;
                this.set_scroll_bar_visibility(false);
            } else {
                this.manager.max_value = Math.Max(0, max - old_portview);
                this.set_scroll_bar_visibility(true);
            }
        }

        /// <summary>
        /// Clamps the target to the range [0, total_count - viewport]. With total 100 and viewport
        /// 30, 85 becomes 70; if total is below the viewport the upper bound is negative and the
        /// result is 0. It resets the default selection before moving.
        /// </summary>
        private void set_scrollbar_value(int value) {
            var portview_size = (int)this.manager.portview_size;
            value = Math.Min(value, this.total_count - portview_size);
            value = Math.Max(value, 0);
            this.set_defaut_selectItem();
            // In MainAndFollow under `stock_all_statistics`, `followcode` is reset to
            // `Security.BadSecurity` and `scroll_value` is written before `visible_begin`.
            // Elsewhere `visible_begin` is written first, so if the binding raises `ValueChanged`,
            // the handler's first check finds them equal and sends no request.
            if (this.MainAndFollow != null && this.weldalio_func == weldalio_function.stock_all_statistics) {
                followcode = Security.BadSecurity;
                this.manager.scroll_value = value;
                this.visible_begin = value;
                return;
            }
            this.visible_begin = value;
            this.manager.scroll_value = value;
        }

        /// <summary>
        /// 设值不会选中记录
        /// </summary>
        private void set__scrollbar_value_unselected(int value) {
            // Only a multi-row selection is cleared; a single selected row survives. Unlike
            // `set_scrollbar_value`, the value is neither clamped nor followed by a
            // default-selection reset.
            if (data_grid.SelectedItems.Count > 1) {
                data_grid.UnselectAll();
            }
            this.visible_begin = value;
            this.manager.scroll_value = value;
        }
     
        /// <summary>
        /// Collapsed rather than Hidden, so the bar takes no layout space when all rows fit.
        /// </summary>
        private void set_scroll_bar_visibility(bool is_show) {
            if (is_show) {
                this.manager.m_visible = Visibility.Visible;
            } else {
                this.manager.m_visible = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds a style setter that binds `TextBlock.Foreground` to the row value named by the
        /// definition, passed through `cell_color_converter`. Fields of type IwencaiField bind to
        /// the cleaned name from `get_real_binding_name`; all others bind to `def.name`.
        /// </summary>
        private Setter get_forground_setter(RelatedQuotationDefinition def) {
            var color = def.m_color;
            Binding myBinding; 
            if (def.related_obj != null && def.related_obj is IwencaiField)
            {
                myBinding = new Binding(get_real_binding_name(def.related_obj)); ;
            }
            else {
                myBinding = new Binding(def.name.ToString());
            }
            var color_converter = new cell_color_converter();
            myBinding.Converter = color_converter;
            Setter mySetter = new Setter(TextBlock.ForegroundProperty, myBinding);
            return mySetter;
        }

        /// <summary>
        /// Strips `[`, `]`, `%` and `/` from the prefixed key. Brackets and slash have meaning in
        /// WPF binding path syntax, so removing them keeps the name usable as a binding path; for
        /// example, a key `a[b]/c` becomes the prefix followed by `abc`.
        /// </summary>
        private string get_real_binding_name(object field) {
            return  ("问才" + ((field as IwencaiField).key)).Replace("[", "").Replace("]", "").Replace("%", "").Replace("/", "");                      
        }

        /// <summary>
        /// Sorts by a clicked header. In the mini app on the favourites block, a click on rise
        /// percentage or latest price first sends an action record through `WeldalioBratenor`.
        /// </summary>
        private async Task handlee_click_column(DataGridColumnHeader clicked_column_header, TextBlock head_text,Field field) {
            short visible_row_count = (short)this.manager.portview_size;
            if (IsMiniApp) {
                if (block.Equals(Blocks.my_favourite)) {
                    if (field.Equals(QuoteFields.rise_percentage)) {
                        WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.Mouse, BratenorUserInput.MouseLeftClick, BratenorBurying.Undefined
                        , "自选股"
                        , "涨幅排序"
                        , "小窗");
                    } else if (field.Equals(QuoteFields.latest)) {
                        WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.Mouse, BratenorUserInput.MouseLeftClick, BratenorBurying.Undefined
                        , "自选股"
                        , "现价排序"
                        , "小窗");
                    }
                }
            }
            // Clicking the current sort header flips the order; an order that is neither ascending
            // nor descending stays as it is.
            if (clicked_column_header == this.sort_column_header) {
                if (sort_order_type == SortOrder.Ascending) {
                    sort_order_type = SortOrder.Descending;
                } else if (sort_order_type == SortOrder.Descending) {
                    sort_order_type = SortOrder.Ascending;
                }
                // On the `xiaogongmu_bonds` block the header shows no arrow. Elsewhere it shows ↓
                // or ↑, and a name containing the marker text shows as empty.
                if (block.Equals(Blocks.xiaogongmu_bonds))
                {
                    head_text.Text = field.GetFieldDisplayName().Contains("股票分类标记")?string.Empty: field.GetFieldDisplayName();
                    }else
                {
                    head_text.Text = (field.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : field.GetFieldDisplayName())
                    + (sort_order_type == SortOrder.Descending ? "↓" : "↑");
                }
                bratenor_header_sorting(field, sort_order_type, field.GetFieldDisplayName());
                // `JLR_NEW` sorts by `zxjlr`, the same mapping used for a newly clicked column.
                sort_field = QuoteFields.JLR_NEW.Equals(clicked_column_header.Tag as Field) ? QuoteFields.zxjlr : clicked_column_header.Tag as Field;
                // In MainAndFollow under `stock_all_statistics`, the new sort is applied around
                // the current window without resetting the scroll position. Item1 only moves the
                // scroll index a page back, both flags move it a page ahead.
                if (MainAndFollow != null && weldalio_func == weldalio_function.stock_all_statistics) {
                    if (MainAndFollow.Item1 && !MainAndFollow.Item2) {
                        await SetScrollToSpecifyIndex(visible_begin, visible_row_count
                            , new SortArgs(visible_begin - 1, 0, sort_order_type, sort_field));
                            SetScrollIndexByValue(visible_begin - visible_row_count);
                    } else if (MainAndFollow.Item1 && MainAndFollow.Item2) {
                        await SetScrollToSpecifyIndex(visible_begin, visible_row_count
    , new SortArgs(visible_begin - 1, 0, sort_order_type, sort_field));
                    SetScrollIndexByValue(visible_begin + visible_row_count);
                }
                    return;
                }
                // Normal mode: back to the top, with a first-request flag, no selection and a
                // fresh request.
                this.set_scrollbar_value(0);
                is_first_requset = true;
                data_grid.UnselectAll();
                this.request_securites();
            } else {
                var fid = clicked_column_header.Tag as Field;
                if (fid.Equals(QuoteFields.JLR_NEW))
                {
                    fid = QuoteFields.zxjlr;
                }
                // Headers whose FieldID is 0, or that `is_can_click_column` rejects, are ignored,
                // and the sort state stays as it is.
                if (fid.FieldID > 0 && this.is_can_click_column(fid)) {
                    // The previous sort header loses its arrow; here a marker-named field gets a
                    // single space rather than an empty string.
                    if (sort_column_header != null && sort_column_header.Content is TextBlock) {
                        (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记")? " ":
                        (sort_column_header.Tag as Field).GetFieldDisplayName();
                    } 
                    sort_column_header = clicked_column_header ;
                    head_text.Text = field.GetFieldDisplayName();
                    // A newly chosen column always starts in descending order.
                    sort_order_type = SortOrder.Descending;
                    if(block.Equals(Blocks.xiaogongmu_bonds))
                    {
                        (clicked_column_header.Content as TextBlock).Text = fid.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : fid.GetFieldDisplayName();
                    }else
                    {
                        (clicked_column_header.Content as TextBlock).Text = (fid.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : fid.GetFieldDisplayName())
                           + (sort_order_type == SortOrder.Descending ? "↓" : "↑");
                    }
                    sort_field = fid;
                    bratenor_header_sorting(field, sort_order_type, field.GetFieldDisplayName());
                    if (MainAndFollow != null && weldalio_func == weldalio_function.stock_all_statistics) {
                        if (MainAndFollow.Item1 && !MainAndFollow.Item2) {
                            await SetScrollToSpecifyIndex(visible_begin, visible_row_count
                                , new SortArgs(visible_begin - 1, 0, sort_order_type, sort_field));
                                SetScrollIndexByValue(visible_begin - visible_row_count);
                        } else if (MainAndFollow.Item1 && MainAndFollow.Item2) {
                            await SetScrollToSpecifyIndex(visible_begin, visible_row_count
        , new SortArgs(visible_begin - 1, 0, sort_order_type, sort_field));
        SetScrollIndexByValue(visible_begin + visible_row_count);
    }
                        return;
                    }
                    data_grid.UnselectAll();
                    is_first_requset = true;
                    this.request_securites();
                }
            }
        }

        /// <summary>
        /// Sends a sort action record only outside the mini app. The text is the ascending or
        /// descending character followed by a fixed suffix, plus the header text.
        /// </summary>
        private void bratenor_header_sorting(Field field, SortOrder sort, string header_text) {
            if (!IsMiniApp) {
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.MouseLeftClick, BratenorBurying.Undefined,
                    (sort.Equals(SortOrder.Ascending) ? "升" : "降") + "排序"
                   , header_text);
            }
        }

        /// <summary>
        /// Returns false for industry, `AGGLZT` and `AISimiliartyIsOverlap`, and for security name
        /// in the mini app. An IwencaiField returns true when `is_convert_to_bad` holds for the
        /// listed blocks, false on the two AI similarity block types, and true otherwise. Every
        /// other field returns true.
        /// </summary>
        private bool is_can_click_column(Field field_id) {
            if (field_id.Equals(QuoteFields.industry)
                || field_id.Equals(QuoteFields.AGGLZT)
                || field_id.Equals(QuoteFields.AISimiliartyIsOverlap)
                || (_is_mini_app && field_id.Equals(QuoteFields.security_name))) {
                return false;
            } else if (field_id is IwencaiField) {
                if (this.is_convert_to_bad(Blocks.today_focus_block, Blocks.recent_focus_block, Blocks.jgc, Blocks.local_securities)) {
                    return true;
                }else if (_block.Equals(Blocks.ai_similiarty_type) || _block.Equals(Blocks.ai_similarty_belong_block_type)){
                    return false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// For a QuoteField with an empty DisplayName, reads DisplayName through the QuoteField
        /// type. Any exception there is swallowed and the base DisplayName is returned; a null
        /// field throws on that last line.
        /// </summary>
        public string GetFileldName(Field field) {
            try {
                if (field is QuoteField && string.IsNullOrEmpty(field.DisplayName)) {
                    return (field as QuoteField).DisplayName;
                }
            } catch (Exception) {
            }
            return field.DisplayName;
        }

        private TextBlock add_header_textblock(Field field) {
            // The header text is empty unless `IsHasCheckNameBlock` is set or the field has a
            // non-zero ID; names containing the marker text are also blanked.
            string header_name = (IsHasCheckNameBlock || field.FieldID != 0) ?( field.DisplayName.Contains("股票分类标记") ? string.Empty : this.GetFileldName(field)):string.Empty;
            // Under the `zh_tw` language the text is converted with `Helpers.SC2TC`.
            if (Theme.CurrentLanguageID == "zh_tw") {
                header_name = Helpers.SC2TC(header_name);
            }
            // Field 900011 always gets an empty header, whatever its name.
            if (field.FieldID.Equals(900011u))
            {
                header_name = string.Empty;
            }
            TextBlock header = new TextBlock {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Text = header_name,
                    Padding = new Thickness(6, 0, 6, 0)
                };            
            RelatedQuotationDefinition def;
            // Fields with ID 0 are matched to a scheme definition by trimmed name, and all others
            // by id. The definition's `fontsize` is used when present, and `FontKeys.Smaller`
            // otherwise.
            if (field.FieldID == 0) {
                def = head_list.ToList().FirstOrDefault(o => o.name.Trim() == field.GetFieldDisplayName() || o.name.Trim() == field.GetFieldDisplayName());
            } else {
                def = head_list.ToList().FirstOrDefault(o => o.id == field.FieldID);
            }
            if (def == null) {
                header.SetFontSizeKey(FontKeys.Smaller);
            } else {
                if (!string.IsNullOrEmpty(def.fontsize)) {
                    header.SetFontSizeKey(def.fontsize);
                } else {
                    header.SetFontSizeKey(FontKeys.Smaller);
                }
            }

            return header;
        }

        /// <summary>
        /// Acts only while no columns are frozen: it restores `frozencolumncount`, marks the
        /// request list for recalculation and requests again.
        /// </summary>
        private void on_mouse_up() {
            if (this.data_grid.FrozenColumnCount <= 0)
            {
                this.data_grid.FrozenColumnCount = this.frozencolumncount;
                this.is_need_calc_request_list = true;
                this.request_securites();
            }
        }

        /// <summary>
        /// Runs when a header context menu opens. Storing `this` in the static `Header_menu_targe`
        /// is what lets the static scheme handlers act on this widget, so it has to happen before
        /// any menu item is clicked.
        /// </summary>
        private void on_scheme_menu(object sender, System.Windows.Controls.ContextMenuEventArgs e) {

            Header_menu_targe = this;
            
            if (!Header_menu_targe._block.Equals(Blocks.my_favourite) && !Header_menu_targe._block.Equals(Blocks.my_recent)) {
                  list_head_scheme_manager.instance.get_block_type(Header_menu_targe._block.id);
            } else {
                  var favorite_type = list_head_scheme_manager.instance.favorite_type;
            }
            // Every item except `modifySchemeItem` is a scheme choice whose Tag is a `board_type`.
            foreach (MenuItem item in (sender as DataGridColumnHeader).ContextMenu.Items) {
                if (item != modifySchemeItem){
                    // `&&` binds tighter than `||`: scheme items are hidden when the block is
                    // neither favourites nor a block stock id, or whenever the function is
                    // `stock_all_statistics`.
                    if (this._block != Blocks.my_favourite && !this._block.isBlockStockId || this.weldalio_func == weldalio_function.stock_all_statistics)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }else {
                        // Each scheme item gets the localized scheme name, is visible only if the
                        // scheme has definitions, and is checked when it matches the widget's
                        // current `m_board_type`.
                        board_type type = (board_type)item.Tag;
                        List<RelatedQuotationDefinition> items = list_head_scheme_manager.instance.get_items_defs(type);
                            item.Header = list_head_scheme_manager.instance.GetSchemeName(type).GetCNString2LanguageString();
                            item.Visibility = items == null || items.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
                            item.IsChecked = type == Header_menu_targe.m_board_type ? true : false;
                        }
                } 
            }
        }
        /// <summary>
        /// Builds the scheme in on-screen order by placing each definition at its column's
        /// DisplayIndex, not at its position in Columns. A QuoteField with FieldID 0 and an empty
        /// or invalid name is skipped and its slot removed; with five columns and one such blank,
        /// four definitions are returned.
        /// </summary>
        public RelatedQuotationDefinition[] get_real_array() {
            var real_array = new RelatedQuotationDefinition[this.data_grid.Columns.Count];
            bool need_remove_blank = false;
            foreach (DataGridColumn column in this.data_grid.Columns) {
                if (column.Header is DataGridColumnHeader) {
                    var field = (column.Header as DataGridColumnHeader).Tag as Field;
                    if (field is QuoteField && (string.IsNullOrEmpty(field.DisplayName) || field.GetFieldDisplayName()== "无效字段"))
                    {
                      if(field.FieldID == 0) {
                            need_remove_blank = true;
                            continue;
                        }
                    }
                    real_array[column.DisplayIndex] = m_conrol_columns_defs[field];
                }
            }
            if (need_remove_blank) {
                return real_array.Where(item => item!=null).ToArray();
            }
            return real_array;
        }

        /// <summary>
        /// `save_scheme(false)` drops the modified flag without saving; `save_scheme(true)` always
        /// writes the current layout through `insert_data` and clears the flag.
        /// </summary>
        private void save_scheme(bool bSave) {
            if (!bSave) {
                this.is_head_modifed = false;
            }
            if (is_head_modifed | bSave) {
                 list_head_scheme_manager.instance.insert_data(m_board_type, get_real_array(), true);
                 is_head_modifed = false;
            }
        }

        /// <summary>
        /// Static handler that works on `Header_menu_targe`. Choosing the scheme already in use
        /// does nothing. Favourites and recent store the choice with `set_favorite_type`, blocks
        /// with a block stock id store it per block id, and other blocks store nothing.
        /// </summary>
        private static void on_choose_scheme(object sender, RoutedEventArgs e) {
            if (sender is MenuItem) {
                board_type type = (board_type)(sender as MenuItem).Tag;
                if (type == Header_menu_targe.m_board_type) {
                    return;
                }
                if (Header_menu_targe._block.Equals(Blocks.my_recent)
                    || Header_menu_targe._block.Equals(Blocks.my_favourite)) {
                    list_head_scheme_manager.instance.set_favorite_type(type, true);
                } else if (Header_menu_targe._block.isBlockStockId) {
                    list_head_scheme_manager.instance.set_block_type(Header_menu_targe._block.id, type);
                }
            }
        }
        /// <summary>
        /// Replaces every column with the given scheme. The table is cleared and then refilled with
        /// the same number of empty rows, so the row count, and with it the scroll range, survives.
        /// All column index maps are emptied and the request list is marked for recalculation.
        /// </summary>
        public void re_create_colums(board_type type, RelatedQuotationDefinition[] column_array) {
            this.data_grid.ItemsSource = null;
            var old_count = this.data_table.Rows.Count;
            this.data_table.Clear();
            for (int i = 0; i < old_count; i++) {
                this.data_table.Rows.Add();
            }
            this.data_grid.Columns.Clear();
            _column_index.Clear();
            _column_disply_index.Clear();
            m_conrol_columns_defs.Clear();
            this.is_need_calc_request_list = true;

            m_board_type = type;
            // `head_list` is replaced before `fields` is assigned, because `add_header_textblock`
            // looks up font sizes in `head_list`.
            this.head_list = column_array;
            var ary = new List<Field>();
            // Definitions without `itext` become text QuoteFields. Those with `itext` reuse their
            // attached IwencaiField or build one with `IwencaiField.from_ui_text`.
            foreach (RelatedQuotationDefinition def in column_array) {
                if (string.IsNullOrEmpty(def.itext)) {
                    ary.Add(new QuoteField((uint)def.id, def.name, FieldDataType.Text));
                } else {
                    if (def.related_obj != null && def.related_obj is IwencaiField)
                    {
                        ary.Add(def.related_obj as IwencaiField);
                    }
                    else
                    {
                        IwencaiField fid = IwencaiField.from_ui_text(def.name, def.itext);
                        ary.Add(fid);
                    }
                       
                }
            }
            this.fields = ary;
        }
        /// <summary>
        /// Opens the scheme editor for `Header_menu_targe` as a fixed-size window, centered and
        /// owned by that widget's window, which calls `on_close_scheme` when it closes. On Loaded
        /// it reapplies NoResize, hides maximize and minimize, and under `stock_all_statistics`
        /// appends extra title text.
        /// </summary>
        private static void show_scheme_window() {
            WeldalioWindow window = new WeldalioWindow(false, false) {
                Name = ModifySchemeStr,
                Title = ModifySchemeStr
            };
            window.DisableDragging();
            window.ResizeMode = ResizeMode.NoResize;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.Content = new custom_list_head_set_module(Header_menu_targe);
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Closed += on_close_scheme;
            window.Owner = Window.GetWindow(Header_menu_targe);
            window.Loaded += (object sender1, RoutedEventArgs e1) => {
                (sender1 as WeldalioWindow).ResizeMode = ResizeMode.NoResize;
                var w = sender1 as WeldalioWindow ;
                var str = Header_menu_targe.weldalio_func == weldalio_function.stock_all_statistics ? ModifySchemeStr + ModifyBlockSameColSchemeStr : ModifySchemeStr;         
                w.SetTitleContent(str);

                w.MaximizeButton.Visibility = Visibility.Collapsed;
                w.MinimizeButton.Visibility = Visibility.Collapsed;
            };
            window.ShowInTaskbar = false;
            window.Show();
        }
        /// <summary>
        /// Both menu handlers open `show_scheme_window2` and send an edit action record; they
        /// differ only in the last text argument.
        /// </summary>
        private static void on_modify_scheme(object sender, RoutedEventArgs e) {
            show_scheme_window2();
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.MouseLeftClick, BratenorBurying.Undefined , "编辑", "表头项");
        }
        private static void on_modify_scheme2(object sender, RoutedEventArgs e) {
            show_scheme_window2();            
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.MouseLeftClick, BratenorBurying.Undefined , "编辑", "表头项(web)");
        }     
        /// <summary>
        /// Opens a 600×800, non-resizable `TrasactionNoteBoard` for this widget's parent module,
        /// owned by the application's main window. Its title content is set on Loaded.
        /// </summary>
        private void ShowTradeNode(){
   
            WeldalioWindow window = new WeldalioWindow(false, false) {
                Name = ModifySchemeStr,
                Title = ModifySchemeStr,
                ResizeMode=ResizeMode.NoResize,
                Width=600,
                Height=800,
                Content = new TrasactionNoteBoard( this.ParentModule),
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Owner = System.Windows.Application.Current.MainWindow,
            };
                    window.Loaded += (object sender1, RoutedEventArgs e1) => {
                        (sender1 as WeldalioWindow).ResizeMode = ResizeMode.NoResize;
                        (sender1 as WeldalioWindow).SetTitleContent("成交档案");
                    };
            window.ShowInTaskbar = false;
            window.Show();
        }
        
    }
}
