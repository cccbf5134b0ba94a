/*
 * Shows a live, ranked window of securities from one block, sorted by a single quote field, in a
 * small DataGrid with a title bar for choosing the ranking. Setting block or fields resets the
 * window to the top. do_all_request then asks for a sorted slice of Row_Count entries starting at
 * visiable_begin_index. Its reply feeds do_realy_data, which fetches a realtime snapshot into the
 * reused table rows and subscribes to pushes that update matching rows. An 8-second timer repeats
 * the whole request. Keyboard and wheel moves past the first or last visible row shift the window
 * by one rank. Repeated key presses take a lighter path (do_all_pre_request), throttled by
 * is_ui_deal.
 */
using Weldalio.Context.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Media;
using System.Timers;
using System.Windows.Input;
using System.Data;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using SortedCollectionReplyData = Weldalio.Sdk.Quotes.SortedCollectionReplyData;
using Theme = Weldalio.UI.Theme;
namespace Module.SecurityRank
{
    /// <summary>
    /// 盯盘小助手
    /// </summary>
    public class SecurityRankWidget : Widget, IBlockSettable, IFieldsSettable, ISummaryRankAndWatchAssistConfigurable, ISmallOrMax
    {
        /// <summary>
        /// Zero-based rank offset of the first grid row, sent as the start of every sorted request.
        /// It is reset to 0 by block, fields and StartDataFeed. The upward key and wheel paths
        /// clamp it so it never goes below 0.
        /// </summary>
        private int visiable_begin_index = 0;

        /// <summary>
        /// Current sorted-collection request; each request path cancels the previous one before
        /// sending a new one and storing it here.
        /// </summary>
        private Requestor summary_rank_requestor;

        /// <summary>
        /// Current one-shot realtime request for the securities of the latest rank reply; a new
        /// rank reply cancels and replaces it.
        /// </summary>
        private Requestor real_time_data_requestor;

        DataGrid data_grid = new DataGrid();

        DockPanel main_panel = new DockPanel();

        /// <summary>
        /// Backing table for the grid: three fixed columns (code, name, price) plus one column for
        /// the sort field. Rows are created empty by SizeChanged and then overwritten in place,
        /// never rebuilt per reply.
        /// </summary>
        DataTable data_table = new DataTable();

        /// <summary>
        /// Base pixel height used to work out how many rows fit; the grid's actual RowHeight is
        /// stretched from it so the rows fill the height exactly.
        /// </summary>
        private double row_height = 24;

        /// <summary>
        /// Number of ranks requested per window; it starts at 6 and is recomputed from the grid
        /// height on every SizeChanged.
        /// </summary>
        private int row_count = 6;

        /// <summary>
        /// The setter only stores a changed value and starts no request; SizeChanged restarts the
        /// feed itself after setting it.
        /// </summary>
        public int Row_Count
        {
            get
            {
                return row_count;
            }
            set
            {
                if (row_count == value)
                {
                    return;
                }

                row_count = value;
            }
        }

        /// <summary>
        /// Sort direction applied to the next request. It also picks which of the two title strings
        /// is shown and whether the sort column name is rewritten in reset_datatable_column.
        /// </summary>
        sort_order _sort_order_type = sort_order.ds;

        /// <summary>
        /// Recomputed at each request as the last element of _fields. It chooses the extra realtime
        /// field and the formatting branch in insert_to_dr.
        /// </summary>
        Field sort_field = QuoteField.latest;

        /// <summary>
        /// Name of the dynamic sort column, set in reset_datatable_column. insert_to_dr writes
        /// cells under it, and both title menus match their headers against it to place check
        /// marks.
        /// </summary>
        string sort_field_name = string.Empty;

        /// <summary>
        /// Number format for prices: "F3" for the two HK blocks, "F2" for any other block. Until a
        /// block is assigned it stays empty, which double.ToString treats as the general format.
        /// </summary>
        string _price_format = string.Empty;

        /// <summary>
        /// Title bar above the grid; its label, combo button and two menus are wired in
        /// init_main_panel.
        /// </summary>
        title_bar titletopbar = new title_bar { Margin = new Thickness(0) };

        /// <summary>
        /// Refresh timer; its interval is set to 8000 ms in the constructor, and each tick calls
        /// do_all_request.
        /// </summary>
        Timer _timer = new Timer();

        string trading_time = string.Empty;

        /// <summary>
        /// Push subscription for the securities currently shown; it is cancelled and set to null by
        /// cancle_all_request_and_subscriptor.
        /// </summary>
        private GenericSubscriptor data_subscriptor;

        /// <summary>
        /// Securities of the latest rank reply, in reply order. Entry i is paired with grid row i
        /// by insert_to_dr for name colouring and by go_to_quotation_page for navigation.
        /// </summary>
        List<Security> _securities = new List<Security>();

        Brush brush_rise = QuickBrushes.DataRise;

        Brush brush_fall = QuickBrushes.DataFall;

        Brush brush_marco = QuickBrushes.DataMacro;

        Brush brush_white = QuickBrushes.DataWhite;

        Brush brush_security_name = QuickBrushes.DataSecurityName;

        Brush brush_favorite_security_name = QuickBrushes.DataWhite;

        #region private
        /// <summary>
        /// One entry of the settings menu: the header text used for check-mark matching, plus the
        /// sort field and direction applied when that item is clicked.
        /// </summary>
        private class field_config
        {
            public string name
            {
                get;
                set;
            }

            public Field m_sort_field
            {
                get;
                set;
            }

            public sort_order m_order
            {
                get;
                set;

            }
        }

        bool isSmall = true;

        /// <summary>
        /// Title text for each rankable field: element 0 is shown for descending order and element
        /// 1 for ascending. A field not listed here leaves the title unchanged.
        /// </summary>
        readonly Dictionary<Field, List<string>> _field_configs = new Dictionary<Field, List<string>>
        {
            {QuoteField.rise_percentage, new List<string>{"涨幅排名", "跌幅排名"}},
            {QuoteField.futures_rise_one_minutes, new List<string>{"1分钟涨速排名", "1分钟跌速排名"}},
            {QuoteField.futures_rise_three_minutes, new List<string>{"3分钟涨速排名", "3分钟跌速排名"}},
            {QuoteField.BLOCK_ACCER, new List<string>{"5分钟涨速排名", "5分钟跌速排名"}},
            {QuoteField.futures_rise_ten_minutes, new List<string>{"10分钟涨速排名", "10分钟跌速排名"}},
            {QuoteField.futures_rise_fifteen_minutes, new List<string>{"15分钟涨速排名", "15分钟跌速排名"}},
            {QuoteField.transaction_amount, new List<string>{"成交额排名", "成交额排名"}},
            {QuoteField.volume_ratio, new List<string>{"量比排名", "量比排名"}},
            {QuoteField.commission_ratio, new List<string>{"委比正排名", "委比负排名"}},
            {QuoteField.Level2commission_ratio, new List<string>{"委比正排名", "委比负排名"}},
            {QuoteField.amplitude, new List<string>{"振幅排名", "振幅排名"}}
        };

