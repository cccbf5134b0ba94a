/*
 * Builds and runs an editor for the column heads of a security grid. It shows a strip of selected
 * heads that can be removed or reordered by dragging, and a pool of unselected heads split into
 * three collapsible sections. It also holds a question-based field input and, for the schemes
 * user_type_40 to user_type_44, a bar to switch, rename, remove and reset schemes. Adding or
 * removing a head replaces the working array new_array, sets is_modifyed and rebuilds the button
 * grids from that array, so the strip and the pool mirror the same data. Saving writes new_array
 * through list_head_scheme_manager and then either recreates the target grid's columns or notifies
 * other grids. Switching schemes or closing while is_modifyed is set goes through pop_save_tip
 * first.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.HeadScheme;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Common;

namespace Weldalio.Widgets
{
    public partial class custom_list_head_set_module : UserControl
    {
        /// <summary>
        /// Drag-and-drop behaviour for the selected heads. It is attached to this control in the
        /// constructor and detached in ReleaseControl.
        /// </summary>
        private custom_list_head_drag_drop_behavior handler;
        private Dictionary<board_type, board_type> BoardTypeChange = new Dictionary<board_type, board_type>();
        /// <summary>
        /// Created on the first save of a user scheme that the target grid is currently showing,
        /// and restarted on later saves. CreateColumns stops it on its first tick, so each Start
        /// yields one delayed column rebuild.
        /// </summary>
        private DispatcherTimer recreate_timer = null;
        /// <summary>
        /// Delays clearing _target after ReleaseControl; the tick handler stops the timer and nulls
        /// this field, so it fires once.
        /// </summary>
        private DispatcherTimer release_timer = null;
        /// <summary>
        /// Buttons per row in the unselected pool. The pool grid gets one extra column, column 0,
        /// for each section's label and expand icons, so buttons go into columns 1 to 6.
        /// </summary>
        private readonly int UnSelectedColumnCount = 6;
        private board_type _bodertype;
        private WeldalioIcon shared_image;
        private Button more_button = new Button { Height = 22, Margin = new Thickness(10, 0, 0, 0) };
        private ContextMenu more_menu;
        private MenuItem remove_menu = new MenuItem { Header = "删除方案" };
        private head_scheme_selected_control scheme_selected;

        // 精选内容
        private List<RelatedQuotationDefinition> SpecailReplyList;

        // 行情展开
        private WeldalioIcon HqExpandImage;
        private WeldalioIcon HqCollapseImage;

        // 财务展开
        private WeldalioIcon CwExpandImage;
        private WeldalioIcon CwCollapseImage;

        // 精选展开
        private WeldalioIcon ExpandImage;
        private WeldalioIcon CollapseImage;


        /// <summary>
        /// Columns of the selected-heads grid. Both the cell layout in init_selected_panel and the
        /// drop index in insert_active_button divide by it, so the two must use the same value.
        /// </summary>
        private int ColumnCount = 7;

        // 相关
        private MenuItem def_rename_item = new MenuItem();
        /// <summary>
        /// Selected-head button that last opened the shared column menu. The rename and delete
        /// handlers act on this button and its Tag.
        /// </summary>
        private ClosableButton def_menu_targe;
        private ContextMenu ColumnDefMenu;


        #region UI components

        /// <summary>
        /// Outer layout grid with six rows: scheme bar, title, selected heads, pool label, pool
        /// plus question input, and the save/close row.
        /// </summary>
        private Grid grid = new Grid();
        /// <summary>
        /// Holds the selected-head buttons. It is cleared and refilled by reset_selected_panel
        /// after each change.
        /// </summary>
        private Grid selected_grid = new Grid();
        /// <summary>
        /// Holds the three pool sections stacked by row. Its children are cleared and rebuilt on
        /// every reset_un_selected_panel, but its row definitions are sized only in init_module.
        /// </summary>
        private Grid unSelected_grid = new Grid();
        /// <summary>
        /// Hosts the scheme selector, the more button and the reset button. Its children are also
        /// scanned by the scheme-switch handlers.
        /// </summary>
        private DockPanel scheme_bar = new DockPanel();

        #endregion

        #region Layout parameters
        private const double unselected_button_height = 38;
        #endregion

        #region data member

        /// <summary>
        /// Set by every edit and cleared by save_scheme, pop_save_tip and scheme removal. While it
        /// is true, switching schemes or closing asks whether to save first.
        /// </summary>
        private bool is_modifyed = false;

        /// <summary>
        /// Expand flags of the three pool sections. They are toggled by on_expand_mouse_down and
        /// read when a section's rows are sized.
        /// </summary>
        private bool is_hq_expand = false;

        private bool is_cw_expand = false;

        private bool is_special_expand = false;

        /// <summary>
        /// Rows reserved for each pool section, fixed in init_module. Sections are stacked, so the
        /// second section starts at row hq_section_row_count and the third at hq_section_row_count
        /// + cw_section_row_count.
        /// </summary>
        private int hq_section_row_count = 2;
        private int cw_section_row_count = 2;
        private int special_section_row_count = 2;

        /// <summary>
        /// Buttons actually placed in each section after selected heads are filtered out. These
        /// counts decide whether the expand icons show and how many rows open on expand.
        /// </summary>
        private int hq_buttons_count = 2;
        private int cw_buttons_count = 2;
        private int special_buttons_count = 2;

        /// <summary>
        /// Grid cell left empty while a selected head is dragged; -1 in both means there is no gap.
        /// Set together with active_button through set_avtive_button.
        /// </summary>
        private int blank_row = -1;
        private int blank_col = -1;
        /// <summary>
        /// Status text in the bottom row. It starts transparent and is given a fading brush on each
        /// recreate.
        /// </summary>
        private TextBlock save_text_tip = new TextBlock();

        /// <summary>
        /// Working copy of the selected heads. It stays null until the first edit or scheme load.
        /// Every reader falls back to _target.get_real_array() while it is null, and edits replace
        /// the whole array rather than changing it in place.
        /// </summary>
        private RelatedQuotationDefinition[] new_array;

        /// <summary>
        /// Selected-head button being dragged. init_selected_panel leaves it out of the grid, and
        /// insert_active_button moves its definition into the gap.
        /// </summary>
        private ClosableButton active_button;
        /// <summary>
        /// Grid whose heads are edited. It supplies the starting selection and board type, and
        /// receives the recreated columns on save.
        /// </summary>
        private SecurityGridWidget _target;

        /// <summary>
        /// Question-based field input in row 4, column 1. Its selection is kept in step with
        /// new_array after edits that touch its fields.
        /// </summary>
        private WencaiInputNewModule Iwencai_input;
        #endregion

        #region constructor & Loaded

        /// <summary>
        /// The board type is read from the target before init_module, because every lookup in the
        /// build uses m_bodertype.
        /// </summary>
        public custom_list_head_set_module(SecurityGridWidget target)
        {
            _target = target;
            m_bodertype = _target.m_board_type;
            init_module();

            //注册拖上事件方法
            handler = new custom_list_head_drag_drop_behavior();
            this.handler.Attach(this);
        }

        /// <summary>
        /// Detaches the drag behaviour now but keeps _target for five more seconds. Code that still
        /// runs in that window after release can use the grid.
        /// </summary>
        public void ReleaseControl()
        {
            if (this.handler != null)
            {
                this.handler.Detach();
            }
            // Send priority is one of the highest dispatcher priorities, so the tick runs ahead of
            // most queued UI work once the five seconds have passed.
            release_timer = new DispatcherTimer(DispatcherPriority.Send);
            release_timer.Interval = new TimeSpan(0, 0, 0, 5);
            release_timer.Tick += (sender, e) =>
            {
                _target = null;
                release_timer.Stop();
                release_timer = null;
            };
            release_timer.Start();
        }

        /// <summary>
        /// Declared async void so it can await the third pool section. Everything before the await
        /// runs inside the constructor; the rest runs later on the dispatcher, after the
        /// constructor has returned.
        /// </summary>
        private async void init_module()
        {
            #region init layout
            // Fixed-width root panel. LastChildFill is off so the docked grid keeps its own
            // height.
            DockPanel content_panel = new DockPanel() { Width = 716 };
            this.Content = content_panel;
            content_panel.LastChildFill = false;

            this.grid.Margin = new Thickness(6, 6, 6, 0);
            // The RowDefinitions indexes 0 to 5 used below rely on this call having created six
            // rows.
            grid.set_grid_column_row(1, 6);

            // init raw and column parameter;
            grid.RowDefinitions[0].Height = new GridLength(32);
            // Row heights: 35 for the title, Auto for the selected strip and the pool label, 240
            // for the pool and question input, and 52 for the save and close buttons.
            grid.RowDefinitions[1].Height = new GridLength(35);
            grid.RowDefinitions[2].Height = GridLength.Auto;
            grid.RowDefinitions[3].Height = GridLength.Auto;
            grid.RowDefinitions[4].Height = new GridLength(240);
            grid.RowDefinitions[5].Height = new GridLength(52);


            // Background frame that spans rows 1 to 4, so the title, the strip, the label and the
            // pool share one border.
            var boder = new Border { BorderThickness = new Thickness(1) };
            boder.SetBorderBrushKey("L2");
            boder.SetBackgroundKey("F2");
            grid.Children.Add(boder);
            Grid.SetRow(boder, 1);
            Grid.SetRowSpan(boder, 4);
            content_panel.Children.Add(grid);

            DockPanel.SetDock(grid, Dock.Top);

            this.selected_grid.Margin = new Thickness(0, 0, 0, 0);

            Border boder_hrline = new Border() { Height = 1, BorderThickness = new Thickness(0, 0, 0, 1), Margin = new Thickness(16, 0, 16, 0) };
            // The strip has a fixed height of 164, and the vertical scroll bar appears once the
            // selected rows need more than that.
            ScrollViewer selected_scroll = new ScrollViewer()
            {
                Height = 164,
                Width = 700,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Margin = new Thickness(0, 0, 0, 6),
                Content = this.selected_grid
            };

            boder_hrline.SetBorderBrushKey(BrushKeys.L2);
            grid.Children.Add(selected_scroll);
            Grid.SetColumnSpan(selected_scroll, 2);
            Grid.SetRow(selected_scroll, 2);
            grid.Children.Add(boder_hrline);
            Grid.SetColumnSpan(boder_hrline, 2);
            Grid.SetRow(boder_hrline, 2);
            boder_hrline.VerticalAlignment = VerticalAlignment.Bottom;

            Label tst = new Label() { Height = 2, VerticalAlignment = VerticalAlignment.Bottom };
            grid.Children.Add(tst);
            Grid.SetColumnSpan(tst, 2);
            Grid.SetRow(tst, 2);

            ScrollViewer select_scroll = new ScrollViewer();
            select_scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            DockPanel dock_un_select = new DockPanel();
            select_scroll.Content = dock_un_select;
            var r_boder = new Border() { Child = select_scroll, BorderThickness = new Thickness(1) };
            r_boder.SetBorderBrushKey(BrushKeys.L2);
            r_boder.Margin = new Thickness(1);

            this.unSelected_grid.VerticalAlignment = VerticalAlignment.Top;

            TextBlock text_tip = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Text = "待选表头项", Padding = new Thickness(12, 6, 6, 6) };
            text_tip.SetForegroundKey(BrushKeys.C1);
            grid.Children.Add(text_tip);
            Grid.SetRow(text_tip, 3);
            this.unSelected_grid.Margin = new Thickness(0, 40, 40, 0);
            dock_un_select.Children.Add(this.unSelected_grid);
            DockPanel.SetDock(this.unSelected_grid, Dock.Top);

            grid.Children.Add(r_boder);
            Grid.SetRow(r_boder, 4);

            #endregion

            // Sizes the first section from the full, unfiltered list. With 15 definitions, 15 / 6
            // + 1 = 3 rows; with 5, 5 / 6 + 1 = 1, raised to the minimum of 2.
            var hq_unselect_array = Weldalio.Sdk.list_head_scheme_manager.instance.get_items_defs(m_bodertype, board_type.unselect_type_70).ToArray();
            hq_section_row_count = Math.Max((hq_unselect_array.Length / UnSelectedColumnCount) + 1, 2);

            var cw_unselect_array = Weldalio.Sdk.list_head_scheme_manager.instance.get_items_defs(m_bodertype, board_type.unselect_type_71).ToArray();
            cw_section_row_count = Math.Max((cw_unselect_array.Length / UnSelectedColumnCount) + 1, 2);

            // The third section's size uses a constant of 10 instead of a list, giving 10 / 6 + 1
            // = 2 rows, the same as the minimum.
            special_section_row_count = Math.Max((10 / UnSelectedColumnCount) + 1, 2);

            // One column per pool button plus the label column, and the rows of all three sections
            // stacked. Later placement uses these row offsets directly.
            this.unSelected_grid.set_grid_column_row(UnSelectedColumnCount + 1, hq_section_row_count + cw_section_row_count + special_section_row_count);

            // All pool rows start at the button height. The section builders then collapse rows
            // beyond the first two of each section while the section is not expanded.
            for (int i = 0; i < (hq_section_row_count + cw_section_row_count + special_section_row_count); ++i)
            {
                this.unSelected_grid.RowDefinitions[i].Height = new GridLength(unselected_button_height);
            }
            // Column 0 is the label column holding each section's title and expand icons.
            this.unSelected_grid.ColumnDefinitions[0].Width = new GridLength(70);

            // Must follow the row sizing above, because the builders set heights on row
            // definitions by index.
            init_unselect_panel();

            // The remaining steps run only after the third section is ready.
            await init_special_unselect();

            // init_set_panel creates Iwencai_input, so the subscription below must come after it.
            init_accept_button();
            init_selected_panel();
            init_set_panel();

            this.Iwencai_input.SubPanelTab.SelectionChanged += on_sub_panel_selection_changed;


            // User schemes and named boards report the page opening with different action IDs.
            // Other board types send nothing.
            if (m_bodertype >= board_type.user_type_40 && m_bodertype <= board_type.user_type_44)
            {
                WeldalioBratenor.Current.SendActionAnywhere(24913, PageNames.FavouritesPage, BratenorInputDevice.Mouse, BratenorUserInput.click, BratenorBurying.activation, "表头项编辑页面", "show");
            }
            else if (ListHeadSchemeReleated.BoardNames.ContainsKey(m_bodertype))
            {
                WeldalioBratenor.Current.SendActionAnywhere(24997, ListHeadSchemeReleated.BoardNames[m_bodertype], BratenorInputDevice.Mouse, BratenorUserInput.click, BratenorBurying.activation, "表头项编辑页面", "show");
            }
        }

        /// <summary>
        /// Builds the scheme bar, the title row and the question input. The scheme selector and the
        /// more button are added only for user schemes, while the reset button is always added.
        /// </summary>
        private void init_set_panel()
        {
            scheme_bar.LastChildFill = false;
            Grid.SetColumnSpan(scheme_bar, 2);
            // Only user_type_40 to user_type_44 are switchable schemes; BoadTypeChanged reacts to
            // the selector's changes.
            if (m_bodertype >= board_type.user_type_40 && m_bodertype <= board_type.user_type_44)
            {
                scheme_selected = new head_scheme_selected_control(m_bodertype) { Height = 22 };
                scheme_bar.Children.Add(scheme_selected);
                scheme_selected.BoardChanged += BoadTypeChanged;
                CreateMoreButton();
            }
            grid.Children.Add(scheme_bar);

            Button reset_button = new Button() { Margin = new Thickness(5, 0, 5, 0) };
            reset_button.Width = 84;
            reset_button.Height = 22;
            reset_button.Padding = ThickNessHelper.zero;

            Label download = new Label() { Content = "恢复默认", Padding = new Thickness(0, 0, 0, 0), Height = 20, VerticalContentAlignment = VerticalAlignment.Top };
            WeldalioIcon shared_image = new WeldalioIcon("DrawingGroup.Recover", BrushKeys.C2, BrushKeys.C2) { SizePattern = IconSizePattern.Small };
            DockPanel reset_panel = new DockPanel() { VerticalAlignment = VerticalAlignment.Bottom, Height = 20 };
            // The reset button swaps its label and icon between C2 and C4 on hover, setting both
            // the normal and the hover fill of the icon.
            reset_panel.MouseLeave += (s, e) =>
            {
                download.SetForegroundKey(BrushKeys.C2);
                shared_image.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.C2);
                shared_image.SetResourceReference(WeldalioIcon.IconHoverFillProperty, BrushKeys.C2);
            };
            reset_panel.MouseEnter += (s, e) =>
            {
                download.SetForegroundKey(BrushKeys.C4);
                shared_image.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.C4);
                shared_image.SetResourceReference(WeldalioIcon.IconHoverFillProperty, BrushKeys.C4);
            };
            reset_panel.AddChild(download, Dock.Right);
            reset_panel.AddChild(shared_image, Dock.Right);
            reset_button.Content = reset_panel;
            shared_image.Padding = new Thickness(5, 0, 5, 0);
            reset_button.Click += on_reset_default_quetion;
            scheme_bar.Children.Add(reset_button);
            DockPanel.SetDock(reset_button, Dock.Right);

            DockPanel title_panel = new DockPanel() { Margin = new Thickness(8, 3, 0, 3), LastChildFill = false };
            TextBlock title_text = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Text = "已选表头项" };
            title_text.SetForegroundKey(BrushKeys.C1);
            title_panel.Children.Add(title_text);
            title_text = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Text = "(可拖动调整顺序，灰色表头项远航版暂不支持)" };
            title_text.SetForegroundKey(BrushKeys.C2);
            title_panel.Children.Add(title_text);
            grid.Children.Add(title_panel);
            Grid.SetColumnSpan(title_panel, 2);
            Grid.SetRow(title_panel, 1);

            // The input starts with the working selection if one exists, otherwise with the grid's
            // current heads, so it marks the fields already in use.
            Iwencai_input = new WencaiInputNewModule(new_array != null ? new_array : _target.get_real_array(), new RoutedEventHandler(on_add_iwenci_data), IwncaiType.Default);
            grid.Children.Add(Iwencai_input);
            Grid.SetColumn(Iwencai_input, 1);
            Grid.SetRow(Iwencai_input, 4);
        }

        /// <summary>
        /// Adds the three-dot button to the scheme bar, docked right, which opens the rename/remove
        /// menu.
        /// </summary>
        private void CreateMoreButton()
        {
            this.more_button.Width = 34;
            this.more_button.Margin = new Thickness(0, 0, 0, 0);
            this.more_button.Content = new Label() { Content = new WeldalioIcon("ThreeDot"), Width = 20 };
            this.more_button.Padding = new Thickness(5, 0, 5, 0);
            this.more_button.Click += this.on_show_more_menu;

            scheme_bar.Children.Add(more_button);
            DockPanel.SetDock(more_button, Dock.Right);
        }

        /// <summary>
        /// Builds the menu on first use only, so the remove handler is attached once even though
        /// the button can be clicked many times.
        /// </summary>
        private void on_show_more_menu(object sender, RoutedEventArgs e)
        {
            if(this.more_menu == null)
            {
                this.more_menu = new ContextMenu();
                MenuItem rename_item = new MenuItem() { Header = "重命名方案" };
                rename_item.Click += on_rename_scheme;
                this.remove_menu.Click += on_remove_scheme;
                this.more_menu.Items.Add(rename_item);
                this.more_menu.Items.Add(this.remove_menu);
                this.more_menu.PlacementTarget = this.more_button;
                this.more_menu.Placement = PlacementMode.Bottom;
            }
            // Refreshed on every opening, because the scheme in use can change between openings. A
            // scheme that is in use cannot be removed.
            this.remove_menu.IsEnabled = !list_head_scheme_manager.instance.IsUsed(m_bodertype);
            this.more_menu.IsOpen = true;
        }

        /// <summary>
        /// Delegates the rename to the selector and shows a two-second tip only when it reports
        /// success.
        /// </summary>
        private void on_rename_scheme(object sender, RoutedEventArgs e)
        {
            if (this.scheme_selected.Rename())
            {
                ToolTimerTip.instance.SetTarget(this);
                ToolTimerTip.instance.SetTip("修改名称成功");
                ToolTimerTip.instance.ShowSeconds(2);
            }
        }

        /// <summary>
        /// Checks that the scheme is not in use, asks for confirmation, removes the scheme and
        /// switches the selector to favorite_type.
        /// </summary>
        private void on_remove_scheme(object sender, RoutedEventArgs e)
        {
            // Also checked here, because the menu entry's enabled state was set when the menu
            // opened.
            if (list_head_scheme_manager.instance.IsUsed(m_bodertype))
            {
                MessageBox.Show("不能删除应用中的方案", "提示");
                e.Handled = true;
                return;
            }
            WeldalioWindow module_window = new WeldalioWindow(false, false) { Owner = WeldalioWindow.GetParentWindow(this), Width = 320, Height = 160 };
            var time = new SchemeTipImageQuestion("您要删除该表头方案吗?");
            module_window.Content = time;
            module_window.HideMaxAndMinBtn();
            module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            module_window.Focus();
            module_window.Loaded += (_sender, _e) => {
                if (module_window.CaptionBar == null)
                {
                    return;
                }
                module_window.SetTitleContent("删除方案");
            };
            // Cancelling returns before is_modifyed is cleared, so pending edits are kept.
            bool? isSaved = module_window.ShowDialog();
            if (isSaved.Value)
            {
                list_head_scheme_manager.instance.remove_data(m_bodertype,true);
            }
            else
            {
                return;
            }
            // Unsaved edits belonged to the removed scheme, so they are dropped rather than
            // prompted for.
            is_modifyed = false;
            // The selector moves to the manager's favorite scheme after the removal.
            var new_board_type = list_head_scheme_manager.instance.favorite_type;
            this.scheme_selected.set_board_type(new_board_type);
            ToolTimerTip.instance.SetTarget(this);
            ToolTimerTip.instance.SetTip("删除方案成功");
            ToolTimerTip.instance.ShowSeconds(2);
        }

        /// <summary>
        /// Reacts to the scheme selector. It asks to save pending edits, then loads the chosen
        /// scheme's heads and rebuilds both panels.
        /// </summary>
        private void BoadTypeChanged(head_scheme_selected_change_EventArgs args)
        {
            // Runs before m_bodertype changes, so a save from the prompt is written to the scheme
            // being left.
            if (this.is_modifyed)
            {
                this.pop_save_tip();
                this.reset_scheme_bar();
            }
            // A pre-change notice only gets the save prompt; the switch itself comes with a later
            // event.
            if (args.isPreChanging)
            {
                return;
            }
            var new_type = args.type;
            this.m_bodertype = new_type;
            // If the manager throws for the new type, the heads of user_type_40 are loaded
            // instead, while m_bodertype keeps the new type.
            try
            {
                new_array = list_head_scheme_manager.instance.get_items_defs(new_type).ToArray();
            }
            catch(Exception)
            {
                new_array = list_head_scheme_manager.instance.get_items_defs(board_type.user_type_40).ToArray();
            }
            reset_selected_panel();
            reset_un_selected_panel();
            // Keeps the question input's marks in line with the newly loaded heads.
            if(this.Iwencai_input != null)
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

        #endregion

        #region private function


        /// <summary>
        /// Replaces the box text with the name the manager returns for the current scheme. The text
        /// is written back only when it differs.
        /// </summary>
        private void check_textbox_name(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBox target = sender as TextBox;
            string new_name = list_head_scheme_manager.instance.GetCheckName(m_bodertype, target.Text);
            if (new_name != target.Text)
            {
                target.Text = new_name;
            }
        }

        /// <summary>
        /// Builds the first two pool sections from m_bodertype and the current selection, so
        /// callers set both before calling it.
        /// </summary>
        private void init_unselect_panel()
        {
            init_hq_unselect();
            init_cw_unselect();
        }

        /// <summary>
        /// Places buttons for the first section's definitions that are not yet selected, six per
        /// row from row 0, and sizes that section's rows from the expand state.
        /// </summary>
        private void init_hq_unselect()
        {
            RelatedQuotationDefinition[] unselect_array = list_head_scheme_manager.instance.get_items_defs(m_bodertype,board_type.unselect_type_70).ToArray();
            // Same fallback as elsewhere: the working copy if one exists, otherwise the grid's
            // current heads.
            RelatedQuotationDefinition[] select_array = new_array == null ? _target.get_real_array() : new_array;

            DockPanel section_panel = new DockPanel();


            TextBlock text_tip = new TextBlock() { Padding = new Thickness(3, 0, 3, 0) };
            text_tip.TextTrimming = TextTrimming.None;
            text_tip.VerticalAlignment = VerticalAlignment.Center;
            text_tip.Text = "行情";
            text_tip.SetFontSizeKey(FontKeys.Smaller);
            text_tip.Tag = "行情";
            text_tip.SetForegroundKey(BrushKeys.C2);

            // The label and both icons lead to on_expand_mouse_down with the label as sender. The
            // handler uses the label's Tag to tell the sections apart.
            text_tip.MouseDown += on_expand_mouse_down;

            section_panel.Children.Add(text_tip);

            HqExpandImage = new WeldalioIcon("DrawingGroup.Expand");
            HqExpandImage.SizePattern = IconSizePattern.Small;
            HqExpandImage.MouseDown += (sender, e) => { on_expand_mouse_down(text_tip, e); };

            section_panel.Children.Add(HqExpandImage);

            HqCollapseImage = new WeldalioIcon("DrawingGroup.DiyRight");
            HqCollapseImage.SizePattern = IconSizePattern.Small;
            HqCollapseImage.MouseDown += (sender, e) => { on_expand_mouse_down(text_tip, e); };

            section_panel.Children.Add(HqCollapseImage);
            // No row is set, so the label sits in row 0, column 0, beside the first row of its
            // buttons.
            unSelected_grid.Children.Add(section_panel);
            section_panel.HorizontalAlignment = HorizontalAlignment.Right;
            int column_index = 0, column_temp = 0, row_temp = 0;
            foreach (RelatedQuotationDefinition unselect_def in unselect_array)
            {
                if (unselect_def != null)
                {
                    // Heads already selected are skipped. Array.IndexOf compares with Equals, so a
                    // matching definition counts as selected even if it is a different object.
                    if (Array.IndexOf(select_array, unselect_def) >= 0)
                    {
                        continue;
                    }
                    Button t = new Button() { Height = 26 };

                    Button temp_button = t;

                    temp_button.Width = 84;

                    temp_button.SetBackgroundKey("F3");
                    temp_button.SetBorderBrushKey("L2");
                    temp_button.PreviewMouseDown += this.on_un_selected_click;
                    temp_button.Name = "unselected";
                    temp_button.Margin = new Thickness(3, 3, 0, 3);
                    TextBlock _tb = new TextBlock() { Text = unselect_def.name };
                    _tb.SetBackgroundKey("DataFieldValue");
                    temp_button.Tag = unselect_def;
                    temp_button.Content = unselect_def.name;
                    // The position comes from the count of placed buttons, not the list index. The
                    // 8th placed button (column_index 7) goes to column 7 % 6 + 1 = 2, row 7 / 6 =
                    // 1.
                    column_temp = column_index % UnSelectedColumnCount;
                    row_temp = column_index / UnSelectedColumnCount;

                    this.unSelected_grid.Children.Add(temp_button);
                    Grid.SetColumn(temp_button, column_temp + 1);

                    Grid.SetRow(temp_button, row_temp);

                    column_index++;
                }
            }
            // Recorded after filtering, so the expand icons reflect only buttons that are shown.
            this.hq_buttons_count = column_index;
            // Rows 0 and 1 always keep their height. Rows from 2 up get 38 only while expanded and
            // only up to the last placed button's row; otherwise they get 0.
            for (int i = 2; i < hq_section_row_count; ++i)
            {
                unSelected_grid.RowDefinitions[i].Height = is_hq_expand ? ((i <= row_temp) ? new GridLength(unselected_button_height) : new GridLength(0)) : new GridLength(0);
            }

            // Must come after hq_buttons_count is updated, since it decides from that count.
            SethqExpandStatus();

        }

        /// <summary>
        /// Same as init_hq_unselect for the second section, with every row shifted down by
        /// hq_section_row_count.
        /// </summary>
        private void init_cw_unselect()
        {
            RelatedQuotationDefinition[] unselect_array = list_head_scheme_manager.instance.get_items_defs(m_bodertype,board_type.unselect_type_71).ToArray();
            RelatedQuotationDefinition[] select_array = new_array == null ? _target.get_real_array() : new_array;


            DockPanel section_panel = new DockPanel();

            TextBlock text_tip = new TextBlock() { Padding = new Thickness(3, 0, 3, 0) };
            text_tip.TextTrimming = TextTrimming.None;
            text_tip.VerticalAlignment = VerticalAlignment.Center;
            text_tip.Text = "财务";
            text_tip.SetFontSizeKey(FontKeys.Smaller);
            text_tip.Tag = "财务";
            text_tip.SetForegroundKey(BrushKeys.C2);
            text_tip.MouseDown += on_expand_mouse_down;

            section_panel.Children.Add(text_tip);

            CwExpandImage = new WeldalioIcon("DrawingGroup.Expand");
            CwExpandImage.SizePattern = IconSizePattern.Small;
            CwExpandImage.MouseDown += (sender, e) => { on_expand_mouse_down(text_tip, e); };

            section_panel.Children.Add(CwExpandImage);

            CwCollapseImage = new WeldalioIcon("DrawingGroup.DiyRight");
            CwCollapseImage.SizePattern = IconSizePattern.Small;
            CwCollapseImage.MouseDown += (sender, e) => { on_expand_mouse_down(text_tip, e); };

            section_panel.Children.Add(CwCollapseImage);


            unSelected_grid.Children.Add(section_panel);
            section_panel.HorizontalAlignment = HorizontalAlignment.Right;
            // The section label goes to the first row of the second section.
            Grid.SetRow(section_panel, hq_section_row_count);

            int column_index = 0, column_temp = 0, row_temp = 0;
            foreach (RelatedQuotationDefinition unselect_def in unselect_array)
            {
                if (unselect_def != null)
                {


                    if (Array.IndexOf(select_array, unselect_def) >= 0)
                    {
                        continue;
                    }


                    Button t = new Button() { Height = 26 };

                    Button temp_button = t;



                    temp_button.SetBackgroundKey("F3");
                    temp_button.SetBorderBrushKey("L2");

                    temp_button.Width = 84;
                    temp_button.PreviewMouseDown += this.on_un_selected_click;
                    temp_button.Name = "unselected";
                    temp_button.Margin = new Thickness(3, 3, 0, 3);
                    TextBlock _tb = new TextBlock() { Text = unselect_def.name };
                    _tb.SetBackgroundKey("DataFieldValue");

                    temp_button.Tag = unselect_def;
                    temp_button.Content = unselect_def.name;
                    column_temp = column_index % UnSelectedColumnCount;
                    // Example with hq_section_row_count 3: the 7th placed button goes to row 6 / 6
                    // + 3 = 4, the second row of this section.
                    row_temp = column_index / UnSelectedColumnCount + hq_section_row_count;

                    this.unSelected_grid.Children.Add(temp_button);
                    Grid.SetColumn(temp_button, column_temp + 1);

                    Grid.SetRow(temp_button, row_temp);
                    column_index++;
                }
            }
            this.cw_buttons_count = column_index;
            // The first two rows of this section, at hq_section_row_count and the row after it,
            // always stay visible. Only the rows after them collapse.
            for (int i = hq_section_row_count + 2; i < hq_section_row_count + cw_section_row_count; ++i)
            {
                unSelected_grid.RowDefinitions[i].Height = is_cw_expand ? ((i <= row_temp) ? new GridLength(unselected_button_height) : new GridLength(0)) : new GridLength(0);
            }

            SetCwExpandStatus();
        }

        private void addSpecailTip()
        {
        }

        /// <summary>
        /// Fills the third section from the given definitions, below the first two sections, with
        /// the same filtering and six-per-row layout. Its buttons also update SpecailReplyList.
        /// </summary>
        private void set_specail_panel(RelatedQuotationDefinition[] ReplyArray)
        {
             var SpecialReply = ReplyArray;
            RelatedQuotationDefinition[] select_array = new_array == null ? _target.get_real_array() : new_array;

            int column_index = 0, column_temp = 0, row_temp = 0;
            foreach (RelatedQuotationDefinition unselect_def in SpecialReply)
            {
                if (unselect_def != null)
                {
                    if (Array.IndexOf(select_array, unselect_def) >= 0)
                    {
                        continue;
                    }

                    Button temp_button = new Button();
                    temp_button.Width = 80;
                    temp_button.SetBackgroundKey("F3");
                    temp_button.SetBorderBrushKey("L2");
                    temp_button.Name = "unselected";
                    // The entry is removed from SpecailReplyList before on_un_selected_click
                    // rebuilds the pool, so the rebuilt section is made from the shortened list.
                    temp_button.PreviewMouseDown += (sender, e) =>
                    {
                        var tag = temp_button.Tag as RelatedQuotationDefinition;
                        if (SpecailReplyList != null && tag != null)
                        {
                            SpecailReplyList.Remove(tag);
                            this.special_buttons_count--;
                        }
                        this.on_un_selected_click(sender, e);
                    };
                    temp_button.Margin = new Thickness(3, 3, 0, 3);
                    TextBlock _tb = new TextBlock() { Text = unselect_def.name };
                    _tb.SetBackgroundKey("DataFieldValue");

                    temp_button.Tag = unselect_def;
                    temp_button.Content = unselect_def.name;
                    column_temp = column_index % UnSelectedColumnCount;
                    // Offset by both earlier sections. With 3 and 2 rows, the first button lands
                    // in row 5.
                    row_temp = column_index / UnSelectedColumnCount + hq_section_row_count + cw_section_row_count;

                    this.unSelected_grid.Children.Add(temp_button);
                    Grid.SetColumn(temp_button, column_temp + 1);

                    Grid.SetRow(temp_button, row_temp);
                    column_index++;
                }
            }
            // Overwrites the count that the click handler decremented, matching it to the buttons
            // just placed.
            this.special_buttons_count = column_index;
            // As in the other sections, the first two rows stay visible and the rows after them
            // collapse while the section is not expanded.
            for (int i = hq_section_row_count + cw_section_row_count + 2; i < hq_section_row_count + cw_section_row_count + special_section_row_count; ++i)
            {
                unSelected_grid.RowDefinitions[i].Height = is_special_expand ? ((i <= row_temp) ? new GridLength(unselected_button_height) : new GridLength(0)) : new GridLength(0);
            }
        }

        /// <summary>
        /// Builds the right-click menu shared by all removable selected heads. Which head it acts
        /// on comes from def_menu_targe, set when the menu opens.
        /// </summary>
        private ContextMenu CreatedefMenu()
        {
            ContextMenu _m = new ContextMenu();
            def_rename_item.Header = "重命名";
            def_rename_item.Click += this.on_rename_def;
            _m.Items.Add(this.def_rename_item);

            MenuItem delete_def_item = new MenuItem();
            _m.Items.Add(delete_def_item);
            delete_def_item.Header = "删除此项";
            delete_def_item.Click += on_del_def;
            return _m;
        }

        /// <summary>
        /// Opens a rename dialog prefilled with the button's text. On confirmation it writes the
        /// new name to both the button text and the definition in its Tag.
        /// </summary>
        private void on_rename_def(object sender, RoutedEventArgs e)
        {
            if (def_menu_targe == null)
            {
                return;
            }
            // The selected-head buttons get a TextBlock as Content in init_selected_panel, which
            // this cast relies on.
            TextBlock target_textblock = def_menu_targe.Content as TextBlock;

            var _c = new Colum_def_rename_ctrl(target_textblock.Text);
            _c.MessageTitle.Visibility = Visibility.Collapsed;
            _c.RightButton.SetContentKey("Common.DialogCancel");
            WeldalioWindow _w = _c.MakeNotifyWindow(_c, 318, 157, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "重命名");
            _w.Owner = WeldalioWindow.GetParentWindow(this);
            _w.ShowInTaskbar = false;
            bool? f = _w.ShowDialog();
            // The definition object is renamed in place; new_array is not replaced, but the change
            // is flagged for saving.
            if (f != null && f == true)
            {
                target_textblock.Text = _c.InputTextBox.Text;
                ((def_menu_targe.Tag) as RelatedQuotationDefinition).name = target_textblock.Text;
                is_modifyed = true;
            }
        }

        /// <summary>
        /// Removes the head under the shared menu from the working selection and rebuilds both
        /// panels. It behaves like clicking the head's close mark.
        /// </summary>
        private void on_del_def(object sender, RoutedEventArgs e)
        {
            if (def_menu_targe != null)
            {
                RelatedQuotationDefinition[] select_array = new_array == null ? _target.get_real_array() : new_array;
                if (Array.IndexOf(select_array, def_menu_targe.Tag as RelatedQuotationDefinition) >= 0)
                {
                    // The array is one shorter. The copy drops entries that are reference-equal to
                    // the button's definition.
                    RelatedQuotationDefinition[] real_array = new RelatedQuotationDefinition[select_array.Length - 1];
                    int real_index = 0;
                    foreach (RelatedQuotationDefinition def in select_array)
                    {
                        if (def != def_menu_targe.Tag)
                        {
                            real_array[real_index] = def;
                            real_index++;
                        }
                    }
                    new_array = real_array;
                    is_modifyed = true;

                    // Clears any drag state so the rebuild does not leave a gap.
                    set_avtive_button(-1, -1, null);
                    reset_selected_panel();

                    reset_un_selected_panel();
                    // Only definitions with question text belong to the question input, so only
                    // those removals are passed on to it.
                    if (def_menu_targe.Tag != null && def_menu_targe.Tag is RelatedQuotationDefinition && !String.IsNullOrEmpty((def_menu_targe.Tag as RelatedQuotationDefinition).itext))
                    {
                        this.Iwencai_input.selected_array = new_array;
                    }
                }
            }
        }
        /// <summary>
        /// Records which button opened the shared menu. Renaming is offered only for heads whose
        /// definition has a related_obj.
        /// </summary>
        private void on_def_menu_opening(object sender, ContextMenuEventArgs e)
        {
            def_menu_targe = sender as ClosableButton;
            var def = (def_menu_targe.Tag as RelatedQuotationDefinition);
            this.def_rename_item.IsEnabled = def.related_obj != null;

        }

        /// <summary>
        /// Lays out the selected heads in a 7-column grid in array order. It skips the sort item
        /// and the dragged button, and leaves the gap cell empty.
        /// </summary>
        private void init_selected_panel()
        {
            RelatedQuotationDefinition[] selected_array = new_array == null ? _target.get_real_array() : new_array;

            int avtive_def_count = selected_array.Length;

            // Rounds up. For example, 16 heads give 16 / 7 = 2 with remainder 2, so 3 rows.
            int rowCount = (avtive_def_count / ColumnCount);
            if ((avtive_def_count % ColumnCount) != 0)
            {
                rowCount++;
            }
            int columnCount = ColumnCount;
            this.selected_grid.Width = 670;
            this.selected_grid.set_grid_column_row(columnCount, rowCount);

            foreach (System.Windows.Controls.RowDefinition r in this.selected_grid.RowDefinitions)
            {
                r.Height = new GridLength(unselected_button_height, GridUnitType.Pixel);
            }

            int index = 0;

            foreach (RelatedQuotationDefinition def in selected_array)
            {
                // A null entry ends the layout; no later heads are placed.
                if (def == null)
                {
                    return;
                }
                // 排序项
                if(def.id == 0 && def.name == "排序")
                {
                    // The sort item is not drawn and takes no cell. This is why
                    // insert_active_button shifts its drop index by one when the sort item comes
                    // first.
                    continue;
                }
                ClosableButton temp_button = new ClosableButton();
                temp_button.Width = 84;
                temp_button.PreviewMouseLeftButtonDown += on_selected_button_mouse_down;

                temp_button.SetForegroundKey(BrushKeys.C2);

                temp_button.Name = "selected";


                TextBlock temp_text = new TextBlock() { Text = def.name };


                // Names of five or more characters get a tooltip with the full name.
                if (def.name.Length >= 5)
                {
                    TextBlock text_tip = new TextBlock() { Text = def.name };
                    temp_text.ToolTip = text_tip;
                }
                // The code and name heads get the close mark hidden through a resource and get no
                // context menu.
                if (def.id == (long)QuoteFields.full_code.FieldID || def.id == (long)QuoteFields.security_name.FieldID)
                {
                    temp_button.Resources["custom_button_close_parth_visibility"] = Visibility.Collapsed;

                }
                else
                {
                    // The menu is created once and shared by all buttons.
                    if (this.ColumnDefMenu == null)
                    {
                        this.ColumnDefMenu = this.CreatedefMenu();
                    }

                    temp_button.ContextMenu = this.ColumnDefMenu;
                    temp_button.ContextMenuOpening += this.on_def_menu_opening;
                }




                temp_button.Tag = def;
                // Heads whose id is in UnSurportIds get the F3 background and L2 border.
                if (list_head_scheme_manager.UnSurportIds.IndexOf((uint)def.id) >= 0)
                {
                    temp_button.SetBackgroundKey("F3");
                    temp_button.SetBorderBrushKey("L2");
                    temp_button.Content = temp_text;
                }
                else
                {
                    temp_button.Content = temp_text;
                }
                // The cell comes from a running index, not the array position, because skipped
                // entries take no cell.
                int column_index = index % ColumnCount;
                int row_index = index / ColumnCount;
                // The dragged head is left out entirely, so the heads after it move up one cell.
                if (active_button == null || active_button.Tag != def)
                {
                    // Leaves the gap empty. With blank_row 0 and blank_col 2, heads go to cells 0
                    // and 1, cell 2 is skipped, and the next head goes to cell 3.
                    if (column_index == blank_col && row_index == blank_row)
                    {
                        index++;

                        column_index = index % ColumnCount;
                        row_index = index / ColumnCount;
                    }


                    this.selected_grid.Children.Add(temp_button);
                    Grid.SetColumn(temp_button, column_index);
                    Grid.SetRow(temp_button, row_index);
                    index++;
                }
            }
        }

        #endregion

        #region UI event
        /// <summary>
        /// Asks for confirmation, then loads the system default heads for the current board into
        /// the working selection and marks it modified. The reset is saved only later, through
        /// save_scheme.
        /// </summary>
        private void on_reset_default_quetion(object sender, RoutedEventArgs e)
        {
            WeldalioWindow module_window = new WeldalioWindow(false, false) { Owner = Window.GetWindow(this), Width = 370, Height = 170 };
            SchemeTipImageQuestion question = new SchemeTipImageQuestion("您要恢复默认方案吗?");
            module_window.Content = question;
            module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            module_window.Focus();
            module_window.HideMaxAndMinBtn();
            module_window.Loaded += (sender1, e1) =>
            {
                module_window.SetTitleContent("恢复默认方案");
            };
            if (module_window.ShowDialog().Value)
            {
                // All user schemes share the defaults of user_type_40.
                board_type t = m_bodertype;
                if (t >= board_type.user_type_40 && t <= board_type.user_type_44)
                {
                    t = board_type.user_type_40;
                }
                // If no system defaults exist for the board, the scheme's stored heads are used
                // instead. If both are null, nothing is loaded, but the flag is still set.
                var data_def_list = list_head_scheme_manager.instance.GetSystemItemsDefs(t);
                if (data_def_list == null)
                {
                    data_def_list = list_head_scheme_manager.instance.get_items_defs(m_bodertype);
                }
                if (data_def_list != null)
                {
                    new_array = data_def_list.ToArray();
                    reset_selected_panel();
                    reset_un_selected_panel();
                    if (this.Iwencai_input != null)
                    {
                        this.Iwencai_input.selected_array = new_array;
                    }
                }
                is_modifyed = true;
                module_window.Close();
            }
            // Sent whether or not the dialog was confirmed.
            WeldalioBratenor.Current.SendActionInPage(24950, BratenorInputDevice.Mouse, BratenorUserInput.click, BratenorBurying.activation, "恢复默认", "表头项");
        }

        /// <summary>
        /// Shows the first hidden scheme button in the bar as a new scheme. It fills the scheme
        /// with the system defaults of user_type_40 and stores it at once.
        /// </summary>
        private void on_new_scheme(object sender, RoutedEventArgs e)
        {
            if (this.is_modifyed)
            {
                pop_save_tip();
            }
            bool begin = false;
            bool king = false;
            // Order of children matters: the first collapsed ClosableButton becomes the new
            // scheme, and any later collapsed one sets king.
            foreach (object panel_child in this.scheme_bar.Children)
            {
                if (panel_child is ClosableButton)
                {
                    ClosableButton closable_button = panel_child as ClosableButton;
                    if (closable_button.Visibility == Visibility.Collapsed)
                    {
                        if (!begin)
                        {
                            begin = true;
                            board_type t = (board_type)(closable_button.Tag);
                            m_bodertype = t;
                            closable_button.Visibility = Visibility.Visible;
                            closable_button.IsChecked = true;

                            new_array = list_head_scheme_manager.instance.GetSystemItemsDefs(board_type.user_type_40).ToArray();
                            list_head_scheme_manager.instance.insert_data(m_bodertype, new_array,true);


                            reset_selected_panel();
                            reset_un_selected_panel();
                        }
                        else
                        {
                            king = true;
                        }
                    }
                }
                // Shown only if another collapsed scheme button came before it in the bar.
                if (panel_child is CornerRadius_button)
                {
                    (panel_child as CornerRadius_button).Visibility = king ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            WeldalioBratenor.Current.SendActionInPage(24928, BratenorInputDevice.Mouse, BratenorUserInput.click, BratenorBurying.activation, "新建方案", "表头项");
        }

        /// <summary>
        /// Shows the expand icon while collapsed and the collapse icon while expanded.
        /// </summary>
        private void SethqExpandStatus()
        {
            // The expand and collapse icons appear only when the buttons overflow the two
            // always-visible rows. Otherwise those rows hold them all.
            if (hq_buttons_count <= UnSelectedColumnCount * 2)
            {
                HqExpandImage.Visibility = System.Windows.Visibility.Collapsed;
                HqCollapseImage.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                HqExpandImage.Visibility = is_hq_expand ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                HqCollapseImage.Visibility = is_hq_expand ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Hides both icons of the second section at 8 or fewer buttons; above that, it shows the
        /// icon matching is_cw_expand.
        /// </summary>
        private void SetCwExpandStatus()
        {
            if (cw_buttons_count <= 8)
            {
                CwExpandImage.Visibility = System.Windows.Visibility.Collapsed;
                CwCollapseImage.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                CwExpandImage.Visibility = is_cw_expand ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                CwCollapseImage.Visibility = is_cw_expand ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Same rule for the third section, driven by special_buttons_count and is_special_expand.
        /// </summary>
        private void SetSpecailStatus()
        {
            if (special_buttons_count <= 8)
            {
                ExpandImage.Visibility = System.Windows.Visibility.Collapsed;
                CollapseImage.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                ExpandImage.Visibility = is_special_expand ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                CollapseImage.Visibility = is_special_expand ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toggles the section whose label Tag matches, updates its icons and opens or collapses
        /// its rows beyond the first two. Expanding the first two sections is also reported.
        /// </summary>
        private void on_expand_mouse_down(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender != null && sender is TextBlock)
            {
                string tag_name = (sender as TextBlock).Tag as string;
                if (tag_name == "行情")
                {
                    is_hq_expand = !is_hq_expand;

                    SethqExpandStatus();

                    // Rows below row_range open. With 15 buttons, row_range is 15 / 6 + 1 = 3, so
                    // row 2 is shown; collapsing sets every row from 2 up to 0.
                    var row_range = Math.Max((hq_buttons_count / UnSelectedColumnCount) + 1, 2);
                    for (int i = 2; i < hq_section_row_count; ++i)
                    {
                        unSelected_grid.RowDefinitions[i].Height = is_hq_expand ? ((i < row_range) ? new GridLength(unselected_button_height) : new GridLength(0)) : new GridLength(0);
                    }

                    if (is_hq_expand)
                    {
                        WeldalioBratenor.Current.SendActionInPage(24990, BratenorInputDevice.Mouse, BratenorUserInput.click, BratenorBurying.activation, "展开", "基础行情", "表头项");
                    }
                }
                if (tag_name == "财务")
                {
                    is_cw_expand = !is_cw_expand;

                    SetCwExpandStatus();

                    // Same calculation shifted by the first section's rows. With 10 buttons and 3
                    // rows in the first section, row_range is 2 + 3 = 5.
                    var row_range = Math.Max(cw_buttons_count / UnSelectedColumnCount + 1, 2) + hq_section_row_count;

                    for (int i = hq_section_row_count + 2; i < hq_section_row_count + cw_section_row_count; ++i)
                    {
                        unSelected_grid.RowDefinitions[i].Height = is_cw_expand ? ((i < row_range) ? new GridLength(unselected_button_height) : new GridLength(0)) : new GridLength(0);
                    }

                    if (is_cw_expand)
                    {
                        WeldalioBratenor.Current.SendActionInPage(24954, BratenorInputDevice.Mouse, BratenorUserInput.click, BratenorBurying.activation, "展开", "财务数据", "表头项");
                    }
                }
                if (tag_name == "精选")
                {
                    is_special_expand = !is_special_expand;

                    SetSpecailStatus();

                    // Shifted by both earlier sections.
                    var row_range = Math.Max(special_buttons_count / UnSelectedColumnCount + 1, 2) + hq_section_row_count + cw_section_row_count;
                    for (int i = hq_section_row_count + cw_section_row_count + 2; i < hq_section_row_count + cw_section_row_count + special_section_row_count; ++i)
                    {
                        unSelected_grid.RowDefinitions[i].Height = is_special_expand ? ((i < row_range) ? new GridLength(unselected_button_height) : new GridLength(0)) : new GridLength(0);
                    }
                }
            }
        }

        /// <summary>
        /// Removes a selected head when the hit lands on its close mark or its radioButtonBorder.
        /// Other hits inside the button do nothing here.
        /// </summary>
        private void on_selected_button_mouse_down(object sender, MouseButtonEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            Point cursor_position = e.GetPosition(this.selected_grid);
            System.Windows.IInputElement input_ele = this.selected_grid.InputHitTest(cursor_position);

            DependencyObject dependency_target = input_ele as DependencyObject;
            if (dependency_target == null)
            {
                return;
            }
            // Borders other than radioButtonBorder are ignored.
            if ((dependency_target is Border) && (dependency_target as Border).Name != "radioButtonBorder")
            {
                return;
            }
            // Paths and the radioButtonBorder lead to the owning ClosableButton, whose Tag is the
            // definition to remove.
            if (dependency_target is System.Windows.Shapes.Path || dependency_target is Border)
            {
                ClosableButton target = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<ClosableButton>(dependency_target);
                if (target != null)
                {
                    RelatedQuotationDefinition[] select_array = new_array == null ? _target.get_real_array() : new_array;

                    // Acts only if the definition is still in the working selection; the rebuilt
                    // array is one shorter.
                    if (Array.IndexOf<RelatedQuotationDefinition>(select_array, target.Tag as RelatedQuotationDefinition) >= 0)
                    {
                        int new_length = select_array.Length - 1;
                        RelatedQuotationDefinition[] real_array = new RelatedQuotationDefinition[new_length];
                        int real_index = 0;
                        foreach (RelatedQuotationDefinition def in select_array)
                        {
                            if (def != target.Tag)
                            {
                                // Keeps the copy inside the shorter array.
                                if(real_index < new_length)
                                {
                                    real_array[real_index] = def;
                                }
                              
                                real_index++;
                            }
                        }
                        new_array = real_array;
                        is_modifyed = true;

                        set_avtive_button(-1, -1, null);
                        reset_selected_panel();

                        reset_un_selected_panel();
                        // Only heads with question text are passed back to the question input.
                        if (target.Tag != null && target.Tag is RelatedQuotationDefinition && !String.IsNullOrEmpty((target.Tag as RelatedQuotationDefinition).itext))
                        {
                            this.Iwencai_input.selected_array = new_array;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Board type of the scheme being edited. It starts as the target grid's type and changes
        /// when the user switches schemes.
        /// </summary>
        private board_type m_bodertype
        {
            get
            {
                return _bodertype;
            }
            set
            {
                _bodertype = value;
            }
        }

        /// <summary>
        /// Handles presses on the scheme bar. A press on a scheme button's close mark or
        /// radioButtonBorder removes that scheme after confirmation. A press elsewhere on an
        /// unchecked scheme button switches to it.
        /// </summary>
        private void on_change_scheme_button_mouse_down(object sender, MouseButtonEventArgs e)
        {
            if (sender == null || scheme_bar == null)
            {
                return;
            }

            IInputElement input_ele = this.scheme_bar.InputHitTest(e.GetPosition(this.scheme_bar));

            if (input_ele == null)
            {
                return;
            }

            DependencyObject dependency_target = input_ele as DependencyObject;

            if (dependency_target == null)
            {
                return;
            }

            Border temp_border;
            if (dependency_target is Border)
            {
                temp_border = dependency_target as Border;
                // Only these two border names are acted on; presses on other borders are ignored.
                if (temp_border.Name != "radioButtonBorder" && temp_border.Name != "main_ButtonBorder")
                {
                    return;
                }
            }

            // Paths and radioButtonBorder take the removal branch. main_ButtonBorder and
            // non-border elements take the switch branch.
            if (dependency_target is System.Windows.Shapes.Path || (dependency_target is Border && (dependency_target as Border).Name!="main_ButtonBorder"))
            {
                ClosableButton targetButton = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<ClosableButton>(dependency_target);
                if (targetButton != null)
                {
                    board_type temp = (board_type)(targetButton.Tag);
                    // A scheme in use is refused, and the event is marked handled.
                    if (list_head_scheme_manager.instance.IsUsed(temp))
                    {
                        MessageBox.Show("不能删除应用中的方案", "提示");
                        e.Handled = true;
                        return;
                    }

                   
                    WeldalioWindow module_window = new WeldalioWindow(false, false) { Owner = WeldalioWindow.GetParentWindow(this), Width = 370, Height = 170 };
                    SchemeTipQuestion time = new SchemeTipQuestion("确定删除当前方案?");
                    module_window.Content = time;
                    module_window.HideMaxAndMinBtn();

                    module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    module_window.Focus();
                    module_window.Loaded += (sender1, e1) =>
                    {
                        if (module_window.CaptionBar == null)
                        {
                            return;
                        }
                        module_window.SetTitleContent("提示");
                    };
                    bool? isSaved = module_window.ShowDialog();
                    if (isSaved.Value)
                    {
                        list_head_scheme_manager.instance.remove_data(temp,true);
                    }
                    else
                    {
                        return;
                    }
                    is_modifyed = false;
                    // The removed scheme's button is hidden, not taken out of the bar.
                    targetButton.Visibility = Visibility.Collapsed;
                    if (targetButton.IsChecked == true)
                    {
                        board_type default_select = list_head_scheme_manager.instance.favorite_type;
                        // The offset of favorite_type from user_type_40 is used directly as a
                        // child position in scheme_bar. For example, user_type_42 selects child 2.
                        int index = (int)default_select - (int)board_type.user_type_40;
                        // If that position is outside the bar, the method returns without loading
                        // anything.
                        if(index >= scheme_bar.Children.Count)
                        {
                            return;
                        }
                        (scheme_bar.Children[index] as ClosableButton).IsChecked = true;

                        // m_bodertype is set to default_select, the scheme whose definitions are
                        // loaded.
                        m_bodertype = default_select;
                        new_array = list_head_scheme_manager.instance.get_items_defs(default_select).ToArray();
                        is_modifyed = false;
                        reset_selected_panel();

                        reset_un_selected_panel();
                        if (this.Iwencai_input != null)
                        {
                            this.Iwencai_input.selected_array = new_array;
                        }
                    }
                    e.Handled = true;
                }
            }
            else
            {
                // The switch branch handles any other hit inside a scheme button.
                ClosableButton target = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<ClosableButton>(dependency_target);

                if (target != null)
                {
                    // Pressing the scheme that is already checked does nothing.
                    if (target.IsChecked == false)
                    {
                        // The prompt runs while m_bodertype still names the old scheme, so a save
                        // goes there. reset_scheme_bar then hides a checked scheme that has no
                        // stored heads.
                        if (is_modifyed)
                        {
                            pop_save_tip();
                            reset_scheme_bar();
                        }
                        board_type btype = (board_type)(target.Tag);
                        m_bodertype = btype;
                        target.IsChecked = true;
                        try
                        {
                            new_array = list_head_scheme_manager.instance.get_items_defs(btype).ToArray();
                        }
                        catch (Exception)
                        {
                            new_array = list_head_scheme_manager.instance.get_items_defs(board_type.user_type_40).ToArray();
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
        /// Appends the clicked pool head to the end of the working selection, if it is not there
        /// already, and rebuilds both panels so the head moves from the pool to the strip.
        /// </summary>
        private void on_un_selected_click(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is Button)
            {
                Button target = sender as Button;
                RelatedQuotationDefinition[] select_array = new_array == null ? _target.get_real_array() : new_array;
                RelatedQuotationDefinition tag = target.Tag as RelatedQuotationDefinition;
                if (Array.IndexOf<RelatedQuotationDefinition>(select_array, tag) < 0)
                {
                    // This local shadows the field; the field is replaced on the line after the
                    // copy.
                    RelatedQuotationDefinition[] new_array = new RelatedQuotationDefinition[select_array.Length + 1];
                    select_array.CopyTo(new_array, 0);

                    new_array[new_array.Length - 1] = tag;
                    this.new_array = new_array;
                    is_modifyed = true;
                    set_avtive_button(-1, -1, null);
                    reset_selected_panel();
                    reset_un_selected_panel();
                }
            }
        }

        /// <summary>
        /// Hides the checked scheme button when the manager has no heads stored for its type.
        /// </summary>
        private void reset_scheme_bar()
        {
            foreach (object panel_child in scheme_bar.Children)
            {
                if (panel_child is ClosableButton)
                {
                    if ((panel_child as ClosableButton).IsChecked == true)
                    {
                        board_type t = (board_type)((ClosableButton)panel_child).Tag;
                        if (list_head_scheme_manager.instance.get_items_defs(t) == null)
                        {
                            (panel_child as ClosableButton).Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves, then closes the hosting window and gives focus back to its owner.
        /// </summary>
        private void on_save_scheme(object sender, RoutedEventArgs e)
        {
            save_scheme();

            WeldalioWindow w = WeldalioWindow.GetParentWindow(sender as DependencyObject);
            w.Close();
            if (w.Owner != null)
            {
                w.Owner.Activate();
            }

        }

        /// <summary>
        /// Closes without saving unless the user accepts the prompt, then gives focus back to the
        /// owner.
        /// </summary>
        private void on_leave_scheme(object sender, RoutedEventArgs e)
        {
            if (is_modifyed)
            {
                pop_save_tip();
            }
            WeldalioWindow w = WeldalioWindow.GetParentWindow(sender as DependencyObject);
            w.Close();
            if (w.Owner != null)
            {
                w.Owner.Activate();
            }
        }


        #region 互问
        /// <summary>
        /// Adds or removes a head from the question input. The button's last Path decides the
        /// direction. The Tag is either a ready definition or an IwencaiField, which gets wrapped
        /// in a new definition.
        /// </summary>
        private void on_add_iwenci_data(object sender, System.Windows.RoutedEventArgs e)
        {
            var btn = sender as Button;
            var pathes = Helpers.find_visual_children<System.Windows.Shapes.Path>(btn);
            System.Windows.Shapes.Path path = null;
            // Only the last Path found is kept; the checks below use it.
            foreach (var p in pathes)
            {
                path = p;
            }
            var isAdd = false;
            // A Path named add means adding when it is visible. Any other Path means adding when
            // it is collapsed.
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
                var temp = sender as Button;
                RelatedQuotationDefinition[] select_array = new_array == null ? _target.get_real_array() : new_array;
                // Ready definitions are appended as they are and never reach the IwencaiField code
                // below.
                if (temp.Tag is RelatedQuotationDefinition)
                {
                    RelatedQuotationDefinition tag = temp.Tag as RelatedQuotationDefinition;
                    if (Array.IndexOf<RelatedQuotationDefinition>(select_array, tag) < 0)
                    {
                        RelatedQuotationDefinition[] new_array = new RelatedQuotationDefinition[select_array.Length + 1];
                        select_array.CopyTo(new_array, 0);

                        new_array[new_array.Length - 1] = tag;
                        this.new_array = new_array;
                        this.Iwencai_input._selected_array = this.new_array;
                        is_modifyed = true;
                        set_avtive_button(-1, -1, null);
                        reset_selected_panel();
                        reset_un_selected_panel();
                    }
                    return;
                }
                IwencaiField iw_field = temp.Tag as IwencaiField;
                // Fields without a positive IwcId get one before they are stored.
                if(iw_field.IwcId <= 0)
                {
                    iw_field.IwcId = IwencaiIdManager.CreateId();
                }
                string new_field_name = iw_field.DisplayName;
                // Names of seven or more characters open a dialog to shorten them. The dialog's
                // text becomes both the field's DisplayName and the head name.
                if (new_field_name.Length >= 7)
                {
                    WeldalioWindow module_window = new WeldalioWindow(false, false) { Owner = WeldalioWindow.GetParentWindow(this), Width = 370, Height = 170 };
                    modify_Iwencai_name_dialog menu = new modify_Iwencai_name_dialog(new_field_name, "表头");
                    module_window.Content = menu;
                    module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    module_window.HideMaxAndMinBtn();
                    module_window.Focus();
                    module_window.Loaded += (sender1, e1) =>
                    {
                        module_window.SetTitleContent("提示");
                    };

                    if (module_window.ShowDialog().Value)
                    {
                        new_field_name = menu.input_box.Text;
                        iw_field.DisplayName = new_field_name;
                    }
                }
                // New heads from fields get id 0 and width 80. The field is kept in related_obj,
                // which also enables renaming from the column menu.
                RelatedQuotationDefinition def = new RelatedQuotationDefinition(new_field_name, 0, FieldValueColor.Default, FieldValueFormat.Normal, 80) { itext = iw_field.ui_text,related_obj = iw_field };
                if (Array.IndexOf<RelatedQuotationDefinition>(select_array, def) < 0)
                {
                    RelatedQuotationDefinition[] new_array = new RelatedQuotationDefinition[select_array.Length + 1];
                    select_array.CopyTo(new_array, 0);

                    new_array[new_array.Length - 1] = def;
                    this.new_array = new_array;
                    this.Iwencai_input._selected_array = this.new_array;
                    is_modifyed = true;
                    set_avtive_button(-1, -1, null);
                    reset_selected_panel();
                    reset_un_selected_panel();

                }
            }
            else
            {
                // Removal mirrors the add path, building an array one shorter without the matching
                // entries.
                var temp = sender as Button;
                RelatedQuotationDefinition[] select_array = new_array == null ? _target.get_real_array() : new_array;
                if (temp.Tag is RelatedQuotationDefinition)
                {
                    RelatedQuotationDefinition tag = temp.Tag as RelatedQuotationDefinition;
                    if (Array.IndexOf<RelatedQuotationDefinition>(select_array, tag) >= 0)
                    {
                        RelatedQuotationDefinition[] newArray = new RelatedQuotationDefinition[select_array.Length - 1];
                        int index = 0;
                        foreach(RelatedQuotationDefinition relatedQuotationDefinition in select_array)
                        {
                            if (tag.Equals(relatedQuotationDefinition))
                            {
                                continue;
                            }
                            newArray[index] = relatedQuotationDefinition;
                            index++;
                        }
                        is_modifyed = true;
                        this.new_array = newArray;
                        this.Iwencai_input._selected_array = this.new_array;
                        set_avtive_button(-1, -1, null);
                        reset_selected_panel();
                        reset_un_selected_panel();
                    }
                    return;
                }
                IwencaiField iw_field = temp.Tag as IwencaiField;
                // A fresh probe with an empty name is used to find the head. Matching therefore
                // rests on RelatedQuotationDefinition.Equals and not on object identity.
                RelatedQuotationDefinition def = new RelatedQuotationDefinition("", 0, FieldValueColor.Default, FieldValueFormat.Normal, 100) { itext = iw_field.ui_text, related_obj = iw_field };
                if (Array.IndexOf<RelatedQuotationDefinition>(select_array, def) >= 0)
                {
                    RelatedQuotationDefinition[] newArray = new RelatedQuotationDefinition[select_array.Length - 1];
                    int index = 0;
                    foreach (RelatedQuotationDefinition relatedQuotationDefinition in select_array)
                    {
                        if (def.Equals(relatedQuotationDefinition))
                        {
                            continue;
                        }
                        newArray[index] = relatedQuotationDefinition;
                        index++;
                    }
                    is_modifyed = true;
                    this.new_array = newArray;
                    this.Iwencai_input._selected_array = this.new_array;
                    set_avtive_button(-1, -1, null);
                    reset_selected_panel();
                    reset_un_selected_panel();

                }
            }
        }
        #endregion

        /// <summary>
        /// Lets a left-button press drag the hosting window.
        /// </summary>
        private void on_mouse_drag(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                WeldalioWindow parentWindow = WeldalioWindow.GetParentWindow(this);
                if (parentWindow != null)
                {
                    parentWindow.DragMove();
                }
            }
        }
        #endregion
        #region control function
        /// <summary>
        /// Rebuilds the strip from the working selection. Public, so code outside this control can
        /// refresh it after changing the drag state.
        /// </summary>
        public void reset_selected_panel()
        {
            this.selected_grid.Children.Clear();
            init_selected_panel();
        }

        /// <summary>
        /// Rebuilds the pool from scratch, including new expand icons. The third section is added
        /// only when SpecailReplyList exists.
        /// </summary>
        private void reset_un_selected_panel()
        {
            this.unSelected_grid.Children.Clear();
            init_unselect_panel();
            addSpecailTip();
            if(SpecailReplyList != null)
            {
                set_specail_panel(SpecailReplyList.ToArray());
            }
        }

        /// <summary>
        /// Sets the gap cell and the dragged button together. Passing -1, -1 and null clears them
        /// before a rebuild.
        /// </summary>
        public void set_avtive_button(int col, int row, ClosableButton button)
        {
            blank_col = col;
            blank_row = row;
            active_button = button;
        }

        /// <summary>
        /// Moves the dragged head into the gap cell and rebuilds the strip. The cell (blank_row,
        /// blank_col) is turned back into an array index.
        /// </summary>
        public void insert_active_button()
        {


            RelatedQuotationDefinition[] select_array = new_array == null ? _target.get_real_array() : new_array;

            int count = select_array.Length;

            if (count <= 0)
            {
                return;
            }


            RelatedQuotationDefinition[] real_array = new RelatedQuotationDefinition[count];


            int source_index = 0;
            // Cell to index: row 1, column 3 with 7 columns gives index 10.
            int test_index = blank_row * ColumnCount + blank_col;
            // The sort item takes no cell, so when it is first, the index moves one further to
            // count it.
            if(select_array.Length != 0 && select_array[0].id == 0 && select_array[0].name == "排序")
            {
                test_index++;
            }
            // A gap outside the array, including the cleared -1, -1 state, leaves everything
            // unchanged.
            if (test_index < 0 || test_index >= count)
            {
                return;
            }
            // Example: selection [A, B, C, D], dragging C, gap at index 1. A goes to 0; B reaches
            // index 1, so it skips to 2; D goes to 3; C is then written to 1, giving [A, C, B, D].
            // Any exception is caught, and new_array is left as it was.
            try
            {
                foreach (RelatedQuotationDefinition def in select_array)
                {
                    if (def != active_button.Tag)
                    {

                        if (source_index == test_index)
                        {
                            source_index++;
                            real_array[source_index] = def;
                            source_index++;
                        }

                        else
                        {
                            real_array[source_index] = def;
                            source_index++;
                        }
                    }
                }
                is_modifyed = true;
                real_array[test_index] = (active_button.Tag) as RelatedQuotationDefinition;
                this.new_array = real_array;
                set_avtive_button(-1, -1, null);
                reset_selected_panel();
            }
            catch (Exception)
            {

            }

        }


        private FieldValueFormat get_format(string field_type_parse)
        {
            return FieldValueFormat.Default;
        }

        #endregion



        /// <summary>
        /// Lets the host ask whether there are unsaved edits.
        /// </summary>
        public bool is_scheme_modify()
        {
            return is_modifyed;
        }

        /// <summary>
        /// Asks whether to save the pending edits and saves on yes. is_modifyed is cleared either
        /// way, so answering no discards the pending flag.
        /// </summary>
        private void pop_save_tip()
        {
            WeldalioWindow module_window = new WeldalioWindow(false, false) { Title = "提示", Owner = Window.GetWindow(this), Width = 370, Height = 170 };
            SchemeTipImageQuestion time = new SchemeTipImageQuestion("您已对当前方案进行修改,\n是否保存编辑？");

            module_window.Content = time;
            module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            module_window.HideMaxAndMinBtn();
            module_window.Focus();
            module_window.Loaded += (sender1, e1) =>
            {
                module_window.SetTitleContent("提示");
            };
            bool? isSaved =  module_window.ShowDialog();
            if (isSaved.Value)
            {
                save_scheme();
            }

            if (module_window.Owner != null)
            {
                module_window.Owner.Activate();
            }
            is_modifyed = false;
        }

        /// <summary>
        /// Stores new_array for m_bodertype and refreshes the grids. It does nothing unless there
        /// is a working copy and it is flagged modified.
        /// </summary>
        public void save_scheme()
        {
            bool iwc_flag = false;
            if (new_array != null && is_modifyed)
            {
                // Cleared before the write, so a repeated call does not save twice.
                is_modifyed = false;

                if (this.m_bodertype >= board_type.user_type_40 && this.m_bodertype <= board_type.user_type_44)
                {
                    list_head_scheme_manager.instance.insert_data_and_clound_data(m_bodertype, new_array);
                    // If the target grid shows this scheme, its columns are rebuilt 400 ms later
                    // by CreateColumns, from the heads re-read from the manager.
                    if (this._target.m_board_type == this.m_bodertype)
                    {
                        if (this.recreate_timer == null)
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
                        // For a scheme the grid is not showing, the working copy is replaced by
                        // what the manager now holds before others are notified.
                        new_array = list_head_scheme_manager.instance.get_items_defs(m_bodertype).ToArray();

                    }
                }
                else
                {
                    // Other board types are stored with insert_data and need no cloud call.
                    list_head_scheme_manager.instance.insert_data(m_bodertype, new_array,true);
                }
                do_securitygrid_recreate();
                return;
            }
            if (iwc_flag && this.m_bodertype >= board_type.user_type_40 && this.m_bodertype <= board_type.user_type_44)
            {
                list_head_scheme_manager.instance.Update_table_name(m_bodertype);
            }
        }

      /// <summary>
      /// Timer tick: re-reads the saved heads, rebuilds the target's columns and stops the timer,
      /// so it runs once per Start.
      /// </summary>
      private void CreateColumns(object o, EventArgs e)
      {
            new_array = list_head_scheme_manager.instance.get_items_defs(m_bodertype).ToArray();
            this.do_securitygrid_recreate();
            this.recreate_timer?.Stop();

      }

        /// <summary>
        /// Starts the status text's fade and applies new_array. The target grid gets new columns
        /// and a fresh request if it shows this board; otherwise the manager is told the board
        /// changed.
        /// </summary>
        private void do_securitygrid_recreate()
        {
            var brush = Factory.CreateFrozenSolidColorBrush(Colors.Gray);
            // The fade is set to start after 1.5 s and to move from gray to transparent over 1 s.
            ColorAnimation animation = new ColorAnimation
            {
                From = Colors.Gray,
                To = Colors.Transparent,
                Duration = new Duration(TimeSpan.FromMilliseconds(1000)),
                BeginTime = TimeSpan.FromMilliseconds(1500)
            };
            brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            save_text_tip.Foreground = brush;
            // Marks the target so it recalculates its request list, clears its own modified flag,
            // then recreates the columns and requests data.
            if (this._target.m_board_type == this.m_bodertype)
            {
                _target.is_need_calc_request_list = true;
                this._target.is_head_modifed = false;
                this._target.re_create_colums(this.m_bodertype, this.new_array);
                this._target.request_securites();
            }
            else
            {

                list_head_scheme_manager.instance.NofityGridChanged(m_bodertype);
            }
            // These three board types are always notified, even when the target grid was updated
            // directly.
            if (m_bodertype == board_type.user_type_10 || m_bodertype == board_type.user_type_11 || m_bodertype == board_type.user_type_12)
            {
                list_head_scheme_manager.instance.NofityGridChanged(m_bodertype);
            }
            WeldalioBratenor.Current.SendActionInPage(25013, BratenorInputDevice.Mouse, BratenorUserInput.click, BratenorBurying.activation, "项数", new_array.Length.ToString(), "表头项");
        }

        /// <summary>
        /// Puts the save and close buttons in row 5, column 1, and the status text in column 0.
        /// </summary>
        private void init_accept_button()
        {
            // 初始化确认和取消按钮
            var accept_btn = new Weldalio.UI.Controls.OkButton() { Margin = new Thickness(70, 0, 92, 0), Width = 80 };
            accept_btn.set_ui_text("Common.DialogSave");
            accept_btn.IsDefault = false;
            accept_btn.Click += on_save_scheme;
            accept_btn.VerticalAlignment = VerticalAlignment.Center;
            accept_btn.HorizontalAlignment = HorizontalAlignment.Right;
            accept_btn.SetBackgroundKey(BrushKeys.T3);

            this.grid.Children.Add(accept_btn);
            Grid.SetRow(accept_btn, 5);
            Grid.SetColumn(accept_btn, 1);

            Weldalio.UI.Controls.DialogButton cancel_btn = new Weldalio.UI.Controls.DialogButton() { Margin = new Thickness(6, 0, 0, 0), Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
            cancel_btn.set_ui_text("Common.DialogClose");
            cancel_btn.Click += on_leave_scheme;
            this.grid.Children.Add(cancel_btn);
            Grid.SetRow(cancel_btn, 5);
            Grid.SetColumn(cancel_btn, 1);

            // Transparent until a recreate gives it the fading brush.
            save_text_tip.Text = "已保存";
            save_text_tip.Foreground = Brushes.Transparent;
            save_text_tip.VerticalAlignment = VerticalAlignment.Center;
            save_text_tip.HorizontalAlignment = HorizontalAlignment.Right;
            this.grid.Children.Add(save_text_tip);
            Grid.SetRow(save_text_tip, 5);
            Grid.SetColumn(save_text_tip, 0);
        }

        /// <summary>
        /// Hides the whole pool when the question input's second tab is chosen, so it does not show
        /// beside that tab's content.
        /// </summary>
        private void on_sub_panel_selection_changed(object sender, SelectionChangedEventArgs e)
        {
            var selector = sender as NoHeaderTabControl;
            this.unSelected_grid.Visibility = selector.SelectedIndex == 1 ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
