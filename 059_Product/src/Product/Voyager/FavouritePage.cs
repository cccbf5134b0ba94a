/*
 * Builds a favourites page with two sides. The left side has a FavoriteBar above a tab container
 * whose headers are hidden. The right side is a resizable column split into top and bottom halves.
 * The constructor builds the layout, creates the first favourites grid tab and three more tabs
 * whose content is made on first use, and wires the handlers. Bar radio events, scheme changes,
 * row/column changes and change_page_show_tab all lead into OnBarEventHander, which selects the
 * tab to show. preCtrol tracks the grid currently in front so its data can be emptied when another
 * grid replaces it. The right column's width is stored under the "selfstock_width" key and is
 * toggled through RightWidth.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.InteropServices;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
    partial class FavouritePage : WidgetLayout, IWeekEventListenerNode
    {
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern int FindWindow(string className, string window_name);   //引入命名空间System.Runtime.InteropServices才可用

        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "SendMessageTimeout")]
        public static extern int SendMessageTimeoutA(int hwnd, int MSG, int wParam, int lParam, int fuFlags, int uTimeout, ref int lpdwResult);


        /// <summary>
        /// root_layouter becomes the page Content; left and right are its two columns, and
        /// right_top and right_bottom are the halves of the right column.
        /// </summary>
        RecursiveLayouter root_layouter;
        RecursiveLayouter right;
        RecursiveLayouter left;
        RecursiveLayouter right_top;
        RecursiveLayouter right_bottom;
        /// <summary>
        /// The splitter handlers in make_layouter turn is_sizechanged_request off on both chart
        /// widgets while a drag is in progress and back on at release.
        /// </summary>
        Weldalio.Sdk.ModuleModel.Widget security_candle_chart;
        Weldalio.Sdk.ModuleModel.Widget market_candle_chart;
        /// <summary>
        /// Its headers are hidden in the constructor, so tabs are selected only from code.
        /// </summary>
        WidgetContainer main_tab = new WidgetContainer(false);
        /// <summary>
        /// Mirrors whether the right column has a non-zero width; it is written to the personal
        /// layout settings as lowercase "true" or "false".
        /// </summary>
        bool is_show_right = true;
        /// <summary>
        /// Makes the layout restore in On_self_visible_changed run only the first time the page
        /// becomes visible.
        /// </summary>
        bool first_visiable = true;
        FavoriteBar bar = new FavoriteBar();

        /// <summary>
        /// The strategy, same-column and grouping tabs are created with null content; their pages
        /// are built the first time each is requested.
        /// </summary>
        TabItem positionItem;
        TabItem StrageItem;
        TabItem BlockSameColItem;
        TabItem InterlligentGroupingItem;

        /// <summary>
        /// Created once on the first same-column request; later requests only call SetRowAndCol on
        /// it.
        /// </summary>
        BlockSameColPage CommonBlockSameColPage;

        /// <summary>
        /// The grid most recently brought to the front; when a different grid takes over, EmptyData
        /// is called on this one.
        /// </summary>
        public FavoriteBlockStockGridCtrl preCtrol;

        /// <summary>
        /// Created on the first stars-sky click and then only hidden, never closed, so one instance
        /// is reused; while it is null, the theme handler knows it was never opened.
        /// </summary>
        WeldalioWindow StarsSkyWindow = null;


        public FavouritePage()
        {
            // Must run first, because it assigns left and right, and left is used when the content
            // is placed below.
            root_layouter = make_layouter();

            this.IsVisibleChanged += On_self_visible_changed;
            main_tab.SelectionChanged += On_main_tab_selection_changed;
            main_tab.IsVisibleChanged += On_main_page_visible_changed;

            // The first grid shows the my_favourite block with the favourite board type and starts
            // as preCtrol, so the first BlockChanged event has something to compare against.
            FavoriteBlockStockGridCtrl FavoriteGrid = new FavoriteBlockStockGridCtrl() { boardtyoe = list_head_scheme_manager.instance.favorite_type, BlockStockId = Blocks.my_favourite };
            preCtrol = FavoriteGrid;
            add_tag_and_item("Product.Favorite", FavoriteGrid);
            bar.RadioChanged += OnBarEventHander;            
            bar.layoutchanged += OnRowColEventHander;
            list_head_scheme_manager.instance.SchemeChanged += OnSchemeChangeHander;

            StrageItem = add_tag_and_item("Product.StrageItem", null);
            
            StrageItem.Name = "secondbar_strategy";
            BlockSameColItem = add_tag_and_item("Product.BlockSameColItem", null);
            InterlligentGroupingItem = add_tag_and_item("Product.InterlligentGroupingItem", null);
            
            (ConsoleCommands.active_sub_page_tabitem as ConsoleCommand).command_binding.Executed += (sender, e) =>
            {
                // Handles sub-page navigation commands; commands aimed at other page types are
                // ignored.
                sub_page_path_args arg = e.Parameter as sub_page_path_args;

                if (PageNames.FavouritesPage != arg.target_type)
                    return;

                // A tab matches when its header string equals primary_key, and the loop returns
                // after the first match.
                foreach (TabItem item in main_tab.Items)
                {
                    string i_header = item.Header as string;
                    if (i_header == arg.primary_key)
                    {
                        item.IsSelected = true;
                        // For this header literal the strategy page is created if needed, and
                        // secondary_key is passed on to pick the strategy item.
                        if (arg.primary_key == "策略板块")
                        {
                            if (StrageItem.Content == null)
                            {
                                StrageItem.Content = new BlockStragePage();
                            }


                            StrageItem.IsSelected = true;
                            bar.StrageTag.IsChecked = true;

                            (StrageItem.Content as BlockStragePage).set_strage_item(arg.secondary_key);
                        }
                        // When navigation comes from a cell of the my_favourite block, the first
                        // top tag in the bar is checked and the grid is asked to locate the entry
                        // described by belongs_agrs.
                        if (arg.from_type==where_from_type.cell &&arg.belongs_agrs.block == Blocks.my_favourite)
                        {
                            bar.find_logic_children<WeldalioTopTag>().FirstOrDefault().IsChecked = true;
                            
                            FavoriteGrid.DealLocation(arg.belongs_agrs);
                        }
                        return;
                    }

                }
            };

            // Dock values are set after the children are added. main_tab ends up docked Top, and
            // as the last child it fills the remaining space because LastChildFill is true.
            var main_panel = new DockPanel { LastChildFill = true };
            make_preview_area();
            // With headers hidden, the bar's radio buttons are the only visible way to switch
            // tabs.
            main_tab.InnerTab.HideHeader();
            DockPanel.SetDock(main_tab, Dock.Left);
            main_panel.Children.Add(bar);
            main_panel.Children.Add(main_tab);
            left.SetContent(main_panel);
            DockPanel.SetDock(bar, Dock.Top);
            DockPanel.SetDock(main_tab, Dock.Top);

            Content = root_layouter;

            // Registers the page for theme changes; they arrive through ForwardWeakEvent.
            ThemeColorEventMananger.AddListener(Theme.current, this);

            (ConsoleCommands.app_setf1f2_Secutity as ConsoleCommand).command_binding.Executed += (sender, e) =>
            {
                // The F1/F2 security command stores the new security in Helpers._Security only
                // when IsBad is false; bad securities are ignored.
                var targetSecurity = (e.Parameter as KeyboardElfResultCastArgs).new_security;
                if (targetSecurity.IsBad == false)
                {
                    Helpers._Security = targetSecurity;
                }
            };
        }

        /// <summary>
        /// On a theme change, the stars-sky button label is rebuilt so it picks up the new theme
        /// resources. The highlight foreground is used only while the window is visible. Every
        /// manager type returns true.
        /// </summary>
        bool IWeekEventListenerNode.ForwardWeakEvent(Type managerType, object source, EventArgs e)
        {
            if (managerType == typeof(ThemeColorEventMananger))
            {
                if (StarsSkyWindow == null)
                {
                    bar.StarsSky_button.Content = new Weldalio.Sdk.ThemeDraingImageLabel("DrawingGroup.StarsSky", "星空图", null, true) { label_text_key = "Product.StarsSky" };
                    return true;
                }

                if (StarsSkyWindow.IsVisible)
                {
                    var targetForegroud = Theme.ResourceAs<Brush>("Brush.ExtraHighLight");
                    bar.StarsSky_button.Content = new Weldalio.Sdk.ThemeDraingImageLabel("DrawingGroup.StarsSky", "星空图", targetForegroud, true) { label_text_key = "Product.StarsSky" };
                }
                else
                {
                    bar.StarsSky_button.Content = new Weldalio.Sdk.ThemeDraingImageLabel("DrawingGroup.StarsSky", "星空图", null, true) { label_text_key = "Product.StarsSky" };
                }
            }

            return true;
        }


        /// <summary>
        /// Splits the page into a star-sized left column and a pixel-sized right column. The right
        /// width defaults to 500 unless a stored value exists; for example, a stored "620" gives a
        /// 620 px right column.
        /// </summary>
        RecursiveLayouter make_layouter()
        {
            RecursiveLayouter layout = new RecursiveLayouter { is_self_can_edit = true };
            int width = 500;
            string selfstock_width = WeldalioFunctionManager.instance.GetValue("selfstock_width");
            if (selfstock_width != string.Empty)
            {
                width = Convert.ToInt32(selfstock_width);
            }
            var lb_rb = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), new GridLength(width, GridUnitType.Pixel));
            //左半部分
            left = lb_rb[0];
            //右半部分
            right = lb_rb[1];
            // Column index 2 is the one this method treats as the right pane, both here and in the
            // mouse-up handler. It is clamped to between 400 and 800 px.
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
            layout.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;
            var Right_top_right_bottom = lb_rb[1].DivideToChildsAverage(Dock.Top);
            right_top = Right_top_right_bottom[0];
            right_bottom = Right_top_right_bottom[1];

            // Chart size-change requests are switched off when a splitter drag starts and restored
            // on release, so the charts do not process size changes in the middle of a drag.
            layout.splitter.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                (security_candle_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (market_candle_chart as IChartGroupConfigurable).is_sizechanged_request = false;
            };

            layout.splitter.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                (security_candle_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (market_candle_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                // Only a non-zero width is saved, so a collapsed column does not overwrite the
                // remembered width. "F0" drops decimals, so 612.4 is stored as "612", which
                // Convert.ToInt32 can read back later.
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    WeldalioFunctionManager.instance.SetValue("selfstock_width", layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
                }
            };
                    

            return layout;
        }

        /// <summary>
        /// New tabs start Collapsed with a default width of 82. The item is returned so callers can
        /// keep it or select it straight away.
        /// </summary>
        private TabItem add_tag_and_item(string tag_name_key, object tag_content,double width=82)
        {
            var item = new TabItem() { Content = tag_content, Width=width, Visibility=Visibility.Collapsed};
            item.set_header_text(tag_name_key);
            main_tab.AddTag(item);
            return item;
        }
        /// <summary>
        /// Turns an incoming keyboard-elf navigation into a bar state change and returns true when
        /// it is handled. The last branch may add a block button and still return false.
        /// </summary>
        public override bool change_page_show_tab(KeyboardElfResultCastArgs args)
        {
            string code = args.new_security.code.ToString();
            if (code == "06")
            {
                bar.favorite.IsChecked = true;
                return true;
            }

            if (args.from_type == where_from_type.favourite_add_block)
            {
                // Blocks.bad is passed only to fill the argument; the same-column branch of
                // OnBarEventHander never reads e.block.
                bar.weldalioTag.IsChecked = true;            
                bar.RadioChanged?.Invoke(this, new FavoriteEventArgs { type = FavoriteCommand.BlockSameColByTitle , block = Blocks.bad});
                return true;
            }

            if (code == "102")
            {
                bar.StrageTag.IsChecked = true;
                // Sets the new-strategy button message on every INewStrategySettable logical
                // descendant except the page itself.
                foreach (INewStrategySettable strage in Helpers.find_logic_children<INewStrategySettable>(this))
                {
                    if (this != strage)
                    {
                        strage.SetNewStrategyBtnMsg = "九转序列买入结构";
                    }
                }
                return true;
            }
            if (args.new_security.market.ToString().Contains("SPECIAL"))
            {
                // A watch radio whose content text contains the block name is checked if one
                // exists; otherwise the bar is asked to add a button for the block.
                if (bar.watches.Any(q => q.Content.ToString().Contains( args.block.name)))
                {
                    bar.watches.FirstOrDefault(q => q.Content.ToString().Contains( args.block.name)).IsChecked = true;
                    return true;
                }
                bar.Blockbutton(args.block);

            }

            return false;
        }

        /// <summary>
        /// After a list-head scheme change, the first tab is selected if none is. If the selected
        /// tab holds a grid, a BlockChanged event is replayed for that grid's block, so the board
        /// type is looked up again and the matching grid tab is selected.
        /// </summary>
        public void OnSchemeChangeHander(object sender, EventArgs e)
        {
            object tagTabItem = main_tab.SelectedItem;
            if (tagTabItem == null && main_tab.Items.Count > 0)
            {
                main_tab.SelectedIndex = 0;
                tagTabItem = main_tab.SelectedItem;
            }
            if (tagTabItem != null)
            {
                TabItem tab_item = tagTabItem as TabItem;
                if (tab_item.Content is FavoriteBlockStockGridCtrl)
                {
                    FavoriteBlockStockGridCtrl myTabGridCtrl = tab_item.Content as FavoriteBlockStockGridCtrl;
                    OnBarEventHander(this, new FavoriteEventArgs {type = FavoriteCommand.BlockChanged, block = myTabGridCtrl.BlockStockId });
                }
            }
       }
        /// <summary>
        /// Dispatches on e.type. Every command except BlockChanged returns early, and any unhandled
        /// type falls through to the return before the block logic.
        /// </summary>
        public void OnBarEventHander(object sender, FavoriteEventArgs e)
        {
            if (e.type == FavoriteCommand.MyPosition)
            {
                positionItem.IsSelected = true;
                return;
            }
            if (e.type == FavoriteCommand.Strategy)
            {
                if (StrageItem.Content == null)
                {
                    StrageItem.Content = new BlockStragePage();
                }

                StrageItem.IsSelected = true;
                bar.StrageTag.IsChecked = true;
                //行为统计
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.LeftMouseButton, BratenorUserInput.Show, BratenorBurying.News, "策略板块");
                return;
            }
            if (e.type == FavoriteCommand.InterlligentGroup)
            {
                if (InterlligentGroupingItem.Content == null)
                {
                    InterlligentGroupingItem.Content = new IntelligentGroupingPage(PoolType.Self);
                }

                InterlligentGroupingItem.IsSelected = true;
                //行为统计
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.LeftMouseButton, BratenorUserInput.Show, BratenorBurying.News, "智能分组");
                return;
            }
            if (e.type == FavoriteCommand.BlockSameCol || e.type == FavoriteCommand.BlockSameColByTitle)
            {
                // Settings are read from the ini file only while the bar has no same-column blocks
                // yet. An empty block list is stored as null, so the read is repeated on later
                // requests.
                if (bar.PositionSameCol == null || bar.PositionSameCol.Count == 0)
                {
                    if (e.type == FavoriteCommand.BlockSameColByTitle)
                    {
                        var row = ini_file.GetPositionColOrRow("Row");
                        var col = ini_file.GetPositionColOrRow("Col");
                        var position_block = ini_file.GetPositionBlock();
                        var color = ini_file.GetPositionColor();
                        // A row or column value of -1 means it was not stored, so the layout falls
                        // back to 2 by 2.
                        bar.row_count = (row == -1) ? 2 : row;
                        bar.col_count = (col == -1) ? 2 : col;
                        bar.PositionSameCol = (position_block == null || position_block.Count == 0) ? null : position_block;
                        bar.PositionSameColColor =color;
                    }
                    else
                    {
                        var position_block = ini_file.GetPositionBlock();
                        var color = ini_file.GetPositionColor();
                        bar.PositionSameCol = (position_block == null || position_block.Count == 0) ? null : position_block;
                        bar.PositionSameColColor = color;
                    }
                }

                // Note the constructor and SetRowAndCol both take the column count before the row
                // count.
                BlockSameColItem.IsSelected = true;
                if (CommonBlockSameColPage == null)
                {
                    CommonBlockSameColPage = new BlockSameColPage(bar.col_count, bar.row_count, bar);
                    BlockSameColItem.Content = CommonBlockSameColPage;
                }
                else
                {
                    CommonBlockSameColPage.SetRowAndCol(bar.col_count, bar.row_count);
                }
            
                //行为统计
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.LeftMouseButton, BratenorUserInput.Show, BratenorBurying.News, (bar.col_count * bar.row_count).ToString()+"图", "板块同列");
                return;
            }

            if (e.type == FavoriteCommand.RightButtonClick)
            {
                // Toggles the right column. If it is collapsed, the width is restored from
                // "selfstock_width" (or 400 when nothing is stored); otherwise it is collapsed to
                // 0.
                int width = 400;
                string selfstock_width = WeldalioFunctionManager.instance.GetValue("selfstock_width");
                if (selfstock_width != string.Empty)
                {
                    width = Convert.ToInt32(selfstock_width);
                }
                this.RightWidth = this.RightWidth == 0 ? width : 0;
                is_show_right = this.RightWidth == 0 ? false : true;
                //保存页面布局信息
                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + QuotationLayoutKeys.SHSZ + "/collapsed_button", "favourite_page_button", is_show_right.ToString().ToLower());
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.LeftMouseButton, BratenorUserInput.Show, BratenorBurying.News, (!is_show_right ? "右" : string.Empty), "模块状态");
                return;
            }

            if (e.type == FavoriteCommand.StarsSkyButtonClick)
            {
                // The window is 1000 by 625 and owned by the main window, and its content is a
                // widget from the stars-sky module.
                if (StarsSkyWindow == null)
                {
                    StarsSkyWindow = new WeldalioWindow(false, false) { Width = 1000, Height = 625 };
                    StarsSkyWindow.Owner = Application.Current.MainWindow;
                    Weldalio.Sdk.ModuleModel.Widget sw2 = Weldalio.Sdk.ModuleModel.ModuleHost.GetViewableModule(Weldalio.Sdk.ModuleModel.InternalKeys.StarsSkyPicture).CreateWidget();
                    StarsSkyWindow.Content = sw2;
                    StarsSkyWindow.Title = "星空雷达";
                    StarsSkyWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // The close button and Closing (which is cancelled) both hide the window
                    // instead of closing it. The instance therefore survives for reuse, and the
                    // button goes back to its plain label.
                    StarsSkyWindow.Loaded += (sender2, e2) =>
                    {
                        StarsSkyWindow.SetTitleContent("星空雷达");
                        StarsSkyWindow.CloseButton.PreviewMouseLeftButtonDown += (sender1, e1) =>
                        {
                            Application.Current.MainWindow.Focus();
                            StarsSkyWindow.Hide();
                            e1.Handled = true;
                            bar.StarsSky_button.Content = new Weldalio.Sdk.ThemeDraingImageLabel("DrawingGroup.StarsSky", "星空图", null, true);
                        };

                        StarsSkyWindow.Closing += (sender1, e1) =>
                        {
                            e1.Cancel = true;
                            StarsSkyWindow.Hide();
                            bar.StarsSky_button.Content = new Weldalio.Sdk.ThemeDraingImageLabel("DrawingGroup.StarsSky", "星空图", null, true);
                        };
                    };
                }
                StarsSkyWindow.Show();
                StarsSkyWindow.Activate();
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.LeftMouseButton, BratenorUserInput.Show, BratenorBurying.News, "星空图");
                return;
            }

            // Only BlockChanged remains past this point; any other command type is ignored.
            if (e.type != FavoriteCommand.BlockChanged)
            {
                return;
            }
            Block block = e.block;
            // my_favourite and my_recent share the favourite board type; every other block gets
            // its board type by looking up its id.
            board_type type = (block.Equals(Blocks.my_favourite) || block.Equals(Blocks.my_recent)) ? list_head_scheme_manager.instance.favorite_type : list_head_scheme_manager.instance.get_block_type(block.id);

            // Usage is reported only when the block differs from the one the current grid shows
            // and it is my_favourite or my_recent.
            if (!preCtrol.BlockStockId.Equals(block))
            {
                //行为统计
                if (block.Equals(Blocks.my_favourite))
                {
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.LeftMouseButton, BratenorUserInput.Show, BratenorBurying.News, "自选股");
                }
                else if (block.Equals(Blocks.my_recent))
                {
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.LeftMouseButton, BratenorUserInput.Show, BratenorBurying.News, "最近浏览");
                }
            }

            // Reuses the first grid tab whose board type matches. For example, switching from
            // my_favourite to my_recent finds the same grid; EmptyData is skipped because it is
            // already preCtrol, and only BlockStockId changes.
            foreach (TabItem item in main_tab.Items)
            {
                if (item.Content is FavoriteBlockStockGridCtrl)
                {
                    FavoriteBlockStockGridCtrl newCtrl = item.Content as FavoriteBlockStockGridCtrl;
                    if (newCtrl.boardtyoe == type)
                    {
                        if (preCtrol != null && preCtrol != newCtrl)
                            preCtrol.EmptyData();
                        item.IsSelected = true;
                        newCtrl.BlockStockId = block;
                        preCtrol = newCtrl;
                        return;
                    }
                }
            }
            // No grid with this board type exists yet, so a new tab is added and selected, after
            // emptying the previous grid. Grid tabs therefore build up, one per board type seen.
            FavoriteBlockStockGridCtrl newAddCtrl = new FavoriteBlockStockGridCtrl() { boardtyoe = type, BlockStockId = block };

            //也要刷新
            if (preCtrol != null)
                preCtrol.EmptyData();
            preCtrol = newAddCtrl;
            add_tag_and_item("Common.MyFavourite", newAddCtrl).IsSelected = true;
        }

        /// <summary>
        /// Only MutiStockCountChangeArgs is handled. The new row and column counts are stored on
        /// the bar, then RadioChanged is raised with BlockSameCol; OnBarEventHander receives it and
        /// resizes the same-column page.
        /// </summary>
        public void OnRowColEventHander(object sender, EventArgs e)
        {
            if (e is MutiStockCountChangeArgs)
            {
                var temp = e as MutiStockCountChangeArgs;
                bar.weldalioTag.IsChecked = true;         
                bar.row_count = (temp).row;
                bar.col_count = (temp).col;
                bar.RadioChanged?.Invoke(this, new FavoriteEventArgs { type = FavoriteCommand.BlockSameCol , block = Blocks.bad});
            }
        }

        /// <summary>
        /// When the tab container becomes visible, the selected tab's header is recorded as the
        /// current usage path. Exceptions are swallowed so a tracking failure does not stop the
        /// visibility handling.
        /// </summary>
        private void On_main_page_visible_changed(object sender, DependencyPropertyChangedEventArgs e) {
            if ((bool)e.NewValue) {
                start_data_service();
                var curItem = main_tab.SelectedItem as TabItem;
                if (curItem == null)
                    return;
                try {
                    Bratenor.Current.SetCurrentPath(2, curItem.Header.ToString());
                    BratenorData.set_cur_path(1, curItem.Header.ToString(), true);
                }
                catch (Exception) { }
            } else {
                stop_data_service();
            }
        }

        private void On_main_tab_selection_changed(object sender, SelectionChangedEventArgs e) {
            // Skips events raised before the constructor assigns Content, since adding tabs can
            // select one. It also ignores selection changes bubbling up from sources that are not
            // a TabControl.
            if (this.Content == null || !(e.Source is TabControl))
                return;
            var curItem = main_tab.SelectedItem as TabItem;
            if (curItem == null)
                return;

            //行为统计
            try {
                Bratenor.Current.SetCurrentPath(2, curItem.Header.ToString());
                BratenorData.set_cur_path(1, curItem.Header.ToString(),false);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// On first show, the right column is collapsed if the saved SHSZ layout lists
        /// "favourite_page_button", and the timer receives "stop" once. On hide, the
        /// "list_head_key" window of the nearest InstanceWindow is hidden so it is not left open
        /// after the page is hidden.
        /// </summary>
        private void On_self_visible_changed(object sender, DependencyPropertyChangedEventArgs e) {

            if ((bool)e.NewValue) {
                if (first_visiable) {
                    if ( personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button").Contains("favourite_page_button"))//右侧参数
                    {
                        this.RightWidth = 0;
                    }
                    first_visiable = false;

                    Helpers.SendMessageToTimer("stop");
                }

            }
            else {
                Weldalio.Sdk.InstanceWindow main = Helpers.get_nearest_logical_parent_with_type<InstanceWindow>(this);

                if (main != null) {
                    var window = main.FindWindow("list_head_key");
                    if (window != null && window.IsVisible) {
                        window.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// The getter returns the rendered ActualWidth of the column holding right, so it reads 0
        /// when collapsed. In the setter, 0 collapses and hides the column; any other value is
        /// clamped between 400 and 800 px, so 300 renders at 400 and 900 at 800.
        /// </summary>
        public double RightWidth {
            get {
                Grid grid = right.Parent as Grid;
                int columnIndex = Grid.GetColumn(right);
                double width = grid.ColumnDefinitions[columnIndex].ActualWidth;
                return width;
            }

            set {
                Grid grid = right.Parent as Grid;
                int columnIndex = Grid.GetColumn(right);
                grid.ColumnDefinitions[columnIndex].MinWidth = value == 0 ? 0 : 400;
                grid.ColumnDefinitions[columnIndex].MaxWidth = value == 0 ? 0 : 800;
                grid.ColumnDefinitions[columnIndex].Width = new GridLength(value, GridUnitType.Pixel);
                right.Visibility = value == 0 ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public override void start_data_service() { }

        public override void stop_data_service() { }
    }
}