        /// <summary>
        /// Maps the position of an item in the minute menu to the speed field it selects; the five
        /// entries cover positions 0 to 4.
        /// </summary>
        readonly Dictionary<int, Field> _perido_field_config = new Dictionary<int, Field>
        {
            {0, QuoteField.futures_rise_one_minutes},
            {1, QuoteField.futures_rise_three_minutes},
            {2, QuoteField.BLOCK_ACCER},
            {3, QuoteField.futures_rise_ten_minutes},
            {4, QuoteField.futures_rise_fifteen_minutes}
        };

        /// <summary>
        /// Keyed by position in set_menu.Items. The click handler counts every item, MenuItem or
        /// not, so the keys must follow the menu's full item order.
        /// </summary>
        readonly Dictionary<int, field_config> _set_field_config = new Dictionary<int, field_config>
        {
            {0, new field_config{name = "涨幅", m_sort_field = QuoteField.rise_percentage, m_order = sort_order.ds}},
            {1, new field_config{name = "跌幅", m_sort_field = QuoteField.rise_percentage, m_order = sort_order.as_}},
            {2, new field_config{name = "涨速", m_sort_field = QuoteField.BLOCK_ACCER, m_order = sort_order.ds}},
            {3, new field_config{name = "跌速", m_sort_field =  QuoteField.BLOCK_ACCER, m_order = sort_order.as_}},
            {4, new field_config{name = "成交额", m_sort_field = QuoteField.transaction_amount, m_order = sort_order.ds}},
            {5, new field_config{name = "量比", m_sort_field = QuoteField.volume_ratio, m_order = sort_order.ds}},
            {6, new field_config{name = "振幅", m_sort_field = QuoteField.amplitude, m_order = sort_order.ds}},
            {7, new field_config{name = "委比正", m_sort_field = QuoteField.commission_ratio, m_order = sort_order.ds}},
            {8, new field_config{name = "委比负", m_sort_field = QuoteField.commission_ratio, m_order = sort_order.as_}},
            {9, new field_config{name = "委比负", m_sort_field = QuoteField.Level2commission_ratio, m_order = sort_order.as_}},
            {10, new field_config{name = "委比负", m_sort_field = QuoteField.Level2commission_ratio, m_order = sort_order.as_}}
        };


        /// <summary>
        /// Set by a double-click and cleared by StopDataFeed. While it is true, every mouse-wheel
        /// step on the grid also opens the quotation page for the selected row.
        /// </summary>
        private bool is_selection_changed_effected = false;
        /// <summary>
        /// Clearing the selection on focus loss makes on_key_down and on_key_wheel_down do nothing
        /// until a row is selected again, because both return on SelectedIndex &lt; 0.
        /// </summary>
        private void SecurityRankWidget_LostFocus(object sender, RoutedEventArgs e)
        {
            data_grid.UnselectAll();
            data_grid.SelectedIndex = -1;
        }

        /// <summary>
        /// These names serve as the fixed column names and, through AutoGeneratingColumn, as the
        /// binding paths and column-type switches.
        /// </summary>
        private const string SECURITY_NAME = "证券名称";
        private const string LASTEST_PRICE = "现价";
        private const string SECURITY_CODE = "代码";

        /// <summary>
        /// Set by the settings menu before it assigns fields, so the fields setter skips its
        /// same-field shortcut; the shortcut would otherwise ignore a change of direction alone.
        /// </summary>
        private bool is_need_request_by_order_changed = false;


        private double initWidth;
        public double InitWidth
        {
            get
            {
                return initWidth;
            }
            set
            {
                initWidth = value;
            }
        }

        /// <summary>
        /// Resetting ItemsSource to null and back makes the grid auto-generate its columns again,
        /// so the new mode's widths and alignments take effect.
        /// </summary>
        public bool IsSmall
        {
            get
            {
                return isSmall;
            }
            set
            {
                 isSmall = value;
                 data_grid.ItemsSource = null;
                 data_grid.ItemsSource = data_table.DefaultView;
            }
        }

        /// <summary>
        /// Write-only: true selects descending and false ascending for the next request; it does
        /// not trigger one.
        /// </summary>
        public bool is_descending
        {
            set
            {
                _sort_order_type = value ? sort_order.ds : sort_order.as_;
            }
        }

        /// <summary>
        /// Any assigned value, true or false, sets the grid border thickness to zero.
        /// </summary>
        public bool set_border_thickness
        {
            set
            {
                data_grid.BorderThickness = new Thickness(0);
            }
        }

