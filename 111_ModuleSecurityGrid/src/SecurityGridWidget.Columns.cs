/*
 * Builds the grid's template columns and header text blocks, drives a vertical scroll bar that
 * pages rows in and out, handles header clicks for sorting, and saves or switches header schemes.
 * Each column builder stores a copy of its definition in m_conrol_columns_defs under its field,
 * and get_real_array later reads that map back in display order for save_scheme. The scroll bar is
 * bound to properties on manager, so code that sets manager.scroll_value moves the bar. The bar's
 * ValueChanged handler, header clicks and paging all end in request_securites, or in the
 * index-based calls used by the strategy main/follow mode. visible_begin, total_count,
 * sort_column_header, sort_order_type and sort_field are the state these paths share;
 * set__scrollbar_maxvalue reads portview_size, so the viewport size should be set first.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Module.SecurityGrid;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Data;
using Weldalio.UI.Controls;
using Weldalio.Core;

namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable,IFavoriteSchemeSettable,IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe
    {
        #region Local Function

        /// <summary>
        /// Builds the security-name column: the field comes from the definition id, and a copy of
        /// the definition is stored under that field so get_real_array can map the column back to
        /// it.
        /// </summary>
        private DataGridTemplateColumn add_security_column(RelatedQuotationDefinition item)
        {
            
            Field @field = QuoteField.FromID((uint)item.id);
            m_conrol_columns_defs[@field] = item.Copy();

            DataTemplate cellTemplate = new DataTemplate();

            // The cell's CellDataText binds to the row property named by item.name, converted by
            // cell_textCellData_converter.
            Binding binding = new Binding(item.name.ToString()) { Converter = new cell_textCellData_converter() };
            // In mini-app mode the width is fixed, so a definition width of 120 still gives an
            // 80-wide column.
            double width = IsMiniApp ? 80 : item.width;
            DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn() { Width = width };
            DataGridColumnHeader dataGridColumnHeader = add_header(@field);
            dataGridTemplateColumn.Header = dataGridColumnHeader;
            FrameworkElementFactory cellFactory = new FrameworkElementFactory(typeof(SecurityNameLabel), "SecurityNameLabe");
            cellFactory.SetValue(SecurityNameLabel.IsMiniAppProperty, IsMiniApp);
            cellFactory.SetValue(SecurityNameLabel.CellDataTextProperty, binding);
            cellTemplate.VisualTree = cellFactory;
            dataGridTemplateColumn.CellTemplate = cellTemplate;
            return dataGridTemplateColumn;
        }

        /// <summary>
        /// Builds a column for a field carried in the definition's related_obj; that field is both
        /// the key in m_conrol_columns_defs and the source of the binding path.
        /// </summary>
        private DataGridTemplateColumn add_iwencai_column(RelatedQuotationDefinition item,double width)
        {
            
            IwencaiField @field = item.related_obj as IwencaiField;
            m_conrol_columns_defs[@field] = item.Copy();
            DataTemplate cellTemplate = new DataTemplate();

            // Cells default to ShowTipTextBlock; a field with tracesource_flag set gets a plain
            // TextBlock instead.
            FrameworkElementFactory cellFactory = new FrameworkElementFactory(typeof(ShowTipTextBlock));
            if (@field.tracesource_flag)
            {
                cellFactory = new FrameworkElementFactory(typeof(TextBlock));
            }

            // Foreground and Text bind to the same sanitized property name through different
            // converters, so one row value yields both the colour and the shown text.
            Binding binding = new Binding(get_real_binding_name(@field));
            var colorcoverter = new cell_color_converter();
            binding.Converter = colorcoverter;
            cellFactory.SetValue(TextBlock.ForegroundProperty, binding);
            
            Binding binding1 = new Binding(get_real_binding_name(@field));
            var textcoverter = new cell_text_converter();
            binding1.Converter = textcoverter;
            cellFactory.SetValue(TextBlock.TextProperty, binding1);

            // Cells default to right alignment with 6 units of right padding; string-typed fields
            // flip this below.
            cellFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            cellFactory.SetValue(TextBlock.PaddingProperty,new Thickness(0, 0, 6, 0));

            DataGridColumnHeader headerStyle = add_header(@field);
            // The header tooltip carries the full UniqueName, which may be cut off in a narrow
            // column.
            headerStyle.ToolTip = (@field as Field).UniqueName;
            // The type check ignores case ("str" and "STR" both match); a null type keeps the
            // right-aligned layout.
            if (@field.type != null && @field.type.ToUpper() == "STR")
            {
                cellFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
                cellFactory.SetValue(TextBlock.PaddingProperty, new Thickness(6, 0, 0, 0));
                headerStyle.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            }

            DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn() { Width = width, Header = headerStyle };
            cellTemplate.VisualTree = cellFactory;
           
            dataGridTemplateColumn.CellTemplate = cellTemplate;
            return dataGridTemplateColumn;
        }

        /// <summary>
        /// Runs the search setup at once if the widget is loaded; otherwise it waits for Loaded,
        /// because the setup looks up the nearest parent window, which needs the widget to be in
        /// the tree.
        /// </summary>
        public void registe_hotpage_parent_mousedown()
        {
            if (IsLoaded)
            {
                do_hotpage_init();
            }
            else
            {
                // The handler is declared as null first so the lambda can refer to itself and
                // unsubscribe. This makes the setup run once even if Loaded fires again.
                RoutedEventHandler on_loaded = null;
                on_loaded = (sender1, e1) =>
                {
                    Loaded -= on_loaded;
                    do_hotpage_init();
                };
                Loaded += on_loaded;
            }
        }

        /// <summary>
        /// 初始化搜索
        /// </summary>
        private void do_hotpage_init()
        {
            // Each call creates a fresh search control and puts it in popup_search, replacing any
            // earlier child.
            security_search = new SecuritySearch { Focusable = true };
            security_search.show_input();
            popup_search.Child = security_search ;

            security_search.regist_hide_input(() =>
            {
                hide_search_popup(security_search.search_input_box, null);
            });

            // Handlers go on the parent window's PreviewMouseDown, which tunnels, so every click
            // in the window is seen before its target handles it.
            WeldalioWindow weldalio = this.get_nearest_logical_parent_with_type<WeldalioWindow>();
            (weldalio as UIElement).PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                //右上方搜索图标点击不隐藏，点击其他区域隐藏
                var targetPosition = e.GetPosition(lb_search);
                // The click point is mapped into lb_search and hit-tested there. A hit on the
                // label or image with the expected names counts as a click on the search icon, and
                // the popup is left alone.
                var hitPoint = lb_search.InputHitTest(targetPosition);
                bool isHitPoint = false;

                if (hitPoint != null)
                {
                    if (hitPoint is Label)
                    {
                        var parent1 = (hitPoint as Label).Name;
                        if (parent1 == "hotpage_search_lb")
                        {
                            isHitPoint = true;
                        }
                    }
                    else if (hitPoint is Image)
                    {
                        var parent1 = (hitPoint as Image).Name;

                        if (parent1 == "hotpage_search_image")
                        {
                            isHitPoint = true;
                        }
                    }
                }

                // The popup is hidden only while the search box or its list has focus, so clicks
                // elsewhere do nothing when the popup is not in use.
                if (security_search.search_input_box.IsFocused || security_search.listBox.IsFocused)
                {
                    if (!isHitPoint)
                        hide_search_popup(sender, null);
                }
            };

            security_search.LostKeyboardFocus += (object sender, KeyboardFocusChangedEventArgs e) =>
                {
                    // Hides when focus left both the box and the list, or when the window is no
                    // longer active; focus moving between box and list keeps it open.
                    if (((security_search.listBox.IsFocused || security_search.search_input_box.IsFocused) && weldalio.IsActive)==false)
                    {
                        hide_search_popup(sender, e);
                    }
                };

            // The same rule is attached to the input box, so losing focus from the inner box also
            // closes the popup.
            security_search.search_input_box.LostKeyboardFocus += (object sender, KeyboardFocusChangedEventArgs e) =>
                {
                    if (((security_search.listBox.IsFocused || security_search.search_input_box.IsFocused) && weldalio.IsActive) == false)
                    {
                        hide_search_popup(sender, e);
                    }
                };
        }

        /// <summary>
        /// 初始化滚动条
        /// </summary>
        private void init_bar()
        {
            // Everything on the bar is bound to manager: m_visible to Visibility, scroll_value
            // two-way to Value, portview_size to ViewportSize and max_value to Maximum. All units
            // are rows, which is why SmallChange is 1.
            scroll_bar.DataContext = manager;
            scroll_bar.Orientation = Orientation.Vertical;
            scroll_bar.SmallChange = 1;

            //binding
            Binding binding = new Binding("m_visible");
            scroll_bar.SetBinding(VisibilityProperty, binding);

            binding = new Binding("scroll_value") { Mode = BindingMode.TwoWay };
            // Two-way, so a drag writes the new row index back to manager, and code that sets
            // manager.scroll_value moves the thumb.
            scroll_bar.SetBinding(RangeBase.ValueProperty, binding);

            binding = new Binding("portview_size");
            scroll_bar.SetBinding(ScrollBar.ViewportSizeProperty, binding);

            binding = new Binding("max_value");
            scroll_bar.SetBinding(RangeBase.MaximumProperty, binding);

            //events
            
            scroll_bar.ValueChanged += (sender, e) =>
            {
                // Proceeds only when the integer start row really changed. A value equal to
                // total_count (the end of the list) is ignored.
                if (visible_begin != (int)scroll_bar.Value && scroll_bar.Value != total_count)
                {
                    short count_rows = (short)manager.portview_size;
                    
                    //选中行置底

                    if (MainAndFollow != null && weldalio_func == (weldalio_function)MultipleSurveyConfigView2.FunctionEnum.filter_strategy)
                    {
                        #region 跳转策略表格组件选中行置底  - 向下滚动时状态
                        // In main-only mode the first screen is skipped: with 20 rows per screen,
                        // a value of 5 is pushed to 20 through manager and this event is dropped.
                        if (MainAndFollow.Item2 == false && MainAndFollow.Item1)
                        {
                            if ((int)scroll_bar.Value < count_rows)
                            {
                                manager.scroll_value = count_rows;
                                e.Handled = true;
                                return;

                            }   //防止无滚动条时向上滚播放动画
                            else if (visible_begin > (int)scroll_bar.Value && total_count - visible_begin < count_rows)
                            {
                                this.SetScrollToSpecifyIndex(visible_begin, count_rows, new Misc.sort_args<Field>(visible_begin - 1, 0, sort_order_type, sort_field));
                                e.Handled = true;
                                return;
                            }
                        }
                        else if (MainAndFollow.Item2 && MainAndFollow.Item1 && (int)scroll_bar.Value + 2 * count_rows > total_count)
                        {
                            if (visible_begin + 2 * count_rows <= total_count)
                            {
                                manager.scroll_value = total_count - 2 * count_rows;
                                e.Handled = true;
                                return;
                            }
                            else
                            {
                                // Otherwise an upward move is accepted, and a downward move is
                                // undone by resetting the bar to the old start.
                                if (visible_begin > (int)scroll_bar.Value)
                                {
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
                        #endregion

                    }

                    // visible_begin changes only after the checks above, which compare against the
                    // previous start.
                    visible_begin = (int)scroll_bar.Value;

                    //行置底   
                    if (MainAndFollow != null && weldalio_func == (weldalio_function)MultipleSurveyConfigView2.FunctionEnum.filter_strategy)  //23.06.20  750审查 Gemini策略  默认显示第一行
                    {
                        #region 跳转策略表格组件选中行置底  -  滚动时状态
                        // In main-only mode no normal request is made: past the end it just
                        // returns, and once at least one screen down it requests by index and sets
                        // the scroll index one screen back.
                        if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                        {
                            if (visible_begin + count_rows > total_count)
                                return;
                            if (visible_begin - count_rows >= 0)
                            {
                                this.SetScrollToSpecifyIndex(visible_begin, count_rows, new Misc.sort_args<Field>(visible_begin - 1, 0, sort_order_type, sort_field));
                                this.SetScrollIndexByValue(visible_begin - count_rows);
                            }
                            return;
                        }
                        else if (MainAndFollow.Item1 && MainAndFollow.Item2)
                            this.SetScrollIndexByValue(visible_begin + count_rows);
                        #endregion
                    }

                    // While the thumb is dragged with the left button held, any live subscription
                    // is cancelled and the rows are cleared instead of requested. The request is
                    // deferred to PreviewMouseUp through is_need_request_after_repeat_keydown.
                    if (scroll_bar.IsMouseCaptureWithin &&
                        Mouse.LeftButton == MouseButtonState.Pressed && !isScrollBarDownFirstChange)
                    {
                        is_need_request_after_repeat_keydown = true;

                        //用于解决用户点击滚动条滑块过程中滚动条滑块一直跳道lastvalue处
                        if (data_subscriptor != null)
                        {
                            data_subscriptor.Cancel();
                            data_subscriptor = null;
                        }

                        empty_security_grid_with_index();

                        return;
                    }

                    // Clears the press flag so later changes in the same press count as drag
                    // steps.
                    isScrollBarDownFirstChange = false;

                    request_securites();
                }
            };
            
            // Marks the first value change after a press, such as a track click, so that change
            // requests data at once instead of being treated as a drag step.
            scroll_bar.PreviewMouseDown += (sender, e) => 
            {   //解决第一次点击滚动条出现的多个方块问题。。。  
                isScrollBarDownFirstChange = true; 
            };
            
            // Sends the request that the drag deferred, now that the thumb has been released.
            scroll_bar.PreviewMouseUp += (sender, e) =>
            {   //解决滚动条滑钮上方存在方块的问题，滚动条快速滑动至资源内容最顶端时，有时会在滑钮上方重叠生成很多方块
                if (is_need_request_after_repeat_keydown)
                {
                    request_securites();
                }
                isScrollBarDownFirstChange = false;
            };
        }

        /// <summary>
        /// Pages by one viewport of rows, clamped to the range 0 to max_value. With scroll 90,
        /// viewport 20 and max 100, PageDown lands on 100. Commands match either the ScrollBar
        /// commands or any RoutedCommand with the same name.
        /// </summary>
        private void excuted_page_down(object o, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (e.Command == ScrollBar.PageDownCommand ||
                e.Command is RoutedCommand && (e.Command as RoutedCommand).Name == "PageDown")
            {
                // A NaN viewport (not yet sized) leaves the command unhandled.
                if (!double.IsNaN(manager.portview_size))
                {
                    manager.scroll_value = Math.Min(manager.max_value, manager.scroll_value + manager.portview_size);
                    e.Handled = true;
                }
            }
            else if (e.Command == ScrollBar.PageUpCommand ||
                e.Command is RoutedCommand && (e.Command as RoutedCommand).Name == "PageUp")
            {
                if (!double.IsNaN(manager.portview_size))
                {
                    manager.scroll_value = Math.Max(0, manager.scroll_value - manager.portview_size);
                    e.Handled = true;
                }
            }
        }

        #endregion

        #region 滚动条

        /// <summary>
        /// Sets the number of rows per screen; this is the basis for max_value and for clamping the
        /// scroll value.
        /// </summary>
        private void set_scrollbar_view_port_size(int size)
        {
            manager.portview_size = size;
        }

        /// <summary>
        /// Records the row total and sizes the bar against the current viewport. With 150 rows and
        /// a viewport of 20 the maximum is 130, so the last position shows the final full screen.
        /// </summary>
        private void set__scrollbar_maxvalue(int max)        //设置滚动条长度
        {
            total_count = max;
            double view_size = manager.portview_size;

            // Fewer rows than one screen need no scrolling, so the bar is collapsed.
            if (max <= view_size)
            {   //当长度小于一屏时隐藏滚动条
                manager.max_value = max;
                set_scroll_bar_visibility(false);
            }
            else
            {
                //保证最多能滚到最后一屏
                manager.max_value = Math.Max(0, max - view_size);
                set_scroll_bar_visibility(true);
            }
        }

        /// <summary>
        /// Clamps the start row so at least one full screen shows: total 150, rows 20 and value 140
        /// give 130, and total 10 with rows 20 gives 0.
        /// </summary>
        private void set_scrollbar_value(int value) //设置滚动条值
        {
            int count_row = (int)manager.portview_size;

            //保证至少有一屏
            value = Math.Min(value, total_count - count_row);
            value = Math.Max(value, 0);

            // 从行情跳转审查-->切换标的-->最终返回审查后，因为旧功能号总设置品种为defaut，需要重新调整下激活状态
            set_defaut_selectItem();

            // In strategy main/follow mode scroll_value is set before visible_begin, so the
            // ValueChanged handler sees a changed start and does the request itself.
            if (MainAndFollow != null && weldalio_func == (weldalio_function)MultipleSurveyConfigView2.FunctionEnum.filter_strategy)
            {
                //从行情跳转时是从后台传过来的sortinfo设置当前主动品种，如果主动品种没有设置，使用品种列表的第一个品种max流程会为状态栏设置第一只品种导致品种配置发生改变
                this.followcode = Security.BadSecurity;
                //单品种跳转时，改变表头排序方式，会自动调用scrollChanged 无需调用下面的start request方法
                manager.scroll_value = value;
                visible_begin = value;
                return;

            }
            // Here visible_begin is set first, so the bar's ValueChanged check sees no change and
            // makes no request; callers request data themselves.
            visible_begin = value;
            manager.scroll_value = value;

        }

        /// <summary>
        /// 拖动进度条时行情组件取消被选中行的选中状态
        /// </summary>
        private void set__scrollbar_value_unselected(int value)
        {
            // Only a multi-row selection is cleared; a single selected row is kept.
            if (data_grid.SelectedItems.Count > 1)
            {
                data_grid.UnselectAll();
            }
            visible_begin = value;
            manager.scroll_value = value;
        }

        /// <summary>
        /// Collapsed rather than Hidden, so the hidden bar takes no layout space.
        /// </summary>
        private void set_scroll_bar_visibility(bool is_show)
        {
            if (is_show)
                manager.m_visible = Visibility.Visible;
            else
                manager.m_visible = Visibility.Collapsed;
        }

        #endregion

        #region 列数据

        /// <summary>
        /// 获取字体前景色设置器
        /// </summary>
        /// <param name="def"></param>
        /// <returns></returns>
        private Setter get_forground_setter(RelatedQuotationDefinition def)
        {
            var color = def.m_color;     //自定义颜色

            Binding binding;
            if (def.related_obj != null && def.related_obj is IwencaiField)
            {
                binding = new Binding(get_real_binding_name(def.related_obj));
            }
            else
            {
                binding = new Binding(def.name.ToString());
            }

            cell_color_converter converter = new cell_color_converter();

            binding.Converter = converter;
            return new Setter(ForegroundProperty, binding);
        }

        /// <summary>
        /// 获取真实绑定字段
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private string get_real_binding_name(object field)
        {
            return ("问才" + (field as IwencaiField).key).Replace("[", "").Replace("]", "").Replace("%", "").Replace("/", "");
        }

        #endregion
        #region 表头
        //表头的排序方式:点击表格表头进行排序，基于哪个字段进行排序，就展示什么字段
        private void handlee_click_column(DataGridColumnHeader clicked_column_header, TextBlock head_text, Field @field)
        {
           
            // Reads the rows per screen once; the strategy branches below use it for the index
            // arithmetic.
            short count_rows = (short)manager.portview_size;
            //数据埋点：组件视窗信息=股票小窗，排序方式=涨幅排序/现价排序
            if (this.IsMiniApp)
            {
                if (this.block.Equals(Blocks.my_favourite))
                {
                    if (@field.Equals(QuoteField.rise_percentage))
                    { //排序方式=涨幅排序
                        WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.Default, BratenorUserInput.Default, BratenorBurying.Default, new string[] { "自选股", "涨幅排序", "小窗" });
                    }
                    else if (@field.Equals(QuoteField.latest))
                    {  //排序方式=现价排序
                        WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.Default, BratenorUserInput.Default, BratenorBurying.Default, new string[] { "自选股", "现价排序", "小窗" });
                    }
                }

            }


            // Clicking the current sort header flips ascending and descending; any other order
            // value is left unchanged.
            if (clicked_column_header == sort_column_header)      //双击当前表头
            {
                if (sort_order_type == Misc.sort_order.ascend)     //当前是升序，改为降序
                    sort_order_type = Misc.sort_order.descend;
                else if (sort_order_type == Misc.sort_order.descend)
                    sort_order_type = Misc.sort_order.ascend;

                //更改列头上的排序样式
                head_text.Text = (@field.UniqueName.Contains("股票分类标记") ? string.Empty : @field.UniqueName) +
                    (sort_order_type == Misc.sort_order.descend ? "↓" : "↑");
                bratenor_header_sorting(@field, sort_order_type, @field.UniqueName);

                // In strategy main/follow mode the sort is applied by requesting rows at the
                // current start, then moving the scroll index one screen back or ahead. It returns
                // before the reset-to-top path.
                if (MainAndFollow != null && weldalio_func == (weldalio_function)MultipleSurveyConfigView2.FunctionEnum.filter_strategy)
                {
                    if (MainAndFollow.Item1 && MainAndFollow.Item2 == false)
                    {
                        this.SetScrollToSpecifyIndex(visible_begin, count_rows, new Misc.sort_args<Field>(visible_begin - 1, 0, sort_order_type, sort_field));
                        this.SetScrollIndexByValue(visible_begin - count_rows); //选中的品种往下滚动一屏
                        return;
                    }
                    else if (MainAndFollow.Item1 && MainAndFollow.Item2)
                    {

                        this.SetScrollToSpecifyIndex(visible_begin, count_rows, new Misc.sort_args<Field>(visible_begin - 1, 0, sort_order_type, sort_field));
                        this.SetScrollIndexByValue(visible_begin + count_rows);
                        return;
                    }
                    return;
                }

                //设置滚动条值会触发param_changed,然后会重新请求行情。
                set_scrollbar_value(0);
                is_first_requset = true;   //23.06.20  750审查 Gemini策略  默认显示第一行   - 先处理第一次请求
                data_grid.UnselectAll();
                request_securites();
            }
            else
            {
                //排序对象
                Field clicked_field = clicked_column_header.Tag as Field;

                //极光雷达回传的Field为极光雷达的QUOTE.JLR,表格使用的是自选股QUOTE.ZXJLR==极光雷达,此处为兼容新旧API的条件判断
                if (clicked_field.Equals((QuoteField.JLR_NEW)))
                {
                    // The newer field id is mapped to the one the grid's columns use, so sorting
                    // matches the shown column.
                    clicked_field = QuoteField.zxjlr;
                }
                
                // Only fields with a positive id that pass is_can_click_column start a new sort;
                // others are ignored.
                if (clicked_field.id > 0 && is_can_click_column(clicked_field))
                {
                    if (sort_column_header != null && sort_column_header.Content is TextBlock)
                    {
                        //更改第一次点击列头上的排序样式
                        (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).UniqueName.Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).UniqueName;
                    }
                    sort_column_header = clicked_column_header;
                    head_text.Text = @field.UniqueName;
                    // A newly chosen sort column always starts descending.
                    sort_order_type = Misc.sort_order.descend;
                    //更改列头上的排序样式
                    (clicked_column_header.Content as TextBlock).Text = (clicked_field.UniqueName.Contains("股票分类标记") ? string.Empty : clicked_field.UniqueName) + (sort_order_type == Misc.sort_order.descend ? "↓" : "↑");

                    sort_field = clicked_field;
                    bratenor_header_sorting(@field, sort_order_type, @field.UniqueName);

                    if (MainAndFollow != null && weldalio_func == (weldalio_function)MultipleSurveyConfigView2.FunctionEnum.filter_strategy)
                    {
                        if (MainAndFollow.Item1 && MainAndFollow.Item2 == false)
                        {
                            this.SetScrollToSpecifyIndex(visible_begin, count_rows, new Misc.sort_args<Field>(visible_begin - 1, 0, sort_order_type, sort_field));
                            this.SetScrollIndexByValue(visible_begin - count_rows); //选中的品种往下滚动一屏
                            return;
                        }
                        else if (MainAndFollow.Item1 && MainAndFollow.Item2)
                        {

                            this.SetScrollToSpecifyIndex(visible_begin, count_rows, new Misc.sort_args<Field>(visible_begin - 1, 0, sort_order_type, sort_field));
                            this.SetScrollIndexByValue(visible_begin + count_rows);
                            return;
                        }
                        return;
                    }

                    // Clears selection and requests from the current position with the new sort
                    // field.
                    data_grid.UnselectAll(); //改变排序字段时的表格取消选中
                    is_first_requset = true;   //23.06.20  750审查 Gemini策略  默认显示第一行   - 先处理第一次请求
                    request_securites();
                }
            }
        }

        /// <summary>
        /// Sends an in-page sorting action, with an ascending/descending label and the header text,
        /// when not in mini-app mode.
        /// </summary>
        private void bratenor_header_sorting(Field @field, Misc.sort_order sort, string header_text)
        {
            if (!IsMiniApp)
            {
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Default, BratenorUserInput.Default, BratenorBurying.Default, new string[] { sort.Equals(Misc.sort_order.ascend) ? "升排序" : "降排序", header_text });
            }

            return;
        }

        /// <summary>
        /// 某种字段的列是否可以点击
        /// </summary>
        /// <param name="field_id"></param>
        /// <returns></returns>
        private bool is_can_click_column(Field field_id)
        {

            #region 列是否可以进行点击
                
            if(field_id.Equals(QuoteField.industry) || 
                field_id.Equals(QuoteField.AGGLZT) ||
                field_id.Equals(QuoteField.AISimiliartyIsOverlap) ||
               (_is_mini_app && field_id.Equals(QuoteField.security_name)))
            {
                return false;
            }

            if (field_id is IwencaiField)
            {
                // Fields of the type used by add_iwencai_column are sortable when the check
                // against these four blocks is true. Otherwise they are not sortable in the
                // industry block or either AI-similarity block, and sortable anywhere else.
                if ((this.is_convert_to_bad(new Block[] { Blocks.today_focus_block,
                                                Blocks.recent_focus_block,
                                                Blocks.jgc,
                                                Blocks.local_securities })))
                {
                    return true;
                }
                else
                {
                    if (_block.Equals(Blocks.industry_type))
                        return false;

                    if (_block.Equals(Blocks.ai_similiarty_type) || _block.Equals(Blocks.ai_similarty_belong_block_type))
                        return false;

                    return true;
                }
            }

            return true;

            #endregion
        }

        /// <summary>
        /// Builds a header text block. The text is empty for marker names, and for id-0 fields
        /// unless IsHasCheckNameBlock is set.
        /// </summary>
        private TextBlock add_header_textblock(Field @field)
        {
            TextBlock textBlock = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Text = (IsHasCheckNameBlock || @field.id != 0) ? (@field.UniqueName.Contains("股票分类标记") ? string.Empty : @field.UniqueName) : string.Empty,//用于没有选择品种，只有表头加载的时候添加了 "股票分类标记" 显示错误
                Padding = new Thickness(6, 0, 6, 0)
            };


            RelatedQuotationDefinition item;
            // Id-0 fields are matched to a head_list definition by trimmed name against UniqueName
            // or DisplayName; others are matched by id. The first match wins.
            if (@field.id == 0)
            {
                item = head_list.ToList().FirstOrDefault((RelatedQuotationDefinition o) => o.name.Trim() == @field.UniqueName || o.name.Trim() == @field.DisplayName);
            }
            else
            {
                item = head_list.ToList().FirstOrDefault((RelatedQuotationDefinition o) => o.id == @field.id);
            }

            // With no matching definition, or an empty font size, the "FontSize.Smaller" resource
            // key is used.
            if (item == null)     //1.15增加了b1b2 功能号方案中为空
            {
                TextBlockExtension.SetFontSizeKey(textBlock, "FontSize.Smaller");
            }
            else
            {
                if (!string.IsNullOrEmpty(item.fontsize))
                {
                    TextBlockExtension.SetFontSizeKey(textBlock, item.fontsize);
                }
                else
                {
                    TextBlockExtension.SetFontSizeKey(textBlock, "FontSize.Smaller");
                }
            }
            return textBlock;
        }

        #endregion
        #region
        // Help Functions
        private void on_mouse_up()
        {
            if (data_grid.FrozenColumnCount <= 0)
            {
                data_grid.FrozenColumnCount = frozencolumncount;

                is_need_calc_request_list = true;
                request_securites();
            }
        }

        /// <summary>
        /// 获取模块组件标准表格的数据指针信息
        /// </summary>
        /// <returns></returns>
        public RelatedQuotationDefinition[] get_real_array()
        {
            // Fills an array by DisplayIndex, so the result follows the order the user arranged
            // the columns in. Every other column's field must be a key in m_conrol_columns_defs.
            RelatedQuotationDefinition[] array = new RelatedQuotationDefinition[data_grid.Columns.Count];
            bool is_exist_not_null_column = false;
            foreach (DataGridColumn item in data_grid.Columns)
            {
                if (item.Header is DataGridColumnHeader)
                {
                    Field field = (item.Header as DataGridColumnHeader).Tag as Field;
                    if (field is QuoteField)
                    {
                        // Placeholder quote columns (id 0 with an empty or "<字段>" name) are
                        // skipped and flagged.
                        if (string.IsNullOrEmpty(field.UniqueName) || field.UniqueName == "<字段>")
                        {
                            if (field.id == 0)
                            {
                                is_exist_not_null_column = true;
                                continue;
                            }
                        }
                    }

                    array[item.DisplayIndex] = m_conrol_columns_defs[field];
                }
            }
            if (is_exist_not_null_column)
            {
                // When a placeholder was skipped, its empty slot is removed: five columns with one
                // placeholder give four definitions.
                return array.Where(item => item != null).ToArray();
            }
            return array;
        }


        /// <summary>
        /// 保存当前方案
        /// </summary>
        /// <param name="bSave">当前组件无修改时 是否需要保存</param>
        private void save_scheme(bool bSave)
        {
            if (!bSave)
            {
                is_head_modifed = false;
            }
            if (is_head_modifed | bSave)
            {
                list_head_scheme_manager.instance.insert_data(m_board_type, get_real_array(), true);
                is_head_modifed = false;
            }
        }

        //选择表头按钮时切换方案
        private static void on_choose_scheme(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem item = sender as MenuItem;
                board_type type = (board_type)item.Tag;

                Bratenor.Current.SendAction("", "", @"列表.表头", Bratenor.input_mode_type.table_select, @"选择方案", item.Header.ToString(), "");

                if (type != Header_menu_targe.m_board_type)
                {
                    // Favourites and recent share the favourite scheme type and return here; other
                    // blocks change only when they are stock-id blocks.
                    if (Header_menu_targe._block.Equals(Blocks.my_recent) || Header_menu_targe._block.Equals(Blocks.my_favourite))
                    {
                        list_head_scheme_manager.instance.set_favorite_type(type, true);
                        return;
                    }

                    if (Header_menu_targe._block.isBlockStockId)
                    {
                        list_head_scheme_manager.instance.set_block_type(Header_menu_targe._block.id, type);
                    }
                }
            }
        }
        /// <summary>
        /// 显示表头菜单时
        /// </summary>
        private void on_scheme_menu(object sender, ContextMenuEventArgs e)
        {
            Header_menu_targe = this;
            if (Header_menu_targe._block.Equals(Blocks.my_favourite) || Header_menu_targe._block.Equals(Blocks.my_recent))
            {
                Header_menu_targe.m_board_type = list_head_scheme_manager.instance.favorite_type;
            }
            else
            {
                Header_menu_targe.m_board_type = list_head_scheme_manager.instance.get_block_type(Header_menu_targe._block.id);
            }

            //表头右击菜单方案切换时的带勾处理：
            foreach (MenuItem item in (sender as DataGridColumnHeader).ContextMenu.Items)
            {
                // The two modify-scheme items are always left as they are.
                if (item == modifySchemeItem || item == modifySchemeItem2) continue;
                // Scheme items are hidden for blocks that are neither favourites nor stock-id
                // blocks, and always in strategy mode.
                if ((_block != Blocks.my_favourite && _block.isBlockStockId == false) || weldalio_func == (weldalio_function)MultipleSurveyConfigView2.FunctionEnum.filter_strategy)
                {
                    item.Visibility = Visibility.Collapsed;
                    continue;
                }
                board_type type = (board_type)item.Tag;
                var list = list_head_scheme_manager.instance.get_items_defs(type);
                item.Header = list_head_scheme_manager.instance.GetSchemeName(type);
                // A scheme shows only when it has definitions, and it is checked when it is the
                // current scheme.
                item.Visibility = list == null || list.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
                item.IsChecked = type == Header_menu_targe.m_board_type ? true : false;//方案带勾处理
            }
        }
        #endregion
    }
}
