/*
 * Builds the WPF editor in which a user picks, orders, renames and removes the column headers of a
 * SecurityGridWidget, then saves them as a scheme through list_head_scheme_manager. Edits work on
 * new_array, a working copy that is null until the first change; until then every reader falls
 * back to the target's get_real_array. Each add, remove or move replaces new_array, sets
 * is_modifyed and rebuilds the selected panel, and adds and removes also rebuild the candidate
 * panel. The upper grid shows the selected headers seven per row. The lower grid lists candidates
 * in market, financial and special sections, six per row, with collapsible rows, and
 * WencaiInputNewModule supplies query-based fields. Saving stores the array for m_bodertype and
 * then either rebuilds the target's columns or notifies the manager, and switching schemes or
 * closing with pending edits first asks whether to save.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Threading;


namespace Module.SecurityGrid
{
    /// <summary>
    /// Must be constructed with a non-null target, because init_module reads the target's board
    /// type and current columns before any other member runs.
    /// </summary>
    public class custom_list_head_set_module : UserControl
    {
        /// <summary>
        /// Drag-and-drop behaviour attached in the constructor once all child controls exist, and
        /// detached by ReleaseControl.
        /// </summary>
        custom_list_head_drag_drop_behavior handler;
        /// <summary>
        /// Created on the first save that targets the board the grid is showing, and restarted on
        /// later saves. Its Tick runs CreateColumns, which stops it again.
        /// </summary>
        DispatcherTimer recreate_timer;
        /// <summary>
        /// Delays dropping the _target reference until five seconds after ReleaseControl.
        /// </summary>
        DispatcherTimer release_timer;
        Dictionary<board_type, board_type> BoardTypeChange = new Dictionary<board_type, board_type>();
        WeldalioIcon shared_image;
        /// <summary>
        /// Context menu behind the three-dot button, built on first opening. remove_menu is a field
        /// so that its IsEnabled can be refreshed on every opening.
        /// </summary>
        ContextMenu more_menu;
        Button more_button = new Button { Height = 22, Margin = new Thickness(10, 0, 0, 0) };
        MenuItem remove_menu = new MenuItem { Header = "删除方案" };
        /// <summary>
        /// Scheme selector, created only for board types 32 to 36. on_rename_scheme and
        /// on_remove_scheme use it, and they are reachable only through the more button, which
        /// exists only in that range.
        /// </summary>
        head_scheme_selected_control scheme_selected;
        /// <summary>
        /// Headers per row in the selected panel. A drop slot at (row, col) maps to array position
        /// row * ColumnCount + col.
        /// </summary>
        int ColumnCount = 7;
        /// <summary>
        /// Candidate buttons per row. Column 0 of unSelected_grid holds the section labels, so
        /// buttons occupy columns 1 to 6.
        /// </summary>
        readonly int UnSelectedColumnCount = 6;
        /// <summary>
        /// Latest special candidates from on_special_reply. reset_un_selected_panel redraws them,
        /// and clicking one removes it from this list.
        /// </summary>
        List<RelatedQuotationDefinition> SpecailReplyList;
        /// <summary>
        /// Expand and collapse icons of the three sections. At most one icon of each pair shows,
        /// and neither shows when the section has too few buttons.
        /// </summary>
        WeldalioIcon HqExpandImage, HqCollapseImage, CwExpandImage, CwCollapseImage, ExpandImage, CollapseImage;
        /// <summary>
        /// Selected-header button whose shared context menu is open. on_def_menu_opening sets it,
        /// and the rename and delete handlers read it.
        /// </summary>
        CustomCloseButton def_menu_targe = null;
        /// <summary>
        /// One context menu shared by every removable selected button, so the handlers learn their
        /// target from def_menu_targe.
        /// </summary>
        ContextMenu ColumnDefMenu = null;
        MenuItem def_rename_item = new MenuItem();
        /// <summary>
        /// Outer layout with six rows: scheme bar, title tip, selected headers, candidate label,
        /// candidate area plus query picker, and the save row.
        /// </summary>
        Grid grid = new Grid();
        /// <summary>
        /// Holds the selected headers. It sits inside a 164-pixel scroll viewer, so long schemes
        /// scroll instead of growing the window.
        /// </summary>
        Grid selected_grid = new Grid();
        /// <summary>
        /// Holds all candidate sections stacked vertically. Its row count is the sum of the three
        /// section row counts.
        /// </summary>
        Grid unSelected_grid = new Grid();
        DockPanel scheme_bar = new DockPanel();
        /// <summary>
        /// Row counts of the candidate sections. The market section starts at row 0, the financial
        /// one at hq_section_row_count, and the special one after both. Only the first two rows of
        /// each section keep their height while it is collapsed.
        /// </summary>
        int hq_section_row_count = 2;
        int cw_section_row_count = 2;
        int special_section_row_count = 2;
        /// <summary>
        /// Buttons actually drawn per section, which can be fewer than the definitions because
        /// selected items are skipped. These counts decide whether the toggle icons show and how
        /// many rows expanding opens.
        /// </summary>
        int hq_buttons_count = 2;
        int cw_buttons_count = 2;
        int special_buttons_count = 2;

        /// <summary>
        /// Row height in pixels for the selected and candidate grids.
        /// </summary>
        const double unselected_button_height = 38;
        /// <summary>
        /// is_modifyed marks unsaved edits. The expand flags are fields, so an open section stays
        /// open across panel rebuilds.
        /// </summary>
        bool is_modifyed = false, is_hq_expand = false, is_cw_expand = false, is_special_expand = false;
        /// <summary>
        /// Working copy of the selected headers. Null means no edit has happened, and readers then
        /// use _target.get_real_array() instead.
        /// </summary>
        RelatedQuotationDefinition[] new_array = null;


        /// <summary>
        /// Grid slot where a dragged header will land. -1 means no slot, so init_selected_panel
        /// leaves no gap.
        /// </summary>
        int blank_row = -1;
        int blank_col = -1;
        board_type _bodertype;
        /// <summary>
        /// The selected button being moved. init_selected_panel leaves it out of the layout while
        /// it is set.
        /// </summary>
        CustomCloseButton active_button;
        /// <summary>
        /// The "已保存" note in the save row. It starts transparent and is flashed by
        /// do_securitygrid_recreate.
        /// </summary>
        TextBlock save_text_tip = new TextBlock();
        /// <summary>
        /// Grid whose columns are being edited. ReleaseControl clears it after a five-second delay.
        /// </summary>
        SecurityGridWidget _target = null;
        /// <summary>
        /// Query-based field picker created in init_set_panel. After edits that touch its items,
        /// its selected_array is set to the new working array.
        /// </summary>
        WencaiInputNewModule Iwencai_input;

        /// <summary>
        /// Stores the target and copies its board type before init_module, which reads both. The
        /// drag behaviour is attached only after the whole layout is built.
        /// </summary>
        public custom_list_head_set_module(SecurityGridWidget target)
        {
            this._target = target;
            this.m_bodertype = this._target.m_board_type;
            init_module();
            handler = new custom_list_head_drag_drop_behavior();
            handler.Attach(this);

        }
        /// <summary>
        /// Detaches drag handling at once but keeps the target reference for five more seconds. The
        /// timer runs at Send priority, clears the reference and stops itself on its first tick.
        /// </summary>
        public void ReleaseControl()
        {
            if (handler != null)
            {
                handler.Detach();
            }
            release_timer = new DispatcherTimer(DispatcherPriority.Send);
            release_timer.Interval = new TimeSpan(0, 0, 0, 5);
            release_timer.Tick += (object sender, EventArgs e) =>
            {
                this._target = null;
                release_timer.Stop();
                release_timer = null;
            };
            release_timer.Start();
        }
        /// <summary>
        /// Rebuilds the selected panel from the working array and from the current drag slot and
        /// dragged button.
        /// </summary>
        public void reset_selected_panel()
        {
            this.selected_grid.Children.Clear();
            this.init_selected_panel();
        }

        /// <summary>
        /// Clears and redraws every candidate section. init_module does not call addSpecailTip, so
        /// the special label appears from the first reset on, and special buttons come back from
        /// SpecailReplyList.
        /// </summary>
        void reset_un_selected_panel()
        {
            unSelected_grid.Children.Clear();


            init_unselect_panel();
            addSpecailTip();
            if (SpecailReplyList != null)
            {
                set_specail_panel(SpecailReplyList.ToArray());
            }
        }
        /// <summary>
        /// Records the drop slot and the dragged button. Every edit passes (-1, -1, null) before
        /// rebuilding, which clears the drag state so no gap or hidden button remains.
        /// </summary>
        public void set_avtive_button(int col, int row, CustomCloseButton button)
        {
            blank_col = col;
            blank_row = row;
            active_button = button;
        }
        /// <summary>
        /// Moves the dragged header to the recorded slot. Every other entry is copied in order,
        /// skipping index newpos so it stays free, and the dragged item is then written there.
        /// Example: [A, B, C, D] with C dropped on slot 1 gives A at 0, B at 2, D at 3 and C at 1,
        /// so the result is [A, C, B, D].
        /// </summary>
        public void insert_active_button()
        {
            // An empty array has nothing to reorder, so the method returns before any index is
            // computed.
            RelatedQuotationDefinition[] data = new_array != null ? new_array : _target.get_real_array();
            int data_len = data.Length;
            if (data_len <= 0)
                return;
            RelatedQuotationDefinition[] _new_array = new RelatedQuotationDefinition[data_len];

            int oldpos = 0;
            int newpos = blank_row * this.ColumnCount + blank_col;
            // The selected panel never draws a leading entry with id 0 named "排序", so a grid slot
            // maps to the array index one higher when that entry is present. For example, slot 0
            // then means index 1.
            if (data.Length != 0 && data[0].id == 0 && data[0].name == "排序")
                newpos++;

            // A slot outside the array leaves the order unchanged, and this includes the cleared
            // state: (-1, -1) gives -8, or -7 with the leading entry.
            if ((newpos < 0) || (newpos >= data_len))
                return;
            // An exception during the copy is swallowed before new_array is assigned, so the
            // previous order and drag state remain.
            try
            {

                foreach (RelatedQuotationDefinition quotation in data)
                {
                    // The dragged item is left out of the copy here and written into the reserved
                    // slot after the loop.
                    if (quotation != active_button.Tag)
                    {
                        // When the write position reaches the reserved slot, it steps over the
                        // slot and stores the entry one place later.
                        if (oldpos == newpos)
                        {
                            ++oldpos;
                            _new_array[oldpos] = quotation;
                            ++oldpos;
                        }
                        else
                        {
                            _new_array[oldpos] = quotation;
                            ++oldpos;
                        }

                    }

                }
                // Only the selected panel is rebuilt, because a move does not change which items
                // are candidates.
                is_modifyed = true;
                _new_array[newpos] = active_button.Tag as RelatedQuotationDefinition;
                new_array = _new_array;
                set_avtive_button(-1, -1, null);
                reset_selected_panel();

            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Ignores its argument and always returns the two-decimal format.
        /// </summary>
        FieldValueFormat get_format(string field_type_parse)
        {
            return FieldValueFormat.DECIMAL_2;
        }
        /// <summary>
        /// True while there are edits that no save, scheme deletion or answered save prompt has
        /// cleared.
        /// </summary>
        public bool is_scheme_modify()
        {
            return is_modifyed;
        }
        /// <summary>
        /// Asks in a modal window whether to save pending edits, and saves on yes. The flag is
        /// cleared on either answer, so after no the edits stay in new_array but no longer count as
        /// pending.
        /// </summary>
        void pop_save_tip()
        {
            WeldalioWindow module_window = new WeldalioWindow(false, false);
            module_window.Title = "提示";
            module_window.Owner = Window.GetWindow(this);
            module_window.Width = 370;
            module_window.Height = 170;
            SchemeTipImageQuestion tip = new SchemeTipImageQuestion("您已对当前方案进行修改,\n是否保存编辑？");
            module_window.Content = tip;
            module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            module_window.ResizeMode = ResizeMode.NoResize;
            module_window.Focus();
            module_window.Loaded += (sender1, e1) =>
            {
                module_window.SetTitleContent("提示");
                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
            };
            if (module_window.ShowDialog().Value)
            {
                save_scheme();
            }
            // Reactivates the editor's window after the modal prompt closes.
            if (module_window.Owner != null)
            {
                module_window.Owner.Activate();
            }
            is_modifyed = false;
        }
        /// <summary>
        /// Stores the working array only when one exists and it is modified, and clears the flag
        /// first. Board types 32 to 36 go through insert_data_and_clound_data, and other types use
        /// insert_data. In every stored case the columns are then rebuilt, either at once or
        /// through the timer.
        /// </summary>
        public void save_scheme()
        {
            bool insert_old_name = false;
            if ((new_array != null) && is_modifyed)
            {
                is_modifyed = false;
                if ((int)m_bodertype >= 32 && (int)m_bodertype <= 36)
                {
                    list_head_scheme_manager.instance.insert_data_and_clound_data(m_bodertype, this.new_array);
                    // When the target shows this board, the rebuild waits 400 ms and CreateColumns
                    // takes the definitions the manager then holds. The return leaves all
                    // remaining work to the timer.
                    if (this._target.m_board_type == m_bodertype)
                    {
                        // The timer and its Tick subscription are created once, so repeated saves
                        // restart the same timer instead of stacking handlers.
                        if (recreate_timer == null)
                        {
                            recreate_timer = new DispatcherTimer(DispatcherPriority.Send);
                            recreate_timer.Interval = new TimeSpan(0, 0, 0, 0, 400);
                            recreate_timer.Tick += CreateColumns;
                        }
                        recreate_timer.Start();
                        return;
                    }
                    else
                    {
                        // For a board the target is not showing, the working array is reloaded
                        // from the manager at once before the rebuild.
                        new_array = list_head_scheme_manager.instance.get_items_defs(m_bodertype).ToArray();
                    }
                }
                else
                {
                    list_head_scheme_manager.instance.insert_data(m_bodertype, this.new_array, true);
                }
                do_securitygrid_recreate();
                return;
            }
            if (insert_old_name)
            {
                if ((int)m_bodertype >= 32 && (int)m_bodertype <= 36)
                {
                    list_head_scheme_manager.instance.Update_table_name(m_bodertype);
                }
            }
        }
        /// <summary>
        /// Timer tick: reloads the scheme for m_bodertype from the manager, rebuilds the columns
        /// and stops the timer, so it fires once per save.
        /// </summary>
        void CreateColumns(object o, EventArgs e)
        {
            this.new_array = list_head_scheme_manager.instance.get_items_defs(m_bodertype).ToArray();
            do_securitygrid_recreate();
            recreate_timer?.Stop();
        }
        /// <summary>
        /// Pushes the saved scheme to its consumers and flashes the saved note. The note's gray
        /// brush starts fading after 1.5 s and is transparent 1 s later.
        /// </summary>
        void do_securitygrid_recreate()
        {
            SolidColorBrush brush = new SolidColorBrush(Colors.Gray);
            ColorAnimation color_animation = new ColorAnimation
            {
                From = Colors.Gray,
                To = Colors.Transparent,
                Duration = new Duration(TimeSpan.FromMilliseconds(1000)),
                BeginTime = TimeSpan.FromMilliseconds(1500)
            };
            brush.BeginAnimation(SolidColorBrush.ColorProperty, color_animation);
            save_text_tip.Foreground = brush;
            // When the target shows this board, it is flagged to recalculate its request list,
            // given the new columns directly and asked for fresh data. Otherwise the manager is
            // told that this board's columns changed.
            if (this._target.m_board_type == m_bodertype)
            {
                this._target.is_need_calc_request_list = true;
                this._target.is_head_modifed = false;
                this._target.re_create_colums(m_bodertype, new_array);
                this._target.request_securites();
            }
            else
            {
                list_head_scheme_manager.instance.NofityGridChanged(m_bodertype);
            }

            // These two board types are notified through the manager as well, also when the target
            // already received the columns directly.
            if (m_bodertype == board_type.trust_real_time || m_bodertype == board_type.information_today)
            {
                list_head_scheme_manager.instance.NofityGridChanged(m_bodertype);
            }


            //send outer securitygrid column count
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.left_click, BratenorBurying.unSpecified, new string[] { "项数", this.new_array.Length.ToString(), "表头项" });
        }
        /// <summary>
        /// Places the save and close buttons in row 5, column 1, both right aligned. The 92-pixel
        /// right margin on save keeps it to the left of close, and the saved note sits in column 0
        /// of the same row.
        /// </summary>
        void init_accept_button()
        {
            OkButton b_accept = new OkButton();
            b_accept.Margin = new Thickness(70, 0, 92, 0);
            b_accept.Content = "保存";
            b_accept.IsDefault = false;
            // Save stores and closes. Close offers to save pending edits first and then closes.
            b_accept.Click += on_save_scheme;
            b_accept.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            b_accept.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            b_accept.SetBackgroundKey("Brush.HighLight");
            grid.Children.Add(b_accept);
            Grid.SetRow(b_accept, 5);
            Grid.SetColumn(b_accept, 1);
            DialogButton b_cancel = new DialogButton();
            b_cancel.Content = "关闭";
            b_cancel.Margin = new Thickness(6, 0, 0, 0);
            b_cancel.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            b_cancel.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            b_cancel.Click += on_leave_scheme;
            grid.Children.Add(b_cancel);
            Grid.SetRow(b_cancel, 5);
            Grid.SetColumn(b_cancel, 1);
            //save text _tip
            save_text_tip.Text = "已保存";
            save_text_tip.Foreground = Brushes.Transparent;
            save_text_tip.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            save_text_tip.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            grid.Children.Add(save_text_tip);
            Grid.SetRow(save_text_tip, 5);
            Grid.SetColumn(save_text_tip, 0);

        }
        /// <summary>
        /// Builds the layout in a fixed order: the outer grid's rows, the selected area, the
        /// candidate area, then the panels. Section row counts must be computed and the candidate
        /// rows created before init_unselect_panel places buttons. init_set_panel must create
        /// Iwencai_input before its slider is subscribed.
        /// </summary>
        void init_module()
        {
            DockPanel main_content_panel = new DockPanel();
            main_content_panel.Width = 716;
            this.Content = main_content_panel;
            main_content_panel.LastChildFill = false;
            grid.Margin = new Thickness(6, 6, 6, 0);
            controls_helper.set_grid_column_row(grid, 1, 6);
            // Fixed heights for the scheme bar, title tip, candidate area and save row. The
            // selected and label rows size to their content.
            grid.RowDefinitions[0].Height = new GridLength(32);
            grid.RowDefinitions[1].Height = new GridLength(35);
            grid.RowDefinitions[2].Height = GridLength.Auto;
            grid.RowDefinitions[3].Height = GridLength.Auto;
            grid.RowDefinitions[4].Height = new GridLength(240);
            grid.RowDefinitions[5].Height = new GridLength(52);
            // One border behind rows 1 to 4 frames the selected and candidate panels together.
            Border border = new Border();
            border.BorderThickness = new Thickness(1);
            border.SetBorderBrushKey("Brush.ContainerBorder");
            border.SetBackgroundKey("Brush.DataGridHeader");
            grid.Children.Add(border);
            Grid.SetRow(border, 1);
            Grid.SetRowSpan(border, 4);

            // LastChildFill is off, so the outer grid docks at the top with its own height instead
            // of stretching.
            main_content_panel.Children.Add(grid);
            DockPanel.SetDock(grid, Dock.Top);

            //selected
            selected_grid.Margin = new Thickness(0, 0, 0, 0);
            Border selected_boder = new Border { Height = 1, BorderThickness = new Thickness(0, 0, 0, 1), Margin = new Thickness(16, 0, 16, 0) };
            // The selected headers scroll inside a fixed 164-pixel height. The separator border
            // and the label placed in the same row align to its bottom.
            ScrollViewer scroll_viewer = new ScrollViewer { Height = 164, Width = 700, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 0, 0, 6) };
            scroll_viewer.Content = this.selected_grid;
            selected_boder.SetBorderBrushKey("Brush.ContainerBorder");
            grid.Children.Add(scroll_viewer);
            Grid.SetColumnSpan(scroll_viewer, 2);
            Grid.SetRow(scroll_viewer, 2);
            grid.Children.Add(selected_boder);
            Grid.SetColumnSpan(selected_boder, 2);
            Grid.SetRow(selected_boder, 2);
            selected_boder.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            Label adapter = new Label { Height = 2, VerticalAlignment = System.Windows.VerticalAlignment.Bottom };
            grid.Children.Add(adapter);
            Grid.SetColumnSpan(adapter, 2);
            Grid.SetRow(adapter, 2);
            //un selected
            ScrollViewer unselect_scroll_viewer = new ScrollViewer();
            unselect_scroll_viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            DockPanel unselect_container = new DockPanel();
            unselect_scroll_viewer.Content = unselect_container;
            // Candidate area: a bordered scroll viewer around a dock panel that holds
            // unSelected_grid at the top of row 4.
            Border unselected_boder = new Border { Child = unselect_scroll_viewer, BorderThickness = new Thickness(1) };
            unselected_boder.SetBorderBrushKey("Brush.DataGridHeader");
            unselected_boder.Margin = new Thickness(1);
            this.unSelected_grid.VerticalAlignment = VerticalAlignment.Top;
            TextBlock unselect_tip = new TextBlock { VerticalAlignment = System.Windows.VerticalAlignment.Center, Text = "待选表头项", Padding = new Thickness(12, 6, 6, 6) };
            unselect_tip.SetForegroundKey("Brush.TextHighlight");
            grid.Children.Add(unselect_tip);
            Grid.SetRow(unselect_tip, 3);
            unSelected_grid.Margin = new Thickness(0, 40, 40, 0);
            unselect_container.Children.Add(this.unSelected_grid);
            DockPanel.SetDock(this.unSelected_grid, Dock.Top);
            grid.Children.Add(unselected_boder);
            Grid.SetRow(unselected_boder, 4);
            // Each section gets one row per six definitions plus one, and never fewer than two.
            // Example: 14 market definitions give 14 / 6 + 1 = 3 rows. The special section is
            // sized for 10 items, so 10 / 6 + 1 = 2.
            RelatedQuotationDefinition[] v = list_head_scheme_manager.instance.get_items_defs(m_bodertype, board_type.hq_unselected).ToArray();
            this.hq_section_row_count = Math.Max(v.Length / this.UnSelectedColumnCount + 1, 2);
            v = list_head_scheme_manager.instance.get_items_defs(m_bodertype, board_type.cw_unselected).ToArray();
            this.cw_section_row_count = Math.Max(v.Length / this.UnSelectedColumnCount + 1, 2);
            this.special_section_row_count = Math.Max(10 / this.UnSelectedColumnCount + 1, 2);

            // One extra column holds the section labels. Every row starts at the button height,
            // and init_hq_unselect and init_cw_unselect then collapse rows past the second of
            // their sections.
            controls_helper.set_grid_column_row(this.unSelected_grid, this.UnSelectedColumnCount + 1, this.hq_section_row_count + this.cw_section_row_count + this.special_section_row_count);
            for (int i = 0; i < this.hq_section_row_count + this.cw_section_row_count+ this.special_section_row_count; i++)
            {
                this.unSelected_grid.RowDefinitions[i].Height = new GridLength(unselected_button_height);
            }
            // The label column has a fixed width of 70, and the six button columns share the rest.
            this.unSelected_grid.ColumnDefinitions[0].Width = new GridLength(70);
            this.init_unselect_panel();
            this.init_special_unselect();
            this.init_accept_button();
            this.init_selected_panel();
            this.init_set_panel();
            // Selecting the slider's entry at index 1 hides the candidate grid, and any other
            // entry shows it.
            this.Iwencai_input.sub_panel_slider.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
            {
                WidgetLayoutSlider slider = sender as WidgetLayoutSlider;
                this.unSelected_grid.Visibility = slider.SelectedIndex == 1 ? Visibility.Collapsed : Visibility.Visible;
            };
            // Reports that the editor was shown. Types 32 to 36 report to the favourites page;
            // other types report to their page name only when board_names knows the type.
            if ((int)m_bodertype >= 32 && (int)m_bodertype <= 36)
            {
                WeldalioBratenor.Current.SendActionAnywhere(PageNames.FavouritesPage, BratenorInputDevice.Mouse, BratenorUserInput.left_click, BratenorBurying.unSpecified, new string[] { "表头项编辑页面", "show" });
            }
            else if (list_head_scheme_manager.board_names.ContainsKey(m_bodertype))
            {
                WeldalioBratenor.Current.SendActionAnywhere(list_head_scheme_manager.board_names[m_bodertype], BratenorInputDevice.Mouse, BratenorUserInput.left_click, BratenorBurying.unSpecified, new string[] { "表头项编辑页面", "show" });
            }

        }
        /// <summary>
        /// Fills the scheme bar in row 0: a scheme selector and more button for types 32 to 36
        /// only, and a restore-default button for every type. It then adds the title tip in row 1
        /// and the query picker in row 4, column 1.
        /// </summary>
        void init_set_panel()
        {
            this.scheme_bar.LastChildFill = false;
            List<RelatedQuotationDefinition> current_scheme = list_head_scheme_manager.instance.favorite_schemes;
            Grid.SetColumnSpan(this.scheme_bar, 2);
            if ((int)m_bodertype >= 32 && (int)m_bodertype <= 36)
            {
                scheme_selected = new head_scheme_selected_control(m_bodertype);
                scheme_selected.Height = 22;
                this.scheme_bar.Children.Add(scheme_selected);
                // Scheme changes made in the selector arrive at BoadTypeChanged, which offers to
                // save and then loads the chosen scheme.
                scheme_selected.BoardChanged += new BoadTypeChangedHandler(BoadTypeChanged); 
                CreateMoreButton();
            }
            this.grid.Children.Add(this.scheme_bar);
  


            // download button

            Button download_button = new Button();
            download_button.Margin = new Thickness(5, 0, 5, 0);
            download_button.Width = 84;
            download_button.Height = 22;
            download_button.Padding = new Thickness(0);
            Label download = new Label();
            download.Content = "恢复默认";
            download.Padding = new Thickness(0, 0, 0, 0);
            download.Height = 20;
            download.VerticalContentAlignment = VerticalAlignment.Top;
            WeldalioIcon shared_image_1 = new WeldalioIcon("DrawingGroup.Recover", "Brush.Text", "Brush.Text");
            DockPanel download_dockpanel = new DockPanel();
            download_dockpanel.VerticalAlignment = VerticalAlignment.Bottom;
            download_dockpanel.Height = 20;
            // Hovering the button content switches the label and icon to the highlight brush, and
            // leaving restores the plain text brush for both the fill and the hover fill.
            download_dockpanel.MouseLeave += (object s, MouseEventArgs e) =>
                {
                    download.SetForegroundKey("Brush.Text");
                    shared_image_1.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.Text");
                    shared_image_1.SetResourceReference(WeldalioIcon.IconHoverFillProperty, "Brush.Text");
                };
            download_dockpanel.MouseEnter += (object s, MouseEventArgs e) =>
                {
                    download.SetForegroundKey("Brush.ExtraHighLight");
                    shared_image_1.SetResourceReference(WeldalioIcon.IconFillProperty, "Brush.ExtraHighLight");
                    shared_image_1.SetResourceReference(WeldalioIcon.IconHoverFillProperty, "Brush.ExtraHighLight");
                };
            shared_image_1.Height = 12;
            download_dockpanel.AddChild(download, Dock.Right);
            download_dockpanel.AddChild(shared_image_1, Dock.Right);
            download_button.Content = download_dockpanel;
            shared_image_1.Padding = new Thickness(5, 0, 5, 0);
            // Restoring defaults asks for confirmation first.
            download_button.Click += this.on_reset_default_quetion;
            this.scheme_bar.Children.Add(download_button);
            DockPanel.SetDock(download_button, Dock.Right);

     
            DockPanel tip_panel = new DockPanel { Margin = new Thickness(8, 3, 0, 3), LastChildFill = false };

            TextBlock scheme_tip = new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Center, Text = "已选表头项" };
            scheme_tip.SetForegroundKey("Brush.TextHighlight");
            tip_panel.Children.Add(scheme_tip);

            scheme_tip = new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Center, Text = "(可拖动调整顺序，灰色表头项远航版暂不支持)" };
            scheme_tip.SetForegroundKey("Brush.Text");
            tip_panel.Children.Add(scheme_tip);
            this.grid.Children.Add(tip_panel);
            Grid.SetColumnSpan(tip_panel, 2);
            Grid.SetRow(tip_panel, 1);
            // 智能模块
            this.Iwencai_input = new WencaiInputNewModule(new_array != null ? new_array : _target.get_real_array(), on_add_iwenci_data, IwncaiType.table_head);
            grid.Children.Add(this.Iwencai_input);
            Grid.SetColumn(this.Iwencai_input, 1);
            Grid.SetRow(this.Iwencai_input, 4);
        }
        /// <summary>
        /// Adds the 34-pixel three-dot button, docked right, that opens the rename and delete menu.
        /// </summary>
        void CreateMoreButton()
        {
            this.more_button.Width = 34;
            this.more_button.Margin = new Thickness(0, 0, 0, 0);
            this.more_button.Content = new Label
            {
                Content = new WeldalioIcon("ThreeDot"),
                Width = 20
            };
            this.more_button.Padding = new Thickness(5, 0, 5, 0);
            this.more_button.Click += this.on_show_more_menu;
            this.scheme_bar.Children.Add(this.more_button);
            DockPanel.SetDock(this.more_button, Dock.Right);
        }
        /// <summary>
        /// Opens the scheme menu below the more button, building it on first use.
        /// </summary>
        void on_show_more_menu(object sender, RoutedEventArgs e)
        {
            if (this.more_menu == null)
            {
                this.more_menu = new System.Windows.Controls.ContextMenu();
                MenuItem rename_menu = new MenuItem { Header = "重命名方案" };
                rename_menu.Click += this.on_rename_scheme;
                // Subscribed inside the null check, so the delete handler is attached once
                // although the menu can open many times.
                remove_menu.Click += this.on_remove_scheme;
                this.more_menu.Items.Add(rename_menu);
                this.more_menu.Items.Add(remove_menu);
                this.more_menu.PlacementTarget = this.more_button;
                this.more_menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            }
            // Refreshed on every opening: deletion is disabled while the manager reports the
            // scheme as in use.
            remove_menu.IsEnabled = !list_head_scheme_manager.instance.IsUsed(m_bodertype);
            this.more_menu.IsOpen = true;
        }
        /// <summary>
        /// Leaves renaming to the selector and shows a two-second notice only when the selector
        /// reports success.
        /// </summary>
        void on_rename_scheme(object sender, RoutedEventArgs e)
        {
            if (this.scheme_selected.Rename())
            {
                ToolTimerTip.instance.SetTarget(this);
                ToolTimerTip.instance.SetTip("修改名称成功");
                ToolTimerTip.instance.ShowSeconds(2);
            }
        }
        /// <summary>
        /// Deletes the current scheme after confirmation. A scheme in use is refused with a
        /// message, and a no answer returns before anything changes. After removal, the selector is
        /// pointed at the manager's favorite_type.
        /// </summary>
        void on_remove_scheme(object sender, RoutedEventArgs e)
        {
            if (list_head_scheme_manager.instance.IsUsed(m_bodertype))
            {
                MessageBox.Show("不能删除应用中的方案", "提示");
                e.Handled = true;
                return;
            }
            WeldalioWindow module_window = new WeldalioWindow(false, false);
            module_window.Owner = Helpers.get_nearest_parent_with_type<WeldalioWindow >(this);
            module_window.Width = 320;
            module_window.Height = 160;
            SchemeTipImageQuestion tip = new SchemeTipImageQuestion("您要删除该表头方案吗?");
            module_window.Content = tip;
            module_window.ResizeMode = ResizeMode.NoResize;
            module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            module_window.Focus();
            module_window.Loaded += (sender1, e1) =>
                {
                    // The title and caption buttons are set only when the window has a caption bar
                    // once loaded.
                    if (module_window.CaptionBar == null)
                    {
                        return;
                    }
                    module_window.SetTitleContent("删除方案");
                    module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                    module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                };
            if (module_window.ShowDialog().Value)
            {
                list_head_scheme_manager.instance.remove_data(m_bodertype, true);
            }
            else
            {
                return;
            }
            // Pending edits belonged to the deleted scheme, so they are dropped.
            is_modifyed = false;
            {
                board_type current_type = list_head_scheme_manager.instance.favorite_type;
                scheme_selected.set_board_type(current_type);
                ToolTimerTip.instance.SetTarget(this);
                ToolTimerTip.instance.SetTip("删除方案成功");
                ToolTimerTip.instance.ShowSeconds(2);
            }
        }
        /// <summary>
        /// Handles the selector's change event. Pending edits are offered for saving first, and
        /// reset_scheme_bar then hides a checked scheme that has no definitions. A pre-change event
        /// stops after that step. Otherwise the new type becomes m_bodertype and its definitions
        /// replace the working array.
        /// </summary>
        void BoadTypeChanged(head_scheme_selected_change_EventArgs args)
        {
            if (is_modifyed)
            {
                pop_save_tip();
                reset_scheme_bar();
            }
            if (args.isPreChanging)
                return;
            board_type new_type = args.type;
            m_bodertype = new_type;
            try
            {
                // If loading the new type's definitions throws, the CAPITAL_FLOW definitions are
                // used instead.
                new_array = list_head_scheme_manager.instance.get_items_defs(new_type).ToArray();
            }
            catch (Exception)
            {
                new_array = list_head_scheme_manager.instance.get_items_defs(board_type.CAPITAL_FLOW).ToArray();
            }
            // Both panels are redrawn because the selected headers and therefore the candidates
            // have changed.
            reset_selected_panel();
            reset_un_selected_panel();
            if ((null != this.Iwencai_input))
            {
                this.Iwencai_input.selected_array = new_array;
            }
            // A newly created scheme gets a three-second notice.
            if (args.isNew)
            {
                ToolTimerTip.instance.SetTarget(this);
                ToolTimerTip.instance.SetTip("新建方案成功");
                ToolTimerTip.instance.ShowSeconds(3);
            }
        }
        /// <summary>
        /// Replaces the box text with the manager's unique variant of the name for this board. It
        /// writes only when the text differs, which avoids a needless text change.
        /// </summary>
        void check_textbox_name(object sender, RoutedEventArgs e)
        {
            TextBox box = sender as TextBox;
            string unique_name = list_head_scheme_manager.instance.GetCheckName(m_bodertype, box.Text);
            if (unique_name != box.Text)
            {
                box.Text = unique_name;
            }
        }
        /// <summary>
        /// Draws the market section and then the financial section. Special items are drawn
        /// separately from SpecailReplyList.
        /// </summary>
        void init_unselect_panel()
        {
            this.init_hq_unselect();
            this.init_cw_unselect();
        }
        /// <summary>
        /// Lists the market definitions that are not already in the working array as buttons, six
        /// per row from row 0 in columns 1 to 6. Membership is tested with Array.IndexOf, so it
        /// follows RelatedQuotationDefinition's equality.
        /// </summary>
        void init_hq_unselect()
        {
            RelatedQuotationDefinition[] quotations = list_head_scheme_manager.instance.get_items_defs(m_bodertype, board_type.hq_unselected).ToArray();
            RelatedQuotationDefinition[] selected = new_array != null ? new_array : _target.get_real_array();
            DockPanel line = new DockPanel();
            TextBlock text_tip = new TextBlock { Padding = new Thickness(3, 0, 3, 0) };
            text_tip.TextTrimming = TextTrimming.None;
            text_tip.VerticalAlignment = VerticalAlignment.Center;
            text_tip.Text = "行情";
            text_tip.SetFontSizeKey("FontSize.Smaller");
            text_tip.Tag = "行情";
            text_tip.SetForegroundKey("Brush.Text");
            // The label and both icons share one handler. The icons pass the label as sender, so
            // its Tag "行情" selects the section.
            text_tip.MouseDown += this.on_expand_mouse_down;
            line.Children.Add(text_tip);
            this.HqExpandImage = new WeldalioIcon("DrawingGroup.Expand") { Width = 12 };
            this.HqExpandImage.MouseDown+= (object sender, MouseButtonEventArgs e) =>
            this.on_expand_mouse_down(text_tip, e);
            line.Children.Add(this.HqExpandImage);

            this.HqCollapseImage = new WeldalioIcon("DrawingGroup.DiyRight") { Height = 12 };
            this.HqCollapseImage.MouseDown += (object sender, MouseButtonEventArgs e) =>
                this.on_expand_mouse_down(text_tip,e);
            this.HqCollapseImage.Width = 12;
            line.Children.Add(this.HqCollapseImage);

            line.HorizontalAlignment = HorizontalAlignment.Right;
            this.unSelected_grid.Children.Add(line);
            int col = 0, row = 0, n = 0;
            foreach (RelatedQuotationDefinition item in quotations)
            {
                // Null definitions and already selected ones get no button and no grid position.
                if (item != null && Array.IndexOf(selected, item) < 0)
                {
                    Button button = new Button { Height = 26 };
                    button.Width = 84;
                    button.SetBackgroundKey("Brush.Control");
                    button.SetBorderBrushKey("Brush.WeldalioTag.HighLightBorder");
                    // A press adds the candidate right away through on_un_selected_click.
                    button.PreviewMouseDown += on_un_selected_click;
                    button.Name = "unselected";
                    button.Margin = new Thickness(3, 3, 0, 3);
                    TextBlock container = new TextBlock { Text = item.name };
                    container.SetBackgroundKey("brushes.blue");
                    button.Tag = item;
                    button.Content = item.name;
                    // Example: the eighth drawn button (n = 7) lands in row 1 and grid column 1 +
                    // 1 = 2.
                    col = n % this.UnSelectedColumnCount;
                    row = n / this.UnSelectedColumnCount;
                    this.unSelected_grid.Children.Add(button);
                    Grid.SetColumn(button, col + 1);
                    Grid.SetRow(button, row);
                    ++n;
                }
            }
            // Kept for SethqExpandStatus and on_expand_mouse_down, which compute visible rows from
            // the drawn buttons.
            hq_buttons_count = n;
            // Rows 0 and 1 keep the button height. Rows from 2 up have height only while the
            // section is expanded and hold a button, up to the last button's row; with no buttons,
            // row stays 0 and they all collapse.
            for (int i = 2; i < this.hq_section_row_count; i++)
            {
                this.unSelected_grid.RowDefinitions[i].Height = this.is_hq_expand && i <= row ? new GridLength(unselected_button_height) : new GridLength(0);
            }
            this.SethqExpandStatus();
        }
        /// <summary>
        /// Same as the market section, but for financial definitions, placed below the market rows.
        /// </summary>
        void init_cw_unselect()
        {
            RelatedQuotationDefinition[] quotations = list_head_scheme_manager.instance.get_items_defs(m_bodertype, board_type.cw_unselected).ToArray();
            RelatedQuotationDefinition[] selected = new_array != null ? new_array : _target.get_real_array();
            DockPanel line = new DockPanel();
            TextBlock text_tip = new TextBlock { Padding = new Thickness(3, 0, 3, 0) };
            text_tip.TextTrimming = TextTrimming.None;
            text_tip.VerticalAlignment = VerticalAlignment.Center;
            text_tip.Text = "财务";
            text_tip.SetFontSizeKey("FontSize.Smaller");
            text_tip.Tag = "财务";
            text_tip.SetForegroundKey("Brush.Text");
            text_tip.MouseDown += this.on_expand_mouse_down;
            line.Children.Add(text_tip);
            this.CwExpandImage = new WeldalioIcon("DrawingGroup.Expand") { Width = 12 };
            this.CwExpandImage.MouseDown += (object sender, MouseButtonEventArgs e) =>
                this.on_expand_mouse_down(text_tip, e);
            line.Children.Add(this.CwExpandImage);
            this.CwCollapseImage = new WeldalioIcon("DrawingGroup.DiyRight") { Height = 12 };
            this.CwCollapseImage.MouseDown += (object sender, MouseButtonEventArgs e) =>
                        this.on_expand_mouse_down(text_tip, e);
            this.CwCollapseImage.Width = 12;
            line.Children.Add(this.CwCollapseImage);
            this.unSelected_grid.Children.Add(line);
            line.HorizontalAlignment = HorizontalAlignment.Right;
            // The financial label sits in the section's first row, right after the market rows.
            Grid.SetRow(line, this.hq_section_row_count);
            int col = 0, row = 0, n = 0;
            foreach (RelatedQuotationDefinition item in quotations)
            {
                if (item != null && Array.IndexOf(selected, item) < 0)
                {
                    Button button = new Button { Height = 26 };
                    button.SetBackgroundKey("Brush.Control");
                    button.SetBorderBrushKey("Brush.WeldalioTag.HighLightBorder");

                    button.Width = 84;
                    button.PreviewMouseDown += on_un_selected_click;
                    button.Name = "unselected";
                    button.Margin = new Thickness(3, 3, 0, 3);
                    TextBlock container = new TextBlock { Text = item.name };
                    container.SetBackgroundKey("brushes.blue");
                    button.Tag = item;
                    button.Content = item.name;
                    col = n % this.UnSelectedColumnCount;
                    // Rows are offset by the market section's row count. With 3 market rows, for
                    // example, the first financial button lands in row 3.
                    row = n / this.UnSelectedColumnCount + this.hq_section_row_count;
                    this.unSelected_grid.Children.Add(button);
                    Grid.SetColumn(button, col + 1);
                    Grid.SetRow(button, row);
                    ++n;
                }
            }
            cw_buttons_count = n;
            // Same rule as the market section, shifted by hq_section_row_count, so the first two
            // financial rows keep their height.
            for (int i = this.hq_section_row_count + 2; i < this.hq_section_row_count + this.cw_section_row_count; i++)
            {
                this.unSelected_grid.RowDefinitions[i].Height = this.is_cw_expand && i <= row ? new GridLength(unselected_button_height) : new GridLength(0);

            }
            this.SetCwExpandStatus();
        }
        void init_special_unselect()
        {
        }
        /// <summary>
        /// Adds the "精选" label with its toggle icons in the first row of the special section, which
        /// comes after the market and financial rows.
        /// </summary>
        void addSpecailTip()
        {
            DockPanel line = new DockPanel();
            TextBlock text_tip = new TextBlock{ Padding = new Thickness(3, 0, 3, 0) };
            text_tip.TextTrimming = TextTrimming.None;
            text_tip.VerticalAlignment = VerticalAlignment.Center;
            text_tip.Text = "精选";
            text_tip.SetFontSizeKey("FontSize.Smaller");
            text_tip.Tag = "精选";
            text_tip.SetForegroundKey("Brush.Text");
            text_tip.MouseDown += this.on_expand_mouse_down;
            line.Children.Add(text_tip);
            this.ExpandImage = new WeldalioIcon("DrawingGroup.Expand") { Width = 12 };
            this.ExpandImage.MouseDown += (object sender, MouseButtonEventArgs e) =>
                this.on_expand_mouse_down(text_tip, e);
            line.Children.Add(this.ExpandImage);
            this.CollapseImage = new WeldalioIcon("DrawingGroup.DiyRight") { Height = 12 };
            this.CollapseImage.MouseDown += (object sender, MouseButtonEventArgs e) =>
                        this.on_expand_mouse_down(text_tip, e);
            this.CollapseImage.Width = 12;
            line.Children.Add(this.CollapseImage);
            line.HorizontalAlignment = HorizontalAlignment.Right;
            this.unSelected_grid.Children.Add(line);
            Grid.SetRow(line, this.cw_section_row_count + this.hq_section_row_count);

        }
        /// <summary>
        /// Draws the given special items that are not yet selected, six per row after the market
        /// and financial rows, each 80 pixels wide.
        /// </summary>
        void set_specail_panel(RelatedQuotationDefinition[] ReplyArray)
        {
            RelatedQuotationDefinition[] quotations = ReplyArray;
            RelatedQuotationDefinition[] selected = new_array != null ? new_array : _target.get_real_array();
            int n = 0;
            int col = 0, row = 0;
            foreach (RelatedQuotationDefinition item in quotations)
            {
                if (item != null && Array.IndexOf(selected, item) < 0)
                {
                    Button button = new Button { Width = 80 };
                    button.SetBackgroundKey("Brush.Control");
                    button.SetBorderBrushKey("Brush.WeldalioTag.HighLightBorder");
                    button.Name = "unselected";
                    // The item leaves SpecailReplyList before the shared add logic runs, so the
                    // rebuild started by on_un_selected_click draws the special section from the
                    // reduced list.
                    button.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
                    {
                        RelatedQuotationDefinition item_1 = button.Tag as RelatedQuotationDefinition;
                        if ((SpecailReplyList != null)&& (item_1 != null))
                        {
                            SpecailReplyList.Remove(item_1);
                            this.special_buttons_count--;
                        }
                        this.on_un_selected_click(sender, e);
                    };
                    button.Margin = new Thickness(3, 3, 0, 3);
                    TextBlock container = new TextBlock { Text = item.name };
                    container.SetBackgroundKey("brushes.blue");
                    button.Tag = item;
                    button.Content = item.name;
                    col = n % this.UnSelectedColumnCount;
                    row = n / this.UnSelectedColumnCount + cw_section_row_count + hq_section_row_count;
                    this.unSelected_grid.Children.Add(button);
                    Grid.SetColumn(button, col + 1);
                    Grid.SetRow(button, row);
                    ++n;
                }
            }
            // Kept for SetSpecailStatus and on_expand_mouse_down.
            special_buttons_count = n;
            // With special_section_row_count fixed at 2 by init_module, this range is empty, so
            // the special rows keep the height init_module gave them.
            for (int i = cw_section_row_count + hq_section_row_count + 2; i < this.cw_section_row_count + this.hq_section_row_count + this.special_section_row_count; i++)
            {
                this.unSelected_grid.RowDefinitions[i].Height = this.is_special_expand && i <= row ? new GridLength(unselected_button_height) : new GridLength(0);
            }
        }
        /// <summary>
        /// Builds the rename and delete menu. The rename item is a field so that
        /// on_def_menu_opening can enable it per button. The null check on ColumnDefMenu limits
        /// this to one call, so each Click has one subscription.
        /// </summary>
        ContextMenu CreatedefMenu()
        {
            ContextMenu def_menu = new ContextMenu();
            List<RelatedQuotationDefinition> current_scheme = list_head_scheme_manager.instance.favorite_schemes;
            def_rename_item.Header = "重命名";
            def_rename_item.Click += on_rename_def;
            def_menu.Items.Add(def_rename_item);
            var item_2 = new MenuItem();
            def_menu.Items.Add(item_2);
            item_2.Header = "删除此项";
            item_2.Click += on_del_def;

            return def_menu;
        }
        /// <summary>
        /// Opens a rename dialog seeded with the button's text. On OK, the new name goes to the
        /// button and to the definition object itself, and the scheme is marked modified. The
        /// panels are not rebuilt, because the button already shows the new text.
        /// </summary>
        void on_rename_def(object sender, RoutedEventArgs e)
        {
            if (null == def_menu_targe)
            {
                return;
            }
            TextBlock s_cb = def_menu_targe.Content as TextBlock;
            Colum_def_rename_ctrl rename_dialog = new Colum_def_rename_ctrl(s_cb.Text);
            rename_dialog.MessageTitle.Visibility = Visibility.Collapsed;
            rename_dialog.RightButton.SetContentKey("Common.DialogCancel");
            WeldalioWindow d = rename_dialog.MakeNotifyWindow(rename_dialog, 318, 157, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "重命名");
            d.Owner = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
            d.ShowInTaskbar = false;
            var f = d.ShowDialog();
            if ((f.HasValue) && (f.Value))
            {
                s_cb.Text = rename_dialog.InputTextBox.Text;
                RelatedQuotationDefinition def = (this.def_menu_targe.Tag as RelatedQuotationDefinition);
                def.name = s_cb.Text;
                is_modifyed = true;
            }

        }
        /// <summary>
        /// Deletes the menu's item from the working array by copying every other entry into an
        /// array one shorter. Both panels are then rebuilt, so the item can reappear among the
        /// candidates.
        /// </summary>
        void on_del_def(object sender, RoutedEventArgs e)
        {

            if (null != def_menu_targe)
            {
                RelatedQuotationDefinition[] data = new_array != null ? new_array : _target.get_real_array();
                if (-1 != Array.IndexOf(data, def_menu_targe.Tag as RelatedQuotationDefinition))
                {
                    RelatedQuotationDefinition[] _new_array = new RelatedQuotationDefinition[data.Length - 1];
                    int n = 0;
                    foreach (RelatedQuotationDefinition quotation in data)
                    {
                        if (quotation != def_menu_targe.Tag)
                        {
                            _new_array[n] = quotation;
                            ++n;
                        }
                    }
                    new_array = _new_array;
                    is_modifyed = true;
                    set_avtive_button(-1, -1, null);
                    reset_selected_panel();
                    reset_un_selected_panel();
                    RelatedQuotationDefinition quotation_2 = def_menu_targe.Tag as RelatedQuotationDefinition;
                    // The query picker is updated only for items that carry itext, which
                    // on_add_iwenci_data and on_special_reply set.
                    if (quotation_2 != null && !string.IsNullOrEmpty(quotation_2.itext))
                    {
                        this.Iwencai_input.selected_array = new_array;
                    }

                }

            }


        }
        /// <summary>
        /// Stores which button opened the shared menu and allows rename only for items that have a
        /// related_obj.
        /// </summary>
        void on_def_menu_opening(object sender, ContextMenuEventArgs e)
        {
            def_menu_targe = sender as CustomCloseButton;
            RelatedQuotationDefinition def = (def_menu_targe.Tag as RelatedQuotationDefinition);
            def_rename_item.IsEnabled = def.related_obj != null;

        }
        /// <summary>
        /// Lays out the working array seven per row. The row count is the ceiling of length / 7 and
        /// counts the "排序" entry too; for example, 15 entries give 3 rows. The "排序" entry is
        /// skipped, a null entry ends the layout, and the dragged button is left out.
        /// </summary>
        void init_selected_panel()
        {
            RelatedQuotationDefinition[] quotationstion_array = new_array != null ? new_array : _target.get_real_array();
            int quotation_len = quotationstion_array.Length;
            int size_row = quotation_len / ColumnCount;
            if (quotation_len % ColumnCount != 0) size_row++;
            int size_col = ColumnCount;
            selected_grid.Width = 670;
            controls_helper.set_grid_column_row(selected_grid, size_col, size_row);
            foreach (RowDefinition row_itme in selected_grid.RowDefinitions)
            {
                row_itme.Height = new System.Windows.GridLength(unselected_button_height, GridUnitType.Pixel);
            }
            int n = 0;
            foreach (RelatedQuotationDefinition item in quotationstion_array)
            {
                if (item == null)
                    return;
                if (item.id == 0 && item.name == "排序")
                    continue;
                CustomCloseButton button = new CustomCloseButton();
                button.Width = 84;
                button.PreviewMouseLeftButtonDown += on_selected_button_mouse_down;
                button.SetForegroundKey("Brush.Text");
                button.Name = "selected";
                TextBlock text_item = new TextBlock { Text = item.name };
                // Names of five or more characters get a tooltip with the full name, since the
                // 84-pixel button may not show all of it.
                if (item.name.Length >= 5)
                {
                    TextBlock text_split = new TextBlock { Text = item.name };
                    text_item.ToolTip = text_split;
                }
                // The code and name columns get a hidden close mark and no context menu, so this
                // panel offers them no rename or delete.
                if (item.id == QuoteField.full_code.id || item.id == QuoteField.security_name.id)
                {
                    button.Resources["custom_button_close_parth_visibility"] = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    if (this.ColumnDefMenu == null)
                    {
                        this.ColumnDefMenu = this.CreatedefMenu();
                    }
                    button.ContextMenu = this.ColumnDefMenu;
                    button.ContextMenuOpening += this.on_def_menu_opening;
                }
                button.Tag = item;
                // Items listed in UnSurportIds get the control background and highlight border,
                // which the title tip describes as grey.
                if (list_head_scheme_manager.UnSurportIds.IndexOf((uint)item.id) >= 0)
                {
                    button.SetBackgroundKey("Brush.Control");
                    button.SetBorderBrushKey("Brush.WeldalioTag.HighLightBorder");
                    button.Content = text_item;
                }
                else
                {
                    button.Content = text_item;
                }
                var col = n % ColumnCount;
                var row = n / ColumnCount;
                // Only items other than the dragged one are placed. The slot counter n advances
                // only for placed buttons.
                if (active_button == null || active_button.Tag != item)
                {
                    // When the current slot is the drop slot, the button moves one slot on and
                    // leaves a gap there. Example: with the drop slot at column 1, row 0, the
                    // button at n = 1 moves to n = 2, column 2.
                    if (col == blank_col && row == blank_row)
                    {
                        ++n;
                        col = n % ColumnCount;
                        row = n / ColumnCount;

                    }
                    selected_grid.Children.Add(button);
                    Grid.SetColumn(button, col);
                    Grid.SetRow(button, row);
                    n++;
                }

            }
            return;
        }
        /// <summary>
        /// Replaces the working array with default definitions after confirmation, then rebuilds
        /// both panels and the picker. It reports the action whatever the answer.
        /// </summary>
        void on_reset_default_quetion(object sender, RoutedEventArgs e)
        {
            //get default quotationstion
            WeldalioWindow module_window = new WeldalioWindow(false, false);
            module_window.Owner = Window.GetWindow(this);
            module_window.Width = 370;
            module_window.Height = 170;
            SchemeTipImageQuestion tip = new SchemeTipImageQuestion("您要恢复默认方案吗?");
            module_window.Content = tip;
            module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            module_window.Focus();
            module_window.ResizeMode = ResizeMode.NoResize;
            module_window.Loaded += (sender1, e1) =>
            {
                module_window.SetTitleContent("恢复默认方案");
                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
            };
            if (module_window.ShowDialog().Value)
            {
                // Types 32 to 36 reset to the CAPITAL_FLOW system definitions. Other types use
                // their own system set, or their stored definitions when the manager has no system
                // set.
                board_type _type = this.m_bodertype;
                if ((int)_type >= 32 && (int)_type <= 36)
                {
                    _type = board_type.CAPITAL_FLOW;
                }
                List<RelatedQuotationDefinition> default_defs = list_head_scheme_manager.instance.get_system_items_defs(_type);
                if (default_defs == null)
                {
                    default_defs = list_head_scheme_manager.instance.get_items_defs(m_bodertype);
                }
                if (default_defs != null)
                {
                    new_array = default_defs.ToArray();
                    reset_selected_panel();
                    reset_un_selected_panel();
                    if (null != this.Iwencai_input)
                    {
                        this.Iwencai_input.selected_array = new_array;
                    }
                }
                // Marked modified even when no definitions were found, so closing will still
                // prompt.
                is_modifyed = true;
                module_window.Close();
            }
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.left_click, BratenorBurying.unSpecified, new string[] { "恢复默认", "表头项" });

        }
        /// <summary>
        /// Offers to save pending edits, then reveals the first hidden scheme button in the bar as
        /// a new scheme. Its Tag gives the board type; it is checked, seeded with the CAPITAL_FLOW
        /// system definitions and stored at once.
        /// </summary>
        void on_new_scheme(object sender, RoutedEventArgs e)
        {
            if (is_modifyed)
            {
                pop_save_tip();
            }
            bool is_find_one = false;
            bool find_no_collapsed_button = false;
            foreach (object item in scheme_bar.Children)
            {
                if (item is CustomCloseButton)
                {
                    CustomCloseButton tempbutton = item as CustomCloseButton;
                    if (tempbutton.Visibility == System.Windows.Visibility.Collapsed)
                    {
                        if (!is_find_one)
                        {
                            is_find_one = true;
                            board_type _type = (board_type)tempbutton.Tag;
                            m_bodertype = _type;
                            tempbutton.Visibility = Visibility.Visible;
                            tempbutton.IsChecked = true;
                            new_array = list_head_scheme_manager.instance.get_system_items_defs(board_type.CAPITAL_FLOW).ToArray();
                            list_head_scheme_manager.instance.insert_data(m_bodertype, new_array, true);
                            reset_selected_panel();
                            reset_un_selected_panel();
                        }
                        else
                        {
                            // Hidden buttons after the first one are left hidden but record that
                            // another slot remains.
                            find_no_collapsed_button = true;
                        }
                    }
                }
                // A CornerRadius_button is shown only if a second hidden scheme button comes
                // before it in the bar's order; otherwise it is collapsed.
                if (item is CornerRadius_button)
                {
                    (item as CornerRadius_button).Visibility = find_no_collapsed_button ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.left_click, BratenorBurying.unSpecified, new string[] { "新建方案", "表头项" });
        }
        /// <summary>
        /// Hides both market icons when the drawn buttons fit in two rows, which is 12 or fewer.
        /// Otherwise the expand icon shows while collapsed and the collapse icon while expanded.
        /// </summary>
        void SethqExpandStatus()
        {
            if (this.hq_buttons_count <= UnSelectedColumnCount * 2)
            {
                this.HqExpandImage.Visibility = Visibility.Collapsed;
                this.HqCollapseImage.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.HqExpandImage.Visibility = is_hq_expand ? Visibility.Collapsed : Visibility.Visible;
                this.HqCollapseImage.Visibility = is_hq_expand ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// The financial section uses a fixed threshold of 8 drawn buttons.
        /// </summary>
        void SetCwExpandStatus()
        {
            if (this.cw_buttons_count <= 8)
            {
                this.CwExpandImage.Visibility = Visibility.Collapsed;
                this.CwCollapseImage.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.CwExpandImage.Visibility = is_cw_expand ? Visibility.Collapsed : Visibility.Visible;
                this.CwCollapseImage.Visibility = is_cw_expand ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// The special section uses a fixed threshold of 8 drawn buttons.
        /// </summary>
        void SetSpecailStatus()
        {
            if (this.special_buttons_count <= 8)
            {
                this.ExpandImage.Visibility = Visibility.Collapsed;
                this.CollapseImage.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.ExpandImage.Visibility = this.is_special_expand ? Visibility.Collapsed : Visibility.Visible;
                this.CollapseImage.Visibility = this.is_special_expand ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toggles the section named by the label's Tag and resizes its extra rows. Visible rows
        /// run up to max(count / 6 + 1, 2), offset by the sections above. Example: 20 market
        /// buttons give 20 / 6 + 1 = 4, so rows 2 and 3 open.
        /// </summary>
        void on_expand_mouse_down(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is TextBlock)
            {
                string tag_path = (sender as TextBlock).Tag as string;
                if (tag_path == "行情")
                {
                    this.is_hq_expand = !this.is_hq_expand;
                    this.SethqExpandStatus();

                    int max_row = Math.Max(this.hq_buttons_count / this.UnSelectedColumnCount + 1, 2);
                    for (int i = 2; i < this.hq_section_row_count; i++)
                    {
                        this.unSelected_grid.RowDefinitions[i].Height = this.is_hq_expand && i < max_row ? new GridLength(unselected_button_height) : new GridLength(0);
                    }
                    // The action is reported only when a market section is expanded, not when it
                    // is collapsed.
                    if (this.is_hq_expand)
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.left_click, BratenorBurying.unSpecified, new string[] { "展开", "基础行情", "表头项" });
                }
                if (tag_path == "财务")
                {
                    this.is_cw_expand = !this.is_cw_expand;
                    this.SetCwExpandStatus();
                    int max_row = Math.Max(this.cw_buttons_count / this.UnSelectedColumnCount + 1, 2) + this.hq_section_row_count;
                    for (int i = this.hq_section_row_count + 2; i < this.hq_section_row_count + this.cw_section_row_count; i++)
                    {
                        this.unSelected_grid.RowDefinitions[i].Height = this.is_cw_expand && i < max_row ? new GridLength(unselected_button_height) : new GridLength(0);
                    }
                    if (this.is_cw_expand)
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.left_click, BratenorBurying.unSpecified, new string[] { "展开", "财务数据", "表头项" });
                }
                if (tag_path == "精选")
                {
                    this.is_special_expand = !this.is_special_expand;
                    this.SetSpecailStatus();
                    int max_row = Math.Max(this.special_buttons_count / this.UnSelectedColumnCount + 1, 2) + this.hq_section_row_count + this.cw_section_row_count;
                    for (int i = this.hq_section_row_count + this.cw_section_row_count + 2; i < this.hq_section_row_count + this.cw_section_row_count + this.special_section_row_count; i++)
                    {
                        this.unSelected_grid.RowDefinitions[i].Height = this.is_special_expand && i < max_row ? new GridLength(unselected_button_height) : new GridLength(0);
                    }
                }
            }

        }
        /// <summary>
        /// Removes a selected header when the press lands on its close mark. Hit testing finds the
        /// element under the mouse. A Border counts only if it is named radioButtonBorder, and a
        /// Path or such a Border is walked up to its CustomCloseButton. Other hits leave the press
        /// unhandled.
        /// </summary>
        void on_selected_button_mouse_down(object sender, MouseButtonEventArgs e)
        {
            if (sender == null)
                return;
            DependencyObject source = this.selected_grid.InputHitTest(e.GetPosition(this.selected_grid)) as DependencyObject;
            if (source == null) return;
            if (source is Border)
            {
                if ((source as Border).Name != "radioButtonBorder") return;
            }
            if (source is Path || source is Border)
            {
                CustomCloseButton tempbutton = Helpers.get_nearest_parent_with_type<CustomCloseButton>(source);
                if (tempbutton != null)
                {
                    RelatedQuotationDefinition[] data = new_array != null ? new_array : _target.get_real_array();
                    RelatedQuotationDefinition s_item = tempbutton.Tag as RelatedQuotationDefinition;
                    {
                        if (-1 != Array.IndexOf<RelatedQuotationDefinition>(data, s_item))
                        {
                            // Copies every entry except the removed one into an array one shorter.
                            // The bound check keeps writes inside that shorter array.
                            int data_len = data.Length - 1;
                            RelatedQuotationDefinition[] new_array_1 = new RelatedQuotationDefinition[data_len];
                            int oldpos = 0;
                            foreach (RelatedQuotationDefinition quotation in data)
                            {
                                if (quotation != tempbutton.Tag)
                                {
                                    if (oldpos < data_len)
                                    {
                                        new_array_1[oldpos] = quotation;
                                    }
                                    oldpos++;
                                }

                            }

                            // The working array is replaced and the drag state is cleared before
                            // both panels are rebuilt from it.
                            new_array = new_array_1;
                            is_modifyed = true;
                            set_avtive_button(-1, -1, null);
                            reset_selected_panel();
                            reset_un_selected_panel();
                            RelatedQuotationDefinition quotation_1 = tempbutton.Tag as RelatedQuotationDefinition;
                            // The picker is updated only when the removed item came with itext.
                            if (quotation_1 != null && !string.IsNullOrEmpty(quotation_1.itext))
                            {
                                this.Iwencai_input.selected_array = new_array;
                            }
                        }

                    }

                }

            }

        }
        /// <summary>
        /// Handles presses on scheme buttons in the bar. A Path or a Border named radioButtonBorder
        /// deletes that scheme after confirmation. A Border named main_ButtonBorder, or any element
        /// that is neither a Path nor a Border, switches to the scheme. Any other Border is
        /// ignored.
        /// </summary>
        void on_change_scheme_button_mouse_down(object sender, MouseButtonEventArgs e)
        {
            if (sender == null)
                return;
            if (scheme_bar == null) return;
            IInputElement source_pos = scheme_bar.InputHitTest(e.GetPosition(scheme_bar));
            if (source_pos == null)
                return;
            DependencyObject source = source_pos as DependencyObject;
            if (source == null) return;
            if (source is Border)
            {
                Border border = source as Border;
                if (border.Name != "radioButtonBorder" && border.Name != "main_ButtonBorder")
                {
                    return;
                }
            }
            if (source is Path || (source is Border && (source as Border).Name != "main_ButtonBorder"))
            {
                CustomCloseButton tempbutton = Helpers.get_nearest_parent_with_type<CustomCloseButton>(source);
                if (tempbutton != null)
                {
                    board_type s_item = (board_type)tempbutton.Tag;
                    // A scheme in use is refused, and the event is marked handled so the button
                    // does not react further.
                    if (list_head_scheme_manager.instance.IsUsed(s_item))
                    {
                        MessageBox.Show("不能删除应用中的方案", "提示");
                        e.Handled = true;
                        return;
                    }
                    WeldalioWindow module_window = new WeldalioWindow(false, false);
                    module_window.Owner = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
                    module_window.Width = 370;
                    module_window.Height = 170;
                    SchemeTipQuestion tip = new SchemeTipQuestion("确定删除当前方案?");
                    module_window.Content = tip;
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
                    if (module_window.ShowDialog().Value)
                    {
                        list_head_scheme_manager.instance.remove_data(s_item, true);
                    }
                    else
                    {
                        return;
                    }
                    // After deletion the button is hidden. If it was the checked one, the editor
                    // moves to the manager's favorite_type.
                    is_modifyed = false;
                    tempbutton.Visibility = Visibility.Collapsed;
                    if (tempbutton.IsChecked == true)
                    {
                        board_type current_type = list_head_scheme_manager.instance.favorite_type;
                        // Scheme buttons are looked up at bar index type - 32; for example, type
                        // 34 selects child 2. An index beyond the bar's children stops here, after
                        // the deletion has already happened.
                        int id = (int)current_type - 32;
                        if (id >= scheme_bar.Children.Count) return;
                        CustomCloseButton custom_button = scheme_bar.Children[id] as CustomCloseButton;
                        custom_button.IsChecked = true;
                        m_bodertype = current_type;
                        new_array = list_head_scheme_manager.instance.get_items_defs(current_type).ToArray();
                        is_modifyed = false;
                        reset_selected_panel();
                        reset_un_selected_panel();
                        if ((null != this.Iwencai_input))
                        {
                            this.Iwencai_input.selected_array = new_array;
                        }

                    }
                    e.Handled = true;

                }

            }
            else
            {
                CustomCloseButton tempbutton = Helpers.get_nearest_parent_with_type<CustomCloseButton>(source);
                if (tempbutton != null)
                {
                    // Pressing an already checked scheme does nothing. Otherwise pending edits are
                    // offered for saving, the pressed scheme becomes current, and a failure to
                    // load it falls back to CAPITAL_FLOW.
                    if (tempbutton.IsChecked == false)
                    {
                        if (is_modifyed)
                        {
                            pop_save_tip();
                            reset_scheme_bar();
                        }
                        board_type new_type = (board_type)tempbutton.Tag;
                        m_bodertype = new_type;
                        tempbutton.IsChecked = true;
                        try
                        {
                            new_array = list_head_scheme_manager.instance.get_items_defs(new_type).ToArray();
                        }
                        catch (Exception)
                        {
                            new_array = list_head_scheme_manager.instance.get_items_defs(board_type.CAPITAL_FLOW).ToArray();
                        }
                        reset_selected_panel();
                        reset_un_selected_panel();
                        if ((null != this.Iwencai_input))
                        {
                            this.Iwencai_input.selected_array = new_array;
                        }
                        e.Handled = true;
                    }
                }
            }

        }
        /// <summary>
        /// Appends the clicked candidate to the end of the working array when it is absent, then
        /// rebuilds both panels, which removes it from the candidates.
        /// </summary>
        void on_un_selected_click(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is Button)
            {
                Button button = (sender as Button);
                RelatedQuotationDefinition[] data = new_array != null ? new_array : _target.get_real_array();
                RelatedQuotationDefinition s_item = (button.Tag as RelatedQuotationDefinition);
                if (-1 == Array.IndexOf<RelatedQuotationDefinition>(data, s_item))
                {
                    RelatedQuotationDefinition[] _new_array = new RelatedQuotationDefinition[data.Length + 1];
                    data.CopyTo(_new_array, 0);
                    _new_array[_new_array.Length - 1] = s_item;
                    new_array = _new_array;
                    is_modifyed = true;
                    set_avtive_button(-1, -1, null);
                    reset_selected_panel();
                    reset_un_selected_panel();
                }
            }
        }
        /// <summary>
        /// Hides the checked scheme button when the manager holds no definitions for its board
        /// type. This is run after a save prompt, because the answer may leave a scheme without
        /// stored data.
        /// </summary>
        void reset_scheme_bar()
        {
            foreach (object item in this.scheme_bar.Children)
            {
                if (item is CustomCloseButton)
                {
                    if ((item as CustomCloseButton).IsChecked == true)
                    {
                        board_type new_type = (board_type)(item as CustomCloseButton).Tag;
                        if (list_head_scheme_manager.instance.get_items_defs(new_type) == null)
                        {
                            (item as CustomCloseButton).Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Saves, then closes the window that hosts the editor and reactivates that window's owner.
        /// </summary>
        void on_save_scheme(object sender, RoutedEventArgs e)
        {

            save_scheme();
            WeldalioWindow module_window = Helpers.get_nearest_parent_with_type<WeldalioWindow>(sender as DependencyObject);
            module_window.Close();
            if (module_window.Owner != null)
            {
                module_window.Owner.Activate();
            }
        }
        /// <summary>
        /// Offers to save pending edits, then closes the hosting window and reactivates its owner.
        /// </summary>
        void on_leave_scheme(object sender, RoutedEventArgs e)
        {
            if (is_modifyed)
            {
                this.pop_save_tip();
            }
            WeldalioWindow module_window = Helpers.get_nearest_parent_with_type<WeldalioWindow>(sender as DependencyObject);
            module_window.Close();
            if (module_window.Owner != null)
            {
                module_window.Owner.Activate();
            }

        }
        /// <summary>
        /// Toggles a picker field between added and removed. The last Path found inside the button
        /// decides: a visible Path named add, or a collapsed Path with another name, means add. The
        /// button's add and delete marks are swapped through its resources, then the item is
        /// appended to or removed from the working array.
        /// </summary>
        void on_add_iwenci_data(object sender, RoutedEventArgs e)
        {
            Button current_button = sender as Button;
            var child_lists = Helpers.find_visual_children<Path>(current_button);
            Path target_path = null;
            foreach (Path child in child_lists)
            {
                target_path = child;
            }
            bool is_add = false;
            if (target_path.Name == "add")
            {
                if (target_path.IsVisible)
                {
                    is_add = true;
                }
            }
            else
            {
                if (target_path.Visibility == System.Windows.Visibility.Collapsed)
                {
                    is_add = true;
                }

            }
            if (is_add)
            {
                current_button = sender as Button;
                current_button.Resources["bool_is_add_parth_visibility"] = System.Windows.Visibility.Collapsed;
                current_button.Resources["bool_is_delete_parth_visibility"] = System.Windows.Visibility.Visible;
            // The working array is read before any rename dialog opens, and every change below is
            // built from it.
            RelatedQuotationDefinition[] data = new_array != null ? new_array : _target.get_real_array();
            if (current_button.Tag is RelatedQuotationDefinition)
            {
                RelatedQuotationDefinition add_item = current_button.Tag as RelatedQuotationDefinition;
                if (-1 == Array.IndexOf<RelatedQuotationDefinition>(data, add_item))
                {
                    RelatedQuotationDefinition[] _new_array = new RelatedQuotationDefinition[data.Length + 1];
                    data.CopyTo(_new_array, 0);
                    _new_array[_new_array.Length - 1] = add_item;
                    new_array = _new_array;
                    this.Iwencai_input._selected_array = new_array;
                    is_modifyed = true;
                    set_avtive_button(-1, -1, null);
                    reset_selected_panel();
                    reset_un_selected_panel();
                }
            }
            else
            {

                IwencaiField field = current_button.Tag as IwencaiField;
                // Fields without a positive id get a new one from IwencaiIdManager before they
                // become columns.
                if (field.IwcId <= 0)
                {
                    field.IwcId = IwencaiIdManager.CreateId();
                }

                string temp_name = field.UniqueName;
                // Names of seven or more characters are offered for shortening. On OK, the entered
                // text becomes both the column name and the field's DisplayName; on cancel the
                // original name is kept.
                if (temp_name.Length >= 7)
                {
                    WeldalioWindow module_window = new WeldalioWindow(false, false);
                    module_window.Owner = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
                    module_window.Width = 370;
                    module_window.Height = 170;
                   modify_Iwencai_name_dialog input_dialog= new modify_Iwencai_name_dialog(temp_name, "表头");
                    module_window.Content = input_dialog;
                    module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    module_window.ResizeMode = ResizeMode.NoResize;
                    module_window.Focus();
                    module_window.Loaded += (sender1, e1) =>
                    {
                        module_window.SetTitleContent("提示");
                        module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                        module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                    };
                    if (module_window.ShowDialog().Value)
                    {
                        temp_name = input_dialog.input_box.Text;
                        field.DisplayName = temp_name;
                    }

                }
                // The new column carries the field's ui_text as itext and the field itself as
                // related_obj, which is what later removals and the rename menu look at.
                RelatedQuotationDefinition add_item = new RelatedQuotationDefinition(
                    temp_name,
                    0,
                    FieldValueColor.WARN1,
                    FieldValueFormat.STRING,
                    80);
                add_item.itext = field.ui_text;
                add_item.related_obj = field;
                // Duplicates are checked with Array.IndexOf against the newly built object, so a
                // match depends on RelatedQuotationDefinition's equality.
                if (-1 == Array.IndexOf<RelatedQuotationDefinition>(data, add_item))
                {
                    RelatedQuotationDefinition[] _new_array = new RelatedQuotationDefinition[data.Length + 1];
                    data.CopyTo(_new_array, 0);
                    _new_array[_new_array.Length - 1] = add_item;
                    new_array = _new_array;
                    this.Iwencai_input._selected_array = new_array;
                    is_modifyed = true;
                    set_avtive_button(-1, -1, null);
                    reset_selected_panel();
                    reset_un_selected_panel();

                }

            }
            }
            else
            {
                current_button = sender as Button;
                current_button.Resources["bool_is_add_parth_visibility"] = System.Windows.Visibility.Visible;
                current_button.Resources["bool_is_delete_parth_visibility"] = System.Windows.Visibility.Collapsed;
                RelatedQuotationDefinition[] data = new_array != null ? new_array : _target.get_real_array();
                // Removal: definitions are matched directly, while picker fields are matched
                // through a probe definition.
                if (current_button.Tag is RelatedQuotationDefinition)
                {
                    RelatedQuotationDefinition remove_item = current_button.Tag as RelatedQuotationDefinition;
                    if (-1 != Array.IndexOf<RelatedQuotationDefinition>(data, remove_item))
                    {

                        RelatedQuotationDefinition[] _new_array = new RelatedQuotationDefinition[data.Length - 1];
                        int index = 0;
                        foreach (RelatedQuotationDefinition temp_item in data)
                        {
                            // Every entry equal to the removed item is skipped, and the rest keep
                            // their order.
                            if (!remove_item.Equals(temp_item))
                            {
                                _new_array[index] = temp_item;
                                index++;
                            }
                        }
                        is_modifyed = true;
                        new_array = _new_array;
                        this.Iwencai_input._selected_array = new_array;
                        set_avtive_button(-1, -1, null);
                        reset_selected_panel();
                        reset_un_selected_panel();
                    }
                }
                else
                {
                    IwencaiField field = current_button.Tag as IwencaiField;
                    // The entry to remove is found by comparing, with Array.IndexOf and Equals, a
                    // newly built probe that carries the field's itext and related_obj.
                    RelatedQuotationDefinition remove_item = new RelatedQuotationDefinition(
                        "",
                        0,
                        FieldValueColor.WARN1,
                        FieldValueFormat.STRING,
                        100);
                    remove_item.itext = field.ui_text;
                    remove_item.related_obj = field;
                    if (-1 != Array.IndexOf<RelatedQuotationDefinition>(data, remove_item))
                    {
                        RelatedQuotationDefinition[] _new_array = new RelatedQuotationDefinition[data.Length - 1];
                        int index =0;
                        foreach (RelatedQuotationDefinition temp_item in data)
                        {
                            if (!remove_item.Equals(temp_item))
                            {
                                _new_array[index] = temp_item;
                                index++;
                            }
                        }
                        is_modifyed = true;
                        new_array = _new_array;
                        this.Iwencai_input._selected_array = new_array;
                        set_avtive_button(-1, -1, null);
                        reset_selected_panel();
                        reset_un_selected_panel();
                    }
                }

            }
        }
        /// <summary>
        /// Lets a left-button press drag the hosting window when one is found.
        /// </summary>
        void on_mouse_drag(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                WeldalioWindow Module_Window = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
                if (Module_Window != null)
                {
                    Module_Window.DragMove();
                }
            }
        }

        /// <summary>
        /// Board type whose scheme is being edited. It starts as the target's board type and
        /// changes when another scheme is chosen or created.
        /// </summary>
        board_type m_bodertype
        {
            get
            {
                return this._bodertype;
            }
            set
            {
                this._bodertype = value;
            }
        }
        /// <summary>
        /// Same visibility rule as the slider subscription in init_module: index 1 hides the
        /// candidates.
        /// </summary>
        void on_slider_selection_changed(object sender, SelectionChangedEventArgs e)
        {
            WidgetLayoutSlider slider = sender as WidgetLayoutSlider;
            unSelected_grid.Visibility = slider.SelectedIndex == 1 ? Visibility.Collapsed : Visibility.Visible;
        }
        /// <summary>
        /// Turns a JSON reply into special candidates and draws them. Each child of "result"
        /// becomes one query field wrapped in a column definition.
        /// </summary>
        void on_special_reply(Requestor requestor, ReplyData replyData)
        {
            http_ReplyData reply = replyData as http_ReplyData;
            try
            {
                // The requestor is handed to GC_Timer_Instance before parsing, so this happens
                // even when parsing fails.
                GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
                var json = JObject.Parse(reply.data);
                var result = json["result"];
                List<RelatedQuotationDefinition> list = new List<RelatedQuotationDefinition>();
                foreach (var item in result.Children())
                {
                    // Each child's first token is read as the record that holds the named
                    // properties.
                    var index_name = item.First["index_name"];
                    var show_name = item.First["show_name"];
                    var timestamp = item.First["timestamp"];
                    var index = item.First["index"];
                    var unit = item.First["unit"];
                    var tracesource_flag = item.First["tracesource_flag"];

                    IwencaiField field = IwencaiField.from_ui_text(show_name.ToString(), index_name.ToString());
                    field.show_name = show_name.ToString();
                    field.index_name = index_name.ToString();
                    field.timestamp = timestamp.ToString();
                    // Each parsed field gets a fresh id from IwencaiIdManager.
                    field.IwcId = IwencaiIdManager.CreateId();

                    int temp_index;
                    // A non-numeric index leaves temp_index at 0, because TryParse sets its output
                    // to 0 on failure.
                    int.TryParse(index.ToString(), out temp_index);
                    field.index = temp_index;
                    field.unit = unit.ToString();
                    // The flag is true only for the exact text "true".
                    field.tracesource_flag = tracesource_flag.ToString() == "true" ? true : false;

                    // The column name is show_name, or show_name[timestamp] when a timestamp is
                    // present; for example, X with timestamp T gives X[T].
                    RelatedQuotationDefinition add_item = new RelatedQuotationDefinition(
                        string.IsNullOrEmpty(field.timestamp) ? field.show_name : string.Format("{0}[{1}]", field.show_name, field.timestamp),
                        0,
                        FieldValueColor.WARN1,
                        FieldValueFormat.STRING,
                        100);
                    add_item.itext = index_name.ToString();
                    // Entries whose index_name contains a comma are dropped and get no button.
                    if (add_item.itext.IndexOf(",") < 0)
                    {
                        add_item.related_obj = field;
                        list.Add(add_item);
                    }
                }
                // An empty result keeps the previous special list and buttons. Any exception, such
                // as a missing property, is swallowed with the same effect.
                if (list.Count > 0)
                {
                    RelatedQuotationDefinition[] temp_array = list.ToArray();
                    this.SpecailReplyList = list;
                    this.set_specail_panel(temp_array);
                }

            }
            catch (Exception)
            {

            }
        }
    }
}