        /// <summary>
        /// Shows or collapses the title bar's settings button; the getter reports IsVisible, which
        /// is also false when an ancestor is hidden.
        /// </summary>
        public bool is_show_set_combobox
        {
            get
            {
                return titletopbar.set_button.IsVisible;
            }
            set
            {
                if (value)
                {
                    titletopbar.set_button.Visibility = Visibility.Visible;
                    return;
                }
                titletopbar.set_button.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Selects a row by index, clamped to the last row. With 6 items, assigning 9 selects index
        /// 5. It does nothing when the grid is empty or the row is already selected.
        /// </summary>
        public int set_focus
        {
            get
            {
                return data_grid.SelectedIndex;
            }
            set
            {
                if (data_grid.Items.Count > 0)
                {
                    if (data_grid.SelectedIndex == value)
                    {
                        return;
                    }
                    data_grid.SelectedIndex = value > data_grid.Items.Count - 1 ? data_grid.Items.Count - 1 : value;
                }
            }
        }

        /// <summary>
        /// Throttle for auto-repeat keys at the window edge: false while a repeat-triggered
        /// prefetch is in flight. It returns to true when pre_fill_to_data finishes or when
        /// do_all_pre_request ends early.
        /// </summary>
        private bool is_ui_deal = true;
        /// <summary>
        /// Moves the selection by one row (is_up_or_down true means Down). At the first or last row
        /// it shifts visiable_begin_index by one rank instead, so the selected row stays in place
        /// while the data scrolls under it.
        /// </summary>
        public void on_key_down(bool is_up_or_down, KeyEventArgs e)
        {
            if (data_grid.SelectedIndex < 0)
            {
                return;
            }
            if (is_up_or_down)
            {
                // The Down shift has no upper bound here. A window past the end of the ranking
                // comes back with an empty reply, and the rows keep their previous content.
                if (data_grid.SelectedIndex == (data_grid.Items.Count - 1))
                {
                    // A repeat dropped by the throttle leaves the window where it is.
                    if (e.IsRepeat && !is_ui_deal)
                    {
                        return;
                    }
                    ++visiable_begin_index;
                    // A single press does the full request with subscription. An auto-repeat only
                    // marks the throttle and prefetches names and prices with do_all_pre_request,
                    // skipping the subscription, until keys are released.
                    if (e.IsRepeat)
                    {
                        is_ui_deal = false;
                    }
                    else
                    {
                        do_all_request();
                        return;
                    }

                    do_all_pre_request();
                }
                else
                {
                    ++data_grid.SelectedIndex;
                }
            }
            else
            {
                if (data_grid.SelectedIndex == 0)
                {
                    // A repeat dropped by the throttle leaves the window where it is.
                    if (e.IsRepeat && !is_ui_deal)
                    {
                        return;
                    }
                    // Clamped decrement: with visiable_begin_index 0 it stays 0 but still
                    // re-requests, refreshing the top window.
                    visiable_begin_index = visiable_begin_index - 1 >= 0 ? visiable_begin_index - 1 : 0;
                    if (e.IsRepeat)
                    {
                        is_ui_deal = false;
                    }
                    else
                    {
                        do_all_request();
                        return;
                    }

                    do_all_pre_request();
                }
                else
                {
                    --data_grid.SelectedIndex;
                }
            }
        }

        /// <summary>
        /// Wheel version of on_key_down without the repeat throttle: every step at the edge shifts
        /// the window by one rank and issues a full do_all_request.
        /// </summary>
        public void on_key_wheel_down(bool is_up_or_down, MouseWheelEventArgs e)
        {
            // With no selected row the wheel event is swallowed, so the grid does not scroll its
            // own content.
            if (data_grid.SelectedIndex < 0)
            {
                e.Handled = true;
                return;
            }
            if (is_up_or_down)
            {
                if (data_grid.SelectedIndex == (data_grid.Items.Count - 1))
                {
                    ++visiable_begin_index;
                    do_all_request();
                }
                else
                {
                    ++data_grid.SelectedIndex;
                }
                // Only the downward branch marks the event handled; an upward wheel step leaves
                // Handled as it was.
                e.Handled = true;
            }
            else
            {
                if (data_grid.SelectedIndex == 0)
                {
                    visiable_begin_index = visiable_begin_index - 1 >= 0 ? visiable_begin_index - 1 : 0;
                    do_all_request();
                }
                else
                {
                    --data_grid.SelectedIndex;
                }
            }
        }

        /// <summary>
        /// Opens the quotation page for the selected row. The security is taken from _securities at
        /// the same index, and nothing happens when the index is out of that list's range.
        /// </summary>
        public void go_to_quotation_page()
        {
            int focus_index = data_grid.SelectedIndex;
            if (focus_index < 0)
                return;
            KeyboardElfResultCastArgs arg = new KeyboardElfResultCastArgs();
            if (_securities != null)
               
                if ((focus_index < _securities.Count) && (focus_index >= 0))
                {
                    arg.new_security = _securities[focus_index];
                    // Records the operation first, then switches to the quotation page, then
                    // broadcasts the chosen security through the keyboard-elf command on the main
                    // window.
                    BratenorData.add_cur_to_module_op("goto_page",BratenorInputDevice.mouse,BratenorUserInput.none);
                    ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                    ConsoleCommands.keyboard_elf_result_cast.command.Execute(arg, Application.Current.MainWindow);
                }
        }

       
        #endregion
        /// <summary>
        /// Builds the panel, the table and the grid in that order, because init_data_grid binds to
        /// the table's columns. It then wires the timer, the input handlers and two external
        /// refresh triggers.
        /// </summary>
        public SecurityRankWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            init_main_panel();
            init_data_table();
            init_data_grid();

            // 8000 ms between automatic refreshes; the timer is only enabled by StartDataFeed and
            // by the block and fields setters.
            _timer.Interval = 8000;

            _timer.Elapsed += new ElapsedEventHandler(_timer_elapsed);


            // A double-click sets the flag that keeps wheel steps navigating, opens the quotation
            // page and clears the recorded operation. It then reports the action using a shortened
            // form of the title text.
            data_grid.MouseDoubleClick += (sender, e) =>
            {
                is_selection_changed_effected = true;
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.mouse_left);
                go_to_quotation_page();
                BratenorData.clear_cur_to_module_op("goto_page");

                // Builds the reported text from the title: a trailing two-character marker is
                // dropped, and if the minute marker is present, everything up to and including it
                // is cut off.
                string content = titletopbar.title_lab.Content as string;
                if (content != null)
                {
                    
                    if (content.Contains("排名"))
                    {
                        // Remove(Count - 2) drops the last two characters, the length of the
                        // marker tested just above.
                        content = content.Remove(content.Count() - 2);
                    }

                    if (content.Contains("分钟"))
                    {
                        int index = content.IndexOf("分钟");
                        // Remove(0, 2 + index) deletes from the start through the two-character
                        // marker found at index.
                        content = content.Remove(0,2+index);
                    }

                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse,BratenorUserInput.none, BratenorBurying.none, content+"进入","盯盘助手");
                }
                
            };

