/*
 * Builds the grid's template columns, drives its vertical scroll bar and handles sorting by column
 * header, all keyed on row indexes into the security list. Column builders record a copy of each
 * column definition in m_conrol_columns_defs and set cell alignment, padding, font size key and a
 * converter-backed binding on the cell factory. init_bar binds the scroll bar to manager's
 * m_visible, scroll_value, portview_size and max_value, so code moves the bar by writing
 * manager.scroll_value rather than the bar itself. The first visible row (visible_begin),
 * total_count and the sort header, order and field are shared between scrolling and sorting. When
 * a MainAndFollow pair is set on the main plate, the left and right boards page as a linked pair,
 * and every other grid resets to the top and calls request_securites.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Rect = System.Windows.Rect;
using TextBlock = System.Windows.Controls.TextBlock;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Point = System.Windows.Point;

using System.Windows.Controls.Primitives;
using DataGrid = Weldalio.Sdk.Controls.GarvitiaDataGrid;
using System.Windows.Data;


using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;

using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

using PageNames = Weldalio.Context.Misc.PageNames;
using TelsatixField = Weldalio.Sdk.Datas.Telsatix.TelsatixField;
using Weldalio.Sdk.Datas.Telsatix;

namespace Weldalio.Widgets
{
    public partial class SecurityGridWidget : Widget, ISecuritySettable, IFieldsSettable, IConstituentStock, IBelongsLocation, ISpecialTemp,
        IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe,
        IWeekEventLanguage, IChangeCodeNotify, INotSupportSortFieldsSettable, ISecuritiesChangedable,
        IResetColumnSettable, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, ISecurityGridConfig, IBlockSettable,
        IGridConf, IMiniAppConfig, INewThemeColorChangedInterface, IStoreBlockSettable, ITimerCallBackSettable, ISecondCastGroup, ISecurityCastable,
        IScollToSpecifyIndex, ILocalSecuritiesCallBackAble, IGotoMainWindow, IFrozenColumnCountSettable, IMcpGetDataInterface,
        ISecurityGridConfigurable, ISecuritiesSettable, ICustomBusinessCast, IInjectMenus, ISmallWindowConfig, IFunctionSettable, ISealedContainerInterface,
        IBoardTypeSettable, IBoardTypeSettable2, IOverlapFunction,
        IFavoriteSchemeSettable, IMarketSupportable, ILocalSecuritiesSettable, ILocalDataSettable, ICellShowProvider,
        IIndexSettable, IClawContext

    {

        /// <summary>
        /// Adds a plain quote column. The definition copy is stored under the field key, so
        /// rebuilding a column for the same field replaces the earlier entry. Each cell is a
        /// WeldalioGridCell whose text binds to the property named by item.FieldName through
        /// cell_textCellData_converter.
        /// </summary>
        protected DataGridTemplateColumn add_normal_column(IDDtos item, Field field, double width)
        {
            m_conrol_columns_defs[field] = item.Copy();
            DataTemplate tempcell = new DataTemplate();
            Binding text_binding = new Binding(item.FieldName.ToString()) { Converter = new cell_textCellData_converter() };
            DataGridTemplateColumn col = new DataGridTemplateColumn();
            // Unsupported field ids, and positive ids with no display name, are collapsed; only
            // visible columns get the requested width.
            if (list_head_scheme_manager.UnSurportIds.Contains(field.FieldID) || (field.FieldID > 0 && string.IsNullOrEmpty(field.DisplayName)))
            {
                col.Visibility = Visibility.Collapsed;
            }
            else
            {
                col.Width = new DataGridLength(width);
            }
            DataGridColumnHeader colhead = add_header(field, item.Alignment);
            col.Header = colhead;
            FrameworkElementFactory render_factory = new FrameworkElementFactory(typeof(WeldalioGridCell), "WeldalioGridCell");
            render_factory.SetValue(WeldalioGridCell.CellDataTextProperty, text_binding);
            //左右padding
            if (item.Alignment == Table.BaseModel.ColumnAlignment.Default)
            {
                // With default alignment, the code, name, LKYY, industry and REASON columns are
                // left-aligned and every other field is right-aligned. In this branch no padding
                // is set.
                if (field.Equals(QuoteFields.full_code) || field.Equals(QuoteFields.security_name) || field.Equals(QuoteFields.LKYY) || field.Equals(QuoteFields.industry) || field.Equals(QuoteFields.REASON))
                {
                    render_factory.SetValue(WeldalioGridCell.ColumnAlignmentProperty, Table.BaseModel.ColumnAlignment.Left);
                }
                else
                {
                    render_factory.SetValue(WeldalioGridCell.ColumnAlignmentProperty, Table.BaseModel.ColumnAlignment.Right);
                }
            }
            else
            {
                // An explicit alignment is passed through, and Columnpadding goes on the side the
                // text hugs; any other alignment gets no padding.
                render_factory.SetValue(WeldalioGridCell.ColumnAlignmentProperty, item.Alignment);
                if (item.Alignment == Table.BaseModel.ColumnAlignment.Left)
                {
                    render_factory.SetValue(WeldalioGridCell.CellPaddingProperty, new Thickness(Columnpadding, 0, 0, 0));
                }
                else if (item.Alignment == Table.BaseModel.ColumnAlignment.Right)
                {
                    render_factory.SetValue(WeldalioGridCell.CellPaddingProperty, new Thickness(0, 0, Columnpadding, 0));
                }
            }
            // A non-empty FixedFontSizeKey pins every cell of the column to that font size key.
            if (!string.IsNullOrEmpty(FixedFontSizeKey))
            {
                render_factory.SetValue(WeldalioGridCell.GridCellFontSizeKeyProperty, FixedFontSizeKey);
            }
            tempcell.VisualTree = render_factory;
            col.CellTemplate = tempcell;
            return col;
        }

        /// <summary>
        /// Adds an R column for an Iwencai field: the header tooltip is the field's display name,
        /// the width is always applied, and cell text binds to the field's binding key through
        /// cell_textWencaiCellData_converter.
        /// </summary>
        protected DataGridTemplateColumn add_R_new_column(IDDtos item, double width)
        {
            var field = item.RelatedObj as Core.IwencaiField;
            m_conrol_columns_defs[field] = item.Copy();
            DataTemplate tempcell = new DataTemplate();
            FrameworkElementFactory render_factory = new FrameworkElementFactory(typeof(WeldalioRCell));
            DataGridColumnHeader colhead = add_header(field, item.Alignment);
            colhead.ToolTip = field.GetFieldDisplayName();
            DataGridTemplateColumn col = new DataGridTemplateColumn();
            col.Width = new DataGridLength(width);
            col.Header = colhead;
            var bindingKey = get_real_binding_name(field);

            Binding text_binding = new Binding(bindingKey) { Converter = new cell_textWencaiCellData_converter() };
            render_factory.SetValue(WeldalioRCell.CellRTextProperty, text_binding);
            tempcell.VisualTree = render_factory;
            col.CellTemplate = tempcell;
            return col;
        }
        /// <summary>
        /// 新增问财和伏羲列
        /// </summary>
        /// <param name="item"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        protected DataGridTemplateColumn AddIwencaiAndTelsatixColumn(IDDtos item, double width)
        {
            // Adds a column for an Iwencai or Telsatix field; the tooltip comes from the Iwencai
            // display name or the Telsatix DisplayName depending on the runtime type.
            var field = item.RelatedObj as Field;
            m_conrol_columns_defs[field] = item.Copy();
            var type = field.GetTelsatixValueType();
            DataTemplate tempcell = new DataTemplate();
            FrameworkElementFactory renderProtype_factory = new FrameworkElementFactory(typeof(WencaiGridCell));
            DataGridColumnHeader colhead = add_header(field, item.Alignment);
            colhead.ToolTip = field is Core.IwencaiField ? field.GetFieldDisplayName() : (field as TelsatixField).DisplayName;
            // Only a value type of "STR" gives left alignment with left padding; a null or any
            // other type is treated as numeric and right-aligned with right padding.
            if (type != null && type == "STR")
            {
                renderProtype_factory.SetValue(WencaiGridCell.WemcaiColumnAlignmentProperty, Table.BaseModel.ColumnAlignment.Left);
                renderProtype_factory.SetValue(WencaiGridCell.WencaiPaddingProperty, new Thickness(Columnpadding, 0, 0, 0));
            }
            else
            {
                renderProtype_factory.SetValue(WencaiGridCell.WemcaiColumnAlignmentProperty, Table.BaseModel.ColumnAlignment.Right);
                renderProtype_factory.SetValue(WencaiGridCell.WencaiPaddingProperty, new Thickness(0, 0, Columnpadding, 0));
            }
            if (!string.IsNullOrEmpty(FixedFontSizeKey))
            {
                renderProtype_factory.SetValue(WeldalioGridCell.GridCellFontSizeKeyProperty, FixedFontSizeKey);
            }
            DataGridTemplateColumn col = new DataGridTemplateColumn
            {
                Width = new DataGridLength(width),
                Header = colhead
            };
            var bindingKey = get_real_binding_name(field);
            Binding text_binding = new Binding(bindingKey) { Converter = new cell_textWencaiCellData_converter() };
            renderProtype_factory.SetValue(WencaiGridCell.WencaiTextProperty, text_binding);
            // On the financial opvalue boards a zero-width column also gets MinWidth 0, so the
            // DataGrid's default minimum column width cannot widen it back out.
            if (CurrentGridBoardType.BoardType == GridBoardTypes.Financial_opvalue || CurrentGridBoardType.BoardType == GridBoardTypes.Financial_opvalue_no_du)
            {
                if (width == 0)
                {
                    col.MinWidth = 0;
                }
            }
            tempcell.VisualTree = renderProtype_factory;
            col.CellTemplate = tempcell;
            return col;
        }

        /// <summary>
        /// Scroll bar values are row indexes: SmallChange 1 moves one row, ViewportSize is the
        /// number of visible rows, and the two-way Value binding keeps manager.scroll_value and the
        /// bar in step.
        /// </summary>
        private void init_bar()
        {
            scroll_bar.DataContext = manager;
            scroll_bar.Orientation = System.Windows.Controls.Orientation.Vertical;
            scroll_bar.SmallChange = 1;
            System.Windows.Data.Binding b = new System.Windows.Data.Binding("m_visible");
            scroll_bar.SetBinding(ScrollBar.VisibilityProperty, b);
            b = new System.Windows.Data.Binding("scroll_value") { Mode = BindingMode.TwoWay };
            scroll_bar.SetBinding(ScrollBar.ValueProperty, b);
            b = new Binding("portview_size");
            scroll_bar.SetBinding(ScrollBar.ViewportSizeProperty, b);
            b = new System.Windows.Data.Binding("max_value");
            scroll_bar.SetBinding(RangeBase.MaximumProperty, b);

            // Real work happens only when the truncated bar value differs from visible_begin and
            // is not total_count; otherwise listeners are just re-notified with the unchanged
            // first row.
            scroll_bar.ValueChanged += async (sender, e) =>
            {
                if (visible_begin != (int)scroll_bar.Value && scroll_bar.Value != total_count)

                {
                    // Viewport size truncated to a short row count, used for all the page
                    // arithmetic below.
                    short visible_row_count = (short)manager.portview_size;
                    if (MainAndFollow != null && weldalio_func == weldalio_function.MainPlate)
                    {
                        // 主板块只有左板块
                        if (!MainAndFollow.Item2 && MainAndFollow.Item1)
                        {
                            // The left board of a main plate may not scroll above the first page.
                            // For example, with 20 visible rows, a value of 5 is snapped back to
                            // 20 and the change is swallowed.
                            if ((int)scroll_bar.Value < visible_row_count)
                            {
                                // 限制pageup的点击
                                manager.scroll_value = visible_row_count;
                                e.Handled = true;
                                return;
                            }

                            // Scrolling up while the left board's last page is short re-requests
                            // from visible_begin and stops. For example, with total 45, 20 rows
                            // and visible_begin 30, only 15 rows remain, so visible_begin is not
                            // updated here.
                            if (visible_begin > (int)scroll_bar.Value && total_count - visible_begin < visible_row_count)
                            {
                                //最后一页数量不足时向上滚动
                                await SetScrollToSpecifyIndex(visible_begin, visible_row_count, new SortArgs(
                                    visible_begin - 1, 0, sort_order_type, sort_field));
                                e.Handled = true;
                                return;
                            }
                        }
                        else if (MainAndFollow.Item2 && MainAndFollow.Item1)
                        {
                            // The right board shows the page after the left board, so two pages
                            // must fit below the value. For example, with total 100 and 20 rows, a
                            // value of 70 fails because 70+40 exceeds 100; from visible_begin 50,
                            // scroll_value is snapped to 60, which fits exactly.
                            if ((int)scroll_bar.Value + 2 * visible_row_count > total_count)
                            {
                                // 显示区已在最底端
                                if (visible_begin + 2 * visible_row_count <= total_count)
                                {
                                    //滚动到底端,return,让触发PageDown触发一次VScrollValueChanged
                                    manager.scroll_value = (int)(total_count - 2 * visible_row_count);
                                    e.Handled = true;
                                    return;
                                }
                                else
                                {
                                    // Already past the point where two pages fit: moving upward is
                                    // accepted by writing the value back to manager, while moving
                                    // further down puts the bar back at visible_begin and stops.
                                    if (visible_begin > (int)scroll_bar.Value)
                                    {
                                        //pagedown已经滚到底部，恢复光标
                                        manager.scroll_value = (int)scroll_bar.Value;
                                    }
                                    else
                                    {
                                        scroll_bar.Value = visible_begin;
                                        e.Handled = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }

                    // Commits the new first row before any request so that later paging and
                    // fetches use it.
                    visible_begin = (int)scroll_bar.Value;
                    VScrollValueChanged?.Invoke(visible_begin);
                    if (MainAndFollow != null && weldalio_func == weldalio_function.MainPlate)
                    {
                        // After the commit the left board never reaches the request code below. It
                        // stops when a page would run past total_count, and otherwise, if a whole
                        // page lies above, it re-requests and points the linked index one page
                        // back.
                        if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                        {
                            //左边板块
                            if (visible_begin + visible_row_count > total_count)
                            {
                                // 表示显示最后一页后面不用滚动了
                                return;
                            }
                            if (visible_begin - visible_row_count >= 0)
                            {
                                await SetScrollToSpecifyIndex(visible_begin, visible_row_count, new SortArgs(
                                    visible_begin - 1, 0, sort_order_type, sort_field));
                                SetScrollIndexByValue(visible_begin - visible_row_count);
                            }
                            return;
                        }
                        if (MainAndFollow.Item1 && MainAndFollow.Item2)
                        {
                            //右边板块
                            SetScrollIndexByValue(visible_begin + visible_row_count);
                        }
                    }

                    // While the thumb is held down, every intermediate value fires this handler,
                    // so after the first change the grid is emptied, pushes are stopped and the
                    // fetch is deferred until PreviewMouseUp. The first change after a press is
                    // requested at once.
                    if (scroll_bar.IsMouseCaptureWithin && Mouse.LeftButton == MouseButtonState.Pressed &&
                        !isScrollBarDownFirstChange)
                    {
                        //按下不动的状态，会将所有maxvalue时经过的value都触发一次，性能原因不刷新股票池,当前抬起的时候再刷
                        is_need_request_after_repeat_keydown = true;
                        PushStop();
                        empty_security_grid_with_index();
                    }
                    else
                    {
                        isScrollBarDownFirstChange = false;
                        request_securites();
                    }
                }
                else
                {
                    //继承的地方做到点击Data_grid的拖动位置可以实时刷新
                    VScrollValueChanged?.Invoke(visible_begin);
                }
            };
            scroll_bar.PreviewMouseDown += (sender, e) =>
            {
                // Marks the next value change as the first after a press, so a click on an arrow
                // or the track is requested immediately instead of deferred.
                isScrollBarDownFirstChange = true;
            };
            scroll_bar.PreviewMouseUp += (sender, e) =>
            {
                // A deferred drag is fetched once on release, and both flags are reset so the next
                // interaction starts clean.
                if (is_need_request_after_repeat_keydown)
                {
                    request_securites();
                }
                is_need_request_after_repeat_keydown = false;
                isScrollBarDownFirstChange = false;
            };
        }

        /// <summary>
        /// Handles ScrollBar.PageDown/PageUp, or any routed command with those names, by moving
        /// scroll_value one viewport and clamping it to [0, max_value]. For example, scroll_value
        /// 50, viewport 20 and max 60 give 60 on PageDown and 30 on PageUp. A NaN viewport leaves
        /// the command unhandled.
        /// </summary>
        private void excuted_page_down(object o, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ScrollBar.PageDownCommand
                || (e.Command is RoutedCommand routedCommand && routedCommand.Name == "PageDown"))
            {
                if (!double.IsNaN(manager.portview_size))
                {
                    manager.scroll_value = Math.Min(
                        manager.max_value,
                        manager.scroll_value + manager.portview_size);

                    e.Handled = true;
                }
            }
            else if (e.Command == ScrollBar.PageUpCommand
                || (e.Command is RoutedCommand routedCommands && routedCommands.Name == "PageUp"))
            {
                if (!double.IsNaN(manager.portview_size))
                {
                    manager.scroll_value = Math.Max(
                        0,
                        manager.scroll_value - manager.portview_size);

                    e.Handled = true;
                }
            }
        }

        private void set_scrollbar_view_port_size(int size)
        {
            manager.portview_size = size;
        }

        /// <summary>
        /// Stores total_count and sizes the bar. When every row fits, the view returns to the top
        /// and the bar hides. Otherwise the maximum is the total minus the viewport: 120 rows with
        /// 30 visible gives 90, so the last position shows rows 90 to 119.
        /// </summary>
        private void SetScrollbarMaxvalue(int max)
        {
            total_count = max;
            double visible_row_count = manager.portview_size;
            if ((double)max <= visible_row_count)
            {
                visible_begin = 0;
                manager.max_value = max;
                set_scroll_bar_visibility(false);
            }
            else
            {
                manager.max_value = Math.Max(0, (int)max - visible_row_count);
                set_scroll_bar_visibility(true);
            }

            VScrollChanged?.Invoke(visible_begin, total_count);
        }

        /// <summary>
        /// Clamps the value to [0, total_count - rows]. Max is applied after Min, so a list shorter
        /// than a page yields 0: total 15 and 20 rows give min -5, then 0.
        /// </summary>
        private void set_scrollbar_value(int value, bool Notify = true)
        {
            int visible_row_count = (int)manager.portview_size;
            value = Math.Min(value, total_count - visible_row_count);
            value = Math.Max(value, 0);
            //滚动条发生变化的时候 点击选中的会跳到对应的下标，需要设置默认下标
            set_defaut_selectItem();
            // On the main plate the follow code is reset and scroll_value is written before
            // visible_begin. If the change reaches the bar through the binding, the ValueChanged
            // handler still sees a difference and runs its paging logic.
            if (MainAndFollow != null && weldalio_func == weldalio_function.MainPlate)
            {
                followcode = Security.BadSecurity;
                manager.scroll_value = value;
                visible_begin = value;
            }
            else
            {
                //解决 点击排序前两页回去
                visible_begin = value;
                manager.scroll_value = value;
            }
            // Passing false for Notify moves the bar without raising VScrollChanged.
            if (Notify)
            {
                VScrollChanged?.Invoke(visible_begin, total_count);
            }
        }

        /// <summary>
        /// 设置滚动条的值不改变选中内容
        /// </summary>
        /// <param name="value"></param>
        private void set__scrollbar_value_unselected(int value)
        {
            // A multi-row selection is cleared, but a single selected row is kept. The value is
            // not clamped here.
            if (data_grid.SelectedItems.Count > 1)
                data_grid.UnselectAll();
            visible_begin = value;
            manager.scroll_value = value;
        }

        private void set_scroll_bar_visibility(bool is_show)
        {
            // The option-related modes always hide the bar, whatever is_show says.
            if (is_calloption || is_optionexeprice)
            {
                manager.m_visible = Visibility.Collapsed;
            }
            else
            {
                manager.m_visible = is_show ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private string get_real_binding_name(Field field) => field.GetBindingKey();

        /// <summary>
        /// 先将点击事件进行转发重写，使得其他使用者调用点击排序方法时生效
        /// </summary>
        /// <param name="clicked_column_header"></param>
        public void HandleClickColumnSorting(DataGridColumnHeader clicked_column_header)
        {
            TextBlock head_text = clicked_column_header.Content as TextBlock;
            var field = clicked_column_header.Tag as Field;
            HandleClickColumn(clicked_column_header, head_text, field);
        }

        /// <summary>
        /// 点击表格列头 响应排序
        /// </summary>
        /// <param name="clicked_column_header"></param>
        /// <param name="head_text"></param>
        /// <param name="field"></param>
        private async Task HandleClickColumn(DataGridColumnHeader clicked_column_header, TextBlock head_text,
            Field field)
        {
            // The early returns below leave sort state and header text untouched for fields that
            // are not sortable, option columns, grids with sorting disabled, and Telsatix fields
            // outside favourites, self blocks and strategy blocks.
            if (NotSupportSortFields.Contains(field))
            {
                return;
            }
            if (field.Equals(QuoteFields.OptionalPrice) || field.Equals(QuoteFields.OptionalProfit) || field.Equals(QuoteFields.OptionalTime))
            {
                return;
            }

            if (!data_grid.CanUserSortColumns)
            {
                return;
            }

            if (field.IsBelongsToTelsaTix() && _block != Blocks.my_favourite && !_block.IsSelfBlockOrStrategyBlock())
            {
                return;
            }
            // Page size captured before sorting, used for the linked-board paging below.
            short visible_row_count = (short)manager.portview_size;
            // Mini-window favourites report extra statistics for the rise-percentage and
            // latest-price columns only. The general sort report is sent separately by
            // bratenor_header_sorting.
            if (IsMiniApp && Block.Equals(Blocks.my_favourite))

            {
                if (field.Equals(QuoteFields.rise_percentage))
                {
                    WeldalioBratenor.Current.SendActionAnywhere(24946, PageNames.GlobalPage, BratenorInputDevice.Mouse,
                        BratenorUserInput.Button_Click, BratenorBurying.CLG79, new string[] { "自选股", "涨幅排序", "小窗" });
                }
                else if (field.Equals(QuoteFields.latest))
                {
                    WeldalioBratenor.Current.SendActionAnywhere(24962, PageNames.GlobalPage, BratenorInputDevice.Mouse,
                        BratenorUserInput.Button_Click, BratenorBurying.CLG79, new string[] { "自选股", "现价排序", "小窗" });
                }
            }
            // Clicking the current sort header flips between Asc and Desc; any other order value
            // is left as is. The header text is rebuilt as display name plus ↓ for Desc or ↑
            // otherwise, blanked for the classification-mark field, then translated.
            if (clicked_column_header == sort_column_header)
            {
                if (sort_order_type == SortOrder.Asc)
                {
                    sort_order_type = SortOrder.Desc;
                }
                else if (sort_order_type == SortOrder.Desc)
                {
                    sort_order_type = SortOrder.Asc;
                }

                head_text.Text = field.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : field.GetFieldDisplayName();
                head_text.Text += (sort_order_type == SortOrder.Desc ? "↓" : "↑");
                head_text.Text = Languages.GetCurrentLanguageText(head_text.Text);

                bratenor_header_sorting(field, sort_order_type, field.GetFieldDisplayName());

                var col_field = clicked_column_header.Tag as Field;
                //新增筹码集中度 需要按照真实数据去排序
                if (col_field.Equals(QuoteFields.JLR_NEW))
                {
                    col_field = QuoteFields.zxjlr;
                }
                sort_field = col_field;

                // Linked main-plate boards re-request from the current position with the new sort
                // and reposition their partner a page back or ahead. Every other grid returns to
                // row 0, clears its selection and requests with is_first_requset set.
                if (MainAndFollow != null && weldalio_func == weldalio_function.MainPlate)
                {
                    if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                    {
                        //左边板块
                        await SetScrollToSpecifyIndex(visible_begin, visible_row_count, new SortArgs(
                            visible_begin - 1, 0, sort_order_type, sort_field));
                        SetScrollIndexByValue(visible_begin - visible_row_count);
                    }
                    if (MainAndFollow.Item1 && MainAndFollow.Item2)
                    {
                        //右边板块
                        await SetScrollToSpecifyIndex(visible_begin, visible_row_count, new SortArgs(
                            visible_begin - 1, 0, sort_order_type, sort_field));
                        SetScrollIndexByValue(visible_begin + visible_row_count);
                    }
                }
                else
                {
                    set_scrollbar_value(0);
                    is_first_requset = true;
                    data_grid.UnselectAll();
                    request_securites();
                }
            }
            else
            {
                // A new header sorts only if it has a positive field id and is_can_click_column
                // allows it; otherwise nothing changes, including the previous header.
                var head_field = clicked_column_header.Tag as Field;
                //新增筹码集中度 需要按照真实数据去排序
                if (head_field.Equals(QuoteFields.JLR_NEW))
                {
                    head_field = QuoteFields.zxjlr;
                }
                if (head_field.FieldID > 0 && is_can_click_column(head_field))
                {
                    // Strips the arrow from the previous sort header by restoring its translated
                    // display name, or a single space for the classification-mark field.
                    if (sort_column_header != null && sort_column_header.Content is TextBlock)
                    {
                        (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记")
                            ? " "
                            : (sort_column_header.Tag as Field).GetFieldDisplayName();
                        (sort_column_header.Content as TextBlock).Text = Languages.GetCurrentLanguageText((sort_column_header.Content as TextBlock).Text);
                    }
                    sort_column_header = clicked_column_header;

                    head_text.Text = field.GetFieldDisplayName();
                    // A newly chosen column always starts in descending order.
                    sort_order_type = SortOrder.Desc;
                    (clicked_column_header.Content as TextBlock).Text = (field.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : field.GetFieldDisplayName()) +
                                                                        (sort_order_type == SortOrder.Desc ? "↓" : "↑");
                    head_text.Text = Languages.GetCurrentLanguageText(head_text.Text);
                    sort_field = head_field;

                    bratenor_header_sorting(field, sort_order_type, field.GetFieldDisplayName());

                    if (MainAndFollow != null && weldalio_func == weldalio_function.MainPlate)
                    {
                        if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                        {
                            //左边板块
                            await SetScrollToSpecifyIndex(visible_begin, visible_row_count, new SortArgs(
                                visible_begin - 1, 0, sort_order_type, sort_field));
                            SetScrollIndexByValue(visible_begin - visible_row_count);
                        }
                        if (MainAndFollow.Item1 && MainAndFollow.Item2)
                        {
                            //右边板块
                            await SetScrollToSpecifyIndex(visible_begin, visible_row_count, new SortArgs(
                                visible_begin - 1, 0, sort_order_type, sort_field));
                            SetScrollIndexByValue(visible_begin + visible_row_count);
                        }
                    }
                    else
                    {
                        set_scrollbar_value(0);
                        data_grid.UnselectAll();
                        is_first_requset = true;
                        request_securites();
                    }
                }
            }
        }

        /// <summary>
        /// 上报cbas
        /// </summary>
        /// <param name="field"></param>
        /// <param name="sort"></param>
        /// <param name="header_text"></param>
        private void bratenor_header_sorting(Field field, SortOrder sort, string header_text)
        {
            // The sort report is sent only outside the mini window; its action label combines the
            // ascending/descending marker with the header text.
            if (!IsMiniApp)
            {
                WeldalioBratenor.Current.SendActionInPage(24984, BratenorInputDevice.Mouse, BratenorUserInput.Button_Click, BratenorBurying.CLG79, (sort.Equals(SortOrder.Asc) ? "升" : "降") + "排序", header_text);
            }
        }

        /// <summary>
        /// 判断指定列头是否可以排序
        /// </summary>
        /// <param name="field_id"></param>
        private bool is_can_click_column(Field field_id)
        {
            // AGGLZT and AISimiliartyIsOverlap are never sortable, and the security name is not
            // sortable in the mini window.
            if (field_id.Equals(QuoteFields.AGGLZT) || field_id.Equals(QuoteFields.AISimiliartyIsOverlap) || (IsMiniApp && field_id.Equals(QuoteFields.security_name)))
            {
                return false;
            }
            // Iwencai and Telsatix columns are sortable everywhere except the two AI similarity
            // blocks; any other field that passes the first check returns true.
            if (field_id is Core.IwencaiField || field_id is TelsatixField)
            {
                // Iwencai and Telsatix columns cannot be sorted in the AI similarity blocks.
                if (_block.Equals(Blocks.ai_similiarty_type) || _block.Equals(Blocks.ai_similarty_belong_block_type)) //人工智能聚类字段不能排序
                    return false;
            }
            return true;
        }

        /// <summary>
        /// For a QuoteField with an empty Field-level display name, returns the QuoteField's
        /// DisplayName. Every other case, and any exception thrown by that check, falls back to
        /// GetCommonDisplayName.
        /// </summary>
        public string GetFileldName(Field field)
        {
            try
            {
                if (field is QuoteField && string.IsNullOrEmpty(field.DisplayName))
                {
                    return (field as QuoteField).DisplayName;
                }
            }
            catch (System.Exception)
            {
            }

            return field.GetCommonDisplayName();
        }
    }
}
