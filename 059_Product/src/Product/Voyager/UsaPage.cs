/*
 * Builds a US-market page with a tab container of security grids on the left and chart widgets in
 * a resizable right column. A primary-bar click passes arg.name to the third bar. The third bar's
 * selection picks a tab through BlockConvertToBoardTypes and boardTabItems, then pushes the chosen
 * block into every IBlockSettable under that tab. The right column's width is read from and
 * written to WeldalioFunctionManager under UsaMarketWidthKey, and its collapsed state is saved
 * through personal_center and read back in si. The file also holds a text block that fills itself
 * with a security's name, a control that fetches a block's securities and then a sorted list of
 * them, and a layout that passes a new security to its InLayout children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Controls;
using Weldalio.Core;

namespace Product.Voyager {
    //! 全球市场
    partial class UsaPage : WidgetLayout {
        /// <summary>
        /// Read by RightWidth and PrimaryBarRadioChanged to reach ColumnDefinitions[2], so it must
        /// be set before either of them runs.
        /// </summary>
        private RecursiveLayouter root_layouter;
        private RecursiveLayouter right;
        private RecursiveLayouter left;
        private RecursiveLayouter right_top, right_bottom;
        private WidgetContainer main_tab;
        private WidgetContainer wc_rb;
        private BlockPrimaryBar primary_Bar;
        private BlockThirdBar third_Bar;
        private Widget right_tend_chart;
        private Widget right_bottom_trend_chart;
        private Widget right_candle_chart;
        /// <summary>
        /// When true, the next time si sees the page become visible, it applies the saved collapsed
        /// state once and then clears the flag.
        /// </summary>
        private bool first_visiable;
        /// <summary>
        /// True when the right column was collapsed by the primary bar's right button or by the
        /// saved state. While it is set, the overview tab's visibility handler leaves the column at
        /// zero width when the overview is hidden.
        /// </summary>
        private bool right_collapsed;

        /// <summary>
        /// Last known pixel width of the right column. It is reset from the stored setting on
        /// expand and from the column's actual width after a splitter drag.
        /// </summary>
        private GridLength right_column_length;
        /// <summary>
        /// RightWidth compares against this to decide whether charts are hidden. As a default
        /// struct its Value is 0, so assigning it also drops the column's minimum width to 0.
        /// </summary>
        private GridLength zero_column_length;
        private TabItem UsaHome;
        /// <summary>
        /// Filled only by the three-argument add_tag_and_item. Lookups into it use the indexer, so
        /// a board_type that was never added throws KeyNotFoundException.
        /// </summary>
        private Dictionary<board_type, TabItem> boardTabItems = new Dictionary<board_type, TabItem>();
        /// <summary>
        /// Filled in InitThirdBar, where every block maps to board_type.us_queity. Blocks that are
        /// not keys here fall back to the board_type.none tab.
        /// </summary>
        private Dictionary<Block, board_type> BlockConvertToBoardTypes = new Dictionary<Block, board_type>();

        //! 给小部件添加标题
        private DockPanel add_title(FrameworkElement title, Widget navi) {
            var v = new DockPanel();
            v.Children.Add(title);
            v.Children.Add(navi);

            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(navi, Dock.Top);

            return v;
        }

        /// <summary>
        /// Builds a bordered card for one block: a centred label from id.show_key over the widget
        /// from create_golobal_by_block_id. The card is placed in grid at row and col, with thiness
        /// as its outer margin.
        /// </summary>
        private void AddSecurityNavitoGrid(Block id, Grid grid, int row, int col,Thickness thiness)
        {
            var sp = new DockPanel();
            var title = new Label { VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            title.set_ui_text(id.show_key);
            sp.Children.Add(title);

            var navi = create_golobal_by_block_id(id);
            // The one-pixel top border draws a line between the title and the widget without
            // boxing the widget.
            navi.BorderThickness = new Thickness(0, 1, 0, 0);
            navi.SetBorderBrushKey("Brush.Control");

            var v = add_title(sp, navi);

            var bor = new Border { BorderThickness = new Thickness(1, 1, 1, 1), Margin = thiness };
            bor.SetBorderBrushKey("Brush.ContainerBorder");           
            bor.Child = v;

            grid.Children.Add(bor);
            Grid.SetColumn(bor, col);
            Grid.SetRow(bor, row);
        }

        #region 布局

        /// <summary>
        /// Splits the root into a star-sized left part and a fixed-pixel right part, then splits
        /// the right part evenly into top and bottom. The right width comes from the stored setting
        /// and defaults to 500.
        /// </summary>
        private RecursiveLayouter make_layouter() {
            var layout = new RecursiveLayouter {
                is_self_can_edit = true //允许显示让这个容器来编辑
            };

            var right_column = 500;
            var value = WeldalioFunctionManager.instance.GetValue(UsaMarketWidthKey);
            // An empty stored value keeps 500. A value that is not an integer makes
            // Convert.ToInt32 throw FormatException.
            if (value != string.Empty) {
                right_column = Convert.ToInt32(value);
            }
            
            //右边固定大小，左边联动
            right_column_length = new GridLength(right_column, GridUnitType.Pixel);
            // Index 0 of the result is the left child, stretched at 100 star. Index 1 is the right
            // child, which keeps right_column_length in pixels.
            var LR = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star),right_column_length);
            this.left = LR[0];
            this.right = LR[1];

            var RTMB = right.DivideToChildsAverage(Dock.Top);
            this.right_top = RTMB[0];
            this.right_bottom = RTMB[1];

            // Column 2 is treated as the right part throughout this class. These limits keep a
            // splitter drag between 400 and 800 pixels.
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
            layout.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;
            // Turns is_sizechanged_request off on the three charts while the splitter button is
            // held, and the release handler turns it back on. The as casts need all three charts
            // to be set and to implement IChartGroupConfigurable, or a drag throws
            // NullReferenceException.
            layout.splitter.PreviewMouseLeftButtonDown += (sender, e) => {
                (right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = false;
            };
            layout.splitter.PreviewMouseLeftButtonUp += (sender, e) => {
                (right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                // A width of 0 means the column is collapsed, and skipping it keeps 0 out of the
                // remembered width and the setting. "F0" rounds the stored text to a whole number,
                // so 612.4 is saved as "612", which Convert.ToInt32 can read back.
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0) {
                    right_column_length = new GridLength(layout.ActualGrid.ColumnDefinitions[2].ActualWidth, GridUnitType.Pixel);
                    WeldalioFunctionManager.instance.SetValue(UsaMarketWidthKey, layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"),true);
                }
                
            };
            return layout;
        }

        /// <summary>
        /// Settings key shared by make_layouter, the expand path of PrimaryBarRadioChanged and the
        /// splitter release handler.
        /// </summary>
        const string UsaMarketWidthKey = "UsaMarketWidth";
        /// <summary>
        /// Adds the US equity grid, sorted by rise_percentage in descending order and registered
        /// under board_type.us_queity. It then adds the overview tab, which has no board type and
        /// is kept in UsaHome so it can be selected directly.
        /// </summary>
        private void CreateGrids() {
            //! 美股涨幅

            add_tag_and_item("Product.Usa", board_type.us_queity,create_security_grid_by_collection_id(board_type.us_queity, QuoteField.rise_percentage, sort_order.down));

            var usa_page = CreateUsaHomePage();
            this.UsaHome = add_tag_and_item("Product.UsaHome", usa_page);//动态创建

            // The overview tab has no right chart panel: the column collapses while it is shown
            // and goes back to the remembered width when another tab is shown, unless the user
            // collapsed it.
            usa_page.IsVisibleChanged += (sender, e) => {
                if ((bool)e.NewValue) {
                    this.RightWidth = zero_column_length;

                }
                else if (!right_collapsed) {
                    this.RightWidth = this.right_column_length;
                }
            };
        }

        #endregion

        #region 顶部栏

        //! 顶部栏
        private void InitPrimaryBar() {
            // These keys and texts pair with the ones mapped in InitThirdBar.
            // PrimaryBarRadioChanged hands arg.name to third_Bar.SelecteTab, so the two lists need
            // to stay in step.
            primary_Bar.AddButton("Product.UsaHome", "美股全景", BlockBarCommand.Default, Blocks.bad);//动态创建
            primary_Bar.AddButton("Product.AllUsa", "全部美股", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Common.UsaBPCFG", "标普成份股", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Common.UsaDZCFG", "道指成份股", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Common.UsaNZCFG", "纳指成份股", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.WellKnownUsa", "知名美股", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Common.UsaZGG", "中概股", BlockBarCommand.Default, Blocks.bad);

            primary_Bar.RadioChanged += PrimaryBarRadioChanged;
        }
        /// <summary>
        /// The right-button command toggles the right column. Every event, of any type, then
        /// selects the third-bar tab named by arg.name.
        /// </summary>
        void PrimaryBarRadioChanged(object sender, BarEventArgs e)
        {
            var arg = e;
            //展开收起行情
            if (arg.type == BlockBarCommand.RightButtonClick)
            {
                // Becomes true only on the collapsing path. It is stored as right_collapsed and
                // saved as the button state.
                var is_expand = false;
                if (RightWidth.Value > 0)
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                    RightWidth = zero_column_length;
                    is_expand = true;
                }
                else {
                    // Expanding restores the 400 minimum and rereads the stored width, defaulting
                    // to 500, rather than reusing the width held before the collapse.
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                    var right_column = 500;
                    var value = WeldalioFunctionManager.instance.GetValue(UsaMarketWidthKey);
                    if (value != string.Empty)
                    {
                        right_column = Convert.ToInt32(value);
                    }
                    right_column_length = new GridLength(right_column, GridUnitType.Pixel);

                    right.Visibility = System.Windows.Visibility.Visible;
                    RightWidth = right_column_length;
                }

                right_collapsed = is_expand;
                // Saves the flag as "true" or "false" under a layout path built from
                // QuotationLayoutKeys.SHSZ, and si later reads the collapsed_button value back.
                personal_center.instance.SetLayoutValue(
               "layout_set/layout_btn_state/" + QuotationLayoutKeys.SHSZ + "/collapsed_button", "global_market_page_button", is_expand.ToString().ToLower());
            }          
            // Only while the third bar is collapsed does this handler set the level-2 trace path
            // from arg.name.
            if (this.third_Bar.Visibility == System.Windows.Visibility.Collapsed) {
                BratenorData.set_cur_path((int)BRATENOR_PATH_LEVEL.traceLv_2, arg.name, true);
            }
       
            this.third_Bar.SelecteTab(arg.name, string.Empty);

        }

        #endregion

        #region 第三bar
        /// <summary>
        /// Creates one tab panel per primary-bar entry and maps its button to a command and a
        /// block. The overview uses BlockBarCommand.UsaHome, and the rest use BlockChanged. Each
        /// BlockChanged block is registered to board_type.us_queity, so they all share the one US
        /// equity grid tab.
        /// </summary>
        private void InitThirdBar() {
            var tabPanel = third_Bar.CreateTabPanel("美股全景");
            third_Bar.AddButtonMapping(tabPanel, "Product.UsaHome", "美股全景", BlockBarCommand.UsaHome, Blocks.bad);//动态创建

            //全部美股
            tabPanel = third_Bar.CreateTabPanel("全部美股");
            third_Bar.AddButtonMapping(tabPanel, "Product.AllUsa", "全部美股", BlockBarCommand.BlockChanged, Blocks.all_usa);
            this.BlockConvertToBoardTypes[Blocks.all_usa] = board_type.us_queity;
            //标普成份股
            tabPanel = third_Bar.CreateTabPanel("标普成份股");
            third_Bar.AddButtonMapping(tabPanel, "Common.UsaBPCFG", "标普成份股", BlockBarCommand.BlockChanged, Blocks.UsaBPCFG);
            this.BlockConvertToBoardTypes[Blocks.UsaBPCFG] = board_type.us_queity;


            //道指成份股
            tabPanel = third_Bar.CreateTabPanel("道指成份股");
            third_Bar.AddButtonMapping(tabPanel, "Common.UsaDZCFG", "道指成份股", BlockBarCommand.BlockChanged, Blocks.UsaDZCFG);
            this.BlockConvertToBoardTypes[Blocks.UsaDZCFG] = board_type.us_queity;

            //纳指成份股
            tabPanel = third_Bar.CreateTabPanel("纳指成份股");
            third_Bar.AddButtonMapping(tabPanel, "Common.UsaNZCFG", "纳指成份股", BlockBarCommand.BlockChanged, Blocks.UsaNZCFG);
            this.BlockConvertToBoardTypes[Blocks.UsaNZCFG] = board_type.us_queity;

            //知名美股
            tabPanel = third_Bar.CreateTabPanel("知名美股");
            third_Bar.AddButtonMapping(tabPanel, "Product.WellKnownUsa", "知名美股", BlockBarCommand.BlockChanged, Blocks.famous_usa_stock);                        
            this.BlockConvertToBoardTypes[Blocks.famous_usa_stock] = board_type.us_queity;

            //中概股
            tabPanel = third_Bar.CreateTabPanel("中概股");
            third_Bar.AddButtonMapping(tabPanel, "Common.UsaZGG", "中概股", BlockBarCommand.BlockChanged, Blocks.UsaZGG);                       
            this.BlockConvertToBoardTypes[Blocks.UsaZGG] = board_type.us_queity;

            third_Bar.tab.HideHeader(); //隐藏第三栏的header
            third_Bar.RadioChanged += ThirdBarBarRadioChanged;
        }
       

        /// <summary>
        /// Reacts to third-bar selection by switching the main tab and the right button's
        /// visibility.
        /// </summary>
        void ThirdBarBarRadioChanged(object sender, BarEventArgs e) {
            var arg = e;

            // The overview collapses the right column without setting right_collapsed, so the
            // overview tab's visibility handler can later give the width back.
            if (arg.type == BlockBarCommand.UsaHome) {
                this.UsaHome.IsSelected = true;
                primary_Bar.right_button.Visibility = System.Windows.Visibility.Collapsed;
                
              RightWidth = zero_column_length;
            } 
            else if (arg.type == BlockBarCommand.BlockChanged) {
                primary_Bar.right_button.Visibility = System.Windows.Visibility.Visible;
                // Example: Blocks.UsaDZCFG maps to us_queity, so the US equity tab is selected and
                // every IBlockSettable found under it gets block UsaDZCFG.
                if (this.BlockConvertToBoardTypes.ContainsKey(arg.block))//关联的板块
                {
                    var board_type = this.BlockConvertToBoardTypes[arg.block];
                    var tabitem = this.boardTabItems[board_type];
                    tabitem.IsSelected = true;
                    var list = tabitem.find_logic_children<IBlockSettable>();

                    foreach (var item in list) {
                        item.block = arg.block;
                    }
                }
                else//指数
                {
                    // Unmapped blocks go to the tab stored under board_type.none, which must have
                    // been added to boardTabItems before this runs.
                    var tabitem = this.boardTabItems[board_type.none];
                    tabitem.IsSelected = true;
                    var list = tabitem.find_logic_children<IBlockSettable>();
                    foreach (var item in list)
                    {
                        item.block = arg.block;
                    }
                }
                
            }
        }

        /// <summary>
        /// Creates a tab whose header is collapsed, adds it to main_tab and records it under type.
        /// Adding a second tab for the same type replaces the dictionary entry, so the bar handlers
        /// reach only the last one.
        /// </summary>
        private TabItem add_tag_and_item(string tag_name_key, Weldalio.Sdk.board_type type, object tag_content, double width = 82) {
            var item = new TabItem { Content = tag_content, Width = width, Visibility = System.Windows.Visibility.Collapsed };
            item.set_header_text(tag_name_key);
            main_tab.AddTag(item);
            this.boardTabItems[type] = item;
            return item;
        }
        /// <summary>
        /// Same as above but without a board type, so the tab can be selected only through the
        /// returned TabItem, as UsaHome is.
        /// </summary>
        private TabItem add_tag_and_item(string tag_name_key, object tag_content, double width = 82) {
            var item = new TabItem { Content = tag_content, Width = width, Visibility = System.Windows.Visibility.Collapsed };
            item.set_header_text(tag_name_key);
            main_tab.AddTag(item);
            return item;
        }


        #endregion

        #region 实用函数
        /// <summary>
        /// The setter sets the right column's minimum to 0 for a Value of 0 and to 400 otherwise,
        /// then applies the width. When value equals zero_column_length, it hides the top trend
        /// chart and the selected widget of wc_rb; otherwise it shows them. For example, 600 pixels
        /// gives MinWidth 400, width 600 and visible charts.
        /// </summary>
        public GridLength RightWidth
        {
            set {
                var rt = right.Parent as Grid;
                var column = Grid.GetColumn(right);

                if (value.Value == 0)
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                }
                else {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                }
                rt.ColumnDefinitions[2].Width = value;
                var visibility = value == zero_column_length ?
                            System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                right_tend_chart.Visibility = visibility;
                // When wc_rb is null or has no selected Widget, only the top trend chart changes
                // visibility.
                if (wc_rb != null && wc_rb.SelectedItem != null)//下面的分时K线
                {
                    var wg = wc_rb.SelectedItem as Widget;
                    if (wg != null)
                    {
                        wg.Visibility = visibility;
                    }
                }

            }

            // Reads the column at right's own grid column index, while the setter always writes
            // column 2.
            get {
                var rt = right.Parent as Grid;
                var column = Grid.GetColumn(right);
                return rt.ColumnDefinitions[column].Width;
            }
        }

        /// <summary>
        /// Ignores parameters whose target_type is not PageNames.GlobalMarketPage. Otherwise it
        /// selects primary_key on the primary bar and the primary_key and secondary_key pair on the
        /// third bar.
        /// </summary>
        private void sh(object sender, ExecutedRoutedEventArgs e) {
            var spa = e.Parameter as sub_page_path_args;
            if (PageNames.GlobalMarketPage != spa.target_type) {
                return;
            }
            this.primary_Bar.SelecteTab(spa.primary_key);
            this.third_Bar.SelecteTab(spa.primary_key, spa.secondary_key);
        }

        /// <summary>
        /// Acts only when the page becomes visible: it first applies the saved collapsed state
        /// once, then copies the selected bar texts into the trace paths.
        /// </summary>
        private void si(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            //! 主界面显示的时候，读信息
            if ((bool)e.NewValue) {
                #region 折叠右侧面板
                if (first_visiable)
                {
                    // Contains is a substring test on the returned layout value for
                    // global_market_page_button.
                    if (personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button").Contains("global_market_page_button"))
                    {
                        RightWidth = zero_column_length;
                        right_collapsed = true;
                    }
                    first_visiable = false;
                }
                #endregion


                #region bratenor
                var first_bratenor_path = this.primary_Bar.getSelectedText();
                var second_bratenor_path = this.third_Bar.getSelectedText();
                // An empty primary selection returns here and changes no trace path. An empty
                // third-bar selection still sets the level-1 path and current path 2, but not
                // level 2.
                if (string.IsNullOrEmpty(first_bratenor_path))
                {
                    return;
                }
                Bratenor.Current.SetCurrentPath(2, first_bratenor_path);
                BratenorData.set_cur_path((int)BRATENOR_PATH_LEVEL.traceLv_1, first_bratenor_path, false);

                if (string.IsNullOrEmpty(second_bratenor_path))
                {
                    return;
                }
                BratenorData.set_cur_path((int)BRATENOR_PATH_LEVEL.traceLv_2, second_bratenor_path, true);
                #endregion
            }
        }

        #endregion
    };

    /// <summary>
    /// Shows a security's name: assigning security sends a realtime request for security_name, and
    /// Text is set when the reply arrives on the UI thread.
    /// </summary>
    public class HotNameTextBlock : Hotnametext, ISecuritySettable, IGroupable, ISecondCastGroup
    {
        private Requestor _code_name_requestor;
        private Security _se;

        public Security security
        {
            set
            {
                // Assigning the same security again sends no request.
                if (_se == value)
                {
                    return;
                }
                _se = value;
                // _fields is set by a field initializer, so it already holds security_name when
                // this setter runs.
                var req = new RealtimeRequestArgs(new Security[] { _se }, fields: _fields);
                _code_name_requestor = DataService.Current.Provider.SendRequest(req);
                _code_name_requestor.DoneUI((c, data) =>
                {
                    var rrd = data as RealtimeReplyData;
                    // Hands the finished requestor to GC_Timer_Instance before the reply is read.
                    GC_Timer_Instance.GetInstance().AddNewRequest(c);

                    // A reply without the security leaves Text unchanged. _se is read when the
                    // reply arrives, so a late reply is checked against whichever security was
                    // assigned last.
                    if (!(rrd.data.ContainsKey(_se)))
                        return;
                    var security_name = rrd.data[_se][QuoteField.security_name].ValueAs<string>();

                    Text = security_name;
                });
            }
            get
            {
                return _se;
            }
        }

        /// <summary>
        /// Starts as WidgetGroups.Standalone and keeps whatever is assigned.
        /// </summary>
        public WidgetGroup SecondCastGroup
        {
            set
            {
                _SecondCastGroup = value;
            }
            get
            {
                return _SecondCastGroup;
            }
        }

        private List<Field> _fields = new List<Field>() { QuoteField.security_name };
        protected WidgetGroup _SecondCastGroup = WidgetGroups.Standalone;
        /// <summary>
        /// Always returns WidgetGroups.InLayout and ignores assignment, which lets releted_page
        /// push a security into this control.
        /// </summary>
        public WidgetGroup CastGroup
        {
            set
            {

            }
            get
            {
                return WidgetGroups.InLayout;
            }
        }
    }






    /// <summary>
    /// Fills a SecuritiesList in two requests: first the securities of a named block, then those
    /// codes sorted.
    /// </summary>
    class hot_block_page : UserControl
    {
        public class tag_content_info
        {
            public Blocks collection_id;
        }


        public Widget block_list;
        public Widget stock_list;

        public HotNameTextBlock center_name_text;
        /// <summary>
        /// Lays out, left to right, the name text, str, a HotCountText and a trailing text.
        /// center_name_text is kept in a field so a security can be set on it later.
        /// </summary>
        private DockPanel MakeCenterPanel(string str)
        {
            center_name_text = new HotNameTextBlock()
            {
                Margin = new Thickness(4, 0, 0, 0),
                Text = "",
                VerticalAlignment = VerticalAlignment.Center
            };
            TextBlock texts = new TextBlock()
            {
                Text = str,
                VerticalAlignment = VerticalAlignment.Center
            };

            Weldalio.Sdk.Controls.HotCountText hottext = new Weldalio.Sdk.Controls.HotCountText()
            {
                Text = "",
                VerticalAlignment = VerticalAlignment.Center
            };

            TextBlock yes = new TextBlock()
            {
                Text = " 只",
                VerticalAlignment = VerticalAlignment.Center
            };

            DockPanel center_dock_panel = new DockPanel();
            center_dock_panel.Children.Add(center_name_text);
            center_dock_panel.Children.Add(texts);
            center_dock_panel.Children.Add(hottext);
            center_dock_panel.Children.Add(yes);


            DockPanel.SetDock(center_name_text, Dock.Left);
            DockPanel.SetDock(center_name_text, Dock.Left);
            DockPanel.SetDock(center_name_text, Dock.Left);
            DockPanel.SetDock(center_name_text, Dock.Left);
            return center_dock_panel;
            
        }

        //获得底层股票代码
        private void ResquestSecurityByBlockName(string blockname,Widget widge)
        {
            // The request is sent each time widge becomes visible, not once. Each call adds
            // another handler, so calling this twice for one widget sends two requests per show.
            widge.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    var bnrbi_args = new BlockServerRequestReleatedBlockIdArgs(blockname, BlockServerFuncType.UsakkQue);
                    DataService.Current.Provider.SendRequest(bnrbi_args).DoneUI(
                        (c, data) =>
                        {
                            var bnrbi_data = data as BlockServerReleatedBlockIdReplyData;
                            List<Security> security_id_list = new List<Security>();
                            security_id_list = bnrbi_data.return_list;
                            // The securities are merged into one code string because the sort
                            // request takes its codes as a string.
                            var security_id_str = CodeMergeHelper.MergeToCodeMergedString(security_id_list);//得到拼接字符串，给下一个请求

                            ReuqestSortBySecurity(security_id_str, widge);
                        }
                    );
                }
            };
        }
        
        //通过代码表获得排序块
        private void ReuqestSortBySecurity(string code_list,Widget widge)
        {
            // Sorts the merged codes by rise_percentage in descending order, with 0 and 200 as the
            // range arguments.
            var sort_arg = sort_args.make_sort_args<Field>(0, 200, sort_order.down, QuoteField.rise_percentage);
            var req_2 = new SortedSecurityListRequestArgs(code_list, sort_arg);
            var req_id = DataService.Current.Provider.SendRequest(req_2).DoneUI(
                (c, data) =>
                {
                    // Only a SecuritiesList is refreshed; for any other widget type the reply is
                    // dropped.
                    if ((widge as SecuritiesList) != null)
                    {
                        (widge as SecuritiesList).refresh((data as SortedSecurityListReplyData));
                    }

                }
            );
        }
    }

    /// <summary>
    /// Passes a newly assigned security on to the direct children of its content grid.
    /// </summary>
    public class releted_page : WidgetLayout
    {
        public class tag_content_info
        {
            public Blocks collection_id;
        }

        private Security _security;
        public Widget block_list;
        public Widget stock_list;
        
         public Security security
        {
            get
            {
                return this._security;
            }
            set
            {
                if (this._security == value)
                {
                    return;
                }
                this._security = value;
                // Children are updated only while the layout is visible. A change made while
                // hidden updates _security alone, and nothing in this setter catches the children
                // up later.
                if (base.Visibility == System.Windows.Visibility.Visible)
                {
                    var gd = base.Content as Grid;
                    // Only direct children of the content Grid are visited. Each is cast to
                    // Widget, and only those in WidgetGroups.InLayout receive the security through
                    // ISecuritySettable.
                    foreach (var item in gd.Children)
                    {
                        //若布局中包含securitysettable，全部改变
                        var se = item as Widget;
                        if (se.CastGroup == WidgetGroups.InLayout)
                        {
                            (item as ISecuritySettable).security = value;
                        }

                    }
                }

            }
         }
    }
    

}