            // Up and Down move through the ranking and Return opens the selected security. Any
            // other key is handed to the parent window's global key command, after focus moves to
            // that window.
            data_grid.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Down)
                {
                    on_key_down(true, e);
                    e.Handled = true;
                }
                else if (e.Key == Key.Up)
                {
                    on_key_down(false, e);
                    e.Handled = true;
                }
                else if(e.Key == Key.Return)
                {
                    BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.keyboard, BratenorUserInput.keyboard_return);
                    go_to_quotation_page();
                    BratenorData.clear_cur_to_module_op("goto_page");
                    e.Handled = true;
                }
                else
                {
                    key_down_cast_args arg = new key_down_cast_args { sender = sender, e = e };
                    this.ParentWindow.Focus();
                    ConsoleCommands.app_key_down_apply_command.command.Execute(arg, this.ParentWindow);
                }
            };

            data_grid.PreviewMouseWheel += (sender, e) =>
            {
                // The condition is true exactly when Delta is negative, so a downward wheel step
                // moves down the list and any other step moves up.
                if ((e.Delta < 0 ? 20.0 : 19.0) == 20.0)
                {
                    on_key_wheel_down(true, e);
                }
                else
                {
                    on_key_wheel_down(false, e);
                }
                // After a double-click has set the flag, each wheel step also opens the quotation
                // page for the newly selected row.
                if (is_selection_changed_effected)
                {
                    BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.mouse_scroll_wheel);
                    go_to_quotation_page();
                    BratenorData.clear_cur_to_module_op("goto_page");
                }


            };

            // A colour change or a change to the self-selected stock list restarts the feed while
            // the widget is visible, so the name colours and brushes are recomputed.
            command_delegate_class.change_color_ui += (() =>
            {
                if (IsVisible)
                {
                    RestartDataFeed();
                }
            });

            DataService.Current.Provider.selfstock.changed_ui += (sender, e) =>
            {
                if (IsVisible)
                {
                    RestartDataFeed();
                }
            };

            // Clears the selection when the widget loses focus; see SecurityRankWidget_LostFocus.
            this.LostFocus += new RoutedEventHandler(SecurityRankWidget_LostFocus);
        }

        /// <summary>
        /// 根据排序字段刷新列
        /// </summary>
        /// <param name="_fields_array"></param>
        private void reset_datatable_column(Field[] _fields_array)
        {
            // Drops every column except code, name and price, then adds one column per field and
            // rebinds the grid so the new column is generated.
            int count = data_table.Columns.Count;
            for (int i = 0; i < count; i++)
            {

                DataColumn itemc = data_table.Columns[i];
                if (itemc.ColumnName != SECURITY_NAME && itemc.ColumnName != LASTEST_PRICE && itemc.ColumnName != SECURITY_CODE)
                {
                    data_table.Columns.Remove(itemc);
                }
            }

            // Each field names its column after FieldUniqueID. sort_field_name ends up holding the
            // name of the last field's column, which is the one insert_to_dr writes.
            foreach (Field field in _fields_array)
            {
                sort_field_name = field.FieldUniqueID;

                // In ascending order the first marker character in the field name is replaced by
                // the second, so the column name matches the opposite-direction menu header.
                if (this._sort_order_type == sort_order.as_ && sort_field_name.Contains("涨"))
                {
                    sort_field_name = sort_field_name.Replace("涨", "跌");
                }

                DataColumn data_Column = new DataColumn(sort_field_name, typeof(item_data_value));



                this.data_table.Columns.Add(data_Column);


                // Updates the title for each field, so the last field listed decides the final
                // title.
                this.set_title_bar_content(field);
            }
            // Rebinding forces AutoGeneratingColumn to run for the new sort column.
            data_grid.ItemsSource = null;
            data_grid.ItemsSource = data_table.DefaultView;
        }

        /// <summary>
        /// Each timer tick repeats the full request for the current window.
        /// </summary>
        private void _timer_elapsed(object sender, ElapsedEventArgs e)
        {
            do_all_request();
        }

        /// <summary>
        /// Snapshot of the last assigned fields, used to rebuild columns.
        /// </summary>
        private Field[] _fields_array;
        /// <summary>
        /// Fields as last assigned; do_all_request returns early while it is null, so nothing is
        /// requested before the first assignment.
        /// </summary>
        ICollection<Field> _fields;

        private Block _block;


        /// <summary>
        /// Always reports true; assigned values are ignored.
        /// </summary>
        public bool is_sort_default_header { get { return true; } set { } }


        /// <summary>
        /// Assigning a different block switches the price format. If visible, it also restarts the
        /// timer and requests the top window of the new block; assigning the same block does
        /// nothing.
        /// </summary>
        public Block block
        {
            get
            {
                return _block;
            }
            set
            {
                if (_block == value)
                {
                    return;
                }

                _block = value;

                // Hong Kong blocks show prices with three decimals and all others with two.
                _price_format = block == Blocks.hk_all || block == Blocks.hk_through ? "F3" : "F2";

                if (!IsVisible)
                    return;

                // The timer is paused while the window is reset and the request is sent, then
                // resumed so the next tick comes a full interval later.
                _timer.Enabled = false;
                visiable_begin_index = 0;

                do_all_request();

                _timer.Enabled = true;
            }
        }


        #region IFieldsSettable 成员

        /// <summary>
        /// Write-only in practice: the getter always returns null.
        /// </summary>
        public ICollection<Field> fields
        {
            get
            {
                return null;
            }
            set
            {

                //判断是否是相同的字段，不用进行请求
                if (_fields != null && is_need_request_by_order_changed == false)
                {

                    // Only the first field of the old and new collections is compared.
                    // Re-assigning a collection with the same first FieldID returns early, unless
                    // the settings menu has flagged a direction change.
                    Field[] s = _fields.ToArray();

                    Field[] e = value.ToArray();

                    if (s[0].FieldID == e[0].FieldID)
                        return;
                }
                // The one-shot flag is consumed here, so later assignments go back to the
                // same-field shortcut.
                is_need_request_by_order_changed = false;

                _fields = value;

                _fields_array = (from x in value select x).ToArray();

                // Columns and title are rebuilt even when hidden; only the request below waits for
                // visibility.
                reset_datatable_column(_fields_array);

                // Switches the title between the minute combo button and the plain label depending
                // on whether the field is a speed field.
                set_period_combobox(_fields);



                //这样会影响其它状态下面的请求
                //如果出现界面不显示的请求请降低这一条
                if (!IsVisible)
                    return;

                // Same pause, reset to the top and re-enable sequence as the block setter.
                _timer.Enabled = false;
                visiable_begin_index = 0;

                do_all_request();

                _timer.Enabled = true;//开启定时请求
            }
        }

        /// <summary>
        /// Shows the combo button for the five speed fields and the plain label for any other
        /// field. The last field in the collection decides the final state.
        /// </summary>
        void set_period_combobox(ICollection<Field> field)
        {
            foreach (Field item in field)
            {
                if (item == QuoteField.BLOCK_ACCER || item == QuoteField.futures_rise_one_minutes || item == QuoteField.futures_rise_three_minutes || item == QuoteField.futures_rise_ten_minutes || item == QuoteField.futures_rise_fifteen_minutes)
                {
                    titletopbar.title_combox_btn.Visibility = Visibility.Visible;
                    titletopbar.title_lab.Visibility = Visibility.Collapsed;
                }
                else
                {
                    titletopbar.title_combox_btn.Visibility = Visibility.Collapsed;
                    titletopbar.title_lab.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion

        /// <summary>
        /// Cancels the pending rank request, keeping its reference, and cancels and releases the
        /// push subscription. The realtime snapshot request is left to its own callbacks.
        /// </summary>
        private void cancle_all_request_and_subscriptor()
        {
            if (summary_rank_requestor != null)
            {
                summary_rank_requestor.Cancel();
            }

            if (data_subscriptor != null)
            {
                data_subscriptor.Cancel();
                data_subscriptor = null;
            }
        }

        /// <summary>
        /// Full refresh. A hidden widget turns the timer off and stops. Otherwise the method
        /// cancels outstanding work and requests the sorted slice for the current window.
        /// do_realy_data then loads and subscribes to the returned securities.
        /// </summary>
        private void do_all_request()
        {
            if (!IsVisible)
            {
                _timer.Enabled = false;
                return;
            }

            if (_fields == null)
                return;


            cancle_all_request_and_subscriptor();

            // The sort field is the last element of _fields; the field assignments in the shown
            // code always supply one element.
            foreach (Field item in _fields)
            {
                sort_field = item;
            }

            // Asks for Row_Count entries starting at rank offset visiable_begin_index, in
            // _sort_order_type order, by sort_field.
            sort_args<Field> sort_args_ = sort_args.make_sort_args<Field>(visiable_begin_index, Row_Count, _sort_order_type, sort_field);


            SortedCollectionRequestArgs args = new SortedCollectionRequestArgs((uint)_block.id, sort_args_);


            // The rank request was already cancelled above; this also clears the reference before
            // the replacement is stored.
            if (summary_rank_requestor != null)
            {
                summary_rank_requestor.Cancel();
                summary_rank_requestor = null;
            }

            summary_rank_requestor = DataService.Current.Provider.SendRequest(args);

            // The reply replaces _securities before the rows are filled, so row i and
            // _securities[i] stay aligned for colouring and navigation.
            summary_rank_requestor.DoneUI((_, data) =>
            {

                SortedCollectionReplyData reply_data = data as SortedCollectionReplyData;

                _securities = reply_data.securities;

                do_realy_data(reply_data);
            });

        }

        /// <summary>
        /// Lightweight refresh used during key auto-repeat: it sends the same sorted request and
        /// then a one-shot realtime snapshot, with no subscription and no cancel of the existing
        /// one. Each exit path sets is_ui_deal back to true, either directly or through
        /// pre_fill_to_data.
        /// </summary>
        private void do_all_pre_request()
        {
            if (_fields == null)
            {
                is_ui_deal = true;
                return;
            }
            foreach (Field item in _fields)
            {
                sort_field = item;
            }

            if (summary_rank_requestor != null)
            {
                summary_rank_requestor.Cancel();
                summary_rank_requestor = null;
            }
            sort_args<Field> sort_args_ = sort_args.make_sort_args<Field>(visiable_begin_index, Row_Count, _sort_order_type, sort_field);


            SortedCollectionRequestArgs args = new SortedCollectionRequestArgs((uint)_block.id, sort_args_);

            summary_rank_requestor = DataService.Current.Provider.SendRequest(args);

            summary_rank_requestor.DoneUI((_, data) =>
            {

                SortedCollectionReplyData reply_data = data as SortedCollectionReplyData;

                _securities = reply_data.securities;

                // An empty slice means the window has run past the ranking. The throttle is
                // released, and the rows and visiable_begin_index are left as they are.
                if (reply_data.securities.Count == 0)
                {
                    is_ui_deal = true;
                    return;
                }
                List<Security> securities = reply_data.securities;

                // Besides the sort field, the snapshot asks for name, previous close and latest
                // price, all of which insert_to_dr needs for text and colour.
                Field[] fields = { QuoteField.security_name, QuoteField.prev_close, QuoteField.latest, sort_field };

                RealtimeRequestArgs args_sub = new RealtimeRequestArgs(securities, fields);

                if (real_time_data_requestor != null)
                {
                    real_time_data_requestor.Cancel();
                    real_time_data_requestor = null;
                }
                real_time_data_requestor = DataService.Current.Provider.SendRequest(args_sub);

                // The requestor is registered with GC_Timer_Instance and then cancelled once its
                // data is used, and the field is cleared so the next request starts fresh.
                real_time_data_requestor.DoneUI((s, realtimeData) =>
                {
                    RealtimeReplyData qs_reply_ = realtimeData as RealtimeReplyData;

                    GC_Timer_Instance.GetInstance().AddNewRequest(s);
                        
                    pre_fill_to_data(qs_reply_);
                    //GC
                    s.Cancel();
                    real_time_data_requestor = null;
                });
            });
        }

        /// <summary>
        /// Empty; nothing in the shown code calls it.
        /// </summary>
        private void do_pre_realy_data(SortedCollectionReplyData reply)
        {

        }
        /// <summary>
        /// Same row fill as fill_to_data, but it also releases the repeat throttle once the rows
        /// are written.
        /// </summary>
        public void pre_fill_to_data(RealtimeReplyData reply)
        {
            int j = 0;
            foreach (var item in reply.data)
            {
                if (j >= data_table.Rows.Count)
                    break;
                Dictionary<Field, FieldValue> dict = item.Value;
                string security_name = string.Empty;
                string security_code = string.Empty;
                double lastest_price = 0;
                double pre_colse_price = 0;

                security_name = dict[QuoteField.security_name].ValueAs<string>();
                security_code = item.Key.Code.ToString();
                lastest_price = dict[QuoteField.latest].ValueAs<double>();
                pre_colse_price = dict[QuoteField.prev_close].ValueAs<double>();

                FieldValue sort_field_value;
                dict.TryGetValue(sort_field, out sort_field_value);

                DataRow data_row = data_table.Rows[j];

                insert_to_dr(data_row, security_name, security_code, lastest_price, pre_colse_price, sort_field_value,false);
                ++j;
            }
            // Setting is_ui_deal back to true lets the next auto-repeat key shift the window
            // again.
            is_ui_deal = true;
        }

        /// <summary>
        /// Loads realtime values for the securities of a rank reply and subscribes to their pushes.
        /// It does nothing when hidden or when the reply is empty, so the rows keep their old
        /// content.
        /// </summary>
        private void do_realy_data(SortedCollectionReplyData reply)
        {
            if (!IsVisible)
            {
                return;
            }

            if (reply.securities.Count == 0)
            {
                return;
            }

            List<Security> securities = reply.securities;

            // The same four fields are used for the snapshot and the subscription, so pushes carry
            // everything update_data_table reads, with full_code presumably included by the
            // subscription.
            Field[] fields = { QuoteField.security_name, QuoteField.prev_close, QuoteField.latest, sort_field };

            RealtimeRequestArgs args_sub = new RealtimeRequestArgs(securities, fields);

            if (real_time_data_requestor != null)
            {
                real_time_data_requestor.Cancel();
                real_time_data_requestor = null;
            }
            real_time_data_requestor = DataService.Current.Provider.SendRequest(args_sub);

            // The snapshot fills the rows in reply order; the requestor is then registered with
            // GC_Timer_Instance and cancelled.
            real_time_data_requestor.DoneUI((s, data) =>
            {
                RealtimeReplyData qs_reply_ = data as RealtimeReplyData;

                GC_Timer_Instance.GetInstance().AddNewRequest(s);

                fill_to_data(qs_reply_);
                s.Cancel();
            });


            //发实时订阅
            if (data_subscriptor != null)
            {
                data_subscriptor.Cancel();
            }

            // Subscribes to the same securities and fields under a fixed subscription name,
            // replacing the previous subscriptor.
            GenericSubscriptionArgs subscribe_args = new GenericSubscriptionArgs("summary_rank_module.sub", securities, fields);

            data_subscriptor = DataService.Current.Provider.SendSubscription(subscribe_args) as GenericSubscriptor;

            // Only pushes holding exactly one security's data are applied; pushes with several
            // entries or none are ignored.
            data_subscriptor.SetPushHandlerByUiThread((sender, data) =>
            {
                GenericSubscribePushData push_data = data as GenericSubscribePushData;

                if (push_data.data.Count == 1)
                {
                    update_data_table(push_data.data[0]);
                }
            });

        }

        /// <summary>
        /// Applies one pushed quote: it parses the full code and rewrites price and sort value in
        /// every row whose code cell's string form equals that code. A code that parses as bad is
        /// ignored.
        /// </summary>
        private void update_data_table(Dictionary<Field, FieldValue> reply_data)
        {
            Security security = Security.FromString(reply_data[QuoteField.full_code].ValueAs<string>());

            if (!security.IsBad)
            {
                FieldValue sort_field_value;
                String security_name = reply_data[QuoteField.security_name].ValueAs<string>();
                String security_code = reply_data[QuoteField.full_code].ValueAs<string>();
                double lastest_price = reply_data[QuoteField.latest].ValueAs<double>();
                double pre_colse_price = reply_data[QuoteField.prev_close].ValueAs<double>();
                reply_data.TryGetValue(sort_field, out sort_field_value);
                foreach (DataRow dr in data_table.Rows)
                {
                    if (security.Code.ToString() == dr[SECURITY_CODE].ToString())
                    {
                        // Passes an empty code and is_push true, so insert_to_dr leaves the name
                        // and code cells untouched and only updates the price and sort value.
                        insert_to_dr(dr, security_name, "", lastest_price, pre_colse_price, sort_field_value, true);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the j-th reply entry into the j-th table row, stopping when the rows run out.
        /// Extra entries are dropped, and rows beyond the reply keep their old values.
        /// </summary>
        public void fill_to_data(RealtimeReplyData reply)
        {

            int j = 0;
            foreach (var item in reply.data)
            {
                if (j >= data_table.Rows.Count)
                    break;
                Dictionary<Field, FieldValue> dict = item.Value;
                string security_name = string.Empty;
                string security_code = string.Empty;
                double lastest_price = 0;
                double pre_colse_price = 0;

                security_name = dict[QuoteField.security_name].ValueAs<string>();
                security_code = item.Key.Code.ToString();
                lastest_price = dict[QuoteField.latest].ValueAs<double>();
                pre_colse_price = dict[QuoteField.prev_close].ValueAs<double>();

                FieldValue sort_field_value;
                dict.TryGetValue(sort_field, out sort_field_value);

                // Rows are addressed by position, so the reply's enumeration order decides which
                // row each security lands in.
                DataRow data_row = data_table.Rows[j];

                insert_to_dr(data_row, security_name, security_code, lastest_price, pre_colse_price, sort_field_value,false);
                ++j;
            }
        }

        /// <summary>
        /// Formats one row's cells as item_data_value pairs of text and brush key. Any exception is
        /// caught and dropped, leaving the cells already written in place. A null name skips the
        /// row entirely.
        /// </summary>
        private void insert_to_dr(DataRow dr, String security_name, String security_code, double lastest_price, double pre_colse, FieldValue sort_field_value, bool is_push)
        {
            try
            {

                if (security_name == null)
                {
                    return;
                }

                //赋值证券名称
                if (!is_push)
                {
                    // The row's position selects the matching _securities entry for the self-stock
                    // colour key. Rows past the end of _securities keep their old name and code.
                    int i = data_table.Rows.IndexOf(dr);

                    if (i >= 0 && i < _securities.Count)
                    {
                        String ecolor = Helpers.GetSelfStockBrushColorKey(_securities[i]);
                        dr[SECURITY_NAME] = new item_data_value(security_name, ecolor);
                        if (!string.IsNullOrEmpty(security_code))
                        {
                            dr[SECURITY_CODE] = new item_data_value(security_code, ecolor);
                        }
                    }
                }

                // A NaN price shows "--"; otherwise it is coloured against the previous close.
                if (Double.IsNaN(lastest_price))
                {
                    dr[LASTEST_PRICE] = new item_data_value("--", "Brush.TextHighlight");
                }
                else
                {
                    // Example: latest 10.50 over previous close 10.20 is coloured with Brush.Rise;
                    // equal prices use Brush.TextHighlight.
                    if (lastest_price > pre_colse)
                    {
                        dr[LASTEST_PRICE] = new item_data_value((lastest_price.ToString(_price_format)), "Brush.Rise");
                    }
                    else if (lastest_price < pre_colse)
                    {
                        dr[LASTEST_PRICE] = new item_data_value((lastest_price.ToString(_price_format)), "Brush.Fall");
                    }
                    else
                    {
                        dr[LASTEST_PRICE] = new item_data_value((lastest_price.ToString(_price_format)), "Brush.TextHighlight");
                    }
                }

                //计算排序字段值
                double fvalue_ =0;

                // A missing or non-numeric sort value leaves fvalue_ at 0, so it is displayed as
                // zero rather than "--".
                if (sort_field_value.TryValueAsDouble(out var read_value)) fvalue_ = read_value;
                if (Double.IsNaN(fvalue_))
                {
                    dr[sort_field_name] = new item_data_value("--", "Brush.TextHighlight");
                }
                else
                {
                    // Percentage fields (rise percentage, the five speed fields, both commission
                    // ratios, amplitude) get a sign and a percent sign. Amplitude always uses the
                    // macro brush instead of rise or fall colours.
                    if (sort_field == QuoteField.rise_percentage || _perido_field_config.ContainsValue(sort_field as QuoteField) || sort_field.Equals(QuoteField.commission_ratio) || sort_field.Equals(QuoteField.Level2commission_ratio) || sort_field.Equals(QuoteField.amplitude))
                    {
                        bool is_amplitude = sort_field.Equals(QuoteField.amplitude);
                        // Example: 3.456 becomes "+3.46%" and -1.2 becomes "-1.20%"; the minus
                        // comes from ToString, the plus is added here.
                        if (fvalue_ > 0)
                        {
                            //是amplitude用macro颜色

                            dr[sort_field_name] = new item_data_value("+" + fvalue_.ToString("F2") + "%", is_amplitude ? "Brush.Macro" : "Brush.Rise");
                        }
                        else if (fvalue_ == 0)
                        {
                            dr[sort_field_name] = new item_data_value(fvalue_.ToString("F2") + "%", is_amplitude ? "Brush.Macro" : "Brush.TextHighlight");
                        }
                        else if (fvalue_ < 0)
                        {
                            dr[sort_field_name] = new item_data_value(fvalue_.ToString("F2") + "%", is_amplitude ? "Brush.Macro" : "Brush.Fall");
                        }
                    }

                    // Volume ratio is shown as a plain two-decimal number in the macro colour.
                    if (sort_field == QuoteField.volume_ratio)
                    {
                        dr[sort_field_name] = new item_data_value(fvalue_.ToString("F2"), "Brush.Macro");
                    }

                    if (sort_field == QuoteField.transaction_amount)
                    {

                        // Amounts above 10,000 and below 100,000,000 are divided by 10,000:
                        // 25,000,000 becomes 2500.00 with the first unit suffix. At 100,000,000
                        // and above they are divided by 100,000,000: 350,000,000 becomes 3.50 with
                        // the second suffix. Smaller amounts are shown unscaled.
                        if (fvalue_ > 10000 && fvalue_ < 100000000)
                        {

                            dr[sort_field_name] = new item_data_value((fvalue_ / 10000).ToString("F2") + "万", "Brush.Macro");
                        }
                        else if (fvalue_ >= 100000000)
                        {
                            dr[sort_field_name] = new item_data_value((fvalue_ / 100000000).ToString("F2") + "亿", "Brush.Macro");
                        }
                        else
                        {
                            dr[sort_field_name] = new item_data_value(fvalue_.ToString("F2"), "Brush.Macro");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        Border border = new Border();
        /// <summary>
        /// The outer border is the layout content returned by CreateDefaultLayout, holding the
        /// title bar docked on top and the grid filling the rest.
        /// </summary>
        public Border outer_border { get { return border; } }
        public int creat_concept_industy { get; set; }
        

        /// <summary>
        /// Docks the title bar above the grid and wires both title menus. The minute menu picks a
        /// speed field, the settings menu picks a field and direction, and each menu marks the item
        /// matching sort_field_name when it opens.
        /// </summary>
        public void init_main_panel()
        {
            main_panel.LastChildFill = true;
            border.Child = main_panel;
            DockPanel.SetDock(titletopbar, Dock.Top);
            main_panel.Children.Add(titletopbar);
            main_panel.Children.Add(data_grid);

            titletopbar.title_lab.Height = 22;
            titletopbar.title_combox_btn.Height = 22 ;
            // A minute-menu click uses its position in the menu to look up the field in
            // _perido_field_config and assigns it as the single field. The current sort direction
            // is kept.
            foreach (MenuItem i_menu in titletopbar.minute_menu.Items)
            {
                i_menu.Click += (sender, e) =>
                    {
                        int index = titletopbar.minute_menu.Items.IndexOf(i_menu);
                        fields = new Field[] { _perido_field_config[index] };
                        Bratenor.Current.SendAction("", "", "盯盘助手.content", Bratenor.input_mode_type.secondary_menu_option, _perido_field_config[index].FieldUniqueID);
                    };
            }
            // When the minute menu becomes visible, an item is checked only if sort_field_name
            // starts with that item's header text.
            titletopbar.minute_menu.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    int index = 0;
                    foreach (object field in titletopbar.minute_menu.Items)
                    {
                        MenuItem item = field as MenuItem;
                        if (item != null)
                        {
                            if (sort_field_name.IndexOf(item.Header.ToString()) == 0)
                            {
                                item.IsChecked = true;
                            }
                            else
                            {
                                item.IsChecked = false;
                            }
                        }
                        ++index;
                    }
                }
            };


            // A settings-menu click finds the item's position among all menu items. It flags a
            // direction change, sets the direction and assigns that position's field, so the
            // request runs even when the field is unchanged.
            foreach (object item in titletopbar.set_menu.Items)
            {
                if (item is MenuItem)
                {
                    (item as MenuItem).Click += (sender, e) =>
                    {
                        int index = 0;
                        foreach (object field in titletopbar.set_menu.Items)
                        {
                            if (field == item)
                            {
                                is_need_request_by_order_changed = true;
                                _sort_order_type = _set_field_config[index].m_order;

                                fields = new Field[] { _set_field_config[index].m_sort_field };
                                Bratenor.Current.SendAction("", "", "盯盘助手.设置", Bratenor.input_mode_type.secondary_menu_option, (field as MenuItem).Header.ToString());
                            }
                            ++index;
                        }
                    };
                }
            }
            titletopbar.set_menu.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    int index = 0;
                    foreach (object field in titletopbar.set_menu.Items)
                    {
                        MenuItem item = field as MenuItem;
                        if (item != null)
                        {
                            // An item is checked when sort_field_name contains the configured name
                            // for its position. Because several positions share a name, more than
                            // one item can end up checked.
                            if (sort_field_name.Contains(_set_field_config[index].name))
                            {
                                item.IsChecked = true;
                            }
                            else
                            {
                                item.IsChecked = false;
                            }
                        }
                        ++index;
                    }
                }
            };
        }
        



        /// <summary>
        /// Creates the three fixed columns in the order code, name, price. That order decides the
        /// generated column order, and the sort column is appended after them.
        /// </summary>
        private void init_data_table()
        {
            //显示股票代码的列
            DataColumn codeColumn = new DataColumn(SECURITY_CODE, typeof(item_data_value));//item_data_value数据类型
            this.data_table.Columns.Add(codeColumn);

            //显示证券名称的列
            DataColumn nameColumn = new DataColumn(SECURITY_NAME, typeof(item_data_value));//item_data_value数据类型
            this.data_table.Columns.Add(nameColumn);

            //显示最新价格的列
            DataColumn priceColumn = new DataColumn(LASTEST_PRICE, typeof(item_data_value));//item_data_value数据类型
            this.data_table.Columns.Add(priceColumn);

            // The table holds no rows at this point; SizeChanged adds them once the grid has a
            // height.
            this.data_table.Rows.Clear();

        }



        /// <summary>
        /// 初始化dataggrid
        /// </summary>
        public void init_data_grid()
        {
            // Read-only, headerless, single-selection grid with hidden scrollbars; scrolling is
            // done by shifting the requested window, not by the grid itself.
            data_grid.IsReadOnly = true;
            data_grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            data_grid.AutoGenerateColumns = true;
            data_grid.HeadersVisibility = DataGridHeadersVisibility.None;
            data_grid.GridLinesVisibility = DataGridGridLinesVisibility.None;
            data_grid.SelectionMode = DataGridSelectionMode.Single;
            data_grid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            data_grid.BorderThickness = new Thickness(0, 1, 1, 1);


            // The Loaded handler has an empty body.
            data_grid.Loaded += (sender, e) =>
            {


            };

            // Fits the row count to the visible height: it stops the feed, recomputes Row_Count
            // and RowHeight, grows or shrinks the table to that many rows, then restarts the feed
            // from the top.
            data_grid.SizeChanged += (sender, e) =>
            {
                DataGrid grid = sender as DataGrid;


                if (grid.IsVisible)
                {
                    if (e.NewSize.Height != 0)
                    {
                        StopDataFeed();
                        // Example: height 150 leaves 147 after the 3-pixel allowance, 147 / 24
                        // rounds to 6 rows, and the leftover 3 pixels spread as 0.5 each, giving
                        // RowHeight 24.5.
                        double f_suplus_height = e.NewSize.Height - 3;
                        int i_count = (int)Math.Round(f_suplus_height / row_height);
                        Row_Count = i_count;
                        double f_gripright = ((f_suplus_height - (row_height * i_count)) / i_count);
                        grid.RowHeight = f_gripright + row_height;
                        // Empty rows are appended when more fit and trailing rows are removed when
                        // fewer fit. Rows already holding data keep it until the restarted feed
                        // overwrites them.
                        bool b_state = (i_count - data_table.Rows.Count >= 0);
                        int i_temp = b_state ? i_count : data_table.Rows.Count;
                        if (b_state)
                        {
                            for (int i = data_table.Rows.Count; i < i_temp; i++)
                            {
                                data_table.Rows.Add(new object[] { });
                            }
                        }
                        else
                        {
                            for (int i = i_temp; i > i_count; i--)
                            {
                                data_table.Rows.RemoveAt(i - 1);
                            }
                        }
                        StartDataFeed();
                    }
                }
            };

            // Replaces each generated column with a text column bound to the cell value. Widths
            // and alignment depend on the column and on IsSmall: in compact mode name 75, price 60
            // and sort value 90 pixels, with the code hidden; otherwise star weights 27, 19 for
            // the code, 27 and 27.
            data_grid.AutoGeneratingColumn += (sender, e) =>
            {
                DataGridTextColumn textColumn = new DataGridTextColumn();
                Style cell_style = Theme.MakeCellStyleCopy();
                Style textStyle = new Style(typeof(System.Windows.Controls.TextBlock));
                textStyle.Setters.Add(new Setter(System.Windows.FrameworkElement.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center));
                Binding valueBinding = new Binding(e.PropertyName);
                textColumn.Binding = valueBinding;

                if (e.PropertyName == SECURITY_NAME)
                {
                    if (IsSmall)
                    {
                        textStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        textColumn.Width = 75;
                    }
                    else
                    {
                        textStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        textColumn.Width = new System.Windows.Controls.DataGridLength(27, System.Windows.Controls.DataGridLengthUnitType.Star);
                    }
                }
                else if (e.PropertyName == SECURITY_CODE)
                {
                    if(IsSmall)
                    {
                        textStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        // In compact mode the code column is collapsed but still exists, so
                        // update_data_table can still match rows by code.
                        textColumn.Width = 0;
                        textColumn.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        textStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        textColumn.Width = new System.Windows.Controls.DataGridLength(19, System.Windows.Controls.DataGridLengthUnitType.Star);
                        textColumn.Visibility = Visibility.Visible;
                    }
                }
                else if (e.PropertyName == LASTEST_PRICE)
                {
                    if (IsSmall)
                    {
                        textStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.TextAlignmentProperty, TextAlignment.Right));
                        textColumn.Width = 60;
                    }
                    else
                    {
                        textStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        textColumn.Width = new System.Windows.Controls.DataGridLength(27, System.Windows.Controls.DataGridLengthUnitType.Star);
                    }
                }
                else
                {

                    if (IsSmall)
                    {
                        textStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.TextAlignmentProperty, TextAlignment.Right));

                        textColumn.Width = 90;
                    }
                    else
                    {
                        textStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        textColumn.Width = new System.Windows.Controls.DataGridLength(27, System.Windows.Controls.DataGridLengthUnitType.Star);
                    }

                    textStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.PaddingProperty, new Thickness(0, 0, 2, 0)));
                }


                // The foreground binds to the same cell value through summary_rank_color_convert,
                // so the brush key stored in each item_data_value picks the text colour.
                Binding color_binding = new Binding(e.PropertyName);
                summary_rank_color_convert sr_convert = new summary_rank_color_convert();
                color_binding.Converter = sr_convert;
                sr_convert.type_id = 0;
                cell_style.Setters.Add(new Setter(System.Windows.Controls.Control.ForegroundProperty, color_binding));

                textColumn.CellStyle = cell_style;
                textColumn.ElementStyle = textStyle;
                e.Column = textColumn;

            };
            // Binding here, after the handlers above are attached, makes the first column
            // generation use the custom columns.
            data_grid.ItemsSource = data_table.DefaultView;

        }

        /// <summary>
        /// Sets both the combo button and the label to the title for this field and the current
        /// direction; fields without an entry in _field_configs leave the title untouched.
        /// </summary>
        private void set_title_bar_content(Field field)
        {

            if(_field_configs.ContainsKey(field as QuoteField))
            {
                Label lab = titletopbar.title_lab;
                ComboxButton btn = titletopbar.title_combox_btn;

                string str = _sort_order_type == sort_order.ds ? _field_configs[field as QuoteField][0] : _field_configs[field as QuoteField][1];

                btn.Content = str;

                lab.Content = str;
            }
        }

        /// <summary>
        /// The layout shows the bordered panel built in init_main_panel.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();

            layout.Content = border;

            return layout;
        }
        /// <summary>
        /// Always restarts from the top of the ranking, then requests and enables the periodic
        /// refresh.
        /// </summary>
        public override void StartDataFeed()
        {
            visiable_begin_index = 0;
            do_all_request();
            _timer.Enabled = true;
        }

        /// <summary>
        /// Stops the timer, cancels the rank request and the subscription, and clears the
        /// double-click flag so wheel steps stop navigating.
        /// </summary>
        public override void StopDataFeed()
        {
            _timer.Enabled = false;
            is_selection_changed_effected = false;
            cancle_all_request_and_subscriptor();
        }

        /// <summary>
        /// Only the "SH" and "HK" market codes restart the feed; any other market leaves it running
        /// as it is.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market == "SH" || market == "HK")
            {
                RestartDataFeed();
            }
        }
    }


}
