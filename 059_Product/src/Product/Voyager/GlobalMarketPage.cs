/*
 * Builds a market page with a resizable right pane and a hidden-header tab control whose first tab
 * is a 3x3 grid of regional market navigators and news boxes. Events from a primary bar and a
 * third bar select tabs, push the chosen block into tab content, or toggle the right pane. The
 * right pane's pixel width is kept in the "GlobalMarketWidth" setting: it is read when the layout
 * is built and each time the pane is restored, and written when the splitter is released. Whether
 * the user collapsed the pane is stored through personal_center and checked when the page is first
 * shown and when the index tab is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk;
 
 namespace Product.Voyager
{
    partial class GlobalMarketPage : WidgetLayout
    {
        /// <summary>
        /// Its grid's column 2 gets its MinWidth switched between 0 and 400 by RightWidth and
        /// PrimaryBarRadioChanged, so it must be set before either runs.
        /// </summary>
        private RecursiveLayouter root_layouter;
        /// <summary>
        /// Set by make_layouter; RightWidth finds the column to resize through this element's
        /// parent grid.
        /// </summary>
        private RecursiveLayouter right;
        private RecursiveLayouter left;

        /// <summary>
        /// Top and bottom halves of the right pane, split evenly by make_layouter.
        /// </summary>
        private RecursiveLayouter right_top;
        private RecursiveLayouter right_bottom;
        /// <summary>
        /// Every TabItem made by add_tag_and_item is added here.
        /// </summary>
        private WidgetContainer main_tab;
        /// <summary>
        /// When the right pane is collapsed or restored, RightWidth also hides or shows this
        /// container's selected item, but only when that item is a Widget.
        /// </summary>
        private WidgetContainer wc_rb;
        private BlockPrimaryBar primary_Bar;
        private BlockThirdBar third_Bar;
        /// <summary>
        /// The three charts below have resize requests turned off while the splitter is dragged;
        /// the splitter handlers cast each one to IChartGroupConfigurable, so all three must be set
        /// and implement it.
        /// </summary>
        private Widget right_tend_chart;
        private Widget right_bottom_trend_chart;
        private Widget right_candle_chart;

        /// <summary>
        /// Lets ql apply the stored collapse state only on the first time the page becomes visible;
        /// ql then clears it.
        /// </summary>
        private bool first_visiable;
        private Label right_button;
        /// <summary>
        /// Starts at 500 px and is replaced by the stored width each time the index tab is hidden.
        /// </summary>
        private GridLength right_column_length = new GridLength(500, GridUnitType.Pixel);
        /// <summary>
        /// Collapsed width of the right pane; RightWidth compares incoming values with this to
        /// decide chart visibility.
        /// </summary>
        private GridLength zero_column_length = new GridLength(0);

        /// <summary>
        /// Tab holding the global index grid, selected when the third bar sends QQZS.
        /// </summary>
        private TabItem qqzs;
        /// <summary>
        /// Filled only by the add_tag_and_item overload that takes a board_type, and a later call
        /// for the same type replaces the earlier tab. ThirdBarBarRadioChanged uses the indexer,
        /// which throws KeyNotFoundException, so a tab must be registered for every board type it
        /// can reach and for board_type.unknown.
        /// </summary>
        private Dictionary<board_type, TabItem> boardTabItems = new Dictionary<board_type, TabItem>();
        /// <summary>
        /// Maps bar blocks to the board type whose tab shows them; any block not listed here goes
        /// to the board_type.unknown tab. Both Blocks.Yaopin and Blocks.Yiyaogongy map to ZS_YYSW,
        /// so they share one tab.
        /// </summary>
        private Dictionary<Block, board_type> BlockConvertToBoardTypes = new Dictionary<Block, board_type>(){
                { Blocks.BoardAerospaceAndDefense, board_type.AerospaceAndDefense},
                { Blocks.BoardAlcoholicDrink, board_type.AlcoholicDrink},
                { Blocks.BoardBank, board_type.Bank},
                { Blocks.BoardEconomicCorridor, board_type.EconomicCorridor},
                { Blocks.BoardElectronicComponent, board_type.ElectronicComponent},
                { Blocks.BoardEnergyNonferrousMetal, board_type.EnergyNonferrousMetal},
                { Blocks.BoardHighTech, board_type.HighTech},
                { Blocks.BoardHKConstituent, board_type.HKConstituent},
                { Blocks.BoardHotelCatering, board_type.HotelCatering},
                { Blocks.BoardHudong, board_type.Hudong},
                { Blocks.BoardINSURANCE, board_type.INSURANCE},
                { Blocks.BoardItInformationTmt, board_type.ItInformationTmt},
                { Blocks.BoardJieneng, board_type.Jieneng},
                { Blocks.BoardLqcyst, board_type.LqCystBusiness},
                { Blocks.BoardMedicalCommercial, board_type.MedicalCommercial},
                { Blocks.BoardNewEnergyScience, board_type.NewEnergyScience},
                { Blocks.BoardPharmaceuticalBiology, board_type.PharmaceuticalBiology},
                { Blocks.BoardRealEstate, board_type.RealEstate},
                { Blocks.BoardSanbanBoards, board_type.SanbanBoards},
                { Blocks.BoardSSEConstituent, board_type.SSEConstituent},
                { Blocks.BoardTMT, board_type.Tmt},
                { Blocks.BoardTobacco, board_type.Tobacco},
                { Blocks.BoardTransaction, board_type.Transaction},
                { Blocks.BoardZhongbiao, board_type.Zhongbiao},
                { Blocks.HuShenCEChung, board_type.HuShenCEChung},
                { Blocks.HuShenWeiDA, board_type.HuShenWeiDA},
                { Blocks.HuShenYiYaoYiLiao, board_type.HuShenYiYaoYiLiao},
                { Blocks.HuShenXiaoFeiBan, board_type.HuShenXiaoFeiBan},
                { Blocks.HuShenYeJin, board_type.HuShenYeJin},
                { Blocks.HuShenJunGong, board_type.HuShenJunGong},
                { Blocks.HuShenZhiZaoPiPin, board_type.HuShenZhiZaoPiPin},
                { Blocks.HuShenSheBeiZhiZao, board_type.HuShenSheBeiZhiZao},
                { Blocks.HuShenZiXunFuWuYeTai, board_type.HuShenZiXunFuWuYeTai},
                { Blocks.HuShenLvYouYinShi, board_type.HuShenLvYouYinShi},
                { Blocks.HuShenShangPinLuLingShou, board_type.HuShenShangPinLuLingShou},
                { Blocks.HuShenShiYouMeiHua, board_type.HuShenShiYouMeiHua},
                { Blocks.HuShenRongZhiHeJiao, board_type.HuShenRongZhiHeJiao},
                { Blocks.HuShenJiaYongDianQi, board_type.HuShenJiaYongDianQi},
                { Blocks.HuShenZonghe, board_type.HuShenZonghe},
                { Blocks.HuShenYunShuWuLiu, board_type.HuShenYunShuWuLiu},
                { Blocks.HuShenQiCheZhiZao, board_type.HuShenQiCheZhiZao},
                { Blocks.HuShenDianZiRentetiaXi, board_type.HuShenDianZiRentetiaXi},
                { Blocks.HuShenNongLinMuYu, board_type.HuShenNongLinMuYu},
                { Blocks.HuShenJiChuHuaGong, board_type.HuShenJiChuHuaGong},
                { Blocks.HuShenJiSuanJi, board_type.HuShenJiSuanJi},
                { Blocks.HuShenChuanMeiChuanBo, board_type.HuShenChuanMeiChuanBo},
                { Blocks.HuShenTongRentetiaDaiMao, board_type.HuShenTongRentetiaDaiMao},
                { Blocks.HuShenYouGuan, board_type.HuShenYouGuan},
                { Blocks.HuShenYouGuanJianSheKaiFaShang, board_type.HuShenYouGuanJianSheKaiFaShang},
                { Blocks.HuShenChengShiJiuTongGuanLian, board_type.HuShenChengShiJiuTongGuanLian},
                { Blocks.HuShenGuoJiZhanLve, board_type.HuShenGuoJiZhanLve},
                { Blocks.HuShenYingJiJiuYuan, board_type.HuShenYingJiJiuYuan},
                { Blocks.HuShenBuFenZhongChangGuanYuanQi, board_type.HuShenBuFenZhongChangGuanYuanQi},
                { Blocks.HuShenBuFenZhongChangGuanAnQu, board_type.HuShenBuFenZhongChangGuanAnQu},
                { Blocks.HuShenBuFenZhongChangGuanShuangChuangQu, board_type.HuShenBuFenZhongChangGuanShuangChuangQu},
                { Blocks.HuShenBuFenZhongChangGuanChuangYeQi, board_type.HuShenBuFenZhongChangGuanChuangYeQi},
                { Blocks.ActiveIndustry, board_type.Executive},
                { Blocks.HardwareTechnology, board_type.Hardware},
                { Blocks.NoActiveIndustry, board_type.NonexecutiveBoard},
                { Blocks.SoftwareTechnology, board_type.SoftwareTechnology},
                { Blocks.WindVatiable, board_type.WindVatiable},
                { Blocks.Nenggngyao, board_type.YY},
                { Blocks.Aeronautics, board_type.Hangtiankongj},

                { Blocks.Shiyouhuaxue, board_type.ZS_YY},
                { Blocks.Diankong, board_type.ZS_YDESZNKZH},
                { Blocks.Huagongnengyuan, board_type.ZS_HGNY},
                { Blocks.Yongjinshu, board_type.ZS_YSJ},
                { Blocks.Shebeizhizao1, board_type.ZS_SBZZ},
                { Blocks.Gaokeji, board_type.ZS_HJ},
                { Blocks.Dianzixinxi, board_type.ZS_DZXX},
                { Blocks.Bank, board_type.ZS_YH},
                { Blocks.Ruanjian, board_type.ZS_JSJRJ},
                { Blocks.Qiche, board_type.ZS_QCZZ},
                { Blocks.Binguoxiuxian, board_type.ZS_BGYLJCYLQX},
                { Blocks.Binguoshenghuo, board_type.ZS_SHXFPLY},
                { Blocks.Tong, board_type.ZS_YTTX},
                { Blocks.Bangong, board_type.ZS_GDSBFSFZ},
                { Blocks.Yaopin, board_type.ZS_YYSW},
                { Blocks.Imformation, board_type.ZS_DXCLCL},
                { Blocks.Diangong, board_type.ZS_DZDGYQ},
                { Blocks.Tongxin, board_type.ZS_TXSB},
                { Blocks.Fangdichan, board_type.ZS_FDCKFJY},
                { Blocks.Gaokejishu, board_type.ZS_YLYQSB},
                { Blocks.Nongyenongc, board_type.ZS_NLMYHLY},
                { Blocks.Yiyaogongy, board_type.ZS_YYSW}
            };

        /// <summary>
        /// Builds the root layout: a star-sized left area and a pixel-sized right area, with the
        /// right area split evenly into top and bottom. For example, a stored setting of "650"
        /// gives a 650 px right column, and an empty setting gives 500 px.
        /// </summary>
        RecursiveLayouter make_layouter()
        {
            RecursiveLayouter layout = new RecursiveLayouter() { is_self_can_edit = true };
            int width = 500;
            string current_setting = WeldalioFunctionManager.instance.GetValue("GlobalMarketWidth");
            // Any non-empty text must be an integer, because Convert.ToInt32 throws
            // FormatException otherwise.
            if (current_setting != String.Empty)
            {
                width = Convert.ToInt32(current_setting);
            }
            List<RecursiveLayouter> childs = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), new GridLength(width, GridUnitType.Pixel));
            left = childs[0];
            right = childs[1];

            List<RecursiveLayouter> child_right = right.DivideToChildsAverage(Dock.Top);
            right_top = child_right[0];
            right_bottom = child_right[1];

            // Column 2 is the right pane, the same column that RightWidth and the splitter release
            // handler use. The 400–800 clamp means a stored width of 1000 is shown as 800.
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
            layout.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;

            // Resize requests from the charts are paused while the splitter is held, so they are
            // not sent on every intermediate width, and are turned back on when it is released.
            layout.splitter.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                (right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = false;
            };
            layout.splitter.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                (right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                // A zero width means the pane is collapsed, and storing it would overwrite the
                // user's last real width. "F0" rounds the width, so 612.6 is stored as "613",
                // which Convert.ToInt32 can read back later.
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    WeldalioFunctionManager.instance.SetValue("GlobalMarketWidth", layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
                }
            };
            return layout;
        }

        /// <summary>
        /// Builds the global index grid and registers its tab under board_type.LqCystBusiness.
        /// Unless a later registration replaces it, that is also the tab that Blocks.BoardLqcyst
        /// selects through BlockConvertToBoardTypes.
        /// </summary>
        private void CreateGrids()
        {
            Grid qqzs_content = create_globalpage();
            qqzs = add_tag_and_item("Product.GlobalIndex", board_type.LqCystBusiness,qqzs_content, 82);


            // The index grid always hides the right pane. When another tab takes its place, the
            // pane comes back at the stored width unless the user collapsed it.
            qqzs_content.IsVisibleChanged += (sender, e) =>
                {
                    if ((bool)e.NewValue)
                    {
                        //隐藏右侧资讯
                        RightWidth = zero_column_length;
                        // The pane and its toggle button are hidden together, so the pane cannot
                        // be reopened while the index grid is showing.
                        right.Visibility = System.Windows.Visibility.Collapsed;
                        right_button.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        //当这个按钮没有被点击藏起来的时候，才显示右侧数据
                        if (personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button").Contains("global_market_page_button"))
                        {
                            // This is a substring test on the text stored for "collapsed_button";
                            // when that text names this page's button, the pane stays collapsed
                            // and the stored width is not applied.
                            RightWidth = zero_column_length;
                            right.Visibility = System.Windows.Visibility.Collapsed;
                            right_button.Visibility = Visibility.Collapsed;
                            return;
                        }
                        // Reads the width the same way make_layouter does and also keeps
                        // right_column_length in step with it.
                        int width = 500;
                        string current_setting = WeldalioFunctionManager.instance.GetValue("GlobalMarketWidth");
                        if (current_setting != String.Empty)
                        {
                            width = Convert.ToInt32(current_setting);
                        }
                        right_column_length = new GridLength(width, GridUnitType.Pixel);
                        RightWidth = right_column_length;
                        right.Visibility = System.Windows.Visibility.Visible;
                        right_button.Visibility = Visibility.Visible;
                    }
                };
        }

        /// <summary>
        /// Adds the single index button and hooks its radio events; the bar must be set before this
        /// runs.
        /// </summary>
        private void InitPrimaryBar()
        {
            primary_Bar.AddButton("Product.GlobalIndex","环球指数",BlockBarCommand.Default, Blocks.bad);
            primary_Bar.RadioChanged += new BlockPrimaryBar.BarEventHandler(PrimaryBarRadioChanged);
        }
        /// <summary>
        /// A right-button click toggles the right pane and saves the choice. Every event, including
        /// a right-button click, then selects the same name on the third bar with an empty
        /// secondary key.
        /// </summary>
        private void PrimaryBarRadioChanged(object sender, BarEventArgs e)
        {
            BarEventArgs bea = e as BarEventArgs;
            if (bea.type == BlockBarCommand.RightButtonClick)
            {
                bool is_user_hide_right = false;
                // WPF applies MinWidth over Width, so MinWidth is lowered to 0 first; otherwise
                // the 400 minimum would keep the collapsed column 400 px wide.
                if (RightWidth.Value > 0)
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                    RightWidth = zero_column_length;
                    is_user_hide_right = true;
                }
                else
                {
                    // MinWidth is raised back to 400 before the stored width is applied; a stored
                    // value below 400 is still laid out at 400.
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                    int width = 500;
                    string current_setting = WeldalioFunctionManager.instance.GetValue("GlobalMarketWidth");
                    if (current_setting != String.Empty)
                    {
                        width = Convert.ToInt32(current_setting);
                    }
                    GridLength width_right = new GridLength(width, GridUnitType.Pixel);
                    right.Visibility = System.Windows.Visibility.Visible;
                    RightWidth = width_right;
                }
                // Saves "true" or "false" under this page's button in the SHSZ layout path.
                // CreateGrids and ql read this entry back through GetLayoutValue.
                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + QuotationLayoutKeys.SHSZ + "/collapsed_button", "global_market_page_button", is_user_hide_right.ToString().ToLower());
            }
            third_Bar.SelecteTab(bea.name, string.Empty);
        }

        /// <summary>
        /// Maps the index button to the QQZS command and hides the tab headers, so tabs can only be
        /// switched through the bar.
        /// </summary>
        private void InitThirdBar()
        {
            DockPanel qqcs_panel = third_Bar.CreateTabPanel("环球指数");
            third_Bar.AddButtonMapping(qqcs_panel, "Product.GlobalIndex", "环球指数", BlockBarCommand.QQZS, Blocks.bad, false);
            third_Bar.RadioChanged += new BlockThirdBar.BarEventHandler(ThirdBarBarRadioChanged);
            TabControlExtension.HideHeader(third_Bar.tab);
        }

        /// <summary>
        /// A QQZS event shows the index tab and hides the primary bar's right button, since that
        /// tab keeps the right pane collapsed. A BlockChanged event picks the board tab for the
        /// block and passes the block to every IBlockSettable found under that tab.
        /// </summary>
        private void ThirdBarBarRadioChanged(object sender, BarEventArgs e)
        {
            BarEventArgs bea = e as BarEventArgs;

            if (bea.type == BlockBarCommand.QQZS)
            {
                qqzs.IsSelected = true;
                primary_Bar.right_button.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (bea.type == BlockBarCommand.BlockChanged)
            {
                // For example, Blocks.BoardBank maps to board_type.Bank, so the tab registered for
                // Bank is selected and its children are given Blocks.BoardBank.
                if (BlockConvertToBoardTypes.ContainsKey(bea.block))
                {
                    board_type board_tyle = BlockConvertToBoardTypes[bea.block];
                    TabItem tbitem = boardTabItems[board_tyle];
                    tbitem.IsSelected = true;
                    foreach (IBlockSettable child in Helpers.find_logic_children<IBlockSettable>(tbitem))
                    {
                        child.block = bea.block;
                    }
                }
                else
                {
                    // Blocks with no mapping all share the unknown tab, which gets the raw block
                    // so it can show any of them.
                    TabItem tbitem = boardTabItems[board_type.unknown];
                    tbitem.IsSelected = true;
                    foreach (IBlockSettable child in Helpers.find_logic_children<IBlockSettable>(tbitem))
                    {
                        child.block = bea.block;
                    }
                }
            }
        }
        /// <summary>
        /// Both parts are docked to the top so the title sits above the content. By default a
        /// DockPanel's last child fills the remaining space, so the content takes whatever height
        /// is left.
        /// </summary>
        private DockPanel add_title(FrameworkElement title, Widget navi)
        {
            DockPanel title_container = new DockPanel();
            title_container.Children.Add(title);
            title_container.Children.Add(navi);
            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(navi, Dock.Top);
            return title_container;
        }

        /// <summary>
        /// Builds a 3x3 grid of equal star cells. Columns 0 and 1 hold the six regional navigators
        /// (for example, USA at row 0, column 0 and Asia at row 0, column 1), and column 2 holds
        /// the three news boxes.
        /// </summary>
        private Grid create_globalpage()
        {
            Grid grid = new Grid();
            GridExtension.SetBackgroundKey(grid, "Brush.Module");
            Helpers.LoopAction(3, () => {
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(30, GridUnitType.Star) });
            });
            Helpers.LoopAction(3, () =>
            {
                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30, GridUnitType.Star) });
            });

            // Every cell has a 1 px left and top margin. Only the last row adds a bottom margin
            // and only the last column adds a right margin, so the outer edge gets the same gap as
            // the inner ones.
            AddSecurityNavitoGrid(Blocks.GolbalUsa, grid, 0, 0, new Thickness(1,1,0,0));
            AddSecurityNavitoGrid(Blocks.GolbalAsia, grid,0, 1,new Thickness(1,1,0,0));
            AddSecurityNavitoGrid(Blocks.GolbalEurope, grid, 1, 0, new Thickness(1,1,0,0));
            AddSecurityNavitoGrid(Blocks.GolbalBigChina, grid, 1,1, new Thickness(1,1,0,0));
            AddSecurityNavitoGrid(Blocks.GolbalShangping, grid, 2, 0, new Thickness(1,1,0,1));
            AddSecurityNavitoGrid(Blocks.GolbalExrate, grid, 2, 1, new Thickness(1,1,0,1));


            AddNewsBoxtoGrid(new List<InfoType>{InfoType.Golbal_News_Hot}, grid, 0, 2, new Thickness(1, 1, 1, 0));
            AddNewsBoxtoGrid(new List<InfoType> { InfoType.Golbal_News_Finance }, grid, 1, 2, new Thickness(1, 1, 1, 0));
            AddNewsBoxtoGrid(new List<InfoType> { InfoType.Golbal_News_Economy }, grid, 2, 2, new Thickness(1, 1, 1, 1));
            return grid;
        }
        /// <summary>
        /// Builds a titled news box for the given info types and places it at the given cell.
        /// </summary>
        private void AddNewsBoxtoGrid(List<InfoType> list_info_type, Grid grid, int row, int col, Thickness thiness)
        {
            DockPanel dp = new DockPanel();
            Label label = new Label() {VerticalAlignment = System.Windows.VerticalAlignment.Center, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, HorizontalAlignment = System.Windows.HorizontalAlignment.Center};
            // These checks are independent, so if a list held several types the last match would
            // win: Economy over Finance over Hot. Each call here passes a single type.
            if (list_info_type.Contains(InfoType.Golbal_News_Hot))
            {
                label.set_ui_text("Product.Global"); 
            }
            if (list_info_type.Contains(InfoType.Golbal_News_Finance))
            {
                label.set_ui_text("Product.InterFinanceEconomics");
            }
            if (list_info_type.Contains(InfoType.Golbal_News_Economy))
            {
                label.set_ui_text("Product.EconomicData");
            }
            
            dp.Children.Add(label);

            Widget news = create_news_box(list_info_type);
            DockPanel title_container = add_title(dp, news);

            Border border = new Border() { BorderThickness = new Thickness(1) };
            border.Margin = thiness;
            border.SetBorderBrushKey("Brush.ContainerBorder");
            border.Child = title_container;
            grid.Children.Add(border);
            Grid.SetColumn(border, col);
            Grid.SetRow(border, row);
        }

        /// <summary>
        /// Builds a titled navigator for one market block, with the title text taken from the
        /// block's show_key.
        /// </summary>
        private void AddSecurityNavitoGrid(Block id, Grid grid, int row, int col,Thickness thiness)
        {
            DockPanel dp = new DockPanel();
            Label label = new Label() { VerticalAlignment = System.Windows.VerticalAlignment.Center, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
            label.set_ui_text(id.show_key);
            dp.Children.Add(label);

            Widget navi = create_golobal_by_block_id(id);
            // A 1 px top border on the navigator marks it off from the title above it.
            navi.BorderThickness = new Thickness(0, 1, 0, 0);
            (navi as ContentControl).SetBorderBrushKey("Brush.Control");
            DockPanel title_container = add_title(dp ,navi);

            Border border = new Border() { BorderThickness = new Thickness(1,1,1,1) };
            border.Margin = thiness;
            border.SetBorderBrushKey("Brush.ContainerBorder");
            border.Child = title_container;
            grid.Children.Add(border);
            Grid.SetColumn(border, col);
            Grid.SetRow(border, row);
        }

        /// <summary>
        /// Creates a tab with a collapsed header and records it as the tab for the given board
        /// type, replacing any tab already recorded for that type.
        /// </summary>
        TabItem add_tag_and_item(string tag_name_key, board_type type, object tag_content, double width = 82)
        {
            TabItem tag_item = new TabItem()
            {
                Content = tag_content,
                Width = width,
                Visibility = System.Windows.Visibility.Collapsed
            };
            tag_item.set_header_text(tag_name_key);
            this.main_tab.AddTag(tag_item);
            boardTabItems[type] = tag_item;
            return tag_item;

        }
        /// <summary>
        /// Same as the other overload but not registered in boardTabItems, so block events can
        /// never select this tab.
        /// </summary>
        TabItem add_tag_and_item(string tag_name_key, object tag_content, double width = 82)
        {
            TabItem tag_item = new TabItem()
            {
                Content = tag_content,
                Width = width,
                Visibility = System.Windows.Visibility.Collapsed
            };
            tag_item.set_header_text(tag_name_key);
            this.main_tab.AddTag(tag_item);
            return tag_item;

        }
        /// <summary>
        /// The getter reads the width of the column that holds the right pane. The setter always
        /// writes column 2 of that parent grid and sets the matching MinWidth on root_layouter's
        /// grid.
        /// </summary>
        public GridLength RightWidth
        {
            get
            {
                Grid parent = (right.Parent as Grid);
                int col = Grid.GetColumn(right);
                return parent.ColumnDefinitions[col].Width;
            }
            set
            {

                Grid parent = (right.Parent as Grid);
                int col = Grid.GetColumn(right);
                // The 400 minimum is dropped only for a zero width, so the column can collapse
                // fully; any other value gets the minimum back.
                if (value.Value == 0)
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                }
                else
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                }
                parent.ColumnDefinitions[2].Width = value;
                // GridLength equality compares both value and unit, so only a 0 pixel length hides
                // the charts; GridLength(500, Pixel) makes them visible.
                Visibility myVisibility = value == zero_column_length ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                right_tend_chart.Visibility = myVisibility;
                if (wc_rb != null && wc_rb.SelectedItem != null)
                {
                    Widget wid = wc_rb.SelectedItem as Widget;
                    if (wid != null)
                    {
                        wid.Visibility = myVisibility;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a navigation command for this page. The parameter must be a sub_page_path_args,
        /// and commands aimed at other pages are ignored. The primary key is selected on both bars,
        /// and the secondary key only on the third bar.
        /// </summary>
        void qk(object sender, ExecutedRoutedEventArgs e)
        {
            sub_page_path_args args = e.Parameter as sub_page_path_args;
            if (PageNames.GlobalMarketPage != args.target_type) return;
            primary_Bar.SelecteTab(args.primary_key);
            third_Bar.SelecteTab(args.primary_key, args.secondary_key);
        }

        /// <summary>
        /// Runs on visibility changes. On the first show it applies the stored collapse state, and
        /// on every show it publishes the bars' current selections as path levels.
        /// </summary>
        void ql(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                if (first_visiable)
                {
                    //当这个按钮没有被点击藏起来的时候，才显示右侧数据
                    if (personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button").Contains("global_market_page_button"))
                    {
                        // Only the width is zeroed here; the index tab's own visibility handler
                        // also hides the pane and its button when that tab is shown.
                        RightWidth = zero_column_length;
                    }
                    first_visiable = false;
                }
                // With no primary selection nothing is published; with no secondary selection only
                // the primary level is published.
                string primary = primary_Bar.getSelectedText();
                string second = third_Bar.getSelectedText();
                if (string.IsNullOrEmpty(primary))
                {
                    return;
                }

                // The primary text is written to level 2 of Bratenor.Current and to level 1 of
                // BratenorData; the secondary text goes to level 2 of BratenorData.
                Bratenor.Current.SetCurrentPath(2, primary);
                BratenorData.set_cur_path(1, primary, false);
                if (string.IsNullOrEmpty(second))
                {
                    return;
                }
                BratenorData.set_cur_path(2, second, true);
            }
        }
    }
}
