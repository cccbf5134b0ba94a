/*
 * Builds the grid's template columns and drives its vertical scroll bar and column sorting. Each
 * column builder stores a copy of its definition in m_conrol_columns_defs keyed by field, then
 * makes a cell template whose bindings go through converters. Columns backed by IwencaiField bind
 * to a path made by get_real_binding_name. The scroll bar is bound to manager (visibility, value,
 * viewport, maximum), and the setters here write manager and visible_begin, then raise
 * VScrollChanged or VisibleRowChangedDelegate. visible_begin is the shared first-visible row
 * index: the ValueChanged handler compares against it to decide whether to call request_securites,
 * and sort changes reset it before requesting.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Newtonsoft.Json;

namespace Weldalio.Widgets.B2B {
    public partial class IntradeGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IIntradeBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IIntradeLocalDataSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, ILocalDataChanged, IIntradeQueryCountSettable, ISecurityGridVScrollPositionChanged, IIntradeGridMenuItems, IIntradeRequestFields, ISecurityGridConfig, ISetSecurityGridUI, IIntradeGridMouseEvents {

        /// <summary>
        /// Builds a column whose cell shows the converted text of the row property named by
        /// item.name. The definition copy is registered first, so a later build for the same field
        /// replaces the earlier entry.
        /// </summary>
        private DataGridTemplateColumn add_normal_column(RelatedQuotationDefinition item, Field @field, double width) {
            m_conrol_columns_defs[@field] = item.Copy();
            var template = new DataTemplate();
            var binding = new Binding(item.name.ToString()) { Converter = new cell_textCellData_converter() };
            DataGridTemplateColumn dt = new DataGridTemplateColumn();
            // A field with a positive FieldID but no display name stays in the grid but is
            // collapsed; the width is only set when the column is shown.
            if (field.FieldID > 0 && string.IsNullOrEmpty(field.DisplayName)) {
                dt.Visibility = Visibility.Collapsed;
            } else {
                dt.Width = width;
            }
            var headtext = add_header(field, item.alignment);
            dt.Header = headtext;
            FrameworkElementFactory ctl = new FrameworkElementFactory(typeof(WeldalioGridCell), "WeldalioGridCell");
            ctl.SetValue(WeldalioGridCell.CellDataTextProperty, binding);

            // Auto alignment puts code, name, LKYY and industry on the left and every other field
            // on the right, with no extra padding. An explicit Left or Right also gets
            // Columnpadding on that side, and any other explicit value gets no padding.
            if (item.alignment == ColumnAlignment.Auto) {
                if (field.Equals(QuoteFields.full_code) || field.Equals(QuoteFields.security_name)
                    || field.Equals(QuoteFields.LKYY) || field.Equals(QuoteFields.industry)) {
                    ctl.SetValue(WeldalioGridCell.ColumnAlignmentProperty, ColumnAlignment.Left);
                } else {
                    ctl.SetValue(WeldalioGridCell.ColumnAlignmentProperty, ColumnAlignment.Right);
                }
            } else {
                ctl.SetValue(WeldalioGridCell.ColumnAlignmentProperty, item.alignment);
                if (item.alignment == ColumnAlignment.Left) {
                    ctl.SetValue(WeldalioGridCell.CellPaddingProperty, new Thickness(Columnpadding, 0, 0, 0));
                } else if (item.alignment == ColumnAlignment.Right) {
                    ctl.SetValue(WeldalioGridCell.CellPaddingProperty, new Thickness(0, 0, Columnpadding, 0));
                }
            }
            // When FixedFontSizeKey is set it is passed to every cell of the column; when empty
            // the cell keeps its own font size.
            if (!string.IsNullOrEmpty(this.FixedFontSizeKey)) {
                ctl.SetValue(BaseGridCell.GridCellFontSizeKeyProperty, this.FixedFontSizeKey);
            }
            template.VisualTree = ctl;
            dt.CellTemplate = template;
            return dt;
        }

        /// <summary>
        /// Built the same way as add_normal_column, except that the cell's tooltip is bound to the
        /// same converted value, so hovering shows the cell's text.
        /// </summary>
        private DataGridTemplateColumn add_intrade_column(RelatedQuotationDefinition item, Field @field, double width) {
            m_conrol_columns_defs[@field] = item.Copy();
            var template = new DataTemplate();
            var binding = new Binding(item.name.ToString()) { Converter = new cell_textCellData_converter() };
            DataGridTemplateColumn dt = new DataGridTemplateColumn();
            if (field.FieldID > 0 && string.IsNullOrEmpty(field.DisplayName)) {
                dt.Visibility = Visibility.Collapsed;
            } else {
                dt.Width = width;
            }
            var headtext = add_header(field, item.alignment);
            dt.Header = headtext;
            FrameworkElementFactory ctl = new FrameworkElementFactory(typeof(WeldalioGridCell), "WeldalioGridCell");
            ctl.SetBinding(ToolTipProperty, binding);
            ctl.SetValue(WeldalioGridCell.CellDataTextProperty, binding);
            if (item.alignment == ColumnAlignment.Auto) {
                if (field.Equals(QuoteFields.full_code) || field.Equals(QuoteFields.security_name)
                    || field.Equals(QuoteFields.LKYY) || field.Equals(QuoteFields.industry)) {
                    ctl.SetValue(WeldalioGridCell.ColumnAlignmentProperty, ColumnAlignment.Left);
                } else {
                    ctl.SetValue(WeldalioGridCell.ColumnAlignmentProperty, ColumnAlignment.Right);
                }
            } else {
                ctl.SetValue(WeldalioGridCell.ColumnAlignmentProperty, item.alignment);
                if (item.alignment == ColumnAlignment.Left) {
                    ctl.SetValue(WeldalioGridCell.CellPaddingProperty, new Thickness(Columnpadding, 0, 0, 0));
                } else if (item.alignment == ColumnAlignment.Right) {
                    ctl.SetValue(WeldalioGridCell.CellPaddingProperty, new Thickness(0, 0, Columnpadding, 0));
                }
            }
            if (!string.IsNullOrEmpty(this.FixedFontSizeKey)) {
                ctl.SetValue(BaseGridCell.GridCellFontSizeKeyProperty, this.FixedFontSizeKey);
            }
            template.VisualTree = ctl;
            dt.CellTemplate = template;
            return dt;
        }

        /// <summary>
        /// Builds a column for the IwencaiField carried in item.related_obj, shown with the R cell
        /// type. The definition must carry an IwencaiField, since that field is the dictionary key
        /// and the source of the binding path. No alignment or font-size key is applied here.
        /// </summary>
        private DataGridTemplateColumn add_R_new_column(RelatedQuotationDefinition item, double width) {
            IwencaiField mfield = item.related_obj as IwencaiField;
            m_conrol_columns_defs[(Field)mfield] = item.Copy();
            var template = new DataTemplate();
            FrameworkElementFactory ctl = new FrameworkElementFactory(typeof(WeldalioRCell));
            var headtext = add_header(mfield, item.alignment);
            headtext.ToolTip = mfield.GetFieldDisplayName();
            DataGridTemplateColumn dt = new DataGridTemplateColumn() {
                Width = width,
                Header = headtext,
            };
            // The path comes from get_real_binding_name, so it matches the property name used by
            // the other IwencaiField columns and by get_forground_setter.
            Binding binding = new Binding(get_real_binding_name(mfield)) { Converter = new cell_textWencaiCellData_converter() };
            ctl.SetValue(WeldalioRCell.CellRTextProperty, binding);
            template.VisualTree = ctl;
            dt.CellTemplate = template;
            return dt;
        }

        /// <summary>
        /// Like add_R_new_column but with the standard grid cell. Type "STR" in any letter case
        /// gives a left-aligned cell padded on the left; any other type, including null, gives a
        /// right-aligned cell padded on the right.
        /// </summary>
        private DataGridTemplateColumn add_iwencai_new_column(RelatedQuotationDefinition item, double width) {
            IwencaiField mfield = item.related_obj as IwencaiField;
            m_conrol_columns_defs[(Field)mfield] = item.Copy();
            var template = new DataTemplate();
            FrameworkElementFactory ctl = new FrameworkElementFactory(typeof(WeldalioGridCell));
            var headtext = add_header(mfield, item.alignment);
            headtext.ToolTip = mfield.GetFieldDisplayName();
            if (mfield.type != null && mfield.type.ToUpper() == "STR") {
                ctl.SetValue(WeldalioGridCell.ColumnAlignmentProperty, ColumnAlignment.Left);
                ctl.SetValue(WeldalioGridCell.CellPaddingProperty, new Thickness(Columnpadding, 0, 0, 0));
            } else {
                ctl.SetValue(WeldalioGridCell.ColumnAlignmentProperty, ColumnAlignment.Right);
                ctl.SetValue(WeldalioGridCell.CellPaddingProperty, new Thickness(0, 0, Columnpadding, 0));
            }
            if (!string.IsNullOrEmpty(this.FixedFontSizeKey)) {
                ctl.SetValue(BaseGridCell.GridCellFontSizeKeyProperty, this.FixedFontSizeKey);
            }
            DataGridTemplateColumn dt = new DataGridTemplateColumn() {
                Width = width,
                Header = headtext,
            };
            Binding binding = new Binding(get_real_binding_name(mfield)) { Converter = new cell_textWencaiCellData_converter() };
            ctl.SetValue(WeldalioGridCell.CellDataTextProperty, binding);
            template.VisualTree = ctl;
            dt.CellTemplate = template;
            return dt;
        }

        /// <summary>
        /// Builds an IwencaiField column from text blocks rather than grid cells: text and
        /// foreground colour are bound to the same property through separate converters. A set
        /// tracesource_flag selects a plain TextBlock; otherwise ShowTipTextBlock is used.
        /// </summary>
        private DataGridTemplateColumn add_iwencai_column(RelatedQuotationDefinition item, double width) {
            IwencaiField mfield = item.related_obj as IwencaiField;
            m_conrol_columns_defs[(Field)mfield] = item.Copy();

            var template = new DataTemplate();
            FrameworkElementFactory ctl;
            if (mfield.tracesource_flag) {
                ctl = new FrameworkElementFactory(typeof(TextBlock));
            } else {
                ctl = new FrameworkElementFactory(typeof(ShowTipTextBlock));
            }
            Binding colorBinding = new Binding(get_real_binding_name(mfield));
            cell_color_converter cell_color_converter = new cell_color_converter();
            colorBinding.Converter = cell_color_converter;
            ctl.SetValue(TextBlock.ForegroundProperty, colorBinding);
            Binding binding = new Binding(get_real_binding_name(mfield));
            cell_text_converter cell_text_converter = new cell_text_converter();
            binding.Converter = cell_text_converter;
            ctl.SetValue(TextBlock.TextProperty, binding);
            // Right alignment is only the default; the 融资融券 branch and the STR check further down
            // override it.
            ctl.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            //新增对齐 垂直居中　
            ctl.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            // When ui_text contains 融资融券, the font size is bound through its own converter and the
            // text is centred with no padding; other columns get a right padding of 6. ui_text
            // must not be null here.
            if (mfield.ui_text.Contains("融资融券")) {
                Binding fontSizeBinding = new Binding(get_real_binding_name(mfield));
                cell_Rfontsize_converter cell_Rfontsize_converter = new cell_Rfontsize_converter();
                fontSizeBinding.Converter = cell_Rfontsize_converter;
                ctl.SetValue(TextBlock.FontSizeProperty, fontSizeBinding);
                ctl.SetValue(TextBlock.PaddingProperty, new Thickness(0, 0, 0, 0));
                ctl.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);

            } else {
                ctl.SetValue(TextBlock.PaddingProperty, new Thickness(0, 0, 6, 0));
            }

            System.Windows.Controls.Primitives.DataGridColumnHeader headtext = null;
            headtext = add_header(mfield, item.alignment);
            headtext.ToolTip = mfield.GetFieldDisplayName();
            // Runs after the defaults above so it replaces them. String columns, except the 融资融券
            // ones that stay centred, become left-aligned with padding (6,0,0,0), and the header
            // content is left-aligned to match.
            if (mfield.type != null && mfield.type.ToUpper() == "STR" && !mfield.ui_text.Contains("融资融券")) {
                ctl.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
                ctl.SetValue(TextBlock.PaddingProperty, new Thickness(6, 0, 0, 0));
                headtext.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            }
            DataGridTemplateColumn dt = new DataGridTemplateColumn() {
                Width = width,
                Header = headtext,
            };
            template.VisualTree = ctl;
            dt.CellTemplate = template;
            return dt;
        }

        /// <summary>
        /// 滚动条初始化
        /// </summary>
        private void init_bar() {
            // Every binding below reads from manager, so the bar follows whatever code writes
            // manager's properties. scroll_value is two-way, so dragging the thumb writes back
            // into manager.
            scroll_bar.DataContext = manager;
            scroll_bar.Orientation = Orientation.Vertical;
            scroll_bar.SmallChange = 1;
            Binding visilityBinding = new Binding("m_visible");
            scroll_bar.SetBinding(VisibilityProperty, visilityBinding);
            visilityBinding = new Binding("scroll_value") { Mode = BindingMode.TwoWay };
            scroll_bar.SetBinding(ScrollBar.ValueProperty, visilityBinding);
            visilityBinding = new Binding("portview_size");
            scroll_bar.SetBinding(ScrollBar.ViewportSizeProperty, visilityBinding);
            visilityBinding = new Binding("max_value");
            scroll_bar.SetBinding(ScrollBar.MaximumProperty, visilityBinding);
            // A move only counts when the whole-row index differs from visible_begin. Dragging
            // from row 10 to 25.7 truncates to 25, sets visible_begin to 25 and raises
            // VScrollValueChanged. A value equal to total_count is ignored, and other moves just
            // re-raise VScrollValueChanged with the unchanged index.
            scroll_bar.ValueChanged += async delegate (object sender, RoutedPropertyChangedEventArgs<double> e) {
                if (this.visible_begin != (int)this.scroll_bar.Value && this.scroll_bar.Value != this.total_count) {
                    this.visible_begin = (int)this.scroll_bar.Value;
                    VScrollValueChanged?.Invoke(this.visible_begin);
                    // While the thumb is held and dragged (mouse captured, left button down, not
                    // the first change after the press), each step only stops pushes and empties
                    // the grid. The request waits for mouse-up through
                    // is_need_request_after_repeat_keydown.
                    if (scroll_bar.IsMouseCaptureWithin && Mouse.LeftButton == MouseButtonState.Pressed && !isScrollBarDownFirstChange) {
                        is_need_request_after_repeat_keydown = true;
                        PushStop();
                        empty_security_grid_with_index();// 重复触发时先情况表
                        return;
                    }
                    // The first change after a press, such as a click on an arrow or on the track,
                    // falls through and requests the new page at once.
                    isScrollBarDownFirstChange = false;

                    // The local_securities block is not requested here; it raises VScrollChanged
                    // so its listener can supply the rows.
                    if (this._block != Blocks.local_securities) {
                        this.request_securites();
                    } else {
                        this.VScrollChanged?.Invoke(this.visible_begin, this.total_count);
                    }

                } else {
                    VScrollValueChanged?.Invoke(this.visible_begin);
                }
            };
            // Marks the next value change as the first of this press, so it is requested
            // immediately instead of deferred.
            scroll_bar.PreviewMouseDown += delegate (object sender, MouseButtonEventArgs e) {
                isScrollBarDownFirstChange = true;
            };
            scroll_bar.PreviewMouseUp += delegate (object sender, MouseButtonEventArgs e) {
                // Issues the single request held back during a drag, using the latest
                // visible_begin.
                if (is_need_request_after_repeat_keydown) {
                    if (this._block != Blocks.local_securities) {
                        this.request_securites();
                    } else {
                        this.VScrollChanged?.Invoke(this.visible_begin, this.total_count);
                    }
                }
                isScrollBarDownFirstChange = false;
            };
        }

        /// <summary>
        /// Handles both page-down and page-up, recognised either as the ScrollBar commands or as a
        /// RoutedCommand named PageDown or PageUp. It moves manager.scroll_value, which init_bar
        /// binds to the bar's Value, by one viewport. With max_value 80, scroll_value 70 and
        /// viewport 20, page-down gives min(80, 90) = 80; page-up from 10 gives max(0, -10) = 0.
        /// </summary>
        private void excuted_page_down(object o, ExecutedRoutedEventArgs e) {
            if (e.Command == ScrollBar.PageDownCommand || e.Command is RoutedCommand && (e.Command as RoutedCommand).Name == "PageDown") {
                // With no viewport size yet (NaN) the command is left unhandled, so it keeps
                // routing.
                if (!double.IsNaN(manager.portview_size)) {
                    this.manager.scroll_value = Math.Min(this.manager.max_value, this.manager.scroll_value + this.manager.portview_size);
                    e.Handled = true;
                }
            } else if (e.Command == ScrollBar.PageUpCommand || e.Command is RoutedCommand && (e.Command as RoutedCommand).Name == "PageUp") {
                if (!double.IsNaN(this.manager.portview_size)) {
                    this.manager.scroll_value = Math.Max(0, this.manager.scroll_value - this.manager.portview_size);
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Stores the number of rows that fit and raises VisibleRowChangedDelegate only when that
        /// number changes. The old size is read as a whole number, so going from 20.0 to 20 raises
        /// nothing.
        /// </summary>
        private void set_scrollbar_view_port_size(int size) {
            Int16 old_size = (Int16)manager.portview_size;
            manager.portview_size = size;
            if (size != old_size) {
                VisibleRowChangedDelegate?.Invoke();
            }
        }
        /// <summary>
        /// Maps a row count to the scroll range. When all rows fit (max at most the viewport), the
        /// view returns to the first row, the bar is hidden and max_value is the count. Otherwise
        /// max_value is the last possible first row: 100 rows with a 20-row viewport give 80, which
        /// shows rows 80 to 99.
        /// </summary>
        private void set__scrollbar_maxvalue(int max) {
            double page_size = this.manager.portview_size;
            if (max <= page_size) {
                this.visible_begin = 0;
                this.manager.max_value = max;
                this.set_scroll_bar_visibility(false);
            } else {
                this.manager.max_value = Math.Max(0, max - page_size);//如果得出的结论是负的， 得出０
                this.set_scroll_bar_visibility(true);
            }
            // VScrollChanged is raised only when the total changes, so repeated updates with the
            // same count stay silent.
            if (this.total_count != max) {
                this.total_count = max;
                this.VScrollChanged?.Invoke(this.visible_begin, this.total_count);
            }
        }
        /// <summary>
        /// Clamps to the valid first-row range: with 100 rows and a 20-row page, 95 becomes 80. Max
        /// runs after Min, so a list shorter than the page gives 0 instead of a negative index.
        /// </summary>
        private void set_scrollbar_value(int value, bool Notify = true) {
            int page_size = (int)manager.portview_size;
            value = Math.Min(value, this.total_count - page_size);
            value = Math.Max(value, 0);
            set_defaut_selectItem();
            // visible_begin is set before scroll_value, so if the new value reaches the scroll bar
            // through its binding, the ValueChanged handler finds them equal and issues no request
            // of its own. Callers decide whether to request.
            this.visible_begin = value;
            this.manager.scroll_value = value;
            if (Notify) {
                this.VScrollChanged?.Invoke(this.visible_begin, this.total_count);
            }
        }
        private void set__scrollbar_value_unselected(int value) {
            // Drops a multi-row selection before the jump; a single selection is kept. Unlike
            // set_scrollbar_value, the value is not clamped and no event is raised.
            if (data_grid.SelectedItems.Count > 1) {
                data_grid.UnselectAll();
            }
            this.visible_begin = value;
            this.manager.scroll_value = value;
        }
        private void set_scroll_bar_visibility(bool is_show) {
            // is_calloption keeps the bar collapsed whatever is_show says.
            if (is_calloption) {
                manager.m_visible = Visibility.Collapsed;
                return;
            }
            if (is_show) {
                manager.m_visible = Visibility.Visible;
            } else {
                manager.m_visible = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Makes a cell foreground setter that colours the cell from the same value the column
        /// shows. IwencaiField definitions bind to the get_real_binding_name path; all others bind
        /// to def.name.
        /// </summary>
        private Setter get_forground_setter(RelatedQuotationDefinition def) {
            Binding fontSizebinding;
            if (def.related_obj != null && def.related_obj is IwencaiField) {
                fontSizebinding = new Binding(get_real_binding_name(def.related_obj));
            } else {
                fontSizebinding = new Binding(def.name.ToString());
            }

            cell_color_converter cell_color_converter = new cell_color_converter();
            fontSizebinding.Converter = cell_color_converter;
            return new Setter(DataGridCell.ForegroundProperty, fontSizebinding);
        }

        /// <summary>
        /// Row property name for an IwencaiField: the prefix 问才 plus the key with every [, ], % and
        /// / removed, so key a[b]/c% gives 问才abc. Square brackets and slash have their own meaning
        /// in WPF binding paths. Every IwencaiField column and setter uses this same name, so they
        /// all read one property.
        /// </summary>
        private string get_real_binding_name(object field) {
            return "问才" + (field as IwencaiField).key.Replace("[", "").Replace("]", "").Replace("%", "").Replace("/", "");
        }
        /// <summary>
        /// Sorts on a header click. Clicking the current sort header flips between descending and
        /// ascending; clicking another sortable header starts it descending. Both paths return to
        /// the first row, clear the selection, set is_first_requset and call request_securites
        /// once.
        /// </summary>
        private async Task HandleClickColumn(System.Windows.Controls.Primitives.DataGridColumnHeader clicked_column_header, System.Windows.Controls.TextBlock head_text, Field field) {
            if (!data_grid.CanUserSortColumns) {
                return;
            }
            if (clicked_column_header == sort_column_header) {
                if (this.sort_order_type == SortOrder.Descending) {
                    this.sort_order_type = SortOrder.Ascending;
                } else if (this.sort_order_type == SortOrder.Ascending) {
                    this.sort_order_type = SortOrder.Descending;
                }
                // In the xiaogongmu_bonds block headers get no arrow; elsewhere ↓ or ↑ is
                // appended. A name containing 股票分类标记 shows no text, only the arrow where one
                // applies.
                if (block.Equals(Blocks.xiaogongmu_bonds)) {
                    // 可转债代码、名称表头无排序箭头
                    head_text.Text = field.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : field.GetFieldDisplayName();
                } else {
                    head_text.Text = (field.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : field.GetFieldDisplayName()) +
                        (this.sort_order_type == SortOrder.Descending ? "↓" : "↑");
                }
                head_text.Text = Languages.GetCurrentLanguageText(head_text.Text, false);
                // JLR_NEW columns are sorted by zxjlr.
                Field tagField = clicked_column_header.Tag as Field;
                if (tagField.Equals(QuoteFields.JLR_NEW)) {
                    tagField = QuoteFields.zxjlr;
                }
                this.sort_field = tagField;
                // The reset goes through set_scrollbar_value, which sets visible_begin first, so
                // the only request comes from request_securites below.
                this.set_scrollbar_value(0, true);
                is_first_requset = true;
                data_grid.UnselectAll();
                this.request_securites();
                return;
            }
            Field field_id = clicked_column_header.Tag as Field;
            if (field_id.Equals(QuoteFields.JLR_NEW)) {
                field_id = QuoteFields.zxjlr;
            }
            // Only a field with a positive FieldID that is_can_click_column accepts starts a new
            // sort; other clicks change nothing.
            if (field_id.FieldID > 0 && is_can_click_column(field_id)) {
                // The previous sort header gets its plain, localised name back, without an arrow,
                // before the clicked header takes over.
                if (this.sort_column_header != null && sort_column_header.Content is TextBlock) {
                    (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).GetFieldDisplayName();
                    (sort_column_header.Content as TextBlock).Text = Languages.GetCurrentLanguageText((sort_column_header.Content as TextBlock).Text, false);
                }
                this.sort_column_header = clicked_column_header;
                head_text.Text = field.GetFieldDisplayName();
                this.sort_order_type = SortOrder.Descending;
                if (block.Equals(Blocks.xiaogongmu_bonds)) {
                    // 可转债代码、名称表头无排序箭头
                    (clicked_column_header.Content as TextBlock).Text = field_id.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : field_id.GetFieldDisplayName();
                } else {
                    (clicked_column_header.Content as TextBlock).Text = (field_id.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : field_id.GetFieldDisplayName()) +
                        (this.sort_order_type == SortOrder.Descending ? "↓" : "↑");
                }
                head_text.Text = Languages.GetCurrentLanguageText(head_text.Text, false);
                this.sort_field = field_id;
                this.set_scrollbar_value(0, true);
                data_grid.UnselectAll();
                is_first_requset = true;
                this.request_securites();
            }
        }

        /// <summary>
        /// Decides whether a field can be sorted. Industry, RiseLimitState, RiseLimitType, AGGLZT
        /// and AISimiliartyIsOverlap never can. An IwencaiField can be sorted unless the block is
        /// one of the two AI similarity blocks; is_convert_to_bad returning true for the listed
        /// blocks allows sorting first. Every other field can be sorted.
        /// </summary>
        private bool is_can_click_column(Field field_id) {
            if (field_id.Equals(QuoteFields.industry)
                || field_id.Equals(QuoteFields.RiseLimitState)
                || field_id.Equals(QuoteFields.RiseLimitType)
                || field_id.Equals(QuoteFields.AGGLZT)
                || field_id.Equals(QuoteFields.AISimiliartyIsOverlap)) {
                return false;
            }
            if (field_id is IwencaiField) {
                if (is_convert_to_bad(new Block[] { Blocks.today_focus_block, Blocks.recent_focus_block, Blocks.jgc, Blocks.local_securities })) {
                    return true;
                }
                if (_block.Equals(Blocks.ai_similiarty_type) || _block.Equals(Blocks.ai_similarty_belong_block_type)) {
                    return false;
                }
                return true;
            } else {
                return true;
            }
        }
        /// <summary>
        /// 获取自选股列表字段的显示值
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public String GetFileldName(Field field) {
            // When the field is a QuoteField with an empty DisplayName, the value is read through
            // the QuoteField type. Otherwise, or if that read throws, the field's own DisplayName
            // is returned.
            try {
                if ((field as QuoteField) is QuoteField && string.IsNullOrEmpty(field.DisplayName)) {
                    return (field as QuoteField).DisplayName;
                }
            } catch (Exception) { }
            return field.DisplayName;
        }
    }
}
