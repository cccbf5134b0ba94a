/*
 * Builds a quotation sub-page for index securities, with a chart group on the upper left, a tabbed
 * bottom container for news and market analysis, and a right column that puts a header over a
 * two-tab panel. Tab contents in both containers are created lazily the first time a tab is
 * selected. Each container starts with isStop set and, the first time it becomes visible, clears
 * isStop and selects a tab at Loaded dispatcher priority. When a keyboard-elf result arrives,
 * handled_keyboard_event stores the new security, changes the page and calls SetSecurityGridBlock,
 * which maps the index's market and code to a constituent block kept in IndexBlock. The security
 * grid built for the right panel's second tab reads IndexBlock, and a remote response decides
 * whether the first right tab stays visible.
 */
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Documents;
using System.Windows.Input;

using Weldalio.UI;
using Weldalio.UI.Controls;

using Weldalio.Sdk.Util;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core.DataModel;
using Weldalio.DataModel.Business;
using System.Text.Json;
using Weldalio.Sdk.Plugin;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk.StockWarn;
using static System.Windows.Forms.AxHost;
using System.Windows.Interop;
using Weldalio.Widgets;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using Block = Weldalio.Core.Block;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using DrawLineTools_instance = Weldalio.Common.DrawLineTools_instance;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class ChinaIndexSubPage : QuotationSubPage, ISubPageHandlers
    {
        #region fields
        /// <summary>
        /// Constituent block for the current index. It starts as Block.BadBlock and is replaced
        /// only by SetBlock. MakeTabContentWidget reads it when it builds the security grid, so a
        /// grid built before any SetBlock call gets BadBlock.
        /// </summary>
        protected Block IndexBlock { get; set; } = Block.BadBlock;
        #endregion

        #region members
        /// <summary>
        /// SetSecurityGridBlock compares these codes with the security's code to pick special
        /// blocks within the Shenzhen and Shanghai index markets.
        /// </summary>
        protected readonly Code GEMIndex = new Code("399006");
        protected readonly Code KCBIndex = new Code("1B0688");
        /// <summary>
        /// Created lazily in MakeTabContentWidget for a right tab index other than 0 and null until
        /// then. SetBlock skips it while it is null.
        /// </summary>
        private Widget sub_security_grid_widget;
        /// <summary>
        /// Kept so the console command handler and LoadedAnalysis can reach the market-analysis tab
        /// after MakeBottomContainer returns.
        /// </summary>
        private TabItem MarketAnalysisTag;

        private Widget _chartgroup;
        /// <summary>
        /// DataService_MarketChanged does nothing while this is null, and Analysis_window_Closed
        /// resets it to null.
        /// </summary>
        private WeldalioWindow analysis_window = null;
        /// <summary>
        /// Holds whichever status board MakeStatusBoard or MakeNewStatusBoard built last; the
        /// full-list button reads its security.
        /// </summary>
        private Widget brief_board;
        /// <summary>
        /// Last accepted keyboard-elf argument. It is replaced only after handled_keyboard_event
        /// has turned away null or bad securities.
        /// </summary>
        private KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();
        #endregion
        #region constructors
        /// <summary>
        /// Splits the root into a star-sized left cell and an auto-sized right cell fixed at 280
        /// wide. The left cell is split into the chart on top and the bottom container below; the
        /// right cell puts the header over the tabbed widget. The key becomes page_name before
        /// MakeChargroup runs, because the indicator lookup and the draw-line registration are
        /// keyed by it.
        /// </summary>
        public ChinaIndexSubPage(string Key)
        {
            page_name = Key;
            //
            // page layout
            //
            var root_panel = MakeRootLayouter();
             root_panel.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            FuturesLayout left_layouter = root_panel.ChildCell_0;
            //right-top header
            this.right_layouter = root_panel.ChildCell_1; 

            right_layouter.Width = 280;
            left_layouter.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            FuturesLayout left_top_layouter = left_layouter.ChildCell_0;
            bottom_layouter = left_layouter.ChildCell_1;

            left_top_layouter.SetContent(MakeChargroup());

            BottomContainer = this.MakeBottomContainer();
            bottom_layouter.SetContent(BottomContainer);

            // 2. set content

            // header: brief board
            right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            var right_top_layouter = right_layouter.ChildCell_0;
            var right_bottom_layouter = right_layouter.ChildCell_1;

            right_top_layouter.SetContent(MakeHeader(Key));

            // bottom 
            right_bottom_layouter.SetContent(MakeRightBottomWidget());

            this.Child = root_panel;
        }

        /// <summary>
        /// Loads the page's trend and candle indicator sets before building the chart container. It
        /// then registers the group with the draw-line tools under page_name and keeps it in
        /// _chartgroup.
        /// </summary>
        private Widget MakeChargroup()
        {
            TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);

            var chartgroup = MakeChartContainer();
            DrawLineTools_instance.instance.AddChartGroupToPageName(page_name, chartgroup);
            _chartgroup = chartgroup;
            return chartgroup;
        }
        #endregion
        /// <summary>
        /// Each of these overrides returns a fixed flag set from its getter. The setter still
        /// forwards to the base, but reading the property never reflects what was assigned.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes
        {
            get { return TrendComponentTypes.Time | TrendComponentTypes.Table; }
            set { base.TrendComponentTypes = value; }
        }
        public override CandleComponentTypes CandleComponentTypes
        {
            get { return CandleComponentTypes.Day | CandleComponentTypes.Table; }
            set { base.CandleComponentTypes = value; }
        }
        public override CandleMenuToolTypes CandleMenuToolTypes
        {
            get { return CandleMenuToolTypes.DrawTool | CandleMenuToolTypes.CheckBoxTool; }
            set { base.CandleMenuToolTypes = value; }
        }
        public override CandleMenuItemsTypes CandleMenuItemsTypes
        {
            get { return CandleMenuItemsTypes.CandleRadio | CandleMenuItemsTypes.CandleKType; }
            set { base.CandleMenuItemsTypes = value; }
        }
        public override TrendMenuItemsTypes TrendMenuItemsTypes
        {
            get { return TrendMenuItemsTypes.BasicRadio | TrendMenuItemsTypes.SeparationLine; }
            set { base.TrendMenuItemsTypes = value; }
        }
        public override TrendMenuToolTypes TrendMenuToolTypes
        {
            get { return TrendMenuToolTypes.CheckBoxTool | TrendMenuToolTypes.Music; }
            set { base.TrendMenuToolTypes = value; }
        }

        /// <summary>
        /// Builds the bottom tab container with a news tab and a market-analysis tab, neither of
        /// which has content yet; the content is created on first selection.
        /// </summary>
        protected virtual WidgetContainer MakeBottomContainer()
        {
            var border = new WidgetContainer()
            {
                Height = 179,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0)
            };
            this.AddCollapseBottomBehavor(border);



            var info_tab = TabItemHelp.MakeTemp("Product.Info", null, border);
            // The selection handler compares this Name to decide which widget to create.
            info_tab.Name = "资讯";
            border.AddItem(info_tab);

            MarketAnalysisTag = TabItemHelp.MakeTemp("Product.MarketAnalysis", null, border);
            border.AddItem(MarketAnalysisTag);

            var dp = new DockPanel();
            WeldalioSecondaryBorderButton more_analysisBtn = new WeldalioSecondaryBorderButton() { ContentKey = "ChinaIndexSubPage.MoreAnalysis", Margin = new Thickness(0, 0, 8, 0), Size = Weldalio.UI.Attach.WidgetSize.Small };
            more_analysisBtn.Click += More_analysisBtn_Click;
            dp.AddChild(more_analysisBtn);
            dp.AddChild(btn_lgt, Dock.Left);
            border.AddRightControl(dp);

            // Selects the analysis tab when a console command's parameter has the primary_key
            // "盘面分析".
            ConsoleCommands.quotation_active_sub_page_tabitem.command_binding.Executed += (car, ack) =>
            {
                if ((ack.Parameter as sub_page_path_args).primary_key == "盘面分析")
                {
                    MarketAnalysisTag.IsSelected = true;
                }
            };

            info_tab.PreviewMouseDown += (sender, e) => set_tag_height(border);
            MarketAnalysisTag.PreviewMouseDown += (sender, e) => set_tag_height(border);
            // isStop stays set until the container first becomes visible. load then clears it and
            // selects index 1, so the analysis tab is the initial selection. load unsubscribes
            // itself, so this happens once.
            border.isStop = true;

            void load(object sender, DependencyPropertyChangedEventArgs e)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    border.isStop = false;
                    border.SelectedIndex = 1;
                }), System.Windows.Threading.DispatcherPriority.Loaded);
                border.IsVisibleChanged -= load;
            }
            border.IsVisibleChanged += load;
            // A selected tab with no content gets it built here: the tab named "资讯" gets a NewsBox
            // widget bound to the current security, and any other tab gets the analysis widget
            // through LoadedAnalysis. SendActionNew runs on every selection whose tab has a
            // header, not only the first.
            border.SelectionChanged += (sender, e) =>
            {
                var tab = border.SelectedItem as TabItem;
                if (tab?.Header != null)
                {
                    if (tab.IsSelected && tab.Content == null)
                    {


                        if (tab.Name.Equals("资讯"))
                        {
                            var w = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
                            w.CastGroup = WidgetGroups.InLayout;
                            tab.Content = w;
                            (w as ISecuritySettable).Security = security;
                        }
                        else
                        {
                            LoadedAnalysis();

                        }

                    }
                    SendActionNew(tab, e.Source);
                }

            };
            return border;
        }
        /// <summary>
        /// Defers creating the TapeAnalysis widget to Loaded dispatcher priority, then places it in
        /// MarketAnalysisTag.
        /// </summary>
        private void LoadedAnalysis()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {


                var market_analysis_wigdet = ModuleHost.CreateWidget(WidgetKeys.TapeAnalysis);
                MarketAnalysisTag.Content = market_analysis_wigdet;
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }
        /// <summary>
        /// Layout limits for Widget_SizeChanged. Rows are sized against minHeight and maxHeight.
        /// Column width comes from height / row scaled by width_height_ratio, with
        /// default_min_width as the floor.
        /// </summary>
        const int maxHeight = 300;

        const int minHeight = 180;
        const double width_height_ratio = 1.6;

        const int max_col_count = 3;
        const int max_row_count = 2;
        const int default_min_width = 230;
        /// <summary>
        /// Fits the widget's charts into a col × row grid. Rows come from integer height / 180,
        /// with at least 1. Column width is the row height times 1.6, but no less than 230. The
        /// number of charts that fit is capped by Charts.Count and spread over the rows with a
        /// ceiling. If a row would be 300 or taller, a row is added and col becomes 6 / row; then
        /// whole spare rows are removed. Example: 1000×400 with 6 charts gives row 2, minWidth 320,
        /// colCount 6, col 3, and Resize(3, 2).
        /// </summary>
        private void Widget_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            var widget = sender as IDataAnalysisConfigurable;
            var width = e.NewSize.Width;
            var height = e.NewSize.Height;
            // The int cast applies only to height, so this is integer division: a height of 700
            // gives 3 rows.
            var row = (int)height / minHeight;
            if (row == 0)
            {
                row = 1;
            }
            var minWidth = (height / row) * width_height_ratio;
            if (minWidth < default_min_width)
            {
                minWidth = default_min_width;
            }
            var colCount = Math.Min((int)((width / minWidth) * row), widget.Charts.Count);
            if (colCount == 0)
            {
                colCount = 1;
            }
            // Ceiling division: 4 charts over 3 rows gives col 1 + 1 = 2.
            int temp_col = colCount % row > 0 ? 1 : 0;
            var col = (colCount / row) + temp_col;
            if (col == 0)
            {
                col = 1;
            }
            // Reachable only with a single row, since row is floor(height / 180). A height of 320
            // and a width of 1100 give row 1 and colCount 2, then row 2 and col 6 / 2 = 3.
            if (height / row >= maxHeight)
            {
                row++;
                int s1 = 6 / row;
                col = s1;
            }
            // Drops one row for each full column-set of empty cells. With col 3 and row 2 for 2
            // charts, 4 empty cells allow 4 / 3 = 1 drop, leaving Resize(3, 1). With 4 charts in 2
            // × 3, two spare cells over col 2 remove one row, giving 2 × 2.
            if (col * row > colCount)
            {
                var temp = ((col * row) - colCount);
                for (int i = 0; i < temp / (int)col; i++)
                {
                    row--;
                }
            }



            widget.Resize(col, row);
        }

        /// <summary>
        /// Forwards a market change to every Widget in the analysis window's visual tree, and does
        /// nothing when no window is open.
        /// </summary>
        private void DataService_MarketChanged(object sender, MarketChangedEventArgs e)
        {
            if (analysis_window == null)
            {
                return;
            }
            var widgets = VirtualTreeHelpers.FindVisualChildren<Widget>(this.analysis_window);
            foreach (var w in widgets)
            {
                w.MarketChanged(e.market);
            }
        }

        /// <summary>
        /// Unhooks the market-change handler and clears the window reference, so
        /// DataService_MarketChanged returns early from then on.
        /// </summary>
        private void Analysis_window_Closed(object sender, EventArgs e)
        {
            DataService.MarketChanged -= DataService_MarketChanged;

            analysis_window = null;
        }

        /// <summary>
        /// Sets both the custom title content and the Window.Title resource reference from the same
        /// key, so the title follows resource changes.
        /// </summary>
        private void Analysis_window_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as WeldalioWindow).SetTitleContentByKey("ChinaIndexSubPage.Analysis");
            (sender as WeldalioWindow).SetResourceReference(Window.TitleProperty, "ChinaIndexSubPage.Analysis");
        }

        #region brief
        /// <summary>
        /// Both builders replace brief_board, and the second also sets index mode. Whichever runs
        /// last is what the full-list button reads.
        /// </summary>
        protected Widget MakeStatusBoard()
        {

            brief_board = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
            brief_board.CastGroup = WidgetGroups.InLayout;
            brief_board.BorderThickness = new Thickness(0, 0, 0, 1);
            return brief_board;
        }

        protected Widget MakeNewStatusBoard()
        {

            brief_board = ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
            (brief_board as i_mode_settable).mode = brief_board_mode_type.index;
            brief_board.CastGroup = WidgetGroups.InLayout;
            brief_board.BorderThickness = new Thickness(0, 0, 0, 1);
            return brief_board;
        }
        #endregion


        /// <summary>
        /// Built together with the page, so SetVisibility and MakeRightBottomWidget share it; tab 0
        /// is "异动" and tab 1 is "盘口".
        /// </summary>
        private WidgetContainer right_container = new WidgetContainer() { TabStripPlacement = Dock.Bottom, TabItemMinWidth = 50, HeaderDefualtVisibility = Visibility.Visible };
        /// <summary>
        /// Fetches a remote response and keeps the given tab visible only when, under result,
        /// "218-1364", data, ad, the entry whose id is 1646 has image equal to "1". An empty
        /// response, a missing entry, any other value, or any exception from parsing or property
        /// lookup hides the tab and selects index 1. Afterwards table_Item_Location records "盘口"
        /// when index 1 is selected and "异动" otherwise.
        /// </summary>
        public async void SetVisibility(TabItem tab)
        {
            string content = await Globals.HttpGetStringAsync("http://ads.example/ads/api/get/adinfo/218");

            if (string.IsNullOrEmpty(content))
            {
                tab.Visibility = Visibility.Collapsed;
                right_container.SelectedIndex = 1;
            }
            else
            {
                try
                {
                    string strShow = "";
                    using var document = JsonDocument.Parse(content);
                    var root = document.RootElement;

                    var results = root.GetProperty("result");
                    results = results.GetProperty("218-1364");
                    results = results.GetProperty("data");
                    var array = results.GetProperty("ad");


                    // Stops at the first matching id, so later entries with the same id are not
                    // checked.
                    foreach (var obj in array.EnumerateArray())
                    {
                        var prop = obj.GetProperty("id");
                        if (prop.GetInt32() == 1646)
                        {
                            prop = obj.GetProperty("image");
                            strShow = prop.GetString();
                            break;
                        }

                    }
                    if (strShow != "1")
                    {
                        tab.Visibility = Visibility.Collapsed;
                        right_container.SelectedIndex = 1;
                    }
                }
                catch
                {

                    tab.Visibility = Visibility.Collapsed;
                    right_container.SelectedIndex = 1;

                }

            }
            BratenorData.table_Item_Location = right_container.SelectedIndex == 1 ? "盘口" : "异动";
        }

        /// <summary>
        /// Stacks, from top to bottom, the index indicator, the transaction amount, the index-mode
        /// status board, the right handicap and the market volatility plugin widgets for the first
        /// right tab.
        /// </summary>
        protected virtual DockPanel MakeAbnormalWidget()
        {
            var breifBoard = MakeNewStatusBoard();
            var indexIndicatorWidget = new CN0YValueWidget(null);
            var handleAmoutWidget = new HSTransactionAmountWidget(null);
            var handicap = new ChinaIndexRightHandiCap(null);
            var vitalityWidget = PluginInfoFactory.CreatePlugin(WidgetKeys.MarketVolatilityMT).AsWidget();
            var dock = new DockPanel();
            dock.AddChild(indexIndicatorWidget, Dock.Top);
            dock.AddChild(handleAmoutWidget, Dock.Top);
            dock.AddChild(breifBoard, Dock.Top);

            dock.AddChild(handicap, Dock.Top);
            dock.AddChild(vitalityWidget, Dock.Top);
            return dock;
        }

        /// <summary>
        /// Index 0 returns the abnormal-movement stack. Any other index builds a plain status board
        /// over a security grid set to the index-stock function and the current IndexBlock. It then
        /// wires the constituent count through MakeLeftTabContent, which needs
        /// sub_security_grid_widget to be assigned already.
        /// </summary>
        private UIElement MakeTabContentWidget(int index = 0)
        {
            if (index == 0)
            {
                return MakeAbnormalWidget();
            }
            var dock = new DockPanel();
            // 标题
            var breifBoard = MakeStatusBoard();
            dock.AddChild(breifBoard, Dock.Top);

            sub_security_grid_widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            (sub_security_grid_widget as IFunctionSettable).weldalio_func = weldalio_function.index_stock_list;
            sub_security_grid_widget.CastGroup = WidgetGroups.InLayout;
            (sub_security_grid_widget as ISpecialTemp).is_special_grid = true;

            sub_security_grid_widget.CastGroupType = WidgetGroupType.Major;

            (sub_security_grid_widget as IFunctionSettable).weldalio_func = weldalio_function.index_stock_list;
            (sub_security_grid_widget as IBlockSettable).Block = IndexBlock;

            dock.AddChild(sub_security_grid_widget, Dock.Top);
            MakeLeftTabContent();
            return dock;
        }
        /// <summary>
        /// Builds a count label and a "查看完整列表" button. The grid's UpdateSecurityLabel event writes
        /// the constituent count into the label and enables the button only when the count is
        /// nonzero.
        /// </summary>
        private void MakeLeftTabContent()
        {
            // sub title bar : companyName&CompanyCount | gotoAllCompaniesBtn
            var contentDock = new DockPanel();

            var securityCount = new Label();
            var transBtn = new Button() { Content = "查看完整列表" };

            contentDock.Children.Add(securityCount);

            contentDock.Children.Add(transBtn);
            contentDock.LastChildFill = false;

            DockPanel.SetDock(securityCount, Dock.Left);
            DockPanel.SetDock(transBtn, Dock.Right);

            DockPanel.SetDock(contentDock, Dock.Top);

            int securitiesCount = 0;
            (sub_security_grid_widget as IConstituentStock).UpdateSecurityLabel += (int count, Block block) =>
            {
                securitiesCount = count;
                securityCount.Content = string.Format("共有{0}只成分股", securitiesCount);
                transBtn.IsEnabled = (securitiesCount != 0);
            };

            // Targets the security shown in brief_board and looks for a block named like the
            // header's security name, trying the index, idea, region and industry lists in that
            // order. Each later list is tried only when the previous result has a null or empty
            // name. The handler then records the action, opens the Chinese market page and replays
            // the args through the keyboard elf command.
            transBtn.Click += (sender, e) =>
            {
                var args = new KeyboardElfResultCastArgs() { new_security = new Security((brief_board as ISecuritySettable).Security.Market, (brief_board as ISecuritySettable).Security.Code) };
                args.block = Blocks.index_stocks_list.FirstOrDefault(it => it.name.Equals((security_header as ISecurityName).SecurityName.ToString()));
                args.block = !string.IsNullOrEmpty(args.block.name) ? args.block : Blocks.Idea_stocks_list.FirstOrDefault(it => it.name.Equals((security_header as ISecurityName).SecurityName.ToString()));
                args.block = !string.IsNullOrEmpty(args.block.name) ? args.block : Blocks.region_stocks_list.FirstOrDefault(it => it.name.Equals((security_header as ISecurityName).SecurityName.ToString()));
                args.block = !string.IsNullOrEmpty(args.block.name) ? args.block : Blocks.Industry_stocks_list.FirstOrDefault(it => it.name.Equals((security_header as ISecurityName).SecurityName.ToString()));
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Mouse, BratenorUserInput.KeyDown);
                ModuleHost.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, args);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            };
        }
        /// <summary>
        /// Adds the two right tabs and defers the first selection until the container first becomes
        /// visible.
        /// </summary>
        private WidgetContainer MakeRightBottomWidget()
        {

            var tab1 = right_container.AddWidget_Animation("", "Product.Abnormal", "异动");
            right_container.AddWidget_Animation("", "Product.Handicap", "盘口");
            right_container.InnerTab.SetBackgroundKey(BrushKeys.Transparent);
            right_container.isStop = true;

            void loaded(object sender, DependencyPropertyChangedEventArgs e)
            {
                // IsVisibleChanged ==> some elements will hide in radiopage-logic (security changed => setposition)
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Going through -1 first makes the assignment of 0 a real change, so
                    // SelectionChanged fires and builds tab 0's content. The handler ignores the
                    // -1 step, and SetVisibility may then switch to index 1.
                    right_container.SelectedIndex = -1;
                    right_container.isStop = false;

                    right_container.SelectedIndex = 0;

                    //  使用默认值,插入区
                    SetVisibility(tab1);


                }), System.Windows.Threading.DispatcherPriority.Loaded);
                right_container.IsVisibleChanged -= loaded;
            }
            right_container.IsVisibleChanged += loaded;


            // Builds a tab's content on first selection and pushes the page's security into every
            // ISecuritySettable found in its logical tree where it differs. The tracking action is
            // sent only when the mouse is over the tab and the event came from the tab control
            // itself, so selections made while the mouse is elsewhere send nothing.
            right_container.SelectionChanged += (sender, e) =>
            {
                if (sender is WeldalioTabControl tabgroup)
                {
                    if (tabgroup.SelectedItem is TabItem tab)
                    {
                        if (tabgroup.SelectedIndex < 0)
                        {
                            e.Handled = true;
                            return;
                        }
                        e.Handled = false;
                        if (tab.Content == null)
                        {
                            var widget = this.MakeTabContentWidget(tabgroup.SelectedIndex);
                            var tempws = LogicTreeHelpers.FindLogicChildren<ISecuritySettable>(widget);
                            foreach (var settable in tempws)
                            {
                                if (!this.security.Equals(settable.Security))
                                {
                                    settable.Security = this.security;
                                }
                            }
                            tab.Content = widget;

                        }
                        if (tab.IsMouseOver && e.Source is WeldalioTabControl)
                        {
                            BratenorData.table_Item_Location = tab.Header.ToString();
                            WeldalioBratenor.Current.SendActionInPage(25098, BratenorInputDevice.Mouse, BratenorUserInput.KeyDown, BratenorBurying.BiaochengMaiDain, new string[] { $"{tab.Header}_沪深指数" });
                        }
                    }
                }
            };

            return right_container;
        }

        /// <summary>
        /// Handles a keyboard-elf result. Null or bad securities are ignored. Otherwise the args
        /// and security are stored, the page changes, and the grid's block and the warning
        /// controller follow the new security.
        /// </summary>
        public virtual void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {

            var security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (Security.IsNullOrBad(security))
            {
                return;
            }
            this.pre_args = e.Parameter as KeyboardElfResultCastArgs;
            this.security = security;
            this.ChangePage(pre_args);

            // change block tool
            SetSecurityGridBlock(sub_security_grid_widget as IBlockSettable);
            //推送预警设置
            WarnController.Instance.Security = security;

            // If the bottom container has no selection, the first visible tab is selected, falling
            // back to index 0 when no tab is visible.
            if (BottomContainer.SelectedIndex < 0)
            {
                foreach (TabItem nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    nextitem.IsSelected = true;
                    break;
                }
                if (BottomContainer.SelectedIndex < 0)
                {
                    BottomContainer.SelectedIndex = 0;
                }
            }
            // When the container sits at height 26 with its tab content hidden, the selection is
            // cleared again, so the pass above does not leave a selected tab in that state.
            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
            {
                this.BottomContainer.SelectedIndex = -1;
            }

        }

        /// <summary>
        /// Maps the security to a constituent block. Shanghai index or UZZI markets give
        /// KCB_IndexStock for the KCBIndex code and sh_a otherwise. ShenzhenIndex gives cyb for
        /// GEMIndex and sz_a otherwise. NewThreeBoardIndex gives BeiJingA. Any other market leaves
        /// the grids and IndexBlock unchanged.
        /// </summary>
        protected void SetSecurityGridBlock(params IBlockSettable[] SecurityGrids)
        {
            if (security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.UZZI))
            {
                if (security.Code == KCBIndex)
                {
                    this.SetBlock(SecurityGrids, Blocks.KCB_IndexStock);
                }
                else
                {
                    this.SetBlock(SecurityGrids, Blocks.sh_a);
                }
            }
            else if (security.Market.IsOneOf(Markets.ShenzhenIndex))
            {
                if (security.Code == GEMIndex)
                {

                    this.SetBlock(SecurityGrids, Blocks.cyb);
                }
                else
                {
                    this.SetBlock(SecurityGrids, Blocks.sz_a);
                }
            }
            else if (security.Market.IsOneOf(Markets.NewThreeBoardIndex))
            {
                this.SetBlock(SecurityGrids, Blocks.BeiJingA);
            }


        }
        /// <summary>
        /// Assigns the block to each non-null grid and always stores it in IndexBlock, even for a
        /// null or empty array, so a grid built later starts with it. Passing a null grid, as
        /// happens before the second right tab exists, only updates IndexBlock.
        /// </summary>
        protected void SetBlock(IBlockSettable[] securityGrids, Block block)
        {
            if (securityGrids != null && securityGrids.Length > 0)
            {
                securityGrids.ToList().ForEach(s =>
                {
                    if (s != null)
                    {
                        s.Block = block;
                    }
                });
            }
            this.IndexBlock = block;
        }
    }
}
