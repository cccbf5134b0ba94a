/*
 * Builds a futures page whose tabs are filled on first selection. Each tab key maps to a builder
 * that puts a BlockThirdBar of buttons over a quote grid on the left and two chart widgets on the
 * right, and registers the bar in ListBars and the content in _moduleGroupsManager. Clicks on the
 * bars all go to SecondBarRadioChanged, which uses the bar's TargetTabItem to reach that tab's
 * widgets. From there it sets their block, forwards a chosen security to location handlers, or
 * swaps in a local security list built from the variety dictionary. Visibility handlers on the
 * page, the tab control and individual grids refresh navigation and load data only when something
 * becomes visible. A data callback on the exchange grids rebuilds one button per variety after
 * each load.
 */
using Weldalio.Sdk;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.Sdk.Extension;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;
using System.Text.RegularExpressions;
using Weldalio.Core.Extension;
using Weldalio.DataVisualization.Component;
using Weldalio.Context;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using Weldalio.Context.Interface.MCP;
using Weldalio.Context.Interface;
using Weldalio.Sdk.Util;
using Weldalio.EventAggragetor.Abstraction;
using static Weldalio.Sdk.Helpers;
using Weldalio.Sdk.Controls;
using Weldalio.Core.Protocols;
using Weldalio.CompositeControl;
using BlockBarCommand = Weldalio.CompositeControl.BlockBarCommand;
using ExtraDataType = Weldalio.CompositeControl.ExtraDataType;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 期货页面【V18500新增： 增加外盘/商品/境外商品期货三个分类】
    /// </summary>
    public partial class FuturesPage : UserControl, IModuleGroup, IMcpCapabilityProvider, IClawBasePage
    {
        public string ClawPageName { get; set; }

        /// <summary>
        /// The Shanghai grid of whichever overview was built last. It is set in
        /// create_multiple_by_block_id and read by ReloadShanghaiOnFirstShow, so both overview
        /// builders add the Shanghai grid before calling that method.
        /// </summary>
        Widget sh_widget;
        public SetableDragControl MainTab { get; set; }
        /// <summary>
        /// Bars kept in fields: the industry handler reads HyflBar.MainPanel to decide whether its
        /// buttons already exist.
        /// </summary>
        BlockThirdBar ZlhyBar;
        BlockThirdBar HyflBar;
        BlockThirdBar _shanghaiEngeryBar;
        /// <summary>
        /// Each tab content built by a Create* method is added here. CreateTabItemContent looks up
        /// existing content by its Tag string before building new content.
        /// </summary>
        readonly List<ModuleGroupContentControl> _moduleGroupsManager = new List<ModuleGroupContentControl>();
        /// <summary>
        /// Last tab recorded for the switch log. It stays null until the first switch while the
        /// page is visible.
        /// </summary>
        DragTabItem _selectedDragTab;
        /// <summary>
        /// Industry shown in the industry grid. AddMainPanelButton sets it to the first industry,
        /// and a ChangeLocalSecurities click sets it to the clicked one. The visibility handler of
        /// that grid reads it to fill an empty list.
        /// </summary>
        string _lastClickIndustryName = null;
        /// <summary>
        /// One flag for the whole page. It is cleared by the first visibility change of sh_widget.
        /// </summary>
        bool is_first_load = true;
        /// <summary>
        /// Tab keys starting with this prefix are routed to Lumi widget containers, and the rest of
        /// the key names the container.
        /// </summary>
        public string ClawEntryPrefix { get; set; }
        /// <summary>
        /// Every bar built by a Create* method. The grid data callback writes its buttons into the
        /// first bar in this list that is visible.
        /// </summary>
        List<BlockThirdBar> ListBars = new List<BlockThirdBar>();
        /// <summary>
        /// Maps a variety code to its securities. The key is the security code with every digit
        /// removed, so codes such as IF2406 and IF2409 share the key IF.
        /// </summary>
        Dictionary<string, List<Security>> _dicCategoryToListSecurities= new Dictionary<string, List<Security>>();
        /// <summary>
        /// Copy of the last main contract list given to the grid, compared with each new download.
        /// </summary>
        List<Security> CacheList;
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each exchange builder can add its block
        /// only once per page. CreateTabItemContent reuses content by key, so a builder runs once
        /// per key.
        /// </summary>
        Dictionary<Block, WrapPanel> block_dock_dic = new Dictionary<Block, WrapPanel>();
        /// <summary>
        /// Width of the right chart column, passed as the second size to DivideToChilds in
        /// make_layouter.
        /// </summary>
        GridLength right_column_length;
        /// <summary>
        /// Builds a futures quote grid for one board type. The weldalio_func values are applied in
        /// order, and depending on the type, the last one is always future_header_click_by_cx.
        /// Futures and foreign boards also get the double-click handler, and
        /// general_abroad_foreign_future additionally gets ClearStatusWithLeaveblock.
        /// </summary>
        protected static Widget create_security_grid_by_collection_id(GridBoardTypes type, QuoteField field, SortOrder order)
        {
            var _widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            (_widget as IFunctionSettable).weldalio_func = weldalio_function.dr_mouse_click_by_cx;
            // CreateGold passes china_futures and CreateForeign passes foreign_future_abroad. The
            // exchange tabs pass general_abroad_foreign_future, so they go through both branches.
            if (type == GridBoardTypes.china_futures || type == GridBoardTypes.foreign_future_abroad || type == GridBoardTypes.general_abroad_foreign_future)
            {
                (_widget as IFunctionSettable).weldalio_func = weldalio_function.HK_USA_future_double_click;
            }
            if (type == GridBoardTypes.general_abroad_foreign_future)
            {
                (_widget as IFunctionSettable).weldalio_func = weldalio_function.ClearStatusWithLeaveblock;
            }
            // Sets the layout group, then the board identity and the default sort. The exchange
            // tabs all ask for full_code ascending.
            _widget.CastGroup = WidgetGroups.InLayout;

            (_widget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(type));
            (_widget as IBoardTypeSettable).SetDefaultFields(field, order);

            (_widget as IFunctionSettable).weldalio_func = weldalio_function.future_header_click_by_cx;
            return _widget;
        }

        /// <summary>
        /// Both children are docked to the top. DockPanel fills with its last child by default, so
        /// navi takes the height left under the title.
        /// </summary>
        private DockPanel add_title(FrameworkElement title, Widget navi)
        {
            var dock = new DockPanel();
            dock.Children.Add(title);
            dock.Children.Add(navi);
            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(navi, Dock.Top);
            return dock;
        }
        private void FuturesPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only on becoming visible: refreshes the BRATENOR info and resends the current tab so the
            // navigation bar matches the tab on screen.
            if ((bool)e.NewValue)
            {
                this.IniBratenorInfo();

                WeldalioBratenor.Current.BRATENORSendNavigation(MainTab.SelectedItem);// Resfresh Navi bar
            }
        }

        /// <summary>
        /// Selector controls nested inside a tab raise SelectionChanged too, and it bubbles up
        /// here. Checking the source keeps only tab control changes.
        /// </summary>
        private void Main_tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(e.Source is TabControl))
            {
                return;
            }
            if (IsVisible)
            {
                this.IniBratenorInfo();

                WeldalioBratenor.Current.BRATENORSendNavigation(MainTab.SelectedItem);// Resfresh Navi bar
            }
            // Builds a tab's content the first time it is selected. CreateTabItemContentByKey also
            // returns early once Content is set.
            var dragTabItem = MainTab.SelectedItem as SaveableDragTabItem;
            if (dragTabItem != null && dragTabItem.Content == null)
            {
                CreateTabItemContentByKey(dragTabItem);
            }

            // 添加点击日志
            if (IsVisible)
            {
                var saveableTabItem = MainTab.SelectedItem as SaveableDragTabItem;
                // Logs only a real switch. The first logged switch has a null previous tab, so it
                // pushes an empty string and just records the current tab.
                if (saveableTabItem != null && saveableTabItem != _selectedDragTab)
                {
                    string log = _selectedDragTab?.Header == null ? "" : $"期货 Tab 切换：{_selectedDragTab.Header} -> {saveableTabItem.Header}";
                    _selectedDragTab = saveableTabItem;
                    WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(log, this);
                }
            }
        }


        /// <summary>
        /// Builds one of the six small grids of the overview page. The Shanghai grid is kept in
        /// sh_widget because the overview pages hook its first-visibility reload.
        /// </summary>
        private Widget create_multiple_by_block_id(GridBoardTypes header, Block id, string name)
        {
            // Each overview grid gets the hide and blink functions. Only the Shanghai grid gets
            // the header-click and hot-contract filter functions, and every other grid gets the
            // long/short display function.
            Widget _widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            _widget.CastGroup = WidgetGroups.InLayout;
            _widget.Name = name;
            if (id == Blocks.shang_futures)
            {
                //第一个widget 添加额外的过滤函数
                (_widget as IFunctionSettable).weldalio_func = weldalio_function.future_header_click_by_cx;
                (_widget as IFunctionSettable).weldalio_func = weldalio_function.FilterByHotContractIds;
                sh_widget = _widget;
            }
            else
            {
                (_widget as IFunctionSettable).weldalio_func = weldalio_function.AddFunctionLongShortDisplay;
            }
            (_widget as IFunctionSettable).weldalio_func = weldalio_function.HideLocaledbox;
            (_widget as IFunctionSettable).weldalio_func = weldalio_function.Setblinkabled;
            // Of the six overview grids, only Zhengzhou, Dalian and Shanghai use this board type.
            // They get the double-click handler, while the financial, foreign and crude oil grids
            // do not.
            if (header.Equals(GridBoardTypes.general_zheng_shang_future))
            {
                (_widget as IFunctionSettable).weldalio_func = weldalio_function.HK_USA_future_double_click;
            }

            (_widget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(header));
            (_widget as IBlockSettable).Block = id;
            // The crude oil grid has no exchange block. Its content is this fixed list of three
            // securities, applied only when both the block and the exact name passed by
            // create_multiplepage match.
            if (id.Equals(Blocks.local_securities) && name.Equals("原油期货"))
            {
                (_widget as ILocalSecuritiesSettable).local_securities = new List<Security>()
                {
                new Security(Markets.ShangHaiFutures, "sc9999"),
                new Security(Markets.YYLXFuture, "BRN0Y"),
                new Security(Markets.YYLXFuture, "WBS0Y")
                };


            }
            return _widget;
        }

        /// <summary>
        /// Puts one titled quote grid into cell (row, col). The title text comes from set_ui_text
        /// with title_key, and name is used when that call returns false.
        /// </summary>
        private void AddSecurityNavitoGrid(GridBoardTypes header, Block id, string title_key, string name, Grid grid, int row, int col)
        {
            var stack = new DockPanel();
            var title = new Label { Padding = new Thickness(0, 1, 0, 1), VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            if (!title.set_ui_text(title_key))
                title.Content = name;
            stack.Children.Add(title);
            var wid = create_multiple_by_block_id(header, id, name);
            wid.BorderThickness = new Thickness(0, 1, 0, 0);
            wid.SetBorderBrushKey(BrushKeys.L1);
            // The title panel is docked above the grid, and the grid gets a 1-pixel top border as
            // the separator between them.
            var t = add_title(stack, wid);
            t.SetBackgroundKey(BrushKeys.F3);
            grid.Children.Add(t);
            Grid.SetColumn(t, col);
            Grid.SetRow(t, row);
        }
        /// <summary>
        /// Overview layout: a 3×5 grid. The 1-pixel column 1 and rows 1 and 3 hold divider lines,
        /// and the six quote grids sit in rows 0, 2, 4 and columns 0, 2. An edition may lay out its own.
        /// </summary>
        protected virtual Grid create_multiplepage()
        {
            // MakeDividedGrid(3) gives rows star, 1px, star, 1px, star and columns star, 1px,
            // star. That is why the grids below use only rows 0, 2, 4 and columns 0, 2.
            var ment = MakeDividedGrid(3);
            AddSecurityNavitoGrid(GridBoardTypes.general_jinrong_future, Blocks.jinrong_futures, "", Blocks.jinrong_futures.name, ment, 0, 2);
            AddSecurityNavitoGrid(GridBoardTypes.general_zheng_shang_future, Blocks.zheng_shang_futures, "Product.ZhengShangGoodFutures", "郑州商品期货", ment, 2, 0);
            AddSecurityNavitoGrid(GridBoardTypes.foreign_future, Blocks.foreign_futures, "Product.ForeignFutures", "境外商品期货", ment, 2, 2);
            AddSecurityNavitoGrid(GridBoardTypes.general_zheng_shang_future, Blocks.da_shang_futures, "Product.DaShangGoodFutures", "大连商品期货", ment, 4, 0);
            AddSecurityNavitoGrid(GridBoardTypes.foreign_futures_v2, Blocks.local_securities, "Product.YYFutures", "原油期货", ment, 4, 2);
            //常用选项第一个放的是上海期货
            AddSecurityNavitoGrid(GridBoardTypes.general_zheng_shang_future, Blocks.shang_futures, "Product.ShangGoodFutures", "上海商品期货", ment, 0, 0);
            ReloadShanghaiOnFirstShow();
            return ment;
        }

        /// <summary>
        /// The four-quadrant overview: a 3×3 grid of the four domestic exchanges (Shanghai and the
        /// financial futures above, Zhengzhou and Dalian below), without the foreign and crude oil
        /// grids of the six-grid overview.
        /// </summary>
        protected Grid Create4SquaresPage()
        {
            // MakeDividedGrid(2) gives rows star, 1px, star, so the four grids fill cells (0,0),
            // (0,2), (2,0) and (2,2).
            var ment = MakeDividedGrid(2);
            AddSecurityNavitoGrid(GridBoardTypes.general_jinrong_future, Blocks.jinrong_futures, "", Blocks.jinrong_futures.name, ment, 0, 2);
            AddSecurityNavitoGrid(GridBoardTypes.general_zheng_shang_future, Blocks.zheng_shang_futures, "Product.ZhengShangGoodFutures", "郑州商品期货", ment, 2, 0);
            AddSecurityNavitoGrid(GridBoardTypes.general_zheng_shang_future, Blocks.da_shang_futures, "Product.DaShangGoodFutures", "大连商品期货", ment, 2, 2);
            AddSecurityNavitoGrid(GridBoardTypes.general_zheng_shang_future, Blocks.shang_futures, "Product.ShangGoodFutures", "上海商品期货", ment, 0, 0);
            ReloadShanghaiOnFirstShow();
            return ment;
        }

        /// <summary>
        /// Two star columns and the given number of star rows, with a 1-pixel column and 1-pixel rows
        /// between them for the divider lines; the quote grids go in the even rows and columns.
        /// </summary>
        private Grid MakeDividedGrid(int rows)
        {
            var ment = new Grid();
            ment.SetBackgroundKey(BrushKeys.F1);

            //添加左中右三列数据
            ment.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            ment.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Pixel) });
            ment.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // Disabled splitters of width 1 can't be dragged. They only draw the fixed divider
            // lines.
            var splitter = new GridSplitter() { IsEnabled = false, FocusVisualStyle = null, Width = 1 };
            ment.Children.Add(splitter);
            Grid.SetColumn(splitter, 1);
            // The vertical divider spans every row. For rows = 3 that is 2*3-1 = 5 rows.
            Grid.SetRowSpan(splitter, 2 * rows - 1);
            // Trace for rows = 3. i=0 adds star row 0. i=1 adds pixel row 1 with a divider at row
            // 1, then star row 2. i=2 adds pixel row 3 with a divider at row 3, then star row 4.
            for (int i = 0; i < rows; i++)
            {
                if (i > 0)
                {
                    ment.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Pixel) });
                    var splittery = new GridSplitter() { IsEnabled = false, FocusVisualStyle = null, Height = 1, HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
                    ment.Children.Add(splittery);
                    Grid.SetRow(splittery, 2 * i - 1);
                    // Each horizontal divider spans all three columns, across the vertical
                    // divider.
                    Grid.SetColumnSpan(splittery, 3);
                }
                ment.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            }
            return ment;
        }

        /// <summary>
        /// On the first visibility change the Shanghai grid's block is switched to Blocks.bad and
        /// back to shang_futures, so the block is set again after the grid is on screen.
        /// </summary>
        private void ReloadShanghaiOnFirstShow()
        {
            sh_widget.IsVisibleChanged += (s, e) =>
            {
                // The handler doesn't read e.NewValue, so whichever visibility change comes first
                // does the switch. The handler stays attached but does nothing after that.
                if (is_first_load)
                {
                    (sh_widget as IBlockSettable).Block = Blocks.bad;
                    (sh_widget as IBlockSettable).Block = Blocks.shang_futures;
                    is_first_load = false;
                }
            };
        }

        private void CreateTabItemContentByKey(SaveableDragTabItem dragTabItem)
        {
            if (dragTabItem.Content != null)
            {
                return;
            }
            // The tab's QuoteName is the key that CreateTabItemContent matches against its fixed
            // keys and the Claw prefix.
            var key = dragTabItem.QuoteName;
            var content = CreateTabItemContent(key, dragTabItem);
            dragTabItem.Content = content;
        }

        /// <summary>
        /// Main contract tab. No button mappings are added, and the grid's list comes from
        /// RequestSecurityByHttp each time the grid becomes visible.
        /// </summary>
        private ModuleGroupContentControl CreateFuturePageZLHY(SaveableDragTabItem dragTabItem)
        {
            ZlhyBar = new BlockThirdBar();
            ZlhyBar.RadioChanged += SecondBarRadioChanged;
            var grid_localoptions = create_localdata_securitygrid(true);
            var groupItem = new ModuleGroupContentControl(make_layouter(MakePanle(ZlhyBar, grid_localoptions), MakeChartNumber01(ChartGroupBarTypes.ChinaIndex), MakeChartNumber02(ChartGroupBarTypes.ChinaIndex)));
            dragTabItem.Content = groupItem;

            //后续需要绑定事件的话。。先保留把BlockThree给了TabItem吧 
            ZlhyBar.TargetTabItem = dragTabItem;
            ListBars.Add(ZlhyBar);
            ZlhyBar.SetTargetWeldalioThirdTag("Product.FuturePageZLHY");
            _moduleGroupsManager.Add(groupItem);
            return groupItem;
        }

        /// <summary>
        /// Industry category tab. Its bar buttons aren't mapped here; RequestAllSecurityByMarket
        /// builds them after the first data load.
        /// </summary>
        private ModuleGroupContentControl CreateFutureIndustrtCategray(SaveableDragTabItem dragTabItem)
        {
            HyflBar = new BlockThirdBar();
            HyflBar.RadioChanged += SecondBarRadioChanged;

            var grid_localoptions = create_localdata_securitygrid(false);
            var groupItem = new ModuleGroupContentControl(make_layouter(MakePanle(HyflBar, grid_localoptions), MakeChartNumber01(ChartGroupBarTypes.ChinaIndex), MakeChartNumber02(ChartGroupBarTypes.ChinaIndex)));
            dragTabItem.Content = groupItem;
            //后续需要绑定事件的话。。先保留把BlockThree给了TabItem吧 
            HyflBar.TargetTabItem = dragTabItem;
            ListBars.Add(HyflBar);
            HyflBar.SetTargetWeldalioThirdTag("Product.FutureIndustrtCategray");
            _moduleGroupsManager.Add(groupItem);
            return groupItem;
        }

        /// <summary>
        /// create gold futrue page.
        /// </summary>
        /// <param name="dragTabItem"></param>
        /// <returns></returns>
        private ModuleGroupContentControl CreateGold(SaveableDragTabItem dragTabItem)
        {
            // One bar with two link buttons, index futures and treasury bond futures. A click sets
            // that block on every IBlockSettable widget in this tab.
            var Bar = new BlockThirdBar();
            Bar.RadioChanged += SecondBarRadioChanged;
            Bar.AddButtonMapping("Product.StockIndexFuture", BlockBarCommand.Link, Blocks.index_futures);
            Bar.AddButtonMapping("Product.TreasuryBondFutrues", BlockBarCommand.Link, Blocks.country_futures);
            var grid = create_security_grid_by_collection_id(GridBoardTypes.china_futures, QuoteFields.full_code, SortOrder.ascend);
            var groupItem = new ModuleGroupContentControl(make_layouter(MakePanle(Bar, grid), MakeChartNumber01(ChartGroupBarTypes.ChinaIndex), MakeChartNumber02(ChartGroupBarTypes.ChinaIndex)));
            dragTabItem.Content = groupItem;

            //后续需要绑定事件的话。。先保留把BlockThree给了TabItem吧 
            Bar.TargetTabItem = dragTabItem;
            Bar.SetTargetWeldalioThirdTag("Product.StockIndexFuture");
            ListBars.Add(Bar);
            _moduleGroupsManager.Add(groupItem);
            return groupItem;
        }

        /// <summary>
        /// Exchange tab pattern, repeated by the Dalian, Zhengzhou, energy and Guangzhou tabs. One
        /// link button sets the block, and the grid data callback then fills the bar's MainPanel
        /// with one Open button per variety.
        /// </summary>
        private ModuleGroupContentControl CreateShangFutures(SaveableDragTabItem dragTabItem)
        {
            var Bar = new BlockThirdBar();
            Bar.RadioChanged += SecondBarRadioChanged;
            Bar.AddButtonMapping("Product.ShangFutures", BlockBarCommand.Link, Blocks.shang_futures);
            var grid = create_security_grid_by_collection_id(GridBoardTypes.general_abroad_foreign_future, QuoteFields.full_code, SortOrder.ascend);
            var groupItem = new ModuleGroupContentControl(make_layouter(MakePanle(Bar, grid), MakeChartNumber01(ChartGroupBarTypes.ChinaIndex), MakeChartNumber02(ChartGroupBarTypes.ChinaIndex)));
            dragTabItem.Content = groupItem;

            //后续需要绑定事件的话。。先保留把BlockThree给了TabItem吧 
            Bar.TargetTabItem = dragTabItem;
            block_dock_dic.Add(Blocks.shang_futures, Bar.MainPanel);
            // Hooks the grid's after_getting_futures event. Without it the bar gets no variety
            // buttons.
            regist_after_grid_data_callback_handler(grid, Bar);
            Bar.SetTargetWeldalioThirdTag("Product.ShangFutures");
            ListBars.Add(Bar);
            _moduleGroupsManager.Add(groupItem);
            return groupItem;
        }

        /// <summary>
        /// Same pattern as CreateShangFutures, for the Dalian block.
        /// </summary>
        private ModuleGroupContentControl CreateDaShangFutures(SaveableDragTabItem dragTabItem)
        {
            var Bar = new BlockThirdBar();
            Bar.RadioChanged += SecondBarRadioChanged;
            Bar.AddButtonMapping("Product.DaShangFutures", BlockBarCommand.Link, Blocks.da_shang_futures);
            var grid = create_security_grid_by_collection_id(GridBoardTypes.general_abroad_foreign_future, QuoteFields.full_code, SortOrder.ascend);
            var groupItem = new ModuleGroupContentControl(make_layouter(MakePanle(Bar, grid), MakeChartNumber01(ChartGroupBarTypes.ChinaIndex), MakeChartNumber02(ChartGroupBarTypes.ChinaIndex)));
            dragTabItem.Content = groupItem;

            //后续需要绑定事件的话。。先保留把BlockThree给了TabItem吧 
            Bar.TargetTabItem = dragTabItem;
            block_dock_dic.Add(Blocks.da_shang_futures, Bar.MainPanel);
            regist_after_grid_data_callback_handler(grid, Bar);
            Bar.SetTargetWeldalioThirdTag("Product.DaShangFutures");
            ListBars.Add(Bar);
            _moduleGroupsManager.Add(groupItem);
            return groupItem;
        }

        /// <summary>
        /// Same pattern as CreateShangFutures, for the Zhengzhou block.
        /// </summary>
        private ModuleGroupContentControl CreateZhengShangFutures(SaveableDragTabItem dragTabItem)
        {
            var Bar = new BlockThirdBar();
            Bar.RadioChanged += SecondBarRadioChanged;
            Bar.AddButtonMapping("Product.ZhengShangFutures", BlockBarCommand.Link, Blocks.zheng_shang_futures);
            var grid = create_security_grid_by_collection_id(GridBoardTypes.general_abroad_foreign_future, QuoteFields.full_code, SortOrder.ascend);
            var groupItem = new ModuleGroupContentControl(make_layouter(MakePanle(Bar, grid), MakeChartNumber01(ChartGroupBarTypes.ChinaIndex), MakeChartNumber02(ChartGroupBarTypes.ChinaIndex)));
            dragTabItem.Content = groupItem;

            //后续需要绑定事件的话。。先保留把BlockThree给了TabItem吧 
            Bar.TargetTabItem = dragTabItem;
            block_dock_dic.Add(Blocks.zheng_shang_futures, Bar.MainPanel);
            regist_after_grid_data_callback_handler(grid, Bar);
            Bar.SetTargetWeldalioThirdTag("Product.ZhengShangFutures");
            ListBars.Add(Bar);
            _moduleGroupsManager.Add(groupItem);
            return groupItem;
        }

        /// <summary>
        /// 上海能源期货
        /// </summary>
        /// <param name="dragTabItem"></param>
        /// <returns></returns>
        private ModuleGroupContentControl CreateShanghaiEngery(SaveableDragTabItem dragTabItem)
        {
            // Unlike the other exchange bars, this bar is kept in a field and its block is not
            // added to block_dock_dic.
            _shanghaiEngeryBar = new BlockThirdBar();
            _shanghaiEngeryBar.RadioChanged += SecondBarRadioChanged;
            _shanghaiEngeryBar.AddButtonMapping("Product.ShanghaiEngery", BlockBarCommand.Link, Blocks.ShanghaiEngery);
            var grid = create_security_grid_by_collection_id(GridBoardTypes.general_abroad_foreign_future, QuoteFields.full_code, SortOrder.ascend);
            var groupItem = new ModuleGroupContentControl(make_layouter(MakePanle(_shanghaiEngeryBar, grid), MakeChartNumber01(ChartGroupBarTypes.ChinaIndex), MakeChartNumber02(ChartGroupBarTypes.ChinaIndex)));
            dragTabItem.Content = groupItem;
            //后续需要绑定事件的话。。先保留把BlockThree给了TabItem吧 
            _shanghaiEngeryBar.TargetTabItem = dragTabItem;
            ListBars.Add(_shanghaiEngeryBar);
            regist_after_grid_data_callback_handler(grid, _shanghaiEngeryBar);
            _shanghaiEngeryBar.SetTargetWeldalioThirdTag("Product.ShanghaiEngery");
            _moduleGroupsManager.Add(groupItem);
            return groupItem;
        }

        /// <summary>
        /// create guangzhou futrue page.
        /// </summary>
        /// <param name="dragTabItem"></param>
        /// <returns></returns>
        private ModuleGroupContentControl CreateGuangZhouFutures(SaveableDragTabItem dragTabItem)
        {
            // Same pattern as CreateShangFutures, for the Guangzhou block, without a
            // block_dock_dic entry.
            var Bar = new BlockThirdBar();
            Bar.RadioChanged += SecondBarRadioChanged;
            Bar.AddButtonMapping("Product.GuangZhouFutures", BlockBarCommand.Link, Blocks.GuangZhouFutures);
            var grid = create_security_grid_by_collection_id(GridBoardTypes.general_abroad_foreign_future, QuoteFields.full_code, SortOrder.ascend);
            var groupItem = new ModuleGroupContentControl(make_layouter(MakePanle(Bar, grid), MakeChartNumber01(ChartGroupBarTypes.ChinaIndex), MakeChartNumber02(ChartGroupBarTypes.ChinaIndex)));
            dragTabItem.Content = groupItem;

            //后续需要绑定事件的话。。先保留把BlockThree给了TabItem吧 
            Bar.TargetTabItem = dragTabItem;
            ListBars.Add(Bar);
            regist_after_grid_data_callback_handler(grid, Bar);
            Bar.SetTargetWeldalioThirdTag("Product.GuangZhouFutures");
            _moduleGroupsManager.Add(groupItem);
            return groupItem;
        }

        /// <summary>
        /// Three link buttons switch between the night session blocks. No data callback is
        /// registered, so no variety buttons are built.
        /// </summary>
        private ModuleGroupContentControl CreateNightFutures(SaveableDragTabItem dragTabItem)
        {
            var Bar = new BlockThirdBar();
            Bar.RadioChanged += SecondBarRadioChanged;
            Bar.AddButtonMapping("Product.NightPlate", BlockBarCommand.Link, Blocks.shang_night);
            Bar.AddButtonMapping("Product.DaShangNight", BlockBarCommand.Link, Blocks.da_shang_night);
            Bar.AddButtonMapping("Product.ZhengShangNight", BlockBarCommand.Link, Blocks.zheng_shang_night);
            var grid = create_security_grid_by_collection_id(GridBoardTypes.general_abroad_foreign_future, QuoteFields.full_code, SortOrder.ascend);
            var groupItem = new ModuleGroupContentControl(make_layouter(MakePanle(Bar, grid), MakeChartNumber01(ChartGroupBarTypes.ChinaIndex), MakeChartNumber02(ChartGroupBarTypes.ChinaIndex)));
            dragTabItem.Content = groupItem;

            //后续需要绑定事件的话。。先保留把BlockThree给了TabItem吧 
            Bar.TargetTabItem = dragTabItem;
            Bar.SetTargetWeldalioThirdTag("Product.NightPlate");
            ListBars.Add(Bar);
            _moduleGroupsManager.Add(groupItem);
            return groupItem;
        }

        private ModuleGroupContentControl CreateForeign(SaveableDragTabItem dragTabItem)
        {
            // Nine exchange link buttons over one foreign board grid. Each click replaces the
            // grid's block.
            var Bar2 = new BlockThirdBar();
            Bar2.RadioChanged += SecondBarRadioChanged;
            Bar2.AddButtonMapping("Product.ForeignDiskFuture", BlockBarCommand.Link, Blocks.foreign_futures);
            Bar2.AddButtonMapping("Product.CME", BlockBarCommand.Link, Blocks.Chicago_CME);
            Bar2.AddButtonMapping("Product.NYMEX", BlockBarCommand.Link, Blocks.NewYork_Nymex);
            Bar2.AddButtonMapping("Product.COMEX", BlockBarCommand.Link, Blocks.NewYork_Comex);
            Bar2.AddButtonMapping("Product.CBOT", BlockBarCommand.Link, Blocks.Chicago_Cbot);
            Bar2.AddButtonMapping("Product.LondonICE", BlockBarCommand.Link, Blocks.NewYork_Ice);
            Bar2.AddButtonMapping("Product.NewYorkICE", BlockBarCommand.Link, Blocks.London_Ice);
            Bar2.AddButtonMapping("Product.SGX", BlockBarCommand.Link, Blocks.Singapore_Sgx);
            Bar2.AddButtonMapping("Product.BMD", BlockBarCommand.Link, Blocks.Malaysia_Bmd);
            var JwjysWidget = create_security_grid_by_collection_id(GridBoardTypes.foreign_future_abroad, QuoteFields.full_code, SortOrder.ascend); // 【境外期货优化】境外交易所行情表 Widget

            var groupItem = new ModuleGroupContentControl(make_layouter(MakePanle(Bar2, JwjysWidget), MakeChartNumber01(ChartGroupBarTypes.ChinaIndex), MakeChartNumber02(ChartGroupBarTypes.ChinaIndex)));
            // Loaded can fire again each time the content is put back into the visual tree. The
            // tip is shown on each such load while the content is visible and the
            // CME/CME_TRIAL_TABLE setting is true.
            void ss(object s, RoutedEventArgs e)
            {
                if (groupItem.IsVisible)
                {
                    if (personal_center.instance.GetBoolValue("CME/CME_TRIAL_TABLE"))
                    {
                        Weldalio.Sdk.CMEBusiness.CMEOperationTip.ShowFreeTrialTip(JwjysWidget);
                    }

                }
            }
            dragTabItem.Content = groupItem;

            //后面需要处理事件,先保留Bar的过程
            Bar2.TargetTabItem = dragTabItem;
            groupItem.Loaded += ss;
            Bar2.SetTargetWeldalioThirdTag("Product.ForeignDiskFuture");
            ListBars.Add(Bar2);
            _moduleGroupsManager.Add(groupItem);

            return groupItem;
        }
        /// <summary>
        /// The overview tab has no bar. The six-grid layout from create_multiplepage goes on the
        /// left, next to the same two charts.
        /// </summary>
        private ModuleGroupContentControl CreateMultipleFuturePage(SaveableDragTabItem dragTabItem)
        {
            var groupItem = new ModuleGroupContentControl(make_layouter(create_multiplepage(), MakeChartNumber01(ChartGroupBarTypes.ChinaIndex), MakeChartNumber02(ChartGroupBarTypes.ChinaIndex)));
            dragTabItem.Content = groupItem;
            _moduleGroupsManager.Add(groupItem);
            return groupItem;
        }

        /// <summary>
        /// Lookup first: content in _moduleGroupsManager whose Tag equals the key is reused. The
        /// Tag is written at the end of this method, so content built by a builder is found on the
        /// next request for the same key.
        /// </summary>
        protected virtual FrameworkElement CreateTabItemContent(string dockingName, SaveableDragTabItem dragTabItem)
        {
            // Every tab starts as a non-Lumi tab. Only the Claw prefix branch sets it back to
            // true.
            dragTabItem.IsLumiItem = false;
            FrameworkElement content = _moduleGroupsManager.FirstOrDefault(item =>
            {
                var tag = item.Tag as string;
                return tag != null && string.Equals(dockingName, tag);
            });
            if (dockingName == "Product.MultipleFuturePage")
            {
                if (content == null)
                {
                    content = CreateMultipleFuturePage(dragTabItem);
                }
            }

            else if (dockingName == "Product.FuturePageZLHY")
            {
                if (content == null)
                {
                    content = CreateFuturePageZLHY(dragTabItem);

                }
            }

            else if (dockingName == "Product.FutureIndustrtCategray")
            {
                if (content == null)
                {
                    content = CreateFutureIndustrtCategray(dragTabItem);
                }
            }

            else if (dockingName == "Product.Gold")
            {
                if (content == null)
                {
                    content = CreateGold(dragTabItem);
                }
            }

            //增加期货分类
            else if (dockingName == "Product.ShangFutures")
            {
                if (content == null)
                {
                    content = CreateShangFutures(dragTabItem);
                }
            }

            //增加期货分类
            else if (dockingName == "Product.DaShangFutures")
            {
                if (content == null)
                {
                    content = CreateDaShangFutures(dragTabItem);
                }
            }

            //增加期货分类
            else if (dockingName == "Product.ZhengShangFutures")
            {
                if (content == null)
                {
                    content = CreateZhengShangFutures(dragTabItem);
                }
            }

            //上海能源期货
            else if (dockingName == "Product.ShanghaiEngery")
            {
                if (content == null)
                {
                    content = CreateShanghaiEngery(dragTabItem);
                }
            }

            //增加期货分类
            else if (dockingName == "Product.GuangZhouFutures")
            {
                if (content == null)
                {
                    content = CreateGuangZhouFutures(dragTabItem);
                }
            }

            //增加期货分类
            else if (dockingName == "Product.NightFutures")
            {
                if (content == null)
                {
                    content = CreateNightFutures(dragTabItem);
                }
            }
            //增加期货分类
            else if (dockingName == "Product.Foreign")
            {
                if (content == null)
                {
                    content = CreateForeign(dragTabItem);
                }
            }
            else if (dockingName.StartsWith(ClawEntryPrefix))
            {
                var container_key = dockingName.Substring(ClawEntryPrefix.Length);
                dragTabItem.ResetEnable = false;
                dragTabItem.IsLumiItem = true;
                content = LumiWidgetContainerManager.GetInstance().GetContainer(container_key);
                dragTabItem.Content = content;
            }

            // An unknown key gets an empty element. Content is then non-null, so
            // CreateTabItemContentByKey won't try to rebuild it on every selection.
            if (content == null)
            {
                content = new FrameworkElement();
                dragTabItem.Content = content;
            }
            content.Tag = dockingName;
            return content;
        }

        /// <summary>
        /// MainTab.Init must run before SaveableDragTabItems is read. Every tab then has
        /// ResetEnable switched off.
        /// </summary>
        void InitLayout()
        {
            this.Init();
            // Lumi debug window events are delivered on the UI thread to this page's IClawBasePage
            // handler.
            LumiWidgetContainer.Subscribe<LumiDebugWindowEvent>(AggregatorInstance.EventAggregator, ((IClawBasePage)this).OnLumiDebugWindowEvent, ThreadOption.UIThread);
            MainTab.Init();
            var array = MainTab.SaveableDragTabItems;
            foreach (var item in array)
            {
                item.ResetEnable = false;
            }
        }
        /// <summary>
        /// Both local grids use the local_securities block and the main contract function. They
        /// differ only in where their list comes from and in their Name.
        /// </summary>
        private Widget create_localdata_securitygrid(bool isMainContract)
        {
            Widget _widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            (_widget as IFunctionSettable).weldalio_func = weldalio_function.dr_future_main_contract;
            _widget.CastGroup = WidgetGroups.InLayout;
            (_widget as IBlockSettable).Block = Blocks.local_securities;
            if (isMainContract)
            {
                RequestSecurityByHttp(_widget);
                _widget.Name = "主力合约";
            }
            else
            {
                RequestAllSecurityByMarket(_widget);
                _widget.Name = "行业分类";
            }
            return _widget;
        }
        private void RequestAllSecurityByMarket(Widget widget)
        {

            // Runs on every change to visible. Becoming hidden returns at once.
            widget.IsVisibleChanged += async (sender, e) =>
            {
                if ((bool)e.NewValue == false)
                {
                    return;
                }
                
                // The industry-to-variety map is fetched each time the grid becomes visible. The
                // exchange download below happens only while the variety dictionary is empty.
                var result = await MainContractClass.Getinstance().GetMainIndustryToVarietyAsync();
                // If every download returns no securities, the dictionary stays empty and the next
                // visibility change tries again.
                if (_dicCategoryToListSecurities.Count == 0)//如果空 刷新获取一次数据 然后进行一次 赋值和按钮建立
                {
                        //获取主力合约信息的部分
                        var mainkindInfo = MainContractClass.Getinstance().GetMainIndustryInfo();
                        //Request Data
                        var replyShanghai = new MarketListReplyData(await NewProtocol.DataCenter.RequestMarketSecurityListV2(Markets.ShangHaiFutures, 0, 0, (Field)QuoteFields.security_name, SortOrder.Ascend));

                        var replyDaLian = new MarketListReplyData(await NewProtocol.DataCenter.RequestMarketSecurityListV2(Markets.DaLianFutures, 0, 0, (Field)QuoteFields.security_name, SortOrder.Ascend));

                        var replyZhengZhou = new MarketListReplyData(await NewProtocol.DataCenter.RequestMarketSecurityListV2(Markets.ZhengZhouFutures, 0, 0, (Field)QuoteFields.security_name, SortOrder.Ascend));

                        var replyGuangZhou = new MarketListReplyData(await NewProtocol.DataCenter.RequestMarketSecurityListV2(Markets.GuangZhouFutures, 0, 0, (Field)QuoteFields.security_name, SortOrder.Ascend));

                        var args = new SortArgs(0, 0, SortOrder.ascend, QuoteFields.full_code);

                        var responseIndexfuture = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.index_futures.id, args);
                        var replyIndexfuture = new SortedCollectionReplyData(responseIndexfuture, args); // 指数期货数据已经排过序，只需要返回回来的数据即可

                        var argsGuozhai = new SortArgs(0, 0, SortOrder.ascend, QuoteFields.full_code);
                        var responseguozhai = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.country_futures.id, argsGuozhai);
                        var replyGuozhai = new SortedCollectionReplyData(responseguozhai, argsGuozhai);


                        // List order: index futures, bonds, Shanghai, Dalian, Zhengzhou,
                        // Guangzhou. It sets the order of securities inside each variety list, and
                        // null lists are skipped below.
                        var lists = new List<List<Security>>();
                        lists.Add(replyIndexfuture.securities);
                        lists.Add(replyGuozhai.securities);
                        lists.Add(replyShanghai.securities);
                        lists.Add(replyDaLian.securities);
                        lists.Add(replyZhengZhou.securities);
                        lists.Add(replyGuangZhou.securities);

                        var total = new List<Security>();
                        foreach (var item in lists)
                        {
                            if (item == null)
                                continue;

                            total.AddRange(item);
                        }
                        _dicCategoryToListSecurities.Clear();
                        foreach (var item in total)
                        {
                            // Codes from different markets that share the same letters end up
                            // under one key.
                            var str = Regex.Replace(item.Code.ToString(), "[0-9]", "");//提取字母取得 品种名
                            if (_dicCategoryToListSecurities.TryGetValue(str, out List<Security> outlist))
                            {
                                outlist.Add(item);
                            }
                            else
                            {
                                _dicCategoryToListSecurities[str] = new List<Security>() { item };
                            }
                        }
                    //最后构建按钮
                    if (HyflBar.MainPanel.Children.Count == 0)
                    {
                        AddMainPanelButton(HyflBar.MainPanel, HyflBar, mainkindInfo);
                    }
                }
                // An existing list is left alone here, and clicks replace it. For example, if the
                // current industry maps to varieties A and B, and the dictionary holds three
                // securities under A and none under B, the grid gets those three.
                if ((widget as ILocalSecuritiesSettable).local_securities == null&&!string.IsNullOrEmpty(_lastClickIndustryName))
                {
                    //更新左半部分列表
                    if (result.TryGetValue(_lastClickIndustryName, out List<string> list_to_find))
                    {
                        List<Security> A = new List<Security>();
                        foreach (var item in list_to_find)
                        {
                            if (_dicCategoryToListSecurities.TryGetValue(item,out List<Security> secToad))
                            {
                                A.AddRange(secToad);
                            }
                        }
                        (widget as ILocalSecuritiesSettable).local_securities = A;
                         
                    }

                }
        };
        }
        /// <summary>
        /// Adds one ChangeLocalSecurities button per industry name, carrying the name as
        /// CurrentInputCode. It then checks the first child and makes the first name the current
        /// industry.
        /// </summary>
        private void AddMainPanelButton(WrapPanel dockPanel,BlockThirdBar thirdBar, List<string> MainkindInfo)
        {
            
            var childcount= 0;
                foreach (var item in MainkindInfo)
                {
                    thirdBar.AddButton(dockPanel, item, BlockBarCommand.ChangeLocalSecurities, Blocks.local_securities,new Dictionary<ExtraDataType, object>() { { ExtraDataType.CurrentInputCode, item } },false);
                childcount++;
                }
            if (dockPanel.Children.Count > 0)
            {
                (dockPanel.Children[0] as Weldalio.UI.Controls.WeldalioTag).IsChecked = true;
                // An empty industry list adds no buttons, so _lastClickIndustryName keeps its old
                // value.
                if (MainkindInfo.Count > 0)
                {
                    _lastClickIndustryName = MainkindInfo[0];
                }
            }
        }
        private void RequestSecurityByHttp(Widget widget)
        {
            // Downloads the latest main contracts each time the grid becomes visible.
            widget.IsVisibleChanged += async (sender, e) =>
            {
                if ((bool)e.NewValue == false)
                {
                    return;
                }
                var localList = (await MainContractClass.Getinstance().GetLastestMainContractSecutiryByBlock()).ToList();

                // The first load always sets the list. CacheList holds a separate copy for the
                // comparison below.
                if ((widget as ILocalSecuritiesSettable).local_securities == null)
                {
                    CacheList = localList.Select(it => it).ToList();
                    (widget as ILocalSecuritiesSettable).local_securities = localList;
                    return;
                }
                // SequenceEqual compares element by element in order, so the same securities in a
                // new order also count as a change and reset the grid's list.
                if (!CacheList.SequenceEqual(localList))
                {
                    CacheList = localList.Select(it => it).ToList();
                    (widget as ILocalSecuritiesSettable).local_securities = localList;
                }

            };
        }

        /// <summary>
        /// Shared handler for every bar. Link sets the block on the tab's IBlockSettable widgets.
        /// Open forwards a security to the tab's IBelongsLocation handlers. ChangeLocalSecurities
        /// rebuilds the local lists.
        /// </summary>
        protected async void SecondBarRadioChanged(object sender, BarEventArgs e)
        {
            var arg = e;
            var firstItem = (sender as BlockThirdBar).TargetTabItem;
            if (firstItem == null)
            {
                return;
            }
            // Collected before the branches but used only on the Link path. Open and
            // ChangeLocalSecurities return early.
            var children = firstItem.FindLogicChildren<IBlockSettable>();

            // Any command other than these three leaves the block as Blocks.bad, which the loop at
            // the end skips.
            var block = Blocks.bad;
            if (arg.type == BlockBarCommand.Link)
            {
                block = arg.block;
            }
            else
            if (arg.type == BlockBarCommand.Open)
            {
                block = arg.block;//提交Block 信息
                // Open buttons come from the grid data callback, whose CurrentInputCode value is a
                // Security, the first one seen for that variety.
                var extra_data = new KeyboardElfResultCastArgs() { block = arg.block, new_security = arg.extra_data[ExtraDataType.CurrentInputCode] as Security, from_type = where_from_type.keyboardelf_OpenBlock };
                foreach (var jump_handler in firstItem.FindLogicChildren<IBelongsLocation>())
                {
                    jump_handler.DealLocation(extra_data);
                }
                return;
            }
            else if(arg.type== BlockBarCommand.ChangeLocalSecurities)
            {
                var local_list = firstItem.FindLogicChildren<ILocalSecuritiesSettable>();
                
                foreach (var widget in local_list)
                {
                    // For ChangeLocalSecurities the value is the industry name string that
                    // AddMainPanelButton put into the button.
                    var localMarket = arg.extra_data[ExtraDataType.CurrentInputCode].ToString();
                    _lastClickIndustryName = localMarket;
                    var result = await MainContractClass.Getinstance().GetMainIndustryToVarietyAsync();
                    // An industry missing from the map leaves the widget's current list unchanged.
                    // Variety codes without securities in the dictionary add nothing.
                    if (result.TryGetValue(_lastClickIndustryName, out List<string> list_to_find))
                    {
                        List<Security> A = new List<Security>();
                        foreach (var item in list_to_find)
                        {
                            if (_dicCategoryToListSecurities.TryGetValue(item, out List<Security> secToad))
                            {
                                A.AddRange(secToad);
                            }
                        }
                        widget.local_securities = A;

                    }
                }
                return;
            }


            //for 传block
            foreach (var widget in children)
            {
                // Every IBlockSettable widget in the tab gets the same linked block.
                if (!block.IsBad)
                {
                    widget.Block = block;
                }
            }
        }
        /// <summary>
        /// Only grids implementing IShanghaiFuturesGettabe get the callback. pre_nameList and
        /// _isFirstInit are captured per call, so each exchange tab keeps its own history.
        /// </summary>
        private void regist_after_grid_data_callback_handler(Widget widget, BlockThirdBar bar)
        {
            IShanghaiFuturesGettabe futrue_widget = widget as IShanghaiFuturesGettabe;
            if (futrue_widget == null) return;
            Dictionary<Block, List<KeyValuePair<string, Security>>> pre_nameList = new Dictionary<Block, List<KeyValuePair<string, Security>>>();

            bool _isFirstInit = true;
            // Turns each loaded security name into a variety name and keeps the first security
            // seen for each name.
            futrue_widget.after_getting_futures += (Dictionary<Security, Dictionary<Field, object>> data, Block current_block) =>
            {
                var dicdata = data.GetEnumerator();
                var target_names = new List<KeyValuePair<string, Security>>();
                var parsedNames = new HashSet<string>();
                while (dicdata.MoveNext())
                {
                    var line = dicdata.Current.Value[QuoteFields.security_name].ValueAsString();
                    if (!string.IsNullOrEmpty(line))
                    {
                        string tar = string.Empty;
                        // Names containing one of these four markers lose their last 2 characters.
                        if (line.Contains("连续") || line.Contains("指数") || line.Contains("主连") || line.Contains("加权"))
                        {
                            tar = line.Substring(0, line.Length - 2);
                        }
                        else
                        {
                            // Other names: up to 2 characters are skipped, 3 or 4 characters lose
                            // the last 2, and longer names lose the last 4. A 6-character name
                            // keeps its first 2 characters.
                            if (line.Length <= 2)
                                continue;
                            if (line.Length <= 4 && line.Length>2)
                            {
                                tar = line.Substring(0, line.Length - 2);
                            }
                            else
                            {
                                tar = line.Substring(0, line.Length - 4);
                            }
                        }

                        // HashSet.Add returns false for a repeat, so each variety gets one button,
                        // tied to the first security in the dictionary's enumeration order.
                        if (parsedNames.Add(tar))
                        {
                            target_names.Add(new KeyValuePair<string, Security>(tar, dicdata.Current.Key));
                        }
                    }
                }
                // The panel written to is the first visible bar in ListBars, found in list order,
                // not necessarily the bar passed in.
                var dockPanel = ListBars.Find(panel => (panel.IsVisible == true)).MainPanel;
                pre_nameList.TryGetValue(current_block, out List<KeyValuePair<string, Security>> pre_name);
                if (pre_name == null)
                {
                    pre_name = new List<KeyValuePair<string, Security>>();
                    pre_nameList.Add(current_block, pre_name);
                }
                // Child 0 is kept throughout. It is shown and the variety buttons after it are
                // removed when no names were parsed, and it is collapsed otherwise.
                if (!target_names.Any())
                {
                    dockPanel.Children[0].Visibility = Visibility.Visible;
                    dockPanel.Children.RemoveRange(1, dockPanel.Children.Count - 1);
                }
                else
                {
                    dockPanel.Children[0].Visibility = Visibility.Collapsed;
                }

                // Only counts are compared. With 5 names before, 5 now and 6 children in the
                // panel, the buttons stay as they are.
                if (target_names.Count != pre_name.Count || dockPanel.Children.Count - 1 != target_names.Count)
                {
                    dockPanel.Children.RemoveRange(1, dockPanel.Children.Count - 1);
                    foreach (var item in target_names)
                    {
                        bar.AddButton(dockPanel, item.Key, BlockBarCommand.Open, current_block, new Dictionary<ExtraDataType, object>() { { ExtraDataType.CurrentInputCode, item.Value } },false);
                    }
                }
                // On the first load that produces a variety button, child 1, the first variety, is
                // checked once.
                if (_isFirstInit&&dockPanel.Children.Count>=2)
                {
                    (dockPanel.Children[1] as Weldalio.UI.Controls.WeldalioTag).IsChecked = true;
                    _isFirstInit = false;
                }
                // Stores this load's names for the block, for the count check on the next load.
                pre_nameList[current_block] = target_names;
            };
        }
        /// <summary>
        /// Left column at 100 stars holds wid. The right column, sized by right_column_length, is
        /// split evenly between the two chart containers.
        /// </summary>
        protected RecursiveLayouter make_layouter(UIElement wid, Widget chart1, Widget chart2)
        {
            var containers = new WidgetContainer();
            containers.HideHeader(false);
            containers.SetSingleWidget(chart1, "", "", Visibility.Visible);

            var containers2 = new WidgetContainer();
            containers2.HideHeader(false);
            containers2.SetSingleWidget(chart2, "", "", Visibility.Visible);

            var grid_container = new RecursiveLayouter();
            var RecLayoutgrids = grid_container.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), right_column_length);
            var left = RecLayoutgrids[0];
            var right = RecLayoutgrids[1];
            var RecLayoutUpandDown = right.DivideToChildsAverage(Dock.Top);
            var up = RecLayoutUpandDown[0];
            var down = RecLayoutUpandDown[1];

            //设置横线能移动的最小区域
            grid_container.ActualGrid.ColumnDefinitions[2].MinWidth = 500;

            right.Splitter.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                // Saves the width without decimals, so 612.4 is stored as "612". A zero width is
                // not saved.
                if (grid_container.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    WeldalioFunctionManager.instance.SetValue("ChinaMarketWidth", grid_container.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"));
                }
            };
            left.SetContent(wid);
            up.SetContent(containers);
            down.SetContent(containers2);
            return grid_container;
        }

        /// <summary>
        /// Names the two MCP tools this page offers.
        /// </summary>
        public string[] GetMcpTools() => new string[] { "getCandlestickChartsInfo", "setAdjustPrice" };

        /// <summary>
        /// Bar on top, content below. LastChildFill makes the content take the remaining height.
        /// </summary>
        protected DockPanel MakePanle(BlockThirdBar bar, UIElement ment)
        {
            DockPanel panel = new DockPanel { LastChildFill = true };
            panel.Margin = new Thickness(0, 0, 0, 0);

            panel.AddChild(bar, Dock.Top);
            panel.AddChild(ment, Dock.Top);
            return panel;
        }

    }
}
