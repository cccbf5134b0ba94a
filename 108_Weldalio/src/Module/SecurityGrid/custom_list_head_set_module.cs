/*
 * Lets the user choose and order the column headers of a SecurityGridWidget for one board type,
 * then saves them as a scheme through list_head_scheme_manager. All edits go into a working array,
 * new_array, which stays null until the first change; until then every read falls back to the
 * target's get_real_array(). The upper grid shows the chosen columns seven to a row with close
 * buttons and a context menu. The lower grid lists candidates in three collapsible sections: two
 * from the scheme manager and one parsed from JSON. Each edit rebuilds both grids from the array
 * and sets is_modifyed, which drives the save prompt on switching scheme or closing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json.Linq;
using IMessageWindow = Weldalio.UI.Controls.WeldalioWindow;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Module.SecurityGrid
{
    /// <summary>
    /// The constructor needs a live SecurityGridWidget: its board type picks the scheme, and its
    /// get_real_array() is the starting column list whenever new_array is null.
    /// </summary>
    public class custom_list_head_set_module : UserControl
    {
        /// <summary>
        /// Attached to this control in the constructor once the UI is built, and detached in
        /// ReleaseControl.
        /// </summary>
        private custom_list_head_drag_drop_behavior handler;
        private Dictionary<board_type, board_type> BoardTypeChange = new Dictionary<board_type, board_type>();

        /// <summary>
        /// 更多菜单
        /// </summary>
        private readonly Button more_button = new Button { Height = 22, Margin = new Thickness(10, 0, 0, 0) };
        /// <summary>
        /// Built once and reused by the more menu; its IsEnabled is recomputed on each opening,
        /// because whether the scheme is in use can change between openings.
        /// </summary>
        private MenuItem remove_menu = new WeldalioMenuItem { Header = "删除方案" };

        /// <summary>  
        /// 未选表头项列数
        /// </summary>
        private readonly int UnSelectedColumnCount = 6;
        // 定时器
        private DispatcherTimer recreate_timer;

        /// <summary>
        /// Columns per row in selected_grid. A button's cell is index % 7 and index / 7, and
        /// insert_active_button maps a cell back to an index as row * 7 + col.
        /// </summary>
        private int ColumnCount = 7;
        /// <summary>
        /// Created by ReleaseControl and cleared by its own first tick.
        /// </summary>
        private DispatcherTimer release_timer;
        /// <summary>
        /// A single field shared by every selected button's context menu, so on_def_menu_opening
        /// can enable or disable it for the button being right-clicked.
        /// </summary>
        private MenuItem def_rename_item = new WeldalioMenuItem();
        private WeldalioIcon shared_image;
        /// <summary>
        /// Outer layout: row 0 scheme bar, row 1 title, row 2 chosen columns, row 3 candidate
        /// caption, row 4 candidates, row 5 save and close.
        /// </summary>
        private Grid grid = new Grid();
        /// <summary>
        /// Holds the chosen columns. It is cleared and refilled by init_selected_panel after every
        /// edit.
        /// </summary>
        private Grid selected_grid = new Grid();
        /// <summary>
        /// Holds the candidate buttons. Column 0 is kept for the section headers, so candidates
        /// start at column 1.
        /// </summary>
        private Grid unSelected_grid = new Grid();

        /// <summary>
        /// Created on the first click of more_button and reused after that.
        /// </summary>
        private ContextMenu more_menu;
        private DockPanel scheme_bar = new DockPanel();

        /// <summary>
        /// Exists only when the board is custom1 to custom5; for any other board it stays null.
        /// </summary>
        private head_scheme_selected_control scheme_selected;

        /// <summary>
        /// These row counts are set in init_module and set where each section starts in
        /// unSelected_grid. Later rebuilds reuse them, and the featured count grows when more
        /// featured items arrive.
        /// </summary>
        private int hq_section_row_count = 2;
        private int cw_section_row_count = 2;
        private int special_section_row_count = 2;

        /// <summary>
        /// How many candidate buttons the last build placed in each section. The expand icons and
        /// the row heights on toggle are worked out from these counts.
        /// </summary>
        private int hq_buttons_count = 2;
        private int cw_buttons_count = 2;
        private int special_buttons_count = 2;

        // 精选排序单行
        private List<RelatedQuotationDefinition> SpecailReplyList;

        /// <summary>
        /// Replaced every time the first section is rebuilt, so they always point at the icons
        /// currently in unSelected_grid.
        /// </summary>
        private WeldalioIcon HqExpandImage;
        private WeldalioIcon HqCollapseImage;
        private WeldalioIcon CwExpandImage;
        private WeldalioIcon CwCollapseImage;

        /// <summary>
        /// Expand and collapse icons of the third section header, replaced by each addSpecailTip
        /// call.
        /// </summary>
        private WeldalioIcon ExpandImage;
        private WeldalioIcon CollapseImage;
        /// <summary>
        /// Stays transparent until do_securitygrid_recreate animates it from gray to transparent
        /// after a save.
        /// </summary>
        private TextBlock save_text_tip = new TextBlock();
        /// <summary>
        /// The chosen button whose context menu opened most recently; on_rename_def and on_del_def
        /// act on it.
        /// </summary>
        private CustomCloseButton def_menu_targe;
        /// <summary>
        /// Created lazily by init_selected_panel and shared by every removable chosen button.
        /// </summary>
        private ContextMenu ColumnDefMenu;

        /// <summary>
        /// Pixel height used for every visible row in both grids; hidden rows get height 0.
        /// </summary>
        private const double unselected_button_height = 38;

        /// <summary>
        /// Set by every edit. save_scheme, pop_save_tip, scheme removal and scheme switching clear
        /// it.
        /// </summary>
        private bool is_modifyed = false;

        /// <summary>
        /// The empty cell kept open in selected_grid while a button is dragged; -1 in both means no
        /// cell is kept open.
        /// </summary>
        private int blank_row = -1;
        private int blank_col = -1;

        /// <summary>
        /// These flags outlive rebuilds, so a section that was expanded stays expanded after the
        /// grids are redrawn.
        /// </summary>
        private bool is_hq_expand = false;
        private bool is_cw_expand = false;
        private bool is_special_expand = false;

        /// <summary>
        /// The edited column list. While it is null, every method reads _target.get_real_array()
        /// instead.
        /// </summary>
        private RelatedQuotationDefinition[] new_array;

        /// <summary>
        /// The board whose scheme is being edited. Switching, creating or deleting a scheme changes
        /// it.
        /// </summary>
        board_type _bodertype;
        /// <summary>
        /// The chosen button being dragged. init_selected_panel does not draw it, and
        /// insert_active_button moves its Tag.
        /// </summary>
        CustomCloseButton active_button = null;
        private SecurityGridWidget _target;
        private WencaiInputNewModule Iwencai_input;

        /// <summary>
        /// init_module is async void, so the constructor regains control at its first await. The
        /// accept buttons, chosen panel and scheme bar may therefore appear after the constructor
        /// has returned and the drag behavior is attached.
        /// </summary>
        public custom_list_head_set_module(SecurityGridWidget target)
        {
            _target = target;
            m_bodertype = _target.m_board_type;
            init_module();
            handler = new custom_list_head_drag_drop_behavior();
            handler.Attach(this);
        }

        /// <summary>
        /// Detaches the drag behavior at once but keeps _target for five more seconds. Code that
        /// runs in that window can still reach the grid; the timer then clears the reference and
        /// drops itself.
        /// </summary>
        public void ReleaseControl()
        {
            if (handler != null)
            {
                handler.Detach();
            }
            release_timer = new DispatcherTimer(DispatcherPriority.Send) { Interval = new TimeSpan(0, 0, 0, 5) };
            release_timer.Tick += (sender, e) =>
            {
                _target = null;
                release_timer.Stop();
                release_timer = null;
            };
            release_timer.Start();
        }

        /// <summary>
        /// Rebuilds the chosen columns from scratch, from new_array or the target's array.
        /// </summary>
        public void reset_selected_panel()
        {
            selected_grid.Children.Clear();
            init_selected_panel();
        }

        /// <summary>
        /// Rebuilds all three candidate sections with the current section row counts. The third
        /// section is redrawn from the cached SpecailReplyList; the JSON is not fetched again.
        /// </summary>
        private void reset_un_selected_panel()
        {
            unSelected_grid.Children.Clear();
            init_unselect_panel();
            // Section headers are re-added here because Children.Clear removed them along with the
            // buttons.
            addSpecailTip();
            if (SpecailReplyList != null)
            {
                set_specail_panel(SpecailReplyList.ToArray());
            }
        }

        /// <summary>
        /// Records the gap cell and the dragged button; calling it with (-1, -1, null) clears both.
        /// </summary>
        public void set_avtive_button(int col, int row, Weldalio.Sdk.Controls.CustomCloseButton button)
        {
            blank_col = col;
            blank_row = row;
            active_button = button;
        }
        /// <summary>
        /// Moves the dragged button's definition into the gap cell. The result is written to
        /// new_array and the chosen panel is redrawn.
        /// </summary>
        public void insert_active_button()
        {
            // Returns early on an empty list, so nothing is changed when there are no columns.
            RelatedQuotationDefinition[] all_array = new_array == null ? _target.get_real_array() : new_array;

            int old_len = all_array.Length;
            if (old_len <= 0)
            {
                return;
            }
            RelatedQuotationDefinition[] arr = new RelatedQuotationDefinition[old_len];

            int index = 0;
            // Cell to index: row 1, column 2 gives 1 * 7 + 2 = 9.
            int target_index = blank_row * ColumnCount + blank_col;
            // A leading sort entry (id 0, name "排序") is stored in the array but
            // init_selected_panel never draws it. Every drawn cell is therefore one place later in
            // the array, e.g. index 9 becomes 10.
            if (all_array.Length != 0 && all_array[0].id == 0 && all_array[0].name == "排序")
            {
                target_index++;
            }
            // A gap beyond the end of the array leaves everything unchanged.
            if (target_index < 0 || target_index >= old_len)
            {
                return;
            }
            try
            {
                // Copies every other item in order and skips the target slot. Example: [A,B,C,D]
                // with D dragged to index 1: A goes to 0, index hits 1 so B goes to 2, C to 3,
                // then D fills slot 1, giving [A,D,B,C].
                foreach (var item in all_array)
                {
                    if (item != active_button.Tag)
                    {
                        if (index == target_index)
                        {
                            ++index;
                            arr[index] = item;
                            ++index;
                        }
                        else
                        {
                            arr[index] = item;
                            ++index;
                        }
                    }
                }
                is_modifyed = true;
                // Fills the slot the loop left open.
                arr[target_index] = active_button.Tag as RelatedQuotationDefinition;

                // The gap is cleared before the redraw so init_selected_panel lays the buttons out
                // with no skipped cell.
                new_array = arr;
                set_avtive_button(-1, -1, null);
                reset_selected_panel();
            }
            catch (Exception ex)
            {

            }
        }

        private FieldValueFormat get_format(string field_type_parse)
        {
            return FieldValueFormat.Decimal2;
        }

        /// <summary>
        /// Lets the host ask whether there are unsaved edits, e.g. before closing.
        /// </summary>
        public bool is_scheme_modify()
        {
            return is_modifyed;
        }
        // 弹出保存提示框
        private void pop_save_tip()
        {
            // Modal yes/no prompt. A true result saves, and is_modifyed is cleared either way, so
            // the same edits are not asked about again.
            var module_window = new IMessageWindow(leftbutton_visibility: false, mininumButtonVisibility: false)
            {
                Title = "提示",
                Owner = Window.GetWindow(this),
                Width = 370,
                Height = 170,
            };

            SchemeTipImageQuestion content = new SchemeTipImageQuestion("您已对当前方案进行修改,\n是否保存编辑？");
            module_window.Content = content;
            module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            module_window.ResizeMode = ResizeMode.NoResize;
            module_window.Focus();
            module_window.Loaded += (sender1, e1) =>
            {
                module_window.SetTitleContent("提示");
                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
            };
            // ShowDialog blocks until the user answers, so callers such as BoadTypeChanged run
            // only after any save has finished.
            bool? res_t = module_window.ShowDialog();
            if (res_t.Value)
            {
                save_scheme();
            };
            // Gives focus back to the owner window once the dialog has closed.
            if (module_window.Owner != null)
            {
                module_window.Owner.Activate();
            }
            is_modifyed = false;
        }

        /// <summary>
        /// Does nothing unless there is a working array and it has unsaved edits. Custom boards go
        /// to insert_data_and_clound_data; any other board goes to insert_data. The grid is then
        /// rebuilt.
        /// </summary>
        public void save_scheme()
        {
            bool modify_name = false;

            if (new_array != null && is_modifyed == true)
            {
                // Cleared first, so a second call made before the deferred rebuild runs does not
                // store the array again.
                is_modifyed = false;

                // custom1 to custom5 are treated as a contiguous range of the enum here and in
                // several other methods.
                if (m_bodertype >= board_type.custom1 && m_bodertype <= board_type.custom5)
                {
                    list_head_scheme_manager.instance.insert_data_and_clound_data(m_bodertype, new_array);
                    // When the grid already shows this board, the rebuild waits 400 ms on
                    // recreate_timer. CreateColumns then reads the stored definitions back.
                    if (_target.m_board_type == m_bodertype)
                    {
                        // The timer is created on the first save and reused; Start is called on
                        // every save.
                        if (recreate_timer == null)
                        {
                            recreate_timer = new DispatcherTimer(DispatcherPriority.Send) { Interval = new TimeSpan(0, 0, 0, 0, 400) };
                            recreate_timer.Tick += CreateColumns;
                        }
                        recreate_timer.Start();
                        // Returns so that CreateColumns does the only rebuild for this path.
                        return;
                    }
                    else
                    {
                        // For a custom board the grid is not showing, the array is reloaded from
                        // the manager so do_securitygrid_recreate reports the stored list.
                        new_array = list_head_scheme_manager.instance.get_items_defs(m_bodertype).ToArray();
                    }
                }

                else
                {
                    // The board is not custom1 to custom5, so the array is stored with insert_data
                    // and the grid is rebuilt at once.
                    list_head_scheme_manager.instance.insert_data(m_bodertype, new_array, true);
                }
                do_securitygrid_recreate();
            }
            else if (modify_name)
            {
                if (m_bodertype >= board_type.custom1 && m_bodertype <= board_type.custom5)
                {
                    list_head_scheme_manager.instance.Update_table_name(m_bodertype);
                }
            }
        }

        /// <summary>
        /// Tick handler for recreate_timer. It reloads the stored definitions, rebuilds, and stops
        /// the timer, so each Start leads to exactly one rebuild.
        /// </summary>
        private void CreateColumns(object o, EventArgs e)
        {
            new_array = list_head_scheme_manager.instance.get_items_defs(m_bodertype).ToArray();
            do_securitygrid_recreate();
            recreate_timer?.Stop();
        }

        /// <summary>
        /// Shows the "已保存" tip, then refreshes whatever shows this board. new_array must be
        /// non-null, because its Length is sent at the end.
        /// </summary>
        private void do_securitygrid_recreate()
        {
            // The tip stays gray for 1.5 s, then fades to transparent over 1 s.
            var aniBrush = new SolidColorBrush(Colors.Gray);
            var coloranimation = new ColorAnimation()
            {
                From = Colors.Gray,
                To = Colors.Transparent ,
                Duration = TimeSpan.FromMilliseconds(1000),
                BeginTime = TimeSpan.FromMilliseconds(1500)
            };
            aniBrush.BeginAnimation(SolidColorBrush.ColorProperty, coloranimation);
            save_text_tip.Foreground = aniBrush;

            // If the target shows this board, its columns are rebuilt from new_array and data is
            // requested again. Otherwise the manager is told that the board's scheme has changed.
            if (_target.m_board_type == m_bodertype)
            {
                _target.is_need_calc_request_list = true;
                _target.is_head_modifed = false;
                _target.re_create_colums(m_bodertype, new_array);
                _target.request_securites();
            }
            else
            {
                list_head_scheme_manager.instance.NofityGridChanged(m_bodertype);
            }
            // The two hedge boards get the change notice even when the target has already been
            // rebuilt.
            if (m_bodertype == board_type.stock_bond_hedge_h ||
                               m_bodertype == board_type.stock_bond_hedge_s)
            {
                list_head_scheme_manager.instance.NofityGridChanged(m_bodertype);
            }

            // Sends a usage action that carries the number of saved columns.
            WeldalioBratenor.Current.SendActionInPage(
                   BratenorInputDevice.Mouse,
                   BratenorUserInput.None,
                   BratenorBurying.None,
                    new string[] { "项数", new_array.Length.ToString(), "表头项" });
        }
        //保存和关闭 按钮
        private void init_accept_button()
        {
            // Save and close share row 5, column 1, both aligned right. The right margin of 92
            // keeps the save button clear of the close button.
            OkButton save_button = new OkButton()
            {
                Margin = new Thickness(70, 0, 92, 0),
                IsDefault = false,
                Content = "保存"
            };

            // Saves, then closes the window that hosts this control.
            save_button.Click += on_save_scheme;
            save_button.VerticalAlignment = VerticalAlignment.Center;
            save_button.HorizontalAlignment = HorizontalAlignment.Right;
            save_button.SetBackgroundKey("Brush.HighLight");

            grid.Children.Add(save_button);
            Grid.SetRow(save_button, 5);
            Grid.SetColumn(save_button, 1);

            // Closes the host window and prompts first if there are unsaved edits.
            DialogButton close_button = new DialogButton()
            {
                Content = "关闭",
                Margin = new Thickness(6, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            close_button.Click += on_leave_scheme;

            grid.Children.Add(close_button);
            Grid.SetRow(close_button, 5);
            Grid.SetColumn(close_button, 1);

            // Sits in row 5, column 0, and stays invisible until a save animates its brush.
            save_text_tip.Text = "已保存";
            save_text_tip.Foreground = Brushes.Transparent;
            save_text_tip.VerticalAlignment = VerticalAlignment.Center;
            save_text_tip.HorizontalAlignment = HorizontalAlignment.Right;

            grid.Children.Add(save_text_tip);
            Grid.SetRow(save_text_tip, 5);
            Grid.SetColumn(save_text_tip, 0);
        }


        /// <summary>
        /// Builds the whole layout. The two manager-backed candidate sections are filled before the
        /// await; the accept buttons, chosen panel and scheme bar are built after the JSON section
        /// has loaded.
        /// </summary>
        async void init_module()
        {
            // A DockPanel of fixed width 716 holds the outer grid, docked to the top.
            DockPanel center_panel = new DockPanel()
            {
                Width = 716
            };
            Content = center_panel;
            center_panel.LastChildFill = false;

            grid.Margin = new Thickness(6, 6, 6, 0);
            grid.set_grid_column_row(1, 6);

            // Row heights: 0 scheme bar, 1 title, 2 chosen columns (auto), 3 candidate caption
            // (auto), 4 candidate area of fixed height 240, 5 buttons.
            grid.RowDefinitions[0].Height = new GridLength(32);
            grid.RowDefinitions[1].Height = new GridLength(35);
            grid.RowDefinitions[2].Height = GridLength.Auto;
            grid.RowDefinitions[3].Height = GridLength.Auto;
            grid.RowDefinitions[4].Height = new GridLength(240);
            grid.RowDefinitions[5].Height = new GridLength(52);

            // A bordered background behind rows 1 to 4.
            Border grid_border = new Border
            {
                BorderThickness = new Thickness(1),
            };

            grid_border.SetBorderBrushKey(BrushKeys.ContainerBorder);
            grid_border.SetBackgroundKey("Brush.DataGridHeader");
            grid.Children.Add(grid_border);
            Grid.SetRow(grid_border, 1);
            Grid.SetRowSpan(grid_border, 4);

            center_panel.Children.Add(grid);
            DockPanel.SetDock(grid, Dock.Top);

            selected_grid.Margin = new Thickness(0, 0, 0, 0);

            // 模拟分割线
            Border border = new Border
            {
                Height = 1,
                BorderThickness = new Thickness(0, 0, 0, 1),
                Margin = new Thickness(16, 0, 16, 0),
            };

            // Chosen columns scroll vertically inside a fixed 164 px viewport.
            ScrollViewer scrollViewer = new ScrollViewer
            {
                Height = 164,
                Width = 700,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0, 0, 0, 6)
            };

            scrollViewer.Content = selected_grid;
            border.SetBorderBrushKey(BrushKeys.ContainerBorder);

            grid.Children.Add(scrollViewer);
            Grid.SetColumnSpan(scrollViewer, 2);
            Grid.SetRow(scrollViewer, 2);

            // A 1 px border stands in for the bottom edge of the chosen-column area.
            grid.Children.Add(border);             //模拟画出下边框，边框高度为1会有问题
            Grid.SetColumnSpan(border, 2);
            Grid.SetRow(border, 2);
            border.VerticalAlignment = VerticalAlignment.Bottom;

            Label label_line = new Label
            {
                Height = 2,
                VerticalAlignment = VerticalAlignment.Bottom,
            };
            grid.Children.Add(label_line);
            Grid.SetColumnSpan(label_line, 2);
            Grid.SetRow(label_line, 2);

            // Candidates scroll inside a bordered viewer in row 4. unSelected_grid sits in a
            // DockPanel docked to the top, so it keeps its natural height and the viewer scrolls
            // it.
            ScrollViewer unselect_scrollViewer = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            DockPanel unselect_scrollViewer_panel = new DockPanel();
            unselect_scrollViewer.Content = unselect_scrollViewer_panel;

            Border unselect_border = new Border
            {
                Child = unselect_scrollViewer,
                BorderThickness = new Thickness(1)
            };
            unselect_border.SetBorderBrushKey(BrushKeys.DataGridHeader);
            unselect_border.Margin = new Thickness(1);
            unSelected_grid.VerticalAlignment = VerticalAlignment.Top;

            var text_tip = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Text = "待选表头项",
                Padding = new Thickness(12, 6, 6, 6),
            };
            text_tip.SetForegroundKey(BrushKeys.TextHighlight);
            grid.Children.Add(text_tip);
            Grid.SetRow(text_tip, 3);

            // The top margin of 40 leaves room above the first section.
            unSelected_grid.Margin = new Thickness(0, 40, 40, 0);
            unselect_scrollViewer_panel.Children.Add(unSelected_grid);
            DockPanel.SetDock(unSelected_grid, Dock.Top);
            grid.Children.Add(unselect_border);
            Grid.SetRow(unselect_border, 4);

            // Row counts come from the full definition counts, not from the candidates that will
            // be left after filtering. Each section therefore has room for every candidate: 20
            // definitions give max(20 / 6 + 1, 2) = 4 rows, enough for 20 buttons at 6 per row.
            int hq_count = list_head_scheme_manager.instance.get_items_defs(m_bodertype, board_type.stock_bond_quote).ToArray().Length;
            int cw_count = list_head_scheme_manager.instance.get_items_defs(m_bodertype, board_type.stock_bond_finance).ToArray().Length;
            // A fixed starting size for the third section; set_specail_panel adds rows once the
            // real list arrives.
            int special_count = 10;

            hq_section_row_count = Math.Max(hq_count / UnSelectedColumnCount + 1, 2);

            cw_section_row_count = Math.Max(cw_count / UnSelectedColumnCount + 1, 2);

            special_section_row_count = Math.Max(special_count / UnSelectedColumnCount + 1, 2);

            // One header column plus six candidate columns. The rows are the three sections
            // stacked in order.
            unSelected_grid.set_grid_column_row(UnSelectedColumnCount + 1, hq_section_row_count
                + cw_section_row_count + special_section_row_count);

            // Every row starts at full height; each section init then collapses its rows from the
            // third one on unless that section is expanded.
            for (int i = 0; i < hq_section_row_count + cw_section_row_count + special_section_row_count; i++)
            {
                unSelected_grid.RowDefinitions[i].Height = new GridLength(unselected_button_height);
            }

            // Header column for the section labels and expand icons.
            unSelected_grid.ColumnDefinitions[0].Width = new GridLength(70);

            // The section headers must exist before init_special_unselect, because
            // set_specail_panel calls SetSpecailStatus, which uses the icons addSpecailTip
            // creates.
            init_unselect_panel();
            addSpecailTip();
            await init_special_unselect();

            init_accept_button();

            init_selected_panel();

            // Iwencai_input is created in init_set_panel, so the slider subscription has to come
            // after this call.
            init_set_panel();

            // Hides the candidate grid while the slider has index 1 selected and shows it for any
            // other index.
            Iwencai_input.sub_panel_slider.SelectionChanged += (sender, e) =>
          {
              WidgetLayoutSlider slider = sender as WidgetLayoutSlider;
              unSelected_grid.Visibility = slider.SelectedIndex == 1
          ? Visibility.Collapsed
          : Visibility.Visible;
          };

            // Sends a show action: custom boards to the favourites page, other boards only if
            // board_names has a page for them.
            if (m_bodertype >= board_type.custom1 && m_bodertype <= board_type.custom5)
            {
                WeldalioBratenor.Current.SendActionAnywhere(PageNames.FavouritesPage,
               BratenorInputDevice.Mouse,
               BratenorUserInput.None,
               BratenorBurying.None,
               new string[] { "表头项编辑页面", "show" });
            }
            else if (list_head_scheme_manager.board_names.ContainsKey(m_bodertype))
            {
                WeldalioBratenor.Current.SendActionAnywhere(list_head_scheme_manager.board_names[m_bodertype],
               BratenorInputDevice.Mouse,
               BratenorUserInput.None,
               BratenorBurying.None,
               new string[] { "表头项编辑页面", "show" });
            }
        }

        /// <summary>
        /// Private accessor over _bodertype.
        /// </summary>
        board_type m_bodertype
        {
            get
            {
                return _bodertype;
            }
            set { _bodertype = value; }
        }

        // 初始化设置界面
        private void init_set_panel()
        {
            //scheme bar
            scheme_bar.LastChildFill = false;
            var favorite_schemes = list_head_scheme_manager.instance.favorite_schemes;

            // scheme_bar is never given a row, so it sits in row 0.
            Grid.SetColumnSpan(scheme_bar, 2);

            // Only custom1 to custom5 get a scheme selector and the more button; other boards show
            // just the recover button.
            if (m_bodertype >= board_type.custom1 && m_bodertype <= board_type.custom5)
            {
                scheme_selected = new head_scheme_selected_control(m_bodertype)
                {
                    Height = 22,
                };
                scheme_bar.Children.Add(scheme_selected);
                // Switching or creating a scheme in the selector goes through BoadTypeChanged.
                scheme_selected.BoardChanged += BoadTypeChanged;
                CreateMoreButton();
            }

            grid.Children.Add(scheme_bar);

            // 恢复默认
            var recover = new Button
            {
                Margin = new Thickness(5, 0, 5, 0),
                Width = 84,
                Height = 22,
                Padding = ThickNessHelper.zero
            };

            var download = new Label
            {
                Content = "恢复默认",
                Padding = new Thickness(0, 0, 0, 0),
                Height = 20,
                VerticalContentAlignment = VerticalAlignment.Top,
            };

            // Hover swaps the label and icon to the highlight brush; leaving puts the normal text
            // brush back.
            var shared_image = new WeldalioIcon("DrawingGroup.Recover", BrushKeys.Text, BrushKeys.Text);
            var download_dock = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                Height = 20
            };

            download_dock.MouseLeave += (s, e) =>
            {
                download.SetForegroundKey(BrushKeys.Text);
                shared_image.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.Text);
                shared_image.SetResourceReference(WeldalioIcon.IconHoverFillProperty, BrushKeys.Text);
            };
            download_dock.MouseEnter += (s, e) =>
            {
                download.SetForegroundKey("Brush.ExtraHighLight");
                shared_image.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.ExtraHighLight");
                shared_image.SetResourceReference(WeldalioIcon.IconHoverFillProperty, "Brush.ExtraHighLight");
            };
            shared_image.Height = 12;
            download_dock.AddChild(download, Dock.Right);
            download_dock.AddChild(shared_image, Dock.Right);

            recover.Content = download_dock;
            shared_image.Padding = new Thickness(5, 0, 5, 0);
            // Asks for confirmation, then loads the default scheme into the working array.
            recover.Click += on_reset_default_quetion;
            scheme_bar.Children.Add(recover);
            DockPanel.SetDock(recover, Dock.Right);

            // 已选表头项
            var title = new DockPanel()
            {
                Margin = new Thickness(8, 3, 0, 3),
                LastChildFill = false
            };

            var right_text = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                Text = "已选表头项"
            };
            right_text.SetForegroundKey(BrushKeys.TextHighlight);
            title.Children.Add(right_text);

            right_text = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                Text = "(可拖动调整顺序，灰色表头项远航版暂不支持)"
            };
            right_text.SetForegroundKey(BrushKeys.Text);
            title.Children.Add(right_text);

            grid.Children.Add(title);
            Grid.SetColumnSpan(title, 2);
            Grid.SetRow(title, 1);

            // The panel receives the current column list and calls on_add_iwenci_data when one of
            // its add or remove buttons is clicked.
            Iwencai_input = new WencaiInputNewModule(new_array == null ? _target.get_real_array() : new_array,
                                                on_add_iwenci_data, default(IwncaiType));
            grid.Children.Add(Iwencai_input);
            Grid.SetColumn(Iwencai_input, 1);
            Grid.SetRow(Iwencai_input, 4);
        }

        /// <summary>
        /// Adds the three-dot button, docked right in the scheme bar, that opens the rename and
        /// remove menu.
        /// </summary>
        private void CreateMoreButton()
        {
            more_button.Width = 34;
            more_button.Margin = new Thickness(0, 0, 0, 0);
            more_button.Content = new Label
            {
                Content = new WeldalioIcon("ThreeDot"),
                Width = 20
            };
            more_button.Padding = new Thickness(5, 0, 5, 0);
            more_button.Click += on_show_more_menu;
            scheme_bar.Children.Add(more_button);
            DockPanel.SetDock(more_button, Dock.Right);
        }

        /// <summary>
        /// The menu and its click handlers are set up only on the first click, so the handlers are
        /// attached once.
        /// </summary>
        private void on_show_more_menu(object sender, RoutedEventArgs e)
        {
            if (more_menu == null)
            {
                more_menu = new ContextMenu
                {
                };
                var rename_menu = new WeldalioMenuItem { Header = "重命名方案" };
                rename_menu.Click += on_rename_scheme;
                remove_menu.Click += on_remove_scheme;
                more_menu.Items.Add(rename_menu);
                more_menu.Items.Add(remove_menu);
                more_menu.PlacementTarget = more_button;
                more_menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            }
            // Removal is disabled while the manager reports the scheme as in use.
            remove_menu.IsEnabled = !list_head_scheme_manager.instance.IsUsed(m_bodertype);
            more_menu.IsOpen = true;
        }

        /// <summary>
        /// Shows a 2-second tip only when the selector reports that the rename succeeded.
        /// </summary>
        private void on_rename_scheme(object sender, RoutedEventArgs e)
        {
            if (scheme_selected.Rename())
            {
                ToolTimerTip.instance.SetTarget(this);
                ToolTimerTip.instance.SetTip("修改名称成功");
                ToolTimerTip.instance.ShowSeconds(2);
            }
        }
        /// <summary>
        /// Refuses to delete a scheme in use. Otherwise it asks, removes the scheme from the
        /// manager and points the selector at the manager's favorite_type.
        /// </summary>
        private void on_remove_scheme(object sender, RoutedEventArgs e)
        {
            if (list_head_scheme_manager.instance.IsUsed(m_bodertype))
            {
                MessageBox.Show("不能删除应用中的方案", "提示");
                e.Handled = true;
                return;
            }
            var module_window = new IMessageWindow(leftbutton_visibility: false, mininumButtonVisibility: false)
            {
                Owner = IMessageWindow.GetParentWindow(this),
                Width = 320,
                Height = 160,
            };

            SchemeTipImageQuestion content = new SchemeTipImageQuestion("您要删除该表头方案吗?");

            module_window.Content = content;
            module_window.ResizeMode = ResizeMode.NoResize;
            module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            module_window.Focus();

            module_window.Loaded += (sender1, e1) =>
            {
                // The title and window buttons are set only once the caption bar exists.
                if (module_window.CaptionBar == null)
                {
                    return;
                }
                module_window.SetTitleContent("删除方案");

                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
            };

            // Cancelling returns with nothing removed and is_modifyed untouched.
            bool? res_t = module_window.ShowDialog();
            if (res_t.Value)
            {
                list_head_scheme_manager.instance.remove_data(m_bodertype, true);
            }
            else
            {
                return;
            }
            // The removed scheme's edits are dropped, so no save prompt follows.
            is_modifyed = false;
            var all_scheme = list_head_scheme_manager.instance.favorite_type;
            scheme_selected.set_board_type(all_scheme);
            ToolTimerTip.instance.SetTarget(this);
            ToolTimerTip.instance.SetTip("删除方案成功");
            ToolTimerTip.instance.ShowSeconds(2);
        }

        /// <summary>
        /// Handles scheme selector changes. Any unsaved edits are offered for saving before
        /// m_bodertype changes, so a save still writes to the old scheme.
        /// </summary>
        private void BoadTypeChanged(head_scheme_selected_change_EventArgs args)
        {
            if (is_modifyed)
            {
                pop_save_tip();
                // After the prompt, a checked scheme button whose board has no stored definitions
                // is hidden.
                reset_scheme_bar();
            }
            // A pre-change event only gets the save prompt; the switch itself comes in a later
            // event.
            if (args.isPreChanging)
            {
                return;
            }
            var type = args.type;
            m_bodertype = type;
            try
            {
                // If loading the new board's definitions throws, the custom1 scheme is loaded in
                // its place.
                var v = list_head_scheme_manager.instance.get_items_defs(type);
                new_array = v.ToArray();
            }
            catch (Exception e)
            {
                new_array = list_head_scheme_manager.instance.get_items_defs(board_type.custom1).ToArray();
            }
            // Both grids and the wencai panel are refreshed from the newly loaded array.
            reset_selected_panel();
            reset_un_selected_panel();
            if (this.Iwencai_input != null)
            {
                this.Iwencai_input.selected_array = new_array;
            }
            if (args.isNew)
            {
                ToolTimerTip.instance.SetTarget(this);
                ToolTimerTip.instance.SetTip("新建方案成功");
                ToolTimerTip.instance.ShowSeconds(3);
            }
        }

        /// <summary>
        /// Replaces the text box's text with the name the manager accepts, if that differs from
        /// what was typed.
        /// </summary>
        private void check_textbox_name(object sender, RoutedEventArgs e)
        {
            var text = sender as TextBox;
            var legel_txt = list_head_scheme_manager.instance.GetCheckName(m_bodertype, text.Text);
            if (legel_txt != text.Text)
            {
                text.Text = legel_txt;
            }
        }

        /// <summary>
        /// The first section must be built before the second, because the second's rows are offset
        /// by hq_section_row_count.
        /// </summary>
        private void init_unselect_panel()
        {
            init_hq_unselect();
            init_cw_unselect();
        }

        /// <summary>
        /// Fills the first candidate section (header tag "行情") with definitions for
        /// stock_bond_quote that are not yet chosen. Buttons go six to a row from row 0, in columns
        /// 1 to 6.
        /// </summary>
        private void init_hq_unselect()
        {
            var defs = list_head_scheme_manager.instance.get_items_defs(m_bodertype, board_type.stock_bond_quote).ToArray();
            var all_array = new_array == null ? _target.get_real_array() : new_array;

            int all_row_count = defs.Length;
            int all_col_count = UnSelectedColumnCount;

            // The header panel has no row set, so it sits in row 0, column 0.
            DockPanel panel = new DockPanel();

            var text_tip = new TextBlock
            {
                Padding = new Thickness(3, 0, 3, 0)
            };
            text_tip.TextTrimming = TextTrimming.None;


            text_tip.VerticalAlignment = VerticalAlignment.Center;
            text_tip.Text = "行情";
            text_tip.SetFontSizeKey(FontKeys.Smaller);

            text_tip.Tag = "行情";
            text_tip.SetForegroundKey(BrushKeys.Text);
            // The label and both icons all call the same toggle handler with the label as sender,
            // so its Tag selects the section.
            text_tip.MouseDown += on_expand_mouse_down;
            panel.Children.Add(text_tip);

            HqExpandImage = new WeldalioIcon("DrawingGroup.Expand") { Width = 12 };
            HqExpandImage.MouseDown += (sender, e) => on_expand_mouse_down(text_tip, e);
            panel.Children.Add(HqExpandImage);

            HqCollapseImage = new WeldalioIcon("DrawingGroup.DiyRight") { Height = 12 };
            HqCollapseImage.MouseDown += (sender, e) => on_expand_mouse_down(text_tip, e);
            HqCollapseImage.Width = 12;
            panel.Children.Add(HqCollapseImage);

            panel.HorizontalAlignment = HorizontalAlignment.Right;

            unSelected_grid.Children.Add(panel);

            int count_total = 0;
            int col = 0;
            int row = 0;
            foreach (RelatedQuotationDefinition item in defs)
            {
                if (item == null)
                {
                    continue;
                }

                // Definitions already in the chosen list are skipped; Array.IndexOf compares them
                // with Equals.
                if (Array.IndexOf(all_array, item) >= 0)
                {
                    continue;
                }
                var button = new Button
                {
                    Height = 26,
                    Width = 84
                };
                button.SetBackgroundKey(BrushKeys.Control);
                button.SetBorderBrushKey("Brush.WeldalioTag.HighLightBorder");

                // PreviewMouseDown moves the definition into the chosen list before the button's
                // own click handling runs.
                button.PreviewMouseDown += on_un_selected_click;
                button.Name = "unselected";
                button.Margin = new Thickness(3, 3, 0, 3);

                var text_block = new TextBlock { Text = item.name };
                text_block.SetBackgroundKey("brushes.blue");

                button.Tag = item;
                button.Content = item.name;
                // Candidate k goes to column k % 6 + 1 and row k / 6; e.g. k = 13 gives column 2,
                // row 2.
                col = count_total % all_col_count;
                row = count_total / all_col_count;
                unSelected_grid.Children.Add(button);
                Grid.SetColumn(button, col + 1);
                Grid.SetRow(button, row);
                ++count_total;
            }

            hq_buttons_count = count_total;
            // Rows 0 and 1 always stay visible. From row 2 on, a row keeps its height only when
            // the section is expanded and the row holds buttons, judged by the last used row: 14
            // buttons end on row 2, so row 2 shows and row 3 is collapsed.
            for (int i = 2; i < hq_section_row_count; i++)
            {
                unSelected_grid.RowDefinitions[i].Height = (is_hq_expand == true && i <= row) ? new GridLength(unselected_button_height) : new GridLength(0);
            }

            SethqExpandStatus();
        }

        /// <summary>
        /// Same as the first section but for stock_bond_finance (header tag "财务"). Every row is
        /// shifted down by hq_section_row_count.
        /// </summary>
        private void init_cw_unselect()
        {
            var defs = list_head_scheme_manager.instance.get_items_defs(m_bodertype, board_type.stock_bond_finance).ToArray();
            var all_array = new_array == null ? _target.get_real_array() : new_array;

            DockPanel panel = new DockPanel();

            var text_tip = new TextBlock
            {
                Padding = new Thickness(3, 0, 3, 0)
            };
            text_tip.TextTrimming = TextTrimming.None;

            text_tip.VerticalAlignment = VerticalAlignment.Center;
            text_tip.Text = "财务";
            text_tip.SetFontSizeKey(FontKeys.Smaller);

            text_tip.Tag = "财务";
            text_tip.SetForegroundKey(BrushKeys.Text);
            text_tip.MouseDown += on_expand_mouse_down;
            panel.Children.Add(text_tip);

            CwExpandImage = new WeldalioIcon("DrawingGroup.Expand") { Width = 12 };
            CwExpandImage.MouseDown += (sender, e) => on_expand_mouse_down(text_tip, e);
            panel.Children.Add(CwExpandImage);

            CwCollapseImage = new WeldalioIcon("DrawingGroup.DiyRight") { Height = 12 };
            CwCollapseImage.MouseDown += (sender, e) => on_expand_mouse_down(text_tip, e);
            CwCollapseImage.Width = 12;
            panel.Children.Add(CwCollapseImage);
            unSelected_grid.Children.Add(panel);
            panel.HorizontalAlignment = HorizontalAlignment.Right;

            // The header sits on the first row of this section.
            Grid.SetRow(panel, hq_section_row_count);

            int count_total = 0;
            int col = 0;
            int row = 0;
            foreach (RelatedQuotationDefinition item in defs)
            {
                if (item == null)
                {
                    continue;
                }

                if (Array.IndexOf(all_array, item) >= 0)
                {
                    continue;
                }

                var button = new Button
                {
                    Height = 26
                };
                button.SetBackgroundKey(BrushKeys.Control);
                button.SetBorderBrushKey("Brush.WeldalioTag.HighLightBorder");

                button.Width = 84;
                button.PreviewMouseDown += on_un_selected_click;
                button.Name = "unselected";
                button.Margin = new Thickness(3, 3, 0, 3);

                var text_block = new TextBlock { Text = item.name };
                text_block.SetBackgroundKey("brushes.blue");

                button.Tag = item;
                button.Content = item.name;
                col = count_total % UnSelectedColumnCount;
                // With 4 rows in the first section, candidate 7 lands in column 2, row 7 / 6 + 4 =
                // 5.
                row = count_total / UnSelectedColumnCount + hq_section_row_count;
                unSelected_grid.Children.Add(button);
                Grid.SetColumn(button, col + 1);
                Grid.SetRow(button, row);
                ++count_total;
            }

            cw_buttons_count = count_total;
            // Only rows from the third row of this section onward collapse; the first two rows
            // always stay visible.
            for (int i = hq_section_row_count + 2; i < hq_section_row_count + cw_section_row_count; i++)
            {
                unSelected_grid.RowDefinitions[i].Height = (is_cw_expand == true && i <= row) ? new GridLength(unselected_button_height) : new GridLength(0);
            }

            SetCwExpandStatus();
        }


        /// <summary>
        /// Loads the third section's candidates from the manager's JSON. Each child of "result"
        /// becomes a RelatedQuotationDefinition carrying an IwencaiField as related_obj. Any
        /// exception during parsing leaves the section without buttons.
        /// </summary>
        async Task init_special_unselect()
        {
            string jsonData = await list_head_scheme_manager.instance.getJson();

            try
            {
                JToken data = JObject.Parse(jsonData)["result"];
                List<RelatedQuotationDefinition> replyArray = new List<RelatedQuotationDefinition>();
                foreach (var item in data.Children())
                {
                    // Each entry's fields are read from its first child token.
                    var j_index_name = item.First["index_name"];
                    var j_show_name = item.First["show_name"];
                    var j_timestamp = item.First["timestamp"];
                    var j_index = item.First["index"];
                    var j_unit = item.First["unit"];
                    var j_tracesource_flag = item.First["tracesource_flag"];

                    var t = IwencaiField.from_ui_text(j_show_name.ToString(), j_index_name.ToString());
                    t.show_name = j_show_name.ToString();
                    t.index_name = j_index_name.ToString();
                    t.timestamp = j_timestamp.ToString();
                    t.IwcId = IwencaiIdManager.CreateId();
                    int index;
                    // An index that does not parse leaves the value 0.
                    int.TryParse(j_index.ToString(), out index);
                    t.index = index;
                    t.unit = j_unit.ToString();
                    // Only the exact string "true" sets the flag.
                    t.tracesource_flag = (j_tracesource_flag.ToString() == "true" ? true : false);
                    // The display name is show_name, or "show_name[timestamp]" when a timestamp is
                    // present; the column width is 100.
                    var def = new RelatedQuotationDefinition(string.IsNullOrEmpty(t.timestamp) ? t.show_name : $"{t.show_name}[{t.timestamp}]", 0, FieldValueColor.DarkBrown, default(FieldValueFormat), 100)
                    {
                        itext = j_index_name.ToString()
                    };
                    // Entries whose index_name contains a comma are dropped.
                    if (def.itext.IndexOf(",") >= 0)
                    {
                        continue;
                    }
                    def.related_obj = t;
                    replyArray.Add(def);
                }

                // The list is cached only when non-empty, so later rebuilds of the section use
                // this cached copy.
                if (replyArray.Count > 0)
                {
                    var reply = replyArray.ToArray();
                    SpecailReplyList = replyArray;
                    set_specail_panel(reply);
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Adds the header of the third section (tag "精选") on the first row after the other two
        /// sections, in column 0.
        /// </summary>
        private void addSpecailTip()
        {
            var panel = new DockPanel();
            var text_tip = new TextBlock
            {
                Padding = new Thickness(3, 0, 3, 0)
            };
            text_tip.TextTrimming = TextTrimming.None;

            text_tip.VerticalAlignment = VerticalAlignment.Center;
            text_tip.Text = "精选";
            text_tip.SetFontSizeKey(FontKeys.Smaller);

            text_tip.Tag = "精选";
            text_tip.SetForegroundKey(BrushKeys.Text);
            text_tip.MouseDown += on_expand_mouse_down;
            panel.Children.Add(text_tip);

            ExpandImage = new WeldalioIcon("DrawingGroup.Expand") { Width = 12 };
            ExpandImage.MouseDown += (sender, e) => on_expand_mouse_down(text_tip, e);
            panel.Children.Add(ExpandImage);

            CollapseImage = new WeldalioIcon("DrawingGroup.DiyRight") { Height = 12 };
            CollapseImage.Width = 12;
            CollapseImage.MouseDown += (sender, e) => on_expand_mouse_down(text_tip, e);
            panel.Children.Add(CollapseImage);

            unSelected_grid.Children.Add(panel);
            panel.HorizontalAlignment = HorizontalAlignment.Right;

            Grid.SetRow(panel, hq_section_row_count + cw_section_row_count);
        }

        /// <summary>
        /// Places the third section's candidates after the other two sections, growing the grid
        /// when the list needs more rows than it has.
        /// </summary>
        private void set_specail_panel(RelatedQuotationDefinition[] ReplyArray)
        {
            var ReplySpecailList = ReplyArray;
            // 20 items need max(20 / 6 + 1, 2) = 4 rows. From 2 rows, two collapsed rows are
            // added. This section is last, so appending rows at the end extends it.
            int needed_rows = Math.Max(ReplySpecailList.Length / UnSelectedColumnCount + 1, 2);
            while (special_section_row_count < needed_rows)
            {
                unSelected_grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0) });
                special_section_row_count++;
            }
            // Items already chosen are filtered out, so the number of buttons can be smaller than
            // the number of rows reserved.
            var all_array = new_array == null ? _target.get_real_array() : new_array;
            
            int count = 0;
            int col = 0;
            int row = 0;

            foreach (RelatedQuotationDefinition definition in ReplySpecailList)
            {
                Button button;
                if (definition == null)
                {
                    continue;
                }

                if (Array.IndexOf(all_array, definition) >= 0)
                {
                    continue;
                }

                button = new Button
                {
                    Width = 80
                };
                button.SetBackgroundKey(BrushKeys.Control);
                button.SetBorderBrushKey("Brush.WeldalioTag.HighLightBorder");
                button.Name = "unselected";
                // Before the shared handler adds the definition, it is taken out of the cached
                // list. That way, the rebuild triggered by the add redraws the section without it.
                button.PreviewMouseDown += (sender, e) =>
            {
                var defs = button.Tag as RelatedQuotationDefinition;
                if (SpecailReplyList != null && defs != null) 
                {
                      SpecailReplyList.Remove(defs);
                    special_buttons_count--;
                 }
                on_un_selected_click(sender, e);
            };
                button.Margin = new Thickness(3, 3, 0, 3);

                var text_block = new TextBlock { Text = definition.name };
                text_block.SetBackgroundKey("brushes.blue");

                button.Tag = definition;
                button.Content = definition.name;
                col = count % UnSelectedColumnCount;
                // Rows are offset past both earlier sections.
                row = count / UnSelectedColumnCount + hq_section_row_count + cw_section_row_count;
                unSelected_grid.Children.Add(button);
                Grid.SetColumn(button, col + 1);
                Grid.SetRow(button, row);
                ++count;
            }

            special_buttons_count = count;
            // Same collapse rule as the other sections, starting from this section's third row.
            for (int i = hq_section_row_count + cw_section_row_count + 2; i < hq_section_row_count + cw_section_row_count + special_section_row_count; i++)
            {
                unSelected_grid.RowDefinitions[i].Height = (is_special_expand == true && i <= row) ? new GridLength(unselected_button_height) : new GridLength(0);
            }

            SetSpecailStatus();
        }
        /// <summary>
        /// Builds the shared context menu for the chosen buttons. The rename item is the field
        /// def_rename_item, so on_def_menu_opening can toggle it.
        /// </summary>
        private ContextMenu CreatedefMenu()
        {
            var testMenu = new ContextMenu();
            var favorite_schemes = list_head_scheme_manager.instance.favorite_schemes;
            def_rename_item.Header = "重命名";
            def_rename_item.Click += on_rename_def;
            testMenu.Items.Add(def_rename_item);

            var def_del_item = new WeldalioMenuItem();
            testMenu.Items.Add(def_del_item);
            def_del_item.Header = "删除此项";
            def_del_item.Click += on_del_def;
            return testMenu;
        }

        /// <summary>
        /// Renames the right-clicked column in a dialog. On OK, both the button's TextBlock and the
        /// definition's name are changed in place and the scheme is marked modified.
        /// </summary>
        private void on_rename_def(object sender, RoutedEventArgs e)
        {
            if (def_menu_targe == null)
            {
                return;
            }
            // init_selected_panel always sets a TextBlock as the content, which this cast depends
            // on.
            var control = def_menu_targe.Content as TextBlock;
            var tb = new Colum_def_rename_ctrl(control.Text);
            tb.MessageTitle.Visibility = Visibility.Collapsed;
            tb.RightButton.SetContentKey("Common.DialogCancel");
            var module_window = tb.MakeNotifyWindow(tb, 318, 157, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "重命名");
            module_window.Owner = IMessageWindow.GetParentWindow(this);
            module_window.ShowInTaskbar = false;          
            bool? res_t = module_window.ShowDialog();
            if (res_t.HasValue && res_t.Value)
            {
                control.Text = tb.InputTextBox.Text;
                var def = def_menu_targe.Tag as RelatedQuotationDefinition;
                // The definition object itself is changed, so the new name is stored when the
                // scheme is saved.
                def.name = control.Text;

                is_modifyed = true;
            }
        }
        /// <summary>
        /// Removes the right-clicked column by copying every other item into an array one shorter,
        /// then redraws both grids so the column shows up again as a candidate.
        /// </summary>
        private void on_del_def(object sender, RoutedEventArgs e)
        {
            if (def_menu_targe != null)
            {
                RelatedQuotationDefinition[] all_array = new_array == null ? _target.get_real_array() : new_array;
                int index = Array.IndexOf(all_array, def_menu_targe.Tag as RelatedQuotationDefinition);
                if (index >= 0)
                {
                    RelatedQuotationDefinition[] new_arr = new RelatedQuotationDefinition[all_array.Length - 1];
                    int copy_index = 0;
                    foreach (var item in all_array)
                    {
                        if (item != def_menu_targe.Tag)
                        {
                            new_arr[copy_index] = item;
                            copy_index++;
                        }
                    }

                    new_array = new_arr;
                    is_modifyed = true;
                    set_avtive_button(-1, -1, null);
                    reset_selected_panel();
                    reset_un_selected_panel();
                    // Only definitions with itext are also shown in the wencai panel, so only
                    // those need the panel's list refreshed.
                    if (def_menu_targe.Tag is RelatedQuotationDefinition && !string.IsNullOrEmpty(((RelatedQuotationDefinition)def_menu_targe.Tag).itext))
                    {
                        this.Iwencai_input.selected_array = new_array;
                    }
                }
            }
        }
        /// <summary>
        /// Records which chosen button the menu belongs to; rename is enabled only for definitions
        /// that carry a related_obj.
        /// </summary>
        private void on_def_menu_opening(object sender, ContextMenuEventArgs e)
        {
            def_menu_targe = sender as CustomCloseButton;
            RelatedQuotationDefinition def = def_menu_targe.Tag as RelatedQuotationDefinition;
            def_rename_item.IsEnabled = def.related_obj != null;
        }

        /// <summary>
        /// Lays the chosen columns out seven to a row. Rows are the column count rounded up, e.g.
        /// 15 items give 3 rows. The sort entry and the dragged button are not drawn, and the gap
        /// cell is skipped.
        /// </summary>
        private void init_selected_panel()
        {
            RelatedQuotationDefinition[] all_array = new_array == null ? _target.get_real_array() : new_array;

            int all_row_count = all_array.Length;
            int all_col_count = ColumnCount;
            int row_count = all_row_count / all_col_count;
            if (all_row_count % all_col_count != 0)
            {
                row_count = row_count + 1;
            }
            int col_count = all_col_count;

            selected_grid.Width = 600 + 70;
            selected_grid.set_grid_column_row(col_count, row_count);
            foreach (RowDefinition grid_row in selected_grid.RowDefinitions)
            {
                grid_row.Height = new GridLength(unselected_button_height, GridUnitType.Pixel);
            }

            int count_total = 0;
            int col = 0;
            int row = 0;
            foreach (var item in all_array)
            {
                // A null entry stops the build, so entries after it get no button.
                if (item == null)
                {
                    return;
                }

                // The sort entry is never drawn, and it does not take a cell.
                if (item.id == 0 && item.name == "排序")
                {
                    continue;
                }

                CustomCloseButton button = new CustomCloseButton();

                button.Width = 84;

                button.PreviewMouseLeftButtonDown += on_selected_button_mouse_down;
                button.SetForegroundKey(BrushKeys.Text);

                button.Name = "selected";
                var text_block = new TextBlock { Text = item.name };
                // Names of five characters or more also get a tooltip with the full name.
                if (item.name.Length >= 5)
                {
                    TextBlock toolTipBox = new TextBlock
                    {
                        Text = item.name
                    };
                    text_block.ToolTip = toolTipBox;
                }

                // full_code and security_name hide their close glyph and get no context menu, so
                // neither can be removed from this panel.
                if (item.id == QuoteFields.full_code.FieldID || item.id == QuoteFields.security_name.FieldID)
                {
                    button.Resources["custom_button_close_parth_visibility"] = Visibility.Collapsed;
                }
                else
                {
                    if (ColumnDefMenu == null)
                    {
                        ColumnDefMenu = CreatedefMenu();
                    }
                    button.ContextMenu = ColumnDefMenu;
                    button.ContextMenuOpening += on_def_menu_opening;
                }

                button.Tag = item;
                // IDs listed in UnSurportIds get the control background and the highlight border;
                // the content is the same TextBlock either way.
                if (list_head_scheme_manager.UnSurportIds.IndexOf((uint)item.id) >= 0)
                {
                    button.SetBackgroundKey(BrushKeys.Control);
                    button.SetBorderBrushKey("Brush.WeldalioTag.HighLightBorder");
                    button.Content = text_block;
                }
                else
                {
                    button.Content = text_block;
                }
                col = count_total % ColumnCount;
                row = count_total / ColumnCount;
                // The dragged button is not drawn, and it does not take a cell.
                if (active_button != null && active_button.Tag == item)
                {
                }
                else
                {
                    // When the next cell is the gap, it is skipped. With the gap at (0,2), the
                    // third drawn item goes to column 3.
                    if (col == blank_col && row == blank_row)
                    {
                        ++count_total;

                        col = count_total % ColumnCount;
                        row = count_total / ColumnCount;
                    }
                    selected_grid.Children.Add(button);
                    Grid.SetColumn(button, col);
                    Grid.SetRow(button, row);
                    ++count_total;
                }
            }
        }

        /// <summary>
        /// Asks first, then loads the board's system default columns into the working array without
        /// storing them; saving is still needed.
        /// </summary>
        private void on_reset_default_quetion(object sender, RoutedEventArgs e)
        {
            var module_window = new IMessageWindow(leftbutton_visibility: false, mininumButtonVisibility: false)
            {
                Owner = Window.GetWindow(this),
                Width = 370,
                Height = 170,
            };
            SchemeTipImageQuestion content = new SchemeTipImageQuestion("您要恢复默认方案吗?");
            module_window.Content = content;
            module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            module_window.Focus();
            module_window.ResizeMode = ResizeMode.NoResize;
            module_window.Loaded += (sender1, e1) =>
            {
                module_window.SetTitleContent("恢复默认方案");
                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
            };

            bool? res_t = module_window.ShowDialog();
            if (res_t.Value)
            {
                // All custom boards share the custom1 defaults.
                var m_type = m_bodertype;
                if (m_type >= board_type.custom1 && m_type <= board_type.custom5)
                {
                    m_type = board_type.custom1;
                }
                // Falls back to the board's stored definitions when there are no system defaults
                // for it.
                var all_def = list_head_scheme_manager.instance.get_system_items_defs(m_type);
                if (all_def == null)
                {
                    all_def = list_head_scheme_manager.instance.get_items_defs(m_bodertype);
                }
                if (all_def != null)
                {
                    new_array = all_def.ToArray();
                    reset_selected_panel();
                    reset_un_selected_panel();
                    if (this.Iwencai_input != null)
                    {
                        this.Iwencai_input.selected_array = new_array;
                    }
                }
                // Set on every confirmed reset, even when no definitions were found.
                is_modifyed = true;
                module_window.Close();
            }
            // The usage action is sent whether or not the user confirmed.
            WeldalioBratenor.Current.SendActionInPage(
                        BratenorInputDevice.Mouse,
                        BratenorUserInput.None,
                        BratenorBurying.None,
                        new string[] { "恢复默认", "表头项" });
        }

        /// <summary>
        /// Offers to save pending edits, then reveals the first hidden scheme button in the scheme
        /// bar. It makes that scheme current and stores the custom1 system defaults under it right
        /// away.
        /// </summary>
        private void on_new_scheme(object sender, RoutedEventArgs e)
        {
            if (is_modifyed)
            {
                pop_save_tip();
            }
            bool find = false;
            bool is_hide = false;
            // Walks the bar's children in order; only the first collapsed CustomCloseButton
            // becomes the new scheme.
            foreach (var item in scheme_bar.Children)
            {
                if (item is CustomCloseButton custom)
                {
                    if (custom.Visibility == Visibility.Collapsed)
                    {
                        if (!find)
                        {
                            find = true;
                            var this_type = (board_type)custom.Tag;
                            m_bodertype = this_type;

                            custom.Visibility = Visibility.Visible;
                            custom.IsChecked = true;
                            
                            new_array = list_head_scheme_manager.instance.get_system_items_defs(board_type.custom1).ToArray();
                            list_head_scheme_manager.instance.insert_data(m_bodertype, new_array, true);
                            reset_selected_panel();
                            reset_un_selected_panel();
                        }
                        else
                        {
                            // A later collapsed button means a free slot is still left.
                            is_hide = true;
                        }
                    }
                }
                // A CornerRadius_button is shown only if a second hidden slot came before it in
                // the children order; otherwise it is hidden.
                if (item is CornerRadius_button)
                {
                    (item as CornerRadius_button).Visibility = is_hide ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            WeldalioBratenor.Current.SendActionInPage(
                        BratenorInputDevice.Mouse,
                        BratenorUserInput.None,
                        BratenorBurying.None,
                        new string[] { "新建方案", "表头项" });
        }

        private void SethqExpandStatus()
        {
            // The expand toggle appears only when the candidate buttons overflow the two
            // always-visible rows. Otherwise both icons are hidden.
            if (hq_buttons_count <= UnSelectedColumnCount * 2)
            {
                HqExpandImage.Visibility = Visibility.Collapsed;
                HqCollapseImage.Visibility = Visibility.Collapsed;
            }
            else
            {
                HqExpandImage.Visibility = is_hq_expand ? Visibility.Collapsed : Visibility.Visible;
                HqCollapseImage.Visibility = is_hq_expand ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The expand icons appear only when there are more than 8 candidates; otherwise both are
        /// hidden.
        /// </summary>
        private void SetCwExpandStatus()
        {
            if (cw_buttons_count <= 8)
            {
                CwExpandImage.Visibility = Visibility.Collapsed;
                CwCollapseImage.Visibility = Visibility.Collapsed;
            }
            else
            {
                CwExpandImage.Visibility = is_cw_expand ? Visibility.Collapsed : Visibility.Visible;
                CwCollapseImage.Visibility = is_cw_expand ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same rule as SetCwExpandStatus, for the third section's icons.
        /// </summary>
        private void SetSpecailStatus()
        {
            if (special_buttons_count <= 8)
            {
                ExpandImage.Visibility = Visibility.Collapsed;
                CollapseImage.Visibility = Visibility.Collapsed;
            }
            else
            {
                ExpandImage.Visibility = is_special_expand ? Visibility.Collapsed : Visibility.Visible;
                CollapseImage.Visibility = is_special_expand ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toggles one section, chosen by the header label's Tag, and resets its rows from the
        /// third on. A row keeps its height only if the section is expanded and the row is inside
        /// the section's button rows.
        /// </summary>
        private void on_expand_mouse_down(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is TextBlock)
            {
                string text = (sender as TextBlock).Tag as string;
                if (text == "行情")
                {
                    is_hq_expand = !is_hq_expand;
                    SethqExpandStatus();
                    // 15 buttons give 15 / 6 + 1 = 3, so of rows 2 and up only row 2 is shown.
                    int hq_all_row_count = Math.Max((hq_buttons_count / UnSelectedColumnCount) + 1, 2);
                    for (int i = 2; i < hq_section_row_count; i++)
                    {
                        unSelected_grid.RowDefinitions[i].Height = (is_hq_expand == true && i < hq_all_row_count) ? new GridLength(unselected_button_height) : new GridLength(0);
                    }

                    // A usage action is sent on expanding only, not on collapsing.
                    if (is_hq_expand == true) {
                        WeldalioBratenor.Current.SendActionInPage(
                        BratenorInputDevice.Mouse,
                        BratenorUserInput.None,
                        BratenorBurying.None,
                        new string[] { "展开", "基础行情", "表头项" });
                    }
                }

                if (text == "财务")
                {
                    is_cw_expand = !is_cw_expand;
                    SetCwExpandStatus();
                    int cw_all_row_count = Math.Max((cw_buttons_count / UnSelectedColumnCount) + 1, 2);
                    for (int i = hq_section_row_count + 2; i < hq_section_row_count + cw_section_row_count; i++)
                    {
                        unSelected_grid.RowDefinitions[i].Height = (is_cw_expand == true && i < hq_section_row_count + cw_all_row_count) ? new GridLength(unselected_button_height) : new GridLength(0);
                    }

                    if (is_cw_expand == true) {
                        WeldalioBratenor.Current.SendActionInPage(
                        BratenorInputDevice.Mouse,
                        BratenorUserInput.None,
                        BratenorBurying.None,
                        new string[] { "展开", "财务数据", "表头项" });
                    }
                }

                if (text == "精选")
                {
                    is_special_expand = !is_special_expand;
                    SetSpecailStatus();
                    // The third section is toggled the same way, offset past the other two
                    // sections, and sends no usage action.
                    int special_all_row_count = Math.Max((special_buttons_count / UnSelectedColumnCount) + 1, 2);
                    for (int i = hq_section_row_count + cw_section_row_count + 2; i < hq_section_row_count + cw_section_row_count + special_section_row_count; i++)
                    {
                        unSelected_grid.RowDefinitions[i].Height = (is_special_expand == true && i < hq_section_row_count + cw_section_row_count + special_all_row_count) ? new GridLength(unselected_button_height) : new GridLength(0);
                    }
                }
            }
        }

        /// <summary>
        /// Removes a chosen column when the close part of its button is hit. A Border counts only
        /// when named "radioButtonBorder"; any other hit, such as the text, does nothing here.
        /// </summary>
        private void on_selected_button_mouse_down(object sender, MouseButtonEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            var button_contnet = selected_grid.InputHitTest(e.GetPosition(selected_grid)) as DependencyObject;
            if (button_contnet == null)
            {
                return;
            }
            if (button_contnet is Border && (button_contnet as Border).Name != "radioButtonBorder")
            {
                return;
            }
            else if (button_contnet is Path || button_contnet is Border)
            {
                // Walks up from the hit element to the CustomCloseButton that owns it.
                var button = Helpers.get_nearest_parent_with_type<CustomCloseButton>(button_contnet);
                if (button != null)
                {
                    RelatedQuotationDefinition[] all_array = new_array == null ?
                        _target.get_real_array() : new_array;
                    int index = Array.IndexOf(all_array, button.Tag as RelatedQuotationDefinition);
                    if (index >= 0)
                    {
                        int new_len = all_array.Length - 1;
                        RelatedQuotationDefinition[] new_arr = new RelatedQuotationDefinition[new_len];
                        int copy_index = 0;
                        foreach (var item in all_array)
                        {
                            if (item != button.Tag)
                            {
                                // The bound check stops a write past the end of the shorter array
                                // if the item is missing from it.
                                if (copy_index < new_len)
                                {
                                    new_arr[copy_index] = item;
                                }
                                copy_index++;
                            }
                        }

                        new_array = new_arr;
                        is_modifyed = true;
                        set_avtive_button(-1, -1, null);
                        reset_selected_panel();
                        reset_un_selected_panel();
                        // The wencai panel's list is refreshed only when the removed column came
                        // from it, i.e. it has itext.
                        if (button.Tag is RelatedQuotationDefinition && !string.IsNullOrEmpty(((RelatedQuotationDefinition)button.Tag).itext))
                        {
                            this.Iwencai_input.selected_array = new_array;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Handles clicks on scheme buttons in scheme_bar. A hit on a Path or on
        /// "radioButtonBorder" deletes the scheme; any other hit switches to it. Borders with other
        /// names than these two are ignored.
        /// </summary>
        void on_change_scheme_button_mouse_down(object sender, MouseButtonEventArgs e)
        {
            if (sender == null || scheme_bar == null)
            {
                return;
            }
            var button_contnet = scheme_bar.InputHitTest(e.GetPosition(scheme_bar));
            if (button_contnet == null)
            {
                return;
            }

            DependencyObject subject = button_contnet as DependencyObject;
            if (subject == null)
            {
                return;
            }
            if (subject is Border)
            {
                var border = subject as Border;
                if (border.Name != "radioButtonBorder" && border.Name != "main_ButtonBorder")
                {
                    return;
                }
            }
            if (subject is Path || (subject is Border && (subject as Border).Name != "main_ButtonBorder"))
            {
                var btn = Helpers.get_nearest_parent_with_type<CustomCloseButton>(subject);
                if (btn != null)
                {
                    // The scheme button's Tag holds its board_type.
                    var type = (board_type)btn.Tag;
                    if (list_head_scheme_manager.instance.IsUsed(type))
                    {
                        MessageBox.Show("不能删除应用中的方案", "提示");
                        e.Handled = true;
                        return;
                    }
                    var module_window = new IMessageWindow(leftbutton_visibility: false, mininumButtonVisibility: false)
                    {
                        Owner = IMessageWindow.GetParentWindow(this),
                        Width = 370,
                        Height = 170,
                    };

                    SchemeTipQuestion content = new SchemeTipQuestion("确定删除当前方案?");
                    module_window.Content = content;
                    module_window.ResizeMode = ResizeMode.NoResize;
                    module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    module_window.Focus();
                    module_window.Loaded += (sender1, e1) =>
                    {
                        if (module_window.CaptionBar == null)
                        {
                            return;
                        }
                        module_window.SetTitleContent("提示");

                        module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                        module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                    };

                    // Cancelling leaves everything unchanged.
                    bool? res_t = module_window.ShowDialog();
                    if (res_t.Value)
                    {
                        list_head_scheme_manager.instance.remove_data(type, true);
                    }
                    else
                    {
                        return;
                    }
                    is_modifyed = false;
                    // The deleted scheme's button is hidden, not removed, so on_new_scheme can
                    // reuse it.
                    btn.Visibility = Visibility.Collapsed;
                    var res = btn.IsChecked;
                    var res_x = true;
                    // The test passes only when IsChecked is true; false and null both fail it.
                    if (res == res_x ? res.HasValue : false)
                    {
                        var all_scheme = list_head_scheme_manager.instance.favorite_type;
                        // Scheme buttons are expected at the front of scheme_bar in board order:
                        // favorite_type custom3 gives child index 2.
                        int index = (int)all_scheme - (int)board_type.custom1;
                        // An index past the bar's children stops the switch; the removal has
                        // already happened.
                        if (index >= scheme_bar.Children.Count)
                        {
                            return;
                        }

                        (scheme_bar.Children[index] as CustomCloseButton).IsChecked = true;
                        m_bodertype = all_scheme;
                        new_array = list_head_scheme_manager.instance.get_items_defs(all_scheme).ToArray();
                        is_modifyed = false;
                        reset_selected_panel();
                        reset_un_selected_panel();
                        if (this.Iwencai_input != null)
                        {
                            this.Iwencai_input.selected_array = new_array;
                        }
                    }
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                var btn = Helpers.get_nearest_parent_with_type<CustomCloseButton>(subject);
                if (btn != null)
                {
                    var res = btn.IsChecked;
                    var res_x = false;
                    // The switch goes ahead only when IsChecked is false; an already checked
                    // button, or null, does nothing.
                    if (res == res_x ? res.HasValue : false)
                    {
                        // Pending edits are offered for saving before m_bodertype changes.
                        if (is_modifyed)
                        {
                            pop_save_tip();
                            reset_scheme_bar();
                        }
                        var type = (board_type)btn.Tag;
                        m_bodertype = type;
                        btn.IsChecked = true;
                        try
                        {
                            var v = list_head_scheme_manager.instance.get_items_defs(type);
                            new_array = v.ToArray();
                        }
                        catch (Exception ex)
                        {
                            new_array = list_head_scheme_manager.instance.get_items_defs(board_type.custom1).ToArray();
                        }
                        reset_selected_panel();
                        reset_un_selected_panel();
                        if (this.Iwencai_input != null)
                        {
                            this.Iwencai_input.selected_array = new_array;
                        }
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Appends the candidate's definition to the end of the chosen list if it is not there yet,
        /// then redraws both grids. The button vanishes from the candidates and appears as the last
        /// chosen column.
        /// </summary>
        private void on_un_selected_click(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is Button)
            {
                var button = sender as Button;
                RelatedQuotationDefinition[] all_array = new_array == null ?
                    _target.get_real_array() : new_array;

                RelatedQuotationDefinition def = button.Tag as RelatedQuotationDefinition;
                int index = Array.IndexOf(all_array, def);
                if (index < 0)
                {
                    // Copies into an array one longer and puts the new definition last.
                    RelatedQuotationDefinition[] new_arr = new RelatedQuotationDefinition[all_array.Length + 1];
                    all_array.CopyTo(new_arr, 0);
                    new_arr[new_arr.Length - 1] = def;
                    new_array = new_arr;
                    is_modifyed = true;
                    set_avtive_button(-1, -1, null);
                    reset_selected_panel();
                    reset_un_selected_panel();
                }
            }
        }

        /// <summary>
        /// Hides the checked scheme button if its board has no stored definitions.
        /// </summary>
        private void reset_scheme_bar()
        {
            foreach (var item in scheme_bar.Children)
            {
                if (item is CustomCloseButton)
                {
                    var res = (item as CustomCloseButton).IsChecked;    //item is CustomCloseButton收藏方案保留
                    var res_x = true;
                    if (res == res_x ? res.HasValue : false)
                    {
                        var t = (board_type)(item as CustomCloseButton).Tag;
                        if (list_head_scheme_manager.instance.get_items_defs(t) == null)
                        {
                            (item as CustomCloseButton).Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves and closes the host window. A rebuild deferred to recreate_timer still runs on its
        /// tick after the window has closed.
        /// </summary>
        private void on_save_scheme(object sender, RoutedEventArgs e)
        {
            save_scheme();
            var module_window = IMessageWindow.GetParentWindow(sender as DependencyObject);
            module_window.Close();
            if (module_window.Owner != null)
            {
                module_window.Owner.Activate();
            }
        }

        /// <summary>
        /// Offers to save pending edits, then closes the host window and activates its owner.
        /// </summary>
        private void on_leave_scheme(object sender, RoutedEventArgs e)
        {
            if (is_modifyed)
            {
                pop_save_tip();
            }
            var module_window = IMessageWindow.GetParentWindow(sender as DependencyObject);
            module_window.Close();
            if (module_window.Owner != null)
            {
                module_window.Owner.Activate();
            }
        }

        /// <summary>
        /// Callback from the wencai panel. It adds or removes a column depending on which glyph the
        /// clicked button shows, then swaps the button's add and delete glyph resources.
        /// </summary>
        private void on_add_iwenci_data(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // Only the last Path in the button's visual tree is checked.
            var pathes = Helpers.find_visual_children<Path>(button);
            Path path = null;
            foreach (var item in pathes)
            {
                path = item;
            }
            bool isAdd = false;
            // Adds when that last path is named "add" and visible, or when it has another name and
            // is collapsed; otherwise removes.
            if (path.Name == "add")
            {
                if (path.IsVisible)
                {
                    isAdd = true;
                }
            }
            else
            {
                if (path.Visibility == Visibility.Collapsed)
                {
                    isAdd = true;
                }
            }

            if (isAdd)
            {
                button = sender as Button;
                button.Resources["bool_is_add_parth_visibility"] = Visibility.Collapsed;
                button.Resources["bool_is_delete_parth_visibility"] = Visibility.Visible;

                RelatedQuotationDefinition[] all_array = new_array == null ?
                    _target.get_real_array() : new_array;
                // A Tag that is already a definition is added by reference and the method returns.
                if (button.Tag is RelatedQuotationDefinition)
                {
                    RelatedQuotationDefinition def = button.Tag as RelatedQuotationDefinition;

                    int index = Array.IndexOf(all_array, def);
                    if (index < 0)
                    {
                        RelatedQuotationDefinition[] new_arr = new RelatedQuotationDefinition[all_array.Length + 1];
                        all_array.CopyTo(new_arr, 0);
                        new_arr[new_arr.Length - 1] = def;
                        new_array = new_arr;
                        Iwencai_input._selected_array = new_array;
                        is_modifyed = true;
                        set_avtive_button(-1, -1, null);
                        reset_selected_panel();
                        reset_un_selected_panel();
                    }
                    return;
                }

                // Otherwise the Tag is an IwencaiField, and it gets an ID first if it has none.
                var iwencai_field = button.Tag as IwencaiField;
                if (iwencai_field.IwcId <= 0)
                {
                    iwencai_field.IwcId = IwencaiIdManager.CreateId();
                }
                string new_display_name = iwencai_field.DisplayName;
                // Names of seven characters or more open a dialog so the user can shorten them; OK
                // stores the typed text as the field's DisplayName.
                if (new_display_name.Length >= 7)
                {
                    var dlg_window = new IMessageWindow(leftbutton_visibility: false, mininumButtonVisibility: false)
                    {
                        Owner = IMessageWindow.GetParentWindow(this),
                        Width = 370,
                        Height = 170,
                    };

                    modify_Iwencai_name_dialog content = new modify_Iwencai_name_dialog(new_display_name, "表头");
                    dlg_window.Content = content;
                    dlg_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dlg_window.ResizeMode = ResizeMode.NoResize;
                    dlg_window.Focus();

                    dlg_window.Loaded += (sender1, e1) =>
                    {
                        dlg_window.SetTitleContent("提示");

                        dlg_window.MaximizeButton.Visibility = Visibility.Collapsed;
                        dlg_window.MinimizeButton.Visibility = Visibility.Collapsed;
                    };

                    bool? res = dlg_window.ShowDialog();
                    if (res.Value)
                    {
                        new_display_name = content.input_box.Text;
                        iwencai_field.DisplayName = new_display_name;
                    }
                }

                // New wencai columns are 80 wide, unlike the 100 used for entries loaded from
                // JSON.
                var iwencai_def = new RelatedQuotationDefinition(
                    new_display_name, 0, FieldValueColor.DarkBrown, default(FieldValueFormat), 80)
                {
                    itext = iwencai_field.ui_text,
                    related_obj = iwencai_field
                };

                // Array.IndexOf uses Equals, so this freshly built definition matches an existing
                // entry only if RelatedQuotationDefinition's Equals treats the two as equal.
                int index_ = Array.IndexOf(all_array, iwencai_def);
                if (index_ < 0)
                {
                    RelatedQuotationDefinition[] new_arr = new RelatedQuotationDefinition[all_array.Length + 1];
                    all_array.CopyTo(new_arr, 0);
                    new_arr[new_arr.Length - 1] = iwencai_def;
                    new_array = new_arr;
                    Iwencai_input._selected_array = new_array;
                    is_modifyed = true;
                    set_avtive_button(-1, -1, null);
                    reset_selected_panel();
                    reset_un_selected_panel();
                }
               
            }
            else
            {
                button = sender as Button;
                button.Resources["bool_is_add_parth_visibility"] = Visibility.Visible;
                button.Resources["bool_is_delete_parth_visibility"] = Visibility.Collapsed;

                RelatedQuotationDefinition[] all_array = new_array == null ?
                    _target.get_real_array() : new_array;
                // Removal of a definition Tag: every item not equal to it is copied into an array
                // one shorter.
                if (button.Tag is RelatedQuotationDefinition)
                {
                    RelatedQuotationDefinition def_ = button.Tag as RelatedQuotationDefinition;

                    int index__ = Array.IndexOf(all_array, def_);
                    if (index__ >= 0)
                    {
                        RelatedQuotationDefinition[] new_arr = new RelatedQuotationDefinition[all_array.Length - 1];
                        var i = 0;
                        foreach (var item in all_array)
                        {
                            if (!def_.Equals(item))
                            {
                                new_arr[i] = item;
                                i++;
                            }
                        }
                        is_modifyed = true;

                        new_array = new_arr;
                        Iwencai_input._selected_array = new_array;
                        set_avtive_button(-1, -1, null);
                        reset_selected_panel();
                        reset_un_selected_panel();
                    }
                    return;
                }

                var iwencai_field = button.Tag as IwencaiField;
                // A probe with an empty name but the same itext and related_obj is built; items
                // are removed where the probe's Equals matches them.
                var pp_de = new RelatedQuotationDefinition(
                    "", 0, FieldValueColor.DarkBrown, default(FieldValueFormat), 100)
                {
                    itext = iwencai_field.ui_text,
                    related_obj = iwencai_field
                };

                int index = Array.IndexOf(all_array, pp_de);
                if (index >= 0)
                {
                    RelatedQuotationDefinition[] new_arr = new RelatedQuotationDefinition[all_array.Length - 1];
                    var i = 0;
                    foreach (var item in all_array)
                    {
                        if (!pp_de.Equals(item))
                        {
                            new_arr[i] = item;
                            i++;
                        }
                    }
                    is_modifyed = true;

                    new_array = new_arr;
                    Iwencai_input._selected_array = new_array;
                    set_avtive_button(-1, -1, null);
                    reset_selected_panel();
                    reset_un_selected_panel();
                }
            }
        }
        /// <summary>
        /// Drags the host window with the left mouse button. DragMove is called only while the left
        /// button is still pressed, which WPF requires.
        /// </summary>
        private void on_mouse_drag(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left &&
               Mouse.LeftButton == MouseButtonState.Pressed)
            {
                var module_window = IMessageWindow.GetParentWindow(this);
                if (module_window != null)
                {
                    module_window.DragMove();
                }
            }
        }
    }
}
