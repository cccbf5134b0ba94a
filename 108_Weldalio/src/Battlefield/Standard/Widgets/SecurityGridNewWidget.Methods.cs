/*
 * Builds the grid's template columns, runs the pop-up security search, drives the grid's own
 * vertical scroll bar and sorts on header clicks. Each column builder stores a copy of its
 * definition in m_conrol_columns_defs, keyed by its field, and takes its header from add_header.
 * The scroll bar is bound to properties on manager. Its ValueChanged handler commits
 * visible_begin, and from there either calls request_securites or, during a thumb drag, empties
 * the grid until the mouse is released. When MainAndFollow is set and weldalio_func is
 * performance_core, scrolling and sorting also reposition a paired view through
 * SetScrollToSpecifyIndex and SetScrollIndexByValue instead of only making a plain request.
 */
using Battlefield.Engine;
using CefSharp.WinForms;
using Weldalio.Core;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Battlefield.Standard.Widgets;

public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, IWeakEventListener, IPythonGroupEventHandleAble, ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged
{
    /// <summary>
    /// Builds a right-aligned cell that holds a text block and an image. Both read the row property
    /// named by item.name: one converter turns it into text and the other into image content. The
    /// column is registered under a Double QuoteField made from item.id.
    /// </summary>
    private DataGridTemplateColumn add_JLR_New_column(RelatedQuotationDefinition item, double width)
    {
        QuoteField quoteField = new QuoteField((uint)item.id, "", FieldDataType.Double);
        // The column map keeps item.Copy() rather than item itself, keyed by the QuoteField that
        // add_header also receives.
        m_conrol_columns_defs[quoteField] = item.Copy();
        DataTemplate dataTemplate = new DataTemplate();
        FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(RefrenceTextBlock));
        FrameworkElementFactory frameworkElementFactory2 = new FrameworkElementFactory(typeof(UserControl));
        Binding binding = new Binding(item.name.ToString())
        {
            Converter = new cell_jlr_celldata_converter()
        };
        frameworkElementFactory.SetValue(TextBlock.TextProperty, binding);
        frameworkElementFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        frameworkElementFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(0.0, 0.0, 3.0, 0.0));
        frameworkElementFactory2.SetValue(FrameworkElement.MarginProperty, new Thickness(0.0, 0.0, 5.0, 0.0));
        frameworkElementFactory2.SetValue(Control.PaddingProperty, new Thickness(0.0));
        Binding binding2 = new Binding(item.name.ToString())
        {
            Converter = new cell_jlr_cell_image_converter()
        };
        frameworkElementFactory2.SetValue(ContentControl.ContentProperty, binding2);
        frameworkElementFactory2.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
        DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn
        {
            Width = width
        };
        DataGridColumnHeader dataGridColumnHeader = add_header(quoteField);
        dataGridTemplateColumn.Header = dataGridColumnHeader;
        // With LastChildFill true, the text block (appended first) docks left by default and the
        // UserControl (appended last) fills the remaining width, so the image sits after the text.
        FrameworkElementFactory frameworkElementFactory3 = new FrameworkElementFactory(typeof(DockPanel));
        frameworkElementFactory3.SetValue(DockPanel.LastChildFillProperty, true);
        frameworkElementFactory3.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
        frameworkElementFactory3.AppendChild(frameworkElementFactory);
        frameworkElementFactory3.AppendChild(frameworkElementFactory2);
        dataTemplate.VisualTree = frameworkElementFactory3;
        dataGridTemplateColumn.CellTemplate = dataTemplate;
        return dataGridTemplateColumn;
    }

    /// <summary>
    /// Builds a column whose cells show only a CheckBox centred in a DockPanel. This template sets
    /// no binding on the CheckBox.
    /// </summary>
    private DataGridTemplateColumn add_ai_similarty_column(RelatedQuotationDefinition item, double width)
    {
        QuoteField quoteField = new QuoteField((uint)item.id, "", FieldDataType.Double);
        m_conrol_columns_defs[quoteField] = item.Copy();
        DataTemplate dataTemplate = new DataTemplate();
        FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(CheckBox));
        frameworkElementFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        frameworkElementFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
        DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn
        {
            Width = width
        };
        DataGridColumnHeader dataGridColumnHeader = add_header(quoteField);
        dataGridTemplateColumn.Header = dataGridColumnHeader;
        FrameworkElementFactory frameworkElementFactory2 = new FrameworkElementFactory(typeof(DockPanel));
        frameworkElementFactory2.SetValue(DockPanel.LastChildFillProperty, true);
        frameworkElementFactory2.AppendChild(frameworkElementFactory);
        dataTemplate.VisualTree = frameworkElementFactory2;
        dataGridTemplateColumn.CellTemplate = dataTemplate;
        return dataGridTemplateColumn;
    }

    /// <summary>
    /// Same cell as add_security_column, except that the caller picks the width and the label's
    /// IsMiniAppProperty is left unset.
    /// </summary>
    private DataGridTemplateColumn add_security_column_StockWarn(RelatedQuotationDefinition item, double width)
    {
        QuoteField quoteField = new QuoteField((uint)item.id, "", FieldDataType.Double);
        m_conrol_columns_defs[quoteField] = item.Copy();
        DataTemplate dataTemplate = new DataTemplate();
        Binding binding = new Binding(item.name.ToString())
        {
            Converter = new cell_textCellData_converter()
        };
        DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn
        {
            Width = width
        };
        DataGridColumnHeader dataGridColumnHeader = add_header(quoteField);
        dataGridTemplateColumn.Header = dataGridColumnHeader;
        // The factory is given the name "SecurityNameLabe", so the label inside each generated
        // cell can be looked up by that name through the cell template.
        FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(SecurityNameLabel), "SecurityNameLabe");
        frameworkElementFactory.SetValue(SecurityNameLabel.CellDataTextProperty, binding);
        dataTemplate.VisualTree = frameworkElementFactory;
        dataGridTemplateColumn.CellTemplate = dataTemplate;
        return dataGridTemplateColumn;
    }

    private DataGridTemplateColumn add_security_column(RelatedQuotationDefinition item)
    {
        QuoteField quoteField = new QuoteField((uint)item.id, "", FieldDataType.Double);
        m_conrol_columns_defs[quoteField] = item.Copy();
        DataTemplate dataTemplate = new DataTemplate();
        Binding binding = new Binding(item.name.ToString())
        {
            Converter = new cell_textCellData_converter()
        };
        // Mini-app mode fixes the column at 80 and ignores item.width.
        double num = (IsMiniApp ? 80.0 : item.width);
        DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn
        {
            Width = num
        };
        DataGridColumnHeader dataGridColumnHeader = add_header(quoteField);
        dataGridTemplateColumn.Header = dataGridColumnHeader;
        FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(SecurityNameLabel), "SecurityNameLabe");
        // This stores the IsMiniApp value as it is at build time, not a binding, so columns that
        // already exist keep the old value if IsMiniApp changes later.
        frameworkElementFactory.SetValue(SecurityNameLabel.IsMiniAppProperty, IsMiniApp);
        frameworkElementFactory.SetValue(SecurityNameLabel.CellDataTextProperty, binding);
        dataTemplate.VisualTree = frameworkElementFactory;
        dataGridTemplateColumn.CellTemplate = dataTemplate;
        return dataGridTemplateColumn;
    }

    /// <summary>
    /// Requires item.related_obj to be an IwencaiField. The 'as' cast gives null otherwise, and the
    /// first member access on iwencaiField then throws. Foreground, text and, in one case, font
    /// size all bind to the same sanitized path from get_real_binding_name, each through a
    /// different converter.
    /// </summary>
    private DataGridTemplateColumn add_iwencai_column(RelatedQuotationDefinition item, double width)
    {
        IwencaiField iwencaiField = item.related_obj as IwencaiField;
        m_conrol_columns_defs[iwencaiField] = item.Copy();
        DataTemplate obj = new DataTemplate();
        FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(ShowTipTextBlock));
        // ShowTipTextBlock is the default element; fields with tracesource_flag set use a plain
        // TextBlock instead.
        if (iwencaiField.tracesource_flag)
        {
            frameworkElementFactory = new FrameworkElementFactory(typeof(TextBlock));
        }
        Binding binding = new Binding(get_real_binding_name(iwencaiField))
        {
            Converter = new cell_color_converter()
        };
        frameworkElementFactory.SetValue(TextBlock.ForegroundProperty, binding);
        Binding binding2 = new Binding(get_real_binding_name(iwencaiField))
        {
            Converter = new cell_text_converter()
        };
        frameworkElementFactory.SetValue(TextBlock.TextProperty, binding2);
        frameworkElementFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
        frameworkElementFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        // Fields whose ui_text contains this literal get a converter-driven font size, zero
        // padding and centred text. All other fields keep right alignment with 6 units of right
        // padding.
        if (iwencaiField.ui_text.Contains("融资融券"))
        {
            Binding binding3 = new Binding(get_real_binding_name(iwencaiField))
            {
                Converter = new cell_Rfontsize_converter()
            };
            frameworkElementFactory.SetValue(TextBlock.FontSizeProperty, binding3);
            frameworkElementFactory.SetValue(TextBlock.PaddingProperty, new Thickness(0.0, 0.0, 0.0, 0.0));
            frameworkElementFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
        }
        else
        {
            frameworkElementFactory.SetValue(TextBlock.PaddingProperty, new Thickness(0.0, 0.0, 6.0, 0.0));
        }
        DataGridColumnHeader dataGridColumnHeader = add_header(iwencaiField);
        dataGridColumnHeader.ToolTip = iwencaiField.GetFieldDisplayName();
        // This runs after the alignment block above, so for "STR" fields (matched
        // case-insensitively through ToUpper) it replaces right alignment with left alignment and
        // left padding. It skips the literal case so that case stays centred. The header content
        // is left-aligned to match.
        if (iwencaiField.type != null && iwencaiField.type.ToUpper() == "STR" && !iwencaiField.ui_text.Contains("融资融券"))
        {
            frameworkElementFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            frameworkElementFactory.SetValue(TextBlock.PaddingProperty, new Thickness(6.0, 0.0, 0.0, 0.0));
            dataGridColumnHeader.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
        }
        DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn
        {
            Width = width,
            Header = dataGridColumnHeader
        };
        // A zero width only hides the column if MinWidth is also zero, because the DataGrid
        // otherwise applies its own minimum column width. This is done only for the
        // resonance_strategy board.
        if (m_board_type == board_type.resonance_strategy && width == 0.0)
        {
            dataGridTemplateColumn.MinWidth = 0.0;
        }
        obj.VisualTree = frameworkElementFactory;
        dataGridTemplateColumn.CellTemplate = obj;
        return dataGridTemplateColumn;
    }

    /// <summary>
    /// The popup is created only on the first call. Search setup runs at once if the control is
    /// already loaded; otherwise it is deferred to the Loaded event, and that handler removes
    /// itself after it runs.
    /// </summary>
    public void registe_hotpage_parent_mousedown()
    {
        if (popup_search == null)
        {
            popup_search = new TopMostPopup
            {
                Width = 0.0,
                Focusable = true,
                IsActiovePop = false,
                Topmost = false
            };
        }
        if (base.IsLoaded)
        {
            do_hotpage_init();
        }
        else
        {
            base.Loaded += do_hotpage_init;
        }
    }

    /// <summary>
    /// The setter returns early when the value is unchanged, so handlers are never added twice and
    /// never removed when they were not added. It hooks the parent window's tunnelling
    /// PreviewMouseDown, which sees clicks before child controls handle them. When security_search
    /// exists, it also hooks the search control's and its input box's LostKeyboardFocus.
    /// </summary>
    private bool IsBindHotPageDown
    {
        get
        {
            return _IsBindHotPageMouseDown;
        }
        set
        {
            if (_IsBindHotPageMouseDown == value)
            {
                return;
            }
            _IsBindHotPageMouseDown = value;
            WeldalioWindow parentWindow = WeldalioWindow.GetParentWindow(this);
            if (_IsBindHotPageMouseDown)
            {
                ((UIElement)parentWindow).PreviewMouseDown += HotPageMouseDown;
                if (security_search != null)
                {
                    security_search.LostKeyboardFocus += HandleLostKeyBoardFocus;
                    security_search.search_input_box.LostKeyboardFocus += HandleLostKeyBoardFocus;
                }
            }
            else
            {
                ((UIElement)parentWindow).PreviewMouseDown -= HotPageMouseDown;
                if (security_search != null)
                {
                    security_search.LostKeyboardFocus -= HandleLostKeyBoardFocus;
                    security_search.search_input_box.LostKeyboardFocus -= HandleLostKeyBoardFocus;
                }
            }
        }
    }

    /// <summary>
    /// Unsubscribing after the first run means a later Loaded event, such as the control being
    /// re-added to a tree, does not build a second search control.
    /// </summary>
    private void do_hotpage_init(object obj, EventArgs e)
    {
        do_hotpage_init();
        base.Loaded -= do_hotpage_init;
    }

    /// <summary>
    /// A click anywhere in the parent window closes the search popup if focus is in its input box
    /// or list. Clicks on the label named hotpage_search_lb or the image named
    /// hotpage_search_image, hit-tested relative to lb_search, are exempt, so the search trigger is
    /// not treated as an outside click.
    /// </summary>
    private void HotPageMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Once the widget is hidden, the window-level handlers are detached by the handler itself.
        // The rest of the method still runs for this click.
        if (!base.IsVisible)
        {
            IsBindHotPageDown = false;
        }
        if (lb_search == null || !lb_search.IsVisible)
        {
            return;
        }
        IInputElement iInputElement = lb_search.InputHitTest(e.GetPosition(lb_search));
        bool flag = false;
        if (iInputElement != null && ((iInputElement is Label && (iInputElement as Label).Name == "hotpage_search_lb") || (iInputElement is Image && (iInputElement as Image).Name == "hotpage_search_image")))
        {
            flag = true;
        }
        if ((security_search.search_input_box.IsFocused || security_search.listBox.IsFocused) && !flag)
        {
            hide_search_popup(sender, null);
        }
    }

    private void HandleLostKeyBoardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
        WeldalioWindow parentWindow = WeldalioWindow.GetParentWindow(this);
        // Focus moving between the input box and the list keeps the popup open. Focus leaving
        // both, or the parent window becoming inactive, closes it.
        if ((!security_search.listBox.IsFocused && !security_search.search_input_box.IsFocused) || !((Window)parentWindow).IsActive)
        {
            hide_search_popup(sender, e);
        }
    }

    /// <summary>
    /// Each call builds a fresh SecuritySearch and makes it the popup's content. security_search
    /// must be assigned before IsBindHotPageDown is set to true, because the setter only hooks
    /// focus events on a non-null security_search.
    /// </summary>
    private void do_hotpage_init()
    {
        security_search = new SecuritySearch
        {
            Focusable = true
        };
        security_search.show_input();
        popup_search.Child = security_search;
        IsBindHotPageDown = true;
    }

    /// <summary>
    /// Binds the scroll bar to manager for visibility, viewport size, maximum and value. Only the
    /// value binding is TwoWay, so dragging the bar writes back to manager.scroll_value and code
    /// that sets manager.scroll_value moves the bar (and raises ValueChanged again).
    /// </summary>
    private void init_bar()
    {
        scroll_bar.DataContext = manager;
        scroll_bar.Orientation = Orientation.Vertical;
        scroll_bar.SmallChange = 1.0;
        Binding binding = new Binding("m_visible");
        scroll_bar.SetBinding(UIElement.VisibilityProperty, binding);
        binding = new Binding("scroll_value")
        {
            Mode = BindingMode.TwoWay
        };
        scroll_bar.SetBinding(RangeBase.ValueProperty, binding);
        binding = new Binding("portview_size");
        scroll_bar.SetBinding(ScrollBar.ViewportSizeProperty, binding);
        binding = new Binding("max_value");
        scroll_bar.SetBinding(RangeBase.MaximumProperty, binding);
        scroll_bar.ValueChanged += async delegate(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Work is done only when the whole-number position differs from visible_begin and is
            // not exactly total_count. Otherwise listeners are just told the current
            // visible_begin.
            if (visible_begin != (int)scroll_bar.Value && scroll_bar.Value != (double)total_count)
            {
                short visible_row_count = (short)manager.portview_size;
                if (MainAndFollow != null && weldalio_func == weldalio_function.performance_core)
                {
                    // With only Item1 set, the bar may not go above the first page. For example,
                    // with a page of 20, dragging to 5 resets the value to 20, which re-enters
                    // this handler. Scrolling upward when fewer than a page of rows remain below
                    // visible_begin re-fetches the paired view and returns without moving
                    // visible_begin.
                    if (!MainAndFollow.Item2 && MainAndFollow.Item1)
                    {
                        if ((int)scroll_bar.Value < (int)visible_row_count)
                        {
                            manager.scroll_value = (double)visible_row_count;
                            e.Handled = true;
                            return;
                        }
                        if (visible_begin > (int)scroll_bar.Value && total_count - visible_begin < (int)visible_row_count)
                        {
                            await SetScrollToSpecifyIndex(visible_begin, visible_row_count, new SortArgs(visible_begin - 1, 0, sort_order_type, sort_field));
                            e.Handled = true;
                            return;
                        }
                    }
                    else if (MainAndFollow.Item2 && MainAndFollow.Item1 && (int)scroll_bar.Value + 2 * (int)visible_row_count > total_count)
                    {
                        if (visible_begin + 2 * (int)visible_row_count <= total_count)
                        {
                            manager.scroll_value = (double)(total_count - 2 * visible_row_count);
                            e.Handled = true;
                            return;
                        }
                        if (visible_begin > (int)scroll_bar.Value)
                        {
                            manager.scroll_value = (int)scroll_bar.Value;
                        }
                        else
                        {
                            scroll_bar.Value = (double)visible_begin;
                            e.Handled = true;
                            return;
                        }
                    }
                }
                // The new position is committed and listeners are notified before any data is
                // requested.
                visible_begin = (int)scroll_bar.Value;
                VScrollValueChanged?.Invoke(visible_begin);
                if (MainAndFollow != null && weldalio_func == weldalio_function.performance_core)
                {
                    if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                    {
                        // With only Item1 set, no request is made at all (request_securites is
                        // skipped). The paired view is repositioned one page behind visible_begin,
                        // and only when visible_begin is at least one page from the top.
                        if (visible_begin + (int)visible_row_count > total_count)
                        {
                            return;
                        }
                        if (visible_begin - (int)visible_row_count >= 0)
                        {
                            await SetScrollToSpecifyIndex(visible_begin, visible_row_count, new SortArgs(visible_begin - 1, 0, sort_order_type, sort_field));
                            SetScrollIndexByValue(visible_begin - visible_row_count);
                        }
                        return;
                    }
                    if (MainAndFollow.Item1 && MainAndFollow.Item2)
                    {
                        // With both flags set, the paired index is moved one page ahead, and the
                        // normal request below still runs.
                        SetScrollIndexByValue(visible_begin + visible_row_count);
                    }
                }
                // While the thumb is dragged with the left button held, intermediate positions
                // after the first one only stop the push and empty the grid. A single request is
                // made on mouse up, which avoids one request per position. The first change after
                // a press, such as a click on the track, requests immediately.
                if (scroll_bar.IsMouseCaptureWithin && System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed && !isScrollBarDownFirstChange)
                {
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
                VScrollValueChanged?.Invoke(visible_begin);
            }
        };
        scroll_bar.PreviewMouseDown += delegate
        {
            isScrollBarDownFirstChange = true;
        };
        scroll_bar.PreviewMouseUp += delegate
        {
            if (is_need_request_after_repeat_keydown)
            {
                request_securites();
            }
            isScrollBarDownFirstChange = false;
        };
    }

    /// <summary>
    /// Handles the scroll bar's page commands, or any RoutedCommand named PageDown or PageUp, by
    /// moving one viewport, clamped to the range 0 to max_value. For example, scroll 90, viewport
    /// 20, max 100 gives 100. A NaN viewport leaves the command unhandled.
    /// </summary>
    private void excuted_page_down(object o, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        if (e.Command == ScrollBar.PageDownCommand || (e.Command is System.Windows.Input.RoutedCommand && (e.Command as System.Windows.Input.RoutedCommand).Name == "PageDown"))
        {
            if (!double.IsNaN(manager.portview_size))
            {
                manager.scroll_value = Math.Min(manager.max_value, manager.scroll_value + manager.portview_size);
                e.Handled = true;
            }
        }
        else if ((e.Command == ScrollBar.PageUpCommand || (e.Command is System.Windows.Input.RoutedCommand && (e.Command as System.Windows.Input.RoutedCommand).Name == "PageUp")) && !double.IsNaN(manager.portview_size))
        {
            manager.scroll_value = Math.Max(0.0, manager.scroll_value - manager.portview_size);
            e.Handled = true;
        }
    }

    /// <summary>
    /// max_value is derived from portview_size only inside set__scrollbar_maxvalue, so after
    /// changing the size that method must run again for the maximum to follow.
    /// </summary>
    private void set_scrollbar_view_port_size(int size)
    {
        manager.portview_size = size;
    }

    /// <summary>
    /// Stores the row count and derives the scroll maximum from it. For example, 150 rows with a
    /// viewport of 20 gives a max_value of 130 and a visible bar. 15 rows fit in the viewport, so
    /// visible_begin resets to 0, max_value becomes 15 and the bar is hidden.
    /// </summary>
    private void set__scrollbar_maxvalue(int max)
    {
        total_count = max;
        double portview_size = manager.portview_size;
        if ((double)max <= portview_size)
        {
            visible_begin = 0;
            manager.max_value = max;
            set_scroll_bar_visibility(false);
        }
        else
        {
            manager.max_value = Math.Max(0.0, (double)max - portview_size);
            set_scroll_bar_visibility(true);
        }
    }

    private void set_scrollbar_value(int value)
    {
        int num = (int)manager.portview_size;
        // The value is clamped to the range 0 to total_count minus the viewport, and Max is
        // applied last, so a list shorter than the viewport yields 0. For example, total 15,
        // viewport 20 and value 3 gives Min = -5, then 0.
        value = Math.Min(value, total_count - num);
        value = Math.Max(value, 0);
        set_defaut_selectItem();
        // The order differs by branch. Setting visible_begin first makes the bar's ValueChanged
        // handler, once the binding updates the bar, see no change and only notify. The
        // main/follow branch clears followcode and sets scroll_value first, so the handler's full
        // path runs.
        if (MainAndFollow != null && weldalio_func == weldalio_function.performance_core)
        {
            followcode = Security.BadSecurity;
            manager.scroll_value = value;
            visible_begin = value;
        }
        else
        {
            visible_begin = value;
            manager.scroll_value = value;
        }
    }

    /// <summary>
    /// A multi-row selection is cleared, but a single selected row is kept. visible_begin is set
    /// before scroll_value, so the ValueChanged handler treats the move as already applied.
    /// </summary>
    private void set__scrollbar_value_unselected(int value)
    {
        if (((MultiSelector)data_grid).SelectedItems.Count > 1)
        {
            ((MultiSelector)data_grid).UnselectAll();
        }
        visible_begin = value;
        manager.scroll_value = value;
    }

    private void set_scroll_bar_visibility(bool is_show)
    {
        // The is_calloption and is_optionexeprice modes keep the bar collapsed regardless of
        // is_show.
        if (is_calloption || is_optionexeprice)
        {
            manager.m_visible = Visibility.Collapsed;
        }
        else if (is_show)
        {
            manager.m_visible = Visibility.Visible;
        }
        else
        {
            manager.m_visible = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Returns a Foreground setter whose brush comes from cell_color_converter. It binds to the
    /// sanitized IwencaiField path when related_obj is an IwencaiField, and otherwise to def.name.
    /// </summary>
    private Setter get_forground_setter(RelatedQuotationDefinition def)
    {
        Brush foreground = def.m_color;
        Binding binding = ((def.related_obj != null && def.related_obj is IwencaiField) ? new Binding(get_real_binding_name(def.related_obj)) : new Binding(def.name.ToString()));
        cell_color_converter cell_color_converter = new cell_color_converter();
        binding.Converter = cell_color_converter;
        return new Setter(Control.ForegroundProperty, binding);
    }

    /// <summary>
    /// Requires field to be an IwencaiField, since the 'as' cast otherwise gives null and .key
    /// throws. The key gets a fixed prefix, and '[', ']', '%' and '/' are removed, because brackets
    /// and '/' have meaning in WPF binding paths. For example, key "a[1]/b%" becomes the prefix
    /// plus "a1b".
    /// </summary>
    private string get_real_binding_name(object field)
    {
        return ("问才" + (field as IwencaiField).key).Replace("[", "").Replace("]", "").Replace("%", "").Replace("/", "");
    }

    /// <summary>
    /// Clicking the current sort header flips the order and, outside main/follow mode, restarts
    /// from row 0. Clicking another header makes it the sort header, always starting descending.
    /// JLR_NEW sorts as zxjlr. Nothing happens when the grid disallows sorting.
    /// </summary>
    private async Task HandleClickColumn(DataGridColumnHeader clicked_column_header, TextBlock head_text, Field field)
    {
        if (!((DataGrid)data_grid).CanUserSortColumns)
        {
            return;
        }
        short visible_row_count = (short)manager.portview_size;
        if (IsMiniApp)
        {
            // Usage events are sent only for two fields on the favourites block in mini-app mode.
            if (block.Equals(Blocks.my_favourite))
            {
                if (field.Equals(QuoteFields.rise_percentage))
                {
                    WeldalioBratenor.Current.SendActionAnywhere(24946, PageNames.GlobalPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.NeedBury, "自选股", "涨幅排序", "小窗");
                }
                else if (field.Equals(QuoteFields.latest))
                {
                    WeldalioBratenor.Current.SendActionAnywhere(24962, PageNames.GlobalPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.NeedBury, "自选股", "现价排序", "小窗");
                }
            }
        }
        if (clicked_column_header == sort_column_header)
        {
            // Only Ascend and Descend are swapped; any other order value is left as it is.
            if (sort_order_type == SortOrder.Ascend)
            {
                sort_order_type = SortOrder.Descend;
            }
            else if (sort_order_type == SortOrder.Descend)
            {
                sort_order_type = SortOrder.Ascend;
            }
            if (block.Equals(Blocks.xiaogongmu_bonds))
            {
                // On the xiaogongmu_bonds block the header shows no arrow. Display names
                // containing the literal become empty text.
                head_text.Text = (field.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : field.GetFieldDisplayName());
            }
            else
            {
                head_text.Text = (field.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : field.GetFieldDisplayName()) + ((sort_order_type == SortOrder.Descend) ? "↓" : "↑");
            }
            bratenor_header_sorting(field, sort_order_type, field.GetFieldDisplayName());
            Field field2 = clicked_column_header.Tag as Field;
            if (field2.Equals(QuoteFields.JLR_NEW))
            {
                field2 = QuoteFields.zxjlr;
            }
            sort_field = field2;
            if (MainAndFollow != null && weldalio_func == weldalio_function.performance_core)
            {
                if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                {
                    await SetScrollToSpecifyIndex(visible_begin, visible_row_count, new SortArgs(visible_begin - 1, 0, sort_order_type, sort_field));
                    SetScrollIndexByValue(visible_begin - visible_row_count);
                }
                else if (MainAndFollow.Item1 && MainAndFollow.Item2)
                {
                    await SetScrollToSpecifyIndex(visible_begin, visible_row_count, new SortArgs(visible_begin - 1, 0, sort_order_type, sort_field));
                    SetScrollIndexByValue(visible_begin + visible_row_count);
                }
            }
            else
            {
                set_scrollbar_value(0);
                is_first_requset = true;
                ((MultiSelector)data_grid).UnselectAll();
                request_securites();
            }
        }
        else
        {
            Field field3 = clicked_column_header.Tag as Field;
            if (field3.Equals(QuoteFields.JLR_NEW))
            {
                field3 = QuoteFields.zxjlr;
            }
            // Fields with ID 0, or fields rejected by is_can_click_column, are ignored before any
            // sort state or header text changes.
            if (!(field3.FieldID > 0u) || !is_can_click_column(field3))
            {
                return;
            }
            // The previous sort header gets its plain name back, without an arrow; in the literal
            // case it is set to a single space.
            if (sort_column_header != null && sort_column_header.Content is TextBlock)
            {
                (sort_column_header.Content as TextBlock).Text = ((sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).GetFieldDisplayName());
            }
            sort_column_header = clicked_column_header;
            head_text.Text = field.GetFieldDisplayName();
            sort_order_type = SortOrder.Descend;
            if (block.Equals(Blocks.xiaogongmu_bonds))
            {
                (clicked_column_header.Content as TextBlock).Text = (field3.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : field3.GetFieldDisplayName());
            }
            else
            {
                (clicked_column_header.Content as TextBlock).Text = (field3.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : field3.GetFieldDisplayName()) + ((sort_order_type == SortOrder.Descend) ? "↓" : "↑");
            }
            sort_field = field3;
            bratenor_header_sorting(field, sort_order_type, field.GetFieldDisplayName());
            if (MainAndFollow != null && weldalio_func == weldalio_function.performance_core)
            {
                if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                {
                    await SetScrollToSpecifyIndex(visible_begin, visible_row_count, new SortArgs(visible_begin - 1, 0, sort_order_type, sort_field));
                    SetScrollIndexByValue(visible_begin - visible_row_count);
                }
                else if (MainAndFollow.Item1 && MainAndFollow.Item2)
                {
                    await SetScrollToSpecifyIndex(visible_begin, visible_row_count, new SortArgs(visible_begin - 1, 0, sort_order_type, sort_field));
                    SetScrollIndexByValue(visible_begin + visible_row_count);
                }
            }
            else
            {
                ((MultiSelector)data_grid).UnselectAll();
                is_first_requset = true;
                request_securites();
            }
        }
    }

    /// <summary>
    /// Sends the sort event outside mini-app mode only. The label's prefix depends on whether the
    /// order is Ascend.
    /// </summary>
    private void bratenor_header_sorting(Field field, SortOrder sort, string header_text)
    {
        if (!IsMiniApp)
        {
            WeldalioBratenor.Current.SendActionInPage(24984, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.NeedBury, (sort.Equals(SortOrder.Ascend) ? "升" : "降") + "排序", header_text);
        }
    }
}
