/*
 * Builds the futures market page: a two-column layout whose left side is a tab host holding an
 * overview grid and several board quote grids, and whose right side holds chart widgets. A primary
 * bar and a third-level bar drive navigation; the mapping tables filled in InitThirdBar and
 * CreateGrids let set_block turn a chosen block into the tab that shows it. When a navigation
 * widget becomes visible, a chain of three callbacks fetches a name-sorted security list and turns
 * it into name-prefix buttons on the matching third-bar panel. The right column's width is saved
 * under "FutureMarketWidth" and restored when the column is expanded again; whether it was
 * collapsed is kept in the personal layout store.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using WeldalioWinUI.Chart;
using MQP.CPMap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace Product.Voyager
{
    public partial class FuturesPage : WidgetLayout
    {
        /// <summary>
        /// Outer layouter; RightWidth and ld change the MinWidth of its column 2 directly.
        /// </summary>
        RecursiveLayouter root_layouter;
        /// <summary>
        /// Set by make_layouter: left is the star-sized half, right the pixel-sized half whose
        /// parent grid column RightWidth reads and writes.
        /// </summary>
        RecursiveLayouter right, left;
        /// <summary>
        /// The two halves of right, split evenly top to bottom by make_layouter.
        /// </summary>
        RecursiveLayouter right_top, right_bottom;
        WidgetContainer main_tab;
        WidgetContainer wc_rb;		//右下角的

        BlockPrimaryBar primary_Bar;
        BlockThirdBar third_Bar;

        /// <summary>
        /// Maps a board to the tab showing it; only the three-argument add_tag_and_item adds
        /// entries, and set_block indexes it without checking, so CreateGrids must run before any
        /// bar selection reaches set_block.
        /// </summary>
        Dictionary<board_type, TabItem> boardTabItems = new Dictionary<Weldalio.Sdk.board_type, TabItem>();
        /// <summary>
        /// Maps third-bar blocks to the board tab that shows them; blocks not listed here fall back
        /// to the shanghai_futures tab in set_block.
        /// </summary>
        Dictionary<Block, board_type> BlockConvertToBoardTypes = new Dictionary<Block, board_type>();

        TabItem zlhy;
        TabItem qhzh;
        TabItem jwjys;			/* 境外交易所 */

        DockPanel shangqi_panel;
        DockPanel dashang_panel;
        DockPanel zhengshang_panel;

        /// <summary>
        /// Third-bar panels that receive name-prefix buttons; ResquestSortFinished ignores replies
        /// for any block not in this table.
        /// </summary>
        Dictionary<Block, DockPanel> block_dock_dic = new Dictionary<Block, DockPanel>();
        /// <summary>
        /// For each block, the name/security pairs from the last reply; their order must match the
        /// order of the name buttons on the panel, because ResquestSortFinished finds a button by
        /// index 1 plus its list position.
        /// </summary>
        Dictionary<Block, List<KeyValuePair<string, Security>>> pre_nameList = new Dictionary<Block, List<KeyValuePair<string, Security>>>();

        /// <summary>
        /// Chart widgets whose is_sizechanged_request flag is switched off while the splitter is
        /// dragged; right_tend_chart is also hidden together with the right column.
        /// </summary>
        Widget right_tend_chart;
        Widget right_bottom_trend_chart;
        Widget right_candle_chart;

        /// <summary>
        /// Cleared after the first time lb sees the page become visible, so the saved collapsed
        /// state is applied only once.
        /// </summary>
        bool first_visiable = true;
        /// <summary>
        /// Starts the chain ReuqestSortBySecurity, ServerFunctionRequestSecuritys,
        /// ResquestSortFinished; a new request is sent each time the widget turns visible, not only
        /// the first time.
        /// </summary>
        private void ResquestSecurityByBlockName(string blockname, Widget widge)
        {
            widge.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    BlockServerRequestReleatedBlockIdArgs req = new BlockServerRequestReleatedBlockIdArgs(blockname, BlockServerFuncType.q_sorting_by_name);
            
                    Requestor r = DataService.Current.Provider.SendRequest(req);
                    // The widget travels as User_data through both replies, so the last callback
                    // knows which widget, and through its block which third-bar panel, to update.
                    req.User_data = widge;
                    r.DoneUI(ReuqestSortBySecurity);
                }
            };
        }
        /// <summary>
        /// Stacks title over navi. DockPanel fills the remaining space with its last child by
        /// default, so navi takes all the height the title leaves.
        /// </summary>
        private DockPanel add_title(FrameworkElement title, Widget navi)
        {
            DockPanel panel = new DockPanel();
            panel.Children.Add(title);
            panel.Children.Add(navi);
            DockPanel.SetDock(title,Dock.Top);
            DockPanel.SetDock(navi, Dock.Top);
            return panel;
        }

        /// <summary>
        /// The left child gets 100 star units and the right child a fixed pixel width, so resizing
        /// the window changes only the left side.
        /// </summary>
        private RecursiveLayouter make_layouter()
        {
            RecursiveLayouter layout = new RecursiveLayouter() { is_self_can_edit = true };
            int left_width = 500;
            // The saved width is an integer string such as "523"; an empty value means nothing is
            // saved yet and 500 pixels is used.
            string str_width = WeldalioFunctionManager.instance.GetValue("FutureMarketWidth");
            if (str_width != string.Empty)
            {
                left_width = Convert.ToInt32(str_width);
            }
            var left_layouters = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star),
                new GridLength(left_width, GridUnitType.Pixel));
            left = left_layouters[0];
            right = left_layouters[1];
            // Two children of equal height; right_top is index 0 and right_bottom index 1.
            var right_layouters = right.DivideToChildsAverage(Dock.Top);
            right_top = right_layouters[0];
            right_bottom = right_layouters[1];

            ///设置中间分隔条的可滑动范围 400~800
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
            layout.ActualGrid.ColumnDefinitions[2].MaxWidth = 800;

            // While the splitter is held down the charts stop reacting to size changes, so a drag
            // does not fire a request for every intermediate size.
            layout.splitter.PreviewMouseLeftButtonDown += (sender, e) => { (right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = false; };
            // On release the charts listen to size changes again and the final width is saved; a
            // width of 523.6 is stored as "524" by the "F0" format and read back by
            // Convert.ToInt32.
            layout.splitter.PreviewMouseLeftButtonUp += (sender, e) => { (right_tend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (right_bottom_trend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (right_candle_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                // A zero width means the column is collapsed; skipping the save keeps the last
                // expanded width for ld and CreateGrids to restore.
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    WeldalioFunctionManager.instance.SetValue("FutureMarketWidth",
                        layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"),true);
                }
            };
            return layout;
        }

        /// <summary>
        /// Builds one cell of the overview grid: a titled box holding the navigator for block id,
        /// placed at (row, col) with margin thiness.
        /// </summary>
        private void AddSecurityNavitoGrid(board_type header,Block id,string title_key, string name, Grid grid, int row, int col, Thickness thiness)
        {
            DockPanel panel = new DockPanel();
            Label label = new Label()
            {
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // If title_key gives no text, the literal name is shown, as for the block whose key is
            // empty in create_multiplepage.
            if (!label.set_ui_text(title_key))
            {
                label.Content = name;
            }
            panel.Children.Add(label);
            // The navigator's one-pixel top border draws the line between the title and the list.
            var naiv = create_multiple_by_block_id(header, id, name);
            naiv.BorderThickness = new Thickness(0, 1, 0, 0);
            naiv.SetBorderBrushKey("Brush.Control");
            var dock = add_title(panel,naiv);

            Border border = new Border()
            {
                BorderThickness = new Thickness(1),
            };
            border.Margin = thiness;
            border.SetBorderBrushKey("Brush.ContainerBorder");
            border.Child = dock;
            grid.Children.Add(border);
            Grid.SetColumn(border, col);
            Grid.SetRow(border, row);
        }

        /// <summary>
        /// Overview tab: a 3 by 3 grid of equal star cells, with six board navigators in columns 0
        /// and 1 and a news box in column 2.
        /// </summary>
        private Grid create_multiplepage()
        {
            Grid grid = new Grid();
            grid.SetBackgroundKey("Brush.Module");
            // Three equal 30-star columns, so each takes a third of the width whatever the total;
            // rows below are built the same way.
            Helpers.LoopAction(3, () =>
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(30, GridUnitType.Star)
                });
            });
            Helpers.LoopAction(3, () =>
            {
                grid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(30, GridUnitType.Star)
                });
            });
            // Margins leave a one-pixel gap on the left and top of every cell; the bottom row also
            // adds one at the bottom and the news box one at the right, closing the outer edge.
            AddSecurityNavitoGrid(board_type.shanghai, Blocks.shang_futures, "Product.ShangGoodFutures","上海商品期货", grid, 0, 0, new Thickness(1, 1, 0, 0));

            AddSecurityNavitoGrid(board_type.jinrong, Blocks.jinrong_futures, "",Blocks.jinrong_futures.name, grid, 0, 1, new Thickness(1, 1, 0, 0));
            
            AddSecurityNavitoGrid(board_type.shanghai, Blocks.zheng_shang_futures, "Product.ZhengShangGoodFutures","郑州商品期货", grid, 1, 0, new Thickness(1, 1, 0, 0));
            
            AddSecurityNavitoGrid(board_type.wupan, Blocks.foreign_futures, "Product.ForeignFutures","境外商品期货", grid, 1, 1, new Thickness(1, 1, 0, 0));

            AddSecurityNavitoGrid(board_type.shanghai, Blocks.da_shang_futures, "Product.DaShangGoodFutures","大连商品期货", grid, 2, 0, new Thickness(1, 1, 0, 1));

            AddSecurityNavitoGrid(board_type.other, Blocks.local_securities, "Product.YYFutures","原油期货", grid, 2, 1, new Thickness(1, 1, 0, 1));

            // The news box starts at row 0 of column 2; AddElement also receives 1 and 3, the
            // arguments used to make it take up that whole column.
            AddNewsBoxtoGrid(new List<InfoType>() { InfoType.QHSD }, grid, 0, 2, new Thickness(1, 1, 1, 0));
            return grid;
        }

        /// <summary>
        /// Adds a hidden-header tab and registers it under type, replacing any earlier tab for the
        /// same type; tabs start Collapsed and are shown by selecting them through IsSelected.
        /// </summary>
        private TabItem add_tag_and_item(string tag_name_key,board_type type,object tag_content, double width = 82)
        {
            var item = new TabItem() { Content = tag_content, Width = width, Visibility = Visibility.Collapsed };
            item.set_header_text(tag_name_key);
            main_tab.AddTag(item);
            boardTabItems[type] = item;
            return item;
        }
        /// <summary>
        /// Same as above, but the tab is not put in boardTabItems, so set_block can never select
        /// it.
        /// </summary>
        private TabItem add_tag_and_item(string tag_name_key, object tag_content, double width = 82)
        {
            var item = new TabItem() { Content = tag_content, Width = width, Visibility = Visibility.Collapsed };
            item.set_header_text(tag_name_key);
            main_tab.AddTag(item);
            return item;
        }
        /// <summary>
        /// Creates the overview tab plus three board tabs (zhongding_gold, shanghai_futures,
        /// wupan_futures), each sorted by full code in descending order.
        /// </summary>
        private void CreateGrids()
        {
            var multi_grid0 = create_multiplepage();
            // Showing the overview always collapses the right column; leaving it restores the
            // saved width unless the user collapsed the column earlier.
            multi_grid0.IsVisibleChanged += (sender, e) => 
            {
                if ((bool)e.NewValue)
                {
                    RightWidth = zero_column_length;
                }
                else
                {
                    // The stored layout value is checked for the marker text that ld writes when
                    // the right column is collapsed.
                    var lay_state = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button");
                    if (lay_state.Contains("future_stock_page_button"))
                    {
                        RightWidth = zero_column_length;
                    }
                    else
                    {
                        int left_width = 500;
                        string str_width = WeldalioFunctionManager.instance.GetValue("FutureMarketWidth");
                        if (str_width != string.Empty)
                        {
                            left_width = Convert.ToInt32(str_width);
                        }
                        right_column_length = new GridLength(left_width, GridUnitType.Pixel);
                        RightWidth = right_column_length;
                    }
                }
            };
            // The overview tab is the only one kept in a field, not in boardTabItems.
            qhzh = add_tag_and_item("Product.MultipleFuturePage",multi_grid0, 82);
            var fi2 = create_security_grid_by_collection_id(board_type.zhongding_gold, QuoteField.full_code, sort_order.desc);
            add_tag_and_item("Product.Gold", board_type.zhongding_gold, fi2, 82);
            var grid1_1 = create_security_grid_by_collection_id(board_type.shanghai_futures, QuoteField.full_code, sort_order.desc);
            add_tag_and_item("Product.Futures", board_type.shanghai_futures, grid1_1, 82);
            var grid1_2 = create_security_grid_by_collection_id(board_type.wupan_futures, QuoteField.full_code, sort_order.desc);
            jwjys = add_tag_and_item("Product.Foreign", board_type.wupan_futures, grid1_2, 82);
        }

        /// <summary>
        /// Seven primary buttons: the overview one sends QHZH and the rest Default; ld turns each
        /// choice into the third-bar tab of the same name.
        /// </summary>
        private void InitPrimaryBar()
        {
            primary_Bar.AddButton("Product.MultipleFuturePage", "期货全景", BlockBarCommand.QHZH, Blocks.bad);
            primary_Bar.AddButton("Product.Gold", "中金所", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.ShangFutures", "上期所", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.DaShangFutures", "大商所", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.ZhengShangFutures", "郑商所", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.NightFutures", "期货夜盘", BlockBarCommand.Default, Blocks.bad);
            primary_Bar.AddButton("Product.Foreign", "境外交易所", BlockBarCommand.Default, Blocks.bad);

            primary_Bar.RadioChanged += ld;
        }
        /// <summary>
        /// Builds the news cell like AddSecurityNavitoGrid does, but with a fixed title key and no
        /// fallback text.
        /// </summary>
        private void AddNewsBoxtoGrid(List<InfoType> list_info_type, Grid grid, int row, int col, Thickness thiness)
        {
            DockPanel panel = new DockPanel();
            Label label = new Label()
            {
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            label.set_ui_text("Product.FutureNewsBox");
            panel.Children.Add(label);
            var naiv = create_news_box(list_info_type);
            var dock = add_title(panel,naiv);

            Border border = new Border()
            {
                BorderThickness = new Thickness(1),
            };
            border.Margin = thiness;
            border.SetBorderBrushKey("Brush.ContainerBorder");
            border.Child = dock;
            grid.AddElement(border, col, row, 1, 3);

        }
        /// <summary>
        /// One third-bar tab panel for each primary button, created with the same texts as the
        /// primary buttons, followed by the mapping of each block to a board tab.
        /// </summary>
        private void InitThirdBar()
        {
            var panel = third_Bar.CreateTabPanel("期货全景");
            third_Bar.AddButtonMapping(panel, "Product.MultipleFuturePage", "期货全景", BlockBarCommand.QHZH, Blocks.bad);

            panel = third_Bar.CreateTabPanel("中金所");
            third_Bar.AddButtonMapping(panel, "Product.StockIndexFuture", "股指期货", BlockBarCommand.BlockChanged, Blocks.index_futures);
            third_Bar.AddButtonMapping(panel, "Product.TreasuryBondFutrues", "国债期货", BlockBarCommand.BlockChanged, Blocks.country_futures);
            // Both index blocks open the zhongding_gold tab; the three domestic exchange blocks
            // are not mapped and so open the shanghai_futures tab.
            BlockConvertToBoardTypes[Blocks.index_futures] = board_type.zhongding_gold;
            BlockConvertToBoardTypes[Blocks.country_futures] = board_type.zhongding_gold;
            
            shangqi_panel = third_Bar.CreateTabPanel("上期所");
            third_Bar.AddButtonMapping(shangqi_panel, "Product.ShangFutures", "上期所", BlockBarCommand.BlockChanged, Blocks.shang_futures);
            // Add throws on a duplicate key, so InitThirdBar can run only once per instance.
            block_dock_dic.Add(Blocks.shang_futures, shangqi_panel);

            dashang_panel = third_Bar.CreateTabPanel("大商所");
            third_Bar.AddButtonMapping(dashang_panel, "Product.DaShangFutures", "大商所", BlockBarCommand.BlockChanged, Blocks.da_shang_futures);
            block_dock_dic.Add(Blocks.da_shang_futures, dashang_panel);

            zhengshang_panel = third_Bar.CreateTabPanel("郑商所");
            third_Bar.AddButtonMapping(zhengshang_panel, "Product.ZhengShangFutures", "郑商所", BlockBarCommand.BlockChanged, Blocks.zheng_shang_futures);
            block_dock_dic.Add(Blocks.zheng_shang_futures, zhengshang_panel);

            panel = third_Bar.CreateTabPanel("期货夜盘");
            third_Bar.AddButtonMapping(panel, "Product.NightPlate", "上期夜盘", BlockBarCommand.BlockChanged, Blocks.shang_night);
            third_Bar.AddButtonMapping(panel, "Product.DaShangNight", "大商夜盘", BlockBarCommand.BlockChanged, Blocks.da_shang_night);
            third_Bar.AddButtonMapping(panel, "Product.ZhengShangNight", "郑商夜盘", BlockBarCommand.BlockChanged, Blocks.zheng_shang_night);

            panel = third_Bar.CreateTabPanel("境外交易所");
            third_Bar.AddButtonMapping(panel, "Product.ForeignDiskFuture", "外盘期货连续", BlockBarCommand.JWJYS, Blocks.foreign_futures);
            third_Bar.AddButtonMapping(panel, "Product.NYMEX", "纽约NYMEX", BlockBarCommand.JWJYS, Blocks.NewYork_Nymex);
            third_Bar.AddButtonMapping(panel, "Product.COMEX", "纽约COMEX", BlockBarCommand.JWJYS, Blocks.NewYork_Comex);
            third_Bar.AddButtonMapping(panel, "Product.CBOT", "芝加哥CBOT", BlockBarCommand.JWJYS, Blocks.Chicago_Cbot);
            third_Bar.AddButtonMapping(panel, "Product.LondonICE", "纽约ICE", BlockBarCommand.JWJYS, Blocks.NewYork_Ice);
            third_Bar.AddButtonMapping(panel, "Product.NewYorkICE", "伦敦ICE", BlockBarCommand.JWJYS, Blocks.London_Ice);
            third_Bar.AddButtonMapping(panel, "Product.LME", "伦敦LME", BlockBarCommand.JWJYS, Blocks.London_Lme);
            third_Bar.AddButtonMapping(panel, "Product.SGX", "新加坡SGX", BlockBarCommand.JWJYS, Blocks.Singapore_Sgx);
            third_Bar.AddButtonMapping(panel, "Product.BMD", "马来西亚BMD", BlockBarCommand.JWJYS, Blocks.Malaysia_Bmd);
            BlockConvertToBoardTypes[Blocks.foreign_futures] = board_type.wupan_futures;
            BlockConvertToBoardTypes[Blocks.NewYork_Nymex] = board_type.wupan_futures;
            BlockConvertToBoardTypes[Blocks.NewYork_Comex] = board_type.wupan_futures;
            BlockConvertToBoardTypes[Blocks.Chicago_Cbot] = board_type.wupan_futures;
            BlockConvertToBoardTypes[Blocks.NewYork_Ice] = board_type.wupan_futures;
            BlockConvertToBoardTypes[Blocks.London_Ice] = board_type.wupan_futures;
            BlockConvertToBoardTypes[Blocks.London_Lme] = board_type.wupan_futures;
            BlockConvertToBoardTypes[Blocks.Singapore_Sgx] = board_type.wupan_futures;
            BlockConvertToBoardTypes[Blocks.Malaysia_Bmd] = board_type.wupan_futures;

            third_Bar.RadioChanged += le;

            // The third bar's header row is hidden, so the only way to switch its tab panels is
            // through SelecteTab in ld.
            third_Bar.tab.HideHeader();
        }

        
        /// <summary>
        /// First reply of the chain: anything other than the expected argument type is ignored, and
        /// an error is logged with the requested block name before stopping.
        /// </summary>
        private void ReuqestSortBySecurity(object sender, RequestRepliedEventArgs mars_eventArgs)
        {
            BlockServerReceiveReleatedBlockNamesArgs args = mars_eventArgs as BlockServerReceiveReleatedBlockNamesArgs;
                if (args == null)
                    return;
                
                    if (args.Err.Errno != Errno.OK)
                    {
                        LogManager.instance.LogMessage(string.Format("请求名称归类股票失败:{0}{1}", args.Req.name, args.Err.Error));
                        return;
                    }
                    // Passes the reply on, with its User_data, to the next request.
                    ServerFunctionRequestSecuritys(args);
                
            
        }
        /// <summary>
        /// Sends a security collection request and passes the widget from the first reply on as the
        /// user data of this one.
        /// </summary>
        private void ServerFunctionRequestSecuritys(BlockServerReceiveReleatedBlockNamesArgs args)
        {
                 Security[] securitys = new Security[] { };
                SecurityCollectionRequestArgs sargs = new SecurityCollectionRequestArgs(securitys, board_type.none);
                Requestor r = DataService.Current.Provider.SendRequest(sargs);
                r.DoneUI(ResquestSortFinished,args.User_data);
            
            
        }

        /// <summary>
        /// Last reply of the chain: reduces the returned securities to one entry per name prefix
        /// and updates the name buttons of the widget's block panel.
        /// </summary>
        private void ResquestSortFinished(object sender, RequestRepliedEventArgs mars_eventArgs)
        {
            SecurityCollectionPriceReceivedArgs args = mars_eventArgs as SecurityCollectionPriceReceivedArgs;
                if (args == null)
                    return;
                
                    if (args.Err.Errno != Errno.OK)
                    {
                        LogManager.instance.LogMessage("讯息代理与行情服务器链接出现错误：" + args.Err.Error);
                        return;
                    }
            // The widget attached in ResquestSecurityByBlockName; its block chooses both the panel
            // and the pre_nameList entry.
            Widget enswitch = args.User_data as Widget;
            Block current_block = enswitch.block;
            Dictionary<Security, Dictionary<Field, FieldValue>> data = args.Data;

            // The grouping runs inside ThreadAction, and the button changes are posted back to the
            // dispatcher because they touch UI elements.
            ThreadAction(() =>
            {
                var e = data.GetEnumerator();
                List<KeyValuePair<string,Security>> nameList = new List<KeyValuePair<string,Security>>();
                string preName = string.Empty;
                // Walks the reply in enumeration order; a new entry starts only when the prefix
                // differs from the one before. Names CU2401, CU2402, AL2401, PVC2405 give CU, AL
                // and PVC, each paired with the first security of its run; CU, AL, CU would give
                // three entries.
                while (e.MoveNext())
                {
                    FieldValue fv = e.Current.Value[QuoteField.security_name];
                    if (!fv.IsBad)
                    {
                        string sname;
                        if ((sname = fv.value as string) != null)
                        {
                            string tempName = string.Empty;
                            // PVC and PTA are checked case-insensitively through ToUpper and get
                            // three-letter prefixes, so every product containing them falls into
                            // one group.
                            if (sname.ToUpper().Contains("PVC"))
                            {
                                tempName = "PVC";
                            }
                            else if (sname.ToUpper().Contains("PTA"))
                            {
                                tempName = "PTA";
                            }
                            else
                            {
                                // Every other name is grouped by its first two characters.
                                tempName  = sname.Substring(0, 2);
                            }
                            if (!preName.Equals(tempName))
                            {
                                preName = tempName;
                                nameList.Add(new KeyValuePair<string, Security>(preName, e.Current.Key));
                            }
                        }
                    }
                }
                // dic is the nameList passed as the last argument to BeginInvoke.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action<List<KeyValuePair<string, Security>>>((dic) =>
                {
                    DockPanel d;
                    // Only the three panels in block_dock_dic are updated; for other blocks the
                    // computed list is dropped.
                    if (this.block_dock_dic.TryGetValue(current_block, out d))
                    {
                        List<KeyValuePair<string, Security>> preNameAndSecuritys;
                        // The first reply for a block starts with an empty list, so every prefix
                        // in it counts as new.
                        pre_nameList.TryGetValue(current_block,out preNameAndSecuritys);
                        if (preNameAndSecuritys == null)
                        {
                            preNameAndSecuritys = new List<KeyValuePair<string, Security>>();
                            pre_nameList.Add(current_block,preNameAndSecuritys);
                        }
                        // Children[0] is hidden while any prefix buttons exist and shown when the
                        // reply gave none.
                        d.Children[0].Visibility = dic.Any() ? Visibility.Collapsed : Visibility.Visible;
                        // Stays true only when every prefix in this reply is new (or the reply is
                        // empty); any prefix seen before clears it.
                        bool no_need_new = true;
                        foreach(var item in dic)
                        {
                            // A key that is missing yields the default pair, which is how a new
                            // prefix is detected.
                            var old_one = preNameAndSecuritys.FirstOrDefault(o=>o.Key == item.Key);
                            if (old_one.Equals(default(KeyValuePair<string, Security>)))
                            {//新名称
                                this.third_Bar.AddButton(d, item.Key, BlockBarCommand.SecurityNameLocation, current_block,
                                    new Dictionary<ExtraDataType, object>() { { ExtraDataType.CurrentSecurity, item.Value } });
                                continue;
                            }
                            else if (!old_one.Value.Equals(item.Value))
                            {//旧名称新股票
                                no_need_new = false;
                                // Buttons follow the stored list order from index 1, so an
                                // existing prefix at list position 2 is the button at Children[3];
                                // only its stored security is replaced.
                                int pos = preNameAndSecuritys.IndexOf(old_one);
                                var old_button = d.Children[1+ pos] as WeldalioThirdTag;
                                (old_button.Tag as BarCommandInfo).extra_data[ExtraDataType.CurrentSecurity] = item.Value;
                                continue;
                            }
                            else
                            {//旧名称旧股票
                                no_need_new = false;
                            }
                        }
                        //可能预先保存了最后一个location的按钮，判断如果按钮全部是旧值切当前数据源不为空则说明选中的按钮是最后一个
                        if (no_need_new&&d.Children.Count>=2)
                        {
                            (d.Children[1] as WeldalioThirdTag).IsChecked = true;
                        }
                        // The new list replaces the old one, so the next reply is compared against
                        // this one's order.
                        pre_nameList[current_block] = dic;
                    }
                }),nameList);
            });
        }

        /// <summary>
        /// Selects the tab for a block and hands the block to the tab's content; the content must
        /// implement IBlockSettable.
        /// </summary>
        private TabItem set_block(BarEventArgs args)
        {
            if(BlockConvertToBoardTypes.ContainsKey(args.block))
            {
                var type = BlockConvertToBoardTypes[args.block];
                var item = boardTabItems[type];
                item.IsSelected = true;
                (item.Content as IBlockSettable).block = args.block;
                return item;
            }
            else
            {
                // Fallback for blocks with no mapping, such as the three domestic exchange blocks.
                var item = boardTabItems[board_type.shanghai_futures];
                item.IsSelected = true;
                (item.Content as IBlockSettable).block = args.block;
                return item;
            }
        }
        /// <summary>
        /// right_column_length is the restored width set by CreateGrids; zero_column_length is the
        /// value that RightWidth treats as collapsed.
        /// </summary>
        GridLength right_column_length;
        GridLength zero_column_length;
        Label right_button;
        /// <summary>
        /// Width of the right column. Reading it gives the width of right's column in its parent
        /// grid; setting it writes column 2.
        /// </summary>
        public GridLength RightWidth
        {
            get
            {
                Grid grid = right.Parent as Grid;
                int colum = Grid.GetColumn(right);
                return grid.ColumnDefinitions[colum].Width;
            }
            set
            {//设置布局长宽
                Grid grid = right.Parent as Grid;
                int colum = Grid.GetColumn(right);
                // The 400-pixel minimum is removed when collapsing, or the grid would keep the
                // column at 400 pixels instead of 0.
                if (value.Value == 0)
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                }
                else
                {
                    root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                }
                grid.ColumnDefinitions[2].Width = value;
                //设置所有图表的显隐藏
                Visibility vis = value == zero_column_length ? Visibility.Collapsed : Visibility.Visible; ;
                // The trend chart and the widget selected in wc_rb are hidden only when the value
                // equals zero_column_length, and shown for any other value.
                right_tend_chart.Visibility = vis;
                if (wc_rb != null && wc_rb.SelectedItem != null)
                {
                    Widget wc = wc_rb.SelectedItem as Widget;
                    if (wc != null)
                        wc.Visibility = vis;
                }
               
            }
        }

        /// <summary>
        /// Runs when the page's visibility changes; it acts only when the page becomes visible.
        /// </summary>
        private void lb(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // The saved collapsed state is applied only on the first show; later shows keep
                // whatever width the column has.
                if (first_visiable)
                {
                    var lay_state = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.SHSZ, "collapsed_button");
                    if (lay_state.Contains("future_stock_page_button"))
                    {
                        RightWidth = zero_column_length;
                    }
                    first_visiable = false;
                }
                // The selected texts of both bars become path levels; an empty first-level text
                // stops before any path is set, and an empty second-level text stops after level
                // 1.
                string level1_name = primary_Bar.getSelectedText();

                string level2_name = third_Bar.getSelectedText();
                if (string.IsNullOrEmpty(level1_name))
                    return;
                Bratenor.Current.SetCurrentPath(2, level1_name);

                //活跃地区
                BratenorData.set_cur_path(1, level1_name, false);

                if (string.IsNullOrEmpty(level2_name))
                    return;
                //更改活跃区域，更换地区统计
                BratenorData.set_cur_path(2, level2_name, true);
            }
        }

        /// <summary>
        /// Handles primary-bar choices: the right-button command toggles the right column, and any
        /// other command records the chosen name at path level 1.
        /// </summary>
        private void ld(object sender, BarEventArgs e)
        {
            BarEventArgs args = e as BarEventArgs;
                if (args.type == BlockBarCommand.RightButtonClick)
                {
                    bool is_collpsed = false;
                    // A positive width collapses the column; otherwise the saved width, or 500
                    // pixels when none is stored, is restored.
                    if (RightWidth.Value > 0)
                    {//右侧收缩
                        root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 0;
                        RightWidth = zero_column_length;
                        is_collpsed = true;
                    }
                    else
                    {//右侧展开
                        root_layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 400;
                        int left_width = 500;
                        string str_width = WeldalioFunctionManager.instance.GetValue("FutureMarketWidth");
                        if (str_width != string.Empty)
                        {
                            left_width = Convert.ToInt32(str_width);
                        }
                        GridLength right_length = new GridLength(left_width, GridUnitType.Pixel);
                        RightWidth = right_length;
                    }
                    // Stores "true" or "false" in lower case, which CreateGrids and lb check for
                    // the marker text when they decide whether to keep the column collapsed.
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + QuotationLayoutKeys.SHSZ + "/collapsed_button", "future_stock_page_button", is_collpsed.ToString().ToLower());
                }
                else
                    BratenorData.set_cur_path(1, args.name, false);
            
                // The overview hides the third bar, because its tab panel has only the overview
                // button; every other choice shows the bar.
                if (args.type == BlockBarCommand.QHZH)
                {
                    third_Bar.Visibility = Visibility.Collapsed;
                    BratenorData.set_cur_path(1, args.name, true);
                }
                else
                    third_Bar.Visibility = Visibility.Visible;

                // Runs for every command, the right-button toggle included, and switches the third
                // bar to the tab panel whose name is args.name.
                third_Bar.SelecteTab(args.name);
                
            
        }

        
    }
}
