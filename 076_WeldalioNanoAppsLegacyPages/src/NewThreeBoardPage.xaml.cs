/*
 * Builds a page of market boards as tabs whose content is created the first time each tab is
 * selected. The selection handler calls CreateTabItemContentByKey, and CreateTabItemContent
 * matches the tab's QuoteName to one builder. Most builders make a sorted quote table set to one
 * block, put it left of two stacked charts via make_layouter, and add the result to
 * _moduleGroupsManager; keys starting with ClawEntryPrefix instead take a container from a
 * singleton manager. The main-page key builds a 2x2 grid in which toggle buttons above the charts
 * switch the displayed security and retarget the constituent list held in navi_cz. Each time the
 * page becomes visible or the tab changes, it refreshes navigation info and posts the selected
 * item.
 */
using CommunityToolkit.Mvvm.Messaging;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Table;
using Weldalio.Table.Bussiness;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.CompositeControl;
using BlockBarCommand = Weldalio.CompositeControl.BlockBarCommand;
using ExtraDataType = Weldalio.CompositeControl.ExtraDataType;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using Weldalio.EventAggragetor.Abstraction;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class NewThreeBoardPage : UserControl, IClawBasePage
    {
        /// <summary>
        /// Constituent-list widget made for Blocks.new_three_board_zs in
        /// create_multiple_by_block_id; the chart toggle buttons change its block. It stays null
        /// until the main-page content is built.
        /// </summary>
        private Widget navi_cz;
        /// <summary>
        /// Last tab a user-action message was pushed for; it supplies the "from" header of the next
        /// message and suppresses a push when the same tab is selected again.
        /// </summary>
        private DragTabItem _selectedDragTab;
        public string ClawPageName { get; set; }

        public SetableDragControl MainTab { get; set; }
        public string ClawEntryPrefix { get; set; }

        /// <summary>
        /// Width given to the right-hand chart column of every layout built by make_layouter.
        /// </summary>
        private GridLength right_column_length;

        /// <summary>
        /// Every content built by the Create*Content builders is appended here.
        /// CreateTabItemContent searches it by Tag before building, so content whose Tag matches a
        /// key is reused rather than built again.
        /// </summary>
        readonly List<ModuleGroupContentControl> _moduleGroupsManager = new List<ModuleGroupContentControl>();

        /// <summary>
        /// Listens for visibility changes so navigation info is re-sent whenever the page is shown
        /// again, not only on tab changes.
        /// </summary>
        public NewThreeBoardPage()
        {
            InitializeComponent();
            IsVisibleChanged += NewThreeBoardPage_IsVisibleChanged;
            this.PreviewKeyDown += ClawBase_PreviewKeyDown;
        }

        /// <summary>
        /// NewValue carries the new IsVisible flag boxed as object; only the hidden-to-shown
        /// transition refreshes info and posts the currently selected tab.
        /// </summary>
        private void NewThreeBoardPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.IniBratenorInfo();
                WeldalioBratenor.Current.BRATENORSendNavigation(MainTab.SelectedItem, true);
            }
        }

        /// <summary>
        /// Runs in three steps: post navigation if visible, build the selected tab's content if it
        /// has none, then push a user-action message when the selection moved to a different tab.
        /// </summary>
        private void Main_tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that bubbles up from selectors nested inside the
            // tabs, such as lists; changes whose source is not a TabControl are ignored here.
            if (e.Source is not TabControl)
                return;

            if (IsVisible)
            {
                this.IniBratenorInfo();
                WeldalioBratenor.Current.BRATENORSendNavigation(MainTab.SelectedItem, true);
            }

            // Content is built lazily, so tabs that are never opened cost nothing; a tab that
            // already has content is left alone.
            if (MainTab.SelectedItem is SaveableDragTabItem pageItem && pageItem.Content == null)
                CreateTabItemContentByKey(pageItem);

            // No message is pushed while the page is hidden, so selection changes made during
            // setup are not logged.
            if (IsVisible)
            {
                if (MainTab.SelectedItem is SaveableDragTabItem selectedItem)
                {
                    if (selectedItem != _selectedDragTab)
                    {
                        // The first tab change has no previous header, so the pushed message is an
                        // empty string; after that, switching from tab A to tab B pushes a message
                        // naming A and then B.
                        var s = _selectedDragTab?.Header == null ? "" : $"股转（新三板） Tab 切换：{_selectedDragTab.Header} -> {selectedItem.Header}";
                        _selectedDragTab = selectedItem;
                        WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(s);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the tab's content from CreateTabItemContent using the tab's QuoteName as the lookup
        /// key; this assignment also covers cached content, which the dispatcher returns without
        /// setting it on the tab.
        /// </summary>
        private void CreateTabItemContentByKey(SaveableDragTabItem dragTabItem)
        {
            if (dragTabItem.Content != null)
                return;

            string dockingName = dragTabItem.QuoteName;

            var content = CreateTabItemContent(dockingName, dragTabItem);

            dragTabItem.Content = content;
        }

        /// <summary>
        /// Builds a quote table topped by a three-button bar, each button mapping a key to a Set
        /// command with its own block. The table is sorted by rise percentage, descending, and
        /// MakePanle stacks the bar above it.
        /// </summary>
        ModuleGroupContentControl CreateBiddingContent(SaveableDragTabItem dragTabItem)
        {
            var m1 = new BlockThirdBar();
            m1.RadioChanged += SecondBarRadioChanged;
            m1.AddButtonMapping("Product.BiddingAll", BlockBarCommand.Set, Blocks.XieYiZhuangRang_three);
            m1.AddButtonMapping("Product.BiddingBaseLayer", BlockBarCommand.Set, Blocks.BiddingTransfer_three);
            m1.AddButtonMapping("Product.BiddingNewLayer", BlockBarCommand.Set, Blocks.BiddingTransfer_three_New);

            var wid = create_security_grid_by_collection_id(GridBoardTypes.three_new_board, QuoteFields.rise_percentage, SortOrder.Descending);
            var content = new ModuleGroupContentControl(make_layouter(MakePanle(m1, wid), Helpers.MakeChartNumber01(ChartGroupBarTypes.NewThreeBoard), Helpers.MakeChartNumber02(ChartGroupBarTypes.NewThreeBoard)));

            // The tab gets its content before the bar is pointed at it, because
            // SecondBarRadioChanged reaches the table through TargetTabItem.Content; the bar's
            // first key is applied only after that link exists.
            dragTabItem.Content = content;

            m1.TargetTabItem = dragTabItem;
            m1.SetTargetWeldalioThirdTag("Product.BiddingAll");
            _moduleGroupsManager.Add(content);
            return content;
        }

        /// <summary>
        /// Same shape as CreateBiddingContent, with three market-making keys and blocks; the first
        /// key is the initial selection.
        /// </summary>
        ModuleGroupContentControl CreateMarketMakingContent(SaveableDragTabItem dragTabItem)
        {
            var m1 = new BlockThirdBar();
            m1.RadioChanged += SecondBarRadioChanged;
            m1.AddButtonMapping("Product.MarketMakingLayerAll", BlockBarCommand.Set, Blocks.ZhuoShiZhuanRang_three);
            m1.AddButtonMapping("Product.MarketMakingLayerBase", BlockBarCommand.Set, Blocks.ZhuoShiZhuanRang_three_Base);
            m1.AddButtonMapping("Product.MarketMakingLayerNew", BlockBarCommand.Set, Blocks.ZhuoShiZhuanRang_three_New);

            var wid = create_security_grid_by_collection_id(GridBoardTypes.three_new_board, QuoteFields.rise_percentage, SortOrder.Descending);
            var content = new ModuleGroupContentControl(make_layouter(MakePanle(m1, wid), Helpers.MakeChartNumber01(ChartGroupBarTypes.NewThreeBoard), Helpers.MakeChartNumber02(ChartGroupBarTypes.NewThreeBoard)));

            dragTabItem.Content = content;

            m1.TargetTabItem = dragTabItem;
            m1.SetTargetWeldalioThirdTag("Product.MarketMakingLayerAll");
            _moduleGroupsManager.Add(content);
            return content;
        }

        /// <summary>
        /// The single-table builders below all follow one pattern: create a table, set its block
        /// through IBlockSettable, and wrap it with the two charts. Only the block, board type or
        /// sort differs.
        /// </summary>
        ModuleGroupContentControl CreateNewLayerContent(SaveableDragTabItem dragTabItem)
        {
            var wid = create_security_grid_by_collection_id(GridBoardTypes.three_new_board, QuoteFields.rise_percentage, SortOrder.Descending);
            (wid as ITableWidgetInterface).GetInterface<IBlockSettable>().Block = Blocks.ChuangRentetia_three;
            var content = new ModuleGroupContentControl(make_layouter(wid, Helpers.MakeChartNumber01(ChartGroupBarTypes.NewThreeBoard), Helpers.MakeChartNumber02(ChartGroupBarTypes.NewThreeBoard)));

            dragTabItem.Content = content;
            _moduleGroupsManager.Add(content);
            return content;
        }

        ModuleGroupContentControl CreateBaseLayerContent(SaveableDragTabItem dragTabItem)
        {
            var wid = create_security_grid_by_collection_id(GridBoardTypes.three_new_board, QuoteFields.rise_percentage, SortOrder.Descending);
            (wid as ITableWidgetInterface).GetInterface<IBlockSettable>().Block = Blocks.JiChu_three;
            var content = new ModuleGroupContentControl(make_layouter(wid, Helpers.MakeChartNumber01(ChartGroupBarTypes.NewThreeBoard), Helpers.MakeChartNumber02(ChartGroupBarTypes.NewThreeBoard)));

            dragTabItem.Content = content;
            _moduleGroupsManager.Add(content);
            return content;
        }

        /// <summary>
        /// Unlike its siblings, this table uses the newThreeBoardB board type and starts in
        /// full-code order with a neutral sort, not by rise percentage.
        /// </summary>
        ModuleGroupContentControl CreateDirectedConvertibleBondsContent(SaveableDragTabItem dragTabItem)
        {
            var wid = create_security_grid_by_collection_id(GridBoardTypes.newThreeBoardB, QuoteFields.full_code, SortOrder.Neutral);
            (wid as ITableWidgetInterface).GetInterface<IBlockSettable>().Block = Blocks.newthreeboard_kezhuan_bonds;
            var content = new ModuleGroupContentControl(make_layouter(wid, Helpers.MakeChartNumber01(ChartGroupBarTypes.NewThreeBoard), Helpers.MakeChartNumber02(ChartGroupBarTypes.NewThreeBoard)));

            dragTabItem.Content = content;
            _moduleGroupsManager.Add(content);
            return content;
        }

        ModuleGroupContentControl CreatePreferredStockContent(SaveableDragTabItem dragTabItem)
        {
            var wid = create_security_grid_by_collection_id(GridBoardTypes.three_new_board, QuoteFields.rise_percentage, SortOrder.Descending);
            (wid as ITableWidgetInterface).GetInterface<IBlockSettable>().Block = Blocks.YouXianGu_three;
            var content = new ModuleGroupContentControl(make_layouter(wid, Helpers.MakeChartNumber01(ChartGroupBarTypes.NewThreeBoard), Helpers.MakeChartNumber02(ChartGroupBarTypes.NewThreeBoard)));

            dragTabItem.Content = content;
            _moduleGroupsManager.Add(content);
            return content;
        }

        ModuleGroupContentControl CreateAShareDelistingContent(SaveableDragTabItem dragTabItem)
        {
            var wid = create_security_grid_by_collection_id(GridBoardTypes.three_new_board, QuoteFields.rise_percentage, SortOrder.Descending);
            (wid as ITableWidgetInterface).GetInterface<IBlockSettable>().Block = Blocks.AQuit_three;
            var content = new ModuleGroupContentControl(make_layouter(wid, Helpers.MakeChartNumber01(ChartGroupBarTypes.NewThreeBoard), Helpers.MakeChartNumber02(ChartGroupBarTypes.NewThreeBoard)));

            dragTabItem.Content = content;
            _moduleGroupsManager.Add(content);
            return content;
        }

        ModuleGroupContentControl CreateBShareDelistingContent(SaveableDragTabItem dragTabItem)
        {
            var wid = create_security_grid_by_collection_id(GridBoardTypes.three_new_board, QuoteFields.rise_percentage, SortOrder.Descending);
            (wid as ITableWidgetInterface).GetInterface<IBlockSettable>().Block = Blocks.BQuit_three;
            var content = new ModuleGroupContentControl(make_layouter(wid, Helpers.MakeChartNumber01(ChartGroupBarTypes.NewThreeBoard), Helpers.MakeChartNumber02(ChartGroupBarTypes.NewThreeBoard)));

            dragTabItem.Content = content;
            _moduleGroupsManager.Add(content);
            return content;
        }

        /// <summary>
        /// Passing true makes create_security_grid_by_collection_id use a NewThreeBoardBusiness
        /// quote service; the cast in the Sign assignment depends on that choice.
        /// </summary>
        ModuleGroupContentControl CreateFirstHangContent(SaveableDragTabItem dragTabItem)
        {
            var wid = create_security_grid_by_collection_id(type: GridBoardTypes.three_new_board, QuoteFields.rise_percentage, SortOrder.Descending, true);
            (wid as ITableWidgetInterface).GetInterface<IBlockSettable>().Block = Blocks.SuoYouGuFenZhuanRang_three;
            var content = new ModuleGroupContentControl(make_layouter(wid, Helpers.MakeChartNumber01(ChartGroupBarTypes.NewThreeBoard), Helpers.MakeChartNumber02(ChartGroupBarTypes.NewThreeBoard)));

            dragTabItem.Content = content;
            // This tab and the one built by CreateAddHangContent use the same board and block;
            // they differ only in the Sign set here ("Y" versus "D").
            var b = wid as ITableWidgetInterface;
            var tabletypeConfig = b?.GetInterface<IQuotationTableConfiguration>();
            if (tabletypeConfig != null)
            {
                ((NewThreeBoardBusiness)tabletypeConfig.QuoteService).Sign = "Y";
            }
            _moduleGroupsManager.Add(content);
            return content;
        }

        ModuleGroupContentControl CreateAddHangContent(SaveableDragTabItem dragTabItem)
        {
            // Shares the block and filtered quote service of CreateFirstHangContent; only the Sign
            // value below tells the two tables apart.
            var wid = create_security_grid_by_collection_id(type: GridBoardTypes.three_new_board, QuoteFields.rise_percentage, SortOrder.Descending, true);
            (wid as ITableWidgetInterface).GetInterface<IBlockSettable>().Block = Blocks.SuoYouGuFenZhuanRang_three;
            var content = new ModuleGroupContentControl(make_layouter(wid, Helpers.MakeChartNumber01(ChartGroupBarTypes.NewThreeBoard), Helpers.MakeChartNumber02(ChartGroupBarTypes.NewThreeBoard)));

            dragTabItem.Content = content;
            var b = wid as ITableWidgetInterface;
            var tabletypeConfig = b?.GetInterface<IQuotationTableConfiguration>();
            if (tabletypeConfig != null)
            {
                ((NewThreeBoardBusiness)tabletypeConfig.QuoteService).Sign = "D";
            }
            _moduleGroupsManager.Add(content);
            return content;
        }

        /// <summary>
        /// Uses the issuing_transaction board type for both the quote service identity and the
        /// block.
        /// </summary>
        ModuleGroupContentControl CreateIssuingTransactionContent(SaveableDragTabItem dragTabItem)
        {
            var wid = create_security_grid_by_collection_id(GridBoardTypes.issuing_transaction, QuoteFields.rise_percentage, SortOrder.Descending);
            (wid as ITableWidgetInterface).GetInterface<IBlockSettable>().Block = Blocks.IssuingTransaction;
            var content = new ModuleGroupContentControl(make_layouter(wid, Helpers.MakeChartNumber01(ChartGroupBarTypes.NewThreeBoard), Helpers.MakeChartNumber02(ChartGroupBarTypes.NewThreeBoard)));

            dragTabItem.Content = content;
            _moduleGroupsManager.Add(content);
            return content;
        }
        /// <summary>
        /// Same result as the other single-table builders, but the block is set after the table is
        /// wrapped, through a null-conditional lookup.
        /// </summary>
        ModuleGroupContentControl CreateThreNewBoardIndexContent(SaveableDragTabItem dragTabItem)
        {
            var wid = create_security_grid_by_collection_id(GridBoardTypes.three_new_board, QuoteFields.rise_percentage, SortOrder.Descending);
            var content = new ModuleGroupContentControl(make_layouter(wid, Helpers.MakeChartNumber01(ChartGroupBarTypes.NewThreeBoard), Helpers.MakeChartNumber02(ChartGroupBarTypes.NewThreeBoard)));
            dragTabItem.Content = content;
            var b = wid as ITableWidgetInterface;
            var tabletypeConfig = b?.GetInterface<IBlockSettable>();
            tabletypeConfig.Block = Blocks.new_three_board_index;
            _moduleGroupsManager.Add(content);
            return content;
        }
        /// <summary>
        /// The main-page tab puts the 2x2 overview grid from create_multiplepage where the other
        /// tabs put a quote table, still beside the two standard charts.
        /// </summary>
        ModuleGroupContentControl CreateNewThreeMainPageContent(SaveableDragTabItem dragTabItem)
        {
            var content = new ModuleGroupContentControl(make_layouter(create_multiplepage(), Helpers.MakeChartNumber01(ChartGroupBarTypes.NewThreeBoard), Helpers.MakeChartNumber02(ChartGroupBarTypes.NewThreeBoard)));
            dragTabItem.Content = content;
            _moduleGroupsManager.Add(content);
            return content;
        }
        /// <summary>
        /// Marks the tab as non-Lumi first, so a tab that is reused keeps the flag only if the
        /// prefix branch sets it again below. A cached content whose Tag equals the key is looked
        /// up before any builder runs.
        /// </summary>
        protected virtual FrameworkElement CreateTabItemContent(string dockingName, SaveableDragTabItem dragTabItem)
        {
            dragTabItem.IsLumiItem = false;

            // Only contents whose Tag is a string can match; Tag is set to the key at the end of
            // this method, which is what lets later calls for the same key find it.
            FrameworkElement content = _moduleGroupsManager.FirstOrDefault(item =>
            {
                if (item.Tag is string tag)
                {
                    return string.Equals(dockingName, tag);
                }
                return false;
            });


            // Each known key builds its content only when the cache lookup missed; a hit is
            // returned as it is and placed on the tab by the caller.
            if (dockingName == "Product.NewThreeMainPage")
            {
                if (content == null)
                {
                    content = CreateNewThreeMainPageContent(dragTabItem);
                }
            }
            else if (dockingName == "Product.BiddingTransfer")
            {
                if (content == null)
                {
                    //协议转让
                    content = CreateBiddingContent(dragTabItem);
                }
            }
            else if (dockingName == "Product.MarketMakingLayer")
            {
                if (content == null)
                {
                    //做市转让
                    content = CreateMarketMakingContent(dragTabItem);
                }
            }
            else if (dockingName == "Product.NewLayer")
            {
                if (content == null)
                {
                    //创新层
                    content = CreateNewLayerContent(dragTabItem);
                }
            }
            else if (dockingName == "Product.BaseLayer")
            {
                if (content == null)
                {
                    //基础层
                    content = CreateBaseLayerContent(dragTabItem);
                }
            }
            else if (dockingName == "Product.DirectedConvertibleBonds")
            {
                if (content == null)
                {
                    //可转债
                    content = CreateDirectedConvertibleBondsContent(dragTabItem);
                }
            }
            else if (dockingName == "Product.PreferredStock")
            {
                if (content == null)
                {
                    //优先股
                    content = CreatePreferredStockContent(dragTabItem);
                }
            }
            else if (dockingName == "Product.AShareDelisting")
            {
                if (content == null)
                {
                    //A股退市
                    content = CreateAShareDelistingContent(dragTabItem);
                }
            }
            else if (dockingName == "Product.BShareDelisting")
            {
                if (content == null)
                {
                    //B股退市
                    content = CreateBShareDelistingContent(dragTabItem);
                }
            }
            else if (dockingName == "Product.FirstHang")
            {
                if (content == null)
                {
                    //首次挂牌
                    content = CreateFirstHangContent(dragTabItem);
                }
            }
            else if (dockingName == "Product.AddHang")
            {
                if (content == null)
                {
                    //增资扩股
                    content = CreateAddHangContent(dragTabItem);
                }
            }
            else if (dockingName == "Product.IssuingTransaction")
            {
                if (content == null)
                {
                    //发转并购
                    content = CreateIssuingTransactionContent(dragTabItem);
                }
            }
            else if (dockingName == "Product.ThreNewBoardIndex")
            {
                if (content == null)
                {
                    //新三板指数
                    content = CreateThreNewBoardIndexContent(dragTabItem);
                }
            }
            else if (dockingName.StartsWith(ClawEntryPrefix))
            {
                dragTabItem.ResetEnable = false;
                dragTabItem.IsLumiItem = true;
                content = Singleton<LumiWidgetContainerManager>.GetInstance().GetContainer(dockingName[ClawEntryPrefix.Length..]);
                dragTabItem.Content = content;
            }

            // An unknown key, or a container lookup that returned null, gets an empty placeholder
            // so the tab has non-null content and is not rebuilt on every selection.
            if (content == null)
            {
                content = new FrameworkElement();
                dragTabItem.Content = content;
            }

            content.Tag = dockingName;
            return content;
        }

        /// <summary>
        /// Runs the page Init, subscribes this page's debug-window handler to run on the UI thread,
        /// initialises the tab control, and then turns reset off on each saveable tab it holds.
        /// </summary>
        protected virtual void InitLayout()
        {
            this.Init();
            Weldalio.Widgets.LumiWidgetContainer.Subscribe<LumiDebugWindowEvent>(AggregatorInstance.EventAggregator, ((IClawBasePage)this).OnLumiDebugWindowEvent, ThreadOption.UIThread);
            MainTab.Init();

            foreach (SaveableDragTabItem item in MainTab.SaveableDragTabItems)
                item.ResetEnable = false;
        }

        /// <summary>
        /// Handles the radio bars built by CreateBiddingContent and CreateMarketMakingContent. Only
        /// a Set command carries a block; for any other command id stays Blocks.bad and the table's
        /// block is left as it is.
        /// </summary>
        void SecondBarRadioChanged(object sender, BarEventArgs args)
        {
            Block id = Blocks.bad;
            //unset
            if (args.type == BlockBarCommand.Set)
            {
                id = args.block;
            }
            var bar = sender as BlockThirdBar;
            if (bar != null)
            {
                if (bar.TargetTabItem?.Content is ModuleGroupContentControl cont)
                {
                    // The table is found as the first ITableWidgetInterface among the logical
                    // children of the tab's content, which is the single table added by the
                    // builder.
                    var tabtor = cont.FindLogicChildren<ITableWidgetInterface>().FirstOrDefault();
                    if (tabtor != null)
                    {
                        if (!id.IsBad)
                            tabtor.GetInterface<IBlockSettable>().Block = id;
                        // Returns once a table is found, whether or not a block was applied; the
                        // error is logged only when the sender, content or table is missing.
                        return;
                    }
                }
            }
            Logger.Error("ChinaMarketPage.ThirdBarBarRadioChanged：please check the code! ");
        }


        /// <summary>
        /// Builds a grid of two equal rows and two equal columns. Row 0 holds the chart (column 0)
        /// and the index-constituent list (column 1); row 1 holds news (column 0) and favourites
        /// (column 1).
        /// </summary>
        Grid create_multiplepage()
        {
            var gd = new Grid();
            gd.SetBackgroundKey(BrushKeys.F1);
            Helpers.LoopAction(2, () =>
            {
                gd.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50, GridUnitType.Star) });
            });

            Helpers.LoopAction(2, () =>
            {
                gd.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Star) });
            });
            // The constituent list is created before AddTrendtoGrid, so navi_cz is already set
            // when the chart buttons' click handlers change its block.
            AddSecurityNavitoGrid(GridBoardTypes.three_new_board, Blocks.new_three_board_zs, "Product.NewThreeZSCFG", "指数成分股", gd, 0, 1, new Thickness(1, 1, 0, 0));//指数成分股
            AddSecurityNavitoGrid(GridBoardTypes.three_new_board, Blocks.my_favourite, "Product.NewThreeSelfCode", "股转自选", gd, 1, 1, new Thickness(1, 1, 0, 0));//股转自选
            AddNewsBoxtoGrid(new List<InfoType>() { InfoType.StocksDaily }, gd, 1, 0, new Thickness(1, 1, 1, 0));//股转资讯
            AddTrendtoGrid(gd, 0, 0, new Thickness(1, 1, 1, 0));//股转K线
            return gd;
        }

        /// <summary>
        /// Makes a titled cell: a label, localized from title_key or showing the plain name if
        /// set_ui_text returns false, docked above a security list, with both wrapped in a bordered
        /// box placed at row and col.
        /// </summary>
        void AddSecurityNavitoGrid(GridBoardTypes header, Block id, string title_key, string name, Grid grid, int row, int col, Thickness thiness)
        {
            var pod = new DockPanel();
            var title = new Label
            {
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };

            if (!UiTextExtension.set_ui_text(title, title_key))
            {
                title.Content = name;
            }
            pod.Children.Add(title);
            var navi = create_multiple_by_block_id(header, id, name);
            navi.BorderThickness = new Thickness(0, 1, 0, 0);
            navi.SetBorderBrushKey(BrushKeys.L1);
            DockPanel pd1 = add_title(pod, navi);
            Border bd_spz = new Border() { BorderThickness = new Thickness(1, 1, 1, 1), Margin = thiness };
            bd_spz.SetBorderBrushKey(BrushKeys.L2);
            bd_spz.Child = pd1;
            grid.Children.Add(bd_spz);
            Grid.SetColumn(bd_spz, col);
            Grid.SetRow(bd_spz, row);
        }

        /// <summary>
        /// Creates a security-list widget for one board type and block. The widget made for the
        /// constituent block is kept in navi_cz, and the favourites widget is given the DeleteCode
        /// function.
        /// </summary>
        Widget create_multiple_by_block_id(GridBoardTypes header, Block id, string name)
        {
            var wid = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            wid.CastGroup = WidgetGroups.InLayout;
            wid.Name = name;
            (wid as IFunctionSettable).weldalio_func = weldalio_function.InMultiplePage1;
            (wid as IFunctionSettable).weldalio_func = weldalio_function.DoubleClick;
            // Only the NewThreeBoardUSTD board type gets the USTD double-click function.
            if (header.Equals(GridBoardTypes.NewThreeBoardUSTD))
            {
                (wid as IFunctionSettable).weldalio_func = weldalio_function.USTDDoubleClick;
            }
            (wid as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(header, string.Empty));
            (wid as IBlockSettable).Block = id;
            if (Blocks.new_three_board_zs == id)
            {
                navi_cz = wid;
            }
            if (Blocks.my_favourite == id)
            {
                (wid as IFunctionSettable).weldalio_func = weldalio_function.DeleteCode;
            }
            return wid;
        }

        /// <summary>
        /// Docks title and navi to the top of a new DockPanel. Because LastChildFill defaults to
        /// true, navi, added last, fills the remaining height.
        /// </summary>
        DockPanel add_title(FrameworkElement title, Widget navi)
        {
            var pd = new DockPanel();
            pd.Children.Add(title);
            pd.Children.Add(navi);
            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(navi, Dock.Top);
            return pd;
        }

        /// <summary>
        /// Same cell layout as AddSecurityNavitoGrid, but the label text is fixed and the body is a
        /// news box filtered to the given info types.
        /// </summary>
        void AddNewsBoxtoGrid(List<InfoType> list_info_type, Grid grid, int row, int col, Thickness thiness)
        {
            var pod = new DockPanel();
            var title = new Label
            {
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Content = "股转资讯"
            };
            pod.Children.Add(title);
            var wid = create_news_box(list_info_type);
            DockPanel pd = add_title(pod, wid);
            Border bd_spz = new Border() { BorderThickness = new Thickness(1), Margin = thiness };
            bd_spz.SetBorderBrushKey(BrushKeys.L2);
            bd_spz.Child = pd;
            grid.Children.Add(bd_spz);
            Grid.SetColumn(bd_spz, col);
            Grid.SetRow(bd_spz, row);
        }

        /// <summary>
        /// Creates a news box limited to the given info types.
        /// </summary>
        Widget create_news_box(List<InfoType> list_info_type)
        {
            var wid = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            (wid as IInfoTypeSettable).SetInfoTypes(list_info_type);
            return wid;
        }

        /// <summary>
        /// Every toggle button built by AddTrendtoGrid; the click handler walks this list so that
        /// only the clicked button stays checked.
        /// </summary>
        List<IconToggleButton> list_toggle_button = new List<IconToggleButton>();

        /// <summary>
        /// Builds the chart cell: a row of toggle buttons docked on top, and below it a Grid
        /// stacking a trend chart and a candle chart. Only one chart is visible at a time; the
        /// trend chart starts on a fixed security and the candle chart starts collapsed.
        /// </summary>
        void AddTrendtoGrid(Grid grid, int row, int col, Thickness thiness)
        {
            var pod = new DockPanel();
            grid.Children.Add(pod);
            var spl = new StackPanel { Orientation = Orientation.Horizontal };
            pod.Children.Add(spl);
            DockPanel.SetDock(spl, Dock.Top);
            var spl1 = new Grid();
            pod.Children.Add(spl1);
            var security_trend_chart = Helpers.MakeChartNumber01(ChartGroupBarTypes.NewThreeBoard);
            security_trend_chart.CastGroup = WidgetGroups.Number01;
            spl1.Children.Add(security_trend_chart);
            (security_trend_chart as ISecuritySettable).Security = new Security("USTI", "899002");
            DockPanel.SetDock(security_trend_chart, Dock.Bottom);
            var candle_chart = Helpers.MakeChartNumber02(ChartGroupBarTypes.NewThreeBoard);
            candle_chart.CastGroup = WidgetGroups.Number01;
            candle_chart.Visibility = Visibility.Collapsed;
            spl1.Children.Add(candle_chart);
            DockPanel.SetDock(candle_chart, Dock.Bottom);
            Grid.SetColumn(pod, col);
            Grid.SetRow(pod, row);

            // Puts a fixed entry first and then every link entry except one with the same key, so
            // that code appears once and its button is created first.
            var list_str = StockLinkClass.instance.GetStockLink("stock_144_I_K");
            List<KeyValuePair<string, string>> list_str_link = new List<KeyValuePair<string, string>>();
            list_str_link.Add(new KeyValuePair<string, string>("899002", "248:CC59"));
            foreach (var item in list_str)
            {
                if (item.Key != "899002")
                    list_str_link.Add(item);
            }

            bool IsCheck = true;
            // Each entry becomes a button only if its value parses. The first comma-separated part
            // must split on ':' into exactly two pieces, and the second piece is read as a hex
            // block id; for example "x:1A" gives block 26. A non-hex second piece makes int.Parse
            // throw.
            foreach (var bar_info in list_str_link)
            {
                Security sec = new Security("USTI", bar_info.Key);
                var link_array = bar_info.Value.Split(',');
                if (link_array.Length > 0)
                {
                    string x = link_array[0];
                    var q = x.Split(':');
                    if (q.Length == 2)
                    {
                        string p = q[1];
                        int int_block = int.Parse(p, System.Globalization.NumberStyles.HexNumber);
                        string chn_name = InitTransXml.GetBlockNameByBlockId(new Block(int_block));
                        // Entries whose block has no name get no button and leave IsCheck
                        // unchanged, so the first button actually created starts checked.
                        if (!string.IsNullOrEmpty(chn_name))
                        {
                            IconToggleButton btn = new IconToggleButton() { Text = chn_name };
                            list_toggle_button.Add(btn);
                            spl.Children.Add(btn);
                            // Captures this button's security, block and name. The button whose
                            // name equals the literal in the condition shows the trend chart, and
                            // every other button shows the candle chart. Every click also
                            // retargets the constituent list and clears the checked state of the
                            // other buttons, so the set acts as one radio group.
                            btn.Click += (object sender, RoutedEventArgs e) =>
                            {
                                if (chn_name == "三板做市")
                                {
                                    candle_chart.Visibility = Visibility.Collapsed;
                                    security_trend_chart.Visibility = Visibility.Visible;
                                    (security_trend_chart as ISecuritySettable).Security = sec;
                                }
                                else
                                {
                                    candle_chart.Visibility = Visibility.Visible;
                                    security_trend_chart.Visibility = Visibility.Collapsed;
                                    (candle_chart as ISecuritySettable).Security = sec;
                                }
                                (navi_cz as IBlockSettable).Block = new Block(int_block, chn_name);
                                foreach (var but in list_toggle_button)
                                {
                                    if (but == (sender as IconToggleButton))
                                    {
                                        but.IsChecked = true;
                                    }
                                    else
                                    {
                                        but.IsChecked = false;
                                    }
                                }
                            };
                            // Only the first button created is marked checked.
                            if (IsCheck)
                            {
                                btn.IsChecked = true;
                            }
                            IsCheck = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a quote table whose identity carries the board type's enum name and integer
        /// value. isFilterProcess chooses NewThreeBoardBusiness over StocksQuoteService; both get
        /// the same sort field, order, an empty string and true.
        /// </summary>
        protected static Widget create_security_grid_by_collection_id(GridBoardTypes type, QuoteField field, SortOrder order, bool isFilterProcess = false)
        {
            var wid = ModuleHost.CreateWidget(WidgetKeys.WeldalioTableWidget);
            var wi = wid as ITableWidgetInterface;
            wid.CastGroup = WidgetGroups.InLayout;
            var gi = new TableGridIdentity
            {
                BoardTypeName = type.ToString(),
                BoardType = (int)type
            };
            if (isFilterProcess)
            {
                wi.GetInterface<IQuotationTableConfiguration>().ConfigureQuoteService(new NewThreeBoardBusiness(gi, field, order, string.Empty, true));
            }
            else
            {
                wi.GetInterface<IQuotationTableConfiguration>().ConfigureQuoteService(new StocksQuoteService(gi, field, order, string.Empty, true));
            }
            // Header settings are switched on only after ConfigureQuoteService, because the flag
            // is set on the service installed by that call.
            wi.GetInterface<IQuotationTableConfiguration>().QuoteService.HeaderSupportsSetting = true;
            return wid;
        }

        /// <summary>
        /// Splits the root layout into a left part that takes all remaining width (100 star) for
        /// wid and a right column sized by right_column_length. The right column is split into two
        /// equal top and bottom halves, holding chart1 and chart2 in containers with visible
        /// headers.
        /// </summary>
        protected RecursiveLayouter make_layouter(UIElement wid, Widget chart1, Widget chart2)
        {
            var right = new WidgetContainer();
            right.HideHeader(false);
            right.SetSingleWidget(chart1, string.Empty, string.Empty);
            var right1 = new WidgetContainer();
            right1.HideHeader(false);
            right1.SetSingleWidget(chart2, string.Empty, string.Empty);

            var layouter = new RecursiveLayouter();
            var dockTupleRoot = layouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), right_column_length);
            RecursiveLayouter left = dockTupleRoot[0];
            var right_column = dockTupleRoot[1];

            var dockTupleRoot2 = right_column.DivideToChildsAverage(Dock.Top);//右边分成上下两个区域
            var right_column_1 = dockTupleRoot2[0];
            var right_column_2 = dockTupleRoot2[1];
            // The root grid's third column definition gets a minimum width of 500.
            layouter.ActualGrid.ColumnDefinitions[2].MinWidth = 500;

            // When the right splitter is released, the third column's actual width is stored under
            // "ChinaMarketWidth", rounded to whole units by "F0" (612.4 becomes "612"); a width of
            // zero is not stored.
            right_column.Splitter.PreviewMouseLeftButtonUp += (object sender, MouseButtonEventArgs e) =>
            {
                if (layouter.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    WeldalioFunctionManager.instance.SetValue("ChinaMarketWidth", layouter.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
                }
            };


            left.SetContent(wid);
            right_column_1.SetContent(right);
            right_column_2.SetContent(right1);
            return layouter;
        }

        /// <summary>
        /// Stacks the radio bar above the table. With LastChildFill true, the table, added last,
        /// takes all the height below the bar despite its Top dock.
        /// </summary>
        DockPanel MakePanle(BlockThirdBar bar, UIElement ment)
        {
            var pan = new DockPanel()
            {
                LastChildFill = true,
                Margin = new Thickness(0, 0, 0, 0)
            };
            pan.AddChild(bar, Dock.Top);
            pan.AddChild(ment, Dock.Top);
            return pan;
        }
    }
}
